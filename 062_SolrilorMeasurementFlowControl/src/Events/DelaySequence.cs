using System.Diagnostics;

namespace Solrilor.MeasurementFlowControl.Events
{
    /// <summary>
    /// Delay(seconds): waits the given time; a stop request ends the wait.
    /// </summary>
    public class DelaySequence : AbstractSequence
    {
        public const string DelayParameter = "delay";

        public DelaySequence()
            : base("delay", Resource.SeqDelay)
        {

        }

        public override bool IsExternalSequence
        {
            get { return true; }
        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument delay = AddParameter(DelayParameter, 1.0, new DoubleConstraint(DelayParameter, 0, double.MaxValue));
            delay.LabelText = Resource.Delay;
        }

        public override string RenderParameters()
        {
            return string.Format("{0} s", GetParameter(DelayParameter).DoubleValue);
        }

        public override void Execute(TaskContext context)
        {
            double delay = GetParameter(DelayParameter).DoubleValue;
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < delay)
            {
                context.Sleep10ms();
                context.CheckForCancellation();
            }
        }
    }
}
