/*
 * Data contract holding one input's trigger setup, with the same values IBoardAccess.SetTrigger
 * takes after the input number. GetTrigger returns it.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmEasyTriggerSettings
    {
        [DataMember]
        public VhmEasyTriggerMode EasyTriggerMode { get; set; }
        [DataMember]
        public VhmEasyTriggerFlags EasyTriggerFlags { get; set; }
        [DataMember]
        public VhmEasyTriggerComperatorMode EasyTriggerComperatorMode { get; set; }
        [DataMember]
        public double Level { get; set; }
        [DataMember]
        public double Hysteresis { get; set; }
        [DataMember]
        public int Time { get; set; }
        [DataMember]
        public int Time2 { get; set; }
    }
}
