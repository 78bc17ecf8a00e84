using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Solrilor.Controls;
using Solrilor.DataSources;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.MainDrawings;
using Solrilor.Graph.Misc;
using Solrilor.HdfFiles;
using Solrilor.MeasurementMetaData;
using Solrilor.Plots.Printing;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Utils.Command;

namespace Solrilor.Plots
{
    /// <summary>
    /// The waveform display control: a plot (YT, FFT, XY or marker plot, chosen by the mode) in
    /// a picture box, with its controller, command stack and print helper. Displays in a slave
    /// mode show a selector for their master display and follow its time window.
    /// </summary>
    public class WaveformDisplay : UserControl, Solrilor.Interfaces.Gdi.IControlDrawing
    {
        /// <summary>
        /// The kind of display. Time, YT and the other aliases are the names other parts use for
        /// the same kinds.
        /// </summary>
        public enum WfmSlaveMode
        {
            STAND_ALONE,
            None,
            Normal,
            FFT,
            XY,
            Zoom,
            Marker,
            MarkerPlus,
            Scalar,
            XYLissajous,
            Time = Normal,
            YT = Normal,
            ZoomTime = Zoom,
            HiSpeed = Zoom,
            Overlay = Zoom,
            MarkerTime = Marker,
            // as 042's edition gating names the modes
            RawWaveform = Normal,
            BodePlot = XY,
            CheckPoints = Marker
        }

        /// <summary>
        /// What is dragged when a trace is taken from a display (e.g. by its colour box).
        /// </summary>
        public class DraggedTrace
        {
            public DraggedTrace(TpcWaveformBase traceReference, WaveformDisplay display)
            {
                TraceReference = traceReference;
                Display = display;
            }

            public TpcWaveformBase TraceReference { get; private set; }

            public WaveformDisplay Display { get; private set; }
        }

        /// <summary>
        /// The sources and time range a slice window asks to be saved.
        /// </summary>
        public class SliceWindowEventArgs : EventArgs
        {
            public SliceWindowEventArgs(WaveformDisplay display, double start, double end, List<WaveformDataSource> dataSources)
            {
                Display = display;
                Start = start;
                End = end;
                DataSources = dataSources;
            }

            public WaveformDisplay Display { get; private set; }

            public double Start { get; private set; }

            public double End { get; private set; }

            public List<WaveformDataSource> DataSources { get; private set; }
        }

        /// <summary>
        /// A recording log entry the user wants to edit or remove.
        /// </summary>
        public class RecLogEventArgs : EventArgs
        {
            public RecLogEventArgs(RecLogItem item)
            {
                Item = item;
            }

            public RecLogItem Item { get; private set; }
        }

        private readonly WfmSlaveMode _mode;
        private readonly IExternDisplayElements _externDisplayElements;
        private readonly CommandStack _commandStack = new CommandStack();
        private readonly Drawing _drawingSurface = new Drawing();
        private readonly PictureBoxWithInput _pictureBox = new PictureBoxWithInput();
        private readonly DrawingAreaController _controller;
        private readonly TransASPlotBase _mainDrawing;
        private readonly DependentWindowControl _dependentWindow;
        private readonly List<DependentWindowControl> _masterDependentWindowControl = new List<DependentWindowControl>();
        private readonly WaveformDisplayViewModel _viewModel;
        // Whether the x axis was ever scaled (full scale, zoom, view); until then the first data of a
        // trace scales it (a live trace added before its first measurement has no range to scale to).
        private bool _xScaled;
        private WaveformDisplay _master;
        private string _title;
        private PrintHelper _printHelper;

        public WaveformDisplay(IExternDisplayElements externDisplayElements)
            : this(WfmSlaveMode.Normal, externDisplayElements)
        {
        }

        public WaveformDisplay(WfmSlaveMode mode, IExternDisplayElements externDisplayElements)
        {
            _mode = mode;
            _externDisplayElements = externDisplayElements ?? new DefaultExternDisplayElements();
            TpcWaveformBase.ExternDisplayElements = _externDisplayElements;
            SplitSaveInfo = new SplitSaveInfo();

            _pictureBox.Dock = DockStyle.Fill;
            _pictureBox.BackColor = Color.White;
            Controls.Add(_pictureBox);

            switch (mode)
            {
                case WfmSlaveMode.FFT:
                    _mainDrawing = new TransASFFTPlot(_commandStack, this);
                    break;
                case WfmSlaveMode.XY:
                case WfmSlaveMode.XYLissajous:
                    _mainDrawing = new TransASXYPlot(_commandStack, this);
                    break;
                case WfmSlaveMode.MarkerPlus:
                    _mainDrawing = new TransASPlotMarkerPlus(_commandStack, this);
                    break;
                default:
                    _mainDrawing = new TransASPlot(_commandStack, this);
                    break;
            }
            _drawingSurface.Add(_mainDrawing);
            _controller = new DrawingAreaController(_pictureBox, _drawingSurface);
            _controller.PopupMenuRequested += Controller_PopupMenuRequested;
            _controller.DoubleClicked += Controller_DoubleClicked;
            _controller.DragOver += Controller_DragOver;
            _controller.DragDrop += Controller_DragDrop;
            _controller.StartingZooming += Controller_StartingZooming;

            _mainDrawing.CursorValueChanged += (s, e) => RaiseCursorValueChanged();
            _mainDrawing.NumberOfCursorsChanged += (s, e) => { if (NumberOfCursorsChanged != null) NumberOfCursorsChanged(this, EventArgs.Empty); };
            _mainDrawing.WaveformAdded += (s, e) => { if (WaveformsAdded != null) WaveformsAdded(this, new WaveformEventArgs(this, e.DrawingElement as TpcWaveformBase)); };
            _mainDrawing.WaveformRemoved += (s, e) => { if (WaveformsDeleted != null) WaveformsDeleted(this, new WaveformEventArgs(this, e.DrawingElement as TpcWaveformBase)); };
            _mainDrawing.WaveformDataChanged += (s, e) => { if (!_xScaled) ScaleXToFirstData(); if (WaveformDataChanged != null) WaveformDataChanged(this, EventArgs.Empty); };
            _mainDrawing.RulersLeftRemoving += (s, e) => RaiseRulerChanged();
            _mainDrawing.RulersRightRemoving += (s, e) => RaiseRulerChanged();
            if (MainDrawing != null)
            {
                MainDrawing.XAxisModeChanged += (s, e) => { if (AxisModeChanged != null) AxisModeChanged(this, EventArgs.Empty); };
                MainDrawing.TwiChanged += (s, e) => RaiseMasterTimeWindowChangedOnSlaves();
            }
            _mainDrawing.XAxisDomainValueHolder.ChangedEvent += (s, e) => { _xScaled = true; RaiseMasterTimeWindowChangedOnSlaves(); };

            if (IsSlaveMode)
            {
                _dependentWindow = new DependentWindowControl(_externDisplayElements, new WfmSlaveMode[] { WfmSlaveMode.Normal }, this);
                _dependentWindow.Dock = DockStyle.Top;
                _dependentWindow.WfmDisplayChanged += (s, e) => SetMaster(e.WfmDisplay);
                _dependentWindow.WfmDisplayDeleted += (s, e) => SetMaster(null);
                Controls.Add(_dependentWindow);
            }

            _title = mode.ToString();
            _viewModel = new WaveformDisplayViewModel(this);
            _mainDrawing.NrOfAreas = 1;
        }

