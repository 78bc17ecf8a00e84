/*
 * Finds test devices on the local network in two ways that meet in FindDevices: a UDP exchange of
 * ASCII commands sent to broadcast or given addresses, and a Zeroconf browse for HTTP services
 * that the static constructor starts. The UDP search wakes devices with LISTEN, sends GET to each
 * server port and reads replies until a receive times out, turning each reply's key=value fields
 * into DeviceInformation entries. The Zeroconf callbacks fill ResolvedServices under _mutex.
 * FindDevices reads that list under the same lock to attach a local DNS name and web page address
 * to a device with a matching IP. Errors are swallowed throughout, so callers get empty lists,
 * null or their own input back instead of exceptions.
 */
using Mono.Zeroconf;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using System.Text.RegularExpressions;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Xml.Serialization;

namespace Solrilor.NetworkTpcFinder {
	public static class NetworkHelper {
		#region Constants
		/// <summary>
		/// Every search sends its commands to each of these ports in turn, so one address is
		/// queried twice.
		/// </summary>
		public static readonly int[] ServerPorts = { 10020, 10025 };
		public static readonly int ClientPort = 10021;		
		#endregion

		#region Local Variables
		static string _commandGET = "GET";
		static string _commandWAIT = "WAIT";
		static string _commandLISTEN = "LISTEN";
		/// <summary>
		/// Guards _resolvedServices between the Zeroconf add and remove callbacks and the lookup in
		/// FindDevices.
		/// </summary>
		static readonly object _mutex = new object();
		/// <summary>
		/// Milliseconds a Receive may block; FindDevices treats the resulting SocketException as
		/// the end of replies for the current port.
		/// </summary>
		const int ReceiveTimeout = 500;	
		/// <summary>
		/// Set once by SearchAllZeroconfDevices and never set back to null, so later calls to that
		/// method do nothing.
		/// </summary>
		static ServiceBrowser _zeroconfBrowser = null;
		static string _serviceType = "_http._tcp";
		static ListWithEvents<ResolvedZeroConfService> _resolvedServices = new ListWithEvents<ResolvedZeroConfService>();
		#endregion

		#region Properties
		public static ListWithEvents<ResolvedZeroConfService> ResolvedServices {
			get { return NetworkHelper._resolvedServices; }
			private set { NetworkHelper._resolvedServices = value; }
		}

		#endregion
		/// <summary>
		/// Constructor
		/// </summary>
		static NetworkHelper() {
			// Entries count as the same service when their FullName matches ignoring case, the
			// same key browser_ServiceRemoved uses to find what to remove.
			_resolvedServices.CheckIfSameObjectDelegate = delegate (ResolvedZeroConfService itemToAdd, ResolvedZeroConfService item) {
				return itemToAdd.FullName.Equals(item.FullName, StringComparison.OrdinalIgnoreCase);
			};

			// Runs on first use of any member, so the Zeroconf browse is started before the first
			// UDP search looks up ResolvedServices.
			SearchAllZeroconfDevices();
		}

		#region Events
		static void browser_ServiceAdded(object source, ServiceBrowseEventArgs args)
		{
			try 
			{
				// The handler is attached before Resolve is called so the resolution result has a
				// handler to reach.
				args.Service.Resolved += new ServiceResolvedEventHandler(OnServiceResolved);
				args.Service.Resolve();
			}
			catch (Exception) 
			{
				// ignored
			}
		}

		static void OnServiceResolved(object o, ServiceResolvedEventArgs args) {
			IResolvableService service = o as IResolvableService;
			try
			{
				if (service.HostEntry.AddressList.Length > 0)
				{
					// Only port 80 services are kept; GetWebsiteInfo below asks plain http on the
					// default port, which is port 80.
					if (service.Port != 80)
					{
						return;
					}
					lock (_mutex)
					{
						// Only the first resolved address is probed, but the whole HostEntry is
						// stored, so FindDevices can match a device on any of its addresses.
						IPAddress ipAddress = service.HostEntry.AddressList[0];
						// Lets check if this might be a WebPage with lxi device
						LXIDevice lxiWebPage = GetWebsiteInfo(ipAddress.ToString());
						// lxiWebPage is null when the host has no readable identification page;
						// the entry is added either way.
						_resolvedServices.Add(new ResolvedZeroConfService(service, lxiWebPage));
					}
				}
			}
			finally
			{
				if (service != null)
				{
					// A new delegate for the same static method compares equal to the one added,
					// so this detaches the handler whether or not resolution yielded an address.
					service.Resolved -= new ServiceResolvedEventHandler(OnServiceResolved);
				}
			}
		}

