using System;
using System.Linq;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.Devices.Api2.Internal
{
    /// <summary>
    /// The fixed hardware data of one input, converted from the TpcAccess input info.
    /// </summary>
    public class InputHardwareDescription
    {
        public int InputClass { get; set; }
        public Version HardwareVersion { get; set; }
        public int MaxAdcSpeed { get; set; }
        public int AdcResolution { get; set; }
        public int MaxMarkerMask { get; set; }
        public OffsetOptions OffsetOptions { get; set; }
        public FilterOptions FilterOptions { get; set; }
        public DifferentialInputOptions DiffOptions { get; set; }
        public InputCouplingOptions InputCouplingOptions { get; set; }
        public double[] InputRanges { get; set; }
        /// <summary>
        /// Set by the VHM connector for inputs of a simulated board.
        /// </summary>
        public bool IsSimulatedInput { get; set; }

        public override bool Equals(object obj)
        {
            var o = obj as InputHardwareDescription;
            return o != null && InputClass == o.InputClass && Equals(HardwareVersion, o.HardwareVersion) && MaxAdcSpeed == o.MaxAdcSpeed
                && AdcResolution == o.AdcResolution && MaxMarkerMask == o.MaxMarkerMask && OffsetOptions == o.OffsetOptions
                && FilterOptions == o.FilterOptions && DiffOptions == o.DiffOptions && InputCouplingOptions == o.InputCouplingOptions
                && IsSimulatedInput == o.IsSimulatedInput
                && (InputRanges ?? new double[0]).SequenceEqual(o.InputRanges ?? new double[0]);
        }

        public override int GetHashCode()
        {
            return InputClass * 31 + AdcResolution;
        }
    }
}
