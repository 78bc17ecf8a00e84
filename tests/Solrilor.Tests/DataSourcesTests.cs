using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.DataSources;
using Solrilor.FFT;
using Solrilor.Graph.Drawing;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.Interfaces.Application;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Utils;
using Xunit;

namespace Solrilor.Tests
{
    public class DataSourcesTests
    {
        static int RawSample(int i, int b) => (i * 7 + b) % 4096 | (i % 2 == 0 ? 0x1000 : 0);

        [Fact]
        public void FileChannelDeliversBlocksSamplesAndMinMaxForARange()
        {
            string path = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            using (var source = new Tpc5FileDataSource(path, 0, 0, false, false))
            {
                Assert.True(source.IsValid, source.ErrorText);
                Assert.Equal("two.tpc5[0,0] (A1)", source.Name);
                Assert.Equal(3, source.NrOfBlocks);
                Assert.Equal(302, source.BlockLength(2));
                Assert.Equal(102, source.GetTimeMetaData(2).TriggerSample);
                Assert.Equal("bar", source.GetAmplitudeMetaData().PhysicalUnit);
                // physical values, the read clipped at the block end
                double[] data = source.GetData(2, 290, 20);
                Assert.Equal(12, data.Length);
                Assert.Equal(((RawSample(290, 2) & 0x0FFF) * 0.01 - 20.48) * 2 + 1, data[0], 9);

                var plain = new DataRequest(1, 10, 5);
                var envelope = new DataRequest(0, 0, 256, 2);
                int raised = 0;
                source.RequestedDataAvailable += (s, e) => raised++;
                source.SetRequests(new[] { plain, envelope });
                Assert.Equal(1, raised);
                Assert.Equal(Enumerable.Range(10, 5).Select(i => RawSample(i, 1)), plain.RawData);
                Assert.True(envelope.IsEnvelope);
                for (int pair = 0; pair < 2; pair++)
                {
                    var run = Enumerable.Range(pair * 128, 128).Select(i => RawSample(i, 0) & 0x0FFF).ToArray();
                    Assert.Equal(run.Min(), envelope.RawMinData[pair] & 0x0FFF);
                    Assert.Equal(run.Max(), envelope.RawMaxData[pair] & 0x0FFF);
                }

                // blocks 1 and 2 start at 0.5 s and 1.0 s (trigger at sample 101/102 of 1 MHz)
                source.GetBlockIndexes(TimeAxisType.None, 0.5, 0.9, out int first, out int last);
                Assert.Equal((1, 1), (first, last));
            }
        }
    
        /// <summary>
        /// Recorder stand-in 127.0.0.1:10010 as the program connects it (TpcSystemHolder); both boards
        /// record one scope block of 4096 samples per start.
        /// </summary>
        static TransPCSystem ConnectRecorder()
        {
            var system = new TransPCSystem();
            TpcSystemHolder.TheTpcSystem = system;
            system.Urls.Add("127.0.0.1:10010");
            foreach (Board board in system.Devices[0].Boards)
            {
                board.TimeBaseSettings.TimeBaseMode = TimeBaseMode.Scope;
                board.TimeBaseSettings.SamplingFrequency = 1e6;
                board.TimeBaseSettings.ScopeBlockLength = 4096;
                board.TimeBaseSettings.ScopeAutoTrigger = true;
                board.TimeBaseSettings.ScopeSingleShot = true;
            }
            return system;
        }

