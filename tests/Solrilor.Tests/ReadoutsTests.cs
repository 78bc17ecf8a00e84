using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Solrilor.DigitalAnalogReadouts;
using Solrilor.DigitalAnalogReadouts.Layout;
using Solrilor.Graph.Drawing;
using Solrilor.Plots;
using Solrilor.ScalarTables.Common;
using Xunit;
using static Solrilor.Tests.ScalarTablesTests;

namespace Solrilor.Tests
{
    public class ReadoutsTests
    {
        /// <summary>
        /// A trace of the page's display dropped on the readout, as a drag from the display's
        /// trace boxes hands it on.
        /// </summary>
        static void DropTrace(AbstractReadout readout, WaveformDisplay display)
        {
            var data = new DataObject(new WaveformDisplay.DraggedTrace(display.GetWaveforms()[0], display));
            readout.OnDragDrop(new DragDropEventArgs(new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy), readout, PointF.Empty));
        }

        /// <summary>
        /// Pumps until the readout's timer has given a value near the expected one.
        /// </summary>
        static void Shows(AbstractReadout readout, double expected, int precision)
        {
            DateTime end = DateTime.Now.AddSeconds(10);
            while (Math.Round(readout.CurrentValue, precision) != Math.Round(expected, precision) && DateTime.Now < end)
                Pump(100);
            Assert.Equal(expected, readout.CurrentValue, precision);
        }

        [Fact]
        public void DigitalReadout_ShowsTheRmsOfTheDroppedTrace_AndFollowsTheCursors()
        {
            UiThread.Run(() =>
            {
                using (var page = new Page(WriteFile(1000, 1000, Channel("Ch1", "V", Sine))))
                {
                    var drawing = new ReadoutDrawing(new Solrilor.Graph.MainDrawings.Drawing(), page.Host);
                    page.Add(drawing);
                    ReadoutGridLayout grid = drawing.Drawing.GetObjectsOfType<ReadoutGridLayout>().Single();
                    DigitalReadout readout = grid.AddDigitalReadout(0, 1);
                    readout.ScalarFunc = ScalarFunctionList.GetScalarFunction(SFuncID.RMS);
                    readout.ScalarFunc.Cursor1 = 0;
                    readout.ScalarFunc.Cursor2 = 1;
                    // What the dependent-window dialog sets.
                    readout.Display = page.Display;
                    DropTrace(readout, page.Display);
                    page.Display.SetCursorA(0);
                    page.Display.SetCursorB(0.999);
                    Shows(readout, 0.707, 3);
                    Assert.Equal(new[] { "YT 1", "RMS(signals.tpc5[0,0] (Ch1))", "0.7071 V" }, readout.GetObjectsOfType<LabelDrawing>().Select(l => l.Text));

                    // An eighth of a period (26 samples): RMS ≈ sqrt(1/2 - 1/π).
                    page.Display.SetCursorB(0.025);
                    Shows(readout, Math.Sqrt(0.5 - 1 / Math.PI), 2);
                }
            });
        }

        [Fact]
        public void ReadoutGrid_DigitalAnalogAndLevelTiles_SavedAndRestoredThroughXml()
        {
            UiThread.Run(() =>
            {
                using (var page = new Page(WriteFile(1000, 1000, Channel("Ch1", "V", Sine))))
                {
                    var grid = new ReadoutGridLayout(2, 2, page.Host);
                    grid.AddDigitalReadout(0, 0);
                    AnalogReadout analog = grid.AddAnalogReadout(0, 1);
                    analog.Min = -2;
                    analog.Max = 3;
                    LevelReadout level = grid.AddLevelReadout(1, 1);
                    level.ScalarFunc = ScalarFunctionList.GetScalarFunction(SFuncID.Maximum);
                    level.Display = page.Display;
                    DropTrace(level, page.Display);

                    var serializer = new XmlSerializer(typeof(ReadoutGridDescription));
                    var xml = new StringWriter();
                    serializer.Serialize(xml, grid.GetDescription());
                    var restored = new ReadoutGridLayout(1, 1, page.Host);
                    restored.SetDescription(serializer.Deserialize(new StringReader(xml.ToString())));
                    restored.FinishSetDisplayName();

                    Assert.Equal(2, restored.GridLayout.NrRows);
                    Assert.Equal(new[] { typeof(DigitalReadout), typeof(AnalogReadout), typeof(LevelReadout) }, restored.AbstractReadout.Select(r => r.GetType()));
                    Assert.Equal(new[] { -2.0, 3.0 }, new[] { restored.AbstractReadout[1].Min, restored.AbstractReadout[1].Max });
                    AbstractReadout tile = restored.AbstractReadout[2];
                    Assert.Equal(1, ((Solrilor.Graph.Layout.GridLayoutElement)tile.ContainerData).Row);
                    Assert.Equal(SFuncID.Maximum, tile.ScalarFunc.ID);
                    Assert.Same(page.Display, tile.Display);
                    Assert.Same(page.Display.GetWaveforms()[0], tile.Waveform);
                }
            });
        }
    }
}
