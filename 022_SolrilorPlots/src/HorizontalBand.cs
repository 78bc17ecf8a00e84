using System;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.DataSources;
using Solrilor.Graph;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;
using Solrilor.Graph.Mappings;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Scales;
using Solrilor.MeasurementMetaData;
using Solrilor.TransPC.ColorSystem;
using Solrilor.Utils;
using Solrilor.Utils.Command;
using ContentAlignment = System.Drawing.ContentAlignment;

namespace Solrilor.Plots
{
    /// <summary>
    /// One horizontal band of a plot: a row of cells with up to 12 Y axes (rulers) on the left,
    /// the plot area, and up to 12 rulers on the right. Ruler i (0..11) is the i-th ruler left of
    /// the plot area counted from it, ruler 12 + k the k-th right of it. The plot area holds the
    /// grid, the trigger lines, the legend, the waveforms, the horizontal cursors and the texts
    /// and labels of the band; each ruler its axis, the colour boxes of its waveforms and a full
    /// scale button.
    /// </summary>
    public class HorizontalBand : Layout
    {
        public const int NumRulers = TransASPlotBase.NumRulers;
        private const int MainColumn = 12;

        private readonly TransASPlotBase _plot;
        private readonly TransAsAxisBase _xAxis;
        private readonly CommandStack _commandStack;
        private readonly TransAsAxis[] _yAxes = new TransAsAxis[NumRulers];
        private readonly TraceColorBoxes[] _traceColors = new TraceColorBoxes[NumRulers];
        private readonly Button[] _btFullScaleY = new Button[NumRulers];
        private readonly TransASGrid _grid;
        private readonly TriggerGrid _triggerGrid;
        private readonly TransASLegend _legend;
        private readonly HorizontalCursor _crsAHorizontal;
        private readonly HorizontalCursor _crsBHorizontal;
        private readonly HorizontalCursor[] _crsCHorizontal = new HorizontalCursor[TransASPlotBase.maxAddCrs];

        private int _nrOfRulersLeft;
        private int _nrOfRulersRight;
        private int _numAddHCrs;
        private bool _showHorizontalCursors;
        private bool _showRecLogEntries = true;
        private GridType _gridType = GridType.Major;
        private Color _gridColor = Color.Gray;
        private bool _whiteBackground;

