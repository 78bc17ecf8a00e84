/*
 * Contract for element generators: report the next offset of interest on the VisualLine, then
 * build a VisualDocumentElement there, possibly moving the ref offset.
 */
using ICSharpCode.AvalonEdit.Utils;
using Solrilor.TextEditor.Elements;
using Solrilor.Utils.Collections;

namespace Solrilor.TextEditor.Elements
{
    public interface IGenerator
    {
        int InterestedOffset { get; set; }

        VisualDocumentLine VisualLine { get; set; }

        int InterestedLength { get; set; }

        int GetFirstInterestedOffset(int offset);

        VisualDocumentElement ConstructElement(ElementContext context, ref int offset);
    }
}
