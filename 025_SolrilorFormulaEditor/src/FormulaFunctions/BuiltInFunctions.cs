using Solrilor.FormulaInterface;
using Fn = Solrilor.FormulaEditor.Functions;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
    /// <summary>
    /// The built-in functions and operators of the formula language (the methods of Functions).
    /// Like every function package it is found by the plug-in scan (TraceMath.LoadAllExternalFormulas)
    /// and joins TraceMath's function table through its records.
    /// A record's parameter list has one letter per argument, as IpContext.EvaluateFuncNode names
    /// the argument types: N number, T trace, U spectrum, S string, C complex number, A array,
    /// L list, D dictionary, Z date, Y character, X time span, M any type; "xy*" repeats the last
    /// letter once or more. Operators are records named by their sign (+ - * / % ^).
    /// </summary>
    public class BuiltInFunctions : AbstractMathFunction
    {
        // Result types, named by their argument letters.
        private const TDataType N = TDataType.dtNumber, T = TDataType.dtTrace, U = TDataType.dtTraceSpec, S = TDataType.dtString,
            C = TDataType.dtComplexPair, A = TDataType.dtArray, L = TDataType.dtList, D = TDataType.dtDictionary, Z = TDataType.dtDate,
            X = TDataType.dtTimeSpan, E = TDataType.dtEnumerable, V = TDataType.dtVariant, None = TDataType.dtNone;

        public BuiltInFunctions() : base()
        {
            string basic = FormulaEditor.BaseFunctions, trig = FormulaEditor.ExponentialAndTrigonometric,
                generate = FormulaEditor.SignalFunctions, analysis = FormulaEditor.SignalAnalysis, processing = FormulaEditor.SignalProcessing,
                filter = FormulaEditor.FilterFunctions, spectrum = FormulaEditor.SpectrumAnalysis, file = FormulaEditor.FileFunctions,
                program = FormulaEditor.ProgrammingFunctions, text = FormulaEditor.StringFunctions, array = FormulaEditor.ArrayFunctions,
                enumerable = FormulaEditor.EnumerableFunctions, channel = FormulaEditor.Channels, recording = FormulaEditor.RecordingParameters,
                layout = FormulaEditor.LayoutWaveform, misc = FormulaEditor.MiscellaneousFunctions;

            // Operators
            Op("+", N, Fn.Add, "NN"); Op("+", T, Fn.Add, "TN", "NT", "TT");
            Op("+", U, Fn.AddSpectrumCurves, "UN", "NU", "UU");
            Op("+", A, Fn.AddArray, "AA", "AN", "NA", "AC", "CA");
            Op("+", C, Fn.AddComplexNumber, "CC", "CN", "NC");
            Op("+", S, Fn.Concatenate, "SS", "SN", "NS", "YY", "YS", "SY", "AS", "SA", "SL", "LS");
            Op("+", V, Fn.Concatenate, "YN", "NY");
            Op("+", Z, Fn.AddDate, "ZZ", "ZN", "NZ", "ZX", "XZ");
            Op("-", N, Fn.Sub, "NN"); Op("-", T, Fn.Sub, "TN", "NT", "TT");
            Op("-", U, Fn.SubtractSpectrumCurves, "UN", "NU", "UU");
            Op("-", A, Fn.SubtractArray, "AA", "AN", "NA", "AC", "CA");
            Op("-", C, Fn.SubtractComplexNumber, "CC", "CN", "NC");
            Op("-", V, Fn.SubDate, "ZZ", "ZN", "ZX");
            Op("-", V, Fn.Neg, "N", "T");
            Op("-", A, Fn.NegateArray, "A");
            Op("-", C, Fn.NegateComplexNumber, "C");
            Op("*", N, Fn.Mul, "NN"); Op("*", T, Fn.Mul, "TN", "NT", "TT");
            Op("*", U, Fn.MultiplySpectrumCurves, "UN", "NU", "UU");
            Op("*", A, Fn.MultiplyArray, "AA", "AN", "NA", "AC", "CA");
            Op("*", C, Fn.MultiplyComplexNumber, "CC", "CN", "NC");
            Op("/", N, Fn.Div, "NN"); Op("/", T, Fn.Div, "TN", "NT", "TT");
            Op("/", U, Fn.DivideSpectrumCurves, "UN", "NU", "UU");
            Op("/", A, Fn.DivideArray, "AA", "AN", "NA", "AC", "CA");
            Op("/", C, Fn.DivisionComplexNumber, "CC", "CN", "NC");
            Op("%", N, Fn.Modulo, "NN"); Op("%", T, Fn.Modulo, "TN", "NT", "TT");
            Op("%", A, Fn.ModuloArray, "AA", "AN", "NA");
            Op("^", V, Fn.Power, "NN", "CN", "NC", "CC", "TN", "NT", "TT");
            Op("^", A, Fn.PowerArray, "AA", "AN", "NA", "AC", "CA");

            // Basic functions and constants
            F("ABS", V, Fn.Abs, "Abs(x)", basic, FormulaEditor.AbsoluteValue, "M");
            F("SQRT", V, Fn.Sqrt, "Sqrt(x)", basic, FormulaEditor.SquareRoot, "M");
            F("LIMIT", V, Fn.Limit, "Limit(x, min, max)", basic, FormulaEditor.LimitationToRangeMinMax, "MNN");
            F("INTEGER", V, Fn.Integer, "Integer(x)", basic, FormulaEditor.RoundToNextSmallerIntegerNumber, "M");
            F("MINOF", N, Fn.MinOf, "MinOf(a, b)", basic, FormulaEditor.SmallerOfNumbersAAndB, "NN");
            F("MAXOF", N, Fn.MaxOf, "MaxOf(a, b)", basic, FormulaEditor.GreaterOfNumbersAAndB, "NN");
            F("ANGLE", V, Fn.Angle, "Angle(z)", basic, "Angle of a complex number or of each element of a complex array", "M");
            F("RANDOMNUMBER", N, Fn.RandomNumber, "RandomNumber(start, stop)", basic, "Random number between start and stop", "NN");
            F("PI", N, Fn.Pi, "Pi", basic, "The number pi", "");
            F("NAN", N, Fn.NaN, "NaN", basic, "Not a number", "");
            F("TRUE", N, Fn.True, "True", basic, "The value 1", "");
            F("FALSE", N, Fn.False, "False", basic, "The value 0", "");
            F("NORMINV", N, Fn.NormInv, "NormInv(mean, stdDev, alpha)", basic, "Inverse of the normal distribution", "NNN");
            F("NORMDIST", N, Fn.NormDist, "NormDist(x, mean, stdDev, cumulative)", basic, "Normal distribution: density or cumulative probability", "NNNN");

            // Exponential and trigonometric functions
            F("SIN", V, Fn.Sin, "Sin(x)", trig, FormulaEditor.SineOfX, "M");
            F("COS", V, Fn.Cos, "Cos(x)", trig, FormulaEditor.CosineOfX, "M");
            F("TAN", V, Fn.Tan, "Tan(x)", trig, FormulaEditor.TangentOfX, "M");
            F("ASIN", V, Fn.Asin, "Asin(x)", trig, FormulaEditor.ArcSinOfX, "M");
            F("ACOS", V, Fn.Acos, "Acos(x)", trig, FormulaEditor.ArcCosOfX, "M");
            F("ATAN", V, Fn.Atan, "Atan(y [, x])", trig, FormulaEditor.ArcTanOfYOrYX, "M", "NN", "TT");
            F("EXP", V, Fn.Exp, "Exp(x)", trig, FormulaEditor.ExponentialFunction, "M");
            F("LN", V, Fn.Ln, "Ln(x)", trig, FormulaEditor.NaturalLogarithm, "M");
            F("LOG", V, Fn.Log, "Log(x [, base])", trig, FormulaEditor.LogarithmBase10OrAnyBase, "M", "MN");

            // Signal generation and trace editing
            F("GENSIN", T, Fn.GenSin, "GenSin(length, frequency)", generate, FormulaEditor.GeneratesASineWave, "NN");
            F("SINUS", T, Fn.Sinus, "Sinus(amplitude, frequency, phase, sampleRate, duration)", generate, FormulaEditor.GeneratesASineWave, "NNNNN", "NNNT");
            F("RECTANGLE", T, Fn.Rectangle, "Rectangle(amplitude, period, dutyCycle, sampleRate, duration [, impedance])", generate, "Generates a rectangle signal", "NNNNN", "NNNNNN");
            F("TRIANGLE", T, Fn.Triangle, "Triangle(amplitude, offset, period, sampleRate, duration)", generate, "Generates a triangle signal", "NNNNN");
            F("NOISE", T, Fn.Noise, "Noise(amplitude, sampleRate, duration)", generate, FormulaEditor.GeneratesANoiseSignal, "NNN", "NT");
            F("RAMP", T, Fn.Ramp, "Ramp(amplitude, sampleRate, duration)", generate, FormulaEditor.GeneratesARamp, "NNN", "NT", "NNT", "NNNN");
            F("SLICE", T, Fn.Slice, "Slice(a, t0, t1 [, y0 [, y1]])", generate, FormulaEditor.PartOfTheTraceFromT0ToT1FillingIfNecessaryWithY0ToTheLeftWithY1ToTheRight, "TNN", "TNNN", "TNNNN");
            F("SLICESAMPLES", T, Fn.SliceSamples, "SliceSamples(a, i0, i1)", generate, "Part of the trace from sample i0 to sample i1", "TNN");
            F("SHIFT", T, Fn.Shift, "Shift(a, dt)", generate, "Shifts the trace in time", "TN", "TT", "TS");
            F("SKIP", V, Fn.Skip, "Skip(a, n)", generate, "Takes every n-th sample", "MN");
            F("RESAMPLING", T, Fn.Resampling, "Resampling(a, factor)", generate, "Resamples the trace by a factor", "TN");
            F("IPOLROT", T, Fn.IpolRot, "IpolRot(a)", generate, "Interpolates the rotation numbers of the trace", "T");
            F("INTEGRATE", T, Fn.Integrate, "Integrate(a)", generate, FormulaEditor.Integration, "T");
            F("DIFFERENTIATE", T, Fn.Differentiate, "Differentiate(a)", generate, FormulaEditor.Differentiation, "T");
            F("SETDATE", T, Fn.SetDate, "SetDate(a [, b])", generate, FormulaEditor.SetDateOfAToDateOfB, "T", "TM");
            F("SETDATETIME", T, Fn.SetDateTime, "SetDateTime(a, date)", generate, "Sets the date of the trace", "TZ");
            F("SETRANGE", T, Fn.SetRange, "SetRange(a, min, max)", generate, FormulaEditor.SetRangeAToMinMax, "TNN", "TT");
            F("SETTRIGGER", T, Fn.SetTrigger, "SetTrigger(a, t)", generate, FormulaEditor.SetTheTimeOfTrigger, "TN");
            F("SETTSAMPLE", T, Fn.SetTSample, "SetTSample(a, dt)", generate, FormulaEditor.SetSampleRateOfTheTrace, "TN");
            F("TIMESCALING", T, Fn.TimeScaling, "TimeScaling(a, dt [, maxT [, dtNew [, start]]])", generate, "Resamples the trace on a new time axis", "TM", "TMN", "TMNN", "TMNNM");
            F("MERGEVA", T, Fn.MergeVa, "MergeVa(a, b)", generate, "Appends the samples of b to a", "TT");
            F("MERGETRACES", T, Fn.MergeTraces, "MergeTraces([continuous,] a, b, ...)", generate, "Joins traces one after the other", "T", "L", "NL", "TT*", "NT*");
            O("MERGETRACES", None, Fn.MergeTraces_SST, "MergeTraces(file, channel, a, ...)", "SST*");
            O("MERGETRACES", None, Fn.MergeTraces_SSNT, "MergeTraces(file, channel, channelIndex, a, ...)", "SSNT*");
            O("MERGETRACES", None, Fn.MergeTraces_SSNNNNT, "MergeTraces(file, channel, channelIndex, blockIndex, triggerSample, triggerTime, a, ...)", "SSNNNNT*");
            F("COERCEXAXIS", None, Fn.CoerceXAxis, "CoerceXAxis(a, b)", generate, "Brings both traces onto one time axis", "TT");
            F("CONVERTTOTRACE", T, Fn.ConvertToTrace, "ConvertToTrace(values, dt)", generate, "Trace of the values with the sample step dt", "MN");
            F("CREATESIGNAL", T, Fn.CreateSignal, "CreateSignal(offset, time, values, ...)", generate, "Trace from time and value pairs", "NMM*");
            F("ZEROPADDING", V, Fn.ZeroPadding, "ZeroPadding(a, n)", generate, "Appends n zeros", "MN");

            // Signal analysis
            F("FREQ", N, Fn.Freq, "Freq(a [, minPercent, maxPercent])", analysis, FormulaEditor.Frequency, "T", "TNN");
            F("MEAN", V, Fn.Mean, "Mean(a)", analysis, FormulaEditor.Mean, "M");
            F("MEANP", N, Fn.MeanP, "MeanP(a)", analysis, FormulaEditor.MeanOnWholePeriodS, "T");
            F("RMS", N, Fn.Rms, "Rms(a [, t0, t1])", analysis, FormulaEditor.RMS, "T", "TNN");
            F("RMSP", N, Fn.RmsP, "RmsP(a [, t0, t1])", analysis, FormulaEditor.RMSOnWholePeriodS, "T", "TNN");
            F("MIN", V, Fn.Min, "Min(a [, t0, t1])", analysis, FormulaEditor.SmallestAmplitude, "M", "TNN");
            F("MAX", V, Fn.Max, "Max(a [, t0, t1])", analysis, FormulaEditor.GreatestAmplitude, "M", "TNN");
            F("TOFMIN", N, Fn.TOfMin, "TOfMin(a [, t0, t1])", analysis, FormulaEditor.PositionOfTheSmallestAmplitude, "T", "TNN");
            F("TOFMAX", N, Fn.TOfMax, "TOfMax(a [, t0, t1])", analysis, FormulaEditor.PositionOfTheGreatestAmplitude, "T", "TNN");
            F("TBEGIN", N, Fn.TBegin, "TBegin(a)", analysis, FormulaEditor.TimeOfFirstSample, "T");
            F("TEND", N, Fn.TEnd, "TEnd(a)", analysis, FormulaEditor.TimeOfLastSample, "T");
            F("TTRIGGER", N, Fn.TTrigger, "TTrigger(a)", analysis, FormulaEditor.TimeOfTrigger, "T");
            F("TSAMPLE", N, Fn.TSample, "TSample(a)", analysis, FormulaEditor.SampleRateOfTheTrace, "T");
            F("GETSAMPLINGRATE", N, Fn.GetSamplingRate, "GetSamplingRate(a)", analysis, "Sampling rate of the trace in Hz", "T");
            F("GETNROFSAMPLES", N, Fn.GetNrOfSamples, "GetNrOfSamples(a, t0, t1)", analysis, "Number of samples between t0 and t1", "TNN");
            F("TCROSS", N, Fn.TCross, "TCross(a, level, t0, t1)", analysis, FormulaEditor.ScansForNextLevelCrossing, "TNNN");
            F("FINDEVENT", V, Fn.FindEvent, "FindEvent(a, type, t0, t1, level, hysteresis)", analysis, "Time of the first event of the type", "TNNNNN");
            F("FINDEVENTS", V, Fn.FindEvents, "FindEvents(a, type, t0, t1, level, hysteresis)", analysis, "Times of all events of the type", "TNNNNN");
            F("SCANPERIODS", V, Fn.ScanPeriods, "ScanPeriods(a, threshold, baseline)", analysis, "Periods of the trace", "TNN");
            F("GETHARMONICS", D, Fn.GetHarmonics, "GetHarmonics(a, n [, baseline, hysteresis])", analysis, "Harmonic lines of the trace", "TN", "TNNN");
            F("PHASE", V, Fn.Phase, "Phase(a, b)", analysis, FormulaEditor.PhaseFromAToB, "TT", "TTNNNN");
            F("PHASEEXTENDED", T, Fn.PhaseExtended, "PhaseExtended(pos, f [, pos0, a0, i2, a2])", analysis, "Phase of a position trace", "TT", "TTNNNN");
            F("FRQDEMOD", T, Fn.FrqDemod, "FrqDemod(a [, level [, hysteresis]])", analysis, FormulaEditor.FrequencyDemodulation, "T", "TN", "TNN");
            F("STDDEV", V, Fn.StdDev, "StdDev(a, width)", analysis, FormulaEditor.MovingStandardDeviationOverWidthSamples, "MN");
            F("VARIANCE", V, Fn.Variance, "Variance(a, width)", analysis, "Moving variance over width samples", "MN");
            F("HISTOGRAM", V, Fn.Histogram, "Histogram(a)", analysis, "Histogram of the samples", "T");
            F("SUMUP", V, Fn.SumUp, "SumUp(a)", analysis, "Running sum of the samples", "M");
            F("AICPICK", V, Fn.AicPick, "AicPick(a [, start, end])", analysis, "Onset picker (Akaike information criterion)", "A", "ANN");
            F("GETDATE", N, Fn.GetDate, "GetDate(a)", analysis, FormulaEditor.GetTheDateNumberOfA, "", "T");
            F("GETUNIT", S, Fn.GetUnit, "GetUnit(a)", analysis, "Unit of the value", "M");
            F("SETUNIT", V, Fn.SetUnit, "SetUnit(a, unit)", analysis, "Sets the unit of the value", "MS");

            // Signal processing
            F("SMOOTH", T, Fn.Smooth, "Smooth(a, width)", processing, FormulaEditor.MovingAverageOverWidthSamples, "TN");
            F("MEDIAN", T, Fn.Median, "Median(a, width)", processing, FormulaEditor.MovingMedianOverWidthSamples, "TN");
            F("DATAREDUCTION", T, Fn.DataReduction, "DataReduction(a, mode, factor)", processing, FormulaEditor.DataReductionTakesEveryNthSample1NForLinearInterpolation, "TNN");
            F("SKIPREDUCTION", N, Fn.SkipReduction, "SkipReduction", processing, "Data reduction mode: every n-th sample", "");
            F("AVERAGEREDUCTION", N, Fn.AverageReduction, "AverageReduction", processing, "Data reduction mode: average", "");
            F("MINMAXREDUCTION", N, Fn.MinMaxReduction, "MinMaxReduction", processing, "Data reduction mode: minimum and maximum", "");
            F("FILTER", T, Fn.Filter, "Filter(a, numerator, denominator)", processing, "Applies a digital filter", "TAA");
            F("BILINEARTRANSFORM", V, Fn.BilinearTransform, "BilinearTransform(b, a, fs)", processing, "Bilinear transform of the filter coefficients", "AAN");
            F("CONVOLUTION", A, Fn.Convolution, "Convolution(a, b)", processing, "Convolution of two arrays", "AA");
            F("CORRELATIONFFT", V, Fn.CorrelationFFT, "CorrelationFFT(a, b)", processing, "Correlation of two traces or arrays", "AA", "TT");
            F("REGRESSIONPOLY", V, Fn.RegressionPoly, "RegressionPoly(a, n [, useRange, t0, t1])", processing, FormulaEditor.RegressionPoly, "MN", "MNN", "MNNN", "MNNNN", "MNNNNN");
            F("EXPONENTIALFIT", V, Fn.ExponentialFit, "ExponentialFit(a [, useRange, t0, t1])", processing, "Fit of an exponential function", "T", "TN", "TNNN");
            F("SPLINEINTERPOLATION", V, Fn.SplineInterpolation, "SplineInterpolation(a, n, x [, d0 [, d1]])", processing, "Cubic spline interpolation", "MNM", "MNMN", "MNMNN");

            // Filters; the Cheby type takes the ripple before the order
            F("LOWPASS", T, Fn.LowPass, "LowPass(a, type, order, frequency)", filter, FormulaEditor.LowpassFilter, "TNNN", "TNNNN");
            F("LOWPASSFIR", T, Fn.LowPassFIR, "LowPassFIR(a, order, frequency)", filter, FormulaEditor.LowpassFilter, "TNN");
            F("HIGHPASS", T, Fn.HighPass, "HighPass(a, type, order, frequency)", filter, FormulaEditor.HighPassFilter, "TNNN", "TNNNN");
            F("BANDPASS", T, Fn.BandPass, "BandPass(a, type, order, fLow, fHigh)", filter, FormulaEditor.BandPassFilter, "TNNNN", "TNNNNN");
            F("BANDSTOP", T, Fn.BandStop, "BandStop(a, type, order, fLow, fHigh)", filter, FormulaEditor.BandStopFilter, "TNNNN", "TNNNNN");
            F("BESSEL", N, Fn.Bessel, "Bessel", filter, FormulaEditor.FilterTypeBessel, "");
            F("BUTTER", N, Fn.Butter, "Butter", filter, FormulaEditor.FilterTypeButterworth, "");
            F("CHEBY", N, Fn.Cheby, "Cheby", filter, FormulaEditor.FilterTypeChebyshev, "");

            // Spectrum analysis
            F("FFT", A, Fn.FFT, "FFT(a [, window])", spectrum, "Fourier transform", "M", "MN");
            F("IFFT", V, Fn.IFFT, "IFFT(a)", spectrum, "Inverse Fourier transform", "M");
            F("GOERTZEL", V, Fn.Goertzel, "Goertzel(a, frequencies)", spectrum, "Spectral lines at the frequencies", "TM");
            F("CONJUGATE", V, Fn.Conjugate, "Conjugate(z)", spectrum, "Complex conjugate", "M");
            F("REALPART", V, Fn.RealPart, "RealPart(z)", spectrum, "Real part", "M");
            F("IMAGINARYPART", V, Fn.ImaginaryPart, "ImaginaryPart(z)", spectrum, "Imaginary part", "M");
            F("ACOUSTICANALYSIS", V, Fn.AcousticAnalysis, "AcousticAnalysis(spectrum, octave [, limits])", spectrum, "Octave or third-octave bands", "UN", "UNM");
            F("CONVERTTOSPECTRUMTRACE", U, Fn.ConvertToSpectrumTrace, "ConvertToSpectrumTrace(z [, fs [, inDB]])", spectrum, "Spectrum trace of a complex array", "A", "AN", "ANN");
            F("CONVERTARRAYSTOSPECTRUMTRACE", U, Fn.ConvertArraysToSpectrumTrace, "ConvertArraysToSpectrumTrace(amplitudes, phases, frequency, scaling, inDB)", spectrum, "Spectrum trace of amplitudes and phases", "AANNN");
            F("FREQATMAX", N, Fn.FreqAtMax, "FreqAtMax(spectrum)", spectrum, "Frequency of the greatest amplitude", "U");
            F("RECTANGLEWINDOW", N, Fn.RectangleWindow, "RectangleWindow", spectrum, "FFT window", "");
            F("HANNWINDOW", N, Fn.HannWindow, "HannWindow", spectrum, "FFT window", "");
            F("HAMMINGWINDOW", N, Fn.HammingWindow, "HammingWindow", spectrum, "FFT window", "");
            F("BLACKMANWINDOW", N, Fn.BlackmanWindow, "BlackmanWindow", spectrum, "FFT window", "");
            F("FLATTOPWINDOW", N, Fn.FlatTopWindow, "FlatTopWindow", spectrum, "FFT window", "");
            F("TAYLOR60WINDOW", N, Fn.Taylor60Window, "Taylor60Window", spectrum, "FFT window", "");
            F("TAYLOR80WINDOW", N, Fn.Taylor80Window, "Taylor80Window", spectrum, "FFT window", "");
            F("TRIANGLEWINDOW", N, Fn.TriangleWindow, "TriangleWindow", spectrum, "FFT window", "");
            F("WELCHWINDOW", N, Fn.WelchWindow, "WelchWindow", spectrum, "FFT window", "");
            F("BLACKMANHARRIS3WINDOW", N, Fn.BlackmanHarris3Window, "BlackmanHarris3Window", spectrum, "FFT window", "");
            F("BLACKMANHARRIS4WINDOW", N, Fn.BlackmanHarris4Window, "BlackmanHarris4Window", spectrum, "FFT window", "");

            // Files
            F("SAVEFILE", N, Fn.SaveFile_ST, "SaveFile(file, a, ...)", file, FormulaEditor.SaveFile, "ST*");
            O("SAVEFILE", N, Fn.SaveFile_SAT, "SaveFile(file, options, a, ...)", "SAT*");
            O("SAVEFILE", N, Fn.SaveFile_SL, "SaveFile(file, list)", "SL");
            O("SAVEFILE", N, Fn.SaveFile_SAL, "SaveFile(file, options, list)", "SAL");
            O("SAVEFILE", N, Fn.SaveFile_SLL, "SaveFile(file, list, names)", "SLL");
            O("SAVEFILE", N, Fn.SaveFile_SALL, "SaveFile(file, options, list, names)", "SALL");
            O("SAVEFILE", N, Fn.SaveFile_SLA, "SaveFile(file, list, names)", "SLA");
            O("SAVEFILE", N, Fn.SaveFile_SALA, "SaveFile(file, options, list, names)", "SALA");
            O("SAVEFILE", N, Fn.SaveFile, "SaveFile(file, names, ...)", "SM*");
            F("WRITELINE", None, Fn.WriteLine, "WriteLine(file, value, ...)", file, "Writes the values as one line", "S", "SM*");
            F("WRITELINESEPARATOR", None, Fn.WriteLineSeparator, "WriteLineSeparator(file, separator, value, ...)", file, "Writes the values as one line, separated", "SM", "SMM*");
            F("WRITE", None, Fn.Write, "Write(file, value, ...)", file, "Writes the values", "SM*");
            F("WRITECOLUMN", None, Fn.WriteColumn, "WriteColumn(file, value, ...)", file, "Writes the values as columns", "SM*");
            F("WRITECOLUMNSEPARATOR", None, Fn.WriteColumnSeparator, "WriteColumnSeparator(file, separator, value, ...)", file, "Writes the values as columns, separated", "SMM*");
            F("READLINESEPARATOR", V, Fn.ReadLineSeparator, "ReadLineSeparator(file, separator)", file, "Reads the next line split at the separator", "SM");
            F("CLOSEFILE", None, Fn.CloseFile, "CloseFile(file)", file, "Closes the file", "S");
            F("DELETEFILE", N, Fn.DeleteFile, "DeleteFile(file)", file, "Deletes the file or files", "M");
            F("MOVEFILE", None, Fn.MoveFile, "MoveFile(from, to, overwrite)", file, "Moves the file", "SSN");
            F("COPYFILE", None, Fn.CopyFile, "CopyFile(source, destination, overwrite [, cancelable])", file, "Copies the file", "SSN", "SSNN");
            F("RENAMEFILE", N, Fn.RenameFile, "RenameFile(file, newName, overwrite)", file, "Renames the file", "SSN");
            F("DELETEDIRECTORY", None, Fn.DeleteDirectory, "DeleteDirectory(folder)", file, "Deletes the folder", "S");
            F("CREATEDIRECTORY", None, Fn.CreateDirectory, "CreateDirectory(folder)", file, "Creates the folder", "S");
            F("DIRECTORYEXISTS", N, Fn.DirectoryExists, "DirectoryExists(folder)", file, "1 if the folder exists", "S");
            F("FILEEXIST", N, Fn.FileExists, "FileExist(file)", file, "1 if the file exists", "M");
            F("FILEINDEXEXISTS", N, Fn.FileIndexExists, "FileIndexExists(file, index)", file, "1 if the file holds the channel index", "MN");
            F("GETFILES", A, Fn.GetFiles, "GetFiles(folder [, filter])", file, "Files of the folder", "S", "SS");
            F("GETFILEINFO", V, Fn.GetFileInfo, "GetFileInfo(file)", file, "Properties of the file", "S");
            F("GETNEWESTFILE", S, Fn.GetNewestFile, "GetNewestFile(folder [, extension])", file, "Newest file of the folder", "S", "SS");
            F("INCREMENTFILENAME", S, Fn.IncrementFileName, "IncrementFileName(file [, digits])", file, "File name with the next number", "S", "SN");
            F("GETFILEEXTENSION", S, Fn.GetFileExtension, "GetFileExtension(file [, allowed])", file, "Extension of the file", "S", "SM");
            F("GETFILENAME", S, Fn.GetFilename, "GetFilename(file [, withoutExtension])", file, "Name of the file", "S", "SN");
            F("GETDIRECTORYNAME", S, Fn.GetDirectoryName, "GetDirectoryName(file)", file, "Folder of the file", "S");
            F("PATHCOMBINE", S, Fn.PathCombine, "PathCombine(path, part, ...)", file, "Joins the path parts", "SS*");
            F("CHECKEXTENSION", N, Fn.CheckExtension, "CheckExtension(file, extension)", file, "1 if the file has the extension", "SS");
            F("GETPATH", S, Fn.GetPath, "GetPath(name)", file, "Experiment, experiment set, data or expression folder", "M");
            F("NCHANNELSINFILE", N, Fn.NChannelsInFile, "NChannelsInFile(file)", file, "Number of channels in the file", "S");
            F("NROFBLOCKS", N, Fn.NrOfBlocks, "NrOfBlocks(a)", file, "Number of blocks of the channel or file", "M", "SN");
            F("WRITEFORMULARESULTS", None, Fn.WriteFormulaResults, "WriteFormulaResults(file, a, ...)", file, "Writes the variables to a result file", "SM*");
            F("READFORMULARESULTS", V, Fn.ReadFormulaResults, "ReadFormulaResults(file [, global])", file, "Reads the variables of a result file", "S", "SN");
            F("CONVTOBLK5", V, Fn.ConvToBlk5, "ConvToBlk5(file, output)", file, "Converts the file to the block format", "SS");
            F("CONVERTNPY", V, Fn.ConvertNpy, "ConvertNpy(output, sampleRate, npyFile, ...)", file, "Converts numpy files to a tpc5 file", "SNS*");
            F("GPSGETTRACE", T, Fn.GpsGetTrace, "GpsGetTrace(gpxFile, longitude)", file, "Trace of a GPX track", "SN");
            F("PLAYSOUND", None, Fn.PlaySound, "PlaySound(file)", file, "Plays the sound file or trace", "M", "MN");
            F("AUDIOFS44100", N, Fn.AudioFS44100, "AudioFS44100", file, "Sample rate 44100 Hz", "");
            F("AUDIOFS22050", N, Fn.AudioFS22050, "AudioFS22050", file, "Sample rate 22050 Hz", "");
            F("AUDIOFS11025", N, Fn.AudioFS11025, "AudioFS11025", file, "Sample rate 11025 Hz", "");
            F("H5OPENFILE", V, Fn.h5OpenFile, "h5OpenFile(file, create)", file, "Opens a tpc5 file for reading and writing", "SN");
            F("H5NROFMEASUREMENTS", N, Fn.h5NrOfMeasurements, "h5NrOfMeasurements(handle)", file, "Number of measurements", "M");
            F("H5GETMEASUREMENT", V, Fn.h5GetMeasurement, "h5GetMeasurement(handle, index)", file, "Measurement of the file", "MN");
            F("H5APPENDMEASUREMENT", V, Fn.h5AppendMeasurement, "h5AppendMeasurement(handle)", file, "Appends a measurement", "M");
            F("H5NROFCHANNELS", N, Fn.h5NrOfChannels, "h5NrOfChannels(measurement)", file, "Number of channels", "M");
            F("H5GETCHANNEL", V, Fn.h5GetChannel, "h5GetChannel(measurement, index)", file, "Channel of the measurement", "MN");
            F("H5APPENDCHANNEL", V, Fn.h5AppendChannel, "h5AppendChannel(measurement, name)", file, "Appends a channel", "MS");
            F("H5NROFBLOCKS", N, Fn.h5NrOfBlocks, "h5NrOfBlocks(channel)", file, "Number of blocks", "M");
            F("H5GETBLOCK", V, Fn.h5GetBlock, "h5GetBlock(channel, index)", file, "Block of the channel", "MN");
            F("H5APPENDBLOCK", V, Fn.h5AppendBlock, "h5AppendBlock(channel, sampleRate, triggerSample, triggerTime)", file, "Appends a block", "MNNN");
            F("H5APPENDDATA", N, Fn.h5AppendData, "h5AppendData(block, data)", file, "Appends samples to the block", "MM");
            F("H5SETATTR", N, Fn.h5SetAttr, "h5SetAttr(handle, name, value)", file, "Sets an attribute", "MMM");
            F("H5GETATTR", V, Fn.h5GetAttr, "h5GetAttr(handle, name)", file, "Reads an attribute", "MM");
            F("H5CLOSEFILE", N, Fn.h5CloseFile, "h5CloseFile(handle)", file, "Closes the file", "M");

            // Programming
            F("CALCULATE", V, Fn.Calculate, "Calculate(file, readOnly, display [, scanLine [, parameters]])", program, "Calculates another formula", "SNN", "SNNS", "SNNSD");
            F("GETCALCULATIONRESULTS", V, Fn.GetCalculationResults, "GetCalculationResults(handle)", program, "Results of a calculation", "S");
            F("ISCALCULATING", N, Fn.IsCalculating, "IsCalculating(handle, ...)", program, "1 while a calculation runs", "M", "SS*");
            F("STOPCALCULATION", V, Fn.StopCalculation, "StopCalculation(handle)", program, "Stops a calculation", "S");
            F("DELAY", None, Fn.Delay, "Delay(seconds)", program, "Waits", "N");
            F("SETENVIRONMENT", N, Fn.SetEnvironment, "SetEnvironment(option, value)", program, "Sets an option of the formula environment", "MM");
            F("GETENVIRONMENT", V, Fn.GetEnvironment, "GetEnvironment(option)", program, "Reads an option of the formula environment", "M");
            F("USEMEMORY", None, Fn.UseMemory, "UseMemory(on)", program, "Keeps traces in memory", "N");
            F("ENABLESCREENUPDATE", None, Fn.EnableScreenUpdate, "EnableScreenUpdate(on)", program, "Switches the display updates", "N");
            F("ENABLESHOWVARIABLES", None, Fn.EnableShowVariables, "EnableShowVariables(on)", program, "Shows the variables in the results", "N");
            F("ISDEBUG", N, Fn.IsDebug, "IsDebug", program, "1 while debugging", "");
            F("SETFORMULAERROR", None, Fn.SetFormulaError, "SetFormulaError(message)", program, "Stops the formula with the message", "S");
            F("ASSERT", None, Fn.Assert, "Assert(a, b, digits)", program, "Stops with an error when a and b differ", "MMN");
            F("WRITEFORNEXT", N, Fn.WriteForNext, "WriteForNext(name, value)", program, "Keeps a value for the next calculation", "SM");
            F("READOFPREVIOUS", V, Fn.ReadOfPrevious, "ReadOfPrevious(name)", program, "Value kept by the previous calculation", "S");
            F("GETVARIABLEVALUE", V, Fn.GetVariableValue, "GetVariableValue(name [, global])", program, "Value of the variable", "S", "SN");
            F("SETVARIABLEVALUE", V, Fn.SetVariableValue, "SetVariableValue(name, value [, global])", program, "Sets the variable", "SM", "SMN");
            F("VARIABLETOSTRING", S, Fn.VariableToString, "VariableToString(a)", program, "Name of the variable", "M");
            F("SHOWVARIABLE", None, Fn.ShowVariable, "ShowVariable(a [, show])", program, "Shows the variable in the results", "M", "MN");
            F("GETPROPERTIES", D, Fn.GetProperties, "GetProperties(a)", program, "Properties of the value", "M");
            F("STARTWATCH", None, Fn.StartWatch, "StartWatch", program, "Starts the stopwatch", "");
            F("ELAPSEDWATCH", N, Fn.ElapsedWatch, "ElapsedWatch", program, "Seconds since the stopwatch started", "");
            F("STOPWATCH", N, Fn.StopWatch, "StopWatch", program, "Stops the stopwatch", "");
            F("GETDATETIME", Z, Fn.GetDateTime, "GetDateTime([a])", program, "Current date or the date of a trace", "", "T", "TNN", "SS");
            F("GETTIMESPAN", X, Fn.GetTimeSpan, "GetTimeSpan(seconds [, minutes [, hours [, days]]])", program, "Time span", "N", "NN", "NNN", "NNNN");
            F("GETTIMEVALUES", D, Fn.GetTimeValues, "GetTimeValues(date)", program, "Parts of the date or time span", "M");
            F("SETMESSAGE", None, Fn.SetMessage, "SetMessage(text [, overlay])", program, "Shows a status message", "S", "SN");

            // Strings
            F("FORMATSTRING", S, Fn.FormatString, "FormatString(format, value, ...)", text, "Formatted text", "S", "SM*");
            F("STRINGFORMAT", S, Fn.StringFormat, "StringFormat(value, format)", text, "Value as formatted text", "MS");
            F("REPLACESTRING", S, Fn.ReplaceString, "ReplaceString(text, old, new)", text, "Replaces text", "SSS");
            F("UNESCAPESTRING", S, Fn.UnescapeString, "UnescapeString(text)", text, "Text with escape sequences resolved", "S");
            F("SPLITSTRING", A, Fn.SplitString, "SplitString(text, separator)", text, "Parts of the text", "SS");
            F("STRINGTONUMBER", N, Fn.StringToNumber, "StringToNumber(text)", text, "Number in the text", "S");
            F("INSERTINTOSTRING", S, Fn.InsertIntoString, "InsertIntoString(text, index, value)", text, "Inserts the value into the text", "SNM");
            F("PARSEJSON", V, Fn.ParseJSON, "ParseJSON(text)", text, "Value of the JSON text", "S");
            F("TAB", S, Fn.Tab, "Tab", text, "Tab character", "");
            F("SEMICOLON", S, Fn.Semicolon, "Semicolon", text, "Semicolon", "");
            F("COMMA", S, Fn.Comma, "Comma", text, "Comma", "");
            F("SPACE", S, Fn.Space, "Space", text, "Space", "");

            // Arrays, lists and dictionaries
            F("ARRAY", A, Fn.CreateArray, "Array(value, ...)", array, "Array of the values", "", "M", "MM*");
            F("ARRAYWITHBOUNDS", A, Fn.CreateArrayWithBounds, "Array(lower To upper As type)", array, "Array with the bounds", "NNN");
            F("ARRAYWITHCOLON", A, Fn.CreateArrayWithColon, "Array(first:last)", array, "Array of the numbers from first to last", "NN");
            F("ARRAYMULTIDIMENSIONAL", A, Fn.CreateMultidimensionalArray, "ArrayMultidimensional(length, ...) As type", array, "Array of several dimensions", "NN*");
            F("DOUBLE", N, Fn.Double, "Double", array, "Array type: numbers", "");
            F("STRING", N, Fn.String, "String", array, "Array type: text", "");
            F("COMPLEX", N, Fn.Complex, "Complex", array, "Array type: complex numbers", "");
            F("LIST", L, Fn.CreateList, "List(value, ...)", array, "List of the values", "", "M", "MM*");
            F("DICTIONARY", D, Fn.CreateDictionary, "Dictionary()", array, "Empty dictionary", "");
            F("HASKEY", N, Fn.HasKey, "HasKey(dictionary, key)", array, "1 if the dictionary holds the key", "DM");
            F("REMOVEDICTIONARYKEY", N, Fn.RemoveDictionaryKey, "RemoveDictionaryKey(dictionary, key)", array, "Removes the key", "DM");
            F("REMOVELISTVALUE", V, Fn.RemoveListValue, "RemoveListValue(list [, start [, stop]])", array, "Removes values of the list", "M", "MN", "MNN");
            F("INSERTLISTVALUE", L, Fn.InsertListValue, "InsertListValue(list, index, value)", array, "Inserts the value into the list", "MNM");
            F("COPY", V, Fn.Copy, "Copy(a)", array, "Copy of the array, list or dictionary", "M");
            F("FLIP", V, Fn.Flip, "Flip(a)", array, "Values in reverse order", "M");
            F("LINSPACE", A, Fn.Linspace, "Linspace(start, stop, n)", array, "n numbers evenly from start to stop", "NNN");
            F("MERGE", V, Fn.Merge, "Merge(a, b, ...)", array, "Joins arrays, lists or traces", "M", "MM*");
            F("LENGTH", N, Fn.Length, "Length(a [, dimension])", array, "Number of values", "M", "MN");
            F("INDEX", V, Fn.Index, "Index(a, i, ...)", array, "Value at the index", "MM", "MNN*");
            F("SLICEARRAY", V, Fn.SliceArray, "SliceArray(a, start, length)", array, "Part of the array, list or text", "MNN");
            F("GETARRAYDIMENSIONS", N, Fn.GetArrayDimensions, "GetArrayDimensions(a)", array, "Number of dimensions", "A");
            F("CONVERTTOARRAY", A, Fn.ConvertToArray, "ConvertToArray(a)", array, "Array of the values", "M");
            F("CONVERTTOLIST", L, Fn.ConvertToList, "ConvertToList(a)", array, "List of the values", "M");
            F("CONTAINS", V, Fn.Contains, "Contains(a, b [, indices])", array, "Whether a holds b", "MM", "MMN");
            F("FIND", V, Fn.Find, "Find(a, b [, indices [, start]])", array, "Positions of b in a", "MM", "MMN", "MMNN");

            // Enumerations over blocks and slices
            F("GETBLOCKS", E, Fn.GetBlocks, "GetBlocks(a [, first, last])", enumerable, "Blocks of the channel", "M", "MN", "MNN");
            F("GETBLOCKSINPUT", E, Fn.GetBlocksInput, "GetBlocksInput(device, board, input, wait)", enumerable, "Blocks of the input", "NNNN");
            F("SLICES", E, Fn.Slices, "Slices(a, size [, from, to])", enumerable, "Parts of the trace, text or list", "MN", "MNN", "MNNN");
            F("ENSLICESAMPLES", E, Fn.EnSliceSamples, "EnSliceSamples(a, size [, from, to])", enumerable, "Parts of the trace by samples", "TN", "TNN", "TNNN");
            F("ENUMERABLEALLCHANNELS", E, Fn.EnumerableAllChannels, "EnumerableAllChannels()", enumerable, "All channels of the recorder", "");
            F("GETBLOCKINDEXES", V, Fn.GetBlockIndexes, "GetBlockIndexes(a, mode, start, end)", enumerable, "Blocks of the channel between start and end", "TNNN", "TNZZ");

            // Channels
            F("GETCHANNEL", T, Fn.GetChannel, "GetChannel(device, board, input, block)", channel, FormulaEditor.GetChannel, "NNNN", "SN");
            F("GETTRACE", T, Fn.GetTrace, "GetTrace(a [, block [, channel [, filter]]])", channel, "Trace of the channel, file or reference", "M", "MN", "MNN", "MNNN");
            F("GETCHNAME", S, Fn.GetChName, "GetChName(a)", channel, "Name of the channel", "M");
            F("GETCHANNELDESCRIPTION", A, Fn.GetChannelDescription, "GetChannelDescription(a)", channel, "Device, board and input of the channel", "M");
            F("GETCHANNELRANGES", A, Fn.GetChannelRanges, "GetChannelRanges(device, input)", channel, "Input ranges", "NN");

            // Recorder
            F("GETNROFDEVICES", N, Fn.GetNrOfDevices, "GetNrOfDevices()", recording, "Number of devices", "");
            F("GETNROFBOARDS", N, Fn.GetNrOfBoards, "GetNrOfBoards(device)", recording, "Number of boards", "N");
            F("GETNROFINPUTS", N, Fn.GetNrOfInputs, "GetNrOfInputs(device, board)", recording, "Number of inputs", "NN");
            F("GETINFO", V, Fn.GetInfo, "GetInfo(name, device [, board [, input]])", recording, "Information on the device, board or input", "SN", "SNN", "SNNN");
            F("GETVERSION", S, Fn.GetVersion, "GetVersion(kind [, device [, board]])", recording, "Version of the program, server, board or input", "N", "NN", "NNN");
            F("PROGRAMVERSION", N, Fn.ProgramVersion, "ProgramVersion", recording, "GetVersion kind", "");
            F("SERVERVERSION", N, Fn.ServerVersion, "ServerVersion", recording, "GetVersion kind", "");
            F("BOARDHARDWAREVERSION", N, Fn.BoardHardwareVersion, "BoardHardwareVersion", recording, "GetVersion kind", "");
            F("BOARDDRIVERVERSION", N, Fn.BoardDriverVersion, "BoardDriverVersion", recording, "GetVersion kind", "");
            F("BOARDFIRMWAREVERSION", N, Fn.BoardFirmwareVersion, "BoardFirmwareVersion", recording, "GetVersion kind", "");
            F("INPUTHARDWAREVERSION", N, Fn.InputHardwareVersion, "InputHardwareVersion", recording, "GetVersion kind", "");
            F("GETPARAMETER", V, Fn.GetParameter, "GetParameter(device, board, input, parameter)", recording, "Parameter of the input", "NNNN");
            F("SETPARAMETER", None, Fn.SetParameter, "SetParameter(device, board, input, parameter, value)", recording, "Sets a parameter of the input", "NNNNN");
            F("GETATTRIBUTE", V, Fn.GetAttribute, "GetAttribute(device, board, input, name)", recording, "Attribute of the input", "NNNS");
            F("SETATTRIBUTE", None, Fn.SetAttribute, "SetAttribute(device, board, input, name, value)", recording, "Sets an attribute of the input", "NNNSS");
            F("SETRECORDINGMODE", None, Fn.SetRecordingMode, "SetRecordingMode(device, mode)", recording, "Sets the time base mode", "NN");
            F("STARTRECORDING", N, Fn.StartRecording, "StartRecording()", recording, "Starts a measurement", "");
            F("ISRECORDING", N, Fn.IsRecording, "IsRecording()", recording, "1 while recording", "");
            F("WAITFORDATA", N, Fn.WaitForData, "WaitForData([timeout])", recording, "Waits for recorded data", "", "N");
            F("STOPRECORDING", None, Fn.StopRecording, "StopRecording()", recording, "Stops the measurement", "");
            F("WAITONEOR", None, Fn.WaitOnEOR, "WaitOnEOR()", recording, "Waits for the end of recording", "");
            F("TRIGGER", N, Fn.Trigger, "Trigger()", recording, "Software trigger", "");
            F("AUTOCALIBRATION", None, Fn.AutoCalibration, "AutoCalibration()", recording, "Calibrates the inputs", "");
            F("ENABLEEXTERNALSTART", None, Fn.EnableExternalStart, "EnableExternalStart()", recording, "Arms the external start", "");
            F("DISABLEEXTERNALSTART", None, Fn.DisableExternalStart, "DisableExternalStart()", recording, "Disarms the external start", "");
            F("GETTRIGGERSTATUS", V, Fn.GetTriggerStatus, "GetTriggerStatus([cluster])", recording, "Trigger status", "", "N");
            F("GETSYSTEMSTATUS", D, Fn.GetSystemStatus, "GetSystemStatus()", recording, "Status of the recorder system", "");
            F("GETDEVICESTATUS", D, Fn.GetDeviceStatus, "GetDeviceStatus(device)", recording, "Status of the device", "N");
            F("EXECUTESYSTEMCOMMAND", None, Fn.ExecuteSystemCommand, "ExecuteSystemCommand(command)", recording, "Executes a system command", "N");
            F("RESETRECORDING", None, Fn.ResetRecording, "ResetRecording()", recording, "Resets the recorder configuration", "");

            // Displays
            F("SETXRANGE", None, Fn.SetXRange, "SetXRange(window, area, axis, from, to)", layout, "Sets the x range of the display", "SNNNN");
            F("GETXRANGE", A, Fn.GetXRange, "GetXRange(window)", layout, "X range of the display", "S");
            F("SETYRANGE", None, Fn.SetYRange, "SetYRange(window, area, axis, channel, from, to)", layout, "Sets the y range", "SNNNNN");
            F("GETYRANGE", A, Fn.GetYRange, "GetYRange(window, area, axis, channel)", layout, "Y range", "SNNN");
            F("GETWAVEFORMS", L, Fn.GetWaveforms, "GetWaveforms(window)", layout, "Curves of the display", "S");
            F("CLEARWAVEFORMS", None, Fn.ClearWaveforms, "ClearWaveforms(window)", layout, "Removes the curves of the display", "S");
            F("ADDWAVEFORM", None, Fn.AddWaveform, "AddWaveform(window, area, axis, channel, a)", layout, "Adds the trace to the display", "SNNNT");
            F("LEFTAXIS", N, Fn.LeftAxis, "LeftAxis", layout, "Axis index", "");
            F("RIGHTAXIS", N, Fn.RightAxis, "RightAxis", layout, "Axis index", "");
            F("TOPAXIS", N, Fn.TopAxis, "TopAxis", layout, "Axis index", "");
            F("BOTTOMAXIS", N, Fn.BottomAxis, "BottomAxis", layout, "Axis index", "");
            F("PERIOD", N, Fn.Period, "Period", layout, "X axis mode", "");
            F("PULSE", N, Fn.Pulse, "Pulse", layout, "X axis mode", "");
            F("GETXAXISMODE", N, Fn.GetXAxisMode, "GetXAxisMode(window)", layout, "X axis mode of the display", "S");
            F("SETXAXISMODE", None, Fn.SetXAxisMode, "SetXAxisMode(window, mode)", layout, "Sets the x axis mode", "SN");

            // References and miscellaneous
            F("SETREFERENCE", None, Fn.SetReference, "SetReference(name, hardwareBased, a, ...)", misc, "Stores traces as a reference", "MNM*");
            F("SETREFERENCEFILELIST", None, Fn.SetReferenceFileList, "SetReferenceFileList(name, files, ...)", misc, "Stores files as a reference", "MM*");
            F("GETREFERENCENAMES", A, Fn.GetReferenceNames, "GetReferenceNames()", misc, "Names of the references", "");
            F("GETNROFREFERENCES", N, Fn.GetNrOfReferences, "GetNrOfReferences()", misc, "Number of references", "");
            F("GETREFERENCE", T, Fn.GetReference, "GetReference(name [, i0 [, i1 [, n]]])", misc, "Trace of a reference", "M", "MN", "MNN", "MNNN");
            F("CLEARREFERENCE", None, Fn.ClearReference, "ClearReference(name [, keepIndices])", misc, "Clears the reference", "M", "MN");
            F("NTRACESINREFERENCE", N, Fn.NTracesInReference, "NTracesInReference(name)", misc, "Number of traces of the reference", "M");
            F("GETTABLEVALUE", V, Fn.GetTableValue, "GetTableValue(table, row, column)", misc, "Value of a scalar table", "SNN");
            F("BEEP", None, Fn.Beep, "Beep()", misc, "Beeps", "");
            F("CALLBATCH", V, Fn.CallBatch, "CallBatch(file, arguments [, timeout [, wait [, show]]])", misc, "Runs a program", "SS", "SSN", "SSNN", "SSNNN");
            F("QUITAPPLICATION", None, Fn.QuitApplication, "QuitApplication()", misc, "Ends the program", "");

            // Diagnostics, not listed
            O("NULLREFERENCE", None, Fn.NullReference, "NullReference()", "");
            O("FAILFAST", None, Fn.FailFast, "FailFast()", "");
            O("COMPILETEST", None, Fn.CompileTest, "CompileTest()", "");
        }

        /// <summary>
        /// A function listed in the function browser under its group, with the first parameter list;
        /// the others are further argument lists of it.
        /// </summary>
        private void F(string name, TDataType result, FuncDelegate func, string syntax, string group, string comment, params string[] parameterLists)
        {
            int bracket = syntax.IndexOf('(');
            string clickText = (bracket < 0 || parameterLists[0].Length == 0) ? syntax + "|" : syntax.Substring(0, bracket + 1) + "|)";
            Functions.Add(new TFuncRec(name, parameterLists[0], result, func, syntax, clickText, group, comment, "*", syntax));
            for (int i = 1; i < parameterLists.Length; i++)
            {
                O(name, result, func, syntax, parameterLists[i]);
            }
        }

        /// <summary>
        /// An argument list the interpreter finds, not listed.
        /// </summary>
        private void O(string name, TDataType result, FuncDelegate func, string syntax, string parameters)
        {
            Functions.Add(new TFuncRec(name, parameters, result, func, syntax));
        }

        /// <summary>
        /// An operator, one record per argument list.
        /// </summary>
        private void Op(string sign, TDataType result, FuncDelegate func, params string[] parameterLists)
        {
            foreach (string parameters in parameterLists)
            {
                Functions.Add(new TFuncRec(sign, parameters, result, func));
            }
        }
    }
}
