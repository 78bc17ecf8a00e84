using System;
using System.Linq;
using Solrilor.SignalProcessing.SignalMath;
using Solrilor.SignalProcessing.Solrilor;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Utils;
using Xunit;
using Samples = Solrilor.SignalProcessing.VirtualArray.VirtualArray<double>;

namespace Solrilor.Tests
{
    public class SignalProcessingTests
    {
        const double Fs = 10000;
        static readonly XAxis Axis = new XAxis(0, 1 / Fs);

        static double SettledRms(Waveform w)
        {
            var tail = w.Samples.ToArray().Skip(2000).ToArray();
            return Math.Sqrt(tail.Average(x => x * x));
        }

        [Theory]
        [InlineData(FilterCharacteristic.Butter)]
        [InlineData(FilterCharacteristic.Bessel)]
        [InlineData(FilterCharacteristic.Cheby)]
        public void IirFilters_PassTheirBandAndStopTheOther(FilterCharacteristic characteristic)
        {
            var slow = Waveform.Sine(Axis, 10000, 2, 50, 0);
            var fast = Waveform.Sine(Axis, 10000, 2, 2000, 0);
            double rms = Math.Sqrt(2);

            Assert.InRange(SettledRms(slow.LowPass(characteristic, 0.1, 4, 500)), rms * 0.97, rms * 1.03);
            Assert.InRange(SettledRms(fast.LowPass(characteristic, 0.1, 4, 500)), 0, rms * 0.05);
            Assert.InRange(SettledRms(fast.HighPass(characteristic, 0.1, 4, 500)), rms * 0.97, rms * 1.03);
            Assert.InRange(SettledRms(slow.HighPass(characteristic, 0.1, 4, 500)), 0, rms * 0.05);
        }

        [Fact]
        public void Fir_WeightsTheSamplesAroundTheCenterPoint()
        {
            var step = new Samples(new double[] { 0, 0, 0, 4, 4, 4 });

            var filtered = Signal.Fir(step, new[] { 0.25, 0.5, 0.25 }, 1);

            // The output starts one sample in (the centre point) and is two samples shorter.
            Assert.Equal(1, filtered.LowerBound);
            Assert.Equal(new double[] { 0, 1, 3, 4 }, filtered.ToArray());
        }

        [Fact]
        public void ResampleLinearInterpolate_GivesTheValuesBetweenTheOldSamples()
        {
            var ramp = Waveform.Generate(new XAxis(0, 0.001), 1000, t => 3 * t + 1);

            var resampled = ramp.ResampleLinearInterpolate(0.0105, 0.0025, 100);

            Assert.Equal(100, resampled.Length);
            Assert.Equal(0.0025, resampled.XAxis.Dt, 12);
            for (long i = 0; i < 100; i++)
                Assert.Equal(3 * (0.0105 + i * 0.0025) + 1, resampled[i], 9);
        }

        [Fact]
        public void Differentiate5Point_GivesTheSlopePerSecond()
        {
            var sine = Waveform.Sine(Axis, 2000, 2, 50, 0);

            var derivative = sine.Differentiate5Point(true);

            Assert.Equal(sine.Length, derivative.Length);
            for (long i = 2; i < 1998; i += 97)
                Assert.Equal(2 * 2 * Math.PI * 50 * Math.Cos(2 * Math.PI * 50 * i / Fs), derivative[i], 3);
        }

        [Fact]
        public void FindLevelCrossing_InterpolatesTheCrossingOfTheChosenEdge()
        {
            var sine = Waveform.Sine(Axis, 1000, 2, 50, 0);
            double rising = Math.Asin(0.5) / (2 * Math.PI * 50) * Fs;

            Assert.Equal(rising, Scalar.FindLevelCrossing(sine.Samples, 10, 500, 1.0, ScanDirection.Forward, false, ComparatorType.Positive), 2);
            Assert.Equal(100 - rising, Scalar.FindLevelCrossing(sine.Samples, 10, 500, 1.0, ScanDirection.Forward, false, ComparatorType.Negative), 2);
            Assert.True(double.IsNaN(Scalar.FindLevelCrossing(sine.Samples, 10, 500, 3.0, ScanDirection.Forward, false, ComparatorType.Both)));
        }

        [Fact]
        public void ScanPeriods_CountsWholePeriodsAndTheirLength()
        {
            // 50 Hz with a duty cycle of 25 %: 50 samples high, 150 low, across all computed blocks.
            var rectangle = Waveform.Rectangle(Axis, 10000, 1, 50, 0, 25);
            Assert.Equal(Enumerable.Range(0, 10000).Select(i => i % 200 < 50 ? 1.0 : -1.0), rectangle.Samples.ToArray());

            var info = rectangle.Samples.ScanPeriods(0, 0.2);

            Assert.Equal(200, info.Period, 6);
            Assert.InRange(info.NumberOfPeriods, 48, 49);
            Assert.Equal(0.25, info.DurationPositive / (info.DurationPositive + info.DurationNegative), 6);
        }

        [Fact]
        public void BlockReduce_KeepsTheTriggerSampleOnAReducedSample()
        {
            var block = new Block(new Samples(Enumerable.Range(0, 10).Select(i => (double)i).ToArray()), new XAxis(0, 0.1, 5, "s"));

            var reduced = block.Reduce(DataReductionType.Skip, 2);

            // The group starts one sample in, so sample 5 (the trigger) is kept as reduced sample 2.
            Assert.Equal(new double[] { 1, 3, 5, 7, 9 }, reduced.Samples.ToArray());
            Assert.Equal(0.1, reduced.XAxis.T0, 12);
            Assert.Equal(0.2, reduced.XAxis.Dt, 12);
            Assert.Equal(2, reduced.XAxis.TrigSample);
        }

