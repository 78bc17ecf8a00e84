/*
 * Searches a visual line's text with the RegexPatterns.XmlEscape expression for XML-escaped
 * sequences. It reports the document offset of the first one at or after a given offset, or -1 if
 * none remain.
 */
using System;
using System.Text.RegularExpressions;

using Solrilor.Utils;

namespace Solrilor.TextEditor.Elements
{
    /// <summary>
    /// Locates the XML-encoded characters in a line,
    /// for example &amp;quot; or &amp;lt;tag&amp;gt;.
    /// </summary>
    public class XmlEncodingGenerator : ElementGenerator
    {
        #region Fields

        private Regex _regex;
        private Match _cachedMatch;

        #endregion Fields


        #region Constructors

        public XmlEncodingGenerator()
        {
            this._regex = RegexPatterns.XmlEscape;
        }

        #endregion Constructors


        #region Methods

        public override int GetFirstInterestedOffset(int offset)
        {
            string txt = this.VisualLine.Document.GetText(this.VisualLine.Line.Offset, this.VisualLine.Line.Length);
            // The document offset becomes an index into the line text because Match searches that
            // string. For example, offset 105 on a line starting at 100 searches from index 5, and
            // a match at index 7 returns 107.
            int interestOffset = offset - this.VisualLine.Line.Offset;

            Match match = _regex.Match(txt, interestOffset);
            if (match.Success)
            {
                _cachedMatch = match;
                return match.Index + this.VisualLine.Line.Offset;
            }
            _cachedMatch = null;
            return -1;
        }

        public override VisualDocumentElement ConstructElement(ElementContext context, ref int offset)
        {
            return null;
        }

        #endregion Methods
    }
}
