/*
 * Draws the plot area of a Cartesian chart from one X axis, one Y axis and a set of related Y
 * axes. InitializeAttributes supplies the default styles, and the property setters change them and
 * request a redraw. OnDraw paints the area in fixed layers: background, grid, zero lines, tick
 * marks, then border. Each layer reads the axes' graduation lines, maps their values to screen
 * coordinates through the axis scaling, and picks a pen whose style comes from index n of the
 * style arrays for a line of level n. Pens and brushes are created and disposed within a single
 * draw.
 */
using Solrilor.Graph.Layout;
using Solrilor.Graph.Scales;
using Solrilor.Interfaces;
using Solrilor.Interfaces.Gdi;
using Solrilor.Utils;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Levels in the style arrays start at 0. A level past an array's end does not throw; the
    /// Create methods and GetMarkLength fall back to a fixed value instead.
    /// </summary>
    public class CartesianGrid : DrawingElement
    {
        /// <summary>
        /// Unlike the other flags, this one is set by a field initializer rather than
        /// InitializeAttributes. It only controls horizontal grid lines; tick marks on the Y axis
        /// are drawn either way.
        /// </summary>
        private bool _showHLines = true;

        /// <summary>
        /// The axes are kept by reference and read on every draw, so later changes to their scaling
        /// or graduation appear on the next OnDraw. relatedYAxises supplies the axes whose zero
        /// lines are drawn; if it is null, the zero-line step throws inside its try block and is
        /// skipped.
        /// </summary>
        public CartesianGrid(CartesianAxis xAxis, CartesianAxis yAxis, CartesianAxis[] relatedYAxises)
        {
            this.xAxis = xAxis;
            this.yAxis = yAxis;
            _relatedYAxises = relatedYAxises;
        }

        public CartesianAxis XAxis
        {
            get { return xAxis; }
        }

        public CartesianAxis YAxis
        {
            get { return yAxis; }
        }

        public CartesianAxis[] YAxes
        {
            get { return _relatedYAxises; }
        }

        public bool FillBackground
        {
            get { return _fillBackground; }
            set
            {
                if (_fillBackground != value)
                {
                    _fillBackground = value;
                    NeedsRedraw();
                }
            }
        }

        public override Color BackgroundColor
        {
            get { return _backgroundColor; }
            set
            {
                if (_backgroundColor != value)
                {
                    _backgroundColor = value;
                    NeedsRedraw();
                }
            }
        }

        public bool ShowBorder
        {
            get { return _showBorder; }
            set
            {
                if (_showBorder != value)
                {
                    _showBorder = value;
                    NeedsRedraw();
                }
            }
        }

        public Color BorderColor
        {
            get { return _borderColor; }
            set
            {
                if (_borderColor != value)
                {
                    _borderColor = value;
                    NeedsRedraw();
                }
            }
        }

        public float BorderWidth
        {
            get { return _borderWidth; }
            set
            {
                if (_borderWidth != value)
                {
                    _borderWidth = value;
                    NeedsRedraw();
                }
            }
        }

        public bool ShowMarks
        {
            get { return _showMarks; }
            set
            {
                if (_showMarks != value)
                {
                    _showMarks = value;
                    NeedsRedraw();
                }
            }
        }

        /// <summary>
        /// Tick marks are drawn for levels 0 through this value, so the default 1 draws levels 0
        /// and 1. A negative value draws no marks at all.
        /// </summary>
        public int MarkMaxLevel
        {
            get { return _markMaxLevel; }
            set
            {
                if (_markMaxLevel != value)
                {
                    _markMaxLevel = value;
                    NeedsRedraw();
                }
            }
        }

        /// <summary>
        /// The array setters call NeedsRedraw even when the same array is assigned again. Editing
        /// an element of the returned array in place does not request a redraw.
        /// </summary>
        public Color[] MarkColors
        {
            get { return markColors; }
            set
            {
                markColors = value;
                NeedsRedraw();
            }
        }

        public float[] MarkWidths
        {
            get { return markWidths; }
            set
            {
                markWidths = value;
                NeedsRedraw();
            }
        }

        public float[] MarkLengths
        {
            get { return _markLengths; }
            set
            {
                _markLengths = value;
                NeedsRedraw();
            }
        }

        public bool ShowGrid
        {
            get { return _showGrid; }
            set
            {
                if (_showGrid != value)
                {
                    _showGrid = value;
                    NeedsRedraw();
                }
            }
        }

        /// <summary>
        /// Grid lines are drawn from this level down to 0, so deeper levels are painted first and
        /// level 0 ends up on top where lines coincide.
        /// </summary>
        public int GridMaxLevel
        {
            get { return _gridMaxLevel; }
            set
            {
                if (_gridMaxLevel != value)
                {
                    _gridMaxLevel = value;
                    NeedsRedraw();
                }
            }
        }

        public Color[] GridColors
        {
            get { return gridColors; }
            set
            {
                gridColors = value;
                NeedsRedraw();
            }
        }

        public float[] GridWidths
        {
            get { return gridWidths; }
            set
            {
                gridWidths = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// There is one entry per level. A null entry gives a solid line; any other array is handed
        /// to AuxPaint.SetPenDashPattern.
        /// </summary>
        public float[][] GridDashPatterns
        {
            get { return gridDashPatterns; }
            set
            {
                gridDashPatterns = value;
                NeedsRedraw();
            }
        }

        public bool ShowHLines
        {
            get { return _showHLines; }
            set { _showHLines = value; }
        }

        /// <summary>
        /// The defaults style four levels (0 to 3) for both marks and grid, with grid levels 2 and
        /// 3 dashed. With the grid off and MarkMaxLevel at 1, the default look is a thin black
        /// border with ticks of length 3.1 and 1.5.
        /// </summary>
        protected override void InitializeAttributes()
        {
            base.InitializeAttributes();
            _fillBackground = false;
            _backgroundColor = Color.White;
            _showBorder = true;
            _borderWidth = 0.25f;
            _borderColor = Color.Black;

            _showMarks = true;
            _markMaxLevel = 1;
            markColors = new Color[] { Color.Black, Color.Black, Color.Black, Color.Black };
            markWidths = new float[] { 0.25f, 0.25f, 0.25f, 0.05f };
            _markLengths = new float[] { 3.1f, 1.5f, 1.0f, 0.6f };

            _showGrid = false;
            _gridMaxLevel = 1;
            gridColors = new Color[] { Color.DimGray, Color.Gray, Color.LightGray, Color.LightGray };
            gridWidths = new float[] { 0.25f, 0.25f, 0.25f, 0.05f };
            gridDashPatterns = new float[][] { null, null, new float[] { 2, 1 }, new float[] { 1, 2 } };
        }

        protected virtual Brush CreateBackgroundBrush(bool printer)
        {
            return new SolidBrush(BackgroundColor);
        }

        protected virtual Pen CreateBorderPen()
        {
            return new Pen(_borderColor, _borderWidth);
        }

        /// <summary>
        /// A white BackgroundColor forces black marks whatever markColors holds, so coloured marks
        /// only appear on a non-white background. Example: level 5 with the default four-entry
        /// arrays gives black at width 0.25.
        /// </summary>
        protected virtual Pen CreateMarkPen(int level, bool printer)
        {
            Color color = (level >= markColors.Length) ? Color.Black : markColors[level];
            float width = (level >= markWidths.Length) ? 0.25f : markWidths[level];
            if (this.BackgroundColor == Color.White)
            {
                color = Color.Black;
            }

            return new Pen(color, width);
        }

        /// <summary>
        /// With the defaults, level 0 gives 3.1 and any level from 4 upward gives 0.5.
        /// </summary>
        protected virtual float GetMarkLength(int level)
        {
            if (level < _markLengths.Length)
                return _markLengths[level];
            else
                return 0.5f;
        }

        /// <summary>
        /// A level past an array's end gives LightGray, width 0.25 and a solid line. Each array is
        /// checked on its own, so arrays of different lengths mix real and fallback values.
        /// </summary>
        protected virtual Pen CreateGridPen(int level, bool printer)
        {
            Color color = (level >= gridColors.Length) ? Color.LightGray : gridColors[level];
            float width = (level >= gridWidths.Length) ? 0.25f : gridWidths[level];
            float[] pattern = (level >= gridDashPatterns.Length) ? null : gridDashPatterns[level];

            Pen pen = new Pen(color, width);
            if (pattern != null)
                AuxPaint.SetPenDashPattern(pen, printer, pattern);

            return pen;
        }

        protected override void OnDraw(DrawingContext c)
        {
            bool printer = c.IsPrinter;
            RectangleF grc = InnerBounds;
            RectangleF arc = InnerBounds;

            // The clip is half a unit larger than InnerBounds on each side. Lines drawn exactly on
            // the edges, such as the border, therefore keep the part of their stroke that falls
            // outside InnerBounds.
            arc.Inflate(0.5f, 0.5f);

            c.graphics.SetClip(arc);


            if (_fillBackground)
                using (Brush brush = CreateBackgroundBrush(printer))
                {
                    // A derived CreateBackgroundBrush may return null to skip the fill.
                    if (brush != null)
                        c.graphics.FillRectangle(brush, grc.Left, grc.Top, grc.Width, grc.Height);
                }

            if (_showGrid)
                for (int level = _gridMaxLevel; level >= 0; level--)
                {
                    using (Pen pen = CreateGridPen(level, printer))
                    {
                        if (xAxis.Graduation != null)
                        {
                            ScaleGraduation graduation = xAxis.Graduation;
                            // Each level pass walks the whole graduation and keeps only the lines
                            // of the current level, so the cost grows with the number of levels
                            // times the number of lines.
                            foreach (GraduationLine line in graduation)
                                if (line.Level == level)
                                {
                                    float x = (float)xAxis.AxisScaling.ToScreen(line.Value);
                                    // Values the scaling cannot map to a finite coordinate are
                                    // skipped rather than passed to DrawLine.
                                    if (AuxMath.IsFinite(x))
                                        c.graphics.DrawLine(pen, x, grc.Top, x, grc.Bottom);
                                }
                        }

                        if (_showHLines && yAxis.Graduation != null)
                        {
                            ScaleGraduation graduation = yAxis.Graduation;
                            foreach (GraduationLine line in graduation)
                                if (line.Level == level)
                                {
                                    float y = (float)yAxis.AxisScaling.ToScreen(line.Value);
                                    if (AuxMath.IsFinite(y))
                                        c.graphics.DrawLine(pen, grc.Left, y, grc.Right, y);
                                }
                        }
                    }
                }


            // Any exception while drawing zero lines is caught and ignored. A failing related axis
            // stops the remaining zero lines, but the marks and border that follow are still
            // drawn.
            try
            {
                // Zero lines reuse the level-0 mark pen, so they take its colour and width, which
                // is black on a white background.
                using (Pen zeroPen = CreateMarkPen(0, printer))
                {
                    foreach (CartesianAxis rya in _relatedYAxises)
                    {
                        if (rya.IsInvisible() || !rya.ShowZeroLine)
                            continue;

                        // This is the screen position of value 0 on each visible related axis that
                        // has ShowZeroLine set.
                        float zy = (float)rya.AxisScaling.ToScreen(0);
                        if (AuxMath.IsFinite(zy))
                            c.graphics.DrawLine(zeroPen, grc.Left, zy, grc.Right, zy);
                    }                    
                }
            }
            catch (Exception) { }

            if (_showMarks)
                for (int level = 0; level <= _markMaxLevel; level++)
                {
                    // Ticks point inward from both opposite edges. Example: with the defaults, a
                    // level-0 X line at x gets segments from Top to Top+3.1 and from Bottom-3.1 to
                    // Bottom; Y lines get matching segments at the left and right edges.
                    float len = GetMarkLength(level);
                    using (Pen pen = CreateMarkPen(level, printer))
                    {
                        if (xAxis.Graduation != null)
                        {
                            ScaleGraduation graduation = xAxis.Graduation;
                            foreach (GraduationLine line in graduation)
                                if (line.Level == level)
                                {
                                    float x = (float)xAxis.AxisScaling.ToScreen(line.Value);
                                    if (AuxMath.IsFinite(x))
                                    {
                                        c.graphics.DrawLine(pen, x, grc.Top, x, grc.Top + len);
                                        c.graphics.DrawLine(pen, x, grc.Bottom - len, x, grc.Bottom);
                                    }
                                }
                        }

                        if (yAxis.Graduation != null)
                        {
                            ScaleGraduation graduation = yAxis.Graduation;
                            foreach (GraduationLine line in graduation)
                                if (line.Level == level)
                                {
                                    float y = (float)yAxis.AxisScaling.ToScreen(line.Value);
                                    if (AuxMath.IsFinite(y))
                                    {
                                        c.graphics.DrawLine(pen, grc.Left, y, grc.Left + len, y);
                                        c.graphics.DrawLine(pen, grc.Right - len, y, grc.Right, y);
                                    }
                                }
                        }
                    }
                }

            // The border is drawn last, directly on InnerBounds, so its stroke is centred on the
            // edge and lies over the grid and the marks.
            if (ShowBorder)
                using (Pen pen = CreateBorderPen())
                {
                    float width = pen.Width;
                    RectangleF brc = grc;
                    c.graphics.DrawRectangle(pen, grc.Left, grc.Top, grc.Width, grc.Height);
                }
        }

        private CartesianAxis xAxis;
        private CartesianAxis yAxis;
        private CartesianAxis[] _relatedYAxises;

        private bool _fillBackground;
        private bool _showBorder;
        private Color _borderColor;
        private float _borderWidth;

        private bool _showMarks;
        private int _markMaxLevel;
        /// <summary>
        /// These are protected so derived classes can set them directly, and they are indexed by
        /// graduation level.
        /// </summary>
        protected Color[] markColors;
        protected float[] markWidths;
        private float[] _markLengths;

        private bool _showGrid;
        private int _gridMaxLevel;
        protected Color[] gridColors;
        protected float[] gridWidths;
        protected float[][] gridDashPatterns;
    }
}
