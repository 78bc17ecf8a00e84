using System;

namespace Solrilor.Utils
{
    /// <summary>
    /// Runs one code block at a time. Abort only sets a flag; the block ends at its next call of
    /// AbortContext.PollAbort.
    /// </summary>
    public class AbortableBlockPoll : IAbortableBlock
    {
        private readonly object _lockObject = new object();
        private AbortContext _context;

        public bool Execute(AbortableCodeBlock abortableCodeBlock)
        {
            AbortContext context = new AbortContext();
            lock (_lockObject)
            {
                if (_context != null)
                    throw new InvalidOperationException("Execute must not be called recursively or by multiple threads");
                _context = context;
            }

            AbortContext previous = AbortContext.Current;
            AbortContext.Current = context;
            try
            {
                abortableCodeBlock();
                return true;
            }
            catch (AbortException)
            {
                return false;
            }
            finally
            {
                AbortContext.Current = previous;
                lock (_lockObject)
                {
                    _context = null;
                    System.Threading.Monitor.PulseAll(_lockObject);
                }
            }
        }

        public bool Abort(bool wait)
        {
            lock (_lockObject)
            {
                if (_context == null)
                    return false;
                _context.RequestAbort();
                if (wait)
                    System.Threading.Monitor.Wait(_lockObject);
                return true;
            }
        }
    }
}
