/*
 * Builds an XY plot whose x axis label follows a chosen reference curve, plus a grid that draws
 * and hit-tests trigger markers. TransASXYPlot creates its x axis and a TriggerStrip in
 * CreateXAxis and places them in layout cells that its mouse tests check again later. Setting
 * XRefCurve subscribes to that curve's data changes, so the axis label is rebuilt whenever its
 * data changes. CreateXAxis has to run before the trigger strip properties, CreateHorizontalBand
 * and the scaling methods, because they all use xAxis or _TriggerStrip. TriggerGrid draws one
 * vertical line for each visible trigger of its TriggerStrip and raises TriggerDoubleClicked for
 * the trigger that PointTest last found under the mouse.
 */
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using static Solrilor.Graph.Drawing.CartesianAxis;
using Solrilor.Graph.Scales;
using Solrilor.Utils;
using Solrilor.Utils.Command;

using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Windows.Forms;

using ResUIPlot = Solrilor.Plots.ResUIPlot;
using Solrilor.Plots;

namespace Solrilor.Plots
{
	/// <summary>
	/// XYPlot
	/// </summary>
	public class TransASXYPlot : TransASPlotBase
	{
        /// <summary>
        /// Stays null until CreateXAxis runs; XRefCurve, the scaling methods and both mouse tests
        /// use it without a null check.
        /// </summary>
        public TransAsXYAxis xAxis;
        /// <summary>
        /// Created in CreateXAxis, so TriggerStripSelected, TriggerStripShowStatusLine and
        /// ElementRemoved fail if they are used before then.
        /// </summary>
        TriggerStrip _TriggerStrip;

        #region Constructor

        /// <summary>
        /// The constructor builds neither the x axis nor the trigger strip; those exist only after
        /// CreateXAxis has been called.
        /// </summary>
        public TransASXYPlot(CommandStack commandStack, WaveformDisplay wfmDisplay):
            base(commandStack, wfmDisplay, "")
		{
        }

        #endregion

        #region Properties

        /// <summary>
        /// Forwards to the trigger strip created in CreateXAxis, so the plot keeps no selection of
        /// its own.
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

        public TpcWaveformBase XRefCurve
        {
            get
            {
                return xAxis.XRef;
            }

            set
            {
                // The handler is moved from the previous curve's data source to the new one, so
                // only the current reference curve is followed.
                if (xAxis.XRef != null && xAxis.XRef.DataSource != null)
                    xAxis.XRef.DataSource.DataChanged -= DataSource_OnDataChanged;
                xAxis.XRef = value;
                if (xAxis.XRef != null)
                    xAxis.XRef.DataSource.DataChanged += DataSource_OnDataChanged;

                // Rebuilding the label here makes a change of curve show at once; setting null
                // takes the else branch of UpdateXAxisLabel and empties the label.
                UpdateXAxisLabel();
            }
        }

        public override Solrilor.Graph.DataDependency.ValueHolder<Solrilor.Graph.Misc.Interval<double>> XAxisDomainValueHolder
        {
            get
            {
                return base.XAxisDomainValueHolder;
            }

            set
            {
                base.XAxisDomainValueHolder = value;
                // Passes the same holder to the axis scaling, so the base plot and the x axis
                // share one domain object and do not drift apart.
                xAxis.AxisScaling.DomainValueHolder = value;
            }
        }
        #endregion

        /// <summary>
        /// Detaches the handler and clears the reference without rebuilding the label, so the last
        /// label stays on screen, unlike setting XRefCurve to null, which empties it.
        /// </summary>
        public void DisposeXYRef()
        {
            if (xAxis.XRef != null && xAxis.XRef.DataSource != null)
                xAxis.XRef.DataSource.DataChanged -= DataSource_OnDataChanged;
            xAxis.XRef = null;
        }

        #region Mouse utilities

