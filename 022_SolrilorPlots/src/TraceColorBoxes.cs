/*
 * Draws a vertical column of small colour squares, one per entry in Entries, inside the element's
 * border bounds, and turns mouse input on them into Clicked, RightClicked and DragDrop events. Two
 * indices, _pressed and _pointed, carry state between the mouse handlers and the drag callbacks,
 * and OnDraw reads them to highlight boxes. A press records the box and the start point. Moving
 * with the left button by more than one unit starts a WinForms drag of that entry's trace, and
 * dropping onto another box reorders Entries. GetItemRect and CheckPoint use the same layout, so
 * hit testing matches what is drawn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Graph.Drawing;

namespace Solrilor.Plots
{
    public class TraceColorBoxes : AlignedBoxDrawingElement
    {
        /// <summary>
        /// Box edge length and vertical pitch, in the same units as BorderBounds; the gap between
        /// neighbouring boxes is _boxDist minus _boxSize, so boxes never overlap.
        /// </summary>
        const float _boxSize = 2.116667f;
        const float _boxDist = 3.175f;

        /// <summary>
        /// Index of the box where a button went down, or -1 when no press is pending.
        /// </summary>
        int _pressed;
        /// <summary>
        /// Index of the box under the pointer, during hover or a drag, or -1 for none.
        /// </summary>
        int _pointed;

        PointF _mouseDownPoint;
        /// <summary>
        /// Set once DoDragDrop has been started, so further moves do not start a second drag;
        /// cleared on MouseUp and after a drop.
        /// </summary>
        bool _dragOperation;
        ListWithEvents<TpcWaveformBase> _entries = new ListWithEvents<TpcWaveformBase>();

        TransASPlotBase _plot;

        public TraceColorBoxes(TransASPlotBase plot)
        {
            _pressed = -1;
            _pointed = -1;
            _plot = plot;
        }

        public ListWithEvents<TpcWaveformBase> Entries
        {
            get { return _entries; }
        }

        public event EventHandler<ColorBoxEventArgs> Clicked;

        public event EventHandler<ColorBoxEventArgs> RightClicked;    

        public event EventHandler<ColorBoxEventArgs> DragDrop;
       

        /// <summary>
        /// A click concerns one box, so the same entry is passed as both curves of the event args.
        /// </summary>
        protected void RaiseClicked(int index)
        {
            if (Clicked != null)
                Clicked(this, new ColorBoxEventArgs(this, index, Entries[index], Entries[index]));
        }

        protected void RaiseRightClicked(int index)
        {
            if (RightClicked != null)
                RightClicked(this, new ColorBoxEventArgs(this, index, Entries[index], Entries[index]));
        }

        protected void RaiseDragDropEvents(int index, TpcWaveformBase pressedCurve, TpcWaveformBase pointedCurve)
        {
            if (DragDrop != null)
                DragDrop(this, new ColorBoxEventArgs(this, index, pressedCurve, pointedCurve));
        }

        /// <summary>
        /// Background and border are switched off so only the boxes themselves are painted.
        /// </summary>
        protected override void InitializeAttributes()
        {
            base.InitializeAttributes();
            fillBackground = false;
            showBorder = false;
            this.ZOrder = 100;
        }
        
        public override string GetToolTipText()
        {
            // No tooltip when the pointer is not over any box.
            if (_pointed == -1)
                return null;
            var waveform = Entries[_pointed];
            if(waveform!=null)
                return waveform.GetToolTipText();

            var timeCurve=Entries[_pointed];
            return timeCurve.LegendText;
        }

        public override bool MouseDown(MouseEventArgs e, PointF point, bool isSender, Graph.Drawing.MouseState mouseState)
        {
            // Hit test first; the index is -1 when the press lands outside every box, including
            // the gaps between them.
            int newIndex = CheckPoint(point);

            if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Right)
            {
                // A new press is accepted only when none is pending and it hits a box; the event
                // is then consumed and the base handler is skipped.
                if (_pressed < 0 && newIndex >= 0)
                {
                    _pressed = newIndex;
                    _mouseDownPoint = point;
                    NeedsRedraw();
                    return true;
                }
            }

            // Any other press goes to the base with isSender true and the Clicked state, whatever
            // values came in.
            return base.MouseDown(e, point, true, Graph.Drawing.MouseState.Clicked);
        }

        public override bool MouseMove(MouseEventArgs e, PointF point, bool isSender, Graph.Drawing.MouseState mouseState, Graph.Drawing.CartesianAxis axis)
        {
            if (_pressed >= 0 && !_dragOperation)
            {
                //try to start DoDragDrop and become in drag drop state
                float dx = _mouseDownPoint.X - point.X;
                float dy = _mouseDownPoint.Y - point.Y;
                float dist = (float)Math.Sqrt(dx * dx + dy * dy);

                TpcWaveformBase curve = this.Entries[_pressed];

                // A drag starts only with the left button, an entry that allows dragging and
                // movement over 1 unit; e.g. a press at (10,10) moved to (10.6,10.9) gives dist of
                // about 1.08, which starts it.
                if (dist > 1.0 && curve.CanDragDrop && e.Button == MouseButtons.Left)
                {
                    _dragOperation = true;
                    NeedsRedraw();

                    WaveformDisplay.DraggedTrace ct = new WaveformDisplay.DraggedTrace(curve, _plot.WfmDisplay);
                    // WinForms DoDragDrop blocks until the drag ends, so the drop is handled
                    // through OnDragDrop before this call returns.
                    this.DrawingSurface.DrawingControl.DoDragDrop(ct, DragDropEffects.Copy | DragDropEffects.Move);
                }
            }
            else
	        {
                // Plain hover tracking; a redraw is requested only when the box under the pointer
                // changes.
                int pointedIndex = CheckPoint(point);
                if (pointedIndex != _pointed)
        		{
                    _pointed = pointedIndex;
                    NeedsRedraw();
        		}
            }
            return true;
        }

        public override void MouseLeave()
        {
            _pointed = -1;
            NeedsRedraw();
            base.MouseLeave();
        }

        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool isSender, Graph.Drawing.MouseState mouseState)
        {
            // A click is raised only if the pointer is still over some box, not necessarily the
            // pressed one, and it reports the pressed index; the left button gives Clicked, any
            // other button gives RightClicked.
            if (_pressed >= 0)
            {
                if (_pointed >= 0)
                {
                    if (e.Button == MouseButtons.Left)
                        RaiseClicked(_pressed);
                    else
                        RaiseRightClicked(_pressed);
                }
                _pressed = -1;
                NeedsRedraw();
            }
            // Reset even when no press was pending.
            _dragOperation = false;
          
            base.MouseUp(e,mousePosMm,true,Graph.Drawing.MouseState.Inactive);
        }

        /// <summary>
        /// During a drag the target box is tracked and repainted at once so the drop highlight
        /// follows the pointer.
        /// </summary>
        public override void OnDragOver(DragDropEventArgs args)
        {
            int newIndex = CheckPoint(args.PointMM);
            if (newIndex != _pointed)
            {
                _pointed = newIndex;
                this.RedrawImmediately();
            }
        }

        public override void OnDragLeave()
        {
            _pointed = -1;
            this.RedrawImmediately();
        }

        //moves the pressed color box to the position of the pointed colorbox
        public override void OnDragDrop(DragDropEventArgs args)
        {
            // A drop counts only if the drag began on a box here and ends over a box.
            if (_pressed == -1 || _pointed == -1)
                return;

            TpcWaveformBase pressedColor = Entries[_pressed];
            TpcWaveformBase pointedColor = Entries[_pointed];

            // Dropping onto a bus waveform's box cancels the move but still resets state and marks
            // the drop handled.
            if (pointedColor is TpcBusWaveform)
            {
                _pressed = -1;
                _pointed = -1;
                _dragOperation = false;
                this.RedrawImmediately();
                args.Handeld = true;
                return;
            }

            // Remove then Insert at the target index: with [A,B,C,D], dragging A onto C gives
            // [B,C,D] then [B,C,A,D]; dragging D onto B gives [A,B,C] then [A,D,B,C]. The event is
            // raised afterwards with index -1.
            Entries.Remove(pressedColor);
            Entries.Insert(_pointed, pressedColor);
            RaiseDragDropEvents(-1,pressedColor, pointedColor);

            _pressed = -1;
            _pointed = -1;
            _dragOperation = false;
            this.RedrawImmediately();
            args.Handeld = true;
        }

        protected override void OnDraw(DrawingContext c)
        {
            //do not draw in the print-out, these lables needs to be placed in page space and 
            //not with the rest of the plot elements
            if (c.IsPrinter)
                return;

            //the currently pointed & pressed element is drawn bigger and darker
            if (_pointed >= 0 && _pressed >= 0 && _pointed == _pressed)
            {
                RectangleF r = GetItemRect(_pointed);
                r.Inflate(0.5f, 0.5f);
                using (Brush b = new SolidBrush(Color.FromArgb(255, 131, 144, 179)))
                {
                    c.graphics.FillRectangle(b, r);
                }
                using (Pen p = new Pen(Color.FromArgb(255, 10, 36, 106), 0.25f))
                {
                    c.graphics.DrawRectangle(p, r.Left, r.Top, r.Width, r.Height);
                }
            }
            else if (_pointed >= 0 || _pressed >= 0)
            {
                // Otherwise the pressed box takes priority over the hovered one for the lighter
                // backing.
                int index = _pressed;
                if (index < 0)
                    index = _pointed;

                RectangleF r = GetItemRect(index);
                r.Inflate(0.5f, 0.5f);
                using (Brush b = new SolidBrush(Color.FromArgb(255, 184, 191, 211)))
                {
                    c.graphics.FillRectangle(b, r);
                }
                using (Pen p = new Pen(Color.FromArgb(255, 10, 36, 106), 0.25f))
                {
                    c.graphics.DrawRectangle(p, r.Left, r.Top, r.Width, r.Height);
                }
            }


            using (Pen p = new Pen(Color.Black, 0.25f))
            {
                // Boxes are drawn after the highlight, so the backing shows only as a 0.5 margin
                // around the box.
                for (int i = 0; i < this.Entries.Count; i++)
                {
                    AbstractTimeCurve curve = this.Entries[i];
                    RectangleF r = this.GetItemRect(i);
                    using (Brush b = new SolidBrush(curve.Color))
                    {
                        c.graphics.FillRectangle(b, r);
                    }
                    float invOffset = 0.4f;
                    if (!curve.Visible)//Draws a white inner box if the attached waveform is invisible.
                    {                        
                        RectangleF rinv = r;
                        rinv.Inflate(-invOffset, -invOffset);
                        using (Brush b = new SolidBrush(Color.White))
                        {
                            c.graphics.FillRectangle(b, rinv);
                        }
                      
                    }
                    // While dragging, the drop target gets an extra outline.
                    if (_pointed == i && _dragOperation)
                    {
                        RectangleF rhigh = r;
                        rhigh.Inflate(0.5f, 0.5f);
                        using (Pen pen = new Pen(Color.Black, 0.25f))
                        {
                                DrawingHelper.DrawRectangle(c.graphics, pen, rhigh);
                        }
                      
                    }

                    c.graphics.DrawRectangle(p, r.Left, r.Top, r.Width, r.Height);
                }
            }

        }

        /// <summary>
        /// Box i is a square at the left edge, its top at BorderBounds.Top plus i times _boxDist;
        /// e.g. index 2 sits 6.35 below the top.
        /// </summary>
        protected RectangleF GetItemRect(int index)
        {
            RectangleF r = this.BorderBounds;
            return new RectangleF(r.Left, r.Top + _boxDist * index, _boxSize, _boxSize);
        }
        /// <summary>
        /// Linear scan returning the first box containing the point; since boxes do not overlap at
        /// most one can match, and -1 means none.
        /// </summary>
        public int CheckPoint(PointF p)
        {
            for (int i = 0; i < this.Entries.Count; i++)
            {
                RectangleF r = this.GetItemRect(i);
                if (r.Contains(p))
                {
                    return i;
                }
            }
            return -1;
        }

        protected override SizeF GetContentSize(DrawingContext c)
        {
            // Height is Count times _boxDist, so it includes a gap below the last box; zero
            // entries give zero height.
            return new SizeF(_boxSize, _boxDist * this.Entries.Count);
        }

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            // Any point inside the border bounds, gaps included, reports a hit on this element.
            if (BorderBounds.Contains(ctx.X, ctx.Y))
                yield return new PointTestResult(this, 0.0, 2);

            yield break;
        }

        public override Cursor GetCursor()
        {
            return Cursors.Default;
        }

    }
}
