using System;
using System.Drawing;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using System.Collections.Generic;
using Solrilor.MeasurementMetaData;
using System.Windows.Forms;

namespace Solrilor.Plots
{
    /// <summary>
    /// Class implementing multiple Horizontal bands to the standard ValueLogYLayout
    /// Date 2004-05-03
    /// </summary>
    public class YBandLayout : Solrilor.Graph.Layout.Layout
    {
        /// <summary>
        /// Passed to the base layout along with 1 when it is constructed.
        /// </summary>
        public const int maxYBands = 16;
        /// <summary>
        /// 0 while idle or hovering, 1 while a gap is being dragged.
        /// </summary>
        private int state = 0;

        private List<HorizontalBand> horizontalBand = new List<HorizontalBand>();
        private int xOffset = 5;
        private int _CurrentHorizontalBandIndex = -1;
        private float[] _LayoutRelative;

        /// <summary>
        /// Initializes a new instance of the <see cref="YBandLayout"/> class.
        /// </summary>
        public YBandLayout()
            : base(maxYBands, 1)
        { }      

        /// <summary>
        /// Occurs when [horizontal band removed].
        /// </summary>
        public event EventHandler<HorizontalBandArgs> HorizontalBandRemoved;
        private void RaiseHorizontalBandRemovedEvent(HorizontalBand band)
        {
            if (HorizontalBandRemoved != null)
            {
                HorizontalBandRemoved(this, new HorizontalBandArgs(band));
            }
        }

        /// <summary>
        /// Occurs when [horizontal band added].
        /// </summary>
        public event EventHandler<HorizontalBandArgs> HorizontalBandAdded;
        private void RaiseHorizontalBandAddedEvent(HorizontalBand band)
        {
            if (HorizontalBandAdded != null)
            {
                HorizontalBandAdded(this, new HorizontalBandArgs(band));
            }
        }
        /// <summary>
        /// Gets the layout.
        /// </summary>
        /// <returns></returns>
        public float[] GetLayout()
        {
            if (!cellBounds.HasValue)
                return _LayoutRelative;

            // Each entry is the bottom edge of a band as a fraction of the inner height: an edge
            // at 30 with a height of 120 gives 0.25.
            float[] localLayoutRelative = new float[YPosLay.Length];

            try
            {
                float totalHeight = this.InnerBounds.Height;
                for (int i = 0; YPosLay != null && i < YPosLay.Length; i++)
                    localLayoutRelative[i] = (YPosLay[i]) / totalHeight;
            }
            catch (Exception)
            {
                // Any failure while converting falls back to an even split.
                localLayoutRelative = InitializeRelativeLayout();
            }
            return localLayoutRelative;
        }

        /// <summary>
        /// Containes the logic for creating the layout of the heigts of the horisonal rulers (bands)
        /// </summary>
        /// <returns></returns>
        private float[] InitializeRelativeLayout()
        {
            // With 4 bands this yields 0.25, 0.5, 0.75, 1.0. Every slot past the band count stays
            // at 1.0, so unused slots collapse at the bottom. With no bands, all entries are 1.0.
            float[] localLayoutRelative = new float[YPosLay.Length];

            int count = horizontalBand.Count;
            float yPos = 0;
            
            for (int i = 0; i < localLayoutRelative.Length; i++)
                localLayoutRelative[i] = 1.0f;
            for (int i = 0; i < count; i++)
            {
                yPos += 1.0f / count;
                localLayoutRelative[i] = yPos;
            }

            return localLayoutRelative;
        }

        /// <summary>
        /// Sets the layout.
        /// </summary>
        /// <param name="layoutRelative">The layout relative.</param>
        public void SetLayout(float[] layoutRelative)
        {
            _LayoutRelative = layoutRelative;
        }

        /// <summary>
        /// Rebalances the areas of the horisaontal rulers (bands) dependent of any change in the available space for the layout
        /// When called it will recalculate the positions dependent on the last know relative positions
        /// </summary>
        public void RebalanceAreas()
        {
            RecalculateLayout();
            NeedsRedraw();
        }

        /// <summary>
        /// Method that recalculates the ruler (bands) arrangement based on the size of what it is drawn onto
        /// </summary>
        /// <param name="c"></param>
        protected override void RecalculateLayout(Solrilor.Graph.Drawing.DrawingContext c)
        {
            if (_LayoutRelative != null)
            {
                // A stored layout of a different length leaves the current positions untouched.
                if (YPosLay.Length != _LayoutRelative.Length)
                    return;

                // Stored fractions that fail validation are dropped in favour of an even split
                // across the current bands.
                if (!CheckRelativeLayout())
                {
                    RecalculateLayout();
                    return;
                }
                // Scales the stored fractions to the current height, which keeps relative band
                // heights on resize. 0.25 at a height of 200 puts the edge at 50.
                float totalHeight = this.InnerBounds.Height;
                for (int i = 0; i < _LayoutRelative.Length; i++)
                    YPosLay[i] = _LayoutRelative[i] * totalHeight;
                NeedsRedraw();
            }
            else
                RecalculateLayout();
        }