        [Fact]
        public void LiveInputDeliversEachRecordingAndAveragingMeansThem()
        {
            TransPCSystem system = ConnectRecorder();
            var averaged = new SemaphoreSlim(0);
            try
            {
                var avg = (TpcAveragingDataSource)TpcDataSourceManager.Instance.CreateOrGetDataSource(WaveformDataSourceType.YT, 0, 'A', 1, CalculationType.AveragingYT, new SynchronizationContext());
                var input = (TpcInputDataSource)avg.FirstLinkedDataSource;
                avg.MaxAveragingRuns = 2;
                avg.StartAveraging = true;
                avg.AverageCounterChanged += (s, e) => averaged.Release();
                var changed = new SemaphoreSlim(0);
                avg.DataChanged += (s, e) => changed.Release();

                var recordings = new List<double[]>();
                foreach (double rate in new[] { 1e6, 5e5 })
                {
                    system.Devices[0].Boards[0].TimeBaseSettings.SamplingFrequency = rate;
                    system.StartMeasurement();
                    // the new block is announced through the chain's DataChanged
                    Assert.True(changed.Wait(5000));
                    Board board = system.Devices[0].Boards[0];
                    for (int wait = 0; wait < 500 && board.RecordingStatus.RecordingState != RecordingState.Stopped; wait++)
                    {
                        Thread.Sleep(10);
                        system.UpdateStatusManually();
                    }
                    recordings.Add(input.GetData(0, 0, 4096));
                    avg.SetRequests(new[] { new DataRequest(0, 0, 4096) });
                    Assert.True(averaged.Wait(5000));
                }

                Assert.Equal(("0.A2", "A2", "V"), (input.Name, input.GetAmplitudeMetaData().Name, input.GetAmplitudeMetaData().PhysicalUnit));
                // input 2 carries 2 kHz at 1 V: sample 2 at 1 MHz is sample 1 at 500 kHz
                Assert.Equal(recordings[0][2], recordings[1][1], 9);
                Assert.Equal(1.0, recordings[0].Max(), 2);
                Assert.Equal(2, avg.AveragingCounter);
                double[] mean = avg.GetData(0, 0, 4096);
                for (int k = 0; k < 4096; k += 97)
                    Assert.Equal((recordings[0][k] + recordings[1][k]) / 2, mean[k], 9);
                avg.Dispose();
            }
            finally
            {
                TpcSystemHolder.TheTpcSystem = null;
                system.Dispose();
            }
        }

        /// <summary>
        /// One channel of 1000 volt samples at 10 kHz: 0.5 V offset and a 2 V sine of 1250 Hz.
        /// </summary>
        static string WriteSineFile(string dir)
        {
            string path = Path.Combine(dir, "sine.tpc5");
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(path, false))
            {
                handle.Tpc5File.AppendMeasurement();
                IChannel channel = handle.Tpc5File.Measurements[0].AppendChannel();
                channel.Name = "S";
                channel.PhysicalUnit = "V";
                IBlock block = channel.AppendBlock();
                block.SampleRateHertz = 1e4;
                block.AppendData(Enumerable.Range(0, 1000).Select(i => 0.5 + 2 * Math.Sin(2 * Math.PI * 1250 * i / 1e4)).ToArray(), 0, 1000);
            }
            return path;
        }

        static DataRequest SpectrumRequest(FFTAmplitudeScaling scale, TransAsFFTAxisMode mode) =>
            new DataRequest(0, 0, 1000) { UserData = new RequestFFTInfo(10, 1, 0, 0, 0, "S", "V", DateTime.Now, TFFTWeightingWindow.Rectangle, scale, mode) };

        [Fact]
        public void FftOfAFileChannelHasItsPeakWhereTheSignalHasIt()
        {
            using (var file = new Tpc5FileDataSource(WriteSineFile(TestPaths.NewTempDirectory()), 0, 0, false, false))
            {
                var fft = new TpcFFTDataSource(null, false) { CalculateImmediately = true };
                file.SetLinkedDataDrain(fft);
                int raised = 0;
                fft.RequestedDataAvailable += (s, e) => raised++;
                fft.SetRequests(new[] { SpectrumRequest(FFTAmplitudeScaling.Peak, TransAsFFTAxisMode.Lin) });

                Assert.Equal(1, raised);
                var amplitude = (TimeData)fft.CurrentCalculatedSpectrum.Amplitude[0];
                double[] y = amplitude.YData;
                int peak = Array.IndexOf(y, y.Skip(1).Max());
                Assert.Equal(1250.0, amplitude.XData[peak], 9);
                Assert.Equal(2.0, y[peak], 6);
                Assert.Equal(0.5, y[0], 6);
                Assert.Equal(501, fft.BlockLength(0));
                Assert.Equal(y, fft.GetData(0, 0, 501));
                Assert.Equal(2.0, fft.CurrentCalculatedSpectrum.MaxAmplitude, 6);
            }
        }
    
