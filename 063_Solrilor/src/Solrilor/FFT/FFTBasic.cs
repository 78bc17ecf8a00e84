/*
 * Turns a block of real samples into a one-sided amplitude and phase spectrum. CalcSpectrum drives
 * the path. ApplyWindowing copies and weights the samples and reports the window's mean gain in a
 * TFFTWindowInfo. Fft.Default.FftRealInPlacePacked then transforms that copy in place.
 * GenerateAmplitudeSpectrum unpacks the bins, divides out length and window gain, and converts to
 * the requested scale. Results travel in an AmplitudeAndPhase value whose getters turn missing
 * arrays into empty ones. PeakToAmpScale and AmplitudeScaleToPeak convert an existing spectrum
 * between the peak scale and the other scales.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvroTo.NumericalLibrary;
using EvroTo.NumericalLibrary.Signal;

namespace Solrilor.FFT
{
    /// <summary>
    /// Struct with amplitude spectrum, maximum index, and phase 
    /// </summary>
    public struct AmplitudeAndPhase
    {
        /// <summary>
        /// Either field may be null, as in the parameterless default value or after Clear. The
        /// getters hide this by returning empty arrays.
        /// </summary>
        private double[] _amplitude;
        private double[] _phase;
        /// <summary>
        /// Creates a new struct object.
        /// </summary>
        /// <param name="amplitude">Amplitude spectrum or null</param>
        /// <param name="indexOfMaxAmplitude">Index of maximum amplitude or -1</param>
        /// <param name="phase">Phase spectrum or null</param>
        public AmplitudeAndPhase(double[] amplitude, int indexOfMaxAmplitude, double[] phase)
        {
            // The arrays are stored as given, not copied, so the caller and the struct share them.
            this._amplitude = amplitude;
            this.IndexOfMaxAmplitude = indexOfMaxAmplitude;
            this._phase = phase;
        }
        /// <summary>
        /// Der Amplitudenverlauf oder bei Fehlerfall ein leeres Array
        /// </summary>
        public double[] Amplitude
        {
            get
            {
                // A non-null array is returned itself, so writes into it change this spectrum. A
                // null field yields a fresh zero-length array on each call.
                if (_amplitude != null)
                    return _amplitude;
                else
                    return new double[0];
            }
        }
        /// <summary>
        /// Der Phasenverlauf oder bei Fehlerfall ein leeres Array
        /// </summary>
        public double[] Phase
        {
            get
            {
                if (_phase != null)
                    return _phase;
                else
                    return new double[0];
            }
        }
        /// <summary>Index of maximum amplitude or -1</summary>
        public int IndexOfMaxAmplitude { get; private set; }
        /// <summary>
        /// Löschen der internen Arrays
        /// </summary>
        public void Clear()
        {
            // Because this is a struct, only this copy loses its references. Other copies keep
            // theirs.
            _amplitude = null;
            _phase = null;
        }
    }
    /// <summary>Static class with static methods for performing FFT transformations</summary>
    public static class FFT
    {
        /// <summary>
        /// Change the amplitude scale of an amplitude spectrum.
        /// </summary>
        /// <param name="peak">Amplitude spectrum</param>
        /// <param name="sc">Scale</param>
        public static void PeakToAmpScale(double[] peak, FFTAmplitudeScaling sc)
        {
            // Works in place on an array that holds peak values. Peak, None and any other value
            // leave it untouched.
            switch (sc)
            {
                case FFTAmplitudeScaling.RMS:
                    double d = 1.0 / Math.Sqrt(2.0);
                    // Starts at 1 so the DC value at index 0 stays as it is, since a constant has
                    // equal peak and RMS value.
                    for (int i = 1; i < peak.Length; i++)
                        peak[i] = peak[i] * d;
                    break;

                case FFTAmplitudeScaling.Power:
                    peak[0] = peak[0] * peak[0];
                    for (int i = 1; i < peak.Length; i++)
                        peak[i] = peak[i] * peak[i];
                    break;

                case FFTAmplitudeScaling.SqrRms:
                    peak[0] = peak[0] * peak[0];
                    for (int i = 1; i < peak.Length; i++)
                        peak[i] = peak[i] * peak[i] * 0.5;
                    break;
            }
        }
        /// <summary>
        /// Change the amplitude scale of a spectrum
        /// </summary>
        /// <param name="scaled">Spectrum with the given scale</param>
        /// <param name="sc">Scale of the spectrum</param>
        /// <returns>Amplitude spectrum with peak scale</returns>
        public static double[] AmplitudeScaleToPeak(double[] scaled, FFTAmplitudeScaling sc)
        {
            // The RMS, Power and SqrRms cases return a new array and leave the input untouched.
            // The default case returns the same instance. Every element, including index 0, is
            // converted; for example, SqrRms 2 gives √(2·2) = 2.
            switch (sc)
            {
                case FFTAmplitudeScaling.RMS:
                    double[] result1 = new double[scaled.Length];
                    double d = Math.Sqrt(2.0);
                    for (int i = 0; i < scaled.Length; i++)
                        result1[i] = scaled[i] * d;
                    return result1;
                case FFTAmplitudeScaling.Power:
                    double[] result2 = new double[scaled.Length];
                    for (int i = 0; i < scaled.Length; i++)
                        result2[i] = Math.Sqrt(scaled[i]);
                    return result2;
                case FFTAmplitudeScaling.SqrRms:
                    double[] result3 = new double[scaled.Length];
                    for (int i = 0; i < scaled.Length; i++)
                        result3[i] = Math.Sqrt(scaled[i] * 2.0);
                    return result3;
                default:
                    return scaled;
            }                
        }
        /// <summary>Apply a weighting window on the data.</summary>
        /// <param name="data">Data array to be weighted</param>
        /// <param name="window">Selected Window</param>
        /// <param name="wi">Window info object</param>
        /// <returns>Weighted Data or null on error</returns>
        public static double[] ApplyWindowing(double[] data, TFFTWeightingWindow window, out TFFTWindowInfo wi)
        {
            int n;
            double[] dp;
            double[] result = null;
            try
            { 
                n = data.Length;
                dp = new double[n];
                // Weights a copy so the caller's samples stay unweighted. Every window routine
                // below multiplies result in place.
                data.CopyTo(dp, 0);
                result = dp;
                
                switch (window)
                {
                    case TFFTWeightingWindow.Rectangle:
                        // A rectangle needs no multiplication; its mean and mean square are both
                        // 1.
                        wi = new TFFTWindowInfo(1.0, 1.0);
                        break;
                    case TFFTWeightingWindow.Hann:
                        wi = WeightingWindows.ApplySumCosineWindow(result, WeightingWindows.wCoeffHann);
                        break;
                    case TFFTWeightingWindow.Hamming:
                        wi = WeightingWindows.ApplySumCosineWindow(result, WeightingWindows.wCoeffHamming);
                        break;                            
                    case TFFTWeightingWindow.Blackman:
                        wi = WeightingWindows.ApplySumCosineWindow(result, WeightingWindows.wCoeffBlackman);
                        break;                            
                    case TFFTWeightingWindow.FlatTop:
                        wi = WeightingWindows.ApplySumCosineWindow(result, wCoeffFlatTopA4);
                        break;                            
                    case TFFTWeightingWindow.Taylor60:
                        wi = WeightingWindows.ApplySumCosineWindow(result, wCoeffTaylor60_12);
                        break;                            
                    case TFFTWeightingWindow.Taylor80:
                        wi = WeightingWindows.ApplySumCosineWindow(result, wCoeffTaylor80_16);
                        break;
                    case TFFTWeightingWindow.Triangle:
                        wi = WeightingWindows.ApplyWindow(result, WeightingWindows.WTriangle);
                        break;
                    case TFFTWeightingWindow.Welch:
                        wi = WeightingWindows.ApplyWindow(result, WeightingWindows.WWelch);
                        break;
                    case TFFTWeightingWindow.BlackmanHarris3:
                        wi = WeightingWindows.ApplySumCosineWindow(result, wCoeffBlackmanHarris3);
                        break; 
                    case TFFTWeightingWindow.BlackmanHarris4:
                        wi = WeightingWindows.ApplySumCosineWindow(result, wCoeffBlackmanHarris4);
                        break;
                    default:
                        // The catch below turns this exception into a null result.
                        throw new ArgumentOutOfRangeException("ww");
                }
            }
            catch (Exception)
            {
                // Any failure, including null data, yields neutral window info (1, 1) and a null
                // array.
                wi = new TFFTWindowInfo(1.0, 1.0);
                result = null;
            }
            return result;
        }
        /// <summary>Generate amplitude spectrum from complex spectrum.</summary>
        /// <param name="complexData">Spectrum with complex results</param>
        /// <param name="scale">Amplitude scaling of the result</param>
        /// <returns>Amplitude spectrum</returns>
        public static AmplitudeAndPhase GenerateAmplitudeSpectrum(double[] complexData, FFTAmplitudeScaling scale)
        {
            // Null or empty input returns the default value: both arrays read as empty and
            // IndexOfMaxAmplitude is 0, not -1.
            if ((complexData == null) || (complexData.Length == 0))
                return new AmplitudeAndPhase();
            int n = complexData.Length;
            // The input is read as DC at d[0], then (re, im) pairs at d[2i-1], d[2i]. For n = 8, m
            // = 5: bins 1..3 come from d[1..6] and bin 4 from d[7]. For n = 7, m = 4: bins 1..2
            // come from d[1..4] and bin 3 from d[5], d[6].
            int m = n / 2 + 1;
            double[] d = complexData;
            double[] result = new double[m];
            double[] phase = new double[m];
            // DC has only a real part, so its phase is fixed at 0.
            result[0] = Math.Abs(d[0]);
            phase[0] = 0.0;
            const double rad2deg = 180.0 / Math.PI;
            double maxAmp = double.NegativeInfinity;
            // Only bins 1..m-2 take part in the maximum search, so DC and the last bin are never
            // chosen. For n ≤ 3 the loop is empty and the index stays -1.
            int maxIndex = -1;
            double v;
            for (int i = 1; i < m - 1; i++)
            {
                v = d[2 * i - 1];
                double w = d[2 * i];
                result[i] = Math.Sqrt(v * v + w * w);
                if (maxAmp < result[i])
                {
                    maxAmp = result[i];
                    maxIndex = i;
                }
                // Atan2(im, re) gives -π..π, converted here to -180..180 degrees.
                phase[i] = Math.Atan2(w,v)*rad2deg;
            }
            // With odd n the last bin is a full complex pair. With even n it is the single real
            // value stored in d[n-1].
            if ((n & 1) != 0) // odd length ?		
            {
                v = d[n - 2];       // Nyquist
                double w = d[n - 1];
                result[m - 1] = Math.Sqrt(v * v + w * w);
                phase[m - 1] = Math.Atan2(w, v) * rad2deg;
            }
            else
            {
                result[m - 1] = Math.Abs(d[n - 1]);
                phase[m - 1] = 0.0;
            }
       
            // DC is halved for Peak and RMS, or squared and quartered for Power and SqrRms,
            // exactly as in the weighted overload. That overload's factor 2/(Intw·n) counts DC
            // twice. The other bins are squared or scaled by 1/√2, which keeps their order, so
            // maxIndex stays valid.
            switch (scale)
            {
                case FFTAmplitudeScaling.Peak:
                    result[0] = result[0] / 2.0;
                    break;
                case FFTAmplitudeScaling.RMS:
                    result[0] = result[0] / 2.0;
                    double f1 = 1.0 / Math.Sqrt(2.0);
                    for (int i = 1; i <= m - 1; i++)
                        result[i] = result[i] * f1;
                    break;
                case FFTAmplitudeScaling.Power:
                    result[0] = result[0] * result[0] / 4.0;
                    for (int i = 1; i <= m - 1; i++)
                        result[i] = result[i] * result[i];
                    break;
                case FFTAmplitudeScaling.SqrRms:
                    result[0] = result[0] * result[0] / 4.0;
                    for (int i = 1; i <= m - 1; i++)
                        result[i] = result[i] * result[i] * 0.5;
                    break;
                case FFTAmplitudeScaling.None:
                    break;
                    
                default:
                    throw new ArgumentOutOfRangeException("scale");
            }
            
            return new AmplitudeAndPhase(result, maxIndex, phase);
        }
        /// <summary>
        /// Generate amplitude spectrum from complex spectrum.
        /// </summary>
        /// <param name="complexData">Spectrum with complex results</param>
        /// <param name="scale">Amplitude scaling of the result</param>
        /// <param name="wi">Window info information</param>
        /// <returns>Amplitude spectrum</returns>
        public static AmplitudeAndPhase GenerateAmplitudeSpectrum(double[] complexData, FFTAmplitudeScaling scale, TFFTWindowInfo wi)
        {            
            int n = complexData.Length;
            int m = n / 2 + 1;
            double[] d = complexData;
            double[] result = new double[m];
            double[] phase = new double[m];
            // Undoes FFT length and window gain. With a rectangle (Intw = 1) and n = 8 the factor
            // is 0.25, so a sine of peak 3 on a bin, whose magnitude is 3·8/2 = 12, reads 3.
            double weightingFactor = 2.0 / (wi.Intw * n);
            // DC gets 2·mean here; the Peak and RMS cases below halve it back to the mean.
            result[0] = Math.Abs(d[0]) * weightingFactor;
            phase [0] = 0.0;
            const double rad2deg = 180.0 / Math.PI;
            double maxAmp = Double.NegativeInfinity;
            int maxIndex = -1;
            double v;
            for (int i = 1; i < m - 1; i++)
            {
                v = d[2*i - 1];
                double w = d[2*i];
                result[i] = Math.Sqrt(v * v + w * w) * weightingFactor;
                // The maximum is tracked on the weighted values, but the factor is the same for
                // every bin, so the winning index does not depend on it.
                if(maxAmp < result[i])
                {
                    maxAmp = result[i];
                    maxIndex= i;                     
                }
                phase[i] = Math.Atan2(w, v)*rad2deg;
            }
            if ((n & 1) != 0) // odd length ?		
            {                             
                v = d[n-2];       // Nyquist
                double w = d[n-1];
                result[m - 1] = Math.Sqrt(v * v + w * w) * weightingFactor;
                phase[m - 1] = Math.Atan2(w, v)*rad2deg;
            }
            else
            {
                result[m - 1] = Math.Abs(d[n - 1])*weightingFactor;
                phase[m - 1] = 0.0;
            }
                
            switch (scale)
            {
                case FFTAmplitudeScaling.Peak:
                    result[0] = result[0] / 2.0;
                    break;
                case FFTAmplitudeScaling.RMS:
                    result[0] = result[0] / 2.0;
                    double f1 = 1.0 / Math.Sqrt(2.0);
                    for (int i = 1; i <= m - 1; i++)
                        result[i] = result[i] * f1;
                    break;
                case FFTAmplitudeScaling.Power:
                    // Example: a DC magnitude of 8 with factor 0.25 gives 2, and Power stores
                    // 2·2/4 = 1, the squared mean.
                    result[0] = result[0] * result[0] / 4.0;
                    for (int i = 1; i <= m - 1; i++)
                        result[i] = result[i] * result[i];
                    break;
                case FFTAmplitudeScaling.SqrRms:
                    result[0] = result[0] * result[0] / 4.0;
                    for (int i = 1; i <= m - 1; i++)
                        result[i] = result[i] * result[i] * 0.5;
                    break;
                case FFTAmplitudeScaling.None:
                    break;
                // Any other value throws.
                default:
                    throw new ArgumentOutOfRangeException("scale");
            }
            return new AmplitudeAndPhase(result, maxIndex, phase);
        }
        /// <summary>
        /// Berechnung eines Amplitudenspektrums via FFT
        /// </summary>
        /// <param name="data">Datenarray</param>
        /// <param name="ww">Gewahltes Window</param>
        /// <param name="scale">Skalierung der Amplituden</param>
        /// <returns>Amplitudenspektrum</returns>
        public static AmplitudeAndPhase CalcSpectrum(double[] data, TFFTWeightingWindow ww, FFTAmplitudeScaling scale)
        {
            // Only OutOfMemoryException is caught and turned into an empty AmplitudeAndPhase. Any
            // other exception reaches the caller.
            AmplitudeAndPhase s;
            try
            {
                int n = data.Length;
                TFFTWindowInfo wi;
                // wi receives the selected window's mean gain, which the overload used below
                // divides out.
                double[] dp = ApplyWindowing(data, ww, out wi);
                int m = n / 2 + 1; // length without negative frequency part                        
                // Transforms dp in place over n values from offset 0. It leaves the packed layout
                // that GenerateAmplitudeSpectrum unpacks.
                Fft.Default.FftRealInPlacePacked(-1, n, dp, 0);
                // The overload that takes wi is used here, so amplitudes come out normalized to
                // length and window gain.
                s = Solrilor.FFT.FFT.GenerateAmplitudeSpectrum(dp, scale, wi);

            }
            catch (OutOfMemoryException)
            {
                s = new AmplitudeAndPhase();
            }            
            return s;
        }

        /// <summary>
        /// Coefficient tables for the sum-of-cosine windows chosen in ApplyWindowing. Both Taylor
        /// tables are built once, when the class is initialized.
        /// </summary>
        private static readonly double[] wCoeffFlatTopA4 = new double[] { 0.209671, 0.407331, 0.281225, 0.092669, 0.009104 };
        private static readonly double[] wCoeffBlackmanHarris3 = new double[] { 0.42323, 0.49755, 0.07922 };
        private static readonly double[] wCoeffBlackmanHarris4 = new double[] { 0.35875, 0.48829, 0.14128, 0.01168 };
        /// <summary>
        /// Computed by TaylorWinCoeff with 12 and 16 terms.
        /// </summary>
        private static readonly double[] wCoeffTaylor60_12 = WeightingWindows.TaylorWinCoeff(60.0, 12);
        private static readonly double[] wCoeffTaylor80_16 = WeightingWindows.TaylorWinCoeff(80.0, 16);
    }
    /// <summary>Information about the window</summary>
    public class  TFFTWindowInfo
    {
        /// <summary>
        /// intw is the mean window value, which divides every amplitude in
        /// GenerateAmplitudeSpectrum. intw2 is the mean of the squared window values; for Hann they
        /// are 0.5 and 0.375.
        /// </summary>
        readonly double intw;
        readonly double intw2;
        /// <summary>Creates a new information about the window</summary>
        /// <param name="intw">mean window coeff. w</param>
        /// <param name="intw2">mean w^2</param>
        public TFFTWindowInfo(double intw, double intw2)
        {            
            this.intw = intw;
            this.intw2 = intw2;
        }
        /// <summary>mean window coeff. w</summary>
        public double Intw { get { return intw; } }
        /// <summary>mean w^2</summary> 
        public double Intw2 { get { return intw2; } }
    }
}
