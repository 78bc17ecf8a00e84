/*
 * Computes octave or third-octave band levels, either from a time signal or from a spectrum that
 * is already computed. The first Analysis overload builds the spectrum with the FFT library and
 * picks the matching built-in limit table. The second overload sums the spectrum bins between each
 * pair of adjacent limits and returns one level per band, paired with the band's lower limit, in a
 * BandFrequencies. Bands whose limits fall outside the spectrum get double.MinValue.
 */
using Solrilor.FFT;
using System;
namespace Solrilor.Mathematic
{
    public class AcousticAnalysis
    {
        public static BandFrequencies Analysis(bool terzAnalysis, double[] amplitude, double df, TFFTWeightingWindow window, FFTAmplitudeScaling scaling)
        {
            AmplitudeAndPhase spectrum = FFT.FFT.CalcSpectrum(amplitude, window, scaling);
            return Analysis(terzAnalysis, df, spectrum, terzAnalysis ? TerzLimitsNormed : OctaveLimitsNormed);
        }
        /// <summary>
        /// Any limit table is accepted if its size matches: 11 limits give 10 octave bands and 31
        /// give 30 third-octave bands, while any other size throws ArgumentException.
        /// </summary>
        public static BandFrequencies Analysis(bool terzAnalysis, double df, AmplitudeAndPhase spectrum, double[] normedFrequencyArray)
        {
            if (!terzAnalysis && normedFrequencyArray.Length != 11)
            {
                throw new ArgumentException("Octave array must contain 11 elements");
            }
            if (terzAnalysis && normedFrequencyArray.Length != 31)
            {
                throw new ArgumentException("Terz array must contain 31 elements");
            }
            double[] sum = new double[normedFrequencyArray.Length - 1];
            var osa = spectrum.Amplitude;
            for (int i1 = 0; i1 < normedFrequencyArray.Length; i1++)
            {
                if (i1 + 1 < normedFrequencyArray.Length)
                {
                    double f1 = normedFrequencyArray[i1];
                    double f2 = normedFrequencyArray[i1 + 1];
                    // Limits map to the nearest bin, with midpoints rounding to the even index:
                    // with df = 1, 22.5 gives bin 22 and 45 gives bin 45, so the first octave sums
                    // bins 22 to 44 and bin 45 opens the next band.
                    int idx1 = (int)Math.Round(f1 / df);
                    int idx2 = (int)Math.Round(f2 / df);
                    // Bin 0, or an index at or past the end of the spectrum, marks the whole band
                    // as unavailable.
                    if (idx1 > 0 && idx1 < osa.Length && idx2 > 0 && idx2 < osa.Length)
                    {
                        double tmpSum = 0.0;
                        for (int i = idx1; i < idx2; i++)
                        {
                            // Amplitudes are read as dB levels and added as powers: two bins at 60
                            // dB give 10·log10(2·10^6) ≈ 63 dB. If both limits round to the same
                            // bin, nothing is added and the level becomes negative infinity.
                            tmpSum += Math.Pow(10, 0.1 * osa[i]);
                        }
                        tmpSum = 10.0 * Math.Log10(tmpSum);
                        sum[i1] = tmpSum;
                    }
                    else
                    {
                        sum[i1] = double.MinValue;
                    }
                }
            }
            double[] summedAmplitude = null;
            double[] frequencyArray = null;
            if (!terzAnalysis)
            {
                frequencyArray = GetFrequencyOctaveArray(normedFrequencyArray);
                double[] fullOctaveSum = new double[sum.Length];
                double tmpSum = 0.0;
                int idx1 = 0;
                // tmpSum is reset on every pass, so each octave level only goes to power and back
                // and comes out essentially unchanged.
                for (int i = 0; i < sum.Length; i++)
                {
                    double octSum = sum[i];
                    tmpSum += Math.Pow(10, 0.1 * octSum);
                    tmpSum = 10.0 * Math.Log10(tmpSum);
                    // double.MinValue turns into power 0 and a log of negative infinity, so the
                    // unavailable marker is put back explicitly.
                    fullOctaveSum[idx1] = octSum == double.MinValue ? double.MinValue : tmpSum;
                    idx1++;
                    tmpSum = 0.0;
                }
                summedAmplitude = new double[normedFrequencyArray.Length - 1];
                for (int i = 0; i < fullOctaveSum.Length; i++)
                {
                    summedAmplitude[i] = fullOctaveSum[i];
                }
            }
            else
            {
                frequencyArray = GetFrequencyTerzArray(normedFrequencyArray);
                summedAmplitude = new double[normedFrequencyArray.Length - 1];
                for (int i = 0; i < sum.Length; i++)
                {
                    double terzaAmplitude = sum[i];
                    summedAmplitude[i] = terzaAmplitude;
                }
            }
            return new BandFrequencies(frequencyArray, summedAmplitude);
        }
        /// <summary>
        /// The band frequencies are the lower limits, that is every limit except the last; the terz
        /// version below does the same.
        /// </summary>
        private static double[] GetFrequencyOctaveArray(double[] octaveLimitsNormed)
        {
            double[] octaveArray = new double[octaveLimitsNormed.Length - 1];
            for (int i = 0; i < octaveArray.Length; i++)
            {
                octaveArray[i] = octaveLimitsNormed[i];
            }
            return octaveArray;
        }
        private static double[] GetFrequencyTerzArray(double[] terzLimitsNormed)
        {
            double[] octaveArray = new double[terzLimitsNormed.Length - 1];
            for (int i = 0; i < octaveArray.Length; i++)
            {
                octaveArray[i] = terzLimitsNormed[i];
            }
            return octaveArray;
        }
        /// <summary>
        /// Limits in Hz, each closing one band and opening the next; readonly fixes only the array
        /// reference, not its elements.
        /// </summary>
        public static readonly double[] TerzLimitsNormed = new double[]
        {
            22.5,28.2,35.5,45,56,71,90,112,140,180,224,280,355,450,560,710,890,1120,1400,1800,2240,2800,3550,4500,5600,7100,9000,11200,14130,17780,22400
        };
        public static readonly double[] OctaveLimitsNormed = new double[]
        {
            22.5,45,90,180,355,710,1400,2800,5600,11200,22400
        };
    }
    public class BandFrequencies
    {
        private double[] _amplitude;
        private double[] _frequency;

        public BandFrequencies(double[] frequency, double[] amplitude)
        {
            Amplitude = amplitude;
            Frequency = frequency;
        }

        public double[] Amplitude
        {
            get { return _amplitude; }
            private set { _amplitude = value; }
        }

        public double[] Frequency
        {
            get { return _frequency; }
            private set { _frequency = value; }
        }
    }
}
