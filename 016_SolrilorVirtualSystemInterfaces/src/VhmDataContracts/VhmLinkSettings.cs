/*
 * Data contract linking a board identifier to a URL.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmLinkSettings
    {
        [DataMember]
        public string BoardIdentifier;
        [DataMember]
        public string Url;
    }
}
