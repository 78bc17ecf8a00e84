/*
 * Data contract describing a parameter by id, type name, access rules and string key-value
 * properties.
 */
using System.Runtime.Serialization;
using Solrilor.Utils.Collections;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmParameterInfo
    {
        [DataMember]
        public string Id;
        /// <summary>
        /// Type is a plain string, not the VhmParameterType enum.
        /// </summary>
        [DataMember]
        public string Type;
        [DataMember]
        public VhmParameterAccess Access;
        /// <summary>
        /// Starts as an empty dictionary when built with new.
        /// </summary>
        [DataMember]
        public SerializableDictionary<string,string> Properties = new SerializableDictionary<string,string>();
    }
}
