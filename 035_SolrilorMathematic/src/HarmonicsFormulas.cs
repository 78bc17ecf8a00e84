/*
 * Builds a list of harmonic lines from a waveform's spectrum. Once a minimum and maximum are
 * found, it takes a rectangle-windowed, peak-scaled FFT and treats the strongest bin as the
 * fundamental. It then reads amplitude and phase for each multiple of the fundamental from the
 * nearest bin and expresses the RMS values relative to the fundamental's.
 */
using Solrilor.FFT;
using Solrilor.SignalProcessing.Solrilor;
using Solrilor.SignalProcessing.Waveform;
using System;
using System.Collections.Generic;

namespace Solrilor.Mathematic
{
    public class HarmonicsFormulas
    {
        private const double RMS_FACTOR = 0.7071067811865476;

        public static bool CalculateHarmonics(Waveform data, double baseline, double hysteresis, int nrOfHarmonics, out List<HarmonicLine> lines)
        {
            lines = new List<HarmonicLine>();
            SignalKernelFunctions.ScanMinMax(data.Samples, out long? minIndex, out long? maxIndex);
            // With no min or max index there is no result: the method returns false with an empty
            // list.
            if (!minIndex.HasValue || !maxIndex.HasValue)
            {
                return false;
            }
            if (double.IsNaN(baseline))
            {
                baseline = (data[maxIndex.Value] + data[minIndex.Value]) / 2.0;
            }
            if (double.IsNaN(hysteresis))
            {
                hysteresis = (data[maxIndex.Value] - data[minIndex.Value]) * 0.1;
            }
            if (hysteresis == 0.0)
            {
                hysteresis = 1E-07;
            }
            double[] samples = data.Samples.ToArray();
            double sampleRate = 1.0 / data.XAxis.Dt;
            double fundamentalFreq;
            double deltaFreq;
            AmplitudeAndPhase spectrum;
            // Locking this shared FFT object serialises the spectrum calculation with other code
            // that locks the same object.
            lock (global::EvroTo.NumericalLibrary.Signal.Fft.Default)
            {
                spectrum = global::Solrilor.FFT.FFT.CalcSpectrum(samples, TFFTWeightingWindow.Rectangle, FFTAmplitudeScaling.Peak);
                // An amplitude array of L one-sided bins implies 2·(L−1) input points: 513 bins at
                // 1000 Hz give about 0.977 Hz per bin.
                deltaFreq = sampleRate / ((spectrum.Amplitude.Length - 1) * 2);
                fundamentalFreq = spectrum.IndexOfMaxAmplitude * deltaFreq;
            }
            double fundamentalRms = HarmonicsFormulas.GetMagnitudeFromFreq(spectrum.Amplitude, fundamentalFreq, deltaFreq) * RMS_FACTOR;
            // Starting at 1 makes the first line the fundamental itself, at 100% and 0 dB.
            for (int i = 1; i <= nrOfHarmonics; i++)
            {
                // A harmonic beyond the last bin reads NaN, so its RMS, percent and dB are NaN
                // too: with 0.977 Hz bins, 600 Hz needs bin 614 of 513.
                double peak = HarmonicsFormulas.GetMagnitudeFromFreq(spectrum.Amplitude, fundamentalFreq * i, deltaFreq);
                double rms = peak * RMS_FACTOR;
                double percent = rms / fundamentalRms * 100.0;
                double decibel = 20.0 * Math.Log10(rms / fundamentalRms);
                double correctionAngle = 0.0;
                double phase = HarmonicsFormulas.GetPhaseFromFreq(spectrum.Phase, fundamentalFreq * i, deltaFreq, correctionAngle);
                phase += 90.0;
                HarmonicLine item = new HarmonicLine(percent, peak, rms, decibel, fundamentalFreq * i, phase);
                lines.Add(item);
            }
            return true;
        }

        /// <summary>
        /// Math.Round picks the nearest bin and sends halves to the even index; bins out of range
        /// give NaN instead of throwing.
        /// </summary>
        private static double GetMagnitudeFromFreq(double[] magnitude, double frequency, double deltaFreq)
        {
            int index = (int)Math.Round(frequency / deltaFreq);
            if (index < 0 || index >= magnitude.Length)
            {
                return double.NaN;
            }
            return magnitude[index];
        }

        private static double GetPhaseFromFreq(double[] phase, double frequency, double deltaFreq, double CorrectionAngle)
        {
            int index = (int)Math.Round(frequency / deltaFreq);
            if (index < 0 || index >= phase.Length)
            {
                return double.NaN;
            }
            return phase[index] - CorrectionAngle;
        }
    }
}
