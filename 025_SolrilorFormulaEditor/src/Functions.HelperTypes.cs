/*
 * Collects helper types and routines used by the formula functions. GetBlockIndexes converts a
 * time window on a waveform into a pair of block indexes, reading from either a live channel input
 * or a stored file. A FIR low-pass filter builds sinc coefficients, multiplies them by a Hamming
 * window, normalizes them and convolves them with the signal. The rest are data holders shared by
 * other functions: GPX track classes for XmlSerializer, an argument error, a number and date
 * formatter, a disposable file wrapper, histogram bins, FFT settings, and shared static font,
 * random and float-pattern objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Serialization;
using Solrilor.DataSources;
using Solrilor.FFT;
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Utils;


namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {

        #region Waveform timeline queries

        /// <summary>
        /// args[0] is the waveform, args[1] picks how args[2] and args[3] are read, and the result
        /// is a two-element array [fromBlock, toBlock]. Modes 0, 2 and 3 take start and end as
        /// doubles in seconds, UTC seconds or local seconds. Mode 1 takes them as DateTime values.
        /// Any other mode falls through to the NotSupportedException.
        /// </summary>
        public static IpValue GetBlockIndexes(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var wfm = args[0].WaveformValue;

            // When the metadata has a ChannelInfo entry, it takes priority, and ChannelInfoFile is
            // only used in the else branches below.
            ChannelInfo channelInfo = wfm.MetaData.Contains("ChannelInfo", true) ? wfm.MetaData.ChannelInfo : null;
            ChannelInfoFile channelInfoFile = wfm.MetaData.Contains("ChannelInfoFile", true) ? wfm.MetaData.ChannelInfoFile : null;

            IpValue value = args[1];
            switch (value.IntValue)
            {
                case 0:
                case 2:
                case 3:
                    {
                        double start = args[2].DoubleValue;
                        double end = args[3].DoubleValue;
                        int fromBlock, toBlock;
                        TimeAxisType axisType = TimeAxisType.Seconds;
                        // This inner switch can only see 0, 2 or 3, so the Seconds default above
                        // is just an initial value for the compiler.
                        switch (value.IntValue)
                        {
                            case 0:
                                axisType = TimeAxisType.Seconds;
                                break;
                            case 2:
                                axisType = TimeAxisType.UtcSeconds;
                                break;
                            case 3:
                                axisType = TimeAxisType.LocalSeconds;
                                break;
                        }

                        if (channelInfo != null)
                        {
                            var input = GetInputFromChannelInfo(channelInfo);
                            // The using block disposes the data source as soon as the indexes are
                            // read, so no channel or file handle outlives the call.
                            using (var dataSource = new TpcInputDataSource(input))
                            {
                                dataSource.GetBlockIndexes(axisType, start, end, out fromBlock, out toBlock);
                            }
                        }
                        else
                        {
                            using (var dataSource = new Tpc5FileDataSource(channelInfoFile.FilePath, 0, channelInfoFile.ChannelIndex))
                            {
                                dataSource.GetBlockIndexes(axisType, start, end, out fromBlock, out toBlock);
                            }
                        }
                        // The int block indexes are widened to double, because the result is
                        // returned as a numeric array value.
                        return new double[] { fromBlock, toBlock };
                    }

                case 1:
                    {
                        DateTime start = args[2].DateValue;
                        DateTime end = args[3].DateValue;

                        int fromBlock, toBlock;
                        if (channelInfo != null)
                        {
                            var input = GetInputFromChannelInfo(channelInfo);
                            using (var dataSource = new TpcInputDataSource(input))
                            {
                                dataSource.GetBlockIndexes(start, end, out fromBlock, out toBlock);
                            }
                        }
                        else
                        {
                            using (var dataSource = new Tpc5FileDataSource(channelInfoFile.FilePath, 0, channelInfoFile.ChannelIndex))
                            {
                                dataSource.GetBlockIndexes(start, end, out fromBlock, out toBlock);
                            }
                        }
                        return new double[] { fromBlock, toBlock };
                    }
            }
            throw new NotSupportedException("This axis type is not supported");
        }

        #endregion

        /// <summary>
        /// Returns Formulas.Log of the variance of xArr between startFirst and endFirst, where
        /// blockLength = endFirst - startFirst. Blocks of one or zero samples, and variances of
        /// zero or less, return 0. That 0 is also the result when the variance is exactly 1,
        /// because log 1 = 0 in any base, so callers cannot tell the two cases apart.
        /// </summary>
        private static double ComputeVariance(double[] xArr, long startFirst, long endFirst)
        {
            VirtualArray<double> xArrSlice = ArrayHelper.Slice(xArr, startFirst, endFirst);
            long blockLength = endFirst - startFirst;
            double xValue;
            if (blockLength > 1)
            {
                xValue = Formulas.Variance(xArrSlice, blockLength)[0];
            }
            else
            {
                xValue = 0; // variance = 0 if block length <= 1
            }
            if (xValue <= 0)
            { // s² = 0  ==> ln(s²) = -∞ ==> can't compute
                xValue = 0;
            }
            else
            {
                xValue = Formulas.Log(xValue);
            }
            return xValue;
        }

        #region IP-Functions: devices

        public static IpValue CompileTest(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            while (true)
            {
                Thread.Sleep(10);
            }
        }

        #endregion

        #region ip-Functions: FIR-Filter

        public class FIRFilter
        {
            public class Coefficents
            {
                /// <summary>
                /// Turns a frequency into radians per sample, for example 100 / 1000 * 2π ≈ 0.628.
                /// </summary>
                private double Omega(double frequency, double samplingFrequency)
                {
                    return 2 * Math.PI * frequency / samplingFrequency;
                }

                /// <summary>
                /// At x = 0, sin(x)/x would be 0/0 = NaN, so this returns the limit value 1
                /// instead.
                /// </summary>
                private double Sinc(double x)
                {
                    if (x == 0.0)
                    {
                        return 1;
                    }
                    return Math.Sin(x) / x;
                }

                /// <summary>
                /// Calculates the lowpass-coefficients.
                /// </summary>
                /// <param name="order">Order of Filter</param>
                /// <param name="frequency">Frequency-Threshold</param>
                /// <param name="samplingFrequency">Sampling-Frequency</param>
                public double[] LowpassCoefficents(int order, double frequency, double samplingFrequency)
                {
                    double[] dataOut = new double[order + 1];
                    double omega = Omega(frequency, samplingFrequency);
                    for (int i = 0; i < order; i++)
                    {
                        // Sinc here is sin(x)/x, so its argument is i * omega. For example,
                        // frequency 100 and samplingFrequency 1000 give omega of about 0.628, and
                        // tap 0 equals omega / PI = 0.2.
                        double sincOmega = i * omega;
                        dataOut[i] = omega / Math.PI * Sinc(sincOmega);
                    }
                    return dataOut;
                }

                /// <summary>
                /// Calculates the highpass-coefficients
                /// </summary>
                /// <param name="order">Order of Filter</param>
                /// <param name="frequency">Frequency-Threshold</param>
                /// <param name="samplingFrequency">Sampling-Frequency</param>
                public double[] HighpassCoefficents(int order, double frequency, double samplingFrequency)
                {
                    // The coefficients are a unit impulse at tap 0 minus the low-pass taps, so tap
                    // 0 becomes 1 - omega/π. For example, frequency 100 and samplingFrequency 1000
                    // give 1 - 0.2 = 0.8, and every later tap is the negated low-pass tap.
                    double[] dataOut = new double[order + 1];
                    double omega = Omega(frequency, samplingFrequency);
                    for (int i = 0; i < order; i++)
                    {
                        double sincOmega = i * omega;
                        dataOut[i] = (i == 0 ? 1.0 : 0.0) - omega / Math.PI * Sinc(sincOmega);
                    }
                    return dataOut;
                }

                /// <summary>
                /// Calculates the bandpass - coefficients
                /// </summary>
                /// <param name="order">Order of Filter</param>
                /// <param name="frequency">Frequency-Threshold</param>
                /// <param name="samplingFrequency">Sampling-Frequency</param>
                public double[] BandpassCoefficents(int order, double frequency, double samplingFrequency, double bandwith)
                {
                    // Each tap is the low-pass tap at frequency + bandwith minus the low-pass tap
                    // at frequency. For example, samplingFrequency 1000, frequency 100 and
                    // bandwith 50 give a tap 0 of 0.3 - 0.2 = 0.1.
                    double[] dataOut = new double[order + 1];
                    double omegaLow = Omega(frequency, samplingFrequency);
                    double omegaHigh = Omega(frequency + bandwith, samplingFrequency);

                    for (int i = 0; i < order; i++)
                    {
                        double sincOmegaLower = i * omegaLow;
                        double sincOmegaUpper = i * omegaHigh;
                        dataOut[i] = omegaHigh / Math.PI * Sinc(sincOmegaUpper) - omegaLow / Math.PI * Sinc(sincOmegaLower);
                    }
                    return dataOut;
                }
            }
            /// <summary>
            /// The raw sinc taps are weighted by a Hamming window of length order. They are then
            /// divided by Signal.Sum of the weighted taps and applied to dataIn by causal
            /// convolution. The output has the same length as dataIn.
            /// </summary>
            public double[] CalculateLowpass(double[] dataIn, int order, double frequency, double samplingFrequency)
            {
                Coefficents coeff = new Coefficents();
                double[] b = coeff.LowpassCoefficents(order, frequency, samplingFrequency);
                VirtualArray<double> b_va = new VirtualArray<double>(b);
                double[] window = HammingWindow(order, 1);
                VirtualArray<double> window_va = new VirtualArray<double>(window);

                VirtualArray<double> ret = Signal.Multiply(b_va, window_va);
                ret = Signal.Divide(ret, Signal.Sum(ret));
                return FIR(ret.ToArray(), dataIn);
            }

            /// <summary>
            /// Returns n = order samples of 0.54 + 0.46·cos(2πi/n), scaled by cScaling, with i
            /// centred on zero. An odd n runs i from -(n-1)/2 to (n-1)/2, so n = 3 gives about
            /// [0.31, 1, 0.31]. An even n has only n-1 values of i, so the peak value is written
            /// twice to fill n slots. For n = 4 the loop runs i = -1, 0, 1 and yields [0.54, 1, 1,
            /// 0.54].
            /// </summary>
            public double[] HammingWindow(int order, double cScaling)
            {
                int n = order;
                double[] dataOut = new double[n];
                if (n % 2 == 0)
                {
                    int j = 0;
                    for (int i = -n / 2 + 1; i < n / 2; i++)
                    {
                        dataOut[j] = cScaling * (0.54 + 0.46 * Math.Cos(2 * Math.PI * i / n));
                        // This fires once, just after the centre sample (i = 0) is written. It
                        // advances j an extra step and copies that peak, which keeps the
                        // even-length window symmetric.
                        if (j + 1 == n / 2)
                        {
                            j++;
                            dataOut[j] = dataOut[j - 1];
                        }
                        j++;
                    }
                }
                else
                {
                    int j = 0;
                    for (int i = -(n - 1) / 2; i <= (n - 1) / 2; i++) // n odd
                    {
                        dataOut[j] = cScaling * (0.54 + 0.46 * Math.Cos(2 * Math.PI * i / n));
                        j++;
                    }
                }
                return dataOut;
            }

            /// <summary>
            /// Computes y[i] = Σ b[j]·x[i-j]. Terms with i-j &lt; 0 are skipped, so samples before
            /// the start count as zero. For example, b = [0.5, 0.5] and x = [2, 4, 6] give [1, 3,
            /// 5].
            /// </summary>
            private static double[] FIR(double[] b, double[] x)
            {
                int k = b.Length;
                int n = x.Length;
                double[] y = new double[n];

                for (int i = 0; i < n; i++)
                {
                    double sum = 0;
                    for (int j = k - 1; j >= 0; j--)
                    {
                        if (i - j >= 0)
                        {
                            sum += b[j] * x[i - j];
                        }
                    }
                    y[i] = sum;
                }
                return y;
            }
        }

        #endregion

        #region GPX parse

        /// <summary>
        /// These classes map a GPX 1.1 document for XmlSerializer. Latitude, longitude and times
        /// stay as strings, so converting them to numbers or dates is left to the caller.
        /// </summary>
        [XmlRoot("gpx", Namespace = "http://www.topografix.com/GPX/1/1")]
        public class GpxXml
        {
            [XmlElement("metadata")]
            public GpsMetaData MetaData { get; set; }

            [XmlElement("trk")]
            public List<GpsTrk> Tracks { get; set; }
        }
        [XmlRoot("metadata")]
        public class GpsMetaData
        {
            [XmlElement("time")]
            public string Time { get; set; }
        }

        [XmlRoot("trk")]
        public class GpsTrk
        {

            [XmlElement("src")]
            public string Source { get; set; }

            /// <summary>
            /// This property is a single object, not a list, so each track maps to one GpsTrkSeg
            /// holding the track's points.
            /// </summary>
            [XmlElement("trkseg")]
            public GpsTrkSeg Segments { get; set; }
        }

        [XmlRoot("trkseg")]
        public class GpsTrkSeg
        {

            [XmlElement("trkpt")]
            public List<GpsTrkPt> Points { get; set; }
        }

        [XmlRoot("trkpt")]
        public class GpsTrkPt
        {

            [XmlAttribute("lat")]
            public string Latitude { get; set; }

            [XmlAttribute("lon")]
            public string Longitude { get; set; }

            [XmlElement("time")]
            public string Time { get; set; }
        }

        #endregion

        internal class EvalError : Exception
        {
            private readonly int argNr;

            /// <summary>
            /// argNr records which formula argument failed, so the error can be reported against
            /// that argument.
            /// </summary>
            public EvalError(string message, int argNr)
                : base(message)
            {
                this.argNr = argNr;
            }

            /// <summary>
            /// Chains to the main constructor with -1, the value that marks an error as not tied to
            /// any argument.
            /// </summary>
            public EvalError(string message)
                : this(message, -1)
            {
            }

            /// <summary>
            /// Index of the invalid argument or -1 if this error is not argument-related.
            /// </summary>
            public int ArgNr
            {
                get { return argNr; }
            }
        }

        private static int _MeasurementNr = -1;
        /// <summary>
        /// One bold 16-point Arial font is created once and shared by every caller of this static
        /// class.
        /// </summary>
        private static Font _overlayFont = new Font("Arial", 16, FontStyle.Bold);
        private static System.Random _randomNr = new System.Random(); // Initializes the random-number generator. 

        #region --- Regex ---

        /// <summary>
        /// Matches an optional sign, one or more digits, an optional decimal point with digits, and
        /// an optional exponent, for example "12", "-3.5", "4." or "1e-3". At least one digit must
        /// come before the point, so in ".5" only the "5" matches. The pattern is unanchored, so it
        /// also finds numbers inside longer text.
        /// </summary>
        private static string _floatingPattern = @"[+|-]?[0-9]+([.][0-9]*)?([e|E][+|-]?[0-9]+)?";
        /// <summary>
        /// ExplicitCapture leaves the parenthesized groups without captures, so only the whole
        /// match is returned.
        /// </summary>
        private static Regex _floatingNumber = new Regex(_floatingPattern,
                             RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.IgnorePatternWhitespace);

        #endregion --- Regex ---




        /// <summary>
        /// When passed as the provider to string.Format or ToString, GetFormat hands back this
        /// object, and each argument is then routed through Format.
        /// </summary>
        public class CustomNumberFormatter : IFormatProvider, ICustomFormatter
        {
            public object GetFormat(Type formatType)
            {
                if (formatType == typeof(ICustomFormatter))
                    return this;
                return null;
            }

            public string Format(string format, object arg, IFormatProvider formatProvider)
            {
                if (arg is double)
                {
                    double value = (double)arg;
                    // "B" prints the value as binary after cutting it to an int. Any digits after
                    // the B set the minimum width, padded with zeros, so 5 with "B8" gives
                    // "00000101". A suffix that does not parse leaves minSize at 0, which means no
                    // padding.
                    if (format != null && format.StartsWith("B", StringComparison.OrdinalIgnoreCase))
                    {
                        int x = (int)value;
                        string ret = Convert.ToString(x, 2);
                        int minSize = 0;
                        if (format.Length >= 2)
                        {
                            int.TryParse(format.Substring(1, format.Length - 1), out minSize);
                        }
                        return ret.PadLeft(minSize, '0');
                    }
                    else if (format != null && format.StartsWith("X", StringComparison.OrdinalIgnoreCase))
                    {
                        // The hex format needs an integer, so the double is truncated to int
                        // first. For example, 255.9 with "X4" gives "00FF".
                        int x = (int)value;
                        return x.ToString(format);
                    }
                    else
                    {
                        // Other numeric formats, and a null format, go to the standard double
                        // formatting, which uses the current culture.
                        return value.ToString(format);
                    }
                }
                else if (arg is DateTime)
                {
                    DateTime value = (DateTime)arg;
                    return value.ToString(format);
                }
                else
                {
                    return arg.ToString();
                }
            }
        }

        /// <summary>
        /// Pairs a file path with a disposable object and takes over its disposal. Close and
        /// Dispose both dispose the instance, so calling both disposes it twice.
        /// </summary>
        public class FileInstance<T> : IDisposableFile where T : IDisposable
        {
            private string _filepath;
            private T _instance;

            public FileInstance(string filepath, T instance)
            {
                _filepath = filepath;
                _instance = instance;
            }

            public string FilePath
            {
                get { return _filepath; }
            }

            /// <summary>
            /// Gets the cached instance of the TPC file.
            /// </summary>
            public T Instance
            {
                get { return _instance; }
            }

            /// <summary>
            /// Closes the underlying file used to cache the TPC file.
            /// </summary>
            public void Close()
            {
                _instance.Dispose();
            }

            /// <summary>
            /// Closes the underlying file used to cache the TPC file.
            /// </summary>
            public void Dispose()
            {
                Close();
            }
        }

        /// <summary>
        /// A histogram bin with inclusive bounds at both ends. A value sitting exactly on the
        /// shared edge of two neighbouring bins passes IsBetween for both, so callers must decide
        /// which bin counts it. Count starts at 0 and is increased by callers through the setter.
        /// </summary>
        public class HistoBin
        {
            private double _lower, _upper;

            private int _count;

            public double Lower
            {
                get { return _lower; }
            }

            public double Upper
            {
                get { return _upper; }
            }

            public HistoBin(double lower, double upper)
            {
                _lower = lower;
                _upper = upper;
                _count = 0;
            }

            public bool IsBetween(double value)
            {
                return _lower <= value && value <= _upper;
            }

            public int Count
            {
                get { return _count; }
                set { _count = value; }
            }
        }

        /// <summary>
        /// Holds important calculation elements for FFT calculation.
        /// </summary>
        public struct FFTCalcInfo
        {
            /// <summary>
            /// FFTCalcInfo is a struct, so a default instance has Fs = 0. Setting a property on a
            /// copy does not change the original value.
            /// </summary>
            private double _fs;
            private TFFTWeightingWindow _window;

            /// <summary>
            /// Sample frequency for physical value.
            /// </summary>
            public double Fs
            {
                get { return _fs; }
                set { _fs = value; }
            }

            /// <summary>
            /// Weighting window for FFT calculation.
            /// </summary>
            public TFFTWeightingWindow Window
            {
                get { return _window; }
                set { _window = value; }
            }

            /// <summary>
            /// Holds important calculation elements for FFT calculation.
            /// </summary>
            /// <param name="fs">Sample frequency for FFT calculation.</param>
            /// <param name="window">Weighting window for FFT calculation.</param>
            public FFTCalcInfo(double fs, TFFTWeightingWindow window)
            {
                this._fs = fs;
                this._window = window;
            }
        }
    }
}
