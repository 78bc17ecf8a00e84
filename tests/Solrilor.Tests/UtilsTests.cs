using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Solrilor.Stubs.UpdateServer;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Command;
using Solrilor.Utils.Compression;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Parser;
using Solrilor.Utils.Plugin;
using Solrilor.Utils.Services;
using Solrilor.Utils.VFS;
using Solrilor.Utils.VirtualArray;
using Xunit;

namespace Solrilor.Tests
{
    public class UtilsTests
    {
        const string ConfigTemplate = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""applicationSettings"" type=""Solrilor.Utils.ApplicationSettingsSection, Solrilor.Utils"" />
  </configSections>
  <applicationSettings>
    <website url=""http://www.example.test"" />
    <updateServer url=""http://127.0.0.1:8085/"" />
    <onlineUpdate value=""true"" />
    <developmentType value=""Beta"" />
  </applicationSettings>
</configuration>";

        [Fact]
        public void AppConfig_LoadReadAndUpdateOverridableValues()
        {
            string exe = Path.Combine(TestPaths.NewTempDirectory(), "App.exe");
            File.WriteAllBytes(exe, new byte[0]);
            File.WriteAllText(exe + ".config", ConfigTemplate);

            ApplicationConfiguration.LoadConfig(exe);
            Assert.Equal("http://127.0.0.1:8085/", ApplicationConfiguration.Config.UpdateServerUrl);
            Assert.True(ApplicationConfiguration.Config.OnlineUpdate);
            Assert.False(ApplicationConfiguration.Config.IsBeta);
            Assert.Equal("Beta", ApplicationConfiguration.Config.DevelopmentType);
            string xml = ApplicationConfiguration.ReadXmlFromConfig(exe);
            Assert.Contains("updateServer", xml);

            // Only Override(true) settings are taken over: the server URL, not the website.
            ApplicationConfiguration.Update(xml.Replace("8085", "9090").Replace("www.example.test", "other.test"));
            Assert.Equal("http://127.0.0.1:9090/", ApplicationConfiguration.Config.UpdateServerUrl);
            Assert.Equal("http://www.example.test", ApplicationConfiguration.Config.Website);
            Assert.Contains("http://127.0.0.1:9090/", File.ReadAllText(exe + ".config"));
        }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static bool Check(string url, Version current, out string downloadUrl, out string notes, out bool error)
        {
            string response;
            Version last;
            return UpdateHelper.CheckForUpdate(url, "Solrilor", false, UpdateType.none, "Released", current,
                out downloadUrl, out notes, out error, out response, out last);
        }

        [Fact]
        public void UpdateCheck_AgainstUpdateServerStandIn()
        {
            string folder = TestPaths.NewTempDirectory();
            File.WriteAllText(Path.Combine(folder, "Solrilor.json"), "{\"Version\":\"2.1.0.0\",\"Notes\":\"Fixes\",\"File\":\"Setup 2.1.exe\"}");
            File.WriteAllBytes(Path.Combine(folder, "Setup 2.1.exe"), new byte[] { 1, 2, 3 });
            string url;
            string downloadUrl, notes;
            bool error;
            using (var server = new UpdateServerHost(FreePort(), folder))
            {
                server.Start();
                url = server.BaseUrl;
                Assert.True(Check(url, new Version(2, 0, 0, 0), out downloadUrl, out notes, out error));
                Assert.Equal("Fixes", notes);
                Assert.False(error);
                using (var client = new WebClient())
                    Assert.Equal(new byte[] { 1, 2, 3 }, client.DownloadData(downloadUrl));

                Assert.False(Check(url, new Version(2, 1, 0, 0), out downloadUrl, out notes, out error));
                Assert.False(error);
            }
            Assert.False(Check(url, new Version(2, 0, 0, 0), out downloadUrl, out notes, out error));
            Assert.True(error);
        }

        [Fact]
        public void Units_SiPrefixFormattingAndParsing()
        {
            var hertz = Solrilor.Utils.PhysicalUnit.SIUnit("Hz", 1, 1e9);
            Assert.Equal("4.7 kHz", hertz.NumberToString(4700, "0.0"));
            double value;
            Assert.True(hertz.TryParse("4.7 kHz", out value));
            Assert.Equal(4700, value, 6);
            Assert.True(hertz.TryParse("2 MHz", out value));
            Assert.Equal(2e6, value, 6);

            Assert.Equal("4.7 kV", StringUtils.NumberToString(4700, NumberFormattingMode.SI, 1, "V"));
            Assert.Equal("12.30 mA", StringUtils.NumberToString(0.0123, NumberFormattingMode.SiPrefix, 2, "A"));
            Assert.Equal("1.00 k", StringUtils.NumberToString(999.999, NumberFormattingMode.SI, 2));
            Assert.Equal("1.23E-03", StringUtils.NumberToString(0.00123, NumberFormattingMode.Engineering, 2));
            Assert.Equal("1234.5", 1234.5.NumberToString(NumberFormattingMode.Standard, 1, "NoUnit"));
            Assert.Equal("1.5", StringUtils.NumberToString(1.5, NumberFormattingMode.FixedPoint, 3, "", double.MinValue, double.MaxValue, true));
        }

