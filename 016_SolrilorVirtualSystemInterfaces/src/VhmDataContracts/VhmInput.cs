/*
 * Data contract for one virtual input: its id and name plus the ids of its device and its board.
 * The four-argument constructor fills every member.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmInput
    {
        public VhmInput()
        {
        }

        public VhmInput(string id, string name, string deviceId, string boardId)
        {
            Id = id;
            Name = name;
            DeviceId = deviceId;
            BoardId = boardId;
        }

        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string DeviceId { get; set; }
        [DataMember]
        public string BoardId { get; set; }
    }
}
