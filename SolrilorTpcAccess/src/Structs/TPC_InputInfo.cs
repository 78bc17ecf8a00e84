using System.Runtime.InteropServices;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TpcAccess.Structs
{
    /// <summary>
    /// Input description of TPC_GetInputInfo. inputRanges lists the selectable ranges in volts,
    /// ascending, unused entries 0.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPC_InputInfo
    {
        public int inputClass;
        public int hardwareVersion;
        public int maxAdcSpeed;
        public int adcResolution;
        public int maxMarkerMask;
        public OffsetOptions offsetOptions;
        public FilterOptions filterOptions;
        public DifferentialInputOptions diffOptions;
        public InputCouplingOptions inputCouplingOptions;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public double[] inputRanges;
    }
}
