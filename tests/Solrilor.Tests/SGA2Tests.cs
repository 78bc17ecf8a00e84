using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Solrilor.AddIn;
using Solrilor.AddIn.Host;
using Solrilor.AddIn.Layout;
using Solrilor.SGA2;
using Solrilor.SGA2.Xml;
using Solrilor.Utils;
using Xunit;

namespace Solrilor.Tests
{
    public class SGA2Tests
    {
        class Importer
        {
            [ImportMany]
            public List<Lazy<IAddIn, IAddInMetaData>> ControlList = null;
        }

        /// <summary>
        /// The main program's side: exported as IHost only by implementing it ([InheritedExport]).
        /// </summary>
        public class TestHost : IHost
        {
            public readonly List<string> Windows = new List<string>();
            private readonly RibbonTab _tab = new RibbonTab();
            private readonly RibbonPanel _panel = new RibbonPanel();

            public T GetService<T>() => default(T);
            public Ribbon Ribbon => null;
            public RibbonTab PluginTab => _tab;
            public RibbonPanel PluginPanel => _panel;
            public CustomControlDescription GetCustomDescription(Type addIn, Type control) =>
                new CustomControlDescription(addIn.GUID.ToString(), control.GUID.ToString(), addIn.Assembly.Location);
            public void CreateTabPage(string title, Control control, CustomControlDescription desc) { }
            public Form CreateWindow(string title, Control control, bool modal, CustomControlDescription desc) => null;
            public void CreateDockableWindow(string title, Control control, CustomControlDescription desc) { }
            public IDockableWindow CreateDockableWindow(string title, Control control, CustomControlDescription desc, DockLocation dockLocation) => null;
            public void CreateSingleDockableWindow(string title, Control control, CustomControlDescription desc) =>
                Windows.Add(title + "|" + desc.UniqueNameAddIn + "|" + desc.UniqueNameControl);
            public IDockableWindow CreateSingleDockableWindow(string title, Control control, CustomControlDescription desc, DockLocation dockLocation) => null;
            public void SetArgument(string argument) { }
            public string Language => "en";
        }

