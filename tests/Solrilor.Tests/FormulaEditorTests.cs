using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Solrilor.FormulaEditor;
using Solrilor.FormulaInterface;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>
    /// 025's formula language as its hosts join it (062's task context, 042's calculation service):
    /// a TraceMath with the function packages of bin/ loaded, a formula file loaded with
    /// FormulaUtils.LoadFile and run by a FormulaCalculation. The editor itself (FormulaEditorManager,
    /// SingleFormelEditor) holds WPF types, which Mono does not have.
    /// </summary>
    public class FormulaEditorTests
    {
        private static readonly Lazy<TraceMath> Functions = new Lazy<TraceMath>(() => new TraceMath(true));

        /// <summary>Writes the formula to a .for file of a new folder and runs it there.</summary>
        private static CalculationResults Run(string formula, string dir = null)
        {
            dir = dir ?? TestPaths.NewTempDirectory();
            string path = Path.Combine(dir, "test.for");
            File.WriteAllText(path, formula);
            FormulaAttachement attachement = FormulaUtils.LoadFile(path, Functions.Value);
            var calculation = new FormulaCalculation(path, null, new Solrilor.Utils.TaskWorker(), Functions.Value, null, null);
            FormulaStartResult start = calculation.StartCalc(dir, Path.Combine(dir, "expr"), path, attachement.Attachement,
                FormulaUtils.ParseRuntimeVersion(attachement.RuntimeVersion), false, true, null, null, "", null);
            if (start.Error != null)
                return new CalculationResults(start.Error, new Dictionary<string, IpValue>());
            ErrorItem error = calculation.LastError;
            return new CalculationResults(error == null ? null : new CalculationError("", error.DateTime, error.LineNr, error.Start, error.Length, error.Message, error.AbsoluteFilepath, "", false),
                calculation.Context.GlobalScope.Symbols);
        }

        [Fact]
        public void Formula_WithVariablesLoopsIfElseAndUserFunctions_Runs()
        {
            CalculationResults results = Run(string.Join("\n",
                "Function square(x)",
                "  square = x * x",
                "EndFunction",
                "total = 0",
                "For i = 1 To 4",
                "  If i = 2 Then",
                "    total = total + 100",
                "  ElseIf i = 3 Then",
                "    total = total + square(i)",
                "  Else",
                "    total = total + i",
                "  EndIf",
                "Next",
                "text = \"n=\" + total"));
            Assert.True(results.Error == null, results.Error?.LineNr + ":" + results.Error?.Pos + " " + results.Error?.Text);
            Assert.Equal(114.0, results.Results["total"].DoubleValue);
        }
    }
}
