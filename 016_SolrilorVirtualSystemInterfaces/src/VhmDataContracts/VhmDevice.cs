/*
 * Data contract naming a virtual device by id and display name. The empty constructor leaves both
 * members for setters or the serializer.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmDevice
    {
        public VhmDevice()
        {
        }

        public VhmDevice(string id, string name)
        {
            Id = id;
            Name = name;
        }

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
    }
}
