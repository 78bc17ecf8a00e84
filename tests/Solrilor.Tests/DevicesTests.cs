using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Solrilor.Devices.Finder;
using Solrilor.NetworkTpcFinder;
using Solrilor.Utils.Network;
using Solrilor.VirtualSystem.Interfaces;
using Xunit;

namespace Solrilor.Tests
{
    /// <summary>
    /// 002 device finders, 016 virtual system helpers, 032 network recorder search.
    /// </summary>
    public class DevicesTests
    {
        static readonly int[] ServerPorts = { 10020, 10025 };

        /// <summary>
        /// Every control panel that loads starts a search on the finder's client port, which it
        /// retries for about ten seconds, one second apart, while nothing answers; a second search
        /// cannot bind that port. One left running by an earlier test has ended once the port has
        /// stayed free for longer than a pause between its tries.
        /// </summary>
        static void WaitUntilNoSearchRuns()
        {
            DateTime free = DateTime.Now;
            for (DateTime end = free.AddSeconds(60); DateTime.Now - free < TimeSpan.FromSeconds(1.5) && DateTime.Now < end; System.Threading.Thread.Sleep(50))
            {
                try
                {
                    new System.Net.Sockets.UdpClient(NetworkHelper.ClientPort).Close();
                }
                catch (System.Net.Sockets.SocketException)
                {
                    free = DateTime.Now;
                }
            }
        }

        /// <summary>
        /// The search as the control panel's finder makes it: repeated while it finds nothing.
        /// </summary>
        static IList<DeviceInformation> Search()
        {
            IList<DeviceInformation> found = NetworkHelper.SearchAllDevices(NetworkHelper.ClientPort, ServerPorts);
            for (int attempts = 0; found.Count == 0 && attempts < 10; attempts++)
                found = NetworkHelper.SearchAllDevices(NetworkHelper.ClientPort, ServerPorts);
            return found;
        }

        [Fact]
        public void Finder_HostLoadsFinderPluginsFromItsFolder_AndPrintsTheDeviceTree()
        {
            // The stand-in plug-in's finder searches loopback only (TpcFinder.xml in the host's
            // settings folder), where the responder answers for the recorder 127.0.0.1:10111.
            string configHome = TestPaths.NewTempDirectory();
            string settings = Directory.CreateDirectory(Path.Combine(configHome, "Solrilor", "Solrilor")).FullName;
            File.WriteAllText(Path.Combine(settings, FinderEnvironment.SettingFile),
                "<TpcFinderSetting><SearchAddress><string>127.0.0.1</string></SearchAddress></TpcFinderSetting>");
            WaitUntilNoSearchRuns();
            Process responder = Process.Start(new ProcessStartInfo(Path.Combine(TestPaths.BinDirectory, "tpcaccess-responder"), "10111") { UseShellExecute = false });
            try
            {
                string output = TestPaths.RunProgram("DeviceHost.exe", "", info => info.EnvironmentVariables["XDG_CONFIG_HOME"] = configHome);

                // The only finder in bin/: no test class among the plug-ins.
                Assert.Matches(@"\ASolrilor\.Stubs\.TpcDevicePlugin\.TpcAccessFinder\n  TpcAccess \d+ at 127\.0\.0\.1:10111\n    board 0: inputs 0 1 2 3\n    board 1: inputs 0 1 2 3\n\z", output.Replace("\r", ""));
            }
            finally
            {
                responder.Kill();
                responder.WaitForExit();
            }
        }

        [Fact]
        public void Devices_HostConnectsRecorderThroughPlugin_SetsParameter_MeasuresAndReadsBlock()
        {
            string home = TestPaths.NewTempDirectory();
            string output = TestPaths.RunProgram("DeviceHost.exe", "connect TpcAccess 127.0.0.1:10110 tbScopeSingleShot=1 tbSamplingFrequency=100000",
                info => info.EnvironmentVariables["HOME"] = home).Replace("\r", "");

            Assert.Contains("at 127.0.0.1:10110\n  board 0: inputs 0 1 2 3\n  board 1: inputs 0 1 2 3\n", output);
            Assert.Contains("  board 1 tbSamplingFrequency: set True, reads 100000\n", output);
            Assert.Contains("start: True\ntrigger: True\nstop: True\n", output);
            // Input n of the recorder stand-in records a sine of (n + 1) * 0.5 V, read back from
            // the device's local buffer file.
            Assert.Contains("  board 0 input 0 block 0: 4096 samples at 100000 Hz, min -0.500 max 0.500\n", output);
            Assert.Contains("  board 1 input 0 block 0: 4096 samples at 100000 Hz, min -2.500 max 2.500\n", output);
            Assert.True(File.Exists(Path.Combine(home, "Solrilor", "Measurement_127.0.0.1:10110.tpc5")));
        }

