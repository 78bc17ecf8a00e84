using System;
using System.Collections.Generic;
using Solrilor.SignalProcessing.VirtualArray.Functions;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.FFT;
using System.Linq;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Utils;
using System.Numerics;
using Solrilor.SignalProcessing.SignalMath;
using Meta.Numerics.Statistics.Distributions;
using Meta.Numerics.Statistics;
using Meta.Numerics;
using System.Threading.Tasks;
using System.Diagnostics;
using System.IO;

namespace Solrilor.Mathematic
{
    public class Formulas
    {
        /// <summary>
        /// The abs value of a signal
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static double Abs(double number)
        {
            return Math.Abs(number);
        }

        /// <summary>
        /// The abs value of a waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static Waveform Abs(Waveform wfm)
        {
            return wfm.Abs();
        }

        /// <summary>
        /// The absolute value of a complex number
        /// </summary>
        /// <param name="real"></param>
        /// <param name="complex"></param>
        /// <returns></returns>
        public static double Abs(double real, double complex)
        {
            return Math.Sqrt(real * real + complex * complex);
        }

        /// <summary>
        /// The absolute values of a complex array
        /// </summary>
        /// <param name="complexNumbers"></param>
        /// <returns></returns>
        public static double[] Abs(double[] complexNumbers)
        {
            // The input holds interleaved re/im pairs, so the output has half as many elements. An
            // odd length leaves the last value unpaired, and the loop then reads past the end.
            double[] ret = new double[complexNumbers.Length / 2];
            for (int i = 0; i < complexNumbers.Length; i += 2)
            {
                ret[i / 2] = Math.Sqrt(complexNumbers[i] * complexNumbers[i] + complexNumbers[i + 1] * complexNumbers[i + 1]);
            }
            return ret;
        }

        /// <summary>
        /// The abs values of a VA
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static VirtualArray<double> Abs(VirtualArray<double> array)
        {
            return SignalProcessing.SignalMath.Signal.Abs(array);
        }

        /// <summary>
        /// The abs values of a VA
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static VirtualArray<System.Numerics.Complex> Abs(VirtualArray<System.Numerics.Complex> array)
        {
            VirtualArray<System.Numerics.Complex> ret = new VirtualArray<System.Numerics.Complex>(new ElementwiseFunction<System.Numerics.Complex>(array, (data, count) =>
            {
                for (int i = 0; i < count; i++)
                {
                    data[i] = System.Numerics.Complex.Abs(data[i]);
                }
            }), array.LowerBound);
            return ret;
        }


        /// <summary>
        /// The absolute values of an array of doubles or complex
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static Array Abs(Array array)
        {
            return ArrayHelper.Abs(array);
        }

        /// <summary>
        /// The arccosinus value of a signal
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static double ACos(double number)
        {
            // The real-valued arc functions return degrees. The complex and waveform overloads
            // return radians.
            return MathHelper.RadiantToDegree(Math.Acos(number));
        }

        /// <summary>
        /// The arccosinus of a complex number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static System.Numerics.Complex ACos(System.Numerics.Complex number)
        {
            return System.Numerics.Complex.Acos(number);
        }

        /// <summary>
        /// The arccosinus value of a waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static Waveform ACos(Waveform wfm)
        {
            // The waveform variant gives radians, unlike ACos(double).
            return Waveform.ApplyFunction(wfm, (x) => { return Math.Acos(x); });
        }

        /// <summary>
        /// 2d-Array with AIC or Variance at index 1
        /// </summary>
        /// <param name="data"></param>
        /// <param name="start"></param>
        /// <param name="length"></param>
        /// <param name="minIdx"></param>
        /// <returns></returns>
        public static double[] Aic(VirtualArray<double> data, long start, long length, out long minIdx)
        {
            // Akaike-style picker. For every split point k, the log-variance of [0,k] is weighted
            // by k and the log-variance of [k+1,end] by the rest; the smallest sum marks the
            // split. minIdx is reported in the caller's index space, and is -1 when no value is
            // below +Infinity.
            VirtualArray<double> timeDomainData = data;
            // The data is sliced only when length differs from the full length. When they are
            // equal, start is not applied to the data but is still added to minIdx.
            if (length != timeDomainData.Length)
            {
                timeDomainData = timeDomainData.ZeroBasedSlice(start, length);
            }
            minIdx = -1;
            double minAic = double.PositiveInfinity;
            // An empty range returns null and leaves minIdx at -1.
            if (timeDomainData.Length==0)
            {
                return null;
            }
            // There are Length-1 split points, so a single sample gives an empty result array.
            long iMax = timeDomainData.Length - 1;
            double[] allAic = new double[iMax];
            for (long iLoop = 0; iLoop < iMax; iLoop++)
            {
                long startFirst = 0;
                long endFirst = iLoop; // muss zwischen 0 und iMax sein, daher ok so
                long startSecond = endFirst + 1; // das hier dann aber z.B. iLoop=105 letzter Index des ersten variance Wertes, dann Index 106 hier auch beim berechnen des Varianzkoeffizienten. Wenn dann iLoop=iMax, dann -> IndexOutOfRange
                long endSecond = iMax; // ist ja dann 0 Minimum: daher nach endFirst berechnen

                // hier wird bei negativen startFirst wird 0 hergenommen, variance von [0,iLoop] wird gebildet.
                double firstVariance =  ComputeVarianceAic(timeDomainData, startFirst, endFirst);
                double secondVariance = ComputeVarianceAic(timeDomainData, startSecond, endSecond); // immer nur die letztvariance berechnen and die kleinere drauf

                // Example with 10 samples (iMax=9) at k=3: 3*logVar[0..3] + 7*logVar[4..9].
                allAic[iLoop] = iLoop * firstVariance + (iMax - iLoop + 1) * secondVariance;

                if (allAic[iLoop] < minAic)
                {
                    minAic = allAic[iLoop];
                    minIdx = iLoop + start; // wegen startindex offset mit berechnen
                }
                
            }
            return allAic;
        }
        private static double ComputeVarianceAic(VirtualArray<double> xArr, long startFirst, long endFirst)
        {
            // Negative starts are clamped to 0.
            if (startFirst < 0)
            {
                startFirst = 0;
            }
            VirtualArray<double> xArrFirst = xArr.ZeroBasedSlice(startFirst, endFirst - startFirst + 1);
            long FirstLength = endFirst - startFirst + 1;

            double retValue;
            // One sample has no variance, so it counts as 0.
            if (FirstLength > 1)
            {
                // Variance with a window equal to the segment length; the first element is taken
                // as the segment's value.
                retValue = Variance(xArrFirst, FirstLength)[0];
            }
            else
            {
                retValue = 0;
            }

            // A zero or negative variance maps to 0 instead of the log, so log10 never receives 0;
            // a positive variance yields its base-10 log.
            if (retValue <= 0)
            {
                retValue = 0;
            }
            else
            {
                retValue = Log(retValue);
            }

            return retValue;
        }

        /// <summary>
        /// The angle of a complex number
        /// </summary>
        /// <param name="complex"></param>
        /// <returns></returns>
        public static double Angle(System.Numerics.Complex complex)
        {
            // Converts the phase from radians to degrees, in the range -180 to 180.
            return 180 / Math.PI * complex.Phase;
        }

        /// <summary>
        /// The angles of a complex array as array
        /// </summary>
        /// <param name="complexArray"></param>
        /// <returns></returns>
        public static VirtualArray<double> Angle(VirtualArray<System.Numerics.Complex> complexArray)
        {
            double[] retArray = new double[complexArray.Length];
            for (int i = 0; i < complexArray.Length; i++)
            {
                retArray[i] = Angle(complexArray[i]);
            }
            return new VirtualArray<double>(retArray);
        }
        /// <summary>
        /// Filter Funktion for VA's
        /// </summary>
        /// <param name="signal"></param>
        /// <param name="bCoeff"></param>
        /// <param name="aCoeff"></param>
        /// <returns></returns>
        public static VirtualArray<double> ApplyFilter(VirtualArray<double> signal, VirtualArray<double> bCoeff, VirtualArray<double> aCoeff)
        {
            return SignalProcessing.SignalMath.Signal.ApplyFilter(signal, bCoeff, aCoeff);
        }

        /// <summary>
        /// The arcsinus value of a number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static double ASin(double number)
        {
            return MathHelper.RadiantToDegree(Math.Asin(number));
        }

        /// <summary>
        /// The arcsinus of a complex number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static System.Numerics.Complex ASin(System.Numerics.Complex number)
        {
            return System.Numerics.Complex.Asin(number);
        }

        /// <summary>
        /// The arcsinus value of a waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static Waveform ASin(Waveform wfm)
        {
            return Waveform.ApplyFunction(wfm, (x) => { return Math.Asin(x); });
        }

        /// <summary>
        /// The arctangens value of a number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static double ATan(double number)
        {
            return MathHelper.RadiantToDegree(Math.Atan(number));
        }

        /// <summary>
        /// The arctangens of a complex number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static System.Numerics.Complex ATan(System.Numerics.Complex number)
        {
            return System.Numerics.Complex.Atan(number);
        }

        /// <summary>
        /// The arctangens value of a waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static Waveform ATan(Waveform wfm)
        {
            return Waveform.ApplyFunction(wfm, (x) => { return Math.Atan(x); });
        }

        /// <summary>
        /// Atan-Function for 2 variables - Tan(y/x)
        /// </summary>
        /// <param name="y"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static double ATan(double y, double x)
        {
            // Atan2 keeps the quadrant, so the result is in degrees within -180 to 180.
            return MathHelper.RadiantToDegree(Math.Atan2(y, x));
        }
        /// <summary>
        /// Atan-Funktion for 2 waveforms
        /// </summary>
        /// <param name="wfm1"></param>
        /// <param name="wfm2"></param>
        /// <returns></returns>
        public static Waveform ATan(Waveform wfm1, Waveform wfm2)
        {

            return (
                Waveform.ApplyFunction(wfm1, wfm2, (x, y) => { return Math.Atan2(x, y); }));
        }

        /// <summary>
        /// Bandpass filter with _FilterChrarateristic_ _type_, _ripple_, _order_, _freq_ and _bandWidth_ 
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="type"></param>
        /// <param name="ripple"></param>
        /// <param name="order"></param>
        /// <param name="freq"></param>
        /// <param name="bandWidth"></param>
        /// <returns></returns>
        public static Waveform BandPass(Waveform wfm, FilterCharacteristic type, double ripple, int order, double freq, double bandWidth)
        {
            return wfm.BandPass(type, ripple, order, freq, bandWidth);
        }

        /// <summary>
        /// Bandstop filter with _FilterChrarateristic_ _type_, _ripple_, _order_, _freq_ and _bandWidth_ 
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="type"></param>
        /// <param name="ripple"></param>
        /// <param name="order"></param>
        /// <param name="freq"></param>
        /// <param name="bandWidth"></param>
        /// <returns></returns>
        public static Waveform BandStop(Waveform wfm, FilterCharacteristic type, double ripple, int order, double freq, double bandWidth)
        {
            return wfm.BandStop(type, ripple, order, freq, bandWidth);
        }

        /// <summary>
        /// Beep for the beginning and ending... Even for Pop-Up
        /// </summary>
        public static void Beep()
        {
            ApplicationHelper.MessageBeep(ApplicationHelper.BeepType.SimpleBeep);
        }
        /// <param name="cmd">Either exe path or file path (in this case the application is given by windows system)</param>
        /// <param name="arguments"></param>
        /// <param name="callProcessParallel"></param>
        /// <param name="timeout_ms"></param>
        /// <param name="showWindow">Only active if baCmAsynchronousCallIndicator=N else modal windows will always shw as those windows will wait until the process is finished</param>
        /// <param name="error"></param>
        /// <returns></returns>
        public static string CallBatch(string cmd, string arguments, bool callProcessParallel, int timeout_ms, bool showWindow, out bool error)
        {
            System.Diagnostics.Process process;
            // The process handle is discarded, and the fifth flag is always false.
            return ApplicationHelper.CallBatch(cmd, arguments, callProcessParallel, timeout_ms, false, showWindow, out process, out error);
        }