        public HorizontalBand(TransAsAxisBase xAxis, TriggerStrip triggerStrip, CommandStack commandStack, TransASPlotBase plot)
            : base(1, NumRulers + 1)
        {
            _plot = plot;
            _xAxis = xAxis;
            _commandStack = commandStack;

            for (int i = 0; i < NumRulers; i++)
            {
                int ruler = i;
                bool left = i < 12;
                var holder = new ValueHolder<Interval<double>>(new Interval<double>(-1.0, 1.0));
                var scaling = new YScaling(new LinearMapping(0.0, 1.0, 0.0, 1.0), holder);
                // The scaling takes its screen range from the plot area it is laid out in.
                scaling.DockStyle = DockStyle.Fill;
                Add(scaling, 0, MainColumn);
                CartesianAxis.ScaleSide side = left ? CartesianAxis.ScaleSide.Left : CartesianAxis.ScaleSide.Right;
                TransAsAxis axis = plot is TransASFFTPlot
                    ? new TransASFFTYAxis(side, scaling, commandStack, this, plot)
                    : new TransAsAxis(side, scaling, commandStack, this, plot);
                axis.AxisIndex = i;
                axis.DockStyle = DockStyle.Fill;
                _yAxes[i] = axis;
                Add(axis, 0, RulerColumn(i));

                var colors = new TraceColorBoxes(plot);
                colors.Alignment = left ? ContentAlignment.TopRight : ContentAlignment.TopLeft;
                colors.DockStyle = DockStyle.Fill;
                _traceColors[i] = colors;
                Add(colors, 0, RulerColumn(i));

                var button = new Button();
                button.Image = ResUIPlot.FullScaleY1;
                button.ToolTipText = ResUIPlot.FullScaleY;
                button.Alignment = left ? ContentAlignment.BottomLeft : ContentAlignment.BottomRight;
                button.MarginBottom = 0.5f;
                button.ButtonClicked += delegate(object sender, EventArgs e) { FullScaleY(ruler); };
                _btFullScaleY[i] = button;
                Add(button, 0, RulerColumn(i));
            }

            _grid = new TransASGrid(xAxis, _yAxes[0], _yAxes);
            _grid.DockStyle = DockStyle.Fill;
            _grid.FillBackground = true;
            Add(_grid, 0, MainColumn);

            _triggerGrid = new TriggerGrid(plot);
            _triggerGrid.TriggerStrip = triggerStrip;
            _triggerGrid.DockStyle = DockStyle.Fill;
            Add(_triggerGrid, 0, MainColumn);

            _legend = new TransASLegend(commandStack, this);
            Add(_legend, 0, MainColumn);

            CartesianAxisScaling yScale = _yAxes[0].AxisScaling;
            _crsAHorizontal = new HorizontalCursor(new ValueHolder<double>(-0.5), yScale, Color.Blue, "A", commandStack, plot, this);
            _crsBHorizontal = new HorizontalCursor(new ValueHolder<double>(0.5), yScale, Color.Red, "B", commandStack, plot, this);
            Add(_crsAHorizontal, 0, MainColumn);
            Add(_crsBHorizontal, 0, MainColumn);
            for (int i = 0; i < _crsCHorizontal.Length; i++)
            {
                // Additional horizontal cursors are named like the vertical ones, C onward.
                _crsCHorizontal[i] = new HorizontalCursor(new ValueHolder<double>(0.0), yScale, Color.White, ((char)('C' + i)).ToString(), commandStack, plot, this);
                Add(_crsCHorizontal[i], 0, MainColumn);
            }

            plot.rulerWidthLeft.ChangedEvent += RulerWidth_ChangedEvent;
            plot.rulerWidthRight.ChangedEvent += RulerWidth_ChangedEvent;

            SetNumRulersLeft(1);
            SetNumRulersRight(0);
            ShowHorizontalCursors = false;
            SetDefaultColorValues(true);
        }

        /// <summary>
        /// Column of ruler i: left rulers count leftward from the plot area, right ones rightward.
        /// </summary>
        private static int RulerColumn(int ruler)
        {
            return ruler < 12 ? MainColumn - 1 - ruler : ruler + 1;
        }

        private void RulerWidth_ChangedEvent(object sender, HolderEventArgs<float> e)
        {
            InvalidateLayout();
            NeedsRedraw();
        }

        /// <summary>
        /// The visible left rulers share the left ruler width, the visible right rulers the right
        /// one; hidden rulers get no width.
        /// </summary>
        protected override void RecalculateLayout(DrawingContext c)
        {
            float widthLeft = RulerWidthLeft.Value;
            float widthRight = _nrOfRulersRight > 0 ? RulerWidthRight.Value : 0f;
            float width = BorderBounds.Width;
            float x = 0;
            for (int column = 0; column < XPosLay.Length; column++)
            {
                if (column < MainColumn)
                {
                    int ruler = MainColumn - 1 - column;
                    if (ruler < _nrOfRulersLeft)
                        x += widthLeft / _nrOfRulersLeft;
                }
                else if (column == MainColumn)
                {
                    x = Math.Max(widthLeft, width - widthRight);
                }
                else
                {
                    int k = column - MainColumn - 1;
                    if (k < _nrOfRulersRight)
                        x += widthRight / _nrOfRulersRight;
                }
                XPosLay[column] = x;
            }
            base.RecalculateLayout(c);
        }

        #region Axes and rulers

        public TransAsAxis[] YAxes
        {
            get { return _yAxes; }
        }

        public List<TransAsAxis> LeftYAxes
        {
            get { return new List<TransAsAxis>(Array.FindAll(_yAxes, a => a.AxisIndex < 12 && a.AxisIndex < _nrOfRulersLeft)); }
        }

        public List<TransAsAxis> RightYAxes
        {
            get { return new List<TransAsAxis>(Array.FindAll(_yAxes, a => a.AxisIndex >= 12 && a.AxisIndex - 12 < _nrOfRulersRight)); }
        }

