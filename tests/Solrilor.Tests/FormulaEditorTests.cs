using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Serialization;
using Solrilor.FormulaEditor;
using Solrilor.FormulaEditor.Encryption;
using Solrilor.FormulaInterface;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.TransPC.Devices.Api2;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>
    /// 025's formula language as its hosts join it (062's task context, 042's calculation service):
    /// a TraceMath with the function packages of bin/ loaded by the plug-in scan, a formula file
    /// loaded with FormulaUtils.LoadFile and run by a FormulaCalculation. The editor itself
    /// (FormulaEditorManager, SingleFormelEditor) holds WPF types, which Mono does not have.
    /// </summary>
    public class FormulaEditorTests
    {
        private static readonly Lazy<TraceMath> Functions = new Lazy<TraceMath>(() => new TraceMath(true));

        /// <summary>Writes the formula to a .for file of the folder and runs it there.</summary>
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

        private static IReadOnlyDictionary<string, IpValue> RunOk(string formula, string dir = null)
        {
            CalculationResults results = Run(formula, dir);
            Assert.True(results.Error == null, results.Error?.LineNr + ":" + results.Error?.Pos + " " + results.Error?.Text);
            return results.Results;
        }

        private static string Lines(params string[] lines) => string.Join("\n", lines);

        [Fact]
        public void Formula_DecimalLiterals_KeepTheirValueUnderACommaCulture()
        {
            // The parser takes the program's display culture (Parse0); a German one writes 1,5.
            System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var results = RunOk(Lines("x = 1.5 * 2", "c = 2.5i"));
                Assert.Equal(3.0, results["x"].DoubleValue);
                Assert.Equal(2.5, results["c"].ComplexNumber.Imaginary);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void Manager_EditorOpensASecondFormula_BreakpointsOfTheFirstAreGone()
        {
            string dir = TestPaths.NewTempDirectory();
            string first = Path.Combine(dir, "first.for"), second = Path.Combine(dir, "second.for");
            var serializer = new XmlSerializer(typeof(FormulaAttachement));
            using (var stream = File.Create(first))
                serializer.Serialize(stream, new FormulaAttachement { Attachement = Lines("a = 1", "b = 2", "c = 3"), Breakpoints = new List<int> { 1 }, RuntimeVersion = "2.0" });
            using (var stream = File.Create(second))
                serializer.Serialize(stream, new FormulaAttachement { Attachement = Lines("x = 1", "y = 2", "z = 3"), RuntimeVersion = "2.0" });
            // A breakpoint on the first line keeps its anchor when the editor's text is replaced.
            FormulaEditorManager manager = null;
            List<int> afterFirst = null, afterSecond = null;
            UiThread.Run(() =>
            {
                manager = new FormulaEditorManager(SynchronizationContext.Current, null, null, null);
                SingleFormelEditor editor = manager.CreateFormulaEditor();
                editor.LoadFormula(first, false);
                afterFirst = editor.Breakpoints;
                editor.LoadFormula(second, false);
                afterSecond = editor.Breakpoints;
            });
            Assert.Equal(new[] { 1 }, afterFirst);
            Assert.Empty(afterSecond);
            UiThread.Run(() => manager.Dispose());
        }

        [Fact]
        public void Formula_WithVariablesLoopsIfElseAndUserFunctions_Runs_ErrorsGiveLineAndPosition()
        {
            var results = RunOk(Lines(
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
            Assert.Equal(114.0, results["total"].DoubleValue);
            Assert.Equal("n=114", results["text"].StringValue);

            CalculationError syntax = Run(Lines("total = 0", "x = 1 +")).Error;
            Assert.Equal((2, 17), (syntax.LineNr, syntax.Pos));
            CalculationError runtime = Run(Lines("a = 1", "b = \"x\" * a")).Error;
            Assert.Equal(2, runtime.LineNr);
        }

        [Fact]
        public void TraceFunctions_OnTpc5Channel_ResultWrittenToNewTpc5()
        {
            string dir = TestPaths.NewTempDirectory();
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(Path.Combine(dir, "in.tpc5"), false))
            {
                handle.Tpc5File.AppendMeasurement();
                IChannel channel = handle.Tpc5File.Measurements[0].AppendChannel();
                channel.Name = "A1";
                channel.PhysicalUnit = "V";
                IBlock block = channel.AppendBlock();
                block.SampleRateHertz = 1000;
                block.StartTime = new DateTime(2024, 1, 1);
                block.AppendData(Enumerable.Range(0, 1000).Select(i => Math.Sin(2 * Math.PI * 50 * i / 1000.0)).ToArray(), 0, 1000);
            }
            Directory.CreateDirectory(Path.Combine(dir, "data"));
            File.Copy(Path.Combine(dir, "in.tpc5"), Path.Combine(dir, "data", "indata.tpc5"));
            var results = RunOk(Lines(
                "a = File(\"in.tpc5\", 0)",
                "rd = Rms(File(\"indata\", 0))",
                "r = Rms(a)",
                "spectrum = FFT(a)",
                "filtered = LowPass(a, 2, 4, 10)",
                "n = SaveFile(\"out.tpc5\", filtered)",
                "b = File(\"out.tpc5\", 0)",
                "rb = Rms(b)",
                "dcPeak = Mean(IFFT(ConvertToSpectrumTrace(FFT(a + 1))))",
                "dcRms = Mean(IFFT(ConvertToSpectrumTrace(FFT(a + 1), 2, 0)))"), dir);
            Assert.Equal(Math.Sqrt(0.5), results["r"].DoubleValue, 6);
            Assert.Equal(Math.Sqrt(0.5), results["rd"].DoubleValue, 6);
            // The inverse of a peak or RMS scaled spectrum keeps the offset of 1.
            Assert.Equal(1.0, results["dcPeak"].DoubleValue, 6);
            Assert.Equal(1.0, results["dcRms"].DoubleValue, 6);
            // 50 Hz through a 4th order 10 Hz Butterworth low pass: little is left, and it is in the new file.
            Assert.InRange(results["rb"].DoubleValue, 1e-4, 0.05);
            Assert.True(File.Exists(Path.Combine(dir, "out.tpc5")));
        }

        [Fact]
        public void StringJsonAndFileFunctions_Run_ExcelFunctionsNeedTheirLicence()
        {
            string dir = TestPaths.NewTempDirectory();
            var results = RunOk(Lines(
                "j = ParseJSON(\"{'a': 3, 'b': [{'v': 1}, {'v': 2}]}\")",
                "v = j(\"b\")(1)(\"v\") + j(\"a\")",
                "parts = SplitString(\"x;y;z\", \";\")",
                "s = ReplaceString(\"a-b\", \"-\", \"+\") + parts(1)",
                "WriteLine(\"t.txt\", \"hello;world\")",
                "CloseFile(\"t.txt\")",
                "line = ReadLineSeparator(\"t.txt\", \";\")",
                "e = FileExist(\"t.txt\")"), dir);
            Assert.Equal(5.0, results["v"].DoubleValue);
            Assert.Equal("a+by", results["s"].StringValue);
            Assert.Equal("world", results["line"].StringArray[1]);
            Assert.Equal(1.0, results["e"].DoubleValue);

            // No licence here has the ExcelReport feature, so the Excel functions stay switched off.
            CalculationError excel = Run("x = XlCreateEmptyFile()").Error;
            Assert.Equal("Not supported function -> XlCreateEmptyFile", excel.Text);
        }

        [Fact]
        public void RecorderFunctions_SetParameterStartAndWaitForEndOfRecording()
        {
            TransPCSystem system = TransPCDevicesTests.Connect("127.0.0.1:10190");
            // A listener of the new measurement that takes its time, as displays clearing their traces do:
            // IsRecording reads the state of the status that brought the new measurement.
            system.NewMeasurementStarted += (s, e) => Thread.Sleep(300);
            try
            {
                var results = RunOk(Lines(
                    "SetParameter(0, 0, 1, 1, 1)",
                    "SetParameter(0, 0, 1, 4, 100000)",
                    "SetParameter(0, 0, 1, 8, 1000)",
                    "rate = GetParameter(0, 0, 1, 4)",
                    "StartRecording()",
                    "recording = IsRecording()",
                    "Trigger()",
                    "WaitOnEOR()",
                    "after = IsRecording()"));
                Assert.Equal(100000.0, results["rate"].DoubleValue);
                Assert.Equal((1.0, 0.0), (results["recording"].DoubleValue, results["after"].DoubleValue));
                Assert.Equal(1000, system.Devices[0].Boards[0].Inputs[0].RecordedBlocks.Single().TMetaData.BlockLength);
            }
            finally
            {
                TransPCDevicesTests.Release(system);
            }
        }

        [Fact]
        public void Debugging_BreakpointStopsTheWorker_VariablesRead_RunContinues()
        {
            string dir = TestPaths.NewTempDirectory();
            string path = Path.Combine(dir, "debug.for");
            File.WriteAllText(path, Lines("x = 5", "y = x * 2", "z = y + 1"));
            var calculation = new FormulaCalculation(path, null, new Solrilor.Utils.TaskWorker(), Functions.Value, null, null);
            var stopped = new ManualResetEventSlim();
            var finished = new ManualResetEventSlim();
            int stopLine = 0, stopThread = 0;
            // As CalculationSessionManager does when a run starts: the editor's breakpoints go to the context.
            calculation.StartingCalculation += (s, e) =>
            {
                calculation.Context.BreakPointList.Add(new IpContext.BreakPointInfo(2, path));
                calculation.Context.DebugStepInto += (s2, step) =>
                {
                    stopLine = step.LineNr;
                    stopThread = Thread.CurrentThread.ManagedThreadId;
                    stopped.Set();
                };
            };
            calculation.CalculationFinished += (s, e) => finished.Set();
            FormulaStartResult start = calculation.StartCalc(dir, Path.Combine(dir, "expr"), path, FormulaUtils.LoadFile(path, Functions.Value).Attachement, null, true, false, null, null, "", null);
            Assert.True(start.Started);

            Assert.True(stopped.Wait(10000));
            Assert.Equal(2, stopLine);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, stopThread);
            IScope<IpValue> scope = calculation.Context.CurrentDebugScope;
            Assert.Equal(5.0, scope.ResolveSymbol("x").DoubleValue);
            Assert.False(scope.HasSymbol("z"));
            Assert.False(finished.Wait(300));

            calculation.Context.ContinueDebug = true;
            Assert.True(finished.Wait(10000));
            Assert.Equal(11.0, calculation.Context.GlobalScope.ResolveSymbol("z").DoubleValue);
        }

        [Fact]
        public void FormulaFiles_LoadAndSave_EncryptedFunctionFileOpensWithItsPassword()
        {
            string dir = TestPaths.NewTempDirectory();
            string library = Path.Combine(dir, "lib.fnc");
            string text = Lines("Function twice(x)", "  twice = 2 * x", "EndFunction");
            // A function file saved with a password, as SingleFormelEditor.GetAttachement writes it.
            string phrase = (string)typeof(EncryptionHelper).GetField("StoredPasswordPhrase", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var attachement = new FormulaAttachement
            {
                Attachement = EncryptionHelper.EncryptRijndael(text, "secret"),
                EncryptedPassword = EncryptionHelper.EncryptRijndael("secret", phrase),
                RuntimeVersion = "1.0",
            };
            using (var stream = File.Create(library))
                new XmlSerializer(typeof(FormulaAttachement)).Serialize(stream, attachement);
            Assert.DoesNotContain("twice", File.ReadAllText(library));

            // The password the user entered and chose to keep opens the file without asking again.
            FormulaPasswords.SetFormulaCode(library, "secret", false);
            Assert.Equal(text, FormulaUtils.LoadFile(library, Functions.Value).Attachement.Replace("\r\n", "\n"));
            var results = RunOk(Lines("Using \"lib.fnc\"", "y = twice(21)"), dir);
            Assert.Equal(42.0, results["y"].DoubleValue);
        }

        [Fact]
        public void Manager_AsTheMainProgramMakesIt_CalculatesTheEditorsFormula()
        {
            // As 042's TabbedSkeleton: made on the UI thread (InitializeFormulaEditor), the function
            // packages loaded, and a page's "Calculate current formula" runs the editor's text.
            FormulaEditorManager manager = null;
            SingleFormelEditor editor = null;
            var finished = new ManualResetEvent(false);
            InterpreterError error = null;
            UiThread.Run(() =>
            {
                manager = new FormulaEditorManager(SynchronizationContext.Current, null, null, null);
                manager.CalculationFinished += (s, e) => finished.Set();
                manager.CalculationErrorHappened += (s, e) => error = e;
                manager.TraceMath.LoadAllExternalFormulas();
                editor = manager.CreateFormulaEditor();
                editor.Text = Lines("x = 6", "y = x * 7");
                Assert.Null(manager.StartCalculation(new FormulaContext(), editor));
            });
            Assert.True(finished.WaitOne(30000));
            Assert.True(error == null, error?.LineNr + ": " + error?.Text);
            Assert.Equal(42.0, manager.FormulaCalculation.Context.GlobalScope.Symbols["y"].DoubleValue);
            UiThread.Run(() => manager.Dispose());
        }

        [Fact]
        public void Manager_ErrorInAFormulaTypedInTheEditor_NamesItsLine()
        {
            // Mono's text box ends its lines with "\n" alone; a number before the line end counted it twice.
            FormulaEditorManager manager = null;
            var failed = new ManualResetEvent(false);
            InterpreterError error = null;
            UiThread.Run(() =>
            {
                manager = new FormulaEditorManager(SynchronizationContext.Current, null, null, null);
                manager.CalculationErrorHappened += (s, e) => { error = e; failed.Set(); };
                manager.TraceMath.LoadAllExternalFormulas();
                SingleFormelEditor editor = manager.CreateFormulaEditor();
                editor.Text = Lines("a = 1", "b = 2", "c = a +");
                manager.StartCalculation(new FormulaContext(), editor);
            });
            Assert.True(failed.WaitOne(30000));
            Assert.Equal(3, error.LineNr);
            UiThread.Run(() => manager.Dispose());
        }

        [Fact]
        public void CreateSignal_OnAReferenceTraceStartingLater_SharesItsTimeAxis()
        {
            var results = RunOk(Lines(
                "reference = CreateSignal(1, 1000, 0.5, 1, 0.6, 1)",
                "signal = CreateSignal(1, reference, 0, 2, 0.1, 2)",
                "t0 = TBegin(reference)",
                "t1 = TBegin(signal)"));
            Assert.Equal(0.5, results["t0"].DoubleValue, 9);
            Assert.Equal(0.5, results["t1"].DoubleValue, 9);
        }

        [Fact]
        public void RemoveListValue_OnATextAtAnIndex_RemovesOneCharacter()
        {
            var results = RunOk(Lines(
                "t = \"abcdef\"",
                "s = RemoveListValue(t, 2)"));
            Assert.Equal("abdef", results["s"].StringValue);
        }

        [Fact]
        public void AcousticAnalysis_OctaveFlag_GivesOctaveBands_ClearedGivesThirdOctaves()
        {
            // 30001 bins of 60 dB at 1 Hz steps (60 kHz sample rate).
            var results = RunOk(Lines(
                "amp = Linspace(60, 60, 30001)",
                "ph = Linspace(0, 0, 30001)",
                "octave = AcousticAnalysis(ConvertArraysToSpectrumTrace(amp, ph, 60000, 0, 0), 1)",
                "third = AcousticAnalysis(ConvertArraysToSpectrumTrace(amp, ph, 60000, 0, 0), 0)",
                "limits = Array(22.5, 45, 90, 180, 355, 710, 1400, 2800, 5600, 11200, 22400)",
                "own = AcousticAnalysis(ConvertArraysToSpectrumTrace(amp, ph, 60000, 0, 0), 1, limits)"));
            Assert.Equal(10, results["octave"].DoubleArray.Length);
            Assert.Equal(30, results["third"].DoubleArray.Length);
            Assert.Equal(results["octave"].DoubleArray.ToArray(), results["own"].DoubleArray.ToArray());
            // The first octave holds bins 22 to 44, the first third-octave bins 22 to 27.
            Assert.Equal(60 + 10 * Math.Log10(23), results["octave"].DoubleArray[0], 6);
            Assert.Equal(60 + 10 * Math.Log10(6), results["third"].DoubleArray[0], 6);
        }

        [Fact]
        public void Find_WithAStartPosition_SkipsMatchesBeforeIt()
        {
            var results = RunOk(Lines(
                "a = Array(1, 2, 1, 2)",
                "all = Find(a, 1, 0)",
                "later = Find(a, 1, 0, 1)",
                "p = Find(\"abcabc\", \"b\", 0, 2)"));
            Assert.Equal(new[] { 0.0, 2.0 }, results["all"].DoubleArray.ToArray());
            Assert.Equal(new[] { 2.0 }, results["later"].DoubleArray.ToArray());
            Assert.Equal(4.0, results["p"].DoubleValue);
        }

        [Fact]
        public void Scanner_HashAfterARegion_IsASyntaxErrorOfItsLine()
        {
            CalculationError error = Run(Lines("#region A", "x = 1", "#endregion", "# note")).Error;
            Assert.Equal(4, error.LineNr);
            Assert.NotEmpty(error.Text);
        }

        [Fact]
        public void ParFor_WorkersCallingAUserFunction_EachKeepsItsOwnScope()
        {
            string formula = Lines(
                "Function twice(v)",
                "  twice = v * 2",
                "EndFunction",
                "total = 0",
                "ParFor i = 1 To 20000",
                "  y = twice(twice(i)) - twice(twice(i)) + twice(i) - twice(i)",
                "  Lock",
                "    total = total + y + 1",
                "  EndLock",
                "Next");
            for (int run = 0; run < 3; run++)
                Assert.Equal(20000.0, RunOk(formula)["total"].DoubleValue);
        }

        [Fact]
        public void Assert_OnArraysOrListsOfDifferentLengths_StopsTheFormula()
        {
            RunOk(Lines("Assert(Array(1, 2), Array(1, 2), 3)", "Assert(List(1, 2), List(1, 2), 3)"));
            Assert.EndsWith("Arrays are not equal", Run("Assert(Array(1, 2), Array(1, 2, 3), 3)").Error?.Text);
            Assert.EndsWith("Lists are not equal", Run("Assert(List(1, 2), List(1, 2, 3), 3)").Error?.Text);
        }

        [Fact]
        public void Condition_TwoSeparatelyBuiltListsOrArrays_CompareByTheirElements()
        {
            var results = RunOk(Lines(
                "a = List(1, \"x\")",
                "b = List(1, \"x\")",
                "c = List(1, \"y\")",
                "sameList = 0",
                "If a = b Then",
                "  sameList = 1",
                "EndIf",
                "otherList = 0",
                "If a <> c Then",
                "  otherList = 1",
                "EndIf",
                "sameArray = 0",
                "If Array(1, 2) = Array(1, 2) Then",
                "  sameArray = 1",
                "EndIf"));
            Assert.Equal(1.0, results["sameList"].DoubleValue);
            Assert.Equal(1.0, results["otherList"].DoubleValue);
            Assert.Equal(1.0, results["sameArray"].DoubleValue);
        }

        [Fact]
        public void CloseFile_OnAnXmlWorkbookOpenedByARelativePath_ReleasesItsEntry()
        {
            string dir = TestPaths.NewTempDirectory();
            var book = new Solrilor.ExcelOpenXML.ExcelHelper();
            book.OpenEmptyExcelWorkbook();
            book.SaveExcelAs(Path.Combine(dir, "book.xlsx"));
            book.CloseExcel();
            using (var ctx = new IpContext(new List<Parser.Stmt>(), new IpContextSettings { WorkingDirectory = dir }))
            {
                IpValue[] args = { new IpValue("./book.xlsx") };
                string key = Solrilor.FormulaEditor.FormulaFunctions.ExcelMethods.OpenExcelFile(ctx, "", args).StringValue;
                new Solrilor.FormulaEditor.FormulaFunctions.ExcelMethods().FunctionCall(ctx, "CLOSEFILE", args);
                Assert.False(Solrilor.FormulaEditor.FormulaFunctions.ExcelXML.AppList.ContainsKey(key));
            }
        }
    }
}
