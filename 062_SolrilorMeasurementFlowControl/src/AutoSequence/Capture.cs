/*
 * Records one matched span of a subject string, its nested captures and an optional function that
 * turns the match into a value. Value computes that value on first access and caches it, falling
 * back to the matched text when there is no function or the function yields null. Substitute is
 * one such function: it rebuilds the span's text with each nested capture replaced by its value.
 */
using System.Collections.Generic;
using System.Text;

namespace Solrilor.MeasurementFlowControl.AutoSequence
{
    public class Capture
    {
        private readonly int    pos, len;
        private readonly CaptureValueFunction func;
        private readonly Capture[] caps;
        private readonly string subject;
        private object value; //save convertet value

        public int   First    { get { return pos; } }
        /// <summary>
        /// Last is inclusive, so a zero-length capture has Last one less than First.
        /// </summary>
        public int   Last     { get { return pos + len - 1; } }
        public int   Length   { get { return len; } }

        public string Subject
        {
            get { return subject; }
        }

        public string Text
        {
            get { return subject.Substring(pos, len); }
        }

        public object Value
        {
            get
            {
                if (value == null)
                {
                    if (func != null)
                        value = func(this);
                    if (value == null)
                        value = Text;
                }
                return value;
            }
        }

        public IList<Capture> SubCaps
        {
            get { return caps; }
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Converts to the matched text, not to Value.
        /// </summary>
        public static implicit operator string(Capture capture)
        {
            return capture.Text;
        }

        public Capture(string subject, int pos, int len, CaptureValueFunction func, Capture[] caps)
        {
            this.pos   = pos;
            this.len   = len;
            this.func  = func;
            this.caps  = caps;
            this.subject = subject;
        }


        private static readonly Capture[] empty = new Capture[0];


        public Capture(string subject, int pos, int len, CaptureValueFunction func)
            : this(subject, pos, len, func, Capture.empty)
        {
        }

        /// <summary>
        /// Copies the text between nested captures and puts each nested capture's value in its
        /// place, so the nested captures must be in order and lie inside c. For First 0, Last 9 and
        /// one inner capture at 3..4 with value x, it appends subject[0..2], then x, then
        /// subject[5..9].
        /// </summary>
        public static object Substitute(Capture c)
        {
            //replace inner captures with their values
            string subject = c.subject;
            StringBuilder sb = new StringBuilder(c.Length);
            int j = c.First;
            for (int i = 0; i < c.SubCaps.Count; i++)
            {
                Capture inner = c.SubCaps[i];
                sb.Append(subject.Substring(j, inner.First - j));
                sb.Append(inner.ToString());
                j = inner.Last + 1;
            }
            sb.Append(subject.Substring(j, c.Last + 1 - j));
            return sb.ToString();
        }
    }
}
