using System;
using System.Linq;
using ICSharpCode.AvalonEdit.Document;
using Solrilor.Utils.Collections;

namespace Solrilor.TextEditor.Elements
{
    /// <summary>
    /// Line transformer that works on document offsets: a subclass colors each document line in
    /// ColorizeLine and changes the elements of a range through ChangeLinePart.
    /// </summary>
    public abstract class DocumentColorizingTransformer : IVisualDocumentLineTransformer
    {
        private ListWithEvents<VisualDocumentElement> _elements;

        /// <summary>
        /// The context of the line being transformed; set only while ColorizeLine runs.
        /// </summary>
        protected ITextRunConstructionContext CurrentContext { get; private set; }

        public void Transform(ITextRunConstructionContext context, ListWithEvents<VisualDocumentElement> elements)
        {
            CurrentContext = context;
            _elements = elements;
            try
            {
                ColorizeLine(context.VisualLine.Line);
            }
            finally
            {
                CurrentContext = null;
                _elements = null;
            }
        }

        protected abstract void ColorizeLine(DocumentLine line);

        /// <summary>
        /// Splits the elements at the columns of startOffset and endOffset (document offsets) and
        /// calls action for every element between them.
        /// </summary>
        protected void ChangeLinePart(int startOffset, int endOffset, Action<VisualDocumentElement> action)
        {
            VisualDocumentLine visualLine = CurrentContext.VisualLine;
            int startColumn = visualLine.GetVisualColumn(startOffset);
            int endColumn = visualLine.GetVisualColumn(endOffset);
            if (startColumn >= endColumn)
            {
                return;
            }

            SplitAt(startColumn);
            SplitAt(endColumn);

            foreach (VisualDocumentElement element in _elements.ToArray())
            {
                if (element.VisualColumn >= startColumn && element.VisualColumnEnd <= endColumn)
                {
                    action(element);
                }
            }
        }

        private void SplitAt(int visualColumn)
        {
            for (int i = 0; i < _elements.Count; i++)
            {
                VisualDocumentElement element = _elements[i];
                if (element.CanSplit && element.VisualColumn < visualColumn && visualColumn < element.VisualColumnEnd)
                {
                    element.Split(visualColumn, _elements, i);
                    return;
                }
            }
        }
    }
}
