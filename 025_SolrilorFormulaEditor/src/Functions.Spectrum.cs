/*
 * Provides the formula editor's built-in functions for waveforms and spectra: data reduction,
 * filtering, time-axis queries and edits, FFT, IFFT and Goertzel analysis, complex parts, acoustic
 * band analysis and event search. Each public function takes the evaluation context, the
 * assignment target and the argument array, reads typed values from the IpValue arguments, hands
 * the numeric work to Formulas, Fft.Default, Goertzel or AcousticAnalysis, and wraps the result in
 * an IpValue. The parameterless functions return enum members cast to int, so a formula can pass
 * them as the mode argument of DataReduction or the window argument of FFT. FFT tags its complex
 * result with an FFTCalcInfo that IFFT and ConvertToSpectrumTrace read back, so on those paths a
 * complex array is expected to come from FFT.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using EvroTo.NumericalLibrary.Signal;
using Solrilor.DataSources;
using Solrilor.FFT;
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Complex = System.Numerics.Complex;
using Formulas = Solrilor.Mathematic.Formulas;


namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {
        /// <summary>
        /// Arguments are taken in the order data waveform, reduction mode, reduction factor.
        /// </summary>
        public static IpValue DataReduction(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            IpValue dataArgument = args[0];
            IpValue modeArgument = args[1];
            IpValue factorArgument = args[2];

            // The cast truncates toward zero, so a mode of 1.9 selects member 1. A value at or
            // above the number of DataReductionType members raises WrongType instead of reaching
            // the enum cast.
            int mode = (int)modeArgument.DoubleValue;
            if (mode >= Enum.GetValues(typeof(DataReductionType)).Length)
                    throw new EvalError(FormulaEditor.WrongType);
            DataReductionType reductionType = (DataReductionType)mode;

            // The factor is truncated the same way, so 2.7 reduces by 2.
            int factor = (int)factorArgument.DoubleValue;

            return new IpValue(Formulas.DataReduction(dataArgument.WaveformValue, reductionType, factor));
        }

        /// <summary>
        /// This and the next two functions supply the mode codes that formulas pass as
        /// DataReduction's second argument.
        /// </summary>
        public static IpValue SkipReduction(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)DataReductionType.Skip);
        }

        public static IpValue AverageReduction(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)DataReductionType.Average);
        }

        public static IpValue MinMaxReduction(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)DataReductionType.Min_Max);
        }

        public static IpValue CoerceXAxis(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            Waveform firstWfm = args[0].WaveformValue;
            Waveform secondWfm = args[1].WaveformValue;
            // Both waveforms are passed by ref, so the call can replace either local with a
            // coerced instance. The returned flag tells whether the trigger time stayed the same.
            bool trigTimeUnchanged = Waveform.CoerceXAxis(ref firstWfm, ref secondWfm);
            // The possibly replaced waveforms go back to the context under each argument's
            // original name and unit.
            ctx.EvaluateExpressionResultType(firstWfm, args[0].Name, args[0].Unit);
            ctx.EvaluateExpressionResultType(secondWfm, args[1].Name, args[1].Unit);

            return trigTimeUnchanged;
        }
        public static IpValue Filter(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            Waveform wfm = args[0].WaveformValue;
            var numerator = args[1].DoubleArray;
            var denominator = args[2].DoubleArray;
            // The numerator and denominator coefficient arrays define the filter applied to the
            // raw samples.
            var values = Formulas.ApplyFilter(wfm.Samples, numerator, denominator);
            // The filtered samples reuse the input's x axis, so timing and trigger stay as they
            // were. No y unit is passed to this constructor.
            return new IpValue(new Waveform(new VirtualArray<double>(values), wfm.XAxis));
        }

        public static IpValue BilinearTransform(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            VirtualArray<double> bz = args[0].DoubleArray;
            VirtualArray<double> az = args[1].DoubleArray;
            double fs = args[2].DoubleValue;
            return null;
        }

        public static IpValue TBegin(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            Waveform wfm = args[0].WaveformValue;
            return new IpValue(Formulas.TBegin(wfm));
        }

        public static IpValue TEnd(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            Waveform wfm = args[0].WaveformValue;
            return new IpValue(Formulas.TEnd(wfm));
        }

        public static IpValue TTrigger(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            Waveform wfm = args[0].WaveformValue;
            // The trigger time is read straight from the x axis instead of through Formulas.
            return new IpValue(wfm.XAxis.TrigTime);
        }

        /// <summary>
        /// This and the following window functions give the codes accepted as FFT's optional second
        /// argument.
        /// </summary>
        public static IpValue RectangleWindow(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)TFFTWeightingWindow.Rectangle);
        }

        public static IpValue HannWindow(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)TFFTWeightingWindow.Hann);
        }

        public static IpValue HammingWindow(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)TFFTWeightingWindow.Hamming);
        }

        public static IpValue BlackmanWindow(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)TFFTWeightingWindow.Blackman);
        }

        public static IpValue FlatTopWindow(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)TFFTWeightingWindow.FlatTop);
        }

        public static IpValue Taylor60Window(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)TFFTWeightingWindow.Taylor60);
        }

        public static IpValue Taylor80Window(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)TFFTWeightingWindow.Taylor80);
        }

        public static IpValue TriangleWindow(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)TFFTWeightingWindow.Triangle);
        }

        public static IpValue WelchWindow(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)TFFTWeightingWindow.Welch);
        }

        public static IpValue BlackmanHarris3Window(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)TFFTWeightingWindow.BlackmanHarris3);
        }

        public static IpValue BlackmanHarris4Window(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            return new IpValue((int)TFFTWeightingWindow.BlackmanHarris4);
        }

        public static IpValue Goertzel(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            Waveform wfm = args[0].WaveformValue;
            List<double> frequencies = new List<double>();

            // The frequency argument may be a single number, a double array or a list. Any other
            // type raises ArgumentException.
            if (args[1].IsNumber)
            {
                frequencies.Add(args[1].DoubleValue);
            }
            else if(args[1].IsDoubleArray)
            {
                frequencies.AddRange(args[1].DoubleArray);
            }
            else if (args[1].IsDoubleList)
            {
                frequencies.AddRange(args[1].ConvertListToDoubleArray());
            }
            else
            {
                throw new ArgumentException(FormulaEditor.NotSupportedType);
            }

            // The whole sample range is analysed, and the sample rate comes from the step size: a
            // Dt of 0.001 gives 1000 Hz.
            var goertzel = new Goertzel(wfm.Samples, wfm.Samples.LowerBound, wfm.Samples.UpperBound,frequencies.ToArray(), 1.0/wfm.XAxis.Dt);

            var result = goertzel.GetMagnitudesAndPhases();
            Dictionary<object,IpValue> items = new Dictionary<object, IpValue>();
            // The result is keyed by each requested frequency, and each value is a nested
            // dictionary holding amplitude and phase. Dictionary.Add throws on a duplicate key, so
            // a frequency listed twice makes the call fail.
            for (int i = 0; i < frequencies.Count; i++)
            {
                // Indices past the end of the Goertzel result are skipped, so the output can hold
                // fewer entries than were requested.
                if (CollectionHelper.WithinRange(result, i))
                {
                    var amplitudePhase = result[i];
                    items.Add(frequencies[i], new Dictionary<object, IpValue>()
                    {
                        {"amplitude", amplitudePhase.Magnitude},
                        {"phase", amplitudePhase.Phase}
                    });
                }
            }
            return items;
        }

        public static IpValue FFT(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            // A plain double array leaves fs as NaN. Only a trace supplies a sample rate, computed
            // as 1/Dt.
            double[] amplitudeAndPhase= null;
            double fs = double.NaN;
            if (args[0].IsDoubleArray)
            {
                amplitudeAndPhase = args[0].DoubleArray.ToArray();
            }
            else if (args[0].IsTrace)
            {
                amplitudeAndPhase = args[0].WaveformValue.Samples.ToArray();
                fs = 1.0 / args[0].WaveformValue.XAxis.Dt;
            }

            // Without a second argument the rectangle window is used. A window code of -1 turns
            // off the flag passed as the third FFT argument.
            int weight = (int)TFFTWeightingWindow.Rectangle;
            if(args.Length == 2)
                weight = (int) args[1].DoubleValue;
                        
            amplitudeAndPhase = Solrilor.Mathematic.Formulas.FFT(amplitudeAndPhase, (TFFTWeightingWindow)weight,(weight != -1),true);

            // The FFT output interleaves real and imaginary parts, so 8 doubles become 4 complex
            // values. Pair i and i+1 fills element i/2.
            Complex[] complex = new Complex[amplitudeAndPhase.Length / 2];
            for (int i = 0; i < amplitudeAndPhase.Length; i +=2)
            {
                complex[i/2] = new Complex(amplitudeAndPhase[i], amplitudeAndPhase[i + 1]);
            }
            var res = new VirtualArray<Complex>(complex);
            // The tag records the sample rate and window for IFFT and ConvertToSpectrumTrace to
            // read later.
            res.Tag = new FFTCalcInfo(fs, (TFFTWeightingWindow)weight);
            return new IpValue(res);
        }
        
        public static IpValue IFFT(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
	        // Two input forms are accepted: a complex array produced by FFT, or a spectrum trace
	        // made of amplitude and phase. Any other type raises WrongType.
	        if (args[0].IsComplexArray)
	        {
		        bool flag = args[0].IsComplexArray;
				var cmplxs = args[0].ComplexArray;
		        // Locking Fft.Default keeps concurrent evaluations from using the shared FFT
		        // instance at the same time.
		        lock (Fft.Default)
		        {
			        var values = args[0].ConvertComplexArrayToDoubleArray();
					values = Formulas.IFFT(values, flag);
		            // The cast needs the FFTCalcInfo tag that FFT attaches, so a complex array
		            // built any other way does not fit this path.
		            FFTCalcInfo calcInfo = (FFTCalcInfo)cmplxs.Tag;
		            VirtualArray<double> res = null;
					// Only rectangle-window results are scaled, by half the output length: 1024
					// values are multiplied by 512. Other windows are returned unscaled.
					if (calcInfo.Window == TFFTWeightingWindow.Rectangle)
					{
						res = Signal.Multiply(values.Length / 2.0, (VirtualArray<double>)values);
					}
					else
					{
						res = new VirtualArray<double>(values);
					}

			        return new IpValue(res);
				}
			}
	        else if (args[0].IsTraceFFT)
	        {
		        // This path rebuilds an interleaved complex half spectrum from amplitudes and
		        // phases given in degrees.
		        WaveformFFT traceFFT = args[0].WaveformFFTValue;
				lock (Fft.Default)
		        {
					var amplitudes = traceFFT.Amplitude.ToArray();
					// The copied amplitudes are converted back to linear, unscaled values before
					// the complex values are built.
					RemoveSpectrumScaling(amplitudes, traceFFT.IsDBScaled, traceFFT.AmplitudeScaling);

					var phases = traceFFT.Phase.ToArray();

					double[] complex = null;
					// A nonzero last phase stores the last bin as a full pair, giving 2(n-1)+1
					// slots. Otherwise it takes a single slot, giving 2(n-1). With n = 5
					// amplitudes that is 9 or 8 slots.
					if (phases[phases.Length - 1] != 0)
					{
						complex = new double[(amplitudes.Length - 1) * 2 + 1];
					}
					else
					{
						complex = new double[(amplitudes.Length - 1) * 2];
					}

					// Slot 0 holds the DC amplitude alone, and bins 1 to n-2 take slots 2i-1 and
					// 2i. Bin 2 therefore lands in slots 3 and 4.
					complex[0] = amplitudes[0];
					for (int i = 1; i < amplitudes.Length - 1; i++)
					{
						var amp = amplitudes[i];
						// Phases are converted from degrees to radians before the cosine and sine
						// give the real and imaginary parts.
						complex[2 * i - 1] = amp * Math.Cos(Math.PI / 180.0 * phases[i]);
						complex[2 * i] = amp * Math.Sin(Math.PI / 180.0 * phases[i]);
					}

					if (phases[phases.Length - 1] != 0)
					{
						var lastAmpl = amplitudes[amplitudes.Length - 1];
						var phase = phases[phases.Length - 1];
						complex[complex.Length - 2] = lastAmpl * Math.Cos(Math.PI / 180.0 * phase);
						complex[complex.Length - 1] = lastAmpl * Math.Sin(Math.PI / 180.0 * phase);
					}
					else
					{
						// With a zero last phase, only the negated last amplitude is stored, in
						// the final slot.
						complex[complex.Length - 1] = -amplitudes[amplitudes.Length - 1];
					}

					// The half spectrum is expanded to the full symmetric array that the inverse
					// transform expects.
					complex = Fft.Default.AddSymmetryToComplexArray(complex.Length, complex);

					var values = Formulas.IFFT(complex, true);
					// The result is scaled by half the output length, as on the rectangle-window
					// path.
					var res = Signal.Multiply(values.Length / 2.0, (VirtualArray<double>)values);

					return new IpValue(res);
				}
			}

	        throw new EvalError(FormulaEditor.WrongType);
		}

        /// <summary>
        /// Converts a displayed amplitude spectrum back to linear values in place, first undoing dB
        /// and then the amplitude scaling.
        /// </summary>
        private static void RemoveSpectrumScaling(double[] amplitudes,bool isDBScaled,AmplitudeScaling scaling)
        {
	        if (isDBScaled)
	        {
		        // Peak and RMS spectra use the amplitude rule 10^(x/20), so 20 dB becomes 10.
		        // Every other scaling uses the power rule 10^(x/10), so 20 dB becomes 100.
		        if (scaling == AmplitudeScaling.Peak || scaling == AmplitudeScaling.RMS)
		        {
			        for (int i = 0; i < amplitudes.Length; i++)
			        {
				        amplitudes[i] = Math.Pow(10, amplitudes[i] / 20);
			        }
		        }
		        else
		        {
					for (int i = 0; i < amplitudes.Length; i++)
					{
						amplitudes[i] = Math.Pow(10, amplitudes[i] / 10);
					}
				}
			}

	        switch (scaling)
	        {
		        // Scalings without a case, such as None, keep the values left by the dB step.
		        default:
			        break;
		        case AmplitudeScaling.Peak:
					// For Peak only the DC bin is doubled. The other bins stay as they are.
					amplitudes[0] = amplitudes[0] * 2.0;
		            break;
				case AmplitudeScaling.RMS:
					amplitudes[0] = amplitudes[0] * 2.0;
					// Dividing by 1/√2 multiplies by √2, so an RMS value of 0.707 becomes a peak
					// value of 1.0. The DC bin is doubled, as for Peak.
					var amplify = 1.0 / Math.Sqrt(2);
					for (int i = 1; i <= amplitudes.Length - 1; i++)
					{
						amplitudes[i] = amplitudes[i] / amplify;
					}
					break;
		        case AmplitudeScaling.Power:
					// For Power the DC bin becomes 2·√x and every other bin √x. A DC power of 0.25
					// becomes 1.
					amplitudes[0] = Math.Sqrt(amplitudes[0] * 4.0);
					for (int i = 1; i <= amplitudes.Length - 1; i++)
					{
						amplitudes[i] = Math.Sqrt(amplitudes[i]);
					}
					break;
		        case AmplitudeScaling.SqrRms:
					// For SqrRms the DC bin is handled as for Power, while every other bin becomes
					// √(2x), so 0.5 becomes 1.
					amplitudes[0] = Math.Sqrt(amplitudes[0] * 4.0);
					for (int i = 1; i <= amplitudes.Length - 1; i++)
					{
						amplitudes[i] = Math.Sqrt(amplitudes[i] / 0.5);
					}
					break;

	        }

		}

        /// <summary>
        /// A complex array is conjugated element by element. A single complex value keeps its real
        /// part, and only the imaginary part goes through Formulas.Conjugate.
        /// </summary>
        public static IpValue Conjugate(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            if (args[0].IsComplexArray)
            {
                VirtualArray<Complex> cmplx = args[0].ComplexArray;
                Complex[] cmplxData = Formulas.Conjugate(cmplx);
                VirtualArray<Complex> res = new VirtualArray<Complex>(cmplxData);
                return new IpValue(res);
            }
            else if (args[0].IsComplex)
            {
                return new IpValue(args[0].Real, Formulas.Conjugate(args[0].Imaginary));
            }
            else if (args[0].IsNumber)
            {
                // A real number is returned unchanged, because it is its own conjugate.
                return new IpValue(args[0].DoubleValue);
            }
            else
                throw new EvalError(FormulaEditor.ComplexValueIsNeeded);
        }

        public static IpValue RealPart(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            var src = args[0];
            // Real inputs, numbers and double arrays, are returned as they are. Any type not
            // handled below yields null.
            if (src.IsNumber)
            {
                return src.DoubleValue;
            }
            else if (src.IsComplex)
            {
                return new IpValue(src.Real);
            }
            else if (src.IsDoubleArray)
            {
                return src.DoubleArray;
            }
            else if (src.IsComplexArray)
            {
                VirtualArray<Complex> cmplx = args[0].ComplexArray;
                double[] cmplxData = new double[cmplx.Length];
                // The real part of each complex element is copied into a new double array of the
                // same length.
                for (long i = cmplx.LowerBound; i <= cmplx.UpperBound; i++)
                {
                    cmplxData[i] = cmplx[i].Real;
                }

                VirtualArray<double> res = new VirtualArray<double>(cmplxData);
                return new IpValue(res);
            }
            return null;
        }

        public static IpValue ImaginaryPart(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            var src = args[0];
            if (src.IsNumber)
            {
                // A real number has an imaginary part of zero, and a double array gets a
                // zero-filled array of the same length.
                return 0.0;
            }
            else if (src.IsComplex)
            {
                return new IpValue(src.Imaginary);
            }
            else if (src.IsDoubleArray)
            {
                return new double[src.Length];
            }
            else if (src.IsComplexArray)
            {
                VirtualArray<Complex> cmplx = args[0].ComplexArray;
                double[] cmplxData = new double[cmplx.Length];
                // The imaginary part of each complex element is copied the same way RealPart
                // copies the real part.
                for (long i = cmplx.LowerBound; i <= cmplx.UpperBound; i++)
                {
                    cmplxData[i] = cmplx[i].Imaginary;
                }

                VirtualArray<double> res = new VirtualArray<double>(cmplxData);
                return new IpValue(res);
            }
            else
                throw new EvalError(FormulaEditor.ComplexValueIsNeeded);
        }

        public static IpValue AcousticAnalysis(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            WaveformFFT wfm = args[0].WaveformFFTValue;
            // Any nonzero second argument selects octave bands. Zero selects the TerzLimitsNormed
            // band set.
            bool isOctave = args[1].DoubleValue != 0.0;
            double[] limits = null;
            // An optional third argument supplies band limits as an array or a list. Without it,
            // the normed default limits for the chosen band type are used.
            if (args.Length == 3)
            {
                if (args[2].IsArray)
                {
                    limits = args[2].DoubleArray.ToArray();
                }
                else //list
                {
                    limits = args[2].ConvertListToDoubleArray();
                }
            }
            else //use default list
            {
                if (isOctave)
                {
                    limits = Solrilor.Mathematic.AcousticAnalysis.OctaveLimitsNormed;
                }
                else
                {
                    limits = Solrilor.Mathematic.AcousticAnalysis.TerzLimitsNormed;
                }
            }

            // The first parameter is the negated octave flag. The spectrum's amplitudes, peak
            // index and phases are copied into a fresh AmplitudeAndPhase.
            var band = Solrilor.Mathematic.AcousticAnalysis.Analysis(!isOctave,
                                                      wfm.FrequencyStep,
                                                      new AmplitudeAndPhase(wfm.Amplitude.ToArray(),
                                                                            wfm.IndexOfMaxAmplitude, wfm.Phase.ToArray()),
                                                      limits);
            // Only the band amplitudes are returned.
            return new IpValue(band.Amplitude);
        }

        public static IpValue ConvertToSpectrumTrace(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
	        if (!args[0].IsComplexArray)
	        {
		        throw new EvalError(FormulaEditor.WrongType);
	        }

	        // The sample rate comes from a numeric second argument when exactly two arguments are
	        // given. Otherwise it is read from the FFT tag.
	        double fs = double.NaN;
	        FFTAmplitudeScaling scaling = FFTAmplitudeScaling.Peak;
	        bool inDB = false;
	        if (args.Length == 2 && args[1].IsNumber)
	        {
		        fs = args[1].DoubleValue;
	        }
	        else
	        {
		        fs = ((FFTCalcInfo) args[0].ComplexArray.Tag).Fs;
		        // A tag from FFT run on a plain array holds NaN, so the caller must give the
		        // frequency explicitly.
		        if(double.IsNaN(fs))
					throw new EvalError(FormulaEditor.SpecifyFrequency);
	        }

	        if (args.Length > 2)
	        {
		        scaling = (FFTAmplitudeScaling) (int) args[1].DoubleValue;
		        inDB = args[2].DoubleValue != 0.0;
	        }

	        var arr = args[0].ConvertComplexArrayToDoubleArray();

			// The mirrored half of the spectrum is dropped before amplitudes and phases are
			// generated.
			var halfArray = Fft.Default.RemoveSymmetryOfComplexArray(arr);

	        AmplitudeAndPhase amplPhase = Solrilor.FFT.FFT.GenerateAmplitudeSpectrum(halfArray, scaling);

	        return GetSpectrum(amplPhase, fs, scaling, inDB);
        }

        /// <summary>
        /// Arguments are taken in the order amplitudes, phases, sample frequency, scaling code and
        /// dB flag.
        /// </summary>
        public static IpValue ConvertArraysToSpectrumTrace(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
	        var amplitudes = args[0].DoubleArray;
	        var phases = args[1].DoubleArray;
	        var frequency = args[2].DoubleValue;
	        var amplScaling = (FFTAmplitudeScaling)args[3].IntValue;
	        var inDb = args[4].BoolValue;

	        return GetSpectrum(amplitudes.ToArray(), phases.ToArray(), frequency, amplScaling, inDb);
        }

        private static WaveformFFT GetSpectrum(double[] amplitudes,double[] phases,double frequency,FFTAmplitudeScaling scaling,bool inDB)
		{
	        // The strict comparison keeps the first index of the largest amplitude on ties. An
	        // empty array leaves the index at 0, and NaN values never win.
	        int indexOfMax = 0;
	        double max = double.NegativeInfinity;
			for (int i = 0; i < amplitudes.Length; i++)
	        {
		        if (max < amplitudes[i])
		        {
			        max = amplitudes[i];
			        indexOfMax = i;
		        }
	        }

	        var amplPhase = new AmplitudeAndPhase(amplitudes, indexOfMax, phases);

	        return GetSpectrum(amplPhase, frequency, scaling, inDB);
		}

        private static WaveformFFT GetSpectrum(AmplitudeAndPhase amplPhase, double frequency, FFTAmplitudeScaling scaling, bool inDB)
        {
	        // The amplitude array is passed to Calculate_dB with Amplitude_dB mode when inDB is
	        // set, and the WaveformFFT is then built from that same array.
	        TpcFFTDataSource.Calculate_dB(amplPhase.Amplitude, scaling,
		        inDB ? TransAsFFTAxisMode.Amplitude_dB : TransAsFFTAxisMode.Amplitude);

			// The scale is taken by its value (None, Peak, RMS, Power, SqrRms), not by its name:
			// FFTAmplitudeScaling has several names for each value, and ToString may give any of them.
			WaveformFFT item = new WaveformFFT(
		        amplPhase.Amplitude, amplPhase.IndexOfMaxAmplitude, amplPhase.Phase,
		        frequency, new[] { AmplitudeScaling.None, AmplitudeScaling.Peak, AmplitudeScaling.RMS, AmplitudeScaling.Power, AmplitudeScaling.SqrRms }[(int)scaling], inDB);
	        return item;
		}

        /// <summary>
        /// Returns the frequency of the largest amplitude, taking the first index on ties.
        /// </summary>
        public static IpValue FreqAtMax(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            WaveformFFT wfm = args[0].WaveformFFTValue;
            double max = double.NegativeInfinity;
            long indexOfMax = -1;
            for (long i = wfm.Amplitude.LowerBound; i <= wfm.Amplitude.UpperBound; i++)
            {
                if (wfm.Amplitude[i] > max)
                {
                    max = wfm.Amplitude[i];
                    indexOfMax = i;
                }
            }
            // Frequency is treated as the sample rate, with the last bin at half of it. At 1000 Hz
            // and 501 bins the step is 1 Hz, so index 50 gives 50 Hz.
            double step = wfm.Frequency / 2.0/ (wfm.Amplitude.Length - 1);
            return step * indexOfMax;
        }


        public static IpValue TSample(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            Waveform wfm = args[0].WaveformValue;
            // The sample interval is returned as stored on the x axis.
            return new IpValue(wfm.XAxis.Dt);
        }

        public static IpValue SetTSample(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            Waveform wfm = args[0].WaveformValue;
            double Dt = args[1].DoubleValue;

            XAxis oldAxis = wfm.XAxis;
            // The new axis keeps the start time, unit, absolute time and trigger time and replaces
            // only Dt. The samples and y unit are reused unchanged.
            XAxis newAxis = new XAxis(oldAxis.T0, Dt, 0.0, oldAxis.Unit, oldAxis.AbsTime);
            newAxis.TrigTime = oldAxis.TrigTime;
            return new IpValue(new Waveform(wfm.Samples, newAxis, wfm.YUnit));
        }

        public static IpValue SetTrigger(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            Waveform wfm = args[0].WaveformValue;
            double newTrigTime = args[1].DoubleValue;
            // The trigger change is delegated to Formulas.SetTrigger.
            return new IpValue(Formulas.SetTrigger(wfm, newTrigTime));
        }

        public static IpValue TCross(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
            Waveform wfm = args[0].WaveformValue;
            double level = args[1].DoubleValue;
            double tStart = args[2].DoubleValue;
            double tEnd = args[3].DoubleValue;

            // The crossing search is limited to the window from tStart to tEnd.
            return new IpValue(Formulas.TCross(wfm, level, tStart, tEnd));
        }

        /// <summary>
        /// Arguments are taken in the order waveform, comparator code, start time, end time, level
        /// and hysteresis. The result is a single event time.
        /// </summary>
        public static IpValue FindEvent(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
	        Waveform wfm = args[0].WaveformValue;
	        int type = args[1].IntValue;
	        double tStart = args[2].DoubleValue;
	        double tEnd = args[3].DoubleValue;
	        double level = args[4].DoubleValue;
			double hysteresis =args[5].DoubleValue;

	        return FindEvents(wfm, (ComparatorType) type, tStart, tEnd, level, hysteresis, false,
		        () => ctx.CheckForCancellation());
        }

        /// <summary>
        /// Takes the same arguments as FindEvent but returns every event as a lazy sequence.
        /// Context cancellation is checked between searches.
        /// </summary>
        public static IpValue FindEvents(IIpContext ctx, String AssingmentVar, IpValue[] args)
        {
	        Waveform wfm = args[0].WaveformValue;
	        int type = args[1].IntValue;
	        double tStart = args[2].DoubleValue;
	        double tEnd = args[3].DoubleValue;
	        double level = args[4].DoubleValue;
	        double hysteresis = args[5].DoubleValue;

	        return FindEvents(wfm, (ComparatorType) type, tStart, tEnd, level, hysteresis, true,
		        () => ctx.CheckForCancellation());
        }

        public static IpValue FindEvents(Waveform wfm,ComparatorType type,double tStart,double tEnd,double level,double hysteresis,bool isEnumerable, Action checkCancellation)
        {
            // The flag chooses between a lazy sequence of all events and a single search.
            if (isEnumerable)
            {
                var enumerable = FindEventEnumerable(wfm, type, tStart, tEnd, level, hysteresis, checkCancellation);
                return new IpValue(enumerable);
            }

            double crossTime = Formulas.FindEvent(wfm, type, tStart, tEnd, level,hysteresis);
            return new IpValue(crossTime);
        }

        /// <summary>
        /// As an iterator, this does no work until enumerated. Each search starts at the previous
        /// event time, and the sequence ends at the first NaN result.
        /// </summary>
        public static IEnumerable FindEventEnumerable(Waveform wfm, ComparatorType type, double tStart, double tEnd, double level,double hysteresis, Action checkCancellation)
        {
            double crossTime = tStart;
            bool isNotNaN = true;
            while (isNotNaN)
            {
                crossTime = Formulas.FindEvent(wfm, type, crossTime, tEnd, level,hysteresis);
                // Cancellation is checked after every search, so enumerating a long sequence can
                // be stopped between events.
                checkCancellation();
                isNotNaN = !double.IsNaN(crossTime);
                if(isNotNaN)
                    yield return crossTime;
            }
		}
    }
}
