using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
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
        /// 029's script through 066's client against the service registered as TranAX -server does.
        /// </summary>
        [Fact]
        public void ExampleScriptSetsParametersRecordsAndSavesTpc5()
        {
            int port = FreePort();
            // named apart from the client channel that another test's call may have registered
            var channel = new TcpChannel(new System.Collections.Hashtable { ["port"] = port, ["name"] = "server" }, null, null);
            ChannelServices.RegisterChannel(channel, false);
            RemotingConfiguration.RegisterWellKnownServiceType(typeof(Tpc5FileSaverRemoteService), "TransAS.rem", WellKnownObjectMode.Singleton);
            var system = new TransPCSystem();
            TpcSystemHolder.TheTpcSystem = system;
            string path = Path.Combine(TestPaths.NewTempDirectory(), "data.tpc5");
            try
            {
                system.Urls.Add("127.0.0.1:10250");
                var remoting = new TranAXRemoting();
                remoting.SetHost("localhost:" + port);
                remoting.SetParameter(0, 0, 0, 1, 0);
                remoting.SetParameter(0, 0, 0, 4, 1000000);
                // scope mode of the recorder stand-in: length, delay, auto trigger, single shot
                remoting.SetParameter(0, 0, 0, 12, 1024);
                remoting.SetParameter(0, 0, 0, 13, -20);
                remoting.SetParameter(0, 0, 0, 14, 1);
                remoting.SetParameter(0, 0, 0, 15, 1);
                remoting.ExecuteSystemCommand(0);
                remoting.WaitForEndOfRecording();
                Assert.Equal(0, remoting.SaveTpc5File(path, "0A1-4"));
            }
            finally
            {
                system.Dispose();
                TpcSystemHolder.TheTpcSystem = null;
                ChannelServices.UnregisterChannel(channel);
            }
            using (Tpc5FileReadHandle handle = Tpc5FileManager.OpenFileForRead(path, false))
            {
                var channels = handle.Tpc5File.Measurements.Single().Channels;
                Assert.Equal(new[] { "A1 (0.A1)", "A2 (0.A2)", "A3 (0.A3)", "A4 (0.A4)" }, channels.Select(c => c.ChannelName));
                Assert.All(channels, c => Assert.Equal((1e6, 1024L), (c.Blocks.Single().SampleRateHertz, c.Blocks.Single().BlockLength)));
            }
        }
    }
}
