/*
 * Data contract for a named settings set, carrying a description and a password string.
 */
using System;
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmSettings
    {
        [DataMember]
        public String Name;
        [DataMember]
        public String Description;
        [DataMember]
        public String Password;
    }
}