        [Fact]
        public void ComputedTraceSavedToTpc5ReadsBackAndMemoryPointsAnswerRequests()
        {
            double[] samples = Enumerable.Range(0, 50).Select(i => i * 0.5 - 3).ToArray();
            var computed = new TpcVirtualArrayDataSource("calc", new Waveform(new VirtualArray<double>(samples), new XAxis(-0.001, 1e-4, 10, "s", null), "bar"), false);
            Assert.Equal((1e4, 10L), (computed.GetTimeMetaData(0).SampleRateHertz, computed.GetTimeMetaData(0).TriggerSample));
            Assert.Equal(0.0, computed.GetTimeMetaData(0).TriggerTimeSeconds, 12);

            string path = Path.Combine(TestPaths.NewTempDirectory(), "calc.tpc5");
            var opened = new List<IDisposable>();
            HdfHelper.SaveFilesTPC5(new List<DataSourceJob> { HdfHelper.PrepareDataSourceJob(computed, opened) }, path, null, false, HdfFormatVersion.SingleDataset, null, null, null);
            using (var file = new Tpc5FileDataSource(path, 0, 0, false, false))
            {
                Assert.Equal(("calc", "bar", "None"), (file.ChannelName, file.GetAmplitudeMetaData().PhysicalUnit, file.Channel.ChannelType));
                Assert.Equal(samples, file.GetData(0, 0, 50));
                Assert.Equal(1e4, file.GetTimeMetaData(0).SampleRateHertz);
            }

            var points = new MemoryPointDataSource("pts") { Unit = "V" };
            foreach (var point in new[] { new System.Windows.Point(0, 1), new System.Windows.Point(0.5, 2), new System.Windows.Point(1.5, 4) })
                points.MemorySource.Add(point);
            using (var memory = new TpcPointDataSource(points))
            {
                Assert.NotNull(TpcDataSourceManager.Instance.GetMemorySource("pts", CalculationType.None));
                // A clone (as an XY trace takes its x source) disposed leaves the points to the source it was cloned from.
                memory.Clone().Dispose();
                var request = new DataRequest(0, 1, 2);
                memory.SetRequests(new[] { request });
                Assert.Equal(new[] { 0.5, 1.5 }, request.PointData.Select(p => p.X));
                Assert.Equal(2.0, points.SampleRate);
            }
        }

        [Fact]
        public void ReferencesHoldChannelsAndReportTheirChanges()
        {
            var changes = new List<RefChangeType>();
            EventHandler<ReferenceEventArgs> onChange = (s, e) => changes.Add(e.ChangeType);
            ReferenceManager.Instance.ReferenceChanged += onChange;
            try
            {
                IReferenceObject reference = ReferenceManager.Instance.GetOrCreateReference("dsref");
                Assert.Same(reference, ReferenceManager.Instance.FindReference("DSREF"));
                reference.Data = new List<string> { "0A1", "0A2" };
                reference.Data = new List<string> { "0A1", "0A2" };
                Assert.Equal(2, reference.Children.Length);
                Assert.Equal("dsref.1", reference.Children[1].ToString());
                reference.SuspendEvents();
                reference.Name = "dsref2";
                reference.ResumeEvents();
                ReferenceManager.Instance.RemoveReference(reference);
                Assert.Equal(new[] { RefChangeType.Added, RefChangeType.DataChanged, RefChangeType.Removed }, changes.ToArray());
                Assert.Null(ReferenceManager.Instance.FindReference("dsref2"));
            }
            finally
            {
                ReferenceManager.Instance.ReferenceChanged -= onChange;
            }
        }

        [Fact]
        public void ChannelSelectionParsesInputsBlocksReductionsAndRejectsBadParts()
        {
            JobDescr job = JobDescr.FromString("0A1-3[2-4:Avg10], @1b2[5], %0A4", false);
            Assert.True(job.Success);
            Assert.Equal(new[] { "0A0None", "0A1None", "0A2None", "1B1AveragingYT", "0A3AveragingFFT" },
                job.Inputs.Select(i => "" + i.DevIx + i.Board + i.InputIx + CalculationHelper.GetName(i.MathType)));
            InputDesignation second = job.Inputs.First(i => i.InputIx == 1 && i.DevIx == 0);
            RedInfo inRange = job.CheckBlock(second, 4);
            Assert.Equal((DataReductionType.Average, 10), (inRange.DataReductionType, inRange.DataReductionFactor));
            Assert.Same(RedInfo.dontSave, job.CheckBlock(second, 5));
            Assert.Equal(1, job.CheckBlock(job.Inputs.Last(), 7).DataReductionFactor);
            Assert.Equal(CalculationType.AvrgFFTListener, JobDescr.FromString("@0A1", true).Inputs.Single().MathType);

            Assert.False(JobDescr.FromString("0A9", false).Success);
            Assert.False(JobDescr.FromString("0A1,", false).Success);
            Assert.False(JobDescr.FromString("0A1[3:Skip]", false).Success);
        }

