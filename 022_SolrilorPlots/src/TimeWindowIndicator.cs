/*
 * Draws two bracket-shaped markers at the x values held in pos1 and pos2 and lets the user drag
 * one marker or both with the mouse. The values are mapped to screen x through the
 * CartesianAxisScaling. GetCornerPoints builds the marker geometry, and drawing, hit testing and
 * the choice of drag target all use it, so what is drawn is also what can be grabbed. MouseDown
 * records grab offsets and a drag state, MouseMove writes snapped values back into the holders,
 * and MouseUp clears the state, raises IndicatorReleased and re-enables holder events. When the
 * indicator is locked on screen, both markers keep their fraction of the screen width whenever the
 * x-axis domain changes.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Graph;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Scales;
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
    public class TimeWindowIndicator : DrawingElement
    {
        /// <summary>
        /// Both holders are subscribed to ValueHolderChangedHandler through SetValueHolder, so
        /// replace them only through XPos1/XPos2 or SetValueHolder, or the subscription is lost.
        /// </summary>
        protected ValueHolder<double> pos1, pos2;
        protected CartesianAxisScaling scale;
        protected Color color;
        protected CommandStack commandStack;

        /// <summary>
        /// The constructor also subscribes to the plot's x-axis domain holder, which drives the
        /// screen-lock behaviour.
        /// </summary>
        public TimeWindowIndicator(ValueHolder<double> pos1, ValueHolder<double> pos2, CartesianAxisScaling scale,
            Color color, CommandStack commandStack, TransASPlot plot)
        {
            // Going through SetValueHolder, not plain assignment, attaches the change handler to
            // the incoming holder.
            SetValueHolder(ref this.pos1, pos1);
            SetValueHolder(ref this.pos2, pos2);
            this.scale = scale;
            this.color = color;
            this.commandStack = commandStack;
            _plot = plot;
            DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
            _plot.XAxisDomainValueHolder.ChangedEvent += XAxisDomainValueHolder_ChangedEvent;
            ZOrder = 101;
        }

        public void SetTwiScreenPosition()
        {
            _ScreenPos1Relative = XScale.ToScreen(pos1.Value);
            _ScreenPos2Relative = XScale.ToScreen(pos2.Value);
        }

        /// <summary>
        /// This handler acts only when the indicator is visible and locked. It turns the stored
        /// fractions back into screen x and then into data values, for example First 10, Last 110,
        /// fraction 2500 gives 10 + 0.25*100 = 35.
        /// </summary>
        void XAxisDomainValueHolder_ChangedEvent(object sender, HolderEventArgs<Solrilor.Graph.Misc.Interval<double>> e)
        {
            if (IsInvisible()) return;

            if (_IsLockedOnScreen)
            {
                double screenRange = (XScale.ScreenRange.Last - XScale.ScreenRange.First);
                double screenStart = XScale.ScreenRange.First;

                double newScrnPos1 = screenStart + _LockedScreenXPos1 / 10000.0 * screenRange;
                double newScrnPos2 = screenStart + _LockedScreenXPos2 / 10000.0 * screenRange;
                                
                XPos1.Value = XScale.FromScreen(newScrnPos1);
                XPos2.Value = XScale.FromScreen(newScrnPos2);
            }
        }

        /// <summary>
        /// Stores each screen x as its offset from ScreenRange.First divided by the range and
        /// scaled by 10000. For example, First 10, Last 110 and x 35 give 25/100*10000 = 2500. A
        /// zero-width range divides by zero and yields infinity or NaN.
        /// </summary>
        protected void SetScreenLockPos(double XPos1, double XPos2)
        {
            double screenRange = (XScale.ScreenRange.Last - XScale.ScreenRange.First);
            XPos1 = XPos1 - XScale.ScreenRange.First;
            XPos2 = XPos2 - XScale.ScreenRange.First;
            _LockedScreenXPos1 = XPos1 / screenRange * 10000.0;
            _LockedScreenXPos2 = XPos2 / screenRange * 10000.0;
        }

        /// <summary>
        /// The setter captures the current screen fractions whether locking is switched on or off,
        /// so the lock keeps the positions the markers had at that moment.
        /// </summary>
        public bool IsLockedOnScreen
        {
            get { return _IsLockedOnScreen; }
            set
            {
                _IsLockedOnScreen = value;
                SetScreenLockPos(XScale.ToScreen(XPos1.Value), XScale.ToScreen(XPos2.Value));
            }
        }

        public bool DrawWhenPrinting { get; set; }

        protected override void OnDraw(DrawingContext ctx)
        {
            // Printer output skips the indicator unless DrawWhenPrinting is set.
            if (ctx.IsPrinter && !DrawWhenPrinting) return;
            double sx1 = ScreenPos1();
            double sx2 = ScreenPos2();
            // Each marker is drawn on its own only when its screen x is finite and lies between
            // -1000 and 1000, so one marker can show while the other is hidden.
            bool d1 = AuxMath.IsFinite(sx1) && sx1 >= -1000 && sx1 <= 1000;
            bool d2 = AuxMath.IsFinite(sx2) && sx2 >= -1000 && sx2 <= 1000;

            if (!d1 && !d2) return;

            AllCorners c = GetCornerPoints();

            Color tcol = TransASPlotBase.MakeContrast(this, color);
            // On real printer output (not a snapshot), a white contrast colour is replaced by
            // black.
            if (ctx.IsPrinter && !ctx.IsSnapshot && tcol == Color.White)
            {
                tcol = Color.Black;
            }
           
            using (Pen pen = new Pen(tcol, 0.2f))
            {
                // Each marker is two L shapes, one at the bottom (L) and one at the top (U), and
                // each L is drawn as two segments A-B and B-C.
                if (d1)
                {
                    ctx.graphics.DrawLine(pen, c.L1.A, c.L1.B);
                    ctx.graphics.DrawLine(pen, c.L1.B, c.L1.C);

                    ctx.graphics.DrawLine(pen, c.U1.A, c.U1.B);
                    ctx.graphics.DrawLine(pen, c.U1.B, c.U1.C);
                }

                if (d2)
                {
                    ctx.graphics.DrawLine(pen, c.L2.A, c.L2.B);
                    ctx.graphics.DrawLine(pen, c.L2.B, c.L2.C);

                    ctx.graphics.DrawLine(pen, c.U2.A, c.U2.B);
                    ctx.graphics.DrawLine(pen, c.U2.B, c.U2.C);
                }
            }
        }

        /// <summary>
        /// Both corners sit at the marker x, inset 1.5 from the top and bottom of InnerBounds, with
        /// arms 5.1 long. The horizontal arm points toward the other marker: with sx1 = 20 and sx2
        /// = 80, marker 1's C lies at 25.1 and marker 2's C at 74.9. When sx1 equals sx2, marker 1
        /// points left and marker 2 points right.
        /// </summary>
        protected AllCorners GetCornerPoints()
        {
            float zp = 1.5f;
            float cz = 5.1f;

            RectangleF vp = InnerBounds;

            float top = vp.Top + zp;
            float bottom = vp.Bottom - zp;

            double sx1 = ScreenPos1();
            double sx2 = ScreenPos2();

            CornerPoints u1 = new CornerPoints((float)sx1, top, sx1 >= sx2, false, cz);
            CornerPoints l1 = new CornerPoints((float)sx1, bottom, sx1 >= sx2, true, cz);
            CornerPoints u2 = new CornerPoints((float)sx2, top, sx1 < sx2, false, cz);
            CornerPoints l2 = new CornerPoints((float)sx2, bottom, sx1 < sx2, true, cz);
            return new AllCorners(u1, l1, u2, l2);
        }

        protected class CornerPoints
        {
            private readonly PointF a;
            private readonly PointF b;
            private readonly PointF c;

            /// <summary>
            /// B is the corner point, A ends the vertical arm and C ends the horizontal arm. The up
            /// flag sends A toward smaller y and the left flag sends C toward smaller x.
            /// </summary>
            public CornerPoints(float x, float y, bool left, bool up, float len)
            {
                b = new PointF(x, y);
                a = new PointF(x, y + (up ? -len : len));
                c = new PointF(x + (left ? -len : len), y);
            }

            public PointF A
            {
                get { return a; }
            }

            public PointF B
            {
                get { return b; }
            }

            public PointF C
            {
                get { return c; }
            }
        }

        /// <summary>
        /// Holds the four corners: U means top, L means bottom, and the digit names the marker.
        /// </summary>
        protected class AllCorners
        {
            private readonly CornerPoints u1;
            private readonly CornerPoints l1;
            private readonly CornerPoints u2;
            private readonly CornerPoints l2;

            public AllCorners(CornerPoints u1, CornerPoints l1, CornerPoints u2, CornerPoints l2)
            {
                this.u1 = u1;
                this.l1 = l1;
                this.u2 = u2;
                this.l2 = l2;
            }

            public CornerPoints U1
            {
                get { return u1; }
            }

            public CornerPoints L1
            {
                get { return l1; }
            }

            public CornerPoints U2
            {
                get { return u2; }
            }

            public CornerPoints L2
            {
                get { return l2; }
            }
        }

        private double _ScreenPos1Relative;
        private double _ScreenPos2Relative;
        private bool _IsLockedOnScreen;
        private TransASPlot _plot;
        /// <summary>
        /// The locked positions are fractions of the screen range multiplied by 10000, written by
        /// SetScreenLockPos.
        /// </summary>
        private double _LockedScreenXPos1;
        private double _LockedScreenXPos2;
        /// <summary>
        /// This is the hit distance, in the same coordinates as the corner points, within which a
        /// segment counts as grabbed.
        /// </summary>
        private const double dMinMouse = 2.0D;

        /// <summary>
        /// Segment indexes run as follows: 0 and 1 are marker 1's bottom vertical and horizontal
        /// arms, 2 and 3 its top arms, and 4 to 7 the same four segments for marker 2. Any other
        /// index throws.
        /// </summary>
        private double CheckDist(AllCorners c, int lineIndex, float x, float y)
        {
            switch (lineIndex)
            {
                case 0: return AuxMath.DistancePointToLine(c.L1.A.X, c.L1.A.Y, c.L1.B.X, c.L1.B.Y, x, y);
                case 1: return AuxMath.DistancePointToLine(c.L1.B.X, c.L1.B.Y, c.L1.C.X, c.L1.C.Y, x, y);
                case 2: return AuxMath.DistancePointToLine(c.U1.A.X, c.U1.A.Y, c.U1.B.X, c.U1.B.Y, x, y);
                case 3: return AuxMath.DistancePointToLine(c.U1.B.X, c.U1.B.Y, c.U1.C.X, c.U1.C.Y, x, y);
                case 4: return AuxMath.DistancePointToLine(c.L2.A.X, c.L2.A.Y, c.L2.B.X, c.L2.B.Y, x, y);
                case 5: return AuxMath.DistancePointToLine(c.L2.B.X, c.L2.B.Y, c.L2.C.X, c.L2.C.Y, x, y);
                case 6: return AuxMath.DistancePointToLine(c.U2.A.X, c.U2.A.Y, c.U2.B.X, c.U2.B.Y, x, y);
                case 7: return AuxMath.DistancePointToLine(c.U2.B.X, c.U2.B.Y, c.U2.C.X, c.U2.C.Y, x, y);
                default: throw new InvalidOperationException();
            }
        }

        public bool EnableMouseDragging { get; set; }

        private int lastPointTest;

        /// <summary>
        /// This is an iterator, so nothing runs, including the update of lastPointTest, until the
        /// result is enumerated. It yields one result per segment within dMinMouse, tagged 1 for
        /// marker 1 and 2 for marker 2, so one marker can yield several results.
        /// </summary>
        public override System.Collections.Generic.IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            if (!EnableMouseDragging) yield break;

            float x = ctx.X;
            float y = ctx.Y;
            AllCorners c = GetCornerPoints();
            // Starting just above the threshold lets the strict < test accept a distance exactly
            // equal to dMinMouse, matching the <= tests below.
            double minDist = dMinMouse + 0.01;

            lastPointTest = -1;
            for (int i = 0; i <= 7; ++i)
            {
                double d = CheckDist(c, i, x, y);
                if (d < minDist)
                {
                    lastPointTest = i;
                    minDist = d;
                }
            }

            // lastPointTest keeps the nearest hit segment, or -1, and GetCursor reads it.
            for (int i = 0; i <= 3; ++i)
            {
                double d = CheckDist(c, i, x, y);
                if (d <= dMinMouse)
                {
                    yield return new PointTestResult(this, d, 1);
                }
            }
            for (int i = 4; i <= 7; ++i)
            {
                double d = CheckDist(c, i, x, y);
                if (d <= dMinMouse)
                {
                    yield return new PointTestResult(this, d, 2);
                }
            }
        }

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                NeedsRedraw();
            }
        }

        protected double ScreenPos1()
        {
            if (scale == null || !AuxMath.IsFinite(pos1.Value)) return double.NaN;
            return scale.ToScreen(pos1.Value);
        }

        protected double ScreenPos2()
        {
            if (scale == null || !AuxMath.IsFinite(pos2.Value)) return double.NaN;
            return scale.ToScreen(pos2.Value);
        }

        protected void SetValueHolder(ref ValueHolder<double> vh, ValueHolder<double> newValue)
        {
            if (vh == newValue) return;

            if (vh != null)
            {
                vh.ChangedEvent -= ValueHolderChangedHandler;
            }
            vh = newValue;
            if (vh != null)
            {
                vh.ChangedEvent += ValueHolderChangedHandler;
            }
        }

        protected virtual void ValueHolderChangedHandler(object Sender, HolderEventArgs<double> args)
        {
            SetScreenLockPos(XScale.ToScreen(XPos1.Value), XScale.ToScreen(XPos2.Value));
            NeedsRedraw();
        }

        /// <summary>
        /// Sets the window to the first waveform's block 0 time span and caps its length at
        /// MaxSamples samples. For example, a 1e6 Hz rate gives end = start + 1.048576 s. The plot
        /// then jumps to the block. Any exception is caught and dropped, so the values may be set
        /// only partly.
        /// </summary>
        public void JumpToData()
        {
            try
            {
                List<TpcWaveformBase> waves = _plot.GetWaveforms();
                if (waves.Count > 0)
                {
                    TpcWaveformBase wave = waves[0];
                    if (wave.DataSource == null)
                    {
                        return;
                    }
                    Solrilor.MeasurementMetaData.TimeMetaData tmd = wave.DataSource.TryGetTimeMetaData(0);
                    if (tmd != null)
                    {
                        double start = tmd.BlockStartSeconds;
                        double end = tmd.BlockEndSeconds;
                        if (tmd.BlockLength > MaxSamples)
                        {
                            end = start + MaxSamples * 1.0 / tmd.SampleRateHertz;
                        }
                        XPos1.Value = start;
                        XPos2.Value = end;
                        //NOTE: we don't want to DoJump if the plots is already displaying what we want, so if false, nothing will happen!
                        _plot.JumpToBlockIfNotVisible(tmd, (_plot.xAxis.DomainMax < tmd.BlockStartSeconds));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public ValueHolder<double> XPos1
        {
            get { return pos1; }
            set { SetValueHolder(ref pos1, value); }
        }

        public ValueHolder<double> XPos2
        {
            get { return pos2; }
            set { SetValueHolder(ref pos2, value); }
        }

        public CartesianAxisScaling XScale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <summary>
        /// The default is 1048576 (2^20) samples; JumpToData uses it as the cap.
        /// </summary>
        private int _maxSamples = 1048576;
        public int MaxSamples { get { return _maxSamples; } set { _maxSamples = value; } }

        private double dragOfsX1, dragOfsX2;
        private int state;
        

        /// <summary>
        /// Holder events stay off from here until MouseUp. The offsets keep the grab point fixed
        /// relative to each marker: a click at 50 with markers at 20 and 80 stores 30 and -30.
        /// </summary>
        public override bool MouseDown(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState)
        {
            XPos1.EventEnabled = false;
            XPos2.EventEnabled = false;
            dragOfsX1 = point.X - ScreenPos1();
            dragOfsX2 = point.X - ScreenPos2();
            double minDist = dMinMouse + 0.01;
            AllCorners c = GetCornerPoints();
            int mi = -1;
            for (int i = 0; i <= 7; ++i)
            {
                double d = CheckDist(c, i, point.X, point.Y);
                if (d < minDist)
                {
                    mi = i;
                    minDist = d;
                }
            }
            if (mi < 0) return false;

            // A vertical arm drags only its own marker (state 1 or 2). Any horizontal arm (1, 3,
            // 5, 7) gives state 3, which moves both markers and so shifts the whole window.
            if (mi == 0 || mi == 2)
            {
                state = 1;
            }
            else if (mi == 4 || mi == 6)
            {
                state = 2;
            }
            else
            {
                state = 3;
            }
            commandStack.BreakMerging();
            return true;
        }

        /// <summary>
        /// Moves happen only with the left button pressed and a scale set. Positions pass through
        /// SetRounded, so in state 3 each edge snaps on its own. The method always returns true.
        /// </summary>
        public override bool MouseMove(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState, CartesianAxis axis)
        {
            if (scale != null && e.Button == MouseButtons.Left)
            {
                if (state == 1)
                {
                    SetToScreenPos1(point.X - dragOfsX1);
                }
                else if (state == 2)
                {
                    SetToScreenPos2(point.X - dragOfsX2);
                }
                else if (state == 3)
                {
                    SetToScreenPos1(point.X - dragOfsX1);
                    SetToScreenPos2(point.X - dragOfsX2);
                }
                // Keeps the lock fractions in step with the dragged positions.
                if (_IsLockedOnScreen)
                {
                    SetScreenLockPos(XScale.ToScreen(XPos1.Value), XScale.ToScreen(XPos2.Value));
                }

                NeedsRedraw();
            }
            return true;
        }

        public event EventHandler IndicatorReleased;

        protected void RaiseMouseUpEvent()
        {
            if (IndicatorReleased != null) IndicatorReleased(this, EventArgs.Empty);
        }

        /// <summary>
        /// IndicatorReleased is raised before holder events are re-enabled, so its handlers run
        /// while EventEnabled is still false.
        /// </summary>
        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            commandStack.BreakMerging();
            state = 0;
            // The base MouseUp receives isSender true and MouseState.Inactive regardless of the
            // incoming arguments.
            base.MouseUp(e, mousePosMm, true, MouseState.Inactive);
            RaiseMouseUpEvent();
            XPos1.EventEnabled = true;
            XPos2.EventEnabled = true;
        }

        /// <summary>
        /// Reads lastPointTest from the most recently enumerated PointTest; -1 gives the default
        /// cursor.
        /// </summary>
        public override Cursor GetCursor()
        {
            switch (lastPointTest)
            {
                case 0: 
                case 2:
                case 4:
                case 6: 
                    return Cursors.SizeWE;
                case 1:
                case 3:
                case 5:
                case 7: 
                    return Cursors.SizeWE;
                default: return Cursors.Default;
            }
        }

        /// <summary>
        /// Uses scale without a null check; MouseMove checks for null before calling.
        /// </summary>
        public void SetToScreenPos1(double scrnPos)
        {
            SetRounded(1, scale.FromScreen(scrnPos));
        }

        public void SetToScreenPos2(double scrnPos)
        {
            SetRounded(2, scale.FromScreen(scrnPos));
        }

        /// <summary>
        /// Snaps x to a step equal to the data span of 0.2 screen units around x, rounded up to the
        /// 1-2-5 series. For example, a span of 0.0037 becomes 0.005, and x = 1.2344 becomes
        /// round(246.88)*0.005 = 1.235. Any ix other than 1 writes XPos2.
        /// </summary>
        protected void SetRounded(int ix, double x)
        {
            double af = 0.2;
            double scrPos = scale.ToScreen(x);
            double delta = Math.Abs(scale.FromScreen(scrPos - af / 2) - scale.FromScreen(scrPos + af / 2));
            delta = AuxMath.Round125(delta, AuxMath.RoundingMode.Up);//Get upper bound step (1,2,5,10,20,50, etc.)
            x = Math.Round(x / delta) * delta;
            if (ix == 1)
            {
                XPos1.Value = x;
            }
            else
            {
                XPos2.Value = x;
            }
        }
    }

}