        [Fact]
        public void Units_QuantityConvertsBetweenUnits()
        {
            new Solrilor.Utils.Units.DefaultQuantityCreator();
            var length = new Solrilor.Utils.Units.Quantity(2500, Solrilor.Utils.Units.QuantityName.Length, "mm");
            Assert.Equal(2.5, length.Convert("m").Value, 6);
            Assert.Equal(2.5 / 0.3048, length.Convert("ft").Value, 6);
        }

        class Move : AbstractCommand
        {
            public readonly int[] Target;
            public readonly int Delta;
            public Move(int[] target, int delta) { Target = target; Delta = delta; }
            public override bool CanExecute { get; set; }
            public override void CanExecuteChanged() { }
            public override void Execute() { Target[0] += Delta; }
            public override void Undo() { Target[0] -= Delta; }
            public override void Dispose() { }
            // Only the last step is executed again when merged, so the merged move undoes both.
            public override ICommand MergeWith(ICommand previous)
            {
                var move = previous as Move;
                return move != null && move.Target == Target ? new Move(Target, move.Delta + Delta) : null;
            }
        }

        [Fact]
        public void CommandStack_UndoRedoMergeAndNotify()
        {
            var position = new int[1];
            var stack = new CommandStack();
            int changes = 0;
            stack.CanUndoRedoChanged += (s, e) => changes++;

            stack.ExecuteCommand(new Move(position, 2));
            stack.ExecuteCommand(new Move(position, 3));
            Assert.Single(stack.History);
            stack.BreakMerging();
            stack.ExecuteCommand(new Move(position, 10));
            Assert.Equal(2, stack.History.Count);
            Assert.Equal(15, position[0]);

            stack.Undo();
            stack.Undo();
            Assert.Equal(0, position[0]);
            Assert.False(stack.CanUndo);
            stack.Redo();
            Assert.Equal(5, position[0]);
            Assert.True(stack.CanRedo);
            stack.ExecuteCommand(new Move(position, 1));
            Assert.False(stack.CanRedo);
            Assert.Equal(7, changes);

            stack.SuspendStack = true;
            stack.ExecuteCommand(new Move(position, 100));
            Assert.Equal(106, position[0]);
            Assert.Equal(2, stack.History.Count);
        }

        [Fact]
        public void ZipPackage_WriteReadRenameAndFileSystem()
        {
            string zip = Path.Combine(TestPaths.NewTempDirectory(), "package.zip");
            using (ZipContainer container = ZipContainerManager.OpenZipForWrite(zip, true))
            {
                container.CreateFolder("docs/");
                container.CreateTextFile("docs/readme.txt", "hello", false);
                container.CreateBinaryFile("data/raw.bin", new byte[] { 7, 8 }, false);
                RenameResult result;
                Assert.True(container.RenameFile("docs/readme.txt", "docs/notes.txt", out result));
                Assert.Equal(RenameResult.Success, result);
                Assert.True(container.Save());
            }
            using (ZipContainer container = ZipContainerManager.OpenZipForRead(zip))
            {
                Assert.Equal("hello", container.ReadTextFile("docs/notes.txt"));
                Assert.False(container.EntryExists("docs/readme.txt"));
                IFileSystem fileSystem = container.FileSystem;
                ISystemEntity docs = fileSystem.Root.Children.Single(entity => entity.Path == "docs/");
                Assert.True(docs.IsDirectory);
                Assert.Equal("docs/notes.txt", fileSystem.Root.FindEntity("docs/notes.txt").Path);
            }
        }

