/*
 * Data contract pairing a device index with that device's status snapshot.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmStatus
    {
        [DataMember]
        public int DeviceIndex { get; set; }
        [DataMember]
        public VhmDeviceStatus DeviceStatus { get; set; }
    }
}
