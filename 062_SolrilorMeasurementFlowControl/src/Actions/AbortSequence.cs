namespace Solrilor.MeasurementFlowControl.Actions
{
    /// <summary>
    /// Abort(CONDITION): ends the run of the task without showing an error, always when the
    /// condition is empty, otherwise only when it holds.
    /// </summary>
    public class AbortSequence : AbstractSequence
    {
        public const string ConditionParameter = "condition";

        public AbortSequence()
            : base("abort", Resource.SeqAbort)
        {

        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument condition = AddParameter(ConditionParameter, "", new StringConstraint(ConditionParameter), true);
            condition.LabelText = Resource.AbortIfConditionIsTrue;
        }

        public override string RenderParameters()
        {
            return GetParameter(ConditionParameter).StringValue;
        }

        public override void Execute(TaskContext context)
        {
            string condition = GetParameter(ConditionParameter).StringValue;
            if (string.IsNullOrEmpty(condition) || context.EvaluateCondition(context, this, condition))
            {
                AbortWithoutShowingError();
            }
        }
    }
}