        [Fact]
        public void ZipPackage_CopiedEntryReplacesLongerOne_RenameKeepsUnsavedEntries()
        {
            string dir = TestPaths.NewTempDirectory();
            string source = Path.Combine(dir, "source.zip"), zip = Path.Combine(dir, "set.zip"), renamed = Path.Combine(dir, "renamed.zip");
            using (ZipContainer container = ZipContainerManager.OpenZipForWrite(source, true))
            {
                container.CreateTextFile("calc.for", "b=2", false);
                container.Save();
            }
            using (ZipContainer container = ZipContainerManager.OpenZipForWrite(zip, true))
            {
                container.CreateTextFile("calc.for", "a=1+2+3+4", false);
                container.Save();
                using (ZipContainer from = ZipContainerManager.OpenZipForRead(source))
                    ZipHelper.CopyFrom(from, container, ".for");
                container.CreateTextFile("notes.txt", "unsaved", false);
                container.RenameZip(renamed);
                container.Save();
            }
            using (ZipContainer container = ZipContainerManager.OpenZipForRead(renamed))
            {
                Assert.Equal("b=2", container.ReadTextFile("calc.for"));
                Assert.Equal("unsaved", container.ReadTextFile("notes.txt"));
            }
        }

        [Fact]
        public void VirtualArray_DiskBackedStorageWithDataReduction()
        {
            var manager = new TemporaryStorageManager();
            using (var storage = new TemporaryStorage<int>(manager))
            {
                var writer = storage.GetBlockWriter();
                int[] samples = Enumerable.Range(0, 100000).ToArray();
                writer.Write(samples, 0, samples.Length);
                VirtualArray<int> array = storage.GetVirtualArray();
                Assert.Equal(100000, array.Length);
                Assert.Equal(54321, array[54321]);

                var engine = new DataReductionEngine(DataReductionType.MinMax, 1000, 0, 0, 0xFFFF, 0);
                var block = new int[(int)array.Length];
                array.CopyTo(0, block, 0, block.Length);
                List<int> reduced = engine.Reduce(block);
                Assert.Equal(200, reduced.Count);
                Assert.Equal(new[] { 1000, 1999 }, reduced.Skip(2).Take(2));
            }
        }

        [Fact]
        public void VirtualArray_StreamBackingStoreWritesModifiedBlocksBack()
        {
            string file = Path.Combine(TestPaths.NewTempDirectory(), "data.bin");
            using (var store = new StreamBackingStore<short>(file, 50000))
            {
                var array = new VirtualArrayWithBackingStore<short>(store);
                for (int i = 0; i < 50000; i += 7)
                    array[i] = (short)(i % 1000);
            }
            using (var store = new StreamBackingStore<short>(file))
            {
                var array = new VirtualArrayWithBackingStore<short>(store);
                Assert.Equal(50000, array.Length);
                Assert.Equal((short)(49994 % 1000), array[49994]);
                Assert.Equal((short)0, array[49995]);
            }
        }

        [Fact]
        public void DataReduction_MinMaxKeepsDigitalBitsAndTrigger()
        {
            // 4 samples per pair; bit 15 is a marker set in one sample only.
            const int m = 0x8000;
            var engine = new DataReductionEngine(DataReductionType.Min_Max, 4, 4, 0, 0x7FFF, m);
            List<int> reduced = engine.Reduce(new[] { 5, 9 | m, 1, 7, 3 | m, 3 | m, 4 | m, 3 | m });
            Assert.Equal(new[] { 1, 9 | m, 3 | m, 4 | m }, reduced);
            Assert.Equal(1, engine.NewTrigSample);
            Assert.Equal(2.0, engine.EffectiveFactor);

            var average = new DataReductionEngine(DataReductionType.Average, 2, 0, 0, -1, 0);
            Assert.Equal(new[] { 2.0, 5.0 }, average.Reduce(new[] { 1.0, 3.0, 4.0, 6.0 }));
            Assert.Equal(DataReductionType.None, (DataReductionType)0);
            Assert.Equal(DataReductionType.MinMax, (DataReductionType)3);
        }

        public interface IProbe { }

        [Fact]
        public void Plugin_LoadsImplementationsFromBinFolder()
        {
            var palette = Plugin<IColorPalette>.TryLoad(Path.Combine(TestPaths.BinDirectory, "Solrilor.Utils.dll"));
            Assert.NotNull(palette);
            Assert.IsType<NormalColorPalette>(palette.Instance);
            Assert.Null(Plugin<IColorPalette>.TryLoad(Path.Combine(TestPaths.BinDirectory, "Solrilor.TpcFiles.dll")));
            Assert.Null(Plugin<IProbe>.TryLoad(Path.Combine(TestPaths.BinDirectory, "missing.dll")));
            Assert.Contains(Path.Combine(TestPaths.BinDirectory, "missing.dll"), PluginSettings.Instance.FailedFiles);
        }

