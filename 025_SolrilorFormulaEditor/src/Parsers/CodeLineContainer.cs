/*
 * Collects CodeLine entries for one TextDocument and applies formatting rules to all of them
 * within one document update. Length and EndOffset are both 0 when the container is empty.
 */
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;

namespace Solrilor.FormulaEditor.Parsers
{
    public class CodeLineContainer
    {
        public List<CodeLine> CodeLines { get; } = new List<CodeLine>();

        public CodeLineContainer(TextDocument document)
        {
            Document = document;
        }

        public TextDocument Document { get; }

        /// <summary>
        /// Measures from the first entry's line start to the last entry's line end, which assumes
        /// document order. For example, lines at 0..8 and 10..15 give 15.
        /// </summary>
        public int Length
        {
            get
            {
                int length = 0;

                if (CodeLines.Count > 0)
                {
                    length = CodeLines[CodeLines.Count - 1].DocumentLine.EndOffset - CodeLines[0].DocumentLine.Offset;
                }

                return length;
            }
        }

        public int EndOffset
        {
            get
            {
                int endOffset = 0;

                if (CodeLines.Count > 0)
                {
                    endOffset = CodeLines[(CodeLines.Count - 1)].DocumentLine.EndOffset;
                }

                return endOffset;
            }
        }

        public void ApplyFormattingRules(IList<IFormattingRule> rules)
        {
            // All edits form one document update, ended when the returned object is disposed.
            // DocumentLine positions follow the edits, so later lines stay correct after earlier
            // lines change length.
            using (Document.RunUpdate())
            {
                foreach (CodeLine line in CodeLines)
                {
                    line.ApplyFormattingRule(Document, rules);
                }
            }
        }
    }
}
