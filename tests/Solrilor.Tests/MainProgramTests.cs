using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Solrilor.Experiment;
using Solrilor.FormulaEditor;
using Solrilor.NetworkTpcFinder;
using Solrilor.Plots;
using Solrilor.TranAX;
using Solrilor.TransPC.ControlPanel;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>
    /// The main program (TranAX): its window as Program.Main makes it, with the recorder system in
    /// TpcSystemHolder and a simulated recorder, stored by the last run, that the window connects.
    /// </summary>
    public class MainProgramTests
    {
        private class DesignTime : LicenseContext
        {
            public override LicenseUsageMode UsageMode => LicenseUsageMode.Designtime;
        }

        /// <summary>The device finder's settings (TpcFinder.xml); the search asks loopback only.</summary>
        private static string FinderSettings => Path.Combine(Solrilor.Utils.ApplicationInfo.ApplicationDataPath, Solrilor.NetworkTpcFinder.FinderEnvironment.SettingFile);

        internal static void WithMainWindow(string url, Action<MainWindow> test)
        {
            File.WriteAllText(FinderSettings, "<TpcFinderSetting><IpName><IPNamePair><DeviceAddress>" + url + "</DeviceAddress></IPNamePair></IpName>"
                + "<SearchAddress><string>127.0.0.1</string></SearchAddress></TpcFinderSetting>");
            UiThread.Run(() =>
            {
                TransPCSystem system = new TransPCSystem();
                TpcSystemHolder.TheTpcSystem = system;
                // The workspace starts MefCore's plug-in scan unless at design time; the scan reads
                // the entry assembly, which the test domain lacks, and Mono raises Application.Idle,
                // where the workspace takes the scan's result, on every thread with a message loop.
                // The add-in test runs the program itself, where the scan finds its entry assembly.
                LicenseContext context = LicenseManager.CurrentContext;
                LicenseManager.CurrentContext = new DesignTime();
                MainWindow created;
                try { created = new MainWindow(); }
                finally { LicenseManager.CurrentContext = context; }
                using (MainWindow window = created)
                {
                    IntPtr handle = window.Handle;
                    system.SynchronizingObject = window;
                    // As Program.Main: the system ends with the control panel, before the window's handle.
                    window.ControlPanel.Disposed += (s, e) => system.Dispose();
                    try
                    {
                        window.Show();
                        DateTime end = DateTime.Now.AddSeconds(20);
                        while (system.Devices.Count == 0 && DateTime.Now < end)
                        {
                            Application.DoEvents();
                            Thread.Sleep(20);
                        }
                        test(window);
                    }
                    finally
                    {
                        // The system posts its status through the window until it is disposed.
                        system.Dispose();
                        TpcSystemHolder.TheTpcSystem = null;
                    }
                }
                // What the window's experiment handling put into the experiment's statics.
                ExperimentSet.CreateDefaultContent = null;
                ExperimentHandle.OpenCustomExperimentDialog = null;
            });
        }

        [Fact]
        public void Start_WorkspaceUnderTheRibbon_ControlPanelDockedWithTheRecorder()
        {
            WithMainWindow("127.0.0.1:10070", window =>
            {
                Assert.Equal(new[] { "Home", "Plug-ins" }, window.Ribbon.Tabs.Select(t => t.Text));
                Assert.Equal(new[] { "Experiment", "Pages", "Formula", "Measurement flow" }, window.Ribbon.Tabs[0].Panels.Select(p => p.Text));
                Assert.True(window.Skeleton.Visible);
                var content = window.Skeleton.DockingManager.Contents.FindUniqueName("controlPanel");
                Assert.Same(window.ControlPanel, content.Control);
                Assert.True(content.Visible);
                Assert.True(window.Skeleton.DockingManager.Contents.FindUniqueName("measurementFlowControl").Visible);
                Assert.Equal("127.0.0.1:10070", TpcSystemHolder.TheTpcSystem.Devices.Single().Url);
                // Written back as it connected, with the settings read.
                Assert.Contains("<string>127.0.0.1</string>", File.ReadAllText(FinderSettings));
            });
        }

        [Fact]
        public void FileButton_OffersTheExperimentCommands_ExitClosesTheWindow()
        {
            WithMainWindow("127.0.0.1:10079", window =>
            {
                var file = window.Ribbon.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).OfType<System.Windows.Forms.Button>().Single(b => b.Text == "File");
                typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(file, new object[] { EventArgs.Empty });
                var items = window.Ribbon.OrbDropDown.Items.OfType<ToolStripMenuItem>().ToList();
                Assert.Equal(window.Ribbon.Tabs[0].Panels[0].Items.Select(i => i.Text).Concat(new[] { "Exit" }), items.Select(i => i.Text));
                items.Last().PerformClick();
                Application.DoEvents();
                Assert.True(window.IsDisposed);
            });
        }

        [Fact]
        public void Record_StartTriggerStopFromTheControlPanel_DisplayDrawsIt_FormulaSavesTpc5()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "rec.tpc5");
            WithMainWindow("127.0.0.1:10073", window =>
            {
                // Pages and formulas live in an experiment, as Program.Main opens its default one.
                string exp = Path.Combine(TestPaths.NewTempDirectory(), "rec.exp", "rec.exp");
                ExperimentHandle.CreateNewExperiment(exp, Path.ChangeExtension(exp, "zip"), null);
                ExperimentHandle.LoadExperiment(exp, true, true, false);
                TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                Click(window, "Waveform");
                var display = window.Skeleton.GetAllWaveformDisplays(false).Single();
                // Input A2 dragged from the control panel onto the display: pressed on its row and moved,
                // dropped where the pointer is at the display's first answer (Mono's drag runs on X events).
                var list = window.ControlPanel.ChannelList;
                var row = list.Nodes.OfType<Solrilor.Controls.Table.Nodes.Group>().Single(n => n.GetType().Name == "DeviceNode").Children[1].Bounds;
                Action<string, int> mouse = (name, dx) => typeof(Control).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(list.Table, new object[] { new MouseEventArgs(MouseButtons.Left, 1,
                    (int)row.X + 60 + dx + list.Table.AutoScrollPosition.X, (int)(row.Y + row.Height / 2) + list.Table.AutoScrollPosition.Y, 0) });
                Cursor.Position = display.PointToScreen(new System.Drawing.Point(display.Width / 2, display.Height / 2));
                QueryContinueDragEventHandler drop = null;
                drop = (s, e) => { e.Action = DragAction.Drop; list.Table.QueryContinueDrag -= drop; };
                list.Table.QueryContinueDrag += drop;
                mouse("OnMouseDown", 0);
                mouse("OnMouseMove", 20);
                var live = (TpcWaveform)display.GetWaveforms().Single();

                Func<string, Control> button = name => (Control)typeof(ControlPanel).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(window.ControlPanel);
                Action<Control> press = b => typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(b, new object[] { EventArgs.Empty });
                press(button("btStartMeasurement"));
                ControlPanelTests.Pump(() => system.Status.IsRecordingActive, "recording started");
                press(button("btSoftwareTrigger"));
                ControlPanelTests.Pump(() => { window.Refresh(); return live.DrawingParts != null && live.DrawingParts.Count > 0; }, "recorded block drawn");
                press(window.ControlPanel.StopButton);
                ControlPanelTests.Pump(() => !system.Status.IsRecordingActive, "recording stopped");
                // Input A2 carries 2 kHz at 1 V: one period (500 samples at 1 MHz) holds its crest.
                Assert.Equal(1.0, Enumerable.Range(0, 500).Max(i => live.GetYFromX(i * 1e-6)[0]), 2);
                double[] recorded = system.Devices[0].Boards['A'].Inputs[1].RecordedBlocks.Last().GetData(DataType.Scaled);

                // The program saves recorder inputs with the formula function SaveFile, run from the
                // formula page's tab menu; its function packages (bin/) are loaded where the plug-in
                // scan, skipped here, ends.
                window.FormulaEditorManager.TraceMath.LoadAllExternalFormulas();
                Click(window, "Formula");
                var page = window.Skeleton.ActiveTabPage;
                var groups = (Solrilor.Skeletons.DisplayPageTabbedGroups)page.Control;
                var tab = groups.ActiveTabPage;
                ((SingleFormelEditor)tab.Control).Text = "SaveFile(\"" + path + "\", \"0A1-4, 0B1-4\")";
                var menu = new ContextMenuStrip();
                var handler = (Delegate)typeof(Crownwood.DotNetMagic.Controls.TabbedGroups).GetField("PageContextMenu", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(groups);
                handler.DynamicInvoke(groups, new Crownwood.DotNetMagic.Controls.TGContextMenuEventArgs(null, tab, menu));
                menu.Items.OfType<ToolStripMenuItem>().Single(i => i.Text == "Calculate current formula").PerformClick();
                ControlPanelTests.Pump(() => File.Exists(path) && !window.FormulaEditorManager.IsCalculating, "formula saved the file");

                using (var handle = Solrilor.HdfFiles.Tpc5FileManager.OpenFileForRead(path, false))
                {
                    var channels = handle.Tpc5File.Measurements.Single().Channels;
                    Assert.Equal(new[] { "A1", "A2", "A3", "A4", "B1", "B2", "B3", "B4" }, channels.Select(c => c.ChannelName.Split(' ')[0]));
                    var block = channels[1].Blocks.Single();
                    double[] saved = block.GetData(0, (int)block.BlockLength, Solrilor.HdfFiles.FileStructure.DataType_File.Volt);
                    Assert.Equal(recorded.Length, saved.Length);
                    Assert.InRange(recorded.Zip(saved, (r, f) => Math.Abs(r - f)).Max(), 0, 1e-6);
                }
            });
        }

        /// <summary>The ribbon button of the main window with this text.</summary>
        internal static RibbonItem Item(MainWindow window, string text)
        {
            return window.Ribbon.Tabs.SelectMany(t => t.Panels).SelectMany(p => p.Items).Single(i => i.Text == text);
        }

        /// <summary>Clicks the ribbon button with this text as a user does.</summary>
        internal static void Click(MainWindow window, string text)
        {
            typeof(RibbonItem).GetMethod("PerformClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Item(window, text), null);
            Application.DoEvents();
        }

        /// <summary>Answers the next text query (rename dialog) with text, or with null the next message box with Yes.</summary>
        private static void AnswerQuery(string text)
        {
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => text == null ? f.GetType().Name == "MessageBoxForm" : f is Solrilor.Skeletons.UserInterface.QueryTextDialog);
                if (dialog == null)
                    return;
                timer.Dispose();
                if (text == null)
                {
                    dialog.DialogResult = DialogResult.Yes;
                    return;
                }
                ((Solrilor.Skeletons.UserInterface.QueryTextDialog)dialog).TextString = text;
                dialog.DialogResult = DialogResult.OK;
            };
            timer.Start();
        }

        [Fact]
        public void Workspace_PagesAndDisplaysFromTheRibbon_RenamedAndClosed()
        {
            WithMainWindow("127.0.0.1:10072", window =>
            {
                // As Program.Main opens its default experiment; the video window first asks for a file.
                string exp = Path.Combine(Path.GetTempPath(), "mainprogram-ws.exp", "ws.exp");
                if (Directory.Exists(Path.GetDirectoryName(exp)))
                    Directory.Delete(Path.GetDirectoryName(exp), true);
                ExperimentHandle.CreateNewExperiment(exp, Path.ChangeExtension(exp, "zip"), null);
                ExperimentHandle.LoadExperiment(exp, true, true, false);
                // The spectrum first: it makes the first page itself.
                var kinds = new[] { "FFT", "Waveform", "Zoom", "XY", "Marker", "Scope", "Scalar table A", "Scalar table B", "Harmonics", "Formula" };
                foreach (string kind in kinds)
                    Click(window, kind);
                // The formula gets a page of its own; a linked display is placed beside its master.
                var pages = window.Skeleton.GetTabPages();
                Assert.Equal(new[] { "HarmonicsTable", "ScalarFunctionTable_A", "ScalarFunctionTable_B", "Scope", "SingleFormelEditor",
                    "WaveformDisplay", "WaveformDisplay", "WaveformDisplay", "WaveformDisplay", "WaveformDisplay" },
                    pages.SelectMany(p => ((Solrilor.Skeletons.DisplayPageTabbedGroups)p.Control).GetTabPages()).Select(p => p.Control.GetType().Name).OrderBy(n => n));
                Assert.Equal(2, pages.Count);
                var page = window.Skeleton.ActiveTabPage;

                AnswerQuery("Renamed");
                Click(window, "Rename page");
                Assert.Equal("Renamed", page.Title);
                AnswerQuery(null);
                Click(window, "Close page");
                Assert.DoesNotContain(page, window.Skeleton.GetTabPages());
                Assert.True(page.IsDisposed);
            });
        }

        /// <summary>The display kinds on the workspace's pages, page by page.</summary>
        private static string[] PageKinds(MainWindow window) => window.Skeleton.GetTabPages().Select(p =>
            string.Join(",", ((Solrilor.Skeletons.DisplayPageTabbedGroups)p.Control).GetTabPages().Select(d => d.Control is WaveformDisplay w ? w.Mode.ToString() : d.Control.GetType().Name))).ToArray();

        private static string[] Entries(string zip)
        {
            using (var archive = System.IO.Compression.ZipFile.OpenRead(zip))
                return archive.Entries.Select(e => e.FullName).ToArray();
        }

        [Fact]
        public void Experiment_FromTemplateSavedAsSet_OpenedInAFreshStart_WithExternals()
        {
            string dir = TestPaths.NewTempDirectory();
            string setFile = Path.Combine(dir, "Set.zip"), packageFile = Path.Combine(dir, "Package.zip");
            string[] kinds = null;
            WithMainWindow("127.0.0.1:10074", window =>
            {
                // The new experiment dialog's Empty template.
                string template = Path.Combine(dir, "Empty.zip"), exp = Path.Combine(dir, "Run.exp", "Run.exp");
                using (ExperimentSet set = ExperimentSet.OpenExperimentSet(template))
                    set.CreateValidEmptyConfiguration();
                ExperimentHandle.CreateNewExperiment(exp, Path.ChangeExtension(exp, "zip"), template);
                ExperimentHandle.LoadExperiment(exp, true, true, false);
                foreach (string kind in new[] { "Waveform", "FFT", "Scalar table A", "Formula" })
                    Click(window, kind);
                kinds = PageKinds(window);
                // The spectrum of the recorder's input A1, as dropped from the control panel.
                window.Skeleton.GetAllWaveformDisplays(WaveformDisplay.WfmSlaveMode.FFT).Single().MainDrawingBase
                    .AddCurve(new TpcFftWaveform(0, 'A', 0), new System.Drawing.Point(0, 0), true, -1);

                ViewerTests.AnswerFileDialog(setFile);
                Click(window, "Save experiment set as");
                // The program goes on in the set's own experiment folder (Set.exp beside it).
                Assert.Equal(Path.Combine(dir, "Set.exp", "Set.zip"), ExperimentHandle.ExperimentSetFilepath);
                File.WriteAllText(Path.Combine(ExperimentHandle.ExperimentPath, "data", "run1.tpc5"), "data");
                ViewerTests.AnswerFileDialog(packageFile);
                Click(window, "Save with externals");
                ExperimentHandle.Reset();
            });
            // The set holds layout, flow, the recorder's settings, colours and the formula; the package the data.
            Assert.Empty(new[] { "Set.lay", "Set.mfc", "Set.tps.xml", "Set.ctf" }.Except(Entries(setFile)));
            Assert.Contains(Entries(setFile), e => e.EndsWith(".for"));
            Assert.Contains("data/run1.tpc5", Entries(packageFile));
            WithMainWindow("127.0.0.1:10074", window =>
            {
                ViewerTests.AnswerFileDialog(Path.Combine(dir, "Set.exp", "Set.zip"));
                Click(window, "Open experiment set");
                Assert.Equal(kinds, PageKinds(window));
                Assert.Contains("ScalarFunctionTable_A", kinds[0]);
                // The FFT display comes back in its mode, linked to the waveform display, with the spectrum of input A1.
                var fft = window.Skeleton.GetAllWaveformDisplays(WaveformDisplay.WfmSlaveMode.FFT).Single();
                Assert.Same(window.Skeleton.GetAllWaveformDisplays(WaveformDisplay.WfmSlaveMode.Normal).Single(), fft.Master);
                Assert.Same(TpcSystemHolder.TheTpcSystem.GetInput(0, 'A', 0),
                    ((Solrilor.DataSources.TpcInputDataSource)fft.GetWaveforms().Single().DataSource.FirstLinkedDataSource).Input);
                ExperimentHandle.Reset();
            });
        }

        /// <summary>The domain the add-in test runs the program in (UiThread starts no loop there).</summary>
        internal const string ProgramDomain = "TranAX";

        /// <summary>
        /// The main program as a user starts it (Main of bin/TranAX.exe, in a domain of its own,
        /// whose entry assembly it becomes): its plug-in scan (042 MefCore) runs without error and
        /// puts SGA2 of bin/Plugins/TranAX into the Plug-ins tab, whose button docks it.
        /// </summary>
        [Fact]
        public void AddIn_SGA2FromThePluginFolder_ButtonInThePluginTabDocksIt()
        {
            // The device finder the program opens at its start searches loopback only: TpcFinder.xml,
            // read before the start, when the domain's settings folder is XDG_CONFIG_HOME itself.
            string configHome = TestPaths.NewTempDirectory();
            File.WriteAllText(Path.Combine(configHome, FinderEnvironment.SettingFile),
                "<TpcFinderSetting><SearchAddress><string>127.0.0.1</string></SearchAddress></TpcFinderSetting>");
            string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            string oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", configHome);
            try
            {
                AppDomain domain = AppDomain.CreateDomain(ProgramDomain, null, AppDomain.CurrentDomain.SetupInformation);
                domain.DoCallBack(Setting.LoadSetting);
                var program = new Thread(() => domain.ExecuteAssembly(Path.Combine(TestPaths.BinDirectory, "TranAX.exe"))) { IsBackground = true };
                program.Start();
                domain.DoCallBack(ReadThePluginTab);
                Assert.Equal("SGA2 Configuration", domain.GetData("buttons"));
                Assert.Equal(true, domain.GetData("docked"));
                // The scan's trace in the program's log: no part of it failed.
                string log = File.ReadAllText(Directory.GetFiles(Path.Combine(configHome, "TranAX"), "TranAX-*.log").Single());
                Assert.Contains("Load AddIn 'Solrilor.SGA2.AddIn'", log);
                Assert.DoesNotContain("Error during loading plugin", log);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldDataHome);
            }
        }

        /// <summary>
        /// In the program's domain: once its window has taken the scan's add-ins, notes the buttons of
        /// the Plug-ins tab, presses SGA2's and notes whether its form docked, and ends the program.
        /// </summary>
        private static void ReadThePluginTab()
        {
            MainWindow window = null;
            for (int i = 0; i < 3000 && window == null; i++)
            {
                Thread.Sleep(20);
                window = Application.OpenForms.OfType<MainWindow>().FirstOrDefault(w => w.IsHandleCreated && w.Skeleton.TaskLoadingPlugins == null);
            }
            window.Invoke(new Action(() =>
            {
                AppDomain.CurrentDomain.SetData("buttons", string.Join(",", window.PluginTab.Panels.SelectMany(p => p.Items).Select(b => b.Text)));
                // The button docks the add-in's form in the workspace.
                Click(window, "SGA2 Configuration");
                var content = window.Skeleton.DockingManager.Contents.Single(c => c.Title == "SGA2 Configuration");
                AppDomain.CurrentDomain.SetData("docked", content.Control.Visible && content.Control.TopLevelControl == window);
                // Closes the window (and the device finder over it, if open). Mono's loop of Main
                // goes on without forms, so the program's thread is not waited for.
                Application.Exit();
            }));
        }

        [Fact]
        public void LinkedDisplays_FFTAndTableAOfWaveform1_FormulaAddsItsTrace()
        {
            WithMainWindow("127.0.0.1:10076", window =>
            {
                // Formula results land in the experiment's folder, as in Program.Main's default experiment.
                string exp = Path.Combine(TestPaths.NewTempDirectory(), "link.exp", "link.exp");
                ExperimentHandle.CreateNewExperiment(exp, Path.ChangeExtension(exp, "zip"), null);
                ExperimentHandle.LoadExperiment(exp, true, true, false);
                Click(window, "Waveform");
                var waveform = window.Skeleton.GetAllWaveformDisplays(false).Single();
                waveform.AddFile(ScalarTablesTests.WriteFile(1000, 1000, ScalarTablesTests.Channel("Ch1", "V", ScalarTablesTests.Sine)));
                Click(window, "Scalar table A");
                Click(window, "FFT");
                var table = window.Skeleton.GetAllScalarFunctionTables_A(false).Single();
                var fft = window.Skeleton.GetAllWaveformDisplays(WaveformDisplay.WfmSlaveMode.FFT).Single();
                Assert.Same(waveform, fft.Master);
                Assert.Equal("Waveform 1", fft.DependentWindow.WindowName);
                Assert.Same(waveform, table.WfmDisplayInstance);
                // The table's first column is the trace's value at cursor A: the 5 Hz sine's crest at 0.05 s.
                waveform.SetCursorA(0.05);
                ControlPanelTests.Pump(() => { Application.RaiseIdle(EventArgs.Empty); return Math.Abs(table.GetScalarValueDouble(1, 0) - 1) < 1e-3; }, "table value");

                var manager = window.FormulaEditorManager;
                manager.TraceMath.LoadAllExternalFormulas();
                var finished = new ManualResetEvent(false);
                manager.CalculationFinished += (s, e) => finished.Set();
                var editor = manager.CreateFormulaEditor();
                editor.Text = "a = Sinus(1, 1000, 0, 100000, 1000)\r\nAddWaveform(\"Waveform 1\", 0, 0, 0, a)";
                Assert.Null(manager.StartCalculation(new Solrilor.FormulaEditor.FormulaContext(), editor));
                ControlPanelTests.Pump(() => finished.WaitOne(0), "formula calculated");
                // Sinus takes frequency, phase and a sample count (035's order): 1000 samples of 1 kHz at 100 kHz,
                // whose crest at a quarter period is read back from the file the formula wrote.
                var trace = waveform.GetWaveforms().Single(w => w.LegendText.StartsWith("a "));
                Assert.Equal(1.0, trace.GetYFromX(0.00025).Single(), 3);
            });
        }

        [Fact]
        public void FormulaFunctions_SetAndGetTheActiveTabPage()
        {
            WithMainWindow("127.0.0.1:10075", window =>
            {
                Click(window, "Waveform");
                Click(window, "Scalar table A");
                var page = window.Skeleton.ActiveTabPage;
                string waveform = ((Solrilor.Skeletons.DisplayPageTabbedGroups)page.Control).GetTabPages()[0].Title;
                // The functions beside the program, loaded as after the plug-in scan.
                var manager = window.FormulaEditorManager;
                manager.TraceMath.LoadAllExternalFormulas();
                var finished = new ManualResetEvent(false);
                manager.CalculationFinished += (s, e) => finished.Set();
                var editor = manager.CreateFormulaEditor();
                editor.Text = "ok = SetActiveTabPage(\"" + waveform + "\")\r\nname = GetActiveTabPage()\r\nmissing = SetActiveTabPage(\"none\")";
                Assert.Null(manager.StartCalculation(new Solrilor.FormulaEditor.FormulaContext(), editor));
                // SetActiveTabPage switches on this (the UI) thread.
                DateTime end = DateTime.Now.AddSeconds(30);
                while (!finished.WaitOne(20) && DateTime.Now < end)
                    Application.DoEvents();
                var symbols = manager.FormulaCalculation.Context.GlobalScope.Symbols;
                Assert.True(symbols["ok"].BoolValue);
                Assert.Equal(page.Title + "|" + waveform, symbols["name"].StringValue);
                Assert.False(symbols["missing"].BoolValue);
            });
        }
    }
}