        [Fact]
        public void TaskWorker_ReportsProgressAndCancels()
        {
            // Without a UI synchronization context the events come on the worker thread.
            SynchronizationContext.SetSynchronizationContext(null);
            IWorker worker = new TaskWorker();
            var progressed = new ManualResetEventSlim();
            var completed = new ManualResetEventSlim();
            RunWorkerCompletedEventArgsHolder result = new RunWorkerCompletedEventArgsHolder();
            bool loop = true;
            worker.DoWork += (s, e) =>
            {
                if (!loop)
                    throw new InvalidOperationException("failed");
                while (true)
                {
                    worker.ReportProgress(50);
                    worker.ThrowIfCancellationRequested();
                    Thread.Sleep(10);
                }
            };
            worker.ProgressChanged += (s, e) => { if (e.ProgressPercentage == 50) progressed.Set(); };
            worker.RunWorkerCompleted += (s, e) => { result.Args = e; completed.Set(); };
            worker.StartAsync("data");
            Assert.True(worker.IsBusy);
            Assert.True(progressed.Wait(5000));
            worker.CancelAsync();
            Assert.True(completed.Wait(5000));
            Assert.True(result.Args.Cancelled);
            Assert.Null(result.Args.Error);

            completed.Reset();
            loop = false;
            worker.StartAsync();
            Assert.True(completed.Wait(5000));
            Assert.False(result.Args.Cancelled);
            Assert.Equal("failed", result.Args.Error.Message);
            Assert.False(worker.IsBusy);
        }

        class RunWorkerCompletedEventArgsHolder { public System.ComponentModel.RunWorkerCompletedEventArgs Args; }

        [Fact]
        public void ArgumentParser_KeepsValuesContainingTheSign()
        {
            var arguments = new ArgumentParser().ParseArguments(new[] { "downloadUrl=http://h/get?id=5", "version=2.1", "flag" }).ToList();
            Assert.Equal("http://h/get?id=5", arguments[0].Value);
            Assert.Equal("downloadUrl", arguments[0].Property);
            Assert.Equal("", arguments[2].Value);
        }

        [Fact]
        public void IniParser_ReadsSectionsAndValues()
        {
            var parser = new IniParser("[Settings.Files]\nlayout = \"my file.lay\" ; comment\ncount=-5\n[Other]\nname=C:\\data\\x.hws\n", IniParser.IniType.Text);
            Assert.True(parser.Parse());
            Assert.Equal("my file.lay", parser["Settings.Files"].GetElement("layout"));
            Assert.Equal("-5", parser["Settings.Files"]["count"]);
            Assert.Equal("C:\\data\\x.hws", parser["Other"]["name"]);
            Assert.Null(parser["Missing"]);
        }

        [Fact]
        public void ClipperHelper_InflatesPolygonOutwards()
        {
            PointF[] square = { new PointF(0, 0), new PointF(10, 0), new PointF(10, 10), new PointF(0, 10) };
            PointF[] inflated = ClipperHelper.InflatePolygon(square, 2);
            Assert.Equal(4, inflated.Length);
            Assert.Equal(-2, inflated.Min(p => p.X));
            Assert.Equal(12, inflated.Max(p => p.Y));
            Assert.Empty(ClipperHelper.InflatePolygon(square, -6));
        }

        [Fact]
        public void EnumAliases_ShareTheValuesOfTheirMembers()
        {
            Assert.Equal(Endianness.LittleEndian, Endianness.Little);
            Assert.Equal(BitConverter.IsLittleEndian ? 0x01020304 : 0x04030201, DataTypeHelper.ConvertToOrdering(0x01020304, Endianness.Little));
            Assert.Equal(0x04030201, DataTypeHelper.ConvertToOrdering(0x01020304, Endianness.Big, Endianness.LittleEndian));
            Assert.Equal(Unit.DeviceUnit, Unit.Pixel);
            Assert.Equal(ChangeType.AddItem, ChangeType.Added);

            var list = new List<int> { 10, 20, 30 };
            BinarySearchResult result;
            Assert.Equal(1, list.BinarySearch(25, Comparer<int>.Default, out result));
            Assert.Equal(BinarySearchResult.InBetween, result);
            list.BinarySearch(5, Comparer<int>.Default, out result);
            Assert.Equal(BinarySearchResult.OutOfRangeLower, result);
        }

        class CountingCache : Solrilor.Utils.Cache.CacheManager<int, string>
        {
            public List<int> SwappedIn = new List<int>(), SwappedOut = new List<int>();
            public CountingCache() : base(10) { }
            public string Get(int key) { return GetItem(key); }
            protected override string SwapIn(int key) { SwappedIn.Add(key); return new string('x', key); }
            protected override void SwapOut(int key, string item) { SwappedOut.Add(key); }
            protected override int GetItemSize(int key, string item) { return item.Length; }
        }