        public TraceColorBoxes[] TraceColors
        {
            get { return _traceColors; }
        }

        public Button[] BtFullScaleY
        {
            get { return _btFullScaleY; }
        }

        public ValueHolder<float> RulerWidthLeft
        {
            get { return _plot.rulerWidthLeft; }
        }

        public ValueHolder<float> RulerWidthRight
        {
            get { return _plot.rulerWidthRight; }
        }

        public int NrOfRulersLeft
        {
            get { return _nrOfRulersLeft; }
        }

        public int NrOfRulersRight
        {
            get { return _nrOfRulersRight; }
        }

        public void SetNumRulersLeft(int numRulers)
        {
            _nrOfRulersLeft = numRulers;
            UpdateRulerVisibility();
        }

        public void SetNumRulersRight(int numRulers)
        {
            _nrOfRulersRight = numRulers;
            UpdateRulerVisibility();
        }

        private void UpdateRulerVisibility()
        {
            for (int i = 0; i < NumRulers; i++)
            {
                bool visible = i < 12 ? i < _nrOfRulersLeft : i - 12 < _nrOfRulersRight;
                _yAxes[i].Visible = visible;
                _traceColors[i].Visible = visible;
                _btFullScaleY[i].Visible = visible;
            }
            InvalidateLayout();
            NeedsRedraw();
        }

        /// <summary>
        /// Number of rulers shown.
        /// </summary>
        public int GetVisibleYAxes()
        {
            return _nrOfRulersLeft + _nrOfRulersRight;
        }

        /// <summary>
        /// The axis of the band that uses the scaling, null if none does.
        /// </summary>
        public TransAsAxis FindYScaling(CartesianAxisScaling yScaling)
        {
            return Array.Find(_yAxes, a => a.AxisScaling == yScaling);
        }

        /// <summary>
        /// Collects the commands of locked axes that are scaled together (one undo step).
        /// </summary>
        public MultiLockAxesCommand AxisLockedCommand { get; set; }

        /// <summary>
        /// The ruler under a point: its index on a ruler, 0 in the plot area, -1 outside the band.
        /// </summary>
        public int PointInRuler(PointF p)
        {
            RectangleF bounds = InnerBounds;
            if (p.Y < bounds.Top || p.Y > bounds.Bottom)
                return -1;
            for (int i = 0; i < NumRulers; i++)
            {
                if (_yAxes[i].Visible && GetCellBounds(0, RulerColumn(i)).Contains(p))
                    return i;
            }
            return bounds.Contains(p) ? 0 : -1;
        }

        public void scaleY(int ruler, double min, double max)
        {
            _commandStack.BreakMerging();
            _commandStack.ExecuteCommand(new ScaleCommand(_yAxes[ruler].AxisScaling, min, max));
            _commandStack.BreakMerging();
        }

        /// <summary>
        /// Scales the axis of the ruler to the Y range of its visible waveforms, with 5 % margin.
        /// </summary>
        public void FullScaleY(int ruler)
        {
            double min = double.PositiveInfinity, max = double.NegativeInfinity;
            foreach (TpcWaveformBase wfm in GetWaveforms(ruler))
            {
                if (!wfm.Visible)
                    continue;
                double wMin, wMax;
                wfm.GetYRange(out wMin, out wMax);
                if (AuxMath.IsFinite(wMin) && wMin < min)
                    min = wMin;
                if (AuxMath.IsFinite(wMax) && wMax > max)
                    max = wMax;
            }
            if (!(max >= min))
                return;
            if (max == min)
            {
                min -= 1;
                max += 1;
            }
            double margin = (max - min) * 0.05;
            scaleY(ruler, min - margin, max + margin);
        }

        public void FullScaleYAll()
        {
            for (int i = 0; i < NumRulers; i++)
            {
                if (_yAxes[i].Visible)
                    FullScaleY(i);
            }
        }

        public ValueHolder<Interval<double>> YAxisDomainValueHolderx
        {
            get { return _yAxes[0].AxisScaling.DomainValueHolder; }
        }

        #endregion

        #region Waveforms and elements

        /// <summary>
        /// Elements added without a cell go to the plot area.
        /// </summary>
        public override void Add(DrawingElement element)
        {
            Add(element, 0, MainColumn);
        }

