using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Solrilor.TransPC.ColorSystem;
using Solrilor.TransPC.ColorSystem.UserInterface;
using Solrilor.TransPC.Devices.Api2;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>
    /// 064: trace colours per input of the connected recorder, colour templates and the chooser
    /// dialog.
    /// </summary>
    public class ColorSystemTests
    {
        [Fact]
        public void InputColors_SavedToAndLoadedFromATemplate_ChooserOpens()
        {
            ColorPickerEngine engine = ColorPickerEngine.Instance;
            // The engine keeps the items of inputs other tests connected: this test starts without them.
            engine.ColorItemArray.Clear();
            TransPCSystem system = TransPCDevicesTests.Connect("127.0.0.1:10041");
            string template = Path.Combine(TestPaths.NewTempDirectory(), "colors.ctf");
            try
            {
                // On connect every input gets the next palette colour, in device, board, input order.
                Input[] inputs = system.GetAllInputs();
                Assert.Equal(engine.TraceColorList.Take(8), inputs.Select(i => engine.GetColorFromInput(i).Value));

                Input pressure = system.Devices[0].Boards['B'].Inputs[1];
                engine.GetInputColorItem(pressure).SetInputColor(Color.FromArgb(12, 34, 56), false);
                Assert.True(engine.SaveTemplate(template));
                Assert.Contains("ColorScheme", File.ReadAllText(template));

                engine.SetDefaultColors();
                Assert.Equal(engine.TraceColorList[5], engine.GetColorFromInput(pressure).Value);
                Assert.True(engine.LoadTemplate(template, false));
                Assert.Equal(Color.FromArgb(12, 34, 56).ToArgb(), engine.GetColorFromInput(pressure).Value.ToArgb());
                Assert.Equal(Color.FromArgb(12, 34, 56).ToArgb(), engine.GetColorFromInput(0, 'B', 1).ToArgb());
                Assert.False(engine.LoadTemplate(template + ".missing", false));

                TransPCDevicesTests.OnUiThread(() =>
                {
                    using (var chooser = new InputColorChooser(Color.Black))
                    {
                        chooser.Show();
                        Application.DoEvents();
                        Assert.Equal("Trace color definitions", chooser.Text);
                        Assert.Equal(8, AllControls(chooser).OfType<ColorPickControl>().Count(c => c.ColorItem != null && c.ColorItem.DeviceIndex == 0));
                    }
                });
            }
            finally
            {
                TransPCDevicesTests.Release(system);
            }
        }

        internal static System.Collections.Generic.IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control c in AllControls(child))
                    yield return c;
            }
        }
    }
}