        [Fact]
        public void CacheManager_ReturnsCachedItemsAndEvictsTheLeastRecentlyUsed()
        {
            var cache = new CountingCache();
            cache.Get(4);
            cache.Get(3);
            Assert.Equal("xxxx", cache.Get(4));
            Assert.Equal(new[] { 4, 3 }, cache.SwappedIn);
            cache.Get(5);                                   // 12 > 10: 3 was used longest ago
            Assert.Equal(new[] { 3 }, cache.SwappedOut);
            Assert.Equal(9, cache.Size);
            cache.Get(20);                                  // larger than the cache: kept alone
            Assert.Equal(20, cache.Size);
            cache.Clear();
            Assert.Equal(0, cache.Size);
            Assert.Equal(4, cache.SwappedOut.Count);
        }

        [Fact]
        public void MetaDataContainer_KeepsNamedValuesAndCopiesThem()
        {
            dynamic meta = new MetaDataContainer();
            meta.UseDouble = true;
            meta.ChannelInfo = null;
            Assert.True(meta.UseDouble);
            Assert.True(meta.Contains("ChannelInfo"));
            Assert.False(meta.Contains("ChannelInfo", true));
            Assert.False(meta.Contains("Missing"));
            Assert.Throws<Microsoft.CSharp.RuntimeBinder.RuntimeBinderException>(() => meta.Missing);

            dynamic copy = new MetaDataContainer();
            copy.UseDouble = false;
            copy.Copy((MetaDataContainer)meta);
            Assert.True(copy.UseDouble);
            Assert.True(copy.Contains("ChannelInfo"));
        }

        [Fact]
        public void NumberHelpers_ParseAndRound()
        {
            Assert.Equal(1e-6, NumberInterpreterHelper.ParseNumber("1E-06", 4).Value);
            Assert.Equal(0.0001235, NumberInterpreterHelper.ParseNumber("0.000123456", 4).Value);
            var fraction = NumberInterpreterHelper.ParseNumber("12.25");
            Assert.Equal(0.25, fraction.Fractional);
            Assert.Equal("25", fraction.FractionalString);
            Assert.Equal(0, NumberInterpreterHelper.ParseNumber("3").Fractional);
            Assert.Null(NumberInterpreterHelper.ParseNumber("abc", 2));

            Assert.Equal(3, NumberHelper.Round12(2.9999999999996));
            Assert.Equal(1, NumberHelper.Round(0.5));
            Assert.Equal(12.4, NumberHelper.CeilingAfterDecimal(12.31, 1));
            Assert.Equal("00-50-C2-12-34-56", ValueConverter.HexTo48BitMacAddress(ValueConverter.DoubleToHex(0x0050C2123456, 48)));
        }

        [Fact]
        public void ArrayHelper_AbsOfComplexArrayGivesTheMagnitudes()
        {
            var result = (System.Numerics.Complex[])ArrayHelper.Abs(new[] { new System.Numerics.Complex(3, 4), new System.Numerics.Complex(0, -2) });
            Assert.Equal(new System.Numerics.Complex[] { 5, 2 }, result);
        }

        [Fact]
        public void ListWithEvents_MoveToRightPastTheEndKeepsTheItem()
        {
            var list = new ListWithEvents<string> { "a", "b", "c" };
            list.MoveToRight(1, 3);
            Assert.Equal(new[] { "a", "b", "c" }, list);
        }

        [Fact]
        public void ListWithEvents_AddRangeDropsNullsAndDuplicatesAsAddDoes()
        {
            var list = new ListWithEvents<string> { "a" };
            list.CanNotAddSameObject = true;
            list.CanAddNullObject = false;
            list.AddRange(new[] { "a", null, "b" });
            Assert.Equal(new[] { "a", "b" }, list);
        }

        [Fact]
        public void CubicSpline_IsNaturalAndPassesThroughThePoints()
        {
            double[] points = { 0, 0, 1, 1, 3, 0 };
            var spline = MathHelper.CubicSpline(points);
            Assert.Equal(2, spline.Count);
            Func<List<double>, double, double> eval = (c, x) => c[0] + c[1] * (x - c[4]) + c[2] * Math.Pow(x - c[4], 2) + c[3] * Math.Pow(x - c[4], 3);
            Assert.Equal(1, eval(spline[0], 1), 9);
            Assert.Equal(1, eval(spline[1], 1), 9);
            Assert.Equal(0, eval(spline[1], 3), 9);
            Assert.Equal(0, spline[0][2], 9);                                   // no curvature at the ends
            Assert.Equal(0, spline[1][2] + 3 * spline[1][3] * 2, 9);
            double slopeEnd0 = spline[0][1] + 2 * spline[0][2] + 3 * spline[0][3];
            Assert.Equal(slopeEnd0, spline[1][1], 9);                            // smooth at the inner point
        }

