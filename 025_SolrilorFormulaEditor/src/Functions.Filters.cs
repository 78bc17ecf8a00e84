/*
 * Formula functions that the editor calls with an evaluation context, an assignment variable name
 * and positional arguments. Each one reads its arguments by index, checks or converts them, passes
 * them to routines in Formulas, Signal, FIRFilter, Waveform or ArrayHelper, and wraps the result
 * as an IpValue. They cover sine generation, slicing, shifting and resampling of waveforms,
 * statistics, IIR and FIR filters, and elementary math that branches on the argument type. Bessel,
 * Butter and Cheby return the numeric characteristic codes 1, 2 and 3 that the filter functions
 * take as their second argument. No state is shared between calls, and only Shift uses the
 * context, to look up a display service.
 */
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using System;
using System.Linq;
using System.Numerics;

namespace Solrilor.FormulaEditor
{
    public static partial class Functions
	{
        #region FormulaFunctions
        /// <summary>
        /// Builds a sine waveform from a sample count and a frequency. It starts at x 0 with a
        /// fixed spacing of 1e-6 and passes 1 and 0 as the remaining Sine arguments.
        /// </summary>
        public static IpValue GenSin(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            double laenge = args[0].DoubleValue;
            double frequenz = args[1].DoubleValue;

            // NaN fails both comparisons and is only caught by the third check. +Infinity is
            // caught first as LengthTooBig and -Infinity as LengthMustBePositive.
            if (laenge < 0) throw new EvalError(FormulaEditor.LengthMustBePositive, 0);
            if (laenge > long.MaxValue) throw new EvalError(FormulaEditor.LengthTooBig, 0);
            if (double.IsNaN(laenge) || double.IsInfinity(laenge)) {
                throw new EvalError(FormulaEditor.InvalidNumber, 0);
            }
            // Math.Round rounds halves to even, so 2.5 gives 2 samples and 3.5 gives 4. A count of
            // 1000 then covers 1000 × 1e-6 = 1e-3 on the x axis.
            laenge = Math.Round(laenge);
            double dt = 1e-6;
            var SData = Waveform.Sine(new XAxis(0, dt), (long)laenge, 1, frequenz, 0);
            return new IpValue(SData);
        }

        /// <summary>
        /// With three arguments the waveform is cut between t1 and t2. A fourth argument dx is also
        /// used as dy unless a fifth argument supplies dy separately.
        /// </summary>
        public static IpValue Slice(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform w = args[0].WaveformValue;
            double t1 = args[1].DoubleValue;
            double t2 = args[2].DoubleValue;
            if (args.Length == 3 ) {
                return new IpValue(Solrilor.Mathematic.Formulas.Slice(w, t1, t2));
            }
            double dx = args[3].DoubleValue;
            double dy = args.Length == 5 ? args[4].DoubleValue : dx;
            return new IpValue(Solrilor.Mathematic.Formulas.Slice(w, t1, t2, dx, dy));
        }

        /// <summary>
        /// Works with sample indices instead of x values. The library result is returned directly,
        /// without new IpValue.
        /// </summary>
        public static IpValue SliceSamples(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform w = args[0].WaveformValue;
            long i1 = args[1].LongValue;
            long i2 = args[2].LongValue;
            return Solrilor.Mathematic.Formulas.SliceSamples(w, i1, i2);
        }

