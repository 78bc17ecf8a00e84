namespace Solrilor.MeasurementFlowControl.Logic
{
    /// <summary>
    /// Else branch of an If; the If runs its children when no condition before it held.
    /// </summary>
    public class ElseSequence : AbstractSequence
    {
        public ElseSequence()
            : base("else", "Else")
        {

        }

        public override bool IsBlock
        {
            get { return true; }
        }
    }
}
