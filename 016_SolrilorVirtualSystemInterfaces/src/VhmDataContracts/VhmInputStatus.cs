/*
 * Data contract holding an input's ADC overload state twice, once for live and once for measured
 * data.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmInputStatus
    {
        [DataMember]
        public VhmAdcOverloadState OverloadLive;
        [DataMember]
        public VhmAdcOverloadState OverloadMeas;
    }
}
