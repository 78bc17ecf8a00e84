/*
 * Replaces a line's leading spaces with Level times IndentationCount spaces; level 2 with a count
 * of 4 gives 8 spaces. Only space characters count as indentation, so a leading tab ends the count
 * and stays after the inserted spaces.
 */
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;

namespace Solrilor.FormulaEditor.Parsers
{
    public class IndentationRule : IFormattingRule
    {
        public IndentationRule(int indentationCount)
        {
            IndentationCount = indentationCount;
        }

        public int IndentationCount { get; }

        public void Apply(TextDocument document, CodeLine line)
        {
            string text = document.GetText(line.DocumentLine);
            int remove = 0;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != ' ')
                {
                    break;
                }
                remove++;
            }
            string spaces = new string(' ', line.Level * IndentationCount);
            document.Remove(line.DocumentLine.Offset, remove);
            document.Insert(line.DocumentLine.Offset, spaces);
        }
    }
}
