/*
 * Finds tag-like text on a visual line, using a regex combined from the start-tag and end-tag
 * patterns. GetFirstInterestedOffset reads the whole line's text, searches from the requested
 * offset, and turns the match position back into a document offset.
 */
using System;
using System.Text.RegularExpressions;

using ICSharpCode.AvalonEdit.Document;

using Solrilor.Utils;

namespace Solrilor.TextEditor.Elements
{
    public class TextStyleGenerator : ElementGenerator
    {
        #region Fields

        private Regex _regex;
        private Match _cachedMatch;

        #endregion Fields


        #region Constructors

        public TextStyleGenerator()
        {
            this._regex = RegexPatterns.CombinePatterns(true, RegexPatterns.StartTag, RegexPatterns.EndTag);
        }

        #endregion Constructors


        #region Methods

        public override int GetFirstInterestedOffset(int offset)
        {
            TextDocument d = this.VisualLine.Document;
            string txt = this.VisualLine.Document.GetText(this.VisualLine.Line.Offset, this.VisualLine.Line.Length);
            // Match searches within the line string, so the document offset is made line-relative.
            // For example, a line starting at 100 with offset 104 searches from index 4. The
            // offset must lie within the line, or Match throws ArgumentOutOfRangeException.
            int interestOffset = offset - this.VisualLine.Line.Offset;

            Match match = _regex.Match(txt, interestOffset);
            if (match.Success)
            {
                _cachedMatch = match;
                // Adding the line start back makes the result a document offset. A return of -1
                // means no tag remains on this line.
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
