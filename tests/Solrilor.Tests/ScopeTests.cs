using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Solrilor.Graph.Drawing;
using Solrilor.Plots;
using Solrilor.ScalarTables.Common;
using Solrilor.Scope;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Xunit;
using static Solrilor.Tests.ScalarTablesTests;

namespace Solrilor.Tests
{
    /// <summary>
    /// 017's scope page as 042's TabbedSkeleton.AddNewScopeDisplay opens it (a new Drawing and the
    /// host's display elements), on the simulated recorder of bin/libTpcAccess.so connected by URL
    /// (2 boards of 4 inputs; input n of board 0 gives 0.5·(n+1) V at (n+1) kHz).
    /// </summary>
    public class ScopeTests
    {
        static void WithScope(string url, Action<Scope.Scope, TransPCSystem> test)
        {
            using (var form = new Form { ClientSize = new Size(1100, 700) })
            {
                IntPtr handle = form.Handle;
                var system = new TransPCSystem();
                TpcSystemHolder.TheTpcSystem = system;
                system.SynchronizingObject = form;
                try
                {
                    // The main program's colour engine is there before a recorder connects; it gives each input its colour.
                    var colors = Solrilor.TransPC.ColorSystem.ColorPickerEngine.Instance;
                    system.Urls.Add(url);
                    Until(() => system.Devices.Count == 1 && colors.GetInputColorItem(system.Devices[0].Boards[0].Inputs[0]) != null, "the recorder at " + url);
                    // The recorder in scope mode, as the control panel sets it for the scope page.
                    foreach (Board board in system.Devices[0].Boards)
                        board.TimeBaseSettings.TimeBaseMode = TimeBaseMode.Scope;
                    var scope = new Scope.Scope(new Solrilor.Graph.MainDrawings.Drawing(), new DefaultExternDisplayElements()) { Dock = DockStyle.Fill };
                    form.Controls.Add(scope);
                    form.Show();
                    Pump(500);
                    test(scope, system);
                    ScopeMainNavigationStrip.StopMeasurement();
                    Pump(300);
                    scope.Dispose();
                }
                finally
                {
                    system.Dispose();
                    TpcSystemHolder.TheTpcSystem = null;
                }
            }
        }

