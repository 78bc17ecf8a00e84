using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.HdfFiles.FileTypes;
using Solrilor.HdfFiles.Viewer;
using Xunit;

namespace Solrilor.Tests
{
    public class HdfFilesTests
    {
        static readonly DateTime Start = new DateTime(2024, 3, 1, 12, 30, 15, DateTimeKind.Local);

        /// <summary>
        /// Writes a raw channel (12-bit analog, 2 marker bits) and a float channel in volts, three
        /// blocks each, through the manager, the way the importers and savers write.
        /// </summary>
        internal static string WriteTwoChannelFile(string dir)
        {
            string path = Path.Combine(dir, "two.tpc5");
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(path, false))
            {
                handle.Tpc5File.AppendMeasurement();
                IMeasurement measurement = handle.Tpc5File.Measurements[0];
                IChannel raw = measurement.AppendRawChannel(0x0FFF, 0x3000);
                raw.Name = "A1";
                raw.BinToVoltFactor = 0.01;
                raw.BinToVoltConstant = -20.48;
                raw.VoltToPhysicalFactor = 2;
                raw.VoltToPhysicalConstant = 1;
                raw.PhysicalUnit = "bar";
                IChannel volts = measurement.AppendChannel();
                volts.Name = "B1";
                volts.PhysicalUnit = "V";
                for (int b = 0; b < 3; b++)
                {
                    IBlock rawBlock = raw.AppendBlock();
                    rawBlock.SampleRateHertz = 1e6;
                    rawBlock.StartTime = Start;
                    rawBlock.TriggerSample = 100 + b;
                    rawBlock.TriggerTimeSeconds = b * 0.5;
                    rawBlock.AppendRawData(Enumerable.Range(0, 300 + b).Select(i => (i * 7 + b) % 4096 | (i % 2 == 0 ? 0x1000 : 0)).ToArray(), 0, 300 + b);
                    IBlock voltBlock = volts.AppendBlock();
                    voltBlock.SampleRateHertz = 2e3;
                    voltBlock.TriggerTimeSeconds = b * 0.5;
                    voltBlock.AppendData(Enumerable.Range(0, 200).Select(i => Math.Sin(i * 0.1) + b).ToArray(), 0, 200);
                }
            }
            return path;
        }

