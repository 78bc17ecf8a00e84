/*
 * Data contract for one virtual board: its id, its name, the id of its device and its
 * configuration. The four-argument constructor fills every member, and the empty one leaves them
 * for setters or the serializer.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmBoard
    {
        public VhmBoard()
        {
        }

        public VhmBoard(string id, string name, string deviceId, VhmBoardConfig config)
        {
            Id = id;
            Name = name;
            DeviceId = deviceId;
            Config = config;
        }

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string DeviceId { get; set; }
        [DataMember]
        public VhmBoardConfig Config { get; set; }
    }
}
