/*
 * Event arguments that TcpClientWrapper raises with each received text message, naming the wrapper
 * it came from.
 */
using System;

namespace Solrilor.Utils.Network
{
    public class TpcClientMessageEventArgs : EventArgs
    {
        public TpcClientMessageEventArgs(TcpClientWrapper client, string message)
        {
            Client = client;
            Message = message;
        }

        public TcpClientWrapper Client { get; private set; }
        public string Message { get; private set; }
    }
}
