using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solrilor.FormulaInterface;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Utils.Plugin;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>A formula plug-in as a function library writes one: its records fill Functions.</summary>
    public class ScaleFormulaPlugin : AbstractMathFunction
    {
        public readonly List<string> Calls = new List<string>();

        public ScaleFormulaPlugin()
        {
            Functions.Add(new TFuncRec("SCALE", "NN", TDataType.dtNumber, (ctx, assignVar, args) => args[0] * args[1], "SCALE(value,factor)"));
        }

        public override List<string> RegisterFunctionCalls() => new List<string> { "SCALE" };

        public override void FunctionCall(IIpContext context, string functionName, IpValue[] args) => Calls.Add(functionName);
    }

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
        public void Plugin_FoundInItsAssemblyServesItsFunctionRecords()
        {
            var plugin = Plugin<IMathFunction>.TryLoad(typeof(ScaleFormulaPlugin).Assembly.Location);

            Assert.NotNull(plugin);
            var library = (ScaleFormulaPlugin)plugin.Instances.Single();
            var record = library.Functions.Single(f => f.SyntaxName == "SCALE");
            Assert.Equal(new[] { "value", "factor" }, record.ParameterArray);
            Assert.Equal("SCALE", record.FunctionName);
            Assert.Equal(12.0, record.Func(null, "x", new IpValue[] { 3.0, 4.0 }).DoubleValue);

            // The host binds each name the plug-in registers to its FunctionCall.
            foreach (var name in library.RegisterFunctionCalls())
                library.Functions.Single(f => f.SyntaxName == name).RegisterFunction(library.FunctionCall);
            record.RegisterFunction(library.FunctionCall);
            record.CallFunctions(null, new IpValue[] { 1.0 });
            Assert.Equal(new[] { "SCALE" }, library.Calls);

            library.Enabled = false;
            Assert.False(record.IsEnabled);
        }
    }
}