        public override bool IsMouseInXRuler(Point p, Graphics g)
		{
			PointF[] ptF = { p };
			GraphicsUnit orgUnit = g.PageUnit;
			// The page unit is switched to millimeters only for the transform and is restored
			// right after, so the caller's Graphics keeps its settings.
			g.PageUnit = GraphicsUnit.Millimeter;
			Solrilor.Utils.GraphicsHelper.TransformPoints(g, CoordinateSpace.Page, CoordinateSpace.Device, ptF);
			g.PageUnit = orgUnit;
			// This cell span is the one CreateXAxis gives the x axis, so a hit here means the
			// point lies on the axis.
			return layout.GetCellSpanBounds(2,2,0,2).Contains(ptF[0]);
		}

		public override bool IsMouseInTriggerStrip(Point p, Graphics g)
		{
			PointF[] ptF = { p };
			GraphicsUnit orgUnit = g.PageUnit;
			g.PageUnit = GraphicsUnit.Millimeter;
			Solrilor.Utils.GraphicsHelper.TransformPoints(g, CoordinateSpace.Page, CoordinateSpace.Device, ptF);
			g.PageUnit = orgUnit;
			// Same conversion as IsMouseInXRuler, tested against the span CreateXAxis gives the
			// trigger strip.
			return layout.GetCellSpanBounds(0,0,0,2).Contains(ptF[0]);
		}

        #endregion

        #region implement IcursorResults

        /// <summary>
        /// All three cursor texts are empty; SetupDrawing also sets NumAddCrs to zero and turns
        /// ShowCursors off for this plot.
        /// </summary>
        public override string GetCursorAText()
        {
            return "";
        }

        public override string GetCursorBText()
        {
            return "";
        }

        public override string GetCursorDiffText()
        {
            return "";
        }
        #endregion

        #region Add curve

		protected override void Add(
            Solrilor.Graph.Drawing.DrawingElement element, 
            object containerData)
        {
            TpcWaveformBase curve = element as TpcWaveformBase;
            if (curve != null)
            {
                // Waveforms go through AddCurve at point (0,0) with true and -1; any other element
                // falls through to the base Add.
                AddCurve(curve, new Point(0, 0), true, -1);
            }
            else
                base.Add(element, containerData);
        }

        #endregion

        #region XAxis handling

        /// <summary>
        /// Attached only to the current reference curve's data source by XRefCurve, so the label
        /// follows renames and metadata changes of that curve.
        /// </summary>
        void DataSource_OnDataChanged(Object sender, EventArgs e)
        {
            UpdateXAxisLabel();
        }

        /// <summary>
        /// Prefers amplitude metadata over the plain source name. For example, with no metadata,
        /// name "U1" and reference "R", the label is "U1(R)"; with metadata NameOnly "Voltage" and
        /// PhysicalUnit "V" and no reference, it is "Voltage  [V]", with two spaces before the
        /// unit.
        /// </summary>
        private void UpdateXAxisLabel()
        {
            if (xAxis.XRef != null && xAxis.XRef.DataSource != null)
            {
                string name = xAxis.XRef.DataSource.Name ;

                var axisName = xAxis.XRef.DataSource.TryGetAmplitudeMetaData();

                if (axisName == null)
                {
                    if (String.IsNullOrEmpty(xAxis.XRef.Reference))
                        xAxis.Label = name;
                    else
                        xAxis.Label = name + "(" + xAxis.XRef.Reference + ")";
                    // Returning here stops the metadata branch below from running while axisName
                    // is null.
                    return;
                
                }


                if (String.IsNullOrEmpty(xAxis.XRef.Reference))
                    xAxis.Label = axisName.NameOnly + "  [" + axisName.PhysicalUnit + "]";
                else
                    xAxis.Label = axisName.NameOnly + "("+ xAxis.XRef.Reference + ")  [" + axisName.PhysicalUnit + "]";
            }
            else
                xAxis.Label = "";
        }