        public void AddCurve(TpcWaveformBase curve, int ruler, int containerIndex)
        {
            AddCurves(new List<TpcWaveformBase> { curve }, ruler, containerIndex);
        }

        /// <summary>
        /// Puts the curves on the Y axis of the ruler; containerIndex places them in the element
        /// order of the band (-1: at the end).
        /// </summary>
        public void AddCurves(List<TpcWaveformBase> curves, int ruler, int containerIndex)
        {
            foreach (TpcWaveformBase curve in curves)
            {
                if (curve.Color.A == 0)
                    curve.Color = NextTraceColor();
                curve.YRuler = ruler;
                curve.XAxis = _plot.xScaling;
                curve.YAxis = _yAxes[ruler].AxisScaling;
                curve.SetPlot(_plot);
                curve.SetXAxis(_xAxis);
                if (containerIndex < 0)
                    Add(curve, 0, MainColumn);
                else
                    Add(curve, 0, MainColumn, containerIndex++);
                _traceColors[ruler].Entries.Add(curve);
                curve.InvalidateTraceData();
            }
            NeedsRedraw();
        }

        /// <summary>
        /// The colour of the next waveform without one: the host's trace colours in turn (kept as
        /// RGB without alpha, so they are made opaque), else the trace colour list of the colour
        /// system.
        /// </summary>
        private Color NextTraceColor()
        {
            int index = _plot.GetWaveforms().Count;
            IExternDisplayElements ext = _plot.WfmDisplay == null ? null : _plot.WfmDisplay.ExternDisplayElements;
            if (ext != null && ext.TraceColors != null && ext.TraceColors.Length > 0)
                return Color.FromArgb(255, Color.FromArgb(ext.TraceColors[index % ext.TraceColors.Length]));
            List<Color> colors = ColorPickerEngine.Instance.TraceColorList;
            return colors[index % colors.Count];
        }

        public void AddDrawingElement(CartesianDrawingElement element, int yAxisIndex)
        {
            element.YAxis = _yAxes[yAxisIndex].AxisScaling;
            Add(element, 0, MainColumn);
        }

        public void AddDrawingElementToMain(DrawingElement element)
        {
            Add(element, 0, MainColumn);
        }

        public bool Contains(DrawingElement element)
        {
            return Elements.Contains(element);
        }

        public List<TpcWaveformBase> GetWaveforms()
        {
            return GetWaveforms(false);
        }

        public List<TpcWaveformBase> GetWaveforms(bool onlyVisible)
        {
            List<TpcWaveformBase> result = new List<TpcWaveformBase>();
            foreach (DrawingElement element in Elements)
            {
                TpcWaveformBase wfm = element as TpcWaveformBase;
                if (wfm != null && (!onlyVisible || wfm.Visible))
                    result.Add(wfm);
            }
            return result;
        }

        public List<TpcWaveformBase> GetWaveforms(int ruler)
        {
            return GetWaveforms().FindAll(w => w.YRuler == ruler);
        }

        public List<TpcWaveformBase> GetWaveforms(CartesianAxisScaling yScaling)
        {
            return GetWaveforms().FindAll(w => w.YAxis == yScaling);
        }

        /// <summary>
        /// The waveforms of an axis in the order of the band, which is the order of their lanes.
        /// </summary>
        public List<TpcWaveformBase> GetWaveformsSorted(CartesianAxisScaling yScaling)
        {
            return GetWaveforms(yScaling);
        }

        public List<CartesianDrawingElement> GetCartesianDrawingElements()
        {
            List<CartesianDrawingElement> result = new List<CartesianDrawingElement>();
            foreach (DrawingElement element in Elements)
            {
                CartesianDrawingElement cartesian = element as CartesianDrawingElement;
                if (cartesian != null)
                    result.Add(cartesian);
            }
            return result;
        }

        /// <summary>
        /// Lane of a digital or bus waveform among the digital and bus waveforms of its axis.
        /// </summary>
        public int GetMarkerPlusIndex(TpcWaveformBase waveform)
        {
            int index = 0;
            foreach (TpcWaveformBase wfm in GetWaveforms(waveform.YAxis))
            {
                if (wfm == waveform)
                    return index;
                if (wfm.Visible && (wfm is TpcDigitalWaveform || wfm is TpcBusWaveform))
                    index++;
            }
            return index;
        }