        /// <summary>
        /// Checks the relative layout.
        /// </summary>
        /// <returns></returns>
        private bool CheckRelativeLayout()
        {
            if (_LayoutRelative == null)
                return false;

            if (_LayoutRelative.Length != YPosLay.Length)
                return false;

            for (int i = 0; i < _LayoutRelative.Length; i++)
            {
                // A zero fraction would put a band edge at the top and give that band no height.
                if (_LayoutRelative[i] == 0)
                    return false;
            }

            float bottomPos = this.InnerBounds.Height;

            // Find Last Sorted Y SpacedBounds 
            float currValue = 0;
            int last = 0;
            // Walks the ascending prefix until a value repeats. For {0.3, 0.6, 1, 1} this stops
            // with currValue = 1.
            for (int i = 0; i < _LayoutRelative.Length; i++)
            {
                if (currValue == _LayoutRelative[i])
                    break;
                currValue = _LayoutRelative[i];
                last = i;
            }
            // Check If Last Sorted Y is out of bounds
            if (!(currValue * bottomPos <= bottomPos)) 
                return false;

            return true;
        }

        /// <summary>
        /// Method that performs the actual recalculation of the ruler (bands) arrangement based on the size of what it is drawn onto
        /// </summary>
        private void RecalculateLayout()
        {
            if (!cellBounds.HasValue)
                return;

            RectangleF totalBounds = InnerBounds;
            int horizontalCount = horizontalBand.Count;
            // Even split. With 3 bands and a height of 90, the edges are 30, 60 and then 90 for
            // every remaining slot.
            float yDist = totalBounds.Height / horizontalCount;

            // Set each logical true y pos. 
            for (int i = 0; i < horizontalCount - 1; i++)
                YPosLay[i] = (i + 1) * yDist;

            // Set the remaining to 1.0
            for (int i = Math.Max(horizontalCount - 1, 0); i < YPosLay.Length; i++)
                YPosLay[i] = totalBounds.Height;

            // Stores the even split as fractions so later resizes keep it.
            _LayoutRelative = GetLayout();
        }

        /// <summary>
        /// Uses the same units as the entries in YPosLay.
        /// </summary>
        private int _MinHorizontalBandHeight = 5;

        /// <summary>
        /// Recalculates the layout after dragging.
        /// </summary>
        /// <param name="DragEndPoint">The drag end point.</param>
        private void RecalculateLayoutAfterDragging(float DragEndPoint)
        {
            // -1 means no gap was hit at mouse down; moves are ignored until CheckY sets an index
            // again.
            if (_CurrentHorizontalBandIndex == -1)
                return;
            if (!cellBounds.HasValue)
                return;

            int horizontalCount = horizontalBand.Count;
            // Edges in YPosLay are measured from the top of BorderBounds, so the pointer position
            // is shifted into that frame.
            float currPos = DragEndPoint - this.BorderBounds.Top;

            // Check for a valid drag
            for (int i = 0; i < horizontalCount - 1; i++)
            {
                if (i == _CurrentHorizontalBandIndex)
                {                 
                    // Rejects a drop closer than _MinHorizontalBandHeight to the top (first edge)
                    // or to the neighbouring edges. A rejected move leaves the edge where it was,
                    // so the gap stops at its last valid spot. With neighbours at 40 and 80, a
                    // drop at 42 is ignored and one at 60 is taken.
                    if (!(i - 1 == -1 && currPos < _MinHorizontalBandHeight
                            || i - 1 >= 0 && (YPosLay[i - 1] + _MinHorizontalBandHeight > currPos)
                            || (i + 1 < YPosLay.Length) && (YPosLay[i + 1] - _MinHorizontalBandHeight < currPos)))
                    {
                        if (i + 1 == YPosLay.Length)
                        {
                            if (currPos > this.InnerBounds.Height - _MinHorizontalBandHeight)
                                break;
                        }

                        // Valid Drag! Set coordinates.
                        YPosLay[i] = currPos;
                    }
                }
            }

            // Storing the fractions makes a later resize keep the dragged proportions rather than
            // reverting to an even split.
            _LayoutRelative = GetLayout();            
            NeedsRedraw();
        }

