using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Threading;
using System.Xml.Linq;
using Solrilor.DataSources;
using IExternalExportElements = Solrilor.FileExport.Ifc.IExternalExportElements;
using IFileExport = Solrilor.FileExport.Ifc.IFileExport;
using Solrilor.FileExport.UserInterface;
using Solrilor.FileImport.Ifc;
using Solrilor.FileImport.UserInterface;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.Plots;
using Button = System.Windows.Forms.Button;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Xunit;

namespace Solrilor.Tests
{
    public class ExportTests : IDisposable
    {
        readonly CultureInfo _culture = Thread.CurrentThread.CurrentCulture;

        // The ASCII header holds the start time as the user's culture writes it; the importer
        // reads the US and German forms.
        public ExportTests() => Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");

        public void Dispose() => Thread.CurrentThread.CurrentCulture = _culture;

        /// <summary>Physical values of HdfFilesTests' raw channel A1, block b (raw 12 bit, 2 marker bits).</summary>
        static IEnumerable<double> A1(int b) =>
            Enumerable.Range(0, 300 + b).Select(i => ((i * 7 + b) % 4096 * 0.01 - 20.48) * 2 + 1);

        static IEnumerable<double> B1(int b) => Enumerable.Range(0, 200).Select(i => Math.Sin(i * 0.1) + b);

        /// <summary>The export plug-in of the extension, found in bin/ as the program finds it, set to write into dir.</summary>
        static IFileExport Exporter(string extension, string dir, string prefix)
        {
            IFileExport export = ExportFunctions.GetFileExport(extension);
            Assert.NotNull(export);
            export.SetSettings(new Dictionary<string, string> { { "Directory", dir }, { "FilenamePrefix", prefix } });
            return export;
        }

        /// <summary>Imports a file as the program does (plug-in by extension, tpc5 beside it) and hands its measurement on.</summary>
        static void ImportAndCheck(string path, Action<IMeasurement> check)
        {
            Assert.True(ImportFunctions.HasFileImport(Path.GetExtension(path), out IFileImport import));
            Assert.True(ImportFunctions.ImportToTpc5(import, path), import.ErrorMessage);
            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(Path.ChangeExtension(path, "tpc5"), false))
            {
                Assert.True(handle.IsOpen, handle.ErrorString);
                check(handle.Tpc5File.Measurements.Single());
            }
        }

        static double[] Values(IChannel channel, int block = 0) =>
            channel.Blocks[block].GetData(0, (int)channel.Blocks[block].BlockLength, DataType_File.PhysicalUnit);

        class Tolerance : IEqualityComparer<double>
        {
            readonly double _tolerance;
            public Tolerance(double tolerance) { _tolerance = tolerance; }
            public bool Equals(double x, double y) => Math.Abs(x - y) <= _tolerance;
            public int GetHashCode(double obj) => 0;
        }

        /// <summary>The file channels as the export dialog hands them to the job.</summary>
        static FileExportingJob FileJob(string path, double tStart, double tEnd, DataReductionType type, int factor)
        {
            var job = new FileExportingJob();
            job.Initialize(new List<object> { new Tpc5FileDef(path, 0, 0, "A1", null), new Tpc5FileDef(path, 0, 1, "B1", null) }, tStart, tEnd, type, factor);
            return job;
        }