        protected override void ElementAdded(Solrilor.Graph.Drawing.DrawingElement drawingElement)
        {
            // Only TpcXYWaveformBase elements are bound to this plot and axis, and that happens
            // before the base notification runs.
            var wfm = drawingElement as TpcXYWaveformBase;
            if (wfm != null)
            {
                wfm.SetPlotAndXAxis(this, xAxis);
            }
            base.ElementAdded(drawingElement);
        }

        public override TransAsAxisBase GetXAxis()
        {
            return xAxis;
        }

        public override void CreateXAxis(CommandStack commandStack)
        {
            // The axis sits on the right scale side with fixed colors, mark lengths and fonts; the
            // label starts as the time label and is replaced once a reference curve is set.
            xAxis = new TransAsXYAxis(ScaleSide.Right, xScaling, commandStack, this, this);
            xAxis.SetAllColors(Color.Black);
            xAxis.GraduationMaxLevel = 1;
            xAxis.MarkLength = new float[] { 3.9f, 2.1f, 1.1f };
            xAxis.MarksFontFamilyName = "Arial Narrow";
            xAxis.MarksFontEmSize = 8;
            xAxis.LabelFontFamilyName = "Arial Narrow";
            xAxis.LabelFontEmSize = 9;

            // IsMouseInXRuler tests this same cell span, so the two must stay in step.
            layout.Add(xAxis, 2, 2, 0, 2);
            xAxis.Label =  ResUIPlot.TimeS;


            _TriggerStrip = new TriggerStrip(commandStack, this);
            // The strip uses the plot's own x scaling and this axis.
            _TriggerStrip.XScaling = base.xScaling;
            _TriggerStrip.XAxis = xAxis;

            layout.Add(_TriggerStrip, 0, 0, 0, 2);
            // Right clicks on the strip are passed on through the plot's own trigger strip event,
            // with the original event arguments.
            _TriggerStrip.RightClicked += (object sender, EventArgs e) =>
            {
                base.RaiseTriggerStripRightClicked(e);
            };

        }

        public override void SetupDrawing(CommandStack commandStack, string XAxisSIUnit)
        {
            base.SetupDrawing(commandStack, XAxisSIUnit); 
            // Runs after the base setup so that the cursor settings made by the base are
            // overridden for this plot.
            NumAddCrs = 0;
            ShowCursors = false;
        }

        protected override HorizontalBand CreateHorizontalBand()
        {
            // Needs both the axis and the trigger strip, so it can only be called after
            // CreateXAxis; trigger lines are turned off for this plot.
            HorizontalBand hb = new HorizontalBand(xAxis, _TriggerStrip, CommandStack, this);
            hb.ShowTriggerLines = false;
            hb.ShowHorizontalCursors = this.ShowHorizontalCursors;
            return hb;
        }

        protected override void SetFullScaleX(double min, double max)
        {
            // Infinite or NaN bounds leave both the domain and the view unchanged.
            if (double.IsInfinity(min) || double.IsInfinity(max) || double.IsNaN(min) || double.IsNaN(max))
                return;
            else {
                xAxis.SetDomain(min, max);

                Solrilor.Graph.Misc.Interval<double> bounds = this.xAxis.AxisScaling.ScreenRange;
                // The ratio of the screen width to that width minus two screen units; for a screen
                // range of 0 to 100 it is 100 / 98, about 1.0204, so the mapped range is widened
                // slightly around the new domain.
                double stretchFactor = Math.Abs((bounds.Last - bounds.First) / (bounds.Last - bounds.First - 2.0));
                Solrilor.Graph.Misc.Interval<double> newRange = this.xAxis.AxisScaling.Mapping.Stretch(stretchFactor);

                ScaleCommand cmd = new ScaleCommand(this.xAxis.AxisScaling, newRange.First, newRange.Last);
                // Breaking merging on both sides keeps this scale change from being merged with
                // the commands before or after it on the command stack.
                CommandStack.BreakMerging();
                CommandStack.ExecuteCommand(cmd);
                CommandStack.BreakMerging();
            }
        }

