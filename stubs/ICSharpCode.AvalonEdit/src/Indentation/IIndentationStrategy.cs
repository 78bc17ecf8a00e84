// Stand-in for AvalonEdit's IIndentationStrategy (AvalonEdit is not served): what a text area calls
// to indent lines.
using ICSharpCode.AvalonEdit.Document;

namespace ICSharpCode.AvalonEdit.Indentation
{
    public interface IIndentationStrategy
    {
        void IndentLine(TextDocument document, DocumentLine line);

        void IndentLines(TextDocument document, int beginLine, int endLine);
    }
}
