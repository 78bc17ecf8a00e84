/*
 * Fires a software trigger on the current TransPC system; when no system is present the step does
 * nothing. It does not wait for any resulting data.
 */
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.MeasurementFlowControl.Sequences
{
    public class TriggerSequence : AbstractSequence
    {
        public TriggerSequence()
            : base("trigger", Resource.SeqTrigger)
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
            if (TransPC.Devices.TpcSystemHolder.TheTpcSystem != null)
            {
                TransPC.Devices.TpcSystemHolder.TheTpcSystem.SoftwareTrigger();
            }
        }
    }
}