        static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        static void PumpUntil(Func<bool> done)
        {
            var watch = Stopwatch.StartNew();
            while (!done() && watch.ElapsedMilliseconds < 15000)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        /// <summary>
        /// Docks the form into a host window as a dock host does, with AppConfig.xml naming the port
        /// (read when the form's handle is made), and waits until the port is listed.
        /// </summary>
        static Form Dock(Form1 form, XmlApplicationSettings settings)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), ApplicationInfo.AssemblyCompany, form.ProductName);
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "AppConfig.xml"), ObjectHelper.SerializeObjectUTF8(settings));
            var window = new Form { Width = 800, Height = 700 };
            form.TopLevel = false;
            form.Dock = DockStyle.Fill;
            window.Controls.Add(form);
            form.Show();
            window.Show();
            PumpUntil(() => Field<ComboBox>(form, "cbComPorts").Items.Cast<SerialItem>().Any(i => i.ComPort == settings.ComPort));
            return window;
        }

        /// <summary>
        /// Runs the test on the run's UI thread (a form of another thread races it for the X
        /// connection: a TextBox scrolled there waited forever for its expose event).
        /// </summary>
        static void WithConfigHome(Action test)
        {
            string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", TestPaths.NewTempDirectory());
            try { UiThread.Run(test); }
            finally { Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome); }
        }

        static SgaChannelUserControl ChannelControl(Form1 form, int module, int channel) =>
            (SgaChannelUserControl)Field<TabControl>(form, "tabControl1").TabPages[module].Controls[0].Controls[channel];

        [Fact]
        public void AddIn_FoundByMef_ConnectsDemoDevice_SetsBridgeAndGain_SavesAndLoadsSgaFileAndLayout() => WithConfigHome(() =>
        {
            // MefCore's catalogs: the add-in among bin/*.exe, the host's IHost export (TestHost).
            var catalog = new AggregateCatalog(new DirectoryCatalog(TestPaths.BinDirectory, "Solrilor.SGA2.exe"), new TypeCatalog(typeof(TestHost)));
            using (var container = new CompositionContainer(catalog))
            {
                var importer = new Importer();
                container.ComposeParts(importer);
                var found = importer.ControlList.Single(item => item.Value.GetType().GUID == new Guid("7E136E8C-C943-42C9-B32F-0639627DD846"));
                Assert.Equal("SGA2", found.Metadata.Name);
                found.Value.LoadAddIn();

                var host = (TestHost)((Solrilor.SGA2.AddIn)found.Value).Host;
                var button = (RibbonButton)host.PluginPanel.Items.Single();
                typeof(RibbonItem).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(button, new object[] { EventArgs.Empty });
                string formUid = typeof(Form1).GUID.ToString();
                Assert.Equal("SGA2 Configuration|" + found.Value.GetType().GUID + "|" + formUid, host.Windows.Single());
                var form = (Form1)found.Value.CreateControl(formUid, out string title);

                using (Dock(form, new XmlApplicationSettings { ComPort = "COM666" }))
                {
                    Field<Button>(form, "btConnect").PerformClick();
                    Assert.IsType<SgaDemoDevice>(form.Device);
                    Assert.Equal(new[] { "A", "B" }, Field<TabControl>(form, "tabControl1").TabPages.Cast<TabPage>().Select(p => p.Text));

                    // The user sets channel 2 of module B to a half bridge with gain 100.
                    SgaChannelUserControl control = ChannelControl(form, 1, 2);
                    Field<RadioButton>(control, "rbtHalfBridge").Checked = true;
                    Field<RadioButton>(control, "rbtGain100").Checked = true;
                    ISgaChannel channel = form.Device.Modules[1].Channels[2];
                    Assert.Equal(BridgeMode.HalfOrQuarter, channel.GetBridgeMode());
                    Assert.Equal(100, channel.GetGain());

                    string file = Path.Combine(TestPaths.NewTempDirectory(), "bridge.sga");
                    form.SaveConfiguration(file);
                    string layout = form.GetXmlLayout(null, false);
                    Assert.Contains("<BridgeMode>HalfOrQuarter</BridgeMode>", File.ReadAllText(file));

                    Field<RadioButton>(control, "rbtFullBridge").Checked = true;
                    Field<RadioButton>(control, "rbtGain1").Checked = true;
                    form.LoadConfiguration(file, false);
                    Assert.Equal(BridgeMode.HalfOrQuarter, channel.GetBridgeMode());
                    Assert.True(Field<RadioButton>(control, "rbtGain100").Checked);
                    Assert.Equal(file, form.LastConfig);

                    // The host's layout restores the same settings.
                    channel.SetGain(10);
                    form.SetXmlLayout(null, layout);
                    Assert.Equal(100, channel.GetGain());
                }
                found.Value.RemoveAddIn();
                Assert.Empty(host.PluginPanel.Items);
            }
        });

        /// <summary>
        /// The serial path: the SGA2 stand-in (stubs/SgaDevice) answers on a pseudo terminal named as
        /// the settings' port. Mono opens a serial port only where the modem-line ioctls work, which a
        /// pty lacks, so the test runs itself again in a mono with stubs/SgaDevice/modemlines.c
        /// preloaded.
        /// </summary>
        [Fact]
        public void SerialDevice_OnPty_Found_BroadcastPerModule_RawCommands()
        {
            string link = Environment.GetEnvironmentVariable("SGA2_TEST_PORT");
            if (link != null)
            {
                WithConfigHome(() => RunOnSerialDevice(link));
                return;
            }
            string dir = TestPaths.NewTempDirectory(), stubs = Path.Combine(TestPaths.BinDirectory, "..", "stubs", "SgaDevice");
            link = Path.Combine(dir, "ttySGA2");
            using (Process gcc = Process.Start("gcc", "-shared -fPIC -o \"" + dir + "/libsgamodemlines.so\" \"" + stubs + "/modemlines.c\" -ldl"))
                gcc.WaitForExit();
            using (Process device = Process.Start(new ProcessStartInfo("python3", "\"" + stubs + "/sga_device.py\" \"" + link + "\"") { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                try
                {
                    Assert.Equal(link, device.StandardOutput.ReadLine());
                    var info = new ProcessStartInfo("mono", "\"" + Environment.GetCommandLineArgs()[0] + "\" \"" + typeof(SGA2Tests).Assembly.Location + "\" -noshadow -verbose -method " + typeof(SGA2Tests).FullName + "." + nameof(SerialDevice_OnPty_Found_BroadcastPerModule_RawCommands))
                    { UseShellExecute = false, RedirectStandardOutput = true };
                    info.EnvironmentVariables["LD_PRELOAD"] = Path.Combine(dir, "libsgamodemlines.so");
                    info.EnvironmentVariables["SGA2_TEST_PORT"] = link;
                    // Under load, Mono's first connection to the X server fails now and then (it
                    // has nothing to do with the device); such a run is started once more.
                    string output = "Could not open display";
                    for (int attempt = 0; attempt < 3 && output.Contains("Could not open display"); attempt++)
                    {
                        using (Process run = Process.Start(info))
                        {
                            var reading = run.StandardOutput.ReadToEndAsync();
                            // Mono may hang unloading the test domain after the test; its result
                            // lines are out by then.
                            if (!run.WaitForExit(180000))
                                run.Kill();
                            output = reading.Result;
                        }
                    }
                    Assert.True(output.Contains("[FINISHED]") && !output.Contains("[FAIL]"), output);
                }
                finally
                {
                    device.Kill();
                }
            }
        }

        static void RunOnSerialDevice(string link)
        {
            var form = new Form1 { IsAddIn = true };
            using (Dock(form, new XmlApplicationSettings { ComPort = link, EnableSerialLogger = true }))
            {
                var item = (SerialItem)Field<ComboBox>(form, "cbComPorts").SelectedItem;
                Assert.Equal("Solrilor SGA2", item.Description);
                Field<Button>(form, "btConnect").PerformClick();
                var sga = Assert.IsType<SgaDevice>(form.Device);
                Assert.Equal(4, sga.Modules.Single().Channels.Count);

                // Per module: a gain set on channel 0 goes to all four and their controls follow.
                form.BroadcastType = BroadcastType.PerModule;
                Field<RadioButton>(ChannelControl(form, 0, 0), "rbtGain10").Checked = true;
                Assert.All(sga.Modules[0].Channels, c => Assert.Equal(10, c.GetGain()));
                Assert.True(Field<RadioButton>(ChannelControl(form, 0, 3), "rbtGain10").Checked);

                // Auto offset: the last value while the module is busy (100 ms), then about zero.
                ISgaChannel channel = sga.Modules[0].Channels[1];
                double before = channel.GetValue();
                channel.AutoOffset();
                Assert.Equal(before, channel.GetValue());
                Thread.Sleep(150);
                Assert.InRange(channel.GetValue(), -0.01, 0.01);

                // A gain the module refuses raises the channel's error and leaves the gain.
                bool error = false;
                channel.ErrorHappened += (s, e) => error = true;
                channel.SetGain(7);
                Assert.True(error);
                Assert.Equal(10, channel.GetGain());

                // The command box: a reply is logged, a refused value is reported.
                TextBox log = Field<TextBox>(form, "tbSerialOutput");
                Field<TextBox>(form, "tbSendCommand").Text = "ADD:0;GETGAIN:3;GETBRIDGE:3;";
                Field<Button>(form, "btSendCommand").PerformClick();
                Assert.Contains("-> 10", log.Text);
                Field<TextBox>(form, "tbSendCommand").Text = "ADD:0;SETGAIN:3,7;";
                Field<Button>(form, "btSendCommand").PerformClick();
                Assert.Contains("Error: Command not recognized", log.Text);
                Assert.Equal(10, sga.Modules[0].Channels[3].GetGain());
            }
        }
    }
}
