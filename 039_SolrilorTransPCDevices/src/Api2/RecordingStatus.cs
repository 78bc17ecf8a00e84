using Solrilor.TpcAccess.Enumerations;

namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// Structure of Board status information returned from GetStatus.
    /// </summary>
    public class RecordingStatus
    {
        /// <summary>
        /// Recording state.
        /// </summary>
        public RecordingState RecordingState;

        /// <summary>
        /// Trigger state.
        /// </summary>
        public TriggerState TriggerState;

        /// <summary>
        /// Current measured block.
        /// </summary>
        public int BlockCounter;

        /// <summary>
        /// Current no of recorded samples.
        /// </summary>
        public long DataCounter;

        /// <summary>
        /// Samples lost since last measurement (valid after measurment has ended)
        /// </summary>
        public int LostSamples;

        /// <summary>
        /// Nr of Lost lost since last measurement (valid after measurment has ended)
        /// </summary>
        public int LostCount;

    }
}