        /// <summary>
        /// Start of the current measurement of the recorder, or now when there is none.
        /// </summary>
        public static DateTime GetMeasurementT0()
        {
            try
            {
                TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                if (system != null && system.Status.HasMeasurement)
                    return system.Status.MeasurementStartTime;
            }
            catch (Exception)
            {
            }
            return DateTime.Now;
        }

        #region Properties

        public WfmSlaveMode Mode
        {
            get { return _mode; }
        }

        private bool IsSlaveMode
        {
            get
            {
                return _mode == WfmSlaveMode.FFT || _mode == WfmSlaveMode.XY || _mode == WfmSlaveMode.XYLissajous
                    || _mode == WfmSlaveMode.Zoom || _mode == WfmSlaveMode.Marker || _mode == WfmSlaveMode.MarkerPlus;
            }
        }

        public IExternDisplayElements ExternDisplayElements
        {
            get { return _externDisplayElements; }
        }

        public CommandStack CommandStack
        {
            get { return _commandStack; }
        }

        public Drawing DrawingSurface
        {
            get { return _drawingSurface; }
        }

        public PictureBoxWithInput PictureBox
        {
            get { return _pictureBox; }
        }

        public DrawingAreaController Controller
        {
            get { return _controller; }
        }

        public TransASPlotBase MainDrawingBase
        {
            get { return _mainDrawing; }
        }

        public TransASPlot MainDrawing
        {
            get { return _mainDrawing as TransASPlot; }
        }

        /// <summary>
        /// Samples of the source's blocks whose time on this display's x axis lies between min and
        /// max (every sample for infinite bounds); the export dialog counts with it.
        /// </summary>
        public long GetNrOfVisibleSamples(WaveformDataSource source, double min, double max)
        {
            TransASPlot plot = MainDrawing;
            long samples = 0;
            for (int i = 0; i < source.NrOfBlocks; i++)
            {
                TimeMetaData tMetaData = source.TryGetTimeMetaData(i);
                if (tMetaData == null)
                    continue;
                double t0 = 0, dt = 1;
                if (plot != null)
                    plot.xAxis.GetXAxisScaling(tMetaData, out t0, out dt);
                double first = Math.Max(0, Math.Ceiling((min - t0) / dt));
                double last = Math.Min(tMetaData.BlockLength - 1, Math.Floor((max - t0) / dt));
                if (last >= first)
                    samples += (long)(last - first) + 1;
            }
            return samples;
        }

        public WaveformDisplayViewModel ViewModel
        {
            get { return _viewModel; }
        }

        /// <summary>
        /// Selector of the master display; null outside the slave modes.
        /// </summary>
        public DependentWindowControl DependentWindow
        {
            get { return _dependentWindow; }
        }

        public WaveformDisplay Master
        {
            get { return _master; }
        }

        /// <summary>
        /// The selectors of displays (and other elements) that follow this display.
        /// </summary>
        public List<DependentWindowControl> MasterDependentWindowControl
        {
            get { return _masterDependentWindowControl; }
        }

        /// <summary>
        /// The name its host knows the display by (the main program: its page's title); setting it
        /// does not raise SetTitle, by which the host is asked to edit the title.
        /// </summary>
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        /// <summary>
        /// Colour that tells this display apart in lists of displays.
        /// </summary>
        public Color DistinctiveColor { get; set; }

        /// <summary>
        /// Scalings of the x and y axes the user went through, kept for all displays across
        /// experiment sets (the host saves and restores them with the layout).
        /// </summary>
        public static List<double[]> xScalingHistory;
        public static List<double[]> scalingHistory;

        /// <summary>
        /// Name by which slave displays and descriptions refer to this display.
        /// </summary>
        public string ReferenceID
        {
            get { return _dependentWindow != null ? _dependentWindow.WindowName ?? "" : ""; }
        }

        public ToolTip ToolTip { get; set; }

        public SplitSaveInfo SplitSaveInfo { get; set; }

        public PrintHelper PrintHelper
        {
            get
            {
                if (_printHelper == null)
                {
                    _printHelper = new PrintHelper(this);
                    _printHelper.LoadSettings();
                }
                return _printHelper;
            }
        }

        /// <summary>
        /// Beginner mode shows only the basic controls: axes in white on the dark scope screen.
        /// </summary>
        public bool EnableBeginnerMode { get; set; }

        public bool EnableChannelNames
        {
            get { return GetYAxes().All(a => a.EnableChannelNames); }
            set { foreach (TransAsAxis axis in GetYAxes()) axis.EnableChannelNames = value; }
        }

        public Color ChannelNamesColor
        {
            get { return _mainDrawing.GetHorizontalBands()[0].YAxes[0].ChannelNamesColor; }
            set { foreach (TransAsAxis axis in GetYAxes()) axis.ChannelNamesColor = value; }
        }

        private IEnumerable<TransAsAxis> GetYAxes()
        {
            return _mainDrawing.GetHorizontalBands().SelectMany(b => b.YAxes);
        }

        #endregion

        #region Events

        /// <summary>
        /// Take the place of the display's own drag and drop handling when set (the File Viewer
        /// imports dropped files): the event, the pointer on the display, whether it is over the
        /// trigger strip, whether over the x ruler. DragOver returns whether the drop is taken.
        /// </summary>
        public Func<DragEventArgs, Point, bool, bool, bool> CustomDragOver { get; set; }

        public Func<DragEventArgs, Point, bool, bool, bool> CustomDragDrop { get; set; }