        [Fact]
        public void SavedDisplaySettingsComeBackFromXml()
        {
            var description = new WaveformDescription(0, 'B', 2, WaveformType.FFT, System.Drawing.Color.FromArgb(128, 10, 20, 30));
            description.MathType = CalculationType.AveragingFFT;
            description.PlotLabels.Add(new PlotLabelDescription { Text = "peak", BackColor = System.Drawing.Color.Transparent });
            string xml = ObjectHelper.SerializeObjectUTF8(description);
            Assert.Contains("<MathType>AveragingFFT</MathType>", xml);

            var back = (WaveformDescription)new System.Xml.Serialization.XmlSerializer(typeof(WaveformDescription)).Deserialize(new StringReader(xml.Substring(xml.IndexOf('<'))));
            Assert.True(back.Equals(description));
            Assert.Equal(System.Drawing.Color.FromArgb(128, 10, 20, 30).ToArgb(), ((System.Drawing.Color)back.Color).ToArgb());
            Assert.Equal(System.Drawing.Color.Transparent, (System.Drawing.Color)back.PlotLabels[0].BackColor);
            Assert.Equal(('B', "B3 (0.B3)"), (back.BoardAddr, ChannelNameOf(back)));
        }

        static string ChannelNameOf(WaveformDescription d)
        {
            d.SetChannelName();
            return d.ChannelName;
        }
    
        [Fact]
        public void SpectrumInDbSavesAsPeakAndComesBackFromTheSpectrumFile()
        {
            double[] values = { 10, 100 };
            TpcFFTDataSource.Calculate_dB(values, FFTAmplitudeScaling.Peak, TransAsFFTAxisMode.dBUnit);
            Assert.Equal(new[] { 20.0, 40.0 }, values);
            TpcFFTDataSource.Inverse_dB(values, FFTAmplitudeScaling.Peak, TransAsFFTAxisMode.dBUnit);
            TpcFFTDataSource.Calculate_dB(values, FFTAmplitudeScaling.Power, TransAsFFTAxisMode.dBUnit);
            Assert.Equal(new[] { 10.0, 20.0 }, values.Select(v => Math.Round(v, 9)));
            TpcFFTDataSource.Calculate_dB(values, FFTAmplitudeScaling.Peak, TransAsFFTAxisMode.Lin);
            Assert.Equal(new[] { 10.0, 20.0 }, values.Select(v => Math.Round(v, 9)));
            Assert.Equal(new[] { 20, 21 }, TpcFFTDataSource.GetOctavePairSamples(1000));
            Assert.Equal(new[] { 60, 61 }, TpcFFTDataSource.GetTerzPairSamples(1000));
            Assert.Null(TpcFFTDataSource.GetOctavePairSamples(0.5));

            string dir = TestPaths.NewTempDirectory();
            string spectrumPath = Path.Combine(dir, "sine.tps5");
            using (var file = new Tpc5FileDataSource(WriteSineFile(dir), 0, 0, false, false))
            {
                var fft = new TpcFFTDataSource(null, false) { CalculateImmediately = true, DoOctaveAnalysis = true };
                file.SetLinkedDataDrain(fft);
                fft.SetRequests(new[] { SpectrumRequest(FFTAmplitudeScaling.RMS, TransAsFFTAxisMode.dBUnit) });
                Assert.Equal(20 * Math.Log10(Math.Sqrt(2)), fft.GetData(0, 125, 1)[0], 6);
                Assert.Equal(501, fft.BlockLength(1));
                // the 1 kHz octave (707..1414 Hz) holds the 1250 Hz line
                var bands = (TimeData)fft.CurrentCalculatedSpectrum.Terz[0];
                Assert.Equal(20 * Math.Log10(Math.Sqrt(2)), bands.YData[20], 6);

                HdfHelper.SaveFilesTPC5(new List<DataSourceJob> { HdfHelper.PrepareDataSourceJob(fft, new List<IDisposable>()) }, spectrumPath, null, false, HdfFormatVersion.SingleDataset, null, null, null);
            }

            using (var stored = new Tpc5FileDataSource(spectrumPath, 0, 0, false, false))
            {
                Assert.Equal(("FFT", 2), (stored.Channel.ChannelType, stored.NrOfBlocks));
                Assert.Equal(2.0, stored.GetData(0, 125, 1)[0], 6);
                var fft = new TpcFFTDataSource(null, false) { CalculateImmediately = true };
                stored.SetLinkedDataDrain(fft);
                fft.SetRequests(new[] { new DataRequest(0, 0, 501) { UserData = new RequestFFTInfo(10, 1, 0, 0, DisplayAxis.Real, "S", "V", DateTime.Now, TFFTWeightingWindow.Rectangle, FFTAmplitudeScaling.Peak, TransAsFFTAxisMode.Lin) } });
                var amplitude = (TimeData)fft.CurrentCalculatedSpectrum.Amplitude.Single();
                Assert.Equal((1250.0, 2.0), (amplitude.XData[125], Math.Round(amplitude.YData[125], 6)));
            }
        }

