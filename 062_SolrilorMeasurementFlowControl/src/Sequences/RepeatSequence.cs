/*
 * Runs a block a fixed number of times, or forever, by handing the loop to TaskContext.While with
 * a callback that decides whether to go on. While the loop runs, the callback stores the current
 * repetition count in _repeatCount and asks the view to refresh. RenderParameters then shows the
 * live count instead of the configured one.
 */
namespace Solrilor.MeasurementFlowControl.Sequences
{
    /// <summary>
    /// For(N)
    /// Next()
    /// </summary>
    public class RepeatSequence : AbstractSequence
    {
        public const string RepeatParameter = "repeat";
        public const string ForeverParameter = "forever";

        /// <summary>
        /// Live count shown while executing. It is null when idle or when looping forever, and then
        /// the configured value or "FOREVER" is rendered.
        /// </summary>
        private int? _repeatCount;

        public RepeatSequence()
            : base("repeat", Resource.SeqRepeat)
        {

        }

        public RepeatSequence(int repeat)
            : this()
        {
            SetParameter(RepeatParameter, repeat);
        }

        public override bool IsBlock
        {
            get { return true; }
        }

        public override bool IsLoop
        {
            get
            {
                return true;
            }
        }

        public override bool IsExternalSequence
        {
            get
            {
                return true;
            }
        }

        protected override void InitializeDefaultParameters()
        {
            SequenceArgument repeatParameter = AddParameter(RepeatParameter, 1, new IntegerConstraint(RepeatParameter));
            repeatParameter.LabelText = Resource.Repeat;

            SequenceArgument foreverParameter = AddParameter(ForeverParameter, false, new BoolConstraint(ForeverParameter), false, false);
            foreverParameter.LabelText = Resource.RepeatForever;
        }

        public override string RenderCloseElement()
        {
            return "Next";
        }

        public override string RenderParameters()
        {
            if (_repeatCount != null)
            {
                int nr = _repeatCount.Value;
                return nr.ToString();
            }

            int count = GetParameter(RepeatParameter).IntegerValue;
            bool forever = GetParameter(ForeverParameter).BoolValue;

            return string.Format("{0}", forever ? "FOREVER" : count.ToString());
        }

        public override void Execute(TaskContext context)
        {
            SequenceArgument repeatParameter = GetParameter(RepeatParameter);
            SequenceArgument foreverParameter = GetParameter(ForeverParameter);

            int n = repeatParameter.IntegerValue;
            // Forever is passed to While as n = -1.
            if (foreverParameter.BoolValue)
            {
                n = -1;
                _repeatCount = null;
            }
            else
            {
                _repeatCount = n;
            }

            // A count of 0 ends the loop. A positive count is stored and continues. The -1 from
            // the forever case continues every time without touching _repeatCount.
            context.While(this, n, repetitionCount =>
            {
                context.RaiseRefreshViewEvent(this);

                if (repetitionCount >= 0)
                {
                    _repeatCount = repetitionCount;
                }

                return repetitionCount > 0 || repetitionCount < 0;
            });
            // Cleared after the loop so the view falls back to the configured value.
            _repeatCount = null;

            context.RaiseRefreshViewEvent(this);
        }
    }
}