        /// <summary>
        /// Branches on the type of the second argument: a number offset, a reference waveform, or
        /// the name of a waveform display window whose x scaling is applied.
        /// </summary>
        public static IpValue Shift(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform w = args[0].WaveformValue;
            if (args[1].Type == TDataType.dtNumber) {
                return new IpValue(Solrilor.Mathematic.Formulas.Shift(w, args[1].DoubleValue));
            } else if (args[1].Type == TDataType.dtTrace) {
                return new IpValue(Solrilor.Mathematic.Formulas.Shift(w, args[1].WaveformValue));
            } else if (args[1].IsString) {
                string winName = args[1].StringValue;
                // The display service comes from the context's service provider. A window name
                // that resolves to no display throws WindowNotFound.
                var exd = (IExternDisplayElements)ctx.ServiceProvider.GetService(typeof(IExternDisplayElements));
                var calc = exd.GetWaveformDisplayByName(winName);
                if (calc is null) throw new InvalidOperationException(FormulaEditor.WindowNotFound);//Window of waveform calculater is mandatory

                // Describes the input as time metadata: sample count, sample rate as 1/Dt, trigger
                // sample rounded to a whole index, trigger time and absolute time.
                var inputTMD = new Solrilor.MeasurementMetaData.TimeMetaData(w.Length, 1 / w.XAxis.Dt, (long)Math.Round(w.XAxis.TrigSample), w.XAxis.TrigTime, w.XAxis.AbsTime.Value);
                double X0, dX;
                // The window's x axis returns an origin X0 and a spacing dX for this metadata. The
                // result keeps the samples, trigger sample, units and absolute time, and replaces
                // only origin and spacing.
                calc.MainDrawing.xAxis.GetXAxisScaling(inputTMD, out X0, out dX);
                return new Waveform(w.Samples, new XAxis(X0, dX, w.XAxis.TrigSample, w.XAxis.Unit, w.XAxis.AbsTime), w.YUnit);
            } else {
                throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// For a double array, the first s elements are dropped, with s truncated to int (2.9 drops
        /// 2). For a waveform, the samples are re-spaced by the factor skip using linear
        /// interpolation.
        /// </summary>
        public static IpValue Skip(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            if (args[0].IsDoubleArray) {
                var a = args[0].DoubleArray;
                double s = args[1].DoubleValue;
                return new IpValue(new VirtualArray<double>(a.Skip((int)s).ToArray()));
            } else {
                Waveform w = args[0].WaveformValue;
                double skip = args[1].DoubleValue;

                if (skip == 0) throw new EvalError(FormulaEditor.InvalidValue, 0);
                // A negative value means a fraction of the original spacing. For example, -4
                // becomes 0.25, which gives four output steps per input step.
                if (skip < 0) skip = -1.0 / skip;
                // Rejects spacings finer than 1e-9 of the original and outputs larger than 1e12
                // samples.
                if (1 / skip > 1E9) throw new EvalError(FormulaEditor.InvalidValue, 0);
                if (w.Length / skip > 1E12) throw new EvalError(FormulaEditor.InvalidValue, 0);
                // Number of output points that fit within the input span. For Length 10 and skip
                // 3, floor(9/3 + 1e-12) + 1 = 4 points at input positions 0, 3, 6 and 9. For skip
                // 0.5 it gives 19 points. The 1e-12 keeps a quotient such as 2.9999999999 from
                // rounding down.
                long count = (long)(Math.Floor((w.Length - 1) / skip + 1e-12) + 1);
                // The output starts at the input's T0, and its spacing is Dt multiplied by skip.
                var wo = w.ResampleLinearInterpolate(w.XAxis.T0, w.XAxis.Dt * skip, count);
                // The result gets the input's trigger time.
                wo.XAxis.TrigTime = w.XAxis.TrigTime;
                return new IpValue(wo);
            }
        }

        public static IpValue Resampling(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform wv = args[0].WaveformValue;
            double resampleFactor = args[1].DoubleValue;

            return new IpValue(Solrilor.Mathematic.Formulas.Resampling(wv, resampleFactor));
        }

        public static IpValue IpolRot(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform w = args[0].WaveformValue;
            return new IpValue(w.IpolRotNr());
        }

        /// <summary>
        /// Optional arguments that are not given are passed as NaN. One argument passes NaN twice,
        /// and two arguments pass NaN only as the last value. Any count other than 2 or 3 takes the
        /// default branch.
        /// </summary>
        public static IpValue FrqDemod(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform w = args[0].WaveformValue;
            switch (args.Length) {
                case 2:
                    return new IpValue(Solrilor.Mathematic.Formulas.FrqDemod(w, args[1].DoubleValue,double.NaN));
                case 3:
                    return new IpValue(Solrilor.Mathematic.Formulas.FrqDemod(w, args[1].DoubleValue, args[2].DoubleValue));
                default:
                    return new IpValue(Solrilor.Mathematic.Formulas.FrqDemod(w, double.NaN, double.NaN));
            }
        }

        /// <summary>
        /// Two arguments compare two waveforms. Any other count reads six arguments: waveform
        /// args[0] goes with args[2] and args[3], and waveform args[1] goes with args[4] and
        /// args[5], in the order the library call expects.
        /// </summary>
        public static IpValue Phase(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            if (args.Length == 2) {
                return new IpValue(Solrilor.Mathematic.Formulas.Phase(args[0].WaveformValue, args[1].WaveformValue));
            } else {
                return new IpValue(Solrilor.Mathematic.Formulas.Phase(args[0].WaveformValue, args[2].DoubleValue, args[3].DoubleValue, args[1].WaveformValue, args[4].DoubleValue, args[5].DoubleValue));
            }
        }

        /// <summary>
        /// Both inputs pass through Copy before CoerceXAxis, which takes them by reference and may
        /// replace them. If it returns false, the result is NaN.
        /// </summary>
        public static IpValue PhaseExtended(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform pos = args[0].WaveformValue.Copy();
            Waveform f = args[1].WaveformValue.Copy();
            if (!Waveform.CoerceXAxis(ref pos, ref f)) {
                return new IpValue(double.NaN);
            }
            double posRichtig = 0, am = 0;
            // With two arguments, the level and band are derived from the signal. The midpoint of
            // min and max is the level, and 10% of the range is the band. For min -2 and max 8
            // this gives level 3 and band 1. Otherwise, args[2] and args[3] give them explicitly.
            if (args.Length <= 2) {
                long? posRichtigIndex, amIndex;
                // The first index returned is read as the position of the minimum and the second
                // as the maximum. A missing index returns NaN.
                Solrilor.SignalProcessing.Solrilor.SignalKernelFunctions.ScanMinMax(pos.Samples, out posRichtigIndex, out amIndex);
                if (!posRichtigIndex.HasValue || !amIndex.HasValue) return new IpValue(double.NaN);
                double min = pos.Samples[posRichtigIndex.Value];
                double max = pos.Samples[amIndex.Value];
                am = 0.1 * (max - min);
                posRichtig = (max + min) / 2;
            } else {
                posRichtig = args[2].DoubleValue;
                am = args[3].DoubleValue;
            }
            // A zero band, from a flat signal or an explicit 0, returns NaN before PhaseExtended
            // is called.
            if (am == 0) return new IpValue(double.NaN);

            double i2 = 0, am2 = 0;
            // The second waveform gets the same treatment. Its explicit values come from args[4]
            // and args[5].
            if (args.Length <= 2) {
                long? i2Index, am2Index;
                Solrilor.SignalProcessing.Solrilor.SignalKernelFunctions.ScanMinMax(f.Samples, out i2Index, out am2Index);
                if (!i2Index.HasValue || !am2Index.HasValue) return new IpValue(double.NaN);
                double min2 = f.Samples[i2Index.Value];
                double max2 = f.Samples[am2Index.Value];
                am2 = 0.1 * (max2 - min2);
                i2 = (max2 + min2) / 2;
            } else {
                i2 = args[4].DoubleValue;
                am2 = args[5].DoubleValue;
            }
            if (am2 == 0) return new IpValue(double.NaN);
            // The result uses the coerced x axis of the first waveform.
            return new IpValue(new Waveform(Signal.PhaseExtended(pos.Samples, posRichtig, am, f.Samples, i2, am2), pos.XAxis));
        }

        /// <summary>
        /// The second argument is passed unchanged to StdDev for all three input kinds. A list is
        /// first converted to a double array and wrapped in a VirtualArray.
        /// </summary>
        public static IpValue StdDev(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            double n = args[1].DoubleValue;
            if (args[0].IsTrace) {
                Waveform w = args[0].WaveformValue;
                return new IpValue(Solrilor.Mathematic.Formulas.StdDev(w, n));
            } else if (args[0].IsDoubleArray) {
                return new IpValue(Solrilor.Mathematic.Formulas.StdDev(args[0].DoubleArray, n));
            } else if (args[0].IsList) {
                return new IpValue(Solrilor.Mathematic.Formulas.StdDev(new VirtualArray<double>(args[0].ConvertListToDoubleArray()), n));
            } else {
                throw new ArgumentException("Expecting trace, array or list");
            }
        }

        /// <summary>
        /// Uses the same dispatch as StdDev, with Variance as the target.
        /// </summary>
        public static IpValue Variance(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            double n = args[1].DoubleValue;
            if (args[0].IsTrace) {
                Waveform w = args[0].WaveformValue;
                return new IpValue(Solrilor.Mathematic.Formulas.Variance(w, n));
            } else if (args[0].IsDoubleArray) {
                return new IpValue(Solrilor.Mathematic.Formulas.Variance(args[0].DoubleArray, n));
            } else if (args[0].IsList) {
                return new IpValue(Solrilor.Mathematic.Formulas.Variance(new VirtualArray<double>(args[0].ConvertListToDoubleArray()), n));
            } else {
                throw new ArgumentException("Expecting trace, array or list");
            }
        }

        public static IpValue Smooth(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform w = args[0].WaveformValue;
            double j = args[1].DoubleValue;
            return new IpValue(Formulas.Smooth(w, j));
        }

        public static IpValue Median(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            return new IpValue(Formulas.Median(args[0].WaveformValue, args[1].DoubleValue));
        }

        /// <summary>
        /// The characteristic code is rounded and must be 1, 2 or 3. Code 3 (Cheby) needs five
        /// arguments: waveform, code, cutOff, order, weight. Codes 1 and 2 need four and pass 0 in
        /// place of cutOff. In the order checks, the index given to EvalError is the position of
        /// the order argument.
        /// </summary>
        public static IpValue LowPass(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform w = args[0].WaveformValue;
            double char1 = Math.Round(args[1].DoubleValue);
            if (char1 != 1 && char1 != 2 && char1 != 3) {
                throw new EvalError(FormulaEditor.InvalidValue, 1);// "Char1 must be 1, 2 or 3"
            }
            double cutOff, order, weight;
            if (char1 == 3) {
                if (args.Length != 5) {
                    throw new EvalError(FormulaEditor.Need5Arguments, 1);
                }
                cutOff = args[2].DoubleValue;
                // The order is rounded before the range check, so 10.4 is accepted as 10 and 10.6
                // becomes 11 and is rejected. 0.5 rounds to 0 and is rejected.
                order = Math.Round(args[3].DoubleValue);
                if (order < 1 || order > 10) {
                    throw new EvalError(FormulaEditor.InvalidValue, 3);// "Order must be between 1 and 10"
                }
                weight = args[4].DoubleValue;
                return new IpValue(Formulas.LowPass(w, FilterCharacteristic.Cheby, cutOff, (int)order, weight));
            } else {
                if (args.Length != 4) {
                    throw new EvalError(FormulaEditor.Need4Arguments, 1);
                }
                order = Math.Round(args[2].DoubleValue);
                if (order < 1 || order > 10) {
                    throw new EvalError(FormulaEditor.InvalidValue, 2);// "Order must be between 1 and 10"
                }
                weight = args[3].DoubleValue;
                // Code 1 selects Bessel; the only remaining code, 2, selects Butter.
                if (char1 == 1)
                    return new IpValue(Formulas.LowPass(w, FilterCharacteristic.Bessel, 0, (int)order, weight));
                else
                    return new IpValue(Formulas.LowPass(w, FilterCharacteristic.Butter, 0, (int)order, weight));
            }
        }

        /// <summary>
        /// The order is truncated by the int cast, not rounded. The sampling rate given to the
        /// filter is 1/Dt, the samples are copied into an array, and the filtered output keeps the
        /// input's x axis.
        /// </summary>
        public static IpValue LowPassFIR(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            var w = args[0].WaveformValue;
            int order = (int)args[1].DoubleValue;
            double frequency = args[2].DoubleValue;

            FIRFilter firFilter = new FIRFilter();
            var filterdData = firFilter.CalculateLowpass(w.Samples.ToArray(), order, frequency, 1 / w.XAxis.Dt);
            var waveform = new Waveform(new VirtualArray<double>(filterdData), w.XAxis);
            return new IpValue(waveform);
        }

        /// <summary>
        /// Mirrors LowPass argument for argument: the same codes, counts, order range and error
        /// indices, with HighPass as the target.
        /// </summary>
        public static IpValue HighPass(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform w = args[0].WaveformValue;
            double char1 = Math.Round(args[1].DoubleValue);
            if (char1 != 1 && char1 != 2 && char1 != 3) {
                throw new EvalError(FormulaEditor.InvalidValue, 1);// "Char1 must be 1, 2 or 3"
            }
            double cutOff, order, weight;
            if (char1 == 3) {
                if (args.Length != 5) {
                    throw new EvalError(FormulaEditor.Need5Arguments, 1);
                }
                cutOff = args[2].DoubleValue;
                order = Math.Round(args[3].DoubleValue);
                if (order < 1 || order > 10) {
                    throw new EvalError(FormulaEditor.InvalidValue, 3);// "Order must be between 1 and 10"
                }
                weight = args[4].DoubleValue;
                return new IpValue(Formulas.HighPass(w, FilterCharacteristic.Cheby, cutOff, (int)order, weight));
            } else {
                if (args.Length != 4) {
                    throw new EvalError(FormulaEditor.Need4Arguments, 1);
                }
                order = Math.Round(args[2].DoubleValue);
                if (order < 1 || order > 10) {
                    throw new EvalError(FormulaEditor.InvalidValue, 2);// "Order must be between 1 and 10"
                }
                weight = args[3].DoubleValue;
                if (char1 == 1)
                    return new IpValue(Formulas.HighPass(w, FilterCharacteristic.Bessel, 0, (int)order, weight));
                else
                    return new IpValue(Formulas.HighPass(w, FilterCharacteristic.Butter, 0, (int)order, weight));
            }
        }

        /// <summary>
        /// Code 3 needs six arguments, with cutOff at index 2 and the order at index 3. Codes 1 and
        /// 2 need five, with the order at index 2 and 0 passed in place of cutOff.
        /// </summary>
        public static IpValue BandPass(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform w = args[0].WaveformValue;
            double char1 = Math.Round(args[1].DoubleValue);
            if (char1 != 1 && char1 != 2 && char1 != 3) {
                throw new EvalError(FormulaEditor.InvalidValue, 1);// "Char1 must be 1, 2 or 3"
            }
            double cutOff, order, fLow, fHigh;
            if (char1 == 3) {
                if (args.Length != 6) {
                    throw new EvalError(FormulaEditor.Need6Arguments, 1);
                }
                cutOff = args[2].DoubleValue;
                order = Math.Round(args[3].DoubleValue);
                if (order < 1 || order > 10) {
                    throw new EvalError(FormulaEditor.InvalidValue, 3);// "Order must be between 1 and 10"
                }
                fLow = args[4].DoubleValue;
                fHigh = args[5].DoubleValue;
                // Accepted only when fHigh is below twice fLow. For example, fLow 100 allows any
                // fHigh under 200, and the error index points at fHigh.
                if (fHigh >= 2 * fLow) {
                    throw new EvalError(FormulaEditor.InvalidValue, 5);
                }
                return new IpValue(Formulas.BandPass(w, FilterCharacteristic.Cheby, cutOff, (int)order, fLow, fHigh));
            } else {
                if (args.Length != 5) {
                    throw new EvalError(FormulaEditor.Need5Arguments, 1);
                }
                order = Math.Round(args[2].DoubleValue);
                if (order < 1 || order > 10) {
                    throw new EvalError(FormulaEditor.InvalidValue, 2);// "Order must be between 1 and 10"
                }
                fLow = args[3].DoubleValue;
                fHigh = args[4].DoubleValue;
                if (fHigh >= 2 * fLow) {
                    throw new EvalError(FormulaEditor.InvalidValue, 4);
                }
                if (char1 == 1)
                    return new IpValue(Formulas.BandPass(w, FilterCharacteristic.Bessel, 0, (int)order, fLow, fHigh));
                else
                    return new IpValue(Formulas.BandPass(w, FilterCharacteristic.Butter, 0, (int)order, fLow, fHigh));
            }
        }

        /// <summary>
        /// Uses the same argument layout, order range and fLow/fHigh rule as BandPass, with
        /// BandStop as the target.
        /// </summary>
        public static IpValue BandStop(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            Waveform w = args[0].WaveformValue;
            double char1 = Math.Round(args[1].DoubleValue);
            if (char1 != 1 && char1 != 2 && char1 != 3) {
                throw new EvalError(FormulaEditor.InvalidValue, 1);// "Char1 must be 1, 2 or 3"
            }
            double cutoffFrequency, order, fLow, fHigh;
            if (char1 == 3) {
                if (args.Length != 6) {
                    throw new EvalError(FormulaEditor.Need6Arguments, 1);
                }
                cutoffFrequency = args[2].DoubleValue;
                order = Math.Round(args[3].DoubleValue);
                if (order < 1 || order > 10) {
                    throw new EvalError(FormulaEditor.InvalidValue, 3);// "Order must be between 1 and 10"
                }
                fLow = args[4].DoubleValue;
                fHigh = args[5].DoubleValue;
                if (fHigh >= 2 * fLow) {
                    throw new EvalError(FormulaEditor.InvalidValue, 5);
                }
                return new IpValue(Formulas.BandStop(w, FilterCharacteristic.Cheby, cutoffFrequency, (int)order, fLow, fHigh));
            } else {
                if (args.Length != 5) {
                    throw new EvalError(FormulaEditor.Need5Arguments, 1);
                }
                order = Math.Round(args[2].DoubleValue);
                if (order < 1 || order > 10) {
                    throw new EvalError(FormulaEditor.InvalidValue, 2);// "Order must be between 1 and 10"
                }
                fLow = args[3].DoubleValue;
                fHigh = args[4].DoubleValue;
                if (fHigh >= 2 * fLow) {
                    throw new EvalError(FormulaEditor.InvalidValue, 4);
                }
                if (char1 == 1)
                    return new IpValue(Formulas.BandStop(w, FilterCharacteristic.Bessel, 0, (int)order, fLow, fHigh));
                else
                    return new IpValue(Formulas.BandStop(w, FilterCharacteristic.Butter, 0, (int)order, fLow, fHigh));
            }
        }

        /// <summary>
        /// These constants are the characteristic codes tested in the filter functions: 1 is
        /// Bessel, 2 is Butter, 3 is Cheby.
        /// </summary>
        public static IpValue Bessel(IIpContext ctx, string AssingmentVar,IpValue[] args) {
            return new IpValue(1.0);
        }

        public static IpValue Butter(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            return new IpValue(2.0);
        }

        public static IpValue Cheby(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            return new IpValue(3.0);
        }

        /// <summary>
        /// One argument branches on number, complex pair, trace, double array or multidimensional
        /// array. Two arguments add a base, which must be positive and is checked before any type
        /// test. That form supports only number, complex pair and trace. Every other combination
        /// ends in InvalidOperationException.
        /// </summary>
        public static IpValue Log(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            if (args.Length == 1) {
                if (args[0].Type == TDataType.dtNumber) {
                    return new IpValue(Formulas.Log(args[0].DoubleValue));
                } else if (args[0].Type == TDataType.dtComplexPair) {
                    // Complex results are turned into an IpValue by GetComplexValue, not by the
                    // constructor.
                    return GetComplexValue(Formulas.Log(args[0].ComplexNumber));
                } else if (args[0].Type == TDataType.dtTrace) {
                    return new IpValue(Formulas.Log(args[0].WaveformValue));
                } else if (args[0].Type == TDataType.dtArray && args[0].IsDoubleArray) {
                    return new IpValue(Formulas.Log(args[0].DoubleArray));
                } else if (args[0].Type == TDataType.dtArray && args[0].IsMultidimensionalArray) {
                    return new IpValue(Utils.ArrayHelper.Log10(args[0].Array));
                }
            } else if (args.Length == 2) {
                double basis = args[1].DoubleValue;
                if (basis <= 0)
                    throw new EvalError(FormulaEditor.InvalidValue, 1);
                if (args[0].Type == TDataType.dtNumber) {
                    return new IpValue(Formulas.Log(args[0].DoubleValue, basis));
                } else if (args[0].Type == TDataType.dtComplexPair) {
                    return GetComplexValue(Formulas.Log(args[0].ComplexNumber, basis));
                } else if (args[0].Type == TDataType.dtTrace) {
                    return new IpValue(Formulas.Log(args[0].WaveformValue, basis));
                }
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Follows Log's one-argument dispatch. A double array is mapped element by element through
        /// Signal.ApplyFunction with Formulas.Ln as the element function.
        /// </summary>
        public static IpValue Ln(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            if (args[0].Type == TDataType.dtNumber) {
                return new IpValue(Formulas.Ln(args[0].DoubleValue));
            } else if (args[0].Type == TDataType.dtComplexPair) {
                return GetComplexValue(Formulas.Ln(args[0].ComplexNumber));
            } else if (args[0].Type == TDataType.dtTrace) {
                return new IpValue(Formulas.Ln(args[0].WaveformValue));
            } else if (args[0].Type == TDataType.dtArray && args[0].IsDoubleArray) {
                return new IpValue(Signal.ApplyFunction(args[0].DoubleArray, Formulas.Ln));
            } else if (args[0].Type == TDataType.dtArray && args[0].IsMultidimensionalArray) {
                return new IpValue(Utils.ArrayHelper.Ln(args[0].Array));
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Uses the same dispatch as Ln, with Exp for each input kind and Exponential for
        /// multidimensional arrays.
        /// </summary>
        public static IpValue Exp(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            if (args[0].Type == TDataType.dtNumber) {
                return new IpValue(Formulas.Exp(args[0].DoubleValue));
            } else if (args[0].Type == TDataType.dtComplexPair) {
                return GetComplexValue(Formulas.Exp(args[0].ComplexNumber));
            } else if (args[0].Type == TDataType.dtTrace) {
                return new IpValue(Formulas.Exp(args[0].WaveformValue));
            } else if (args[0].Type == TDataType.dtArray && args[0].IsDoubleArray) {
                return new IpValue(Signal.ApplyFunction(args[0].DoubleArray, Formulas.Exp));
            } else if (args[0].Type == TDataType.dtArray && args[0].IsMultidimensionalArray) {
                return new IpValue(Utils.ArrayHelper.Exponential(args[0].Array));
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Uses the same dispatch as Ln, with Sin for each input kind.
        /// </summary>
        public static IpValue Sin(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            if (args[0].Type == TDataType.dtNumber) {
                return new IpValue(Formulas.Sin(args[0].DoubleValue));
            } else if (args[0].Type == TDataType.dtComplexPair) {
                return GetComplexValue(Formulas.Sin(args[0].ComplexNumber));
            } else if (args[0].Type == TDataType.dtTrace) {
                return new IpValue(Formulas.Sin(args[0].WaveformValue));
            } else if (args[0].Type == TDataType.dtArray && args[0].IsDoubleArray) {
                return new IpValue(Signal.ApplyFunction(args[0].DoubleArray, Formulas.Sin));
            } else if (args[0].Type == TDataType.dtArray && args[0].IsMultidimensionalArray) {
                return new IpValue(Utils.ArrayHelper.Sin(args[0].Array));
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Uses the same dispatch as Ln, with Cos for each input kind. Unsupported types throw
        /// InvalidOperationException.
        /// </summary>
        public static IpValue Cos(IIpContext ctx, string AssingmentVar, IpValue[] args) {
            if (args[0].Type == TDataType.dtNumber) {
                return new IpValue(Formulas.Cos(args[0].DoubleValue));
            } else if (args[0].Type == TDataType.dtComplexPair) {
                return GetComplexValue(Formulas.Cos(args[0].ComplexNumber));
            } else if (args[0].Type == TDataType.dtTrace) {
                return new IpValue(Formulas.Cos(args[0].WaveformValue));
            } else if (args[0].Type == TDataType.dtArray && args[0].IsDoubleArray) {
                return new IpValue(Signal.ApplyFunction(args[0].DoubleArray, Formulas.Cos));
            } else if (args[0].Type == TDataType.dtArray && args[0].IsMultidimensionalArray) {
                return new IpValue(Utils.ArrayHelper.Cos(args[0].Array));
            }
            throw new InvalidOperationException();
        }
        #endregion
    }
}
