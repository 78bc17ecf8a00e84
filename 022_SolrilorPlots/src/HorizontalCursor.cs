/*
 * Draws a horizontal cursor line across the plot cell at the cursor's screen Y, with its name at
 * the left and, if enabled, a boxed value readout at the right. CursorLayout turns the cursor's
 * settings into a HorizontalCursorLayout and applies one back. PointTest and GetCursor support
 * picking and dragging the line. OnDraw converts the pixel lineWidth field to millimetres for the
 * length of one draw and restores it afterwards, so the stored width stays in pixels between
 * draws.
 */
using Solrilor.Experiment;
using Solrilor.Graph;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Scales;
using Solrilor.TransPC.ColorSystem;
using Solrilor.Utils;
using Solrilor.Utils.Command;
using Solrilor.Utils.Extensions;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using FontDescription = Solrilor.Utils.FontDescription;

namespace Solrilor.Plots
{
    public class HorizontalCursor : AbstractCursor
    {
        private HorizontalBand _band;
        private TpcWaveformBase _waveform;
        /// <summary>
        /// Pixels per inch used only for printer output. It turns the pixel line width into
        /// millimetres: 2 px becomes 2 / 96 * 25.4 ≈ 0.53 mm.
        /// </summary>
        private float _ScreenDPI = 96f;

        public HorizontalCursor(ValueHolder<double> pos, CartesianAxisScaling scale, Color color, string name, CommandStack commandStack, TransASPlotBase plot, HorizontalBand band)
            : base(CursorType.Horizontal, pos, scale, color, name, commandStack, plot)
        {
            Font = new Font("Arial Narrow", 10);

            _band = band;
            // Subscribes to the band's Y-axis domain changes, so the cursor can respond when the
            // axis range moves.
            _band.YAxisDomainValueHolderx.ChangedEvent += AxisDomainValueHolder_ChangedEvent;
        }

        public override object CursorLayout
        {
            get
            {
                // The saved position means different things depending on the lock flag: the locked
                // screen position when locked, otherwise the data position.
                return new HorizontalCursorLayout()
                {
                    color = Color.ToArgb(),
                    lineWidth = LineWidth,
                    name = CursorName,
                    shape = ShapeType,
                    isLockedOnScreen = IsLockedOnScreen,
                    position = IsLockedOnScreen ? LockedScreenPos : GetPosition(),
                    NumberFormat = NumberFormat,
                    NumberOfDigits = NumberOfDigits,
                    ShowUnit = ShowUnit,
                    font = new FontDescription(Font.FontFamily.Name, Font.SizeInPoints, Font.Style),
                    MeasureIndicatorEnabled = MeasureIndicatorEnabled
                };
            }
            set
            {
                if (value is HorizontalCursorLayout)
                {
                    HorizontalCursorLayout l = (HorizontalCursorLayout)value;
                    color = Color.FromArgb(l.color);
                    lineWidth = l.lineWidth;
                    CursorName = l.name;
                    shapeType = l.shape;
                    // The lock flag is set before the position so that the branch below knows
                    // whether the stored number is a screen position or a data position.
                    IsLockedOnScreen = l.isLockedOnScreen;

                    if (l.isLockedOnScreen)
                    {
                        LockedScreenPos = l.position;
                        SetScreenLockPosition();
                    }
                    else
                    {
                        SetPosition(l.position);
                    }

                    NumberFormat = l.NumberFormat;
                    NumberOfDigits = l.NumberOfDigits;
                    ShowUnit = l.ShowUnit;
                    // Layouts whose font description is empty fall back to Arial Narrow 12, while
                    // the constructor default is size 10.
                    Font = l.font.IsEmpty ? new Font("Arial Narrow", 12f) : l.font.CreateFont();
                    MeasureIndicatorEnabled = l.MeasureIndicatorEnabled;
                }
            }
        }

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            PointF[] pts = GetCursorScreenPoints();

            // No points means the cell bounds are not set yet, so nothing can be hit.
            if (pts.Length == 0)
            {
                yield break;
            }

            double dist = AuxMath.DistancePointToLine(pts[0], pts[1], new PointF(ctx.X, ctx.Y));
            // A hit is reported only within 2 units of the line, and the distance goes with it so
            // that nearer items can be preferred.
            if (dist < 2)
            {
                yield return new PointTestResult(this, dist, 1);
            }
        }

        public override System.Windows.Forms.Cursor GetCursor()
        {
            return Cursors.SizeNS;
        }

        /// <summary>
        /// Returns the left and right ends of the line at the current screen Y, clipped to the cell
        /// width. Returns an empty array while CellBounds is empty; callers check for this before
        /// indexing.
        /// </summary>
        protected PointF[] GetCursorScreenPoints()
        {
            RectangleF rect = this.CellBounds;

            if (CellBounds == RectangleF.Empty)
            {
                return new PointF[0];
            }

            float y = (float)ScreenPos();

            return new PointF[] 
            {
                new PointF(CellBounds.Left, y),
                new PointF(CellBounds.Right, y)
            };
        }

        /// <summary>
        /// On screen, the colour is adjusted to contrast with the plot. For printing, the given
        /// colour is used unchanged. The caller owns and must dispose of the returned brush.
        /// </summary>
        protected virtual Brush CreateLabelTextBrush(Color color, bool isPrinter)
        {
            if (!isPrinter)
            {
                color = TransASPlotBase.MakeContrast(this, color);
            }

            return new SolidBrush(color);
        }