        [Fact]
        public void Finder_InfosCompareByTheirEntries()
        {
            Assert.Equal(new ConnectionInfo("Sim", "7"), new ConnectionInfo("Sim", "7"));
            Assert.NotEqual(new ConnectionInfo("Sim", "7"), new ConnectionInfo("Sim", "8"));
            Assert.NotEqual(new ConnectionInfo("Sim", "7"), new ConnectionInfo("Other", "7"));
            // Boards and inputs lie outside the entries, so they do not count.
            Assert.Equal(new DeviceInfo("sim://7", "7", new List<BoardInfo> { new BoardInfo(0, new List<InputInfo> { new InputInfo(0) }) }), new DeviceInfo("sim://7", "7", new List<BoardInfo>()));
            Assert.Equal("7", new ConnectionInfo("Sim", "7").DeviceId);
        }

        [Fact]
        public void Devices_InputBlocksFollowEntriesRemovedFromTheTimeMetaDataList()
        {
            // A board's inputs show the entries of its time meta data list as blocks.
            var list = new Solrilor.Devices.TimeMetaDataList(null, 0);
            var board = new Solrilor.Devices.Board(null, new BoardInfo(0, new List<InputInfo> { new InputInfo(0) }), list);
            var entries = Enumerable.Range(0, 5).Select(i => new Solrilor.Devices.TimeMetaData { BlockLength = i }).ToList();
            list.MetaData.AddRange(entries);

            list.MetaData.Remove(entries[1]);
            list.MetaData.RemoveRange(1, 2);
            list.MetaData.RemoveAll(entry => entry == entries[4]);

            Assert.Equal(new[] { entries[0] }, board.Inputs[0].Blocks.Select(block => block.TimeMetaData));
        }

        /// <summary>
        /// Runs the search against a recorder answering on 127.0.0.1:10020 the way 009's
        /// UdpBroadcastServer does, with the search pointed at loopback by TpcFinder.xml.
        /// </summary>
        static T WithRecorder<T>(string reply, Func<T> search)
        {
            string configHome = TestPaths.NewTempDirectory();
            string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            var server = new UdpBroadcastServer(10020) { GetMessageInjector = () => reply };
            server.Open();
            try
            {
                WaitUntilNoSearchRuns();
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
                File.WriteAllText(Path.Combine(Solrilor.Utils.ApplicationInfo.ApplicationDataPath, FinderEnvironment.SettingFile),
                    "<TpcFinderSetting><SearchAddress><string>127.0.0.1</string></SearchAddress></TpcFinderSetting>");
                Setting.LoadSetting();
                return search();
            }
            finally
            {
                server.Close();
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
                Setting.Settings = new Setting.TpcFinderSetting();
            }
        }

        [Fact]
        public void NetworkFinder_FindsRecorderOnLoopback_ResolvesItAndRemembersTheChoice()
        {
            string savedXml = null;
            var found = WithRecorder("TPC_MESSAGE;NAME=Rec1;DESC=Sim;PORT=10010;ID=1234567;TRANET=1;ISVHM=0", () =>
            {
                var devices = Search();
                var resolved = NetworkHelper.ResolveIPConnectivity(NetworkHelper.ClientPort, ServerPorts, "127.0.0.1:10010");
                Assert.Equal("127.0.0.1:10010", resolved.DeviceAddress);

                // The chosen devices go to TpcFinder.xml and are found again after a reload.
                Setting.Settings.IpName = new DeviceInformationList(devices.ToList()).GetDeviceNames();
                Setting.SaveSetting();
                savedXml = File.ReadAllText(Path.Combine(Solrilor.Utils.ApplicationInfo.ApplicationDataPath, FinderEnvironment.SettingFile));
                Setting.Settings = new Setting.TpcFinderSetting();
                Setting.LoadSetting();
                Assert.Equal(1, new DeviceInformationList(devices.ToList()).Find(Setting.Settings.IpName).Count);
                return devices;
            });

            var device = Assert.Single(found);
            Assert.Equal("127.0.0.1:10010", device.DeviceAddress);
            Assert.Equal("Rec1", device.DeviceName);
            Assert.Equal("00-00-00-12-D6-87", device.DeviceMac);
            Assert.True(device.IsTraNET);
            Assert.False(device.IsVhm);
            Assert.Contains("<DeviceAddress>127.0.0.1:10010</DeviceAddress>", savedXml);
        }

        [Fact]
        public void NetworkFinder_VhmReplyGivesServiceAddress_SecondPortGivesSecondDevice()
        {
            var found = WithRecorder("TPC_MESSAGE;NAME=Vhm;DESC=V;PORT=10030;PORT2=10031;ID=1;TRANET=0;ISVHM=1;SERVICEPORT=9000",
                Search);

            Assert.Equal(new[] { "net.tcp://127.0.0.1:10030/VhmTpcAccess", "net.tcp://127.0.0.1:10031/VhmTpcAccess" },
                found.Select(d => d.DeviceAddress));
            Assert.All(found, d => Assert.True(d.IsVhm && d.IsDevice2In1 && d.VhmServicePort == 9000));
        }

