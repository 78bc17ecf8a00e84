/*
 * Serializes one channel's settings as SgaChannel; the defaults are 5 V excitation, voltage sense
 * off, full bridge, gain 1 and live value off.
 */
using System.Xml.Serialization;

namespace Solrilor.SGA2.Xml
{
    [XmlType("SgaChannel")]
    public class XmlSgaChannel
    {
        public XmlSgaChannel()
        {
            ExcitationVoltage = 5;
            UseVoltageSense = false;
            BridgeMode = BridgeMode.Full;
            Gain = 1;
            EnableLiveValue = false;
        }

        public double ExcitationVoltage { get; set; }
        public bool UseVoltageSense { get; set; }
        public BridgeMode BridgeMode { get; set; }
        public int Gain { get; set; }
        public bool EnableLiveValue { get; set; }
    }
}