        public static bool CheckExtension(string file, string extension)
        {
            string fileExtension = Path.GetExtension(file);
            // Dots are trimmed from both sides before a case-insensitive compare, so "txt" and
            // ".TXT" both match.
            fileExtension = fileExtension.Trim('.');
            extension = extension.Trim('.');

            return fileExtension.ToLower().Equals(extension.ToLower());
        }
        /// <summary>
        /// Calculates the complex conjugation of each element of complexArray
        /// If complexArray contains (N) complex elements, the returned complex array also contains (N) complex elements.
        /// </summary>
        /// <param name="complexArray">complexArray</param>
        /// <returns></returns>
        public static System.Numerics.Complex[] Conjugate(VirtualArray<System.Numerics.Complex> complexArray)
        {
            System.Numerics.Complex[] conjugationArray = new System.Numerics.Complex[complexArray.Length];
            for (int i = 0; i < complexArray.Length; i++)
            {
                conjugationArray[i] = System.Numerics.Complex.Conjugate(complexArray[i]);
            }

            return conjugationArray;
        }

        /// <summary>
        /// Calculates the complex conjugation of each element of ComplexArray
        /// If ComplexArray contains (N) complex elements, the returned array also contains (N) complex elements.
        /// </summary>
        /// <param name="ComplexArray">signal</param>
        /// <returns></returns>
        public static double[] Conjugate(double[] ComplexArray)
        {
            // Negates every odd index, which holds the imaginary part of an interleaved re/im
            // array. The array is changed in place and the same instance is returned.
            int i;
            for (i = 1; i < ComplexArray.Length; i += 2)
            {
                ComplexArray[i] = -ComplexArray[i];
            }

            return ComplexArray;
        }

        /// <summary>
        /// Calculates the negative value of a number
        /// </summary>
        /// <param name="complex">complex</param>
        /// <returns></returns>
        public static double Conjugate(double complex)
        {
            // A plain double is negated; this is not a conjugate.
            return (-1 * complex);
        }

        /// <summary>
        /// For Vitual Arrays
        /// </summary>
        /// <param name="data1"></param>
        /// <param name="data2"></param>
        /// <returns></returns>
        public static VirtualArray<double> Convolution(VirtualArray<double> data1, VirtualArray<double> data2)
        {
            long data1Length = data1.Length;
            long data2Length = data2.Length;

            // Full linear convolution, so the output length is n1+n2-1, e.g. 4 and 3 give 6. Empty
            // inputs make this 0 or -1.
            long convolutionLength = data1Length + data2Length - 1;

            double[] convData = new double[convolutionLength];

            for (long convIndex = 0; convIndex < convolutionLength; convIndex++)
            {
                long data1Index = convIndex;
                double elementResult = 0;

                for (long data2Index = 0; data2Index < data2Length; data2Index++)
                {

                    // Terms whose first-array index falls outside the array count as zero, which
                    // handles the ramp-up and ramp-down at both ends.
                    if ((data1Index >= 0) && (data1Index < data1Length))
                    {
                        elementResult = elementResult + (data1[data1Index] * data2[data2Index]);
                    }

                    data1Index--;
                }

                convData[convIndex] = elementResult;
            }

            return new VirtualArray<double>(convData);
        }

        /// <summary>
        /// fast version of Correlation
        /// A timedomain convolution is transferd into a multiplication in the frequency domain, so the correlation is calculated by means of the FFT.
        /// </summary>
        /// <param name="wfm1">
        /// </param>
        /// <param name="wfm2">
        /// </param>
        /// <returns></returns>
        public static Waveform Correlation(Waveform wfm1, Waveform wfm2)
        {
            VirtualArray<double> val = Correlation(wfm1.Samples, wfm2.Samples);
            return new Waveform(val, wfm1.XAxis);
        }

        /// <summary>
        /// fast version of Correlation
        /// A timedomain convolution is transferd into a multiplication in the frequency domain, so the correlation is calculated by means of the FFT.
        /// </summary>
        /// <param name="array0">
        /// </param>
        /// <param name="array1">
        /// </param>
        /// <returns></returns>
        public static VirtualArray<double> Correlation(VirtualArray<double> array0, VirtualArray<double> array1)
        {
            // Both inputs are first padded with trailing zeros to the same length n. Each is then
            // padded by n more zeros, so the transform length 2n holds every lag without circular
            // wrap-around. Example: lengths 3 and 5 become 5 and 5, then 10 and 10.
            if (array0.Length < array1.Length)
            {
                //array0.length() zero from samples of array1, else samples of array 0 will be copied...
                array0 = ZeroPadding(array0, (int)(array1.Length - array0.Length));
            }
            else if (array0.Length > array1.Length)
            {
                //array1.length() zero from samples of array0, else samples of array 1 will be copied...
                array1 = ZeroPadding(array1, (int)(array0.Length - array1.Length));
            }
            int n = (int)array0.Length;
          
            array0 = Formulas.ZeroPadding(array0, n);
            array1 = Formulas.ZeroPadding(array1, n);

            // Passing Rectangle with applyWindow=true applies the window routine, so windowInfo is
            // set and FFT applies its amplitude scaling.
            double[] result0 = FFT(array0.ToArray(), Solrilor.FFT.TFFTWeightingWindow.Rectangle, true);
            double[] result1 = FFT(array1.ToArray(), Solrilor.FFT.TFFTWeightingWindow.Rectangle, true);


            // Multiplying by the conjugate of the second spectrum gives cross-correlation rather
            // than convolution.
            double[] result = MultiplyFFT(result0,Conjugate(result1));

            // The result is treated as an interleaved complex spectrum, so IFFT strips the
            // symmetry before the backward transform.
            double[] ifft = IFFT(result, true);

            // Multiplying by length/2 undoes the 2/N amplitude scaling that FFT applied to each
            // spectrum.
            double scale = ifft.Length/2.0;
            Parallel.For(0, ifft.Length, i =>
            {
                ifft[i] *= scale;
            });
            // The shift moves the zero-lag sample toward the middle of the output, so negative
            // lags come first.
            ifft = FFTShift(ifft);

            return new VirtualArray<double>(ifft);
        }

        private static Solrilor.SignalProcessing.VirtualArray.VirtualArray<double> ZeroPadding(Solrilor.SignalProcessing.VirtualArray.VirtualArray<double> va, int nrOfZeros)
        {
            Solrilor.SignalProcessing.VirtualArray.VirtualArray<double> newVA = SignalProcessing.SignalMath.Signal.Pad<double>(va, 0, nrOfZeros, 0, 0);
            newVA.Tag = va.Tag;
            return newVA;
        }

        /// <summary>
        /// DFT is allready calculated, then complex multiplication is calculated...
        /// </summary>
        /// <param name="complex0"></param>
        /// <param name="complex1"></param>
        /// <returns></returns>
        private static double[] MultiplyFFT(double[] complex0, double[] complex1)
        {
            // Complex product of two interleaved re/im arrays of equal even length: (a+ib)(c+id) =
            // (ac-bd) + i(ad+bc).
            double[] result = new double[complex0.Length];
            for (int i = 0; i < complex0.Length; i += 2)
            {
                result[i] = complex0[i] * complex1[i] + (-1.0 * complex0[i + 1] * complex1[i + 1]);
                result[i + 1] = complex0[i] * complex1[i + 1] + complex0[i + 1] * complex1[i];
            }
            return result;
        }

        private static double[] FFTShift(double[] array)
        {
            // The output is one element shorter than the input. For even length L the half is L/2;
            // for odd length it is (L-1)/2.
            double[] shiftedResult = new double[array.Length - 1];
            int shiftID = array.Length & 1;
            int halfLength = shiftID > 0 ? (array.Length - 1) / 2 : (array.Length / 2);

            for (int i = 0; i < halfLength; i++)
            {
                if (halfLength + i + 1 < array.Length)
                {
                    shiftedResult[i] = array[halfLength + i + 1];
                }
                shiftedResult[halfLength + i - 1] = array[i];
            }

            return shiftedResult;
        }

        /// <summary>
        /// The cosinus value of a number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static double Cos(double number)
        {
            // Cos, Sin and Tan of a double take degrees. The complex and waveform overloads take
            // radians.
            return Math.Cos(MathHelper.DegreeToRadiant(number));
        }

        /// <summary>
        /// The cosinus of a complex number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static System.Numerics.Complex Cos(System.Numerics.Complex number)
        {
            return System.Numerics.Complex.Cos(number);
        }

        /// <summary>
        /// The cosinus value of a waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static Waveform Cos(Waveform wfm)
        {
            return Waveform.ApplyFunction(wfm, (x) => { return Math.Cos(x); });
        }

        /// <summary>
        /// Generates a signal by the given points and number of periods
        /// </summary>
        /// <param name="list">List of points. First element ValuePair is the <code>y0</code> value at time <code>t=0.0</code></param>
        /// <param name="nrOfPeriods">Number of repeats of the generated signal</param>
        /// <param name="dt">Delta t if the x-axis is in <code>Second -</code>unit</param>
        /// <returns>The generated Waveform</returns>
        public static Waveform CreateSignal(List<SignalProcessing.SignalMath.Signal.ValuePair<double, double>> list, int nrOfPeriods, double dt)
        {
            return CreateSignal(list, nrOfPeriods, new XAxis(0.0, dt));
        }

        /// <summary>
        /// Generates a signal by the given points and number of periods
        /// </summary>
        /// <param name="list">List of points. First element ValuePair is the <code>y0</code> value at time <code>t=0.0</code></param>
        /// <param name="nrOfPeriods">Number of repeats of the generated signal</param>
        /// <param name="axis">XAxis with the current time resolution of the sampled data</param>
        /// <returns>The generated Waveform</returns>
        public static Waveform CreateSignal(List<SignalProcessing.SignalMath.Signal.ValuePair<double, double>> list, int nrOfPeriods, XAxis axis)
        {
            List<SignalProcessing.SignalMath.Signal.RampPart> parts = new List<SignalProcessing.SignalMath.Signal.RampPart>();
            // Each consecutive pair of points becomes one ramp part. Value0 is the time and Value1
            // the level.
            for (int i = 0; i < list.Count; i++)
            {
                if ((i + 1) < list.Count)
                {
                    var pv0 = list[i];
                    var pv1 = list[i + 1];

                    // The duration is converted to whole samples, rounding halves away from zero.
                    // Example: 0.0025 s at dt=0.001 gives 3 samples.
                    long abstract_nr_of_samples = (long)Math.Round((pv1.Value0 - pv0.Value0) / axis.Dt, MidpointRounding.AwayFromZero);
                    // The first segment gets one extra sample so it also includes the sample at
                    // t=0.
                    abstract_nr_of_samples = i == 0 ? abstract_nr_of_samples + 1 : abstract_nr_of_samples;

                    double slope = 0.0;
                    // From the second segment on, a segment shorter than 2 samples gets a NaN
                    // slope and is dropped. The first segment is always kept.
                    if (i != 0)
                        slope = abstract_nr_of_samples < 2 ? double.NaN : (pv1.Value1 - pv0.Value1) / (abstract_nr_of_samples);

                    if (!Double.IsNaN(slope))
                    {
                        parts.Add(new SignalProcessing.SignalMath.Signal.RampPart(abstract_nr_of_samples, (pv0.Value1), (pv1.Value1)));
                    }
                }
            }

            Waveform ret = new Waveform(SignalProcessing.SignalMath.Signal.CreateSignal(parts, nrOfPeriods), axis);

            // The trigger time of the given axis is reapplied on a cloned axis.
            ret = SetTrigger(ret, axis.TrigTime);

            return ret;
        }

