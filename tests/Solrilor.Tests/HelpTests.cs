using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solrilor.Help;
using Solrilor.Help.Database;
using Solrilor.Help.Formula;
using Solrilor.Help.ScalarFunction;
using Xunit;

namespace Solrilor.Tests
{
    public class HelpTests
    {
        [Fact]
        public void ShippedHelp_LoadsInUiLanguage_FindsEntriesByTheirCallersKeys_RendersScalarPage()
        {
            // Reads Help/help.sqlite3 beside the program (bin/), as the scalar function dialog and the formula editor do
            // (the test domain has no entry assembly, so the path is taken from the working folder).
            string folder = Environment.CurrentDirectory;
            Environment.CurrentDirectory = TestPaths.BinDirectory;
            SqliteHelpContent content;
            try { content = new SqliteHelpContent(); }
            finally { Environment.CurrentDirectory = folder; }
            Assert.Equal("en", content.GetCultureExtension());

            // The scalar dialog looks entries up by the SFuncID name.
            var thd = content.ScalarFunctions[new SourceContentKey("Total_Harmonic_Distortion")];
            string html = HtmlHelper.CreateScalarHtml(thd);
            Assert.Contains("<h1>Total Harmonic Distortion</h1>", html);
            Assert.Contains("<p>Root sum square of the harmonic amplitudes", html);
            Assert.Contains("/css/Styles.css", html);

            // The formula editor looks entries up by the function's syntax name, in any case.
            var peakPeak = content.FormulaFunctions[new SourceContentKey("peakpeak")];
            Assert.Equal("PeakPeak(a [, start, end])", peakPeak.Syntax);
            Assert.Equal(new[] { "a", "start, end" }, peakPeak.ParameterDescriptions.Descriptions.Select(d => d.FunctionDefinition));
            Assert.Equal("a + b", content.FormulaFunctions[new SourceContentKey("+")].NameMapping);
            Assert.Equal("Name [Unit] = Expression", content.FormulaFunctions[new SourceContentKey("assignmentStatement")].NameMapping);
        }

        [Fact]
        public void ApplicationDatabase_WritesUpdateByName_GroupsScalars_RemoveDeletes()
        {
            string file = Path.Combine(TestPaths.NewTempDirectory(), "help.sqlite3");
            var db = new ApplicationDatabase();
            Assert.True(db.OpenSqlite(file, true));

            var function = new FunctionDescription { Name = "AREA", Group = "Signal analysis", Syntax = "Area(a)", CodeExample = "x = Area(a)", Keywords = "area", Language = "en", Source = "" };
            function.ParameterDescriptions.Descriptions.Add(new ParameterDescription { FunctionDefinition = "a", Description = "The trace." });
            db.WriteFunction(function);
            function.Syntax = "Area(a [, start, end])";
            db.WriteFunction(function);
            Assert.Single(db.ReadAllFunctions("en"));
            var read = db.ReadFunction("AREA", "en");
            Assert.Equal("Area(a [, start, end])", read.Syntax);
            Assert.Equal("The trace.", read.ParameterDescriptions.Descriptions.Single().Description);

            db.SaveScalarFunctions(new List<ScalarfunctionDescription>
            {
                new ScalarfunctionDescription { Name = "RMS", ScalarId = "RMS", Group = "Amplitude", Description = "d", Keywords = "", Language = "en" },
                new ScalarfunctionDescription { Name = "Mean", ScalarId = "Mean", Group = "Amplitude", Description = "d", Keywords = "", Language = "en" },
                new ScalarfunctionDescription { Name = "Period", ScalarId = "Period", Group = "Time", Description = "d", Keywords = "", Language = "en" },
            });
            var groups = db.ReadAllScalarGroups().ToDictionary(g => g.GroupName);
            Assert.Equal(new[] { "Mean", "RMS" }, groups["Amplitude"].ScalarFunctions.Select(c => c.Name).OrderBy(n => n));
            Assert.Same(groups["Time"], groups["Time"].ScalarFunctions[0].DefaultScalarFunction.ScalarGroup);

            db.RemoveScalarFunctions(new[] { db.ReadScalarFunction("RMS", "en") });
            Assert.Null(db.ReadScalarFunction("RMS", "en"));
            Assert.NotNull(db.ReadScalarFunction("Mean", "en"));
            db.Dispose();
        }
    }
}
