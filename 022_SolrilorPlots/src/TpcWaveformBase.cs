using System;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;
using Solrilor.MeasurementMetaData;
using Solrilor.TransPC.ColorSystem;
using Solrilor.Utils;

namespace Solrilor.Plots
{
    /// <summary>
    /// A curve of a plot whose data comes from a <see cref="WaveformDataSource"/>. It sits on one
    /// Y axis (ruler) of one band of a <see cref="TransASPlotBase"/>, carries the scaling formula
    /// of its axis, its point marks, and the labels and measure arrows attached to it.
    /// </summary>
    public abstract class TpcWaveformBase : AbstractTimeCurve
    {
        public enum SampleDirection { Nearest, Left, Right }

        /// <summary>
        /// Blocks of a dual (ECR) recording: block 0 is the dual block.
        /// </summary>
        public enum SamplePointType { All, OnlyDual, WithoutDual }

        public enum BlockFinderType { Closest, ToTheLeft, ToTheRight }

        /// <summary>
        /// The host's elements; the display sets them when it is created.
        /// </summary>
        public static IExternDisplayElements ExternDisplayElements { get; set; }

        private WaveformDataSource _dataSource;
        private TransASPlotBase _plot;
        private List<string> _formulas = new List<string>();
        private int _activeFormulaIdx = -1;
        private readonly List<PointDescription> _pointDescriptions = new List<PointDescription>();
        private readonly string _uniqueWaveformID = Guid.NewGuid().ToString();
        private int _trackCursorCount;

        protected readonly object markObject = new object();
        protected readonly object LockObject = new object();
        protected int currentBlockNr = -1;

        protected TpcWaveformBase()
        {
            CanDragDrop = true;
            ShowColorBox = true;
            ShiftIndex = -1;
            YRuler = 0;
        }

        #region Events

        /// <summary>
        /// The data of the source changed (new data, another source).
        /// </summary>
        public event EventHandler DataChanged;

        public event EventHandler ColorChangedEvent;

