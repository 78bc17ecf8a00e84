using System;
using System.Net;
using System.Net.Sockets;
using Solrilor.TranAX.Remoting;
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
    }
}
