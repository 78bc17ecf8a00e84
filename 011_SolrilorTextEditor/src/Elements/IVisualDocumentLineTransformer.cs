/*
 * Contract for altering a visual line's element list, given its text-run construction context.
 */
using Solrilor.TextEditor.Elements;
using Solrilor.Utils.Collections;

namespace Solrilor.TextEditor.Elements
{
    public interface IVisualDocumentLineTransformer
    {
        void Transform(ITextRunConstructionContext context, ListWithEvents<VisualDocumentElement> elements);
    }
}