        public TpcWaveformBase Waveform
        {
            get { return _waveform; }
            set
            {
                _waveform = value;
                // Changing the waveform can change the unit shown in the readout, so a redraw is
                // requested.
                NeedsRedraw();
            }
        }

        public string Unit
        {
            // Null when there is no waveform or it has no data source. The readout then shows the
            // number alone.
            get { return _waveform == null || _waveform.DataSource == null ?
                null : Solrilor.DataSources.WaveformDataSource.GetPhysicalUnit(_waveform.DataSource); }
        }

        protected override void OnDraw(DrawingContext c)
        {
            GraphicsState gs = c.graphics.Save();

            PointF[] pts = GetCursorScreenPoints();

            if (pts.Length == 0)
            {
                return;
            }

            // The original pixel width is kept here and written back at the end, because lineWidth
            // is overwritten with a millimetre value for this draw.
            float lw = lineWidth;

            if (c.IsPrinter)
            {
                lineWidth = lineWidth / _ScreenDPI * 25.4f;
            }
            else
            {
                lineWidth = GraphicsHelper.PixeltoMM(c.graphics, lineWidth);   
            }

            StringFormat stringFormat = GraphicsHelper.GetStringFormat();

            Color color = this.Color;

            if (c.IsPrinter)
            {
                // A white cursor would not show on paper, so it prints black.
                if (this.Color.CompareArgb(Color.White))
                    color = Color.Black;
            }

            using (Pen pen = GraphicsHelper.CreatePen(color, lineWidth, ShapeType))
            using (Brush txtbrush = new SolidBrush(Color.Black))
            {
                SizeF mainSize = GraphicsHelper.MeasureDisplayString(c.graphics, CursorName, Font);
                // Example: if NumberToString gives "1.50" and Unit is "V" with ShowUnit on, the
                // readout text becomes "1.50 V". Without a unit, or with ShowUnit off, it stays
                // "1.50".
                string s = StringUtils.NumberToString(this.Position, NumberFormat, NumberOfDigits);

                SizeF unitSize = SizeF.Empty;
                if (MeasureIndicatorEnabled)
                {
                    s = !string.IsNullOrEmpty(Unit) && ShowUnit ? s + " " + Unit : s;
                    unitSize = GraphicsHelper.MeasureDisplayString(c.graphics, s, Font);
                }
                float width = lineWidth;
                // The name label starts one line width to the right of the line's left end and
                // sits just above the line. Its X is then fitted against CellBounds.
                RectangleF labelRect = new RectangleF(pts[0].X + width, pts[0].Y - mainSize.Height, mainSize.Width, mainSize.Height);
                labelRect = GraphicsHelper.WrapContentAround(CellBounds, labelRect, pts[0], GraphicsHelper.WrapContent.WrapXOnly);
                RectangleF lr = new RectangleF(pts[0].X + width / 2, pts[0].Y - mainSize.Height - width / 2, mainSize.Width + width, mainSize.Height + width / 2);
                lr = GraphicsHelper.WrapContentAround(CellBounds, lr, pts[0], GraphicsHelper.WrapContent.WrapXOnly);

                c.graphics.DrawLine(pen, pts[0], pts[1]);
                using (Brush brush = new SolidBrush(color))
                    c.graphics.DrawText(CursorName, Font, brush, labelRect.X, labelRect.Y, stringFormat);

                if (MeasureIndicatorEnabled)
                {
                    // The readout box is right-aligned one line width inside the cell's right edge
                    // and sits above the line. It is sized to the measured readout text.
                    RectangleF cRect = new RectangleF(CellBounds.Right - width - unitSize.Width, pts[0].Y - unitSize.Height, unitSize.Width, unitSize.Height);
                    cRect = GraphicsHelper.WrapContentAround(CellBounds, cRect, pts[0], GraphicsHelper.WrapContent.WrapXOnly);
                    // The outline rectangle is half a line width larger on the left and top than
                    // the filled box, so its border frames the text area.
                    RectangleF unitLabelRect = new RectangleF(CellBounds.Right - width - width / 2 - unitSize.Width, pts[0].Y - unitSize.Height - width / 2,
                        unitSize.Width + width, unitSize.Height + width / 2);
                    unitLabelRect = GraphicsHelper.WrapContentAround(CellBounds, unitLabelRect, pts[0], GraphicsHelper.WrapContent.WrapXOnly);
                    // The box is filled with the background colour so that the line and curves do
                    // not show through the readout.
                    using (var brush = new SolidBrush(BackgroundColor))
                        c.graphics.FillRectangle(brush, cRect);
                    using (Pen tPen = GraphicsHelper.CreatePen(color, lineWidth, DashStyle.Solid))
                        c.graphics.DrawRectangle(tPen, unitLabelRect.X, unitLabelRect.Y, unitLabelRect.Width, unitLabelRect.Height);
                    c.graphics.DrawText(s, Font, GetTxtBrush(c),
                        cRect.X + 2f * GraphicsHelper.RoundMMPerPixel(c.graphics, lineWidth),
                        cRect.Y,
                        stringFormat);
                }
            }
            lineWidth = lw;

            c.graphics.Restore(gs);
        }
    }
}
