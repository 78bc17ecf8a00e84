/*
 * Data contract for an input's value-axis metadata: whether the input is active, the analog and
 * marker masks, bit and byte sizes, and factor and constant pairs for bin to volt, bin to
 * physical, and volt to physical conversion.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmYMetaData
    {
        [DataMember]
        public bool InputActive { get; set; }
        [DataMember]
        public int AnalogMask { get; set; }
        [DataMember]
        public int MarkerMask { get; set; }
        [DataMember]
        public int NumberOfMarkerBits { get; set; }
        [DataMember]
        public int ResolutionInBits { get; set; }
        [DataMember]
        public int BytesPerSample { get; set; }
        [DataMember]
        public double BinToVoltFactor { get; set; }
        [DataMember]
        public double BinToVoltConstant { get; set; }
        [DataMember]
        public double BinToPhysicalFactor { get; set; }
        [DataMember]
        public double BinToPhysicalConstant { get; set; }
        [DataMember]
        public double VoltToPhysicalFactor { get; set; }
        [DataMember]
        public double VoltToPhysicalConstant { get; set; }
    }
}