        /// <summary>
        /// Unlike SetFullScaleX, this neither checks for infinite or NaN bounds nor sets the
        /// domain; it only runs a scale command on the axis mapping.
        /// </summary>
        public override void scaleX(double min, double max)
        {
            ScaleCommand cmd = new ScaleCommand(this.xAxis.AxisScaling, min, max);
            CommandStack.BreakMerging();
            CommandStack.ExecuteCommand(cmd);
            CommandStack.BreakMerging();
        }

        protected override void ElementRemoved(DrawingElement drawingElement)
        {
            base.ElementRemoved(drawingElement);
            if (drawingElement is TpcWaveformBase)
            {
                // After the base removal, a removed waveform is also taken off the trigger strip
                // so that its trigger is no longer listed.
                _TriggerStrip.RemoveWaveforms((TpcWaveformBase)drawingElement);
            }
        }

        #endregion
    }

    /// <summary>
    /// Draws the trigger lines of its TriggerStrip over a HorizontalBand and reports double clicks
    /// on them.
    /// </summary>
    public class TriggerGrid : DrawingElement
    {
        bool _ShowBlockDescription = false;
        TriggerStrip _TriggerStrip;
        TransASPlotBase _plot;


        Font _arialNarrowFont;
        Font _font;

        /// <summary>
        /// Set by PointTest and read by GetCursor, MouseDown and MouseUp, so those handlers act on
        /// whichever trigger the last point test found.
        /// </summary>
        TriggerStrip.TriggerDescription _hitTrigger = null;

        public TriggerGrid(TransASPlotBase plot)
        {
            _plot = plot;
        }


        protected override void InitializeAttributes()
        {
            base.InitializeAttributes();
            // A z order of 10 for the trigger grid.
            ZOrder = 10;
        }


        public bool ShowBlockDescription
        {
            get
            {
                return _ShowBlockDescription;
            }
            set
            {
                _ShowBlockDescription = value;
                NeedsRedraw(true);
            }
        }

        /// <summary>
        /// Has to be assigned before OnDraw or PointTest runs, since both enumerate its
        /// TriggerDescriptions without a null check.
        /// </summary>
        public TriggerStrip TriggerStrip
        {
            get
            {
                return _TriggerStrip;
            }
            set
            {
                _TriggerStrip = value;
            }
        }

        private List<TpcWaveformBase> GetWaveforms()
        {
            // Waveforms are available only when the container is a HorizontalBand; otherwise null
            // comes back and OnDraw draws nothing.
            HorizontalBand hb = Container as HorizontalBand;
            if (hb != null)
                return hb.GetWaveforms();

            return null;
        }


        /// <summary>
        /// Both fonts are created here and disposed in FreeDrawingResources, and they are used only
        /// by OnDraw.
        /// </summary>
        protected override void AllocateDrawingResources()
        {
            _arialNarrowFont = new Font("Arial Narrow", 8);
            _font = new Font("Microsoft Sans Serif", 8.25f);
           
        }

        protected override void FreeDrawingResources()
        {
            if (_arialNarrowFont != null)
                 _arialNarrowFont.Dispose();

            if (_font != null)
             _font.Dispose();
        }

