/*
 * Draws a text label tied to a TrackCursor on a waveform. The text template holds %Y and %X, which
 * are replaced by the waveform value and the cursor x value each time InvalidateElement runs. On
 * each draw, CalculateBoxBounds places the box at a pixel offset from the cursor's point on the
 * trace. OnDraw then paints the border, the text and a line, with an optional arrowhead, from the
 * nearest box edge to the sample. A left-button drag stores a drop point through SetToScreenPos,
 * which the next bounds calculation turns into new offsets. GetDescription captures the settings
 * for clipboard copies.
 */
namespace Solrilor.Plots
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using Solrilor.Graph.Drawing;
    using Solrilor.Utils;
    using Solrilor.Utils.Language;

    using Solrilor.MeasurementMetaData;
    using Solrilor.DataSources;
    using Solrilor.Utils.Extensions;

    public class PlotLabel : PlotText
    {
        /// <summary>
        /// Placeholders searched for in ReplaceText; for example, the template "Y=%Y" becomes "Y="
        /// followed by the formatted waveform value.
        /// </summary>
        public const string YValueHolder = "%Y";
        public const string XValueHolder = "%X";

        /// <summary>
        /// The cursor that positions this label; its ValueChanged event rebuilds the text, and its
        /// attached waveform supplies the values.
        /// </summary>
        protected TrackCursor cursor;

        /// <summary>
        /// Pixel offsets restored by RearrangeLabel; with X -5 and Y 15, the box's top-left lands 5
        /// px right of and 15 px above the cursor's point on the trace.
        /// </summary>
        public const double DefaultXRelativeToCursor = -5;
        public const double DefaultYRealtiveToCursor = 15;

        /// <summary>
        /// Semi-opaque fills used by OnDraw in place of a transparent white or black background, so
        /// the box stays readable over the traces.
        /// </summary>
        public static readonly Color WhiteAlpha = Color.FromArgb(220, Color.White);
        public static readonly Color BlackAlpha = Color.FromArgb(128, Color.Black);

        /// <summary>
        /// As it is easier to keep track of the numbers in pixel
        /// than in the coordinate of the plot ...
        /// It keeps the position differences in pixels.
        /// </summary>
        private double _xRelativeToCrsPixel;
        private double _yRelativeToCrsPixel;

        private TransASPlotBase _plot;

        public const int DefaultNumberOfDigits = 4;

        /// <summary>
        /// Top-left of the box requested by a drag, in pixels; both stay null until SetToScreenPos
        /// first accepts a position.
        /// </summary>
        private float? _PosRectX;
        private float? _PosRectY;

        public PlotLabel(TransASPlotBase plot, string text, TrackCursor cursor)
            : base(plot.CommandStack, text, 0, 0, cursor, plot)
        {
            // The template keeps the placeholders, while Text receives the version with values
            // filled in, so values can be recomputed at any time.
            ReplaceText = text;

            // The screen and printer font descriptions both start from the plot's default text
            // item font.
            FontDescription = plot.WfmDisplay.ExternDisplayElements.DefaultTextItemFont;
            FontPrinterDescription = plot.WfmDisplay.ExternDisplayElements.DefaultTextItemFont;

            this.cursor = cursor;
            // Links the cursor back to this label, so code that holds the cursor can find the
            // label drawn for it.
            this.cursor.TagDrawingElement = this;
            _plot = plot;
            SetEventHandlers();

            ZOrder = 199;

            // Builds the first displayed text right away; the label shows the values before any
            // cursor movement.
            InvalidateElement();
        }

        /// <summary>
        /// Moving the label moves its cursor; the label has no position of its own apart from the
        /// pixel offsets.
        /// </summary>
        public double Position
        {
            get { return AttachedCursor.Position; }
            set { AttachedCursor.Position = value; }
        }

        public override void RemoveItself()
        {
            // Removes the cursor before the label itself, so no cursor is left on the plot without
            // its label.
            cursor.RemoveItself();
            base.RemoveItself();
        }

        protected bool showArrow = true;

        public bool ShowArrow
        {
            get { return showArrow; }
            set
            {
                showArrow = value;
                NeedsRedraw();
            }
        }

        private bool arrowHeadToSample = true;

        public bool ArrowHeadToSample
        {
            get { return arrowHeadToSample; }
            set
            {
                arrowHeadToSample = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Gets or sets the color of the border.
        /// </summary>
        /// <value>
        /// The color of the border.
        /// </value>
        public override Color BorderColor
        {
            get
            {

                Color c = base.BorderColor;

                // A transparent border color means no explicit choice was made, so the border
                // takes the attached waveform's color instead.
                if (AttachedWaveform != null && c.CompareArgb(Color.Transparent))
                {
                    return AttachedWaveform.Color;
                }

                return c;
            }
            set
            {
                base.BorderColor = value;
            }
        }

        private void yAxis_AxisStateChanged(object sender, EventArgs e)
        {
            InvalidateElement();
        }

        private void cursor_ValueChanged(object sender, CursorEventArgs e)
        {
            InvalidateElement();
        }

        /// <summary>
        /// The offsets are set after the main constructor, which has already built the text; they
        /// are pixel distances, not axis units.
        /// </summary>
        public PlotLabel(TransASPlotBase plot, string text, 
                         double xRelativeToCrs, double yRelativeToCrs, TrackCursor cursor)
            : this(plot, text, cursor)
        {
            this.XRelativeToCursor = xRelativeToCrs;
            this.YRelativeToCursor = yRelativeToCrs;
        }

        /// <summary>
        /// Builds a snapshot of the label's settings. Any exception raised while gathering them,
        /// such as a container chain that is not the expected layout, makes it return null.
        /// </summary>
        public PlotLabelDescription GetDescription()
        {
            try
            {
                PlotLabelDescription pl = new PlotLabelDescription();
                pl.Text = ReplaceText;
                pl.FontDescription = FontDescription;
                // Both Color and TextColor in the description receive the text color.
                pl.Color = TextColor;
                pl.TextColor = TextColor;
                pl.ShowArrow = ShowArrow;
                pl.ArrowHeadToSample = ArrowHeadToSample;
                pl.TimeFractionCursor = TimeFractionCursor;
                pl.xRelativeToCursor = XRelativeToCursor;
                pl.yRelativeToCursor = YRelativeToCursor;
                var hb = this.Container as HorizontalBand;
                // The label's band number is its HorizontalBand's index in the first YBandLayout
                // found three containers up; it is -1 if the band is not in that list.
                RLayout rLayout = this.Container.Container.Container as RLayout;
                var lstYBand = rLayout.GetObjectsOfTypeFromContainer<YBandLayout>();
                pl.Band = lstYBand[0].HorizontalBands.IndexOf(hb);
                pl.NumberFormat = base.NumberFormat;
                pl.NumberOfDigits = NumberOfDigits;
                pl.ShowUnit = ShowUnit;
                pl.BlockNr = AttachedCursor.BlockNr;
                pl.CursorLayout = (VerticalCursorLayout)AttachedCursor.CursorLayout;
                pl.BorderColor = BorderColor;
                pl.BorderThickness = BorderThickness;
                pl.BorderType = BorderType;

                // A transparent background is recorded as Color.Transparent rather than the stored
                // background color.
                Color colorBackground = IsBackgroundTransparent ? Color.Transparent : BackgroundColor;
                pl.BackColor = colorBackground;
                return pl;
            }
            catch(Exception)
            {
               return null;
            }
        }

        public void SetEventHandlers()
        {
            // Any movement of the cursor rebuilds the text, so the %Y and %X values follow the
            // cursor.
            cursor.ValueChanged += cursor_ValueChanged;
            this.cursor.RightClicked += delegate(object sender, CursorEventArgs e)
            {
                _plot.RaiseCursorRightClicked(e);
            };
        }

        protected override void Dispose(bool disposing)
        {
            cursor.ValueChanged -= cursor_ValueChanged;
            this.cursor.RightClicked -= delegate(object sender, CursorEventArgs e)
            {
                _plot.RaiseCursorRightClicked(e);
            };
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets the x property of the relative to crs.
        /// </summary>
        public double XRelativeToCursor
        {
            get { return _xRelativeToCrsPixel; }
            set { _xRelativeToCrsPixel = value; }
        }

        /// <summary>
        /// Gets the y property of the relative to crs.
        /// </summary>
        public double YRelativeToCursor
        {
            get { return _yRelativeToCrsPixel; }
            set { _yRelativeToCrsPixel = value; }
        }
        
        /// <summary>
        /// Rebuilds Text from the template and the current cursor values, then schedules a repaint;
        /// SetDrawingBounds, RearrangeLabel and cursor movement all go through it.
        /// </summary>
        public override void InvalidateElement()
        {
            PreparePlotLabelTxt();
            NeedsRedraw();
        }

        /// <summary>
        /// Prepares the text that is to be drawn on the screen
        /// </summary>
        private void PreparePlotLabelTxt()
        {
            // Without an attached waveform, or with a waveform that has no data source, Text is
            // left as it was.
            TpcWaveformBase trace = cursor.AttachedWaveform;

            if (trace != null)
            {
                var txt = ReplaceText;
                
                //Only replace it, if replacement string is available for the YValueHolder
                if(trace.DataSource != null)
                {
                double logicalPos = cursor.GetPosition();
                double value = double.NaN;

                bool isECR = IsECR;

                // In YT or Zoom display mode, time mode holds only when the x-axis counts from the
                // trigger (in time or as overlaid samples). In any other display mode it always
                // holds. Time mode decides whether the cursor's block number is passed to the
                // value lookup.
                bool isTimeMode = false;
                //This value should be set TRUE for YT and TimeMode waveform 
                if ((_plot.WfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.YT) ||
                    (_plot.WfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.Zoom)
                    )
                {
                    var axis = _plot.GetXAxis() as TransAsAxis;
                    if(axis != null)
                    { 
                        isTimeMode = (axis.AxisMode == TransAsXAxisMode.TimeZeroAtTrigger || axis.AxisMode == TransAsXAxisMode.SamplesZeroAtTriggerOverlay);                    
                    }
                }
                else
                {
                    isTimeMode = true;
                }

                // For data whose blocks differ in sample rate, block 0 and time mode read the
                // first value at the cursor's block. Otherwise the last block from
                // GetBlockNrWithoutDual is used, but only if it is above 0, and its last value is
                // taken.
                if (isECR)
                {
                    double[] values = null;

                    if (AttachedCursor.BlockNr == 0 | isTimeMode)
                    {

                        values = trace.GetYFromX(logicalPos, AttachedCursor.BlockNr);
                        if (values != null && values.Length > 0)
                            value = values[0];
                    }
                    else
                    {
                        int[] ecrBlocks = AttachedCursor.GetBlockNrWithoutDual();
                        int blockDataBlock = -1;
                        if (ecrBlocks != null && ecrBlocks.Length > 0)
                        {
                            blockDataBlock = ecrBlocks[ecrBlocks.Length - 1];
                        }

                        if (blockDataBlock > 0)
                        {
                        values = trace.GetYFromX(logicalPos, blockDataBlock);
                        if (values.Length > 0)
                            value = values[values.Length - 1];
                        }
                    }
                }
                else if (isTimeMode)
                {
                    double[] values = trace.GetYFromX(logicalPos, AttachedCursor.BlockNr);
                    if (values != null && values.Length > 0)
                        value = values[0];
                }
                else
                {
                    // Outside time mode the lookup takes no block number.
                    double[] values = trace.GetYFromX(logicalPos);
                    if (values != null && values.Length > 0)
                        value = values[0];
                }

                // The value stays NaN if no lookup returned a value, and NumberToString then
                // formats that NaN.
                var xAxis = _plot as TransASPlot;

                double xPos = cursor.GetXPosition();

                var timeString = default(string);

                // On an absolute-time axis the x text is wall-clock time. For 12:30:45.1234567,
                // lower is 12:30:45, diff holds the remaining 1234567 ticks, and fract is
                // 0.1234567 s. The text becomes "12:30:45." followed by the fractional digits that
                // ParseNumber gives for NumberOfDigits.
                if (xAxis != null && xAxis.XAxisMode == TransAsXAxisMode.AbsoluteTime)
                {
                    TimeMetaData timeMd = (trace.DataSource != null) ? trace.DataSource.TryGetTimeMetaData(0) : null;
                    if (timeMd != null)
                    {
                        DateTime adTime = xAxis.xAxis.DomainToAbsTime(timeMd, cursor.GetPosition());

                    DateTime lower = new DateTime(adTime.Year, adTime.Month, adTime.Day, adTime.Hour, adTime.Minute, adTime.Second);

                    DateTime diff = adTime.Subtract(new TimeSpan(lower.Ticks));

                    double fract = diff.Ticks * 1e-7;

                    var p = NumberInterpreterHelper.ParseNumber(fract.ToString(), NumberOfDigits);
                    if (p != null)
                    {
                        timeString =  lower.TimeOfDay + "." + p.FractionalString;
                    }
                }
                }

                AmplitudeMetaData amdTmp = (trace.DataSource != null) ? trace.DataSource.TryGetAmplitudeMetaData() : null;
                // When units are hidden, "NoUnit" is passed so the number formatting can leave out
                // its unit as well.
                var noUnit = ShowUnit ? "" : "NoUnit";
                string currentValue = value.NumberToString(NumberFormat, NumberOfDigits, noUnit);

                // A formula unit on the trace wins and is added after a space. Otherwise the data
                // source's physical unit is added, but only when amplitude metadata exists.
                if (ShowUnit)
                {
                    if (!string.IsNullOrEmpty(trace.FormulaUnit))
                    {
                        currentValue += " " + trace.FormulaUnit;
                    }
                    else if (amdTmp != null)
                    {
                        currentValue += WaveformDataSource.GetPhysicalUnit(AttachedWaveform.LastLinkedDataSource);
                    }
                }

                // %Y is replaced before currentValue is reused for the x text, so the order of
                // these two replacements matters.
                txt = txt.Replace(YValueHolder, currentValue);
                if (timeString != null)
                {
                    currentValue = timeString;
                }
                else
                {
                    // Without an absolute time, the cursor formats its own x position with the
                    // same unit, format and digit settings.
                    currentValue = cursor.FormatXValue(xPos, ShowUnit, NumberFormat, NumberOfDigits);
                }

                txt = txt.Replace(XValueHolder, currentValue);

                Text = txt;

                // Drawing and measuring use TextElements, not Text, so the parsed elements must be
                // refreshed whenever Text changes.
                TextElements = Solrilor.Utils.Language.LanguageEngine.ParseSimpleText(Text);
            }
        }
        }
            
        /// <summary>
        /// Invalidates the element.
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="c"></param>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            // The text is rebuilt before the base class applies the bounds, so any measuring sees
            // the current values.
            InvalidateElement();
            base.SetDrawingBounds(bounds, c);
        }

        /// <summary>
        /// Restores the default offsets (5 px right of and 15 px above the point) and rebuilds the
        /// label.
        /// </summary>
        public void RearrangeLabel()
        {
            XRelativeToCursor = DefaultXRelativeToCursor;
            YRelativeToCursor = DefaultYRealtiveToCursor;
            InvalidateElement();
        }

        private void XPos_ChangedEvent(object sender, Graph.DataDependency.HolderEventArgs<double> e)
        {
            InvalidateElement();
        }

        /// <summary>
        /// Gets the attached cursor.
        /// </summary>
        /// <value>The attached cursor.</value>
        public TrackCursor AttachedCursor
        {
            get { return cursor; }
        }

        /// <summary>
        /// Returns the attached waveform or null
        /// </summary>
        public TpcWaveformBase AttachedWaveform
        {
            get { return cursor.AttachedWaveform; }
        }


        /// <summary>
        /// Calculates the box bounds.
        /// </summary>
        /// <param name="c">The c.</param>
        protected override void CalculateBoxBounds(DrawingContext c)
        {
            // Computes _boxBounds: the box's top-left is the cursor's point on the trace minus the
            // pixel offsets, and its size comes from measuring the text elements with the chosen
            // font.
            double x, y;
            FontDescription fd;

            // For real printing, but not for snapshots, the printer font description is first
            // overwritten with the screen one, so both outputs measure the same font.
            if (c.IsPrinter && !c.IsSnapshot)
            {
                _FontPrinterDescription = _FontDescription;
                fd = _FontPrinterDescription;
            }
            else
                fd = _FontDescription;

            TpcWaveformBase trace = cursor.AttachedWaveform;

            // Without a trace or a data source, the method returns early and _boxBounds keeps its
            // previous value.
            if (trace == null || trace.DataSource == null)
                return;

            //calculate position on trace
            double logicalPos = cursor.GetPosition();
            
            double pixPosX = cursor.ScreenPos();

            float pixPosY = float.NaN;
            // pixPosY stays NaN when the waveform has no point at the cursor, and the box position
            // then becomes NaN too.
            var points = AttachedCursor.GetYPointsFromX(AttachedWaveform, logicalPos);
            if (points.Length > 0)
            {
                pixPosY = points[0];
            }

            // During a drag, the offsets are recomputed from the drop point so that x and y equal
            // _PosRectX and _PosRectY. Example: a cursor point at 200 px and a drop at 230 px give
            // an X offset of -30, which is kept for later draws.
            if (_PosRectX.HasValue && _PosRectY.HasValue && IsMouseMoving)
            {
                XRelativeToCursor = pixPosX - _PosRectX.Value;
                YRelativeToCursor = pixPosY - _PosRectY.Value;

                x = pixPosX - XRelativeToCursor;
                y = pixPosY - YRelativeToCursor;
            }
            else
            {
                double modifiedXRelativeToCrsPixel = XRelativeToCursor;
                double modifiedYRelativeToCrsPixel = YRelativeToCursor;
                // When both the original and the print size are known, the offsets are scaled by
                // GetScaleRatio so the gap between label and point scales with the output.
                if (c.OriginalSize.HasValue && c.PrintSize.HasValue)
                {
                    modifiedXRelativeToCrsPixel *= GetScaleRatio(c);
                    modifiedYRelativeToCrsPixel *= GetScaleRatio(c);
                }
                // Example: a point at (200, 100) with offsets -5 and 15 puts the box at (205, 85),
                // right of and above the point, because screen y grows downward.
                x = pixPosX - modifiedXRelativeToCrsPixel;
                y = pixPosY - modifiedYRelativeToCrsPixel;
            }

            using (System.Drawing.Font font = CreateLabelFont(fd))
            {
                var texts = this.GdiTextElements;
                RectangleF r1 = LanguageEngine.CalculateBoxBounds(c.graphics, (float)x, (float)y, font, TextElements, cachedObjects, out texts);
                this.GdiTextElements = texts;
                _boxBounds = new RectangleF((float)x, (float)y, r1.Width, r1.Height);
                if (BorderType == BorderType.Gradient)
                {
                    // A Gradient border adds 1 px on each side: a 100×20 box becomes 102×22,
                    // moved 1 px up and left.
                    _boxBounds.Inflate(1, 1);
                }
            }

            // Writes the chosen font description back to the field it was read from.
            if (c.IsPrinter && !c.IsSnapshot)
                _FontPrinterDescription = fd;
            else
                _FontDescription = fd;
        }

        /// <summary>
        /// True only when the data source has more than one block and blocks 0 and 1 both have time
        /// metadata with different sample rates; with one block or missing metadata it is false.
        /// </summary>
        public bool IsECR
        {
            get
            {
                bool isECRData = false;

                //check if the underlying data is ECR or normal
                if (this.AttachedWaveform != null &&
                    this.AttachedWaveform.DataSource != null &&
                    this.AttachedWaveform.DataSource.NrOfBlocks > 1)
                {
                    TimeMetaData timemd1 = this.AttachedWaveform.DataSource.TryGetTimeMetaData(0);
                    TimeMetaData timemd2 = this.AttachedWaveform.DataSource.TryGetTimeMetaData(1);

                    isECRData = timemd1 != null && timemd2 != null &&
                                (timemd1.SampleRateHertz != timemd2.SampleRateHertz);
                }

                return isECRData;
            }
        }

        /// <summary>
        /// On a transparent background that is white or black, the text color is run through
        /// MakeContrast against that color so the text stays visible; otherwise TextColor is used
        /// unchanged.
        /// </summary>
        protected override Brush CreateLabelTextBrush(bool isPrinter)
        {
            Color clText = TextColor;
            Color backColor = BackgroundColor;
            if(IsBackgroundTransparent)
            {
                if(backColor.CompareArgb(Color.White))
                {
                    clText = GraphicsHelper.MakeContrast(Color.White, clText);
                }
                else if(backColor.CompareArgb(Color.Black))
                {
                    clText = GraphicsHelper.MakeContrast(Color.Black, clText);
                }
            }

            return new SolidBrush(clText);
        }

        /// <summary>
        /// Recomputes the bounds on every draw, then paints border, text and pointer line. All of
        /// them are drawn only when the cursor returns at least one attached point. Any exception
        /// during drawing is caught and ignored, so a failed draw leaves the label unpainted
        /// without stopping the plot.
        /// </summary>
        protected override void OnDraw(DrawingContext c)
        {
            CalculateBoxBounds(c);
                                                    
            FontDescription fd;
            if (c.IsPrinter && !c.IsSnapshot)
                fd = _FontPrinterDescription;
            else
                fd = _FontDescription;
            try
            {
                using (System.Drawing.Font font = CreateLabelFont(fd))
                {
                    using (Brush brush = new SolidBrush(BorderColor))
                    {
                        using (Brush brushText = CreateLabelTextBrush(c.IsPrinter && !c.IsSnapshot))
                        {
                            // draw the direction arrow
                            var points = cursor.GetAttachedWfmCursoirPoint();
                            if (points != null && points.Length > 0)
                            {
                                Pen p = new Pen(brush, BorderThickness);                                
                                // The box is widened by twice the pen width so the border line
                                // fits around the text.
                                _boxBounds = new RectangleF(_boxBounds.X, _boxBounds.Y, _boxBounds.Width + 2*p.Width, 
                                                            _boxBounds.Height);
                                if (ShowArrow)
                                {
                                    var cap =
                                        new System.Drawing.Drawing2D.AdjustableArrowCap(5, 5);
                                    p.CustomEndCap = cap;
                                }
                                var pointToTest = points[0];
                                // For data whose blocks differ in sample rate and a nonzero block,
                                // the line aims at the last attached point instead of the first.
                                if (IsECR && (AttachedCursor.BlockNr!=0))
                                {
                                    pointToTest = points[points.Length-1];
                                }
                                float px = pointToTest.X;
                                float py = pointToTest.Y;
                                float ax = 0;
                                float ay = 0;
                                // The line starts at the nearest of the box's left edge, right
                                // edge or horizontal center, and at the nearer of top and bottom.
                                // Example: Left 100, Width 50, px 130 compares 30 against 20 and
                                // picks Right (150). The center (125) is only 5 away, so it picks
                                // 125.
                                ax = Math.Abs(_boxBounds.Left - px) < Math.Abs(_boxBounds.Right - px) ? _boxBounds.Left : _boxBounds.Right;
                                ax = Math.Abs(_boxBounds.Left + _boxBounds.Width / 2 - px) < Math.Abs(ax - px) ? _boxBounds.Left + _boxBounds.Width / 2 : ax;
                                ay = Math.Abs(_boxBounds.Top - py) < Math.Abs(_boxBounds.Bottom - py) ? _boxBounds.Top : _boxBounds.Bottom;

                                // check should it draw the semi-transparent border color for PDA
                                Color modifiedBackColor = BackgroundColor;
                                // A transparent white or black background is replaced by the
                                // semi-opaque versions for the border fill only.
                                if(IsBackgroundTransparent)
                                {
                                    if(modifiedBackColor.CompareArgb(Color.White))
                                    {
                                        modifiedBackColor = WhiteAlpha;                                        
                                    }
                                    else if(modifiedBackColor.CompareArgb(Color.Black))
                                    {
                                        modifiedBackColor = BlackAlpha;
                                    }
                                }

                                //Drawing a gradient rectangle may shift the colour, so the label's 
                                //boundary lines are drawn in a separate way.
                                Renderer.DrawBorder(c.graphics, _boxBounds, this.BorderType, modifiedBackColor, 
                                    this.BorderColor, this.BorderThickness);                                
                                LanguageEngine.DrawElements(c.graphics, font, brushText, cachedObjects, GdiTextElements);

                                PointF labelposition = new PointF(ax, ay);
                                LineGraph labelline = new LineGraph(labelposition, pointToTest);
                                float trans = 0;
                                // When the arrow should stop short of the sample, trans is half
                                // the cursor circle size, converted by PixeltoMM. For real
                                // printing it is scaled by printer DPI over screen DPI, for
                                // example 600/96 = 6.25.
                                if (!ArrowHeadToSample)
                                {
                                    trans = Solrilor.Utils.GraphicsHelper.PixeltoMM(c.graphics,
                                        (float)cursor.CircleSize / 2);
                                    if (c.IsPrinter && !c.IsSnapshot)
                                    {
                                        using (Graphics g = base.DrawingSurface.DrawingControl.CreateGraphics())
                                        {
                                            trans = trans * (c.graphics.DpiX / g.DpiX);
                                        }
                                    }
                                }
                        
                                PointF arrowPointed;
                                // Positive offsets walk toward larger x, so the sign is chosen to
                                // step back from the sample toward the box; with trans 0 the line
                                // ends exactly on the sample.
                                if(labelline.X1 < labelline.X2)
                                    arrowPointed = labelline.WalkOnLineFromP2(-trans);
                                else
                                    arrowPointed = labelline.WalkOnLineFromP2(trans);
                                c.graphics.DrawLine(p, new PointF(ax, ay), arrowPointed);
                                p.Dispose();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// A line through two points kept as slope M and intercept B (y = M·x + B). Example: (0,0)
        /// and (4,3) give M = 0.75 and B = 0. A vertical pair gives an infinite M, which the walk
        /// methods handle separately.
        /// </summary>
        public class LineGraph
        {
            private float _x1;
            private float _y1;
            private float _x2;
            private float _y2;
            private float _m;
            private float _b;
            public float X1
            {
                get { return _x1; }
            }
            public float Y1
            {
                get { return _y1; }
            }
            public float X2
            {
                get { return _x2; }
            }
            public float Y2
            {
                get { return _y2; }
            }
            public float M
            {
                get { return _m; }
            }
            public float B
            {
                get { return _b; }
            }
            
            public LineGraph(PointF point1, PointF point2)
            {
                _x1 = point1.X;
                _y1 = point1.Y;
                _x2 = point2.X;
                _y2 = point2.Y;
                float Yspan = _y2 - _y1;
                float Xspan = _x2- _x1;
                _m = Yspan / Xspan;
                _b = _y2 - _m * _x2;
            }

            private float GetXFromY(float y)
            {
                return (y - B) / M;
             }

            private float GetYFromX(float x)
            {
                return x * M + B;
            }
            /// <summary>
            /// Moves a signed distance along the line from P1: the y step is sin(atan M)·offset and
            /// x is solved from the line equation, so the point lies |offset| away.
            /// </summary>
            public PointF WalkOnLineFromP1(float offset)
            {
                float theta=(float)Math.Atan(M);
                float lengthToP2 = (float)Math.Sin(theta) * offset;
                float newY = _y1 + lengthToP2;
                float newX;
                if (M == 0)
                {
                    newX = _x1 + offset;
                }
                else if (float.IsInfinity(M))
                {
                    newX = _x1;
                }
                else
                {
                    newX = GetXFromY(newY);
                }
                return new PointF(newX, newY);
            }

            /// <summary>
            /// Same walk from P2. Example: P2 (4,3) with M 0.75 and offset 5 gives sin 0.6, newY 6
            /// and newX 8, so (8,6), 5 units away.
            /// </summary>
            public PointF WalkOnLineFromP2(float offset)
            {
                var theta = (float)Math.Atan(M);
                float lengthToP2 = (float)Math.Sin(theta) * offset;
                float newY = _y2 + lengthToP2;
                float newX;
                if (M == 0)
                {
                    // A horizontal line would divide by zero in GetXFromY, so x is stepped
                    // directly by the offset.
                    newX = _x2 + offset;
                }
                else if (float.IsInfinity(M))
                {
                    // For a vertical line x stays fixed, and only y moves by the sine term.
                    newX = _x2;
                }
                else
                {
                    newX = GetXFromY(newY);
                }
                return new PointF(newX, newY);
            }
        }

        /// <summary>
        /// A left-button drag asks for the box's top-left at the mouse point minus the grab offset,
        /// marks a drag in progress and repaints. The event is always reported as handled.
        /// </summary>
        public override bool MouseMove(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState, CartesianAxis axis)
        {
            if (e.Button == MouseButtons.Left)
            {
                SetToScreenPos(point.X - dragOfsX, point.Y - dragOfsY);
                SetMouseMoving();
                NeedsRedraw();
            }
            return true;
        }

        /// <summary>
        /// Ignores the request when the waveform has no data source or no time metadata for block
        /// 0. Otherwise it only stores the point; CalculateBoxBounds converts it to offsets on the
        /// next draw.
        /// </summary>
        public override void SetToScreenPos(float x, float y)
        {
            if (cursor.AttachedWaveform.DataSource == null)
            {
                return;
            }
            TimeMetaData tmd = cursor.AttachedWaveform.DataSource.TryGetTimeMetaData(0);
            if (tmd == null)
            {
                return;
            }
            _PosRectX = x;
            _PosRectY = y;
        }

        /// <summary>
        /// The cursor's logical position on the x-axis, stored in the description.
        /// </summary>
        public double TimeFractionCursor
        {
            get { return this.cursor.GetPosition(); }
        }

        /// <summary>
        /// Gets the absolute time cursor.
        /// </summary>
        public DateTime AbsoluteTimeCursor
        {
            // Falls back to DateTime.Now when the x-axis is not a TransAsAxis, when there is no
            // data source, or when block 0 has no time metadata.
            get 
            {
                var axisModde = this._plot.GetXAxis() as TransAsAxis;

                if (axisModde == null)
                    return DateTime.Now;

                if (cursor.AttachedWaveform.DataSource == null)
                    return DateTime.Now;

                TimeMetaData tmd = cursor.AttachedWaveform.DataSource.TryGetTimeMetaData(0);

                if (tmd == null)
                    return DateTime.Now;

                double cursorPos = this.cursor.GetPosition();

                DateTime result = axisModde.DomainToAbsTime(tmd, cursorPos);

                return result;
            }
        }

        /// <summary>
        /// Copies the label's description to the clipboard as an XmlClipboardObject.
        /// </summary>
        public override void CopyToClipboard()
        {
            var o = GetDescription();
            XmlClipboardObject<PlotLabelDescription> xco = new XmlClipboardObject<PlotLabelDescription>(o);
            xco.CopyToClipboard();
        }
    }
}
