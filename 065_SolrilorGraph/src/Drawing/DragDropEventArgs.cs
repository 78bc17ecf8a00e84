/*
 * Carries one drag event together with the dragged drawing element and its position in
 * millimetres. Most members read through to the wrapped WinForms DragEventArgs, so it must be
 * built with a non-null event before Effect, Data, KeyState, X or Y are used.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Solrilor.Graph.Drawing
{
    public class DragDropEventArgs : EventArgs
    {
        public DragDropEventArgs(DragEventArgs e, DrawingElement element, PointF pointMM)
        {
            DragEvent = e;
            DrawingElement = element;
            PointMM = pointMM;
        }

        public PointF PointMM
        {
            get { return _pointMM; }
            private set { _pointMM = value; }
        }

        public DrawingElement DrawingElement
        {
            get { return _drawingElement; }
            private set { _drawingElement = value; }
        }

        /// <summary>
        /// Benutzer kann den Effekt, d.h. das "durchgereichte" Objekt
        /// ändern, bzw. der Effekt selber setzen, falls dieser von der Quelle,
        /// in diesem Fall von DragDropManager eingestellt wurde.
        /// </summary>
        public DragEventArgs DragEvent
        {
            get { return _dragEvent; }
            private set { _dragEvent = value; }
        }

        /// <summary>
        /// This is the only flag a handler can set, because the element, the point and the event
        /// are fixed at construction.
        /// </summary>
        public bool Handeld
        {
            get { return _handeld; }
            set { _handeld = value; }
        }

        /// <summary>
        /// The value is written straight into the wrapped event, so a handler's choice becomes the
        /// effect reported back to the WinForms drag operation.
        /// </summary>
        public DragDropEffects Effect
        {
            get { return _dragEvent.Effect; }
            set { _dragEvent.Effect = value;  }
        }

        public IDataObject Data
        {
            get { return _dragEvent.Data; }
        }

        public int KeyState
        {
            get { return _dragEvent.KeyState; }     
        }        

        /// <summary>
        /// These are the wrapped event's pixel coordinates on the screen, unlike PointMM.
        /// </summary>
        public int X
        {
            get { return _dragEvent.X; }
        }

        public int Y
        {
            get { return _dragEvent.Y; }     
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }
        #region private data
        private bool _handeld;
        private PointF _pointMM;
        private DragEventArgs _dragEvent;
        private DrawingElement _drawingElement;
        private object _tag;
        #endregion
    }
}
