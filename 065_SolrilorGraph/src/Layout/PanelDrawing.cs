using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using Solrilor.Graph.Drawing;

namespace Solrilor.Graph.Layout
{
    /// <summary>
    /// Defines a control, which draws no graphical elements, but keeps track on the layout of contained controls
    /// </summary>
    public class PanelDrawing : LayoutDrawing
    {

        #region Constructor
        /// <summary>
        /// Constructs a new PanelDrawing instance
        /// </summary>
        public PanelDrawing()
        {
        }
        #endregion

        #region Implementation of ILayout
        /// <summary>
        /// Specifies the position of the panel
        /// </summary>
        /// <param name="bounds">RectangleF which defines the the position and size of the panel. This should be the same as UpperLeft, Width and Height</param>
        /// <param name="c">Drawing context</param>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            /// Try/catch for an exception in this critical code segments
            try
            {
                /// Check if the size of the panel has changed 
                if (cellBounds != bounds)
                {
                    /// Clear layout data
                    ResetDrawing();

                    /// Set attribtues
                    ApplyDrawingBounds(bounds);

                    /// Set bounds to associated controls
                    ApplyDrawingBoundsToControls(c);
                }

                /// If we are in printing mode, we do not need to recalculate the 
                /// children elements, since we are not layable. Just set the cell
                /// bounds to the children.
                if (c.IsPrinter == true)
                {
                    /// Bounds for the system forms controls
                    foreach (KeyValuePair<Control, ControlInfo> info in this.Controls)
                        if (info.Value.Layout != null)
                            info.Value.Layout.SetDrawingBounds(info.Value.CellBounds, c);
                }
                    
                /// Quit when we do not have any elements
                if (this.Elements.Count == 0)
                    return;

                // Logical updating and new modus
                this.BeginInit();


                /// Recalculates the layout
                for (int i = 0; i < Elements.Count; ++i)
                {
                    // Each element gets the whole inner area, so order only matters for which
                    // element is laid out last.
                    DrawingElement element = Elements[i];
                    RecalculateLayout(c, element);
                }

                // Finish
                EndInit();
            }
            /// Silently ignore exceptions while setting the bounds rather than disturbing 
            /// the end user. Any critical exceptions will appear in clipping bounds or 
            /// rather in case when elements are absent from the control at all. 
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Notify about changed layout 
        /// </summary>
        /// <param name="SourceElement">Element which causes layout 
        /// invalidation</param>
        public override void InvalidateLayout(DrawingElement SourceElement)
        {
     
        }

        /// <summary>
        /// Recalculates the layout using the standard layout algorithm
        /// </summary>
        /// <param name="ctx">Drawing context</param>
        /// <param name="element">Element, whose layout is to be recalculated</param>
        public override void RecalculateLayout(DrawingContext ctx, DrawingElement element)
        {
            /// Use entire inner bounds of the panel as default
            element.SetDrawingBounds(InnerBounds, ctx);
        }

        #region Implementation of ILayout
        /// <summary>
        /// Marks the start of layout initialization
        /// The Grid will lock the size of the tiles until initialization is finished
        /// </summary>
        public override void BeginInit()
        {
           // Only a flag; nothing in this class reads it while the loop runs. It is exposed
           // through Init.
           _init = true;
        }
	
        /// <summary>
        /// Marks the end of layout initialization
        /// </summary>
        public override void EndInit()
        {
            _init = false;
        }
	

        /// <summary>
        /// Get value indicating whether this layout has been initialized
        /// </summary>
        public override bool Init
        {
            get
            {
                return _init;
            }
        }

        bool _init = false;
        #endregion

        /// <summary>
        /// Calculates the height of the panel
        /// </summary>
        /// <param name="element">Layout client</param>
        /// <returns>The height of the panel</returns>
        public override float GetHeightOfPanel(DrawingElement element)
        {
            // Returns the actual rendered height whatever element is passed, so callers may pass
            // null, as the scroll slider does.
            return ActualHeight;
        }

        /// <summary>
        /// Calculates the width of the panel
        /// </summary>
        /// <param name="element">Layout client</param>
        /// <returns>The width of the panel</returns>
        public override float GetWidthOfPanel(DrawingElement element)
        {
            // Returns the actual rendered width whatever element is passed, so null is accepted
            // here too.
            return ActualWidth;
        }

        /// <summary>
        /// Get value indicating if the PanelDrawing uses docking style or not
        /// </summary>
        public override bool UseDockStyle
        {
            // Children of a panel are docked, unlike TileLayout, which places children by explicit
            // position.
            get { return true; }
        }

        #region Drag and Drop

        /// <summary>
        /// Calculates whether a specific point will be inside the inner bounds
        /// of the DrawingElement
        /// </summary>
        /// <param name="x">x-Position</param>
        /// <param name="y">y-Position</param>
        /// <param name="element">Drawing element</param>
        /// <returns>True, if the element can be dropped.</returns>
        public override bool CheckDragDrop(float x, float y, DrawingElement element)
        {
            /// Is the element to be dragged?
            return true;
        }

        /// <summary>
        /// Sets the relative position of a given drawing element
        /// </summary>
        /// <param name="x">X-position of the drawing element</param>
        /// <param name="y">Y-position of the drawing element</param>
        /// <param name="element">Drawing element</param>
        public override void DoDragDrop(float x, float y, DrawingElement element)
        {
            // Coordinates are stored as given, without clamping to the panel bounds. CheckDragDrop
            // accepts every point, so any drop lands here.
            element.XPos = x;
            element.YPos = y;
            NeedsRedraw();
        }

        #endregion

        /// <summary>
        /// The panel is its own container, so ILayout users that ask for DrawingElement get this
        /// instance.
        /// </summary>
        public override DrawingElementContainer DrawingElement
        {
            get { return this; }
        }
    }
}
