/*
 * A UdpClient whose every constructor turns on Broadcast and DontRoute on the underlying socket,
 * so datagrams may be sent to broadcast addresses and go only to directly attached networks
 * without consulting the routing table.
 */
using System.Net.Sockets;
using System.Net;

namespace Solrilor.NetworkTpcFinder
{
    public class ExtUdpClient : UdpClient
    {
        public ExtUdpClient() : base()
        {
            this.Initialize();
        }

        public ExtUdpClient(int port)
            : base(port)
        {
            this.Initialize();
        }

        public ExtUdpClient(IPEndPoint ipLocalEndPoint)
            : base(ipLocalEndPoint)
        {
            this.Initialize();
        }

        private void Initialize()
        {
            Socket s = this.Client;
            s.SetSocketOption(
                SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
            s.SetSocketOption(
                SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1); 
        }
    }

}