        public class DictionaryHolder { public SerializableDictionary<string, string> Parameters = new SerializableDictionary<string, string>(); public int After; }

        [Fact]
        public void SerializableDictionary_RoundTripsThroughXml()
        {
            var holder = new DictionaryHolder { After = 7 };
            holder.Parameters["Range"] = "10 V";
            holder.Parameters["Name"] = "<c1A1>";
            var copy = ObjectHelper.DeepCopyXml(holder);
            Assert.Equal("10 V", copy.Parameters["Range"]);
            Assert.Equal("<c1A1>", copy.Parameters["Name"]);
            Assert.Equal(7, copy.After);
            Assert.Empty(ObjectHelper.DeepCopyXml(new DictionaryHolder()).Parameters);
        }

        enum Token { None, Text, Newline, Tab }

        [Fact]
        public void ProgrammableLexer_SplitsTokensAsTheRuleSays()
        {
            // The rule the text editor saves its documents with.
            var lexer = new Solrilor.Utils.Lexer.ProgrammableLexer<Token>();
            lexer.BeginRecording = (ref Token state, char c, ref int index) =>
            {
                if (state == Token.None)
                {
                    state = c == '\r' ? Token.Newline : c == '\t' ? Token.Tab : Token.Text;
                    return c == '\r' ? Solrilor.Utils.Lexer.RecordingState.Recording : c == '\t' ? Solrilor.Utils.Lexer.RecordingState.AddCurrentCharacterAndStopRecording : Solrilor.Utils.Lexer.RecordingState.DoNotRecordCurrentCharacter;
                }
                if (state == Token.Newline)
                {
                    if (c == '\n') return Solrilor.Utils.Lexer.RecordingState.AddCurrentCharacterAndStopRecording;
                    state = Token.Text;
                    return Solrilor.Utils.Lexer.RecordingState.Recording;
                }
                if (c != '\r' && c != '\t') return Solrilor.Utils.Lexer.RecordingState.DoNotRecordCurrentCharacter;
                index--;
                return Solrilor.Utils.Lexer.RecordingState.AddCurrentCharacterAndStopRecording;
            };
            var tokens = lexer.Parse("ab\tc\r\nd\re");
            Assert.Equal(new[] { "ab", "\t", "c", "\r\n", "d", "\r", "e" }, tokens.Select(t => t.Text));
            Assert.Equal("Text Tab Text Newline Text Newline Text", string.Join(" ", tokens.Select(t => t.TokenType)));
        }

        [Fact]
        public void LanguageEngine_LaysOutTextAndImages()
        {
            string dir = TestPaths.NewTempDirectory();
            using (var bmp = new Bitmap(4, 4)) bmp.Save(Path.Combine(dir, "pic.png"));
            var lines = Solrilor.Utils.Language.LanguageEngine.ParseSimpleText("A<img src=\"" + Path.Combine(dir, "pic.png") + "\" width=\"40\" height=\"30\">B\nlong second line");
            Assert.Equal(2, lines.Count);
            Assert.Equal(3, lines[0].Elements.Count);
            var image = Assert.Single(Solrilor.Utils.Language.LanguageEngine.GetAllElements<Solrilor.Utils.Language.ImageElement>(lines));

            var cache = new Solrilor.Utils.Language.CacheList();
            using (var target = new Bitmap(300, 200))
            using (var g = Graphics.FromImage(target))
            using (var font = new Font(FontFamily.GenericSansSerif, 10))
            {
                g.PageUnit = GraphicsUnit.Pixel;
                float scale = g.DpiX / 96f;
                List<Solrilor.Utils.Language.GdiElement> placed;
                RectangleF box = Solrilor.Utils.Language.LanguageEngine.CalculateBoxBounds(g, 10, 20, font, lines, cache, out placed);
                Assert.Equal(4, placed.Count);
                Assert.Equal(new SizeF(40 * scale, 30 * scale), placed[1].Bounds.Size);
                Assert.Equal(placed[0].Bounds.Right, placed[1].Bounds.Left);
                Assert.Equal(20 + 30 * scale, placed[3].Bounds.Top, 3);          // second line starts below the image
                Assert.Equal(placed[3].Bounds.Width, box.Width, 3);
                Assert.Equal(placed[3].Bounds.Bottom - 20, box.Height, 3);
                Assert.NotNull(cache.Get(image).Image);

                Solrilor.Utils.Language.LanguageEngine.OffsetCorrection(5, 10, placed);
                Assert.Equal(10 + 30 * scale, placed[3].Bounds.Top, 3);
                Solrilor.Utils.Language.LanguageEngine.DrawElements(g, font, Brushes.Black, cache, placed);
            }
        }