        [Fact]
        public void FileChannelSliceShiftAndMissingChannel()
        {
            string path = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            using (var source = new Tpc5FileDataSource(path, 0, 1, false, false))
            {
                // block 1: 200 samples at 2 kHz, sample 0 at 0.5 s; the slice keeps samples 21..40
                source.TStart = 0.51025;
                source.TEnd = 0.520;
                Assert.Equal(20, source.GetTimeMetaData(1).BlockLength);
                Assert.Equal(Math.Sin(21 * 0.1) + 1, source.GetData(1, 0, 1)[0], 9);
                source.TShift = 0.0012;
                Assert.Equal(0.5 - 0.001, source.GetTimeMetaData(1).TriggerTimeSeconds, 9);
                Assert.Null(source.GetData(3, 0, 1));
            }
            using (var missing = new Tpc5FileDataSource(path, 0, 5, false, false))
            {
                Assert.False(missing.IsValid);
                Assert.Equal(("<no data>", 0), (missing.ErrorText, missing.NrOfBlocks));
            }
        }

        [Fact]
        public void FileChannelSliceStartingOnASampleKeepsThatSample()
        {
            string path = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            using (var source = new Tpc5FileDataSource(path, 0, 1, false, false))
            {
                // block 1: 2 kHz, sample 0 at 0.5 s; 0.5105 s is sample 21 itself
                source.TStart = 0.5105;
                source.TEnd = 0.520;
                Assert.Equal(20, source.GetTimeMetaData(1).BlockLength);
                Assert.Equal(Math.Sin(21 * 0.1) + 1, source.GetData(1, 0, 1)[0], 9);
            }
        }

        [Fact]
        public void PointsStaySortedOnX_AndTheirStepAndYRangeFollowEveryChange()
        {
            var points = new MemoryPointDataSource("sorted");
            var list = points.MemorySource;
            list.AddRange(new[] { new System.Windows.Point(0, 1), new System.Windows.Point(0.5, 2), new System.Windows.Point(1, 3) });
            Assert.Equal(2, points.SampleRate, 9);

            // A point past the one to its right, set or inserted, and a range out of order are refused.
            list.Insert(1, new System.Windows.Point(0.8, 0));
            list[0] = new System.Windows.Point(0.7, 0);
            list.AddRange(new[] { new System.Windows.Point(3, 0), new System.Windows.Point(2, 0) });
            Assert.Equal(new[] { 0, 0.5, 1 }, list.Select(p => p.X));

            // A point inserted in the middle shortens the step; setting the last one drops the old maximum.
            list.Insert(2, new System.Windows.Point(0.9, 2));
            list[3] = new System.Windows.Point(1, 2);
            Assert.Equal(new[] { 0, 0.5, 0.9, 1 }, list.Select(p => p.X));
            Assert.Equal(10, points.SampleRate, 9);
            points.GetYRange(out double yMin, out double yMax);
            Assert.Equal((1.0, 2.0), (yMin, yMax));
            Assert.Equal(2.5, points.ToSample(0.95), 9);
        }

