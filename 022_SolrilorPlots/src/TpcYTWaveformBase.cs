/*
 * Abstract base for amplitude-over-time waveforms that turns the visible part of a
 * block-structured data source into analog curves, min/max envelopes and digital marker traces.
 * When the axis, source or x scaling changes, InvalidateTraceData calls BuildRequests, which uses
 * GetRequestList to work out a sample range per visible block, chooses plain or envelope reads
 * from the sample density, and hands the DataRequests to the data source; if the source is not
 * ready, a 100 ms timer retries. As requests complete, DataSource_OnRequestedDataAvailable
 * rebuilds _dataSet and DigitalData under LockObj through PrepareDataForDrawing, which converts
 * raw bins to physical values, applies the optional formula and tags every element with its block
 * info. OnPrepareDrawing and OnDraw then render those elements, while GetXRange, GetYRange and
 * GetYFromX answer axis and cursor queries from source metadata and the last converted values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Misc;
using Solrilor.Utils;
using Solrilor.DataSources;
using Solrilor.MeasurementMetaData;
using Solrilor.Controls;
using Solrilor.Controls.CrashReport;
using Solrilor.TransPC.ColorSystem;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using System.Windows.Forms;
using Solrilor.Graph.Layout;
using Solrilor.HdfFiles;
using Solrilor.GlobalRecordingLogs;
using Solrilor.TpcAccess;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.Utils.Extensions;
using EnvelopeData = Solrilor.Graph.Drawing.EnvelopeData;

namespace Solrilor.Plots
{
    /// <summary>
    /// Shared base of the hardware-channel and file waveforms; FromDescription picks the concrete
    /// subclass from a WaveformDescription.
    /// </summary>
    public abstract class TpcYTWaveformBase : TpcWaveformBase
    {
        /// <summary>
        /// Each concrete waveform supplies its own copy; the return type is the wider
        /// TpcWaveformBase.
        /// </summary>
        public abstract TpcWaveformBase Clone();

        #region Marker

        /// <summary>
        /// Gates both NumberOfMarkers and whether OnPrepareDrawing builds digital drawing parts at
        /// all.
        /// </summary>
        private bool _ShowMarker;
        /// <summary>
        /// Reset to 0 at the start of every GetRequestList and then taken from
        /// AmplitudeMetaData.NumberOfMarkerBits, so it stays 0 while the source is not ready.
        /// </summary>
        private int _nMarkers;
        /// <summary>
        /// Split from the metadata marker name string; replaced by generated names when the split
        /// count does not match _nMarkers.
        /// </summary>
        private string[] _MarkerNames;
        /// <summary>
        /// Physical value of the last sample of the first visible block, filled by the one-sample
        /// "rightmost" request; it is not reset when memory is cleared.
        /// </summary>
        private double? _RightMostValue;

        /// <summary>
        /// Counts timer retries; BuildRequests resets it to 0 once a request list is produced, and
        /// BuildRequestsReTry stops at 100.
        /// </summary>
        private int _ReTryBuildRequestsCounter;
        /// <summary>
        /// Created lazily in BuildRequests with a 100 ms interval; as a Windows Forms timer its
        /// Tick runs on the UI thread.
        /// </summary>
        private Timer _reTryBuildRequests;
        /// <summary>
        /// Set only through SetXAxis; while null, the range and request methods return early or
        /// produce no requests.
        /// </summary>
        private TransAsAxis _axis;

        /// <summary>
        /// Last y values written by PrepareDataForDrawing (the lower curve for envelopes);
        /// GetYRange reads it when a formula is active.
        /// </summary>
        private double[] yMinVisualData;
        /// <summary>
        /// Written only by the envelope branches, so after a plain request it still holds the upper
        /// curve of an earlier envelope request.
        /// </summary>
        private double[] yMaxVisualData;

        public TransAsAxis TimeAxis { get { return _axis; } }


        /// <summary>
        /// False unless the waveform sits in a TransASPlot; otherwise defers to that plot's
        /// setting.
        /// </summary>
        public bool ShowMarkerDescription
        {
            get
            {
                var p = Plot as TransASPlot;
                if (p == null)
                    return false;
                else return p.ShowMarkerDescription;
            }
        }

        /// <summary>
        /// Null until the first rightmost-sample request has delivered data.
        /// </summary>
        public double? RightmostValue
        {
            get { return _RightMostValue; }
        }

        /// <summary>
        /// Recomputed on every GetRequestList: true when blocks 0 and 1 report different sample
        /// rates.
        /// </summary>
        public bool IsECRMode
        {
            get { return _IsECRMode; }
        }

        /// <summary>
        /// Reports 0 while markers are hidden, unlike NMarkers which always returns the raw count.
        /// </summary>
        public int NumberOfMarkers
        {
            get { return _ShowMarker ? _nMarkers : 0; }
        }
        /// <summary>
        /// Any value set here is overwritten by the next GetRequestList.
        /// </summary>
        public int NMarkers
        {
            get { return _nMarkers; }
            set { _nMarkers = value; }
        }

        /// <summary>
        /// Never null: an empty array is returned until metadata has been read.
        /// </summary>
        public string[] MarkerNames
        {
            get { return _MarkerNames ?? new string[0]; }
        }

        /// <summary>
        /// Requests a redraw only on an actual change, so setting the same value is free.
        /// </summary>
        public bool ShowMarker
        {
            get { return _ShowMarker; }
            set
            {
                if (_ShowMarker == value)
                    return;

                _ShowMarker = value;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Depends on marker bits found during the last request build, so it is false before the
        /// source has data.
        /// </summary>
        public bool CanShowMarker
        {
            get
            {
                return _nMarkers > 0;
            }
        }
        #endregion

        #region Daten Aufbereitung für Darstellung

        /// <summary>
        /// Every rebuild assigns a new list instead of clearing this one, so a loop already
        /// iterating the old list finishes on it unchanged.
        /// </summary>
        private List<AbstractTimeData> _dataSet = new List<AbstractTimeData>();
        protected List<AbstractTimeData> DataSet
        {
            get { return _dataSet; }
        }
		/// <summary>
		/// Guards the replacement and refill of _dataSet in CreateDrawingData, BuildRequests and
		/// DataSource_OnMemoryCleared.
		/// </summary>
		private object LockObj = new object();
        private bool _IsECRMode;
        #endregion

        #region Digital Waveform
        /// <summary>
        /// Null until the first CreateDrawingData; PrepareDataForDrawing adds digital elements to
        /// it, so that rebuild must create it first.
        /// </summary>
        List<AbstractTimeData> _digitalData;
        public List<AbstractTimeData> DigitalData
        {
            get { return _digitalData; }
            set { _digitalData = value; }
        }
        /// <summary>
        /// Replaced with a fresh list on each OnPrepareDrawing pass and set to null when
        /// preparation throws.
        /// </summary>
        List<AbstractDigitalCurveDrawingPart> _digitalDrawingParts;
        public List<AbstractDigitalCurveDrawingPart> DigitalDrawingParts
        {
            get { return _digitalDrawingParts; }
            set { _digitalDrawingParts = value; }
        }
        #endregion

        #region EventHandling
        /// <summary>
        /// Only a source chain ending without a math calculation re-requests trace data and passes
        /// the event to the base; calculated sources take no action here.
        /// </summary>
        protected override void DataSource_OnDataChanged(object sender, EventArgs e)
        {
            // LastLinkedDataSource is the end of the source chain, whose math type decides the
            // handling.
            var lastDataSource = DataSource.LastLinkedDataSource;
            if (lastDataSource.MathType == CalculationType.None)
            {
                InvalidateTraceData();
                base.DataSource_OnDataChanged(sender, e);
            }
            else
            {
                CalculationType mathType = DataSource.LastLinkedDataSource.MathType;
            }
        }

        /// <summary>
        /// Requests are rebuilt for the new source before the base reacts to the change.
        /// </summary>
        protected override void DataSource_OnSourceChanged(object sender, EventArgs e)
        {
            InvalidateTraceData();
            base.DataSource_OnSourceChanged(sender, e);
        }

        /// <summary>
        /// The base handler runs first; then a completing DataRequest is detached from this handler
        /// and the data set is rebuilt, with the request deciding whether drawing parts are
        /// cleared.
        /// </summary>
        protected override void DataSource_OnRequestedDataAvailable(object sender, EventArgs e)
        {
            base.DataSource_OnRequestedDataAvailable(sender, e);
            if (sender is DataRequest)
            {
                DataRequest req = (DataRequest)sender;
                req.OnDataAvailable -= DataSource_OnRequestedDataAvailable;
                CreateDrawingData(req);
            }
            else
            {
                CreateDrawingData();
            }
        }

        /// <summary>
        /// Drops drawing parts and the analog data set so nothing stale is drawn; DigitalData is
        /// left as it is.
        /// </summary>
        protected override void DataSource_OnMemoryCleared(object sender, EventArgs e)
        {
            if (DrawingParts != null && DrawingParts.Count > 0)
                DrawingParts = null;


            lock (LockObj)
            {
                _dataSet = new List<AbstractTimeData>();
            }

            NeedsRedraw();
        }

        /// <summary>
        /// The retry timer is disabled and unhooked before disposal so no further tick can start a
        /// request build on a disposed waveform.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && _reTryBuildRequests != null)
            {
                _reTryBuildRequests.Enabled = false;
                _reTryBuildRequests.Tick -= BuildRequestsReTry;
                _reTryBuildRequests.Dispose();
                _reTryBuildRequests = null;
            }

            base.Dispose(disposing);
        }
        #endregion


        #region Protected Methods

        /// <summary>
        /// Copies marker visibility, then lets the base apply the remaining description fields.
        /// </summary>
        public override void SetProperties(WaveformDescription desc)
        {
            ShowMarker = desc.ShowMarker;
            base.SetProperties(desc);
        }
        /// <summary>
        /// Factory: hardware envelopes get an averaging data source, digital and marker-bus types
        /// are delegated to their own factories, other hardware or file channels get TpcWaveform or
        /// TpcFileWaveform; anything else, or any exception, yields null.
        /// </summary>
        public static TpcYTWaveformBase FromDescription(WaveformDescription description)
        {
            try
            {
                if (description.IsHardwareChannel)
                {
                    TpcWaveform wf = null;

                    // The envelope test comes before the type checks, so a hardware envelope
                    // description always becomes a TpcWaveform.
                    if (description.MathType == CalculationType.Envelope)
                    {
                        // If the manager returns a source of another type, the cast throws and the
                        // outer catch turns it into a null result.
                        TpcAveragingDataSource source = (TpcAveragingDataSource)TpcDataSourceManager.Instance.CreateOrGetDataSource(
                            WaveformDataSourceType.YT,
                            description.DeviceIndex,
                            description.BoardAddr,
                            description.Input,
                            CalculationType.Envelope,
                            ExternDisplayElements.MainGuiSyncCtx);
                        wf = new TpcWaveform(source);
                    }
                    else
                    {
                        if (description.WaveformType == WaveformType.TpcDigitalWaveform)
                            return TpcDigitalWaveform.FromDescription(description);

                        if (description.WaveformType == WaveformType.MarkerBus)
                            return TpcBusWaveform.FromDescription(description);


                        wf = new TpcWaveform(description.DeviceIndex, description.BoardAddr, description.Input);
                    }

                    // Only waveforms built here get SetProperties; the delegated factories return
                    // their results directly.
                    wf.SetProperties(description);
                    return wf;
                }
                else if (description.IsFile)
                {

                    if (description.WaveformType == WaveformType.TpcDigitalWaveform)
                        return TpcDigitalWaveform.FromDescription(description);

                    if (description.WaveformType == WaveformType.MarkerBus)
                        return TpcBusWaveform.FromDescription(description);

                    TpcFileWaveform wf = new TpcFileWaveform(description.FilePath, description.MeasurementIndex,
                        description.ChannelIndex);
                    wf.SetProperties(description);
                    return wf;
                }
                else
                    return null;
            }
            catch (Exception) { }
            // Reached after a swallowed exception.
            return null;
        }
        /// <summary>
        /// Returns an empty list when disposed, when the source is missing or invalid, or when
        /// reading the log throws a non-critical exception; critical exceptions are rethrown.
        /// </summary>
        public IList<RecordingLogEntry> GetRecLogEntries()
        {
            if (Disposed)
                return new List<RecordingLogEntry>();

            if (DataSource != null && DataSource.IsValid)
            {
                try
                {
                    var recLog = DataSource.GetRecordingLog();
                    return recLog.RecordingLogEntries;
                }
                catch (Exception e)
                {
                    if (UnhandledExceptionHandler.IsCriticalException(e))
                        throw;
                }
            }
            return new List<RecordingLogEntry>();
        }

        /// <summary>
        /// Hands out the live list; a later rebuild replaces the field, not this list.
        /// </summary>
        protected override List<AbstractTimeData> OnGetData()
        {
            return _dataSet;
        }

        /// <summary>
        /// Axes that are not TransAsAxis are ignored and the previous axis is kept.
        /// </summary>
        public override void SetXAxis(TransAsAxisBase axis)
        {
            var newAxis = axis as TransAsAxis;
            if (newAxis != null) _axis = newAxis;
        }

        /// <summary>
        /// Stores the position, then forwards with MouseState.Inactive and no axis whatever state
        /// and axis were passed in.
        /// </summary>
        public override bool MouseMove(MouseEventArgs e, PointF mousePosMm, bool isSender, MouseState mouseState, CartesianAxis axis)
        {
            _lastMousePos = mousePosMm;
            return base.MouseMove(e, mousePosMm, isSender, MouseState.Inactive, null);
        }

        /// <summary>
        /// Last mouse position in millimetres as received by MouseMove.
        /// </summary>
        PointF _lastMousePos;

        /// <summary>
        /// Applies the shift offset to every data element, lets the base prepare the analog parts,
        /// repeats that for printing, then builds digital parts when markers are shown; any
        /// exception sets ok to false and clears the digital parts.
        /// </summary>
        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            try
            {
                // The offset must be on each element before the base builds its parts from them.
                foreach (AbstractTimeData dataElem in _dataSet)
                {
                    dataElem.ShiftOffset = ShiftOffset;
                }

                base.OnPrepareDrawing(c, pass, out ok);
                // For printing the input source is forced to update and the base preparation is
                // run a second time on the fresh data.
                if (c.IsPrinter)
                {
                    TpcInputDataSource.ForceUpdate();
                    // force update in case Stop button has been pressed
                    base.OnPrepareDrawing(c, pass, out ok);
                }

                // A new list every pass; it stays empty when there is no digital data or markers
                // are hidden.
                DigitalDrawingParts = new List<AbstractDigitalCurveDrawingPart>();
                if (this.DigitalData != null && this._ShowMarker)
                {
                    foreach (AbstractTimeData abstractTimeData in this.DigitalData)
                    {
                        foreach (AbstractDigitalCurveDrawingPart drawingPart in DigitalDataUtils.DigitalConvertDataToDrawingPart(abstractTimeData, this, true))
                        {
                            drawingPart.PrepareDrawing(c.graphics);
                            DigitalDrawingParts.Add(drawingPart);
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                DigitalDrawingParts = null;
                ok = false;
            }
        }

        /// <summary>
        /// Draws in a fixed order: analog parts, digital parts, point markers, then the shift index
        /// label, so later items paint over earlier ones.
        /// </summary>
        protected override void OnDraw(DrawingContext context)
        {
            #region Special "Dual Block" Treatment
            // A channel whose input is in DualBlock mode draws nothing; if reading the amplifier
            // settings throws, drawing goes on normally.
            TpcInputDataSource iSrc = DataSource as TpcInputDataSource;
            try
            {
                if (iSrc != null && iSrc.Input != null && iSrc.Input.AmplifierSettings.InputMode == InputMode.DualBlock)
                    return; // We "hide" this channel
            }
            catch
            {
            }
            #endregion

            // True for real print output; snapshots count as screen output.
            bool printerOut = (context.IsPrinter && !context.IsSnapshot);

            if (DrawingParts != null)
            {
                foreach (CurveDrawingPart part in DrawingParts)
                {
                    CurveDrawingPartInfo info = part.Tag as CurveDrawingPartInfo;
                    // On screen, parts tagged as dual block are drawn at alpha 170 of 255; for
                    // print output the analog part keeps full opacity.
                    if (info != null && info.IsDualBlock && !printerOut)
                    {
                        // Color is changed around the call and restored right after, so later
                        // parts use the original colour.
                        Color oriColor = Color;
                        Color = Color.FromArgb(170, Color);
                        DrawPart(context.graphics, part, printerOut);
                        Color = oriColor;
                    }
                    else
                    {
                        DrawPart(context.graphics, part, printerOut);
                    }
                }
            }

            if (DigitalDrawingParts != null)
            {
                foreach (AbstractDigitalCurveDrawingPart part in DigitalDrawingParts)
                {
                    CurveDrawingPartInfo info = part.Tag as CurveDrawingPartInfo;
                    // Unlike the analog loop, digital dual-block parts are faded for print output
                    // too.
                    if (info != null && info.IsDualBlock)
                    {
                        Color oriColor = Color;
                        Color = Color.FromArgb(170, Color);
                        DrawDigitalPart(context.graphics, part, printerOut);
                        Color = oriColor;
                    }
                    else
                    {
                        DrawDigitalPart(context.graphics, part, printerOut);
                    }
                }
            }

            // PointDescriptions are read under markObject.
            lock (markObject)
            {
                // Point markers appear only when the waveform shows marks and the display allows
                // marker positions.
                if (ShowMarks && Plot.WfmDisplay.ExternDisplayElements.ShowMarkerPositions) // if this program only displays channels then turn this feature off
                {
                    foreach (PointDescription descr in PointDescriptions)
                    {
                        AbstractPointMarker marker = AbstractPointMarker.GetPointMarker(descr.PointMarker, Color, descr.Size);
                        // Descriptions without a position are skipped.
                        PointF? pos = descr.GetPosition();
                        if (pos != null)
                            marker.Draw(context.graphics, (PointF)pos);
                    }
                }
            }


            // A non-negative ShiftIndex is written as text at the cell's left edge.
            if (ShiftIndex >= 0)
            {
                Graphics g = context.graphics;
                TransAsAxis ax = Plot.GetYAxis(YRuler, YBand);
                using (Font f = new Font(ax.MarksFontFamilyName, ax.MarksFontEmSize, ax.MarksFontStyle))
                using (Brush b = new SolidBrush(MakeContrast(Color.Black)))
                {
                    // The label baseline is the offset line on screen minus the height of "Z", so
                    // the number sits just above the shifted zero line.
                    double yp = yAxis.ToScreen(ShiftOffset);
                    SizeF size = g.MeasureText("Z", f);
                    g.DrawText(ShiftIndex.ToString(), f, b, CellBounds.Left, (float)yp - size.Height);
                }
            }
        }

        /// <summary>
        /// After the base reset the trace data is requested again.
        /// </summary>
        protected override void OnResetDrawing()
        {
            base.OnResetDrawing();
            InvalidateTraceData();
        }
        #endregion

        #region Properties


        /// <summary>
        /// Only x changes re-request data, because the requested sample ranges depend on the time
        /// axis alone.
        /// </summary>
        protected override void OnScalingDomainChanged(bool xChanged, bool yChanged)
        {
            base.OnScalingDomainChanged(xChanged, yChanged);
			if (xChanged)
				InvalidateTraceData();
        }
        /// <summary>
        /// Gives the trigger time of the source's last block; NaN when disposed, the source is
        /// missing or invalid, the axis is unset, or metadata is missing.
        /// </summary>
        public override void GetLastTrigger(out double trigger)
        {
            trigger = double.NaN;

            if (Disposed) return;

            if (DataSource == null)
                return;
            if (!DataSource.IsValid)
                return;
            if (_axis == null)
                return;

            int nrBlocks = DataSource.NrOfBlocks;
            TimeMetaData data = DataSource.TryGetTimeMetaData(nrBlocks - 1);
            if (data != null)
                trigger = data.TriggerTimeSeconds;
        }

        /// <summary>
        /// The block's time span from axis scaling: begin to begin plus length times dt. Example:
        /// begin 0.5, length 1000, dt 0.001 gives 0.5 to 1.5; missing metadata gives NaN for both.
        /// </summary>
        private void GetXMinMaxFromBlock(int blockNr, out double xMin, out double xMax)
        {
            TimeMetaData data = DataSource.TryGetTimeMetaData(blockNr);
            if (data != null)
            {
                double blockBegin;
                double dt;
                _axis.GetXAxisScaling(data, out blockBegin, out dt);
                xMin = blockBegin;
                xMax = blockBegin + data.BlockLength * dt;
            }
            else
            {
                xMin = double.NaN;
                xMax = double.NaN;
            }
        }

        /// <summary>
        /// The x range comes from the first and last blocks only; intermediate blocks are not
        /// examined.
        /// </summary>
        public override void GetXRange(out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;

            if (Disposed) return;

            if (DataSource == null)
                return;
            if (!DataSource.IsValid)
                return;
            if (_axis == null)
                return;

            int nrBlocks = DataSource.NrOfBlocks;
            if (nrBlocks == 0)
                return;

            // A single block is its own range.
            if (nrBlocks == 1)
            {
                GetXMinMaxFromBlock(0, out min, out max);
                return;
            }

            // So we got more than one block

            double xMin0;
            double xMax0;
            GetXMinMaxFromBlock(0, out xMin0, out xMax0);

            double xMin1;
            double xMax1;
            GetXMinMaxFromBlock(nrBlocks - 1, out xMin1, out xMax1);

            // Math.Min and Math.Max return NaN if either input is NaN, so a missing end block
            // makes the whole range NaN.
            min = Math.Min(xMin0, xMin1);
            max = Math.Max(xMax0, xMax1);
        }

        /// <summary>
        /// Reads the trigger time stored in the tag of the last element of _dataSet, i.e. the last
        /// request that produced curve data; NaN when there is none or the tag is missing.
        /// </summary>
        public override void GetLastVisibleTrigger(out double trigger)
        {
            trigger = double.NaN;

            if (Disposed) return;

            if (_axis == null)
                return;

            if (_dataSet == null || _dataSet.Count == 0)
                return;

            AbstractTimeData abstractTimeData = _dataSet[_dataSet.Count - 1];
            CurveDrawingPartInfo info = abstractTimeData.Tag as CurveDrawingPartInfo;
            if (info == null)
                return;

            trigger = info.TriggerTime;
        }


        /// <summary>
        /// An empty array leaves the sentinels double.MaxValue and double.MinValue, which GetYRange
        /// tests for; NaN entries fail both comparisons and are skipped.
        /// </summary>
        private void FindMinMax(double[] data, out double min, out double max)
        {
            min = double.MaxValue;
            max = double.MinValue;
            for (int i = 0; i < data.Length; i++)
            {
                if (data[i] < min)
                    min = data[i];
                if (data[i] > max)
                    max = data[i];
            }
        }

        /// <summary>
        /// Starts from the amplitude range plus ShiftOffset; with a formula and a plot it uses the
        /// extent of the last converted values instead, then repairs sentinels and infinities and
        /// orders the pair.
        /// </summary>
        public override void GetYRange(out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;

            if (Disposed) return;

            if (DataSource == null)
                return;
            if (!DataSource.IsValid)
                return;

            AmplitudeMetaData amp = DataSource.TryGetAmplitudeMetaData();
            if (amp == null)
                return;

            min = amp.RangeMin + ShiftOffset;
            max = amp.RangeMax + ShiftOffset;

            if (!string.IsNullOrEmpty(Formula) && Plot != null)
            {
                // Both bounds come from the lower or plain curve; the upper envelope array may
                // only raise max.
                if (yMinVisualData != null)
                {
                    double yMin0;
                    double yMax0;
                    FindMinMax(yMinVisualData, out yMin0, out yMax0);
                    min = yMin0;
                    max = yMax0;
                }
                if (yMaxVisualData != null)
                {
                    double yMin0;
                    double yMax0;
                    FindMinMax(yMaxVisualData, out yMin0, out yMax0);
                    if (max < yMax0)
                        max = yMax0;
                }

                // Sentinels here mean an empty array, so the unscaled amplitude range is used.
                if (min == double.MaxValue)
                    min = amp.RangeMin;
                if (max == double.MinValue)
                    max = amp.RangeMax;
            }

            // A logarithmic formula on a zero value gives negative infinity (10·log10(0)), which
            // falls back to RangeMin here.
            if (double.IsInfinity(min))
                min = amp.RangeMin;
            if (double.IsInfinity(max))
                max = amp.RangeMax;

            // Formulas can invert the order, so the pair is swapped to keep min not greater than
            // max.
            if (min > max)
            {
                double tmp = min;
                min = max;
                max = tmp;
            }
        }

        /// <summary>
        /// Each matching item's GetYRange overwrites min and max, so the pair comes from the last
        /// TimeData or EnvelopeData; null when no such item exists.
        /// </summary>
        private double[] GetMinMaxVisualValue()
        {
            double min = double.MaxValue;
            double max = double.MinValue;
            foreach (AbstractTimeData item in _dataSet)
            {
                if (item is TimeData)
                {
                    TimeData data = (TimeData)item;
                    data.GetYRange(out min, out max);
                }
                else if (item is EnvelopeData)
                {
                    EnvelopeData data = (EnvelopeData)item;
                    data.GetYRange(out min, out max);
                }
            }

            if ((min == double.MaxValue) || (max == double.MinValue))
            {
                return null;
            }
            else
            {
                return new[] { min, max };
            }
        }
        /// <summary>
        /// Interpolates the value at time x in one block: fiSample = (x - begin) / dt, two samples
        /// are read from its floor and blended by the fraction. Example: begin 0, dt 0.001, x
        /// 0.0025 gives 2.5; samples 1.0 and 3.0 give 2.0.
        /// </summary>
        private double GetYFromBlock(WaveformDataSource LastSource, double x, int blockNr)
        {
            // filter non visible blocks
            if (!this.ShouldShowBlock(blockNr))
                return double.NaN;

            double blockBegin;
            double dt;

            TimeMetaData data = LastSource.TryGetTimeMetaData(blockNr);
            if (data == null)
                return double.NaN;
            _axis.GetXAxisScaling(data, out blockBegin, out dt);
            double fiSample = (x - blockBegin) / dt;

            // Only if we are in the right block the reading may be ok
            bool tCheck = (fiSample >= -0.001 &&
                fiSample <= (data.BlockLength - 1) + 0.001);


            // The position must lie within the block, with a tolerance of 0.001 samples at both
            // ends.
            if (tCheck)
            {

                double[] vals = LastSource.GetData(blockNr, (long)Math.Floor(fiSample), 2);

                if (vals == null || vals.Length < 1)
                    return double.NaN;

                // At the last sample only one value can come back, and it is used as is.
                if (vals.Length == 1)
                    return vals[0];

                // So we have more than one value
                double fractionalPart = fiSample - Math.Floor(fiSample);
                double val = vals[0] + (vals[1] - vals[0]) * fractionalPart;


                // The formula is applied after interpolation, so a logarithmic formula sees the
                // interpolated linear value.
                if (!string.IsNullOrEmpty(Formula))
                {
                    double[] v = new[] { val };
                    v = ScaleData(v);
                    if (v != null && v.Length > 0)
                        val = v[0];
                }
                return val;
            }
            else
                return double.NaN;
        }
        /// <summary>
        /// With a negative block number every block near x is searched and may add a point;
        /// otherwise only the given block is asked. Exceptions are swallowed and the points found
        /// so far are returned.
        /// </summary>
        public override double[] GetYFromX(double x, int blockNr)
        {
            List<double> points = new List<double>();

            try
            {
                // We not only contain the measured data points, but we can also 
                // draw points on cursor position and on trigger position
                if (DataSource != null)
                {
                    WaveformDataSource LastSource = DataSource.LastLinkedDataSource;

                    if (blockNr < 0)
                    {
                        int blockStart = -1, blockEnd = -1;
                        // A window of 0.01 axis units on each side of x, widened by one block each
                        // way in GetBlockIndexes, finds the candidate blocks.
                        double pre = x - 0.01;
                        double post = x + 0.01;
                        GetBlockIndexes(pre, post, out blockStart, out blockEnd);
                        // {Two algorithmic parts, because double streaming may produce 
                        // two points on the same x position}
                        // Calculation of Part 1:
                        if (blockStart == -1 && blockEnd == -1) // completely not visible
                            return points.ToArray();

                        // Block 0 is always tried first, as in GetVisibleBlocks.
                        AddCursorPoints(points, LastSource, x, 0);

                        // Moving the start to 1 keeps block 0 from being tried twice.
                        if (blockStart == 0)
                            blockStart = 1;

                        for (int i = blockStart; i <= blockEnd; i++)
                        {
                            AddCursorPoints(points, LastSource, x, i);
                        }
                    }
                    else
                    {
                        // Hidden blocks add no point; GetYFromBlock repeats this check.
                        if (this.ShouldShowBlock(blockNr))
                        {
                            double y = GetYFromBlock(LastSource, x, blockNr);
                            if (!double.IsNaN(y)) points.Add(y);
                        }
                    }
                }
            }
            catch (Exception)
            { }
            return points.ToArray();
        }
        /// <summary>
        /// Adds the interpolated value for one block, skipping hidden blocks and NaN results.
        /// </summary>
        private void AddCursorPoints(List<double> points, WaveformDataSource source, double xTime, int blockNr)
        {
            // filter non visible blocks
            if (!ShouldShowBlock(blockNr))
                return;

            double y = GetYFromBlock(source, xTime, blockNr);
            if (!double.IsNaN(y)) points.Add(y);
        }

        /// <summary>
        /// Searches all blocks, as a block number of -1 does.
        /// </summary>
        public override double[] GetYFromX(double x)
        {
            return GetYFromX(x, -1);
        }
        #endregion


        #region Private Helper Methods
        /// <summary>
        /// This function will be called when certain conditions occur.
        /// An exchange of a data source, the zooming or moving of the Draw-Area
        /// will trigger an new call to fetch the new samples.
        /// After the variables _Plot and _DataSource have been initialized. 
        /// If an exchange of these two, the retrieval of data will fail 
        /// because of the missing variables.
        /// </summary>
        public override void InvalidateTraceData()
        {
            // Uses the base XAxis as the readiness test, while BuildRequests itself works on
            // _axis.
            if (XAxis == null)
                return;

            BuildRequests();
        }


        /// <summary>
        /// Scales the passed array if a user formula is set.
        /// Returns the array itself if the user formula is empty.
        /// </summary>
        private double[] ScaleData(double[] y)
        {
            // Works on a copy; "10log10" maps y to 10·log10(10·y), e.g. 1 gives 10, and
            // "10log10Neg" subtracts 10 more, giving 0. Other formulas go to the parsed formula; a
            // null result keeps the unscaled copy.
            if (!String.IsNullOrEmpty(Formula))
            {
                double[] result = new double[y.Length];
                for (int i = 0; i < y.Length; i++)
                {
                    result[i] = y[i];
                }
                switch (Formula)
                {
                    case "10log10":
                        for (int i = 0; i < result.Length; i++)
                        {
                            result[i] = 10 * Math.Log10(10 * result[i]);
                        }
                        break;
                    case "10log10Neg":
                        for (int i = 0; i < result.Length; i++)
                        {
                            result[i] = 10 * Math.Log10(10 * result[i]) - 10;
                        }
                        break;
                    default:

                        double[] scaledData = ExternDisplayElements.ScaleValues(ParsedFormula, result);
                        if (scaledData != null) result = scaledData;
                        break;
                }
                return result;
            }
            else return y;
        }

        /// <summary>
        /// Scales both envelope arrays and packs them as [min, max]; callers cast the items back to
        /// double arrays.
        /// </summary>
        private Object[] ScaleData(double[] yMin, double[] yMax)
        {
            double[] resMin = ScaleData(yMin);
            double[] resMax = ScaleData(yMax);
            return new Object[] { resMin, resMax };
        }
        /// <summary>
        /// Converts one completed request into data elements: errored requests and requests of
        /// another waveform are ignored; the branches handle the rightmost sample, raw or double
        /// samples, and raw or double envelopes. Sample i sits at T0 + i·DT.
        /// </summary>
        protected virtual void PrepareDataForDrawing(DataRequest request, bool canClearDrawingParts)
        {
            if (!String.IsNullOrEmpty(request.Error))
                return;

            // A UserData that is not a RequestInfo makes this cast throw; a null one is ignored
            // below.
            RequestInfo requestInfo = (RequestInfo)request.UserData;
            if (requestInfo == null || !UniqueWaveformID.Equals(requestInfo.WaveformID))
                return;

            // One info object is shared by the analog and digital elements of this request, so
            // both report the same block, trigger time and dual-block flag.
            CurveDrawingPartInfo partInfo = new CurveDrawingPartInfo(requestInfo.IsDualBlock, requestInfo.BlockNr, requestInfo.TriggerTime);

            if (!request.IsEnvelope)
            {
                // We should have a TimeData retrieval here
                if (requestInfo.IsRighmostSample)
                {
                    int[] rawData = request.RawData;
                    if (rawData != null && rawData.Length > 0)
                    {
                        int analogValue = requestInfo.AnalogMask;
                        // A mask of 0 means every bit counts as analog.
                        if (analogValue == 0)
                            analogValue = unchecked((int)0xffffffff);

                        // Physical value = (raw AND mask) · Yf + Yc. Example: raw 2050, all bits,
                        // Yf 0.001, Yc -1 gives 1.05.
                        double d1 = (rawData[0] & analogValue) * requestInfo.Yf + requestInfo.Yc;
                        _RightMostValue = d1;
                    }
                    else
                    {
                        double[] data = request.Data;
                        if (data != null && data.Length > 0)
                        {
                            _RightMostValue = data[0];
                        }
                    }
                }
                else if (request.RawData != null)
                {
                    int[] rawData = request.RawData;
                    int analogMask = requestInfo.AnalogMask;
                    if (analogMask == 0)
                        analogMask = unchecked((int)0xffffffff);

                    int nVal = rawData.Length;
                    double[] tVals = new double[nVal];
                    double[] yVals = new double[nVal];

                    for (int i = 0; i < nVal; i++)
                    {
                        tVals[i] = requestInfo.T0 + i * requestInfo.DT;
                        yVals[i] = (rawData[i] & analogMask) * requestInfo.Yf + requestInfo.Yc;
                    }

                    double[] scaledYVals = ScaleData(yVals);
                    // Scaled values are used only when they match the time array in length.
                    if ((scaledYVals != null) && (scaledYVals.Length == tVals.Length))
                        yVals = scaledYVals;

                    // Plain curves also go into yMinVisualData, which GetYRange scans.
                    yMinVisualData = yVals;
                    TimeData td = new TimeData(tVals, yVals);
                    td.Tag = partInfo;
                    _dataSet.Add(td);

                    // Only raw samples carry marker bits, so only the raw branches can add digital
                    // data.
                    int digitalMask = requestInfo.DigitalMask;
                    if (digitalMask != 0)
                    {
                        DigitalTimeData digTd = new DigitalTimeData(tVals, rawData, digitalMask);
                        digTd.Tag = partInfo;
                        DigitalData.Add(digTd);
                    }
                }
                else if (request.Data != null)
                {
                    double[] data = request.Data;

                    int nVal = data.Length;
                    double[] tVals = new double[nVal];
                    double[] yVals = new double[nVal];

                    for (int i = 0; i < nVal; i++)
                    {
                        tVals[i] = requestInfo.T0 + i * requestInfo.DT;
                        yVals[i] = data[i];
                    }
                    double[] scaledYVals = ScaleData(yVals);
                    if ((scaledYVals != null) && (scaledYVals.Length == tVals.Length))
                        yVals = scaledYVals;
                    yMinVisualData = yVals;


                    TimeData td = new TimeData(tVals, yVals);
                    td.Tag = partInfo;
                    _dataSet.Add(td);
                }
            }
            else if ((request.RawMinData != null) && (request.RawMaxData != null))
            {
                // The envelope arrays are sized by the min array, so the max array must be at
                // least as long.
                int nVal = request.RawMinData.Length;
                double[] tVals = new double[nVal];
                double[] yValsMin = new double[nVal];
                double[] yValsMax = new double[nVal];

                int[] rawDataMin = request.RawMinData;
                int[] rawDataMax = request.RawMaxData;
                int analogValue = requestInfo.AnalogMask;
                if (analogValue == 0)
                    analogValue = unchecked((int)0xffffffff);

                for (int i = 0; i < nVal; i++)
                {
                    tVals[i] = requestInfo.T0 + i * requestInfo.DT;

                    double yMin = (rawDataMin[i] & analogValue) * requestInfo.Yf + requestInfo.Yc;
                    double yMax = (rawDataMax[i] & analogValue) * requestInfo.Yf + requestInfo.Yc;
                    // Each point is ordered so the lower value goes into the min curve.
                    if (yMin < yMax)
                    {
                        yValsMin[i] = yMin;
                        yValsMax[i] = yMax;
                    }
                    else
                    {
                        yValsMin[i] = yMax;
                        yValsMax[i] = yMin;
                    }
                }
                //scaling calc after origin calc
                Object[] scaled = ScaleData(yValsMin, yValsMax);
                double[] resMin = (double[])scaled[0];
                if ((resMin != null) && (resMin.Length == tVals.Length))
                    yValsMin = resMin;
                double[] resMax = (double[])scaled[1];
                if ((resMax != null) && (resMax.Length == tVals.Length))
                    yValsMax = resMax;

                // Both curves are kept for GetYRange after scaling.
                yMinVisualData = yValsMin;
                yMaxVisualData = yValsMax;

                EnvelopeData ed = new EnvelopeData(tVals, yValsMin, yValsMax);
                ed.Tag = partInfo;
                _dataSet.Add(ed);

                int digitalMask = requestInfo.DigitalMask;
                if (digitalMask != 0)
                {
                    // Digital envelopes get the raw min and max words so the marker bits survive.
                    DigitalEnvelopeData digEd = new DigitalEnvelopeData(tVals, rawDataMin, rawDataMax, digitalMask);
                    digEd.Tag = partInfo;
                    DigitalData.Add(digEd);
                }
            }
            else if ((request.MinData != null) && (request.MaxData != null))
            {
                // Already physical envelope values: no conversion and no digital data.
                int nVal = request.MinData.Length;
                double[] tVals = new double[nVal];
                double[] yValsMin = new double[nVal];
                double[] yValsMax = new double[nVal];

                double[] minData = request.MinData;
                double[] maxData = request.MaxData;

                for (int i = 0; i < nVal; i++)
                {
                    tVals[i] = requestInfo.T0 + i * requestInfo.DT;

                    double yMin = minData[i];
                    double yMax = maxData[i];
                    if (yMin < yMax)
                    {
                        yValsMin[i] = yMin;
                        yValsMax[i] = yMax;
                    }
                    else
                    {
                        yValsMin[i] = yMax;
                        yValsMax[i] = yMin;
                    }
                }
                //scaling calc after origin calc
                Object[] scaled = ScaleData(yValsMin, yValsMax);
                double[] resMin = (double[])scaled[0];
                if ((resMin != null) && (resMin.Length == tVals.Length))
                    yValsMin = resMin;
                double[] resMax = (double[])scaled[1];
                if ((resMax != null) && (resMax.Length == tVals.Length))
                    yValsMax = resMax;
                yMinVisualData = yValsMin;
                yMaxVisualData = yValsMax;


                EnvelopeData ed = new EnvelopeData(tVals, yValsMin, yValsMax);
                ed.Tag = partInfo;
                _dataSet.Add(ed);
            }

            // Curve requests may clear the drawing parts; CreateDrawingData passes false and
            // clears once itself after all requests.
            if (!requestInfo.IsRighmostSample & canClearDrawingParts)
                ClearDrawingParts();
        }
        /// <summary>
        /// Handles one completed request by rebuilding the data set from all pending requests;
        /// the rightmost-sample request keeps the drawing parts.
        /// </summary>
        private void CreateDrawingData(DataRequest request)
        {
            // A completion that was only the rightmost sample rebuilds without clearing drawing
            // parts, since that request adds no curve element.
            RequestInfo info = request.UserData as RequestInfo;
            CreateDrawingData(info == null || !info.IsRighmostSample);
        }

        /// <summary>
        /// Handles a general data-available event by rebuilding the data set from all pending
        /// requests under the lock, then clears the drawing parts once unless told not to.
        /// </summary>
        private void CreateDrawingData(bool clearDrawingParts = true)
        {
            // Requests live on the last source of the chain, and every one of them is processed
            // again, not just the one that completed.
            WaveformDataSource lastSource = WaveformDataSource.GetLastDataSource(DataSource);

            lock (LockObj)
            {
                // Without a request list the existing data set and digital data are left
                // untouched.
                if (lastSource.Requests != null)
                {
                    _dataSet = new List<AbstractTimeData>();
                    DigitalData = new List<AbstractTimeData>();
                    foreach (var req in lastSource.Requests)
                    {
                        PrepareDataForDrawing(req, false);
                    }
                    if (clearDrawingParts)
                        ClearDrawingParts();
                }
            }
        }

        /// <summary>
        /// Drops the current parts and asks for a redraw.
        /// </summary>
        protected void ClearDrawingParts()
        {
            DrawingParts = null;
            NeedsRedraw();
        }
		List<DataRequest> dataRequests = new List<DataRequest>();

		/// <summary>
		/// Will be called by a timer event, if the data sources are not 
		/// within a valid state. e.g. The fifo is already initalized or
		/// no block has been returned yet. 
		/// 
		/// Upon a successful call the timer will be disabled by the internal method
		/// or if the axis isn't available at all.
		/// </summary>
		private void BuildRequestsReTry(object x, EventArgs e)
		{
			// Each tick disables the timer; BuildRequests enables it again if the source is still
			// not ready. After 100 ticks, about 10 s at 100 ms, no further attempt is made.
			if (Disposed || _reTryBuildRequests == null)
				return;

			_ReTryBuildRequestsCounter++;
			_reTryBuildRequests.Enabled = false;
			if (_ReTryBuildRequestsCounter >= 100)
				return;

			BuildRequests();
		}

		/// <summary>
		/// Builds the request list for the current axis; a null list on a valid source starts the
		/// retry timer, an empty list clears parts and data, and a filled list goes to the source.
		/// </summary>
		private void BuildRequests()
		{
			if (Disposed)
				return;

            try
            {
                List<DataRequest> requestList = new List<DataRequest>();
                // Without an axis the list stays empty, which clears the drawing.
                if (_axis != null)
                {
                    requestList = GetRequestList(_axis);

                    double min = _axis.ScreenToCurrentDomain(_axis.ScreenMin);
                    double max = _axis.ScreenToCurrentDomain(_axis.ScreenMax);

                    if ((DataSource != null) && (DataSource.IsValid))
                    {
                        // Null from GetRequestList means the source has no usable blocks or
                        // metadata yet, so a retry is scheduled.
                        if (requestList == null)
                        {
                            requestList = new List<DataRequest>();
                            if (_reTryBuildRequests == null) // "lazy creation"
                            {
                                _reTryBuildRequests = new Timer();
                                _reTryBuildRequests.Tick += BuildRequestsReTry;
                                _reTryBuildRequests.Interval = 100;
                            }
                            _reTryBuildRequests.Enabled = true;
                        }
                        else
                        {
                            // A successful build resets the retry budget.
                            _ReTryBuildRequestsCounter = 0;
                        }
                    }
                    else
                    {
                        requestList = new List<DataRequest>();
                    }
                }

                // No requests: the curve is cleared and redrawn empty.
                if (requestList.Count == 0)
                {
                    if (DrawingParts != null && DrawingParts.Count > 0)
                        DrawingParts = null;

                    lock (LockObj)
                    {
                        _dataSet = new List<AbstractTimeData>();
                    }

                    NeedsRedraw();
                }
                else
                {
                    // Envelope calculations on a non-file chain send requests to the last source;
                    // otherwise requests go to the source only for math types None and Envelope.
                    if (DataSource.LastLinkedDataSource.MathType == CalculationType.Envelope &&
                        !(DataSource is Tpc5FileDataSource))
                        WaveformDataSource.GetLastDataSource(DataSource).SetSourceRequest(requestList);
                    else
                    {
                        if (DataSource.MathType == CalculationType.None ||
                            DataSource.MathType == CalculationType.Envelope)
                        {
                            DataSource.SetRequests(requestList);
                        }
                    }
                }
            }
            catch (TransPCException ex)
            {
                // TransPC errors are swallowed; the next invalidation tries again.
                var x = ex.ErrorCode; // Debugging point 
            }
            catch (Exception e)
            {
                // Only critical exceptions escape; others are dropped.
                if (UnhandledExceptionHandler.IsCriticalException(e))
                    throw;
            }
		}

		/// <summary>
		/// Virtual hook with an empty body for subclasses.
		/// </summary>
		protected virtual void CheckVisibleBlocks(List<int> visibleBlks)
		{

		}

		/// <summary>
		/// Returns null when the source is missing, invalid, empty or lacks amplitude data;
		/// otherwise one rightmost-sample request plus one plain or envelope request per visible
		/// block, each tagged with the conversion and timing info PrepareDataForDrawing needs.
		/// </summary>
		private List<DataRequest> GetRequestList(TransAsAxis axis)
		{
			this._IsECRMode = false;

			var result = new List<DataRequest>();
			_nMarkers = 0;
			if (DataSource == null)
				return null; // This occures when creating new Waveform

			if (!DataSource.IsValid)
				return null;

			if (DataSource.NrOfBlocks == 0)
				return null;

			AmplitudeMetaData ampMeta = DataSource.TryGetAmplitudeMetaData();
			if (ampMeta == null)
				return null;

			if (!ampMeta.HasData)
				return null;

			_nMarkers = ampMeta.NumberOfMarkerBits;
			// Marker names are split on ';'; a count mismatch replaces them with M1..Mn, e.g. 4
			// bits and "A;B" give M1 to M4.
			_MarkerNames = ampMeta.MarkerNames.Split(';');
			if (_MarkerNames.Length != _nMarkers)
			{
				_MarkerNames = new string[_nMarkers];

				for (int i = 0; i < _nMarkers; i++)
					_MarkerNames[i] = "M" + (i + 1);
			}

			bool allBlocksDrawn = true;
			// AllBlocksDrawn becomes false when the block limit dropped any visible block.
			List<int> visibleBlocks = GetVisibleBlocks(out allBlocksDrawn);
			AllBlocksDrawn = allBlocksDrawn;

            // scan sample rates to check ECR-Mode
            if(DataSource.NrOfBlocks>1)
            {
                // Differing sample rates between blocks 0 and 1 switch on ECR mode.
                var thisBlockMeta = DataSource.TryGetTimeMetaData(0);
                var nextBlockMeta = DataSource.TryGetTimeMetaData(1);
                this._IsECRMode = thisBlockMeta != null && nextBlockMeta != null &&
                                  thisBlockMeta.SampleRateHertz != nextBlockMeta.SampleRateHertz;
            }

			NrVisibleBlocks = visibleBlocks.Count;

			bool rightMostSampleRequest = false;
			foreach (int blockNr in visibleBlocks)
			{
				TimeMetaData tData = DataSource.TryGetTimeMetaData(blockNr);
				if (tData == null)
					continue;

				long fiBlockLength = tData.BlockLength;
				if (fiBlockLength == 0L)
					continue;

                bool isGrowing = tData.IsGrowing;

				bool hasDiffSampleRate = false;
				// Block 0 is flagged when its sample rate differs from block 1; the flag goes into
				// its RequestInfo.
				if(blockNr==0 && DataSource.NrOfBlocks > 1)
                {
                    var nextBlockMeta = DataSource.TryGetTimeMetaData(1);
                    hasDiffSampleRate = nextBlockMeta.SampleRateHertz != tData.SampleRateHertz;
                }

				// One screen unit of margin on each side catches partly visible samples; the range
				// is clamped to the block and widened to whole samples. Example: -3.2 and 1200.4
				// in a 1000-sample block give 0 to 999, 1000 samples.
				double fiSample1 = axis.ScreenToSample(tData, axis.ScreenMin - 1.0);
				double fiSample2 = axis.ScreenToSample(tData, axis.ScreenMax + 1.0);

				if (fiSample1 < 0)
					fiSample1 = 0;
				long fiStartSample = (long)Math.Floor(fiSample1);

				if (fiSample2 > (fiBlockLength - 1))
					fiSample2 = fiBlockLength - 1;
				long fiEndSample = (long)Math.Ceiling(fiSample2);

				// I expect that we need only one rightmost sample analysis, not one per block
				if (!rightMostSampleRequest)
				{
					// Only the first visible block with metadata gets a one-sample request for its
					// last sample; t0 and dt are 0 because only the value is used.
					DataRequest request = new DataRequest(blockNr, fiBlockLength - 1, 1);
					RequestInfo nfo = new RequestInfo(
						DataSource.MathType,
						0.0,
						0.0,
						ampMeta.BinToPhysicalFactor,
						ampMeta.BinToPhysicalConstant,
						ampMeta.AnalogMask,
						ampMeta.MarkerMask,
						blockNr,
                        tData.TriggerTimeSeconds,
                        hasDiffSampleRate,
                        UniqueWaveformID);
					nfo.IsRighmostSample = true;
					request.UserData = nfo;
					result.Add(request);
					request.OnDataAvailable += DataSource_OnRequestedDataAvailable;

					rightMostSampleRequest = true;
				}

				// Screen width per sample below which samples are merged; 0.10 allows more detail.
				// Since && binds tighter than ||, the plot's MoreCurveDetails alone is enough.
				double minSampleWidth = 0.35;
				if (DrawingSurface != null && DrawingSurface.DrawingContext != null && DrawingSurface.DrawingContext.IsPrinter && ExternDisplayElements.MoreCurveDetails
					|| Plot.MoreCurveDetails)
				{
					minSampleWidth = 0.10;
				}
				double density;
				bool envelopeRequired = IsEnvelopeRequired(axis, tData, fiStartSample, fiEndSample, minSampleWidth, out density);

				// Number of samples in the clamped range, both ends included.
				long nSamples = Math.Abs(fiEndSample - fiStartSample + 1L);

				double dt;
				double t0;
				// Axis scaling gives the block start t0 and the sample spacing dt.
				axis.GetXAxisScaling(tData, out t0, out dt);

				if (envelopeRequired)
				{
					int nEnv;
					// Aligns the range to whole envelope groups, sets their count, and turns dt
					// into the time per envelope value; false means nothing is left and the block
					// gets no request.
					bool requestOk = CreateEnvelopeParameters(density, fiBlockLength, isGrowing, ref fiStartSample, ref fiEndSample, ref nSamples, ref dt, out nEnv);
					if (requestOk)
					{
						DataRequest req = new DataRequest(blockNr, fiStartSample, nSamples, nEnv);
                        double sampleWidth;
                        // dt was changed to envelope spacing, so the raw sample width is fetched
                        // again to place t0 at the aligned start sample.
                        axis.GetXAxisScaling(tData, out t0, out sampleWidth);
                        t0 += fiStartSample * sampleWidth;
						req.UserData = new RequestInfo(
							DataSource.MathType,
							t0,
							dt,
							ampMeta.BinToPhysicalFactor,
							ampMeta.BinToPhysicalConstant,
							ampMeta.AnalogMask,
							ampMeta.MarkerMask,
							blockNr,
                            tData.TriggerTimeSeconds,
                            hasDiffSampleRate,
                            UniqueWaveformID);
						req.OnDataAvailable += DataSource_OnRequestedDataAvailable;
						result.Add(req);
					}
				}
				else
				{

					// The sample count is cast to int for a plain read.
					DataRequest req = new DataRequest(blockNr, fiStartSample, (int)nSamples);
					WaveformDataSource src = DataSource;
                    // t0 moves from the block start to the first requested sample.
                    t0 += fiStartSample * dt;
					req.UserData = new RequestInfo(
						DataSource.MathType,
						t0,
						dt,
						ampMeta.BinToPhysicalFactor,
						ampMeta.BinToPhysicalConstant,
						ampMeta.AnalogMask,
						ampMeta.MarkerMask,
						blockNr,
                        tData.TriggerTimeSeconds,
                        hasDiffSampleRate,
                        UniqueWaveformID);
					req.OnDataAvailable += DataSource_OnRequestedDataAvailable;
					result.Add(req);
				}
			}

			return result;
		}

		/// <param name="minSampleWidth">since Version 3.7.0 0.1 was passed (hardcoded in PrepareDataForDrawings), but more details are useful, so the defaultvalue is 0.35</param>
		public static bool IsEnvelopeRequired(TransAsAxis axis, TimeMetaData metaData, long startSample, long endSample, double minSampleWidth, out double density)
		{
			// The width is clamped to 0.1..0.35 screen units.
			if (minSampleWidth > 0.35)
			{
				minSampleWidth = 0.35;
			}
			if (minSampleWidth < 0.1)
			{
				minSampleWidth = 0.1;
			}


			// Screen span of the sample range; w is screen width per sample and kk =
			// round(minSampleWidth / w). Example: 1000 samples over 100 units give w 0.1; with
			// 0.35 kk is 4, so envelope; with 0.1 kk is 1, so plain.
			double x1 = axis.SampleToScreen(metaData, endSample);
			double x2 = axis.SampleToScreen(metaData, startSample);

			double diff = x1 - x2;
			// A zero span becomes 0.01 so the width stays finite.
			if (diff == 0.0)
				diff = 0.01; // Es soll ja nicht durch Null dividiert werden

			long N = Math.Abs(endSample - startSample + 1L);
			// An empty range gives a width of 0.5 per sample.
			double w = N == 0L ? 0.5 : diff / N;

			double kk = Math.Round(minSampleWidth / w); // Faktor (Dichte) der Daten je Pixel

			density = kk;

			bool envelopeRequired = kk > 1; // so viele Punkte sollen auf einen Bildpunkt fallen
			return envelopeRequired;
		}

		/// <summary>
		/// Turns a density kk into an envelope group size kkI in samples, aligns start and end to
		/// whole groups, and sets nEnv and dt per envelope value; false when the aligned range is
		/// empty.
		/// </summary>
		public static bool CreateEnvelopeParameters(double kk, long blockLength, bool isGrowing, ref long startSample, ref long endSample, ref long nSamples, ref double dt, out int nEnv)
		{
			long redFactor = 1L;

			nEnv = 0;

			// Problem: the max nr of samples must fit into an int, e.g. 50 Mill samples for 1 ms was requested. We need about 50 env values for this ==> we reduce the value set count by factor 128, but need a higher kk value for the next calculation.
			while (kk >= 100.0)
			{
				redFactor *= 128;
				kk /= 128.0;
			}

			// Hinweis: Nyquist-Shannon ("Abtasttheorem")- Element 511

			long kkI = 0L; // Dichte in der Darstellung
			// Below 5 the density is rounded; larger values are picked from the fixed series with
			// ceiling rounding.
			if (kk < 5.0)
				kkI = (long)Math.Round(kk);
			else
			{
				double[] vals = { 10, 13, 16, 20, 25, 32, 40, 50, 63, 80, 100 };

				double selected = AuxMath.SelectFromSeries(kk, vals, AuxMath.RoundingMode.Ceil);
				kkI = (long)selected;
			}
			// A group is at least one sample.
			if (kkI == 0L)
				kkI = 1;

			kkI = kkI * redFactor;

			// Start rounds down to a group boundary and end to the last sample of its group.
			// Example: kkI 4, start 10 and end 997 give 8 and 999, 992 samples, 248 groups, dt
			// times 4.
			startSample = startSample / kkI * kkI; // LSB am Rand setzen
			endSample = endSample / kkI * kkI + kkI - 1;

			// For a growing block an end past the last sample is pulled back one group, and
			// clamped to the last sample if still out of range or not positive.
			if (isGrowing)
			{
				if (endSample > blockLength - 1)
				{
					endSample = endSample - kkI;
				}
				if (endSample <= 0 || endSample > (blockLength - 1))
				{
					endSample = blockLength - 1;
				}
			}
			nSamples = endSample - startSample + 1L;
			if (nSamples > 0L)
			{
				// Integer division drops a partial trailing group; at least one envelope value is
				// requested.
				nEnv = (int)(nSamples / kkI);
				if (nEnv == 0)
					nEnv = 1;
                // cutting out one envelope period since we already known that the last block sample may not be usable!
				if ((nEnv == 1) && (endSample > blockLength - 1))
				{
					endSample = blockLength - 1;
					nSamples = endSample - startSample + 1L;
				}
				// dt becomes the time covered by one envelope value.
				dt = dt * nSamples / nEnv;
				return true;
			}
			return false;
		}

		/// <summary>
		/// Asks the source which blocks cover the time window, then widens the result by one block
		/// on each side within the valid range.
		/// </summary>
		private void GetBlockIndexes(double tStart, double tEnd, out int blockStart, out int blockEnd)
		{
			TimeAxisType timeAxisType = TransASPlotBase.GetTimeAxisType(TimeAxis.AxisMode);
			DataSource.GetBlockIndexes(timeAxisType, tStart, tEnd, out blockStart, out blockEnd);
			if (blockStart - 1 >= 0)
				blockStart = blockStart - 1;
			if (blockEnd + 1 < DataSource.NrOfBlocks)
				blockEnd = blockEnd + 1;
		}

		/// <summary>
		/// Uses the x axis domain; for a Tpc5 file in absolute-time mode the window is shifted by
		/// the gap between the axis T0 and the file start, converting ticks of 100 ns to seconds.
		/// </summary>
		public override void GetBlockIndexes(out int blockStart, out int blockEnd)
		{
			double tStart = xAxis.Domain.First;
			double tEnd = xAxis.Domain.Last;
			if (Plot != null && Plot.GetXAxis() is TransAsAxis && DataSource.FirstLinkedDataSource is Tpc5FileDataSource)
			{
				Tpc5FileDataSource ds = (Tpc5FileDataSource)DataSource.FirstLinkedDataSource;
				TransAsAxis axis = (TransAsAxis)Plot.GetXAxis();
				if (axis.AxisMode == TransAsXAxisMode.AbsoluteTime)
				{
					TimeMetaData md = ds.TryGetTimeMetaData(0);
					if (md != null)
					{
						DateTime? mdStartTime = axis.TryGetT0();
						if (mdStartTime != null)
						{
							TimeSpan diff = mdStartTime.Value - md.StartTime;
							tStart += 1e-7 * diff.Ticks;
							tEnd += 1e-7 * diff.Ticks;
						}
					}
				}
			}
			GetBlockIndexes(tStart, tEnd, out blockStart, out blockEnd);
		}

		/// <summary>
		/// The block limit depends on whether the system is recording; block 0 is always checked
		/// first and the rest of the index range after it.
		/// </summary>
		public List<int> GetVisibleBlocks(out bool allBlocksDrawn)
		{
			int maxBlockCount = Plot.WfmDisplay.ExternDisplayElements.MaxBlocksInactive;
			if (TpcSystemHolder.TheTpcSystem != null && TpcSystemHolder.TheTpcSystem.Status.IsRecordingActive)
			{
				maxBlockCount = Plot.WfmDisplay.ExternDisplayElements.MaxBlocksActive;
			}

            List<int> visibleBlocks = new List<int>();

			allBlocksDrawn = true;
			int blockStart = -1, blockEnd = -1;
			GetBlockIndexes(out blockStart, out blockEnd);

			// filter for invalid indexes
            if (blockStart == -1 && blockEnd == -1) // completely not visible
                return visibleBlocks;

            // Block 0 has already been checked and must not be added twice.
            if (blockStart == 0)
                blockStart = 1;

            // Check block 0 always, (since this will be signed as "actve recording" block, but still in the past, 
            // so viewport tests for axis modes are wrong)
			CheckBlockVisibility(visibleBlocks, 0, maxBlockCount, ref allBlocksDrawn);

			for (int i = blockStart; i <= blockEnd; i++)
				CheckBlockVisibility(visibleBlocks, i, maxBlockCount, ref allBlocksDrawn);
			

			return visibleBlocks;
		}

		/// <summary>
		/// A block is visible when its sample window overlaps the screen range; when the list is
		/// full the entry at index 1 is removed, keeping the first one. Example: limit 3, [0,5,6]
		/// plus 7 gives [0,6,7].
		/// </summary>
		private void CheckBlockVisibility(List<int> visibleBlocks, int blockNr, int maxBlockCount, ref bool allBlocksDrawn)
		{
            // filter non visible blocks
            if (!this.ShouldShowBlock(blockNr))
                return;

			TimeMetaData md = DataSource.TryGetTimeMetaData(blockNr);
			if (md == null)
				return;

			long fiBlockLength = md.BlockLength;

			double fiSample1 = _axis.ScreenToSample(md, _axis.ScreenMin - 1.0);
			double fiSample2 = _axis.ScreenToSample(md, _axis.ScreenMax + 1.0);

			// The window overlaps when its end is past sample 0 and its start is before the last
			// sample.
			bool blockVisible = fiSample2 > 0 && fiSample1 < fiBlockLength - 1;
			if (blockVisible)
			{
				if (visibleBlocks.Count >= maxBlockCount)
				{
					visibleBlocks.RemoveAt(1);
					allBlocksDrawn = false;
				}
				visibleBlocks.Add(blockNr);
			}
		}
		#endregion

		/// <summary>
		/// Defers to the base brush.
		/// </summary>
		protected override Brush GetEnvelopeBrush(bool printer)
		{
			return base.GetEnvelopeBrush(printer);
		}

		/// <summary>
		/// Line parts use a 0.8 pen and a 0.2 pen, envelope parts the thin pen and the envelope
		/// brush, bus parts the thin pen with contrasting text; any other part type throws
		/// NotImplementedException.
		/// </summary>
		private void DrawDigitalPart(Graphics g, AbstractDigitalCurveDrawingPart part, bool printer)
		{
			using (Pen pen = new Pen(color, 0.8f))
			using (Pen fbPen = new Pen(color, 0.2f))
			using (Brush b = GetEnvelopeBrush(printer))
            {
                if (part is DigitalLineDrawingPart)
					((DigitalLineDrawingPart)part).DrawOn(g, pen, fbPen, ShowMarkerDescription);
				else if (part is DigitalEnvelopeDrawingPart)
					((DigitalEnvelopeDrawingPart)part).DrawOn(g, fbPen, b, ShowMarkerDescription);
                else if (part is BusDrawingPart)
                {
                    BusDrawingPart busPart = (BusDrawingPart)part;

                    // Bus text colour is chosen to contrast with white.
                    Color textColor = TransASPlotBase.MakeContrast(this, Color.White);
                    using (Brush brush = new SolidBrush(textColor))
                        busPart.DrawOn(g, fbPen, brush);
                }

                else
					throw new NotImplementedException("This drawing part type is not supported yet");
			}
		}

		/// <summary>
		/// A base hit wins; otherwise digital parts are tested: two-point lines by distance, longer
		/// lines by containment, envelopes by a polygon inflated by 2. Distances up to 1 count as
		/// 1, and below 1.75 is a hit.
		/// </summary>
		protected override PointTestResult? CheckPoint(float x, float y)
		{
			PointTestResult? baseResult = base.CheckPoint(x, y);
			if (baseResult != null) return baseResult;
            
			PointF p = new PointF(x, y);
			double distance = double.MaxValue;

            // Only a nearer two-point line updates currentBlockNr; containment hits set distance 1
            // without changing it.
            currentBlockNr = -1;
			if (DigitalDrawingParts != null)
			{
				foreach (AbstractDigitalCurveDrawingPart part in DigitalDrawingParts)
				{
                    var partInfo = part.Tag as CurveDrawingPartInfo;
					if (part is DigitalLineDrawingPart) // weiße Linie
					{
						DigitalLineDrawingPart digPart = (DigitalLineDrawingPart)part;
						if (digPart.DrawingPoints.Length == 2)
						{
							double d = AuxMath.DistancePointToLine(digPart.DrawingPoints[0], digPart.DrawingPoints[1], p);
							if (distance > d)
                            {
                                if (partInfo != null) currentBlockNr = partInfo.BlockNr;
								distance = d;
                            }
						}
						else if (digPart.DrawingPoints.Length != 0)
						{
							bool containsPoint = DigitalDataUtils.LineContainsPoint(digPart.DrawingPoints, p);
							if (containsPoint)
								distance = 1;
						}
					}
					else if (part is DigitalEnvelopeDrawingPart) // Flaechen
					{
						DigitalEnvelopeDrawingPart digPart = (DigitalEnvelopeDrawingPart)part;
						// Inflating by 2 makes thin envelope areas easier to hit.
						PointF[] drawingPoints = Solrilor.Utils.ClipperHelper.InflatePolygon(digPart.DrawingPoints, 2d);

						bool containsPoint = AuxMath.PointInPolygon(p, drawingPoints);
						if (containsPoint)
							distance = 1;
					}
				}
			}


			// Contained points and very near lines share the same result distance of 1.
			if (distance <= 1)
				distance = 1;
			if (distance < 1.75)
				return new PointTestResult(this, distance, 1);

			return null;
		}
    }
}
