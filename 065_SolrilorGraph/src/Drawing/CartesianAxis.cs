/*
 * Draws one side axis of a plot and lets the user change its visible range with the mouse. Before
 * drawing, OnPrepareDrawing rebuilds the graduation (tick values, levels and texts) from the
 * number interpreter whenever the scaling's domain has changed or something has cleared it. OnDraw
 * then projects each graduation value onto the axis segment through MarkPlacement and draws marks,
 * texts, the axis line and a label; on vertical sides the label is either a rotated custom label
 * or wrapped, boxed channel names. MouseDown copies the mapping into originalScale and records the
 * press point and a drag state, MouseMove stretches or shifts that copy and writes the result into
 * the axis scaling, and MouseUp ends the drag; wheel events act on the current mapping instead.
 * When the application version type is Store, axis locking and channel names always read as off.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Solrilor.Graph.Mappings;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Scales;
using Solrilor.Graph.Scales.NumberInterpretations;
using Solrilor.Utils;

namespace Solrilor.Graph.Drawing
{
    public class CartesianAxis : DrawingElement
    {
        /// <summary>
        /// Zoom cursors shared by every axis. The static constructor loads them once, and MouseMove
        /// picks them while the pointer is over the zoom region of a horizontal or vertical axis.
        /// </summary>
        protected static Cursor zoomCursorH;
        protected static Cursor zoomCursorV;

        public event EventHandler EnableZoomingChanged;
        /// <summary>
        /// The delegate is copied to a local before the null test, so a handler removed between the
        /// test and the call cannot leave a null to invoke.
        /// </summary>
        protected void RaiseEnableZoomingChangedEvent()
        {
            EventHandler e = EnableZoomingChanged;
            if (e != null)
            {
                e(this, EventArgs.Empty);
            }
        }

        public event System.EventHandler AxisStateChanged;
        /// <summary>
        /// Uses the same local-copy pattern as RaiseEnableZoomingChangedEvent.
        /// </summary>
        protected void RaiseAxisStateChangedEvent()
        {
            EventHandler e = AxisStateChanged;
            if (e != null)
            {
                e(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Sets which side of the plot the axis sits on. It picks the edge of InnerBounds that
        /// carries the axis line in GetScaleEndPoints, the way marks point in CalculateMarks, and
        /// the label layout in DrawAxisLabel; Left and Right make the axis vertical.
        /// </summary>
        public enum ScaleSide
        {
            Right,
            Top,
            Left,
            Bottom,
        }
        protected ScaleSide side;
        /// <summary>
        /// GetCursor returns this cursor; MouseMove updates it only while no drag is running.
        /// </summary>
        protected Cursor currentCursor = Cursors.Default;

        /// <summary>
        /// Supplies the domain, the mapping between values and screen positions, and the screen
        /// range. Mouse drags, wheel changes and SetDomain write the new domain back into it.
        /// </summary>
        protected CartesianAxisScaling axisScaling;
        /// <summary>
        /// Picks major and minor divisions and formats numbers. Replacing it through the property
        /// clears the graduation.
        /// </summary>
        protected AbstractNumberInterpreter numberInterpreter = new NumberInterpreter();
        protected bool LockAxes;
        /// <summary>
        /// Copy of the mapping taken at MouseDown. Drags stretch or shift this copy, so each
        /// MouseMove result depends only on the distance from the press point and does not build on
        /// the previous move.
        /// </summary>
        protected IntervalBijection originalScale;
        /// <summary>
        /// Press position used as the drag reference; for vertical zooming it may be snapped to an
        /// end of the axis.
        /// </summary>
        protected PointF mouseOrigin;
        /// <summary>
        /// This axis's own drag state, set by MouseDown and MouseMove and cleared by MouseUp. It is
        /// separate from the mouseState argument passed into the mouse handlers.
        /// </summary>
        protected MouseState CurrentMouseState;
        private bool _IsAxisLocked;

        private bool _enableZooming = true;
        /// <summary>
        /// The setter always redraws and raises EnableZoomingChanged, even when the value is
        /// unchanged. Turning it off blocks drag zooming in MouseDown and MouseMove and wheel
        /// zooming in MouseWheel, while shifting stays available.
        /// </summary>
        public bool EnableZooming
        {
            get { return _enableZooming; }
            set
            {
                _enableZooming = value;
                NeedsRedraw();
                RaiseEnableZoomingChangedEvent();
            }
        }

        private DrawingElement _ParentElement;
        public DrawingElement ParentElement
        {
            get
            {
                return _ParentElement;
            }
        }

        /// <summary>
        /// Subscribes to the application-wide version singleton, which keeps a reference to this
        /// axis through that handler until Dispose removes it. ZOrder 60 sets this element's
        /// drawing order among the other elements.
        /// </summary>
        public CartesianAxis(ScaleSide side, CartesianAxisScaling axisScaling, DrawingElement parentElement)
        {
            Solrilor.Utils.ApplicationVersion.Instance.ApplicationVersionTypeChanged += Instance_ApplicationVersionTypeChanged;
            this.side = side;
            this.axisScaling = axisScaling;
            _ParentElement = parentElement;
            ZOrder = 60;
        }

        /// <summary>
        /// The handler is removed only on explicit disposal; on the finalizer path no other managed
        /// object is touched.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Solrilor.Utils.ApplicationVersion.Instance.ApplicationVersionTypeChanged -= Instance_ApplicationVersionTypeChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Switching to the Store version type clears the stored lock flag, so it stays off even if
        /// the version type later changes again.
        /// </summary>
        void Instance_ApplicationVersionTypeChanged(object sender, Solrilor.Utils.ApplicationEventArgs e)
        {
            if (e.VersionType == Solrilor.Utils.ApplicationVersionType.Store)
            {
                IsAxisLocked = false;
            }
        }

        /// <summary>
        /// Under the Store version type the getter reports false and the setter stores false,
        /// whatever value is given. When true, MouseMove also follows the zooming or shifting state
        /// passed in by the caller, not only this axis's own drag.
        /// </summary>
        public bool IsAxisLocked
        {
            get
            {
                if (Solrilor.Utils.ApplicationVersion.Instance.VersionType == Solrilor.Utils.ApplicationVersionType.Store)
                {
                    return false;
                }
                return _IsAxisLocked;
            }
            set
            {
                if (Solrilor.Utils.ApplicationVersion.Instance.VersionType == Solrilor.Utils.ApplicationVersionType.Store)
                {
                    value = false;
                }
                _IsAxisLocked = value;
            }
        }

        /// <summary>
        /// While false, MouseWheel negates the wheel delta before zooming, so the default zoom
        /// direction is the opposite of the raw delta sign.
        /// </summary>
        private bool invertedZoom;
        public bool InvertedZoom
        {
            get { return invertedZoom; }
            set { invertedZoom = value; }
        }

        /// <summary>
        /// While false, MouseWheel negates the wheel delta before shifting.
        /// </summary>
        private bool invertedScroll;
        public bool InvertedScroll
        {
            get { return invertedScroll; }
            set { invertedScroll = value; }
        }

        /// <summary>
        /// When true, drawChannelNames reverses the order of names within each wrapped line and
        /// draws with a reversed copy of the border colors.
        /// </summary>
        private bool reversedLabels;
        public bool ReversedLabels
        {
            get { return reversedLabels; }
            set { reversedLabels = value; }
        }

        //-------------------------- Axis Scaling  ------------------------



        public CartesianAxisScaling AxisScaling { get { return axisScaling; } }

        public ScaleSide Side { get { return side; } }

        /// <summary>
        /// Setting a new interpreter clears the graduation, so the next OnPrepareDrawing
        /// recalculates divisions and texts with it.
        /// </summary>
        public AbstractNumberInterpreter NumberInterpreter
        {
            get { return numberInterpreter; }
            set
            {
                numberInterpreter = value;
                graduation = null;
                NeedsRedraw();
            }
        }

        //-------------------------- Drawing Attributes  ------------------------
        protected bool showTexts;
        protected bool showMarks;
        protected int graduationMaxLevel;
        /// <summary>
        /// The mark arrays are indexed by graduation level, with level 0 for the major marks.
        /// CreateMarkPen and GetMarkLength fall back to fixed values for levels past the end of an
        /// array.
        /// </summary>
        protected Color[] markColor;
        protected float[] markWidth;
        protected float[] markLength;
        protected bool showAxis;
        protected Color axisColor;
        protected float axisWidth;

        protected string marksFontFamilyName;
        protected float marksFontEmSize;
        protected FontStyle marksFontStyle;
        protected Color marksTextColor;

        protected string label;
        /// <summary>
        /// Channel names drawn as boxed texts along a vertical axis when EnableChannelNames is
        /// true.
        /// </summary>
        protected IList<string> labels;

        /// <summary>
        /// Sets where CustomLabel sits along a vertical axis. After the rotation in DrawAxisLabel,
        /// Top means the upper end of the axis and Bottom the lower end.
        /// </summary>
        public enum CustomLabelPosition
        {
            Top, Center, Bottom
        }
        private CustomLabelPosition customLabelPosition = CustomLabelPosition.Center;

        protected string labelFontFamilyName;
        protected float labelFontEmSize;
        protected FontStyle labelFontStyle;
        protected Color labelTextColor;
        /// <summary>
        /// Border colors for the channel boxes, matched to Labels by a running index. A name
        /// without a color at its index gets no box and no text.
        /// </summary>
        protected List<Color> labelTextColors;

        protected ContentAlignment labelAlignment;
        protected bool showZeroLine;
        /// <summary>
        /// Text drawn along a vertical axis instead of channel names when EnableChannelNames is
        /// false.
        /// </summary>
        protected string customLabel;

        //-------------------------- State  ------------------------
        protected ScaleGraduation graduation;
        /// <summary>
        /// Domain seen at the last OnPrepareDrawing; any difference from the current domain forces
        /// a new graduation.
        /// </summary>
        protected Misc.Interval<double> lastDomain = new Misc.Interval<double>(0, 0);

        //-------------------------- Initialization  ------------------------
        protected override void InitializeAttributes()
        {
            // Sets up four mark levels whose lengths shrink from 3.1 to 0.6; only levels up to
            // GraduationMaxLevel are drawn. Marks and the axis line start hidden, and mark texts
            // start shown.
            base.InitializeAttributes();
            showTexts = true;
            showMarks = false;
            graduationMaxLevel = 1;
            markColor = new Color[] { Color.Black, Color.Black, Color.Black, Color.Black };
            markWidth = new float[] { 0.25f, 0.25f, 0.25f, 0.05f };
            markLength = new float[] { 3.1f, 1.5f, 1.0f, 0.6f };
            showAxis = false;
            axisColor = Color.Black;
            axisWidth = 0.25f;

            marksFontFamilyName = "Arial Narrow";
            marksFontEmSize = 10;
            marksFontStyle = FontStyle.Regular;
            marksTextColor = Color.Black;

            labelFontFamilyName = "Arial";
            labelFontEmSize = 10;
            labelFontStyle = FontStyle.Regular;
            labelTextColor = Color.Black;
            labelAlignment = ContentAlignment.MiddleCenter;

            showZeroLine = false;

            SetPadding(0.0f);

            // SetAllColors overrides the individual colors set above: white on a pure black
            // background, black otherwise.
            if (this.BackgroundColor == Color.Black)
            {
                SetAllColors(Color.White);
            }
            else
            {
                SetAllColors(Color.Black);
            }
        }

        /// <summary>
        /// Sets the axis, every mark level, the mark texts and the label text to one color. It
        /// redraws only when at least one of them actually changed, and leaves ChannelNamesColor
        /// and LabelTextColors as they are.
        /// </summary>
        public void SetAllColors(Color color)
        {
            bool changes = false;
            if (axisColor != color)
                changes = true;
            axisColor = color;
            for (int i = 0; i < markColor.Length; ++i)
            {
                if (markColor[i] != color)
                    changes = true;
                markColor[i] = color;
            }
            if (marksTextColor != color)
                changes = true;
            marksTextColor = color;
            if (labelTextColor != color)
                changes = true;
            labelTextColor = color;
            if (changes)
                NeedsRedraw();
        }

        //-------------------------- Properties  ------------------------
        public bool ShowTexts
        {
            get { return showTexts; }
            set
            {
                if (showTexts == value)
                    return;
                showTexts = value;
                NeedsRedraw();
            }
        }

        public bool ShowMarks
        {
            get { return showMarks; }
            set
            {
                if (showMarks == value)
                    return;
                showMarks = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Clears the graduation through OnResetDrawing, because the number of minor levels is
        /// built into the graduation and must be recalculated. DrawScaleMarks also draws levels 0
        /// through this value.
        /// </summary>
        public int GraduationMaxLevel
        {
            get { return graduationMaxLevel; }
            set
            {
                if (graduationMaxLevel == value)
                    return;
                graduationMaxLevel = value;
                OnResetDrawing();
                NeedsRedraw();
            }
        }

        /// <summary>
        /// The drawing colors for the tics. 
        /// It should be an array of <see cref="Color"/>s,
        /// where the <c>i</c><sup>th</sup> item represents the
        /// <c>i</c><sup>th</sup> marks drawn
        /// </summary>
        public Color[] MarkColor
        {
            // The setter redraws, but writing into the returned array in place does not; assign a
            // new array to make a change visible.
            get { return markColor; }
            set
            {
                markColor = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// The drawing width for the tics. 
        /// It should be an array of <see cref="float"/>s,
        /// where the <c>i</c><sup>th</sup> item represents the
        /// <c>i</c><sup>th</sup> mark drawn
        /// </summary>
        public float[] MarkWidth
        {
            get { return markWidth; }
            set
            {
                markWidth = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Unlike MarkWidth and MarkColor, this setter also runs OnResetDrawing, which clears the
        /// graduation. The major mark length also adds to the axis thickness in ContentSize.
        /// </summary>
        public float[] MarkLength
        {
            get { return markLength; }
            set
            {
                markLength = value;
                OnResetDrawing();
                NeedsRedraw();
            }
        }

        public bool ShowAxis
        {
            get { return showAxis; }
            set
            {
                if (showAxis == value)
                    return;
                showAxis = value;
                NeedsRedraw();
            }
        }

        public Color AxisColor
        {
            get { return axisColor; }
            set
            {
                if (axisColor == value)
                    return;
                axisColor = value;
                NeedsRedraw();
            }
        }

        public float AxisWidth
        {
            get { return axisWidth; }
            set
            {
                if (axisWidth == value)
                    return;
                axisWidth = value;
                NeedsRedraw();
            }
        }

        public string MarksFontFamilyName
        {
            get { return marksFontFamilyName; }
            set
            {
                if (marksFontFamilyName == value)
                    return;
                marksFontFamilyName = value;
                NeedsRedraw();
            }
        }

        public float MarksFontEmSize
        {
            get { return marksFontEmSize; }
            set
            {
                if (marksFontEmSize == value)
                    return;
                marksFontEmSize = value;
                NeedsRedraw();
            }
        }

        public FontStyle MarksFontStyle
        {
            get { return marksFontStyle; }
            set
            {
                if (marksFontStyle == value)
                    return;
                marksFontStyle = value;
                NeedsRedraw();
            }
        }

        public Color MarksTextColor
        {
            get { return marksTextColor; }
            set
            {
                if (marksTextColor == value)
                    return;
                marksTextColor = value;
                NeedsRedraw();
            }
        }

        public string CustomLabel
        {
            get { return this.customLabel; }
            set
            {
                if (this.customLabel == value)
                    return;
                this.customLabel = value;
                NeedsRedraw();
            }
        }

        public CustomLabelPosition LabelPosition
        {
            get { return customLabelPosition; }
            set
            {
                if (customLabelPosition == value)
                    return;
                customLabelPosition = value;
                NeedsRedraw();
            }
        }

        public virtual string Label
        {
            get { return label; }
            set
            {
                if (label == value)
                    return;
                label = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// The check compares list references, so editing the same list does not trigger a redraw,
        /// and assigning the same list again returns early too.
        /// </summary>
        public IList<string> Labels
        {
            get { return labels; }
            set
            {
                if (labels==value)
                    return;
                labels = value;
                NeedsRedraw();
            }
        }

        public string LabelFontFamilyName
        {
            get { return labelFontFamilyName; }
            set
            {
                if (labelFontFamilyName == value)
                    return;
                labelFontFamilyName = value;
                NeedsRedraw();
            }
        }

        public float LabelFontEmSize
        {
            get { return labelFontEmSize; }
            set
            {
                if (labelFontEmSize == value)
                    return;
                labelFontEmSize = value;
                NeedsRedraw();
            }
        }

        public FontStyle LabelFontStyle
        {
            get { return labelFontStyle; }
            set
            {
                if (labelFontStyle == value)
                    return;
                labelFontStyle = value;
                NeedsRedraw();
            }
        }

        public Color LabelTextColor
        {
            get { return labelTextColor; }
            set
            {
                if (labelTextColor == value)
                    return;
                labelTextColor = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// As with Labels, only a different list reference triggers a redraw.
        /// </summary>
        public List<Color> LabelTextColors
        {
            get { return labelTextColors; }
            set
            {
                if (labelTextColors == value)
                    return;
                labelTextColors = value;
                NeedsRedraw();
            }
        }

        public ContentAlignment LabelAlignment
        {
            get { return labelAlignment; }
            set
            {
                if (labelAlignment == value)
                    return;
                labelAlignment = value;
                NeedsRedraw();
            }
        }

        public bool ShowZeroLine
        {
            get { return showZeroLine; }
            set
            {
                if (showZeroLine == value)
                    return;
                showZeroLine = value;
                NeedsRedraw();
            }
        }

        //-------------------------- Drawing Primitives  ------------------------
        protected virtual Pen CreateMarkPen(int level)
        {
            // Levels beyond the color array get a black pen of width 0.25. The width is read from
            // MarkWidth under the same bound, so the width array needs at least as many entries as
            // the color array.
            Color color = level < markColor.Length ? markColor[level] : Color.Black;
            float width = level < markColor.Length ? MarkWidth[level] : 0.25f;
            return new Pen(color, width);
        }

        protected virtual Pen CreateAxisPen()
        {
            return new Pen(AxisColor, AxisWidth);
        }

        protected virtual Font CreateMarkFont()
        {
            return new Font(MarksFontFamilyName, MarksFontEmSize, MarksFontStyle);
        }

        protected virtual Brush CreateMarkTextBrush()
        {
            return new SolidBrush(marksTextColor);
        }

        protected virtual Font CreateLabelFont()
        {
            return new Font(LabelFontFamilyName, LabelFontEmSize, LabelFontStyle);
        }

        protected virtual Brush CreateLabelTextBrush()
        {
            return new SolidBrush(LabelTextColor);
        }

        /// <summary>
        /// Levels beyond the array get length 0.5; a length of 0 makes DrawScaleMarks skip that
        /// level.
        /// </summary>
        protected virtual float GetMarkLength(int i)
        {
            return i < MarkLength.Length ? MarkLength[i] : 0.5f;
        }

        //-------------------------- Utilities  ------------------------
        public bool IsVertical { get { return side == ScaleSide.Left || Side == ScaleSide.Right; } }

        /// <summary>
        /// Pairs a graduation line with the screen point where its value falls on the axis segment.
        /// </summary>
        protected struct MarkInfo
        {
            public GraduationLine Line;
            public PointF Position;

            public MarkInfo(GraduationLine line, PointF position)
            {
                Line = line;
                Position = position;
            }
        }

        /// <summary>
        /// Projects values onto the straight segment between two end points. Each value is mapped
        /// through MapBToA into DomainA, multiplied by factor (segment length per DomainA unit),
        /// shifted by offset, and used as a distance along the unit tangent from endPoint1.
        /// </summary>
        protected class MarkPlacement
        {
            private double factor;
            private double offset;
            private PointF start;
            private PointF tangent;
            private IntervalBijection mapping;

            /// <summary>
            /// Example: for end points (0,100) and (0,0), dist is 100 and the tangent is (0,-1).
            /// With DomainA from 0 to 1, factor is 100 and offset is 0, so a value mapping to 0.25
            /// is placed at (0,75). Coincident end points give dist 0 and a NaN tangent.
            /// </summary>
            public MarkPlacement(IntervalBijection mapping, PointF endPoint1, PointF endPoint2)
            {
                this.mapping = mapping;
                double dx = endPoint2.X - endPoint1.X;
                double dy = endPoint2.Y - endPoint1.Y;
                double dist = Math.Sqrt(dx * dx + dy * dy);
                factor = dist / (mapping.DomainA.Last - mapping.DomainA.First);
                offset = -mapping.DomainA.First / factor;
                tangent = new PointF((float)(dx / dist), (float)(dy / dist));
                start = endPoint1;
            }

            /// <summary>
            /// A non-finite result comes back as (NaN, NaN), and CalculateMarks drops such points.
            /// </summary>
            public PointF GetMarkPosition(double value)
            {
                double graphicsValue = mapping.MapBToA(value) * factor + offset;
                if (AuxMath.IsFinite(graphicsValue))
                    return new PointF((float)(start.X + tangent.X * graphicsValue), (float)(start.Y + tangent.Y * graphicsValue));
                else
                    return new PointF(float.NaN, float.NaN);
            }

            /// <summary>
            /// Returns the unit normal of the segment on one side. For a tangent of (1,0),
            /// marksLeft gives (0,-1), pointing up on screen, and otherwise (0,1), pointing down.
            /// </summary>
            public PointF GetMarkDirection(bool marksLeft)
            {
                return marksLeft ? new PointF(tangent.Y, -tangent.X) : new PointF(-tangent.Y, tangent.X);
            }
        }

        public ScaleGraduation Graduation { get { return graduation; } }

        /// <summary>
        /// Any drawing reset also discards the graduation, so the next OnPrepareDrawing rebuilds
        /// it.
        /// </summary>
        protected override void OnResetDrawing()
        {
            base.OnResetDrawing();
            ResetGraduation();
        }

        /// <summary>
        /// Forces the graduation to be recalculated on the next OnPrepareDrawing.
        /// </summary>
        public void ResetGraduation()
        {
            graduation = null;
        }

        /// <summary>
        /// Rebuilds the graduation only when the domain changed since the last pass or something
        /// set it to null, so repeated redraws of an unchanged range reuse the stored one. It
        /// always reports ok.
        /// </summary>
        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            if ((axisScaling.Domain) != lastDomain)
            {
                graduation = null;

            }
            lastDomain = axisScaling.Domain;
            if (graduation == null)
            {
                CalculateGraduation(c);
            }
            ok = true;
        }

        /// <summary>
        /// Chooses the major division and builds the graduation. Vertical axes ask for a spacing of
        /// twice the height of a sample text. Horizontal axes start from the width of a four-digit
        /// number plus one "m" and widen the division until the actual texts stop crowding. The
        /// minor levels then follow from the chosen division and GraduationMaxLevel.
        /// </summary>
        protected virtual void CalculateGraduation(DrawingContext c)
        {
            double division;
            using (Font font = CreateMarkFont())
            {
                if (IsVertical)
                {
                    // Vertical spacing depends only on text height, so one fixed sample is
                    // measured and no retry loop runs.
                    SizeF strSize = c.graphics.MeasureText("0123", font);
                    double height = strSize.Height * 2.0;
                    division = numberInterpreter.GetMajorDivision(axisScaling.Mapping, height);
                }
                else
                {
                    PointF p1, p2;
                    GetScaleEndPoints(out p1, out p2);
                    MarkPlacement p = new MarkPlacement(axisScaling.Mapping, p1, p2);

                    double margin = c.graphics.MeasureText("m", font).Width;
                    double stringSize = c.graphics.MeasureText("1000", font).Width + margin;
                    division = numberInterpreter.GetMajorDivision(axisScaling.Mapping, stringSize);

                    // Each pass graduates with no minor levels and measures the gap between
                    // neighbouring texts centred on their marks. Example: texts of width 20 at
                    // x=10 and width 24 at x=40 leave 40-12-(10+10)=8. If an "m" is 9 wide, the
                    // division is raised to the next greater one and the pass repeats.
                    while (true)
                    {
                        ScaleGraduation candidateGraduation = numberInterpreter.GraduateUniformly(axisScaling.Mapping, division, new int[0]);
                        // With fewer than two texts there is no gap to check, so the current
                        // division is kept.
                        if (candidateGraduation.Count < 2)
                        {
                            break;
                        }

                        float prevW = c.graphics.MeasureText(candidateGraduation[0].Text, font).Width;
                        PointF prevP = p.GetMarkPosition(candidateGraduation[0].Value);

                        float minSep = float.PositiveInfinity;

                        for (int k = 1; k < candidateGraduation.Count; k++)
                        {
                            float currW = c.graphics.MeasureText(candidateGraduation[k].Text, font).Width;
                            PointF currP = p.GetMarkPosition(candidateGraduation[k].Value);
                            float diff = currP.X - currW / 2 - (prevP.X + prevW / 2);
                            if (diff < minSep)
                            {
                                minSep = diff;
                            }

                            // Once any gap falls below the margin, the remaining texts need not be
                            // measured.
                            if (minSep < margin)
                            {
                                break;
                            }

                            prevW = currW;
                            prevP = currP;
                        }

                        if (minSep < margin)
                        {
                            division = numberInterpreter.GetNextGreaterMajorDivision(division);
                            continue;
                        }

                        break;
                    }
                }
            }

            // The final graduation uses the same major division with the minor levels added.
            int[] minorDivisions = numberInterpreter.GetMinorDivisions(division, GraduationMaxLevel);
            graduation = numberInterpreter.GraduateUniformly(axisScaling.Mapping, division, minorDivisions);
        }

        /// <summary>
        /// Returns only the axis thickness and leaves the other dimension as NaN. The thickness
        /// adds the label height when Label is not empty, the size of a five-digit sample across
        /// the axis, a third of its height as the text gap DrawGraduationText uses, and the major
        /// mark length when marks are shown.
        /// </summary>
        protected virtual SizeF ContentSize(DrawingContext c)
        {
            SizeF labelSize;
            using (Font font = CreateLabelFont())
            {
                labelSize = c.graphics.MeasureText(Label, font);
            }

            SizeF markSize;
            using (Font font = CreateMarkFont())
            {
                markSize = c.graphics.MeasureText("10000", font);
            }

            if (IsVertical)
            {
                float w = Label == "" ? 0 : labelSize.Height;
                w += markSize.Width + markSize.Height / 3;
                if (showMarks)
                {
                    w += MarkLength[0];
                }
                return new SizeF(w, float.NaN);
            }
            else
            {
                float h = Label == "" ? 0 : labelSize.Height;
                h += markSize.Height + markSize.Height / 3;
                if (showMarks)
                {
                    h += MarkLength[0];
                }
                return new SizeF(float.NaN, h);
            }
        }

        /// <summary>
        /// Adds padding and margins only across the axis; the length along the axis stays NaN.
        /// </summary>
        public override SizeF PreferredSize(DrawingContext c)
        {
            SizeF contentSize = ContentSize(c);
            if (IsVertical)
            {
                float w = contentSize.Width + paddingLeft + paddingRight + marginLeft + marginRight;
                return new SizeF(w, float.NaN);
            }
            else
            {
                float h = contentSize.Height + paddingTop + paddingBottom + marginTop + marginBottom;
                return new SizeF(float.NaN, h);
            }
        }

        /// <summary>
        /// Marks, texts and the line are drawn inside the clip. DrawAxisLabel resets the clip and
        /// restores the graphics state itself.
        /// </summary>
        protected override void OnDraw(DrawingContext c)
        {
            List<MarkInfo> marks;
            PointF markDirection;
            CalculateMarks(graduation, out markDirection, out marks);

            // The axis line lies exactly on an edge of InnerBounds, so widening the clip by 0.5
            // across the axis keeps the half of the stroke that falls outside the bounds.
            RectangleF clipRect = InnerBounds;
            if (IsVertical)
                clipRect.Inflate(0.5f, 0);
            else
                clipRect.Inflate(0, 0.5f);
            c.graphics.SetClip(clipRect);
            DrawScaleMarks(c, markDirection, marks);
            DrawScaleTexts(c, markDirection, marks);
            DrawAxisLine(c);
            DrawAxisLabel(c);
        }

        /// <summary>
        /// Marks point to the left of the segment's direction for Left and Top axes and to the
        /// right for Bottom and Right axes. The direction is set even when graduation is null, and
        /// the list is then empty.
        /// </summary>
        protected void CalculateMarks(ScaleGraduation graduation, out PointF markDirection, out List<MarkInfo> marks)
        {
            PointF p1, p2;
            GetScaleEndPoints(out p1, out p2);

            MarkPlacement markPlacement = new MarkPlacement(axisScaling.Mapping, p1, p2);
            bool marksLeft = (side != ScaleSide.Bottom && side != ScaleSide.Right);
            markDirection = markPlacement.GetMarkDirection(marksLeft);

            marks = new List<MarkInfo>();
            if (graduation == null)
                return;

            foreach (GraduationLine line in graduation)
            {
                PointF pos = markPlacement.GetMarkPosition(line.Value);
                // Values that the mapping sends to a non-finite position are left out rather than
                // drawn.
                if (AuxMath.AreFinite(new double[] { pos.X, pos.Y }))
                    marks.Add(new MarkInfo(line, pos));
            }
        }

        /// <summary>
        /// Returns the vertical part of an alignment: 1 for top, 0 for middle, and -1 for bottom or
        /// any value not listed.
        /// </summary>
        protected int VA(ContentAlignment alignment)
        {
            switch (alignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.TopCenter:
                case ContentAlignment.TopRight:
                    return 1;
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.MiddleRight:
                    return 0;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Returns the horizontal part of an alignment: -1 for left, 0 for center, and 1 for right
        /// or any value not listed.
        /// </summary>
        protected int HA(ContentAlignment alignment)
        {
            switch (alignment)
            {
                case ContentAlignment.TopLeft:
                case ContentAlignment.MiddleLeft:
                case ContentAlignment.BottomLeft:
                    return -1;
                case ContentAlignment.TopCenter:
                case ContentAlignment.MiddleCenter:
                case ContentAlignment.BottomCenter:
                    return 0;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// Places a length w inside x0..x1: -1 puts it at the start, 0 centres it, and anything
        /// else puts it flush with the end. Example: Align(100, 300, 50, 0) gives 200-25 = 175.
        /// </summary>
        protected float Align(float x0, float x1, float w, int a)
        {
            if (a == -1)
                return x0;
            else if (a == 0)
                return (x0 + x1) / 2 - w / 2;
            else
                return x1 - w;
        }

        private bool _EnableChannelNames = true;
        
        /// <summary>
        /// Under the Store version type this always reads false, so vertical axes draw CustomLabel
        /// instead of channel names.
        /// </summary>
        public bool EnableChannelNames
        {
            get
            {
                if (Solrilor.Utils.ApplicationVersion.Instance.VersionType == Solrilor.Utils.ApplicationVersionType.Store)
                    return false;
                return _EnableChannelNames;
            }
            set
            {
                _EnableChannelNames = value;
            }
        }        

        /// <summary>
        /// Returns the distance of a vertical label from the outer edge of the bounds; the base
        /// returns 5 whatever the text size.
        /// </summary>
        protected virtual float GetLabelOffset(SizeF txtSize){
            return (5);
        }

        /// <summary>
        /// Draws the label for the axis side. Horizontal axes draw Label aligned by LabelAlignment,
        /// and vertical axes rotate the drawing by -90 degrees and draw either channel names or
        /// CustomLabel. The graphics state is saved before and restored after, so the transforms do
        /// not reach later drawing.
        /// </summary>
        protected virtual void DrawAxisLabel(DrawingContext c)
        {
            SizeF size = ContentSize(c);
            // Drops the clip set in OnDraw, so the label can extend beyond the inflated inner
            // bounds.
            c.graphics.ResetClip();

            PointF p1, p2;
            GetScaleEndPoints(out p1, out p2);

            RectangleF bounds = InnerBounds;

            GraphicsState state = c.graphics.Save();

            using (Font font = CreateLabelFont())
            {
                using (Brush brush = CreateLabelTextBrush())
                {
                    SizeF textSize = c.graphics.MeasureText(Label, font);


                    switch (side)
                    {
                        case ScaleSide.Bottom:
                            {
                                float x = Align(p1.X, p2.X, textSize.Width, HA(LabelAlignment));
                                float yEnd = bounds.Bottom;
                                // The text band is the text height plus whatever bounds height is
                                // left over after ContentSize. Example: Bottom 200, text height
                                // 12, bounds height 40 and content height 30 give yStart 178; with
                                // a middle alignment y is (178+200)/2-6 = 183.
                                float yStart = yEnd - textSize.Height - Math.Max(0, bounds.Height - size.Height);
                                // VA is negated, so a top alignment (VA 1) becomes -1 and puts the
                                // text at yStart, and a bottom alignment puts it at yEnd.
                                float y = Align(yStart, yEnd, textSize.Height, -VA(LabelAlignment));
                                c.graphics.DrawText(Label, font, brush, x, y);
                                break;
                            }
                        case ScaleSide.Top:
                            {
                                float x = Align(p1.X, p2.X, textSize.Width, HA(LabelAlignment));
                                float yStart = bounds.Top;
                                // Mirrors the Bottom case: the band starts at the top edge and
                                // grows downwards.
                                float yEnd = yStart + textSize.Height + Math.Max(0, bounds.Height - size.Height);
                                float y = Align(yStart, yEnd, textSize.Height, -VA(LabelAlignment));
                                c.graphics.DrawText(Label, font, brush, x, y);
                                break;
                            }
                        case ScaleSide.Left:
                            {
                                // Vertical labels are clipped to the axis bounds.
                                c.graphics.SetClip(bounds);
                                float borderWidth;
                                SizeF txtRectSize = SizeF.Empty;
                                // Wraps Labels into lines no longer than the bounds height, the
                                // length available along a vertical axis. txtRectSize holds the
                                // width of the widest line and the total height of all lines.
                                List<List<string>> channelLabelLines = GetLabelLines(c, font, bounds.Height, out borderWidth, out txtRectSize);

                                float labelOffset = GetLabelOffset(txtRectSize);
                                float xStart = bounds.Left;
                                float xEnd = xStart + Math.Max(0, bounds.Width - 4);
                                float x = xStart + labelOffset;

                                // After these three transforms the origin sits at (x, p1.Y), the
                                // local x axis runs up the screen towards p2.Y, and local y runs
                                // to the right, so text reads from bottom to top.
                                c.graphics.TranslateTransform(x, p2.Y);
                                c.graphics.RotateTransform(-90);
                                c.graphics.TranslateTransform(-(p1.Y - p2.Y), 0);
                                // In rotated coordinates, textBound spans the axis length along x
                                // and, along y, the room from the label to the inner side of the
                                // bounds, less 4. Its width is positive when the start point lies
                                // below the end point.
                                RectangleF textBound = new RectangleF(0, 0, p1.Y - p2.Y, xEnd - x);

                                if (EnableChannelNames)
                                {
                                    drawChannelNames(font, bounds.Height, side, c, channelLabelLines);
                                }
                                else
                                {
                                    SizeF textsize = c.graphics.MeasureText(CustomLabel, font);
                                    float transformW = float.NaN;
                                    switch (LabelPosition)
                                    {
                                        // Top uses the right end of textBound, which after the
                                        // rotation is the upper end of the axis.
                                        case CustomLabelPosition.Top:
                                            transformW = textBound.Right - textsize.Width;
                                            break;
                                        case CustomLabelPosition.Center:
                                            transformW = (textBound.Left + textBound.Right) / 2 - textsize.Width / 2;
                                            break;
                                        case CustomLabelPosition.Bottom:
                                            transformW = textBound.Left;
                                            break;
                                    }

                                    // Printers always get black text; screens use
                                    // ChannelNamesColor.
                                    using (Brush txtBrush = new SolidBrush(c.IsPrinter ? Color.Black : this.ChannelNamesColor))
                                    {
                                        c.graphics.DrawText(CustomLabel, font, txtBrush, new PointF(transformW, 0));
                                    }
                                }

                                c.graphics.ResetClip();
                                break;
                            }
                        case ScaleSide.Right:
                            {
                                c.graphics.SetClip(bounds);

                                float borderWidth;
                                SizeF txtRectSize = SizeF.Empty;
                                List<List<string>> channelLabelLines = GetLabelLines(c, font, bounds.Height, out borderWidth, out txtRectSize);

                                float labelOffset = GetLabelOffset(txtRectSize);
                                float xStart = bounds.Left;
                                float xEnd = xStart + Math.Max(0, bounds.Width - 4);
                                // The label is placed its own height plus the offset in from the
                                // right edge, so the rotated text ends at that offset from the
                                // edge.
                                float x = bounds.Right - labelOffset - txtRectSize.Height;
                                c.graphics.TranslateTransform(x, p2.Y);
                                c.graphics.RotateTransform(-90);
                                c.graphics.TranslateTransform(-(p1.Y - p2.Y), 0);
                                RectangleF textBound = new RectangleF(0, 0, p1.Y - p2.Y, xEnd - x);
                                // Expresses the axis bounds in rotated coordinates: X is where
                                // bounds.Left falls on local y, and Right is where bounds.Right
                                // falls.
                                RectangleF markerBound = new RectangleF(bounds.Left - x, p2.Y - bounds.Top, bounds.Width, bounds.Height);

                                if (EnableChannelNames)
                                {
                                    drawChannelNames(font, bounds.Height, side, c, channelLabelLines);
                                }
                                else
                                {
                                    SizeF textsize = c.graphics.MeasureText(CustomLabel, font);
                                    float transformW = float.NaN;
                                    switch (LabelPosition)
                                    {
                                        case CustomLabelPosition.Top:
                                            transformW = textBound.Right - textsize.Width;
                                            break;
                                        case CustomLabelPosition.Center:
                                            transformW = (textBound.Left + textBound.Right) / 2 - textsize.Width / 2;
                                            break;
                                        case CustomLabelPosition.Bottom:
                                            transformW = textBound.Left;
                                            break;
                                    }
                                    using (Brush txtBrush = new SolidBrush(c.IsPrinter ? Color.Black : this.ChannelNamesColor))
                                    {
                                        // The label starts at the far side of textBound and is
                                        // then clamped so its full height lies between the left
                                        // and right edges of the bounds on screen.
                                        float labelY = textBound.Bottom - textsize.Height;
                                        labelY = labelY < markerBound.X ? markerBound.X : labelY;
                                        labelY = labelY + textsize.Height > markerBound.Right ? markerBound.Right - textsize.Height : labelY;
                                        c.graphics.DrawText(CustomLabel, font, txtBrush, new PointF(transformW, labelY));
                                    }
                                }
                                c.graphics.ResetClip();
                                break;
                            }
                    }
                }
            }

            c.graphics.Restore(state);
        }

        /// <summary>
        /// Text color for channel names and CustomLabel on screen; the setter always redraws.
        /// </summary>
        public Color ChannelNamesColor 
        {
            get
            {
                return _ChannelNamesColor;
            }
            set
            {
                _ChannelNamesColor = value;
                NeedsRedraw();
            }
        }       

        /// <summary>
        /// A null Labels list counts as empty, which yields one line holding only its width.
        /// </summary>
        List<List<string>> GetLabelLines(DrawingContext c, Font font, float maxWidth, out float borderWidth, out SizeF txtRectSize)
        {
            borderWidth = 0.5f;
            IList<string> channels = Labels ?? new List<string>();            
            return arrangeChannelLabels(channels, font, maxWidth, borderWidth, c, out txtRectSize);                       
        }

        /// <summary>
        /// Draws the wrapped channel names as boxes in rotated coordinates, one line under the
        /// other. Each line still ends with its width as text, which is parsed and removed here, so
        /// a lines list can be drawn only once. Names are matched to LabelTextColors by a running
        /// index over all lines.
        /// </summary>
        private void drawChannelNames(Font font, float maxWidth, ScaleSide s, DrawingContext c, List<List<string>> lines)
        {
            try
            {
                float borderWidth = 0.5f;                
                IList<string> channels = Labels;
                List<Color> colors = LabelTextColors;
                if (reversedLabels && colors != null)
                {
                    // A copy is reversed once, so the caller's list keeps its order.
                    colors = new List<Color>(colors);
                    colors.Reverse();
                }
                
                int i = 0;
                int count = 0;
                float x = 0;
                float y = 0;
                foreach (List<string> line in lines)
                {
                    float wid = float.Parse(line[line.Count-1]);
                    line.RemoveAt(line.Count - 1);
                    // Centres each line in maxWidth using its measured width.
                    x = ((maxWidth) / 2) - wid / 2;
                    if (reversedLabels)
                    {
                        line.Reverse();
                    }
                    foreach (string s1 in line)
                    {                        
                        SizeF str = c.graphics.MeasureText(s1, font);
                        // Lines are spaced 1.25 text heights apart by line index.
                        y = str.Height * i * _lineOffset;
                        // A null color list throws here and the empty catch ends the drawing. A
                        // name without a color keeps its space but draws nothing.
                        if (count < colors.Count)
                        {
                            using (Pen pen = new Pen(colors[count], borderWidth))
                            {                                
                                if (s == CartesianAxis.ScaleSide.Right)
                                {
                                    y += (0);
                                    // Local y maps to screen x in the rotated system, so OffsetX
                                    // plus y plus the height is the screen x of the box's far
                                    // edge. A box that would pass CellBounds.Right is moved back
                                    // by the overshoot.
                                    float TotalBottom = c.graphics.Transform.OffsetX + y + str.Height;
                                    if (TotalBottom > this.CellBounds.Right)
                                    {
                                        y -= Math.Abs(this.CellBounds.Right - TotalBottom);
                                    }
                                }
                                c.graphics.DrawRectangle(pen, x, y, str.Width, str.Height);
                                using (Brush txtbrush = new SolidBrush(c.IsPrinter ? Color.Black : this.ChannelNamesColor))
                                {
                                    c.graphics.DrawText(s1, font, txtbrush, x, y);
                                }
                            }
                        }
                        // The next box starts after this one's width plus both border widths.
                        x = x + str.Width + 2 * borderWidth;
                        count++;
                    }
                    i++;
                }
            }
            catch{}
        }
        
        /// <summary>
        /// Breaks lines greedily. Names join the current line while the running width stays below
        /// maxWidth, each costing its width plus two border widths. A name that does not fit closes
        /// the line, appends the line's width as text, and starts a new line with its own width
        /// alone. x tracks the widest line. Example: maxWidth 100 and three names 40 wide give
        /// widths 41 and then 82, and 122 does not fit, so the lines are [A, B, "82"] and [C, "40"]
        /// with x 82.
        /// </summary>
        private List<List<string>> arrangeChannelLabels(IList<string> channels, Font font, float maxWidth, float boarderWidth, DrawingContext c, out SizeF size)
        {
            List<List<string>> output = new List<List<string>>();
            float y = 0;
            List<string> childList = new List<string>();
            float x = 0;
            foreach (string chName in channels)
            {
                float wid = c.graphics.MeasureText(chName, font).Width;
                // A name wider than maxWidth on an empty line closes a line holding only "0",
                // which draws as an empty row.
                if (y + wid < maxWidth)
                {
                    y += wid + 2 * boarderWidth;
                }
                else
                {
                    childList.Add(y.ToString());
                    output.Add(childList);
                    if (x < y)
                    {
                        x = y;
                    }
                    childList = new List<string>();                    
                    y = wid;
                }
                // The trailing space is part of the stored text but not of the measured width.
                childList.Add(chName + " ");

             }
            if (x < y)
            {
                x = y;
            }
            // Closes the last line, so the result always has at least one line, even with no
            // channels.
            childList.Add(y.ToString());
            output.Add(childList);


            string strSample = "AAAA";
            SizeF strSize = c.graphics.MeasureText(strSample, font);
            // The height counts one sample text height per line plus _lineOffset between lines.
            float stringHeight = output.Count *  strSize.Height + (output.Count - 1) * _lineOffset;
            size = new SizeF(x, stringHeight);
            return output;
        }

        protected virtual void DrawAxisLine(DrawingContext c)
        {
            if (ShowAxis)
            {
                PointF p1, p2;
                GetScaleEndPoints(out p1, out p2);
                using (Pen pen = CreateAxisPen())
                {
                    c.graphics.DrawLine(pen, p1, p2);
                }
            }
        }

        /// <summary>
        /// Line spacing factor for channel-name rows; drawChannelNames multiplies it by the text
        /// height.
        /// </summary>
        float _lineOffset = 1.25f;
        private Color _ChannelNamesColor = Color.Black;

        /// <summary>
        /// Only lines of level 0 or lower get text. Texts are pushed past the major mark length
        /// when marks are shown, and an OverflowException stops the remaining texts without an
        /// error.
        /// </summary>
        protected virtual void DrawScaleTexts(DrawingContext c, PointF markDirection, List<MarkInfo> marks)
        {
            try
            {
                if (showTexts)
                {
                    using (Font font = CreateMarkFont())
                    {
                        using (Brush brush = CreateMarkTextBrush())
                        {
                            float distance = showMarks ? GetMarkLength(0) : 0;
                            foreach (MarkInfo mark in marks)
                            {
                                if (mark.Line.Level <= 0)
                                {
                                    String s = mark.Line.Text;
                                    DrawGraduationText(c.graphics, s, font, brush, mark.Position, markDirection, distance);
                                }
                            }
                        }
                    }
                }
            }
            catch (OverflowException)
            {
            }
        }

        protected virtual void DrawScaleMarks(DrawingContext c, PointF markDirection, List<MarkInfo> marks)
        {
            try
            {
                if (showMarks)
                {
                    // Marks are drawn level by level with one pen each, so every mark is visited
                    // once per level. Lines deeper than GraduationMaxLevel are never drawn.
                    for (int level = 0; level <= GraduationMaxLevel; ++level)
                    {
                        using (Pen pen = CreateMarkPen(level))
                        {
                            float length = GetMarkLength(level);
                            if (length != 0)
                            {
                                foreach (MarkInfo mark in marks)
                                {
                                    if (mark.Line.Level == level)
                                    {
                                        c.graphics.DrawLine(pen, mark.Position.X, mark.Position.Y,
                                            mark.Position.X + markDirection.X * length, mark.Position.Y + markDirection.Y * length);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (OverflowException)
            {
            }
        }

        protected virtual String NumberToString(double x, double resolution)
        {
            return numberInterpreter.NumberToString(x, resolution);
        }

        /// <summary>
        /// Formats x with the value span covered by 0.2 screen units around x, passed negated to
        /// the interpreter.
        /// </summary>
        public virtual String NumberToString(double x)
        {
            double res = GetResolutionAt(x);
            return numberInterpreter.NumberToString(x, -res);
        }

        /// <summary>
        /// This function approximately calculates the the resolution (interval length in axis at each actual value
        /// pixel) of the graph at an actual value
        /// </summary>
        /// <param name="x">The position in the axis where the resolution should be calculated</param>
        public virtual double GetResolutionAt(double x, double dist)
        {
            // Converts x to a screen coordinate, steps dist/2 either way, and maps both points
            // back; the absolute difference is the value span. Example: with 10 screen units per
            // value unit and dist 0.2, the result is 0.02.
            double xx = axisScaling.ToScreen(x);
            return Math.Abs(axisScaling.FromScreen(xx - dist / 2) - axisScaling.FromScreen(xx + dist / 2));
        }

        public virtual double GetResolutionAt(double x)
        {
            double dist = 0.2;
            return GetResolutionAt(x, dist);
        } 

        /// <summary>
        /// Moves the text out from the mark by the mark length plus a third of the text height,
        /// then anchors it. A mostly vertical direction centres it horizontally and a leftward one
        /// right-aligns it; likewise a mostly horizontal direction centres it vertically and an
        /// upward one bottom-aligns it. Example: on a bottom axis the direction (0,1) centres x and
        /// puts the text top at position.Y + d.
        /// </summary>
        protected virtual void DrawGraduationText(Graphics graphics, string s, Font font, Brush fontBrush, PointF position, PointF markDirection, float distance)
        {
            SizeF size = graphics.MeasureText(s, font);
            float h = size.Height, w = size.Width;
            float d = distance + h / 3;
            float x = position.X + d * markDirection.X;
            float y = position.Y + d * markDirection.Y;
            if (Math.Abs(markDirection.X) < 0.5)
                x -= w / 2;
            else if (markDirection.X < 0)
                x -= w;
            if (Math.Abs(markDirection.Y) < 0.5)
                y -= (h / 2);
            else if (markDirection.Y < 0)
                y -= h;

            graphics.DrawText(s, font, fontBrush, x, y);
        }

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            PointF p1, p2;
            GetScaleEndPoints(out p1, out p2);

            RectangleF headingRect = new RectangleF();
            // Heading rectangles are 30 units deep beside horizontal axes and 50 wide beside
            // vertical ones, placed on the outer side of the axis line.
            int headingWidth = 30;
            int headingHeight = 50;
            switch (side)
            {
                case ScaleSide.Bottom:
                    headingRect = new RectangleF(p1.X, p1.Y, p2.X - p1.X, headingWidth);
                    break;
                case ScaleSide.Left:
                    headingRect = new RectangleF(p2.X - headingHeight, p2.Y, headingHeight, p1.Y - p2.Y);
                    break;
                case ScaleSide.Top:
                    headingRect = new RectangleF(p1.X, p1.Y - headingWidth, p2.X - p1.X, headingWidth);
                    break;
                case ScaleSide.Right:
                    headingRect = new RectangleF(p2.X, p2.Y, headingHeight, p1.Y - p2.Y);
                    break;
            }
            // A point inside the heading area first yields an External hit at distance 0. Every
            // call then yields a near hit carrying the distance to the axis line.
            if (headingRect.Contains(ctx.X, ctx.Y))
            {
                yield return new PointTestResult(this, 0, PointTestResult.AreaType.External);
            }

            double distance = AuxMath.DistancePointToLine(p1.X, p1.Y, p2.X, p2.Y, ctx.X, ctx.Y);
            yield return new PointTestResult(this, distance, PointTestResult.AreaType.External_Near);
        }

        /// <summary>
        /// Measures distance across the axis from its line: horizontally for vertical axes,
        /// vertically otherwise.
        /// </summary>
        protected float GetPerpendicularDistance(float x, float y)
        {
            PointF p1, p2;
            GetScaleEndPoints(out p1, out p2);
            return Math.Abs(IsVertical ? x - p1.X : y - p1.Y);
        }

        /// <summary>
        /// A left press picks zoom or shift by region, and a right press marks a click that becomes
        /// a shift once the mouse moves. For either button the mapping is copied first, so drags
        /// work from the state at press time. Returns true when the press is taken.
        /// </summary>
        public override bool MouseDown(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState)
        {
            if ( e.Button == MouseButtons.Right || e.Button == MouseButtons.Left)
            {
                // Save the original scale limits for mouse magnification
                originalScale = (IntervalBijection)axisScaling.Mapping.Copy();
                
                // The two regions split BorderBounds with no gap, so a left press starts either
                // zooming or shifting.
                if (e.Button == MouseButtons.Left)
                {

                    if (PointInZoomRegion(point.X, point.Y))
                    {
                        CurrentMouseState = MouseState.Zooming;
                    }
                    else if (PointInShiftRegion(point.X, point.Y))
                    {
                        CurrentMouseState = MouseState.Shifting;
                    }
                }
                else if (e.Button == MouseButtons.Right)
                {
                    CurrentMouseState = MouseState.Clicked;
                }
                // With zooming disabled a zoom press is refused, and CurrentMouseState stays
                // Zooming until MouseUp.
                if (!EnableZooming)
                {
                    if (CurrentMouseState == MouseState.Zooming || CurrentMouseState == MouseState.ZoomingWheel)
                    {
                        return false;
                    }
                }
                if (IsVertical && CurrentMouseState == MouseState.Zooming)
                {
                    float height = InnerBounds.Height;
                    float y = InnerBounds.Y;
                    float bottom = y + height;
                    // Within a tenth of the height of either end, capped at 7.5, the zoom origin
                    // snaps to that end, so the stretch centre is the end itself. Example: a
                    // height of 60 gives a limit of 6, so a press 4 above the bottom uses the
                    // bottom.
                    float limit = Math.Min(height / 10, 7.5f);
                    if (point.Y > bottom - limit)
                        mouseOrigin = new PointF(point.X, bottom);
                    else if (point.Y < y + limit)
                        mouseOrigin = new PointF(point.X, y);
                    else
                        mouseOrigin = point;
                }
                else
                {
                    mouseOrigin = point;
                }
                return true;
            }
            return false;
        }

        public override bool MouseMove(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState, CartesianAxis axis)
        {
            if (!EnableZooming)
            {
                if (CurrentMouseState == MouseState.Zooming || CurrentMouseState == MouseState.ZoomingWheel)
                {
                    return false;
                }
            }



            // A right press turns into a shift once the pointer moves more than 1 unit along
            // either axis.
            if (CurrentMouseState == MouseState.Clicked)
            {
                float dist = Math.Max(Math.Abs(point.X - mouseOrigin.X), Math.Abs(point.Y - mouseOrigin.Y));
                if (dist > 1)
                {
                    CurrentMouseState = MouseState.Shifting;
                }
            }

            // A locked axis also follows zooming or shifting reported by the caller's mouseState,
            // using its own mouseOrigin and originalScale.
            if ((CurrentMouseState == MouseState.Shifting)
                || (CurrentMouseState == MouseState.Zooming)
                || (((mouseState.Equals(MouseState.Zooming)) || mouseState.Equals(MouseState.Shifting)) && IsAxisLocked))
            {
                float dist = GetPerpendicularDistance(point.X, point.Y);
                float current = IsVertical ? point.Y : point.X;
                float origin = IsVertical ? mouseOrigin.Y : mouseOrigin.X;
                // diff is the distance moved along the axis since the press.
                float diff = current - origin;

                if (CurrentMouseState == MouseState.Zooming || (IsAxisLocked && mouseState.Equals(MouseState.Zooming)))
                {
                    // The horizontal diff is negated, so dragging right on a horizontal axis has
                    // the same sign as dragging up on a vertical one.
                    if (!IsVertical)
                        diff = -diff;
                    // The stretch factor grows exponentially with distance: 50 units give e, about
                    // 2.72, -50 give about 0.37, and no movement gives 1, the press-time scale.
                    double factor = Math.Exp(diff / 50);
                    SetDomainFromMouse(originalScale.Stretch(origin, factor), MouseManipulationType.MouseZoom);

                }
                else if (CurrentMouseState == MouseState.Shifting || (IsAxisLocked && mouseState.Equals(MouseState.Shifting)))
                {
                    // Shifting moves the press-time mapping by the screen distance moved.
                    SetDomainFromMouse(originalScale.ShiftBy(diff), MouseManipulationType.MouseShift);
                }
            }
            else
            {
                // With no drag only the cursor is updated: the zoom cursor over the zoom region
                // when zooming is enabled, and resize arrows over the shift region.
                currentCursor = Cursors.Default;
                if (EnableZooming && PointInZoomRegion(point.X, point.Y))
                    currentCursor = IsVertical ? zoomCursorV : zoomCursorH;
                else if (PointInShiftRegion(point.X, point.Y))
                    currentCursor = IsVertical ? Cursors.SizeNS : Cursors.SizeWE;
                else
                    currentCursor = Cursors.Default;
            }
            return true;
        }

        /// <summary>
        /// Writes the new domain into axisScaling and redraws; overrides receive the type of
        /// gesture.
        /// </summary>
        protected virtual void SetDomainFromMouse(Interval<double> interval, MouseManipulationType type)
        {
            axisScaling.SetDomain(interval);
            NeedsRedraw();
        }

        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            // The popup is requested only if the right press never became a shift and this element
            // received the original event.
            if (e.Button == MouseButtons.Right && CurrentMouseState == MouseState.Clicked && isSender)
            {
                RequestPopupMenu();
            }
            // The drag ends here whatever button was released.
            CurrentMouseState = MouseState.Inactive;

            
        }

        public override Cursor GetCursor()
        {
            return currentCursor;
        }

        /// <summary>
        /// Runs once before the class is first used; both cursors come from manifest resources of
        /// this assembly.
        /// </summary>
        static CartesianAxis()
        {
            zoomCursorH = LoadCursor("Solrilor.Graph.Drawing.Cursors.ZoomHorizontal.cur");
            zoomCursorV = LoadCursor("Solrilor.Graph.Drawing.Cursors.ZoomVertical.cur");
        }

        private static Cursor LoadCursor(string resourceName)
        {
            // The name must match the full manifest resource name of the embedded cursor file.
            var assembly = System.Reflection.Assembly.GetExecutingAssembly();
            using (System.IO.Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                return new Cursor(stream);
            }
        }

        /// <summary>
        /// Passed to SetDomainFromMouse to say which gesture produced the new domain.
        /// </summary>
        protected enum MouseManipulationType
        {
            None,
            MouseShift,
            MouseZoom,
            WheelShift,
            WheelZoom
        }
        /// <summary>
        /// Wheel input acts on the current mapping, not originalScale, so each notch builds on the
        /// previous one. The mouseState argument chooses zooming or shifting, and any other state
        /// does nothing.
        /// </summary>
        public override void MouseWheel(MouseEventArgs e, PointF point, bool IsSender, MouseState mouseState)
        {
            RectangleF dockArea = InnerBounds;
            double amount = e.Delta;
            double coordinate = IsVertical ? point.Y : point.X;

            if (mouseState.Equals(MouseState.ZoomingWheel))
            {
                if (!EnableZooming)
                { return; }
                if (!invertedZoom)
                {
                    amount *= -1;
                }

                if (IsVertical)
                {
                    float height = InnerBounds.Height;
                    float y = InnerBounds.Y;
                    float bottom = y + height;
                    // Uses the same end snapping as MouseDown, so wheel zooming near an end keeps
                    // that end as the centre.
                    float limit = Math.Min(height / 10, 7.5f);
                    if (point.Y > bottom - limit)
                        coordinate = bottom;
                    else if (point.Y < y + limit)
                        coordinate = y;
                    else
                        coordinate = point.Y;
                }

                // One standard notch of 120 gives exp(-120/800), about 0.86, when not inverted,
                // and exp(0.15), about 1.16, when inverted.
                double factor = Math.Exp(amount / 800);
                SetDomainFromMouse(axisScaling.Mapping.Stretch(coordinate, factor), MouseManipulationType.WheelZoom);
            }
            else if (mouseState.Equals(MouseState.ShiftingWheel))
            {
                if (!invertedScroll) amount *= -1;
                // Each notch of 120 shifts by a tenth of the axis length in screen units. Example:
                // one notch on an axis 200 wide shifts by 20, negated unless invertedScroll is
                // set.
                amount = (amount / 120) * (IsVertical ?
                    dockArea.Height : dockArea.Width) / 10;
                SetDomainFromMouse(axisScaling.Mapping.ShiftBy(amount), MouseManipulationType.WheelShift);
            }
        }

        /// <summary>
        /// Returns the axis segment end points in screen coordinates. Positions along the axis come
        /// from ScreenRange, and the line lies on the inner edge: the right edge for Left, the top
        /// edge for Bottom, the left edge for Right and the bottom edge for Top.
        /// </summary>
        protected void GetScaleEndPoints(out PointF s, out PointF e)
        {
            RectangleF dockArea = InnerBounds;
            float start = (float)axisScaling.ScreenRange.First;
            float end = (float)axisScaling.ScreenRange.Last;
            s = new PointF();
            e = new PointF();

            switch (side)
            {
                case ScaleSide.Left:
                    s = new PointF(dockArea.Right - 0, start);
                    e = new PointF(dockArea.Right - 0, end);
                    break;
                case ScaleSide.Bottom:
                    s = new PointF(start, dockArea.Top + 0);
                    e = new PointF(end, dockArea.Top + 0);
                    break;
                case ScaleSide.Right:
                    s = new PointF(dockArea.Left + 0, start);
                    e = new PointF(dockArea.Left + 0, end);
                    break;
                case ScaleSide.Top:
                    s = new PointF(start, dockArea.Bottom - 0);
                    e = new PointF(end, dockArea.Bottom - 0);
                    break;
            }
        }

        /// <summary>
        /// Vertical axes zoom in the left half of BorderBounds, and horizontal axes zoom below the
        /// top third.
        /// </summary>
        protected virtual bool PointInZoomRegion(float x, float y)
        {
            RectangleF bounds = BorderBounds;
            return IsVertical ?
                x < (bounds.Left + bounds.Width / 2) :
                y > (bounds.Top + bounds.Height / 3);
        }

        /// <summary>
        /// Exact complement of PointInZoomRegion, so every point falls in one of the two.
        /// </summary>
        protected virtual bool PointInShiftRegion(float x, float y)
        {
            RectangleF bounds = BorderBounds;
            return IsVertical ?
                x >= (bounds.Left + bounds.Width / 2) :
                y <= (bounds.Top + bounds.Height / 3);
        }

        /// <summary>
        /// Sets the domain directly and redraws. If the domain changed, the graduation is rebuilt
        /// on the next OnPrepareDrawing because it then differs from lastDomain.
        /// </summary>
        public void SetDomain(double min, double max)
        {
            axisScaling.SetDomain(min, max);
            NeedsRedraw();
        }
    }
}
