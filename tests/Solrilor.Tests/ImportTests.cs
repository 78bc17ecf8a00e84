using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BdFileAPI;
using NAudio.Wave;
using Solrilor.FileImport;
using Solrilor.FileImport.Ifc;
using Solrilor.FileImport.UserInterface;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.Krenz;
using Solrilor.NorlabexAwt;
using Solrilor.Segy;
using Solrilor.TpcFiles;
using Solrilor.Utils;
using Xunit;

namespace Solrilor.Tests
{
    public class ImportTests
    {
        static readonly DateTime Start = new DateTime(2024, 3, 1, 12, 30, 15);

        /// <summary>
        /// Converts the file as the formula editor does (plug-in by extension, tpc5 next to the
        /// file) and hands the measurement of the tpc5 to check.
        /// </summary>
        static void ImportAndCheck(string path, Action<IMeasurement> check)
        {
            Assert.True(ImportFunctions.HasFileImport(Path.GetExtension(path), out IFileImport import));
            Assert.True(ImportFunctions.ImportToTpc5(import, path), import.ErrorMessage);
            Assert.True(import.AllFilesImported);
            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(Path.ChangeExtension(path, "tpc5"), false))
            {
                Assert.True(handle.IsOpen, handle.ErrorString);
                check(handle.Tpc5File.Measurements.Single());
            }
        }

        static double[] Values(IChannel channel, int block = 0) =>
            channel.Blocks[block].GetData(0, (int)channel.Blocks[block].BlockLength, DataType_File.PhysicalUnit);