        static void Until(Func<bool> condition, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "Waited in vain for " + what);
                Pump(50);
            }
        }

        /// <summary>A left click on the navigation button with this text.</summary>
        static void Press(Scope.Scope scope, string text)
        {
            ButtonDrawing button = scope.Drawing.GetObjectsOfType<ButtonDrawing>().First(b => b.GetObjectsOfType<LabelDrawing>().Any(l => l.Text == text));
            RectangleF bounds = button.BorderBounds;
            var at = new PointF(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            var e = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);
            button.MouseDown(e, at, true, MouseState.Inactive);
            button.MouseUp(e, at, true, MouseState.Inactive);
        }

        [Fact]
        public void Scope_AutoShowsTheLiveSignal_DraggedLevelGoesToTheRecorder_SingleWaitsForTheTrigger()
        {
            UiThread.Run(() => WithScope("127.0.0.1:10240", (scope, system) =>
            {
                // One box per input (at most 8), each with its trace and trigger level.
                Assert.Equal(8, scope.ChannelStrip.ChannelBoxes.Count);
                ChannelBox box = scope.ChannelStrip.ChannelBoxes[0];
                TimeBaseSettings timeBase = system.Devices[0].Boards[0].TimeBaseSettings;

                Press(scope, "Auto");
                Until(() => system.Status.IsRecordingActive && timeBase.ScopeAutoTrigger, "the auto recording");
                // Input A1 gives 0.5 V at 1 kHz; the box's RMS and peak-peak over one period between the cursors.
                Until(() => box.GetObjectsOfType<LabelDrawing>().Any(l => l.Text == "0.35 V"), "the RMS of the live signal");
                Assert.Contains(box.GetObjectsOfType<LabelDrawing>(), l => l.Text == "1.00 V");
                // The plot draws the trace across the time window (-0.82 ms .. 3.28 ms), not squeezed into one x.
                TpcWaveformBase trace = scope.Display.GetWaveforms()[0];
                Until(() => trace.DrawingParts != null && trace.DrawingParts.Count > 0, "the drawn trace");
                float[] xs = trace.DrawingParts.SelectMany(p => p.Points).Select(p => p.X).ToArray();
                Assert.True(xs.Max() - xs.Min() > 0.9 * trace.InnerBounds.Width, "trace drawn " + xs.Min() + ".." + xs.Max() + " mm");
                // A repaint of only the middle of the plot (as a changed curve asks for) draws the trace at its left edge too.
                Control plot = scope.Display.PictureBox;
                using (var image = new Bitmap(plot.Width, plot.Height))
                using (Graphics g = Graphics.FromImage(image))
                {
                    var area = new Rectangle(plot.Width / 10, plot.Height / 10, plot.Width * 8 / 10, plot.Height * 8 / 10);
                    g.SetClip(area);
                    typeof(Control).GetMethod("OnPaint", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(plot, new object[] { new PaintEventArgs(g, area) });
                    int x = area.X + 5;
                    Assert.Contains(Enumerable.Range(area.Y, area.Height), y => image.GetPixel(x, y).ToArgb() == trace.Color.ToArgb());
                }

                // A trigger level let go after a drag is written to the input's trigger.
                Input input = system.Devices[0].Boards[0].Inputs[0];
                TriggerLevel level = scope.Display.MainDrawingBase.GetObjectsOfType<TriggerLevel>().First(t => t.InputSource.Input == input);
                level.TriggerLevelValue = 0.25;
                level.MouseUp(new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0), PointF.Empty, true, MouseState.Inactive);
                double recorderLevel, hysteresis;
                input.GetTrigger(out recorderLevel, out hysteresis);
                Assert.Equal((0.25 - input.GetParameter(Parameter.PARAM_OFFSET)) / input.GetParameter(Parameter.PARAM_GAIN), recorderLevel, 6);

                Press(scope, "Single");
                Until(() => timeBase.ScopeSingleShot && !timeBase.ScopeAutoTrigger && system.Status.IsRecordingActive, "the single shot");
                Pump(1000);
                Assert.True(system.Status.IsRecordingActive);
                Press(scope, "Man. Trig");
                Until(() => !system.Status.IsRecordingActive, "the end of the triggered single shot");
                // The single shot's record is shown.
                Until(() => input.RecordedBlocks.Count >= 1 && trace.DrawingParts != null && trace.DrawingParts.Count > 0, "the trace of the single shot");
            }));
        }

        [Fact]
        public void TriggerLevel_InWindowMode_ReadsBothLevelsBackAsTheyWereSet()
        {
            UiThread.Run(() => WithScope("127.0.0.1:10242", (scope, system) =>
            {
                Input input = system.Devices[0].Boards[0].Inputs[0];
                input.TriggerSettings.ComparatorMode = ComparatorMode.WindowIn;
                TriggerLevel level = scope.Display.MainDrawingBase.GetObjectsOfType<TriggerLevel>().First(t => t.InputSource.Input == input);
                level.SetTriggerLevel(60, 55);
                // The recorder's configuration change reads both thresholds back in display units.
                Until(() => Math.Abs(level.TriggerLevelValue - 60) < 1e-6 && Math.Abs(level.TriggerLevelValue2 - 55) < 1e-6, "the window levels read back");
            }));
        }

        [Fact]
        public void ChannelStrip_RecorderConnectedAgain_OneBoxPerInput()
        {
            UiThread.Run(() => WithScope("127.0.0.1:10244", (scope, system) =>
            {
                system.Urls.Remove("127.0.0.1:10244");
                system.Urls.Add("127.0.0.1:10244");
                Until(() => system.Devices.Count == 1, "the recorder connected again");
                Pump(500);
                Assert.Equal(8, scope.ChannelStrip.ChannelBoxes.Count);
            }));
        }

        [Fact]
        public void TimeWindow_ForABlockLengthOffTheList_ShowsItsTime()
        {
            UiThread.Run(() => WithScope("127.0.0.1:10243", (scope, system) =>
            {
                TimeBaseSettings timeBase = system.Devices[0].Boards[0].TimeBaseSettings;
                var edit = scope.Drawing.GetObjectsOfType<ScopeMainNavigationStrip>().Single().TimeWindowControl.Edit;
                timeBase.BlkBlockLength = 5000;
                string time = new TimeWindowItem(5000 / timeBase.SamplingFrequency).ToString();
                Until(() => edit.Text == time, "the time window " + time);
            }));
        }
    
        /// <summary>
        /// The page as 042 saves it in the layout file (XML) and opens it again.
        /// </summary>
        [Fact]
        public void ScopePage_SavedAndRestoredThroughXml_RestoredPageShowsTheLiveSignal()
        {
            UiThread.Run(() => WithScope("127.0.0.1:10241", (scope, system) =>
            {
                scope.ChannelStrip.ChannelBoxes[1].NrOfDigitsF3 = 4;
                scope.ReadoutGrid.AddDigitalReadout(1, 0).ScalarFunc = ScalarFunctionList.GetScalarFunction(SFuncID.Maximum);
                var serializer = new XmlSerializer(typeof(ScopeDescription));
                var xml = new StringWriter();
                serializer.Serialize(xml, scope.GetPageDescription());
                // The page is closed (WithScope disposes it) and a new one opened from the file.
                Control host = scope.Parent;
                host.Controls.Remove(scope);

                var restored = new Scope.Scope(new Solrilor.Graph.MainDrawings.Drawing(), new DefaultExternDisplayElements()) { Dock = DockStyle.Fill };
                host.Controls.Add(restored);
                restored.SetPageDescription((ScopeDescription)serializer.Deserialize(new StringReader(xml.ToString())));
                Assert.Equal(8, restored.Display.GetWaveforms().Count);
                Assert.Equal(new[] { SFuncID.Cursor_Readout, SFuncID.Maximum }, restored.ReadoutGrid.AbstractReadout.Select(r => r.ScalarFunc.ID).ToArray());
                ChannelBox box = restored.ChannelStrip.ChannelBoxes[1];
                Assert.Equal(4, box.NrOfDigitsF3);

                Pump(500);
                Press(restored, "Auto");
                // Input A2 gives 1 V: its RMS (0.707 V) now with 4 digits.
                Until(() => box.GetObjectsOfType<LabelDrawing>().Any(l => System.Text.RegularExpressions.Regex.IsMatch(l.Text, @"^0\.707\d V$")), "the RMS of the live signal on the restored page");
            }));
        }
    }
}
