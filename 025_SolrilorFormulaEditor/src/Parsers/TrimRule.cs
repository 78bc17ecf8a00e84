/*
 * Removes leading and trailing space characters from one code line, with each side switchable
 * through the constructor. Tabs are not trimmed.
 */
using ICSharpCode.AvalonEdit.Document;
using System.Collections.Generic;

namespace Solrilor.FormulaEditor.Parsers
{
    public class TrimRule : IFormattingRule
    {
        public TrimRule(bool trimStart = true, bool trimEnd = true)
        {
            this.TrimStart = trimStart;
            this.TrimEnd = trimEnd;
        }

        public bool TrimStart { get; }

        public bool TrimEnd { get; }

        /// <summary>
        /// Removes leading and ending whitespace of the code line.
        /// </summary>
        public void Apply(TextDocument document, CodeLine line)
        {
            string text = document.GetText(line.DocumentLine);
            int removeStart = 0;
            int removeEnd;
            for (int i = 0; i < text.Length; i++)
            {
                if (text[i] != ' ')
                {
                    break;
                }
                removeStart++;
            }

            // removeEnd ends at the index where trailing spaces begin, or at the text length if
            // there are none; for example, "ab  " gives 2.
            removeEnd = text.Length;
            for (int i = text.Length - 1; i >= 0; i--)
            {
                if (text[i] != ' ')
                {
                    break;
                }
                removeEnd = i;
            }

            // The end is trimmed first so removeStart, counted from the line start, stays valid;
            // trimming the start first would shift removeEnd.
            if (TrimEnd)
            {
                // Remove latter
                int offset = line.DocumentLine.Offset + removeEnd;
                document.Remove(offset, line.DocumentLine.EndOffset - offset);
                // For an all-space line, removeStart equals the length and removeEnd is 0. The end
                // removal has already emptied the line, so the start count drops to 0.
                if (removeStart > removeEnd)
                {
                    removeStart = removeEnd;
                }
            }

            if (TrimStart)
            {
                // Remove preceding whitespace
                document.Remove(line.DocumentLine.Offset, removeStart);
            }
        }
    }
}
