using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Represents a read-only collection of instances of class <see cref="Device"/>.
	/// </summary>
	public class DeviceCollection : ReadOnlyCollection<Device>
	{
		internal DeviceCollection(IList<Device> list) : base(list)
		{
		}
	}
}
