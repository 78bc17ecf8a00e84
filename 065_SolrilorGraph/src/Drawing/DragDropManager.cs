#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Der DragDropManager ist ein Singleton, der das aktuell gezogene
    /// <see cref="DrawingElement"/> verwaltet. Während ein Element gezogen wird,
    /// liefert <see cref="GetCursor"/> die Hand-Maus. Lässt der Benutzer die linke
    /// Maustaste los, wird das Element abgelegt, falls das Layout es erlaubt.
    /// </summary>
    public class DragDropManager
    {
        /// <summary>
        /// Created lazily on first access to Instance.
        /// </summary>
        private static DragDropManager _instance;
        
        /// <summary>
        /// Singleton
        /// </summary>
        public static DragDropManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new DragDropManager();
                return _instance;
            }
        }

        private DragDropManager( )
        {
            // A single overlay panel is reused across every MainDrawing assigned later.
            _panel = new Solrilor.Graph.Layout.PanelDrawing();
        }
 
        /// <summary>
        /// MainDrawing, in dem die DragDrops aufgenommen werden.
        /// </summary>
        public Solrilor.Graph.MainDrawings.Drawing MainDrawing
        {
            get { return _MainDrawing; }
            set
            {
                if ( _MainDrawing != null )
                {
                    // The panel is taken out of the old drawing first, so it is never in two
                    // drawings.
                    _MainDrawing.Remove( _panel );
                }
                _MainDrawing = value;
                if ( _MainDrawing == null )
                    return;

                _panel.XPos   = 0;
                _panel.YPos   = 0;
                // The size is copied once here. Later size changes of the drawing are not
                // followed.
                _panel.Width  = _MainDrawing.Width;
                _panel.Height = _MainDrawing.Height;
                
                _MainDrawing.Add( _panel );
            }
        }

        public Solrilor.Graph.Layout.PanelDrawing Panel { get { return _panel; } }

        /// <summary>
        /// Sobald ein DrawingElement beginnt, ein Drag&amp;Drop zu bearbeiten, wird dieses durch
        /// Aufruf dieser Methode dem Manager gemeldet.
        /// </summary>
        /// <param name="element">Object, bei dem gerade DragDrop gestartet wurde.</param>
        public void StartDragDrop( DrawingElement element )
        {
            // Without a MainDrawing the start is ignored and IsElementDragged stays false.
            if ( MainDrawing == null )
                return;
            _element              = element;
            // Highlights the overlay during the drag. StopDragDrop sets the thickness back to NaN.
            _panel.BorderThickness = 2.0f;
            _panel.BorderColor     = Color.AliceBlue;
            _panel.InvalidateLayout(null);

            // Raised after the state is set, so handlers already see IsElementDragged as true.
            FireDragDropStartEvent( );
        }

        private void FireDragDropStartEvent( )
        {
            if ( DragDropStarted != null )
            {
                DragDropStarted( this, EventArgs.Empty );
            }
        }
        private void FireDragDropStopEvent( )
        {
            if ( DragDropStopped != null )
            {
                DragDropStopped( this, EventArgs.Empty );
            }
        }
        
        public event EventHandler DragDropStarted;
        public event EventHandler DragDropStopped;

        // Muss aufgerufen werden!
        /// <summary>
        /// Beendet das DragDrop. Erlaubt das Layout des gezogenen Elements das
        /// Ablegen an den Koordinaten, wird das Element dort abgelegt.
        /// Dieses Kommando sollte immer aufgerufen werden wenn die linke Maustaste
        /// losgelässt wird, um die evtl. gezeigten Änderungen beim DragDrop wieder
        /// zu verwerfen.
        /// </summary>
        /// <param name="x">X-Position in mm</param>
        /// <param name="y">Y-Position in mm</param>
        public void StopDragDrop( float x, float y )
        {
            if ( MainDrawing == null )
                return;
            if ( _element == null )
                return;

            // The element of the dragged element's layout decides whether the drop at x and y is
            // accepted.
            if (_element.Layout != null && _element.Layout.DrawingElement.CheckDragDrop(x, y, _element))
            {
                DoDragDrop(x, y);
            }

            // Cleared whether or not a drop happened, so GetCursor falls back to the default
            // cursor.
            _element               = null;

            _panel.BorderThickness = Single.NaN;
            _panel.InvalidateLayout(null);

            // Raised after clearing, so handlers see IsElementDragged as false.
            FireDragDropStopEvent( );
        }

        private void DoDragDrop( float x, float y )
        {
            if ( _element.Layout == null )
                return;
            _element.Layout.DrawingElement.DoDragDrop(x, y, _element);
            // Runs only after a drop has been performed, and passes the element's ContainerData.
            _element.AfterDragDrop(_element.ContainerData);
        }

        public bool IsElementDragged
        {
            get { return _element != null; }
        }

        /// <summary>
        /// Momentanen Cursor für das Drag&amp;Drop ermitteln
        /// </summary>
        /// <returns>Aktueller Mauscursor.</returns>
        public Cursor GetCursor( )
        {
            // The hand cursor is shown for as long as an element is registered as being dragged.
            if ( IsElementDragged == true )
                return Cursors.Hand;
            else
                return Cursors.Default;
        }
        
        #region private data
        private DrawingElement _element;
		private Solrilor.Graph.MainDrawings.Drawing _MainDrawing;
		private Solrilor.Graph.Layout.PanelDrawing _panel;
        #endregion
    }
}
