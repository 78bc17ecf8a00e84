using System;
using System.Linq;
using Solrilor.Graph.Drawing;
using System.Drawing;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Drawing.SimpleDrawing;
using Solrilor.Utils;
using System.Windows.Forms;

namespace Solrilor.Graph.Layout
{
    /// <summary>
    /// Implements an area, which can be further layouted and scrolled using horizontal and vertical scrollbars
    /// 
    /// Usage: Define a layout (f.e. a TileLayout or FlowLayout) and pass it as parameter to this class. 
    /// You can still add further elements to the layout (in the constructor parameter).
    /// </summary>
    public class ScrollableLayoutDrawing : DrawingElementContainer, ILayout
    {
        /// <summary>
        /// The wrapped layout; its DrawingElement is placed in grid cell (0,0) and scrolled.
        /// </summary>
        private ILayout _layout;
        private Scrollbar _scrollbarHorizontal, _scrollbarVertical;
        /// <summary>
        /// A 2×2 grid: row 1 and column 1 hold the scrollbars and collapse to size 0 when hidden.
        /// </summary>
        private GridLayoutDrawing _grid;

        /// <summary>
        /// Width and Height of the buttons for the scrollbars in mm.
        /// </summary>
        const float ButtonWidthHeight = 6;

        /// <summary>
        /// Defaults to false. The constructor assigns it at the end, which collapses both scrollbar
        /// tracks until the sliders decide to show them.
        /// </summary>
        private bool _ScrollbarAlwaysVisible;
        /// <summary>
        /// If set to true, the scrollbars are always visible, otherwise they will be hidden if needed.
        /// Default value is false.
        /// </summary>
        public bool ScrollbarAlwaysVisible
        {
            get { return _ScrollbarAlwaysVisible; }
            set
            {
                _ScrollbarAlwaysVisible = value;
                // Needs _grid to exist, so the constructor must create the grid before assigning
                // this property.
                _grid.Rows[1].MinimumHeight = value ? ButtonWidthHeight : 0;
                _grid.Rows[1].Height = value ? ButtonWidthHeight : 0;

                _grid.Columns[1].MinimumWidth = value ? ButtonWidthHeight : 0;
                _grid.Columns[1].Width = value ? ButtonWidthHeight : 0;

                NeedsRedraw();
            }
        }

        /// <summary>
        /// Hides the vertical Scrollbar
        /// </summary>
        public void HideVerticalScrollbar()
        {
            // Hide Vertical Scrollbar
            _grid.Columns[1].MinimumWidth = 0;
            // Width 0 alone is not enough if the minimum still holds the column open, so both are
            // reset.
            _grid.Columns[1].Width = 0;
            NeedsRedraw();
        }

        /// <summary>
        /// Shows the vertical Scrollbar
        /// </summary>
        public void ShowVerticalScrollbar()
        {
            // Show Vertical Scrollbar
            _grid.Columns[1].MinimumWidth = ButtonWidthHeight;
            // Restores both the minimum and the actual width so the grid cannot shrink the track
            // below one button.
            _grid.Columns[1].Width = ButtonWidthHeight;
            NeedsRedraw();
        }

        /// <summary>
        /// Hides the horizontal Scrollbar
        /// </summary>
        public void HideHorizontalScrollbar()
        {
            _grid.Rows[1].MinimumHeight = 0;
            _grid.Rows[1].Height = 0;
            // Recorded here but only assigned; nothing in this class reads it.
            _IsHorizontalScrollbarHidden = true;
            NeedsRedraw();
        }

        /// <summary>
        /// Shows the horizontal Scrollbar
        /// </summary>
        public void ShowHorizontalScrollbar()
        {
            // Mirrors ShowVerticalScrollbar for row 1.
            _grid.Rows[1].MinimumHeight = ButtonWidthHeight;
            _grid.Rows[1].Height = ButtonWidthHeight;
            _IsHorizontalScrollbarHidden = false;
            NeedsRedraw();
        }