		static void browser_ServiceRemoved(object o, ServiceBrowseEventArgs args) {
			lock (_mutex) {
				IResolvableService service = args.Service;
				// Matched by FullName ignoring case, like the list's own comparison; only the
				// first match is removed, and an unknown service is ignored.
				ResolvedZeroConfService removeItem = _resolvedServices.Find(delegate (ResolvedZeroConfService item) {
					return item.FullName.Equals(service.FullName, StringComparison.OrdinalIgnoreCase);
				});
				if (removeItem != null) {
					_resolvedServices.Remove(removeItem);
				}
			}
		}

		#endregion Events

		#region Helper Methods

		static ExtUdpClient CreateClient(int clientPort) {
			ExtUdpClient client = new ExtUdpClient(clientPort);
			// Bounds each blocking Receive, which is how FindDevices learns that no more replies
			// are coming.
			client.Client.ReceiveTimeout = ReceiveTimeout;
			// Needed because searches send to the limited and directed broadcast addresses.
			client.EnableBroadcast = true;
			client.DontFragment = true;
			// Not such a good work around, but seems to at least eliminate 10054 exceptions
			try
			{
				// The four zero bytes are the input value passed to the control.
				client.Client.IOControl((IOControlCode)SIO_UDP_CONNRESET, new byte[4] {0, 0, 0, 0}, null);
			}
			catch (Exception)
			{
				// ignored: a Windows-only socket control, other systems have no 10054 to eliminate
			}
			return client;
		}

		/// <summary>
		/// Sends LISTEN, queries each broadcast address, then sends LISTEN again before closing.
		/// An address that cannot be sent to is skipped; any other exception ends the search and
		/// returns whatever was collected so far, sorted or not.
		/// </summary>
		public static IList<DeviceInformation> SearchAllDevices(int clientPort, int[] serverPorts) {
			ListWithEvents<DeviceInformation> result = new ListWithEvents<DeviceInformation>();		
			ExtUdpClient client = null;
			try
			{
				client = CreateClient(clientPort);
				
				// The same list is the target of the LISTEN wake-ups, so wake-ups and queries go
				// to the same addresses.
				List<string> broadcastAddresses = GetBroadcastAddressesIPv4();
				// Activate possible devices to listen again:
				ActivateDevicesToListen(client, serverPorts, broadcastAddresses);

				foreach (string broadcastAddress in broadcastAddresses)
				{
				  // Search now
					IList<DeviceInformation> list = FindDevices(client, broadcastAddress, serverPorts);
					// A device reachable through several adapters, or through both loopback and a
					// broadcast, replies once per address; the entry kept is the one from the
					// earliest address in the list, so loopback, which comes first by default,
					// wins.
					foreach (DeviceInformation deviceInfo in list)
					{
						// Check if device was found at multiple interface adapters
						DeviceInformation foundItem = result.Find(delegate(DeviceInformation item)
						{
							return item.DeviceMac.Equals(deviceInfo.DeviceMac) && item.DevicePort == deviceInfo.DevicePort;
						});
						if (foundItem == null)
						{
							result.Add(deviceInfo);
						}
					}
				}

				// Activate possible devices again to listen to avoid lost of devices that have only 20 seconds to send response!
				ActivateDevicesToListen(client, serverPorts, broadcastAddresses);

				result.Sort(delegate(DeviceInformation deviceX, DeviceInformation deviceY)
				{
					System.Version ipAddressX = new Version(deviceX.DeviceIP);
					System.Version ipAddressY = new Version(deviceY.DeviceIP);
					int ipCompareResult = ipAddressX.CompareTo(ipAddressY);
					if (ipCompareResult == 0)
					{
						return deviceX.DevicePort.CompareTo(deviceY.DevicePort);
					} else
					{
						return ipCompareResult;
					}
				});
				 
			}
			catch (Exception)
			{
				// ignored
			}
			finally
			{
				if (client != null) {
					client.Close();
					client = null;
				}
			}
			return result;
		}