        protected void RaiseDataChanged()
        {
            if (DataChanged != null)
                DataChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Data source

        public WaveformDataSource DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource == value)
                    return;
                if (_dataSource != null)
                {
                    _dataSource.DataChanged -= DataSource_OnDataChanged;
                    _dataSource.SourceChanged -= DataSource_OnSourceChanged;
                    _dataSource.RequestedDataAvailable -= DataSource_OnRequestedDataAvailable;
                    _dataSource.MemoryCleared -= DataSource_OnMemoryCleared;
                }
                _dataSource = value;
                if (_dataSource != null)
                {
                    _dataSource.DataChanged += DataSource_OnDataChanged;
                    _dataSource.SourceChanged += DataSource_OnSourceChanged;
                    _dataSource.RequestedDataAvailable += DataSource_OnRequestedDataAvailable;
                    _dataSource.MemoryCleared += DataSource_OnMemoryCleared;
                }
                OnDataSourceChanged();
                InvalidateTraceData();
                RaiseDataChanged();
                NeedsRedraw();
            }
        }

        /// <summary>
        /// The last source of the chain (the one that calculates what is shown).
        /// </summary>
        public WaveformDataSource LastLinkedDataSource
        {
            get { return _dataSource == null ? null : _dataSource.LastLinkedDataSource; }
        }

        protected virtual void OnDataSourceChanged()
        {
        }

        protected virtual void DataSource_OnDataChanged(object sender, EventArgs e)
        {
            RaiseDataChanged();
            NeedsRedraw();
        }

        protected virtual void DataSource_OnSourceChanged(object sender, EventArgs e)
        {
            RaiseDataChanged();
            NeedsRedraw();
        }

        protected virtual void DataSource_OnRequestedDataAvailable(object sender, EventArgs e)
        {
        }

        protected virtual void DataSource_OnMemoryCleared(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Drops the prepared data, so it is requested anew for the current view.
        /// </summary>
        public virtual void InvalidateTraceData()
        {
            DrawingParts = null;
            NeedsRedraw();
        }

        public bool Disposed { get; private set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DataSource = null;
            Disposed = true;
            base.Dispose(disposing);
        }

        #endregion

        #region Place in the plot

        public TransASPlotBase Plot
        {
            get { return _plot; }
        }

        public virtual void SetPlot(TransASPlotBase plot)
        {
            _plot = plot;
        }

        public virtual void SetXAxis(TransAsAxisBase axis)
        {
        }

        /// <summary>
        /// The band holding the waveform, null while it is in none.
        /// </summary>
        public HorizontalBand Band
        {
            get { return Container as HorizontalBand; }
        }

        /// <summary>
        /// Index of the band in the plot, -1 outside a plot.
        /// </summary>
        public int YBand
        {
            get { return Band == null || _plot == null ? -1 : _plot.GetYBandIndex(Band); }
        }

        /// <summary>
        /// Index of the Y axis (ruler) in its band: 0..11 left, 12..23 right.
        /// </summary>
        public int YRuler { get; set; }

        public bool CanDragDrop { get; set; }

        public bool ShowColorBox { get; set; }

        /// <summary>
        /// Identifies this waveform in the requests it sends to its source.
        /// </summary>
        public string UniqueWaveformID
        {
            get { return _uniqueWaveformID; }
        }

        /// <summary>
        /// Name of the reference (experiment element) the waveform was taken from, if any.
        /// </summary>
        public string Reference { get; set; }

        /// <summary>
        /// Index of the waveform within its reference, kept with the description.
        /// </summary>
        public int ReferenceIndex { get; set; } = -1;

        public string ReferenceID
        {
            get { return LastLinkedDataSource == null ? null : LastLinkedDataSource.UniqueDataSourceID; }
        }

        public bool AutoEnvelope { get; set; }

        public bool AllBlocksDrawn { get; set; }

        public int NrVisibleBlocks { get; set; }

        public double ShiftOffset { get; set; }

        public int ShiftIndex { get; set; }

        public virtual bool ActivateAutoscroll
        {
            get { return false; }
        }

        public int CurrentPointedBlockNr
        {
            get { return currentBlockNr; }
        }

        public override Color Color
        {
            get { return base.Color; }
            set
            {
                if (base.Color == value)
                    return;
                base.Color = value;
                if (ColorChangedEvent != null)
                    ColorChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Takes the colour the colour system chose for the input.
        /// </summary>
        public virtual void SetColor(object sender, ColorInputEventArgs e)
        {
            Color = e.Color;
        }

        public Color MakeContrast(Color color)
        {
            return TransASPlotBase.MakeContrast(this, color);
        }

        public override string GetToolTipText()
        {
            return LegendText;
        }

        #endregion

        #region Formula

        public List<string> Formulas
        {
            get { return _formulas; }
        }

        public int ActiveFormulaIdx
        {
            get { return _activeFormulaIdx; }
        }

        public string Formula
        {
            get { return _activeFormulaIdx >= 0 && _activeFormulaIdx < _formulas.Count ? _formulas[_activeFormulaIdx] : null; }
        }

        /// <summary>
        /// The formula as the host's parser prepared it.
        /// </summary>
        public object ParsedFormula { get; private set; }

        public string FormulaName { get; private set; }

        public string FormulaUnit { get; private set; }

        /// <summary>
        /// Scales the waveform with the one formula given (null or empty: no scaling). The two
        /// log formulas are applied by the waveform itself, all others go to the host's parser.
        /// </summary>
        public void SetSingleFormula(string formula)
        {
            _formulas = new List<string>();
            _activeFormulaIdx = -1;
            ParsedFormula = null;
            FormulaName = null;
            FormulaUnit = null;
            if (!string.IsNullOrEmpty(formula))
            {
                _formulas.Add(formula);
                _activeFormulaIdx = 0;
                if (formula != "10log10" && formula != "10log10Neg" && ExternDisplayElements != null)
                {
                    string name, unit;
                    ParsedFormula = ExternDisplayElements.GetParserObjectFromFormula(formula, out name, out unit);
                    FormulaName = name;
                    FormulaUnit = unit;
                }
            }
            InvalidateTraceData();
        }

        #endregion

        #region Values

        public virtual double[] GetYFromX(double x)
        {
            return GetYFromX(x, -1);
        }

        public virtual double[] GetYFromX(double x, int blockNr)
        {
            return new double[0];
        }

        /// <summary>
        /// Screen Y of the values at x; with clipIfNotVisible values outside the plot area are
        /// dropped.
        /// </summary>
        public virtual float[] GetScreenYFromX(double x, bool clipIfNotVisible)
        {
            return GetScreenYFromX(x, -1, clipIfNotVisible);
        }

        public virtual float[] GetScreenYFromX(double x, int blockNr, bool clipIfNotVisible)
        {
            List<float> result = new List<float>();
            if (yAxis == null)
                return result.ToArray();
            double[] ys = GetYFromX(x, blockNr);
            if (ys == null)
                return result.ToArray();
            RectangleF bounds = InnerBounds;
            foreach (double y in ys)
            {
                float screen = (float)yAxis.ToScreen(y + ShiftOffset);
                if (clipIfNotVisible && !(bounds.Top <= screen && screen <= bounds.Bottom))
                    continue;
                result.Add(screen);
            }
            return result.ToArray();
        }

        public virtual void GetBlockIndexes(out int blockStart, out int blockEnd)
        {
            blockStart = 0;
            blockEnd = _dataSource == null ? -1 : _dataSource.NrOfBlocks - 1;
        }

        public virtual bool ShouldShowBlock(int blockNr)
        {
            return true;
        }

        public virtual void GetLastVisibleTrigger(out double trigger)
        {
            GetLastTrigger(out trigger);
        }

        /// <summary>
        /// Blocks of the source that hold a sample at x (on the current time axis).
        /// </summary>
        public int[] GetBlockNumbers(double x)
        {
            List<int> blocks = new List<int>();
            TransAsAxis axis = _plot == null ? null : _plot.GetXAxis() as TransAsAxis;
            if (_dataSource == null || !_dataSource.IsValid || axis == null)
                return blocks.ToArray();
            int first, last;
            GetBlockIndexes(out first, out last);
            for (int b = Math.Max(0, first); b <= last && b < _dataSource.NrOfBlocks; b++)
            {
                TimeMetaData tmd = _dataSource.TryGetTimeMetaData(b);
                if (tmd == null || !ShouldShowBlock(b))
                    continue;
                double t0, dt;
                axis.GetXAxisScaling(tmd, out t0, out dt);
                if (t0 <= x && x <= t0 + (tmd.BlockLength - 1) * dt)
                    blocks.Add(b);
            }
            return blocks.ToArray();
        }

        /// <summary>
        /// Index of the block whose trigger lies closest to the given time (seconds, relative to
        /// dateTime when one is given), or the closest one left or right of it; -1 if none.
        /// </summary>
        public int FindBlock(double relativeTime, DateTime? dateTime, BlockFinderType type)
        {
            if (_dataSource == null || !_dataSource.IsValid)
                return -1;
            int found = -1;
            double bestDistance = double.MaxValue;
            for (int b = 0; b < _dataSource.NrOfBlocks; b++)
            {
                TimeMetaData tmd = _dataSource.TryGetTimeMetaData(b);
                if (tmd == null)
                    continue;
                double t = tmd.TriggerTimeSeconds;
                if (dateTime.HasValue)
                    t = (tmd.StartTime - dateTime.Value).TotalSeconds + tmd.TriggerTimeSeconds;
                double distance = t - relativeTime;
                if (type == BlockFinderType.ToTheRight && !(distance > 0))
                    continue;
                if (type == BlockFinderType.ToTheLeft && !(distance < 0))
                    continue;
                if (Math.Abs(distance) < bestDistance)
                {
                    bestDistance = Math.Abs(distance);
                    found = b;
                }
            }
            return found;
        }

        /// <summary>
        /// Lines and envelopes among the prepared drawing parts (used to draw the legend sample).
        /// </summary>
        protected virtual void GetHasLinesOrEnvelopes(out bool hasLines, out bool hasEnvelopes)
        {
            hasLines = false;
            hasEnvelopes = false;
            if (DrawingParts == null)
                return;
            foreach (CurveDrawingPart part in DrawingParts)
            {
                if (part.Type == CurveDrawingPart.ItemType.LineStretch)
                    hasLines = true;
                else
                    hasEnvelopes = true;
            }
        }

        #endregion

        #region Point marks

        public List<PointDescription> PointDescriptions
        {
            get { return _pointDescriptions; }
        }

        public void AddPointDescription(PointDescription description)
        {
            lock (markObject)
                _pointDescriptions.Add(description);
            NeedsRedraw();
        }

        /// <summary>
        /// Removes the marks a scalar function (name) set between the two cursors.
        /// </summary>
        public void RemovePointDescription(string name, int cursor1, int cursor2)
        {
            lock (markObject)
            {
                _pointDescriptions.RemoveAll(d => d.ScalarDesc != null && d.ScalarDesc.Name == name
                    && d.ScalarDesc.Cursors != null && d.ScalarDesc.Cursors.Length == 2
                    && d.ScalarDesc.Cursors[0] == cursor1 && d.ScalarDesc.Cursors[1] == cursor2);
            }
            NeedsRedraw();
        }

        public void ClearPointDescriptions()
        {
            lock (markObject)
                _pointDescriptions.Clear();
            NeedsRedraw();
        }

        #endregion

        #region Labels and measure arrows

        /// <summary>
        /// A name for a new track cursor of this waveform.
        /// </summary>
        protected string GetTrackCursorName()
        {
            _trackCursorCount++;
            return "T" + _trackCursorCount;
        }

        /// <summary>
        /// A cursor that follows this waveform in the given block, used by labels and arrows.
        /// </summary>
        protected virtual TrackCursor CreateTrackCursor(double timePos, int blockNr)
        {
            return new TrackCursor(new Solrilor.Graph.DataDependency.ValueHolder<double>(timePos), Color, GetTrackCursorName(), _plot, this, blockNr);
        }

        /// <summary>
        /// Puts a label on the waveform at the given time (or at the fraction of the visible time
        /// range when timeFraction is a number), its box offset by (xRelative, yRelative).
        /// </summary>
        public PlotLabel AddPlotLabel(string text, double timeFraction, double position, DateTime? absoluteTime,
            double xRelative, double yRelative, NumberFormattingMode numberFormat, int numberOfDigits, bool showUnit, int blockNr)
        {
            HorizontalBand band = Band;
            if (band == null || _plot == null)
                return null;
            if (!double.IsNaN(timeFraction) && xAxis != null)
                position = xAxis.FromScreen(xAxis.ScreenRange.First + timeFraction * (xAxis.ScreenRange.Last - xAxis.ScreenRange.First));
            TrackCursor cursor = CreateTrackCursor(position, blockNr);
            PlotLabel label = new PlotLabel(_plot, text, xRelative, yRelative, cursor);
            label.NumberFormat = numberFormat;
            label.NumberOfDigits = numberOfDigits;
            label.ShowUnit = showUnit;
            band.Add(cursor);
            band.Add(label);
            return label;
        }

        public List<PlotLabel> GetPlotLabels()
        {
            List<PlotLabel> labels = new List<PlotLabel>();
            if (Band != null)
                foreach (DrawingElement element in Band.Elements)
                {
                    PlotLabel label = element as PlotLabel;
                    if (label != null && label.AttachedWaveform == this)
                        labels.Add(label);
                }
            return labels;
        }

        public List<ArrowMeasureIndicator> GetMeasureIndicators()
        {
            List<ArrowMeasureIndicator> arrows = new List<ArrowMeasureIndicator>();
            if (Band != null)
                foreach (DrawingElement element in Band.Elements)
                {
                    ArrowMeasureIndicator arrow = element as ArrowMeasureIndicator;
                    if (arrow != null && arrow.Cursor1 != null && arrow.Cursor1.AttachedWaveform == this)
                        arrows.Add(arrow);
                }
            return arrows;
        }

        /// <summary>
        /// Adds a measure arrow between two new track cursors of this waveform as described.
        /// </summary>
        public ArrowMeasureIndicator AddMeasureIndicator(ArrowMeasureIndicatorDescription description)
        {
            HorizontalBand band = Band;
            if (band == null || _plot == null)
                return null;
            TrackCursor cursor1 = CreateTrackCursor(description.CrsPos1, description.BlockNr);
            TrackCursor cursor2 = CreateTrackCursor(description.CrsPos2, description.BlockNr);
            ArrowMeasureIndicator arrow = new ArrowMeasureIndicator(cursor1, cursor2, description.Type, _plot);
            arrow.SetDescription(description);
            band.Add(cursor1);
            band.Add(cursor2);
            band.Add(arrow);
            return arrow;
        }

        #endregion

        #region Description

        /// <summary>
        /// Display settings of the waveform; subclasses add where the data comes from.
        /// </summary>
        public virtual WaveformDescription GetDescription()
        {
            WaveformDescription description = new WaveformDescription(YBand, YRuler);
            description.Color = Color;
            description.Visible = Visible;
            description.LineWidth = LineWidth;
            description.Formulas = new List<string>(_formulas);
            description.ActiveFormulaIdx = _activeFormulaIdx;
            description.FormulaName = FormulaName;
            description.ReferenceName = Reference;
            description.ReferenceIndex = ReferenceIndex;
            foreach (PlotLabel label in GetPlotLabels())
            {
                PlotLabelDescription labelDescription = label.GetDescription();
                if (labelDescription != null)
                    description.PlotLabels.Add(labelDescription);
            }
            foreach (ArrowMeasureIndicator arrow in GetMeasureIndicators())
                description.ArrowMeasureIndicators.Add(arrow.GetDescription());
            return description;
        }

        /// <summary>
        /// Takes over the display settings of a description. Labels and arrows are added when
        /// the waveform is in a band.
        /// </summary>
        public virtual void SetProperties(WaveformDescription desc)
        {
            if (desc.Color != null)
                Color = desc.Color;
            Visible = desc.Visible;
            if (desc.LineWidth > 0)
                LineWidth = desc.LineWidth;
            Reference = desc.ReferenceName;
            ReferenceIndex = desc.ReferenceIndex;
            YRuler = desc.XPos;
            SetSingleFormula(desc.ActiveFormulaIdx >= 0 && desc.Formulas != null && desc.ActiveFormulaIdx < desc.Formulas.Count
                ? desc.Formulas[desc.ActiveFormulaIdx] : null);
            if (Band != null)
            {
                foreach (PlotLabelDescription label in desc.PlotLabels)
                    AddPlotLabel(label.Text, label.TimeFractionCursor, label.CursorLayout != null && label.CursorLayout.CursorPos.HasValue ? label.CursorLayout.CursorPos.Value : 0,
                        label.AbsoluteTimeCursor, label.xRelativeToCursor, label.yRelativeToCursor, label.NumberFormat, label.NumberOfDigits, label.ShowUnit, label.BlockNr);
                foreach (ArrowMeasureIndicatorDescription arrow in desc.ArrowMeasureIndicators)
                    AddMeasureIndicator(arrow);
            }
        }

        /// <summary>
        /// Points the waveform at another file; false when it does not read sourceFile.
        /// </summary>
        public virtual bool GloballyReplaceFile(string sourceFile, string destFile)
        {
            return false;
        }

        /// <summary>
        /// Points the waveform at the data of a reference; false when it cannot use it.
        /// </summary>
        public virtual bool ReplaceReference(ReferenceObject reference)
        {
            return false;
        }

        public override string ToString()
        {
            return LegendText;
        }

        #endregion
    }
}
