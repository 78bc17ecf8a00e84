namespace Solrilor.MeasurementFlowControl.Logic
{
    /// <summary>
    /// Else If(CONDITION) branch of an If; the If evaluates the condition and runs the children.
    /// </summary>
    public class ElseIfSequence : AbstractSequence
    {
        public const string ConditionParameter = "condition";

        public ElseIfSequence()
            : base("elseif", "Else If")
        {

        }

        public override bool IsBlock
        {
            get { return true; }
        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument condition = AddParameter(ConditionParameter, "", new StringConstraint(ConditionParameter));
            condition.LabelText = Resource.Condition;
        }

        public override string RenderName()
        {
            return "Else If";
        }

        public override string RenderParameters()
        {
            return GetParameter(ConditionParameter).StringValue;
        }
    }
}