        /// <summary>
        /// Cubic Spline Function
        /// Calculates the parameters of a cubic spline, fitted to a finite amount of points
        ///  @param points these points are an array by itself with pairs of x and y values
        /// </summary>
        public static double[] CubicSpline(double[] points)
        {
            // The points are x,y pairs. Each spline segment contributes 5 coefficients to the flat
            // result, in the dictionary's key order.
            int lengthPoints = points.Length / 2;
            Dictionary<int, List<double>> Spline = MathHelper.CubicSpline(points);

            List<double> ret = new List<double>();
            foreach (int key in Spline.Keys)
            {
                List<double> Coefficients = Spline[key];
                ret.Add(Coefficients[0]);
                ret.Add(Coefficients[1]);
                ret.Add(Coefficients[2]);
                ret.Add(Coefficients[3]);
                ret.Add(Coefficients[4]);
            }           

            return ret.ToArray();
        }

        /// <summary>
        /// Calculates a reduced version of the input waveform wfm. The reduction depends on the type and factor.
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="type"></param>
        /// <param name="factor"></param>
        /// <returns></returns>
        public static Waveform DataReduction(Waveform wfm, DataReductionType type, int factor)
        {
            DataReductionEngine engine = new DataReductionEngine(type, factor, (long)wfm.XAxis.TrigSample);
            List<double> data = engine.Reduce(wfm.Samples.ToArray());
            // The new dt is the old dt times the engine's effective factor, e.g. 1 ms with factor
            // 4 gives 4 ms. The trigger sample comes from the engine.
            var newXAxis = new XAxis(wfm.XAxis.T0, 1.0/(1.0/wfm.XAxis.Dt/engine.EffectiveFactor), engine.NewTrigSample,wfm.XAxis.Unit, wfm.XAxis.AbsTime);
            return new Waveform(new VirtualArray<double>(data.ToArray()), newXAxis);
        }
        /// <summary>
        /// Differentiate a waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static Waveform Differentiate(Waveform wfm)
        {
            return wfm.Differentiate5Point(true);
        }
        /// <summary>
        /// An exponential function: e^(x)
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static double Exp(double number)
        {
            return Math.Exp(number);
        }
        /// <summary>
        /// An exponential function of a complex number: e^(complex)
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static System.Numerics.Complex Exp(System.Numerics.Complex number)
        {
            return System.Numerics.Complex.Exp(number);
        }
        /// <summary>
        /// An exponential function of a waveform: e^(wfm)
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static Waveform Exp(Waveform wfm)
        {
            return wfm.Exp();
        }
        /// <summary>
        /// Representation of the result of an exponential fit.
        /// Contains either the Waveform of the fit solution or the calculated coefficients.
        /// </summary>
        public class ExponentialFitResult
        {
            private bool _ValidResult;
            private double[] _coefficients;
            private Waveform _waveform;

            public bool ValidResult
            {
                get { return _ValidResult; }
            }

            public double[] Coefficients
            {
                get { return _coefficients; }
            }

            public Waveform Waveform
            {
                get { return _waveform; }
                set { _waveform = value; }
            }

            public ExponentialFitResult()
            {
                _ValidResult = false;
            }

            public ExponentialFitResult(double[] coefficients)
            {
                _coefficients = coefficients;
                _ValidResult = true;
            }

            public ExponentialFitResult(Waveform wfm)
            {
                _waveform = wfm;
                _ValidResult = true;
            }
        }
        /// <summary>
        /// Exponential regression to a given set of data and starting values
        /// </summary>
        /// <param name="points"></param>
        /// <param name="aCoeff"></param>
        /// <param name="bCoeff"></param>
        /// <param name="ReferenceWaveform"></param>
        /// <param name="ReturnCoefficients"></param>
        /// <param name="checkCancellation"></param>
        /// <returns></returns>
        public static ExponentialFitResult ExponentialFit(double[] points, double aCoeff, double bCoeff, Waveform ReferenceWaveform, bool ReturnCoefficients, Action checkCancellation)
        {
            // Fits y = a*exp(b*(x-t0)), where t0 is the first x value, so the fit starts near x=0
            // for better conditioning. The points are flat x,y pairs.
            Waveform refWaveform = ReferenceWaveform;
            double[] dspArray = points;

            // NaN is rejected before the pair check, so a NaN in any position throws first.
            for (int i = 0; i < dspArray.Length; i++)
            {
                if (Double.IsNaN(dspArray[i]))
                {
                    throw (new ArgumentException("Data array contains values which are not defined"));
                }
            }

            if ((dspArray.Length % 2) != 0)
            {
                throw (new ArgumentException("Not each x-Point has a y-Point"));
            }

            // Fit amplitude:
            UncertainMeasurementSample<double> sample = new UncertainMeasurementSample<double>();

            // start Values
            double t0 = Double.NaN;

            for (int i = 0; i < dspArray.Length; i += 2)
            {
                if (Double.IsNaN(t0))
                {
                    t0 = dspArray[i];
                }

                double x = dspArray[i] - t0;
                double y = dspArray[i + 1];

                // Every point is given the same uncertainty, so the fit behaves like unweighted
                // least squares.
                sample.Add(x, y, 0.01); // not correct, but absolute value of absoluteError is as unknown as the standardDev

                // Guess start parameter
                if (i == 0 && Double.IsNaN(aCoeff))
                {
                    aCoeff = dspArray[i + 1];
                }
            }


            // Define the nonlinear function to be fitted.
            System.Func<double[], double, double> ExponentialDecay =
                (double[] a, double x) =>
                {
                    return (a[0] * Math.Exp(a[1] * x));
                };
            
            // The cancellation callback is stored on a static context, so concurrent fits with
            // different callbacks affect each other.
            Meta.Numerics.CancellationContext.Context.CheckCancellation = checkCancellation;
            FitResult result = sample.FitToFunction(ExponentialDecay, new double[]{ aCoeff, bCoeff });

            // A result that does not have exactly two parameters is returned as an invalid result
            // with neither a waveform nor coefficients.
            if (result.Parameters.Count == 2)
            {
                if (!ReturnCoefficients)
                {
                    double a = result.Parameters[0].Estimate.Value;
                    double b = result.Parameters[1].Estimate.Value;

                    double[] temp = new double[refWaveform.Samples.Length];
                    for (int i = 0; i < refWaveform.Samples.Length; i++)
                    {
                        // The fitted curve is evaluated on the reference waveform's time axis,
                        // shifted by the same t0 as the data.
                        temp[i] = a * Math.Exp(b * (i * refWaveform.XAxis.Dt + refWaveform.XAxis.T0-t0));
                    }

                    return new ExponentialFitResult(new Waveform(new VirtualArray<double>(temp), refWaveform.XAxis));
                }
                else
                {
                    var paramList = new List<double>();
                    for (int i = 0; i < result.Parameters.Count; i++)
                    {
                        paramList.Add(result.Parameters[i].Estimate.Value);
                    }

                    return new ExponentialFitResult(paramList.ToArray());
                }
            }
            else
            {
                return new ExponentialFitResult();
            }
        }
         
        public static double[] FFT(double[] signal,
        FFT.TFFTWeightingWindow window,
        bool applyWindow,
        bool evenSampleNumber = false)
        {
            // Packed real FFT of the signal, scaled to single-sided amplitudes when a window is
            // applied, then expanded to interleaved re/im pairs by AddSymmetryToComplexArray. The
            // FFT runs in place, so without windowing or slicing the caller's array is
            // overwritten.
            double[] signalToFFT = null;

            signalToFFT = signal;

            // Drops the last sample only when an even length is requested and the length is odd,
            // e.g. 1001 samples become 1000.
            if (evenSampleNumber && (signalToFFT.Length & 1) != 0)
            {
                signalToFFT = ArrayHelper.Slice<double>(signalToFFT, 0, signalToFFT.Length - 1);
            }
            TFFTWindowInfo windowInfo = null;
            // N is taken after the optional slice, so the FFT length and the symmetry expansion
            // both use the trimmed length.
            int N = signalToFFT.Length;
            
            // The shared Fft.Default instance is locked so that windowing and the in-place
            // transform of one call do not interleave with another thread's use of the same
            // engine; IFFT locks the same object.
            lock (EvroTo.NumericalLibrary.Signal.Fft.Default)
            {
                if (applyWindow)
                {
                    signalToFFT = Solrilor.FFT.FFT.ApplyWindowing(signalToFFT, window, out windowInfo);
                }


                EvroTo.NumericalLibrary.Signal.Fft.Default.FftRealInPlacePacked(
                    (int)FftComputeKind.kFftForward,
                    N,
                    signalToFFT,
                    0);
            }

            // Scaling only happens when a window was applied, because windowInfo stays null
            // otherwise; an unwindowed FFT returns raw, unscaled bins.
            if ((signalToFFT.Length > 0) && (windowInfo != null))
            {
                int Nout = signalToFFT.Length;
                int htNout = Nout / 2 + 1;

                // The factor 2/(Intw*N) turns raw bins into single-sided amplitudes corrected for
                // the window's integral, e.g. N=1000 and Intw=1 gives 0.002.
                double factor = 2.0 / (windowInfo.Intw * Nout);

                // Index 0 of the packed layout holds the real-only DC term.
                signalToFFT[0] = signalToFFT[0] * factor;

                // Bins 1 to N/2-1 are stored as pairs at (2i-1, 2i) in the packed layout.
                for (int i = 1; i < (htNout - 1); i++)
                {
                    double Re = signalToFFT[(2 * i) - 1];
                    double Im = signalToFFT[2 * i];
                    signalToFFT[(2 * i) - 1] = Re * factor;
                    signalToFFT[2 * i] = Im * factor;
                }
                // For odd N the last pair is a full complex bin. For even N the last slot holds
                // only the real Nyquist term, which is scaled alone in the else branch.
                if ((Nout & 1) != 0) // check if n is odd
                {
                    double Re = signalToFFT[Nout - 2];
                    double Im = signalToFFT[Nout - 1];
                    signalToFFT[Nout - 2] = Re * factor;
                    signalToFFT[Nout - 1] = Im * factor;
                }
                else
                {
                    signalToFFT[Nout - 1] = signalToFFT[Nout - 1] * factor;
                }
            }

            return EvroTo.NumericalLibrary.Signal.Fft.Default.AddSymmetryToComplexArray(N, signalToFFT);
        }

        /// <summary>
        /// Searches for the given trigger level in the waveform
        /// </summary>
        /// <param name="wfm">waveform</param>
        /// <param name="type">trigger type</param>
        /// <param name="tStart">start time for search</param>
        /// <param name="tEnd">end time for search</param>
        /// <param name="level">level for leveltrigger</param>
        /// <param name="hysteresis">hysteresis for leveltrigger</param>
        /// <returns></returns>
        public static double FindEvent(Waveform wfm, ComparatorType type, double tStart, double tEnd, double level, double hysteresis)
        {
            ComparatorType comparatorBothResult;
            return FindEvent(wfm, type, tStart, tEnd, level, hysteresis, out comparatorBothResult);
        }

