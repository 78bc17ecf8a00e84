/*
 * Answers ASCII text commands on a UDP port so clients can find this machine and read its
 * settings. Open binds the port and starts a background task that receives datagrams until Close
 * sets the stop flag. Each datagram moves State: "listen" and any unknown text set Listen, "wait"
 * sets Wait, and "get" (ignored while in Wait) sets Get and replies to the sender. The reply comes
 * from GetMessageInjector when set, otherwise from the Settings entries. The static
 * ActivateDevicesToListen is the sending side of the "listen" command, and UdpClientReceiver uses
 * it.
 */
using Solrilor.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Solrilor.Utils.Network
{
    /// <summary>
    /// UDP broadcast server
    /// </summary>
    public class UdpBroadcastServer
    {
        #region Private members

        private UdpClient _udpClient;
        /// <summary>
        /// Stop flag for the receive loop; the loop reads it once per iteration.
        /// </summary>
        private bool _closed;
        /// <summary>
        /// Written only by the receive task; Wait suppresses replies to "get" until a "listen" or
        /// unrecognised command arrives.
        /// </summary>
        private ServerState _state;
        private int _udpPort;
        /// <summary>
        /// Default reply source; entries are serialized in the dictionary's enumeration order.
        /// </summary>
        private DictionaryWithEvents<string, object> _settings = new DictionaryWithEvents<string, object>();

        #endregion


        #region Properties

        public ServerState State
        {
            get
            {
                return _state;
            }
            private set
            {
                _state = value;
            }
        }

        public DictionaryWithEvents<string, object> Settings
        {
            get
            {
                return _settings;
            }
        }

        /// <summary>
        /// When set, its string is sent as the whole reply and Settings are not read.
        /// </summary>
        public Func<string> GetMessageInjector { get; set; }

        #endregion


        #region Constructors

        public UdpBroadcastServer(int udpPort)
        {
            _udpPort = udpPort;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Needs a prior Open, since _udpClient is null until then. Closing the socket makes a
        /// blocked Receive throw; the loop's catch swallows it, then sees _closed and ends.
        /// </summary>
        public void Close()
        {
            _closed = true;
            _udpClient.Close();
            _udpClient = null;
        }

        public void Open()
        {
            _closed = false;
            // IPAddress.Any lets datagrams sent to any local adapter's address or broadcast
            // address on this port reach the socket.
            IPEndPoint ep = new IPEndPoint(IPAddress.Any, _udpPort);
            _udpClient = new UdpClient(ep);
            // The loop runs on a pool task and blocks in Receive on each pass, so Open returns at
            // once.
            Task.Factory.StartNew(new Action(() => 
                                                {
                                                    while (!_closed)
                                                    {
                                                        try
                                                        {
                                                            // Receive overwrites this with the sender's address
                                                            // and port, which the "get" reply is sent back to.
                                                            IPEndPoint recEP = new IPEndPoint(IPAddress.Any, 0);
                                                            Byte[] receiveBytes = _udpClient.Receive(ref recEP);

                                                            // Lowercasing makes "GET" match "get"; the whole
                                                            // payload must equal the command, so "get " with a
                                                            // trailing space falls to default and sets Listen.
                                                            string command = Encoding.ASCII.GetString(receiveBytes).ToLower();

                                                            switch(command)
                                                            {
                                                                case "listen":
                                                                    State = ServerState.Listen;
                                                                    break;
                                                                case "get":
                                                                    // A client sends "wait" after reading a reply, so
                                                                    // later "get" broadcasts in the same search are not
                                                                    // answered twice by this server.
                                                                    if (State == ServerState.Wait)
                                                                        break;

                                                                    State = ServerState.Get;
                                                                    string message = FetchServerMessage();
                                                                    // Encoding.ASCII replaces non-ASCII characters in
                                                                    // the message with '?'.
                                                                    receiveBytes = Encoding.ASCII.GetBytes(message);
                                                                    _udpClient.Send(receiveBytes, receiveBytes.Length, recEP); // To ip (not broadcast), port which the client itself opened                      
                                                                    break;
                                                                case "wait":
                                                                    State = ServerState.Wait;
                                                                    break;
                                                                default:
                                                                    State = ServerState.Listen;
                                                                    break;
                                                            }
                                                        }
                                                        catch (Exception)
                                                        {
                                                            //non exceptional, a higher function 
                                                            //takes care of a reopen
                                                            //most probably a socket was closed or
                                                            //udp got an icmp code 3
                                                        }
                                                    }
                                                })
                                            );
        }

        /// <summary>
        /// Builds the reply. Without an injector, Settings {"name":"A", "port":5} become
        /// "name:A;port:5"; the counter check leaves out a trailing semicolon, and empty Settings
        /// give an empty string. A null value throws inside the receive loop's try, so that request
        /// gets no reply.
        /// </summary>
        string FetchServerMessage()
        {
            if (GetMessageInjector != null)
            {
                return GetMessageInjector();
            }

            StringBuilder toRetVal = new StringBuilder();

            int counter = 0;
            foreach (string key in _settings.Keys)
            {
                toRetVal.AppendFormat("{0}:{1}", key, _settings[key].ToString());
                if (counter < _settings.Count - 1)
                {
                    toRetVal.Append(";");
                }
                counter++;
            } // for

            return toRetVal.ToString();
        }

        /// <summary>
        /// Sends "listen" to every port and address pair, which moves servers out of Wait.
        /// IPAddress.Parse throws on an address string that is not valid. The 250 ms sleep blocks
        /// the calling thread.
        /// </summary>
        public static void ActivateDevicesToListen(UdpClient client, int[] serverPorts, List<string> broadcastAddressesIPv4)
        {
            foreach (int serverPort in serverPorts)
            {
                foreach (string broadcastAddressIPv4 in broadcastAddressesIPv4)
                {
                    IPEndPoint ep = new IPEndPoint(IPAddress.Parse(broadcastAddressIPv4), serverPort);
                    Byte[] sendBytes = Encoding.ASCII.GetBytes("listen");
                    client.Send(sendBytes, sendBytes.Length, ep);
                }
            }
            //to give devices time to process the previous message
            Thread.Sleep(250);
        }
        #endregion


    }
}
