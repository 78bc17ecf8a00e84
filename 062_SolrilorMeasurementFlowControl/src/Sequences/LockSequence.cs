/*
 * Wraps a block under a named lock variable. The name is the block's single string parameter and
 * is rendered between "Lock" and "EndLock". At run time this sequence and the name are handed to
 * TaskContext.Lock.
 */
namespace Solrilor.MeasurementFlowControl.Sequences
{
    /// <summary>
    /// Lock()
    /// EndLock()
    /// </summary>
    public class LockSequence : AbstractSequence
    {
        public const string LockVariable = "lockVariable";

        public LockSequence()
            : base("lock", "Lock")
        {

        }

        public override bool IsBlock
        {
            get { return true; }
        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument variableName = AddParameter(LockVariable, "", new StringConstraint(LockVariable));
        }

        public override string RenderName()
        {
            return "Lock";
        }

        public override string RenderParameters()
        {
            SequenceArgument condition = GetParameter(LockVariable);

            return condition.StringValue;
        }

        public override string RenderCloseElement()
        {
            return "EndLock";
        }

        /// <summary>
        /// The children are not run here; the sequence itself is passed to context.Lock together
        /// with the variable name.
        /// </summary>
        public override void Execute(TaskContext context)
        {
            SequenceArgument condition = GetParameter(LockVariable);
            context.Lock(this, condition.StringValue);
        }
    }

}
