using System;
using System.Net;
using Mono.Zeroconf;
using Solrilor.Utils.Collections;

namespace Solrilor.NetworkTpcFinder {
	public class ResolvedZeroConfService {
		#region Properties
		public String FullName {
			get; set;
		}
		public IPHostEntry HostEntry {
			get; set;
		}
		public String HostTarget {
			get; set;
		}

		public UInt32 NetworkInterface {
			get; set;
		}

		public AddressProtocol AddressProtocol {
			get; set;
		}

		public short Port {
			get; set;
		}

		public LXIDevice Lxi {
			get; set;
		}

		/// <summary>
		/// Gets or sets the local DNS address.
		/// </summary>
		/// <value>The local DNS address.</value>
		public String LocalDNSAddress {
			get; set;
		}

		/// <summary>
		/// Gets or sets the website address.
		/// </summary>
		/// <value>The website address.</value>
		public String WebsiteAddress {
			get; set;
		}
		#endregion
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="service"></param>
		public ResolvedZeroConfService(IResolvableService service, LXIDevice lxi) {			
			// Copies the resolved fields, so the entry does not depend on the live service object.
			FullName = service.FullName;
			HostEntry = service.HostEntry;
			HostTarget = service.HostTarget;
			NetworkInterface = service.NetworkInterface;
			AddressProtocol = service.AddressProtocol;
			Port = service.Port;
			Lxi = lxi;
			// ReplyDomain usually ends with '.', which is trimmed so that name "x" in "local."
			// becomes "x.local".
			string dnsDomain = service.ReplyDomain.Trim('.');
			LocalDNSAddress = service.Name + "." + dnsDomain;
			WebsiteAddress = "http://" + LocalDNSAddress;
		}
	}
}