        public static double FindEvent(Waveform wfm, ComparatorType type, double tStart, double tEnd, double level, double hysteresis, out ComparatorType comparatorBothResult)
        {
            // Both search times are clamped into the waveform's time range before they are
            // converted to samples.
            tStart = Math.Min(Math.Max(tStart, wfm.TMin), wfm.TMax);
            tEnd = Math.Min(Math.Max(tEnd, wfm.TMin), wfm.TMax);

            double startSamp = wfm.XAxis.ToSamples(tStart);
            double endSamp = wfm.XAxis.ToSamples(tEnd);

            // Ceiling picks the first sample at or after each bound, so a crossing before tStart
            // is never found.
            long start = (long)Math.Ceiling(wfm.XAxis.ToSamples(tStart));
            long end = (long)Math.Ceiling(wfm.XAxis.ToSamples(tEnd));

            double edge = Double.NaN;

            edge = SignalProcessing.SignalMath.Scalar.FindLevelCrossing(wfm.Samples, start, end - start, level, hysteresis, ScanDirection.Forward, false, type, out comparatorBothResult);

            // When no crossing is found, edge is NaN and is passed to ToTime as it is.
            return wfm.XAxis.ToTime(edge);
        }

        /// <summary>
        /// Calculates the indices of all maxima in samples
        /// </summary>
        /// <param name="samples"></param>
        /// <returns></returns>
        public static double[] FindMaxima(double[] samples)
        {
            VirtualArray<double> s = new VirtualArray<double>(samples);
            List<double> edges = new List<double>();
            // Maxima are the falling zero crossings of the 5-point derivative, and minima are the
            // rising ones. The reported positions are fractional sample indices.
            VirtualArray<double> differentiatedArray = SignalProcessing.SignalMath.Signal.Differentiate5Point(s, 1, true);

            long start = 0;
            long end = differentiatedArray.Length;
            double edge = Double.NaN;

            do
            {
                try
                {
                    edge = SignalProcessing.SignalMath.Scalar.FindLevelCrossing(differentiatedArray, start, end, 0, SignalProcessing.SignalMath.ScanDirection.Forward, true, ComparatorType.Negative);
                    // The loop ends once the search returns NaN or throws, for example when too
                    // few samples remain.
                    if (!edge.Equals(double.NaN))
                    {
                        //add value
                        edges.Add(edge);

                        // move index regarding to new value of start/end
                        start = (long)edge + 1;
                        // After each hit the search resumes one sample later. The remaining length
                        // is recomputed so the window still ends at the array's end.
                        end = differentiatedArray.Length - (long)edge - 1;
                    }
                }
                catch (Exception)
                {
                    // is already catched in FindLevelCrossing, if the difference of end - start < 2 -> an exception is thrown
                    // if edge is not found, NaN will be returned.
                    edge = Double.NaN;
                }
                


            } while (!edge.Equals(Double.NaN));

            return edges.ToArray();
        }

        /// <summary>
        /// Calculates the indices of all minima in samples
        /// </summary>
        /// <param name="samples"></param>
        /// <returns></returns>
        public static double[] FindMinima(double[] samples)
        {
            VirtualArray<double> s = new VirtualArray<double>(samples);
            List<double> edges = new List<double>();
            VirtualArray<double> differentiatedArray = SignalProcessing.SignalMath.Signal.Differentiate5Point(s, 1, true);

            long start = 0;
            long end = differentiatedArray.Length;
            double edge = Double.NaN;

            do
            {
                try
                {
                    edge = SignalProcessing.SignalMath.Scalar.FindLevelCrossing(differentiatedArray, start, end, 0, SignalProcessing.SignalMath.ScanDirection.Forward, true, ComparatorType.Positive);
                    if (!edge.Equals(double.NaN))
                    {
                        edges.Add(edge);

                        // move index regarding to new value of start/end
                        start = (long)edge + 1;
                        end = differentiatedArray.Length - (long)edge - 1;
                    }
                }
                catch(Exception)
                {
                    edge = Double.NaN;
                }


            } while (!edge.Equals(Double.NaN));

            return edges.ToArray();
        }

        /// <summary>
        /// Returns the frequency of a cyclic waveform using the period represented by the input waveform
        /// </summary>
        /// <param name="wfm">the input waveform</param>
        /// <param name="level">the level to find the frequency</param>
        /// <param name="hysteresis">the hysteresis to find the frequency</param>
        /// <returns></returns>
        public static double Freq(Waveform wfm, double level, double hysteresis)
        {
            // If either level or hysteresis is NaN, both are replaced: the level becomes the
            // mid-range and the hysteresis 20% of the peak-to-peak value. Example: min 0 and max
            // 10 give a level of 5 and a hysteresis of 2.
            if (Double.IsNaN(level) || Double.IsNaN(hysteresis))
            {
                var minMaxSumInfo = wfm.Samples.GetMinMaxAndSumInfo();
                level = (minMaxSumInfo.Max + minMaxSumInfo.Min) / 2;
                hysteresis = (minMaxSumInfo.Max - minMaxSumInfo.Min) * 0.2;
            }

            PeriodInfo periodInfo = wfm.Samples.ScanPeriods(level, hysteresis);

            // A waveform with no full period gives NaN instead of dividing by zero.
            if (periodInfo.NumberOfPeriods == 0)
            {
                return double.NaN;
            }

            // The period is measured in samples, so it is converted to time with dt. Example: 50
            // samples at 1 ms give 20 Hz.
            return 1 / (periodInfo.Period * wfm.XAxis.Dt);
        }
        /// <summary>
        /// Frequency demodulation of a finished waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="baseline"></param>
        /// <param name="hysteresis"></param>
        /// <returns></returns>
        public static Waveform FrqDemod(Waveform wfm, double baseline, double hysteresis)
        {
            // The sample rate passed on is 1/dt.
            return (wfm.FrqDemod(1 / wfm.XAxis.Dt, baseline, hysteresis));
        }
        /// <summary>
        /// Highpass filter with _FilterChrarateristic_ _type_, _ripple_, _order_ and _freq_ 
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="type"></param>
        /// <param name="ripple"></param>
        /// <param name="order"></param>
        /// <param name="freq"></param>
        /// <returns></returns>
        public static Waveform HighPass(Waveform wfm, FilterCharacteristic type, double ripple, int order, double freq)
        {
            return wfm.HighPass(type, ripple, order, freq);
        }


        /// <summary>
        /// Inverse FFT
        /// </summary>
        /// <param name="signal"></param>
        /// <param name="IsComplexSignal"></param>
        /// <returns></returns>
        public static double[] IFFT(double[] signal, bool IsComplexSignal)
        {
            // Backward transform of an interleaved complex spectrum. With IsComplexSignal the
            // symmetric half is first removed to return to the packed real layout. The result is
            // divided by its length, so FFT followed by IFFT restores the input scale. The lock is
            // on the same engine instance that FFT uses.
            lock (EvroTo.NumericalLibrary.Signal.Fft.Default)
            {
                if (IsComplexSignal)
                {
                    // The length used for the transform and the 1/N scale is the length after
                    // symmetry removal, not the input length.
                    signal = EvroTo.NumericalLibrary.Signal.Fft.Default.RemoveSymmetryOfComplexArray(signal);
                }

                EvroTo.NumericalLibrary.Signal.Fft.Default.FftRealInPlacePacked((int)FftComputeKind.kFftBackward, signal.Length, signal, 0);
            
                double a = 1.0 / signal.Length;
                for (int i = 0; i < signal.Length; i++)
                {
                    signal[i] *= a;
                }
                return signal;
            }
        }

        /// <summary>
        /// Integral function for Waveforms
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static Waveform Integrate(Waveform wfm)
        {
            return wfm.IntegrateTrapezoidal();
        }

        /// <summary>
        /// Limit function for single numbers - limit(number, min, max)
        /// </summary>
        /// <param name="number"></param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        /// <returns></returns>
        public static double Limit(double number, double min, double max)
        {
            // When min is greater than max, max wins.
            return (Math.Min(Math.Max(number, min), max));
        }

        /// <summary>
        /// Limit function for Waveforms - limit(Waveform, min, max)
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        /// <returns></returns>
        public static Waveform Limit(Waveform wfm, double min, double max)
        {
            return wfm.Limit(min, max);
        }

        /// <summary>
        /// Linear iterator function. Begins with a and iterates in steps of (b-a)/(length-1) with length.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static double[] Linspace(double a, double b, int length)
        {
            // With length 1 the step is a division by zero and the only element is a. With length
            // 0 the result is empty.
            double step = (b - a) / (length - 1);
            double[] ret = new double[length];
            for (int i = 0; i < length; i++)
            {
                ret[i] = a + i * step;
            }
            return ret;
        }
        /// <summary>
        /// Logarithmic iterator function. Begins with 10^a and iterates in the exponent of 10 in steps of (b-a)/(length-1) with length.
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static double[] Logspace(double a, double b, int length)
        {
            double[] ret = new double[length];
            // The exponents are spaced linearly, e.g. a=0, b=2, length=3 gives 1, 10 and 100.
            double step = (b - a) / (length - 1);
            for (int i = 0; i < length; i++)
            {
                ret[i] = Math.Pow(10, a + i * step);
            }
            return ret;
        }

        /// <summary>
        /// Natural logarithm of a number. Returns ValueResult.Nan (and undefined if the number is negative)
        /// </summary>
        /// <param name="number">Variable</param>
        /// <returns></returns>
        public static double Ln(double number)
        {
            return Math.Log(number);
        }

        /// <summary>
        /// Natural logarithm of a complex number. The logarithm of 0 is undefined.
        /// </summary>
        /// <param name="number">Variable as complex number</param>
        /// <returns></returns>
        public static System.Numerics.Complex Ln(System.Numerics.Complex number)
        {
            return System.Numerics.Complex.Log(number);
        }

        /// <summary>
        /// Natural logarithm of a waveform. Returns ValueResult.Nan (and undefined if the number is negative)
        /// </summary>
        /// <param name="wfm">waveform</param>
        /// <returns></returns>
        public static Waveform Ln(Waveform wfm)
        {
            return wfm.Log();
        }

        /// <summary>
        /// Common logarithm of a number. Returns ValueResult.Nan (and undefined if the number is negative)
        /// </summary>
        /// <param name="number">Variable</param>
        /// <returns></returns>
        public static double Log(double number)
        {
            return Math.Log10(number);
        }

        /// <summary>
        /// Common logarithm of a complex number. The logarithm of 0 is undefined.
        /// </summary>
        /// <param name="number">Variable as complex number</param>
        /// <returns></returns>
        public static System.Numerics.Complex Log(System.Numerics.Complex number)
        {
            return System.Numerics.Complex.Log10(number);
        }

        /// <summary>
        /// Common logarithm of a waveform. Returns ValueResult.Nan (and undefined if the number is negative)
        /// </summary>
        /// <param name="wfm">waveform</param>
        /// <returns></returns>
        public static Waveform Log(Waveform wfm)
        {
            // Log(double) is base 10 and Ln is base e.
            return Waveform.ApplyFunction(wfm, (x) => { return Math.Log10(x); });
        }
        /// <summary>
        /// Common logarithm of a VA.
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static VirtualArray<double> Log(VirtualArray<double> array)
        {
            return SignalProcessing.SignalMath.Signal.ApplyFunction(array, (x) => { return Math.Log10(x); });
        }
        /// <summary>
        /// Common logarithm with base of a number.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="baseNr"></param>
        /// <returns></returns>
        public static double Log(double number, double baseNr)
        {
            // Change of base: ln(x)/ln(b). Base 1 gives a division by zero, so the result is
            // infinite or NaN.
            double lnBase = 1 / Math.Log(baseNr);
            return (Math.Log(number) * lnBase);
        }

