/*
 * Draws a frequency-domain plot and its horizontal frequency axis. TransASFFTPlot builds the axis
 * and a trigger strip in CreateXAxis; SetupDrawing then relies on both to attach a hertz number
 * interpreter and register the cursors, so it must run afterwards. The plot's window, log-axis and
 * octave or third-octave settings are passed on to its waveforms and to the axis, and zoom changes
 * go through ScaleCommand on the CommandStack. TransAsFFTXAxis rebuilds its graduation on each
 * pass using one of three layouts: octave or third-octave band lines, the base linear graduation,
 * or a decade-based logarithmic graduation. Changing any of its modes clears the graduation and
 * requests a redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;
using Solrilor.Utils.Command;
using Solrilor.Graph.Scales;
using System.Drawing;
using Solrilor.Graph.Scales.NumberInterpretations;
using Solrilor.Graph.Misc;
using Solrilor.Graph.DataDependency;
using Solrilor.FFT;
using System.Globalization;

namespace Solrilor.Plots
{
    /// <summary>
    /// Frequency plot: the x axis shows hertz, and the trigger strip holds the cursors drawn above
    /// the plot area.
    /// </summary>
    public class TransASFFTPlot : TransASPlotBase
    {
        /// <summary>
        /// Stays null until CreateXAxis runs, so the members that read it depend on that call
        /// having happened.
        /// </summary>
        public TransAsFFTXAxis xAxis;

        #region FFT-spezifisch

        /// <summary>
        /// Created in CreateXAxis; the trigger-strip properties below forward to it and need it to
        /// exist.
        /// </summary>
        TriggerStrip _TriggerStrip;
        /// <summary>
        /// After SetupDrawing this refers to the same instance as _RelativeTimeModelTime; it
        /// formats the cursor A–B difference and is also the axis number interpreter.
        /// </summary>
        TimeSpanInterpreter _RelativeTimeModel;
        TimeSpanInterpreter _RelativeTimeModelTime;
        /// <summary>
        /// Hann window by default; the FftWindow setter requests a redraw whenever this changes.
        /// </summary>
        TFFTWeightingWindow _FFTWindow = TFFTWeightingWindow.Hann;
        /// <summary>
        /// Mirrored onto every waveform and onto the axis by the DoOctaveAnalysis setter; the
        /// getter returns only this field.
        /// </summary>
        bool _DoOctaveAnalysis = false;
        bool _DoTerzAnalysis = false;

        /// <summary>
        /// Passes "Hz" to the base as the unit of the horizontal axis.
        /// </summary>
        public TransASFFTPlot(CommandStack commandStack, WaveformDisplay wfmDisplay)
            : base(commandStack, wfmDisplay, "Hz")
        {
        }

        /// <summary>
        /// Reads and writes the strip's selected waveform directly, so the strip must already
        /// exist.
        /// </summary>
        public override TpcWaveformBase TriggerStripSelected
        {
            get
            {
                return _TriggerStrip.Selected;
            }
            set
            {
                _TriggerStrip.Selected = value;
            }
        }

        public override bool TriggerStripShowStatusLine
        {
            get
            {
                return _TriggerStrip.ShowStatusLine;
            }
            set
            {
                _TriggerStrip.ShowStatusLine = value;
            }
        }

        #endregion

        /// <summary>
        /// Formats cursor A's position with the axis interpreter, so it appears in hertz; returns
        /// an empty string while cursors are hidden.
        /// </summary>
        public override string GetCursorAText()
        {
            if (ShowCursors)
            {
                return this.xAxis.NumberInterpreter.NumberToString(crsA.GetPosition());
            }
            return "";
        }

        public override string GetCursorBText()
        {
            if (ShowCursors)
            {
                return xAxis.NumberInterpreter.NumberToString(crsB.GetPosition());
            }
            return "";
        }

        /// <summary>
        /// Formats B minus A, so the result is negative when cursor B lies left of cursor A.
        /// </summary>
        public override string GetCursorDiffText() //Abstand
        {
            if (ShowCursors)
                return this._RelativeTimeModel.NumberToString(crsB.GetPosition() - this.crsA.GetPosition());
            return "";
        }

        /// <summary>
        /// Always empty for this plot, whether or not cursors are shown.
        /// </summary>
        public override string GetCursorDiffReciprocalText()  //Kehrwert
        {
            return "";
        }


        public override TransAsAxisBase GetXAxis()
        {
            return this.xAxis;
        }

        /// <summary>
        /// Builds the axis on the shared xScaling and places it in the layout. The trigger strip
        /// gets the same scaling and axis so its cursor positions line up with the axis marks.
        /// </summary>
        public override void CreateXAxis(CommandStack commandStack)
        {
            this.xAxis = new TransAsFFTXAxis(Solrilor.Graph.Drawing.CartesianAxis.ScaleSide.Bottom, xScaling, commandStack, this, this);
            this.xAxis.SetAllColors(Color.Black);
            this.xAxis.GraduationMaxLevel = 1;
            this.xAxis.MarkLength = new float[] { 3.9f, 2.1f, 1.1f };  // the reference should be "normal" with 2.1, the first graduation level (text markers) is higher by 1.7
            this.xAxis.MarksFontFamilyName = "Arial Narrow";
            this.xAxis.MarksFontEmSize = 8;
            this.xAxis.LabelFontFamilyName = "Arial Narrow";
            this.xAxis.LabelFontEmSize = 9;
            this.layout.Add(this.xAxis, 2, 2, 0, 2);
            // Placeholder label; most graduation passes in TransAsFFTXAxis.CalculateGraduation
            // replace it with a frequency label.
            this.xAxis.Label = ResUIPlot.TimeS;
            this._TriggerStrip = new TriggerStrip(commandStack, this);
            this._TriggerStrip.XScaling = this.xScaling;
            this._TriggerStrip.XAxis = this.xAxis;
            // The strip takes layout span (0, 0, 0, 2), the same span that IsMouseInTriggerStrip
            // tests.
            this.layout.Add(this._TriggerStrip, 0, 0, 0, 2);
            // Right-clicks on the strip are re-raised as this plot's TriggerStripRightClicked
            // event.
            _TriggerStrip.RightClicked += (sender, e) => RaiseTriggerStripRightClicked(e);
        }

        /// <summary>
        /// The base call runs first; after it, xAxis receives the hertz interpreter and crsA, crsB
        /// and each crsC are added to the strip.
        /// </summary>
        public override void SetupDrawing(CommandStack commandStack, string XAxisSIUnit)
        {
            base.SetupDrawing(commandStack, XAxisSIUnit);

            this._RelativeTimeModelTime = new TimeSpanInterpreter();
            this._RelativeTimeModelTime.PhysUnit = PhysicalUnit.Hertz;
            this._RelativeTimeModel = this._RelativeTimeModelTime;
            this.xAxis.NumberInterpreter = this._RelativeTimeModel;  // Abstand als gesuchte Zeit in der jeweiligen Einheit angezeigt.

            this._TriggerStrip.Cursors.Add(this.crsA);             //Cursor dem TriggerStrip in der Reihenfolge zur Darstellung hinzufügen
            this._TriggerStrip.Cursors.Add(this.crsB);
            for (int i = 0; i < crsC.Length; i++)
            {
                this._TriggerStrip.Cursors.Add(this.crsC[i]);
            }
            // Cursor A is flagged Harmonic and the additional-cursor count is reset to zero for
            // this plot.
            this.crsA.Harmonic = true;
            NumAddCrs = 0;
        }

        /// <summary>
        /// Builds the horizontal cursor band against this plot's axis and strip. All horizontal
        /// cursors, A, B and each C, start at position 0.1.
        /// </summary>
        protected override HorizontalBand CreateHorizontalBand()
        {
            HorizontalBand hBand = new HorizontalBand(this.xAxis, this._TriggerStrip, this.CommandStack, this);
            hBand.ShowTriggerLines = false;                        // muss ausgeschaltet werden, ansonsten läuft die Zeit bis zum Trigger hoch.
            hBand.ShowHorizontalCursors = this.ShowHorizontalCursors;
            hBand.CrsAHorizontal.Position = 0.1;
            hBand.CrsBHorizontal.Position = 0.1;
            for (int index = 0; index < hBand.CrsCHorizontal.Length; index++)
                hBand.CrsCHorizontal[index].Position = 0.1;
            return hBand;
        }

        /// <summary>
        /// Non-finite bounds are ignored, leaving the current scaling untouched. Otherwise the
        /// domain is set and the mapping is stretched so the full range fits inside the screen
        /// range minus 2 units.
        /// </summary>
        protected override void SetFullScaleX(double min, double max)
        {
            if (double.IsInfinity(min) || double.IsInfinity(max) || double.IsNaN(min) || double.IsNaN(max))
                return;
            xAxis.SetDomain(min, max);

            var r = xAxis.AxisScaling.ScreenRange;
            // Worked example: a screen range of 0 to 202 gives factor 202 / 200 = 1.01, so the
            // mapping is stretched by 1 %. Math.Abs keeps the factor positive when the range is
            // reversed.
            double factor = Math.Abs((r.Last - r.First) / (r.Last - r.First - 2));
            var range = xAxis.AxisScaling.Mapping.Stretch(factor);
            ScaleCommand command = new ScaleCommand(this.xAxis.AxisScaling, range.First, range.Last);
            // Breaking merging before and after keeps this rescale as its own undo step, instead
            // of letting it fold into neighbouring commands.
            CommandStack.BreakMerging();
            CommandStack.ExecuteCommand(command);
            //Undo- und Redoschritte trennen
            CommandStack.BreakMerging();
        }

        /// <summary>
        /// Unlike SetFullScaleX, this neither validates the bounds nor adds a margin; it applies
        /// min and max exactly as one undoable step.
        /// </summary>
        public override void scaleX(double min, double max)
        {
            ScaleCommand command = new ScaleCommand(xAxis.AxisScaling, min, max);
            CommandStack.BreakMerging();
            CommandStack.ExecuteCommand(command);
            //Undo- und Redoschritte trennen
            CommandStack.BreakMerging();
        }

        /// <summary>
        /// A removed waveform is also dropped from the trigger strip, so the strip does not keep a
        /// stale selection or entry.
        /// </summary>
        protected override void ElementRemoved(DrawingElement drawingElement)
        {
            base.ElementRemoved(drawingElement);

            if (drawingElement is TpcWaveformBase)
                this._TriggerStrip.RemoveWaveforms((TpcWaveformBase)drawingElement);
        }

        /// <summary>
        /// The setter passes the same holder to both the base and the axis scaling, so both share
        /// one domain value.
        /// </summary>
        public override ValueHolder<Interval<double>> XAxisDomainValueHolder
        {
            get
            {
                return base.XAxisDomainValueHolder;
            }
            set
            {
                base.XAxisDomainValueHolder = value;
                xAxis.AxisScaling.DomainValueHolder = value;
            }
        }

        public TFFTWeightingWindow FftWindow
        {
            get { return _FFTWindow; }
            set
            {
                _FFTWindow = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Switching this swaps the axis between logarithmic and linear mapping, and may first move
        /// a non-positive domain (see TransAsFFTXAxis.Log).
        /// </summary>
        public bool LogAxis
        {
            get
            {
                return xAxis.Log;
            }
            set
            {
                xAxis.Log = value;
            }
        }

        /// <summary>
        /// The setter pushes the flag to each current waveform and then to the axis. The axis
        /// clears its graduation and invalidates the plot.
        /// </summary>
        public bool DoOctaveAnalysis
        {
            get { return _DoOctaveAnalysis; }
            set
            {
                _DoOctaveAnalysis = value;
                foreach (TpcFftWaveformBase osciloOrFFT in GetWaveforms())
                {
                    osciloOrFFT.DoOctaveAnalysis = value;
                }
                this.xAxis.OctaveAnalysis = this.DoOctaveAnalysis;
            }
        }

        /// <summary>
        /// Same pattern as DoOctaveAnalysis, for third-octave bands. The axis setter clears the
        /// graduation and requests a redraw.
        /// </summary>
        public bool DoTerzAnalysis
        {
            get { return _DoTerzAnalysis; }
            set
            {
                _DoTerzAnalysis = value;
                foreach (TpcFftWaveformBase osciloOrFFT in GetWaveforms())
                {
                    osciloOrFFT.DoTerzAnalysis = value;
                }
                this.xAxis.TerzAnalysis = this.DoTerzAnalysis;
            }
        }

        private void SetXAxisTerzAnalysis()
        {
            if (this.DoOctaveAnalysis == false && this.DoTerzAnalysis == false)
            {
                this.xAxis.TerzAnalysis = false;
                this.xAxis.OctaveAnalysis = false;
            }
            else
            {
                this.xAxis.TerzAnalysis = this.DoTerzAnalysis;
                this.xAxis.OctaveAnalysis = this.DoOctaveAnalysis;
            }
        }

        /// <summary>
        /// Temporarily switches the page unit to millimetres so the point conversion matches the
        /// units of the layout bounds. The unit is restored before the bounds test, so the caller's
        /// Graphics is left as it was.
        /// </summary>
        public override bool IsMouseInTriggerStrip(Point p, Graphics g)
        {
            PointF[] ap = new PointF[] { p };
            var old_pageunit = g.PageUnit;
            g.PageUnit = GraphicsUnit.Millimeter;
            GraphicsHelper.TransformPoints(g, System.Drawing.Drawing2D.CoordinateSpace.Page, System.Drawing.Drawing2D.CoordinateSpace.Device, ap);
            g.PageUnit = old_pageunit;
            // Span (0, 0, 0, 2) is where CreateXAxis placed the trigger strip.
            return layout.GetCellSpanBounds(0, 0, 0, 2).Contains(ap[0]);
        }
    }

    /// <summary>
    /// Horizontal frequency axis. It draws band lines for octave or third-octave analysis, decade
    /// lines in log mode, and otherwise the base linear graduation.
    /// </summary>
    public class TransAsFFTXAxis : TransAsAxisBase
    {
        private bool _TerzAnalysis = false;
        private bool _OctaveAnalysis = false;
        private bool _log = false;
        /// <summary>
        /// Limits set by CalcHLogGraduation; AddGraduation drops any value outside this closed
        /// range.
        /// </summary>
        private double _GradMin;
        private double _GradMax;
        /// <summary>
        /// Read by RevisitTerzOctaveGraduationTexts when it decides which band lines get text.
        /// </summary>
        private GridType _type;

        public TransAsFFTXAxis(ScaleSide side, CartesianAxisScaling axisScaling, CommandStack commandStack, DrawingElement ParentElement, TransASPlotBase plot)
            : base(side, axisScaling, commandStack, ParentElement, plot)
        {
        }

        /// <summary>
        /// Nur für den Test
        /// </summary>
        public GridType GridType
        {
            get { return _type; }
            // Clearing the graduation makes the next pass rebuild it for the new grid type.
            set
            {
                _type = value;
                this.graduation = null;
                this.NeedsRedraw();
            }
        }

        /// <summary>
        /// Band analysis takes precedence over Log, so log mode only applies when both octave and
        /// third-octave analysis are off. In log mode the graduation is reset first, and a vertical
        /// axis raises InvalidOperationException.
        /// </summary>
        protected override void CalculateGraduation(DrawingContext c)
        {
            if (this.OctaveAnalysis || this.TerzAnalysis)
            {
                // check if labels can be printed in the center of the octave.
                bool underflow = CalculateTerzOctaveGraduation(c);
                string roundedText = RevisitTerzOctaveGraduationTexts(this.graduation, underflow);
                // In band modes the label always shows plain Hz, without a prefix derived from the
                // rounded texts.
                this.Label = string.Format(ResUIPlot.Frequency0, "Hz");
            }
            else if (this._log == false)
            {
                base.CalculateGraduation(c);
                string roundedText = this.RevisitGraduationTexts(graduation);
                // The rounded text returned by the base revisit step is inserted into the
                // frequency label.
                this.Label = string.Format(ResUIPlot.Frequency0, roundedText);
            }
            else
            {
                this.graduation = new ScaleGraduation();
                if (this.IsVertical)
                    throw new InvalidOperationException();
                else
                    this.CalcHLogGraduation(c);
            }
        }

        /// <summary>
        /// Rewrites band-line texts on a horizontal axis and returns the common rounded text; a
        /// vertical axis returns an empty string and keeps its texts.
        /// </summary>
        protected string RevisitTerzOctaveGraduationTexts(ScaleGraduation graduation, bool skipBandFrequencies)
        {
            if (!this.IsVertical)
            {
                List<double> allTexts = new List<double>();
                double roundingGrid = 0;

                // Collects level-0 values, plus level-1 values in band modes, for a joint
                // rounding. The rounding grid of the last collected line wins.
                for (int i = 0; i < graduation.Count; i++)
                {
                    if (graduation[i].Level == 0)
                    {
                        roundingGrid = graduation[i].RoundingGrid;
                        allTexts.Add(graduation[i].Value);
                    }
                    else if (this.OctaveAnalysis || this.TerzAnalysis)
                    {
                        if (graduation[i].Level == 1)
                        {
                            roundingGrid = graduation[i].RoundingGrid;
                            allTexts.Add(graduation[i].Value);
                        }
                    }
                }
                string[] roundedValues;
                string roundedText;
                numberInterpreter.NumbersToString(allTexts.ToArray(), -roundingGrid, CultureInfo.CurrentCulture, out roundedValues, out roundedText);

                PointF scaleEndPointFirst, scaleEndPointLast;
                GetScaleEndPoints(out scaleEndPointFirst, out scaleEndPointLast);
                MarkPlacement markPlacement = new MarkPlacement(this.axisScaling.Mapping, scaleEndPointFirst, scaleEndPointLast);

                // Each line gets an SI prefix chosen from its own value. The value is divided by
                // the prefix scale and printed with one digit when the scale is 1000 and with none
                // otherwise, then the prefix symbol is appended.
                for (int i = 0; i < graduation.Count; i++)
                {
                    PhysicalUnitPrefix prefix = _PhysicalUnit.FindPrefix(graduation[i].Value);
                    // convert to SI value
                    double scale = prefix.Scale;
                    string rounded = Solrilor.Utils.StringUtils.NumberToString(graduation[i].Value / scale, Utils.NumberFormattingMode.Dynamic, 0, scale == 1000 ? 1 : 0);
                    rounded = rounded.Trim();
                    rounded += prefix.Symbol;
                    PointF pos = markPlacement.GetMarkPosition(graduation[i].Value);
                    // Lines whose mark lies outside the drawn scale end points keep their old
                    // text.
                    if (scaleEndPointFirst.X <= pos.X && pos.X <= scaleEndPointLast.X)
                    {
                        // Taken together these conditions give text only to level-2 lines, and
                        // only in band modes. For level 2 the middle condition always holds,
                        // whatever the grid type or flag.
                        if (graduation[i].Level != 0)
                            if (this.GridType != GridType.Minor || skipBandFrequencies == true || !((this.OctaveAnalysis || this.TerzAnalysis) && graduation[i].Level == 1))
                                if (this.OctaveAnalysis || this.TerzAnalysis)
                                    if (graduation[i].Level == 2)
                                    {
                                        graduation[i].Text = I18N.ControlsFactory.NormalizeInvisibleNoBreakingSpace(rounded);
                                    }
                    }
                }
                return roundedText;
            }

            return "";
        }

        /// <summary>
        /// Berechnung der Graduierungslinien bzw. Texten für die LzF-Analyse
        /// </summary>
        private bool CalculateTerzOctaveGraduation(DrawingContext c)
        {
            using (Font markFont = CreateMarkFont())
            {
                PointF scaleEndPointFirst;
                PointF scaleEndPointLast;
                this.GetScaleEndPoints(out scaleEndPointFirst, out scaleEndPointLast);
                MarkPlacement markPlacement = new MarkPlacement(this.axisScaling.Mapping, scaleEndPointFirst, scaleEndPointLast);
                double oneDigitWidth;
                double digitWidth;
                bool skipFrequencyBandCenter;
                List<int> graduationLinesExcludedAtTheLeft = new List<int>();

                // The width of "m" is the minimum gap allowed between adjacent labels.
                SizeF sizef = c.graphics.MeasureText("m", markFont);
                oneDigitWidth = sizef.Width;
                sizef = c.graphics.MeasureText("1000", markFont);
                digitWidth = sizef.Width + oneDigitWidth;
                skipFrequencyBandCenter = false;
                graduationLinesExcludedAtTheLeft = new List<int>();

                ScaleGraduation g;
                if (this.OctaveAnalysis)
                {
                    g = ScaleGraduation.CreateOctaveLines(false, this.TerzAnalysis, this.OctaveAnalysis);
                }
                else
                {
                    g = ScaleGraduation.CreateTerzLines(false, this.TerzAnalysis, this.OctaveAnalysis);
                }

                // With fewer than two lines there is no gap to measure, so band centres are not
                // skipped.
                if (g.Count >= 2)
                {
                    RevisitGraduationTexts(g);

                    sizef = c.graphics.MeasureText(g[0].Text, markFont);
                    var previousLabelWidth = sizef.Width;
                    var previousGraduationPos = markPlacement.GetMarkPosition(g[0].Value);
                    var minGap = float.PositiveInfinity;

                    if (previousGraduationPos.X < scaleEndPointFirst.X)
                    {
                        graduationLinesExcludedAtTheLeft.Add(0);
                    }

                    for (int i = 1; i < g.Count; i++)
                    {
                        sizef = c.graphics.MeasureText(g[i].Text, markFont);
                        var currentLabelWidth = sizef.Width;
                        var currentGraduationPos = markPlacement.GetMarkPosition(g[i].Value);
                        if (currentGraduationPos.X < scaleEndPointFirst.X)
                        {
                            graduationLinesExcludedAtTheLeft.Add(i);
                        }
                        // The gap runs from the right edge of the previous label to the left edge
                        // of the current one, with each label centred on its mark.
                        var gap = (currentGraduationPos.X - currentLabelWidth / 2) - (previousGraduationPos.X + previousLabelWidth / 2);
                        if (gap < minGap)
                        {
                            minGap = gap;
                        }
                        // Once a gap is too small the rest are not measured, because the result is
                        // already decided.
                        if (minGap < oneDigitWidth)
                            break;
                        previousLabelWidth = currentLabelWidth;
                        previousGraduationPos = currentGraduationPos;
                    }
                    // There is 4 units of slack. Example: with an "m" width of 6 and a minimum gap
                    // of 3, 3 + 4 ≥ 6, so band centres are still skipped.
                    if (minGap + 4 >= oneDigitWidth)
                    {
                        // we can print frequency values in the "center" of each octave.
                        skipFrequencyBandCenter = true;
                    }
                }

                if (this.OctaveAnalysis)
                {
                    this.graduation = ScaleGraduation.CreateOctaveLines(skipFrequencyBandCenter, this.TerzAnalysis, this.OctaveAnalysis);
                }
                else
                {
                    // When centres are skipped, third-octave lines are built with the third-octave
                    // flag off and the octave flag on.
                    this.graduation = ScaleGraduation.CreateTerzLines(skipFrequencyBandCenter,
                        !skipFrequencyBandCenter && this.TerzAnalysis,
                        skipFrequencyBandCenter || this.OctaveAnalysis);
                }

                if (graduationLinesExcludedAtTheLeft.Count > 0)
                {
                    // Lines left of the scale start come first in value order. They are removed as
                    // one run, starting at the first index found in the trial layout.
                    this.graduation.RemoveRange(graduationLinesExcludedAtTheLeft[0], graduationLinesExcludedAtTheLeft.Count);
                }

                return skipFrequencyBandCenter;
            }
        }

        /// <summary>
        /// Level-0 and level-1 texts are always drawn. Level-2 texts are drawn only in band modes,
        /// and deeper levels never are. Texts sit one level-0 mark length away from the axis when
        /// marks are shown.
        /// </summary>
        protected override void DrawScaleTexts(DrawingContext c, PointF markDirection, List<MarkInfo> marks)
        {
            try
            {
                if (this.showTexts)
                {
                    // Erzeuge Schriftart für Zeit-/Frequenz-/Wegs-Skala
                    using (Font markFont = CreateMarkFont())
                    {
                        // Erzeuge Brush um Fonts zu färben
                        using (Brush markTextBrush = CreateMarkTextBrush())
                        {
                            float markDist = this.showMarks ? this.GetMarkLength(0) : 0;

                            foreach (MarkInfo markInfo in marks)
                            {
                                if (this.OctaveAnalysis || this.TerzAnalysis)
                                {
                                    if (markInfo.Line.Level == 2)
                                    {
                                        string sText = markInfo.Line.Text;
                                        DrawGraduationText(c.graphics, sText, markFont, markTextBrush, markInfo.Position, markDirection, markDist);
                                        continue;
                                    }
                                }
                                if (markInfo.Line.Level <= 1)
                                {
                                    string sText = markInfo.Line.Text;
                                    DrawGraduationText(c.graphics, sText, markFont, markTextBrush, markInfo.Position, markDirection, markDist);
                                }
                            }
                        }
                    }
                }
            }
            catch (System.OverflowException)
            {
            }
        }

        /// <summary>
        /// Sets a graduation in the graph. This function calls the
        /// overloaded function with the correct grid size taken from
        /// the parameters.
        /// </summary>
        /// <param name="x">Value of the graduation</param>
        /// <param name="text">Has this graduation a text display?</param>
        private void AddGraduation(double x, bool text, int level)
        {
            this.AddGraduation(x, text, level, x);
        }

        /// <summary>
        /// Sets a graduation in the graph.
        /// </summary>
        /// <param name="x">Value of the graduation</param>
        /// <param name="text">Has this graduation a text display?</param>
        /// <param name="grid">Size of the rounding grid</param>
        private void AddGraduation(double x, bool text, int level, double grid)
        {
            // Values outside _GradMin to _GradMax are dropped silently, so callers may step past
            // either end.
            if (this._GradMin <= x && x <= _GradMax)
            {
                if (text)
                {
                    PhysicalUnitPrefix prefix = _PhysicalUnit.FindPrefix(x);
                    // Text is the value divided by its SI prefix scale, formatted by the axis
                    // interpreter, with the prefix symbol appended.
                    string at = this.numberInterpreter.NumberToString(x / prefix.Scale, x / prefix.Scale, CultureInfo.CurrentCulture) + prefix.Symbol;
                    this.graduation.Add(new GraduationLine(x, at, grid, level));
                }
                else
                {
                    this.graduation.Add(new GraduationLine(x, "", grid, level));
                }
            }
        }

        private void CalcTerzGraduation(DrawingContext c)
        {
            using (Font markFont = CreateMarkFont())
            {
            }
        }

        /// <summary>
        /// Calculates the graduation for a log scale in h or x
        /// </summary>
        private void CalcHLogGraduation(DrawingContext c)
        {
            using (Font markFont = CreateMarkFont())
            {
                SizeF sizef = c.graphics.MeasureText("0123", markFont);
                double textMinDist = sizef.Width * 2;
                // hole Anfangs- und Endwert

                Solrilor.Graph.Mappings.IntervalBijection mapping = axisScaling.Mapping;
                Interval<double> domainB = mapping.DomainB;
                double gradMin = domainB.First;
                domainB = mapping.DomainB;
                double gradMax = domainB.Last;
                if (gradMin > gradMax)
                {
                    double tmp = gradMin;
                    gradMin = gradMax;
                    gradMax = tmp;
                }
                // A non-positive bound has no logarithm, so the method returns with the graduation
                // its caller left empty.
                if (gradMin <= 0 || gradMax <= 0)
                    return;

                _GradMin = gradMin;
                _GradMax = gradMax;

                // Differenz der Anfangs- und Endwerte in dekadisch-logarithmischer Darstellung
                double ldiff = Math.Log10(gradMax / gradMin);

                // Umrechnen des Anzeigebereichs der Zeitdomäne in einen Wert zwischen 0 und 1:
                domainB = mapping.DomainA;
                // This is the span of the mapping's A domain per decade, which the spacing tests
                // below compare with text widths.
                double deltaneu = Math.Abs(domainB.Last - domainB.First) / ldiff;
                // Gitternetzlinien setzen
                if (gradMax / gradMin < 10)
                {
                    // Zu wenig Dekaden, verwende normales Gitter
                    base.CalculateGraduation(c);
                    string roundedText = this.RevisitGraduationTexts(graduation);
                    this.Label = string.Format(ResUIPlot.Frequency0, roundedText);
                }
                else
                {
                    // Decades are too tight for labels: a major line is drawn every gridIncr
                    // decades.
                    if (deltaneu < textMinDist * 3)
                    {
                        // wir benötigen für Log-Skala minimal mindestabstand die drei facke von Text
                        // da 1 dekade belegt bereich von "1 bis 0" => kürzester Abstand
                        // in Dekaden pro Intervall gemessen
                        int gridIncr = (int)Math.Round(textMinDist / deltaneu);

                        if (gridIncr < 1)
                            gridIncr = 1;

                        int curGrid;
                        double curGridExp;
                        curGrid = (int)Math.Floor(Math.Log10(gradMin));
                        // Auf einen Wert runden, der an einem vollen Gitterintervall liegt
                        // verhindert Probleme, wenn der Anfangswert sehr klein gelesen wird (z.B. 1.0e-154 statt 1.0e-155)
                        // Es wird nun immer der Wert vor dem Anfangswert als Ausgangswert benutzt.
                        curGrid = ((int)Math.Floor((double)curGrid / gridIncr)) * gridIncr;
                        // Anfangswert = 10^(kleinst möglichem curGrid)
                        double curGradVal = Math.Pow(10.0, curGrid);
                        double increment = Math.Pow(10.0, gridIncr);
                        // Es wird bewußt hier nicht verglichen (curGradVal > Anfangswert), da die Ungenauigkeiten sonst
                        //  bei gridIncr > 1 dazu führen können, daß es nicht einen Haupt Gitternetzstrich am Anfang gibt
                        //  sondern doch einen.
                        if (curGradVal > curGrid)
                            curGradVal /= increment;
                        // Major values below gradMin are dropped by AddGraduation's range check.
                        while (curGradVal <= gradMax)
                        {
                            AddGraduation(curGradVal, true, 0);
                            if (gridIncr == 1)
                            { // Eine Dekade
                                // With single-decade steps, the multiples 1 to 9 are added only
                                // when a decade spans at least 15 units.
                                if (deltaneu >= 15)
                                {
                                    for (int inc2 = 1; inc2 <= 9; inc2++)
                                    {
                                        double stickVal = curGradVal * inc2;
                                        if (gradMin <= stickVal && stickVal <= gradMax)
                                            AddGraduation(stickVal, false, 1, curGradVal);
                                    }
                                }
                            }
                            else
                            { // Mehr als eine Dekade
                                if (gridIncr <= 3)
                                {
                                    // Wir zeigen die nächsten 1-2 Dekadenwerte
                                    double stickVal = curGradVal * 10;
                                    AddGraduation(stickVal, false, 1);
                                    if (gridIncr > 2)
                                    {
                                        stickVal *= 10;
                                        AddGraduation(stickVal, false, 1);
                                    }
                                }
                            }
                            curGradVal *= increment;
                        }
                    }
                    else
                    {
                        // Wide decades: each decade gets a labelled line, plus level-0 lines at 2
                        // to 9 times the decade value.
                        double cGradVal = Math.Floor((Math.Log10((double)gradMin)));

                        // Auf einen Wert runden, der an einem vollen Gitterintervall liegt
                        // verhindert Probleme, wenn der Anfangswert sehr klein gelesen wird (z.B. 1.0e-154 statt 1.0e-155)
                        // Es wird nun immer der Wert vor dem Anfangswert als Ausgangswert benutzt.
                        double curGradVal = Math.Pow(10.0, cGradVal);

                        // Es wird bewußt hier nicht verglichen (curGradVal > Anfangswert), da die Ungenauigkeiten sonst
                        //  bei gridIncr > 1 dazu führen können, daß es nicht einen Haupt Gitternetzstrich am Anfang gibt
                        //  sondern doch einen.
                        if (curGradVal > cGradVal)
                            curGradVal /= 10.0;
                        while (curGradVal <= gradMax)
                        {
                            AddGraduation(curGradVal, true, 0);
                            for (int inc = 2; inc <= 9; inc++)
                            {
                                double stickVal = curGradVal * inc;
                                // A multiple is labelled only if its distance from the previous
                                // multiple exceeds the width of "0123". Example: with deltaneu
                                // 200, 2 is labelled (0.301 × 200 ≈ 60), while 9 (0.051 × 200 ≈
                                // 10) is usually not.
                                if ((Math.Log10(inc) - Math.Log10(inc - 1)) * deltaneu > sizef.Width)
                                {
                                    AddGraduation(stickVal, true, 0, curGradVal);
                                }
                                else
                                {
                                    AddGraduation(stickVal, false, 0, curGradVal);
                                }
                            }
                            curGradVal *= 10.0;
                        }
                    }
                    // Both decade paths end with the fixed hertz label.
                    Label = ResUIPlot.FrequencyHz;
                }
            }
        }

        /// <summary>
        /// Shared by all instances; FindPrefix on it supplies the scale and symbol used in the
        /// graduation texts.
        /// </summary>
        private static PhysicalUnit _PhysicalUnit = PhysicalUnit.SIUnit("", 1, 1e12);

        public bool TerzAnalysis
        {
            get
            {
                return _TerzAnalysis;
            }
            set
            {
                // Clearing the graduation makes the next pass rebuild it with or without
                // third-octave bands.
                _TerzAnalysis = value;
                TransASFFTPlot plot = this.ParentElement as TransASFFTPlot;
                if (plot != null)
                {
                    NeedsRedraw();
                }
                this.graduation = null;
                NeedsRedraw();
            }
        }

        public bool OctaveAnalysis
        {
            get
            {
                return _OctaveAnalysis; ;
            }
            set
            {
                // Besides clearing the graduation, this invalidates the whole parent plot when the
                // parent is a TransASFFTPlot.
                _OctaveAnalysis = value;
                TransASFFTPlot plot = this.ParentElement as TransASFFTPlot;
                if (plot != null)
                {
                    plot.InvalidatePlot();
                }
                this.graduation = null;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Log oder Linear
        /// </summary>
        public bool Log
        {
            get
            {
                return _log;
            }
            set
            {
                // Acts only on a real change. Turning log on first moves a non-positive domain
                // into a positive one, then installs a logarithmic mapping.
                if (_log != value)
                {
                    _log = value;
                    if (_log == true)
                    {
                        // Example: a domain of 0 to 20000 becomes 2 to 20000, four decades below
                        // the upper end; a domain ending at or below 0 becomes 10 to 100000.
                        if (axisScaling.Domain.Last <= 0)
                            axisScaling.DomainValueHolder.Value = new Interval<Double>(10, 100000);
                        else if (axisScaling.Domain.First <= 0)
                            axisScaling.DomainValueHolder.Value = new Interval<Double>(axisScaling.Domain.Last / 10000.0, axisScaling.Domain.Last);
                        axisScaling.Mapping = new Solrilor.Graph.Mappings.LogarithmicMapping(0, 1, 10, 100000);
                    }
                    else
                    {
                        axisScaling.Mapping = new Solrilor.Graph.Mappings.LinearMapping(0, 1, 0, 100000);
                    }
                }
            }
        }
    }

}
