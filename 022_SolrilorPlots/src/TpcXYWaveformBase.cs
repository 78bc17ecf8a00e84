/*
 * Plots one waveform's values against another's as an XY curve, pairing an X data source with this
 * waveform's own Y data source. When the axis, plot or a source changes, BuildRequests pairs
 * blocks of the two sources that overlap in time inside the plot's time window and sends matching
 * DataRequests to each source. Each source reports back through its RequestedDataAvailable
 * handler. Once both have answered, CreateDrawingData converts the raw values, resamples Y onto
 * X's sample times and stores the pairs in _DataSet. OnPrepareDrawingImpl then maps them to screen
 * points under LockObject, and DrawPart thins out very long lines. Static helpers find the point
 * of the curve nearest to a mouse position for XY track cursors and labels.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.DataSources;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.MeasurementMetaData;
using Solrilor.Utils.Collections;
using Solrilor.Controls.CrashReport;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using System.Threading.Tasks;

namespace Solrilor.Plots
{
    /// <summary>
    /// Handling of a pair of waveforms in one moving XY(Lissajous) cursor mode
    /// </summary>
    public abstract partial class TpcXYWaveformBase : TpcWaveformBase
    {
        /// <summary>
        /// One entry per usable request pair from the last CreateDrawingData, holding X values and
        /// Y values of equal length. The list is replaced as a whole rather than edited, and
        /// OnPrepareDrawingImpl reads it to build the screen points.
        /// </summary>
        private List<XyData> _DataSet = new List<XyData>();

        /// <summary>
        /// While false, GetXDataSourceFromAxis does nothing, so the X source comes only from
        /// SetXDataSource or the XDataSource setter.
        /// </summary>
        private bool _DefaultXAxis = false;

        /// <summary>
        /// Signals if XyTrace data is already loaded
        /// </summary>
        private bool _xDataAvailable = false;

        /// <summary>
        /// Set by the X and Y RequestedDataAvailable handlers and cleared together in
        /// InvalidateTraceData. CreateDrawingData builds a curve only when both are true, so each
        /// rebuild of the requests needs a fresh answer from both sources before anything is drawn.
        /// </summary>
        private bool _yDataAvailable = false;
        /// <summary>
        /// The axis whose XRefChanged event is subscribed while it is assigned. While it is null,
        /// GetDataRequests returns no requests, so nothing is fetched.
        /// </summary>
        private TransAsXYAxis _axis = null;
        /// <summary>
        /// Supplies the time window, per-block time scaling and overlay flag. GetTimeWindow and
        /// GetXAxisScaling use it without a null check; GetDataRequests reaches them only after
        /// _axis is set, and SetPlotAndXAxis assigns both together.
        /// </summary>
        private TransASXYPlot _xyplot = null;
        WaveformDataSource _xDataSource;

        /// <summary>
        /// Travels as the Tag of each XyData and of its drawing part, so OnDraw can tell which
        /// curve came from the dual-rate block 0 pairing.
        /// </summary>
        private class CurveDrawingPartInfo
        {
            private bool isDualBlock;

            public CurveDrawingPartInfo(bool isDualBlock)
            {
                this.isDualBlock = isDualBlock;
            }

            public bool IsDualBlock
            {
                get { return isDualBlock; }
                set { isDualBlock = value; }
            }
        }

        /// <summary>
        /// Normal constructor
        /// </summary>
        public TpcXYWaveformBase()
        {
        }

        /// <summary>
        /// If true, this is a special trace (Rules out ActiveTrace and column series display)
        /// </summary>
        public bool DefaultXAxis
        {
            get { return _DefaultXAxis; }
            set { _DefaultXAxis = value; }
        }

        /// <summary>
        /// The associated x-data source, if any
        /// </summary>
        public WaveformDataSource XDataSource
        {
            get
            {
                return _xDataSource;
            }
            // The previous source is unsubscribed and disposed before the new one is taken, so any
            // source given here is owned from then on; the callers in this class pass a clone.
            // BuildRequests then reissues requests for the new pair; with null, GetDataRequests
            // yields nothing and the curve is cleared.
            protected set
            {
                if(_xDataSource != null)
                {
                    _xDataSource.DataChanged -= XDataSource_OnDataChanged;
                    _xDataSource.RequestedDataAvailable -= XDataSource_OnRequestedDataAvailable;
                    _xDataSource.Dispose();
                }
                _xDataSource = value;
                if(_xDataSource != null)
                {
                    _xDataSource.DataChanged += XDataSource_OnDataChanged;
                    _xDataSource.RequestedDataAvailable += XDataSource_OnRequestedDataAvailable;
                }
                BuildRequests();
            }
        }

        public abstract TpcWaveformBase Clone();

        /// <summary>
        /// create TpcXYTrackCursor
        /// </summary>
        /// <param name="timePos"></param>
        /// <param name="blockNr"></param>
        /// <returns></returns>
        protected override TrackCursor CreateTrackCursor(double timePos, int blockNr)
        {
            // The cursor is placed by time position only; it draws in red and is attached to this
            // waveform.
            var trackCursor = new XYTrackCursor(Color.Red, GetTrackCursorName(), Plot, this);
            trackCursor.AttachedWaveform = this;
            trackCursor.Position = timePos;
            return trackCursor;
        }

        /// <summary>
        /// Converts the mouse pixel to axis units, finds the nearest position on the block 0 XY
        /// line as a fractional vertex index, and turns it into a cursor position that anchors a
        /// label showing the X and Y values.
        /// </summary>
        public void AddXYTrackCursor(VerticalCursor cursor, PointF mouseScreenPoint)
        {
            var mouseXpixel = (double)mouseScreenPoint.X;
            var mouseYpixel = (double)mouseScreenPoint.Y;
            var xUnitPos = XAxis.FromScreen(mouseXpixel);
            var yUnitPos = YAxis.FromScreen(mouseYpixel);
            var point = new PointF((float)xUnitPos, (float)yUnitPos);
            // The polygon is the whole XY line of block 0, so the index found below counts
            // vertices of that block's data inside the time window.
            var polygon = XYTrackCursor.GetTotalXYData(this, 0).ToArray();
            double sample;
            var closestLinePoint = CalculateShortestDistanceToPoint(point, polygon, out sample);

            // Shifts the index from counting at the time window start to counting at the start of
            // X block 0, which is what GetPositionFromSample is given here.
            sample = GetAbsoluteSampleFromXDataSource(this, sample);
            var positionFromSample = XYTrackCursor.GetPositionFromSample(this, false, 0, sample);
            AddPlotLabel("Y-Axis: %Y\r\nX-Axis: %X", double.NaN, positionFromSample, null, -5, 15,
                NumberFormattingMode.TransPC, 4, true, CurrentPointedBlockNr);
        }

        /// <summary>
        /// XY data arrives only through the request callbacks and CreateDrawingData, so the base
        /// class's direct data fetch is not supported.
        /// </summary>
        protected override List<AbstractTimeData> OnGetData()
        {
            throw new NotSupportedException();
        }

        protected override void InitializeAttributes()
        {
            base.InitializeAttributes();

            // Point marks are turned off for XY curves; only the line is drawn.
            showMarks = false;
        }

        public override void SetProperties(WaveformDescription desc)
        {
            // Assigned before the base call, so code run from inside base.SetProperties already
            // reads this description's value.
            DefaultXAxis = desc.DefaultXAxis;

            base.SetProperties(desc);
        }

        /// <summary>
        /// Create a new waveform instance or load its data
        /// </summary>
        /// <param name="description">Waveform to load</param>
        /// <returns>The new instance</returns>
        public static TpcXYWaveformBase FromDescription(WaveformDescription description)
        {
            // Hardware channels become TpcXYWaveform objects, file channels become
            // TpcXYFileWaveform objects, and any other description yields null, which callers must
            // handle. In both created cases, SetProperties runs after construction.
            if (description.IsHardwareChannel)
            {
                TpcXYWaveform waveform = null;
                if (description.MathType == CalculationType.AveragingYT)
                {
                    // For averaging, the source comes from the data source manager, which creates
                    // it or returns an existing one; the cast expects the manager to hand back an
                    // averaging source for this calculation type.
                    TpcAveragingDataSource source = (TpcAveragingDataSource)TpcDataSourceManager.Instance.CreateOrGetDataSource(WaveformDataSourceType.YT, description.DeviceIndex, description.BoardAddr, description.Input, CalculationType.AveragingYT, TpcWaveformBase.ExternDisplayElements.MainGuiSyncCtx);
                    waveform = new TpcXYWaveform(source);
                }
                else
                    waveform = new TpcXYWaveform(description.DeviceIndex, description.BoardAddr, description.Input);

                waveform.SetProperties(description);
                return waveform;
            }
            else if (description.IsFile)
            {
                TpcXYFileWaveform waveform = new TpcXYFileWaveform(description.FilePath, description.MeasurementIndex,
                                                                  description.ChannelIndex);
                waveform.SetProperties(description);
                return waveform;
            }

            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // The X source is cleared through its setter so its handlers are detached.
            // SetPlotAndXAxis(null, null) then unsubscribes from the axis's XRefChanged event; an
            // active subscription would keep this waveform reachable from the axis.
            base.Dispose(disposing);
            if (disposing)
            {
                if (XDataSource != null)
                {
                    WaveformDataSource src = XDataSource;
                    XDataSource = null;
                    src.Dispose();
                }
                SetPlotAndXAxis(null, null);
            }
        }

        /// <summary>
        /// Moves the XRefChanged subscription from the old axis to the new one, so only the current
        /// axis is observed, then derives the X source again. For DefaultXAxis traces, passing a
        /// null axis sets the X source to null.
        /// </summary>
        public void SetPlotAndXAxis(TransASXYPlot plot, TransAsXYAxis axis)
        {
            _xyplot = plot;
            if (_axis != null)
            {
                _axis.XRefChanged -= Axis_OnXRefChanged;
            }
            _axis = axis;
            if (_axis != null)
            {
                _axis.XRefChanged += Axis_OnXRefChanged;
            }
            GetXDataSourceFromAxis();
        }

        /// <summary>
        /// The axis's reference waveform changed, so a DefaultXAxis trace takes its X data from the
        /// new reference.
        /// </summary>
        private void Axis_OnXRefChanged(object sender, EventArgs e)
        {
            GetXDataSourceFromAxis();
        }

        /// <summary>
        /// Uses a clone of this waveform's own Y source as X, plotting the signal against itself,
        /// but only when no X source is set yet.
        /// </summary>
        private void AssignDataSourceItself()
        {
            if (XDataSource != null)
            {
                return;
            }
            SetXDataSource(DataSource);
        }

        /// <summary>
        /// Only traces marked DefaultXAxis follow the axis's reference waveform. Without an axis, a
        /// reference or its source, the X source becomes null and the curve is cleared. The source
        /// is cloned because the setter disposes whatever it replaces, and that must not be the
        /// reference waveform's own source.
        /// </summary>
        private void GetXDataSourceFromAxis()
        {
            if (!DefaultXAxis)
            {
                return;
            }
            WaveformDataSource xSource = null;
            if (_axis != null)
            {
                var w = _axis.XRef;
                if (w != null && w.DataSource != null)
                {
                    xSource = w.DataSource;
                }
            }
            if (xSource != null)
            {
                xSource = xSource.Clone();
            }
            XDataSource = xSource;
        }

        /// <summary>
        /// Sets x-value data source
        /// </summary>
        /// <param name="xSource"></param>
        public void SetXDataSource(WaveformDataSource xSource)
        {
            // Clones the given source for the same reason: the setter takes ownership and later
            // disposes it, while the caller keeps the original.
            WaveformDataSource src = null;
            src = xSource;
            if (src != null)
            {
                src = src.Clone();
            }
            XDataSource = src;
        }

        /// <summary>
        /// For a printer, drawing is prepared once, the input data sources are forced to update,
        /// and preparation runs again; ok then reflects the second pass.
        /// </summary>
        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            OnPrepareDrawingImpl(c, pass, out ok);
            if (c.IsPrinter)
            {
                TpcInputDataSource.ForceUpdate();
                OnPrepareDrawingImpl(c, pass, out ok);
            }
        }

        /// <summary>
        /// Runs the base cartesian preparation, then builds DrawingParts from _DataSet under
        /// LockObject. The parts stay cached until CreateDrawingData, BuildRequests or a scaling
        /// change sets them back to null, so mapping to screen runs only after such a change.
        /// </summary>
        protected void OnPrepareDrawingImpl(DrawingContext c, int pass, out bool ok)
        {
            CartesianDrawingElementOnPrepareDrawing(c, pass, out ok);
            lock (LockObject)
            {
                if (DrawingParts != null)
                {
                    return; //Already done
                }
                var r = CellBounds;
                DrawingParts = new List<CurveDrawingPart>();
                foreach (XyData series in _DataSet)
                {
                    // MapBToA turns data values into screen coordinates. The loop indexes yScreen
                    // by xScreen's length, which holds because CreateDrawingData interpolates Y to
                    // exactly x.Length values.
                    double[] xScreen = xAxis.Mapping.MapBToA(series.XData);
                    double[] yScreen = yAxis.Mapping.MapBToA(series.YData);
                    PointF[] pt = new PointF[xScreen.Length];
                    for (int i = 0; i < xScreen.Length; i++)
                        pt[i] = new PointF((float)xScreen[i], (float)yScreen[i]);

                    List<CurveDrawingPart> drawingPart = new List<CurveDrawingPart>();
                    // Each series becomes one LineStretch part. It carries the series'
                    // CurveDrawingPartInfo, so OnDraw can style it.
                    drawingPart.Add(new CurveDrawingPart(CurveDrawingPart.ItemType.LineStretch, pt));
                    foreach (CurveDrawingPart part in drawingPart)
                    {
                        part.Tag = series.Tag;
                    }
                    DrawingParts.AddRange(drawingPart);
                }
            }
        }

        protected override void OnDraw(DrawingContext c)
        {
            // Snapshots count as screen output here; only real printing is treated as printer.
            bool isPrinter = c.IsPrinter && !c.IsSnapshot;
            if (DrawingParts != null)
            {
                foreach (CurveDrawingPart part in DrawingParts)
                {
                    CurveDrawingPartInfo curveDrawingInfo = part.Tag as CurveDrawingPartInfo;
                    // On screen, parts from the dual-rate block 0 are drawn with alpha 170 of 255.
                    // Color is this waveform's shared property, so it is restored afterwards;
                    // otherwise every later part would also be drawn faded.
                    if (curveDrawingInfo != null && curveDrawingInfo.IsDualBlock && !isPrinter)
                    {
                        var oldColor = Color;
                        Color = Color.FromArgb(170, Color);
                        DrawPart(c.graphics, part, isPrinter);
                        Color = oldColor;
                    }
                    else
                    {
                        DrawPart(c.graphics, part, isPrinter);
                    }
                }
            }
        }

        /// <summary>
        /// Line stretches are thinned out once they are long enough. nSubGr is the group size, len
        /// / 5000 rounded down, and it must exceed 2, so thinning starts at 15000 points. Shorter
        /// lines, for example 12000 points with nSubGr 2, are drawn unchanged.
        /// </summary>
        protected override void DrawPart(Graphics g, CurveDrawingPart part, bool printer)
        {
            if (part.Type == CurveDrawingPart.ItemType.LineStretch)
            {
                var pts = part.Points;
                var lenA = pts.Length;
                var nSubGr = (int)(lenA / 5000.0);
                if (lenA > 5000 && nSubGr > 2)
                {
                    // One output pair per group, with one extra pair when the length is not a
                    // multiple of the group size. Example: 20000 points give nSubGr 4, ptLen 5000
                    // and 10000 output points; 20001 points give ptLen 5001 and 10002 output
                    // points.
                    var ptLen = lenA / nSubGr;
                    if ((lenA % nSubGr) != 0)
                    {
                        ptLen += 1;
                    }

                    PointF[] plotPoints = new PointF[ptLen * 2];
                    int k = 0;
                    float xMax = float.MinValue, xMin = float.MaxValue, yMax = float.MinValue, yMin = float.MaxValue;
                    for (int i = 0; i < pts.Length; i++)
                    {
                        // The last point of each group only triggers the output. Its group's
                        // extremes are written as two corners, (xMax, yMax) and (xMin, yMin), so
                        // the group's full extent stays visible. The running extremes are then
                        // reset for the next group.
                        if (((i + 1) % nSubGr) == 0)
                        {
                            plotPoints[k] = new PointF(xMax, yMax);
                            plotPoints[k + 1] = new PointF(xMin, yMin);
                            k += 2;
                            xMax = float.MinValue;
                            xMin = float.MaxValue;
                            yMax = float.MinValue;
                            yMin = float.MaxValue;
                        }
                        else
                        {
                            if (pts[i].X > xMax)
                            {
                                xMax = pts[i].X;
                            }
                            if (pts[i].X < xMin)
                            {
                                xMin = pts[i].X;
                            }
                            if (pts[i].Y > yMax)
                            {
                                yMax = pts[i].Y;
                            }
                            if (pts[i].Y < yMin)
                            {
                                yMin = pts[i].Y;
                            }
                        }
                    }
                    // With a remainder, the spare last pair is filled with the line's final two
                    // original points. For 20001 points, slots 10000 and 10001 receive points
                    // 19999 and 20000.
                    if ((pts.Length % nSubGr) != 0)
                    {
                        plotPoints[plotPoints.Length - 2] = pts[pts.Length - 2];
                        plotPoints[plotPoints.Length - 1] = pts[pts.Length - 1];
                    }
                    DrawLines(g, plotPoints, printer);
                }
                else
                {
                    DrawLines(g, pts, printer);
                }
            }
        }

        protected override void OnResetDrawing()
        {
            // A reset also discards the availability flags and reissues requests, so the curve is
            // fetched again.
            base.OnResetDrawing();
            InvalidateTraceData();
        }

        protected override void OnScalingDomainChanged(bool xChanged, bool yChanged)
        {
            base.OnScalingDomainChanged(xChanged, yChanged);

            // The mapping from data to screen changed, so the cached screen points are dropped
            // while _DataSet is kept. The next OnPrepareDrawing rebuilds them without fetching
            // data again.
            lock (LockObject)
            {
                if (xChanged || yChanged)
                {
                    DrawingParts = null;
                }
            }
        }

        public override void GetXRange(out double min, out double max)
        {
            // NaN signals that there is no range. It is returned when disposed, without a valid X
            // source, or when the source has no amplitude metadata.
            min = double.NaN;
            max = double.NaN;
            if (Disposed)
            {
                return;
            }

            //When the XData is not set, this device is using the normal Yt mode, so hide this channel.
            if (_xDataSource == null || !_xDataSource.IsValid)
            {
                return;
            }
            var md = _xDataSource.TryGetAmplitudeMetaData();
            if (md == null)
            {
                return;
            }
            min = md.RangeMin;
            max = md.RangeMax;
            // Inverted metadata ranges are swapped, so callers always get min <= max. For example,
            // RangeMin 5 and RangeMax -5 give (-5, 5).
            if (min > max)
            {
                var t = min;
                min = max;
                max = t;
            }
        }

        public override void GetYRange(out double min, out double max)
        {
            // Same as GetXRange but taken from this waveform's own Y source.
            min = double.NaN;
            max = double.NaN;
            if (Disposed)
            {
                return;
            }
            if (DataSource == null || !DataSource.IsValid)
            {
                return;
            }
            var md = DataSource.TryGetAmplitudeMetaData();
            if (md == null)
            {
                return;
            }
            min = md.RangeMin;
            max = md.RangeMax;
            if (min > max)
            {
                var t = min;
                min = max;
                max = t;
            }
        }

        public override void InvalidateTraceData()
        {
            // Both flags are cleared first, so an answer to an old request cannot be combined with
            // an answer to a new one. Without an X axis, the data is only marked stale and no
            // requests are sent.
            _xDataAvailable = _yDataAvailable = false;
            if (XAxis == null)
            {
                return;
            }
            BuildRequests();
        }

        protected override void DataSource_OnDataChanged(object sender, EventArgs e)
        {
            // Stale pairs are invalidated and requests rebuilt before the base class reacts to the
            // change.
            InvalidateTraceData();
            base.DataSource_OnDataChanged(sender, e);
        }

        protected override void DataSource_OnRequestedDataAvailable(object sender, EventArgs e)
        {
            // After the base handling, Y is marked available. CreateDrawingData returns at once if
            // X has not answered yet.
            base.DataSource_OnRequestedDataAvailable(sender, e);
            _yDataAvailable = true;
            CreateDrawingData();
        }

        protected void XDataSource_OnDataChanged(object sender, EventArgs e)
        {
            // Changes in the X source are handled like Y changes, including the base class's Y
            // data-changed handling.
            InvalidateTraceData();
            base.DataSource_OnDataChanged(sender, e);
        }

        protected void XDataSource_OnRequestedDataAvailable(object sender, EventArgs e)
        {
            // Marks X as answered. Whichever source answers last triggers the actual build in
            // CreateDrawingData.
            _xDataAvailable = true;
            base.DataSource_OnRequestedDataAvailable(sender, e);
            CreateDrawingData();
        }

        /// <summary>
        /// Turns the two answers into curve data. The Y requests are walked, and each one finds its
        /// X partner and conversion values through the XYRequest stored in its UserData by
        /// GetDataRequests. A pair is skipped if either side has an error or no data. Afterwards
        /// the screen parts are dropped under the lock and a redraw is requested.
        /// </summary>
        private void CreateDrawingData()
        {
            if (!_xDataAvailable || !_yDataAvailable)
            {
                return;
            }
            var y = DataSource;

            if (y.Requests == null)
            {
                return;
            }
            _DataSet = new List<XyData>();
            foreach (DataRequest ry in y.Requests)
            {
                // The cast holds because GetDataRequests sets UserData on every request it hands
                // to the sources.
                XYRequest req = (XYRequest)ry.UserData;
                DataRequest rx = req.rx;
                // Both error strings must be null or empty to use the pair.
                if (!(string.IsNullOrEmpty(ry.Error) && string.IsNullOrEmpty(rx.Error)))
                {
                    continue;
                }
                if (!(rx.RawData != null || rx.Data != null))
                {
                    continue;
                }
                if (!(ry.RawData != null || ry.Data != null))
                {
                    continue;
                }
                var drawInfo = new CurveDrawingPartInfo(req.IsDual);
                double[] x, curveData;
                int[] raw = rx.RawData;
                if (raw != null)
                {
                    // Raw X counts are converted to physical values; if the source delivered
                    // physical Data instead, it is used as is.
                    x = Convert(raw, req.XAnalogMask, req.Xf, req.Xc);
                }
                else
                {
                    x = rx.Data;
                }
                raw = ry.RawData;
                if (raw != null)
                {
                    // Y is resampled at X's sample times and to X's length. Every X value then
                    // gets one Y value, even when the two blocks use different sample rates or
                    // start times.
                    curveData = InterpolateConvert(raw, req.YAnalogMask, req.Yf, req.Yc, req.T0y, req.DTy, req.T0x, req.DTx, x.Length);
                }
                else
                {
                    curveData = Interpolate(ry.Data, req.T0y, req.DTy, req.T0x, req.DTx, x.Length);
                }
                var dataPair = new XyData(x, curveData);
                dataPair.Tag = drawInfo;
                _DataSet.Add(dataPair);
            }
            lock (LockObject)
            {
                DrawingParts = null;
            }
            NeedsRedraw(); //Draw again
        }

        /// <summary>
        /// Linear interpolation of data, which starts at t0a with spacing dta, at times t0b + i *
        /// dtb. The fractional source index is offs + i * fn. Example: t0a 0, dta 1, t0b 0.5, dtb 2
        /// give offs 0.5 and fn 2, so output 0 blends data[0] and data[1] equally and output 1
        /// blends data[2] and data[3] equally.
        /// </summary>
        double[] Interpolate(double[] data, double t0a, double dta, double t0b, double dtb, int len)
        {
            var fn = dtb / dta;
            var offs = (t0b - t0a) / dta;
            var y = new double[len];
            for (int i = 0; i < len; i++)
            {
                var samp = offs + i * fn;
                if (samp < 0)
                {
                    samp = 0.0;
                }
                // The index is clamped to [0, Length - 1.00001], so n + 1 never passes the last
                // element. Times past the ends repeat the edge values. Example: with Length 10 the
                // index stays at most 8.99999, giving about data[9]. Requests are created with at
                // least two samples, which this indexing needs.
                if (samp > data.Length - 1.00001)
                {
                    samp = data.Length - 1.00001;
                }
                var n = (int)samp;
                var d = samp - n;
                y[i] = data[n] * (1 - d) + data[n + 1] * d;
            }
            return y;
        }

        /// <summary>
        /// Same resampling as Interpolate, but each raw neighbour is first converted with (raw
        /// &amp; mask) * fy + cy and then blended. A mask of 0 means all bits are kept. Example:
        /// mask 0x3FFF, raw 0x4005, fy 0.001 and cy -1 give 5 * 0.001 - 1 = -0.995.
        /// </summary>
        double[] InterpolateConvert(int[] rawData, int mask, double fy, double cy, double t0a, double dta, double t0b, double dtb, int len)
        {
            if (mask == 0)
                mask = ~0;
            double fn = dtb / dta;
            double offs = (t0b - t0a) / dta;
            double[] y = new double[len];
            for (int i = 0; i < len; i++)
            {
                double samp = offs + i * fn;
                if (samp < 0)
                {
                    samp = 0.0;
                }
                if (samp > rawData.Length - 1.00001)
                {
                    samp = rawData.Length - 1.00001;
                }
                int n = (int)samp;
                double d = samp - n;
                double yn = (rawData[n] & mask) * fy + cy;
                double yn1 = (rawData[n + 1] & mask) * fy + cy;
                y[i] = yn * (1 - d) + yn1 * d;
            }
            return y;
        }

        /// <summary>
        /// Converts raw counts to physical values with the same formula, (raw &amp; mask) * f + c,
        /// one value per sample. A mask of 0 is treated as all bits.
        /// </summary>
        double[] Convert(int[] rawData, int mask, double f, double c)
        {
            if (mask == 0)
                mask = ~0;
            int n = rawData.Length;
            var samples = new double[n];
            for (int i = 0; i < n; i++)
                samples[i] = (rawData[i] & mask) * f + c;
            return samples;
        }

        void BuildRequests()
        {
            try
            {
                // With no usable pair, the curve is cleared and a redraw is requested only if
                // something was drawn before. Otherwise the pairs are split into two lists in the
                // same order and each source gets its half, with answers arriving through the
                // RequestedDataAvailable handlers.
                var reqs = GetDataRequests();
                if (reqs.Count == 0)
                {
                    if (DrawingParts != null && DrawingParts.Count != 0)
                    {
                        NeedsRedraw();
                        DrawingParts = null;
                    }
                    _DataSet = new List<XyData>();
                }
                else
                {
                    var rxs = new List<DataRequest>();
                    var rys = new List<DataRequest>();
                    foreach (XYRequest r in reqs)
                    {
                        rys.Add(r.ry);
                        rxs.Add(r.rx);
                    }
                    DataSource.SetRequests(rys);
                    XDataSource.SetRequests(rxs);
                }
            }
            catch (TransPCException ex)
            {
                var i = ex.ErrorCode;
            }
            catch (Exception ex)
            {
                if (UnhandledExceptionHandler.IsCriticalException(ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Collects the requests
        /// </summary>
        /// <returns>The list of requests</returns>
        List<XYRequest> GetDataRequests()
        {
            // Returns no requests unless the axis is set and both sources are valid, have blocks,
            // and have amplitude metadata with data. Pairs are then formed within the plot time
            // window, and the total is capped at about 1,000,000 samples. At the end, every pair
            // gets the conversion values of both sources.
            var reqs = new List<XYRequest>();
            if (_axis == null)
            {
                return reqs;
            }

            if (DataSource == null || !DataSource.IsValid)
            {
                return reqs;
            }
            if (DataSource.NrOfBlocks == 0)
            {
                return reqs;
            }

            if (XDataSource == null || !XDataSource.IsValid)
            {
                return reqs;
            }
            if (XDataSource.NrOfBlocks == 0)
            {
                return reqs;
            }

            var amdX = XDataSource.TryGetAmplitudeMetaData();
            if (amdX == null)
            {
                return reqs;
            }
            if (!amdX.HasData)
            {
                return reqs;
            }

            var amdY = DataSource.TryGetAmplitudeMetaData();
            if (amdY == null)
            {
                return reqs;
            }
            if (!amdY.HasData)
            {
                return reqs;
            }

            double nSamples = 0;

            double t1, t2;
            GetTimeWindow(out t1, out t2);

            // A source is dual when block 0 has a different sample rate from block 1. Dual block
            // 0s are only paired with each other, and only when both sides are dual and shown.
            // Otherwise a dual side starts its walk at block 1, and its block 0 is never plotted.
            var xDual = IsDualMode(XDataSource);
            var yDual = IsDualMode(DataSource);
            var nBlocksX = XDataSource.NrOfBlocks;
            var nBlocksY = DataSource.NrOfBlocks;
            if (nBlocksX == 0 || nBlocksY == 0)
            {
                return reqs;
            }
            
            if (xDual && yDual && DataSource.ShouldShowBlock(0) && XDataSource.ShouldShowBlock(0))
            {
                var reqPart = CombineBlocks(0, 0, t1, t2, out double _, out double _, 1000 * 1000);
                if(reqPart != null)
                {
                    reqPart.IsDual = true;
                    reqs.Add(reqPart);
                    nSamples += reqPart.nSamples;
                }
            }

            var bx = xDual ? 1 : 0;
            var by = yDual ? 1 : 0;
            var overlayMode = IsOvlyMode();
            // In overlay mode, block numbers advance in step, so X block n is always paired with Y
            // block n. A hidden block on either side skips the pair on both sides.
            if (overlayMode)
            {
                for (; ; )
                {
                    if(!DataSource.ShouldShowBlock(by) || !XDataSource.ShouldShowBlock(bx))
                    {
                        bx++;
                        by++;
                    }
                    else
                    {
                        var reqPart = CombineBlocks(bx, by, t1, t2, out double _, out double _, 1000 * 1000);
                        if (reqPart != null)
                        {
                            nSamples += reqPart.nSamples;
                            reqs.Add(reqPart);
                        }
                        bx++;
                        by++;
                    }

                    if (bx >= nBlocksX || by >= nBlocksY)
                    {
                        break;
                    }
                    if (nSamples > (1000 * 1000))
                    {
                        break;
                    }
                }
            }
            else
            {
                // Outside overlay mode, the walk merges the two block sequences by time. A hidden
                // block advances only its own side.
                for (; ; )
                {
                    if (!DataSource.ShouldShowBlock(by))
                    {
                        by++;
                    }
                    else if (!XDataSource.ShouldShowBlock(bx))
                    {
                        bx++;
                    }
                    else
                    {
                        var reqPart = CombineBlocks(bx, by, t1, t2, out double t2x, out double t2y, 1000 * 1000);
                        if (reqPart != null)
                        {
                            nSamples += reqPart.nSamples;
                            reqs.Add(reqPart);
                        }
                        // The side whose block ends earlier moves on, so the other block can still
                        // overlap the next one. Example: X blocks end at 1 s and 2 s and Y block 0
                        // ends at 1.5 s; the pairs are (X0, Y0), then (X1, Y0), then Y advances.
                        if (t2x < t2y)
                        {
                            bx++;
                        }
                        else
                        {
                            by++;
                        }
                    }
                    if ((bx >= nBlocksX) || (by >= nBlocksY))
                    {
                        break;
                    }
                    if (nSamples > (1000 * 1000))
                    {
                        break;
                    }
                }
            }

            // Both DataRequests get the same XYRequest as UserData. CreateDrawingData can then
            // reach the X request and both conversions starting from the Y request alone.
            foreach (var req in reqs)
            {
                req.Yc = amdY.BinToPhysicalConstant;
                req.Yf = amdY.BinToPhysicalFactor;
                req.YAnalogMask = amdY.AnalogMask;
                req.ry.UserData = req;
                req.Xc = amdX.BinToPhysicalConstant;
                req.Xf = amdX.BinToPhysicalFactor;
                req.XAnalogMask = amdX.AnalogMask;
                req.rx.UserData = req;
            }
            return reqs;
        }

        public bool GetTimeWindow(out double t1, out double t2)
        {
            // When the plot cannot give a window, (0, 0) is returned with false, so only blocks
            // whose overlap covers time 0 can produce requests.
            bool ok = _xyplot.GetTWin(out t1, out t2);

            if (!ok)
            {
                t1 = 0.0;
                t2 = 0.0;
            }
            return ok;
        }

        bool GetXAxisScaling(TimeMetaData tMetaData, out double t0, out double dt)
        {
            // Gives the time of sample 0 (t0) and the sample spacing (dt) for a block, so sample i
            // lies at t0 + i * dt.
            return _xyplot.GetXAxisScaling(tMetaData, out t0, out dt);
        }

        bool IsDualMode(WaveformDataSource dataSource)
        {
            // True only when block 1 exists and both metadata entries are present with different
            // sample rates. For example, 10 MHz in block 0 and 1 MHz in block 1 count as dual.
            var tmd0 = dataSource.TryGetTimeMetaData(0);
            if (tmd0 != null && dataSource.NrOfBlocks > 1)
            {
                var tmd1 = dataSource.TryGetTimeMetaData(1);
                if (tmd1 != null && tmd1.SampleRateHertz != tmd0.SampleRateHertz)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Return true for an overlay plot (axis block index is used for both x and y axis data
        /// </summary>
        /// <returns></returns>
        bool IsOvlyMode()
        {
            // Without a plot, the time-merged walk is used.
            if (_xyplot == null)
            {
                return false;
            }
            return _xyplot.IsMasterXAxisOverlay();
        }

        /// <summary>
        /// Returns a request
        /// </summary>
        /// <param name="blkX"></param>
        /// <param name="blkY"></param>
        /// <param name="tMin"></param>
        /// <param name="tMax"></param>
        /// <param name="t2x"></param>
        /// <param name="t2y"></param>
        /// <returns></returns>
        XYRequest CombineBlocks(int blkX, int blkY, double tMin, double tMax, out double t2x, out double t2y, long maxSamples)
        {
            // Each block spans from t0 to t0 + (BlockLength - 1) * dt. If both scalings succeed
            // and the spans overlap, the overlap is clipped to the window and turned into a
            // request. t2x and t2y are always set, even when null is returned, because the
            // time-merged walk uses them to decide which side advances.
            var tMetaDataY = DataSource.GetTimeMetaData(blkY);
            var tMetaDataX = XDataSource.GetTimeMetaData(blkX);
            double t0x, dtx;
            bool okX = GetXAxisScaling(tMetaDataX, out t0x, out dtx);
            double t0y, dty;
            bool okY = GetXAxisScaling(tMetaDataY, out t0y, out dty);
            var t1x = 0.0 * dtx + t0x;
            t2x = ((double)tMetaDataX.BlockLength - 1) * dtx + t0x;
            var t1y = 0.0 * dty + t0y;
            t2y = ((double)tMetaDataY.BlockLength - 1) * dty + t0y;
            if ((okX && okY) && (t2x >= t1y) && (t1x <= t2y))
            {
                var t1 = Math.Max(t1x, t1y);
                var t2 = Math.Min(t2x, t2y);
                if ((t2 >= tMin) && (t1 <= tMax))
                {
                    t1 = Math.Max(t1, tMin);
                    t2 = Math.Min(t2, tMax);
                    var data = XYRequest.Create(blkX, blkY, t1, t2, tMetaDataX, tMetaDataY, t0x, dtx, t0y, dty);
                    // Too many samples shorten the end time in proportion. Example: an overlap of
                    // 0 to 1 s with 4,000,000 samples and a maximum of 1,000,000 is cut to 0 to
                    // 0.25 s and created again.
                    if(data != null && data.nSamples > maxSamples)
                    {
                        var dist = t2 - t1;
                        t2 = t1 + dist * maxSamples / data.nSamples;
                        data = XYRequest.Create(blkX, blkY, t1, t2, tMetaDataX, tMetaDataY, t0x, dtx, t0y, dty);
                    }
                    return data;
                }
            }
            return null;
        }

        /// <summary>
        /// INtended to hold the data for each data set that is to be fetched in order to draw the xy-curve.
        /// It corresponds to different time parts of the trace in which the x-axis sample time value and
        /// the y-value have the same sample time, of the event so the data can be plot together
        /// </summary>
        class XYRequest
        {
            /// <summary>
            /// The X and Y block requests; each is answered by its own source and matched again
            /// through UserData.
            /// </summary>
            public DataRequest rx;
            public DataRequest ry;

            /// <summary>
            /// Time of the first requested X sample, not of the block start, so interpolation
            /// offsets refer to the fetched array.
            /// </summary>
            public double T0x;

            public double DTx;

            public double T0y;

            public double DTy;

            /// <summary>
            /// Y conversion from raw counts, (raw &amp; YAnalogMask) * Yf + Yc; the X fields below
            /// work the same way for X.
            /// </summary>
            public double Yc;

            public double Yf;

            public int YAnalogMask;

            public double Xc;

            public double Xf;

            public int XAnalogMask;

            /// <summary>
            /// Marks the pairing of the two dual-rate block 0s; it reaches OnDraw through
            /// CurveDrawingPartInfo.
            /// </summary>
            public bool IsDual;

            /// <summary>
            /// The larger of the two sample counts; GetDataRequests adds these up against its
            /// sample cap.
            /// </summary>
            public int nSamples;

            public static XYRequest Create(int blkNrX, int blkNrY,
                                           double t1, double t2,
                                           TimeMetaData txMetaData, TimeMetaData tyMetaData,
                                           double t0x, double dtx,
                                           double t0y, double dty)
            {
                // Converts the time range to whole sample indices inside it, clamped to the block.
                // Example: t0x 0, dtx 0.5, t1 1.2 and t2 5 give first index ceil(2.4) = 3, last
                // index floor(10) = 10, and 8 samples.
                var ixm1 = Math.Ceiling((t1 - t0x) / dtx);
                var ix2 = Math.Floor((t2 - t0x) / dtx);
                if (ixm1 < 0.0)
                {
                    ixm1 = 0.0;
                }
                if (ix2 > (txMetaData.BlockLength - 1))
                {
                    ix2 = txMetaData.BlockLength - 1;
                }
                var iym1 = Math.Ceiling((t1 - t0y) / dty);
                var iy2 = Math.Floor((t2 - t0y) / dty);
                if (iym1 < 0.0)
                {
                    iym1 = 0.0;
                }
                if (iy2 > (tyMetaData.BlockLength - 1))
                {
                    iy2 = tyMetaData.BlockLength - 1;
                }
                var nx = ix2 - ixm1 + 1.0;
                // A side with fewer than 2 or more than 10,000,000 samples yields no request;
                // interpolation needs at least two neighbours.
                if (nx < 2 || nx > 10 * 1000 * 1000)
                {
                    return null;
                }
                var ny = iy2 - iym1 + 1.0;
                if (ny < 2 || ny > 10 * 1000 * 1000)
                {
                    return null;
                }
                var ix = (long)ixm1;
                var iy = (long)iym1;

                var req = new XYRequest();
                req.rx = new DataRequest(blkNrX, ix, (int)nx);
                req.ry = new DataRequest(blkNrY, iy, (int)ny);
                req.nSamples = Math.Max((int)nx, (int)ny);
                // The start time moves to the first fetched sample, which is 0 + 3 * 0.5 = 1.5 in
                // the example above.
                req.T0x = t0x + ix * dtx;
                req.DTx = dtx;
                req.T0y = t0y + iy * dty;
                req.DTy = dty;
                return req;
            }
        }

        /// <summary>
        /// Holds important information of a order (Channel) to be drawn
        /// </summary>
        class RequestInfo
        {
            public double T0;
            public double DT;
            public double Yc;
            public double Yf;
            public int AnalogMask;
            public int DigitalMask;
            public int BlockNr;
            public bool IsDualBlock;

            public RequestInfo(double t0, double dt, double yf, double yc, int analogMask, int digitalMask, int blockNr, bool isDualBlock)
            {
                T0 = t0;
                IsDualBlock = isDualBlock;
                BlockNr = blockNr;
                DT = dt;
                Yf = yf;
                Yc = yc;
                AnalogMask = analogMask;
                DigitalMask = digitalMask;
            }
        }

        public override double[] GetYFromX(double x)
        {
            // Block number -1 is passed on unchanged to the per-block lookup.
            return GetYFromX(x, -1);
        }

        public override double[] GetYFromX(double x, int blockNr)
        {
            // Wraps the single result, NaN when there is no value, in a one-element array.
            var yValueArray = new List<double>();
            var yValue = GetYFromX(this.DataSource, x, blockNr);
            yValueArray.Add(yValue);
            return yValueArray.ToArray();
        }

        public double GetYFromX(WaveformDataSource dataSource, double x)
        {
            // Uses the master display's X axis mode to find the block lying around x, searching a
            // span of 0.01 on either side of x, then looks the value up in the first block found.
            // Without a master or a TransAsAxis, the result is NaN.
            if (Plot.WfmDisplay.Master != null)
            {
                var master = Plot.WfmDisplay.Master;
                if (master.MainDrawingBase.GetXAxis() is TransAsAxis axis)
                {
                    var type = TransASPlotBase.GetTimeAxisType(axis.AxisMode);
                    var blockNrFrom = -1;
                    var blockNrTo = -1;
                    var t12TimeDiff = 0.01;
                    var t1 = x - t12TimeDiff;
                    var t2 = x + t12TimeDiff;
                    dataSource.GetBlockIndexes(type, t1, t2, out blockNrFrom, out blockNrTo);
                    return GetYFromX(dataSource, x, blockNrFrom);
                }
            }
            return double.NaN;
        }

        public double GetYFromX(WaveformDataSource dataSource, double x, int blockNr)
        {
            try
            {
                if (dataSource.ShouldShowBlock(blockNr))
                {
                    var tmd = dataSource.TryGetTimeMetaData(blockNr);
                    if (tmd == null)
                    {
                        return double.NaN;
                    }
                    

                    if (Plot.WfmDisplay != null)
                    {
                        var wfm = Plot.WfmDisplay;
                        double t0, dt;
                        wfm.GetXAxisScaling(tmd, out t0, out dt);

                        // Maps x to a fractional sample index and accepts it up to 0.001 samples
                        // beyond either block end. Example: t0 0, dt 0.5 and x 1.3 give 2.6, so
                        // samples 2 and 3 are fetched and blended 40/60.
                        var tSample = (x - t0) / dt;
                        var good = -0.001 <= tSample && tSample <= tmd.BlockLength - 1 + 0.001;
                        if (good)
                        {
                            var data = dataSource.GetData(blockNr, (long)Math.Floor(tSample), 2);
                            if(data == null || data.Length == 0)
                            {
                                return double.NaN;
                            }
                            // At the block end only one sample may come back, and that sample is
                            // returned as is.
                            if (data.Length == 1)
                            {
                                return data[0];
                            }
                            var r = tSample - Math.Floor(tSample);
                            return data[0] + (data[1] - data[0]) * r;
                        }
                    }
                    return double.NaN;
                }
                else
                {
                    return double.NaN;
                }
            }
            catch (Exception)
            {
                // Any failure in the lookup is reported as NaN instead of being thrown.
                return double.NaN;
            }
        }

        /// <summary>
        /// Calculate shortest way to line in XY plane
        /// </summary>
        /// <param name="point"></param>
        /// <param name="points"></param>
        /// <returns></returns>
        protected override double CalculateDistanceToPoint(PointF point, PointF[] points)
        {
            // Distance is measured in the same units as the points; the fractional sample is not
            // needed here.
            return CalculateShortestDistanceToPoint(point, points, out _);
        }

        public static double GetAbsoluteSampleFromXDataSource(TpcXYWaveformBase waveform, double sampleInTimeWindowRange)
        {
            // Turns a vertex index counted from the time window start into one counted from the
            // start of X block 0. Without a waveform or a master display, the index is returned
            // unchanged.
            if (waveform == null)
            {
                return sampleInTimeWindowRange;
            }
            waveform.GetTimeWindow(out var absT1, out var absT2);

            var tmd = waveform.XDataSource.TryGetTimeMetaData(0);
            var wfm = waveform.Plot.WfmDisplay.Master;
            if (wfm == null)
            {
                return sampleInTimeWindowRange;
            }
            wfm.MainDrawing.xAxis.GetXAxisScaling(tmd, out var t0, out var dt);
            // The offset is added only when the window starts after block 0 begins, at
            // BlockStartSeconds + t0. The sample number of the window start is then the offset.
            if (tmd != null && absT1 > tmd.BlockStartSeconds + t0)
            {
                waveform.GetSamplesFromMaster(waveform.XDataSource, 0, absT1, absT2, out var sampleFrom, out var _);
                sampleInTimeWindowRange += sampleFrom;
            }
            return sampleInTimeWindowRange;
        }

        public static double CalculateShortestDistanceToPoint(PointF point, PointF[] points, out double sample)
        {
            int foundIndex;
            // Starts from the nearest vertex, then tests the segments on each side of it. A
            // crossing point that lies on a segment and is closer replaces the vertex, and the
            // sample becomes fractional.
            var closestPoint = GetNearestPointFromPolygon(point, points, out foundIndex);
            var closestDistance = CalcDistance(point, closestPoint);
            sample = foundIndex;
            if (foundIndex > 0)
            {
                var before = points[foundIndex - 1];
                var crossingPoint = XYTrackCursor.CalculatePerpendicularCrossingPoint(before, closestPoint, point);
                if (XYTrackCursor.LineSegmentContainsPoint(before, closestPoint, crossingPoint))
                {
                    var distance = CalcDistance(point, crossingPoint);
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        // The fraction is the crossing point's distance from the vertex divided by
                        // the segment length, measured back toward the previous vertex.
                        sample = foundIndex - (CalcDistance(points[foundIndex], crossingPoint) / CalcDistance(before, points[foundIndex]));
                    }
                }
            }
            if (foundIndex < points.Length - 2)
            {
                var after = points[foundIndex + 1];
                var crossingPoint = XYTrackCursor.CalculatePerpendicularCrossingPoint(closestPoint, after, point);
                if (XYTrackCursor.LineSegmentContainsPoint(closestPoint, after, crossingPoint))
                {
                    var distance = CalcDistance(point, crossingPoint);
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        // Example: a crossing point 2 units from vertex 1 along a 10-unit segment
                        // toward vertex 2 gives sample 1 + 2 / 10 = 1.2.
                        sample = foundIndex + (CalcDistance(points[foundIndex], crossingPoint) / CalcDistance(points[foundIndex], after));
                    }
                }
            }
            return closestDistance;
        }

        private static double CalcDistance(PointF a, PointF b)
        {
            var dx = b.X - a.X;
            var dy = b.Y - a.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        public static PointF GetNearestPointFromPolygon(PointF a, PointF[] polygon, out int foundIndex)
        {
            var polyPoint = PointF.Empty;
            foundIndex = -1;
            var workItems = polygon.Length;
            // The work is spread over about half the logical processors, adjusted by WorkerHelper
            // for the number of points.
            var cpuCount = (int)(Environment.ProcessorCount * 0.50);
            cpuCount = WorkerHelper.GetOptimalCpuCount(workItems, cpuCount);
            var distanceAndIndex = new ConcurrentDictionary<int, Tuple<double, int>>();
            // Each worker scans its own index range for the smallest distance and stores its best
            // distance and index under its own worker number. The overall minimum is chosen after
            // all workers finish.
            Parallel.For(0, cpuCount, (int cpuIndex) =>
            {
                WorkerHelper.GetCpuWorkRange(workItems, cpuCount, cpuIndex, out var startIndex, out var endIndex);
                var localFoundIndex = 0;
                var min = double.MaxValue;
                for (int i = startIndex; i <= endIndex; i++)
                {
                    var p = polygon[i];
                    var d = CalcDistance(a, p);
                    if (d < min)
                    {
                        min = d;
                        polyPoint = p;
                        localFoundIndex = i;
                    }
                }
                distanceAndIndex.TryAdd(cpuIndex, new Tuple<double, int>(min, localFoundIndex));
            });
            var minDistance = double.MaxValue;
            foreach (var index in distanceAndIndex.Keys)
            {
                var distAndInde = distanceAndIndex[index];
                if(distAndInde.Item1 < minDistance)
                {
                    minDistance = distAndInde.Item1;
                    foundIndex = distAndInde.Item2;
                }
            }
            // When no worker finds a distance below double.MaxValue, foundIndex stays -1, and the
            // range check returns PointF.Empty.
            if(CollectionHelper.WithinRange(polygon, foundIndex))
            {
                return polygon[foundIndex];
            }
            return PointF.Empty;
		}
	}
}
