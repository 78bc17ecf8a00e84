using Solrilor.Mathematic;

namespace Solrilor.MeasurementFlowControl.Actions
{
    public class BeepSequence : AbstractSequence
    {
        public BeepSequence()
            : base("beep", Resource.SeqBeep)
        {

        }

        public override void Execute(TaskContext context)
        {
            Formulas.Beep();
        }
    }
}
