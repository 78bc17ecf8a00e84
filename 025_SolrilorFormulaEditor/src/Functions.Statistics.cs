/*
 * Implements the formula-editor built-ins for trigonometry, signal generation, mean, RMS, minimum
 * and maximum, regression, exponential fitting and spline interpolation, plus histogram helpers,
 * as one part of the static Functions class. Each built-in takes a context, an assignment variable
 * name and an argument array, and picks a branch from the argument count and the type flags of
 * args[0]. It then passes the numbers to Solrilor.Mathematic.Formulas, ScalarFormulas or
 * signal-processing helpers and wraps the result in a new IpValue. Trigonometry and generator
 * functions throw InvalidOperationException when no branch matches, while Mean, Min, Max,
 * RegressionPoly and SplineInterpolation raise EvalError with a FormulaEditor message.
 * AveragedMinMax calls AveragedDiffBetweenSamples to size its hysteresis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.FormulaInterface;
using Solrilor.Experiment;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {
        #region TRIGONOMETRY

        /// <summary>
        /// Dispatches on the type of args[0] only, in a fixed order: plain number, complex pair
        /// (result wrapped through GetComplexValue), trace, one-dimensional double array (Tan
        /// handed to Signal.ApplyFunction) and multidimensional array (ArrayHelper.Tan). Any other
        /// type, such as a string or list, throws InvalidOperationException; ctx and AssingmentVar
        /// are not read.
        /// </summary>
        public static IpValue Tan(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].Type == TDataType.dtNumber)
                return new IpValue(Solrilor.Mathematic.Formulas.Tan(args[0].DoubleValue));
            if (args[0].Type == TDataType.dtComplexPair)
                return GetComplexValue(Solrilor.Mathematic.Formulas.Tan(args[0].ComplexNumber));
            if (args[0].Type == TDataType.dtTrace)
                return new IpValue(Solrilor.Mathematic.Formulas.Tan(args[0].WaveformValue));
            if (args[0].Type == TDataType.dtArray && args[0].IsDoubleArray)
                return new IpValue(Solrilor.SignalProcessing.SignalMath.Signal.ApplyFunction(args[0].DoubleArray, Solrilor.Mathematic.Formulas.Tan));
            if (args[0].Type == TDataType.dtArray && args[0].IsMultidimensionalArray)
                return new IpValue(Solrilor.Utils.ArrayHelper.Tan(args[0].Array));
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Same type dispatch as Tan, using the ASin routines for every branch; unmatched types
        /// throw InvalidOperationException.
        /// </summary>
        public static IpValue Asin(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].Type == TDataType.dtNumber)
                return new IpValue(Solrilor.Mathematic.Formulas.ASin(args[0].DoubleValue));
            if (args[0].Type == TDataType.dtComplexPair)
                return GetComplexValue(Solrilor.Mathematic.Formulas.ASin(args[0].ComplexNumber));
            if (args[0].Type == TDataType.dtTrace)
                return new IpValue(Solrilor.Mathematic.Formulas.ASin(args[0].WaveformValue));
            if (args[0].Type == TDataType.dtArray && args[0].IsDoubleArray)
                return new IpValue(Solrilor.SignalProcessing.SignalMath.Signal.ApplyFunction(args[0].DoubleArray, Solrilor.Mathematic.Formulas.ASin));
            if (args[0].Type == TDataType.dtArray && args[0].IsMultidimensionalArray)
                return new IpValue(Solrilor.Utils.ArrayHelper.ASin(args[0].Array));
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Same type dispatch as Tan, using the ACos routines for every branch; unmatched types
        /// throw InvalidOperationException.
        /// </summary>
        public static IpValue Acos(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].Type == TDataType.dtNumber)
                return new IpValue(Solrilor.Mathematic.Formulas.ACos(args[0].DoubleValue));
            if (args[0].Type == TDataType.dtComplexPair)
                return GetComplexValue(Solrilor.Mathematic.Formulas.ACos(args[0].ComplexNumber));
            if (args[0].Type == TDataType.dtTrace)
                return new IpValue(Solrilor.Mathematic.Formulas.ACos(args[0].WaveformValue));
            if (args[0].Type == TDataType.dtArray && args[0].IsDoubleArray)
                return new IpValue(Solrilor.SignalProcessing.SignalMath.Signal.ApplyFunction(args[0].DoubleArray, Solrilor.Mathematic.Formulas.ACos));
            if (args[0].Type == TDataType.dtArray && args[0].IsMultidimensionalArray)
                return new IpValue(Solrilor.Utils.ArrayHelper.ACos(args[0].Array));
            throw new InvalidOperationException();
        }

        /// <summary>
        /// With one argument it follows the same five-way type dispatch as Tan, and with two it
        /// calls the two-argument ATan form. Any other argument count, or a one-argument type no
        /// branch matches, falls through to the InvalidOperationException at the end.
        /// </summary>
        public static IpValue Atan(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args.Length == 1)
            {
                if (args[0].Type == TDataType.dtNumber)
                    return new IpValue(Solrilor.Mathematic.Formulas.ATan(args[0].DoubleValue));
                if (args[0].Type == TDataType.dtComplexPair)
                    return GetComplexValue(Solrilor.Mathematic.Formulas.ATan(args[0].ComplexNumber));
                if (args[0].Type == TDataType.dtTrace)
                    return new IpValue(Solrilor.Mathematic.Formulas.ATan(args[0].WaveformValue));
                if (args[0].Type == TDataType.dtArray && args[0].IsDoubleArray)
                    return new IpValue(Solrilor.SignalProcessing.SignalMath.Signal.ApplyFunction(args[0].DoubleArray, Solrilor.Mathematic.Formulas.ATan));
                if (args[0].Type == TDataType.dtArray && args[0].IsMultidimensionalArray)
                    return new IpValue(Solrilor.Utils.ArrayHelper.ATan(args[0].Array));


            }

            else if (args.Length == 2)
            {
                // The type of args[0] alone picks the two-argument form, and args[1] is read as
                // the same kind, so ATan(number, number) uses DoubleValue on both. Two complex
                // pairs or two arrays fall through to the throw.
                if (args[0].Type == TDataType.dtNumber)
                    return new IpValue(Solrilor.Mathematic.Formulas.ATan(args[0].DoubleValue, args[1].DoubleValue));

                if (args[0].Type == TDataType.dtTrace)
                    return new IpValue(Solrilor.Mathematic.Formulas.ATan(args[0].WaveformValue, args[1].WaveformValue));
            }
            throw new InvalidOperationException();
        }

        #endregion

        #region SIGNAL_FUNCTIONS

        /// <summary>
        /// Needs at least five positional arguments: amplitude, period length, duty cycle, sample
        /// rate and duration; a sixth optional argument gives the impedance.
        /// </summary>
        public static IpValue Rectangle(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            double amplitude = args[0].DoubleValue;
            double periodLength = args[1].DoubleValue;
            double dutyCycle = args[2].DoubleValue;
            double sampleRate = args[3].DoubleValue;
            double duration = args[4].DoubleValue;

            // Only an argument count of exactly six reads the impedance; every other count uses
            // 50.0 instead.
            if (args.Length == 6)
            {
                double impedance = args[5].DoubleValue;
                // The axis is built from a start of 0.0 and 1/sampleRate, so a rate of 1000 gives
                // 0.001. The cast to long truncates the duration toward zero, so 99.7 becomes 99.
                return new IpValue(Solrilor.SignalProcessing.Waveform.Waveform.Rectangle(
                    new Solrilor.SignalProcessing.Waveform.XAxis(0.0, 1.0 / sampleRate), (long)duration,
                    amplitude, periodLength, dutyCycle, impedance));

            }

            return new IpValue(Solrilor.SignalProcessing.Waveform.Waveform.Rectangle(
                new Solrilor.SignalProcessing.Waveform.XAxis(0.0, 1.0 / sampleRate), (long)duration,
                amplitude, periodLength, dutyCycle, 50.0));
        }

        /// <summary>
        /// Argument order differs from Rectangle: amplitude, DC offset, period length, sample rate,
        /// duration. There is no impedance argument, and the duration is truncated to long in the
        /// same way as in Rectangle.
        /// </summary>
        public static IpValue Triangle(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            double amplitude = args[0].DoubleValue;
            double dcOffset = args[1].DoubleValue;
            double periodLength = args[2].DoubleValue; ;
            double sampleRate = args[3].DoubleValue; ;
            double duration = args[4].DoubleValue;

            return new IpValue(Solrilor.SignalProcessing.Waveform.Waveform.Triangle(
                new Solrilor.SignalProcessing.Waveform.XAxis(0.0, 1.0 / sampleRate), (long)duration,
                amplitude, dcOffset, periodLength));
        }

        /// <summary>
        /// Four arguments take the x axis from the trace in args[3]; five arguments generate the
        /// signal from a sample rate and a duration instead.
        /// </summary>
        public static IpValue Sinus(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            double amplitude = args[0].DoubleValue;
            double dcOffset = args[1].DoubleValue;
            double frequency = args[2].DoubleValue;

            if (args.Length == 4)
            {
                var xyAxis = args[3].WaveformValue;
                return new IpValue(Solrilor.Mathematic.Formulas.Sinus(amplitude, dcOffset, frequency, xyAxis));
            }
            if (args.Length == 5)
            {
                double sampleRate = args[3].DoubleValue;
                // The number passed to EvalError is the position of the rejected argument, so a
                // zero or negative sample rate in args[3] reports position 3.
                if (sampleRate <= 0.0)
                    throw new Functions.EvalError(FormulaEditor.InvalidValue, 3);
                double duration = args[4].DoubleValue;
                if (duration < 0.0)
                    throw new Functions.EvalError(FormulaEditor.InvalidValue, 4);
                // Durations larger than long.MaxValue are rejected here so that they cannot be
                // used as a sample count beyond the long range.
                if (duration > long.MaxValue)
                    throw new Functions.EvalError(FormulaEditor.InvalidValue, 4);
                return new IpValue(Solrilor.Mathematic.Formulas.Sinus(amplitude, dcOffset, frequency, sampleRate, duration));
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Two arguments take the axis from the trace in args[1]; three arguments pass sample rate
        /// and duration straight to Formulas.Noise with no range check. Other counts throw.
        /// </summary>
        public static IpValue Noise(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            double amplitude = args[0].DoubleValue;

            if (args.Length == 2)
                return new IpValue(Solrilor.Mathematic.Formulas.Noise(amplitude, args[1].WaveformValue));

            if (args.Length == 3)
            {
                double sampleRate = args[1].DoubleValue;
                double duration = args[2].DoubleValue;

                return new IpValue(Solrilor.Mathematic.Formulas.Noise(amplitude, sampleRate, duration));
            }

            throw new InvalidOperationException();
        }

        /// <summary>
        /// Chooses between two forms. A single amplitude with a trace, or with rate and duration,
        /// goes to the first branch; amplifier plus offset with a trace, or with rate and duration,
        /// goes to the else branch.
        /// </summary>
        public static IpValue Ramp(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // A third argument that holds a double marks the three-argument
            // amplitude-rate-duration form. Ramp(2, 1000, 0.5) lands here with amplitude 2, rate
            // 1000 and duration 0.5, while Ramp(2, 1, trace) goes to the else branch as amplifier
            // 2, offset 1.
            if (args.Length == 2 || (args.Length == 3 && args[2].Value is double))
            {
                double ampl = args[0].DoubleValue;

                if (args.Length == 2)
                {
                    var xyAxis = args[1].WaveformValue;
                    return new IpValue(Solrilor.Mathematic.Formulas.Ramp(ampl, xyAxis));
                }

                if (args.Length == 3)
                {
                    // Same range rules as Sinus: the sample rate must be positive and the duration
                    // must lie in the range from 0 to long.MaxValue.
                    double sampleRate = args[1].DoubleValue;
                    if (sampleRate <= 0.0)
                        throw new Functions.EvalError(FormulaEditor.InvalidValue, 3);
                    double duration = args[2].DoubleValue;
                    if (duration < 0.0)
                        throw new Functions.EvalError(FormulaEditor.InvalidValue, 4);
                    if (duration > long.MaxValue)
                        throw new Functions.EvalError(FormulaEditor.InvalidValue, 4);

                    return new IpValue(Solrilor.Mathematic.Formulas.Ramp(ampl, sampleRate, duration));
                }
            }
            else
            {

                // Reached for three arguments whose third is not a double, and for every other
                // count besides two and three; only counts three and four return, and the rest
                // reach the throw below.
                double amplifier = args[0].DoubleValue;
                double offset = args[1].DoubleValue;

                if (args.Length == 3)
                {
                    var xyAxis = args[2].WaveformValue;
                    return new IpValue(Solrilor.Mathematic.Formulas.Ramp(amplifier, offset, xyAxis));
                }

                if (args.Length == 4)
                {

                    double sampleRate = args[2].DoubleValue;
                    if (sampleRate <= 0.0)
                        throw new Functions.EvalError(FormulaEditor.InvalidValue, 3);
                    double duration = args[3].DoubleValue;
                    if (duration < 0.0)
                        throw new Functions.EvalError(FormulaEditor.InvalidValue, 4);
                    if (duration > long.MaxValue)
                        throw new Functions.EvalError(FormulaEditor.InvalidValue, 4);

                    return new IpValue(Solrilor.Mathematic.Formulas.Ramp(amplifier, offset, sampleRate, duration));
                }
            }


            throw new InvalidOperationException();
        }
        /// <summary>
        /// Passes the trace on to Formulas.Freq together with two percentage bounds.
        /// </summary>
        public static IpValue Freq(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            Solrilor.SignalProcessing.Waveform.Waveform waveform = args[0].WaveformValue;

            double minPercentage = double.NaN;
            double maxPercentage = double.NaN;

            // The bounds are read only when exactly three arguments are given; with any other
            // count, both go to Formulas.Freq as NaN.
            if (args.Length == 3)
            {
                minPercentage = args[1].DoubleValue;
                maxPercentage = args[2].DoubleValue;
            }
            return new IpValue(Solrilor.Mathematic.Formulas.Freq(waveform, minPercentage, maxPercentage));
        }

        #region GET_PERIODIC_PART
        /// <summary>
        /// Slices the signal to whole periods. The start index is rounded, and the end index is
        /// moved by the same rounding offset before it is rounded too, so both ends keep their
        /// distance. With StartOfFirstPeriod 2.4 and EndOfLastPeriod 10.1: beg 2, shift -0.4, end
        /// round(9.7) = 10, slice length 9.
        /// </summary>
        private static VirtualArray<double> GetPeriodicPart(VirtualArray<double> signal, Solrilor.SignalProcessing.SignalMath.PeriodInfo p)
        {
            // Math.Round rounds midpoints to the nearest even integer by default, so 2.5 gives 2
            // and 3.5 gives 4.
            long beg = (long)Math.Round(p.StartOfFirstPeriod);
            double shift = beg - p.StartOfFirstPeriod;
            long end = (long)Math.Round(p.EndOfLastPeriod + shift);
            return signal.Slice(beg, end - beg + 1);

        }
        #endregion

        #endregion



        #region MEAN

        /// <summary>
        /// Accepts only a trace; args[0].WaveformValue is handed to Formulas.MeanP unchanged.
        /// </summary>
        public static IpValue MeanP(IIpContext ctx, string AssingmentVar, IpValue[] args) 
        {
            return new IpValue(Solrilor.Mathematic.Formulas.MeanP(args[0].WaveformValue));

        }
        #endregion

        #region MEAN
        /// <summary>
        /// The checks run in order: trace, then array, then any value ConvertListToDoubleArray can
        /// turn into doubles. A trace therefore never reaches the array or list branches.
        /// </summary>
        public static IpValue Mean(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].IsTrace)
                return new IpValue(Solrilor.Mathematic.Formulas.Mean(args[0].WaveformValue));
            if (args[0].IsArray)
            {
                // Arrays are averaged only when their content type is number; arrays of any other
                // content raise NotCompatibleDatatype.
                if (TDataType.dtNumber == args[0].ArrayContentType())
                {

                    if (args[0].IsDoubleArray)
                    {
                        // A one-dimensional double array is copied into a plain double[] before
                        // averaging.
                        VirtualArray<double> list = (VirtualArray<double>)args[0].Value;
                        return new IpValue(Solrilor.Mathematic.Formulas.Mean(list.ToArray()));
                    }
                    // A numeric array that is not a VirtualArray<double> goes through the Array
                    // overload, whose result is cast to IpValue instead of wrapped.
                    return (IpValue)Solrilor.Mathematic.Formulas.Mean(args[0].Array);
                }
                throw new Functions.EvalError(FormulaEditor.NotCompatibleDatatype);
            }

            // A null conversion result means the value could not be read as a list of numbers,
            // which is reported as NotCompatibleDatatype.
            double[] dblList = args[0].ConvertListToDoubleArray();
            if (dblList == null)
            {
                throw new Functions.EvalError(FormulaEditor.NotCompatibleDatatype);
            }
            return new IpValue(Solrilor.Mathematic.Formulas.Mean(dblList));
        }
        #endregion


        #region RMS

        /// <summary>
        /// Periodic RMS of a trace. Optional args[1] and args[2] narrow the time window; with fewer
        /// than three arguments, the window stays open on both sides.
        /// </summary>
        public static IpValue RmsP(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // exact period values of input signal
            Solrilor.SignalProcessing.Waveform.Waveform waveform = args[0].WaveformValue;

            // in case there's exactly one period, you may not know what the right t_min and t_max are
            // use this:
            double t_min = double.NegativeInfinity;
            double t_max = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                t_min = args[1].DoubleValue;
                t_max = args[2].DoubleValue;
            }

            // Sample index 0 and NaN for the two remaining ScalarTraceData values are passed the
            // same way here as in Rms, Min and Max.
            Solrilor.Mathematic.ScalarFunctionResult res = Solrilor.Mathematic.ScalarFormulas.RMSPeriodic(new Solrilor.Mathematic.ScalarTraceData(0, waveform, t_min, t_max, double.NaN, double.NaN));

            // An error reported by ScalarFormulas becomes a NaN result rather than an exception,
            // so the formula keeps evaluating.
            if (res.HasError)
            {
                return new IpValue(double.NaN);
            }

            return new IpValue(res.DoubleValue);

        }
        #endregion


        #region RMS

        /// <summary>
        /// Same window handling and error-to-NaN mapping as RmsP, but calls ScalarFormulas.RMS
        /// instead of RMSPeriodic.
        /// </summary>
        public static IpValue Rms(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // exact period values of input signal
            Solrilor.SignalProcessing.Waveform.Waveform waveform = args[0].WaveformValue;

            // in case there's exactly one period, you may not know what the right t_min and t_max are
            // use this:
            double t_min = double.NegativeInfinity;
            double t_max = double.PositiveInfinity;

            if (args.Length >= 3)
            {
                t_min = args[1].DoubleValue;
                t_max = args[2].DoubleValue;
            }

            Solrilor.Mathematic.ScalarFunctionResult res = Solrilor.Mathematic.ScalarFormulas.RMS(new Solrilor.Mathematic.ScalarTraceData(0, waveform, t_min, t_max, double.NaN, double.NaN));

            if (res.HasError)
            {
                return new IpValue(double.NaN);
            }

            return new IpValue(res.DoubleValue);

        }
        #endregion



        #region MIN_MAX

        /// <summary>
        /// Handles four input kinds in order: trace, FFT trace, array, then anything convertible to
        /// a double list. Only the trace branch uses a time window.
        /// </summary>
        public static IpValue Min(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (args[0].IsTrace)
            {
                double AmplificationTop = double.NaN;
                double ShiftTop = double.NaN;
                double t_min = double.NegativeInfinity;
                double t_max = double.PositiveInfinity;
                if (args.Length >= 3)
                {
                    t_min = args[1].DoubleValue;
                    t_max = args[2].DoubleValue;


                    // Reversed bounds are swapped, so Min(trace, 5, 2) measures the window from 2
                    // to 5.
                    if (t_min > t_max)
                    {
                        double tmp = t_min;
                        t_min = t_max;
                        t_max = tmp;
                    }
                }

                Solrilor.Mathematic.ScalarTraceData data = new Solrilor.Mathematic.ScalarTraceData(0, args[0].WaveformValue, t_min, t_max, AmplificationTop, ShiftTop);
                Solrilor.Mathematic.ScalarFunctionResult res = Solrilor.Mathematic.ScalarFormulas.Minimum(data);

                // As in Rms, a ScalarFormulas error yields NaN.
                if (res.HasError)
                {
                    return new IpValue(double.NaN);
                }

                return new IpValue(res.DoubleValue);
            }
            else if (args[0].IsTraceFFT)
            {
                // Linear scan over the whole amplitude range, both bounds included. An empty
                // amplitude array leaves the start value, so the result is positive infinity.
                Solrilor.SignalProcessing.Waveform.WaveformFFT waveform = args[0].WaveformFFTValue;
                double val = double.PositiveInfinity;
                for (long i = waveform.Amplitude.LowerBound; i <= waveform.Amplitude.UpperBound; ++i)
                {
                    if (waveform.Amplitude[i] < val)
                        val = waveform.Amplitude[i];
                }
                return new IpValue(val);
            }
            else if (args[0].IsArray)
            {
                // Same content-type rule as Mean: only number arrays are accepted.
                if (TDataType.dtNumber == args[0].ArrayContentType())
                {

                    if (args[0].IsDoubleArray)
                    {
                        return new IpValue(Solrilor.Mathematic.Formulas.Min(args[0].DoubleArray.ToArray()));
                    }

                    // The index of the minimum is returned by Formulas.Min but discarded; only the
                    // value is cast to IpValue.
                    int[] indexOfMin;
                    return (IpValue)Solrilor.Mathematic.Formulas.Min(args[0].Array, out indexOfMin);
                }
                throw new Functions.EvalError(FormulaEditor.NotCompatibleDatatype);
            }

            double[] dblList = args[0].ConvertListToDoubleArray();
            if (dblList == null)
            {
                throw new Functions.EvalError(FormulaEditor.NotCompatibleDatatype);
            }
            return new IpValue(Solrilor.Mathematic.Formulas.Min(dblList));
        }

        /// <summary>
        /// Mirror of Min, with the same branch order, window swap and error-to-NaN mapping, but
        /// using Maximum and the largest amplitude.
        /// </summary>
        public static IpValue Max(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {


            if (args[0].IsTrace)
            {
                double AmplificationTop = double.NaN;
                double ShiftTop = double.NaN;
                double t_min = double.NegativeInfinity;
                double t_max = double.PositiveInfinity;
                if (args.Length >= 3)
                {
                    t_min = args[1].DoubleValue;
                    t_max = args[2].DoubleValue;


                    if (t_min > t_max)
                    {
                        double tmp = t_min;
                        t_min = t_max;
                        t_max = tmp;
                    }

                }

                Solrilor.Mathematic.ScalarTraceData data = new Solrilor.Mathematic.ScalarTraceData(0, args[0].WaveformValue, t_min, t_max, AmplificationTop, ShiftTop);
                Solrilor.Mathematic.ScalarFunctionResult res = Solrilor.Mathematic.ScalarFormulas.Maximum(data);

                if (res.HasError)
                {
                    return new IpValue(double.NaN);
                }

                return new IpValue(res.DoubleValue);

            }
            else if (args[0].IsTraceFFT)
            {
                Solrilor.SignalProcessing.Waveform.WaveformFFT waveform = args[0].WaveformFFTValue;
                // Starts at negative infinity, so an empty FFT amplitude yields negative infinity.
                double val = double.NegativeInfinity;
                for (long i = waveform.Amplitude.LowerBound; i <= waveform.Amplitude.UpperBound; ++i)
                {
                    if (waveform.Amplitude[i] > val)
                        val = waveform.Amplitude[i];
                }
                return new IpValue(val);
            }
            else if (args[0].IsArray)
            {
                if (TDataType.dtNumber == args[0].ArrayContentType())
                {

                    if (args[0].IsDoubleArray)
                    {
                        VirtualArray<double> list = (VirtualArray<double>)args[0].Value;
                        return new IpValue(Solrilor.Mathematic.Formulas.Max(list.ToArray()));
                    }

                    int[] indexOfMax;
                    return (IpValue)Solrilor.Mathematic.Formulas.Max(args[0].Array, out indexOfMax);
                }
                throw new Functions.EvalError(FormulaEditor.NotCompatibleDatatype);
            }

            double[] dblList = args[0].ConvertListToDoubleArray();
            if (dblList == null)
            {
                throw new Functions.EvalError(FormulaEditor.NotCompatibleDatatype);
            }
            return new IpValue(Solrilor.Mathematic.Formulas.Max(dblList));
        }

        /// <summary>
        /// Reads args[0] as a trace with no type check. It builds a ScalarTraceData for the window,
        /// which is swapped when reversed, and returns its TMininum property without calling
        /// ScalarFormulas.
        /// </summary>
        public static IpValue TOfMin(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {

            double AmplificationTop = double.NaN;
            double ShiftTop = double.NaN;
            double t_min = double.NegativeInfinity;
            double t_max = double.PositiveInfinity;
            if (args.Length >= 3)
            {
                t_min = args[1].DoubleValue;
                t_max = args[2].DoubleValue;


                if (t_min > t_max)
                {
                    double tmp = t_min;
                    t_min = t_max;
                    t_max = tmp;
                }

            }

            Solrilor.Mathematic.ScalarTraceData data = new Solrilor.Mathematic.ScalarTraceData(0, args[0].WaveformValue, t_min, t_max, AmplificationTop, ShiftTop);

            return new IpValue(data.TMininum);
        }

        /// <summary>
        /// Mirror of TOfMin, returning the ScalarTraceData TMaximum property for the window.
        /// </summary>
        public static IpValue TOfMax(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {

            double AmplificationTop = double.NaN;
            double ShiftTop = double.NaN;
            double t_min = double.NegativeInfinity;
            double t_max = double.PositiveInfinity;
            if (args.Length >= 3)
            {
                t_min = args[1].DoubleValue;
                t_max = args[2].DoubleValue;


                if (t_min > t_max)
                {
                    double tmp = t_min;
                    t_min = t_max;
                    t_max = tmp;
                }

            }

            Solrilor.Mathematic.ScalarTraceData data = new Solrilor.Mathematic.ScalarTraceData(0, args[0].WaveformValue, t_min, t_max, AmplificationTop, ShiftTop);

            return new IpValue(data.TMaximum);

        }
        #endregion


        #region REGRESSION
        /// <summary>
        /// Accepts a trace, a double array or a double list. When Formulas returns Parameters, the
        /// result is those parameters as a numeric array; when Parameters is null, it is the
        /// returned waveform.
        /// </summary>
        public static IpValue RegressionPoly(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (!(args[0].IsTrace || args[0].IsDoubleArray || args[0].IsDoubleList))
                throw new Functions.EvalError(FormulaEditor.InvalidArgument);

            // The cast truncates toward zero, so 2.9 becomes 2.
            int n = (int)args[1].DoubleValue;

            double useRange = 0.0;
            double p1 = 0.0;
            double p2 = 0.0;

            Solrilor.Mathematic.Formulas.RegressionResult regres = null;

            // For traces, the optional range flag and the two range values come from positions 2,
            // 3 and 4. A range counts as enabled only when the flag equals exactly 1.0.
            // RegressionPoly(trace, 2, 1, 0.5, 1.5) fits with n = 2 and range 0.5 to 1.5.
            if (args[0].IsTrace)
            {
                if (args.Length >= 3)
                    useRange = args[2].DoubleValue;
                if (args.Length >= 4)
                    p1 = args[3].DoubleValue;
                if (args.Length >= 5)
                    p2 = args[4].DoubleValue;

                regres = Solrilor.Mathematic.Formulas.RegressionPoly(args[0].WaveformValue, n, useRange == 1.0, p1, p2);
            }
            else if (args[0].IsDoubleArray)
            {
                // For arrays, the options start one position later, at 3, 4 and 5; args[2] is not
                // read in this branch.
                if (args.Length >= 4)
                    useRange = args[3].DoubleValue;
                if (args.Length >= 5)
                    p1 = args[4].DoubleValue;
                if (args.Length >= 6)
                    p2 = args[5].DoubleValue;

                // args[1] is used twice here: as n above, and as the reciprocal passed as the
                // second argument; with args[1] = 4 that is 0.25.
                regres = Solrilor.Mathematic.Formulas.RegressionPoly(args[0].DoubleArray, 1.0 / args[1].DoubleValue, n, useRange == 1.0, p1, p2);
            }
            else if (args[0].IsDoubleList)
            {
                if (args.Length >= 4)
                    useRange = args[3].DoubleValue;
                if (args.Length >= 5)
                    p1 = args[4].DoubleValue;
                if (args.Length >= 6)
                    p2 = args[5].DoubleValue;

                // Lists are converted to double[] and wrapped in a VirtualArray so they can use
                // the same overload as arrays.
                double[] dblList = args[0].ConvertListToDoubleArray();

                regres = Solrilor.Mathematic.Formulas.RegressionPoly(new VirtualArray<double>(dblList), 1.0 / args[1].DoubleValue, n, useRange == 1.0, p1, p2);
            }
            else
                throw new Functions.EvalError(FormulaEditor.InvalidArgument);

            if (regres.Parameters == null)
                return new IpValue(regres.Waveform);
            return new IpValue(new VirtualArray<double>(regres.Parameters));
        }

        /// <summary>
        /// Fits the XY data of the trace in args[0]. ctx.CheckForCancellation is passed on, which
        /// lets the fit check for cancellation.
        /// </summary>
        public static IpValue ExponentialFit(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            Solrilor.SignalProcessing.Waveform.Waveform waveform = args[0].WaveformValue;
            // The range flag counts only when args[1] equals exactly 1.0; a single argument leaves
            // it off.
            bool useRange = args.Length >= 2 && args[1].DoubleValue == 1.0;
            double min = double.NaN, max = 0.0;
            // Min and max are read only with exactly four arguments. With three, args[2] is
            // ignored and the defaults NaN and 0.0 are passed.
            if (args.Length == 4)
            {
                min = args[2].DoubleValue;
                max = args[3].DoubleValue;
            }
            Solrilor.Mathematic.Formulas.ExponentialFitResult result =
                Solrilor.Mathematic.Formulas.ExponentialFit(waveform.GetXYData(), min, max, waveform, useRange, ctx.CheckForCancellation);

            // An invalid fit becomes NaN. A valid one returns the fitted waveform when Formulas
            // produced one, and otherwise the coefficients.
            if (!result.ValidResult)
                return new IpValue(double.NaN);

            if (result.Waveform != null)
                return new IpValue(result.Waveform);
            else
                return new IpValue(result.Coefficients);
        }

        #endregion

        #region HISTOGRAM

        /// <summary>
        /// Mean absolute step between neighbouring samples. [0, 2, 1] gives steps 2 and 1, so diff
        /// = 1.5. Fewer than two samples give no steps, and diff is NaN.
        /// </summary>
        public static void AveragedDiffBetweenSamples(VirtualArray<double> array, out double diff)
        {
            List<double> diffs = new List<double>();
            for (long i = array.LowerBound; i < array.UpperBound; ++i)
            {
                diffs.Add(Math.Abs(array[i + 1] - array[i]));
            }
            diff = (diffs.Count != 0) ? diffs.Average() : double.NaN;
        }

        /// <summary>
        /// Averages the peak levels and the trough levels of an oscillating signal. A turn counts
        /// only once the signal has moved back from its running extreme by the hysteresis.
        /// </summary>
        public static void AveragedMinMax(VirtualArray<double> array, out double min, out double max)
        {
            double diff;
            AveragedDiffBetweenSamples(array, out diff);

            // The hysteresis is four average steps, so single-sample jitter does not count as a
            // turn; 0.01 is used when the step could not be computed.
            double hysteresis = (double.IsNaN(diff)) ? 0.01 : 4.0 * diff;

            List<double> listMin = new List<double>();
            // Both running extremes update on every sample, whatever the mode. currentMin is reset
            // only after a trough is stored, so samples before the first peak can set the first
            // trough.
            double currentMin = double.MaxValue;
            List<double> listMax = new List<double>();
            double currentMax = double.MinValue;
            bool maxMode = false;

            for (long i = array.LowerBound; i <= array.UpperBound; ++i)
            {
                if (currentMin > array[i])
                    currentMin = array[i];
                if (currentMax < array[i])
                    currentMax = array[i];

                // While maxMode is false the code looks for a peak. For
                // 0,1,2,3,4,5,4,3,2,1,0,1,2,3,4 the step is 1 and the hysteresis 4. At the second
                // 1, the drop from 5 is 4, so peak 5 is stored and the mode flips.
                if (!maxMode)
                {
                    var tmp = array[i] - currentMax;
                    if (tmp < 0 && Math.Abs(tmp) >= hysteresis)
                    {
                        listMax.Add(currentMax);
                        currentMax = double.MinValue;
                        maxMode = true;
                    }
                }
                else
                {
                    // The code now looks for a trough: the sample must rise by the hysteresis
                    // above the running minimum. In the trace above, the minimum is 0, and the
                    // final 4 stores trough 0 and flips back.
                    var tmp = currentMin - array[i];
                    if (tmp < 0 && Math.Abs(tmp) >= hysteresis)
                    {
                        listMin.Add(currentMin);
                        currentMin = double.MaxValue;
                        maxMode = false;
                    }
                }
            }

            // With no completed peak or trough, the matching average is NaN.
            min = (listMin.Count != 0) ? listMin.Average() : double.NaN;
            max = (listMax.Count != 0) ? listMax.Average() : double.NaN;
        }

        /// <summary>
        /// Takes the sample values of the trace in args[0] and derives the averaged trough and peak
        /// levels of its samples through AveragedMinMax.
        /// </summary>
        public static IpValue Histogram(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            Solrilor.SignalProcessing.Waveform.Waveform waveform = args[0].WaveformValue;
            double[] table = waveform.Samples.ToArray();

            double min, max;
            AveragedMinMax(waveform.Samples, out min, out max);


           return null;
        }

        /// <summary>
        /// Counts the values of source in totalBuckets equal-width buckets spanning the range from
        /// the smallest to the largest value. The source is enumerated three times, for Min, Max
        /// and counting.
        /// </summary>
        public static List<int> Bucketize(IEnumerable<double> source, int totalBuckets)
        {
            var min = source.Min();
            var max = source.Max();

            // The list is pre-filled with zero counts so that it can be incremented by index.
            var buckets = totalBuckets > 0 ? new List<int>(new int[totalBuckets]) : new List<int>();

            // With min 0, max 10 and 5 buckets, the size is 2, so value 3 goes to bucket 1.
            var bucketSize = (max - min) / totalBuckets;

            foreach (var value in source)
            {
                int index = 0;
                // When all values are equal, the size is 0 and every value is counted in bucket 0.
                if (bucketSize > 0)
                {
                    index = (int)((value - min) / bucketSize);
                    // The maximum value divides to exactly totalBuckets, one past the end, so it
                    // is moved into the last bucket: 10 / 2 = 5 becomes 4.
                    if (index == totalBuckets)
                        index--;
                }
                buckets[index]++;
            }

            return buckets;
        }
        #endregion

        #region SPLINE_INTERPOLATION

        /// <summary>
        /// Interpolates a double array, a double list or the XY data of a trace. args[2] is either
        /// a trace whose axis is passed on, or a number passed on as a single value; the unused
        /// option of the two is passed as null or NaN.
        /// </summary>
        public static IpValue SplineInterpolation(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            if (!(args[0].IsDoubleArray || args[0].IsDoubleList || args[0].IsTrace))
                throw new Functions.EvalError(FormulaEditor.InvalidArgument);

            VirtualArray<double> source = null;
            if (args[0].IsDoubleArray)
                source = args[0].DoubleArray;
            else if (args[0].IsDoubleList)
                source = (VirtualArray<double>)args[0].ConvertListToDoubleArray();
            else if (args[0].IsTrace)
            {
                Solrilor.SignalProcessing.Waveform.Waveform waveform = args[0].WaveformValue;
                source = new VirtualArray<double>(waveform.GetXYData());
            }

            // The start derivative comes from args[3] and the end derivative from args[4]; each is
            // 0.0 when not given.
            double derivativeStart = 0.0;
            if (args.Length >= 4)
            {
                derivativeStart = args[3].DoubleValue;
            }
            double derivativeEnd = 0.0;
            if (args.Length >= 5)
            {
                derivativeEnd = args[4].DoubleValue;
            }

            return new IpValue(Solrilor.Mathematic.Formulas.SplineInterpolation(source.ToArray(),
                derivativeStart, derivativeEnd,
                args[2].IsTrace ? args[2].WaveformValue : null,
                args[2].IsNumber ? args[2].DoubleValue : double.NaN));
        }
        #endregion

        #region CRS

        /// <summary>
        /// True only for a single character from 'A' to 'Z'. "A" passes, while "a", "AB" and the
        /// empty string fail.
        /// </summary>
        private static bool CheckCrsName(string s)
        {
            if (s.Length != 1)
                return false;
            char first = s[0];
            return ('A' <= first && first <= 'Z');
        }

        #endregion

    }


}
