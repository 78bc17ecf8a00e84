/*
 * Computes the phase between two signals in degrees from their high-to-low level crossings, as a
 * lazily filled virtual array. PhaseCalculation scans each block of both signals with ScanPeriods
 * and pairs their crossings in order. It converts each time offset to a phase in [−180, 180] and
 * ramps linearly from the previous phase to the new one, holding the last value elsewhere. Because
 * every block continues from the last value of the block before it, GetBuffer computes blocks in
 * sequence and records each block's start value. An optional abort callback, taken from the first
 * signal, can cancel the work.
 */
using System;
using System.Collections.Generic;
using EvroTo.NumericalLibrary.Analysis;
using static Solrilor.SignalProcessing.Solrilor.SignalKernelFunctions;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        public static VirtualArray<double> PhaseExtended(VirtualArray<double> x, double levelX, double hysteresisX, VirtualArray<double> y, double levelY, double hysteresisY)
        {
            PhaseCalculation pc = new PhaseCalculation(x, levelX, hysteresisX, y, levelY, hysteresisY);
            // The first signal's abort callback is reused for this calculation.
            pc.AbortFunction = x.AbortFunction;
            return new VirtualArray<double>(pc);
        }
        public class PhaseCalculation : IDataSource<double>
        {
            private VirtualArray<double> _signalA;
            private double _levelA;
            private double _hysteresisA;
            private VirtualArray<double> _signalB;
            private double _levelB;
            private double _hysteresisB;
            private const int blockSize = 1048576;
            private VirtualArrayBuffer<double> currentBuffer;

            private readonly object mutex = new object();
            List<PeriodPart> _crossings1 = new List<PeriodPart>();
            List<PeriodPart> _crossings2 = new List<PeriodPart>();
            private double _lastValue;
            /// <summary>
            /// The phase value each computed block starts from (the last value of the block before it),
            /// by block start; the first block starts from 0.
            /// </summary>
            private readonly Dictionary<long, double> _startValues = new Dictionary<long, double> { { 0, 0.0 } };
            private bool firstTime = true;

            public PhaseCalculation(VirtualArray<double> x, double levelX, double hysteresisX, VirtualArray<double> y, double levelY, double hysteresisY)
            {
                _signalA = x;
                _levelA = levelX;
                _hysteresisA = hysteresisX;

                _signalB = y;
                _levelB = levelY;
                _hysteresisB = hysteresisY;
            }

            public bool IsReadOnly
            {
                get { return true; }
            }

            public long Length
            {
                get { return _signalA.Length; }
            }

            public bool FixedLength { get; set; }

            public VirtualArrayBuffer<double> GetBuffer(long index)
            {
                if (index < 0L || index >= Length)
                    throw new ArgumentOutOfRangeException("index", "index exceeds range of data");

                // The abort callback is consulted before any work is done for this request.
                ShouldAbort();
                lock (mutex)
                {
                    if (currentBuffer != null && currentBuffer.ContainsDataIndex(index))
                        return currentBuffer;
                    // Buffer is correctly aligned
                    long bufferStart = (index / blockSize) * blockSize;
                    int bufferLength = Math.Min((int)(Length - bufferStart), blockSize);
                    double[] buffer = new double[bufferLength];
                    // A block continues from the last value of the block before it, so blocks not
                    // computed yet before this one are computed first, whatever order they are read in.
                    long known = bufferStart;
                    // Walks back to the nearest block whose start value is known, then computes
                    // every block between it and the requested one into scratch arrays. Reading
                    // index 3,000,000 first computes the blocks at 0 and 1,048,576 before the one
                    // at 2,097,152.
                    while (!_startValues.ContainsKey(known))
                        known -= blockSize;
                    for (; known < bufferStart; known += blockSize)
                    {
                        _lastValue = _startValues[known];
                        ComputeBuffer(known, new double[blockSize], blockSize);
                        _startValues[known + blockSize] = _lastValue;
                    }
                    _lastValue = _startValues[bufferStart];
                    ComputeBuffer(bufferStart, buffer, bufferLength);
                    // The block's end value is stored under the following block's start.
                    _startValues[bufferStart + bufferLength] = _lastValue;
                    currentBuffer = new VirtualArrayBuffer<double>(buffer, bufferStart, bufferLength);
                    return currentBuffer;
                }
            }

            /// <summary>
            /// Fills the whole buffer with the last value.
            /// </summary>
            private void FillWithLastValue(double lastValue, double[] buffer)
            {
                FillWithLastValue(lastValue, buffer, 0, buffer.Length);
            }

            /// <summary>
            /// Fills a range of the buffer with the last value.
            /// </summary>
            private void FillWithLastValue(double lastValue, double[] buffer, int startIdx, int length)
            {
                // The range is clipped to the buffer: a buffer of 10 with start 8 and length 5
                // fills only positions 8 and 9. A start past the end fills nothing.
                if (startIdx >= buffer.Length)
                    return;
                if (startIdx + length > buffer.Length)
                    length = buffer.Length - startIdx;

                for (int i = startIdx; i < startIdx + length; ++i)
                    buffer[i] = lastValue;
            }

            private void ComputeBuffer(long index, double[] buffer, int count)
            {
                double tPeriod1, tPeriod2, dutyCycle1, dutyCycle2, averageLevel1, averageLevel2;
                long i1Cycle1, i1Cycle2;

                // Both signals are scanned only over this block, for high-to-low crossings, with
                // half the hysteresis on each side of the level. The crossing lists are replaced
                // on every call.
                ScanPeriods(_signalA.Slice(index, count), -1L, _levelA, _hysteresisA / 2.0, _hysteresisA / 2.0, out i1Cycle1, out tPeriod1,
                            out dutyCycle1, out averageLevel1, out averageLevel2, out _crossings1, null, Solrilor.SignalKernelFunctions.LevelChangeDirection.HighToLow);
                ScanPeriods(_signalB.Slice(index, count), -1L, _levelB, _hysteresisB / 2.0, _hysteresisB / 2.0, out i1Cycle2, out tPeriod2,
                            out dutyCycle2, out averageLevel1, out averageLevel2, out _crossings2, null, Solrilor.SignalKernelFunctions.LevelChangeDirection.HighToLow);
                double tPeriod = Double.NaN;
                int bufferPos = 0;

                while (_crossings1.Count > 0 && _crossings2.Count > 0)
                {
                    ShouldAbort();

                    // Get the two current PeriodParts
                    PeriodPart i1Current = _crossings1[0];
                    double i1 = i1Current.StartPos;
                    _crossings1.RemoveAt(0);
                    PeriodPart i2Current = _crossings2[0];
                    double i2 = i2Current.StartPos;
                    _crossings2.RemoveAt(0);

                    // The period is taken from the first signal's crossing once more than one
                    // crossing remains after it, and is then kept for the rest of the block.
                    if (double.IsNaN(tPeriod) && _crossings1.Count > 1)
                    {
                        tPeriod = i1Current.TPeriod;
                    }

                    int start = (int)Math.Floor(Math.Min(i1, i2)),
                        end = (int)Math.Ceiling(Math.Max(i1, i2));

                    // Without a period no phase is known, so the rest is held at the last value.
                    if (double.IsNaN(tPeriod))
                    {
                        // Invalid data
                        FillWithLastValue(_lastValue, buffer, start, (int) (_signalA.Length - start));
                        continue;
                    }
                    // Gaps between ramps hold the last value. Only the instance's very first ramp
                    // fills from the block start.
                    if (firstTime)
                    {
                        firstTime = false;
                        FillWithLastValue(_lastValue, buffer, 0, start);
                    }
                    else
                    {
                        FillWithLastValue(_lastValue, buffer, bufferPos, start - bufferPos);
                    }

                    // Expresses the crossing offset as a fraction of the period, in degrees,
                    // wrapped into [−180, 180]. For example, i1 = 100, i2 = 125 and a period of
                    // 100 give 90, while i2 = 180 gives 288 − 360 = −72.
                    double triggerDiff = ((i2 - i1) / tPeriod) * 360;
                    if (triggerDiff > 180)
                    {
                        // HighToLow crossings are ok. Two crossings on one detection level can't occurr.
                        triggerDiff -= 360;
                    }
                    if (triggerDiff < -180)
                    {
                        triggerDiff += 360;
                    }
                    // The ramp covers the samples from the earlier crossing rounded down to the
                    // later one rounded up. A span of one is widened to two so the step (target −
                    // last value)/(n − 1) stays finite; crossings at 10.2 and 10.7, for example,
                    // step straight to the target.
                    int numberOfIterations = end - start;
                    if (numberOfIterations == 1) numberOfIterations = 2;    // numberOfIterations - 1 has to be != 0 otherwise Inf.

                    double valueDiff = (triggerDiff - _lastValue) / (numberOfIterations - 1);
                    bufferPos = start + numberOfIterations - (int)index;

                    for (int i = start; i < start + numberOfIterations; ++i)
                        buffer[i - index] = _lastValue + ((i - start) * valueDiff);

                    // The last written sample carries over as the start of the next ramp and into
                    // the next block.
                    _lastValue = buffer[bufferPos - 1];
                }
                // Samples after the last ramp keep the last value, which also becomes the start of
                // the next block.
                if (bufferPos < count)
                    FillWithLastValue(_lastValue, buffer, bufferPos, count - bufferPos);

                _crossings1.Clear();
                _crossings2.Clear();
            }

            private Func<bool> _abortFunc;
            public Func<bool> AbortFunction
            {
                get { return _abortFunc; }
                set { _abortFunc = value; }
            }

            /// <summary>
            /// Throws OperationCanceledException when the callback returns true. It runs once per
            /// request and once per crossing pair.
            /// </summary>
            private void ShouldAbort()
            {
                if (AbortFunction != null && AbortFunction())
                    throw new OperationCanceledException();
            }

            public long CacheSize
            {
                get { return blockSize; }
            }

            public void Dispose()
            {
            }
        }
        /// <summary>
        /// A mutable pair of two values of independent types.
        /// </summary>
        public class ValuePair<T, K>
        {
            private T _value0;
            private K _value1;

            public ValuePair(T value0, K value1)
            {
                this._value0 = value0;
                this._value1 = value1;
            }

            public T Value0 {
                get { return _value0; }
                set { _value0 = value; }
            }

            public K Value1 {
                get { return _value1; }
                set { _value1 = value; }
            }
        }
    }
}
