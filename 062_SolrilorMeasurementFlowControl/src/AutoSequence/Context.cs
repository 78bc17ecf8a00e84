/*
 * Holds the matching state over a subject string: the current position, the length and the
 * captures collected so far. Save takes a snapshot of the position and the capture count. Restore
 * rewinds both and drops the captures added since, so a caller can try a branch and undo it.
 */
namespace Solrilor.MeasurementFlowControl.AutoSequence
{
    public class Context
    {
        private readonly     string subject;
        private readonly     int    length;
        private              int    position;
        private readonly     CaptureList captures = new CaptureList();

        public Context(string subject, int position, int length)
        {
            this.subject = subject;
            this.length = length;
            this.position = position;
        }

        public string  Subject   { get { return subject; } }
        public int     Length    { get { return length; } }
        public int     Position  { get { return position; } set { position = value; } }

        public CaptureList Captures
        {
            get { return captures; }
        }

        public CtxSaved Save()
        {
            return new CtxSaved(position, captures.Count);
        }

        public void Restore(CtxSaved saved)
        {
            this.position = saved.pos;
            this.captures.Count = saved.nCap;
        }
    }

    /// <summary>
    /// A snapshot taken by Context.Save; its fields can be read only inside the assembly.
    /// </summary>
    public struct CtxSaved
    {
        internal int pos;
        internal int nCap;
        internal CtxSaved(int pos, int nCap)
        {
            this.pos = pos;
            this.nCap = nCap;
        }
    }
}
