using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using Solrilor.DataSources;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.Mathematic;
using Solrilor.Plots;
using Solrilor.ScalarTables;
using Solrilor.ScalarTables.Common;
using Solrilor.ScalarTables.ScalarTableA;
using Solrilor.ScalarTables.ScalarTableB;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Xunit;

namespace Solrilor.Tests
{
    public class ScalarTablesTests
    {
        /// <summary>
        /// A .tpc5 file of one block per channel: (name, unit, value at time t).
        /// </summary>
        internal static string WriteFile(double rate, int samples, params Tuple<string, string, Func<double, double>>[] channels)
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "signals.tpc5");
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(path, false))
            {
                handle.Tpc5File.AppendMeasurement();
                IMeasurement m = handle.Tpc5File.Measurements[0];
                foreach (var c in channels)
                {
                    IChannel ch = m.AppendChannel();
                    ch.Name = c.Item1;
                    ch.PhysicalUnit = c.Item2;
                    IBlock b = ch.AppendBlock();
                    b.SampleRateHertz = rate;
                    b.StartTime = new DateTime(2024, 1, 1);
                    b.AppendData(Enumerable.Range(0, samples).Select(i => c.Item3(i / rate)).ToArray(), 0, samples);
                }
            }
            return path;
        }

        internal static Tuple<string, string, Func<double, double>> Channel(string name, string unit, Func<double, double> f)
        {
            return Tuple.Create(name, unit, f);
        }

        /// <summary>
        /// The host's displays, found by name as the tables ask for them (as a page of the main
        /// program does).
        /// </summary>
        internal sealed class Host : DefaultExternDisplayElements, IExternDisplayElements
        {
            public readonly List<WaveformDisplay> Displays = new List<WaveformDisplay>();
            // The UI thread's context, as the program hands on its main window's: the spectra are
            // calculated on a worker and drawn on the UI thread.
            readonly System.Threading.SynchronizationContext _mainGuiSyncCtx = System.Threading.SynchronizationContext.Current;

            System.Threading.SynchronizationContext IExternDisplayElements.MainGuiSyncCtx => _mainGuiSyncCtx;

            WaveformDisplay IExternDisplayElements.GetWaveformDisplayByName(string name)
            {
                return Displays.FirstOrDefault(d => d.Title == name);
            }

            IEnumerable<WaveformDisplay> IExternDisplayElements.GetWaveformDisplays(WaveformDisplay.WfmSlaveMode[] modes, Control control)
            {
                return Displays;
            }
        }

        /// <summary>
        /// A YT display of a file above a table in a shown form, with the TransPC system the main
        /// programs create at start (the tables calculate only while one is there).
        /// </summary>
        internal sealed class Page : IDisposable
        {
            public readonly Host Host = new Host();
            public readonly Form Form = new Form { Width = 900, Height = 700 };
            public readonly WaveformDisplay Display;
            readonly TransPCSystem _previous = TpcSystemHolder.TheTpcSystem;

            public Page(string file)
            {
                TpcSystemHolder.TheTpcSystem = new TransPCSystem();
                Display = new WaveformDisplay(WaveformDisplay.WfmSlaveMode.Normal, Host) { Dock = DockStyle.Top, Height = 300, Title = "YT 1" };
                Host.Displays.Add(Display);
                Form.Controls.Add(Display);
                Form.Show();
                Pump(300);
                Display.AddFile(file);
                Pump(500);
                // The file's data is read on a worker: drawn before the tables take it (or 15 s).
                for (DateTime end = DateTime.Now.AddSeconds(15); Display.GetWaveforms().Any(w => w.DrawingParts == null) && DateTime.Now < end; Pump(50))
                    Form.Refresh();
                Display.MainDrawingBase.ShowCursors = true;
            }

            public void Add(Control table)
            {
                table.Dock = DockStyle.Fill;
                Form.Controls.Add(table);
                table.BringToFront();
            }

            public void Dispose()
            {
                Form.Dispose();
                TpcSystemHolder.TheTpcSystem.Dispose();
                TpcSystemHolder.TheTpcSystem = _previous;
            }
        }

        /// <summary>
        /// Works off the UI messages and the idle work (the tables repaint on idle).
        /// </summary>
        internal static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Application.RaiseIdle(EventArgs.Empty);
                System.Threading.Thread.Sleep(20);
            }
        }

        /// <summary>
        /// Lets a calculation start, then waits until the table has ended it.
        /// </summary>
        static void Calculated(Func<bool> isCalculating)
        {
            Pump(600);
            DateTime end = DateTime.Now.AddSeconds(20);
            while (isCalculating() && DateTime.Now < end)
                Pump(100);
            Pump(300);
        }

        internal static double Sine(double t)
        {
            return Math.Sin(2 * Math.PI * 5 * t);
        }

        [Fact]
        public void TableA_MeanRmsMaxOfTheFileTraces_FollowTheCursorRange()
        {
            UiThread.Run(() =>
            {
                string file = WriteFile(1000, 1000, Channel("Ch1", "V", Sine), Channel("Ch2", "V", t => 2 * Sine(t) + 0.5));
                using (var page = new Page(file))
                {
                    var table = new ScalarFunctionTable_A(page.Host, new DefaultExternScalarElements());
                    page.Add(table);
                    page.Display.SetCursorA(0);
                    page.Display.SetCursorB(0.999);
                    // One row per trace of the display, then the columns (grid index 1 is the first after the trace names).
                    table.SetWfmDisplayInstanceName("YT 1", true);
                    table.TableData.InsertColumn(1, new ColDescr(SFuncID.Mean));
                    table.TableData.InsertColumn(2, new ColDescr(SFuncID.RMS));
                    table.TableData.InsertColumn(3, new ColDescr(SFuncID.Maximum));
                    // Level and check boxes as the function dialog stores them: 50 % of the maximum, and 0.5 as a physical value.
                    table.TableData.InsertColumn(4, new ColDescr(SFuncID.TxLeft) { Params = new object[] { 50.0 }, ParamsCheckbox = new[] { false, false } });
                    table.TableData.InsertColumn(5, new ColDescr(SFuncID.TxRight) { Params = new object[] { 0.5 }, ParamsCheckbox = new[] { true, false } });
                    table.UpdateRowsAndColumns();
                    table.InvalidateAll();
                    Calculated(() => table.IsCalculating);

                    Assert.Equal(new[] { "Trace", "Mean", "RMS", "Max" }, table.DataGridView.Columns.Cast<DataGridViewColumn>().Take(4).Select(c => c.HeaderText));
                    Assert.StartsWith("Ch1", table.GetRowText(1, "\t"));
                    Assert.Equal(0.0, table.GetScalarValueDouble(1, 0), 3);
                    Assert.Equal(0.707, table.GetScalarValueDouble(2, 0), 3);
                    Assert.Equal(1.0, table.GetScalarValueDouble(3, 0), 3);
                    Assert.Equal(0.5, table.GetScalarValueDouble(1, 1), 3);
                    Assert.Equal(1.5, table.GetScalarValueDouble(2, 1), 3);
                    Assert.Equal("2.500 V", table.GetScalarValueString(3, 1));
                    // Ch1 is at half its maximum (at 0.05 s) at 1/60 s and 1/12 s (the first samples at or below it, shown in ms).
                    Assert.Equal(16.0, table.GetScalarValueDouble(4, 0), 6);
                    Assert.Equal(84.0, table.GetScalarValueDouble(5, 0), 6);

                    // The negative half wave between the cursors: mean -2/π, maximum 0.
                    page.Display.SetCursorA(0.1);
                    page.Display.SetCursorB(0.2);
                    Calculated(() => table.IsCalculating);
                    Assert.Equal(-0.63, table.GetScalarValueDouble(1, 0), 2);
                    Assert.Equal(0.0, table.GetScalarValueDouble(3, 0), 2);
                    Assert.Equal(0.5, table.GetScalarValueDouble(3, 1), 2);
                }
            });
        }

        [Fact]
        public void TableA_OfASpectrum_CursorRatioOfTheChosenCursors()
        {
            UiThread.Run(() =>
            {
                // 5 Hz of amplitude 1 and 50 Hz of amplitude 0.1: 20 dB apart.
                using (var page = new Page(WriteFile(1000, 1000, Channel("Ch1", "V", t => Sine(t) + 0.1 * Math.Sin(2 * Math.PI * 50 * t)))))
                {
                    var fft = new WaveformDisplay(WaveformDisplay.WfmSlaveMode.FFT, page.Host) { Dock = DockStyle.Top, Height = 300, Title = "FFT 1" };
                    page.Host.Displays.Add(fft);
                    page.Form.Controls.Add(fft);
                    fft.DependentWindow.SetWfmDisplayInstance(page.Display);
                    // The spectrum of the whole second.
                    page.Display.MainDrawing.SetTwi(1, 0);
                    Pump(300);
                    // The trace dropped onto the FFT display becomes its spectrum.
                    PictureBox box = fft.PictureBox;
                    System.Drawing.Point p = box.PointToScreen(new System.Drawing.Point(box.Width / 2, box.Height / 2));
                    typeof(Control).GetMethod("OnDragDrop", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(box,
                        new object[] { new DragEventArgs(new DataObject(new WaveformDisplay.DraggedTrace(page.Display.GetWaveforms()[0], page.Display)), 0, p.X, p.Y, DragDropEffects.Copy, DragDropEffects.Copy) });
                    for (DateTime end = DateTime.Now.AddSeconds(15); fft.GetWaveforms().Any(w => w.DrawingParts == null || w.DrawingParts.Count == 0) && DateTime.Now < end; Pump(50))
                        page.Form.Refresh();
                    fft.MainDrawingBase.ShowCursors = true;
                    fft.SetCursorA(5);
                    fft.SetCursorB(50);

                    var table = new ScalarFunctionTable_A(page.Host, new DefaultExternScalarElements());
                    page.Add(table);
                    table.SetWfmDisplayInstanceName("FFT 1", true);
                    // Cursor 1 is A and cursor 2 is B, as the function dialog stores them.
                    table.TableData.InsertColumn(1, new ColDescr(SFuncID.Cursor_Ratio) { Params = new object[] { 'A', 'B' } });
                    table.UpdateRowsAndColumns();
                    table.InvalidateAll();
                    Calculated(() => table.IsCalculating);
                    Assert.Equal(20.0, table.GetScalarValueDouble(1, 0), 1);
                }
            });
        }

        [Fact]
        public void TableA_EngineeringFormatOfAFewMicrovolts_KeepsItsExponent()
        {
            Assert.Equal("5.00e-06", ScalarFunctionTableData.CellResult.ConvertToEngineering(5e-6, 3));
        }

        [Fact]
        public void TableA_ClosedWhileItsPollIsDue_TheQueuedTickDoesNothing()
        {
            UiThread.Run(() =>
            {
                var table = new ScalarFunctionTable_A(new Host(), new DefaultExternScalarElements());
                var tick = typeof(ScalarFunctionTable_A).GetMethod("timer1_Tick", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                table.Dispose();
                // The poll's timer callback runs on a pool thread, where an exception ends the program.
                tick.Invoke(table, new object[] { null });
            });
        }

        /// <summary>
        /// 64 Hz with 20 % of the 3rd and 10 % of the 5th harmonic, one second at 8192 Hz (each
        /// harmonic on a bin of its own).
        /// </summary>
        static string WriteHarmonicFile()
        {
            return WriteFile(8192, 8193, Channel("U", "V", t => Math.Sin(2 * Math.PI * 64 * t) + 0.2 * Math.Sin(2 * Math.PI * 192 * t) + 0.1 * Math.Sin(2 * Math.PI * 320 * t)));
        }

        static CellData Cell(SFuncID id, WaveformDescription trace)
        {
            CellData cell = CellData.GetDefaultCellData();
            cell.Function = ScalarFunctionList.GetScalarFunction(id);
            cell.Function.TraceParameter.TraceDescription = new TraceDescription(trace, double.NaN, double.NaN);
            cell.Function.Cursor1 = 0;
            cell.Function.Cursor2 = 1;
            return cell;
        }

        [Fact]
        public void TableB_CellsOfTraceFunctions_LayoutSavedAndRestored()
        {
            UiThread.Run(() =>
            {
                using (var page = new Page(WriteHarmonicFile()))
                {
                    var table = new ScalarFunctionTable_B(true, page.Host, new DefaultExternScalarElements());
                    page.Add(table);
                    page.Display.SetCursorA(0);
                    page.Display.SetCursorB(1);
                    table.SetWfmDisplayInstanceName("YT 1", false);
                    WaveformDescription trace = page.Display.GetWaveforms()[0].GetDescription();
                    foreach (SFuncID id in new[] { SFuncID.RMS, SFuncID.Total_Harmonic_Distortion, SFuncID.Frequency })
                        table.TableCellData.Add(Cell(id, trace));
                    // A cell whose trace is not in the display.
                    table.TableCellData.Add(Cell(SFuncID.Mean, new WaveformDescription("other.tpc5", 0, 0, WaveformType.YT, System.Drawing.Color.Red, false, 0, 0)));
                    table.UpdateTable();
                    table.InvalidateDataGridView();
                    Calculated(() => table.IsCalculating);

                    Action<ScalarFunctionTable_B> check = t =>
                    {
                        Assert.StartsWith("RMS(U", (string)t.GetCellValue(0, 0).Value);
                        Assert.Equal(Math.Sqrt((1 + 0.04 + 0.01) / 2), (double)t.GetCellValue(1, 0).Value, 3);
                        Assert.Equal("V", t.GetCellValue(1, 0).Unit);
                        Assert.Equal(22.36, (double)t.GetCellValue(1, 1).Value, 0);
                        Assert.Equal("%", t.GetCellValue(1, 1).Unit);
                        Assert.Equal(64.0, (double)t.GetCellValue(1, 2).Value, 3);
                        Assert.Equal(CellState.Error, t.GetCellValue(1, 3).State);
                        Assert.Equal(ResScalarFunctions.NoData, t.GetCellValue(1, 3).Value);
                    };
                    check(table);

                    // The page is saved with the experiment and opened again.
                    var serializer = new XmlSerializer(typeof(SFTBPageDescription));
                    var xml = new StringWriter();
                    serializer.Serialize(xml, table.GetPageDescription());
                    table.Dispose();
                    var restored = new ScalarFunctionTable_B(true, page.Host, new DefaultExternScalarElements());
                    page.Add(restored);
                    restored.SetPageDescription((SFTBPageDescription)serializer.Deserialize(new StringReader(xml.ToString())));
                    restored.FinishSetDisplayName();
                    Calculated(() => restored.IsCalculating);
                    Assert.Same(page.Display, restored.WfmDisplayInstance);
                    check(restored);

                    // Laid out horizontally, the titles are the first row.
                    object title = restored.GetCellValue(0, 1).Value;
                    restored.VerticalLayout = false;
                    Assert.Equal(title, restored.GetCellValue(1, 0).Value);
                }
            });
        }

        [Fact]
        public void HarmonicsTable_FundamentalAndHarmonicsOfTheTrace()
        {
            UiThread.Run(() =>
            {
                using (var page = new Page(WriteHarmonicFile()))
                {
                    var table = new HarmonicsTable(page.Host);
                    page.Add(table);
                    page.Display.SetCursorA(0);
                    page.Display.SetCursorB(1);
                    table.SetWfmDisplayInstanceName("YT 1");
                    table.FinishSetDisplayName();
                    Calculated(() => table.IsCalculating);

                    // Columns: Nr., %, peak, RMS, dB, frequency, phase; rows: harmonics 1, 2, ...
                    Func<int, int, double> value = (column, harmonic) => Convert.ToDouble(table.GetCellValue(column, harmonic - 1).Value);
                    Assert.Equal(64.0, value(5, 1), 6);
                    Assert.Equal(1.0, value(2, 1), 3);
                    Assert.Equal(0.707, value(3, 1), 3);
                    Assert.Equal(20.0, value(1, 3), 2);
                    Assert.Equal(192.0, value(5, 3), 6);
                    Assert.Equal(-14.0, value(4, 3), 1);
                    Assert.Equal(10.0, value(1, 5), 2);
                    Assert.Equal(0.0, value(1, 2), 3);
                    Assert.Equal(0.0, value(1, 4), 3);
                    Assert.StartsWith("1\t100.00\t1.000", table.GetRowText(1));
                    // The snapshot at the on-screen size holds the header and the last row's text (more dark
                    // pixels in a line than the column separators give).
                    DataGridView grid = ColorSystemTests.AllControls(table).OfType<DataGridView>().First();
                    int lastTop = grid.ColumnHeadersHeight + grid.Rows.Cast<DataGridViewRow>().Sum(r => r.Height) - grid.Rows[grid.Rows.Count - 1].Height;
                    using (var shot = (System.Drawing.Bitmap)table.GetSnapshot(false, 96))
                        Assert.Contains(Enumerable.Range(lastTop + 1, Math.Max(0, shot.Height - lastTop - 1)), y => Enumerable.Range(0, shot.Width).Count(x => shot.GetPixel(x, y).GetBrightness() < 0.5) > 2 * grid.Columns.Count);
                }

                // 1 V at 50 Hz on an offset of 2 V: the fundamental is still the 50 Hz.
                using (var page = new Page(WriteFile(8192, 8193, Channel("U", "V", t => 2 + Math.Sin(2 * Math.PI * 50 * t)), Channel("I", "A", Sine))))
                {
                    var table = new HarmonicsTable(page.Host);
                    page.Add(table);
                    page.Display.SetCursorA(0);
                    page.Display.SetCursorB(1);
                    table.SetWfmDisplayInstanceName("YT 1");
                    Calculated(() => table.IsCalculating);
                    Assert.Equal(50.0, Convert.ToDouble(table.GetCellValue(5, 0).Value), 6);
                    Assert.Equal(1.0, Convert.ToDouble(table.GetCellValue(2, 0).Value), 3);
                    Assert.Equal(0.707, Convert.ToDouble(table.GetCellValue(3, 0).Value), 3);

                    // The table's trace deleted from the display (as its menu does), then two references made (as formulas do).
                    TpcWaveformBase u = page.Display.GetWaveforms()[0];
                    page.Display.MainDrawingBase.Remove(u);
                    u.Dispose();
                    ReferenceManager.Instance.GetOrCreateReference("HarmonicsTable 1");
                    ReferenceManager.Instance.GetOrCreateReference("HarmonicsTable 2");
                }
            });
        }

        /// <summary>
        /// One function of each family on U = sin(5 Hz) and I = 2·sin(5 Hz − 60°), between the
        /// cursors at 0.05 s and 0.85 s (four periods), as the readouts and table B prepare them.
        /// </summary>
        [Fact]
        public void ScalarFunctions_PeriodicCursorTwoTraceAndTextFamilies()
        {
            UiThread.Run(() =>
            {
                string file = WriteFile(1000, 1000, Channel("U", "V", Sine), Channel("I", "A", t => 2 * Math.Sin(2 * Math.PI * 5 * t - Math.PI / 3)));
                using (var page = new Page(file))
                {
                    page.Display.SetCursorA(0.05);
                    page.Display.SetCursorB(0.85);
                    List<TpcWaveformBase> traces = page.Display.GetWaveforms();
                    Func<SFuncID, ScalarFunction> calculate = id =>
                    {
                        ScalarFunction f = ScalarFunctionList.GetScalarFunction(id);
                        f.TraceParameter.TraceDescription = new TraceDescription(traces[0].GetDescription(), double.NaN, double.NaN);
                        foreach (ScalarFunctionParameter_Trace reference in f.Parameters.OfType<ScalarFunctionParameter_Trace>())
                            reference.TraceDescription = new TraceDescription(traces[1].GetDescription(), double.NaN, double.NaN);
                        f.Cursor1 = 0;
                        f.Cursor2 = 1;
                        f.PrepareCalculation(page.Display);
                        f.Calculate();
                        return f;
                    };

                    // Periodic functions find the periods between baseline and hysteresis.
                    Assert.Equal(5.0, calculate(SFuncID.Frequency).Result.DoubleValue, 6);
                    Assert.Equal(0.7071, calculate(SFuncID.RMS_Period).Result.DoubleValue, 2);
                    Assert.Equal(50.0, calculate(SFuncID.Duty_Cycle).Result.DoubleValue, 1);
                    // Cursor functions read the trace at the cursors named by their parameters.
                    ScalarFunction readout = calculate(SFuncID.Cursor_Readout);
                    Assert.Equal(1.0, readout.Result.DoubleValue, 6);
                    Assert.Equal("A(U (signals.tpc5[0,0]))", readout.Abbreviation);
                    Assert.Equal(0.8, calculate(SFuncID.Cursor_Difference_Position).Result.DoubleValue, 6);
                    // A cursor beyond the display's gives no value, not the one calculated before.
                    ScalarFunction position = calculate(SFuncID.Cursor_Position);
                    position.Cursor2 = 5;
                    position.PrepareCalculation(page.Display);
                    Assert.True(position.Calculate().HasError);
                    ScalarFunction delta = calculate(SFuncID.Cursor_Difference_Position);
                    delta.Cursor2 = 5;
                    delta.PrepareCalculation(page.Display);
                    Assert.True(delta.Calculate().HasError);
                    // The slope's markers sit on the first and last samples between the cursors.
                    ScalarFunction slope = calculate(SFuncID.Slope);
                    Assert.Equal(new[] { 50.0, 850.0 }, traces[0].PointDescriptions.Where(d => d.ScalarDesc.Name.StartsWith(slope.ClassName())).Select(d => d.SampleIdx));
                    // Two-trace functions take the reference trace parameter and mix the units.
                    ScalarFunction real = calculate(SFuncID.RealPower);
                    Assert.Equal(0.5, real.Result.DoubleValue, 4);
                    Assert.Equal("W", real.Unit);
                    Assert.Equal(1.0, calculate(SFuncID.ApparentPower).Result.DoubleValue, 2);
                    Assert.Equal(60.0, calculate(SFuncID.Phase).Result.DoubleValue, 2);
                    // '*' and '#' of a unit template stand for the trace's y and x units.
                    Assert.Equal("V·s", calculate(SFuncID.Area).Unit);
                    // None and Text give no number.
                    Assert.True(calculate(SFuncID.None).Result.HasError);
                    Assert.Equal("Value", calculate(SFuncID.Text).Result.ToString());
                    // Each caller gets its own copy of a function.
                    Assert.NotSame(ScalarFunctionList.GetScalarFunction(SFuncID.Mean), ScalarFunctionList.GetScalarFunction(SFuncID.Mean));
                    Assert.True(ScalarFunctionList.NeedsBaselineAndHyst(ScalarFunctionList.GetScalarFunction(SFuncID.Frequency)));
                    Assert.False(ScalarFunctionList.NeedsBaselineAndHyst(ScalarFunctionList.GetScalarFunction(SFuncID.Mean)));
                }
            });
        }

        [Fact]
        public void SelectScalarFunctionDialog_GivesTheChosenFunctionOnTheTrace_CancelKeepsTheOld()
        {
            UiThread.Run(() =>
            {
                using (var page = new Page(WriteHarmonicFile()))
                {
                    ScalarFunction old = ScalarFunctionList.GetScalarFunction(SFuncID.Mean);
                    using (var dialog = new SelectScalarFunctionDialog(page.Display))
                    {
                        dialog.ScalarFunction = old;
                        dialog.Cursor1 = 0;
                        dialog.Cursor2 = 5;
                        // An index beyond the display's cursors selects the last one.
                        Assert.Equal(page.Display.GetNumAddCrs() + 1, dialog.Cursor2);
                        dialog.Show();
                        Pump(300);
                        var function = (ComboBox)dialog.Controls[0].Controls.Cast<Control>().First(c => c is ComboBox);
                        function.SelectedItem = function.Items.Cast<ScalarFunction>().First(f => f.ID == SFuncID.RMS);
                        dialog.PrimaryTraceControl.TraceComboBox.SelectedIndex = 0;
                        dialog.AcceptButton.PerformClick();
                        Assert.Equal(DialogResult.OK, dialog.DialogResult);
                        Assert.Equal(SFuncID.RMS, dialog.ScalarFunction.ID);
                        Assert.Equal(page.Display.GetWaveforms()[0].GetDescription(), dialog.ScalarFunction.TraceParameter.TraceDescription.TraceDesc);
                        Assert.Null(old.TraceParameter.TraceDescription.TraceDesc);
                    }
                    using (var dialog = new SelectScalarFunctionDialog(page.Display))
                    {
                        dialog.ScalarFunction = old;
                        dialog.Show();
                        Pump(300);
                        dialog.CancelButton.PerformClick();
                        Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
                        Assert.Null(old.TraceParameter.TraceDescription.TraceDesc);
                    }
                }
            });
        }
    }
}