        protected override void OnDraw(DrawingContext c)
        {
            RectangleF r = BorderBounds;
           
            Color col = Color.White;
            Brush B = Brushes.White;
            // Because && binds tighter than ||, black is chosen for printing that is not a
            // snapshot, or for any white background; otherwise white.
            if (c.IsPrinter && !c.IsSnapshot || TransASPlotBase.IsOnWhiteBackground(this))
            {
                col = Color.Black;
                B = Brushes.Black;
            }

            List<TpcWaveformBase> waveforms = GetWaveforms();
            if (waveforms == null)
                return;
            // The line is inset five units from the top and bottom; PointTest uses the same span
            // for its hit area.
            float trigAxisStartPosition = r.Top + 5;
            float trigAxisEndPosition = r.Bottom - 5;


            // measure the letter T
            SizeF sizeT = c.graphics.MeasureText("T", _arialNarrowFont);

            using (Pen pen = new Pen(col, .25f))
            {
                foreach (TriggerStrip.TriggerDescription td in _TriggerStrip.TriggerDescriptions)
                {
                    if (td.IsTriggerVisible)
                    {
                        float triggerScreenPos = td.TriggerScreenPos;
                        c.graphics.DrawLine(pen, triggerScreenPos, trigAxisStartPosition, triggerScreenPos, trigAxisEndPosition);
                        SizeF sizeDescr = c.graphics.MeasureText(td.BlockDescritpion, _font);

                        // The "T" letter is left out when cursor letters are shown in the status
                        // bar, and is otherwise centred on the line near the top edge.
                        if (!_plot.WfmDisplay.ExternDisplayElements.CursorLettersInStatusbar)
                            c.graphics.DrawText("T", _arialNarrowFont, B, new PointF(triggerScreenPos - sizeT.Width / 2f, r.Top + 2 - sizeT.Height / 2f));
                        // The description is centred horizontally on the line, with its top four
                        // units above the bottom edge.
                        if (ShowBlockDescription)
                            c.graphics.DrawText(td.BlockDescritpion, _font, B,
                                new PointF(triggerScreenPos - sizeDescr.Width / 2f, r.Bottom - 4));
                    }
                }
            }
        }

        public event EventHandler<TriggerDescriptionEventArgs> TriggerDoubleClicked;

        protected void RaiseTriggerDoubleClickedEvent(TriggerStrip.TriggerDescription trigger)
        {
            if (TriggerDoubleClicked != null)
            {
                TriggerDoubleClicked(this, new TriggerDescriptionEventArgs(trigger));
            }
        }

        #region Mouse handling

        public override Cursor GetCursor()
        {
            if (_hitTrigger != null)
                return Cursors.Hand;

            return base.GetCursor();
        }

        /// <summary>
        /// Claims the press when a trigger is under the mouse, so the base handler does not act on
        /// it.
        /// </summary>
        public override bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            if (_hitTrigger != null)
                return true;

            return base.MouseDown(e, mousePosMm, isSender, mouseState);
        }

        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (_hitTrigger != null)
            {
                // A double click on a hit trigger raises TriggerDoubleClicked; the base MouseUp
                // still runs afterwards either way.
                if (CheckForDoubleClick(e))
                {
                    RaiseTriggerDoubleClickedEvent(_hitTrigger);
                }
            }

            base.MouseUp(e, mousePosMm, IsSender, mouseState);
        }
        #endregion

        #region Point test

        /// <summary>
        /// Each visible trigger gets a hit band four units wide centred on its line, covering the
        /// drawn span from Top + 5 to Bottom - 5; a line at x = 50 is hit from 48 to 52. As an
        /// iterator, the method resets _hitTrigger only when it is enumerated, and with overlapping
        /// bands the last match wins.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            RectangleF r = BorderBounds;
            _hitTrigger = null;

            foreach (TriggerStrip.TriggerDescription td in _TriggerStrip.TriggerDescriptions)
            {
                if (td.IsTriggerVisible)
                {
                    float triggerScreenPos = td.TriggerScreenPos;

                    const float background = 4;

                    RectangleF triggerRect = new RectangleF(
                        triggerScreenPos - background/ 2f, 
                        r.Top + 5, 
                        background, 
                        r.Bottom - 5 - 5 - r.Top);

                    if (triggerRect.Contains(ctx.Point))
                    {
                        _hitTrigger = td;
                        yield return new PointTestResult(this, 0, 1);
                    }
                }
            }
        }

        #endregion

    }

    public class TriggerDescriptionEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the trigger that was double clicked to the TriggerDoubleClicked handlers.
        /// </summary>
        public TriggerDescriptionEventArgs(TriggerStrip.TriggerDescription trigger)
        {
            Trigger = trigger;
        }
        public TriggerStrip.TriggerDescription Trigger
        {
            get;
            private set;
        }
    }

}