		/// <summary>
		/// Sends GET to one address on each server port and reads every reply until a receive times
		/// out; each reply yields up to two DeviceInformation entries, one per nonempty PORT and
		/// PORT2 value, deduplicated within this call by MAC and port.
		/// </summary>
		private static IList<DeviceInformation> FindDevices(ExtUdpClient client, string address, int[] serverPorts) {
			List<DeviceInformation> result = new List<DeviceInformation>();
			foreach (int serverPort in serverPorts)
			{
				// Parsed inside the loop, so a malformed address throws to the caller instead of
				// being skipped like an unreachable one.
				IPAddress ipAddress = IPAddress.Parse(address);
				IPEndPoint ipEndPoint = new IPEndPoint(ipAddress, serverPort);
				byte[] sendCommandBytes = Encoding.ASCII.GetBytes(_commandGET);
				try
				{
					client.Send(sendCommandBytes, sendCommandBytes.Length, ipEndPoint);
				}
				catch (SocketException)
				{
					// An address this host cannot send to (e.g. no route) is skipped, not the search.
					continue;
				}

				// Receive overwrites this endpoint with each sender's address, which is what the
				// device IP below is read from.
				IPEndPoint ipReceiveEndPoint = new IPEndPoint(IPAddress.Any, serverPort);
				bool receiveOperationIsRunning = true;
				while(receiveOperationIsRunning) 
				{
					try 
					{
						byte[] receiveBytes = client.Receive(ref ipReceiveEndPoint);
						string returnData = Encoding.ASCII.GetString(receiveBytes);
						// Search for TCP ports:
						string[] portStrings = new string[] {
							ExtractStringKeyValue(returnData, "TPC_MESSAGE", "PORT"),
							ExtractStringKeyValue(returnData, "TPC_MESSAGE", "PORT2")
						};
						foreach (string portString in portStrings)
						{
							// ExtractStringKeyValue returns an empty string for a missing key, so
							// a reply without PORT2 yields one device.
							if (!portString.Equals(""))
							{
								DeviceInformation deviceInfoWrapper = new DeviceInformation();
								deviceInfoWrapper.ServiceType = "UDPService";
								string deviceUri;
								string deviceIP;
								if (IsLocalIpAddress(ipReceiveEndPoint.Address.ToString()))
								{
									deviceInfoWrapper.IsLoopbackAddress = true;
									deviceIP = "127.0.0.1";
									deviceUri = ipReceiveEndPoint.Address.ToString() + ":" + portString;
								} else
								{
									deviceInfoWrapper.IsLoopbackAddress = false;
									deviceIP = ipReceiveEndPoint.Address.ToString();
									deviceUri = ipReceiveEndPoint.Address.ToString() + ":" + portString;
								}
								bool isVhm = ExtractStringKeyValue(returnData, "TPC_MESSAGE", "ISVHM").Equals("1");
								
								// Default kept for every non-VHM device; only ISVHM=1 replies have
								// their SERVICEPORT read.
								int vhmServicePort = 8888;
								if (isVhm)
								{
									deviceUri = string.Format("net.tcp://{0}:{1}/VhmTpcAccess", deviceIP, portString);
									vhmServicePort = int.Parse(ExtractStringKeyValue(returnData, "TPC_MESSAGE", "SERVICEPORT"));
								}

								deviceInfoWrapper.IsVhm = isVhm;
								deviceInfoWrapper.VhmServicePort = vhmServicePort;
								deviceInfoWrapper.DeviceAddress = deviceUri;
								deviceInfoWrapper.DeviceAddressFamily = ipReceiveEndPoint.AddressFamily.ToString();
								deviceInfoWrapper.DeviceIP = deviceIP;
								// A non-numeric PORT throws here; the outer catch then drops the
								// rest of this reply, including a second port, and reading
								// continues.
								deviceInfoWrapper.DevicePort = int.Parse(portString);
								deviceInfoWrapper.DeviceName = ExtractStringKeyValue(returnData, "TPC_MESSAGE", "NAME");
								deviceInfoWrapper.DeviceDescription = ExtractStringKeyValue(returnData, "TPC_MESSAGE", "DESC");
								try 
								{
									// The ID field is read as a number and rendered as a 48-bit
									// MAC; if parsing fails, DeviceMac keeps whatever the new
									// wrapper held and the device is still listed.
									double deviceMac = double.Parse(ExtractStringKeyValue(returnData, "TPC_MESSAGE", "ID"));
									deviceInfoWrapper.DeviceMac = ValueConverter.HexTo48BitMacAddress(ValueConverter.DoubleToHex(deviceMac, 48));
								} catch (Exception) {
									//ignored
								}
								deviceInfoWrapper.IsTraNET = ExtractStringKeyValue(returnData, "TPC_MESSAGE", "TRANET").Equals("1");
								// portStrings always has two entries, so this is true exactly when
								// the reply carried a nonempty PORT2.
								deviceInfoWrapper.IsDevice2In1 = portStrings.Length > 1 && !String.IsNullOrEmpty(portStrings[1]);
								DeviceInformation foundItem = result.Find(delegate(DeviceInformation item)
								{
									return item.DeviceMac.Equals(deviceInfoWrapper.DeviceMac) && item.DevicePort == deviceInfoWrapper.DevicePort;
								});
								if (foundItem == null)
								{ 
									// Lets check ZeroConfService list, maybe the device is already known
									lock (_mutex) {
										try 
										{
											ResolvedZeroConfService resolvedDNS = ResolvedServices.Find(delegate(ResolvedZeroConfService item)
											{
												foreach (IPAddress hostAddress in item.HostEntry.AddressList)
												{
													if (hostAddress.ToString().Equals(deviceInfoWrapper.DeviceIP))
													{
														return true;
													}
												}
												return false;
											});
											if (resolvedDNS != null)
											{
												deviceInfoWrapper.LocalDNSAddress = resolvedDNS.LocalDNSAddress;
												deviceInfoWrapper.WebPageAddress = resolvedDNS.WebsiteAddress;
											} 
										}
										catch (Exception)
										{
											// ignored									
										}
									}
									result.Add(deviceInfoWrapper);
								}
							}
						}
					}
					catch (SocketException) {
						// A timeout ends the loop for this port; the WAIT below is still sent once
						// more afterwards.
						receiveOperationIsRunning = false;
					} catch (Exception) {
						// A reply that does not parse is skipped; the replies of other devices are still read.
					}
					// Sent after every receive attempt, successful or not, to the address and port
					// the GET went to.
					sendCommandBytes = Encoding.ASCII.GetBytes(_commandWAIT);
					client.Send(sendCommandBytes,sendCommandBytes.Length,ipEndPoint);
				}
			}
			return result;
		}

