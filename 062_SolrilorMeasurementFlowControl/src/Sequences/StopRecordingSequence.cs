/*
 * Stops a running recording. When a TransPC system is present, the measurement is aborted, and the
 * step then polls every 50 ms until recording has ended. It checks for cancellation on each pass,
 * so the task can still be cancelled while waiting.
 */
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.MeasurementFlowControl.Sequences
{
    public class StopRecordingSequence : AbstractSequence
    {
        public StopRecordingSequence()
            : base("stoprecording", Resource.SeqStopRecording)
        {

        }

        public override bool IsExternalSequence
        {
            get
            {
                return true;
            }
        }

        public override void Execute(TaskContext context)
        {
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            if (sys != null)
            {
                sys.AbortMeasurement();

                while (sys.IsRecording())
                {
                    context.Sleep50ms();
                    context.CheckForCancellation();
                }
            }
        }
    }
}
