using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Serialization;
using Solrilor.Graph.Misc;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.Plots;
using Solrilor.Utils;
using Xunit;

namespace Solrilor.Tests
{
    public class PlotsTests
    {
        /// <summary>
        /// Two channels of one block, 1000 samples at 1 kHz: a 5 Hz sine of amplitude 1 and 2.
        /// </summary>
        static string WriteSineFile()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "sine.tpc5");
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(path, false))
            {
                handle.Tpc5File.AppendMeasurement();
                IMeasurement m = handle.Tpc5File.Measurements[0];
                for (int c = 0; c < 2; c++)
                {
                    IChannel ch = m.AppendChannel();
                    ch.Name = "Ch" + (c + 1);
                    ch.PhysicalUnit = "V";
                    IBlock b = ch.AppendBlock();
                    b.SampleRateHertz = 1000;
                    b.StartTime = new DateTime(2024, 1, 1, 12, 0, 0);
                    b.AppendData(Enumerable.Range(0, 1000).Select(i => (c + 1) * Math.Sin(2 * Math.PI * 5 * i / 1000.0)).ToArray(), 0, 1000);
                    // The range the program's own writers store with a channel (WaveformDataSource).
                    ch.RangeMin = -(c + 1);
                    ch.RangeMax = c + 1;
                }
            }
            return path;
        }

        /// <summary>
        /// A display in a shown form, as a host page holds it.
        /// </summary>
        sealed class Shown : IDisposable
        {
            public readonly Form Form = new Form { Width = 800, Height = 500 };
            public readonly WaveformDisplay Display;

            public Shown(WaveformDisplay.WfmSlaveMode mode)
            {
                Display = new WaveformDisplay(mode, new DefaultExternDisplayElements()) { Dock = DockStyle.Fill };
                Form.Controls.Add(Display);
                Form.Show();
                Pump();
            }

            public static void Pump()
            {
                DateTime end = DateTime.Now.AddMilliseconds(800);
                while (DateTime.Now < end)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(20);
                }
            }

            /// <summary>Paints until every waveform's parts are built (its data is read on a worker), or 15 s.</summary>
            public void WaitUntilDrawn()
            {
                for (DateTime end = DateTime.Now.AddSeconds(15); Display.GetWaveforms().Any(w => w.DrawingParts == null) && DateTime.Now < end; Application.DoEvents())
                    Form.Refresh();
            }

            public void Dispose()
            {
                Form.Dispose();
            }
        }

        [Fact]
        public void YtDisplay_ShowsFileChannelsWithCursorValuesAnnotationsAndUndoableZoom()
        {
            UiThread.Run(() =>
            {
                using (var shown = new Shown(WaveformDisplay.WfmSlaveMode.Normal))
                {
                    WaveformDisplay display = shown.Display;
                    display.AddFile(WriteSineFile());
                    Shown.Pump();
                    var waveforms = display.GetWaveforms();
                    Assert.Equal(new[] { "Ch1", "Ch2" }, waveforms.Select(w => w.LegendText.Split(' ')[0]));
                    Assert.NotEqual(waveforms[0].Color, waveforms[1].Color);
                    // The channels were requested and drawn (the data is read on a worker: painted
                    // until its parts are built, or 15 s).
                    shown.WaitUntilDrawn();
                    Assert.All(waveforms, w => Assert.NotEmpty(w.DrawingParts));
                    // 0.05 s is the crest of the 5 Hz sine.
                    Assert.Equal(2.0, waveforms[1].GetYFromX(0.05)[0], 3);

                    display.MainDrawingBase.ShowCursors = true;
                    display.SetCursorA(0.1);
                    display.SetCursorB(0.35);
                    Assert.Equal("100 ms", display.GetCursorAText());
                    Assert.Equal("350 ms", display.GetCursorBText());
                    Assert.Equal("250 ms", display.GetCursorDiffText());

                    PlotLabel label = waveforms[0].AddPlotLabel("%Y", double.NaN, 0.05, null, 5, -5, NumberFormattingMode.FixedPoint, 2, false, 0);
                    Assert.Same(label, waveforms[0].GetPlotLabels().Single());
                    display.MainDrawingBase.AddText(new PlotText(display.CommandStack, "note", 0.5, 0.5, display.MainDrawingBase), 0);
                    Assert.Equal("note", display.MainDrawingBase.GetPlotTexts(0).Single().Text);

                    Interval<double> full = display.MainDrawingBase.XAxisDomainValueHolder.Value;
                    display.MainDrawingBase.scaleX(0.2, 0.4);
                    Assert.Equal(0.2, display.MainDrawingBase.XAxisDomainValueHolder.Value.First, 9);
                    display.CommandStack.Undo();
                    Assert.Equal(full.First, display.MainDrawingBase.XAxisDomainValueHolder.Value.First, 9);
                    display.CommandStack.Redo();
                    Assert.Equal(0.4, display.MainDrawingBase.XAxisDomainValueHolder.Value.Last, 9);
                }
            });
        }

        [Fact]
        public void DependentDisplays_FollowTheTimeWindowOfTheirMaster()
        {
            UiThread.Run(() =>
            {
                using (var master = new Shown(WaveformDisplay.WfmSlaveMode.Normal))
                using (var zoom = new Shown(WaveformDisplay.WfmSlaveMode.Zoom))
                using (var fft = new Shown(WaveformDisplay.WfmSlaveMode.FFT))
                {
                    master.Display.AddFile(WriteSineFile());
                    // The file's data is read on a worker: drawn before the slaves take it (or 15 s).
                    master.WaitUntilDrawn();
                    zoom.Display.DependentWindow.SetWfmDisplayInstance(master.Display);
                    fft.Display.DependentWindow.SetWfmDisplayInstance(master.Display);
                    Assert.Same(master.Display, fft.Display.Master);
                    Assert.True(master.Display.MainDrawing.TimeWindowIndicator.Visible);

                    master.Display.MainDrawing.SetTwi(0.6, 0.2);
                    double t1, t2;
                    Assert.True(fft.Display.GetTWinFromMaster(out t1, out t2));
                    Assert.Equal(0.2, t1, 9);
                    Assert.Equal(0.6, t2, 9);
                    Interval<double> zoomed = zoom.Display.MainDrawingBase.XAxisDomainValueHolder.Value;
                    Assert.Equal(0.2, zoomed.First, 9);
                    Assert.Equal(0.6, zoomed.Last, 9);

                    // A trace dragged from the master becomes a spectrum in the FFT display.
                    var trace = new WaveformDisplay.DraggedTrace(master.Display.GetWaveforms()[0], master.Display);
                    long s, e;
                    Assert.True(fft.Display.GetTimeWindowSamples(trace.TraceReference, 0, out s, out e));
                    Assert.Equal(200, s);
                    Assert.Equal(600, e);

                    // Dropped onto the FFT display, it is shown as the spectrum of that window
                    // (400 samples, 2.5 Hz apart) on the logarithmic axis: the peak is the 5 Hz
                    // sine of amplitude 1.
                    PictureBox box = fft.Display.PictureBox;
                    Point p = box.PointToScreen(new Point(box.Width / 2, box.Height / 2));
                    typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box,
                        new object[] { new DragEventArgs(new DataObject(trace), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.Copy) });
                    var spectrum = (TpcFftWaveformBase)fft.Display.GetWaveforms().Single();
                    for (DateTime end = DateTime.Now.AddSeconds(15); (spectrum.DrawingParts == null || spectrum.DrawingParts.Count == 0) && DateTime.Now < end; Application.DoEvents())
                        fft.Form.Refresh();
                    Assert.NotEmpty(spectrum.DrawingParts);
                    var amplitude = (Solrilor.Graph.Drawing.TimeData)((Solrilor.DataSources.TpcFFTDataSource)spectrum.DataSource).CurrentCalculatedSpectrum.Amplitude[0];
                    int peak = Array.IndexOf(amplitude.YData, amplitude.YData.Max());
                    Assert.Equal(5.0, amplitude.XData[peak], 9);
                    Assert.Equal(1.0, amplitude.YData[peak], 3);
                    // A cursor at the last frequency, or past it, reads the last value.
                    int last = amplitude.XData.Length - 1;
                    Assert.Equal(amplitude.YData[last], spectrum.GetYFromX(amplitude.XData[last])[0], 9);
                    Assert.Equal(amplitude.YData[last], spectrum.GetYFromX(amplitude.XData[last] + 1)[0], 9);

                    zoom.Display.DependentWindow.SetWfmDisplayInstance(null);
                    Assert.Null(zoom.Display.Master);
                    Assert.False(zoom.Display.GetTWinFromMaster(out t1, out t2));
                }
            });
        }

        [Fact]
        public void FirstCurve_KeepsTheZoomWindowBesideAnFftAndTheScaleTheCallerKeeps()
        {
            UiThread.Run(() =>
            {
                string path = WriteSineFile();
                using (var master = new Shown(WaveformDisplay.WfmSlaveMode.Normal))
                using (var zoom = new Shown(WaveformDisplay.WfmSlaveMode.Zoom))
                using (var fft = new Shown(WaveformDisplay.WfmSlaveMode.FFT))
                {
                    master.Display.AddFile(path);
                    master.WaitUntilDrawn();
                    zoom.Display.DependentWindow.SetWfmDisplayInstance(master.Display);
                    fft.Display.DependentWindow.SetWfmDisplayInstance(master.Display);
                    master.Display.MainDrawing.SetTwi(0.6, 0.2);
                    // A trace dragged from the master onto the zoom display, as its first curve,
                    // is shown in the master's window, which the FFT display computes from too.
                    PictureBox box = zoom.Display.PictureBox;
                    Point p = box.PointToScreen(new Point(box.Width / 2, box.Height / 2));
                    var trace = new WaveformDisplay.DraggedTrace(master.Display.GetWaveforms()[0], master.Display);
                    typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box,
                        new object[] { new DragEventArgs(new DataObject(trace), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.Copy) });
                    zoom.WaitUntilDrawn();
                    Assert.Single(zoom.Display.GetWaveforms());
                    Interval<double> zoomed = zoom.Display.MainDrawingBase.XAxisDomainValueHolder.Value;
                    Assert.Equal(0.2, zoomed.First, 9);
                    Assert.Equal(0.6, zoomed.Last, 9);
                }
                // Added without full scale (as the formula function AddWaveform does), the first
                // curve leaves the X range that the display shows.
                using (var shown = new Shown(WaveformDisplay.WfmSlaveMode.Normal))
                {
                    shown.Display.MainDrawingBase.scaleX(0.2, 0.4);
                    shown.Display.AppendFileDescriptionWaveforms(new Solrilor.DataSources.Tpc5FileDescription(path, 0, 0), new Point(0, 0), false, false, "", -1);
                    shown.WaitUntilDrawn();
                    Assert.Equal(0.2, shown.Display.MainDrawingBase.XAxisDomainValueHolder.Value.First, 9);
                    Assert.Equal(0.4, shown.Display.MainDrawingBase.XAxisDomainValueHolder.Value.Last, 9);
                }
            });
        }

        /// <summary>
        /// The formula editor's Traces window drags its file traces as a list of file descriptions.
        /// </summary>
        [Fact]
        public void YtDisplay_ShowsATraceDraggedFromTheFormulaTraces()
        {
            UiThread.Run(() =>
            {
                using (var shown = new Shown(WaveformDisplay.WfmSlaveMode.Normal))
                {
                    PictureBox box = shown.Display.PictureBox;
                    Point p = box.PointToScreen(new Point(box.Width / 2, box.Height / 2));
                    var files = new System.Collections.Generic.List<Solrilor.DataSources.Tpc5FileDescription> { new Solrilor.DataSources.Tpc5FileDescription(WriteSineFile(), 0, 1) };
                    var drag = new DragEventArgs(new DataObject(files), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.None);
                    typeof(Control).GetMethod("OnDragOver", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { drag });
                    Assert.Equal(DragDropEffects.Copy, drag.Effect);
                    typeof(Control).GetMethod("OnDragDrop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { drag });
                    var waveform = shown.Display.GetWaveforms().Single();
                    for (DateTime end = DateTime.Now.AddSeconds(15); (waveform.DrawingParts == null || waveform.DrawingParts.Count == 0) && DateTime.Now < end; Application.DoEvents())
                        shown.Form.Refresh();
                    // Channel 2 of the file: the crest of its sine of amplitude 2.
                    Assert.Equal(2.0, waveform.GetYFromX(0.05)[0], 3);
                }
            });
        }

        [Fact]
        public void LiveDisplay_DrawsTheRecorderInputWhileItRecords()
        {
            // The recorder stand-in as the program connects it; it records 4096 samples at 1 MHz
            // again and again (auto trigger) until stopped.
            var system = new Solrilor.TransPC.Devices.Api2.TransPCSystem();
            Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem = system;
            // Made before the recorder is connected, as the experiment's pages are at the program's start.
            var live = new TpcWaveform(0, 'A', 1);
            system.Urls.Add("127.0.0.1:10010");
            try
            {
                foreach (var board in system.Devices[0].Boards)
                {
                    board.TimeBaseSettings.TimeBaseMode = Solrilor.TpcAccess.Enumerations.TimeBaseMode.Scope;
                    board.TimeBaseSettings.SamplingFrequency = 1e6;
                    board.TimeBaseSettings.ScopeBlockLength = 4096;
                    board.TimeBaseSettings.ScopeAutoTrigger = true;
                    board.TimeBaseSettings.ScopeSingleShot = false;
                }
                UiThread.Run(() =>
                {
                    using (var shown = new Shown(WaveformDisplay.WfmSlaveMode.Normal))
                    {
                        shown.Display.MainDrawingBase.AddCurve(live, new Point(0, 0), true, -1);
                        system.StartMeasurement();
                        // The status thread reports the recording a moment after it starts, and the
                        // display may draw before that.
                        for (DateTime end = DateTime.Now.AddSeconds(15); (live.DrawingParts == null || live.DrawingParts.Count == 0 || !system.Status.IsRecordingActive) && DateTime.Now < end; Application.DoEvents())
                            shown.Form.Refresh();
                        Assert.True(system.Status.IsRecordingActive);
                        Assert.NotEmpty(live.DrawingParts);
                        Assert.Equal("A2", live.LegendText);
                        // Input 2 carries 2 kHz at 1 V: one period (500 samples) holds its crest.
                        Assert.Equal(1.0, Enumerable.Range(0, 500).Max(i => live.GetYFromX(i * 1e-6)[0]), 2);
                        system.AbortMeasurement();
                    }
                });
            }
            finally
            {
                Solrilor.TransPC.Devices.TpcSystemHolder.TheTpcSystem = null;
                system.Dispose();
            }
        }

        [Fact]
        public void ViewDescription_SavedAsXmlRestoresWaveformsScalesAndCursors()
        {
            UiThread.Run(() =>
            {
                string xml;
                string file = WriteSineFile();
                using (var shown = new Shown(WaveformDisplay.WfmSlaveMode.Normal))
                {
                    WaveformDisplay display = shown.Display;
                    display.AddFile(file);
                    display.MainDrawingBase.NrOfAreas = 2;
                    display.MainDrawingBase.ShowCursors = true;
                    display.SetCursorA(0.125);
                    display.MainDrawingBase.scaleX(0.1, 0.7);
                    var serializer = new XmlSerializer(typeof(WaveformViewDescription));
                    using (var writer = new StringWriter())
                    {
                        serializer.Serialize(writer, display.GetPageDescription());
                        xml = writer.ToString();
                    }
                }
                using (var shown = new Shown(WaveformDisplay.WfmSlaveMode.Normal))
                {
                    var desc = (WaveformViewDescription)new XmlSerializer(typeof(WaveformViewDescription)).Deserialize(new StringReader(xml));
                    shown.Display.SetPageDescription(desc, false, true);
                    Assert.Equal(2, shown.Display.GetWaveforms().Count);
                    Assert.Equal(file, shown.Display.GetWaveforms()[1].GetDescription().FilePath);
                    Assert.Equal(2, shown.Display.MainDrawingBase.NrOfAreas);
                    Assert.True(shown.Display.MainDrawingBase.ShowCursors);
                    Assert.Equal(0.125, shown.Display.MainDrawingBase.CrsA, 9);
                    Assert.Equal(0.7, shown.Display.MainDrawingBase.XAxisDomainValueHolder.Value.Last, 9);
                }
            });
        }

        [Fact]
        public void DigitalTrace_OfAFileIsSavedAndCopiedAloneAndWithItsBus()
        {
            UiThread.Run(() =>
            {
                string file = WriteSineFile();
                using (var shown = new Shown(WaveformDisplay.WfmSlaveMode.Normal))
                {
                    var line = new TpcDigitalWaveform(file, 0, 1, 4);
                    var bus = new TpcBusWaveform();
                    shown.Display.MainDrawingBase.AddCurve(line, new Point(0, 0), true, -1);
                    shown.Display.MainDrawingBase.AddCurve(bus, new Point(0, 0), true, -1);
                    line.AssignedBusWaveform = bus;

                    // Saving the page describes the line by its file channel.
                    var saved = shown.Display.GetPageDescription().WaveformList.Single(d => d.MarkerMask == 4);
                    Assert.Equal(file, saved.FilePath);
                    Assert.Equal(1, saved.ChannelIndex);

                    // Copies (as for a trace dragged to another display) keep the channel and the bit.
                    var copy = (TpcDigitalWaveform)line.Clone();
                    Assert.Equal(4, copy.MarkerMask);
                    Assert.Equal(file, copy.GetDescription().FilePath);
                    var busCopy = (TpcBusWaveform)bus.Clone();
                    Assert.Equal(file, busCopy.DigitalWaveforms.Single().GetDescription().FilePath);
                }
            });
        }

        [Fact]
        public void DigitalEnvelope_GivesTheBusValueOfEachMarkerBit()
        {
            // Packed raw words 0, 4, 8 and 12 carry marker bits 4 and 8 (the bus's lines 1 and 2).
            int[] raw = { 0, 4, 8, 12 };
            double[] x = { 0, 1, 2, 3 };
            var lines = new System.Collections.Generic.List<Solrilor.Graph.Drawing.AbstractCurveData>
            {
                new DigitalEnvelopeData(x, raw, raw, 4),
                new DigitalEnvelopeData(x, raw, raw, 8),
            };
            var bus = (BusTimeData)DigitalDataUtils.AnalyzeSignals(lines, false);
            Assert.Equal(new[] { 0, 1, 2, 3 }, bus.YData);
        }

        [Fact]
        public void NextBlock_GoesOnToALaterBlockOfAnotherChannel()
        {
            // Channel 1 has one block triggered at 0 s, channel 2 a second one at 10 s.
            string path = Path.Combine(TestPaths.NewTempDirectory(), "blocks.tpc5");
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(path, false))
            {
                handle.Tpc5File.AppendMeasurement();
                IMeasurement m = handle.Tpc5File.Measurements[0];
                for (int c = 0; c < 2; c++)
                {
                    IChannel ch = m.AppendChannel();
                    ch.Name = "Ch" + (c + 1);
                    ch.PhysicalUnit = "V";
                    for (int k = 0; k <= c; k++)
                    {
                        IBlock b = ch.AppendBlock();
                        b.SampleRateHertz = 1000;
                        b.StartTime = new DateTime(2024, 1, 1, 12, 0, 0);
                        b.TriggerTimeSeconds = 10 * k;
                        b.AppendData(new double[100], 0, 100);
                    }
                    ch.RangeMin = -1;
                    ch.RangeMax = 1;
                }
            }
            UiThread.Run(() =>
            {
                using (var shown = new Shown(WaveformDisplay.WfmSlaveMode.Normal))
                {
                    shown.Display.AddFile(path);
                    shown.WaitUntilDrawn();
                    TransASPlot plot = shown.Display.MainDrawing;
                    plot.scaleX(-0.5, 0.5);
                    plot.JumpTimeWindow(true);
                    Assert.Equal(10.0, plot.TimeWindowIndicator.XPos1.Value, 6);
                }
            });
        }

        [Fact]
        public void Printing_PutsTheRecordingLogOnACoverPageBeforeThePlot()
        {
            UiThread.Run(() =>
            {
                var log = Solrilor.GlobalRecordingLogs.GlobalRecordingLogHolder.TheLog;
                log.RecordingLogEntries.Add(new RecordingLogEntry(new DateTime(2024, 1, 1, 12, 0, 1), "valve opened"));
                try
                {
                    using (var shown = new Shown(WaveformDisplay.WfmSlaveMode.Normal))
                    {
                        shown.Display.AddFile(WriteSineFile());
                        var helper = shown.Display.PrintHelper;
                        helper.DoPrintCover = true;
                        PrintDocument document = helper.PrintDocument;
                        document.PrintController = new PreviewPrintController();
                        typeof(PrintDocument).GetMethod("OnBeginPrint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(document, new object[] { new PrintEventArgs() });
                        int white = Color.White.ToArgb();
                        bool[] more = new bool[2];
                        int[] inked = new int[2];
                        for (int p = 0; p < 2; p++)
                        {
                            using (var page = new Bitmap(827, 1169))
                            {
                                page.SetResolution(100, 100);
                                using (Graphics g = Graphics.FromImage(page))
                                {
                                    g.Clear(Color.White);
                                    var args = new PrintPageEventArgs(g, new Rectangle(100, 100, 627, 969), new Rectangle(0, 0, 827, 1169), new PageSettings());
                                    try
                                    {
                                        typeof(PrintDocument).GetMethod("OnPrintPage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(document, new object[] { args });
                                    }
                                    catch (TargetInvocationException e) when (e.InnerException is InvalidPrinterException)
                                    {
                                        // Mono reads the printer resolution only from an installed
                                        // (CUPS) printer; the page has been drawn before that.
                                    }
                                    more[p] = args.HasMorePages;
                                }
                                for (int y = 0; y < page.Height; y += 4)
                                    for (int x = 0; x < page.Width; x += 4)
                                        if (page.GetPixel(x, y).ToArgb() != white)
                                            inked[p]++;
                            }
                        }
                        // The cover announces the plot page; both pages carry ink.
                        Assert.True(more[0]);
                        Assert.True(inked[0] > 0);
                        Assert.True(inked[1] > inked[0]);
                    }
                }
                finally
                {
                    log.RecordingLogEntries.Clear();
                }
            });
        }
    }
}