        public event EventHandler SetTitle;
        public event EventHandler CursorValueChanged;
        public event EventHandler NumberOfCursorsChanged;
        public event EventHandler AxisModeChanged;
        public event EventHandler<WaveformEventArgs> WaveformsAdded;
        public event EventHandler<WaveformEventArgs> WaveformsDeleted;
        public event EventHandler WaveformDataChanged;
        public event EventHandler CurveScalingChanged;
        public event EventHandler MasterTimeWindowChanged;
        public event EventHandler StartingZooming;
        public event EventHandler RulerChanged;
        public event Action<DateTime> AddRecLogEvent;
        public event EventHandler<RecLogEventArgs> EditRecLogEvent;
        public event EventHandler<RecLogEventArgs> RemoveRecLogEvent;
        public event EventHandler<SliceWindowEventArgs> SaveCurrentWaveforms;

        public void RaiseCursorValueChanged()
        {
            if (CursorValueChanged != null)
                CursorValueChanged(this, EventArgs.Empty);
            RaiseMasterTimeWindowChangedOnSlaves();
        }

        public void RaiseSaveCurrentWaveformsEvent(SliceWindowEventArgs e)
        {
            if (SaveCurrentWaveforms != null)
                SaveCurrentWaveforms(this, e);
        }

        public void RaiseCurveScalingChanged()
        {
            if (CurveScalingChanged != null)
                CurveScalingChanged(this, EventArgs.Empty);
        }

        private void RaiseRulerChanged()
        {
            if (RulerChanged != null)
                RulerChanged(this, EventArgs.Empty);
        }

        #endregion

        #region Master and slaves

        /// <summary>
        /// Follows another display: its time window drives what this display shows.
        /// </summary>
        private void SetMaster(WaveformDisplay master)
        {
            if (_master != null)
                _master.MasterTimeWindowChangedOnSlaves -= Master_TimeWindowChanged;
            _master = master;
            if (_master != null)
            {
                _master.MasterTimeWindowChangedOnSlaves += Master_TimeWindowChanged;
                if (_master.MainDrawing != null)
                    _master.MainDrawing.TimeWindowIndicator.Visible = true;
            }
            Master_TimeWindowChanged(this, EventArgs.Empty);
        }

        private event EventHandler MasterTimeWindowChangedOnSlaves;

        private void RaiseMasterTimeWindowChangedOnSlaves()
        {
            if (MasterTimeWindowChangedOnSlaves != null)
                MasterTimeWindowChangedOnSlaves(this, EventArgs.Empty);
        }

