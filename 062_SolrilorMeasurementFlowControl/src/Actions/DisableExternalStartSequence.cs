using Solrilor.FormulaEditor;

namespace Solrilor.MeasurementFlowControl.Actions
{
    public class DisableExternalStartSequence : AbstractSequence
    {
        public DisableExternalStartSequence()
            : base("disableexternalstart", Resource.SeqDisableExternalStart)
        {

        }

        public override void Execute(TaskContext context)
        {
            Functions.DisableExternalStart();
        }
    }
}
