/*
 * Drives a track cursor on an XY plot whose Position is a time; its screen point is made of the
 * X-channel value and the Y-channel value at that time. Every new position goes through
 * CheckAndSetIndexPosition, which keeps it inside the waveform's time window. The result is then
 * written either to an attached vertical cursor of the master display or to the base position.
 * Display changes, master x-axis mode changes and waveform data changes all re-clamp the position,
 * drop the cached XY points and rebind the attached cursor by name. Dragging maps the mouse to the
 * nearest cached XY point and turns it back into a time. The constructor subscribes to display
 * events, and Dispose removes those subscriptions again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Graph;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Drawing;
using Solrilor.Utils;
using System.Windows.Forms;
using Solrilor.DataSources;
using System.Linq;


namespace Solrilor.Plots
{
    /// <summary>
    /// Represents a TrackCursor attached to a XY waveform.
    /// </summary>
    public class XYTrackCursor : TrackCursor
    {
        /// <summary>
        /// The plot must be a TransASXYPlot, because the constructor casts to it and the cast
        /// throws otherwise. The base starts at position 0 and block 0.
        /// </summary>
        public XYTrackCursor(Color color, string name, TransASPlotBase plot, TpcXYWaveformBase attachedWaveform) :
            base(new ValueHolder<double>(0, ""), color, name, plot, attachedWaveform, 0)
        {
            IsLockedOnScreen = false;

            TransASXYPlot xyPlot = (TransASXYPlot)Plot;
            // A change of the master time window can push the position outside the window, so the
            // handler re-clamps it and rebinds the attached cursor.
            xyPlot.WfmDisplay.MasterTimeWindowChanged += WfmDisplay_MasterTimeWindowChanged;
            xyPlot.WfmDisplay.DependentWindow.WfmDisplayChanged += DependentWindow_WfmDisplayChanged;
            // Hooks the x-axis mode events of the current master. The same call runs again
            // whenever the dependent display changes, because the master may have changed with it.
            UpdateMasterDisplay();
        }

        public override object CursorLayout
        {
            get
            {
                // Writes the attached cursor's name into the layout, or "" when no cursor is
                // attached, so that the attachment is saved with the layout.
                var layout = (VerticalCursorLayout)base.CursorLayout;
                layout.AttachedCursor = AttachedCursor != null ? AttachedCursor.CursorName : "";
                return layout;
            }
            set
            {
                // Layouts of any other type are ignored without an error.
                if (value is VerticalCursorLayout)
                {
                    var layout = (VerticalCursorLayout)value;
                    base.CursorLayout = value;
                    // The name is stored first, and CheckAndUpdateCursor then looks up the cursor
                    // with that name among the master's cursors.
                    _attachedCursorName = layout.AttachedCursor;
                    CheckAndUpdateCursor();
                }
            }
        }


        public override double Position
        {
            // When attached, the track cursor has no position of its own and reads the vertical
            // cursor's position instead.
            get { return AttachedCursor != null ? AttachedCursor.GetPosition() : base.Position; }
            set { CheckAndSetIndexPosition(value, 0); }
        }

        /// <summary>
        /// Keeps a position inside the waveform's time window. NaN is replaced by the window start,
        /// or else the end, if the master has data there. Positions outside are moved to the time
        /// of the whole sample at or after the window start, or at or below the window end. Anything still outside, NaN included,
        /// becomes NaN. If no window is available the position is passed on unchanged; without an
        /// XY waveform it is NaN.
        /// </summary>
        private void CheckAndSetIndexPosition(double position, int blockNr)
        {
            var xyWaveform = AttachedWaveform as TpcXYWaveformBase;
            if (xyWaveform != null)
            {
                double timeStart, timeEnd;
                bool result = xyWaveform.GetTimeWindow(out timeStart, out timeEnd);
                if (result)
                {
                    // This branch tries the window start first, then the window end. If neither
                    // lies in the master's range, position stays NaN. Every comparison with NaN is
                    // false, so NaN skips both clamping branches below.
                    if (double.IsNaN(position))
                    {
                        if (xyWaveform.IsTimeWithinRangeFromMaster(xyWaveform.DataSource, blockNr, timeStart))
                            position = timeStart;
                        else if (xyWaveform.IsTimeWithinRangeFromMaster(xyWaveform.DataSource, blockNr, timeEnd))
                            position = timeEnd;
                    }

                    if (position < timeStart)
                    {
                        // Example: if the window start falls at sample 9.4, Ceiling gives 10, and
                        // the position becomes the time of sample 10, which lies inside the
                        // window.
                        double sample = xyWaveform.GetSampleFromMaster(xyWaveform.DataSource, blockNr, timeStart);
                        position = xyWaveform.GetTimeFromMaster(xyWaveform.DataSource, blockNr, Math.Ceiling(sample));
                    }

                    if (position > timeEnd)
                    {
                        double sample = xyWaveform.GetSampleFromMaster(xyWaveform.DataSource, blockNr, timeEnd);
                        // Floor picks the last whole sample inside the window, so a window end at
                        // sample 20.7 gives the time of sample 20.
                        position = xyWaveform.GetTimeFromMaster(xyWaveform.DataSource, blockNr, Math.Floor(sample));
                    }

                    if (!(timeStart <= position && position <= timeEnd))
                        position = double.NaN;
                }
            }
            else
                position = double.NaN;

            // The clamped value goes to whichever object owns the position, matching the Position
            // getter.
            if (AttachedCursor != null)
                AttachedCursor.Position = position;
            else
                base.Position = position;
        }



        #region Events

        private VerticalCursor _cursor;
        /// <summary>
        /// Holds the name of the vertical cursor to attach to. It survives while no cursor is
        /// attached, so CheckAndUpdateCursor can find the cursor again later.
        /// </summary>
        private string _attachedCursorName = "";

        public VerticalCursor AttachedCursor
        {
            get { return _cursor; }
            // The old cursor is unsubscribed before the field is replaced. Setting null clears the
            // stored name; setting a cursor stores its name and re-clamps the position into the
            // new cursor.
            set
            {
                if (_cursor != null)
                {
                    _cursor.ValueChanged -= _cursor_ValueChanged;
                    _attachedCursorName = "";
                }
                _cursor = value;
                if (_cursor != null)
                {
                    _cursor.ValueChanged += _cursor_ValueChanged;
                    _attachedCursorName = _cursor.CursorName;
                    // Position is read here through the getter, so the value already comes from
                    // the new cursor.
                    CheckAndSetIndexPosition(Position, 0);
                }

                NeedsRedraw();
            }
        }

        public override TpcWaveformBase AttachedWaveform
        {
            get
            {
                return base.AttachedWaveform;
            }
            set
            {
                // The DataChanged handler moves from the old waveform to the new one, so only one
                // waveform's data changes trigger updates.
                if (base.AttachedWaveform != null)
                    base.AttachedWaveform.DataChanged -= AttachedWaveform_DataChanged;  //remove
                base.AttachedWaveform = value; //set new value
                // Re-clamps against the new waveform's time window before redrawing. Without an XY
                // waveform the position becomes NaN.
                CheckAndSetIndexPosition(Position, 0);

                if (base.AttachedWaveform != null)
                    base.AttachedWaveform.DataChanged += AttachedWaveform_DataChanged; //add

                NeedsRedraw();
            }
        }

        private void _cursor_ValueChanged(object sender, CursorEventArgs e)
        {
            // Movement of the attached vertical cursor moves this cursor too, so the handler only
            // requests a redraw.
            NeedsRedraw(true);
        }

        #endregion

        #region Mouse Event Handlers

        private System.Drawing.PointF[] _cachedXY;
        /// <summary>
        /// Offset between the click point and the cursor's screen point, recorded when a drag
        /// starts.
        /// </summary>
        private double _dragOffsetX, _dragOffsetY;

        public override bool MouseDown(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState)
        {
            TpcXYWaveformBase xyWaveform = AttachedWaveform as TpcXYWaveformBase;
            if (CanMoveCursor && xyWaveform != null)
            {
                Plot.lastSelectedCursor = this;

                // The cursor's screen point is the X-channel value at the current time on the X
                // axis and the Y-channel value at that time on the Y axis.
                double currentPosition = Position;
                double yReal1 = xyWaveform.GetYFromX(xyWaveform.DataSource, currentPosition);
                double yReal2 = xyWaveform.GetYFromX(xyWaveform.XDataSource, currentPosition);

                //gets screen positions
                double screenX = xyWaveform.XAxis.ToScreen(yReal2);  //position of cursors should follow xChan in xy
                double screenY = xyWaveform.YAxis.ToScreen(yReal1);

                // Returns true and claims the mouse only when both screen coordinates are finite,
                // so a NaN position never starts a drag.
                if (AuxMath.IsFinite(screenX) && AuxMath.IsFinite(screenY))
                {
                    _dragOffsetX = point.X - screenX;
                    _dragOffsetY = point.Y - screenY;

                    return true;
                }
            }

            return false;
        }

        public override bool MouseMove(MouseEventArgs e, PointF point, bool isSender, MouseState mouseState, CartesianAxis axis)
        {
            // Only a left-button drag moves the cursor. The method returns true in every case.
            if (CanMoveCursor && e.Button == MouseButtons.Left)
            {
                MoveXYTrackCursor(point.X, point.Y);
                NeedsRedraw();
            }

            return true;
        }

        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState)
        {
            // The right-click check and the double-click check are separate, so a right button can
            // trigger both.
            if (e.Button == MouseButtons.Right)
            {
                RaiseRightClicked();
            }
            bool doubleClick = CheckForDoubleClick(e);
            if (doubleClick)
            {
                RequestDoubleClick();
            }
        }

        #endregion

        #region Event Handlers

        private void WfmDisplay_MasterTimeWindowChanged(object sender, EventArgs e)
        {
            CheckAndUpdateCursor();
        }

        private void DependentWindow_WfmDisplayChanged(object sender, WfmDisplayChangedEventArgs e)
        {
            UpdateMasterDisplay();
            CheckAndUpdateCursor();
        }

        private void AttachedWaveform_DataChanged(object sender, EventArgs e)
        {
            CheckAndUpdateCursor();
        }

        #endregion

        #region Drawing Canvas Event Handlers

        WaveformDisplay _master;
        double _screenPositionWhenAxisModeChanging;

        private void MainDrawing_XAxisModeChanging(object sender, EventArgs e)
        {
            if (_master != null)
            {
                // Saves the cursor's screen x before the master's x-axis changes mode.
                _screenPositionWhenAxisModeChanging = _master.MainDrawing.xAxis.CurrentDomainToScreen(Position);
            }
        }

        private void MainDrawing_XAxisModeChanged(object sender, EventArgs e)
        {
            if (_master != null)
            {
                // Converts the saved screen x back with the new mode, so the cursor stays at the
                // same screen spot instead of the same numeric value.
                Position = _master.MainDrawing.xAxis.ScreenToCurrentDomain(_screenPositionWhenAxisModeChanging);
            }
        }

        #endregion

        #region Helper Beings

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The AttachedCursor setter unsubscribes ValueChanged as it clears the field.
                AttachedCursor = null; //will remove events

                TransASXYPlot xyPlot = (TransASXYPlot)Plot;
                xyPlot.WfmDisplay.MasterTimeWindowChanged -= WfmDisplay_MasterTimeWindowChanged;
                xyPlot.WfmDisplay.DependentWindow.WfmDisplayChanged -= DependentWindow_WfmDisplayChanged;
                // Passing false unregisters from the old master without registering with the
                // current one.
                UpdateMasterDisplay(false);
            }

            base.Dispose(disposing);
        }

        private void UpdateMasterDisplay(bool registerMasterIfNotNull = true)
        {
            //Unregister from old master
            if (_master != null)
            {
                _master.MainDrawing.XAxisModeChanged -= MainDrawing_XAxisModeChanged;
                _master.MainDrawing.XAxisModeChanging -= MainDrawing_XAxisModeChanging;
            }

            // The master is re-read every time, because the display may have switched masters
            // since the last call.
            _master = Plot.WfmDisplay.Master;

            //Register to new master
            if (registerMasterIfNotNull && _master != null)
            {
                _master.MainDrawing.XAxisModeChanged += MainDrawing_XAxisModeChanged;
                _master.MainDrawing.XAxisModeChanging += MainDrawing_XAxisModeChanging;
            }
        }

        private void CheckAndUpdateCursor()
        {
            WaveformDisplay master = Plot.WfmDisplay.Master;
            CheckAndSetIndexPosition(Position, 0);
            // Clearing the cache forces the next drag to rebuild the XY points from current data
            // and window.
            _cachedXY = null;
            if (master != null)
            {
                // Search order is CursorA, then CursorB, then all CursorC entries. Find returns
                // the first cursor whose name matches, or null, and null detaches the cursor.
                // Without a master the current attachment is kept.
                List<VerticalCursor> cursors = new List<VerticalCursor>();
                cursors.Add(master.MainDrawingBase.CursorA);
                cursors.Add(master.MainDrawingBase.CursorB);
                cursors.AddRange(master.MainDrawingBase.CursorC);
                VerticalCursor cursor = cursors.Find(item => item.CursorName.Equals(_attachedCursorName));

                AttachedCursor = cursor;
            }
            NeedsRedraw();
        }

        /// <summary>
        /// Called to move a XY Track Cursor.
        /// </summary>
        /// <param name="mouseX">Mouse position in screen.</param>
        /// <param name="mouseY">Mouse position in screen.</param>
        private void MoveXYTrackCursor(float mouseX, float mouseY)
        {
            TpcXYWaveformBase xyWaveform = AttachedWaveform as TpcXYWaveformBase;
            int blockNr = 0;

            if (xyWaveform != null)
            {
                // FromScreen turns the mouse coordinates into axis values, so the nearest-point
                // search runs in data units.
                var screenX = xyWaveform.XAxis.FromScreen(mouseX);
                var screenY = xyWaveform.YAxis.FromScreen(mouseY);

                var xy = new PointF((float)screenX, (float)screenY);

                if (_cachedXY == null)
                    _cachedXY = GetTotalXYData(AttachedWaveform, blockNr).ToArray();

                double closestSample;
                TpcXYWaveformBase.CalculateShortestDistanceToPoint(xy, _cachedXY, out closestSample);
                // The sample found in the cached points is converted with
                // GetAbsoluteSampleFromXDataSource before it is mapped to a time.
                closestSample = TpcXYWaveformBase.GetAbsoluteSampleFromXDataSource(AttachedWaveform as TpcXYWaveformBase, closestSample);
                Position = GetPositionFromSample(xyWaveform, MoveCursorFromSampleToSample, blockNr, closestSample);
            }
        }

        public static double GetPositionFromSample(TpcXYWaveformBase xyWaveform, bool moveCursorToSample, int blockNr, double sample)
        {
            if (moveCursorToSample)
                sample = Math.Round(sample);

            return xyWaveform.GetTimeFromMaster(xyWaveform.XDataSource, blockNr, sample);
        }

        /// <summary>
        /// Gets total X,Y data. Helper function to move XY Track Cursors.
        /// </summary>
        /// <returns></returns>
        public static List<System.Drawing.PointF> GetTotalXYData(TpcWaveformBase waveform, int blockNr)
        {
            TpcXYWaveformBase xyWaveform = waveform as TpcXYWaveformBase;

            List<System.Drawing.PointF> result = new List<System.Drawing.PointF>();
            if (xyWaveform != null)
            {
                double timeStart, timeEnd;
                xyWaveform.GetTimeWindow(out timeStart, out timeEnd);

                double sampleFromXSource1, sampleFromXSource2;
                xyWaveform.GetSamplesFromMaster(xyWaveform.XDataSource, blockNr, timeStart, timeEnd, out sampleFromXSource1, out sampleFromXSource2);
                double sampleFromDataSource1, sampleFromDataSource2;
                xyWaveform.GetSamplesFromMaster(xyWaveform.DataSource, blockNr, timeStart, timeEnd, out sampleFromDataSource1, out sampleFromDataSource2);

                // Both sources must report a start sample of zero or more; otherwise the method
                // returns an empty list.
                if (sampleFromXSource1 >= 0 && sampleFromDataSource1 >= 0)
                {
                    // Only whole samples inside the window are used. X samples 3.2 to 8.7 give
                    // start 4, end 8 and count 5.
                    long startSample = (long)Math.Ceiling(sampleFromXSource1);
                    long endSample = (long)Math.Floor(sampleFromXSource2);
                    // The Y channel starts at its own first whole sample but reads the same count
                    // as the X channel.
                    long startSampleDest = (long)Math.Ceiling(sampleFromDataSource1);
                    long count = endSample - startSample + 1;


                    var xData = xyWaveform.XDataSource.GetData(blockNr, startSample, count);
                    // X and Y values are paired by index. The loop stops at the shorter array, so
                    // unmatched samples are dropped.
                    var totalYData = xyWaveform.DataSource.GetData(blockNr, startSampleDest, count);

                    for (long i = 0; i < xData.Length; i++)
                    {
                        if (i >= totalYData.Length)
                            break;

                        result.Add(new System.Drawing.PointF((float)xData[i], (float)totalYData[i]));
                    }
                }
            }
            return result;
        }


        private static double Distance(System.Drawing.PointF pt1, System.Drawing.PointF pt2)
        {
            double deltaX = pt2.X - pt1.X;
            double deltaY = pt2.Y - pt1.Y;
            return Math.Sqrt((deltaX * deltaX) + (deltaY * deltaY));
        }

        /// <summary>
        /// Given three points, finds if testPoint is inside the line segement p1 - p2
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="testPoint"></param>
        /// <returns></returns>
        public static bool LineSegmentContainsPoint(PointF p1, PointF p2, PointF testPoint)
        {
            // The test uses only distances. For p1=(0,0) and p2=(4,0), the point (1,0) gives
            // distances 1 and 3, both at most 4, so it counts; (5,0) gives 5 and fails.
            double wholeDistance = Distance(p1, p2);
            double distanceP1 = Distance(p1, testPoint);
            double distanceP2 = Distance(p2, testPoint);
            return distanceP1 <= wholeDistance && distanceP2 <= wholeDistance;
        }

        /// <summary>
        /// Given three points, calculates where the perpendicular line to the first line defined by p1-p2 crosses testpoint
        /// </summary>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="p1Perpendicular"></param>
        /// <returns></returns>
        public static PointF CalculatePerpendicularCrossingPoint(PointF p1, PointF p2, PointF p1Perpendicular)
        {
            double x1 = p1.X;
            double y1 = p1.Y;
            double x2 = p2.X;
            double y2 = p2.Y;
            double xPerpendicular = p1Perpendicular.X;
            double yPerpendicular = p1Perpendicular.Y;
            // u is the signed offset of the third point from the line, divided by the squared
            // segment length. If p1 equals p2, numerator and divisor are both zero, and u is NaN.
            double u = ((y2 - y1) * (xPerpendicular - x1) - (x2 - x1) * (yPerpendicular - y1)) / (Math.Pow(y2 - y1, 2) + Math.Pow(x2 - x1, 2));
            double x = xPerpendicular - u * (y2 - y1);
            // The point moves against the line's normal by u, which lands on the foot of the
            // perpendicular. For p1=(0,0), p2=(4,0) and point (2,3), u is -0.75 and the result is
            // (2,0).
            double y = yPerpendicular + u * (x2 - x1);
            return new PointF((float)x, (float)y);
        }


        public override Cursor GetCursor()
        {
            return Cursors.SizeWE;
        }

        #endregion

        #region Implement abstract method

        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            TpcXYWaveformBase xyWaveform = AttachedWaveform as TpcXYWaveformBase;
            if (xyWaveform != null)
            {
                float testedX;
                float testedY;

                testedX = ctx.X;
                testedY = ctx.Y;

                double xPos = this.Position;

                double yReal1 = xyWaveform.GetYFromX(xyWaveform.DataSource, xPos);
                double yReal2 = xyWaveform.GetYFromX(xyWaveform.XDataSource, xPos);

                //gets screen positions
                double screenX = xyWaveform.XAxis.ToScreen(yReal2);  //position of cursors should follow xChan in xy
                double screenY = xyWaveform.YAxis.ToScreen(yReal1);

                // The hit box is a square centred on the cursor's screen point. Its half-width is
                // 0.2645834 × (CrosshairLineLength.PixelValue + CircleSize); with 10 and 5 that is
                // about 3.97 on each side.
                float startPositionX = (float)(screenX - 0.2645834 * (CrosshairLineLength.PixelValue + CircleSize));
                float startPositionY = (float)(screenY - 0.2645834 * (CrosshairLineLength.PixelValue + CircleSize));
                float width = (float)(0.2645834 * ((CrosshairLineLength.PixelValue * 2) + (2 * CircleSize)));
                float height = (float)(0.2645834 * ((CrosshairLineLength.PixelValue * 2) + (2 * CircleSize)));
                RectangleF bounds = new RectangleF(startPositionX, startPositionY, width, height);

                if (bounds.Contains(testedX, testedY))
                {
                    // Yields at most one hit, and nothing when the point misses the box or there
                    // is no XY waveform.
                    yield return new PointTestResult(this, 0, 1);
                }
            }
        }

        public override double ScreenPos(int ix)
        {
            if (AttachedWaveform is TpcXYWaveformBase)
            {
                var xyWaveform = (TpcXYWaveformBase)AttachedWaveform;

                double xPos = this.Position;
                // The horizontal screen position comes from the X channel's value at the cursor's
                // time, not from the time itself. ix plays no part.
                double yPos = xyWaveform.GetYFromX(xyWaveform.XDataSource, xPos);

                var screenPos = xyWaveform.XAxis.ToScreen(yPos);

                return screenPos;
            }

            return 0;
        }


        public override float[] GetYPointsFromX(TpcWaveformBase waveform, double xReal)
        {
            return GetYPointsFromX(waveform, xReal, 0);
        }

        public override float[] GetYPointsFromX(TpcWaveformBase waveform, double xReal, int blockNr)
        {
            if (AttachedWaveform is TpcXYWaveformBase)
            {
                TpcXYWaveformBase xyWaveform = (TpcXYWaveformBase)AttachedWaveform;
                // Returns one Y screen coordinate, taken from the Y channel at time xReal, or an
                // empty array when there is no XY waveform.
                double yPosReal = xyWaveform.GetYFromX(xyWaveform.DataSource, xReal);
                double mousePos = xyWaveform.YAxis.ToScreen(yPosReal);
                return new float[] { (float)mousePos };
            }

            return new float[0];
        }

        public override double GetXPosition()
        {
            if (AttachedWaveform is TpcXYWaveformBase)
            {
                TpcXYWaveformBase xyWaveform = (TpcXYWaveformBase)AttachedWaveform;
                double xPos = this.Position;
                // Returns the X channel's value at the cursor's time, which is the cursor's
                // horizontal coordinate on the plot.
                return xyWaveform.GetYFromX(xyWaveform.XDataSource, xPos);
            }

            return double.NaN;
        }

        public double GetYPosition()
        {
            if (AttachedWaveform is TpcXYWaveformBase)
            {
                TpcXYWaveformBase xyWaveform = (TpcXYWaveformBase)AttachedWaveform;
                double xPos = this.Position;
                // Returns the Y channel's value at the cursor's time. Like GetXPosition, it
                // returns NaN without an XY waveform.
                return xyWaveform.GetYFromX(xyWaveform.DataSource, xPos);
            }

            return double.NaN;
        }

        public override String FormatXValue(Double value, bool showUnit, NumberFormattingMode numberFormat, int numberOfDigits)
        {
            if (AttachedWaveform is TpcXYWaveformBase)
            {
                TpcXYWaveformBase xyWaveform = (TpcXYWaveformBase)AttachedWaveform;

                var md = xyWaveform.XDataSource != null ? xyWaveform.XDataSource.TryGetAmplitudeMetaData() : null;

                // "NoUnit" is passed to the formatter when units are off.
                string noUnit = showUnit ? "" : "NoUnit";
                var result = Solrilor.Utils.StringUtils.NumberToString(value, numberFormat, numberOfDigits, noUnit);
                if (showUnit)
                {
                    // A formula unit wins and is added after a space. Otherwise the physical unit
                    // of the X source is added, without a space, and only when amplitude metadata
                    // exists.
                    if (!(String.IsNullOrEmpty(xyWaveform.FormulaUnit)))
                        result = result + " " + xyWaveform.FormulaUnit;
                    else
                    {
                        if (md != null)
                        {
                            result = result + WaveformDataSource.GetPhysicalUnit(xyWaveform.XDataSource);
                        }
                    }
                }

                return result;
            }

            return base.FormatXValue(value, showUnit, numberFormat, numberOfDigits);
        }

        public override void SetPosition(double position, TpcWaveformBase.SampleDirection direction)
        {
            // Snapping uses the sample rate of the X source's block 0. At 1000 Hz the period is
            // 0.001, so 0.0127 becomes round(12.7) × 0.001 = 0.013.
            if (MoveCursorFromSampleToSample)
            {
                var data = AttachedWaveform as TpcXYWaveformBase;
                if (data != null && data.XDataSource != null)
                {
                    var td = data.XDataSource.TryGetTimeMetaData(0);
                    // Without time metadata the position is used unsnapped.
                    if (td != null)
                    {
                        double samplePeriod = 1 / td.SampleRateHertz;
                        position = Math.Round(position / samplePeriod) * samplePeriod;
                    }
                }
            }
            this.Position = position;
        }


        #endregion
    }
}
