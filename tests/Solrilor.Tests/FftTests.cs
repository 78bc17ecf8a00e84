using System;
using System.Linq;
using EvroTo.NumericalLibrary.Signal;
using Solrilor.FFT;
using Xunit;
using Spectrum = Solrilor.FFT.FFT;

namespace Solrilor.Tests
{
    public class FftTests
    {
        static double[] Sine(int n, double fs, double freq, double amplitude, double offset)
        {
            return Enumerable.Range(0, n).Select(i => offset + amplitude * Math.Sin(2 * Math.PI * freq * i / fs + 0.3)).ToArray();
        }

        // 1024 points go through the power-of-2 kernel, 1000 points through the chirp-z transform;
        // the sine sits on a bin, so every window gives the sine's amplitude at that bin.
        [Theory]
        [InlineData(1024, TFFTWeightingWindow.Rectangle, FFTAmplitudeScaling.Peak)]
        [InlineData(1024, TFFTWeightingWindow.Hann, FFTAmplitudeScaling.RMS)]
        [InlineData(1024, TFFTWeightingWindow.FlatTop, FFTAmplitudeScaling.Power)]
        [InlineData(1024, TFFTWeightingWindow.Taylor80, FFTAmplitudeScaling.SqrRms)]
        [InlineData(1000, TFFTWeightingWindow.Hamming, FFTAmplitudeScaling.Peak)]
        [InlineData(1000, TFFTWeightingWindow.BlackmanHarris4, FFTAmplitudeScaling.RMS)]
        [InlineData(1000, TFFTWeightingWindow.Welch, FFTAmplitudeScaling.Power)]
        [InlineData(1000, TFFTWeightingWindow.Triangle, FFTAmplitudeScaling.SqrRms)]
        public void CalcSpectrum_SineGivesPeakAtItsFrequencyWithScaledAmplitude(int n, TFFTWeightingWindow window, FFTAmplitudeScaling scaling)
        {
            double fs = n, freq = 64, amplitude = 3;
            var spectrum = Spectrum.CalcSpectrum(Sine(n, fs, freq, amplitude, 0), window, scaling);

            double expected = scaling == FFTAmplitudeScaling.Peak ? amplitude
                : scaling == FFTAmplitudeScaling.RMS ? amplitude / Math.Sqrt(2)
                : scaling == FFTAmplitudeScaling.Power ? amplitude * amplitude
                : amplitude * amplitude / 2;
            Assert.Equal(n / 2 + 1, spectrum.Amplitude.Length);
            Assert.Equal(64, spectrum.IndexOfMaxAmplitude);
            Assert.Equal(expected, spectrum.Amplitude[64], 3);
        }

        [Fact]
        public void CalcSpectrum_DcBinGivesTheOffsetAndPhaseIsInDegrees()
        {
            var spectrum = Spectrum.CalcSpectrum(Sine(512, 512, 16, 1, 0.5), TFFTWeightingWindow.Rectangle, FFTAmplitudeScaling.Peak);

            Assert.Equal(0.5, spectrum.Amplitude[0], 9);
            // sin(x + 0.3) = cos(x + 0.3 - 90°)
            Assert.Equal(0.3 * 180 / Math.PI - 90, spectrum.Phase[16], 6);
        }

        static double[] NaiveDft(double[] complex, int sign)
        {
            int n = complex.Length / 2;
            var result = new double[2 * n];
            for (int k = 0; k < n; k++)
                for (int j = 0; j < n; j++)
                {
                    double a = sign * 2 * Math.PI * j * k / n;
                    result[2 * k] += complex[2 * j] * Math.Cos(a) - complex[2 * j + 1] * Math.Sin(a);
                    result[2 * k + 1] += complex[2 * j] * Math.Sin(a) + complex[2 * j + 1] * Math.Cos(a);
                }
            return result;
        }

        [Theory]
        [InlineData(16, -1)]
        [InlineData(16, 1)]
        [InlineData(12, -1)]
        public void FftComplex_EqualsTheDiscreteFourierTransformWithTheGivenSign(int n, int sign)
        {
            var random = new Random(n);
            var data = Enumerable.Range(0, 2 * n).Select(i => random.NextDouble() - 0.5).ToArray();
            var result = new double[2 * n];

            Fft.Default.FftComplex(sign, n, data, 0, result, 0);

            var expected = NaiveDft(data, sign);
            for (int i = 0; i < 2 * n; i++)
                Assert.Equal(expected[i], result[i], 9);
        }

        [Fact]
        public void FftComplex_TwoDimensionsTransformEachAxisWithCachedTables()
        {
            // n = {4, 8}: the first dimension runs fastest; lines of 4 and of 8 use the table kernel in turn.
            var random = new Random(5);
            var data = Enumerable.Range(0, 64).Select(i => random.NextDouble()).ToArray();
            var result = new double[64];

            Fft.Default.FftComplex(-1, new[] { 4, 8 }, data, 0, result, 0);

            for (int k1 = 0; k1 < 4; k1++)
                for (int k2 = 0; k2 < 8; k2++)
                {
                    double re = 0, im = 0;
                    for (int j1 = 0; j1 < 4; j1++)
                        for (int j2 = 0; j2 < 8; j2++)
                        {
                            double a = -2 * Math.PI * ((double)j1 * k1 / 4 + (double)j2 * k2 / 8);
                            int p = 2 * (j1 + 4 * j2);
                            re += data[p] * Math.Cos(a) - data[p + 1] * Math.Sin(a);
                            im += data[p] * Math.Sin(a) + data[p + 1] * Math.Cos(a);
                        }
                    Assert.Equal(re, result[2 * (k1 + 4 * k2)], 9);
                    Assert.Equal(im, result[2 * (k1 + 4 * k2) + 1], 9);
                }
        }

        [Fact]
        public void FftRealInPlacePacked_BackwardUndoesForwardUpToN()
        {
            var data = Sine(64, 64, 5, 2, 1);
            var packed = (double[])data.Clone();

            Fft.Default.FftRealInPlacePacked(-1, 64, packed, 0);
            Fft.Default.FftRealInPlacePacked(1, 64, packed, 0);

            for (int i = 0; i < 64; i++)
                Assert.Equal(data[i], packed[i] / 64, 9);
        }

        [Fact]
        public void FftComplex_RejectsOverlappingRangesWithTheResourceText()
        {
            var data = new double[40];
            var error = Assert.Throws<ArgumentException>(() => Fft.Default.FftComplex(-1, 8, data, 0, data, 2));
            Assert.Equal("The input and output data range must not overlap.", error.Message);
        }
    }
}
