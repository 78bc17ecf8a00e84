/*
 * Wraps one block of a waveform, optionally cut to a time window, and computes scalar measurements
 * on it lazily: baseline and hysteresis, period information, periodic data, sums, minimum, maximum
 * and phase. Each result is cached in a field whose NaN or null value means not yet computed, and
 * a single library call often fills several caches at once. The chain runs from baseline and
 * hysteresis to PeriodInfo, then PeriodicData, then the periodic sums. Failures are kept as
 * message strings in ErrorBaselineHysteresis and ErrorPeriodic instead of being thrown. ResetInfos
 * empties the caches, and Dispose also releases the trace.
 */
using Solrilor.SignalProcessing.Solrilor;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using System;
namespace Solrilor.Mathematic
{
    public class ScalarTraceData : IDisposable
    {
        private int _blockNr = -1;
        private Waveform _trace;
        private Waveform _originalTrace;
        private double _baseline = -1;
        private double _evaluatedBaseline = double.NaN;
        private double _hysteresis = -1;
        private double _evaluatedHysteresis = double.NaN;
        private PeriodInfo _periodInfo;
        private double _phaseValue = double.NaN;
        private long? _idxMin;
        private long? _idxMax;
        private string _yUnit;
        private string _xUnit;
        private string _errorPeriodic;
        private string _errorHysteresisBaseline;
        private PeriodicData? _periodicData;
        private double _sumPeriodic = double.NaN;
        private double _sumSquaredPeriodic = double.NaN;
        private double _sumAbsPeriodic = double.NaN;
        private double _sum = double.NaN;
        private double _sumSquared = double.NaN;
        private double _sumAbs = double.NaN;
        /// <summary>
        /// A NaN baseline, or a NaN or zero hysteresis, asks for the value to be evaluated from the
        /// samples on first use.
        /// </summary>
        public ScalarTraceData(int blockNr, Waveform trace, double baseline, double hysteresis)
        {
            BlockNr = blockNr;
            _originalTrace = trace;
            Trace = trace;
            Baseline = baseline;
            Hysteresis = hysteresis;
        }
        public ScalarTraceData(int blockNr, Waveform trace, double tStartSlice, double tEndSlice, double baseline, double hysteresis)
            : this(blockNr, trace, baseline, hysteresis)
        {
            // Both ends are clamped into the trace's time range, infinities included: for a trace
            // from 0 to 10 s, (-inf, 20) becomes (0, 10). Start and end are not swapped when given
            // in reverse order.
            if (tStartSlice == double.NegativeInfinity)
            {
                tStartSlice = trace.TMin;
            }
            if (tStartSlice < Trace.TMin)
            {
                tStartSlice = Trace.TMin;
            }
            if (tStartSlice > Trace.TMax)
            {
                tStartSlice = Trace.TMax;
            }
            if (tEndSlice == double.PositiveInfinity)
            {
                tEndSlice = trace.TMax;
            }
            if (tEndSlice < Trace.TMin)
            {
                tEndSlice = Trace.TMin;
            }
            if (tEndSlice > Trace.TMax)
            {
                tEndSlice = Trace.TMax;
            }
            // If both ends clamp to the same time, the whole trace is kept instead of an empty
            // slice.
            if (tStartSlice != tEndSlice)
            {
                Trace = trace.Slice(tStartSlice, tEndSlice, false);
            }
            else
            {
                Trace = trace;
            }
        }
        public int BlockNr
        {
            get { return _blockNr; }
            private set { _blockNr = value; }
        }
        public long Length { get { return Trace.Length; } }
        public double Dt { get { return Trace.XAxis.Dt; } }
        public double T0 { get { return Trace.XAxis.T0; } }
        public virtual double MinRange { get { return Trace.UserRangeMin; } }
        public virtual double MaxRange { get { return Trace.UserRangeMax; } }
        public virtual bool ValidMinMaxRange { get { return Trace.HasUserRange; } }
        public double Baseline
        {
            get { return _baseline; }
            private set { _baseline = value; }
        }
        public double EvaluatedBaseline
        {
            get
            {
                // A baseline given to the constructor is returned as is unless it is NaN.
                if (!double.IsNaN(Baseline))
                {
                    return Baseline;
                }
                // One call evaluates baseline and hysteresis together and stores any error
                // message; once a message is stored, the evaluation is not repeated and the cached
                // value is returned as it is.
                if (double.IsNaN(_evaluatedBaseline) && string.IsNullOrEmpty(ErrorBaselineHysteresis))
                {
                    ScalarFormulas.CheckBaseLineHysteresis(Samples, ref _evaluatedBaseline, ref _evaluatedHysteresis, out _errorHysteresisBaseline);
                }
                return _evaluatedBaseline;
            }
        }
        public double Hysteresis
        {
            get { return _hysteresis; }
            private set { _hysteresis = value; }
        }
        public double EvaluatedHysteresis
        {
            get
            {
                // Zero counts as not given here, unlike for the baseline.
                if (!double.IsNaN(Hysteresis) && Hysteresis != 0.0)
                {
                    return Hysteresis;
                }
                if (double.IsNaN(_evaluatedHysteresis) && string.IsNullOrEmpty(ErrorBaselineHysteresis))
                {
                    ScalarFormulas.CheckBaseLineHysteresis(Samples, ref _evaluatedBaseline, ref _evaluatedHysteresis, out _errorHysteresisBaseline);
                }
                return _evaluatedHysteresis;
            }
        }
        public string ErrorBaselineHysteresis { get { return _errorHysteresisBaseline; } }
        public double SumPeriodic
        {
            get
            {
                // One CalculateSums call fills all three periodic sums, so whichever property is
                // read first computes the others too; the data comes from PeriodicData and so runs
                // the whole period chain.
                if (double.IsNaN(_sumPeriodic))
                {
                    SignalKernelFunctions.CalculateSums(PeriodicData.Data, out _sumPeriodic, out _sumSquaredPeriodic, out _sumAbsPeriodic);
                }
                return _sumPeriodic;
            }
        }
        public double SumSquaredPeriodic
        {
            get
            {
                if (double.IsNaN(_sumSquaredPeriodic))
                {
                    SignalKernelFunctions.CalculateSums(PeriodicData.Data, out _sumPeriodic, out _sumSquaredPeriodic, out _sumAbsPeriodic);
                }
                return _sumSquaredPeriodic;
            }
        }
        public double SumAbsPeriodic
        {
            get
            {
                if (double.IsNaN(_sumAbsPeriodic))
                {
                    SignalKernelFunctions.CalculateSums(PeriodicData.Data, out _sumPeriodic, out _sumSquaredPeriodic, out _sumAbsPeriodic);
                }
                return _sumAbsPeriodic;
            }
        }
        public double Sum
        {
            get
            {
                // Same scheme as the periodic sums, but over all samples of the block.
                if (double.IsNaN(_sum))
                {
                    SignalKernelFunctions.CalculateSums(Samples, out _sum, out _sumSquared, out _sumAbs);
                }
                return _sum;
            }
        }
        public double SumSquared
        {
            get
            {
                if (double.IsNaN(_sumSquared))
                {
                    SignalKernelFunctions.CalculateSums(Samples, out _sum, out _sumSquared, out _sumAbs);
                }
                return _sumSquared;
            }
        }
        public double SumAbs
        {
            get
            {
                if (double.IsNaN(_sumAbs))
                {
                    SignalKernelFunctions.CalculateSums(Samples, out _sum, out _sumSquared, out _sumAbs);
                }
                return _sumAbs;
            }
        }
        public Waveform Trace
        {
            get { return _trace; }
            private set { _trace = value; }
        }
        public PeriodInfo PeriodInfo
        {
            get
            {
                // If GetPeriodInfo returns null, it is called again on the next access.
                if (_periodInfo == null)
                {
                    // Copied into locals because GetPeriodInfo takes them by ref; whatever it
                    // writes back does not alter the cached evaluated values.
                    double baseline = EvaluatedBaseline;
                    double hysteresis = EvaluatedHysteresis;
                    _periodInfo = ScalarFormulas.GetPeriodInfo(Samples, ref baseline, ref hysteresis, out _errorPeriodic);
                }
                return _periodInfo;
            }
        }
        public PeriodicData PeriodicData
        {
            get
            {
                if (!_periodicData.HasValue)
                {
                    var periodInfo = PeriodInfo;
                    // Periodic data is built only when period detection reported no error.
                    if (string.IsNullOrEmpty(ErrorPeriodic))
                    {
                        _periodicData = ScalarFormulas.GetPeriodicData(this, periodInfo, out _errorPeriodic);
                    }
                }
                // When no periodic data exists, a default PeriodicData is returned each time and
                // is not cached.
                if (!_periodicData.HasValue)
                {
                    return new PeriodicData();
                }
                return _periodicData.Value;
            }
        }
        public string ErrorPeriodic { get { return _errorPeriodic; } }
        public double PhaseValue
        {
            get
            {
                if (double.IsNaN(_phaseValue))
                {
                    double baseline = EvaluatedBaseline;
                    double hysteresis = EvaluatedHysteresis;
                    // Nullable.Value throws when the phase has no value, so this relies on
                    // GetPhaseSolrilor always returning one.
                    double? phaseRad = SignalKernelFunctionsSolrilor.GetPhaseSolrilor(Samples, PeriodInfo).Result;
                    if (!double.IsNaN(phaseRad.Value))
                    {
                        // Radians to degrees: a phase of π/2 gives 0.25 · 360 = 90. A NaN phase
                        // leaves the cache empty, so it is computed again on the next read.
                        _phaseValue = phaseRad.Value / (2 * Math.PI) * 360.0;
                    }
                }
                return _phaseValue;
            }
        }
        /// <summary>
        /// The ToOriginal properties add this offset to an index within Samples, so a minimum at
        /// index 5 with an offset of 1000 is reported as 1005.
        /// </summary>
        public long OffsetToOriginal { get { return Samples.DataIndexMin; } }
        public long? MinimumIndex
        {
            get
            {
                if (!_idxMin.HasValue)
                {
                    // ScanMinMax fills both indices at once; they stay null when no extreme is
                    // found, and the value and time properties then return NaN.
                    SignalKernelFunctions.ScanMinMax(Samples, out _idxMin, out _idxMax);
                }
                return _idxMin;
            }
        }
        public long? MinimumIndexToOriginal { get { long? n = MinimumIndex; return n == null ? null : n.Value + Samples.DataIndexMin; } }
        public double Minimum
        {
            get
            {
                if (!_idxMin.HasValue)
                {
                    SignalKernelFunctions.ScanMinMax(Samples, out _idxMin, out _idxMax);
                }
                if (!_idxMin.HasValue)
                {
                    return double.NaN;
                }
                return Samples[_idxMin.Value];
            }
        }
        public double TMininum
        {
            get
            {
                if (!_idxMin.HasValue)
                {
                    SignalKernelFunctions.ScanMinMax(Samples, out _idxMin, out _idxMax);
                }
                if (!_idxMin.HasValue)
                {
                    return double.NaN;
                }
                return Trace.XAxis.ToTime(_idxMin.Value);
            }
        }
        public long? MaximumIndex
        {
            get
            {
                if (!_idxMax.HasValue)
                {
                    SignalKernelFunctions.ScanMinMax(Samples, out _idxMin, out _idxMax);
                }
                return _idxMax;
            }
        }
        public long? MaximumIndexToOriginal { get { long? n = MaximumIndex; return n == null ? null : n.Value + Samples.DataIndexMin; } }
        public double Maximum
        {
            get
            {
                if (!_idxMax.HasValue)
                {
                    SignalKernelFunctions.ScanMinMax(Samples, out _idxMin, out _idxMax);
                }
                if (!_idxMax.HasValue)
                {
                    return double.NaN;
                }
                return Samples[_idxMax.Value];
            }
        }
        public double TMaximum
        {
            get
            {
                if (!_idxMax.HasValue)
                {
                    SignalKernelFunctions.ScanMinMax(Samples, out _idxMin, out _idxMax);
                }
                if (!_idxMax.HasValue)
                {
                    return double.NaN;
                }
                return Trace.XAxis.ToTime(_idxMax.Value);
            }
        }
        public string YUnit
        {
            get
            {
                // An empty or null override falls back to the trace's own unit; ResetInfos clears
                // the override as well.
                if (string.IsNullOrEmpty(_yUnit))
                {
                    return Trace.YUnit;
                }
                return _yUnit;
            }
            set
            {
                _yUnit = value;
            }
        }
        public string XUnit
        {
            // No fallback here: the unit stays null until it is set.
            get { return _xUnit; }
            set
            {
                _xUnit = value;
            }
        }
        public double TStart
        {
            get { return Trace.TMin; }
        }
        public double TEnd
        {
            get { return Trace.TMax; }
        }
        public double YValueStart
        {
            get { return GetYValue(Samples.LowerBound); }
        }
        public double YValueEnd
        {
            get { return GetYValue(Samples.UpperBound); }
        }
        public virtual VirtualArray<double> Samples
        {
            get { return Trace.Samples; }
        }
        public virtual void Dispose()
        {
            // ResetInfos releases the cached periodic data; the trace disposed next is the slice
            // when one was cut.
            ResetInfos();
            Trace.Dispose();
        }
        /// <summary>
        /// Returns every cache to its not-computed state so that the next read recomputes it, while
        /// the Baseline and Hysteresis given to the constructor stay as they are. It is protected
        /// virtual, so a derived class can clear its own caches as well.
        /// </summary>
        protected virtual void ResetInfos()
        {
            _evaluatedBaseline = double.NaN;
            _evaluatedHysteresis = double.NaN;
            _periodInfo = null;
            _phaseValue = double.NaN;
            _idxMin = null;
            _idxMax = null;
            _yUnit = null;
            _errorPeriodic = null;
            _errorHysteresisBaseline = null;
            _sumPeriodic = double.NaN;
            _sumSquaredPeriodic = double.NaN;
            _sumAbsPeriodic = double.NaN;
            _sum = double.NaN;
            _sumSquared = double.NaN;
            _sumAbs = double.NaN;
            // The periodic data is disposed before its reference is dropped.
            if (_periodicData.HasValue)
            {
                _periodicData.Value.Dispose();
                _periodicData = null;
            }
        }
        /// <summary>
        /// Linear interpolation at a fractional sample position, clamped into the sample bounds:
        /// 2.25 gives 0.75 · Samples[2] + 0.25 · Samples[3]. The 0.001 added before Floor moves
        /// positions just below a whole number onto it, so 4.9995 uses index 5 with f = -0.0005. At
        /// the upper bound the last sample is used alone.
        /// </summary>
        private double GetYValue(double sample)
        {
            if (sample < Samples.LowerBound)
            {
                sample = Samples.LowerBound;
            }
            if (sample > Samples.UpperBound)
            {
                sample = Samples.UpperBound;
            }
            long idx1 = (long)Math.Floor(sample + 0.001);
            double value1 = Samples[idx1];
            double value2 = (idx1 == Samples.UpperBound) ? value1 : Samples[idx1 + 1];
            double f = sample - idx1;
            return (1.0 - f) * value1 + f * value2;
        }
        /// <summary>
        /// Works on copies, so the two inputs are left unchanged. Waveform.CoerceXAxis may replace
        /// either waveform, and the results are wrapped in fresh instances with the original block
        /// numbers, baselines and hysteresis, so no cached measurement is carried over. Returns
        /// whatever Waveform.CoerceXAxis returns.
        /// </summary>
        public static bool CoerceXAxis(ScalarTraceData trace1, ScalarTraceData trace2, out ScalarTraceData coercedTrace1, out ScalarTraceData coercedTrace2)
        {
            coercedTrace1 = trace1.Copy();
            coercedTrace2 = trace2.Copy();
            Waveform waveform1 = coercedTrace1.Trace;
            Waveform waveform2 = coercedTrace2.Trace;
            bool b = Waveform.CoerceXAxis(ref waveform1, ref waveform2);
            coercedTrace1 = new ScalarTraceData(coercedTrace1.BlockNr, waveform1, coercedTrace1.Baseline, coercedTrace1.Hysteresis);
            coercedTrace2 = new ScalarTraceData(coercedTrace2.BlockNr, waveform2, coercedTrace2.Baseline, coercedTrace2.Hysteresis);
            return b;
        }
        /// <summary>
        /// Copies the current trace, which is the slice when one was cut, and keeps the given
        /// baseline and hysteresis; cached measurements are not copied and are recomputed on
        /// demand.
        /// </summary>
        public ScalarTraceData Copy()
        {
            return new ScalarTraceData(BlockNr, Trace.Copy(), Baseline, Hysteresis);
        }
    }
}