        /// <summary>
        /// A zoom or marker display shows the master's time window; every display recomputes
        /// its traces.
        /// </summary>
        private void Master_TimeWindowChanged(object sender, EventArgs e)
        {
            double t1, t2;
            if ((_mode == WfmSlaveMode.Zoom || _mode == WfmSlaveMode.Marker) && GetTWinFromMaster(out t1, out t2) && t2 > t1)
                _mainDrawing.XAxisDomainValueHolder.Value = new Interval<double>(t1, t2);
            foreach (TpcWaveformBase wfm in GetWaveforms())
                wfm.InvalidateTraceData();
            if (MasterTimeWindowChanged != null)
                MasterTimeWindowChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The time window of the master (its time window indicator), in the master's time axis.
        /// </summary>
        public bool GetTWinFromMaster(out double tStart, out double tEnd)
        {
            TransASPlot plot = _master != null ? _master.MainDrawing : null;
            if (plot == null)
            {
                tStart = 0;
                tEnd = 0;
                return false;
            }
            tStart = Math.Min(plot.TwiPos1, plot.TwiPos2);
            tEnd = Math.Max(plot.TwiPos1, plot.TwiPos2);
            return true;
        }

        /// <summary>
        /// Start and step of a block on the time axis of the master, or of this display without
        /// one.
        /// </summary>
        public bool GetXAxisScaling(TimeMetaData tMetaData, out double t0, out double dt)
        {
            TransASPlotBase plot = _master != null ? _master.MainDrawingBase : _mainDrawing;
            TransAsAxis axis = plot.GetXAxis() as TransAsAxis;
            if (axis == null || tMetaData == null)
            {
                t0 = 0;
                dt = tMetaData == null || tMetaData.SampleRateHertz == 0 ? 1 : 1.0 / tMetaData.SampleRateHertz;
                return false;
            }
            axis.GetXAxisScaling(tMetaData, out t0, out dt);
            return true;
        }

        /// <summary>
        /// The samples of a block of the waveform that lie in the master's time window.
        /// </summary>
        public bool GetTimeWindowSamples(TpcWaveformBase wfm, int blk, out long startSample, out long endSample)
        {
            startSample = 0;
            endSample = -1;
            double t1, t2, t0, dt;
            if (wfm == null || wfm.DataSource == null || !GetTWinFromMaster(out t1, out t2))
                return false;
            TimeMetaData tmd = wfm.DataSource.TryGetTimeMetaData(blk);
            if (tmd == null || !GetXAxisScaling(tmd, out t0, out dt) || dt == 0)
                return false;
            startSample = Math.Max(0, (long)Math.Ceiling((t1 - t0) / dt));
            endSample = Math.Min(tmd.BlockLength - 1, (long)Math.Floor((t2 - t0) / dt));
            return endSample >= startSample;
        }

        /// <summary>
        /// True when the master shows its blocks on top of each other (trigger-relative time).
        /// </summary>
        public bool IsMasterXAxisOverlay()
        {
            TransASPlot plot = _master != null ? _master.MainDrawing : null;
            if (plot == null)
                return false;
            return plot.XAxisMode == TransAsXAxisMode.TimeZeroAtTrigger || plot.XAxisMode == TransAsXAxisMode.SamplesZeroAtTriggerOverlay;
        }

        /// <summary>
        /// True when the master has another dependent display of one of the modes.
        /// </summary>
        public bool CheckForSameRelatedWindows(WaveformDisplay master, params WfmSlaveMode[] modes)
        {
            if (master == null)
                return false;
            foreach (DependentWindowControl control in master.MasterDependentWindowControl)
            {
                WaveformDisplay display = control.Parent as WaveformDisplay;
                if (display != null && display != this && modes.Contains(display.Mode))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Binds the display to its master by the name prepared while loading a layout.
        /// </summary>
        public void FinishSetDisplayName()
        {
            if (_dependentWindow != null)
                _dependentWindow.FinishSetDisplayName();
        }

        /// <summary>
        /// After a whole layout is loaded: an XY display asks its traces' data anew, as their X and
        /// Y sources may stand on pages loaded after it.
        /// </summary>
        public void FinishSetXYDataSources()
        {
            if (_mode == WfmSlaveMode.XY || _mode == WfmSlaveMode.XYLissajous)
                UpdateAllWaveforms();
        }

        #endregion

        #region Waveforms

        public List<TpcWaveformBase> GetWaveforms()
        {
            return _mainDrawing.GetWaveforms();
        }

        /// <summary>
        /// Shows every channel of the first measurement of a .tpc5 file on the first ruler.
        /// </summary>
        public void AddFile(string path)
        {
            int channels;
            using (Tpc5FileHandle file = Tpc5FileManager.OpenFileForRead(path))
            {
                channels = file.Tpc5File.Measurements[0].Channels.Count;
            }
            List<TpcWaveformBase> waveforms = new List<TpcWaveformBase>();
            for (int i = 0; i < channels; i++)
                waveforms.Add(new TpcFileWaveform(path, 0, i));
            _mainDrawing.AddCurves(waveforms, new Point(0, 0), true, -1);
            AllFullScale();
        }

        /// <summary>
        /// Image of the drawing as shown (a metafile for vector), a bitmap at dpi otherwise.
        /// </summary>
        public Image GetSnapshot(bool useVector, int dpi)
        {
            return GetSnapshot(-1, -1, dpi, useVector);
        }

        public Image GetSnapshot(int width, int height, int dpi, bool useVector)
        {
            if (useVector)
                return _mainDrawing.CreateVectorImage(null, width, height, Color.White);
            return _mainDrawing.CreateBitmap(width, height, dpi, Color.White);
        }

        /// <summary>
        /// Prints the time section the display shows: in the print preview, else with the
        /// printer dialog or straight to the printer.
        /// </summary>
        public void PrintAsShown(bool preview, bool withDialog)
        {
            if (preview)
                PrintHelper.PrintPreview();
            else if (withDialog)
                PrintHelper.PrintWithDialog(true);
            else
                PrintHelper.PrintCurrentWithoutDialog();
        }

        /// <summary>
        /// Removes all waveforms; dispose also releases their data sources.
        /// </summary>
        public void RemoveAllWaveforms(bool dispose)
        {
            foreach (TpcWaveformBase wfm in GetWaveforms())
            {
                _mainDrawing.Remove(wfm);
                if (dispose)
                    wfm.Dispose();
            }
        }

        /// <summary>
        /// Shows the channel of a file description, as a waveform of this display's kind, on the
        /// ruler (X: Y axis, Y: horizontal band), tied to a reference (name and index) where one is
        /// given.
        /// </summary>
        public void AppendFileDescriptionWaveforms(Tpc5FileDescription description, Point ruler, bool doFullScale, bool openAsynchronously, string reference, int referenceIndex)
        {
            string path = description.FilePath;
            TpcWaveformBase waveform;
            switch (_mode)
            {
                case WfmSlaveMode.FFT:
                    waveform = new TpcFftFileWaveform(path, description.MeasurementNumber, description.Channel);
                    break;
                case WfmSlaveMode.XY:
                case WfmSlaveMode.XYLissajous:
                    waveform = new TpcXYFileWaveform(path, description.MeasurementNumber, description.Channel);
                    break;
                default:
                    waveform = new TpcFileWaveform(path, description.MeasurementNumber, description.Channel, openAsynchronously);
                    break;
            }
            if (!string.IsNullOrEmpty(reference))
            {
                waveform.Reference = reference;
                waveform.ReferenceIndex = referenceIndex;
            }
            _mainDrawing.AddCurve(waveform, ruler, doFullScale, -1);
        }

        public void AllFullScale()
        {
            _mainDrawing.FullScaleX();
            _mainDrawing.FullScaleYAll();
        }

        /// <summary>
        /// A waveform of this display's kind for a trace dragged from another display.
        /// </summary>
        private TpcWaveformBase CreateWaveformFor(TpcWaveformBase trace)
        {
            WaveformDescription desc = trace.GetDescription();
            switch (_mode)
            {
                case WfmSlaveMode.FFT:
                    return desc.IsFile ? new TpcFftFileWaveform(desc.FilePath, desc.MeasurementIndex, desc.ChannelIndex)
                        : CreateInputWaveform(desc.DeviceIndex, desc.BoardAddr, desc.Input);
                case WfmSlaveMode.XY:
                case WfmSlaveMode.XYLissajous:
                    return desc.IsFile ? new TpcXYFileWaveform(desc.FilePath, desc.MeasurementIndex, desc.ChannelIndex)
                        : CreateInputWaveform(desc.DeviceIndex, desc.BoardAddr, desc.Input);
                default:
                    if (trace is TpcYTWaveformBase)
                        return ((TpcYTWaveformBase)trace).Clone();
                    if (trace is TpcFftWaveformBase)
                        return ((TpcFftWaveformBase)trace).Clone();
                    if (trace is TpcXYWaveformBase)
                        return ((TpcXYWaveformBase)trace).Clone();
                    return null;
            }
        }

        /// <summary>
        /// Scales the x axis to the traces' data on the display's own thread: a live trace's data
        /// arrives on the recorder's status thread.
        /// </summary>
        private void ScaleXToFirstData()
        {
            if (InvokeRequired)
                BeginInvoke(new Action(ScaleXToFirstData));
            else if (!_xScaled)
                _mainDrawing.FullScaleX();
        }

        /// <summary>
        /// The trace of a recorder input as this display shows it (spectrum, XY or time signal).
        /// </summary>
        private TpcWaveformBase CreateInputWaveform(int device, char board, int input)
        {
            switch (_mode)
            {
                case WfmSlaveMode.FFT:
                    return new TpcFftWaveform(device, board, input);
                case WfmSlaveMode.XY:
                case WfmSlaveMode.XYLissajous:
                    return new TpcXYWaveform(device, board, input);
                default:
                    return new TpcWaveform(device, board, input);
            }
        }

        #endregion

        #region Cursors

        public double[] GetAllCrsPositions()
        {
            return _mainDrawing.GetAllCrsPositions();
        }

        public int GetNumAddCrs()
        {
            return _mainDrawing.NumAddCrs;
        }

        public bool GetCrsPositions(out double crsA, out double crsB)
        {
            return _mainDrawing.GetCrsPositions(out crsA, out crsB);
        }

        public void SetCursorA(double position)
        {
            _mainDrawing.SetCursorA(position);
        }

        public void SetCursorB(double position)
        {
            _mainDrawing.SetCursorB(position);
        }

        public string GetCursorAText()
        {
            return _mainDrawing.GetCursorAText();
        }

        public string GetCursorBText()
        {
            return _mainDrawing.GetCursorBText();
        }

        public string GetCursorDiffText()
        {
            return _mainDrawing.GetCursorDiffText();
        }

        public string GetCursorDiffReciprocalText()
        {
            return _mainDrawing.GetCursorDiffReciprocalText();
        }

        /// <summary>
        /// Position of the additional cursor index (0 is cursor C).
        /// </summary>
        public double GetCrsCPosition(int index)
        {
            return _mainDrawing.GetCursorC(index);
        }

        public void SetCursorC(int index, double position)
        {
            _mainDrawing.SetCursorC(index, position);
        }

        /// <summary>
        /// Position of a horizontal cursor of an area (horizontal band): index 0 is cursor A, 1 is
        /// B, 2 and on are C and on.
        /// </summary>
        public double GetHCrsPosition(int areaIndex, int index)
        {
            return GetHorizontalCursor(areaIndex, index).GetPosition();
        }

        public void SetHCursorPosition(int areaIndex, int index, double position)
        {
            GetHorizontalCursor(areaIndex, index).SetPosition(position);
        }

        private HorizontalCursor GetHorizontalCursor(int areaIndex, int index)
        {
            HorizontalBand band = _mainDrawing.GetHorizontalBands()[areaIndex];
            return index == 0 ? band.CrsAHorizontal : index == 1 ? band.CrsBHorizontal : band.CrsCHorizontal[index - 2];
        }

        #endregion

        #region Movie slave and origin

        public void AddMovieSlave(IMovieSlave slave)
        {
            _mainDrawing.PlayMarker.VlcControl = slave;
            _mainDrawing.PlayMarker.Visible = true;
            _mainDrawing.OriginMarker.Visible = true;
            MainDrawing.VideoMarker.Visible = true;
            RefreshImmediately();
        }

        public void RemoveMovieSlave(IMovieSlave slave)
        {
            if (_mainDrawing.PlayMarker.VlcControl == slave)
            {
                _mainDrawing.PlayMarker.VlcControl = null;
                _mainDrawing.PlayMarker.Visible = false;
                _mainDrawing.OriginMarker.Visible = false;
                MainDrawing.VideoMarker.Visible = false;
                RefreshImmediately();
            }
        }

        /// <summary>
        /// The event time (from the start of the movie) that stands at the origin marker: the
        /// video marker, the play marker's range and the play marker follow.
        /// </summary>
        public void SetOriginSettings(double eventTimeOrigin)
        {
            _mainDrawing.OriginMarker.EventTimeOrigin = eventTimeOrigin;
            double min, max;
            SetVideoMarkerPosition(eventTimeOrigin, out min, out max);
            _mainDrawing.PlayMarker.UpdatePlayMarkerBoundary();
            IMovieSlave slave = _mainDrawing.PlayMarker.VlcControl;
            if (slave != null)
                SetPlayMarkerPosition(slave.EventTimePlayed);
        }

        /// <summary>
        /// The origin marker at a position of the time axis, standing for the event time
        /// eventTimeOrigin of the movie.
        /// </summary>
        public void SetOriginMarkerPosition(double position, double eventTimeOrigin)
        {
            _mainDrawing.OriginMarker.SetPositionWithoutLock(position);
            _mainDrawing.OriginMarker.EventTimeOrigin = eventTimeOrigin;
        }

        public double GetEventTimeOrigin()
        {
            return _mainDrawing.OriginMarker.EventTimeOrigin;
        }

        /// <summary>
        /// Frame rates of the movie slave; the video marker spans the event duration they give.
        /// </summary>
        public void SetVideoSettings(double videoFps, double eventFps)
        {
            _mainDrawing.PlayMarker.FramesPerSecond = videoFps;
            _mainDrawing.PlayMarker.EventFPS = eventFps;
            double min, max;
            SetVideoMarkerPosition(GetEventTimeOrigin(), out min, out max);
        }

        /// <summary>
        /// The video marker from the start of the movie (eventTimeOrigin before the origin
        /// marker) to its end (the slave's event duration later).
        /// </summary>
        public void SetVideoMarkerPosition(double eventTimeOrigin, out double minVideoPos, out double maxVideoPos)
        {
            IMovieSlave slave = _mainDrawing.PlayMarker.VlcControl;
            minVideoPos = _mainDrawing.OriginMarker.Position - eventTimeOrigin;
            maxVideoPos = minVideoPos + (slave != null ? slave.EventDuration : 0);
            MainDrawing.VideoMarker.XPos1.Value = minVideoPos;
            MainDrawing.VideoMarker.XPos2.Value = maxVideoPos;
            MainDrawing.VideoMarker.NeedsRedraw();
        }

        /// <summary>
        /// The play marker at the event time eventSeconds of the movie.
        /// </summary>
        public void SetPlayMarkerPosition(double eventSeconds)
        {
            _mainDrawing.PlayMarker.SetPlayMarkerPosition(eventSeconds);
        }

        public void SetPlayMarkerMinMaxPosition(double min, double max)
        {
            _mainDrawing.PlayMarker.MinTime = min;
            _mainDrawing.PlayMarker.MaxTime = max;
        }

        public void SetPlayMarkerStartPos()
        {
            _mainDrawing.PlayMarker.SetPlayMarkerStartPos();
        }

        #endregion

        #region View description

        /// <summary>
        /// Everything needed to show the view again: waveforms, scales, rulers, cursors, texts.
        /// </summary>
        public WaveformViewDescription GetPageDescription()
        {
            WaveformViewDescription desc = new WaveformViewDescription();
            desc.DisplayMode = (int)_mode;
            List<HorizontalBand> bands = _mainDrawing.GetHorizontalBands();
            foreach (TpcWaveformBase wfm in GetWaveforms())
            {
                WaveformDescription wd = wfm.GetDescription();
                desc.WaveformList.Add(wd);
                desc.TracesVisibility.Add(wfm.Visible);
                desc.TracesLineWidth.Add(wfm.LineWidth);
                desc.TracesLinePrintingThickness.Add(wfm.LineWidthPrinting);
            }
            desc.NumRulersLeft = _mainDrawing.NrOfRulersLeft;
            desc.NumRulersRight = _mainDrawing.NrOfRulersRight;
            desc.RulerWidthLeft = _mainDrawing.RulerWidthLeft;
            desc.RulerWidthRight = _mainDrawing.RulerWidthRight;
            desc.YBandLayout = _mainDrawing.YBands.GetLayout();
            for (int b = 0; b < bands.Count; b++)
            {
                for (int r = 0; r < bands[b].YAxes.Length; r++)
                {
                    TransAsAxis axis = bands[b].YAxes[r];
                    desc.YAxisDesc.Add(new YAxisDescription
                    {
                        XPos = r,
                        YPos = b,
                        IsAxisLocked = axis.IsAxisLocked,
                        Domain = new Domain(axis.AxisScaling.Domain),
                        ActiveFormulaIdx = axis.ActiveFormulaIdx,
                        Formulas = new List<string>(axis.Formulas)
                    });
                }
                desc.LegendU.Add(bands[b].LegendUPos);
                desc.LegendV.Add(bands[b].LegendVPos);
                foreach (PlotText text in bands[b].GetPlotTexts())
                    desc.PlotTexts.Add(text.GetDescription());
            }
            desc.XDomain = new Domain(_mainDrawing.XAxisDomainValueHolder.Value);
            desc.ShowLegend = _mainDrawing.ShowLegend;
            desc.ShowCursors = _mainDrawing.ShowCursors;
            desc.ShowHCursors = _mainDrawing.ShowHorizontalCursors;
            desc.GridType = _mainDrawing.GridType;
            desc.WhiteBackground = _mainDrawing.WhiteBackground;
            desc.CrsAPos = _mainDrawing.CrsA;
            desc.CrsBPos = _mainDrawing.CrsB;
            desc.NumAddCrs = _mainDrawing.NumAddCrs;
            desc.AddCrs = _mainDrawing.GetAllCrsPositions();
            desc.cursorLayouts = _mainDrawing.GetCursorLayout();
            desc.horizontalCursorLayouts = _mainDrawing.GetHorizontalCursorLayout();
            desc.NumAddHCrs = _mainDrawing.NumAddHCrs;
            desc.LockAllCursorsOnScreen = _mainDrawing.LockCursorsOnScreen;
            desc.MoveCursorsSimultaneously = _mainDrawing.CursorsLocked;
            TransASPlot plot = MainDrawing;
            if (plot != null)
            {
                desc.XAxisMode = (int)plot.XAxisMode;
                desc.ScrollMode = plot.xAxis.ScrollMode;
                desc.IsAutoScrollPressed = plot.BtAutoScroll.DownState;
                desc.ShowTriggerLines = plot.ShowTriggerLines;
                desc.ShowRecLogEntries = plot.ShowRecLogEntries;
                desc.ShowMarkerDescription = plot.ShowMarkerDescription;
                desc.IsBlockDescription = plot.ShowBlockDescription;
                desc.TimeWindow1 = plot.TwiPos1;
                desc.TimeWindow2 = plot.TwiPos2;
                desc.LockTimeWindow = plot.LockTimeWindow;
            }
            if (_dependentWindow != null)
                desc.ReferenceID = _dependentWindow.WindowName ?? "";
            desc.PrintingSplitSaveInfo = SplitSaveInfo;
            return desc;
        }

        /// <summary>
        /// Shows a described view in place of the shown one (the File Viewer's empty view clears
        /// the display through it). Waveforms are added on their band and ruler; with
        /// copyDisplayReferenceID the master is bound by the name the description holds.
        /// </summary>
        public void SetPageDescription(WaveformViewDescription desc, bool copyDisplayReferenceID, bool createWaveforms)
        {
            if (desc == null)
                return;
            if (createWaveforms)
                RemoveAllWaveforms(true);
            _mainDrawing.SuspendFullScale();
            try
            {
                int bands = 1;
                foreach (WaveformDescription wd in desc.WaveformList)
                    bands = Math.Max(bands, wd.YPos + 1);
                foreach (YAxisDescription yd in desc.YAxisDesc)
                    bands = Math.Max(bands, yd.YPos + 1);
                _mainDrawing.NrOfAreas = bands;
                _mainDrawing.NrOfRulersLeft = desc.NumRulersLeft;
                _mainDrawing.NrOfRulersRight = desc.NumRulersRight;
                if (desc.RulerWidthLeft > 0)
                    _mainDrawing.RulerWidthLeft = desc.RulerWidthLeft;
                _mainDrawing.RulerWidthRight = desc.RulerWidthRight;
                if (desc.YBandLayout != null)
                    _mainDrawing.YBands.SetLayout(desc.YBandLayout);

                if (createWaveforms)
                {
                    foreach (WaveformDescription wd in desc.WaveformList)
                    {
                        TpcWaveformBase wfm = CreateWaveform(wd);
                        if (wfm == null)
                            continue;
                        _mainDrawing.AddCurve(wfm, new Point(wd.XPos, wd.YPos), false, -1);
                        wfm.SetProperties(wd);
                    }
                }

                List<HorizontalBand> bandList = _mainDrawing.GetHorizontalBands();
                foreach (YAxisDescription yd in desc.YAxisDesc)
                {
                    if (yd.YPos >= bandList.Count || yd.XPos >= bandList[yd.YPos].YAxes.Length)
                        continue;
                    TransAsAxis axis = bandList[yd.YPos].YAxes[yd.XPos];
                    if (yd.Domain != null)
                        axis.AxisScaling.SetDomain(new Interval<double>(yd.Domain.Min, yd.Domain.Max));
                    axis.IsAxisLocked = yd.IsAxisLocked;
                    if (yd.Formulas != null)
                    {
                        axis.Formulas = new List<string>(yd.Formulas);
                        axis.ActiveFormulaIdx = yd.ActiveFormulaIdx;
                    }
                }
                for (int b = 0; b < bandList.Count; b++)
                {
                    if (b < desc.LegendU.Count)
                        bandList[b].LegendUPos = desc.LegendU[b];
                    if (b < desc.LegendV.Count)
                        bandList[b].LegendVPos = desc.LegendV[b];
                }
                _mainDrawing.ClearPlotTexts();
                foreach (PlotTextDescription td in desc.PlotTexts)
                {
                    PlotText text = new PlotText(_commandStack, _mainDrawing);
                    text.SetDescription(td);
                    _mainDrawing.AddText(text, td.Band);
                }

                TransASPlot plot = MainDrawing;
                if (plot != null)
                {
                    plot.SetXAxisMode((TransAsXAxisMode)desc.XAxisMode, false);
                    plot.xAxis.ScrollMode = desc.ScrollMode;
                    plot.ShowTriggerLines = desc.ShowTriggerLines;
                    plot.ShowRecLogEntries = desc.ShowRecLogEntries;
                    plot.ShowMarkerDescription = desc.ShowMarkerDescription;
                    plot.ShowBlockDescription = desc.IsBlockDescription;
                    plot.SetTwi(desc.TimeWindow1, desc.TimeWindow2);
                    plot.LockTimeWindow = desc.LockTimeWindow;
                    if (desc.IsAutoScrollPressed)
                        plot.AutoScrollOn();
                }
                if (desc.XDomain != null && desc.XDomain.Max > desc.XDomain.Min)
                    _mainDrawing.XAxisDomainValueHolder.Value = new Interval<double>(desc.XDomain.Min, desc.XDomain.Max);
                _mainDrawing.ShowLegend = desc.ShowLegend;
                _mainDrawing.GridType = desc.GridType;
                _mainDrawing.WhiteBackground = desc.WhiteBackground;
                _mainDrawing.NumAddCrs = desc.NumAddCrs;
                if (desc.cursorLayouts != null && desc.cursorLayouts.Length == 2 + TransASPlotBase.maxAddCrs)
                    _mainDrawing.SetCursorLayout(desc.cursorLayouts);
                if (desc.AddCrs != null && desc.AddCrs.Length >= 2 + TransASPlotBase.maxAddCrs)
                    _mainDrawing.SetAllCrsPositions(desc.AddCrs);
                else
                {
                    _mainDrawing.CrsA = desc.CrsAPos;
                    _mainDrawing.CrsB = desc.CrsBPos;
                }
                _mainDrawing.ShowCursors = desc.ShowCursors;
                if (desc.NumAddHCrs != null)
                    _mainDrawing.NumAddHCrs = desc.NumAddHCrs;
                if (desc.horizontalCursorLayouts != null && desc.horizontalCursorLayouts.Length == bandList.Count)
                    _mainDrawing.SetCursorLayout(desc.horizontalCursorLayouts);
                _mainDrawing.ShowHorizontalCursors = desc.ShowHCursors;
                _mainDrawing.LockCursorsOnScreen = desc.LockAllCursorsOnScreen;
                _mainDrawing.CursorsLocked = desc.MoveCursorsSimultaneously;
                if (desc.PrintingSplitSaveInfo != null)
                    SplitSaveInfo = desc.PrintingSplitSaveInfo;
                if (copyDisplayReferenceID && _dependentWindow != null)
                    _dependentWindow.PrepareWfmDisplayName(desc.ReferenceID);
            }
            finally
            {
                _mainDrawing.ResumeFullScale();
            }
            _mainDrawing.NeedsRedraw();
        }

        /// <summary>
        /// The waveform a description stands for, of this display's kind.
        /// </summary>
        private TpcWaveformBase CreateWaveform(WaveformDescription wd)
        {
            switch (_mode)
            {
                case WfmSlaveMode.FFT:
                    return wd.IsFile ? new TpcFftFileWaveform(wd.FilePath, wd.MeasurementIndex, wd.ChannelIndex)
                        : new TpcFftWaveform(wd.DeviceIndex, wd.BoardAddr, wd.Input);
                case WfmSlaveMode.XY:
                case WfmSlaveMode.XYLissajous:
                    return wd.IsFile ? new TpcXYFileWaveform(wd.FilePath, wd.MeasurementIndex, wd.ChannelIndex)
                        : new TpcXYWaveform(wd.DeviceIndex, wd.BoardAddr, wd.Input);
                default:
                    return TpcYTWaveformBase.FromDescription(wd);
            }
        }

        /// <summary>
        /// Binds the split information of the print layout to the tables of the host.
        /// </summary>
        public void InitializeSplitSaveInfo()
        {
            if (SplitSaveInfo != null)
                SplitSaveInfo.SetExternDisplayElement(_externDisplayElements);
        }

        #endregion

        #region Controller events

        private void Controller_StartingZooming(object sender, EventArgs e)
        {
            if (StartingZooming != null)
                StartingZooming(this, EventArgs.Empty);
        }

        private void Controller_DragOver(object sender, DragDropEventArgs e)
        {
            if (CustomDragOver != null)
            {
                if (!CustomDragOver(e.DragEvent, PointToClient(new Point(e.X, e.Y)), e.DrawingElement is TriggerStrip, e.DrawingElement == _mainDrawing.GetXAxis()))
                    e.Effect = DragDropEffects.None;
                return;
            }
            if (e.Data.GetDataPresent(typeof(DraggedTrace)) || e.Data.GetDataPresent(DataFormats.FileDrop) || e.Data.GetDataPresent(typeof(List<string>))
                || e.Data.GetDataPresent(typeof(List<Tpc5FileDescription>)))
                e.Effect = DragDropEffects.Copy;
        }

        /// <summary>
        /// A dragged trace goes onto the ruler under the pointer (as FFT or XY trace in those
        /// displays), as do traces of the formula editor; dropped .tpc5 files are shown with all
        /// their channels.
        /// </summary>
        private void Controller_DragDrop(object sender, DragDropEventArgs e)
        {
            if (CustomDragDrop != null)
            {
                CustomDragDrop(e.DragEvent, PointToClient(new Point(e.X, e.Y)), e.DrawingElement is TriggerStrip, e.DrawingElement == _mainDrawing.GetXAxis());
                return;
            }
            if (e.Data.GetDataPresent(typeof(DraggedTrace)))
            {
                DraggedTrace trace = (DraggedTrace)e.Data.GetData(typeof(DraggedTrace));
                if (trace.TraceReference == null || (trace.Display == this && _mainDrawing.GetWaveforms().Contains(trace.TraceReference)))
                    return;
                TpcWaveformBase wfm = CreateWaveformFor(trace.TraceReference);
                if (wfm != null)
                    _mainDrawing.AddCurve(wfm, _mainDrawing.YBands.GetIndexAtPos(e.PointMM), true, -1);
            }
            else if (e.Data.GetDataPresent(typeof(List<string>)))
            {
                // Recorder inputs dragged from the control panel, named device, board, input ("0A2").
                foreach (string name in (List<string>)e.Data.GetData(typeof(List<string>)))
                {
                    Match m = Regex.Match(name, @"^(\d+)([A-Z])(\d+)$");
                    if (!m.Success)
                        continue;
                    TpcWaveformBase wfm = CreateInputWaveform(int.Parse(m.Groups[1].Value), m.Groups[2].Value[0], int.Parse(m.Groups[3].Value) - 1);
                    _mainDrawing.AddCurve(wfm, _mainDrawing.YBands.GetIndexAtPos(e.PointMM), true, -1);
                }
            }
            else if (e.Data.GetDataPresent(typeof(List<Tpc5FileDescription>)))
            {
                // Traces dragged from the formula editor's trace list (their files' channels).
                foreach (Tpc5FileDescription description in (List<Tpc5FileDescription>)e.Data.GetData(typeof(List<Tpc5FileDescription>)))
                    AppendFileDescriptionWaveforms(description, _mainDrawing.YBands.GetIndexAtPos(e.PointMM), true, true, null, -1);
            }
            else if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop))
                {
                    if (string.Equals(Path.GetExtension(file), ".tpc5", StringComparison.OrdinalIgnoreCase))
                        AddFile(file);
                }
            }
        }

