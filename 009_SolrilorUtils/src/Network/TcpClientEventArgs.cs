/*
 * Event arguments carrying a single TcpClient, set once in the constructor and read-only
 * afterwards.
 */
using System;
using System.Net.Sockets;

namespace Solrilor.Utils.Network
{
    public class TcpClientEventArgs : EventArgs
    {
        public TcpClientEventArgs(TcpClient client)
        {
            Client = client;
        }

        public TcpClient Client { get; private set; }
    }
}
