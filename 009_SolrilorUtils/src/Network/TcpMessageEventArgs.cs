/*
 * Event arguments carrying a raw byte message with the address and NetworkStream it belongs to,
 * all set once in the constructor.
 */
using System;
using System.Net.Sockets;

namespace Solrilor.Utils.Network
{
    public class TcpMessageEventArgs : EventArgs
    {
        public TcpMessageEventArgs(string address, NetworkStream stream, byte[] message)
        {
            Address = address;
            Stream = stream;
            Message = message;
        }

        public string Address { get; private set; }
        public NetworkStream Stream{ get; private set; }
        public byte[] Message { get; private set; }
    }
}