        /// <summary>
        /// A double click on a text opens the text editor.
        /// </summary>
        private void Controller_DoubleClicked(object sender, DrawingElementEventArgs e)
        {
            PlotText text = e.DrawingElement as PlotText;
            if (text == null)
                return;
            PlotTextEnterTextForm.TextPropertyDescription desc = PlotTextEnterTextForm.EditText(this, text.ReplaceText, text.NumberFormat,
                text.NumberOfDigits, text.ShowUnit, _externDisplayElements, false, false, true);
            if (desc == null)
                return;
            text.ReplaceText = desc.Text;
            text.Text = desc.Text;
            text.NumberFormat = desc.NumberFormat;
            text.NumberOfDigits = desc.NrOfDigits;
            text.ShowUnit = desc.ShowUnit;
        }

        /// <summary>
        /// Context menu of the plot: scaling, cursors, texts, undo and printing, and removing
        /// the waveform or text under the pointer.
        /// </summary>
        private void Controller_PopupMenuRequested(object sender, DrawingElementEventArgs e)
        {
            ContextMenuStrip menu = new ContextMenuStrip();
            TpcWaveformBase wfm = e.DrawingElement as TpcWaveformBase;
            PlotText text = e.DrawingElement as PlotText;
            if (wfm != null)
                menu.Items.Add(ResUIPlot.DeleteSelectedWaveform, null, (s, a) => { _mainDrawing.Remove(wfm); wfm.Dispose(); });
            if (text != null)
                menu.Items.Add(ResUIPlot.Remove, null, (s, a) => text.RemoveItself());
            menu.Items.Add(ResUIPlot.FullScaleX, null, (s, a) => _mainDrawing.FullScaleX());
            menu.Items.Add(ResUIPlot.FullScaleY, null, (s, a) => _mainDrawing.FullScaleYAll());
            ToolStripMenuItem cursors = new ToolStripMenuItem(ResUIPlot.ShowCursors, null, (s, a) => _mainDrawing.ShowCursors = !_mainDrawing.ShowCursors);
            cursors.Checked = _mainDrawing.ShowCursors;
            menu.Items.Add(cursors);
            Point mouse = _pictureBox.PointToClient(Cursor.Position);
            menu.Items.Add(ResUIPlot.AddText, null, (s, a) => AddTextAt(mouse));
            menu.Items.Add(new ToolStripSeparator());
            ToolStripItem undo = menu.Items.Add(ResUIPlot.Undo, null, (s, a) => _commandStack.Undo());
            undo.Enabled = _commandStack.CanUndo;
            ToolStripItem redo = menu.Items.Add(ResUIPlot.Redo, null, (s, a) => _commandStack.Redo());
            redo.Enabled = _commandStack.CanRedo;
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add(ResUIPlot.PrintPreview, null, (s, a) => PrintHelper.PrintPreview());
            menu.Show(_pictureBox, mouse);
        }