		public static void SearchAllZeroconfDevices() {
			try
			{
				// Only create the browser if not already running
				if (_zeroconfBrowser == null)
				{
					// The Avahi provider connects to the system bus on a pool thread, where a missing
					// bus ends the process instead of reaching this catch; without the bus there is
					// no Avahi to browse.
					if (Environment.OSVersion.Platform == PlatformID.Unix && !System.IO.File.Exists(SystemBusSocket))
						return;
					_zeroconfBrowser = new ServiceBrowser();
					_zeroconfBrowser.ServiceAdded += new ServiceBrowseEventHandler(browser_ServiceAdded);
					_zeroconfBrowser.ServiceRemoved += new ServiceBrowseEventHandler(browser_ServiceRemoved);
					// Browses IPv4 HTTP services in the local domain; results arrive later through
					// browser_ServiceAdded and browser_ServiceRemoved.
					_zeroconfBrowser.Browse(0, AddressProtocol.IPv4, _serviceType, "local");
				}
			} catch (Exception)
			{
				// ignored
			}
		}

		public static bool IsLocalIpAddress(string host) {
			try { // get host IP addresses
				// A literal IP string resolves to itself, so this compares the sender address with
				// loopback and every address of this host's name; any resolution failure gives
				// false.
				IPAddress[] hostIPs = Dns.GetHostAddresses(host);
				// get local IP addresses
				IPAddress[] localIPs = Dns.GetHostAddresses(Dns.GetHostName());

				// test if any host IP equals to any local IP or to localhost
				foreach (IPAddress hostIP in hostIPs) {
					// is localhost
					if (IPAddress.IsLoopback(hostIP)) return true;
					// is local address
					foreach (IPAddress localIP in localIPs) {
						if (hostIP.Equals(localIP)) return true;
					}
				}
			} catch { }
			return false;
		}

