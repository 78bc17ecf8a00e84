/*
 * Lists IPv4 broadcast addresses for loopback and for the machine's working adapters. Only
 * adapters that are up, report a physical address and unicast addresses, and do not mention
 * "virtual" in their description count. Each IPv4 address with a mask adds its subnet's broadcast
 * address, worked out with bit masks.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Net.NetworkInformation;

namespace Solrilor.Utils.Network
{
    public class UdpHelper
    {
        /// <summary>
        /// Return broadcast address used for the PC ethernet and wlan adapters
        /// </summary>
        public static List<string> GetBroadcastAddressesIPv4()
        {
            NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();

            List<string> toRetVal = new List<string>();
            
            // Loopback comes first so a server on this machine is reached, and it keeps the list
            // from ever being empty.
            toRetVal.Add("127.0.0.1"); // localhost added

            foreach (NetworkInterface networkInterface in networkInterfaces)
            {
                if (networkInterface.GetPhysicalAddress().ToString().Length > 0 &&
                    networkInterface.GetIPProperties().UnicastAddresses.Count > 0 &&
                    networkInterface.OperationalStatus == OperationalStatus.Up &&
                    networkInterface.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) == -1)
                {
                    IPAddress ip = null;

                    // Every IPv4 address on an adapter adds an entry, so two addresses on the same
                    // subnet add the same string twice.
                    for (int j = 0; j < networkInterface.GetIPProperties().UnicastAddresses.Count; j++)
                    {
                        ip = networkInterface.GetIPProperties().UnicastAddresses[j].Address;

                        if (ip.AddressFamily.Equals(AddressFamily.InterNetwork))
                        {
                            UnicastIPAddressInformation unicastIpIformation =
                                networkInterface.GetIPProperties().UnicastAddresses[j];

                            // An IPv4 address without a mask gives no broadcast address and is
                            // skipped.
                            if (unicastIpIformation.IPv4Mask == null)
                            {
                                continue; // can be VPN networks
                            }

                            string broadCastAddress =
                                CalculateBroadcastAddressIPv4(ip.GetAddressBytes(),
                                                              unicastIpIformation.IPv4Mask.GetAddressBytes());

                            toRetVal.Add(broadCastAddress);

                        }
                    }
                }
            }
          
            return toRetVal;
        }        

        /// <summary>
        /// inverse of subnet mask, or between IP and = 0, or not between IP and inverse mask = 1
        /// 
        /// e.g.:
        /// 
        /// IpAddress              11000000.10101000.00000001.01100100 = 192.168.1.100 
        /// Subnet Mask      AND   11111111.11111111.11111111.10000000 = 255.255.255.128 
        /// Subnet Address         11000000.10101000.00000001.00000000 = 192.168.1.0
        /// 
        /// Inversedsubnetmask             00000000.00000000.00000000.01111111
        ///                       OR 11000000.10101000.00000001.01100100 
        /// Broadcast                      11000000.10101000.00000001.01111111 = 192.168.1.127
        /// 
        /// </summary>
        private static string CalculateBroadcastAddressIPv4(byte[] IpAddressBytes, byte[] SubnetMaskBytes)
        {
            // Assumes four-byte IPv4 address and mask arrays.
            byte[] BroadcastAddress = new byte[4];
            for (int Byte = 0; Byte < BroadcastAddress.Length; Byte++)
            {
                BroadcastAddress[Byte] = (byte)((IpAddressBytes[Byte] & SubnetMaskBytes[Byte]) | (IpAddressBytes[Byte] | ~SubnetMaskBytes[Byte]));
            }
            // Joins the bytes in network order as dotted decimal.
            return BroadcastAddress[0].ToString() + "." + BroadcastAddress[1].ToString() + "." + BroadcastAddress[2].ToString() + "." + BroadcastAddress[3].ToString();
        }



    }
}
