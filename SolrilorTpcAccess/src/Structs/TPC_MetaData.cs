using System.Runtime.InteropServices;

namespace Solrilor.TpcAccess.Structs
{
    /// <summary>
    /// Time meta data of one recorded block. triggerTime is the trigger instant in picoseconds after
    /// the measurement start; triggerSample the trigger's sample index in the block (negative when
    /// the block starts after the trigger).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPC_TMetaData
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool growing;
        public int timeBaseSource;
        public double sampleRate;
        public int externalClockDivisor;
        public TPC_DateTime startTime;
        public long triggerTime;
        public long triggerSample;
        public long blockLength;
        public long stopTriggerSample;
        [MarshalAs(UnmanagedType.Bool)]
        public bool singleChannel;
        public int boardAddress;
        public int inputNumber;
    }

    /// <summary>
    /// Amplitude meta data of one input in a measurement: volt = (raw &amp; analogMask) *
    /// binToVoltFactor + binToVoltConstant.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPC_YMetaData
    {
        [MarshalAs(UnmanagedType.Bool)]
        public bool inputActive;
        public int analogMask;
        public int markerMask;
        public int numberOfMarkerBits;
        public int resolutionInBits;
        public int bytesPerSample;
        public double binToVoltFactor;
        public double binToVoltConstant;
        public double binToPhysicalFactor;
        public double binToPhysicalConstant;
        public double voltToPhysicalFactor;
        public double voltToPhysicalConstant;
    }
}