        [Fact]
        public void PointSeriesLongerThanOneReadChunkSavesEverySampleOnce()
        {
            // points (x, x) at 1 s steps, a few more than the 1M points read at once
            int count = 1024 * 1024 + 5;
            var points = new MemoryPointDataSource("mem.long") { Unit = "V" };
            points.MemorySource.AddRange(Enumerable.Range(1, count).Select(i => new System.Windows.Point(i, i)));
            string path = Path.Combine(TestPaths.NewTempDirectory(), "long.tpc5");
            var opened = new List<IDisposable>();
            // no recorder connected: the points' own rate of 1 Hz is used
            var system = new TransPCSystem();
            TpcSystemHolder.TheTpcSystem = system;
            try
            {
                using (var memory = new TpcPointDataSource(points))
                    HdfHelper.SaveFilesTPC5(new List<DataSourceJob> { HdfHelper.PrepareDataSourceJob(memory, opened) }, path, null, false, HdfFormatVersion.SingleDataset, null, null, null);
            }
            finally
            {
                TpcSystemHolder.TheTpcSystem = null;
                system.Dispose();
            }
            using (var file = new Tpc5FileDataSource(path, 0, 0, false, false))
            {
                Assert.Equal(count, file.GetTimeMetaData(0).BlockLength);
                double[] saved = file.GetData(0, 0, count);
                Assert.Equal(Enumerable.Range(0, count).Select(i => (double)i), saved);
            }
        }

        [Fact]
        public void SaveSelectionTakesTheBlocksAndSamplesCheckBlockGives()
        {
            string path = HdfFilesTests.WriteTwoChannelFile(TestPaths.NewTempDirectory());
            var opened = new List<IDisposable>();
            var reduction = new DataReductionInfo(DataReductionType.Skip, 2);
            HdfHelper.CheckBlock onlyBlock1 = (WaveformDataSource ds, int block, double t0, double t1, out long start, out long end, object meta) =>
            {
                start = 10;
                end = 29;
                return block == 1;
            };
            List<DataSourceJob> jobs = HdfHelper.PrepareDataSourceJobs(new List<object> { new Tpc5FileDef(path, 0, 1, "B1", null) }, opened, 0, 1, reduction, DataReductionInfo.None, onlyBlock1);
            BlockSaveJob saved = jobs.Single().Blocks.Single();
            Assert.Equal((1, 10L, 29L, reduction), (saved.BlockNr, saved.StartSample, saved.EndSample, saved.ReductionInfo));

            string copy = Path.Combine(Path.GetDirectoryName(path), "copy.tpc5");
            HdfHelper.SaveFilesTPC5(jobs, copy, null, false, HdfFormatVersion.SingleDataset, null, null, null);
            opened.ForEach(d => d.Dispose());
            using (var file = new Tpc5FileDataSource(copy, 0, 0, false, false))
            {
                Assert.Equal((1, "B1", 1e3, 10L), (file.NrOfBlocks, file.ChannelName, file.GetTimeMetaData(0).SampleRateHertz, file.BlockLength(0)));
                Assert.Equal(new[] { 10, 12, 14 }.Select(i => Math.Round(Math.Sin(i * 0.1) + 1, 6)), file.GetData(0, 0, 3).Select(v => Math.Round(v, 6)));
            }
        }

        [Fact]
        public void ManagerReusesAveragingChainsAndLetsAHandlerKeepASource()
        {
            var manager = TpcDataSourceManager.Instance;
            var first = manager.CreateOrGetDataSource(WaveformDataSourceType.YT, 3, 'B', 2, CalculationType.AveragingYT, null);
            manager.AddDataSource(first);
            Assert.Same(first, manager.CreateOrGetDataSource(WaveformDataSourceType.YT, 3, 'B', 2, CalculationType.AveragingYT, null));
            Assert.Same(first, manager.SearchDataSource(3, 'B', 2, CalculationType.AveragingYT));
            Assert.Null(manager.SearchDataSource(3, 'B', 2, CalculationType.AveragingFFT));

            EventHandler<TpcDataSourceManager.DataSourceItem> keep = (s, e) => e.ShouldRemoveItem = false;
            manager.BeforeRemovingDataSource += keep;
            Assert.False(manager.RemoveDataSource(first));
            manager.BeforeRemovingDataSource -= keep;
            first.Dispose();
            Assert.Null(manager.SearchDataSource(3, 'B', 2, CalculationType.AveragingYT));
        }
    }
}
