/*
 * Finds machines running the UDP broadcast server and turns their replies into T values.
 * SearchDevices opens a broadcast-enabled socket on the client port and sends "listen" to every
 * broadcast address. For each address, FindDevices then sends "get" and collects replies until a
 * receive fails, usually from the 500 ms timeout. Each reply becomes a T through
 * CreateInstanceFunc and is kept only if CheckExistFunc says it is not already listed. A final
 * "listen" returns the servers from Wait.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Solrilor.Utils.Network
{
    public class UdpClientReceiver<T>
    {
        public const int SIO_UDP_CONNRESET = -1744830452;

        int _udpClientPort;
        int _udpServerPort;

        public UdpClientReceiver(int udpClientPort, int udpServerPort)
        {
            _udpClientPort = udpClientPort;
            _udpServerPort = udpServerPort;
        }

        public int ClientPort
        {
            get
            {
                return _udpClientPort;
            }
        }
        public int ServerPort
        {
            get
            {
                return _udpServerPort;
            }
        }

        /// <summary>
        /// Gets the list so far and a candidate and returns true for a duplicate. While it is null,
        /// SearchDevices adds nothing.
        /// </summary>
        public Func<List<T>, T, bool> CheckExistFunc { get; set; }
        /// <summary>
        /// Builds a T from the sender endpoint and payload; returning null drops that datagram.
        /// </summary>
        public Func<IPEndPoint, Byte[], T> CreateInstanceFunc { get; set; }

        /// <summary>
        /// Every constructor sets Broadcast and DontRoute on the underlying socket.
        /// </summary>
        private class ExtUdpClient : UdpClient
        {
            public ExtUdpClient()
                : base()
            {
                Initialize();
            }

            public ExtUdpClient(int port)
                : base(port)
            {
                Initialize();
            }

            public ExtUdpClient(IPEndPoint ipLocalEndPoint)
                : base(ipLocalEndPoint)
            {
                Initialize();
            }

            private void Initialize()
            {
                Socket s = Client;
                s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.Broadcast, 1);
                // DontRoute keeps datagrams on directly attached networks instead of passing them
                // to a gateway.
                s.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.DontRoute, 1);
            }

        }

        public List<T> SearchDevices()
        {
            List<T> toRetVal = new List<T>();
            using (ExtUdpClient client = new ExtUdpClient(_udpClientPort))
            {
                // This timeout is what ends each FindDevices loop: Receive throws a
                // SocketException once no reply arrives within 500 ms.
                client.Client.ReceiveTimeout = 500;
                client.EnableBroadcast = true;
                client.DontFragment = true;
                // A zero input to SIO_UDP_CONNRESET stops Windows reporting ICMP port-unreachable
                // from earlier sends as a SocketException on later Receive calls, which would end
                // FindDevices' loop early.
                client.Client.IOControl(SIO_UDP_CONNRESET, new byte[4], null);

                List<string> broadcastAddresses = UdpHelper.GetBroadcastAddressesIPv4();

                // The first "listen" clears Wait left on servers by an earlier search, so they
                // answer the coming "get".
                UdpBroadcastServer.ActivateDevicesToListen(client, new int[] { _udpServerPort }, broadcastAddresses);

                foreach (string broadcastAddress in broadcastAddresses)
                {
                    var devices = FindDevices(client, broadcastAddress, new int[] { _udpServerPort });
                    foreach (T device in devices)
                    {
                        if (CheckExistFunc != null)
                        {
                            if (!CheckExistFunc(toRetVal, device))
                                toRetVal.Add(device);
                        }
                    }
                }
                // Leaves servers in Listen rather than in the Wait set during collection.
                UdpBroadcastServer.ActivateDevicesToListen(client, new int[] { _udpServerPort }, broadcastAddresses);
            }
            return toRetVal;
        }

        /// <summary>
        /// Per port, sends one "get" and then reads replies on the shared socket. Any datagram
        /// arriving there is counted, including late replies to another address's "get".
        /// </summary>
        IList<T> FindDevices(ExtUdpClient client, string address, int[] serverPorts)
        {
            List<T> toRetVal = new List<T>();

            foreach (int serverPort in serverPorts)
            {
                IPEndPoint remoteEp = new IPEndPoint(IPAddress.Parse(address), serverPort);
                Byte[] sendBytes = Encoding.ASCII.GetBytes("get");

                client.Send(sendBytes, sendBytes.Length, remoteEp);

                // Receive replaces this with each reply's sender, which is passed to
                // CreateInstanceFunc.
                IPEndPoint ep = new IPEndPoint(IPAddress.Any, serverPort);
                bool going = true;
                while (going)
                {
                    try
                    {
                        var receivedData = client.Receive(ref ep);
                        if (CreateInstanceFunc != null)
                        {
                            T deviceFound = CreateInstanceFunc(ep, receivedData);
                            // The continue also skips the "wait" send below for this datagram.
                            if (deviceFound == null)
                                continue;

                            toRetVal.Add(deviceFound);
                        }
                    }
                    catch (SocketException)
                    {
                        //socket error above maybe due udp icmp error code 3 observe wireshark log to see which message gets triggered
                        going = false;
                    }
                    catch (Exception)
                    {
                        //e.g. cross thread exception, if socket did a close
                        going = false;
                    }

                    // Sent after every reply and once more after the failed receive that ends the
                    // loop, so servers reached by this address stop answering "get".
                    sendBytes = Encoding.ASCII.GetBytes("wait");
                    client.Send(sendBytes, sendBytes.Length, remoteEp);
                }
            } // foreach port

            return toRetVal;
        }




    } // class
}