        [Fact]
        public void TaskTimerJob_RepeatsUntilTheJobIsDone()
        {
            int runs = 0;
            var done = new ManualResetEventSlim();
            using (new TaskTimerJob(10, () => { if (++runs < 3) return false; done.Set(); return true; }))
            {
                Assert.True(done.Wait(5000));
                Thread.Sleep(100);
                Assert.Equal(3, runs);
            }
        }

        [Fact]
        public void StringUtils_ParsesNestedParameters()
        {
            Assert.Equal(new[] { "a,b", "c" }, StringUtils.ParseParameters("(a,b),c"));
            Assert.Equal("x/C", StringUtils.ExpandVariables("%A%/%B%", n => n == "A" ? "x" : n == "B" ? "C" : null));
        }

        [Fact]
        public void ServiceLocator_LaterRegistrationsWinAndCopiesStaySeparate()
        {
            var locator = new ServiceLocator();
            locator.RegisterService(typeof(IFormatProvider), "built-in");
            locator.RegisterServices(new ServiceDictionary { { typeof(IFormatProvider), "from settings" } });
            locator.RegisterServices(null);
            Assert.Equal("from settings", locator.GetService(typeof(IFormatProvider)));
            Assert.Null(locator.GetService(typeof(IDisposable)));

            ServiceDictionary copy = locator.CopyServiceDictionary();
            copy[typeof(IDisposable)] = "child";
            Assert.Null(locator.GetService(typeof(IDisposable)));
        }

        [Fact]
        public void EnvironmentPathManager_TranslatesAndReplacesVariables()
        {
            string folder = TestPaths.NewTempDirectory();
            Environment.SetEnvironmentVariable("SOLRILOR_TEST_FOLDER", folder);
            string file = Path.Combine(folder, "run.tpc5");
            Assert.Equal(file, EnvironmentPathManager.Instance.Translate("%SOLRILOR_TEST_FOLDER%" + file.Substring(folder.Length)));
            Assert.Equal("%NO_SUCH_VARIABLE%/run.tpc5", EnvironmentPathManager.Instance.Translate("%NO_SUCH_VARIABLE%/run.tpc5"));
            Assert.Equal("%SOLRILOR_TEST_FOLDER%" + file.Substring(folder.Length), EnvironmentPathManager.Instance.ReplaceWithEnvironmentVariables(file, true));
            Assert.Equal(file, EnvironmentPathManager.Instance.ReplaceWithEnvironmentVariables(file, false));
        }

        [Fact]
        public void FileHelper_IncrementFileNameNumbersTheHashAfterFilesOnDisk()
        {
            string folder = TestPaths.NewTempDirectory();
            File.WriteAllText(Path.Combine(folder, "data_002.csv"), "");
            File.WriteAllText(Path.Combine(folder, "data_x.csv"), "");
            var incremented = new Dictionary<string, int>();
            string pattern = Path.Combine(folder, "data_#.csv");
            Assert.Equal(Path.Combine(folder, "data_003.csv"), FileHelper.IncrementFileName(pattern, incremented));
            Assert.Equal(Path.Combine(folder, "data_0004.csv"), FileHelper.IncrementFileName(pattern, incremented, 4));
            FileHelper.GetInitialFileNameIncrement(pattern, incremented);
            Assert.Equal(4, incremented[pattern]);

            string plain = Path.Combine(folder, "data.csv");
            Assert.Equal(plain, FileHelper.IncrementFileName(plain, incremented));
            Assert.False(incremented.ContainsKey(plain));
        }

        /// <summary>A folder dialog that picks Choice without showing a window.</summary>
        class PickFolderDialog : System.Windows.Forms.CommonDialog
        {
            public string SelectedPath { get; set; }
            public string StartedIn;
            public string Choice;
            public override void Reset() { }
            protected override bool RunDialog(IntPtr hwndOwner) { StartedIn = SelectedPath; SelectedPath = Choice; return Choice != null; }
        }