        // ############### HorizontalBand Collection Stuff ########################

        /// <summary>
        /// Returns the no. of horizontal bands.
        /// </summary>
        public int NumYBands
        {
            get { return horizontalBand.Count; }
        }

        /// <summary>
        /// Gets the horizontal bands.
        /// </summary>
        /// <value>The horizontal bands.</value>
        public List<HorizontalBand> HorizontalBands
        {
            get { return horizontalBand; }
        }

        /// <summary>
        /// Removes a Horizontal Band. (The last one being the last added.)
        /// </summary>
        /// <returns>Returns the removed HorizontalBand</returns>
        public HorizontalBand RemoveLast()
        {
            int pos = (horizontalBand.Count - 1);
            // With no bands the index is -1 and the list indexer throws.
            HorizontalBand localHorizontalBand = horizontalBand[pos];
            horizontalBand.RemoveAt(pos);
            Remove(localHorizontalBand);
            localHorizontalBand.YouAreRemoved();

            RecalculateLayout();
            RaiseHorizontalBandRemovedEvent(localHorizontalBand);
            NeedsRedraw();
            return localHorizontalBand;
        }


        /// <summary>
        /// Adds A HortizontalBand.
        /// </summary>
        /// <param name="band">The band.</param>
        public void Add(HorizontalBand band)
        {
            int pos = horizontalBand.Count;

            //in parent container and sets band x,y index to pos,0
            horizontalBand.Add(band);
            Add(band, pos, 0);

            RecalculateLayout();
            // Raised after the recalculation so handlers see the new layout.
            RaiseHorizontalBandAddedEvent(band);
            NeedsRedraw();
        }

        /// <summary>
        /// Gets the index at pos
        /// </summary>
        /// <param name="p">The p.</param>
        /// <returns></returns>
        public System.Drawing.Point GetIndexAtPos(PointF p)
        {
            for (int i = 0; i < NumYBands; i++)
            {
                HorizontalBand localHorizontalBand = horizontalBand[i];
                int pos = localHorizontalBand.PointInRuler(p);
                if (pos >= 0)
                    return new System.Drawing.Point(pos, i);
            }
            // (0,0) is also returned when no ruler contains the point.
            return new System.Drawing.Point(0, 0);
        }

        /// <summary>
        /// Returns the index of the horisonatal band in the list of bands
        /// </summary>
        /// <param name="band"></param>
        /// <returns></returns>
        public int GetYBandIndex(HorizontalBand band)
        {
            return horizontalBand.IndexOf(band);
        }

        // ############## Mouse stuff ###############
        /// <summary>
        /// Checks Wether or not the point is within (horisontal) Bounds
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private bool CheckX(float x)
        {
            RectangleF b = this.InnerBounds;

            if (horizontalBand.Count > 0)
            {
                HorizontalBand firstHBand = horizontalBand[0];
                // Only the first band's ruler widths are used for every band. xOffset adds a
                // margin so the ruler areas themselves are not treated as gaps.
                float widthLeft = firstHBand.RulerWidthLeft.Value + xOffset;
                float widthRight = firstHBand.RulerWidthRight.Value + xOffset;

                float left = b.Left + widthLeft;
                float right = b.Right - widthRight;

                return (left <= x && x <= right);
            }
            // With no bands there are no gaps to drag.
            return false;
        }

        /// <summary>
        /// Checks Wether or not the point is within (vertical) Bounds
        /// </summary>
        /// <param name="y"></param>
        /// <returns></returns>
        private bool CheckY(float y)
        {
            try
            {
                for (int i = 0; i < horizontalBand.Count; i++)
                {
                    HorizontalBand firstHBand = horizontalBand[i];

                    if (i < horizontalBand.Count - 1)
                    {
                        HorizontalBand secondHBand = horizontalBand[i+1];

                        RectangleF b1 = firstHBand.InnerBounds;
                        RectangleF b2 = secondHBand.InnerBounds;

                        // Set before the test on every pair, so a hit leaves the index of the gap
                        // under the pointer. MouseDown relies on this to know which edge to drag.
                        _CurrentHorizontalBandIndex = i;

                        // The gap lies strictly between the bottom of band i and the top of band
                        // i+1.
                        if (b1.Y + b1.Height < y && y < b2.Y)
                            return true;
                    }
                }
            }
            catch (Exception)
            {
                // nothing to catch
            }

            return false;
        }

        HorizontalBand PointBandTest(float x, float y)
        {
            foreach (HorizontalBand band in horizontalBand)
            {
                if (band.InnerBounds.Contains(x, y))
                    return band;
            }
            return null;
        }

