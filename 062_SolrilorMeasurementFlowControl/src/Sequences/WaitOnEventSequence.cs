/*
 * Suspends the task until the event named by its id parameter. It passes the task context and the
 * id string to the global context's WaitOnTask.
 */
namespace Solrilor.MeasurementFlowControl.Sequences
{
    /// <summary>
    /// WaitOnEvent()
    /// </summary>
    public class WaitOnEventSequence : AbstractSequence
    {
        public const string IdParameter = "id";

        public WaitOnEventSequence()
            : base("waitonevent", Resource.SeqWaitOnEvent)
        {
            
        }

        public WaitOnEventSequence(string id)
            :this()
        {
            SetParameter(IdParameter, id);
        }

        protected override void InitializeDefaultParameters()
        {
            // Starts with the integer 0 under a string constraint; Execute and RenderParameters
            // read it as StringValue.
            SequenceArgument typeParameter = AddParameter(IdParameter, 0, new StringConstraint(IdParameter));
            typeParameter.LabelText = Resource.EventId;
        }

        public override string RenderParameters()
        {
            SequenceArgument idParameter = GetParameter(IdParameter);

            return idParameter.StringValue;
        }

        public override void Execute(TaskContext context)
        {
            SequenceArgument idParameter = GetParameter(IdParameter);

            context.GlobalContext.WaitOnTask(context, idParameter.StringValue);
        }
    }
}
