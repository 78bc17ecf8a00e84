using System;
using System.Linq;
using Solrilor.FormulaInterface;
using Solrilor.SignalProcessing.Waveform;
using Xunit;

namespace Solrilor.Tests
{
    public class FormulaInterfaceTests
    {
        [Fact]
        public void IpValue_ArithmeticWorksElementWiseOnArraysAndTraces()
        {
            IpValue a = new double[] { 1, 2, 3 };
            IpValue b = new double[] { 10, 20, 30 };
            var trace = new IpValue(Waveform.Ramp(new XAxis(0, 0.1), 4, 0, 3), "V");

            Assert.Equal(new double[] { 11, 22, 33 }, (a + b).DoubleArray.ToArray());
            Assert.Equal(new double[] { 10, 10, 10 }, (b / a).DoubleArray.ToArray());
            Assert.Equal(new double[] { 2, 4, 6 }, (a * 2.0).DoubleArray.ToArray());
            Assert.Equal(new double[] { 1, 4, 9 }, (a ^ 2.0).DoubleArray.ToArray());
            var sum = trace + trace * 2.0 - 1.0;
            Assert.True(sum.IsTrace);
            Assert.Equal(new double[] { -1, 2, 5, 8 }, sum.WaveformValue.Samples.ToArray());
            Assert.Equal(0.1, sum.WaveformValue.XAxis.Dt, 12);
        }

        [Fact]
        public void IpValue_MixedKindsCombineAsTheFormulaLanguageDoes()
        {
            Assert.Equal("ab", ((IpValue)"a" + "b").StringValue);
            Assert.Equal(2.0, ((IpValue)7.0 % 5.0).DoubleValue);
            Assert.Equal(new[] { "x1", "x2" }, ((IpValue)"x" + new IpValue(new[] { "1", "2" })).StringArray.ToArray());
        }

        [Fact]
        public void IpValue_CopyFromANumberOverATraceTakesItsUnitAndLeavesTheTrace()
        {
            var waveform = Waveform.Ramp(new XAxis(0, 0.1), 4, 0, 3);
            var target = new IpValue(waveform, "V");

            target.CopyFrom(new IpValue(5.0, "A"));

            Assert.Equal(5.0, target.DoubleValue);
            Assert.Equal("A", target.Unit);
            Assert.Equal("V", waveform.YUnit);
        }
    }
}
