/*
 * Draws the two edges of a time window on a TransASPlot as lines, each with a boxed label giving
 * its position in milliseconds. OnDraw lets the base class draw first, converts LineWidth to
 * drawing units for the current device, draws each edge whose screen position is in range, and
 * then restores LineWidth. Text and box colours follow the plot's WhiteBackground flag, and lines
 * contrast with the indicator colour.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Scales;
using Solrilor.Graph.DataDependency;
using Solrilor.Utils;
using Solrilor.Utils.Command;
using Solrilor.Utils.GDI;

namespace Solrilor.Plots
{
    /// <summary>
    /// Marks the start and end of a video window and shows their times.
    /// </summary>
    public class VideoWindowIndicator : TimeWindowIndicator
    {
        Font _font;
        float _lineWidth = 1f;
        private TransASPlot _plot;

        public VideoWindowIndicator(ValueHolder<double> pos1, ValueHolder<double> pos2, CartesianAxisScaling scale,
            Color color, CommandStack commandStack, TransASPlot plot)
            : base(pos1, pos2, scale, color, commandStack, plot)
        {
            EnableMouseDragging = false;
            Font = new Font("Arial Narrow", 10);
            _plot = plot;
            ZOrder = 101; // 1 ahead of borders since windows have borders
            DrawWhenPrinting = true;
        }
        public Font Font
        {
            get
            {
                return _font;
            }
            set
            {
                _font = value;
                NeedsRedraw();
            }
        }
        public float LineWidth
        {
            get
            {
                return _lineWidth;
            }
            set
            {
                _lineWidth = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Disposes whichever font is current at that time, so a font passed to the Font setter
        /// becomes owned by the indicator.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && Font != null)
            {
                Font.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Returns shared stock brushes from System.Drawing.Brushes, which callers must not
        /// dispose.
        /// </summary>
        protected Brush GetTxtBrush(DrawingContext c)
        {
            if (_plot.WhiteBackground)
            {
                return Brushes.Black;
            }
            else
            {
                return Brushes.White;
            }
        }
        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);
            Graphics graph = ctx.graphics;
            double pos1 = ScreenPos1();
            double pos2 = ScreenPos2();

            // An edge is drawn only if its screen position is finite and within -1000 to 1000; for
            // example, a position of 1500 or NaN skips that edge and its label.
            bool drawPos1 = AuxMath.IsFinite(pos1) && (pos1 >= -1000) && (pos1 <= 1000);
            bool drawPos2 = AuxMath.IsFinite(pos2) && (pos2 >= -1000) && (pos2 <= 1000);
            // The field is overwritten directly, so no redraw is triggered, and it is restored at
            // the end; without the restore, the width would shrink again on every draw. With a
            // screen DPI of 96, a printer width of 1 becomes 1 / 96 * 25.4 ≈ 0.26.
            float tmp = _lineWidth;
            if (ctx.IsPrinter)
            {
                _lineWidth = _lineWidth / DIP.ScreenDpi * 25.4f;
            }
            else
            {
                 _lineWidth = GraphicsHelper.PixeltoMM(graph, _lineWidth);
            }
            if (drawPos1 || drawPos2)
            {
                AllCorners corners = GetCornerPoints();
                Color lineCol = TransASPlotBase.MakeContrast(this, color);
                if (ctx.IsPrinter)
                {
                    lineCol = Color.Black;
                }
                // The edge lines use a fixed width of 0.2, and only the label box border uses the
                // converted LineWidth.
                using (Pen linePen = new Pen(lineCol, 0.2f))
                {
                    if (drawPos1)
                    {
                        ctx.graphics.DrawLine(linePen, corners.L1.B, corners.U1.B);
                        // The first edge's label goes to the left of its line, and the second
                        // edge's label goes to the right.
                        DrawTextBox(ctx, XPos1.Value, true, corners.U1, corners.L1);
                    }
                    if (drawPos2)
                    {
                        ctx.graphics.DrawLine(linePen, corners.L2.B, corners.U2.B);
                        DrawTextBox(ctx, XPos2.Value, false, corners.U2, corners.L2);
                    }
                }
            }
            _lineWidth = tmp;
        }

        private void DrawTextBox(DrawingContext ctx, double value, bool left, CornerPoints u, CornerPoints l)
        {
            Color col = TransASPlotBase.MakeContrast(this, color);
            // On printed output other than snapshots, a white contrast colour is changed to black.
            if (ctx.IsPrinter && !ctx.IsSnapshot)
            {
                if (col == Color.White)
                {
                    col = Color.Black;
                }
            }
            using (Pen linePen = new Pen(col, 0.2f))
            {
                Graphics g = ctx.graphics;
                ctx.graphics.DrawLine(linePen, l.B, u.B); // draw a connection line from corner to text box
                string str = PhysicalUnit.Seconds.NumberToString(value, new PhysicalUnitPrefix("ms", 0.001));
                SizeF size = GraphicsHelper.MeasureDisplayString(g, str, Font);
                // The box top is halfway between the Y values of the two corners' B points.
                // Horizontally, the box ends 1 unit left of the line or starts 1 unit right of it;
                // with l.B.X = 50 and a text width of 20, textLeft is 29 for a left label and 51
                // for a right one.
                float textTop = l.B.Y + (u.B.Y - l.B.Y) / 2;
                float textLeft = left ? l.B.X - size.Width - 1 : l.B.X + 1;
                RectangleF rect = new RectangleF(textLeft, textTop, size.Width, size.Height);
                // The box is filled with the plot background colour before the border and text are
                // drawn, so the lines beneath are covered.
                Color backCol = _plot.WhiteBackground ? System.Drawing.Color.White : System.Drawing.Color.Black;
                using (SolidBrush whiteBrush = new SolidBrush(backCol))
                {
                    g.FillRectangle(whiteBrush, rect);
                }
                using (Pen rectPen = GraphicsHelper.CreatePen(col, _lineWidth, DashStyle.Solid))
                {
                    DrawingHelper.DrawRectangle(g, rectPen, rect);
                }
                g.DrawText(
                    PhysicalUnit.Seconds.NumberToString(value, new PhysicalUnitPrefix("ms", 0.001)),
                    Font, GetTxtBrush(ctx), textLeft, textTop);
            }
        }

    }
}
