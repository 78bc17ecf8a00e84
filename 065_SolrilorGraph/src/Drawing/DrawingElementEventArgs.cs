using System;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Names the element an event of the drawing is about; may be null (e.g. a popup menu asked
    /// for over empty space).
    /// </summary>
    public class DrawingElementEventArgs : EventArgs
    {
        public DrawingElementEventArgs(DrawingElement drawingElement)
        {
            DrawingElement = drawingElement;
        }

        public DrawingElement DrawingElement { get; private set; }
    }
}
