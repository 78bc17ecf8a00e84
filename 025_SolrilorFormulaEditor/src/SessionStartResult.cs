/*
 * Immutable outcome of starting a session: whether it started (true unless a constructor says
 * otherwise) and an optional error object, which only the two-argument constructor sets.
 */
namespace Solrilor.FormulaEditor
{
    public class SessionStartResult
    {
        public bool Started { get; } = true;
        public SessionStartResult()
        {
            Started = true;
        }
        public SessionStartResult(bool started)
        {
            Started = started;
        }
        public SessionStartResult(bool started, object error) : this(started)
        {
            Error = error;
        }
        public object Error { get; }
    }
}
