using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Mathematic;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Utils;
using Xunit;
using Samples = Solrilor.SignalProcessing.VirtualArray.VirtualArray<double>;
using Window = Solrilor.FFT.TFFTWeightingWindow;

namespace Solrilor.Tests
{
    public class MathematicTests
    {
        const double Fs = 10000;
        static readonly XAxis Axis = new XAxis(0, 1 / Fs);

        static ScalarTraceData Trace(Waveform w) => new ScalarTraceData(0, w, double.NaN, double.NaN);

        /// <summary>50 Hz, amplitude 2, with a third harmonic of the given amplitude.</summary>
        static Waveform Distorted(double third) => Waveform.Sine(Axis, 10000, 2, 50, 0) + Waveform.Sine(Axis, 10000, third, 150, 0);

        [Fact]
        public void ScalarFormulas_MeanRmsAndFrequencyOfASine()
        {
            var trace = Trace(Waveform.Sine(Axis, 10000, 2, 50, 0) + 0.5);

            Assert.Equal(0.5, ScalarFormulas.Mean(trace).DoubleValue, 9);
            Assert.Equal(Math.Sqrt(0.25 + 2), ScalarFormulas.RMS(trace).DoubleValue, 9);
            Assert.Equal(50, ScalarFormulas.Frequency(trace).DoubleValue, 6);
            Assert.Equal(0.02, ScalarFormulas.Period(trace).DoubleValue, 9);
        }

        [Fact]
        public void ScalarFormulas_TotalHarmonicDistortionInPercentOfTheFundamental()
        {
            Assert.Equal(10, ScalarFormulas.TotalHarmonicDistortion(Trace(Distorted(0.2))).DoubleValue, 1);
            Assert.InRange(ScalarFormulas.TotalHarmonicDistortion(Trace(Distorted(0))).DoubleValue, 0, 0.1);
        }

        [Fact]
        public void ScalarFormulas_RiseTimeBetweenTenAndNinetyPercentOfTheStep()
        {
            var step = Waveform.Generate(Axis, 1000, t => t < 0.02 ? 0 : t < 0.03 ? (t - 0.02) * 100 : 1);

            Assert.Equal(0.008, ScalarFormulas.RiseFallTime(Trace(step), 10, 90).DoubleValue, 9);
            Assert.Same(ScalarFunctionError.GenericNoValue, ScalarFormulas.RiseFallTime(Trace(Waveform.Constant(Axis, 100, 1)), 10, 90).Error);
        }

        [Fact]
        public void ScalarFormulas_CursorAmplitudesAreTheValuesAtTheEndsOfTheTrace()
        {
            var ramp = Trace(Waveform.Generate(Axis, 1000, t => 1 + t));

            Assert.Equal(1.0999, ScalarFormulas.CursorAmplitude(ramp).DoubleValue, 9);
            Assert.Equal(-0.0999, ScalarFormulas.CursorDeltaAmplitude(ramp).DoubleValue, 9);
        }

        [Fact]
        public void ScalarFormulas_EnergyIsTheTrapezoidalIntegralOfTheSquare()
        {
            var ramp = Trace(Waveform.Generate(new XAxis(0, 0.1), 11, t => t));

            // (0.01 + 0.04 + ... + 0.81 + 1 / 2) * 0.1
            Assert.Equal(0.335, ScalarFormulas.Energy(ramp).DoubleValue, 9);
        }

        [Fact]
        public void ScalarFormulas_TooFewPeriodsGiveTheResourceText()
        {
            var result = ScalarFormulas.TotalHarmonicDistortion(Trace(Waveform.Sine(Axis, 300, 2, 50, 0)));

            Assert.True(result.HasError);
            Assert.Equal("No periods", result.Error.Message);
            // A trace without an amplitude range has no underflow level, as it has no overflow level.
            Assert.Equal("No amplitude meta data", ScalarFormulas.Underflow(Trace(Waveform.Sine(Axis, 300, 2, 50, 0))).Error?.Message);
        }

        [Fact]
        public void CalculateHarmonics_GivesEachHarmonicsAmplitudeAndShare()
        {
            List<HarmonicLine> lines;

            Assert.True(HarmonicsFormulas.CalculateHarmonics(Distorted(0.2), double.NaN, double.NaN, 3, out lines));

            Assert.Equal(new double[] { 50, 100, 150 }, lines.Select(l => Math.Round(l.Frequency, 6)));
            Assert.Equal(new double[] { 2, 0, 0.2 }, lines.Select(l => Math.Round(l.Peak, 6)));
            Assert.Equal(new double[] { 100, 0, 10 }, lines.Select(l => Math.Round(l.Percent, 4)));
            Assert.Equal(0.2 / Math.Sqrt(2), lines[2].Rms, 6);
        }

        [Fact]
        public void Fft_IfftRestoresTheSignal()
        {
            var signal = Enumerable.Range(0, 100).Select(i => Math.Sin(i * 0.3) + 0.01 * i).ToArray();

            var spectrum = Formulas.FFT((double[])signal.Clone(), Window.Rectangle, false);
            var restored = Formulas.IFFT(spectrum, true);

            Assert.Equal(200, spectrum.Length);
            for (int i = 0; i < 100; i++)
                Assert.Equal(signal[i], restored[i], 9);
        }

        [Fact]
        public void DataReduction_AveragesGroupsAndWidensTheSampleTime()
        {
            var ramp = new Waveform(new Samples(Enumerable.Range(0, 12).Select(i => (double)i).ToArray()), new XAxis(0, 0.5));

            var average = Formulas.DataReduction(ramp, DataReductionType.Average, 4);
            var minMax = Formulas.DataReduction(ramp, DataReductionType.MinMax, 4);

            Assert.Equal(new double[] { 1.5, 5.5, 9.5 }, average.Samples.ToArray());
            Assert.Equal(2.0, average.XAxis.Dt, 12);
            Assert.Equal(new double[] { 0, 3, 4, 7, 8, 11 }, minMax.Samples.ToArray());
            Assert.Equal(1.0, minMax.XAxis.Dt, 12);
        }

        [Fact]
        public void RegressionPoly_FindsThePolynomialsCoefficientsLowestFirst()
        {
            var samples = new Samples(Enumerable.Range(0, 50).Select(i => 1 - 2 * (i * 0.1) + 0.5 * (i * 0.1) * (i * 0.1)).ToArray());

            var result = Formulas.RegressionPoly(samples, 0.1, 2, true, 0, 0);

            Assert.Equal(new double[] { 1, -2, 0.5 }, result.Parameters.Select(p => Math.Round(p, 6)));
        }
    }
}