        /// <summary>
        /// First marker lane of a waveform: the markers of the waveforms before it in the band.
        /// </summary>
        public int GetMarkerIndex(TpcWaveformBase waveform)
        {
            return CountMarkersBefore(waveform, GetWaveforms());
        }

        /// <summary>
        /// First marker lane of a waveform on its own axis.
        /// </summary>
        public int GetMarkerIndex2(TpcWaveformBase waveform)
        {
            return CountMarkersBefore(waveform, GetWaveforms(waveform.YAxis));
        }

        private static int CountMarkersBefore(TpcWaveformBase waveform, List<TpcWaveformBase> waveforms)
        {
            int index = 0;
            foreach (TpcWaveformBase wfm in waveforms)
            {
                if (wfm == waveform)
                    break;
                TpcYTWaveformBase yt = wfm as TpcYTWaveformBase;
                if (yt != null && yt.Visible)
                    index += yt.NumberOfMarkers;
            }
            return index;
        }

        /// <summary>
        /// Removes the waveforms of a ruler from the band and disposes them.
        /// </summary>
        public void DisposeAllTracesForRuler(int ruler)
        {
            foreach (TpcWaveformBase wfm in GetWaveforms(ruler))
            {
                Remove(wfm);
                wfm.Dispose();
            }
        }

        public void DisposeAllTraces()
        {
            foreach (TpcWaveformBase wfm in GetWaveforms())
            {
                Remove(wfm);
                wfm.Dispose();
            }
        }

        protected override void ElementRemoved(DrawingElement drawingElement)
        {
            TpcWaveformBase wfm = drawingElement as TpcWaveformBase;
            if (wfm != null)
            {
                foreach (TraceColorBoxes colors in _traceColors)
                    colors.Entries.Remove(wfm);
            }
            base.ElementRemoved(drawingElement);
        }

        /// <summary>
        /// Called when the band leaves the plot: it no longer follows the ruler widths.
        /// </summary>
        public void YouAreRemoved()
        {
            _plot.rulerWidthLeft.ChangedEvent -= RulerWidth_ChangedEvent;
            _plot.rulerWidthRight.ChangedEvent -= RulerWidth_ChangedEvent;
        }

        /// <summary>
        /// The metadata of the block of the source whose trigger lies closest to the given time;
        /// null when the source has none.
        /// </summary>
        public static TimeMetaData FindClosestMetaData(WaveformDataSource dataSource, DateTime time)
        {
            if (dataSource == null || !dataSource.IsValid)
                return null;
            TimeMetaData closest = null;
            double best = double.MaxValue;
            for (int b = 0; b < dataSource.NrOfBlocks; b++)
            {
                TimeMetaData tmd = dataSource.TryGetTimeMetaData(b);
                if (tmd == null)
                    continue;
                double distance = Math.Abs((tmd.StartTime.AddSeconds(tmd.TriggerTimeSeconds) - time).TotalSeconds);
                if (distance < best)
                {
                    best = distance;
                    closest = tmd;
                }
            }
            return closest;
        }

        #endregion

        #region Texts

        /// <summary>
        /// The free texts of the band (labels of waveforms excluded).
        /// </summary>
        public List<PlotText> GetPlotTexts()
        {
            List<PlotText> texts = new List<PlotText>();
            foreach (DrawingElement element in Elements)
            {
                if (element is PlotText && !(element is PlotLabel))
                    texts.Add((PlotText)element);
            }
            return texts;
        }

        public void ClearPlotTexts()
        {
            foreach (PlotText text in GetPlotTexts())
                Remove(text);
        }

