using Solrilor.Mathematic;

namespace Solrilor.MeasurementFlowControl.Actions
{
    /// <summary>
    /// Call(program, arguments, timeout): runs a program and waits for its end, at most timeout
    /// seconds unless the timeout is negative.
    /// </summary>
    public class CallSequence : AbstractSequence
    {
        public const string CommandParameter = "cmd";
        public const string ArgumentsParameter = "args";
        public const string TimeoutParameter = "timeout";

        public CallSequence()
            : base("call", Resource.SeqCall)
        {

        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument cmd = AddParameter(CommandParameter, "", new FilepathConstraint(CommandParameter, "Programs|*.exe;*.bat;*.cmd|All files|*.*", true));
            cmd.LabelText = Resource.Filename;

            SequenceArgument args = AddParameter(ArgumentsParameter, "", new StringConstraint(ArgumentsParameter), true);
            args.LabelText = Resource.Arguments;

            SequenceArgument timeout = AddParameter(TimeoutParameter, -1, new IntegerConstraint(TimeoutParameter));
            timeout.LabelText = Resource.Timeout;
        }

        public override string RenderParameters()
        {
            return string.Format("{0} {1}", GetParameter(CommandParameter).StringValue, GetParameter(ArgumentsParameter).StringValue).Trim();
        }

        /// <summary>
        /// A program that cannot be started shows the reason as the error of this step.
        /// </summary>
        public override void Execute(TaskContext context)
        {
            int timeout = GetParameter(TimeoutParameter).IntegerValue;
            bool error;
            string result = Formulas.CallBatch(GetParameter(CommandParameter).StringValue, GetParameter(ArgumentsParameter).StringValue,
                false, timeout < 0 ? -1 : timeout * 1000, false, out error);
            if (error)
            {
                ShowError(result);
            }
        }
    }
}
