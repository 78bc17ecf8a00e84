/*
 * Times how long a block's children take to run. Execute restarts a stopwatch before the children
 * and stops it after them, and the result is shown as the block's text.
 */
using System.Diagnostics;

namespace Solrilor.MeasurementFlowControl.Sequences
{
    public class MeasureTime : AbstractSequence
    {
        private readonly Stopwatch _watch = new Stopwatch();
        /// <summary>
        /// Last measured duration in milliseconds, or -1 when nothing has been measured since the
        /// task began.
        /// </summary>
        private long _lastStoppedTime = -1;

        public MeasureTime()
            : base("measureTimeDebug", "Measure Time")
        {

        }

        public override bool IsBlock
        {
            get 
            {
                return true;
            }
        }

        public override string RenderText()
        {
            // While the watch runs, the last completed measurement is shown, for example 120 ms
            // from the previous loop pass; before any pass has completed, it shows "Running...".
            if (_watch.IsRunning)
            {
                if (_lastStoppedTime == -1)
                {
                    return "Time: Running...";
                }
                return string.Format("Time: {0} ms", _lastStoppedTime);
            }
            return string.Format("Time: {0} ms", _watch.ElapsedMilliseconds);
        }

        public override string RenderCloseElement()
        {
            return "End";
        }

        public override void Execute(TaskContext context)
        {
            _watch.Restart();

            for (int i = 0; i < Children.Count; i++)
            {
                AbstractSequence child = Children[i];
                context.ExectueSequence(child);
            }

            _watch.Stop();
            _lastStoppedTime = _watch.ElapsedMilliseconds;
            context.RaiseRefreshViewEvent(this);
        }

        public override void BeforeTaskBegin(TaskContext context)
        {
            // Clears the old result so a new task starts by showing "Running...".
            _lastStoppedTime = -1;
            base.BeforeTaskBegin(context);
        }
    }

}