        /// <summary>
        /// Common logarithm with base of a complex number.
        /// </summary>
        /// <param name="number">Variable as complex number</param>
        /// <param name="baseNr"></param>
        /// <returns></returns>
        public static System.Numerics.Complex Log(System.Numerics.Complex number, double baseNr)
        {
            return System.Numerics.Complex.Log(number, baseNr);
        }

        /// <summary>
        /// Common logarithm with base of a waveform.
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="baseNr"></param>
        /// <returns></returns>
        public static Waveform Log(Waveform wfm, double baseNr)
        {
            double lnBase = 1 / Math.Log(baseNr);
            return Waveform.ApplyFunction(wfm, (x) => { return (Math.Log(x) * lnBase); });
        }

        /// <summary>
        /// Lowpass filter with _FilterChrarateristic_ _type_, _ripple_, _order_ and _freq_
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="type"></param>
        /// <param name="ripple"></param>
        /// <param name="order"></param>
        /// <param name="freq"></param>
        /// <returns></returns>
        public static Waveform LowPass(Waveform wfm, FilterCharacteristic type, double ripple, int order, double freq)
        {
            return wfm.LowPass(type, ripple, order, freq);
        }


        /// <summary>
        /// Max function for waveforms
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static double Max(Waveform wfm)
        {
            var minMaxSumInfo = wfm.Samples.GetMinMaxAndSumInfo();
            return minMaxSumInfo.Max;
        }

        /// <summary>
        /// Max function for an array of numbers
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double Max(double[] data)
        {
            VirtualArray<double> dataVA = new VirtualArray<double>(data);
            return dataVA.Max();
        }

        public static double Max(List<object> data)
        {
            // Nested lists are searched recursively and only double elements count. Elements of
            // other types, such as int, are skipped. With no doubles the result stays -Infinity.
            double ret = double.NegativeInfinity;
            Max(data, ref ret);
            return ret;
        }

        private static void Max(object data, ref double max)
        {
            if (data is List<object>)
            {
                List<object> list = (List<object>)data;
                for (int i = 0; i < list.Count; i++)
                {
                    Max(list[i], ref max);
                }
                return;
            }
            if (data is double)
            {
                double value = (double)data;
                if (value > max)
                {
                    max = value;
                }
            }
        }

        /// <summary>
        /// Max function for Array
        /// </summary>
        /// <param name="array">Array that should be compared</param>
        /// <param name="indices">Indices of the max value</param>
        /// <returns>returns the max value of the Array</returns>
        public static double Max(Array array, out int[] indices)
        {
            double max = double.NegativeInfinity;
            int[] outIndices = null;

            // Only a strictly greater value replaces the maximum, so the first index of a tied
            // maximum is kept. indices stays null if no value exceeds -Infinity.
            ArrayHelper.IterateArray<double>(array, (value, iteratorIndices) =>
            {
                if (value > max)
                {
                    max = value;
                    outIndices = iteratorIndices;
                }

                return value;
            });
            indices = outIndices;
            return max;
        }

        /// <summary>
        /// Max function for of two doubles
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static double MaxOf(double x, double y)
        {
            return Math.Max(x, y);
        }

        /// <summary>
        /// Mean function for complete waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static double Mean(Waveform wfm)
        {
            var minMaxSumInfo = wfm.Samples.GetMinMaxAndSumInfo();
            // An empty waveform gives 0/0, which is NaN.
            return minMaxSumInfo.Sum / wfm.Length;
        }

        /// <summary>
        /// Mean function for array
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double Mean(double[] data)
        {
            VirtualArray<double> dataVA = new VirtualArray<double>(data);
            return Mean(dataVA);
        }

        public static double Mean(VirtualArray<double> data)
        {
            return SignalProcessing.SignalMath.Signal.Mean(data);
        }

        /// <summary>
        /// Mean value of the array
        /// </summary>
        /// <param name="array">The array for which the mean should be calculated</param>
        /// <returns>the mean value of the array</returns>
        public static double Mean(Array array)
        {
            double sum = 0.0;
            int count = 0;

            ArrayHelper.IterateArray<double>(array, (value, indices) =>
            {
                sum += value;
                count++;
                return value;
            });

            // With an empty array the count is 0 and the result is NaN.
            return sum / count;
        }

        /// <summary>
        /// Mean value of a waveform over the time
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static double MeanP(Waveform wfm)
        {
            // The level is the mean and the hysteresis 20% of the peak-to-peak value. Only whole
            // periods are then averaged, so a partial cycle does not bias the mean.
            var minMaxSumInfo = wfm.Samples.GetMinMaxAndSumInfo();
            double level = minMaxSumInfo.Sum / wfm.Length;
            double hysteresis = (minMaxSumInfo.Max - minMaxSumInfo.Min) * 0.2;

            PeriodInfo periodInfo = wfm.Samples.ScanPeriods(level, hysteresis);

            if (periodInfo.NumberOfPeriods == 0)
            {
                return double.NaN;
            }

            VirtualArray<double> periodicPart = GetPeriodicPart(wfm.Samples, periodInfo);
            var minMaxSumInfoPart = periodicPart.GetMinMaxAndSumInfo();
            return minMaxSumInfoPart.Sum / periodicPart.Length;
        }
        /// <summary>
        /// This method extracts the periodic part of a signal which start and end are together phase-synchronous
        /// </summary>
        /// <param name="signal"></param>
        /// <param name="p"></param>
        /// <returns>the periodic part of the signal</returns>
        private static VirtualArray<double> GetPeriodicPart(VirtualArray<double> signal, PeriodInfo p)
        {

            // The start is rounded to a whole sample, and the same rounding offset is carried to
            // the end. This keeps the slice an integral number of periods long, e.g. a start of
            // 10.4 and an end of 110.4 give the slice 10..110.
            long start = (long)Math.Round(p.StartOfFirstPeriod);
            double startDelta = start - p.StartOfFirstPeriod;

            long end = (long)Math.Round(p.EndOfLastPeriod + startDelta);

            return (signal.Slice(start, end - start + 1));
        }

        /// <summary>
        /// Calculates the median of a given waveform with given width parameter.
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static Waveform Median(Waveform wfm, double width)
        {
            double _Width = width;
            // A width below 3 returns the input waveform itself, not a copy. Other widths are
            // rounded to whole samples.
            if (_Width < 3.0)
            {
                return wfm;
            }
            else
            {
                VirtualArray<double> va = SignalProcessing.SignalMath.Signal.Median(wfm.Samples, (int)Math.Round(_Width));
                return new Waveform(va, wfm.XAxis, wfm.YUnit);
            }
        }
        /// <summary>
        /// Merge arrays function
        /// </summary>
        /// <param name="arrays"></param>
        /// <returns></returns>
        public static T[] Merge<T>(List<T[]> arrays)
        {
            // The merge starts from an empty array and joins each input in list order.
            T[] startArray = new T[] { };
            SignalProcessing.VirtualArray.VirtualArray<T> mergedVA = new SignalProcessing.VirtualArray.VirtualArray<T>(startArray);

            foreach (T[] arrayOfType in arrays)
            {
                mergedVA = SignalProcessing.SignalMath.Signal.Join(new SignalProcessing.VirtualArray.VirtualArray<T>[] { mergedVA, arrayOfType });
            }

            return mergedVA.ToArray();
        }

        /// <summary>
        /// Merge function for traces 
        /// </summary>
        /// <param name="wfms">Waveform-List in time-ascending order</param>
        /// <returns></returns>
        public static Waveform Merge(List<Waveform> wfms)
        {
            // The samples are concatenated without any time alignment, and the result uses the
            // first waveform's axis. An empty list throws when wfms[0] is read.
            List<double> ResultList = new List<double>();

            foreach (Waveform _waveform in wfms)
            {
                Waveform tempWfm = _waveform;
                ResultList.AddRange(tempWfm.Samples.ToArray());
            }

            return new Waveform(new VirtualArray<double>(ResultList.ToArray()), wfms[0].XAxis);
        }

        /// <summary>
        /// Continuously merges several Waveforms together
        /// </summary>
        /// <param name="wfms">List of waveforms sorted in time ascending order</param>
        /// <param name="ShouldInsertSamples">The insertion of samples can be controlled</param>
        /// <returns>Resulting Waveform</returns>
        public static Waveform MergeTraces(List<Waveform> wfms, bool ShouldInsertSamples)
        {
            return Waveform.ContinuousMerging(ShouldInsertSamples, wfms);
        }

        /// <summary>
        /// Min function for waveforms
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static double Min(Waveform wfm)
        {
            var minMaxSumInfo = wfm.Samples.GetMinMaxAndSumInfo();
            return minMaxSumInfo.Min;
        }

        /// <summary>
        /// Min function for an array of numbers
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static double Min(double[] data)
        {
            VirtualArray<double> dataVA = new VirtualArray<double>(data);
            return dataVA.Min();
        }

        public static double Min(List<object> data)
        {
            // Mirror of Max: only doubles count, and with none the result stays +Infinity.
            double ret = double.PositiveInfinity;
            Min(data, ref ret);
            return ret;
        }

        private static void Min(object data, ref double min)
        {
            if (data is List<object>)
            {
                List<object> list = (List<object>)data;
                for (int i = 0; i < list.Count; i++)
                {
                    Min(list[i], ref min);
                }
                return;
            }
            if (data is double)
            {
                double value = (double)data;
                if (value < min)
                {
                    min = value;
                }
            }
        }

        /// <summary>
        /// Min function for Array
        /// </summary>
        /// <param name="array">Array that should be compared</param>
        /// <param name="indices">Indices of the min value</param>
        /// <returns>returns the min value of the Array</returns>
        public static double Min(Array array, out int[] indices)
        {
            double min = double.PositiveInfinity;
            int[] outIndices = null;

            // The first index of a tied minimum is kept. indices stays null when no value is below
            // +Infinity.
            ArrayHelper.IterateArray<double>(array, (value, iteratorIndices) =>
            {
                if (value < min)
                {
                    min = value;
                    outIndices = iteratorIndices;
                }

                return value;
            });

            indices = outIndices;
            return min;
        }

        /// <summary>
        /// Min function for of two doubles
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static double MinOf(double x, double y)
        {
            return Math.Min(x, y);
        }
        /// <summary>
        /// Noise over Template of Waveform
        /// </summary>
        /// <param name="amplitude"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public static Waveform Noise(double amplitude, Waveform template)
        {
            return Waveform.Noise(template.XAxis, template.Length, amplitude);
        }

        /// <summary>
        /// Noise with the given amplitude with a specified sampling rate and signal length
        /// </summary>
        /// <param name="amplitude"></param>
        /// <param name="samplerate"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static Waveform Noise(double amplitude, double samplerate, double length)
        {
            // Length is a sample count given as a double. It is rounded, must not be negative and
            // must fit in a long.
            if (samplerate <= 0.0) throw new ArgumentException(Resource.InvalidValue);
            if (length < 0.0) throw new ArgumentException(Resource.InvalidValue);
            if (length > long.MaxValue) throw new ArgumentException(Resource.InvalidValue);
            return Waveform.Noise(new XAxis(0.0, 1.0 / samplerate), (long)Math.Round(length), amplitude);
        }

        /// <summary>
        /// Cumulative distribution function or the probability density function
        /// of the normal distribution with the specified mean and standard deviation.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="mean"></param>
        /// <param name="standardDev"></param>
        /// <param name="cumulative"></param>
        /// <returns></returns>
        public static double NormDist(double x, double mean, double standardDev, bool cumulative)
        {
            // cumulative selects P(X<=x); otherwise the density at x is returned.
            NormalDistribution normalDistribution = new NormalDistribution(mean, standardDev);
            if (cumulative)
            {
                return normalDistribution.LeftProbability(x);
            }
            else
            {
                return normalDistribution.ProbabilityDensity(x);
            }
        }