        [Fact]
        public void Tpc5FileWrittenThroughTheManagerReadsBack()
        {
            string written = null;
            EventHandler<Tpc5FileWrittenEvent> onWritten = (s, e) => written = e.Filename;
            Tpc5FileManager.FileWritten += onWritten;
            string path;
            try
            {
                path = WriteTwoChannelFile(TestPaths.NewTempDirectory());
            }
            finally
            {
                Tpc5FileManager.FileWritten -= onWritten;
            }
            Assert.Equal(path, written);

            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(path, false))
            {
                Assert.True(handle.IsOpen, handle.ErrorString);
                ITpc5File file = handle.Tpc5File;
                Assert.Equal("TransAsData", file.FileType);
                IMeasurement measurement = file.Measurements.Single();
                Assert.Equal(new[] { "A1", "B1" }, measurement.Channels.Select(c => c.Name));
                Assert.Equal("M1", ((Tpc5File)file).MeasurementsUnflattened[0].Name);

                IChannel raw = measurement.Channels[0];
                Assert.True(raw.HasRawData);
                Assert.Equal(0x0FFF, raw.AnalogMask);
                Assert.Equal(2, raw.NumberOfMarkerBits);
                Assert.Equal("bar", raw.PhysicalUnit);
                Assert.Equal(0.02, raw.BinToPhysicalFactor, 12);
                Assert.Equal(-40.96 + 1, raw.BinToPhysicalConstant, 12);
                Assert.Equal(3, raw.Blocks.Count);
                Assert.Equal(300 + 301 + 302, raw.TotalBlockLength);
                IBlock block2 = raw.Blocks[2];
                Assert.Equal(302, block2.BlockLength);
                Assert.Equal(102, block2.TriggerSample);
                Assert.Equal(1.0, block2.TriggerTimeSeconds);
                Assert.Equal(1e6, block2.SampleRateHertz);
                Assert.Equal(Start, block2.StartTime);
                int[] samples = block2.GetRawData(290, 12);
                Assert.Equal(Enumerable.Range(290, 12).Select(i => (i * 7 + 2) % 4096 | (i % 2 == 0 ? 0x1000 : 0)), samples);
                // volts leave the marker bits out
                Assert.Equal(((290 * 7 + 2) % 4096) * 0.01 - 20.48, block2.GetData(290, 1, DataType_File.Volt)[0], 9);
                Assert.Equal((((290 * 7 + 2) % 4096) * 0.01 - 20.48) * 2 + 1, block2.GetData(290, 1, DataType_File.PhysicalUnit)[0], 9);
                // min/max of 128-sample runs come from the reduced level written beside the data
                int[,] minMax = block2.GetMinMaxRawData(128, 128, 1);
                var run = Enumerable.Range(128, 128).Select(i => (i * 7 + 2) % 4096 | (i % 2 == 0 ? 0x1000 : 0)).ToArray();
                Assert.Equal(run.Min(v => v & 0x0FFF), minMax[0, 0] & 0x0FFF);
                Assert.Equal(run.Max(v => v & 0x0FFF), minMax[0, 1] & 0x0FFF);

                IChannel volts = measurement.Channels[1];
                Assert.False(volts.HasRawData);
                Assert.Equal(3, volts.Blocks.Count);
                var data = new double[5];
                volts.Blocks[1].GetData(10, data, 0, 5);
                Assert.Equal(Enumerable.Range(10, 5).Select(i => Math.Sin(i * 0.1) + 1), data, new Tolerance(1e-6));
                Assert.Equal(0.5, volts.Blocks[1].TriggerTimeSeconds);
            }
        }

        [Fact]
        public void RecordingLogIsStoredInTheFileAndAppended()
        {
            string path = WriteTwoChannelFile(TestPaths.NewTempDirectory());
            var data = new Tpc5FileAccompanyingData();
            var log = new RecordingLog();
            log.RecordingLogEntries.Add(new RecordingLogEntry(Start, "trigger armed"));
            log.RecordingLogAttributes.Add(new RecordingLogAttribute { Name = "Operator", Text = "Jo" });
            data.RecordingLog.Measurements.Add(log);
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForReadWrite(path, false))
                data.SaveToTpc5File(handle.Tpc5File);

            // append: read the log, add an entry, store it again
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForReadWrite(path, false))
            {
                var loaded = Tpc5FileAccompanyingData.LoadFromTpc5File(handle.Tpc5File);
                loaded.RecordingLog.Measurements[0].RecordingLogEntries.Add(new RecordingLogEntry(Start.AddSeconds(2), "second\nline"));
                loaded.SaveToTpc5File(handle.Tpc5File);
            }

            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(path, false))
            {
                var read = Tpc5FileAccompanyingData.LoadFromTpc5File(handle.Tpc5File).RecordingLog.Measurements.Single();
                Assert.Equal(new[] { "trigger armed", "second\nline" }, read.RecordingLogEntries.Select(e => e.Text));
                Assert.Equal(Start.AddSeconds(2), read.RecordingLogEntries[1].Time);
                Assert.Equal("Operator=Jo", string.Join(";", read.RecordingLogAttributes.Select(a => a.Name + "=" + a.Text)));
                // the channels are untouched by the settings written beside them
                Assert.Equal(3, handle.Tpc5File.Measurements[0].Channels[0].Blocks.Count);
            }
        }

        [Fact]
        public void SaverWritesItsSourcesIntoANewFile()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "saved.tpc5");
            var logData = new Tpc5FileAccompanyingData();
            logData.RecordingLog.Measurements.Add(new RecordingLog());
            logData.RecordingLog.Measurements[0].RecordingLogEntries.Add(new RecordingLogEntry(Start, "saved"));
            var job = new DataSourceJob(logData);
            job.AddBlockSaveJob(new BlockSaveJob(0, 0, 99));
            var sources = new HdfFileSaver.DataSourceCollection();
            sources.AddDataSourceJob(job);
            Assert.Equal(100, sources.TotalAmountOfSamples);
            Assert.Equal(1, sources.NrOfBlocks);

            new HdfFileSaver(path, sources, HdfFormatVersion.AutoDetect).Save(null);
            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(path, false))
                Assert.Equal("saved", Tpc5FileAccompanyingData.LoadFromTpc5File(handle.Tpc5File).RecordingLog.Measurements[0].RecordingLogEntries.Single().Text);
        }

        [Fact]
        public void SpectrumAndPageFilesOpenByTheirExtension()
        {
            string dir = TestPaths.NewTempDirectory();
            string tps5 = Path.Combine(dir, "spectrum.tps5");
            string tdp = Path.Combine(dir, "page.tdp");
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(tps5, false))
            {
                handle.Tpc5File.AppendMeasurement();
                IChannel channel = handle.Tpc5File.Measurements[0].AppendChannel();
                channel.Name = "FFT";
                IBlock amplitude = channel.AppendBlock(new BlockCreationInformation { UseDouble = true });
                amplitude.SampleRateHertz = 0.25;
                amplitude.AppendData(new[] { 1.0, 0.5, 0.25 }, 0, 3);
            }
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(tdp, false))
            {
                handle.Tpc5File.AppendMeasurement();
                Assert.True(handle.Tpc5File.Measurements[0].SetSettings("DisplayPage", "<Page Name=\"P1\"/>"));
            }

            using (Tpc5FileReadHandle spectrum = Tpc5FileManager.OpenFileForRead(tps5, false))
            using (Tpc5FileReadHandle page = Tpc5FileManager.OpenFileForRead(tdp, false))
            {
                Assert.IsType<Tps5File>(spectrum.Tpc5File);
                Assert.Equal("TransAsSpectrumData", spectrum.Tpc5File.FileType);
                IBlock block = spectrum.Tpc5File.Measurements[0].Channels.Single().Blocks.Single();
                Assert.Equal(new[] { 1.0, 0.5, 0.25 }, block.GetData(0, 3, DataType_File.Volt));
                Assert.Equal(0.25, block.SampleRateHertz);

                Assert.IsType<Tdp5File>(page.Tpc5File);
                Assert.Equal("<Page Name=\"P1\"/>", page.Tpc5File.Measurements[0].GetSettings("DisplayPage"));
            }
        }

        [Fact]
        public void MissingForeignOrWrongTypeFileGivesAnErrorOnTheHandle()
        {
            string dir = TestPaths.NewTempDirectory();
            using (var missing = Tpc5FileManager.OpenFileForRead(Path.Combine(dir, "none.tpc5"), false))
            {
                Assert.False(missing.IsOpen);
                Assert.Equal("The file does not exist.", missing.ErrorString);
            }

            string text = Path.Combine(dir, "text.tpc5");
            File.WriteAllText(text, "not an HDF5 file");
            using (var foreign = Tpc5FileManager.OpenFileForRead(text, false))
            {
                Assert.False(foreign.IsOpen);
                Assert.False(string.IsNullOrEmpty(foreign.ErrorString));
            }

            using (var other = Tpc5FileManager.OpenFileForRead(Path.Combine(dir, "data.csv"), false))
                Assert.Equal("The file format is not recognized.", other.ErrorString);

            // a data file renamed to a page file is refused by its type attribute
            string page = Path.Combine(dir, "wrong.tdp");
            File.Copy(WriteTwoChannelFile(dir), page);
            using (var wrongType = Tpc5FileManager.OpenFileForRead(page, false))
                Assert.Equal("The file is not a TransASPageFile file.", wrongType.ErrorString);

            Assert.Throws<IOException>(() => new Tpc5FileInfo(Path.Combine(dir, "none.tpc5")));
        }

        [Fact]
        public void ReadersOfAFileSeeItRewrittenWhenTheWriterIsReleased()
        {
            string path = WriteTwoChannelFile(TestPaths.NewTempDirectory());
            using (Tpc5FileReadHandle reader = Tpc5FileManager.OpenFileForRead(path, false))
            {
                int changes = 0;
                reader.StatusChanged += (s, e) => changes++;
                Assert.Equal(2, reader.Tpc5File.Measurements[0].Channels.Count);
                using (Tpc5FileWriteHandle writer = Tpc5FileManager.OpenFileForReadWrite(path, false))
                {
                    // the reader is closed while the file is written
                    Assert.False(reader.IsOpen);
                    writer.Tpc5File.Measurements[0].AppendChannel().Name = "C1";
                    Assert.Throws<InvalidOperationException>(() => Tpc5FileManager.OpenFileForWrite(path, false));
                }
                Assert.Equal(2, changes);
                Assert.Equal(new[] { "A1", "B1", "C1" }, reader.Tpc5File.Measurements[0].Channels.Select(c => c.Name));
                using (var info = new Tpc5FileInfo(path))
                    Assert.Equal(3, info.NrOfChannels);
            }
        }

        [Fact]
        public void AsynchronousOpenTellsTheHandleWhenTheFileIsLoaded()
        {
            string path = WriteTwoChannelFile(TestPaths.NewTempDirectory());
            var loaded = new System.Threading.ManualResetEventSlim();
            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(path, true, (s, e) => loaded.Set(), false))
            {
                Assert.True(loaded.Wait(20000));
                Assert.Equal("", handle.ErrorString);
                Assert.Equal(2, handle.Tpc5File.Measurements[0].Channels.Count);
            }

            // Released by its only reader before the open has finished, the file is closed and not kept as read file.
            lock (Tpc5FileManager.LockObject)
                Tpc5FileManager.OpenFileForRead(path, true, null, false).Dispose();
            Assert.True(SpinWait.SpinUntil(() => !Tpc5FileManager.IsOpeningFile(path), 20000));
            Assert.False(Tpc5FileManager.IsReadHandleValid(path));
        }

        [Fact]
        public void InMemoryFilesAreHandedToTheirReaders()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "memory.tpc5");
            // a reader that waits for a recording kept in memory under this name
            using (Tpc5FileReadHandle reader = Tpc5FileManager.OpenFileForRead(path, true))
            {
                Assert.Empty(reader.Tpc5File.Measurements[0].Channels);
                using (Tpc5FileWriteHandle writer = Tpc5FileManager.OpenFileForReadWrite(path, true, true))
                {
                    writer.Tpc5File.AppendMeasurement();
                    writer.Tpc5File.Measurements[0].AppendChannel().AppendBlock().AppendData(new[] { 1.5, 2.5 }, 0, 2);
                }
                Assert.Equal(new[] { 1.5, 2.5 }, reader.Tpc5File.Measurements[0].Channels[0].Blocks[0].GetData(0, 2, DataType_File.Volt));
            }

            // a formula result kept in memory becomes the read handle of its name
            Tpc5FileWriteHandle result = Tpc5FileManager.OpenFileForWrite(path, true);
            result.Tpc5File.AppendMeasurement();
            result.Tpc5File.Measurements[0].AppendChannel().AppendBlock().AppendData(new[] { 3.5 }, 0, 1);
            Tpc5FileManager.TransformToReadHandle(path, result, true, false);
            Assert.False(File.Exists(path));
            Assert.True(Tpc5FileManager.IsMemoryFile(path));
            using (Tpc5FileReadHandle reader = Tpc5FileManager.OpenFileForRead(path, false))
                Assert.Equal(new[] { 3.5 }, reader.Tpc5File.Measurements[0].Channels[0].Blocks[0].GetData(0, 1, DataType_File.Volt));
            Tpc5FileManager.RemoveMemoryFiles(null);
            Assert.False(Tpc5FileManager.IsMemoryFile(path));
        }

        [Fact]
        public void ViewerStartShowsTheTreeOfATpc5File()
        {
            string path = WriteTwoChannelFile(TestPaths.NewTempDirectory());
            // As `HdfViewer two.tpc5` starts it.
            MethodInfo main = Assembly.LoadFrom(Path.Combine(TestPaths.BinDirectory, "HdfViewer.exe"))
                .GetType("Solrilor.HdfFiles.Viewer.Program").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            var thread = new Thread(() => main.Invoke(null, new object[] { new[] { path } }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            HdfViewer viewer = null;
            for (int i = 0; i < 100 && viewer == null; i++)
            {
                Thread.Sleep(100);
                viewer = Application.OpenForms.OfType<HdfViewer>().FirstOrDefault(f => f.Visible);
            }
            Assert.NotNull(viewer);
            object[] shown = (object[])viewer.Invoke(() =>
            {
                var split = (SplitContainer)viewer.Controls[0];
                var tree = (ListView)split.Panel1.Controls[0];
                return new object[] { viewer.Text, Enumerable.Range(0, tree.VirtualListSize).Select(i => tree.Items[i].Text).ToArray(),
                    ((PropertyGrid)split.Panel2.Controls[0]).SelectedObject };
            });
            viewer.Invoke(viewer.Close);
            Assert.True(thread.Join(10000));
            Assert.Equal("HDF Viewer - " + path, shown[0]);
            // file, its measurement and the measurement's channels are expanded
            Assert.Equal(new[] { "two.tpc5", "M1", "A1", "B1" }, shown[1]);
            Assert.IsType<Tpc5File>(shown[2]);
        }

        class Tolerance : System.Collections.Generic.IEqualityComparer<double>
        {
            readonly double _epsilon;
            public Tolerance(double epsilon) { _epsilon = epsilon; }
            public bool Equals(double x, double y) { return Math.Abs(x - y) <= _epsilon; }
            public int GetHashCode(double obj) { return 0; }
        }
    }
}
