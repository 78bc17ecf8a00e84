using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.HdfFiles;
using Solrilor.TranAX;
using Solrilor.TranAX.Remoting;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Xunit;

namespace Solrilor.Tests
{
    public class RemotingTests
    {
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void WithoutServerTheClientReportsTheConnectionError()
        {
            var remoting = new TranAXRemoting();
            remoting.SetHost("127.0.0.1:" + FreePort());

            Assert.ThrowsAny<Exception>(() => remoting.LoadLayoutFile("default.lay"));
            Assert.Empty(remoting.GetDataArray(0, 0, 0, 0, 0, 1024));
            Assert.Equal(-1, remoting.GetBoardInfo(0, 0).BoardClass);
        }

        /// <summary>
        /// The service on tcp 12668 as TranAX -server registers it (Program.RegisterRemoteService),
        /// once for the run; its channel is named apart from the client channel that another test's
        /// call may have registered.
        /// </summary>
        static readonly Lazy<bool> Service = new Lazy<bool>(() =>
        {
            ChannelServices.RegisterChannel(new TcpChannel(new System.Collections.Hashtable { ["port"] = 12668, ["name"] = "server" }, null, null), false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Tpc5FileSaverRemoteService), "TransAS.rem", WellKnownObjectMode.Singleton);
            return true;
        });

        /// <summary>
        /// 029's built script, run as a user runs it, against the service of the program.
        /// </summary>
        [Fact]
        public void ExampleScriptSetsParametersRecordsAndSavesTpc5()
        {
            Assert.True(Service.Value);
            var system = new TransPCSystem();
            TpcSystemHolder.TheTpcSystem = system;
            string directory = TestPaths.NewTempDirectory();
            // The service saves a relative file in the program's working folder: here the script's.
            string workingDirectory = Environment.CurrentDirectory;
            Environment.CurrentDirectory = directory;
            try
            {
                system.Urls.Add("127.0.0.1:10250");
                string exe = Path.Combine(TestPaths.BinDirectory, "Solrilor.Remoting.CSharpExample.exe");
                using (Process script = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false, RedirectStandardError = true, WorkingDirectory = directory }))
                {
                    if (!script.WaitForExit(60000))
                        script.Kill();
                    Assert.Equal("", script.StandardError.ReadToEnd());
                }
            }
            finally
            {
                Environment.CurrentDirectory = workingDirectory;
                system.Dispose();
                TpcSystemHolder.TheTpcSystem = null;
            }
            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(Path.Combine(directory, "data.tpc5"), false))
            {
                var channels = handle.Tpc5File.Measurements.Single().Channels;
                Assert.Equal(new[] { "A1 (0.A1)", "A2 (0.A2)", "A3 (0.A3)", "A4 (0.A4)" }, channels.Select(c => c.ChannelName));
                Assert.All(channels, c => Assert.Equal((1e6, 1024L), (c.Blocks.Single().SampleRateHertz, c.Blocks.Single().BlockLength)));
            }
        }

        /// <summary>
        /// A system command the recorder refuses reaches the client as the service's exception.
        /// </summary>
        [Fact]
        public void RefusedSystemCommand_ReachesTheClientAsTheServiceException()
        {
            Assert.True(Service.Value);
            TpcSystemHolder.TheTpcSystem = new TransPCSystem();
            try
            {
                TpcSystemHolder.TheTpcSystem.Urls.Add("127.0.0.1:10251");
                ControlPanelTests.Pump(() => TpcSystemHolder.TheTpcSystem.Devices.Count == 1, "recorder connected");
                Assert.Throws<Tpc5FileSaverIfc.Tpc5FileSaverRemoteServiceException>(() => new TranAXRemoting().ExecuteSystemCommand(99));
            }
            finally
            {
                TpcSystemHolder.TheTpcSystem.Dispose();
                TpcSystemHolder.TheTpcSystem = null;
            }
        }

        /// <summary>
        /// 007's calls, in its form's order, through the COM client it uses (the form itself needs
        /// its own program, whose second WinForms in this process corrupts the native heap): its
        /// layout (missing beside the exe: the empty page's "Waveform 1"), the cursors, parameters
        /// and start of its button, then the data its timer plots, and stop.
        /// </summary>
        [Fact]
        public void ExampleFormsCallsStartTheRecordingAndReadItsData()
        {
            Assert.True(Service.Value);
            MainProgramTests.WithMainWindow("127.0.0.1:10076", window =>
            {
                // Auto in the control panel: the scope records without a signal edge.
                TpcSystemHolder.TheTpcSystem.GetInput(0, 'A', 0).SetParameter(Parameter.tbScopeAutotrigger, 1);
                var remoting = new TransASRemotingCOM.TransASRemoting();
                double cursorA = double.NaN;
                double[] y = null;
                // The service does its work on this (the window's) thread, so the calls run aside.
                Task form = Task.Run(() =>
                {
                    remoting.LoadLayoutFile(Path.Combine(TestPaths.BinDirectory, "default.lay"));
                    cursorA = remoting.GetCursorA("Waveform 1");
                    remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.amplifierGain, 0d);
                    remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.sampleRate, 1e6);
                    remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.recordLength, 1024d);
                    remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.preTriggerLength, -20d);
                    remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.modeQuasiPeak, 1d);
                    remoting.SetParameter(0, 0, 0, (int)TransASRemotingCOM.ParameterIndex.modeBurstMeasurement, 0d);
                    remoting.ExecuteSystemCommand(TransASRemotingCOM.SystemCommands.acSenStart);
                    DateTime end = DateTime.Now.AddSeconds(20);
                    while ((y == null || y.Length == 0) && DateTime.Now < end)
                    {
                        y = remoting.GetDataArray(0, 0, 0, 0, 0, 1024);
                        Thread.Sleep(100);
                    }
                    remoting.ExecuteSystemCommand(TransASRemotingCOM.SystemCommands.acSenEnd);
                });
                DateTime limit = DateTime.Now.AddSeconds(40);
                while (!form.IsCompleted && DateTime.Now < limit)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                }
                Assert.True(form.IsCompleted);
                form.Wait();
                // The layout load hid the docked panels; with no file it shows them again.
                Assert.All(new[] { "controlPanel", "measurementFlowControl" }, n => Assert.True(window.Skeleton.DockingManager.Contents.FindUniqueName(n).Visible));
                Assert.False(double.IsNaN(cursorA));
                Assert.Equal(1024, y.Length);
                Assert.InRange(y.Max() - y.Min(), 0.5, 2);
                DateTime stop = DateTime.Now.AddSeconds(10);
                while (TpcSystemHolder.TheTpcSystem.IsRecording(1, 0, null) && DateTime.Now < stop)
                    Application.DoEvents();
                Assert.False(TpcSystemHolder.TheTpcSystem.IsRecording(1, 0, null));
            });
        }
    }
}
