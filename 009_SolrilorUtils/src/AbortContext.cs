using System;

namespace Solrilor.Utils
{
    /// <summary>
    /// Abort request of the code block that AbortableBlockPoll runs on the current thread. Long
    /// running code calls PollAbort at points where it may stop.
    /// </summary>
    public class AbortContext
    {
        [ThreadStatic]
        private static AbortContext _current;

        private volatile bool _abortRequested;

        internal static AbortContext Current
        {
            get { return _current; }
            set { _current = value; }
        }

        internal void RequestAbort()
        {
            _abortRequested = true;
        }

        /// <summary>
        /// Throws AbortException when an abort was requested for the block running on this
        /// thread. Outside such a block it does nothing.
        /// </summary>
        public static void PollAbort()
        {
            AbortContext context = _current;
            if (context != null && context._abortRequested)
                throw new AbortException("Aborted");
        }
    }
}
