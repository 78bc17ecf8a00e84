namespace Solrilor.MeasurementFlowControl.Repeats
{
    /// <summary>
    /// ExitLoop(): leaves the enclosing loop, or the repetition of the task at the top level.
    /// </summary>
    public class ExitLoopSequence : AbstractSequence
    {
        public ExitLoopSequence()
            : base("exitloop", Resource.SeqExitLoop)
        {

        }

        public override void Execute(TaskContext context)
        {
            context.ExitLoop = true;
        }
    }
}
