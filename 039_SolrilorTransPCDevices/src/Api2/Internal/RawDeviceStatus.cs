using System;
using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.Devices.Api2.Internal
{
    /// <summary>
    /// Status of one device as the connectors report it (TpcAccess status struct or VHM status),
    /// one entry per possible board in the arrays.
    /// </summary>
    public struct RawDeviceStatus
    {
        /// <summary>
        /// Recording state and counters of one board.
        /// </summary>
        public struct BoardStatus
        {
            /// <summary>
            /// Overload of one input, now and since the start of the measurement.
            /// </summary>
            public struct InputStatus
            {
                public ADCOverloadState OverloadLive { get; set; }
                public ADCOverloadState OverloadMeas { get; set; }
            }

            public RecordingState RecordingState { get; set; }
            public TriggerState TriggerState { get; set; }
            public int BlockCounter { get; set; }
            public long DataCounter { get; set; }
            public int DataLostCounter { get; set; }
            public int BlockLostCounter { get; set; }
            public InputStatus[] Inputs { get; set; }

            /// <summary>
            /// Two board states are equal when states, counters and the overloads of every input
            /// agree.
            /// </summary>
            public static bool operator ==(BoardStatus a, BoardStatus b)
            {
                if (a.RecordingState != b.RecordingState || a.TriggerState != b.TriggerState || a.BlockCounter != b.BlockCounter
                    || a.DataCounter != b.DataCounter || a.DataLostCounter != b.DataLostCounter || a.BlockLostCounter != b.BlockLostCounter)
                    return false;
                int na = a.Inputs == null ? 0 : a.Inputs.Length;
                int nb = b.Inputs == null ? 0 : b.Inputs.Length;
                if (na != nb)
                    return false;
                for (int i = 0; i < na; i++)
                {
                    if (a.Inputs[i].OverloadLive != b.Inputs[i].OverloadLive || a.Inputs[i].OverloadMeas != b.Inputs[i].OverloadMeas)
                        return false;
                }
                return true;
            }

            public static bool operator !=(BoardStatus a, BoardStatus b)
            {
                return !(a == b);
            }

            public override bool Equals(object obj)
            {
                return obj is BoardStatus && this == (BoardStatus)obj;
            }

            public override int GetHashCode()
            {
                return ((int)RecordingState * 7 + (int)TriggerState) * 31 + BlockCounter;
            }
        }

        /// <summary>
        /// Set by the VHM connector on the first status after a lost connection came back.
        /// </summary>
        public bool RebuildDevice { get; set; }
        public ErrorCode DeviceError { get; set; }
        public int MeasurementNumber { get; set; }
        public DateTime MeasurementStartTime { get; set; }
        public bool StartInProgress { get; set; }
        public BoardStatus[] Boards { get; set; }
        public int SettingsChangesCounter { get; set; }
        public int[] ClusterNumbers { get; set; }
        public OperationModeBits[] OperationModes { get; set; }
        public AutoseqStatus AutoSequenceStatus { get; set; }
        public ExternStartState ExternStartState { get; set; }
        public TemperatureStatus TemperatureStatus { get; set; }
    }
}
