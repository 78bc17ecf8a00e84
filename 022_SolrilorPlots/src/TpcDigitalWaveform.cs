/*
 * Shows one marker bit of a device input or recorded file channel as a digital trace, and lets
 * that trace join a bus. The constructors wrap the input or file source in a digital source
 * filtered by the marker mask. PrepareDataForDrawing turns each finished data request into time or
 * envelope data tagged with its block, and OnPrepareDrawing converts that data into drawing parts
 * that the Y lookups then search. Setting AssignedBusWaveform moves the trace between buses'
 * DigitalWaveforms lists, and dropping the trace during drag-and-drop creates a bus when it has
 * none. A static configuration event clears the cached marker name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.TransPC.Devices;
using Solrilor.Utils;
using Solrilor.DataSources;
using Solrilor.Controls.CrashReport;
using Solrilor.Utils.Collections;
using System.Drawing;
using Solrilor.TransPC.ColorSystem;
using Solrilor.Plots.UserInterface;
using Solrilor.TransPC.Devices.Api2;
using EnvelopeData = Solrilor.Graph.Drawing.EnvelopeData;

namespace Solrilor.Plots
{
    public class TpcDigitalWaveform : TpcYTWaveformBase
    {
        private TpcBusWaveform _assignedBus;

        /// <summary>
        /// Cached result of MarkerName, rebuilt whenever it is null or empty and cleared on every
        /// configuration change.
        /// </summary>
        private string _cachedName;

        /// <summary>
        /// Bit mask selecting the marker. The -1 default is kept when the file constructor gets a
        /// negative index.
        /// </summary>
        private int _markerMask = -1;

        private System.Drawing.RectangleF _selectionRect = System.Drawing.RectangleF.Empty;

        public TpcDigitalWaveform()
        {
            this.ShowMarker = true;
            // A static event keeps a reference to each subscriber until it is removed, so Dispose
            // must unhook this handler.
            TpcSystemHolder.ConfigurationChanged += new EventHandler<ConfigurationChangedEventArgs>(TpcSystemHolder_ConfigurationChanged);
        }

        public TpcDigitalWaveform(int deviceNr, char boardNr, int inputNr, int markerMask) : this()
        {
            // The input source is wrapped in a digital source that applies markerMask, so only the
            // chosen marker bits reach this trace.
            var dsa = new TpcInputDataSource(deviceNr, boardNr, inputNr);
            DataSource = new TpcDigitalDataSource(dsa, markerMask);
            this.MarkerMask = markerMask;
        }

        public TpcDigitalWaveform(string filepath, int measurementIdx, int channelIdx, int markerMask)
            : this()
        {
            // A negative measurement or channel index leaves the trace without a data source and
            // with the default mask of -1.
            if (measurementIdx < 0 || channelIdx < 0)
            {
                DataSource = null;
                return;
            }
            var dsa = new Tpc5FileDataSource(filepath, measurementIdx, channelIdx, true);
            var dsd = new TpcDigitalDataSource(dsa, markerMask);
            DataSource = dsd;
            MarkerMask = markerMask;
        }

        /// <summary>
        /// Computed once and cached. A device input reads its attribute "MrkName" plus MarkerIndex;
        /// a file channel gives the channel name plus M and the index, with M1 for a negative mask;
        /// any other source gives M plus the index. For mask 2 on a file channel named X, that is
        /// "X - M2".
        /// </summary>
        public string MarkerName
        {
            get
            {
                if (string.IsNullOrEmpty(_cachedName))
                {
                    var innerDs = Solrilor.DataSources.WaveformDataSource.GetFirstDataSource(DataSource);
                    if (innerDs is TpcInputDataSource)
                    {
                        var input = ((TpcInputDataSource)innerDs).Input;
                        _cachedName = input.GetAttribute("MrkName" + MarkerIndex);
                    }
                    else if (innerDs is Tpc5FileDataSource)
                    {
                        var fileDs = (Tpc5FileDataSource)innerDs;
                        _cachedName = String.Format("{0} - M{1}", fileDs.ChannelName, MarkerMask < 0 ? 1 : MarkerIndex);
                    }
                    else
                    {
                        _cachedName = "M" + MarkerIndex;
                    }
                }
                return _cachedName;
            }
        }

        public int MarkerMask
        {
            get
            {
                return _markerMask;
            }
            set
            {
                if (_markerMask == value)
                    return;
                _markerMask = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Position of the highest set bit, counted from 1: mask 1 gives 1 and mask 2 gives 2.
        /// </summary>
        public int MarkerIndex
        {
            get 
            { 
                return ((int)Math.Log(MarkerMask, 2)) + 1;
            }
        }

        /// <summary>
        /// Setting removes the trace from the old bus's DigitalWaveforms and adds it to the new
        /// one, and each list change makes that bus reorder its band entries. Setting the same bus
        /// again does nothing, and null detaches.
        /// </summary>
        public TpcBusWaveform AssignedBusWaveform
        {
            get
            {
                return _assignedBus;
            }
            set
            {
                if (_assignedBus != null && _assignedBus.Equals(value))
                    return;
                if (_assignedBus != null)
                {
                    _assignedBus.DigitalWaveforms.Remove(this);
                }
                _assignedBus = value;
                if (_assignedBus != null)
                {
                    _assignedBus.DigitalWaveforms.Add(this);
                }
            }
        }

        void TpcSystemHolder_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            ClearCache();
        }

        /// <summary>
        /// Unhooks the static event and detaches from its bus, so the bus list no longer holds this
        /// trace.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                TpcSystemHolder.ConfigurationChanged -= new EventHandler<ConfigurationChangedEventArgs>(TpcSystemHolder_ConfigurationChanged);
                AssignedBusWaveform = null;
            }
            base.Dispose(disposing);
        }

        private void ClearCache()
        {
            _cachedName = null;
        }

        /// <summary>
        /// Combines the amplitude metadata name with MarkerName, wrapped in the formula name when
        /// ActiveFormulaIdx is 0 or more; without metadata it shows the source name. Non-critical
        /// exceptions fall back to the source name or an empty string, and critical ones are
        /// rethrown.
        /// </summary>
        public override string LegendText
        {
            get
            {
                if (Disposed)
                    return "";

                var waveformDataSource = Solrilor.DataSources.WaveformDataSource.GetLastDataSource(this.DataSource);
                try
                {
                    var attr = waveformDataSource.GetAmplitudeMetaData();
                    if (attr == null)
                        return waveformDataSource.Name;
                    string mainText = String.Format("{0} - {1}", attr.Name, MarkerName);
                    if (ActiveFormulaIdx >= 0)
                        mainText = String.Format(FormulaName + "({0})", mainText);

                    return mainText;
                }
                catch (Exception ex)
                {
                    if (UnhandledExceptionHandler.IsCriticalException(ex))
                    {
                        throw;
                    }
                    else
                    {
                        if (waveformDataSource != null)
                        {
                            return waveformDataSource.Name;
                        }
                        return "";
                    }
                }
            }
        }

        /// <summary>
        /// A trace with neither a device input nor a file behind it keeps the source fields unset.
        /// The board letter is stored as an offset from 'A', for example 'C' as 2.
        /// </summary>
        public override WaveformDescription GetDescription()
        {
            var desc = base.GetDescription();
            // The mask is stored so FromDescription can rebuild the same bit filter.
            desc.MarkerMask = MarkerMask;
            // ShowMarker is written as true whatever the current value.
            desc.ShowMarker = true; 
            var innerDs = Solrilor.DataSources.WaveformDataSource.GetFirstDataSource(DataSource);
            if (innerDs is TpcInputDataSource)
            {
                var dsa = (TpcInputDataSource)innerDs;
                desc.DeviceIndex = dsa.DeviceIndex;
                desc.Board = dsa.BoardAddress - 'A';
                desc.Input = dsa.InputNumber;
            }
            else if (innerDs is Tpc5FileDataSource)
            {
                var fileDs = (Tpc5FileDataSource)innerDs;
                desc.FilePath = fileDs.FilePath;
                desc.MeasurementIndex = fileDs.MeasurementIndex;
                desc.ChannelIndex = fileDs.ChannelIndex;
            }
            desc.WaveformType = Solrilor.DataSources.WaveformType.TpcDigitalWaveform;
            return desc;
        }

        public override void SetColor(object sender, ColorInputEventArgs e)
        {
        }

        public override void SetProperties(WaveformDescription desc)
        {
            // MarkerMask is set before the base settings are applied, so they run with the
            // restored mask already in place.
            MarkerMask = desc.MarkerMask;
            base.SetProperties(desc);
        }

        #region // static and virtual methods //
        /// <summary>
        /// Hardware channels also set ShowMarker to true on the passed description itself before
        /// applying it, which the file branch does not do. Any other description gives null.
        /// </summary>
        public static TpcDigitalWaveform FromDescription(WaveformDescription description)
        {
            if (description.IsHardwareChannel)
            {
                var desc = new TpcDigitalWaveform(description.DeviceIndex, description.BoardAddr, description.Input, description.MarkerMask);
                description.ShowMarker = true;
                desc.SetProperties(description);
                return desc;
            }
            if (description.IsFile)
            {
                var wf = new TpcDigitalWaveform(description.FilePath, description.MeasurementIndex, description.ChannelIndex, description.MarkerMask);
                wf.SetProperties(description);
                return wf;
            }
            return null;
        }

        /// <summary>
        /// Builds a fresh trace on the same source and mask; the bus assignment and other settings
        /// stay with the original. A trace on any other source clones to null.
        /// </summary>
        public override TpcWaveformBase Clone()
        {
            var innerDs = Solrilor.DataSources.WaveformDataSource.GetFirstDataSource(DataSource);
            if (innerDs is TpcInputDataSource)
            {
                var dsa = (TpcInputDataSource)innerDs;
                return new TpcDigitalWaveform(dsa.DeviceIndex, dsa.BoardAddress, dsa.InputNumber, MarkerMask);
            }
            else if (innerDs is Tpc5FileDataSource)
            {
                var fileDs = (Tpc5FileDataSource)innerDs;
                return new TpcDigitalWaveform(fileDs.FilePath, fileDs.MeasurementIndex, fileDs.ChannelIndex, MarkerMask);
            }
            return null;
        }
        #endregion

        /// <summary>
        /// Runs once per finished data request. Requests with an error, or made for another
        /// waveform as matched by UniqueWaveformID, are ignored. Each result is tagged with the
        /// block number, dual-block flag and trigger time, which the bus later uses to group its
        /// children's data by block.
        /// </summary>
        protected override void PrepareDataForDrawing(DataRequest request, bool canClearDrawingParts)
        {
            if (!string.IsNullOrEmpty(request.Error))
            {
                return;
            }
            // UserData carries the RequestInfo with the timing, block and masks used below.
            var requestInfo = (RequestInfo)request.UserData;
            if (requestInfo == null || !this.UniqueWaveformID.Equals(requestInfo.WaveformID))
            {
                return;
            }

            var curveDrawingPartInfo = new CurveDrawingPartInfo(requestInfo.IsDualBlock, requestInfo.BlockNr, requestInfo.TriggerTime);

            if (!request.IsEnvelope)
            {
                // Non-envelope requests flagged as the rightmost sample add no data.
                if (!requestInfo.IsRighmostSample)
                {
                    var ints = request.RawData;
                    if(ints != null)
                    {
                        int n = ints.Length;
                        var tmpx = new double[n];
                        for (int i = 0; i < n; i++)
                        {
                            // Sample i is placed at T0 + i * DT; with T0 0.5 and DT 0.1, the first
                            // three times are 0.5, 0.6 and 0.7.
                            tmpx[i] = requestInfo.T0 + i * requestInfo.DT;
                        }

                        int digitalMask = requestInfo.DigitalMask;

                        // Raw integer samples become digital data only when the request carries a
                        // nonzero digital mask.
                        if (digitalMask != 0)
                        {
                            var td = new DigitalTimeData(tmpx, ints, MarkerMask);
                            td.Tag = curveDrawingPartInfo;
                            DigitalData.Add(td);
                        }
                    }
                    else if (request.Data != null)
                    {
                        // Without raw integers, the double samples are kept as plain time data
                        // with no mask.
                        int n = request.Data.Length;

                        var tmpx = new double[n];
                        var tmpy = new double[n];
                        for (int i = 0; i < n; i++)
                        {
                            tmpx[i] = requestInfo.T0 + i * requestInfo.DT;
                            tmpy[i] = request.Data[i];
                        }

                        var td = new TimeData(tmpx, tmpy);
                        td.Tag = curveDrawingPartInfo;
                        DigitalData.Add(td);
                    }
                }
            }
            else
            {
                // In envelope requests, raw integer min and max arrays are preferred and are used
                // as given, without the per-sample ordering applied to the double arrays below.
                if (request.RawMinData != null && request.RawMaxData != null)
                {
                    int n = request.RawMinData.Length;
                    var tmpx = new double[n];
                    var tmpymin = request.RawMinData;
                    var tmpymax = request.RawMaxData;
                    int analogMask = requestInfo.AnalogMask;
                    if (analogMask == 0)
                        analogMask = -1;

                    for (int i = 0; i < n; i++)
                    {
                        tmpx[i] = requestInfo.T0 + i * requestInfo.DT;
                    }

                    int digitalMask = requestInfo.DigitalMask;

                    // Envelope data is added only for a nonzero digital mask, as in the
                    // non-envelope case.
                    if (digitalMask != 0)
                    {
                        var ed = new DigitalEnvelopeData(tmpx, tmpymin, tmpymax, MarkerMask);
                        ed.Tag = curveDrawingPartInfo;
                        DigitalData.Add(ed);
                    }
                }
                else if (request.MinData != null && request.MaxData != null)
                {
                    int n = request.MinData.Length;
                    var tmpx = new double[n];
                    var tmpymin = new double[n];
                    var tmpymax = new double[n];

                    var tmpdtmin = request.MinData;
                    var tmpdtmax = request.MaxData;
                    for (int i = 0; i < n; i++)
                    {
                        tmpx[i] = requestInfo.T0 + i * requestInfo.DT;
                        // Each pair is ordered so the lower value goes to min: a pair of 3 and 1
                        // is stored as min 1 and max 3.
                        var ymin = tmpdtmin[i];
                        var ymax = tmpdtmax[i];
                        //swap in place
                        if (ymin < ymax)
                        {
                            tmpymin[i] = ymin;
                            tmpymax[i] = ymax;
                        }
                        else
                        {
                            tmpymin[i] = ymax;
                            tmpymax[i] = ymin;
                        }

                    }
                    var ed = new EnvelopeData(tmpx, tmpymin, tmpymax);
                    ed.Tag = curveDrawingPartInfo;
                    DigitalData.Add(ed);
                }
            }
            // Old drawing parts are cleared only when this is not the rightmost-sample request and
            // the caller allows it.
            if (!requestInfo.IsRighmostSample && canClearDrawingParts)
            {
                ClearDrawingParts();
            }
        }

        /// <summary>
        /// Converts each DigitalData item into drawing parts prepared against the current graphics.
        /// For a printer, the input data source is updated and base preparation runs again before
        /// the conversion. On any exception the parts become null and ok becomes false, which the Y
        /// lookups treat as nothing to search.
        /// </summary>
        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            try
            {
                base.OnPrepareDrawing(c, pass, out ok);
                if (c.IsPrinter)
                {
                    TpcInputDataSource.ForceUpdate();
                    base.OnPrepareDrawing(c, pass, out ok);
                }
                // A new list on every pass drops the parts from earlier preparations.
                DigitalDrawingParts = new List<AbstractDigitalCurveDrawingPart>();

                var mode = Plot.WfmDisplay.Mode;
                bool isSlaveMode = false;

                bool isMarkerPlus = Plot.GetYAxis(YRuler, YBand).MarkerPlusMode;

                if (DigitalData != null)
                {
                    foreach (AbstractTimeData data in DigitalData)
                    {
                        // Each data item is converted on its own, without the number system or
                        // mnemonic table the bus uses.
                        var drawingParts = DigitalDataUtils.DigitalConvertDataToDrawingPart(data, this, isSlaveMode);
                        foreach (AbstractDigitalCurveDrawingPart part in drawingParts)
                        {
                            part.PrepareDrawing(c.graphics);
                            DigitalDrawingParts.Add(part);
                        }
                    }
                }
                ok = true;
            }
            catch (Exception)
            {
                DigitalDrawingParts = null;
                ok = false;
            }
        }

        protected override void OnDraw(DrawingContext context)
        {
            if (_selectionRect != System.Drawing.RectangleF.Empty)
            {
                using (Brush brush = new SolidBrush(Color.FromArgb(100, System.Drawing.Color.Yellow)))
                {
                    context.graphics.FillRectangle(brush, _selectionRect);
                }
            }
            base.OnDraw(context);
            if (_selectionRect != System.Drawing.RectangleF.Empty)
            {
                using (Pen selectionPen = new Pen(Color.Yellow, 0.5f))
                {
                    DrawingHelper.DrawRectangle(context.graphics, selectionPen, _selectionRect);
                }
            }
        }

        public override float[] GetScreenYFromX(double x, bool clipIfNotVisible)
        {
            // A block number of -1 searches the parts of all blocks.
            return GetScreenYFromX(x, -1, clipIfNotVisible);
        }

        /// <summary>
        /// Maps x to a screen position and returns the first part hit. Parts of another block are
        /// skipped when blockNr is 0 or more and the part has block info. A line part is used only
        /// when the screen X lies strictly between its first and last point; an envelope part is
        /// searched without that range check. Both report the nearest point's screen Y and data
        /// value; with no hit the outputs stay NaN and the result is false.
        /// </summary>
        private bool GetInfoFromX(double x, int blockNr, bool clipIfNotVisible, out float yScreen, out double yValue)
        {
            yScreen = float.NaN;
            yValue = double.NaN;
            try
            {
                if(DigitalDrawingParts != null)
                {
                    float sx = (float)xAxis.ToScreen(x);
                    foreach (var part in DigitalDrawingParts)
                    {
                        var info = part.Tag as CurveDrawingPartInfo;
                        if (blockNr >= 0 && info != null && info.BlockNr != blockNr)
                            continue;

                        if (part is DigitalLineDrawingPart)
                        {
                            var dld = (DigitalLineDrawingPart)part;
                            if (dld.DrawingPoints[0].X < sx && sx < dld.DrawingPoints[dld.DrawingPoints.Length - 1].X)
                            {
                                int idx = DigitalDataUtils.FindNearestPoint(dld.DrawingPoints, sx);
                                if (idx >= 0)
                                {
                                    yScreen = dld.DrawingPoints[idx].Y;
                                    yValue = dld.YPoints[idx];
                                    return true;
                                }
                            }
                        }
                        else if (part is DigitalEnvelopeDrawingPart)
                        {
                            var ded = (DigitalEnvelopeDrawingPart)part;
                            int idx = DigitalDataUtils.FindNearestPoint(ded.DrawingPoints, sx);
                            if (idx >= 0)
                            {
                                yScreen = ded.DrawingPoints[idx].Y;
                                yValue = ded.YPoints[idx];
                                return true;
                            }
                        }
                    }
                }
            }
            catch (Exception) 
            {
            }
            return false;
        }

        /// <summary>
        /// Returns an array of zero or one screen Y values, so callers test its length instead of
        /// checking for NaN.
        /// </summary>
        public override float[] GetScreenYFromX(double x, int blockNr, bool clipIfNotVisible)
        {
            var ys = new List<float>();
            float y;
            double yVal;
            bool ok = GetInfoFromX(x, blockNr, clipIfNotVisible, out y, out yVal);
            if (ok)
            {
                ys.Add(y);
            }
            return (ys.ToArray());
        }

        /// <summary>
        /// Runs the same lookup but returns the data value instead of the screen Y, as an empty
        /// array when nothing is hit.
        /// </summary>
        public override double []  GetYFromX(double x, int blockNr)
        {
            var ys = new List<double>();
            float y;
            double yVal;
            bool ok = GetInfoFromX(x, blockNr, false, out y, out yVal);
            if (ok)
            {
                ys.Add(yVal);
            }
            return (ys.ToArray());
        }

        public override void OnDragOver(DragDropEventArgs e)
        {
            base.OnDragOver(e);
        }

        /// <summary>
        /// When the trace lies in a HorizontalBand, it first gets a bus if it has none, and the
        /// bus, not the trace, is handed on through e.Tag. The highlight is then cleared.
        /// </summary>
        public override void OnDragDrop(DragDropEventArgs e)
        {
            base.OnDragDrop(e);
            HorizontalBand band = Container as HorizontalBand;
            if (band != null)
            {
                if (AssignedBusWaveform == null)
                {
                    CreateBus(null);
                }
                e.Tag = new DragDropBus(this.AssignedBusWaveform);
            }
            _selectionRect = System.Drawing.RectangleF.Empty;
            RedrawImmediately();
        }

        /// <summary>
        /// Inserts a new bus into the band on this trace's Y ruler, at this trace's index among the
        /// band elements, and assigns this trace to it. A non-null waveform is assigned as well, so
        /// two traces can be grouped in one call. Outside a HorizontalBand no bus is made, null is
        /// returned and waveform is left as it was.
        /// </summary>
        public TpcBusWaveform CreateBus(TpcDigitalWaveform waveform)
        {
            var band = Container as HorizontalBand;
            TpcBusWaveform bus = null;
            if (band != null)
            {
                bus = new TpcBusWaveform();
                var idx = band.Elements.IndexOf(this);
                band.AddCurve(bus, YRuler, idx);
                this.AssignedBusWaveform = bus;
            }
            if (bus != null && waveform != null)
            {
                waveform.AssignedBusWaveform = bus;
            }
            return bus;
        }

        public override void OnDragEnter()
        {
            _selectionRect = GetSelectionRectangle();
            RedrawImmediately();
        }

        public override void OnDragLeave()
        {
            _selectionRect = System.Drawing.RectangleF.Empty;
            RedrawImmediately();
        }

        /// <summary>
        /// Uses the same row rectangle as the bus: top and height from GetPositionOnYAxis, and
        /// width across the visible X range.
        /// </summary>
        private RectangleF GetSelectionRectangle()
        {
            float yPos;
            float height;
            WaveformDisplay.WfmSlaveMode mode = Plot.WfmDisplay.Mode;
            DigitalDataUtils.GetPositionOnYAxis(this, out yPos, out height);
            float startXAxis = (float)this.XAxis.ScreenRange.First;
            float endXAxis = (float)this.XAxis.ScreenRange.Last;
            return new RectangleF(startXAxis, yPos, endXAxis - startXAxis, height);
        }

        /// <summary>
        /// During a divider drag the whole row counts as a hit; other mouse states use the base hit
        /// test.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            if (ctx.State == MouseAction.DragDivider)
            {
                bool selected = GetSelectionRectangle().Contains(ctx.Point);
                if (selected)
                    yield return new PointTestResult(this, 0, 1);
            }
            else
            {
                foreach (var r in base.PointTest(ctx))
                    yield return r;
            }
        }

        /// <summary>
        /// Converts the trace's pixel row back to axis values, so the Y range matches the row the
        /// trace occupies. When FromScreen maps the larger pixel to the smaller value, y1 exceeds
        /// y2 and the swap puts them in order.
        /// </summary>
        public override void GetYRange(out double min, out double max)
        {
            HorizontalBand band = this.Band;
            if (band == null)
                throw new InvalidOperationException();

            float pixelRef, pixelCount;
            DigitalDataUtils.GetPositionOnYAxis(this, out pixelRef, out pixelCount);
            double y1 = this.YAxis.FromScreen(pixelRef);
            double y2 = this.YAxis.FromScreen(pixelRef + pixelCount);
            min=y1;
            max=y2;
            
            if (min > max)
            {
                double z = min;
                min = max;
                max = z;
            }
        }
    }
}