        /// <summary>
        /// Asks for a text and places it at the pixel point of the picture box.
        /// </summary>
        private void AddTextAt(Point pixel)
        {
            PlotTextEnterTextForm.TextPropertyDescription desc = PlotTextEnterTextForm.EditText(this, "", NumberFormattingMode.TransPC, 4, true,
                _externDisplayElements, false, false, false);
            if (desc == null || string.IsNullOrEmpty(desc.Text))
                return;
            using (Graphics g = _pictureBox.CreateGraphics())
            {
                PointF[] points = { pixel };
                g.PageUnit = GraphicsUnit.Millimeter;
                GraphicsHelper.TransformPoints(g, System.Drawing.Drawing2D.CoordinateSpace.Page, System.Drawing.Drawing2D.CoordinateSpace.Device, points);
                _mainDrawing.PlaceNewText(desc, points[0]);
            }
        }

        #endregion

        /// <summary>
        /// Binds the display to the master of the given title (bind false only remembers the
        /// title until FinishSetDisplayName).
        /// </summary>
        public void SetMasterPage(string title, bool bind)
        {
            if (_dependentWindow == null)
                return;
            if (bind)
                _dependentWindow.SetWfmDisplayInstanceByName(title);
            else
                _dependentWindow.PrepareWfmDisplayName(title);
        }