		public static string ExtractStringKeyValue(string MainString, string SubstringValue, string key) {
			// Skips the first SubstringValue.Length characters without checking their content,
			// then splits the rest on ';' and each part on '='. Example:
			// "TPC_MESSAGE;PORT=10020;NAME=Dev" with key "PORT" splits into "", "PORT=10020",
			// "NAME=Dev" and returns "10020". Keys match exactly and case-sensitively, so "PORT"
			// never matches "PORT2"; a string shorter than the prefix throws.
			string substring = MainString.Substring(SubstringValue.Length, MainString.Length - SubstringValue.Length);
			string[] splitArray = substring.Split(new char[] { ';' });
			foreach (string value in splitArray) {
				string[] keyvaluepair = value.Split(new char[] { '=' });
				if (keyvaluepair[0].Equals(key)) {
					return keyvaluepair[1];
				}
			}
			// An empty string, not null, signals a missing key, which callers test with
			// Equals("").
			return "";
		}


		/// <summary>
		/// Sends LISTEN to every address on every server port, e.g. 2 ports and 3 addresses give 6
		/// datagrams, then blocks for 250 ms; SearchAllDevices pays this wait twice.
		/// </summary>
		private static void ActivateDevicesToListen(ExtUdpClient client, int[] serverPorts, List<string> broadcastAddressesIPv4) {
			foreach (int serverPort in serverPorts)
			{
				foreach (string broadcastAddress in broadcastAddressesIPv4)
				{
					IPAddress ipBroadcastAddress = IPAddress.Parse(broadcastAddress);
					IPEndPoint ipEndPoint = new IPEndPoint(ipBroadcastAddress, serverPort);
					byte[] sendCommandBytes = Encoding.ASCII.GetBytes(_commandLISTEN);
					try
					{
						client.Send(sendCommandBytes,sendCommandBytes.Length,ipEndPoint);
					}
					catch (SocketException)
					{
						// ignored: an address this host cannot send to (e.g. no route) has no devices to wake
					}
				}
			}
			// Lets wait a bit to give any device a chance to wake up from sleep modus
			// Without waiting, we often run into a receive timeout of 500 ms...
			// So, the general discovery will not discover any device
			Thread.Sleep(250);

		}