        private bool _IsHorizontalScrollbarHidden;
        private bool _EnableScrolling;
        /// <summary>
        /// If enabled, the scrollbars will work, otherwise not.
        /// Default state is disabled. This property has no effect yet.
        /// </summary>
        public bool EnableScrolling
        {
            get
            {
                // Per its summary, nothing in this class checks this flag; scrolling works
                // regardless.
                return _EnableScrolling;
            }
            set
            {
                _EnableScrolling = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// If the slider position changes, the area should be redrawn.
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">e</param>
        void PositionChanged(object sender, EventArgs e)
        {
            // Slider moves only change the visible window. The redraw makes SetDrawingBounds
            // recompute it from the new slider interval.
            NeedsRedraw();
        }

        /// <summary>
        /// Construct a ScrollableArea, which needs a layout as constructor parameter. The layout can be any class
        /// which implements ILayout.
        /// </summary>
        /// <param name="element"></param>
        public ScrollableLayoutDrawing(ILayout element)
        {
            _layout = element;
            // Runs before _grid exists; this setter only redraws, so the order is harmless.
            // ScrollbarAlwaysVisible must still wait until after the grid is built.
            EnableScrolling = false;

            // Two rows and two columns: content in (0,0) and scrollbars in the row-1 and column-1
            // tracks.
            _grid = new GridLayoutDrawing(2, 2);
            _grid.DockStyle = DockStyle.Fill;

            // Create Scrollbars
            _scrollbarHorizontal = new Scrollbar(ScrollbarType.Horizontal, this, _layout);
            // Both scrollbars share this container and the wrapped layout; the sliders read both
            // to compute their size ratios.
            _scrollbarVertical = new Scrollbar(ScrollbarType.Vertical, this, _layout);

            // Absolute sizing keeps the scrollbar track at ButtonWidthHeight mm while the content
            // cell takes the rest.
            _grid.Rows[1].Type = SizeType.Absolute;
            _grid.Rows[1].Height = ButtonWidthHeight;
            _grid.Columns[1].Type = SizeType.Absolute;
            _grid.Columns[1].Width = ButtonWidthHeight;

            // Element preferences
            _layout.DrawingElement.AdaptRenderHeight = false;
            // The content may be larger than the visible cell, so it must not resize itself to the
            // rendered area.
            _layout.DrawingElement.AdaptRenderWidth = false;
            // Fixed name for the wrapped panel.
            _layout.DrawingElement.Name = "ScrollPanel";

            // Configure grid
            _grid.Add(_layout.DrawingElement, 0, 0);
            // Scrollbar cells are given with extra grid arguments whose meaning depends on
            // GridLayoutDrawing.Add.
            _grid.Add(_scrollbarHorizontal, 1, 1, 0, 1);
            _grid.Add(_scrollbarVertical, 0, 1, 1, 1);

            // Add grid
            Add(_grid);

            // If value has changed
            _scrollbarHorizontal.Slider.ScrollPositionChanged += PositionChanged;
            // Each slider change triggers a redraw, which leads back into SetDrawingBounds and
            // moves the visible area.
            _scrollbarVertical.Slider.ScrollPositionChanged += PositionChanged;

            // Set necessary layout parameter
            BubbleEvent = true;

            // Hide other scrollbar elements
            ScrollbarAlwaysVisible = false;
        }

        #region Implementation of ILayout

        /// <summary>
        /// Set the bounds of the scrollable area, either using the aspect
        /// parameter or the direct xpos, ..., ypos values
        /// </summary>
        /// <param name="bounds">RectangleF bounds of the element to register.</param>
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

                // Abort if no layout element is set
                if (_layout == null)
                    return;

                // Init stays true while the visible area and children are recomputed; EndInit is
                // skipped if anything throws.
                BeginInit();

                // Get the panel from the layout
                DrawingElementContainer panel = _layout.DrawingElement;

                // If the panel contains elements
                if (panel.Elements.Count > 0)
                {
                    // Initialize the width to zero
                    float width = 0, height = 0;

                    // One millimetre beyond the button size, added once an element extends past
                    // the current extent.
                    float widthOffset = ButtonWidthHeight + 1;
                    float heightOffset = ButtonWidthHeight + 1;

                    // Offsets stay 0, so element positions are used as absolute extents.
                    float x_offset = 0;
                    float y_offset = 0;

                    // Get size of the layout
                    for (int i = 0; i < panel.Elements.Count; ++i)
                    {
                        DrawingElement element = panel.Elements[i];
                        // Only elements that have already received bounds count; unplaced ones
                        // would report stale sizes.
                        if (element.CellBoundsAssigned == true)
                        {
                            /// If the element reaches further than the current extent, enlarge it
                            if (width < (element.XPos - x_offset) + element.Width )
                                width = (element.XPos - x_offset) + element.Width  + widthOffset;

                            if (height < (element.YPos - y_offset) + element.Height)
                                height = (element.YPos - y_offset) + element.Height + heightOffset;
                        }
                    }
                }

                /// Do we know the slider ratio already?
                if (!float.IsNaN(_scrollbarHorizontal.Slider.ScrollSliderRatio) &&
                    !float.IsNaN(_scrollbarVertical.Slider.ScrollSliderRatio))
                {
                    // Slider intervals are in 0-100 domain units. Both ratios must be known, which
                    // is only after each slider ran its SetDrawingBounds.
                    ValueHolder<Interval<float>> val = _scrollbarHorizontal.Slider.SliderPosition;
                    // Converts percent of the panel width to mm: panel 300 wide and First 20 give
                    // left 60.
                    float left = DomainToScreen(val.Value.First, ScrollbarType.Horizontal);
                    float right = DomainToScreen(val.Value.Last, ScrollbarType.Horizontal);

                    // right and bottom are adjusted here but not used below; only left and top
                    // feed the visible area.
                    right -= ButtonWidthHeight;

                    ValueHolder<Interval<float>> val2 = _scrollbarVertical.Slider.SliderPosition;
                    float top = DomainToScreen(val2.Value.First, ScrollbarType.Vertical);
                    float bottom = DomainToScreen(val2.Value.Last, ScrollbarType.Vertical);

                    bottom -= ButtonWidthHeight;

                    // The visible window is the size of the content cell, not the slider span.
                    var _width = _grid.Columns[0].ActualWidth;
                    var _height = _grid.Rows[0].ActualHeight;

                    // Top-left comes from the slider positions, and the size comes from the grid
                    // cell.
                    RectangleF testMe = new RectangleF(left, top, _width, _height);

                    // The content panel clips and offsets its drawing to this window; the final
                    // argument is passed through as true.
                    _layout.DrawingElement.SetVisibleArea(_layout, testMe, true);
                }

                /// Recalculates the layout
                for (int i = 0; i < Elements.Count; ++i)
                {
                    DrawingElement element = Elements[i];
                    RecalculateLayout(c, element);
                }

                // Not reached if an exception occurs above, so Init can stay true after a failure.
                EndInit();
            }
            /// Silently ignore exceptions while setting the bounds rather than disturbing 
            /// the end user. Any critical exceptions will appear in clipping bounds or 
            /// rather in case when elements are absent from the control at all. 
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Transforms a domain value to the appropiate screen value. It distinguishes
        /// between vertical and horizontal ScrollbarTypes.
        /// 
        /// See "Screen Transformation" for a similar method.
        /// </summary>
        /// <param name="domain">Domain value to be translated</param>
        /// <param name="type">Whether the value should be translated for x or for y</param>
        /// <returns>Translated value (either x or y)</returns>
        private float DomainToScreen(float domain, ScrollbarType type)
        {
            // Null is passed as the element; the layouts shown ignore the argument.
            float width = _layout.GetWidthOfPanel(null);
            float height = _layout.GetHeightOfPanel(null);

            // domain is a percentage: width / 100 * domain, so 50 on a 240 mm panel gives 120.
            return (type == ScrollbarType.Horizontal ?
                width / 100 * domain
                : height / 100 * domain);

        }

        /// <summary>
        /// OnDraw method. See ILayoutDrawing.OnDraw for further details
        /// </summary>
        /// <param name="c"></param>
        protected override void OnDraw(DrawingContext c)
        {
            // Only defers to the base drawing; scrollbars and content draw as grid children.
            base.OnDraw(c);
        }

        #endregion

       /// <summary>
        /// Notify about changed layout 
        /// </summary>
        /// <param name="SourceElement">Element which causes layout 
        /// invalidation</param>
        public void InvalidateLayout(DrawingElement SourceElement)
        {
            // Forces each slider to recompute its size on the next bounds pass, even if the ratio
            // value is unchanged.
            _scrollbarHorizontal.Slider.Invalidate();
            _scrollbarVertical.Slider.Invalidate();
        }

        /// <summary>
        /// Recalculate the layout using the standard layout algorithm of the base class
        /// </summary>
        /// <param name="ctx">Drawing context</param>
        /// <param name="element">Element, whose layout is to be recalculated</param>
        public void RecalculateLayout(DrawingContext ctx, DrawingElement element)
        {
            /// Use entire inner bounds of the panel as default
            element.SetDrawingBounds(
                ((VisibleArea.HasValue) ? VisibleArea.Value : InnerBounds), ctx);
        }
#region Implementation of ILayout_

        /// <summary>
        /// Set for the duration of SetDrawingBounds only.
        /// </summary>
        private bool _init;
        /// <summary>
        /// Gets a value indicating whether this instance has been initialized.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance has been initialized; otherwise, <c>false</c>.
        /// </value>
        public bool Init
        {
            get
            {
                return _init;
            }
        }

        /// <summary>
        /// Marks the start of layout initialization.
        /// </summary>
        public void BeginInit()
        {
            _init = true;
        }

        /// <summary>
        /// Marks the end of layout initialization
        /// </summary>
        public void EndInit()
        {
            _init = false;
        }

        /// <summary>
        /// Calculates the height of the panel. For detailed information, take a look at
        /// the base class.
        /// </summary>
        /// <param name="element">Layout client</param>
        /// <returns>The height of the panel</returns>
        public float GetHeightOfPanel(DrawingElement element)
        {
            // Returns the rendered height regardless of the element argument.
            return ActualHeight;
        }

        /// <summary>
        /// Calculates the width of the panel For detailed information, take a look at
        /// the base class.
        /// </summary>
        /// <param name="element">Layout client</param>
        /// <returns>The width of the panel</returns>
        public float GetWidthOfPanel(DrawingElement element)
        {
            // The rendered width; ScrollSlider divides the container width by the wrapped layout's
            // value, not this one.
            return ActualWidth;
        }

        /// <summary>
        /// Get value indicating if the PanelDrawing uses docking style or not
        /// </summary>
        public bool UseDockStyle
        {
            // Children of this container are docked; the grid itself uses DockStyle.Fill.
            get { return true; }
        }
#endregion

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
            // Positions are stored unclamped; CheckDragDrop accepts every point.
            element.XPos = x;
            element.YPos = y;
            NeedsRedraw();
        }

#endregion

        /// <summary>
        /// Explicit ILayout member: this container is what callers place in a parent.
        /// </summary>
        public DrawingElementContainer DrawingElement
        {
            get { return this; }
        }
    }
}
