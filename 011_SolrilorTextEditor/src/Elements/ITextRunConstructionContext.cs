using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Utils;

using Solrilor.TextEditor.Elements;
using Solrilor.Utils.Collections;

namespace Solrilor.TextEditor.Elements
{
    /// <summary>
    /// What a line transformer receives while the elements of one visual line are built.
    /// </summary>
    public interface ITextRunConstructionContext
    {
        /// <summary>
        /// Gets the text document.
        /// </summary>
        TextDocument Document { get; }

        /// <summary>
        /// Gets the TextArea that is used with this text transformation context.
        /// </summary>
        TextArea TextArea { get; }

        VisualDocumentLine VisualLine { get; }

        /// <summary>
        /// The style that applies when no other style is given.
        /// </summary>
        TextStyle TextStyle { get; }

        /// <summary>
        /// Gets the text associated with the specified document segment.
        /// </summary>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        StringSegment GetText(int offset, int length);
    }
}
