/*
 * Describes one token as an inclusive character range of a source text, together with its type and
 * line number. Left to right, the range runs from Start up to Last. With RightToLeft set, it runs
 * from Last up to Start. The Clone overloads copy the range onto a new token over the same text,
 * optionally with another type or with Last moved by an offset.
 */
using System;

namespace Solrilor.FormulaEditor
{
    public class TToken
    {
        private TTokenType _type;
        private int _start;
        private int _last;
        private int _line;
        private bool _rightToLeft;

        /// <summary>
        /// The whole source text. Clones share it and differ only in range, type and line.
        /// </summary>
        private readonly string _txt;

        public TTokenType Type { get { return _type; } set { _type = value; } }
        public int Start { get { return _start; } set { _start = value; } }
        public int Last { get { return _last; } set { _last = value; } }
        public int Line { get { return _line; } set { _line = value; } }
        public bool RightToLeft { get { return _rightToLeft; } set { _rightToLeft = value; } }

        public TToken(string txt)
        {
            _txt = txt;
            RightToLeft = false;
        }

        public TToken(string txt, bool RightToLeft) : this(txt)
        {
            this.RightToLeft = RightToLeft;
        }

        public TToken Clone()
        {
            TToken clone = new TToken(this._txt, this.RightToLeft);

            clone.Type = this.Type;
            clone.Start = this.Start;
            clone.Last = this.Last;
            clone.Line = this.Line;

            return clone;
        }

        public TToken Clone(TTokenType type)
        {
            TToken clone = new TToken(this._txt, this.RightToLeft);

            clone.Type = type;
            clone.Start = this.Start;
            clone.Last = this.Last;
            clone.Line = this.Line;

            return clone;
        }

        public TToken Clone(TTokenType type, int tokenOffset)
        {
            TToken clone = new TToken(this._txt, this.RightToLeft);

            clone.Type = type;
            clone.Start = this.Start;
            // Only Last moves, so a left-to-right token grows by tokenOffset. For example, Start
            // 2, Last 4 and offset 2 give Last 6 and Length 5.
            clone.Last = this.Last + tokenOffset;
            clone.Line = this.Line;

            return clone;
        }

        public override string ToString()
        {
            return Text;
        }

        public string Text
        {
            get
            {
                // If Start lies at or past the end of the text, the whole text is returned instead
                // of a substring.
                if (_txt.Length > Start)
                {
                    if (RightToLeft)
                    {
                        // Right to left, Last is the lower index. For example, Start 5 and Last 3
                        // give Substring(3, 3), which is characters 3 to 5.
                        return _txt.Substring(Last, Start - Last + 1);
                    }
                    else
                    {
                        return _txt.Substring(Start, Last - Start + 1);
                    }
                }
                return _txt;
            }
        }
        public int End
        {
            get
            {
                // For a left-to-right token with Start 2 and Last 4, Length is 3 and End is 5, one
                // past the last character.
                return this.Start + this.Length;
            }
        }
        public int Length
        {
            get
            {
                // Both directions count the inclusive range, so Start equal to Last gives a length
                // of 1.
                if (RightToLeft)
                {
                   return Start - Last + 1;
                }
                else
                {
                    return Last - Start + 1;
                }
            }
        }
    }
}
