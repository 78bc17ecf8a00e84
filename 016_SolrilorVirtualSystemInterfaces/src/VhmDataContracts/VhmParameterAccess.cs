/*
 * Data contract giving a parameter id, the access level it applies at, and read and write
 * permission flags.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmParameterAccess
    {
        [DataMember]
        public string Id;
        [DataMember]
        public VhmAccessLevel Level;
        [DataMember]
        public bool CanRead;
        [DataMember]
        public bool CanWrite;
    }
}