        [Fact]
        public void NetworkFinder_MalformedReplySkipsThatReplyOnly_TheNextDeviceIsListed()
        {
            // Two devices answer each search on port 10025: a VHM whose reply lacks its service
            // port, then a recorder.
            var devices = new System.Net.Sockets.UdpClient(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 10025));
            var answering = System.Threading.Tasks.Task.Run(() =>
            {
                try
                {
                    for (var from = new System.Net.IPEndPoint(0, 0); ; )
                        if (System.Text.Encoding.ASCII.GetString(devices.Receive(ref from)) == "GET")
                            foreach (string reply in new[] { "TPC_MESSAGE;NAME=Vhm;DESC=V;PORT=10030;ID=1;TRANET=0;ISVHM=1",
                                                             "TPC_MESSAGE;NAME=Rec2;DESC=Sim;PORT=10010;ID=2;TRANET=0;ISVHM=0" })
                                devices.Send(System.Text.Encoding.ASCII.GetBytes(reply), reply.Length, from);
                }
                catch (Exception)
                {
                    // closed
                }
            });
            try
            {
                var found = WithRecorder(null, Search);

                Assert.Equal("Rec2", Assert.Single(found).DeviceName);
            }
            finally
            {
                devices.Close();
                answering.Wait();
            }
        }

        [Fact]
        public void NetworkFinder_NoRecorderAnswering_GivesEmptyListAndNoResolve()
        {
            var result = WithRecorder(null, () =>
            {
                Assert.Null(NetworkHelper.ResolveIPConnectivity(NetworkHelper.ClientPort, ServerPorts, "127.0.0.1:10010"));
                Assert.Null(NetworkHelper.ResolveIPConnectivity(NetworkHelper.ClientPort, ServerPorts, "no address"));
                return NetworkHelper.SearchAllDevices(NetworkHelper.ClientPort, new[] { 10025 });
            });
            Assert.Empty(result);
        }

        [Fact]
        public void VirtualSystem_BoardConfigMapsVirtualInputsToBoardLinks()
        {
            var config = new BoardConfig();
            var second = new BoardLink { StartInput = 4, NrOfInputs = 4 };
            var first = new BoardLink { StartInput = 0, NrOfInputs = 4 };
            config.BoardLinks.Add(second);
            config.BoardLinks.Add(first);

            Assert.Same(first, config.BoardLinks[0]);
            Assert.Same(first, config.GetBoardLink(3));
            Assert.Same(second, config.GetBoardLink(4));
            Assert.Same(second, config.GetBoardLink(7));
            Assert.Null(config.GetBoardLink(8));
            Assert.Same(second, config.GetNextBoardLink(1));
            Assert.Null(config.GetNextBoardLink(4));
            Assert.Equal(6, second.GetVirtualInputIndex(2));
        }

        [Fact]
        public void VirtualSystem_Log4NetHelperWritesItsFile()
        {
            string path = Path.Combine(TestPaths.NewTempDirectory(), "vhm.log");
            new Log4NetHelper(path, "%level %message%newline", false).Write("board linked");
            Assert.Contains("INFO board linked", File.ReadAllText(path));
        }
        [Fact]
        public void Layout_PanelSavedAsXml_IsRebuiltFromIt()
        {
            UiThread.Run(() =>
            {
                var table = new System.Windows.Forms.TableLayoutPanel { Name = "table", ColumnCount = 2, RowCount = 1 };
                table.Controls.Add(new System.Windows.Forms.Label { Name = "lbl", Text = "Range" }, 0, 0);
                table.Controls.Add(new System.Windows.Forms.CheckBox { Name = "chk", Text = "Invert" }, 1, 0);
                var panel = new System.Windows.Forms.GroupBox { Name = "root", Text = "Input" };
                panel.Controls.Add(table);

                string xml = Solrilor.Devices.Layout.WinFormsLayoutHelper.SerializeLayout(panel, c => c.Name == "chk" ? "Invert" : null);
                Assert.Contains("<ParameterId>Invert</ParameterId>", xml);

                var rebuilt = new System.Windows.Forms.GroupBox();
                var readIds = new List<string>();
                Solrilor.Devices.Layout.WinFormsLayoutHelper.DeserializeLayout(xml, rebuilt, new Solrilor.Devices.Layout.LayoutDeserializeSettings(
                    (c, id) => readIds.Add(c.Name + "=" + id),
                    (type, size, location, parent) =>
                    {
                        // As a host's factory does: the new control goes into its parent.
                        var control = (System.Windows.Forms.Control)Activator.CreateInstance(type);
                        parent.Controls.Add(control);
                        return control;
                    }));

                Assert.Equal("Input", rebuilt.Text);
                var newTable = Assert.IsType<System.Windows.Forms.TableLayoutPanel>(Assert.Single(rebuilt.Controls.Cast<System.Windows.Forms.Control>()));
                var check = Assert.IsType<System.Windows.Forms.CheckBox>(newTable.Controls["chk"]);
                Assert.Equal("Invert", check.Text);
                Assert.Equal(1, newTable.GetColumn(check));
                Assert.Equal("Range", newTable.Controls["lbl"].Text);
                Assert.Contains("chk=Invert", readIds);
            });
        }
    }
}