        [Fact]
        public void AsciiExportOfAFileWritesOneFilePerBlockThatImportsBack()
        {
            string source = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            string dir = TestPaths.NewTempDirectory();
            using (FileExportingJob job = FileJob(source, double.NegativeInfinity, double.PositiveInfinity, DataReductionType.None, 1))
            {
                FileExportingJob.DoSave(null, Exporter(".asd", dir, "run"), job);
            }

            // channels of other timing go to files of their own, blocks counted from 1
            Assert.Equal(new[] { "run_A1_001.asd", "run_A1_002.asd", "run_A1_003.asd", "run_B1_001.asd", "run_B1_002.asd", "run_B1_003.asd" },
                Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
            ImportAndCheck(Path.Combine(dir, "run_A1_003.asd"), m =>
            {
                IChannel channel = m.Channels.Single();
                Assert.Equal("A1", channel.Name);
                Assert.Equal("bar", channel.PhysicalUnit);
                Assert.Equal(A1(2), Values(channel), new Tolerance(1e-4));
                Assert.Equal(1e6, channel.Blocks[0].SampleRateHertz, 3);
                Assert.Equal(102, channel.Blocks[0].TriggerSample);
                Assert.Equal(new DateTime(2024, 3, 1, 12, 30, 15), channel.Blocks[0].StartTime);
            });
            ImportAndCheck(Path.Combine(dir, "run_B1_002.asd"), m => Assert.Equal(B1(1), Values(m.Channels.Single()), new Tolerance(1e-4)));
        }

        [Fact]
        public void ReducedExportHoldsOneAverageOfEveryFactorSamples()
        {
            string source = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            string dir = TestPaths.NewTempDirectory();
            using (FileExportingJob job = FileJob(source, double.NegativeInfinity, double.PositiveInfinity, DataReductionType.Average, 10))
            {
                var block = job.Groups.SelectMany(g => g.Channels.Keys).Single(c => c.Name == "B1").Blocks[0];
                Assert.Equal(20, block.ReducedBlockLength);
                Assert.Equal(200, block.ReducedSampleRateHertz);
                FileExportingJob.DoSave(null, Exporter(".asd", dir, "avg"), job);
            }

            var averages = Enumerable.Range(0, 20).Select(k => B1(0).Skip(k * 10).Take(10).Average());
            ImportAndCheck(Path.Combine(dir, "avg_B1_001.asd"), m => Assert.Equal(averages, Values(m.Channels.Single()), new Tolerance(1e-4)));
        }

        [Fact]
        public void CancelledExportFailsAndLeavesNoFile()
        {
            string source = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            string dir = TestPaths.NewTempDirectory();
            using (var src = new Tpc5FileDataSource(source, 0, 0))
            {
                Assert.False(ExportFunctions.Save(Path.Combine(dir, "stop.asd"), null, null, new List<WaveformDataSource> { src }, null, null, () => true));
            }
            Assert.Empty(Directory.GetFiles(dir));
        }

        /// <summary>Values of a channel of a TDM file: its local column's value block in the TDX file.</summary>
        static double[] TdmValues(string tdmPath, string channel, out XElement tdmChannel)
        {
            XDocument doc = XDocument.Load(tdmPath);
            Func<string, XElement> byId = reference => doc.Descendants().Single(e => (string)e.Attribute("id") == reference.Split('"')[1]);
            tdmChannel = doc.Descendants("tdm_channel").Single(e => (string)e.Element("name") == channel);
            XElement values = byId((string)byId((string)tdmChannel.Element("local_columns")).Element("values"));
            XElement block = doc.Descendants("block").Single(e => (string)e.Attribute("id") == (string)values.Element("values").Attribute("external"));
            XElement file = block.Parent;
            var data = File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(tdmPath), (string)file.Attribute("url")));
            long offset = (long)block.Attribute("byteOffset");
            return Enumerable.Range(0, (int)block.Attribute("length")).Select(i => BitConverter.ToDouble(data, (int)(offset + i * 8))).ToArray();
        }

        [Fact]
        public void TdmExportWritesTdmAndTdxThatReadBack()
        {
            string source = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            string dir = TestPaths.NewTempDirectory();
            using (var a1 = new Tpc5FileDataSource(source, 0, 0))
            using (var b1 = new Tpc5FileDataSource(source, 0, 1))
            {
                // the formula editor's SaveFile: format by extension, all blocks of the sources
                Assert.True(ExportFunctions.Save(Path.Combine(dir, "m.tdm"), null, new List<string> { "P1", "V1" }, new List<WaveformDataSource> { a1, b1 }, null, null, null));
            }

            string tdm = Path.Combine(dir, "m_P1_002.tdm");
            Assert.True(File.Exists(Path.ChangeExtension(tdm, "tdx")));
            Assert.Equal(A1(1), TdmValues(tdm, "P1", out XElement channel), new Tolerance(1e-4));
            Assert.Equal("bar", (string)channel.Element("unit_string"));
            Assert.Equal("101", channel.Descendants("string_attribute").Single(e => (string)e.Attribute("name") == "Triggersample").Value);
            Assert.Equal(B1(2), TdmValues(Path.Combine(dir, "m_V1_003.tdm"), "V1", out channel), new Tolerance(1e-6));
            // the options control's overwrite question finds the files of the prefix
            Assert.Equal(6, Solrilor.FileExport.TDM.FileExportTDMControl.GetExistingFiles(dir, "m").Count);
        }

        [Fact]
        public void SampleRangeOfABlockJobIsExportedWithTheTriggerMovedAlong()
        {
            string source = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            string dir = TestPaths.NewTempDirectory();
            using (var src = new Tpc5FileDataSource(source, 0, 0))
            {
                // the formula editor's SaveFile of data source jobs: samples 50..149 of block 1
                var job = new DataSourceJob(src);
                job.AddBlockSaveJob(new BlockSaveJob(1, 50, 149));
                Assert.True(ExportFunctions.Save(Path.Combine(dir, "cut.tdm"), null, null, new List<DataSourceJob> { job }, null, null, null));
            }
            Assert.Equal(A1(1).Skip(50).Take(100), TdmValues(Path.Combine(dir, "cut_A1_001.tdm"), "A1", out XElement channel), new Tolerance(1e-9));
            Assert.Equal("51", channel.Descendants("string_attribute").Single(e => (string)e.Attribute("name") == "Triggersample").Value);
        }

        [Fact]
        public void AwtExportWritesOneFileThatImportsBack()
        {
            string source = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            string dir = TestPaths.NewTempDirectory();
            using (FileExportingJob job = FileJob(source, double.NegativeInfinity, double.PositiveInfinity, DataReductionType.None, 1))
            {
                FileExportingJob.DoSave(null, Exporter(".awt", dir, "wt"), job);
            }

            // block 0 of each channel; the scaled channel is quantised to 16 bits over its range
            ImportAndCheck(Path.Combine(dir, "wt.awt"), m =>
            {
                Assert.Equal(new[] { "bar", "V" }, m.Channels.Select(c => c.PhysicalUnit));
                Assert.Equal(A1(0), Values(m.Channels[0]), new Tolerance(1e-4));
                Assert.Equal(B1(0), Values(m.Channels[1]), new Tolerance(2.0 / 65535));
                Assert.Equal(100, m.Channels[0].Blocks[0].TriggerSample);
            });
        }

        static void OnUiThread(Action action) => UiThread.Run(() =>
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try { action(); }
            finally { Thread.CurrentThread.CurrentCulture = culture; }
        });

        [Fact]
        public void ProgressDialogRunsTheExportJobAndClosesItself() => OnUiThread(() =>
        {
            string source = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            string dir = TestPaths.NewTempDirectory();
            using (FileExportingJob job = FileJob(source, double.NegativeInfinity, double.PositiveInfinity, DataReductionType.None, 1))
            using (var dialog = new ExportProgressDialog())
            {
                dialog.DoFileSave(null, Exporter(".tdm", dir, "p"), job);
            }
            Assert.Equal(12, Directory.GetFiles(dir, "p_*_00?.td?").Length);
        });

        [Fact]
        public void ProgressDialogWritesTheViewersTpc5Saver() => OnUiThread(() =>
        {
            string source = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            string target = Path.Combine(TestPaths.NewTempDirectory(), "saved.tpc5");
            using (var src = new Tpc5FileDataSource(source, 0, 1))
            using (var dialog = new ExportProgressDialog())
            {
                var sources = new HdfFileSaver.DataSourceCollection();
                var job = new DataSourceJob(src);
                job.AddBlockSaveJob(new BlockSaveJob(2, 0, 199));
                sources.AddDataSourceJob(job);
                dialog.DoFileSave(null, new HdfFileSaver(target, sources, HdfFormatVersion.Auto));
            }
            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(target, false))
            {
                Assert.True(handle.IsOpen, handle.ErrorString);
                Assert.Equal(B1(2), Values(handle.Tpc5File.Measurements.Single().Channels.Single()), new Tolerance(1e-6));
            }
        });

        [Fact]
        public void MarkerExportWritesTheBitsOfTheChannelsChosenInTheDialog() => OnUiThread(() =>
        {
            string source = Path.Combine(TestPaths.NewTempDirectory(), "markers.tpc5");
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(source, false))
            {
                handle.Tpc5File.AppendMeasurement();
                IChannel raw = handle.Tpc5File.Measurements[0].AppendRawChannel(0xFFFC, 0x3);
                raw.Name = "M1";
                HdfFiles.FileStructure.IBlock block = raw.AppendBlock();
                block.SampleRateHertz = 1000;
                block.AppendRawData(Enumerable.Range(0, 8).Select(i => i << 2 | i % 4).ToArray(), 0, 8);
            }
            string dir = TestPaths.NewTempDirectory();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MarkerSelection");
                if (dialog == null || !dialog.Visible)
                    return;
                timer.Stop();
                dialog.Controls.OfType<CheckBox>().Single(c => c.Text == "M1").Checked = true;
                ((Button)dialog.Controls.Find("OkButtonClick", false).Single()).PerformClick();
            };
            timer.Start();
            using (var src = new Tpc5FileDataSource(source, 0, 0))
            {
                Assert.True(ExportFunctions.Save(Path.Combine(dir, "mk.asd"), new[] { "Conversion", "Marker" }, null, new List<WaveformDataSource> { src }, null, null, null));
            }
            timer.Dispose();

            string[] lines = File.ReadAllLines(Path.Combine(dir, "mk_M1_001.asd"));
            Assert.Equal("Channel\tM1\tM1\t", lines[6]);
            // time, then bit 0 and bit 1 of each sample
            Assert.Equal(Enumerable.Range(0, 8).Select(i => FormattableString.Invariant($"{i * 0.001}\t{i % 2}\t{i % 4 / 2}")), lines.Skip(11).Take(8));
        });

        [Fact]
        public void MarkerExportHeaderHasNoColumnForAChannelLeftUnchosen() => OnUiThread(() =>
        {
            string source = Path.Combine(TestPaths.NewTempDirectory(), "markers.tpc5");
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(source, false))
            {
                handle.Tpc5File.AppendMeasurement();
                foreach (string name in new[] { "M1", "M2" })
                {
                    IChannel raw = handle.Tpc5File.Measurements[0].AppendRawChannel(0xFFFC, 0x3);
                    raw.Name = name;
                    HdfFiles.FileStructure.IBlock block = raw.AppendBlock();
                    block.SampleRateHertz = 1000;
                    block.StartTime = new DateTime(2024, 3, 1, 12, 30, 15);
                    block.AppendRawData(Enumerable.Range(0, 8).Select(i => i << 2 | i % 4).ToArray(), 0, 8);
                }
            }
            string dir = TestPaths.NewTempDirectory();
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MarkerSelection");
                if (dialog == null || !dialog.Visible)
                    return;
                timer.Stop();
                foreach (CheckBox box in dialog.Controls.OfType<CheckBox>())
                    box.Checked = box.Text == "M2";
                ((Button)dialog.Controls.Find("OkButtonClick", false).Single()).PerformClick();
            };
            timer.Start();
            using (var m1 = new Tpc5FileDataSource(source, 0, 0))
            using (var m2 = new Tpc5FileDataSource(source, 0, 1))
            {
                Assert.True(ExportFunctions.Save(Path.Combine(dir, "mk.asd"), new[] { "Conversion", "Marker" }, null, new List<WaveformDataSource> { m1, m2 }, null, null, null));
            }
            timer.Dispose();

            string[] lines = File.ReadAllLines(Directory.GetFiles(dir).Single());
            // the header columns line up with the data: time, then bit 0 and bit 1 of M2
            Assert.Equal("Channel\tM2\tM2\t", lines[6]);
            Assert.Equal("0.003\t1\t1", lines[14]);
        });

        [Fact]
        public void RecorderInputsOfAChannelSpecAreExportedWithTheirHardwareNames()
        {
            var system = new TransPCSystem();
            TpcSystemHolder.TheTpcSystem = system;
            string dir = TestPaths.NewTempDirectory();
            double[] recorded;
            try
            {
                system.Urls.Add("127.0.0.1:10050");
                foreach (Board board in system.Devices[0].Boards)
                {
                    board.TimeBaseSettings.TimeBaseMode = TimeBaseMode.Blocks;
                    board.TimeBaseSettings.SamplingFrequency = 1e6;
                    board.TimeBaseSettings.BlkBlockLength = 1000;
                }
                system.Devices[0].Boards['A'].Inputs[1].Name = "Force";
                var armed = new ManualResetEventSlim();
                system.RecordingStatusChanged += (s, e) =>
                {
                    if (system.GetRecordingStatusOfCluster(1).RecordingState == RecordingState.Armed)
                        armed.Set();
                };
                system.StartMeasurement();
                Assert.True(armed.Wait(5000));
                Assert.True(system.SoftwareTrigger());
                Assert.True(SpinWait.SpinUntil(() => !system.IsRecording(), 5000));

                // the formula editor's SaveFile with a channel spec: recorder 0, board A, inputs 2 and 3
                Assert.True(ExportFunctions.Save(Path.Combine(dir, "rec.asd"), "0A2-3", null, null, null));
                recorded = system.Devices[0].Boards['A'].Inputs[1].RecordedBlocks.Single().GetData(DataType.Scaled);
            }
            finally
            {
                system.Dispose();
                TpcSystemHolder.TheTpcSystem = null;
            }
            // inputs of one board share the file, named by the first; an unnamed input by board and input
            string[] lines = File.ReadAllLines(Path.Combine(dir, "rec_Force_001.asd"));
            Assert.Equal(new[] { "TriggerSample\t200", "Samplerate\t1000000 Hz", "Blocklength\t1000" }, lines.Skip(2).Take(3));
            Assert.Equal("Channel\tForce\tA3\t", lines[6]);
            var rows = lines.Skip(11).Select(l => l.Split('\t').Select(v => double.Parse(v, CultureInfo.InvariantCulture)).ToArray()).ToArray();
            Assert.Equal(Enumerable.Range(0, 1000).Select(k => (k - 200) / 1e6), rows.Select(r => r[0]), new Tolerance(1e-12));
            Assert.Equal(recorded, rows.Select(r => r[1]), new Tolerance(1e-9));
        }

        /// <summary>What the program hands the export dialog: the formats of bin/ and the settings kept per format.</summary>
        class ExportElements : IExternalExportElements
        {
            readonly Dictionary<string, Dictionary<string, string>> _settings = new Dictionary<string, Dictionary<string, string>>();
            public string LastFileExportType { get; set; }
            public IList<IFileExport> FileExportFormats => Solrilor.FileExport.UserInterface.FileExportFormats.List;
            public Dictionary<string, string> GetFileExportSettings(string key) =>
                _settings.TryGetValue(key, out var dict) ? dict : (_settings[key] = new Dictionary<string, string>());
        }

        [Fact]
        public void ExportDialogListsTheFormatsCountsTheRangeAndItsChoiceIsExported() => OnUiThread(() =>
        {
            string source = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            string dir = TestPaths.NewTempDirectory();
            var elements = new ExportElements();
            elements.GetFileExportSettings("ascii")["Directory"] = dir;
            elements.GetFileExportSettings("ascii")["FilenamePrefix"] = "dlg";
            string[] formats = null;
            string titleBetweenCursors = null, titleEverything = null;
            IFileExport fileExport;
            IList<object> selection;
            using (var form = new Form { Width = 800, Height = 500 })
            {
                // the file viewer's display of the file, cursors at 10 and 50 ms
                var display = new WaveformDisplay(WaveformDisplay.WfmSlaveMode.Normal, new DefaultExternDisplayElements()) { Dock = DockStyle.Fill };
                form.Controls.Add(display);
                form.Show();
                display.AddFile(source);
                display.MainDrawingBase.ShowCursors = true;
                display.SetCursorA(0.01);
                display.SetCursorB(0.05);

                using (var dlg = new FormFileExport())
                {
                    dlg.ExternalExportElements = elements;
                    dlg.WaveformDisplay = display;
                    dlg.EnableCursors = true;
                    dlg.SaveType = FileSaveType.BetweenCursors;
                    dlg.SelectedFileFormatExtension = "ascii";
                    dlg.ClearItems();
                    var defs = display.MainDrawingBase.GetWaveforms().Cast<TpcFileWaveform>().Select(w => w.GetFileDef()).ToList();
                    foreach (var def in defs)
                        dlg.AddFileItem(def, def.DataSource.HasRawData());
                    dlg.FinishAddingItems();
                    dlg.Preselect(new List<object> { defs.Single(d => d.ChannelIndex == 1) });

                    int ticks = 0;
                    var timer = new System.Windows.Forms.Timer { Interval = 300 };
                    timer.Tick += (s, e) =>
                    {
                        // The dialog counts the samples on a timer of its own: each step waits for its count (at most 15 s).
                        if ((!dlg.Text.EndsWith("Samples)") || dlg.Text == titleBetweenCursors) && ++ticks < 50)
                            return;
                        ticks = 0;
                        if (titleBetweenCursors == null)
                        {
                            formats = ((ComboBox)dlg.Controls.Find("comboBoxFileFormat", true).Single()).Items.Cast<object>().Select(i => i.ToString()).ToArray();
                            titleBetweenCursors = dlg.Text;
                            ((RadioButton)dlg.Controls.Find("radioButtonEverything", true).Single()).Checked = true;
                            return;
                        }
                        timer.Stop();
                        titleEverything = dlg.Text;
                        ((Button)dlg.Controls.Find("buttonOK", true).Single()).PerformClick();
                    };
                    timer.Start();
                    Assert.Equal(DialogResult.OK, dlg.ShowDialog(form));
                    timer.Dispose();
                    Assert.Equal(FileSaveType.Everything, dlg.SaveType);
                    fileExport = dlg.FileExport;
                    selection = dlg.GetSelectedItems();
                }
            }
            Assert.Equal(new[] { "AWT", "Ascii File (*.asd)", "DIAdem (TDM)" }, formats.OrderBy(f => f, StringComparer.Ordinal));
            // B1: 3 blocks of 200 samples at 2 kHz; between the cursors lie samples 20..100 of block 0
            // (the others start 0.5 and 1 s later)
            Assert.Equal("Export (81 Samples)", titleBetweenCursors);
            Assert.Equal("Export (600 Samples)", titleEverything);
            Assert.Equal("Ascii File (*.asd)", elements.LastFileExportType);

            // the viewer exports the choice as a job of the selected channels
            using (var job = new FileExportingJob())
            {
                job.Initialize(selection, double.NegativeInfinity, double.PositiveInfinity, DataReductionType.None, 1);
                FileExportingJob.DoSave(null, fileExport, job);
            }
            Assert.Equal(new[] { "dlg_B1_001.asd", "dlg_B1_002.asd", "dlg_B1_003.asd" }, Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal));
        });
    }
}
