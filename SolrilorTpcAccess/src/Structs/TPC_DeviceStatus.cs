using System.Runtime.InteropServices;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TpcAccess.Structs
{
    /// <summary>
    /// Status of one input: overload now and since the start of the measurement.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPC_InputStatus
    {
        public ADCOverloadState overloadLive;
        public ADCOverloadState overloadMeas;
    }

    /// <summary>
    /// Status of one board; the counters count the blocks and samples of the running measurement.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPC_BoardStatus
    {
        public RecordingState recordingState;
        public TriggerState triggerState;
        public int blockCounter;
        public long dataCounter;
        public int dataLostCounter;
        public int blockLostCounter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public TPC_InputStatus[] inputs;
    }

    /// <summary>
    /// Temperatures in milli degrees Celsius.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPC_TempStatus
    {
        public int CPUTemp;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public int[] BoardTemp;
        public int Res1Temp;
        public int Res2Temp;
    }

    /// <summary>
    /// Status of a device (TPC_GetDeviceStatus and the status callback), one entry per possible
    /// board in the arrays.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TPC_DeviceStatus
    {
        public ErrorCode deviceError;
        public int measurementNumber;
        public TPC_DateTime measurementStartTime;
        [MarshalAs(UnmanagedType.Bool)]
        public bool startInProgress;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public TPC_BoardStatus[] boards;
        public int settingsChangesCounter;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public int[] clusterNrs;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public int[] operationModes;
        public AutoseqStatus autosequenceState;
        public ExternStartState extStartState;
        public TPC_TempStatus tempStatus;
    }
}