		/// <summary>
		/// Passed to IOControl in CreateClient.
		/// </summary>
		public const int SIO_UDP_CONNRESET = -1744830452;
		/// <summary>
		/// Checked only on Unix, before the Zeroconf browser is created.
		/// </summary>
		const string SystemBusSocket = "/var/run/dbus/system_bus_socket";
		/// <summary>
		/// Unless TpcFinder.xml sets SearchAddress: loopback and the limited broadcast address, plus
		/// the directed broadcast of each IPv4 address on adapters that are up, have a physical address and are not
		/// described as virtual.
		/// </summary>
		static List<string> GetBroadcastAddressesIPv4() {
			// Addresses set in TpcFinder.xml replace the list below, e.g. 127.0.0.1 only.
			if (Setting.Settings.SearchAddress.Count > 0)
				return new List<string>(Setting.Settings.SearchAddress);
			NetworkInterface[] allNetworks = NetworkInterface.GetAllNetworkInterfaces();
			List<string> broadcastAdresses = new List<string>();
			// Loopback comes first so a device on this host is found through it before any
			// broadcast reply from the same device.
			broadcastAdresses.Add("127.0.0.1");
			broadcastAdresses.Add("255.255.255.255");
			foreach (NetworkInterface n in allNetworks) {				
				// Drops adapters without a physical address, without any unicast address, not up,
				// or whose description contains "virtual" in any case.
				if (n.GetPhysicalAddress().ToString().Length > 0 && n.GetIPProperties().UnicastAddresses.Count > 0 && n.OperationalStatus == OperationalStatus.Up && n.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) == -1) {
					IPAddress ipAdress = null;
					// Each IPv4 address on the adapter adds its own broadcast address, so the list
					// can hold duplicates when adapters share a subnet; SearchAllDevices removes
					// the resulting duplicate devices.
					for (int i = 0; i < n.GetIPProperties().UnicastAddresses.Count; i++) {
						ipAdress = n.GetIPProperties().UnicastAddresses[i].Address;
						if (ipAdress.AddressFamily.Equals(AddressFamily.InterNetwork)) {							
							UnicastIPAddressInformation mask = n.GetIPProperties().UnicastAddresses[i];
							if (mask.IPv4Mask != null) {
								string broadcastAddress = CalculateBroadcastAddressIPv4(ipAdress.GetAddressBytes(), (mask.IPv4Mask).GetAddressBytes());
								broadcastAdresses.Add(broadcastAddress);
							}								
							
						}
					}
				}					
			}
			return broadcastAdresses;
		}
		static string CalculateBroadcastAddressIPv4(byte[] IpAddressBytes, byte[] SubnetMaskBytes) {
			byte[] broadcastAddress = new byte[4];
			for (int i = 0; i < broadcastAddress.Length; i++) {
				broadcastAddress[i] = (byte)((IpAddressBytes[i] & SubnetMaskBytes[i]) | (IpAddressBytes[i] | ~SubnetMaskBytes[i]));
			}
			return broadcastAddress[0].ToString() + "." +
			broadcastAddress[1].ToString() + "." +
			broadcastAddress[2].ToString() + "." +
			broadcastAddress[3].ToString();

		}

		private static string ReplaceDNSNameInVHM(string dnsAddress, string ipAddress) {
			string NET_TCP_STRING = "net.tcp://";
			// Example: "net.tcp://<hostname>:10020/VhmTpcAccess"
			int tcpIndex = dnsAddress.IndexOf(NET_TCP_STRING);
			if (tcpIndex >= 0)
			{
				int portIndex = dnsAddress.IndexOf(':', tcpIndex + NET_TCP_STRING.Length);
				if (portIndex >= 0)
				{
					return StringHelper.Replace(dnsAddress, ipAddress, tcpIndex + NET_TCP_STRING.Length, portIndex - tcpIndex - NET_TCP_STRING.Length);
				} else
				{
					return dnsAddress;
				}
			} else
			{
				return dnsAddress;
			}
		}

		public static string ConvertDNSAddressToIPAddress(IList<DeviceInformation> devices, string dnsAddress, int clientPort, int[] serverPorts) {
			if (devices != null) {
				foreach (DeviceInformation device in devices) {
					// Device addresses are compared ignoring case, so a URI typed with different
					// casing still maps to the discovered device.
					if (device.DeviceAddress.ToLower().Equals(dnsAddress.ToLower())) {
						if (device.IsVhm)
						{
							return ReplaceDNSNameInVHM(dnsAddress, device.DeviceIP);
						} else
						{
							return device.DeviceIP + ":" + device.DevicePort.ToString();
						}
					}
				}
			}
			// Otherwise lets try to resolve it (maybe it's an ip address + port already so no need to resolve)
			DeviceInformation resolvedDevice = ResolveIPConnectivity(clientPort, serverPorts, dnsAddress);
			if (resolvedDevice != null)
			{
				if (resolvedDevice.IsVhm)
				{
					return ReplaceDNSNameInVHM(dnsAddress, resolvedDevice.DeviceIP);
				} else
				{
					return resolvedDevice.DeviceIP + ":" + resolvedDevice.DevicePort.ToString();
				}
			}
			return dnsAddress;
		}

