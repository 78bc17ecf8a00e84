using System;
using System.Collections.Generic;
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
    /// A slider is part of a scrollbar. It is used to register mouse actions on it and
    /// a resulting movement. Moreover, the slider keeps track on the size of the 
    /// scrollable area. A slider should be a child element of the scrollbar,
    /// which itself is a child element of a scrollable area.
    /// </summary>
    public class ScrollSlider : DrawingElement
    {
        private ILayout _layout;
        /// <summary>
        /// Interval in 0-100 domain units: First is the start and Last the end of the visible
        /// share.
        /// </summary>
        private ValueHolder<Interval<float>> _SliderPosition;
        /// <summary>
        /// Slider position, scale has to be between 0 and 100. The start pos must be 
        /// smaller than the end pos. No further test for validity is done.
        /// </summary>
        public ValueHolder<Interval<float>> SliderPosition {
            get { return _SliderPosition; }
            set {
                // Routed through SetValueHolder so change handlers move from the old holder to the
                // new one.
                SetValueHolder(value);
            }
        } 

        private ScrollableLayoutDrawing _ScrollingContainer;
        /// <summary>
        /// Design-time set or gettable variable. Specifies the container
        /// of the scrollable area. Must be initialized using 
        /// SetContainer.
        /// </summary>
        public ScrollableLayoutDrawing ScrollingContainer
        {
            get { return _ScrollingContainer; }
            private set
            {
                _ScrollingContainer = value;
            }
        }

        /// <summary>
        /// A public field, not an event, so outside code may also assign or invoke it directly.
        /// </summary>
        public EventHandler ScrollPositionChanged;
        /// <summary>
        /// Raises an event that the scroll sliders position has been changed
        /// </summary>
        private void RaiseScrollPosChangedEvent()
        {
            if (ScrollPositionChanged != null)
            {
                ScrollPositionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Construct a scroll slider. It's zOrder is set at 100, so it will appear above
        /// all other elements in the ScrollableArea (even its buttons).
        /// </summary>
        /// <param name="type">Scrollbar type (either horizonatal
        /// or vertical)</param>
        /// <param name="ScrollingContainer">Defines the scrolling area (and, implicitely, all its elements)</param>
        public ScrollSlider(ScrollbarType type, ScrollableLayoutDrawing ScrollingContainer, ILayout layout)
        {
            // Must be set before the first bounds pass, since it chooses width or height in every
            // computation.
            this.ScrollbarType = type;
            this.ScrollingContainer = ScrollingContainer;
            _layout = layout;

            StepWidth = 1;
            // NaN means "not measured yet"; ScrollableLayoutDrawing skips the visible-area update
            // until both sliders have a number.
            ScrollSliderRatio = float.NaN;
            // Draws above sibling elements, including the arrow buttons.
            this.ZOrder = 100;
        }

        /// <summary>
        /// Initializes the slider's values
        /// </summary>
        /// <param name="first">Start position of the slider</param>
        /// <param name="last">End position of the slider</param>
        private void InitializeSlider(float first, float last)
        {
            // A fresh holder is created, so any holder assigned earlier is detached by
            // SetValueHolder.
            ValueHolder<Interval<float>> holder = new ValueHolder<Interval<float>>(new Interval<float>(first, last));
            SetValueHolder(holder);
        }

        /// <summary>
        /// Reference comparison: assigning the same holder again neither re-subscribes nor redraws.
        /// </summary>
        protected void SetValueHolder(ValueHolder<Interval<float>> newValue)
        {
            // Return if value has not changed
            if (this._SliderPosition == newValue)
                return;

            // Detach existing value holder (if exists)
            if (this._SliderPosition != null)
                this._SliderPosition.ChangedEvent -= ValueHolderChangedHandler;
            
            // Assign new value
            this._SliderPosition = newValue;

            // Attach value holder (if existing)
            if (this._SliderPosition != null)
            {
                // Exactly one subscription per holder, because the previous holder is always
                // detached first.
                this._SliderPosition.ChangedEvent += ValueHolderChangedHandler;
                // Assigning null detaches without redrawing.
                NeedsRedraw();
            }
        }

        protected virtual void ValueHolderChangedHandler(Object Sender, HolderEventArgs<Interval<float>> args)
        {
            // Mutating Value on the holder, as MoveSlider does, comes through here and redraws the
            // scrolled area.
            NeedsRedraw();
            RaiseScrollPosChangedEvent();
        }

        #region Transformation Matrix

        /// <summary>
        /// Converts a domain value to a screen value
        /// </summary>
        /// <param name="domain">Domain Value</param>
        /// <returns>Screen Value</returns>
        private float DomainToScreen(float domain)
        {
            // Domain 0-100 maps to the slider track: 25 on an 80 mm track gives 20 mm.
            return ((ScrollbarType == ScrollbarType.Horizontal) ? InnerBounds.Width / 100 * domain :
                InnerBounds.Height / 100 * domain);
        }

        /// <summary>
        /// Converts a screen value to a domain value
        /// </summary>
        /// <param name="screen">Screen Value</param>
        /// <returns>Domain Value</returns>
        private float ScreenToDomain(float screen)
        {
            // Inverse of DomainToScreen. A zero-size track gives infinity or NaN, which the IsNaN
            // checks below catch.
            return ((ScrollbarType == ScrollbarType.Horizontal) ? 100 / this.InnerBounds.Width * screen
                : 100 / this.InnerBounds.Height * screen);
        }
        #endregion

        #region Drawing

        #region Moving Slider

        /// <summary>
        /// Moves the slider one step to the left
        /// </summary>
        public void MoveSliderToLeft()
        {
            // MoveSlider subtracts its argument, so a positive step moves toward 0.
            MoveSlider(StepWidth);
        }

        /// <summary>
        /// Moves the slider one step to the right
        /// </summary>
        public void MoveSliderToRight()
        {
            MoveSlider(-StepWidth);
        }

        /// <summary>
        /// Moves the slider by the given domain offset
        /// </summary>
        public void MoveSlider(float MoveOffsetDomain)
        {
            // Return if not set yet
            if (SliderPosition == null)
            {
                // Nothing moves before the first bounds pass creates the interval.
                return;
            }

            /// Move slider
            if (!float.IsNaN(MoveOffsetDomain))
            {
                /// If we are out of bounds, just correct the values
                if (SliderPosition.Value.First - MoveOffsetDomain < 0)
                    SliderPosition.Value = new Interval<float>(
                        SliderPosition.Value.First - SliderPosition.Value.First,
                        SliderPosition.Value.Last - SliderPosition.Value.First);
                else /// Are we still out of bounds?
                    if (SliderPosition.Value.Last - MoveOffsetDomain > 100)
                        SliderPosition.Value = new Interval<float>(
                            SliderPosition.Value.First + (100 - SliderPosition.Value.Last),
                            SliderPosition.Value.Last + (100 - SliderPosition.Value.Last));
                    else /// Normal case, just move slider
                    SliderPosition.Value = new Interval<float>(
                        SliderPosition.Value.First - MoveOffsetDomain,
                        SliderPosition.Value.Last - MoveOffsetDomain);
            }
        }

        #endregion

        /// <summary>
        /// Gets the drawing box, which has been used for drawing the slider bounds. This method is
        /// necessary for hit detection.
        /// </summary>
        /// <returns>Slider drawing rectangle.</returns>
        private RectangleF SliderBox()
        {
            // Convert interval boundaries to screen
            if (ScrollbarType == ScrollbarType.Horizontal)
            {
                // Assumes SliderPosition is set; called before the first bounds pass it would
                // dereference null.
                float start = DomainToScreen(this.SliderPosition.Value.First);
                float end = DomainToScreen(this.SliderPosition.Value.Last);

                // The slider box is offset from the track's own origin, not from the scrolled
                // content.
                float _x = this.InnerBounds.Left + start;

                return new RectangleF(_x, this.InnerBounds.Top,
                    end - start,
                    this.InnerBounds.Height);
            }
            else
            {
                float start = this.DomainToScreen(this.SliderPosition.Value.First);
                float end = this.DomainToScreen(this.SliderPosition.Value.Last);

                float _y = this.InnerBounds.Top + start;

                return new RectangleF(this.InnerBounds.Left, _y,
                    this.InnerBounds.Width, end - start);
            }
        }

        /// <summary>
        /// PointTest based on SliderBox's return value
        /// </summary>
        /// <param name="ctx">Point test context containing the current mouse position</param>
        /// <returns>A collection with one point test result, else empty</returns>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            // Hits only inside the slider box; clicks on the bare track pass through.
            if (SliderBox().Contains(ctx.X, ctx.Y))
                yield return new PointTestResult(this, 0, 1);
        }

        private bool _IsSliderPressed;
        private float _DragOffset;

        /// <summary>
        /// Is called if the mouse is pressed.
        /// </summary>
        /// <param name="e">Mouse params</param>
        /// <param name="mousePosMm">Mouse Position</param>
        /// <param name="IsSender">True if this instance is the Sender</param>
        /// <param name="mouseState">Mouse State</param>
        /// <returns>True if the mouse is pressed on this element. False otherwise.</returns>
        public override bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (e.Button == MouseButtons.Left)
            {
                // Stays true until a left-button MouseUp reaches this element.
                _IsSliderPressed = true;

                // Get slider box for pixel offset calculation
                RectangleF box = SliderBox();
                // Records the press point relative to the track start; MouseMove turns later
                // differences into domain offsets.
                _DragOffset = ((ScrollbarType == ScrollbarType.Horizontal) ? mousePosMm.X - this.InnerBounds.Left :
                    mousePosMm.Y - this.InnerBounds.Top);

                return true;
            }
            else
                return base.MouseDown(e, mousePosMm, IsSender, mouseState);
        }

        /// <summary>
        /// This method is called if the mouse has been pressed in the identical element as
        /// the current one.
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        /// <param name="mousePosMm">Mouse position in mm</param>
        /// <param name="IsSender">Indicates whether the sending point test was equal to this one (true)
        /// or a different point test (false).</param>
        /// <param name="mouseState">Mouse State, whether the mouse was down before or not</param>
        /// <param name="axis">Parent axis</param>
        /// <returns>True, if the method claims to I have handled the event, false if the event should be
        /// routed to a control below.</returns>
        public override bool MouseMove(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState, CartesianAxis axis)
        {
            // Drag handling only runs while the left button press started on this slider.
            if (_IsSliderPressed)
            {
                if (ScrollbarType == ScrollbarType.Horizontal)
                {
                    // If position has not changed, simply skip further processing of this event
                    if (draggingPos == (mousePosMm.X - this.InnerBounds.Left))
                        return true;

                    // draggingPos starts as NaN, so the first move never matches the equality test
                    // above.
                    draggingPos = mousePosMm.X - this.InnerBounds.Left;
                    // Get area of slider
                    float val = ScreenToDomain(_DragOffset - draggingPos);
                    // Equivalent to _DragOffset = draggingPos, so the next move is measured from
                    // here.
                    _DragOffset = _DragOffset - (_DragOffset - (draggingPos));
                    MoveSlider(val);
                }
                else
                {
                    // If position has not changed, simply skip further processing of this event
                    if (draggingPos == (mousePosMm.Y - this.InnerBounds.Top))
                        return true;

                    draggingPos = mousePosMm.Y - this.InnerBounds.Top;
                    // Get area of slider
                    float val = ScreenToDomain(_DragOffset - draggingPos);
                    _DragOffset = _DragOffset - (_DragOffset - (draggingPos));
                    MoveSlider(val);
                }
                // Claims the event so elements underneath do not react during a drag.
                return true;
            }
            else
                return base.MouseMove(e, mousePosMm, IsSender, mouseState, axis);
        }

        /// <summary>
        /// Method is called on mouse up event
        /// </summary>
        /// <param name="e">MouseEventArgs</param>
        /// <param name="mousePosMm">Mouse position in mm</param>
        /// <param name="IsSender">Indicates whether the sending point test was equal to this one (true)
        /// or a different point test (false).</param>
        /// <param name="mouseState">Mouse State, whether the mouse was down before or not</param>
        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            // Only the left button ends a drag, matching the button that starts it.
            if (e.Button == MouseButtons.Left)
                _IsSliderPressed = false;

            base.MouseUp(e, mousePosMm, IsSender, mouseState);
        }

        #endregion
        /// <summary>
        /// In domain units: 1 means one percent of the track per click or timer tick.
        /// </summary>
        private float _StepWidth;
        /// <summary>
        /// Get/Set the distance the slider moves per step, in domain units (0-100).
        /// </summary>
        public float StepWidth
        {
            get { return _StepWidth; }
            set { _StepWidth = value; }
        }

        private ScrollbarType _ScrollbarType;
        /// <summary>
        /// Get or set (initialization only) the scrollbar type. Must be set in 
        /// the constructor, since a restructuring of the user-created scrollbar
        /// (for type switching) is not done yet.
        /// </summary>
        public ScrollbarType ScrollbarType
        {
            get { return _ScrollbarType; }
            set 
            {
                _ScrollbarType = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Visible size divided by content size, clamped to at most 1; NaN until the first bounds
        /// pass.
        /// </summary>
        private float _ScrollSliderRatio;
        /// <summary>
        /// Represents the ratio of the visible size to the size of the scrolled panel
        /// </summary>
        public float ScrollSliderRatio
        {
            get { return _ScrollSliderRatio; }
            private set { _ScrollSliderRatio = value; }
        }

        #region Implementation of ILayout

        /// <summary>
        /// Recalculates the slider size (Width or Height)
        /// </summary>
        /// <param name="bounds">RectangleF bounds which are ignore</param>
        /// <param name="c">Drawing context</param>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            // Calculate slider ratio
            if (ScrollbarType == ScrollbarType.Horizontal)
            {
                // Null element is fine here, since the layouts shown ignore the argument.
                var lsWidth = _layout.GetWidthOfPanel(null);
                // Container 100 wide over content 250 wide gives 0.4, so the slider covers 40 of
                // 100 domain units. A zero content width gives infinity, which the clamp below
                // catches.
                ScrollSliderRatio = ScrollingContainer.CellBounds.Width / lsWidth;
            }
            else
            {
                var lsHeight = _layout.GetHeightOfPanel(null);
                ScrollSliderRatio = ScrollingContainer.CellBounds.Height / lsHeight;
            }


            // If the ratio is bigger than 1, e.g. we want to display to much
            if (ScrollSliderRatio > 1)
            {
                // A value above 1 means the content fits entirely, so the slider spans the whole
                // track.
                ScrollSliderRatio = 1;

                // Hide the scrollbar if "ScrollbarAlwaysVisible" is set to false
                if (ScrollingContainer.ScrollbarAlwaysVisible == false)
                {
                    if (ScrollbarType == ScrollbarType.Horizontal)
                    {
                        // Collapses the grid track via the container; this changes the container's
                        // layout from within a child's bounds pass.
                        ScrollingContainer.HideHorizontalScrollbar();
                    }
                    else
                    {
                        ScrollingContainer.HideVerticalScrollbar();
                    }
                }
            }
            else if (ScrollingContainer.ScrollbarAlwaysVisible == false)
            {
                if (ScrollbarType == ScrollbarType.Horizontal)
                {
                    // Brings the track back once the content again exceeds the visible size.
                    ScrollingContainer.ShowHorizontalScrollbar();
                }
                else
                {
                    ScrollingContainer.ShowVerticalScrollbar();
                }
            }

            // If the slider bounds have never been initialized
            if (SliderPosition == null)
            {
                // First pass: the slider starts at 0 with a length equal to the visible share,
                // such as [0,40] for ratio 0.4.
                InitializeSlider(0, ScrollSliderRatio * 100);
            }
            else if (_LastScrollRatio != ScrollSliderRatio)
            {
                // Set new size
                float newSize = ((ScrollbarType == ScrollbarType.Horizontal) ? this.InnerBounds.Width * ScrollSliderRatio :
                    this.InnerBounds.Height * ScrollSliderRatio);

                // Convert into domain
                float newSizeDom = ScreenToDomain(newSize);
                // A zero-size track gives NaN; the interval is then left unchanged and
                // _LastScrollRatio stays stale, so the next pass retries.
                if (!float.IsNaN(newSizeDom))
                {
                    /// If the new size exceeds 100 (are we out of bounds bounds?)
                    if (SliderPosition.Value.First + newSizeDom > 100)
                    {
                        /// Get the overlapping bounds
                        float overlap = SliderPosition.Value.First + newSizeDom - 100;

                        /// Is the the overlapping bounds to big for the previous bounds (This might happen if 
                        /// the out of bounds-value to the left is large as well)?
                        if (SliderPosition.Value.First - overlap < 0)
                            SliderPosition.Value = new Interval<float>(0, 100);
                        else /// Set normal value
                            SliderPosition.Value = new Interval<float>(SliderPosition.Value.First - overlap, 100);
                    }
                    else /// Normal case: New size is valid
                        SliderPosition.Value = new Interval<float>(SliderPosition.Value.First, SliderPosition.Value.First + newSizeDom);

                    // Only updated after a successful resize, so a skipped resize is retried on
                    // the next bounds pass.
                    _LastScrollRatio = ScrollSliderRatio;
                }
            }

            // Runs last, after the ratio and interval are settled, so base layout sees the final
            // state.
            base.SetDrawingBounds(bounds, c);
        }

        #endregion

        private float _LastScrollRatio = float.NaN;
        /// <summary>
        /// Invalidates the current layout
        /// </summary>
        public void Invalidate()
        {
            // NaN never equals a number, so the next SetDrawingBounds always resizes the interval.
            _LastScrollRatio = float.NaN;
        }


        /// <summary>
        /// Draw the slider
        /// </summary>
        /// <param name="c">Drawing context</param>
        protected override void OnDraw(DrawingContext c)
        {
            // Width 0.5 is in the drawing context's units; the pen is disposed after both draw
            // calls.
            using (Pen pen = new Pen(Brushes.White, 0.5f))
            {
                // Draw border
                DrawingHelper.DrawRectangle(c.graphics, pen, InnerBounds);

                // Draw scrollBar
                RectangleF box = SliderBox();
                // Filled after the border so the slider covers the border where they overlap.
                c.graphics.FillRectangle(Brushes.White, box);
            }
        }

        /// <summary>
        /// NaN until the first drag move, which makes the first "unchanged position" test fail.
        /// </summary>
        float draggingPos = float.NaN;

    }
}