        [Fact]
        public void TpcFileIsImported()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "run.tpc");
            using (var writer = new TpcFileWriter(path, 2))
            {
                for (int trace = 0; trace < 2; trace++)
                {
                    writer.SetChannelInfo(trace, trace + 1, trace == 0 ? "Pressure" : "Force");
                    writer.SetTimeBase(trace, 1e3, 1);
                    writer.SetYScaling(trace, 0.001, -10, trace == 0 ? "bar" : "N");
                    writer.SetResolution(trace, 16);
                    writer.SetEorTime(trace, Start);
                }
                writer.AppendSamples(0, new[] { -10.0, 0.0, 5.5, 1.25 });
                writer.AppendSamples(1, new[] { 1.0, 2.0, 3.0, 4.0 });
            }

            ImportAndCheck(path, m =>
            {
                Assert.Equal(new[] { "Pressure", "Force" }, m.Channels.Select(c => c.Name));
                Assert.Equal("bar", m.Channels[0].PhysicalUnit);
                // The TransAS2 file holds 16-bit codes of 1 mV.
                Assert.Equal(new[] { -10.0, 0.0, 5.5, 1.25 }, Values(m.Channels[0]), new ToleranceComparer(0.0011));
                Assert.Equal(new[] { 1.0, 2.0, 3.0, 4.0 }, Values(m.Channels[1]), new ToleranceComparer(0.0011));
                Assert.Equal(1e3, m.Channels[1].Blocks[0].SampleRateHertz, 6);
                Assert.Equal(1, m.Channels[1].Blocks[0].TriggerSample);
                Assert.Equal(-10, m.Channels[0].RangeMin, 2);
                Assert.Equal(5.5, m.Channels[0].RangeMax, 2);
            });
        }

        [Fact]
        public void SegyFileWithEbcdicHeaderIsImported()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "shot.sgy");
            var big = Endianness.BigEndian;
            var text = new TextualHeader();
            text[34].Text = "SAMPLE RATE HERTZ: 2500";
            text[36].Text = "TRIGGER SAMPLE: 2";
            var binary = new BinaryHeaderEndianness(new BinaryHeader(), big)
            {
                NrOfTracesPerEnsemble = 2, NrOfSamplesPerTrace = 5, SampleIntervalUS = 500, DataSampleFormat = 5,
            };
            var traces = Enumerable.Range(0, 2).Select(t => new TraceHeaderEndianness(new TraceHeader(), big, false,
                (count, order) => Enumerable.Range(0, count).SelectMany(i => DataTypeHelper.ConvertToOrdering((float)(t * 10 + i * 0.5), order)).ToArray())
            {
                NrOfSamplesInTrace = 5, SampleIntervalUs = 500, YearDataRecorded = 2024, DayOfYear = 61, HourOfDay = 12, MinuteOfHour = 30, SecondsOfMinute = 15,
            }).ToList();
            new WriteSegy().Write(path, text, null, 2, binary, traces);

            Assert.True(ImportFunctions.HasFileImport(".sgy", out IFileImport import));
            import.SetSettings(new Dictionary<string, string> { { "Endianness", "Big" } });
            ImportAndCheck(path, m =>
            {
                Assert.Equal(new[] { "Ch0", "Ch1" }, m.Channels.Select(c => c.Name));
                Assert.Equal(new[] { 10.0, 10.5, 11.0, 11.5, 12.0 }, Values(m.Channels[1]));
                IBlock block = m.Channels[0].Blocks[0];
                Assert.Equal(2500, block.SampleRateHertz);
                Assert.Equal(2, block.TriggerSample);
                Assert.Equal(Start, block.StartTime);
            });
        }

        [Fact]
        public void AsciiFileIsImported()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "table.asd");
            File.WriteAllLines(path, new[]
            {
                "Starttime\t01.03.2024 12:30:15", "Triggertime\t12:30:15.5", "Samplerate\t1000 Hz", "Blocklength\t6", "TriggerSample\t2",
                "Channel\tPressure\tForce", "\t\t", "s\tbar\tN",
            }.Concat(Enumerable.Range(0, 6).Select(i => FormattableString.Invariant($"{i * 0.001:0.000}\t{i * 1.5:0.0}\t{-i}"))));

            ImportAndCheck(path, m =>
            {
                Assert.Equal(new[] { "Pressure", "Force" }, m.Channels.Select(c => c.Name));
                Assert.Equal(new[] { "bar", "N" }, m.Channels.Select(c => c.PhysicalUnit));
                Assert.Equal(new[] { 0, 1.5, 3, 4.5, 6, 7.5 }, Values(m.Channels[0]));
                Assert.Equal(new[] { 0.0, -1, -2, -3, -4, -5 }, Values(m.Channels[1]));
                IBlock block = m.Channels[1].Blocks[0];
                Assert.Equal(1000, block.SampleRateHertz);
                Assert.Equal(2, block.TriggerSample);
                Assert.Equal(0.5, block.TriggerTimeSeconds, 9);
                Assert.Equal(Start, block.StartTime);
            });
        }

        /// <summary>Writes a 16-bit PCM wave of frames frames; sample(frame, channel) gives the code.</summary>
        static string WriteWave(string path, int rate, int channels, Func<int, int, short> sample, int frames)
        {
            using (var writer = new WaveFileWriter(path, new WaveFormat(rate, 16, channels)))
            {
                short[] codes = Enumerable.Range(0, frames * channels).Select(k => sample(k / channels, k % channels)).ToArray();
                writer.WriteSamples(codes, 0, codes.Length);
            }
            return path;
        }

        [Fact]
        public void WaveFileIsImported()
        {
            string path = WriteWave(Path.Combine(TestPaths.NewTempDirectory(), "sound.wav"), 8000, 2, (i, c) => (short)((c == 0 ? i : -i) * 256), 100);
            // An earlier failed import of the same plug-in does not mark this one as failed.
            string foreign = Path.ChangeExtension(path, "x.wav");
            File.WriteAllText(foreign, "no wave");
            Assert.True(ImportFunctions.HasFileImport(".WAV", out IFileImport import));
            Assert.False(ImportFunctions.ImportToTpc5(import, foreign));

            ImportAndCheck(path, m =>
            {
                Assert.Equal(new[] { "Front_Left", "Front_Right" }, m.Channels.Select(c => c.Name));
                Assert.Equal(8000, m.Channels[0].Blocks[0].SampleRateHertz);
                Assert.Equal(Enumerable.Range(0, 100).Select(i => -i / 128.0), Values(m.Channels[1]));
            });
        }

        [Fact]
        public void Mp3FileIsImported()
        {
            string dir = TestPaths.NewTempDirectory();
            string wave = WriteWave(Path.Combine(dir, "tone.wav"), 44100, 1, (i, c) => (short)(16384 * Math.Sin(2 * Math.PI * 441 * i / 44100)), 22050);
            using (Process lame = Process.Start(new ProcessStartInfo("lame", $"--quiet -b 128 \"{wave}\" \"{Path.Combine(dir, "tone.mp3")}\"") { UseShellExecute = false }))
                lame.WaitForExit();

            ImportAndCheck(Path.Combine(dir, "tone.mp3"), m =>
            {
                IChannel channel = m.Channels.Single();
                Assert.Equal(44100, channel.Blocks[0].SampleRateHertz);
                double[] values = Values(channel);
                Assert.InRange(values.Length, 22050, 26000);
                Assert.InRange(values.Max(), 0.45, 0.55);
                // 441 Hz: 100 samples per period, so a quarter second holds about 220 rising zero crossings.
                int rising = Enumerable.Range(3000, 11025).Count(i => values[i - 1] < 0 && values[i] >= 0);
                Assert.InRange(rising, 108, 113);
            });
        }

        [Fact]
        public void KrenzMeasurementIsImported()
        {
            string basePath = Path.Combine(TestPaths.NewTempDirectory(), "measure");
            var channels = new[] { "Pressure", "Force" }.Select((name, n) =>
            {
                var channel = new KrenzChannel { Name = name, PhysicalUnit = "bar", BinToVoltFactor = 0.001, BinToVoltConstant = -32.768, VoltToPhysicalFactor = 2, VoltToPhysicalConstant = 0.5 };
                int next = 0;
                channel.Blocks.Add(new KrenzBlock
                {
                    StartTime = Start, BlockLength = 50, ReducedBlockLength = 50, ReducedSampleRateHertz = 10000, ReducedTriggerSample = 20,
                    GetNextDataRaw = count => Enumerable.Range(0, count).Select(_ => 32768 + (n + 1) * next++).ToArray(),
                });
                return channel;
            }).ToList();
            new KrenzFileWriter().Write(basePath, "header", channels, 0, 0, 50);

            ImportAndCheck(basePath + ".IXC", m =>
            {
                Assert.Equal(new[] { "Pressure", "Force" }, m.Channels.Select(c => c.Name));
                Assert.Equal(1, m.Channels[1].Blocks.Count);
                Assert.Equal(Enumerable.Range(0, 50).Select(i => Math.Round(2 * i * 0.001 * 2 + 0.5, 6)), Values(m.Channels[1]).Select(v => Math.Round(v, 6)));
                Assert.Equal(10000, m.Channels[0].Blocks[0].SampleRateHertz, 6);
                Assert.Equal(20, m.Channels[0].Blocks[0].TriggerSample);
            });
        }

        [Fact]
        public void KrenzMeasurementDownToRawZeroIsImportedOnACommaDecimalCulture()
        {
            string basePath = Path.Combine(TestPaths.NewTempDirectory(), "low");
            var channel = new KrenzChannel { Name = "Pressure", PhysicalUnit = "bar", BinToVoltFactor = 0.001, BinToVoltConstant = -32.768, VoltToPhysicalFactor = 2, VoltToPhysicalConstant = 0.5 };
            int next = 0;
            channel.Blocks.Add(new KrenzBlock
            {
                StartTime = Start, BlockLength = 10, ReducedBlockLength = 10, ReducedSampleRateHertz = 1000,
                GetNextDataRaw = count => Enumerable.Range(0, count).Select(_ => next++ * 1000).ToArray(),
            });
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                new KrenzFileWriter().Write(basePath, "header", new List<KrenzChannel> { channel }, 0, 0, 10);

                ImportAndCheck(basePath + ".IXC", m => Assert.Equal(Enumerable.Range(0, 10).Select(i => (i * 1000 * 0.001 - 32.768) * 2 + 0.5),
                    Values(m.Channels.Single()), new ToleranceComparer(1e-4)));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void AsciiFileOfAFewLinesIsImported()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "short.asd");
            File.WriteAllLines(path, new[]
            {
                "Starttime\t01.03.2024 12:30:15", "Samplerate\t1000 Hz", "Blocklength\t2", "Channel\tPressure", "\t", "s\tbar",
                "0.000\t1.5", "0.001\t2.5",
            });

            ImportAndCheck(path, m => Assert.Equal(new[] { 1.5, 2.5 }, Values(m.Channels.Single())));
        }

        [Fact]
        public void BdfRecordingIsImportedWithRawDataAndItsBlocks()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "rec.bdf");
            using (var writer = new FileWriter())
            {
                writer.InitFileWriter(0, Start, DayOfWeek.Monday /* any operation mode */, 1e5, 1, 10);
                writer.WriteInputHeader(0, 0, 0x3FFF, 0xC000, 10, 0, 2, 0, 0);
                writer.SetAttribute(0, "ChName", "Force", 0);
                writer.SetAttribute(0, "ChPhysUnit", "kN", 0);
                for (int b = 0; b < 2; b++)
                {
                    int streamer = writer.InitInputStreamer(0, 0, b, 0);
                    writer.WriteData(streamer, new short[] { 100, 8192, 200, (short)(300 + b) }, 4, 0);
                    writer.WriteEORInfo(b, b * 2000000000000L, 4, 0, 0, 0);
                }
                File.Move(writer.FilePath, path);
            }

            ImportAndCheck(path, m =>
            {
                IChannel channel = m.Channels.Single();
                Assert.Equal("Force", channel.Name);
                Assert.Equal("kN", channel.PhysicalUnit);
                Assert.True(channel.HasRawData);
                Assert.Equal(0x3FFF, channel.AnalogMask);
                Assert.Equal(2, channel.VoltToPhysicalFactor);
                Assert.Equal(new[] { 100, 8192, 200, 301 }, channel.Blocks[1].GetRawData(0, 4));
                Assert.Equal(2.0, channel.Blocks[1].TriggerTimeSeconds);
                Assert.Equal(1e5, channel.Blocks[0].SampleRateHertz);
            });
        }

        [Fact]
        public void AwtFileIsImported()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "ria.awt");
            int nextRaw = 0, nextScaled = 0;
            var raw = new AwtChannel
            {
                PhysicalUnit = "bar", BoardAddress = 'B', NrOfInputsPerBoard = 4, InputNumber = 1, AdcSpeed = 12, AnalogMask = 0x0FFF,
                BinToVoltFactor = 0.01, BinToVoltConstant = -20.48, VoltToPhysicalFactor = 2, VoltToPhysicalConstant = 1,
                Block = new AwtBlock
                {
                    HasRawData = true, BlockLength = 40, ReducedBlockLength = 40, ReducedSampleRateHertz = 1e6, ReducedTriggerSample = 10,
                    StartTime = Start, TriggerTimeSeconds = 0.25,
                    GetNextDataRaw = count => Enumerable.Range(0, count).Select(_ => 0x1000 | nextRaw++ * 100).ToArray(),
                },
            };
            Solrilor.NorlabexAwt.NextData sine = count => Enumerable.Range(0, count).Select(_ => Math.Sin(nextScaled++ * 0.1)).ToArray();
            DataHelper.GetRawDataInfos(16, 40, sine, out double factor, out double constant);
            nextScaled = 0;
            var scaled = new AwtChannel
            {
                PhysicalUnit = "V", BoardAddress = 'A', AdcSpeed = 16, AnalogMask = 0xFFFF, BinToVoltFactor = factor, BinToVoltConstant = constant, VoltToPhysicalFactor = 1,
                Block = new AwtBlock { BlockLength = 40, ReducedBlockLength = 40, ReducedSampleRateHertz = 1e6, StartTime = Start, GetNextData = sine },
            };
            var written = new List<int>();
            var write = new WriteAwt();
            write.SamplesWrittenEvent += (file, count) => written.Add(count);
            Assert.True(write.Write(path, 2, new List<AwtChannel> { raw, scaled }));
            Assert.Equal(new[] { 40, 40 }, written);

            ImportAndCheck(path, m =>
            {
                Assert.Equal(new[] { "Ch6", "Ch1" }, m.Channels.Select(c => c.Name));
                Assert.Equal(new[] { "bar", "V" }, m.Channels.Select(c => c.PhysicalUnit));
                Assert.Equal(Enumerable.Range(0, 40).Select(i => (i * 100 * 0.01 - 20.48) * 2 + 1), Values(m.Channels[0]), new ToleranceComparer(1e-5));
                Assert.Equal(Enumerable.Range(0, 40).Select(i => Math.Sin(i * 0.1)), Values(m.Channels[1]), new ToleranceComparer(2.0 / 65535));
                IBlock block = m.Channels[0].Blocks[0];
                Assert.Equal(1e6, block.SampleRateHertz, 3);
                Assert.Equal(10, block.TriggerSample);
                Assert.Equal(0.25, block.TriggerTimeSeconds, 9);
                Assert.Equal(Start, block.StartTime);
            });
        }

        class ToleranceComparer : IEqualityComparer<double>
        {
            readonly double _tolerance;
            public ToleranceComparer(double tolerance) { _tolerance = tolerance; }
            public bool Equals(double x, double y) => Math.Abs(x - y) <= _tolerance;
            public int GetHashCode(double obj) => 0;
        }

        [Theory]
        [InlineData(".awt", "Could not read ")]
        [InlineData(".wav", null)]
        [InlineData(".sgy", null)]
        [InlineData(".tpc", null)]
        [InlineData(".bdf", null)]
        public void FileOfAnotherFormatGivesThePluginsError(string extension, string message)
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "foreign" + extension);
            File.WriteAllText(path, "this is no measurement");
            Assert.True(ImportFunctions.HasFileImport(extension, out IFileImport import));

            Assert.False(ImportFunctions.ImportToTpc5(import, path));
            Assert.True(import.HasError);
            Assert.False(string.IsNullOrEmpty(import.ErrorMessage));
            if (message != null)
                Assert.Equal(message + path, import.ErrorMessage);
            Assert.False(File.Exists(Path.ChangeExtension(path, "tpc5")));
        }

        /// <summary>
        /// Runs the action on the test run's UI thread (see UiThread), so that worker events come
        /// back to it.
        /// </summary>
        static void OnUiThread(Action action) => UiThread.Run(action);

        [Fact]
        public void ImportDialogListsThePluginsAndTheProgressDialogRunsTheImport() => OnUiThread(() =>
        {
            string dir = TestPaths.NewTempDirectory();
            string wave = WriteWave(Path.Combine(dir, "in.wav"), 1000, 1, (i, c) => (short)(i * 512), 50);
            string[] formats = null;
            string[] files;
            IFileImport import;
            using (var dlg = new ImportDialog())
            {
                var timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    var combo = (ComboBox)dlg.Controls.Find("comboBoxFormat", true).Single();
                    formats = combo.Items.Cast<string>().ToArray();
                    combo.SelectedIndex = Array.IndexOf(formats, "Audio (*.wav)");
                    ((ListBox)dlg.Controls.Find("listBoxFiles", true).Single()).Items.Add(wave);
                    Assert.NotNull(dlg.Controls.Find("textBoxFilePrefix", true).Single());
                    dlg.FileImport.Directory = dir;
                    dlg.FileImport.FilenamePrefix = "converted";
                    ((Button)dlg.Controls.Find("buttonOK", true).Single()).PerformClick();
                };
                timer.Start();
                Assert.Equal(DialogResult.OK, dlg.ShowDialog());
                timer.Dispose();
                files = dlg.FilePaths;
                import = dlg.FileImport;
            }
            Assert.Equal(new[] { "AWT (*.awt)", "Ascii File (*.asd)", "Audio (*.mp3)", "Audio (*.wav)", "Binary Data File (*.bdf)", "Krenz (*.IXC)", "Segy (*.SGY)", "TransAS2 (*.tpc)" },
                formats.OrderBy(f => f, StringComparer.Ordinal));
            Assert.Equal(new[] { wave }, files);
            Assert.Equal(Path.Combine(dir, "converted.tpc5"), import.FilePath);

            bool success = false;
            IList<string> converted = null;
            var finished = new List<string>();
            using (var wrapper = new ImportWrapper(import))
            {
                wrapper.ImportFinished += (s, e) => finished.Add(e.Description.FilePath);
                new ImportProgressDialog().DoFileSave(null, files, import, (ok, paths) => { success = ok; converted = paths; });
            }
            Assert.True(success);
            Assert.Equal(new[] { import.FilePath }, converted);
            Assert.Equal(new[] { import.FilePath }, finished);
            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(import.FilePath, false))
                Assert.Equal(Enumerable.Range(0, 50).Select(i => i / 64.0), Values(handle.Tpc5File.Measurements[0].Channels.Single()));
        });
    }
}
