/*
 * Turns a periodic signal into a piecewise linear track derived from its level crossings.
 * IPolRotNrFrq scans the whole operand once for upward crossings with hysteresis. It then fills
 * aligned blocks either with the crossing count interpolated between crossings (rotation number)
 * or with h divided by the crossing spacing (frequency). Phase subtracts the rotation numbers of
 * two signals and converts the difference to degrees. Blocks are computed under one lock, and only
 * the latest block is kept.
 */
using System;
using System.Collections.Generic;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        /// <summary>
        /// Generates the angle of a polar plotter.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <returns>Angle of a vector (in rotation number)</returns>
        public static VirtualArray<double> InterpolierteUmdrehungszahl(VirtualArray<double> x)
        {
            return new VirtualArray<double>(new IPolRotNrFrq(x), x.LowerBound);
        }

        /// <summary>
        /// Generates the frequency of the signal derived from its level crossings.
        /// </summary>
        /// <param name="x">Signal</param>
        /// <returns>Frequency demodulated signal</returns>
        public static VirtualArray<double> FrqDemod(VirtualArray<double> x, double h, double baseLine, double hysteresis)
        {
            return new VirtualArray<double>(new IPolRotNrFrq(x, h, baseLine, hysteresis), x.LowerBound);
        }

        public static VirtualArray<double> Phase(VirtualArray<double> x, VirtualArray<double> y)
        {
            var a = new VirtualArray<double>(new IPolRotNrFrq(x), x.LowerBound);
            var b = new VirtualArray<double>(new IPolRotNrFrq(y), x.LowerBound);

            // A difference of one rotation is 360 degrees, so rotation numbers 3.25 and 3.0 give
            // 90.
            var c = Multiply(Subtract(a, b), 360);

            return c;
        }

        public static VirtualArray<double> Phase(VirtualArray<double> x, double levelX, double hysteresisX, VirtualArray<double> y, double levelY, double hysteresisY)
        {
            var a = new VirtualArray<double>(new IPolRotNrFrq(x, levelX, hysteresisX), x.LowerBound);
            var b = new VirtualArray<double>(new IPolRotNrFrq(y, levelY, hysteresisY), x.LowerBound);

            var c = Multiply(Subtract(a, b), 360);

            return c;
        }

        private class IPolRotNrFrq : ReadOnlyDataSource<double>
        {
            private const int blockSize = 1048576;
            private List<Crossing> crossings;
            private double level;
            private double hyst;
            protected readonly VirtualArray<double> operand;
            private VirtualArrayBuffer<double> currentBuffer;
            private bool rotNr;
            private double h;
            private readonly object mutex = new object();

            /// <summary>
            /// Without given levels, the trigger level is the midpoint of the operand's minimum and
            /// maximum, and the hysteresis is a tenth of their span. For example, min −1 and max 3
            /// give level 1 and hysteresis 0.4.
            /// </summary>
            public IPolRotNrFrq(VirtualArray<double> operand)
            {
                this.operand = operand;
                MinMaxAndSumInfo info = Scalar.GetMinMaxAndSumInfo(operand);
                level = (info.Min + info.Max) / 2.0;
                hyst = (info.Max - info.Min) / 10.0;
                rotNr = true;
            }

            public IPolRotNrFrq(VirtualArray<double> operand, double baseLine, double hysteresis)
            {
                this.operand = operand;
                level = baseLine;
                hyst = hysteresis;
                rotNr = true;
            }

            /// <summary>
            /// Frequency mode. A NaN base line or hysteresis is derived from the operand's range,
            /// as in the one-argument constructor, while a given value is kept.
            /// </summary>
            public IPolRotNrFrq(VirtualArray<double> operand, double h, double baseLine, double hysteresis)
            {
                this.operand = operand;
                if (!double.IsNaN(baseLine) && !double.IsNaN(hysteresis))
                {
                    level = baseLine;
                    hyst = hysteresis;
                }
                else
                {
                    MinMaxAndSumInfo info = Scalar.GetMinMaxAndSumInfo(operand);
                    if (!double.IsNaN(baseLine))
                        level = baseLine;
                    else
                        level = (info.Min + info.Max) / 2.0;
                    // The hysteresis is derived here only when none was given.
                    if (!double.IsNaN(hysteresis))
                        hyst = hysteresis;
                    else
                        hyst = (info.Max - info.Min) / 10.0;
                }
                rotNr = false;
                this.h = h;
            }

            public override long Length
            {
                get { return operand.Length; }
            }

            public override bool FixedLength
            {
                get
                {
                    return true;
                }
                set
                {
                }
            }

            public override VirtualArrayBuffer<double> GetBuffer(long index)
            {
                if (index < 0L || index >= Length)
                    throw new ArgumentOutOfRangeException("index", "index exceeds range of data");

                lock (mutex)
                {
                    if (currentBuffer != null && currentBuffer.ContainsDataIndex(index))
                        return currentBuffer;
                    // The crossings are scanned once, on the first request that needs a new block,
                    // and are reused for every later block.
                    if (crossings == null)
                        ScanPeriods();
                    // Buffer is correctly aligned
                    long bufferStart = (index / blockSize) * blockSize;
                    // Blocks are aligned to blockSize, so index 1,500,000 falls in the block
                    // starting at 1,048,576. The last block is shorter.
                    int bufferLength = Math.Min((int)(Length - bufferStart), blockSize);
                    double[] buffer = new double[bufferLength];
                    ComputeBuffer(bufferStart, buffer, bufferLength);
                    currentBuffer = new VirtualArrayBuffer<double>(buffer, bufferStart, bufferLength);
                    return currentBuffer;
                }
            }

            private void ComputeBuffer(long index, double[] buffer, int count)
            {
                // The comparer looks only at positions. Without an exact hit, ~pos is the
                // insertion point, and stepping back leaves pos at the last crossing at or before
                // index. The leading sentinel at −1 keeps pos valid.
                int pos = crossings.BinarySearch(new Crossing(0, index), new PositionComparer());
                if (pos < 0)
                    pos = ~pos;
                while (pos > 0 && crossings[pos].Position > index)
                    --pos;

                int first, last;
                do
                {
                    Crossing current = crossings[pos];
                    Crossing next = crossings[pos + 1];
                    double value0, value1;
                    // Rotation mode interpolates crossing numbers. The leading sentinel counts as
                    // 0, and after the last crossing the value stays flat.
                    if (rotNr)
                    {
                        value0 = current.Number >= 0 ? current.Number : 0;
                        value1 = next.Number >= 0 ? next.Number : value0;
                    }
                    else
                    {
                        // Frequency mode uses h over the spacing in samples, held constant across
                        // the interval. Before the first crossing the first full interval is used,
                        // and after the last crossing the last full interval. With no real
                        // crossing on either side, the value is 0.
                        if (current.Number < 0 && next.Number < 0)
                        {
                            value0 = 0.0;
                        }
                        else if (current.Number < 0)
                        {
                            int j = pos + 2 < crossings.Count - 1 ? pos + 2 : crossings.Count - 1;
                            value0 = h / (crossings[j].Position - crossings[j - 1].Position);
                        }
                        else if (next.Number < 0)
                        {
                            int j = pos == 0 ? 0 : pos;
                            value0 = h / (crossings[j].Position - crossings[j - 1].Position);
                        }
                        else
                        {
                            value0 = h / (next.Position - current.Position);
                        }
                        value1 = value0;
                    }

                    // first and last are the block-relative bounds of the interval, and t runs
                    // from 0 at the current crossing to 1 at the next. For example, crossings at
                    // 100 and 200 give t = 0.5 at sample 150. The loop ends once an interval
                    // reaches the block's last sample, which the trailing sentinel at length + 1
                    // guarantees.
                    first = (int)Math.Max(0L, current.Position - index);
                    last = (int)Math.Min(next.Position - index, count - 1);
                    double offset = index - current.Position;
                    double factor = 1.0 / (next.Position - current.Position);
                    for (int i = first; i <= last; ++i)
                    {
                        double t = (i + offset) * factor;
                        buffer[i] = (1.0 - t) * value0 + t * value1;
                    }
                    ++pos;
                } while (last != count - 1);
            }

            /// <summary>
            /// Each crossing is recorded where the signal, after dropping below level − hysteresis,
            /// comes back to at least level. The sentinels at −1 and length + 1 carry number −1 and
            /// close the first and last intervals.
            /// </summary>
            private void ScanPeriods()
            {
                crossings = new List<Crossing>();
                crossings.Add(new Crossing(-1, -1L));
                long i = 0;
                long length = operand.Length;
                int number = 0;
                while (i < length)
                {
                    // wait until the signal falls below the lower hysteresis level
                    while (i < length && operand[i] >= level - hyst)
                        ++i;
                    // wait until the signal rises to the level again
                    while (i < length && operand[i] < level)
                        ++i;
                    if (i < length)
                        crossings.Add(new Crossing(number, i));
                    ++number;
                }
                crossings.Add(new Crossing(-1, length + 1));
            }

            public override long CacheSize
            {
                get { return blockSize; }
            }

            public override void Dispose()
            {
            }

            private class PositionComparer : IComparer<Crossing>
            {
                public int Compare(Crossing x, Crossing y)
                {
                    return x.Position.CompareTo(y.Position);
                }
            }

            private struct Crossing
            {
                public int Number;
                public long Position;

                public Crossing(int number, long position)
                {
                    Number = number;
                    Position = position;
                }
            }
        }
    }
}
