/*
 * Positions two draggable vertical cut-window borders inside a plot area and lets the user move
 * them with the mouse. The border x positions come from two shared ruler-width holders. A change
 * to either holder invalidates the layout, and RecalculateLayout then puts the left border at the
 * left width and the right border at the area width minus the right width. Mouse handling is a
 * small state machine kept in state: MouseDown inside a border's grab strip starts a drag, each
 * MouseMove writes the clamped pointer x back into the matching holder (which triggers the
 * relayout), and MouseUp ends the drag.
 */
using System;
using System.Collections.Generic;
using Solrilor.Graph.Layout;
using Solrilor.Graph.DataDependency;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Scales;
using Solrilor.Utils;
using Solrilor.Utils.Command;
using Solrilor.MeasurementMetaData;

namespace Solrilor.Plots
{
    public class RLayout : Layout
    {
        /// <summary>
        /// Returned by GetCursor. While idle, MouseMove sets it to SizeWE over a grab strip and to
        /// Default elsewhere; during a drag it keeps its last value.
        /// </summary>
        protected Cursor currentCursor = Cursors.Default;

        private readonly ValueHolder<float> rulerWidthLeft;
        private readonly ValueHolder<float> rulerWidthRight;

        private readonly float dCatch = 10; //longitudinal distance, in millimeters, from a cutwindow border where point test manages to detect the cursor

        /// <summary>
        /// When false, the right border is not hit-tested, highlighted or draggable, so only the
        /// left one reacts to the mouse.
        /// </summary>
        private bool checkRightSide;
        public bool CheckRightSide
        {
            get { return checkRightSide; }
            set { checkRightSide = value;}
        }

        /// <summary>
        /// 0 = idle, 1 = dragging the left border, 2 = dragging the right border. It is set in
        /// MouseDown, read in MouseMove and reset to 0 in MouseUp.
        /// </summary>
        private int state;

        public RLayout(ValueHolder<float> rulerWidthLeft, ValueHolder<float> rulerWidthRight)
            : base(3, 3)
        {
            this.rulerWidthLeft = rulerWidthLeft;
            this.rulerWidthRight = rulerWidthRight;

            rulerWidthLeft.ChangedEvent += new EventHandler<HolderEventArgs<float>>(RulerWidth_OnChanged);
            rulerWidthRight.ChangedEvent += new EventHandler<HolderEventArgs<float>>(RulerWidth_OnChanged);
        }

        public RLayout(string LayoutName, ValueHolder<float> rulerWidthLeft, ValueHolder<float> rulerWidthRight)
            : this(rulerWidthLeft, rulerWidthRight)
        {
            this.LayoutName = LayoutName;
        }

        /// <summary>
        /// Both holders share this handler, so moving either border, from here or from outside,
        /// only marks the layout dirty; the positions are recomputed on the next RecalculateLayout.
        /// </summary>
        private void RulerWidth_OnChanged(object sender, HolderEventArgs<float> e)
        {
            InvalidateLayout();
        }

        protected override void RecalculateLayout(DrawingContext c)
        {
            RectangleF b = BorderBounds;
            XPosLay[0] = rulerWidthLeft.Value;
            // Example: an area 200 wide with a right ruler of 15 puts the right border at 185;
            // with a left ruler of 20 the region between the borders is 20..185.
            XPosLay[1] = b.Width - rulerWidthRight.Value;
            YPosLay[0] = 3.7f;
            YPosLay[1] = b.Height - 11f;
        }

        public override Cursor GetCursor()
        {
            return currentCursor;
        }

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            float x = ctx.X; float y = ctx.Y;
            // Grab strips lie inside the region and are dCatch wide: with borders at 20 and 185, x
            // in 20..30 hits the left one and x in 175..185 hits the right one. The value passed
            // is the distance from the border.
            if (CheckY(y))
            {
                //sensitive region around left cutwindow border 
                if (XPosLay[0] <= x && x <= XPosLay[0] + dCatch)
                {
                    yield return new PointTestResult(this, x - XPosLay[0], 1);
                }
                //around right cutwindow border
                if (checkRightSide && XPosLay[1] - dCatch <= x && x <= XPosLay[1])
                {
                    yield return new PointTestResult(this, XPosLay[1] - x, 1);
                }
            }
            
            //test each subelement
            if(!IsDrawn)
            {
                throw new InvalidOperationException("Drawing not established");
            }
            
			// Children are tested from last to first, and only those that are drawn, visible and
			// whose cell contains the point; their results come after any border hits.
			for(int i = Elements.Count - 1; i >= 0; --i)
			{
				DrawingElement de = this.Elements[i];
				
				if (de.IsDrawn && !de.IsInvisible()) {
					if (de.CellBounds.Contains(x, y)) {
						foreach (var ptr in de.PointTest(ctx)) {
							yield return ptr;
						}
					}
				}
				
			}
			
        }

        public override bool MouseDown(System.Windows.Forms.MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            float x = mousePosMm.X;
            if (CheckY(mousePosMm.Y))
            {
                // The left strip is tested first, so where both strips overlap in a narrow region
                // the left border takes the drag.
                if (XPosLay[0] <= x && x <= XPosLay[0] + this.dCatch)
                {
                    this.state = 1;
                    return true;
                }
                if (checkRightSide && XPosLay[1] - dCatch <= x && x <= XPosLay[1])
                {
                    this.state = 2;
                    return true;
                }
            }

            return base.MouseDown(e, mousePosMm, true, MouseState.Clicked);
        }

        public override bool MouseMove(System.Windows.Forms.MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState, CartesianAxis axis)
        {
            float x = mousePosMm.X; float y = mousePosMm.Y;

            if (this.state == 0)
            {
                currentCursor = Cursors.Default;
                if (CheckY(y))
                {
                    if (XPosLay[0] <= x && x <= XPosLay[0] + dCatch)
                        currentCursor = Cursors.SizeWE;
                    if (checkRightSide && XPosLay[1] - dCatch <= x && x <= XPosLay[1])
                        currentCursor = Cursors.SizeWE;
                }
            }
            else if (this.state == 1)
            {
                // A left drag keeps the border between 1 and one unit short of the right border:
                // width 200 with a right ruler of 15 caps x at 184.
                if (x < 1) x = 1;
                if (x > BorderBounds.Width - rulerWidthRight.Value - 1) x = BorderBounds.Width - rulerWidthRight.Value - 1;
                this.rulerWidthLeft.Value = x;
            }
            else if (this.state == 2)
            {
                // A right drag clamps x to at most width - 1 and at least one past the left
                // border, then stores the distance from the right edge: width 200 and x 190 give a
                // right ruler of 10.
                if (x > BorderBounds.Width - 1) x = BorderBounds.Width - 1;
                if (x < rulerWidthLeft.Value + 1) x = rulerWidthLeft.Value + 1;
                this.rulerWidthRight.Value = BorderBounds.Width - x;
            }
            return base.MouseMove(e, mousePosMm, isSender, MouseState.Inactive, null);
        }

        /// <summary>
        /// Vertical band in which the borders react: from 4 below the inner top to 12 above the
        /// inner bottom, both ends inclusive.
        /// </summary>
        private bool CheckY(float y){
            float ybig, ysmall;
			RectangleF wb = this.InnerBounds;
			ybig   = wb.Top    + 4f;
			ysmall = wb.Bottom - 12f;
            return (ybig <= y && y <= ysmall);
        }

        public override void MouseUp(System.Windows.Forms.MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            state = 0;
            base.MouseUp(e, mousePosMm, true, MouseState.Inactive);
        }
    }
}