		public static DeviceInformation ResolveIPConnectivity(int clientPort, int[] serverPorts, string address) {
			ExtUdpClient client = null;
			try {
				// AddressWithPort decides whether the input is probed at all; a non-matching
				// address returns null without opening a socket.
				Match m = RegexPatterns.AddressWithPort.Match(address);
				if (m.Success) {
					string ipAddress = m.Groups["address"].Value;

					client = CreateClient(clientPort);
					
					// The whole text before the first ':' is the LISTEN target, while GET goes to
					// the regex's address group; for a plain "ip:port" input both are the same IP.
					string broadcast = address;
					if (broadcast.Contains(':'))
					{
						broadcast = broadcast.Split(':')[0];
					}
					List<string> broadcastAddresses = new List<string>();
					broadcastAddresses.Add(broadcast);
					ActivateDevicesToListen(client, serverPorts, broadcastAddresses);

					IList<DeviceInformation> deviceList = FindDevices(client, ipAddress, serverPorts);
					if (deviceList.Count > 0)
					{
						// Only the first entry is used, whichever server port or second port
						// produced it.
						return deviceList[0];
					} else
					{
						return null;
					}
				} else {
					return null;
				}
			} catch (Exception) {
				return null;
			}			
			finally {
				if (client != null) {
					client.Close();
				}
			}
		}
		public  static bool HasWebsite(string deviceIpAddress, out LXIDevice lxiDevice) {
			// A parsed identification page answers at once; otherwise the page is fetched again
			// and any 200 response still counts, even if its content did not deserialize.
			lxiDevice = GetWebsiteInfo(deviceIpAddress);
			if (lxiDevice != null) {
				return true;
			} else {
				try {
					using (HttpClient client = new HttpClient()) {
						
						string identificationPage = string.Concat("http://", deviceIpAddress, @"/lxi/identification/index.php");
						// Blocks on the task with Wait; a failed request surfaces as an exception
						// caught below, giving false.
						Task<HttpResponseMessage> res = client.GetAsync(identificationPage);
						res.Wait();
						if (res.Result.StatusCode == HttpStatusCode.OK) {
							return true;
						}
					}
				} catch (Exception) {
					/* ignore */
				}
			}
			return false;
		}

		public static LXIDevice GetWebsiteInfo(string deviceIpAddress) {
			try 
			{
				using (HttpClient client = new HttpClient()) {
				
					// Fetches the identification page synchronously and deserializes its body into
					// LXIDevice; a non-200 status, a network error or unparsable content all give
					// null.
					string identificationPage = string.Concat("http://", deviceIpAddress, @"/lxi/identification/index.php");
					Task<HttpResponseMessage> res = client.GetAsync(identificationPage);
					res.Wait();
					if (res.Result.StatusCode == HttpStatusCode.OK) {

						Task<String> content = res.Result.Content.ReadAsStringAsync();
						content.Wait();
						return ObjectHelper.DeserializeObject<LXIDevice>(content.Result);
					}
				}
			} catch (Exception) 
			{
				/* ignore */
			}
			return null;
		}

		public static ResolvedZeroConfService GetZeroconfAddress(string ipAddress) {
			// Returns the first resolved service listing ipAddress among its host addresses,
			// compared as strings, or null when none does.
			ResolvedZeroConfService resolvedDNS = ResolvedServices.Find(delegate(ResolvedZeroConfService item) {
				for (int i = 0; i < item.HostEntry.AddressList.Length; i++) {
					IPAddress address = item.HostEntry.AddressList[i];
					if (address.ToString().Equals(ipAddress)) {
						return true;
					}
				}
				return false;
			});
			return resolvedDNS;
		}

		#endregion Helper Methods
	}
}
