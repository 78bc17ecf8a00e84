/*
 * Draws a thin strip along a transient plot that marks trigger points with a "T", shows the names
 * of vertical cursors, the play marker and the origin marker at their screen positions, and can
 * show a one-line status text about the selected waveform. Before each draw pass, OnPrepareDrawing
 * rebuilds the status text with GetInfoString and the trigger list with UpdateTriggers.
 * UpdateTriggers asks each waveform with a valid data source for its block range and lets
 * TryAddBlockDescription turn each probed block's trigger sample into a screen position. OnDraw
 * then paints from that shared state. PointTest stores the cursor nearest the mouse in a field
 * that MouseDown, MouseMove, MouseUp and GetCursor read, so it has to run before them, while a
 * small round color box in the top left corner toggles the status line on left click and raises
 * RightClicked on right click.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Scales;
using Solrilor.MeasurementMetaData;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.Utils;
using Solrilor.Utils.Command;
using StringFormat = System.Drawing.StringFormat;
using System.Linq;
using System.Text;

namespace Solrilor.Plots {
    public class TriggerStrip : DrawingElement {
        #region fields (private)
        /// <summary>
        /// Side length of the round color box and its gap to the strip border, in the units of
        /// BorderBounds; the clip band OnDraw sets at the top is boxSize plus four gaps high.
        /// </summary>
        private const float boxSize = 2.116667f;
        private const float boxDist = 1f;
        /// <summary>
        /// Hover and press state of the color box: MouseMove updates the first only while the box
        /// isn't pressed, MouseUp acts on both and clears the second, and DrawColorRect picks its
        /// halo from them.
        /// </summary>
        private bool ColorRectPointed;
        private bool ColorRectPressed;
        /// <summary>
        /// Status text built by GetInfoString, empty when nothing is selected; it is only drawn
        /// while _ShowStatusLine is set.
        /// </summary>
        private string _InfoString;
        private bool _ShowStatusLine;
        private CommandStack _CommandStack;
        private XScaling _xScaling;
        private TransAsAxisBase _xAxis;
        private TpcWaveformBase _selected;
        private PlayMarker _PlayMarker;
        private OriginMarker _OriginMarker;
        private TransASPlotBase _plot;
        /// <summary>
        /// _DragCrs is the cursor being dragged between MouseDown and MouseUp; _PointedCrs is the
        /// nearest cursor or marker found by the last PointTest, or null.
        /// </summary>
        private VerticalCursor _DragCrs;
        private VerticalCursor _PointedCrs;
        /// <summary>
        /// Minimum spacing in screen units between two trigger marks; a closer trigger is dropped
        /// in TryAddBlockDescription or merged away in UpdateTriggers.
        /// </summary>
        private const float _TriggerDistance = 0.75f;
        #endregion
        #region pre-allocated resources
        private Font arialNarrowFont;
        private Brush blackBrush;
        private Brush pressedBrush;
        private Pen pressedPen;
        private Brush highlightedBrush;
        private Pen highlightedPen;
        private Brush whiteBrush;
        private Pen blackPen, whitePen;
        private Brush _TriggerDescBrush;
        #endregion
        #region members (Lists) (private)
        private List<VerticalCursor> _cursors = new List<VerticalCursor>();
        private List<double> _TriggerTimes = new List<double>();
        private List<float> _TriggerPositions = new List<float>();
        /// <summary>
        /// Rebuilt on every UpdateTriggers call and drawn by OnDraw; the getter hands out this same
        /// list, so callers see it change between passes.
        /// </summary>
        private List<TriggerDescription> _TriggerDescriptions = new List<TriggerDescription>();
        #endregion


        #region events (public)
        /// <summary>
        /// Raised when a right press on the color box is released while the box counts as pointed.
        /// </summary>
        public event EventHandler RightClicked;

        #endregion
        #region constructors (public)
        /// <summary>
        /// The command stack is only used to break merging around cursor drags; ZOrder 5 sets the
        /// strip's drawing order among the plot's elements.
        /// </summary>
        public TriggerStrip(CommandStack commandStack, TransASPlotBase plot) {
            _CommandStack = commandStack;
            _plot = plot;
            ZOrder = 5;
        }
        #endregion
        #region properties (public)
        public TransAsAxisBase XAxis {
            get { return _xAxis; }
            set { _xAxis = value; }
        }
        public XScaling XScaling {
            get { return _xScaling; }
            set { _xScaling = value; }
        }
        /// <summary>
        /// Both methods ignore the passed waveform and rebuild the trigger list from the plot's
        /// current waveforms, so the plot's own list must already be updated when they are called.
        /// </summary>
        public void AddWaveform(TpcWaveformBase waveform) {
            UpdateTriggers();
        }
        public void RemoveWaveforms(TpcWaveformBase waveform) {
            UpdateTriggers();
        }
        /// <summary>
        /// Cursors whose names are drawn and that can be picked and dragged; the setter replaces
        /// the list object the strip reads.
        /// </summary>
        public List<VerticalCursor> Cursors {
            get { return _cursors; }
            set { _cursors = value; }
        }
        /// <summary>
        /// Play and origin markers are optional; when null or hidden they are neither drawn nor
        /// hit-tested.
        /// </summary>
        public PlayMarker PlayMarker {
            get { return _PlayMarker; }
            set { _PlayMarker = value; }
        }
        public OriginMarker OriginMarker {
            get { return _OriginMarker; }
            set { _OriginMarker = value; }
        }
        public List<TriggerDescription> TriggerDescriptions {
            get { return _TriggerDescriptions; }
        }
        /// <summary>
        /// Selecting a waveform also shows the status line and clearing the selection hides it; a
        /// click on the color box can still toggle it afterwards.
        /// </summary>
        public TpcWaveformBase Selected {
            get { return _selected; }
            set {
                _selected = value;
                _ShowStatusLine = _selected != null;
                NeedsRedraw();
            }
        }
        public bool ShowStatusLine {
            get { return _ShowStatusLine; }
            set {
                _ShowStatusLine = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Drops the collected trigger times when the drawing is reset; the trigger descriptions
        /// are rebuilt on the next prepare pass anyway.
        /// </summary>
        protected override void OnResetDrawing() {
            base.OnResetDrawing();
            _TriggerTimes = new List<double>();


        }
        bool _NewDataAvailable = true;
        /// <summary>
        /// Setting the flag requests a redraw; UpdateTriggers clears it each time it rebuilds.
        /// </summary>
        public bool NewDataAvailable {
            get { return _NewDataAvailable; }
            set {
                _NewDataAvailable = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Rebuilds _TriggerDescriptions from all waveforms of the plot. lastTriggerLinePos starts
        /// one unit left of the visible range, so the first in-range trigger always passes the
        /// spacing test, and it is shared across all waveforms and blocks, so a trigger closer than
        /// _TriggerDistance to the previously accepted one is skipped even if it belongs to another
        /// waveform. When the axis is not a TransAsAxis nothing is rebuilt and the old list stays.
        /// </summary>
        private void UpdateTriggers() {
            TransAsAxis xAxis = _xAxis as TransAsAxis;
            // XScaling is read before the axis check, so it has to be set before the first prepare
            // pass or waveform change.
            float screenLeft = (float)XScaling.ScreenRange.First;
            float screenRight = (float)XScaling.ScreenRange.Last;
            float lastTriggerLinePos = screenLeft - 1;
            if (xAxis != null) {
                NewDataAvailable = false;
               
                _TriggerDescriptions.Clear();
                foreach (TpcWaveformBase waveform in this._plot.GetWaveforms()) {
                    // A failure for one waveform abandons only its remaining blocks; descriptions
                    // already added for it stay, and the other waveforms are still scanned.
                    try {
                        if (waveform.DataSource != null && waveform.DataSource.IsValid) {
                            int firstBlock = -1;
                            int lastBlock = -1;


                            waveform.GetBlockIndexes(out firstBlock, out lastBlock);

                            // Thins out the blocks probed on long records: the step doubles with
                            // the block span, from 1 below 10000 blocks up to 32 from 200000 on.
                            // For example firstBlock 0 and lastBlock 30000 give a difference of
                            // 30000, increment 4, and about 7500 lookups instead of 30001.
                            int increment = 1;
                            int difference = lastBlock - firstBlock;
                            if (difference < 10000) {
                                increment = 1;
                            }
                            else if (difference >= 10000 && difference < 25000) {
                                increment = 2;
                            }
                            else if (difference >= 25000 && difference < 50000) {
                                increment = 4;
                            }
                            else if (difference >= 50000 && difference < 100000) {
                                increment = 8;
                            }
                            else if (difference >= 100000 && difference < 200000) {
                                increment = 16;
                            }
                            else if (difference >= 200000 && difference < 500000) {
                                increment = 32;
                            }
                            else {
                                increment = 32;
                            }




                            // Block 0 is checked separately when the block range starts later, so
                            // its trigger can still be marked if it falls on screen; being first,
                            // it also sets lastTriggerLinePos for the loop.
                            if (firstBlock != 0)
                                TryAddBlockDescription(_TriggerDescriptions, 0, waveform, ref lastTriggerLinePos, screenLeft,
                                                    screenRight, xAxis);

                            // Blocks are visited from firstBlock upward, so with a step above 1
                            // lastBlock itself is only reached when lastBlock minus firstBlock is
                            // a multiple of the step.
                            for (int blockNr = firstBlock; blockNr <= lastBlock; blockNr += increment) {
                                TryAddBlockDescription(_TriggerDescriptions, blockNr, waveform, ref lastTriggerLinePos, screenLeft,
                                                       screenRight, xAxis);
                            }
                        }
                    }
                    catch (Exception) { }
                }
                // Sorts ascending by trigger time in seconds through TriggerDescription.CompareTo,
                // so neighbours in the list are neighbours in time.
                _TriggerDescriptions.Sort();

                // Walks from the latest trigger backwards, merging the earlier neighbour into the
                // later one when both share the same trigger time or lie closer than
                // _TriggerDistance on screen. After a merge the surviving entry moves down to
                // index i-1 and is compared with the next earlier one, so a chain collapses into
                // one entry: for [A, B, C] all close together, C takes B's waveforms, then A's,
                // leaving [C].
                int i = _TriggerDescriptions.Count - 1;
                int count = 0;
                while (i > 0) {

                    if ((i - 1) < 0) break;
                    TriggerDescription first = _TriggerDescriptions[i];
                    TriggerDescription second = _TriggerDescriptions[i - 1];

                    // TriggerScreenPos is recomputed from each entry's first waveform on every
                    // read, not taken from the position TryAddBlockDescription tested.
                    if ((first.timeMetaData.TriggerTimeSeconds == second.timeMetaData.TriggerTimeSeconds )||(Math.Abs(first.TriggerScreenPos - second.TriggerScreenPos) < _TriggerDistance)) {
                        first.waveform.AddRange(second.waveform);
                        _TriggerDescriptions.RemoveAt(i - 1);
                    }
                    else {
                        count += 1;
                    }
                    --i;
                }
            }
        }

        /// <summary>
        /// Adds a description for one block if its trigger lies strictly inside the visible screen
        /// range and more than _TriggerDistance from the last accepted mark; a block without time
        /// metadata is skipped. On success lastTriggerLinePos moves to this trigger, which keeps
        /// later blocks of the same or following waveforms apart.
        /// </summary>
        private void TryAddBlockDescription(List<TriggerDescription> triggerDesc, int blockNr, TpcWaveformBase waveform,
                                            ref float lastTriggerLinePos, float screenFirst, float screenLast,
                                            TransAsAxis xAxis) {
            TimeMetaData timeMeta = waveform.DataSource.TryGetTimeMetaData(blockNr);
            if (timeMeta == null) return;

            double x0, dx;
            xAxis.GetXAxisScaling(timeMeta, out x0, out dx);
            // The trigger's x value is the block's axis offset plus TriggerSample steps of dx,
            // then mapped to the screen; x0 = 0.5, dx = 0.001 and TriggerSample 200 give x = 0.7
            // before scaling.
            float screenPos = (float)XScaling.ToScreen(x0 + timeMeta.TriggerSample * dx);


            if (screenFirst < screenPos && screenPos < screenLast && Math.Abs(lastTriggerLinePos - screenPos) > _TriggerDistance) {
                TriggerDescription td = new TriggerDescription(blockNr);
                td.timeMetaData = timeMeta;
                td.waveform.Add(waveform);
                // File sources get a "File Bl." label and IsFile set, other sources a plain "Bl."
                // label.
                if (waveform.DataSource is Tpc5FileDataSource) {
                    td.BlockDescritpion = "File Bl. " + blockNr.ToString();
                    td.IsFile = true;
                }

                else {
                    td.BlockDescritpion = "Bl. " + blockNr.ToString();

                }
                TriggerDescription triggerDescription = td;
                triggerDesc.Add(triggerDescription);

                triggerDescription.IsTriggerVisible = true;

              
                lastTriggerLinePos = screenPos;
            }
        }

      

        /// <summary>
        /// Runs before each draw: refreshes the status text first, then rebuilds the triggers only
        /// when the plot is a TransASPlot; otherwise the previous trigger list is drawn again.
        /// </summary>
        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok) {
            base.OnPrepareDrawing(c, pass, out ok);

            TransAsAxis xAxis = _xAxis as TransAsAxis;
            float screenLeft = (float)XScaling.ScreenRange.First;
            float screenRight = (float)XScaling.ScreenRange.Last;
            float lastTriggerLinePos = screenLeft - 1;

            GetInfoString();

            TransASPlot transPlot = _plot as TransASPlot;
            if (transPlot == null) return;
            UpdateTriggers();           
        }
        /// <summary>
        /// Builds the status text from the selected waveform's last linked data source as
        /// semicolon-separated parts: device name, channel name, start time, sample count with the
        /// block count in parentheses when there are several blocks, and the sample interval.
        /// _InfoString stays empty with no selection or no data source; otherwise the result is
        /// wrapped in spaced brackets.
        /// </summary>
        private void GetInfoString() {
            _InfoString = "";
            if (_selected == null) return;
            StringBuilder sb = new StringBuilder();

            WaveformDataSource ds = _selected.LastLinkedDataSource;
            Tpc5FileDataSource source1 = ds as Tpc5FileDataSource;
            TpcInputDataSource source2 = ds as TpcInputDataSource;
            TpcFFTDataSource source3 = ds as TpcFFTDataSource;

            if (ds == null) return;
            int blocks = ds.NrOfBlocks;
            long samples = 0;
            double samplerate = 0;
            TimeMetaData timeMeta = null;
            // Time metadata comes from block 1 when there are at least two blocks, else from block
            // 0; it supplies both the start time and the sample rate.
            timeMeta = ds.TryGetTimeMetaData(0);
            if (ds.NrOfBlocks > 1)
                timeMeta = ds.TryGetTimeMetaData(1);
            samples = ds.TotalBlockLength;
            samplerate = timeMeta != null ? timeMeta.SampleRateHertz : -1;
            sb.Append(ds.DeviceName);
            string channelName;
            // A file source names the channel by the data source name; other sources prefer the
            // amplitude metadata name and fall back to the source name when that is null or a
            // non-critical exception is thrown, while critical exceptions are rethrown.
            if (source1 != null)
                channelName = ds.Name;
            else {
                try {
                    AmplitudeMetaData amp = ds.GetAmplitudeMetaData();
                    if (amp == null)
                        channelName = ds.Name;
                    else
                        channelName = amp.Name;
                }
                catch (Exception e) {
                    if (Controls.CrashReport.UnhandledExceptionHandler.IsCriticalException(e)) throw;
                    channelName = ds.Name;
                }

            }
            if (!string.IsNullOrEmpty(channelName)) {
                if (sb.Length > 0)
                    sb.Append("; ");
                sb.Append(channelName);
            }

            if (timeMeta != null) {
                sb.Append("; ");
                sb.Append(timeMeta.StartTime.ToString("yyyy.MM.dd HH:mm:ss"));
            }
            sb.Append("; ");
            // The thread culture is switched only around this Format call, so the group separators
            // that "{0:0,0}" inserts every three digits follow de-CH rules; the previous culture
            // is restored right after.
            CultureInfo oldci = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture("de-CH");
            sb.Append(String.Format("{0:0,0}", samples));
            Thread.CurrentThread.CurrentCulture = oldci;

            sb.Append(" Samples");
            if (blocks > 1)
                sb.Append(" (" + blocks.ToString() + ")");
            // The interval is the reciprocal of the sample rate, passed through
            // NumberInterpreterHelper.ParseNumber with 4 and printed as seconds by PhysicalUnit;
            // 1000000 Hz gives 0.000001 before formatting. If parsing returns null, only the
            // separator is appended.
            if (samplerate != 0.0) {
                sb.Append("; ");
                NumberInterpreterHelper helper = NumberInterpreterHelper.ParseNumber((1.0 / samplerate).ToString(), 4);
                if (helper != null) {
                    string time = PhysicalUnit.Seconds.NumberToString(helper.Value);
                    sb.Append(time);
                }
            }
            _InfoString = sb.ToString();
            if (!string.IsNullOrEmpty(_InfoString))
                _InfoString = "   [  " + _InfoString + "  ]   ";
        }
        #endregion


        #region properties (public)
        /// <summary>
        /// Setting a new brush disposes the previous one, so the strip owns whatever brush is
        /// assigned, and a replaced brush must not be used again.
        /// </summary>
        public Brush TriggerAndCursorDescBrush
        {
            get { return _TriggerDescBrush; }
            set
            {
                if (_TriggerDescBrush != null)
                    _TriggerDescBrush.Dispose();
                _TriggerDescBrush = value;
            }
        }
        #endregion
        #region methods (protected)
        /// <summary>
        /// Creates each font, pen and brush OnDraw and DrawColorRect use; FreeDrawingResources
        /// disposes the same set, including the current trigger description brush.
        /// </summary>
        protected override void AllocateDrawingResources() {
            arialNarrowFont = new Font("Arial Narrow", 8);
            blackBrush = new SolidBrush(Color.Black);
            _TriggerDescBrush = new SolidBrush(Color.Black);
            pressedBrush = new SolidBrush(Color.FromArgb(255, 0x83, 0x90, 0xb3));
            pressedPen = new Pen(Color.FromArgb(255, 0x0a, 0x24, 0x6a), 0.25f);
            highlightedBrush = new SolidBrush(Color.FromArgb(255, 184, 191, 211));
            highlightedPen = new Pen(Color.FromArgb(255, 0x0a, 0x24, 0x6a), 0.25f);
            whiteBrush = new SolidBrush(Color.White);
            blackPen = new Pen(Color.Black, 0.25f);
            whitePen = new Pen(Color.White, 0.25f);
        }
        protected override void FreeDrawingResources() {
            arialNarrowFont.Dispose();
            blackBrush.Dispose();
            _TriggerDescBrush.Dispose();
            pressedBrush.Dispose();
            pressedPen.Dispose();
            highlightedBrush.Dispose();
            highlightedPen.Dispose();
            whiteBrush.Dispose();
            blackPen.Dispose();
            whitePen.Dispose();
        }
        /// <summary>
        /// Paints trigger T marks and cursor and marker names along the strip's bottom edge, then
        /// the optional status line, then the color box. Names of cursors and markers outside the
        /// visible range are clamped to its nearest edge so they stay visible; printer and snapshot
        /// output draw trigger and cursor letters in black instead of TriggerAndCursorDescBrush.
        /// </summary>
        protected override void OnDraw(DrawingContext c) {
            RectangleF bounds = this.BorderBounds;
            float xLeft = (float)this.XScaling.ScreenRange.First;
            float xRight = (float)this.XScaling.ScreenRange.Last;

            // Half the width of "T", used to center each trigger letter on its screen position.
            float descpos = c.graphics.MeasureText("T", arialNarrowFont).Width / 2;
            #region draw T
            // T marks and all cursor and marker names are only shown while the display's
            // CursorLettersInStatusbar option is on.
            if (_plot.WfmDisplay.ExternDisplayElements.CursorLettersInStatusbar) {               
                foreach (TriggerDescription trig in _TriggerDescriptions) {

                    if (trig.IsTriggerVisible)
                        c.graphics.DrawText("T", arialNarrowFont, c.IsPrinter || c.IsSnapshot ? Brushes.Black : TriggerAndCursorDescBrush, trig.TriggerScreenPos - descpos, bounds.Bottom - 3.5f);
                  
                }
            }
            #endregion
            #region draw cursor
            if (_plot.WfmDisplay.ExternDisplayElements.CursorLettersInStatusbar) {
                foreach (VerticalCursor vc in _cursors) {

                    if (vc.Visible) {
                        float width = c.graphics.MeasureText(vc.CursorName, arialNarrowFont).Width;
                        float centerPos = (float)_xScaling.ToScreen(vc.GetPosition());
                        if (centerPos < xLeft)
                            centerPos = (float)xLeft;
                        if (centerPos > xRight)
                            centerPos = (float)xRight;
                        c.graphics.DrawText(vc.CursorName, arialNarrowFont, c.IsPrinter || c.IsSnapshot ? Brushes.Black : TriggerAndCursorDescBrush, centerPos - width / 2, bounds.Bottom - 3.5f);
                    }
                }
            }
            #endregion
            #region draw index marker
            // Play and origin marker names always use the black brush, also on screen.
            if (_plot.WfmDisplay.ExternDisplayElements.CursorLettersInStatusbar && _PlayMarker != null && _PlayMarker.Visible) {
                float width = c.graphics.MeasureText(_PlayMarker.CursorName, arialNarrowFont).Width;
                float centerPos = (float)_xScaling.ToScreen(_PlayMarker.GetPosition());
                if (centerPos < xLeft)
                    centerPos = (float)xLeft;
                if (centerPos > xRight)
                    centerPos = (float)xRight;
                c.graphics.DrawText(_PlayMarker.CursorName, arialNarrowFont, blackBrush, centerPos - width / 2, bounds.Bottom - 3.5f);
            }
            #endregion
            #region draw origin marker
            if (_plot.WfmDisplay.ExternDisplayElements.CursorLettersInStatusbar && _OriginMarker != null && _OriginMarker.Visible) {
                float width = c.graphics.MeasureText(_OriginMarker.CursorName, arialNarrowFont).Width;
                float centerPos = (float)_xScaling.ToScreen(_OriginMarker.GetPosition());
                if (centerPos < xLeft)
                    centerPos = (float)xLeft;
                if (centerPos > xRight)
                    centerPos = (float)xRight;
                c.graphics.DrawText(_OriginMarker.CursorName, arialNarrowFont, blackBrush, centerPos - width / 2, bounds.Bottom - 3.5f);
            }
            #endregion
            if (_ShowStatusLine && !string.IsNullOrEmpty(_InfoString)) {
                #region draw status line
                StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
                format.Alignment = StringAlignment.Center;
                format.LineAlignment = StringAlignment.Far;
                // The text is measured within the strip width, and the background rectangle is cut
                // to that width and centered: with bounds 100 wide and text 40 wide, w is 60 and
                // the rectangle runs from X+30 for 40 units. Its height is the text height passed
                // through NumberHelper.CeilingAfterDecimal with 1.
                SizeF size = c.graphics.MeasureString(_InfoString, arialNarrowFont, (int)bounds.Width, format);

                RectangleF statusbackground = bounds;
                float w = bounds.Width - size.Width;
                statusbackground.X += w / 2;
                statusbackground.Width -= w;
                statusbackground.Height = (float)NumberHelper.CeilingAfterDecimal(size.Height, 1);
                // The background is white on a printer, black in beginner mode and the system
                // control color otherwise; beginner mode also switches the text to white except on
                // printer or snapshot.
                using (Brush statusbackgroundBrush = new SolidBrush(c.IsPrinter ? Color.White : _plot.WfmDisplay.EnableBeginnerMode ? Color.Black : Color.FromKnownColor(KnownColor.Control)))
                    c.graphics.FillRectangle(statusbackgroundBrush, statusbackground);
                c.graphics.DrawText(_InfoString, arialNarrowFont, _plot.WfmDisplay.EnableBeginnerMode && !c.IsPrinter && !c.IsSnapshot ? whiteBrush : blackBrush, statusbackground, format);
                #endregion
            }
            // restrict drawing of the color rect to the top of the strip
            RectangleF overdrawing = BorderBounds;
            // The clip covers only the top band, boxSize plus four boxDist high, and stays set
            // after DrawColorRect returns.
            overdrawing.Height = boxSize + 4 * boxDist;
            c.graphics.SetClip(overdrawing);
            DrawColorRect(c);
        }
        /// <summary>
        /// The box sits boxDist in from the strip's top left corner; CheckPoint and DrawColorRect
        /// both use this rectangle, so the hit area matches the drawing.
        /// </summary>
        private RectangleF GetColorBoxRect() {
            RectangleF bounds = BorderBounds;
            return new RectangleF(bounds.X + boxDist, bounds.Y + boxDist, boxSize, boxSize);
        }
        /// <summary>
        /// Skipped entirely on printers. A halo 0.5 larger on each side is drawn in pressed colors
        /// while the box is both pointed and pressed, or in highlight colors when only one of the
        /// two holds.
        /// </summary>
        private void DrawColorRect(DrawingContext context) {
            if (context.IsPrinter) return;
            if (ColorRectPointed && ColorRectPressed) {
                RectangleF pointRect = GetColorBoxRect();
                pointRect.Inflate(0.5f, 0.5f);
                context.graphics.FillEllipse(pressedBrush, pointRect);
                context.graphics.DrawEllipse(pressedPen, pointRect.Left, pointRect.Top, pointRect.Width, pointRect.Height);
            }
            else if (ColorRectPointed || ColorRectPressed) {
                RectangleF pointRect = GetColorBoxRect();
                pointRect.Inflate(0.5f, 0.5f);
                context.graphics.FillEllipse(highlightedBrush, pointRect);
                context.graphics.DrawEllipse(highlightedPen, pointRect.Left, pointRect.Top, pointRect.Width, pointRect.Height);
            }
            RectangleF colorBox = GetColorBoxRect();
            AbstractTimeCurve selectedCurve = _selected;
            // The box is filled with the selected waveform's color; with the status line hidden, a
            // white disk inset by 0.4 covers the middle and leaves a colored ring, so a filled dot
            // means the status line is on. With no selection only the outline is drawn, white in
            // beginner mode and black otherwise.
            if (selectedCurve != null) {
                using (Brush colBrush = new SolidBrush(selectedCurve.Color))
                    context.graphics.FillEllipse(colBrush, colorBox);
                if (!_ShowStatusLine) {
                    RectangleF white = colorBox;
                    white.Inflate(-0.4f, -0.4f);
                    context.graphics.FillEllipse(whiteBrush, white);
                }
            }
            context.graphics.DrawEllipse(_plot.WfmDisplay.EnableBeginnerMode ? whitePen : blackPen, colorBox.Left, colorBox.Top, colorBox.Width, colorBox.Height);
        }
        #endregion
        #region methods (public)
        /// <summary>
        /// Finds the visible cursor, play marker or origin marker whose clamped screen position
        /// lies within 2 units of the mouse, counting only the x distance, and keeps the nearest;
        /// ties keep the earlier candidate in the order cursor list, play marker, origin marker.
        /// The result stays in _PointedCrs for MouseDown and GetCursor. A cursor hit is reported
        /// with its distance and 1, and any point inside the strip also with distance 0 and 2.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx) {
            _PointedCrs = null;
            double leftX = XScaling.ScreenRange.First;
            double rightX = XScaling.ScreenRange.Last;
            float dist = Single.PositiveInfinity;
            float mouseX = ctx.X;
            float mouseY = ctx.Y;
            foreach (VerticalCursor vc in _cursors) {
                if (vc.Visible) {
                    float centerPos = (float)_xScaling.ToScreen(vc.GetPosition());
                    if (centerPos < leftX)
                        centerPos = (float)leftX;
                    if (centerPos > rightX)
                        centerPos = (float)rightX;
                    float d = Math.Abs(centerPos - mouseX);
                    if (d < 2 && d < dist) {
                        _PointedCrs = vc;
                        dist = d;
                    }
                }
            }
            if (_PlayMarker != null && _PlayMarker.Visible) {
                float centerPos = (float)_xScaling.ToScreen(_PlayMarker.GetPosition());
                if (centerPos < leftX)
                    centerPos = (float)leftX;
                if (centerPos > rightX)
                    centerPos = (float)rightX;
                float d = Math.Abs(centerPos - mouseX);
                if (d < 2 && d < dist) {
                    _PointedCrs = _PlayMarker;
                    dist = d;
                }
            }
            if (_OriginMarker != null && _OriginMarker.Visible) {
                float centerPos = (float)_xScaling.ToScreen(_OriginMarker.GetPosition());
                if (centerPos < leftX)
                    centerPos = (float)leftX;
                if (centerPos > rightX)
                    centerPos = (float)rightX;
                float d = Math.Abs(centerPos - mouseX);
                if (d < 2 && d < dist) {
                    _PointedCrs = _OriginMarker;
                    dist = d;
                }
            }
            if (_PointedCrs != null)
                yield return new PointTestResult(this, dist, 1);
            if (BorderBounds.Contains(ctx.X, ctx.Y))
                yield return new PointTestResult(this, 0.0, 2);
        }
        /// <summary>
        /// Tests against the color box rectangle only, not the whole strip.
        /// </summary>
        protected bool CheckPoint(PointF p) {
            RectangleF colorRect = GetColorBoxRect();
            return colorRect.Contains(p);
        }
        /// <summary>
        /// A left or right press inside the color box only marks it pressed; its action runs on
        /// release in MouseUp. Otherwise a left press on the cursor found by PointTest starts
        /// dragging it, after calling BreakMerging on the command stack. Any other press clears the
        /// drag and returns false.
        /// </summary>
        public override bool MouseDown(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState) {
            bool check = CheckPoint(point);
            if ((e.Button == MouseButtons.Left || e.Button == MouseButtons.Right) && !ColorRectPressed && check) {
                ColorRectPressed = check;
                NeedsRedraw();
                return true;
            }
            else if (e.Button == MouseButtons.Left && _PointedCrs != null) {
                _DragCrs = _PointedCrs;
                _CommandStack.BreakMerging();
                return true;
            }
            _DragCrs = null;
            return false;
        }
        /// <summary>
        /// While dragging, the cursor follows the mouse x; otherwise hover over the color box is
        /// tracked, with a redraw only when it changes and no tracking while the box is held
        /// pressed. The event is always reported as handled.
        /// </summary>
        public override bool MouseMove(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState, Solrilor.Graph.Drawing.CartesianAxis axis) {
            if (_DragCrs != null) {
                _DragCrs.SetToScreenPos(point.X);
                NeedsRedraw();
                return true;
            }
            else if (!ColorRectPressed) {
                bool check = CheckPoint(point);
                if (check != ColorRectPointed) {
                    ColorRectPointed = check;
                    NeedsRedraw();
                }
            }
            return true;
        }
        /// <summary>
        /// Ends a drag with another BreakMerging call, or completes a color box click: when the box
        /// counts as pointed, a left release toggles the status line and any other button raises
        /// RightClicked; without pointing the release only clears the press. The base handler is
        /// always called, with isSender true and an inactive mouse state.
        /// </summary>
        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState) {
            if (_DragCrs != null) {
                _CommandStack.BreakMerging();
                _DragCrs = null;
            }
            else if (ColorRectPressed) {
                if (ColorRectPointed) {
                    if (e.Button == MouseButtons.Left) {
                        _ShowStatusLine = !_ShowStatusLine;
                        NeedsRedraw();
                    }
                    else
                        RaiseRightClicked();
                }
                ColorRectPressed = false;
                NeedsRedraw();
            }
            base.MouseUp(e, mousePosMm, true, MouseState.Inactive);
        }
        /// <summary>
        /// Leaving the strip drops the hover highlight of the color box.
        /// </summary>
        public override void MouseLeave() {
            ColorRectPointed = false;
            NeedsRedraw();
            base.MouseLeave();
        }
        /// <summary>
        /// A pointed cursor supplies its own mouse cursor; outside the color box the default arrow
        /// is used, and over it the base element decides.
        /// </summary>
        public override Cursor GetCursor() {
            if (_PointedCrs != null)
                return _PointedCrs.GetCursor();
            if (!ColorRectPointed)
                return System.Windows.Forms.Cursors.Default;
            return base.GetCursor();
        }
        protected void RaiseRightClicked() {
            if (RightClicked != null)
                RightClicked(this, EventArgs.Empty);
        }
        #endregion
        /// <summary>
        /// One trigger mark: the block it came from, its time metadata and the waveforms that share
        /// it after UpdateTriggers merges neighbours.
        /// </summary>
        public class TriggerDescription : IComparable {
            public string ChannelName = "";
            public int ClusterNumber = 0;
            public bool ECRDualMode = false;
            public string BlockDescritpion;
            public bool IsTriggerVisible = false;
            public bool IsFile = false;
            public int BlockNr;
            public List<TpcWaveformBase> waveform = new List<TpcWaveformBase>();
            public TimeMetaData timeMetaData;
            public TimeBaseMode BaseMode;
            public TriggerDescription(int blockNr) {
                this.BlockNr = blockNr;
            }
            /// <summary>
            /// Computed on each read from the first waveform's plot axis and its own XAxis, so it
            /// follows zoom and scroll without a rebuild; it is NaN when no waveform is attached,
            /// and the plot's x axis has to be a TransAsAxis.
            /// </summary>
            public float TriggerScreenPos
            {
                get{
                    if (waveform.Count == 0)
                        return Single.NaN;
                    TpcWaveformBase first = waveform[0];
                    TransAsAxis axis = first.Plot.GetXAxis() as TransAsAxis;
                    double x0, dx;
                    axis.GetXAxisScaling(timeMetaData, out x0, out dx);
                    return (float)first.XAxis.ToScreen(x0 + timeMetaData.TriggerSample * dx);


                }
            }
            #region IComparable Members
            /// <summary>
            /// Orders by trigger time in seconds, so List.Sort puts earlier triggers first; any
            /// other object compares as equal.
            /// </summary>
            public int CompareTo(object obj) {
                if (obj is TriggerDescription) {
                    TriggerDescription trig = (TriggerDescription)obj;
                    return this.timeMetaData.TriggerTimeSeconds.CompareTo(trig.timeMetaData.TriggerTimeSeconds);
                }
                return 0;
            }

            #endregion
        }
        /// <summary>
        /// Groups trigger descriptions under string keys, together with a cluster number, a time
        /// base mode and flags for dual mode and whether a file is among them.
        /// </summary>
        public class ClusterGroup {
            public bool ECRDualMode = false;
            public int ClusterNumber = 0;
            public TimeBaseMode BaseMode;
            public bool ContainsFile;
            public Dictionary<string, List<TriggerDescription>> GroupList = new Dictionary<string, List<TriggerDescription>>();
        }

    }
}
