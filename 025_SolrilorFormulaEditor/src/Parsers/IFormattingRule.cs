/*
 * Declares a rule that formats one CodeLine within an AvalonEdit TextDocument.
 */
using ICSharpCode.AvalonEdit.Document;

namespace Solrilor.FormulaEditor.Parsers
{
    public interface IFormattingRule
    {
        void Apply(TextDocument document, CodeLine line);
    }
}