        YBandLayout PointYBandLayoutTest(float x, float y)
        {
            if (this.InnerBounds.Contains(x, y))
                return this;
            return null;
        }

        protected Cursor currentCursor = Cursors.Default;

        public override Cursor GetCursor()
        {
            return currentCursor;
        }

        /// <summary>
        /// Performs the point test.
        /// </summary>
        /// <param name="ctx">The context.</param>
        /// <returns></returns>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            // A gap hit yields the layout itself before any child, so dragging takes precedence
            // over the bands. Children are then tested from the end of the list backwards.
            if (CheckX(ctx.X) && CheckY(ctx.Y))
            {
                YBandLayout yBandLayout = PointYBandLayoutTest(ctx.X, ctx.Y);
                if (yBandLayout != null)
                    yield return new PointTestResult(yBandLayout, 0, 2, yBandLayout);
            }

            for (int i = Elements.Count - 1; i >= 0; i--)
            {
                DrawingElement de = Elements[i];
                if (de.IsDrawn && !de.IsInvisible())
                {
                    if (de.CellBounds.Contains(ctx.X, ctx.Y))
                    {
                        foreach (PointTestResult r in de.PointTest(ctx))
                        {
                            yield return r;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the drag start point.
        /// </summary>
        private void ClearDragStartPoint()
        {
            _DragStartPoint = 0;
            // Resetting the index makes further moves ignored until the next gap hit.
            _CurrentHorizontalBandIndex = -1;
        }

        /// <summary>
        /// Sets the drag start point
        /// </summary>
        /// <param name="y">The y value.</param>
        private void SetDragStartPoint(float y)
        {
            _DragStartPoint = y;
        }

        private float _DragStartPoint;

        /// <summary>
        /// Handles mouse down events.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        /// <param name="mousePosMm">The mouse pos MM.</param>
        /// <param name="isSender">if set to <c>true</c> [is sender].</param>
        /// <param name="mouseState">State of the mouse.</param>
        /// <returns></returns>
        public override bool MouseDown(System.Windows.Forms.MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            float x = mousePosMm.X;
            float y = mousePosMm.Y;

            // A press in a gap starts a drag and is consumed without reaching the base handler.
            if (CheckX(x) && CheckY(y))
            {
                state = 1;
                SetDragStartPoint(y);
                return true;
            }         
            
            return base.MouseDown(e, mousePosMm, true, MouseState.Clicked);
        }

        /// <summary>
        /// Handles the MouseMove event for the drawing element.
        /// </summary>
        /// <param name="e">System.Windows.Forms.MouseEventArgs.</param>
        /// <param name="mousePosMm">The mouse-position in millimeters relative to this layout element.</param>
        /// <param name="isSender">True, if the element received the mouse message directly from the surface, false, if it is a child.</param>
        /// <param name="mouseState">System.Windows.Forms.MouseEventArgs object, describing arguments of a mouse move event.</param>
        /// <returns></returns>
        public override bool MouseMove(System.Windows.Forms.MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState, CartesianAxis axis)
        {
            float x = mousePosMm.X;
            float y = mousePosMm.Y;

            if (state == 0)
            {
                currentCursor = System.Windows.Forms.Cursors.Default;
                // While idle, the cursor only tracks whether the pointer is over a gap.
                if (CheckX(x) && CheckY(y))
                {
                    currentCursor = System.Windows.Forms.Cursors.SizeNS;
                }

            }
            else if (state == 1)
            {
                // While dragging, every move sets the edge directly from the pointer's y.
                RecalculateLayoutAfterDragging(y);
            }

            return base.MouseMove(e, mousePosMm, isSender, mouseState, axis);
        }

        protected override void RequestPopupMenu(DrawingElement drawingElement)
        {
            base.RequestPopupMenu(drawingElement);
        }

        /// <summary>
        /// Handles the MouseUp event for the drawing element.
        /// </summary>
        /// <param name="mousePosMm">The mouse pos.</param>
        /// <param name="isSender">True, if the element received the mouse message directly from the surface, false, if it is a child.</param>
        /// <param name="e">System.Windows.Forms.MouseEventArgs.</param>
        /// <param name="mouseState">System.Windows.Forms.MouseEventArgs object, describing arguments of a mouse up event.</param>
        public override void MouseUp(System.Windows.Forms.MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            if (e.Button == System.Windows.Forms.MouseButtons.Right)
            {

                RequestPopupMenu(this);
            }

            // Every button release ends the drag. The right button also opens the popup menu
            // first.
            state = 0;
            ClearDragStartPoint();
            base.MouseUp(e, mousePosMm, true, MouseState.Inactive);
        }

    }
}