        /// <summary>
        /// Inverse of the cumulative distribution function of the normal distribution with
        /// the specified mean and standard deviation.
        /// </summary>
        /// <param name="probability"></param>
        /// <param name="mean"></param>
        /// <param name="standardDev"></param>
        /// <returns></returns>
        public static double NormInv(double probability, double mean, double standardDev)
        {
            NormalDistribution normalDistribution = new NormalDistribution(mean, standardDev);
            return normalDistribution.InverseLeftProbability(probability);
        }


        /// <summary>
        /// Calculates the phase difference in degree and returns a Waveform with this information under the assumption similar x-Scaling and equidistant sampleing periods
        /// </summary>
        /// <param name="wa"></param>
        /// <param name="wb"></param>
        /// <returns></returns>
        public static Waveform Phase(Waveform wa, Waveform wb)
        {
            return Solrilor.SignalProcessing.Waveform.Waveform.Phase(wa, wb);
        }
        /// <summary>
        /// Calculates the phase difference in degree and returns a Waveform with this information
        /// </summary>
        /// <param name="wa"></param>
        /// <param name="levelA"></param>
        /// <param name="hysteresisA"></param>
        /// <param name="wb"></param>
        /// <param name="levelB"></param>
        /// <param name="hysteresisB"></param>
        /// <returns></returns>
        public static Waveform Phase(Waveform wa, double levelA, double hysteresisA, Waveform wb, double levelB, double hysteresisB)
        {
            return Solrilor.SignalProcessing.Waveform.Waveform.Phase(wa,levelA,hysteresisA,wb,levelB,hysteresisB);
        }

        /// <summary>
        /// Power function for single numbers - pow(number, exponent)
        /// </summary>
        /// <param name="baseNr"></param>
        /// <param name="exponent"></param>
        /// <returns></returns>
        public static double Power(double baseNr, double exponent)
        {
            return Math.Pow(baseNr, exponent);
        }
        /// <summary>
        /// Power function for complex numbers - pow(complex, exponent)
        /// </summary>
        /// <param name="baseNr"></param>
        /// <param name="exponent"></param>
        /// <returns></returns>
        public static System.Numerics.Complex Power(System.Numerics.Complex baseNr, System.Numerics.Complex exponent)
        {
            return System.Numerics.Complex.Pow(baseNr, exponent);
        }

        /// <summary>
        /// Power function for single number with a complex exponent - pow(number, exponent)
        /// </summary>
        /// <param name="baseNr"></param>
        /// <param name="exponent"></param>
        /// <returns></returns>
        public static System.Numerics.Complex Power(double baseNr, System.Numerics.Complex exponent)
        {
            return System.Numerics.Complex.Pow(baseNr, exponent);
        }

        /// <summary>
        /// Power function for single complex number with a single exponent - pow(number, exponent)
        /// </summary>
        /// <param name="baseNr"></param>
        /// <param name="exponent"></param>
        /// <returns></returns>
        public static System.Numerics.Complex Power(System.Numerics.Complex baseNr, double exponent)
        {
            return System.Numerics.Complex.Pow(baseNr, exponent);
        }

        /// <summary>
        /// Power function for waveforms - pow(wfm,exponent)
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="exponent"></param>
        /// <returns></returns>
        public static Waveform Power(Waveform wfm, double exponent)
        {
            return Waveform.ApplyFunction(wfm, (x) => Math.Pow(x, exponent));
        }

        /// <summary>
        /// Power function for waveform-exponent - pow(number, wfm)
        /// </summary>
        /// <param name="baseNr"></param>
        /// <param name="wfmExponent"></param>
        /// <returns></returns>
        public static Waveform Power(double baseNr, Waveform wfmExponent)
        {
            return Waveform.ApplyFunction(wfmExponent, (x) => Math.Pow(baseNr, x));
        }

        /// <summary>
        /// Power function for waveform-base and waveform-exponent - pow(wfm1, wfm2)
        /// </summary>
        /// <param name="wfmBase"></param>
        /// <param name="wfmExponent"></param>
        /// <returns></returns>
        public static Waveform Power(Waveform wfmBase, Waveform wfmExponent)
        {
            return Waveform.ApplyFunction(wfmBase, wfmExponent, (x, y) => Math.Pow(x, y));
        }

        /// <summary>
        /// Generates a ramp with the given x axis containing a function as followed y(x) = y0 + m*x | y0 = m*t0  and m = slope
        /// </summary>
        /// <param name="slope">gradient of the ramp</param>
        /// <param name="template">x axis of the ramp and the length</param>
        /// <returns>a waoeform</returns>
        public static Waveform Ramp(double slope, Waveform template)
        {
            XAxis xAxis = template.XAxis;
            
            // y0 = m*t0 ; at t0 ist the first y value
            // t0 = t0 / dt (see Konstruktor below). y0 = m * t0 => y0 = m * (t0 / dt)
            // y(x) = m*x + y0 => t = dt * x = (t0 / dt)  * x => y(x) = m*x + y0
            double m = slope * xAxis.Dt;
            double t0FirstSample = xAxis.T0 / xAxis.Dt;
            double firstSampleV = t0FirstSample * m;
            double lastSampleV = (template.Length - 1 + t0FirstSample) * m;
            return Waveform.Ramp(xAxis, template.Length, firstSampleV, lastSampleV);
        }
        
        /// <summary>
        /// Generates a ramp from y(x) = m * x with the given sample rate and length
        /// </summary>
        /// <param name="slope">slope of the ramp which represents slope = m</param>
        /// <param name="samplerate">The length of the array</param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static Waveform Ramp(double slope, double samplerate, double length)
        {
            if (samplerate <= 0.0)
                throw new ArgumentException(Resource.InvalidValue);
            if (length < 0.0)
                throw new ArgumentException(Resource.InvalidValue);
            if (length > long.MaxValue)
                throw new ArgumentException(Resource.InvalidValue);
           
            // Here the ramp always starts at 0, and the last value is (length-1)*slope/samplerate.
            double m = slope/samplerate;
                        
            double y0FistSample = 0;
            double y0LastSample = (length-1) * m;
            return Waveform.Ramp(new XAxis(0.0, 1.0 / samplerate), (long)Math.Round(length), y0FistSample, y0LastSample);
        }


        /// <summary>
        /// Generates an increasing or decreasing ramp from y0 to y1
        /// </summary>
        /// <param name="y0">At x.0 = 0, y0 represents the first sample</param>
        /// <param name="y1">At x.(last index) = 0, y1 represents the last sample</param>
        /// <param name="template">The length of the result and the x axis is determent by the template</param>
        /// <returns></returns>
        public static Waveform Ramp(double y0, double y1, Waveform template)
        {          
            return Waveform.Ramp(template.XAxis, template.Length, y0, y1);
        }
        /// <summary>
        /// Generates an increasing or decreasing ramp from y0 to y1 based on the given sample rate and length
        /// </summary>
        /// <param name="y0">At x.0 = 0, y0 represents the first sample</param>
        /// <param name="y1">At x.(last index) = 0, y1 represents the last sample</param>
        /// <param name="samplerate">The length of the result and the x axis is determent by the template</param>
        /// <param name="length">The length of the result</param>
        /// <returns></returns>
        public static Waveform Ramp(double y0, double y1, double samplerate, double length)
        {
            if (samplerate <= 0.0)
                throw new ArgumentException(Resource.InvalidValue);
            if (length < 0.0)
                throw new ArgumentException(Resource.InvalidValue);
            if (length > long.MaxValue)
                throw new ArgumentException(Resource.InvalidValue);
            
            return Waveform.Ramp(new XAxis(0.0, 1.0 / samplerate), (long)Math.Round(length), y0, y1);
        }

        /// <summary>
        /// Representation of the result of a polynomial regression.
        /// Contains either the Waveform of the fit solution or the calculated parameters.
        /// </summary>
        public class RegressionResult
        {
            private Waveform _waveform;
            private double[] _parameters;

            public Waveform Waveform
            {
                get { return _waveform; }
            }

            public double[] Parameters
            {
                get { return _parameters; }
            }

            public RegressionResult(Waveform waveform)
            {
                _waveform = waveform;
            }

            public RegressionResult(double[] parameters)
            {
                _parameters = parameters;
            }
        }

        /// <summary>
        /// Calculates a polynomial trace fit with optional extrapolation if options are given
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="FitOrder"></param>
        /// <param name="ReturnParameters"></param>
        /// <param name="tExtrapolationBefore"></param>
        /// <param name="tExtrapolationAfter"></param>
        /// <returns></returns>
        public static RegressionResult RegressionPoly(Waveform wfm, int FitOrder, bool ReturnParameters, double tExtrapolationBefore, double tExtrapolationAfter)
        {
            RegressionResult results = RegressionPoly(wfm.Samples, wfm.XAxis.Dt, FitOrder, ReturnParameters, tExtrapolationBefore, tExtrapolationAfter);

            // When parameters are not requested, RegressionPoly(VirtualArray) has put the fitted
            // samples into Parameters. They are wrapped in a waveform and moved back in time by
            // the extrapolation before.
            if (!ReturnParameters)
            {
                VirtualArray<double> va = new VirtualArray<double>(results.Parameters);
                Waveform tmpWaveform = new Waveform(va, new XAxis(wfm.XAxis.T0, wfm.XAxis.Dt, wfm.XAxis.TrigSample, wfm.XAxis.Unit, wfm.XAxis.AbsTime), wfm.YUnit);
                tmpWaveform = Shift(tmpWaveform, -tExtrapolationBefore);
                return new RegressionResult(tmpWaveform);
            }
            else
            {
                return results;
            }
        }

        /// <summary>
        /// Calculates a polynomial trace fit wirth optional extrapolation if options are given
        /// </summary>
        /// <param name="samples"></param>
        /// <param name="dt"></param>
        /// <param name="FitOrder"></param>
        /// <param name="ReturnParameters"></param>
        /// <param name="tExtrapolationBefore"></param>
        /// <param name="tExtrapolationAfter"></param>
        /// <returns></returns>
        public static RegressionResult RegressionPoly(VirtualArray<double> samples, double dt, int FitOrder, bool ReturnParameters, double tExtrapolationBefore, double tExtrapolationAfter)
        {
            // x is the time in seconds from the first sample, so the coefficients refer to t=0 at
            // the first sample, not to T0.
            var sample = new UncertainMeasurementSample();
            double[] dspArray = samples.ToArray();
            int dspLength = dspArray.Length;

            // fill sample
            for (int i = 0; i < dspArray.Length; i++)
            {
                double x = (double)(i * dt);
                // A tiny uniform uncertainty turns the fit into plain least squares.
                sample.Add(x, dspArray[i], 1e-9); // not correct, but absolute value of absoluteError is as unknown as the standardDev
            }

            ParameterCollection fitResultArray = null;

            try
            {
                FitResult polyFit = sample.FitToPolynomial(FitOrder);
                fitResultArray = polyFit.Parameters;
            }
            catch (Exception)
            {
                throw;
            }

            // generate extrapolation, if neccessary
            if (!ReturnParameters)
            {
                // The extrapolation times are turned into whole samples after rounding to 12
                // digits, so a value such as 2.9999999999996 becomes 3 and not 2.
                int leftExtraSamples = (int)(NumberHelper.Round12(tExtrapolationBefore / dt));
                int rightExtraSamples = (int)(NumberHelper.Round12(tExtrapolationAfter / dt));


                double[] ret = new double[dspLength + leftExtraSamples + rightExtraSamples];
                int lastIdxPoly = FitOrder;

                // Negative indices are the extrapolated samples before the data, stored from
                // ret[0]. Each value is the sum of coef[k]*x^k.
                for (int i = -leftExtraSamples; i < dspLength + rightExtraSamples; i++)
                {
                    double x = (double)(i * dt);

                    for (int y = 0; y < fitResultArray.Count; y++)
                    {
                        ret[i + leftExtraSamples] += fitResultArray[y].Estimate.Value * Math.Pow(x, y);
                    }
                }
                return new RegressionResult(ret);
            }
            else
            {
                double[] coefficients = new double[fitResultArray.Count];
                for (int i = 0; i < fitResultArray.Count; i++)
                {
                    coefficients[i] = fitResultArray[i].Estimate.Value;
                }

                return new RegressionResult(coefficients);
            }
        }