        public void SetWfmDisplayInstanceName(string title)
        {
            SetMasterPage(title, true);
        }

        public void ClearAllPointDescriptions()
        {
            foreach (TpcWaveformBase wfm in GetWaveforms())
                wfm.ClearPointDescriptions();
        }

        /// <summary>
        /// Requests the data of every waveform anew.
        /// </summary>
        public void UpdateAllWaveforms()
        {
            foreach (TpcWaveformBase wfm in GetWaveforms())
                wfm.InvalidateTraceData();
        }

        /// <summary>
        /// Resolves the variables of every text anew.
        /// </summary>
        public void UpdatePlotTexts()
        {
            foreach (HorizontalBand band in _mainDrawing.GetHorizontalBands())
                foreach (DrawingElement element in band.Elements)
                    if (element is PlotText)
                        ((PlotText)element).InvalidateElement();
        }

        public float ZoomFactor
        {
            get { return _controller.ZoomFactor; }
            set { _controller.ZoomFactor = value; }
        }

        public SizeF CurrentSizeOnScreen
        {
            get { return new SizeF(Width, Height); }
        }

        /// <summary>
        /// Draws the plot into rect of a page (a documentation paper, its print and snapshot); rect
        /// is in pixels where the graphics draws in pixels, else in its page units.
        /// </summary>
        public void DrawOn(Solrilor.Interfaces.Gdi.GdiDrawingContext context, RectangleF rect)
        {
            var space = context.Graphics.PageUnit == GraphicsUnit.Pixel ? System.Drawing.Drawing2D.CoordinateSpace.Device : System.Drawing.Drawing2D.CoordinateSpace.Page;
            _mainDrawing.PrintOn(new DrawingContext(context.Graphics, context.IsPrinting), rect, space);
        }

        public void RefreshImmediately()
        {
            _controller.RefreshControlImmediately();
        }

        public override string ToString()
        {
            return Title;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SetMaster(null);
                if (_dependentWindow != null)
                    _dependentWindow.SetWfmDisplayInstance(null);
                _controller.Dispose();
                // A closed display's traces leave their (shared, cached) data sources.
                foreach (TpcWaveformBase wfm in GetWaveforms())
                    wfm.Dispose();
                _drawingSurface.DisposeAllDrawingElements();
            }
            base.Dispose(disposing);
        }
    }
}
