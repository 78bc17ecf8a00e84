using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;

namespace Solrilor.Utils
{
	/// <summary>
	/// Tests on device addresses such as "192.168.0.5:10001" or "net.tcp://host:8888/VhmTpcAccess".
	/// </summary>
	public static class NetHelper
	{
		/// <summary>
		/// True when the host of the address is this computer: a loopback address, "localhost",
		/// this computer's name or one of its interface addresses.
		/// </summary>
		public static bool IsLocalAddress(string address)
		{
			string host = GetHost(address);
			if (string.IsNullOrEmpty(host))
				return false;
			if (host.Equals("localhost", StringComparison.OrdinalIgnoreCase) || host.Equals(Dns.GetHostName(), StringComparison.OrdinalIgnoreCase))
				return true;
			IPAddress ip;
			if (!IPAddress.TryParse(host.Trim('[', ']'), out ip))
				return false;
			if (IPAddress.IsLoopback(ip))
				return true;
			foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
				foreach (UnicastIPAddressInformation info in ni.GetIPProperties().UnicastAddresses)
					if (info.Address.Equals(ip))
						return true;
			return false;
		}

		/// <summary>
		/// True when both addresses name the same port, e.g. "10.0.0.1:10001" and "localhost:10001".
		/// </summary>
		public static bool IsSamePort(string address1, string address2)
		{
			string port1 = GetPort(address1);
			return port1 != null && port1 == GetPort(address2);
		}

		private static string GetHost(string address)
		{
			Match m = RegexPatterns.AddressWithPort.Match(address ?? "");
			return m.Success ? m.Groups["address"].Value : address;
		}

		private static string GetPort(string address)
		{
			Match m = RegexPatterns.AddressWithPort.Match(address ?? "");
			return m.Success ? m.Groups["port"].Value : null;
		}
	}
}