        /// <summary>
        /// Resampling of a waveform to a new samplerate
        /// </summary>
        /// <param name="wfm">Waveform</param>
        /// <param name="samplerate">samplerate</param>
        /// <returns></returns>
        public static Waveform Resampling(Waveform wfm, double samplerate)
        {
            // The ratio of the old rate to the new rate sets the new length, e.g. 1000 samples at
            // 10 kHz resampled to 2 kHz give 200. The trigger time is then restored.
            double with = 1.0 / wfm.XAxis.Dt / samplerate;
            long arrayLength = (long)Math.Floor(wfm.Length/with);
            Waveform resampledWfm = wfm.ResampleLinearInterpolate(wfm.XAxis.T0, 1 / samplerate, arrayLength);
            resampledWfm.XAxis.TrigTime = wfm.XAxis.TrigTime;
            return resampledWfm;
        }

        /// <summary>
        /// Calculates the root mean square value of the waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static double Rms(Waveform wfm)
        {
            return Rms(wfm, double.NegativeInfinity, double.PositiveInfinity);
        }

        /// <summary>
        /// Calculates the root mean square value of the waveform in the given section
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static double Rms(Waveform wfm, double start, double end)
        {
            VirtualArray<double> signal = null;
            // If either bound is infinite, the whole waveform is used. Otherwise the bounds are
            // ordered, and Slice also clamps them.
            if (double.IsNegativeInfinity(start) || double.IsPositiveInfinity(end))
            {
                signal = wfm.Samples;
            }
            else
            {
                if (start > end)
                {
                    double temp = start;
                    start = end;
                    end = temp;
                }
                Waveform tmp = Slice(wfm, start, end);
                signal = tmp.Samples;
            }
            var minMaxSumValues = signal.GetMinMaxAndSumInfo();
            // An empty signal gives NaN.
            return Math.Sqrt(minMaxSumValues.SumSquared / signal.Length);
        }

        /// <summary>
        /// Calculates the root mean squarwe value of the waveform at its periodic part only
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static double RmsP(Waveform wfm)
        {
            return RmsP(wfm, double.NegativeInfinity, double.PositiveInfinity);
        }

        /// <summary>
        /// Calculates the root mean squarwe value of the waveform in the given section at its periodic part only
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static double RmsP(Waveform wfm, double start, double end)
        {
            VirtualArray<double> signal = null;
            if (double.IsNegativeInfinity(start) || double.IsPositiveInfinity(end))
            {
                signal = wfm.Samples;
            }
            else
            {
                if (start > end)
                {
                    double temp = start;
                    start = end;
                    end = temp;
                }
                Waveform tmp = Slice(wfm, start, end);
                signal = tmp.Samples;
            }
            var minMaxSumValues = signal.GetMinMaxAndSumInfo();

            // The period scan uses the mean level and 20% of the peak-to-peak value as hysteresis.
            // With no whole period the result is NaN.
            double level = minMaxSumValues.Sum / signal.Length;
            double hysteresis = (minMaxSumValues.Max - minMaxSumValues.Min) * 0.2;

            PeriodInfo periodInfo = signal.ScanPeriods(level, hysteresis);

            if (periodInfo.NumberOfPeriods == 0)
            {
                return double.NaN;
            }

            VirtualArray<double> periodicPart = GetPeriodicPart(signal, periodInfo);
            var minMaxSumInfoPart = periodicPart.GetMinMaxAndSumInfo();
            return Math.Sqrt(minMaxSumInfoPart.SumSquared / periodicPart.Length);
        }

        /// <summary>
        /// Sets a new trigger time for the borne waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="triggerTime">trigger time in sec</param>
        /// <returns></returns>
        public static Waveform SetTrigger(Waveform wfm, double triggerTime)
        {
            // The axis is cloned and given the new trigger time. The clone is also assigned back
            // to the input waveform, so the caller's waveform changes too.
            XAxis newXAxis = wfm.XAxis.Clone();
            newXAxis.TrigTime = triggerTime;
            wfm.XAxis = newXAxis;

            return new Waveform(wfm.Samples, newXAxis, wfm.YUnit);
        }

        /// <summary>
        /// Shifts a Waveform in relation to a template-waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public static Waveform Shift(Waveform wfm, Waveform template)
        {
            // The waveform is shifted by the difference of the two trigger times, and its own
            // trigger time is restored afterwards.
            double tShift = template.XAxis.TrigTime - wfm.XAxis.TrigTime;
            
            Waveform retWfm = new Waveform(wfm.Samples, wfm.XAxis.ShiftByTime(tShift), wfm.YUnit);
            retWfm.XAxis.TrigTime = wfm.XAxis.TrigTime;
            return retWfm;
        }

        /// <summary>
        /// Shifts a Waveform along the x-Axis
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="tShift"></param>
        /// <returns></returns>
        public static Waveform Shift(Waveform wfm, double tShift)
        {
            Waveform retWfm = new Waveform(wfm.Samples, wfm.XAxis.ShiftByTime(tShift), wfm.YUnit);
            retWfm.XAxis.TrigTime = wfm.XAxis.TrigTime;
            return retWfm;
        }

        /// <summary>
        /// The sinus value of a number
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static double Sin(double degree)
        {
            return Math.Sin(MathHelper.DegreeToRadiant(degree));
        }

        /// <summary>
        /// The sinus of a complex number
        /// </summary>
        /// <param name="degree"></param>
        /// <returns></returns>
        public static System.Numerics.Complex Sin(System.Numerics.Complex degree)
        {
            return System.Numerics.Complex.Sin(degree);
        }

        /// <summary>
        /// The sinus value of a waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static Waveform Sin(Waveform wfm)
        {
            return Waveform.ApplyFunction(wfm, (x) => { return Math.Sin(x); });
        }

        /// <summary>
        /// Generates a sine wave over Template of Waveform
        /// </summary>
        /// <param name="amplitude"></param>
        /// <param name="freq"></param>
        /// <param name="phase"></param>
        /// <param name="template"></param>
        /// <returns></returns>
        public static Waveform Sinus(double amplitude, double freq, double phase, Waveform template)
        {
            return Waveform.Sine(template.XAxis, template.Length, amplitude, freq, phase * (Math.PI / 180.0));
        }

        /// <summary>
        /// Generates sine wave with a specified sampling rate and signal length
        /// </summary>
        /// <param name="amplitude"></param>
        /// <param name="freq"></param>
        /// <param name="phase"></param>
        /// <param name="samplerate"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static Waveform Sinus(double amplitude, double freq, double phase, double samplerate, double length)
        {
            if (samplerate <= 0.0) throw new ArgumentException(Resource.InvalidValue);
            if (length < 0.0) throw new ArgumentException(Resource.InvalidValue);
            if (length > long.MaxValue) throw new ArgumentException(Resource.InvalidValue);
            return Waveform.Sine(new XAxis(0.0, 1.0 / samplerate), (long)Math.Round(length), amplitude, freq, phase * (Math.PI / 180.0));
        }

        /// <summary>
        /// Slices a waveform and keeps the old triggertime
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="t0"></param>
        /// <param name="t1"></param>
        /// <returns></returns>
        public static Waveform Slice(Waveform wfm, double t0, double t1)
        {
            if (t0 > t1)
            {
                double temp = t0;
                t0 = t1;
                t1 = temp;
            }
            if (t0 < wfm.TMin)
            {
                t0 = wfm.TMin;
            }

            if (t1 > wfm.TMax)
            {
                t1 = wfm.TMax;
            }

            Waveform SlicedWfm = wfm.Slice(t0, t1, false);

            SlicedWfm.XAxis.TrigTime = wfm.XAxis.TrigTime;

            return SlicedWfm;
        }
        /// <summary>
        /// Slices a waveform but keeps y0 and y1 within the sliced waveform and keeps the old triggertime
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="t0"></param>
        /// <param name="t1"></param>
        /// <param name="y0"></param>
        /// <param name="y1"></param>
        /// <returns></returns>
        public static Waveform Slice(Waveform wfm, double t0, double t1, double y0, double y1)
        {
            Waveform SlicedWfm = wfm.Slice(t0, t1, y0, y1);

            SlicedWfm.XAxis.TrigTime = wfm.XAxis.TrigTime;

            return SlicedWfm;
        }

        /// <summary>
        /// Slices an array
        /// </summary>
        /// <param name="array"></param>
        /// <param name="startIdx">Slicing start index</param>
        /// <param name="endIdx">Slicing end index</param>
        /// <returns></returns>
        public static T[] Slice<T>(T[] array, long startIdx, long endIdx)
        {
            // The indices are inclusive and may be given in either order, e.g. 2 and 5 give 4
            // elements.
            if (startIdx > endIdx)
            {
                long temp = startIdx;
                startIdx = endIdx;
                endIdx = temp;
            }

            long newLength = endIdx - startIdx + 1;
            T[] newArray = new T[newLength];

            bool success = ArrayHelper.Slice(array, startIdx, newLength, newArray);

            if (!success)
            {
                throw new ArgumentException(Resource.ArraySliceStartIndexOrLengthWrong);
            }

            return newArray;
        }

        /// <summary>
        /// Slices a waveform with given start and end
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="start">start index of slice</param>
        /// <param name="end">end index of slice</param>
        /// <returns>Truncated array</returns>
        public static Waveform SliceSamples(Waveform wfm, long start, long end)
        {
            // Both indices are clamped into the range 0..Length-1 and put in order, so the slice
            // always contains at least one sample.
            if (start < 0)
                start = 0;
            if (start > wfm.Length - 1)
                start = wfm.Length - 1;
            if (end < 0)
                end = 0;
            if (end > wfm.Length - 1)
                end = wfm.Length - 1;
            if (start > end)
            {
                long temp = start;
                start = end;
                end = temp;
            }
            Waveform SlicedWfm = wfm.SliceSamples(start, end, false);

            SlicedWfm.XAxis.TrigTime = wfm.XAxis.TrigTime;

            return SlicedWfm;
        }

        /// <summary>
        /// Smoothes a Waveform by calculation of the mean value with a given width parameter
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static Waveform Smooth(Waveform wfm, double width)
        {
            // The width is rounded to the window length in samples and must be at least 2.
            if(width<1.5)
                throw new ArgumentException(Mathematic.Resource.InvalidValue);
            VirtualArray<double> va = SignalProcessing.SignalMath.Signal.Mean(wfm.Samples, (int)Math.Round(width));
            return new Waveform(va, wfm.XAxis, wfm.YUnit);
        }

