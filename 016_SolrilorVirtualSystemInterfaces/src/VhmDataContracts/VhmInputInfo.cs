/*
 * Data contract describing what an input can do: class, hardware version, ADC speed and
 * resolution, offset, filter, differential and coupling options, the available ranges, the marker
 * mask, and whether it is simulated.
 */
using System.Runtime.Serialization;


namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmInputInfo
    {
        [DataMember]
        public int InputClass;
        [DataMember]
        public int HardwareVersion;
        [DataMember]
        public int MaxAdcSpeed;
        [DataMember]
        public int AdcResolution;
        [DataMember]
        public VhmOffsetOptions OffsetOptions;
        [DataMember]
        public VhmFilterOptions FilterOptions;
        [DataMember]
        public VhmDifferentialInputOptions DiffOptions;
        [DataMember]
        public VhmInputCouplingOptions InputCouplingOptions;
        /// <summary>
        /// One entry per selectable range; the array length varies by input.
        /// </summary>
        [DataMember]
        public double[] InputRanges;
        [DataMember]
        public int MaxMarkerMask;
        [DataMember]
        public bool IsSimulatedInput;
    }
}