        [Fact]
        public void FileHelper_ShowDialogStartsWhereTheKeyWasLeft()
        {
            string first = TestPaths.NewTempDirectory(), chosen = TestPaths.NewTempDirectory();
            FileHelper.ClearDialogDictionary();
            var dialog = new PickFolderDialog { Choice = chosen };
            Assert.Equal(System.Windows.Forms.DialogResult.OK, FileHelper.ShowDialog(dialog, null, "ImportDialog", first));
            Assert.Equal(first, dialog.StartedIn);
            Assert.Equal(chosen, FileHelper.GetInitialPath("ImportDialog"));

            dialog.Choice = null;
            Assert.Equal(System.Windows.Forms.DialogResult.Cancel, FileHelper.ShowDialog(dialog, "ImportDialog", first));
            Assert.Equal(chosen, dialog.StartedIn);
            Assert.Equal(chosen, FileHelper.GetInitialPath("ImportDialog"));
        }

        [Fact]
        public void FileHelper_CopyFileKeepsVersionCopyFailsIfExistsAndCancels()
        {
            string folder = TestPaths.NewTempDirectory();
            string source = Path.Combine(folder, "run.tpc5");
            File.WriteAllBytes(source, new byte[3 << 20]);
            FileHelper.CopyFile(source, "_vers_", 3);
            Assert.Equal(3 << 20, new FileInfo(Path.Combine(folder, "run_vers_3.tpc5")).Length);

            string target = Path.Combine(folder, "copy.tpc5");
            File.WriteAllText(target, "keep");
            Assert.Throws<IOException>(() => FileHelper.CopyFile(source, target, FileHelper.CopyFileOptions.FailIfExists, null, null));
            Assert.Equal("keep", File.ReadAllText(target));

            var seen = new List<long>();
            Assert.Throws<OperationCanceledException>(() => FileHelper.CopyFile(source, target, FileHelper.CopyFileOptions.None,
                (s, d, state, total, copied) => { seen.Add(copied); return copied >= (2 << 20) ? FileHelper.CopyFileCallbackAction.Cancel : FileHelper.CopyFileCallbackAction.Continue; }, null));
            Assert.Equal(new long[] { 1 << 20, 2 << 20 }, seen);
            Assert.False(File.Exists(target));
        }

        [Fact]
        public void StringUtils_ParseWaveformNameSplitsLegendTexts()
        {
            WaveformNameParts parts = StringUtils.ParseWaveformName("Sum(Ch1 (run.tpc5[0,1]))");
            Assert.Equal(new[] { "Sum", "Ch1", null, "(run.tpc5[0,1])" }, new[] { parts.FormulaName, parts.Name, parts.BNC, parts.File });
            parts = StringUtils.ParseWaveformName("run.tpc5[2,3] (Ch2)");
            Assert.Equal(new[] { null, "Ch2", null, "(run.tpc5[2,3])" }, new[] { parts.FormulaName, parts.Name, parts.BNC, parts.File });
            parts = StringUtils.ParseWaveformName("run.tpc5[0,1]");
            Assert.Equal(new[] { "", "(run.tpc5[0,1])" }, new[] { parts.Name, parts.File });
            parts = StringUtils.ParseWaveformName("Voltage (A1)");
            Assert.Equal(new[] { "Voltage", "(A1)", null }, new[] { parts.Name, parts.BNC, parts.File });
        }

        [Fact]
        public void ApplicationHelper_CallBatchReturnsOutputOrReportsError()
        {
            System.Diagnostics.Process process;
            bool error;
            Assert.Equal("hello\n", ApplicationHelper.CallBatch("/bin/echo", "hello", false, -1, false, false, out process, out error));
            Assert.False(error);
            ApplicationHelper.CallBatch("/no/such/program", "", false, -1, false, false, out process, out error);
            Assert.True(error);
        }

        [Fact]
        public void DirectoryHelper_CopyDirectoryFromAPathWithDotDotCopiesIntoTheDestination()
        {
            string root = TestPaths.NewTempDirectory();
            Directory.CreateDirectory(Path.Combine(root, "data", "sub"));
            File.WriteAllText(Path.Combine(root, "data", "a.txt"), "A");
            File.WriteAllText(Path.Combine(root, "data", "sub", "b.txt"), "B");
            string target = Path.Combine(root, "copy");

            // As a configured copy source such as "<app folder>/../data" arrives.
            DirectoryHelper.CopyDirectory(Path.Combine(root, "x", "..", "data"), target);

            Assert.Equal("A", File.ReadAllText(Path.Combine(target, "a.txt")));
            Assert.Equal("B", File.ReadAllText(Path.Combine(target, "sub", "b.txt")));
        }
    }
}
