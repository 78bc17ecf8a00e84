/*
 * Measures the periods and phase of a sampled signal. When hysteresis or level is missing, they
 * are derived from the data's minimum and maximum, and SignalKernelFunctions.ScanPeriods then
 * counts the periods. The phase overloads turn a period count over its index span into a
 * frequency. The frequency overload weights the data with a raised-cosine window and sums it
 * against a sine and a cosine at that frequency, buffer by buffer. DoubleResult carries the
 * optional phase together with the start and end of the measured periods.
 */
namespace Solrilor.SignalProcessing.Solrilor
{
    using System;
    using SignalProcessing.VirtualArray;
    using SignalProcessing.SignalMath;
    using Utils;
    
    #region Helper Classes

    public class DoubleResult
    {
        private double? _result;
        private double _index1;
        private double _index2;

        public double? Result { get { return _result; } }
        /// <summary>
        /// The cast throws InvalidOperationException when HasValue is false, so check HasValue
        /// first.
        /// </summary>
        public double Value { get { return (double)_result; } }
        public bool HasValue { get { return _result != null; } }
        public double Index1 { get { return _index1; } }
        public double Index2 { get { return _index2; } }

        public DoubleResult()
        {
            _result = null;
        }

        public DoubleResult(double? result, double index1, double index2)
        {
            _result = result;
            _index1 = index1;
            _index2 = index2;
        }
    }
    #endregion

    static public class SignalKernelFunctionsSolrilor
    {
        #region GetPeriodInfo

        /// <summary>
        /// Returns null when ScanMinMax finds no extremes. It returns an all-zero PeriodInfo when
        /// no usable hysteresis can be derived.
        /// </summary>
        static public PeriodInfo GetPeriodInfo(VirtualArray<double> data, double level, double hysteresis)
        {
            PeriodInfo info;
            long? minIndex;
            long? maxIndex;

            if ((hysteresis == 0) || double.IsNaN(hysteresis) || double.IsNaN(level)) 
            {
                SignalKernelFunctions.ScanMinMax(data, out minIndex, out maxIndex);
                if (minIndex == null || maxIndex == null)
                    return null;

                var min = data[minIndex.Value];
                var max = data[maxIndex.Value];
                
                // Hysteresis defaults to a tenth of the range and level to the midpoint: with min
                // -2 and max 6, hysteresis is 0.8 and level is 2.
                if((hysteresis == 0) || double.IsNaN(hysteresis))
                    hysteresis = 0.1 * (max - min);

                if (double.IsNaN(level))
                    level = 0.5 * (max + min);
            }

            // A flat signal has max equal to min, so the derived hysteresis is still zero and no
            // scan is done.
            if ((hysteresis == 0) || double.IsNaN(hysteresis) || double.IsNaN(level))
                return new PeriodInfo(0, 0.0, 0.0, 0.0, 0.0);

            info = SignalKernelFunctions.ScanPeriods(data, level, hysteresis);

            return info;
        }
        #endregion
        #region GetPhase

        /// <summary>
        /// Any failure, whether no extremes, zero hysteresis or no whole period, yields a NaN
        /// result with both indices set to -1.
        /// </summary>
        static public DoubleResult GetPhaseSolrilor(VirtualArray<double> data, double level, double hysteresis)
        {
            PeriodInfo info;
            double freq;
            long? minIndex;
            long? maxIndex;

            if ((hysteresis == 0) || double.IsNaN(hysteresis) || double.IsNaN(level))
            {
                SignalKernelFunctions.ScanMinMax(data, out minIndex, out maxIndex);
                if (minIndex == null || maxIndex == null)
                    return new DoubleResult(double.NaN, -1, -1);

                var min = data[minIndex.Value];
                var max = data[maxIndex.Value];

                if ((hysteresis == 0) || double.IsNaN(hysteresis))
                    hysteresis = 0.1 * (max - min);

                if (double.IsNaN(level))
                    level = 0.5 * (max + min);
            }

            if ((hysteresis == 0) || double.IsNaN(hysteresis) || double.IsNaN(level))
                return new DoubleResult(double.NaN, -1, -1);

            info = SignalKernelFunctions.ScanPeriods(data, level, hysteresis);

            if(info.NumberOfPeriods == 0)
                return new DoubleResult(double.NaN, -1, -1);

            // Frequency is in cycles per index: 4 periods from index 100 to 500 give 4 / 400 =
            // 0.01.
            freq = info.NumberOfPeriods / (info.EndOfLastPeriod - info.StartOfFirstPeriod);

            return new DoubleResult(GetPhaseSolrilor(data, freq), info.StartOfFirstPeriod, info.EndOfLastPeriod);
        }
        /// <summary>
        /// Reuses an existing PeriodInfo and skips the minimum, maximum and period scans.
        /// </summary>
        static public DoubleResult GetPhaseSolrilor(VirtualArray<double> data, PeriodInfo periodInfo)
        {
            if (periodInfo.NumberOfPeriods == 0)
                return new DoubleResult(double.NaN, -1, -1);
            double freq = periodInfo.NumberOfPeriods / (periodInfo.EndOfLastPeriod - periodInfo.StartOfFirstPeriod);

            return new DoubleResult(GetPhaseSolrilor(data, freq), periodInfo.StartOfFirstPeriod, periodInfo.EndOfLastPeriod);
        }
        static public double GetPhaseSolrilor(VirtualArray<double> data, double freq)
        {
            if (freq <= 0) throw new ArgumentOutOfRangeException("freq", ResSignalLib.FreqMustBe0);
            // NaN fails the comparison above, so it reaches this line and returns NaN instead of
            // throwing.
            if (double.IsNaN(freq)) return double.NaN;

            // dt divides by Length - 1, so at least two samples are needed.
            if (data.Length < 2) return double.NaN;
            double ss = 0;
            double cc = 0;
            // One full cosine cycle spans the samples, so the window is 0 at both ends and 1 in
            // the middle. For Length 5, dt is pi/2 and the weights are 0, 0.5, 1, 0.5 and 0.
            double dt = (2 * Math.PI) / (data.Length - 1);
            double omega = 2.0 * Math.PI * freq;
            data.BufferedForEach(BufferAccess.ReadOnly, args =>
            {
                double ssBuf = 0;
                double ccBuf = 0;
                long lowerbound = data.LowerBound;
                double angle;
                double window;
                double windowData;
                for (int k = args.First; k <= args.Last; k++)
                {
                    // Offsets are taken from LowerBound, so the window and the phase do not depend
                    // on how the array is split into buffers.
                    long num = args.BufferToVirtualIndex(k) - lowerbound;
                    angle = num * dt;
                    window = 0.5 - 0.5 * Math.Cos(angle);
                    windowData = window * args.Buffer[k];
                    double a = Math.Sin(omega * num);
                    double b = Math.Cos(omega * num);

                    ssBuf += windowData * a;
                    ccBuf += windowData * b;
                }
                // Each buffer's partial sums are added to the totals captured from the enclosing
                // method.
                ss += ssBuf;
                cc += ccBuf;
            });
            // Atan2 of the sine and cosine sums gives the phase in radians, between -pi and pi,
            // relative to the first sample.
            return Math.Atan2(ss, cc);
        }
        #endregion
    }
}
