using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Solrilor.Remoting.VBExample;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.HdfFiles;
using Solrilor.TranAX;
using Solrilor.TranAX.Remoting;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Xunit;
using ZedGraph;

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
        /// 007 against the program's service, run as its own program (its Main in a domain of its
        /// own, whose entry assembly gives the layout's folder): it loads its layout (missing beside
        /// the exe: the empty page's "Waveform 1"), starts the recorder and plots A1 on its timer.
        /// </summary>
        [Fact]
        public void ExampleFormStartsRecordingAndPlotsTheData()
        {
            Assert.True(Service.Value);
            MainProgramTests.WithMainWindow("127.0.0.1:10076", window =>
            {
                // Auto in the control panel: the scope records without a signal edge.
                TpcSystemHolder.TheTpcSystem.GetInput(0, 'A', 0).SetParameter(Parameter.tbScopeAutotrigger, 1);
                AppDomain program = AppDomain.CreateDomain("007", null, new AppDomainSetup { ApplicationBase = TestPaths.BinDirectory });
                Task run = Task.Factory.StartNew(() => program.ExecuteAssembly(Path.Combine(TestPaths.BinDirectory, "Solrilor.Remoting.VBExample.exe")), TaskCreationOptions.LongRunning);
                // The form's calls wait for the service, whose work runs on this (the window's) thread.
                Func<Func<bool>, bool> pumpUntil = done =>
                {
                    DateTime end = DateTime.Now.AddSeconds(30);
                    while (!done() && DateTime.Now < end)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    return done();
                };
                Assert.True(pumpUntil(() => { program.DoCallBack(Form1User.Look); return program.GetData("cursorA") != null; }));
                Assert.NotEqual("NaN", program.GetData("cursorA"));
                program.DoCallBack(Form1User.Start);
                Assert.True(pumpUntil(() => { program.DoCallBack(Form1User.Look); return ((double[])program.GetData("y"))?.Length > 0; }));
                var y = (double[])program.GetData("y");
                program.DoCallBack(Form1User.Stop);
                Assert.True(pumpUntil(() => run.IsCompleted));
                AppDomain.Unload(program);
                Assert.Equal(1024, y.Length);
                Assert.InRange(y.Max() - y.Min(), 0.5, 2);
                Assert.False(TpcSystemHolder.TheTpcSystem.IsRecording(1, 0, null));
            });
        }

        /// <summary>
        /// What a user of 007's window does and sees, run in its domain.
        /// </summary>
        private static class Form1User
        {
            private static Form1 Form => Application.OpenForms.OfType<Form1>().SingleOrDefault();

            private static object Field(string name) => typeof(Form1).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Form);

            private static void Click(string handler) => Form.BeginInvoke(new Action(() =>
                typeof(Form1).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, new object[] { null, EventArgs.Empty })));

            public static void Look() => Form?.Invoke(new Action(() =>
            {
                IPointList points = ((CurveItem)Field("curve")).Points;
                AppDomain.CurrentDomain.SetData("cursorA", ((TextBox)Field("_tbCursorA")).Text);
                AppDomain.CurrentDomain.SetData("y", Enumerable.Range(0, points.Count).Select(i => points[i].Y).ToArray());
            }));

            public static void Start() => Click("btStartMeasurement_Click");

            public static void Stop()
            {
                Click("btStopMeasurement_Click");
                Click("btExit_Click");
            }
        }
    }
}