        [Fact]
        public void Waveform_OfAWritableSliceStartsAtItsFirstSample()
        {
            var slice = new Samples(new double[] { 0, 1, 2, 3, 4, 5 }).Slice(2, 3);

            var waveform = new Waveform(slice, Axis);

            Assert.Equal(new double[] { 2, 3, 4 }, new[] { waveform[0], waveform[1], waveform[2] });
        }

        [Theory]
        [InlineData(4)]
        [InlineData(10)]
        public void BesselLowPass_HalvesThePowerAtTheCutoffFrequency(int order)
        {
            var atCutoff = Waveform.Sine(Axis, 10000, 2, 500, 0);

            // A sine of amplitude 2 has an RMS of sqrt(2); at the cutoff it keeps 1/sqrt(2) of that.
            Assert.InRange(SettledRms(atCutoff.LowPass(FilterCharacteristic.Bessel, 0.1, order, 500)), 0.97, 1.03);
        }

        [Fact]
        public void Merge_WithMarksAcrossABlockEndGivesTheMarksAndThenTheNextSamples()
        {
            // The first mark is the last item of the first cached block of 32768 items.
            var first = new Samples(Enumerable.Repeat(1.0, 32767).ToArray());
            var second = new Samples(new double[] { 2, 3, 4 });

            var merged = Signal.Merge(new System.Collections.Generic.List<Samples> { first, second }, true);

            Assert.Equal(32772, merged.Length);
            Assert.Equal(new double[] { 1, -1, 1, 2, 3, 4 }, merged.Slice(32766, 6).ToArray());
        }

        [Fact]
        public void WaveformSliceSamples_KeepsTheTriggerOnItsSample()
        {
            var waveform = new Waveform(new Samples(Enumerable.Range(0, 10).Select(i => (double)i).ToArray()), new XAxis(0, 0.1, 5, "s"));

            var slice = waveform.SliceSamples(2, 7);

            // Sample 5 (the trigger) is sample 3 of the slice, so the trigger time stays 0.5 s.
            Assert.Equal(5, slice[(long)slice.XAxis.TrigSample]);
            Assert.Equal(0.5, slice.XAxis.TrigTime, 12);
        }

        [Fact]
        public void SetValue_ChangesTheOneSampleAtTheIndex_WhicheverCachedBlockHoldsIt()
        {
            // 70000 samples span three cached blocks of 32768.
            var zeros = new Waveform(new Samples(new double[70000]), Axis);

            foreach (int index in new[] { 10, 40000 })
            {
                double[] set = Waveform.SetValue(zeros, 5, index).Samples.ToArray();
                Assert.Equal(new[] { index }, Enumerable.Range(0, set.Length).Where(i => set[i] != 0));
                Assert.Equal(5, set[index]);
            }
        }

        [Fact]
        public void PhaseExtended_GivesTheSameValuesWhateverOrderItsBlocksAreRead()
        {
            // Two 50 Hz sines a quarter period apart over three computed blocks of 2^20 samples.
            const int length = 2 * 1048576 + 5000;
            var x = Waveform.Sine(Axis, length, 1, 50, 0).Samples;
            var y = Waveform.Sine(Axis, length, 1, 50, -Math.PI / 2).Samples;
            double[] inOrder = Signal.PhaseExtended(x, 0, 0.2, y, 0, 0.2).ToArray();
            Assert.Equal(90, inOrder[1048576 + 100], 6);

            // The second block first, then the first block again after the third.
            var phase = Signal.PhaseExtended(x, 0, 0.2, y, 0, 0.2);
            long[] reads = { 1048576, 1048576 + 100, 0, 2 * 1048576 + 10, 10, 100 };
            Assert.Equal(reads.Select(i => inOrder[i]), reads.Select(i => phase[i]));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(45)]
        public void TriangleAndRectangle_RepeatEveryPeriodAcrossTheirComputedBlocks(double phase)
        {
            // 1 Hz at 100 Hz: a period of 100 samples, over three computed blocks of 32768.
            double[] triangle = Waveform.Triangle(new XAxis(0, 0.01), 70000, 1, 1, phase).Samples.ToArray();
            double[] rectangle = Waveform.Rectangle(new XAxis(0, 0.01), 70000, 1, 1, phase, 50).Samples.ToArray();

            Assert.All(new[] { 32768L, 32790, 32800, 50000, 65536, 69999 }, i => Assert.Equal(triangle[i % 100], triangle[i], 9));
            Assert.All(new[] { 32768L, 32790, 32800, 50000, 65536, 69999 }, i => Assert.Equal(rectangle[i % 100], rectangle[i]));
        }

        [Fact]
        public void DisposingACopyOrASliceLeavesTheOriginalsSamples()
        {
            var stream = new System.IO.MemoryStream();
            stream.Write(Enumerable.Range(0, 10).SelectMany(i => BitConverter.GetBytes((double)i)).ToArray(), 0, 80);
            var original = new Waveform(new Samples(new Solrilor.SignalProcessing.VirtualArray.StreamBackingStore<double>(stream, true)), new XAxis(0, 1));

            original.Copy().Dispose();
            original.SliceSamples(2, 5).Dispose();
            original.Reverse().Dispose();
            (+original).Dispose();

            Assert.Equal(9, original[9L]);
        }

        [Fact]
        public void FindLevelCrossing_RejectsADirectionOtherThanOneWithTheResourceText()
        {
            var data = new Samples(new double[] { 0, 1, 0, 1 });

            var error = Assert.Throws<ArgumentOutOfRangeException>(() => SignalKernelFunctions.FindLevelCrossing(data, 0, 4, 0.5, 2));
            Assert.StartsWith("The direction must be 1 or -1.", error.Message);
        }
    }
}
