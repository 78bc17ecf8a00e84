namespace Solrilor.MeasurementFlowControl.Events
{
    /// <summary>
    /// Event(id): releases the tasks that wait on this id (WaitOnEvent).
    /// </summary>
    public class EventSequence : AbstractSequence
    {
        public const string IdParameter = "id";

        public EventSequence()
            : base("event", Resource.SeqEvent)
        {

        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument id = AddParameter(IdParameter, "0", new StringConstraint(IdParameter));
            id.LabelText = Resource.EventId;
        }

        public override string RenderParameters()
        {
            return GetParameter(IdParameter).StringValue;
        }

        public override void Execute(TaskContext context)
        {
            context.GlobalContext.FireEvent(GetParameter(IdParameter).StringValue);
        }
    }
}
