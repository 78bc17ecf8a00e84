using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.Controls.Table;
using Solrilor.Controls.Table.Nodes;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.ControlPanel;
using Solrilor.TransPC.ControlPanel.Nodes;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Xunit;
using SettingFiles = Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;

namespace Solrilor.Tests
{
    /// <summary>
    /// 012's ControlPanel docked in a host form as the main program docks it: the host holds the
    /// TransPCSystem (TpcSystemHolder, SynchronizingObject) and hands it to the panel; recorders
    /// are the simulated ones of bin/libTpcAccess.so, connected by URL as the panel's device finder
    /// does (2 boards of 4 inputs each). Each test uses a recorder port of its own.
    /// </summary>
    public class ControlPanelTests
    {
        private class Host : Form, IExternControlPanel
        {
            public bool ShowTemperatureDialog { get; set; }
        }

        /// <summary>Runs the test on the one UI thread of the test run (see ControlsTests.Ui).</summary>
        private static void Ui(Action action)
        {
            ControlsTests.Ui(action);
        }

        internal static void Pump(Func<bool> until, string what)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!until())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException(what);
                Application.DoEvents();
                Thread.Sleep(20);
            }
        }

        private static T Field<T>(object target, string name)
        {
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        private static void Call(object target, string method, params object[] args)
        {
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(target, args);
        }

        /// <summary>The panel in a shown host form; the recorder at url is connected after it, as from the finder.</summary>
        private static void WithPanel(string url, bool isVirtual, Action<ControlPanel, TransPCSystem> test)
        {
            using (Host host = new Host { ClientSize = new Size(1100, 560) })
            {
                IntPtr handle = host.Handle;
                TransPCSystem system = new TransPCSystem();
                TpcSystemHolder.TheTpcSystem = system;
                system.SynchronizingObject = host;
                try
                {
                    ControlPanel panel = new ControlPanel(isVirtual, host) { Dock = DockStyle.Fill };
                    host.Controls.Add(panel);
                    panel.AssignTransPCSystem(system);
                    host.Show();
                    Application.DoEvents();
                    if (url != null)
                    {
                        system.Urls.Add(url);
                        Pump(() => DeviceRows(panel).Any(d => d.Children.Count == 8), "channel list of " + url);
                    }
                    test(panel, system);
                    panel.Dispose();
                }
                finally
                {
                    system.Dispose();
                    TpcSystemHolder.TheTpcSystem = null;
                }
            }
        }

        /// <summary>The device rows of the channel list (DeviceNode is the panel's own).</summary>
        private static Group[] DeviceRows(ControlPanel panel)
        {
            return panel.ChannelList.Nodes.OfType<Group>().Where(n => n.GetType().Name == "DeviceNode").ToArray();
        }

        /// <summary>A click on a row of the channel list, as the mouse gives it.</summary>
        private static void ClickRow(ChannelListAdv list, Solrilor.Controls.Table.Nodes.Node node)
        {
            list.Table.Invalidate();
            list.Table.Update();
            RectangleF b = node.Bounds;
            Point p = new Point((int)(b.X + 60) + list.Table.AutoScrollPosition.X, (int)(b.Y + b.Height / 2) + list.Table.AutoScrollPosition.Y);
            MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0);
            Call(list.Table, "OnMouseDown", e);
            Call(list.Table, "OnMouseUp", e);
        }

        /// <summary>Types text into an up-down field (a frequency or duration edit) and presses Enter.</summary>
        private static void Type(Control edit, string text)
        {
            UpDownEdit upDown = (UpDownEdit)edit.GetType().GetProperty("UpDownEdit", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(edit);
            TextBox box = Field<TextBox>(upDown, "_textBox");
            box.Text = text;
            Call(box, "OnKeyDown", new KeyEventArgs(Keys.Enter));
        }

        /// <summary>Runs check on the dialog of type T once it is shown, then closes it.</summary>
        private static Func<Exception> OnDialog<T>(Action<T> check) where T : Form
        {
            Exception error = null;
            bool ran = false;
            EventHandler idle = null;
            idle = (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                Application.Idle -= idle;
                ran = true;
                try { check(dialog); }
                catch (Exception ex) { error = ex; }
                finally { dialog.Close(); }
            };
            Application.Idle += idle;
            return () => ran ? error : new Exception(typeof(T).Name + " was not shown");
        }

        /// <summary>The dialog opened with its texts, and its controls show whole, inside each of their parents.</summary>
        private static void AssertLaidOut(Form dialog, string title, params string[] controls)
        {
            Assert.Equal(title, dialog.Text);
            foreach (string name in controls)
            {
                Control c = dialog.Controls.Find(name, true).Single();
                Assert.True(c.Width > 0 && c.Height > 0, name + " has no size");
                for (Control parent = c.Parent; parent != null; parent = parent.Parent)
                {
                    Rectangle r = parent.RectangleToClient(c.RectangleToScreen(c.ClientRectangle));
                    Assert.True(parent.ClientRectangle.Contains(r), name + " at " + r + " in " + parent.Name);
                }
            }
        }

        [Fact]
        public void Connect_ChannelListShowsTheRecorder_SampleRateAndRangeSetInThePanelReachIt()
        {
            Ui(() => WithPanel("127.0.0.1:10060", false, (panel, system) =>
            {
                Group device = DeviceRows(panel).Single();
                Assert.Contains("TPC-SIM-10060", device.Text);
                InputNode[] inputs = device.Children.Cast<InputNode>().ToArray();
                Assert.Equal(new[] { "A1", "A2", "A3", "A4", "B1", "B2", "B3", "B4" }, inputs.Select(n => n.FetchValues()[0].ToString()));
                // Input mode, coupling, range; trigger off with its delay and offset columns in place.
                string[] cells = inputs[0].FetchValues().Select(v => v.ToString()).ToArray();
                Assert.Equal(new[] { "SE", "DC 1M", "10" }, cells.Skip(2).Take(3));
                Assert.Equal(new[] { "Off", "-", "-", "-", "0", "0" }, cells.Skip(9).Take(6));

                // A click on the device row selects its inputs for the tabs.
                ClickRow(panel.ChannelList, device);
                Assert.Equal(8, panel.ChannelList.SelectedInputs.Count);

                MainTab mainTab = Field<MainTab>(panel, "mainTab1");
                // The time base goes to the first board of the inputs' cluster.
                Type(Field<FrequencyControl>(mainTab, "fcSampleRate"), "500 kHz");
                Assert.Equal(500e3, system.Devices[0].Boards['A'].Inputs[0].GetParameter(Parameter.tbSamplingFrequency));

                InputAmplifierControl amplifier = Field<InputAmplifierControl>(panel, "inputAmplifierControl1");
                ComboBox range = Field<ComboBox>(amplifier, "comboBoxRange");
                range.SelectedIndex = range.Items.Cast<object>().Select(i => i.ToString()).ToList().FindIndex(t => t.StartsWith("2 "));
                Assert.Equal(2.0, system.Devices[0].Boards['A'].Inputs[0].GetParameter(Parameter.RangeVolt));
                Assert.Equal(2.0, system.Devices[0].Boards['B'].Inputs[3].AmplifierSettings.RangeVolt);
                Pump(() => inputs[7].FetchValues()[4].ToString() == "2", "range column");
            }));
        }

        [Fact]
        public void InputRow_InvertedAndDescribed_MarkerInTheRangeCell_DescriptionInTheLastColumn()
        {
            Ui(() => WithPanel("127.0.0.1:10066", false, (panel, system) =>
            {
                InputNode row = DeviceRows(panel).Single().Children.Cast<InputNode>().First();
                ClickRow(panel.ChannelList, row);
                Call(Field<CheckBox>(Field<InputAmplifierControl>(panel, "inputAmplifierControl1"), "checkBoxInvert"), "OnClick", EventArgs.Empty);
                TextBox description = Field<TextBox>(panel, "textBoxChannelDescription");
                description.Text = "front axle";
                Call(description, "OnLeave", EventArgs.Empty);

                string[] cells = row.FetchValues().Select(v => v.ToString()).ToArray();
                // Range window with the marker, then averaging, filter and trigger; the last cells
                // are the marker names and the description.
                Assert.Equal(new[] { "-5 .. 5 V (Inv)", "Off", "Off", "Off" }, cells.Skip(6).Take(4));
                Assert.Equal(new[] { "M1", "M2", "front axle" }, cells.Skip(16));
            }));
        }

        [Fact]
        public void TimeBase_SampleRateSteppedDown_BlockLengthTypedThenEnter_ReachTheRecorder()
        {
            Ui(() => WithPanel("127.0.0.1:10063", false, (panel, system) =>
            {
                ClickRow(panel.ChannelList, DeviceRows(panel).Single());
                MainTab mainTab = Field<MainTab>(panel, "mainTab1");
                Input input = system.Devices[0].Boards['A'].Inputs[0];
                // Typed, a moment passes (the panel refreshes what changed meanwhile), then Enter.
                TextBox blockLength = Field<TextBox>(Field<UpDownEdit>(mainTab, "udeBlockSize"), "_textBox");
                blockLength.Text = "8 kS";
                DateTime typed = DateTime.Now;
                Pump(() => DateTime.Now > typed.AddMilliseconds(500), "a moment");
                Call(blockLength, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                Assert.Equal(8192, input.GetParameter(Parameter.tbScopeBlockLength));

                // One step down from 1 MHz: the next slower rate of the 20 MHz clock, divided by 21.
                FrequencyControl sampleRate = Field<FrequencyControl>(mainTab, "fcSampleRate");
                UpDownEdit rate = (UpDownEdit)sampleRate.GetType().GetProperty("UpDownEdit", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sampleRate);
                Field<Button>(rate, "_btDown").PerformClick();
                Assert.Equal(20e6 / 21, input.GetParameter(Parameter.tbSamplingFrequency));

                // A block count the recorder refuses is reported to the panel, which keeps going.
                double blocks = input.GetParameter(Parameter.tbNrOfBlocks);
                mainTab.SetMaxNrOfBlocks(70000);
                Assert.Equal(blocks, input.GetParameter(Parameter.tbNrOfBlocks));
            }));
        }

        [Fact]
        public void StartTriggerStop_FromTheButtons_PanelFollowsTheRecordingStatus()
        {
            Ui(() => WithPanel("127.0.0.1:10061", false, (panel, system) =>
            {
                ClickRow(panel.ChannelList, DeviceRows(panel).Single());
                MainTab mainTab = Field<MainTab>(panel, "mainTab1");
                Field<CheckBox>(mainTab, "checkBox2").Checked = true;   // single shot
                Assert.True(system.Devices[0].Boards['A'].TimeBaseSettings.ScopeSingleShot);
                TabPage timeBase = Field<TabPage>(panel, "tabPageOperationMode");

                // Armed: settings are locked while a single shot waits; the trigger ends it.
                Call(Field<ButtonDpi>(panel, "btStartMeasurement"), "OnClick", EventArgs.Empty);
                Pump(() => system.Status.IsRecordingActive && !timeBase.Enabled, "recording shown as active");
                Call(Field<ButtonDpi>(panel, "btSoftwareTrigger"), "OnClick", EventArgs.Empty);
                Pump(() => !system.Status.IsRecordingActive && timeBase.Enabled, "single shot recorded");

                Call(panel.StopButton.Parent.Controls["btStartMeasurement"], "OnClick", EventArgs.Empty);
                Pump(() => system.Status.IsRecordingActive && !timeBase.Enabled, "recording restarted");
                Call(panel.StopButton, "OnClick", EventArgs.Empty);
                Pump(() => !system.Status.IsRecordingActive && timeBase.Enabled, "recording stopped");
            }));
        }

        [Fact]
        public void Settings_SavedToTpsXml_LoadBack_AndOfflineWithoutRecorder()
        {
            string file = Path.Combine(TestPaths.NewTempDirectory(), "panel.tps.xml");
            Ui(() => WithPanel("127.0.0.1:10062", false, (panel, system) =>
            {
                ClickRow(panel.ChannelList, DeviceRows(panel).Single());
                FrequencyControl rate = Field<FrequencyControl>(Field<MainTab>(panel, "mainTab1"), "fcSampleRate");
                Type(rate, "200 kHz");
                panel.SaveConfiguration(file);
                SettingFiles.TpcSettings saved = (SettingFiles.TpcSettings)new System.Xml.Serialization.XmlSerializer(typeof(SettingFiles.TpcSettings)).Deserialize(File.OpenRead(file));
                Assert.Equal(2, saved.Devices.Single().Boards.Count);
                Assert.Contains(saved.AdditionalSettings, s => s.Key == "TriggerLevelsPhysicalUnit");

                Type(rate, "1 MHz");
                Assert.Equal(1e6, system.Devices[0].Boards['A'].TimeBaseSettings.SamplingFrequency);
                system.LoadConfiguration(file);
                Assert.Equal(200e3, system.Devices[0].Boards['A'].TimeBaseSettings.SamplingFrequency);
                Pump(() => rate.Frequency == 200e3, "loaded rate in the panel");
            }));

            // Offline: a panel for hardware settings, no recorder connected, opens the file.
            Ui(() => WithPanel(null, true, (panel, system) =>
            {
                Assert.Empty(system.Devices);
                Assert.True(panel.OpenHardwareSettings(file));
                Assert.Equal(file, panel.VirtualFilePath);
                Assert.False(panel.OpenHardwareSettings(Path.ChangeExtension(file, ".txt")));
            }));
        }

        [Fact]
        public void OperationModeControl_OfflineSettingsLoaded_ShowTheirModeAndOptionsReadOnly()
        {
            Ui(() =>
            {
                using (OperationModeControl control = new OperationModeControl { IsVirtual = true })
                {
                    // Settings of a recorder in single block mode show a block mode.
                    control.ReloadVirtualValues(new System.Collections.Generic.List<SettingFiles.Parameter> { new SettingFiles.Parameter("OperationMode", (int)TimeBaseMode.SingleBlock) });
                    Assert.Equal("Multi Block", control.ComboBoxMode.Text);
                    control.ReloadVirtualValues(new System.Collections.Generic.List<SettingFiles.Parameter>
                    {
                        new SettingFiles.Parameter("OperationMode", (int)TimeBaseMode.EcrDual),
                        new SettingFiles.Parameter("EcrDualMode", 1),
                    });
                    CheckBox dual = Field<CheckBox>(control, "checkBox1");
                    Assert.Equal("ECR Multi Ch", control.ComboBoxMode.Text);
                    Assert.False(control.ComboBoxMode.Enabled);
                    Assert.Equal("Dual Mode", dual.Text);
                    Assert.True(dual.Checked);
                    Assert.False(dual.Enabled);
                }
            });
        }

        [Fact]
        public void ClusterConfiguration_BoardsPutIntoClusters_RecorderHoldsTheNumbers()
        {
            Ui(() => WithPanel("127.0.0.1:10065", false, (panel, system) =>
            {
                Func<Exception> dialog = OnDialog<Solrilor.TransPC.ClusterConfiguration.ClusterConfiguration>(d =>
                {
                    DataGridView grid = d.Controls.OfType<DataGridView>().Single();
                    Assert.Equal(new[] { "A 1", "B 1" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].Value + " " + r.Cells[2].Value));
                    grid.Rows[1].Cells[2].Value = 2;
                    d.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                });
                Call(panel, "inertButtonClusterConfiguration_Click", panel, EventArgs.Empty);
                Assert.Null(dialog());
                Assert.Equal(new[] { 1, 2 }, system.Devices[0].GetClusterNumbers().Take(2));
            }));
        }

        [Fact]
        public void Dialogs_DeviceInfo_SyncOut_ScaleDesigner_DifferentialModules_OpenWithTheirLayout()
        {
            Ui(() => WithPanel("127.0.0.1:10063", false, (panel, system) =>
            {
                Func<Exception> info = OnDialog<FormDeviceInfo>(d =>
                {
                    AssertLaidOut(d, "Device Information", "dataGridView1", "propertyGrid1", "buttonOK", "buttonCalibrate", "btWebsite");
                    DataGridView grid = Field<DataGridView>(d, "dataGridView1");
                    Assert.Equal("Device", grid.Columns[0].HeaderText);
                    Assert.Equal(3, grid.Rows.Count);   // the device and its two boards
                    Assert.Contains("TPC-SIM-10063", Field<Label>(d, "lbSelectedDevice").Text);
                });
                Call(Field<ButtonDpi>(panel, "btDeviceInfo"), "OnClick", EventArgs.Empty);
                Assert.Null(info());

                // Sync out: the dialog's frequency goes to the recorder's clock output.
                ClickRow(panel.ChannelList, DeviceRows(panel).Single());
                MainTab mainTab = Field<MainTab>(panel, "mainTab1");
                Func<Exception> sync = OnDialog<ArmedSyncOutDialog>(d =>
                {
                    AssertLaidOut(d, "Hardware Predefinition", "rbArmedSignal", "rbSyncClockOut", "frequencyControlSyncOut1", "btOK");
                    Field<RadioButton>(d, "rbSyncClockOut").Checked = true;
                    Type(Field<FrequencyControlSyncOut>(d, "frequencyControlSyncOut1"), "1 kHz");
                    d.DialogResult = DialogResult.OK;
                });
                Call(Field<Button>(mainTab, "btSyncOut"), "OnClick", EventArgs.Empty);
                Assert.Null(sync());
                Assert.Equal(1e3, system.Devices[0].Boards['A'].TimeBaseSettings.ExternalTimebaseOutFrequency);

                Func<Exception> scale = OnDialog<ScaleDesignerForm>(d =>
                    AssertLaidOut(d, "Scale Designer", "textBoxFactor", "textBoxConstant", "comboBoxUnit", "textBoxVoltA", "textBoxPhysB", "buttonOk", "buttonCancel"));
                Call(Field<Button>(Field<PhysUnitControl>(panel, "physUnitControl1"), "buttonScalDesigner"), "OnClick", EventArgs.Empty);
                Assert.Null(scale());
            }));

            // Settings with differential inputs but no word on real differential modules: opening
            // them offline asks, and the boards checked are written back to the file.
            string file = Path.Combine(TestPaths.NewTempDirectory(), "diff.tps.xml");
            var input = new SettingFiles.Input { Number = 0 };
            input.Parameters.Add(new SettingFiles.Parameter(Parameter.InputMode.ToString(), 2));
            var board = new SettingFiles.Board { Address = 0 };
            board.Inputs.Add(input);
            var device = new SettingFiles.Device { Url = "127.0.0.1:10064" };
            device.Boards.Add(board);
            var settings = new SettingFiles.TpcSettings();
            settings.Devices.Add(device);
            using (FileStream stream = File.Create(file))
                new System.Xml.Serialization.XmlSerializer(typeof(SettingFiles.TpcSettings)).Serialize(stream, settings);
            Ui(() => WithPanel(null, true, (panel, system) =>
            {
                Func<Exception> diff = OnDialog<DifferentialModulDialog>(d =>
                {
                    AssertLaidOut(d, "Differential Inputs", "label1", "clbBoardList", "btOK", "btCancel");
                    CheckedListBox boards = Field<CheckedListBox>(d, "clbBoardList");
                    Assert.Equal(new[] { "127.0.0.1:10064  ->  Board: 0" }, boards.Items.Cast<object>().Select(i => i.ToString()));
                    boards.SetItemChecked(0, true);
                    Field<Button>(d, "btOK").PerformClick();
                });
                Assert.True(panel.OpenHardwareSettings(file));
                Assert.Null(diff());
            }));
            Assert.Contains("<HasRealDifferentialInputs>true</HasRealDifferentialInputs>", File.ReadAllText(file));
        }

        [Fact]
        public void Offset_PresetPickedOnACommaDecimalCulture_ReachesTheRecorder()
        {
            Ui(() => WithPanel("127.0.0.1:10068", false, (panel, system) =>
            {
                ClickRow(panel.ChannelList, DeviceRows(panel).Single());
                UpDownEdit offset = Field<UpDownEdit>(Field<InputAmplifierControl>(panel, "inputAmplifierControl1"), "upDownEditOffset");
                System.Globalization.CultureInfo culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try
                {
                    // The preset entries are written with a dot, e.g. "20.0 %".
                    offset.SelectedIndex = offset.Items.IndexOf("20.0 %");
                    Call(Field<TextBox>(offset, "_textBox"), "OnKeyDown", new KeyEventArgs(Keys.Enter));
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = culture;
                }
                Assert.Equal(20.0, system.Devices[0].Boards['B'].Inputs[3].AmplifierSettings.OffsetPercent);
            }));
        }

        [Fact]
        public void OperationMode_EcrSingleChannelPicked_RecorderGetsTheSingleChannelMode()
        {
            Ui(() => WithPanel("127.0.0.1:10069", false, (panel, system) =>
            {
                ClickRow(panel.ChannelList, DeviceRows(panel).Single());
                TimeBaseSettings timeBase = system.Devices[0].Boards['A'].TimeBaseSettings;
                timeBase.TimeBaseMode = TimeBaseMode.Ecr;
                ComboBox mode = Field<ComboBox>(Field<MainTab>(panel, "mainTab1"), "cbOperationMode");
                Pump(() => mode.Items.Count == 5, "the ECR entries in the operation mode list");
                mode.SelectedIndex = mode.Items.IndexOf("ECR Single Ch");
                Assert.Equal(TimeBaseMode.EcrSingleChAffine, timeBase.TimeBaseMode);

                // A recorder put in single block mode (as a settings file can) shows a block mode of one block, which cannot be edited.
                system.Devices[0].Boards['A'].Inputs[0].SetParameter(Parameter.tbTimeBaseMode, (int)TimeBaseMode.SingleBlock);
                Pump(() => mode.Text == "Multi Block" && !Field<Control>(Field<MainTab>(panel, "mainTab1"), "ccMaxNrOfBlks").Enabled, "the single block mode in the time base tab");
            }));
        }
    }
}