        /// <summary>
        /// Puts a new text where the point lies in the plot area.
        /// </summary>
        public void PlaceNewText(PlotTextEnterTextForm.TextPropertyDescription desc, PointF p)
        {
            RectangleF cell = GetCellBounds(0, MainColumn);
            double u = cell.Width > 0 ? (p.X - cell.Left) / cell.Width : 0;
            double v = cell.Height > 0 ? (p.Y - cell.Top) / cell.Height : 0;
            PlotText text = new PlotText(_commandStack, desc.Text, u, v, _plot);
            text.NumberFormat = desc.NumberFormat;
            text.NumberOfDigits = desc.NrOfDigits;
            text.ShowUnit = desc.ShowUnit;
            Add(text, 0, MainColumn);
        }

        #endregion

        #region Appearance

        public TransASLegend Legend
        {
            get { return _legend; }
        }

        public bool ShowLegend
        {
            get { return _legend.Visible; }
            set { _legend.Visible = value; }
        }

        public double LegendUPos
        {
            get { return _legend.UPos; }
            set { _legend.UPos = value; }
        }

        public double LegendVPos
        {
            get { return _legend.VPos; }
            set { _legend.VPos = value; }
        }

        public TriggerGrid TriggerGrid
        {
            get { return _triggerGrid; }
        }

        public bool ShowTriggerLines
        {
            get { return _triggerGrid.Visible; }
            set { _triggerGrid.Visible = value; }
        }

        public bool ShowBlockDescription
        {
            get { return _triggerGrid.ShowBlockDescription; }
            set { _triggerGrid.ShowBlockDescription = value; }
        }

        public bool ShowRecLogEntries
        {
            get { return _showRecLogEntries; }
            set { _showRecLogEntries = value; NeedsRedraw(); }
        }

        /// <summary>
        /// None hides the grid, Major shows the main lines, Minor the main and the sub lines.
        /// </summary>
        public GridType GridType
        {
            get { return _gridType; }
            set
            {
                _gridType = value;
                _grid.ShowGrid = value != GridType.None;
                _grid.GridMaxLevel = value == GridType.Minor ? 1 : 0;
                NeedsRedraw();
            }
        }

        public Color GridColor
        {
            get { return _gridColor; }
            set
            {
                _gridColor = value;
                _grid.GridColors = new Color[] { value, Color.FromArgb(value.A / 2, value) };
                NeedsRedraw();
            }
        }

        public bool WhiteBackground
        {
            get { return _whiteBackground; }
            set
            {
                _whiteBackground = value;
                _grid.BackgroundColor = value ? Color.White : Color.Black;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Background and grid colour as the host's display settings give them (white
        /// background unless the host asks for black).
        /// </summary>
        public void SetDefaultColorValues(bool redraw)
        {
            IExternDisplayElements ext = _plot.WfmDisplay == null ? null : _plot.WfmDisplay.ExternDisplayElements;
            if (ext != null)
            {
                WhiteBackground = ext.ARGBBackColor != Color.Black.ToArgb();
                GridColor = Color.FromArgb(ext.ARGBGridColor);
            }
            else
            {
                WhiteBackground = true;
                GridColor = Color.Gray;
            }
            if (redraw)
                NeedsRedraw();
        }

        #endregion

        #region Horizontal cursors

        public HorizontalCursor CrsAHorizontal
        {
            get { return _crsAHorizontal; }
        }

        public HorizontalCursor CrsBHorizontal
        {
            get { return _crsBHorizontal; }
        }

        public HorizontalCursor[] CrsCHorizontal
        {
            get { return _crsCHorizontal; }
        }

        public bool ShowHorizontalCursors
        {
            get { return _showHorizontalCursors; }
            set
            {
                _showHorizontalCursors = value;
                _crsAHorizontal.Visible = value;
                _crsBHorizontal.Visible = value;
                for (int i = 0; i < _crsCHorizontal.Length; i++)
                    _crsCHorizontal[i].Visible = value && i < _numAddHCrs;
                NeedsRedraw();
            }
        }

        /// <summary>
        /// Number of additional horizontal cursors; always 0 in the standard edition.
        /// </summary>
        public int NumAddHCrs
        {
            get { return _numAddHCrs; }
            set
            {
                if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Standard)
                    value = 0;
                _numAddHCrs = Math.Max(0, Math.Min(_crsCHorizontal.Length, value));
                ShowHorizontalCursors = _showHorizontalCursors;
            }
        }

        #endregion
    }
}
