using Solrilor.FormulaEditor;

namespace Solrilor.MeasurementFlowControl.Actions
{
    /// <summary>
    /// Arms the external start of the recorders; fails when they do not report it armed in time.
    /// </summary>
    public class EnableExternalStartSequence : AbstractSequence
    {
        public EnableExternalStartSequence()
            : base("enableexternalstart", Resource.SeqEnableExternalStart)
        {

        }

        public override void Execute(TaskContext context)
        {
            Functions.EnableExternalStart();
        }
    }
}