        /// <summary>
        /// Cubic spline interpolation of a waveform with extrapolation to the left and right
        /// </summary>
        /// <param name="points"></param>
        /// <param name="tExtrapolationBefore"></param>
        /// <param name="tExtrapolationAfter"></param>
        /// <param name="ReferenceTrace"></param>
        /// <param name="sampleRate"></param>
        /// <returns></returns>
        public static Waveform SplineInterpolation(double[] points ,double tExtrapolationBefore, double tExtrapolationAfter, Waveform ReferenceTrace, double sampleRate)
        {
            double sampleRateWfm = Double.NaN;
            double trigSample = 0;
            string unit = "";
            // Without a reference trace, T0 comes from the first point, the trigger sample is 0,
            // there is no unit and the absolute time is now.
            DateTime? absTime = DateTime.Now;

            if( Double.IsNaN(tExtrapolationBefore) || tExtrapolationBefore < 0 )
                tExtrapolationBefore = 0;

            if( Double.IsNaN(tExtrapolationAfter) || tExtrapolationAfter < 0 )
                tExtrapolationAfter = 0;

            if( ReferenceTrace == null ){
                sampleRateWfm = sampleRate;
            }
            else{
                sampleRateWfm = 1 / ReferenceTrace.XAxis.Dt;
                trigSample = ReferenceTrace.XAxis.TrigSample;
                // The trigger moves right by the number of samples added before the data.
                trigSample += Math.Round(tExtrapolationBefore / (1/sampleRateWfm));
                unit = ReferenceTrace.XAxis.Unit;
                absTime = ReferenceTrace.XAxis.AbsTime;
            }

            double Dt = 1 / sampleRateWfm;
            int lengthPoints = points.Length / 2;
            Dictionary<int,List<double>> Spline = MathHelper.CubicSpline(points);

            int i = 0;
            double t0WfmNew = Double.NaN; // initalize new T0

            if( ReferenceTrace != null )
                t0WfmNew = ReferenceTrace.XAxis.T0 - tExtrapolationBefore;

            List<double> retList = new List<double>();
            double t2 = 0;
            bool first = true;
            int cnt = 0;
    

            foreach (int oneKey in Spline.Keys)
            {
                List<double> Coefficients = Spline[oneKey];

                if (i * 2 > points.Length - 1)
                {
                    break;
                }
                double tn1 = points[i * 2];

                // The first knot is moved back by the extrapolation before. All knots snap to the
                // dt grid.
                tn1 = first ? Math.Round((tn1-tExtrapolationBefore) / Dt) * Dt : Math.Round( tn1 / Dt) * Dt;
                
                if( Double.IsNaN(t0WfmNew) )
                    t0WfmNew = tn1;
                t2 = t0WfmNew + (retList.Count - 1) * Dt; // Actual sample idx
                double diff = tn1 - t2; // difference in time between last sample from mutual starting parameter and first excisting point

                // A gap of more than about one dt since the last produced sample moves the segment
                // start back by whole dt steps, so the output stays contiguous.
                if (diff >= (Dt + Dt*0.001))
                {
                    int diffTn1 = (int)(diff / Dt);
                    tn1 = tn1 - (diffTn1 * Dt);
                }

                i++;
                if (i * 2 > points.Length - 1)
                {
                    break;
                }
                double tn2 = points[i * 2];
                // The last segment's end is extended by the extrapolation after.
                tn2 = oneKey==Spline.Count-1 ? Math.Round((tn2 + tExtrapolationAfter) / Dt) * Dt : Math.Round(tn2 / Dt) * Dt;
                first = false;

                double y0 = Coefficients[0];
                double m = Coefficients[1];
                double twoHalf = Coefficients[2];
                double threeHalf = Coefficients[3];
                double t = Coefficients[4];

                int len = (int)((tn2 - tn1) / Dt);
                // Each segment leaves out its end sample so that shared knots are not produced
                // twice. Only the last segment adds it back.
                if(cnt==Spline.Keys.Count-1)
                    len+=1; // last value

                List<double> retInterplLine = new List<double>();

                for (int j = 0; j < len; j++)
                {
                    double x0 = tn1 + j * Dt;
                    double val_y_m = 0.0;
                    double val_y_twoHalf = 0.0;
                    double val_y_threeHalf = 0.0;

                    // A NaN coefficient is treated as absent, which allows lower-order segments.
                    // The polynomial is evaluated around t, the segment's reference point.
                    if (!Double.IsNaN(m))
                    {
                        val_y_m = m * (x0 - t);
                    }

                    if (!Double.IsNaN(twoHalf))
                    {
                        val_y_twoHalf = twoHalf * Math.Pow((x0 - t), 2);
                    }

                    if (!Double.IsNaN(threeHalf))
                    {
                        val_y_threeHalf = threeHalf * Math.Pow((x0 - t), 3);
                    }

                    double val = y0 + val_y_m + val_y_twoHalf + val_y_threeHalf;
                    retInterplLine.Add(val);
                }

                retList.AddRange(retInterplLine);
                cnt++;
            }

            return new Waveform(new VirtualArray<double>(retList.ToArray()),new XAxis(t0WfmNew,Dt,trigSample, unit, absTime));
        }
        /// <summary>
        /// Square root of a signal
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static double Sqrt(double number)
        {
            return Math.Sqrt(number);
        }

        /// <summary>
        /// Square root of a complex number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static System.Numerics.Complex Sqrt(System.Numerics.Complex number)
        {
            return System.Numerics.Complex.Sqrt(number);
        }

        /// <summary>
        /// Square root of a waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static Waveform Sqrt(Waveform wfm)
        {
            return wfm.Sqrt();
        }

        /// <summary>
        /// Square root of a VA
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static VirtualArray<double> Sqrt(VirtualArray<double> data)
        {
            return SignalProcessing.SignalMath.Signal.Sqrt(data);
        }

        /// <summary>
        /// Square root of a VA
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static VirtualArray<System.Numerics.Complex> Sqrt(VirtualArray<System.Numerics.Complex> array)
        {
            VirtualArray<System.Numerics.Complex> newVA = new VirtualArray<System.Numerics.Complex>(new ElementwiseFunction<System.Numerics.Complex>(array, (data, count) =>
            {
                for (int i = 0; i < count; i++)
                {
                    data[i] =System.Numerics.Complex.Sqrt( data[i]);
                }
            }), array.LowerBound);
            return newVA;
        }



        /// <summary>
        /// The sqrt values of an array of doubles or complex
        /// </summary>
        /// <param name="array"></param>
        /// <returns></returns>
        public static Array Sqrt(Array array)
        {
            return ArrayHelper.Sqrt(array);
        }

        /// <summary>
        /// Calculates the standard deviation of the given values.
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        public static double StdDev(VirtualArray<double> values)
        {
            double mean = Mean(values.ToArray());
            double varianz = 0.0;
            for (int i = 0; i < values.Length; i++)
            {
                varianz += Math.Pow(values[i] - mean, 2);
            }
            // Sample standard deviation with n-1. A single value gives a division by zero.
            return Math.Sqrt(varianz/(values.Length-1));
        }

        /// <summary>
        /// Value Range from 2..5. Variation of this units local standard deviation of the last w-Points. Smooth of the curve.
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static Waveform StdDev(Waveform wfm, double width)
        {
            VirtualArray<double> va = StdDev(wfm.Samples, width);
            
            return new Waveform(va, wfm.XAxis, wfm.YUnit);
        }

        /// <summary>
        /// Value Range from 2..5. Variation of this units local standard deviation of the last w-Points. Smooth of the curve.
        /// </summary>
        /// <param name="va"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static VirtualArray<double> StdDev(VirtualArray<double> va, double width)
        {
            // The width must round to at least 2, and it is rounded to whole samples.
            if(width<1.5)
                throw new ArgumentException(Mathematic.Resource.InvalidValue);
            VirtualArray<double> retva = SignalProcessing.SignalMath.Signal.StdDev(va, (int)Math.Round(width));
            
            return retva;
        }

        /// <summary>
        /// The tangens value of a number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static double Tan(double number)
        {
            return Math.Tan(MathHelper.DegreeToRadiant(number));
        }

        /// <summary>
        /// The tangens of a complex number
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public static System.Numerics.Complex Tan(System.Numerics.Complex number)
        {
            return System.Numerics.Complex.Tan(number);
        }

        /// <summary>
        /// The tanges value of a waveform
        /// </summary>
        /// <param name="waveform"></param>
        /// <returns></returns>
        public static Waveform Tan(Waveform waveform)
        {
            return Waveform.ApplyFunction(waveform, (x) => { return Math.Tan(x); });
        }

        /// <summary>
        /// Start time of the given waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static double TBegin(Waveform wfm)
        {
            return wfm.TMin;
        }

        /// <summary>
        /// Searches the time t of the first level crossing between tStart and tEnd
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="tStart">starttime</param>
        /// <param name="tEnd">endtime</param>
        /// <param name="level"></param>
        /// <returns></returns>
        public static double TCross(Waveform wfm, double tStart, double tEnd, double level)
        {
            tStart = Math.Min(Math.Max(tStart, wfm.TMin), wfm.TMax);
            tEnd = Math.Min(Math.Max(tEnd, wfm.TMin), wfm.TMax);

            // The bounds are rounded to the nearest sample. When tStart is after tEnd, the range
            // is swapped and searched backward, so the crossing nearest tStart is found.
            long start = (long)Math.Round(wfm.XAxis.ToSamples(tStart));
            long end = (long)Math.Round(wfm.XAxis.ToSamples(tEnd));
            double edge;

            if (start <= end)
            {
                edge = SignalProcessing.SignalMath.Scalar.FindLevelCrossing(wfm.Samples, start, end - start + 1, level, ScanDirection.Forward);

                return (wfm.XAxis.ToTime(edge));
            }
            else
            {
                long temp = start;
                start = end;
                end = temp;
            }
            edge = SignalProcessing.SignalMath.Scalar.FindLevelCrossing(wfm.Samples, start, end - start + 1, level, ScanDirection.Backward);

            return (wfm.XAxis.ToTime(edge));
        }

        /// <summary>
        /// End time of the given waveform
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static double TEnd(Waveform wfm)
        {
            return wfm.TMax;
        }

        /// <summary>
        /// Time of the maximum of the waveform 
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static double TOfMax(Waveform wfm)
        {
            var minMaxSumInfo = wfm.Samples.GetMinMaxAndSumInfo();
            return wfm.XAxis.ToTime(minMaxSumInfo.IndexOfMax);
        }

        /// <summary>
        /// Time of the minimum of the waveform at index 
        /// </summary>
        /// <param name="wfm"></param>
        /// <returns></returns>
        public static double TOfMin(Waveform wfm)
        {
            var minMaxSumInfo = wfm.Samples.GetMinMaxAndSumInfo();
            return wfm.XAxis.ToTime(minMaxSumInfo.IndexOfMin);
        }
        
        /// <summary>
        /// Variance of a given waveform.
        /// </summary>
        /// <param name="wfm"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static Waveform Variance(Waveform wfm, double width)
        {
            VirtualArray<double> va = Variance(wfm.Samples,width);

            return new Waveform(va, wfm.XAxis, wfm.YUnit);
        }

        /// <summary>
        /// Variance of a given samples.
        /// 
        /// double samples=< Can be interpreted as vector of samples with equal time-points 
        /// double w = <Must be 2 at least for estimating the last samples>.
        /// Calculates the local variance of the last w-points.
        /// </summary>
        /// <param name="va"></param>
        /// <param name="width"></param>
        /// <returns></returns>
        public static VirtualArray<double> Variance(VirtualArray<double> va, double width)
        {
            // The width is rounded to whole samples and must be at least 2.
            if (width < 1.5)
                throw new ArgumentException(Mathematic.Resource.InvalidValue);
            return SignalProcessing.SignalMath.Signal.Variance(va, (int)Math.Round(width));
        }
    }
}
