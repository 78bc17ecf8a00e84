/*
 * Holds one document line together with the nesting level computed by CodeFormatter and whether it
 * opens a block, and applies formatting rules to it. Rules run in list order, each reading the
 * text the previous one left.
 */
using ICSharpCode.AvalonEdit.Document;
using System.Collections.Generic;

namespace Solrilor.FormulaEditor.Parsers
{
    public class CodeLine
    {
        public CodeLine(DocumentLine line, int level, bool blockParent)
        {
            DocumentLine = line;
            this.Level = level;
            this.IsBlockParent = blockParent;
        }

        public DocumentLine DocumentLine { get; }

        public int LineNumber
        {
            get { return DocumentLine.LineNumber; }
        }

        public bool IsBlockParent { get; }

        /// <summary>
        /// Nesting depth, zero at top level; IndentationRule multiplies it by its space count.
        /// </summary>
        public int Level { get; }

        public void ApplyFormattingRule(TextDocument document, IList<IFormattingRule> rules)
        {
            foreach (var rule in rules)
            {
                rule.Apply(document, this);
            }
        }

        public override string ToString()
        {
            return string.Format("Line No: {0}, Level: {1}", LineNumber, Level);
        }
    }
}
