/*
 * Shows one input channel as a small bordered box with its name and four scalar readouts, for
 * cursor A, cursor B, RMS and peak-to-peak by default, laid out in a 5×2 grid. The box listens to
 * the plot's waveform added and removed events and keeps the waveforms whose data source maps to
 * its Input, with one TriggerLevel per tracked waveform. Clicking the box toggles the channel's
 * visibility, clicking the name label opens the channel dialog, and clicking a readout opens the
 * function picker with the shared timer stopped. The strip calls CalculateScalarValues through the
 * delegate built in the constructor. Static helpers apply range, offset and coupling to inputs and
 * rescale their trigger levels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;
using Solrilor.Plots;
using Solrilor.Utils;
using static Solrilor.Plots.WaveformDisplay;
using Solrilor.ScalarTables.ScalarTableB;
using Solrilor.ScalarTables.Common;
using Solrilor.Graph.Drawing.SimpleDrawing;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.ColorSystem;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Mathematic;
using Solrilor.TransPC.Devices;
using System.Threading;
using Solrilor.DataSources;
using System.Timers;
using ContentAlignment = Solrilor.Graph.Layout.ContentAlignment;
using DockStyle = Solrilor.Graph.Layout.DockStyle;
using SizeType = Solrilor.Graph.Layout.SizeType;

namespace Solrilor.Scope
{
    /// <summary>
    /// Holds the view state of one Input. The plot, the color item, the waveforms and the TPC
    /// system hold references back to it through events until Dispose detaches them.
    /// </summary>
    public class ChannelBox : DrawingElementContainer
    {
        /// <summary>
        /// Starting size, applied to Height and Width in the constructor.
        /// </summary>
        private float _width = 32f, _height = 32f;
        /// <summary>
        /// Placeholder set by ClearScalarDataText. ClearScalarCalculations writes empty strings
        /// instead.
        /// </summary>
        public const string EmptyScalarCalculation = "---.--";
        /// <summary>
        /// Public, and normally holds one entry per tracked waveform. AddTriggerLevel adds entries,
        /// RemoveWaveform removes them, and SetTriggerState reads the list grouped by Y band.
        /// </summary>
        public List<TriggerLevel> TriggerLevelList = new List<TriggerLevel>();
        private Input _InputItem;
        private GridLayoutDrawing _grid;
        /// <summary>
        /// The name label spans row 0. Each later row has a caption (lbCrsA, lbCrsB, lbRMS, lbPkPk)
        /// that takes the chosen function's abbreviation, and a matching *Data label that shows the
        /// computed value.
        /// </summary>
        private LabelDrawing _lbChannelName, lbCrsA, lbCrsAData, lbCrsB, lbCrsBData, lbRMS, lbRMSData, lbPkPk, lbPkPkData;
        /// <summary>
        /// The first entry supplies the channel name, the sample count for the size check and the
        /// cursor readouts, so most readers return early when the list is empty.
        /// </summary>
        private List<TpcWaveform> _ytWaveformList = new List<TpcWaveform>();
        private TransASPlotBase _plot;
        /// <summary>
        /// Owned by the caller and shared with the strip. ShowScalarFunctionDialog stops it while a
        /// function is being swapped.
        /// </summary>
        private System.Timers.Timer _timer;
        /// <summary>
        /// Slots 1 to 4 feed rows A, B, RMS and PP. ShowScalarFunctionDialog and
        /// SetScalarFunctionDescription replace a slot through ref, so these fields are reassigned
        /// at run time and are not fixed instances.
        /// </summary>
        private ScalarFunction _ScalarFunction1 = new CursorAmplitude(), _ScalarFunction2 = new CursorAmplitude(), _ScalarFunction3 = new RMS(), _ScalarFunction4 = new Solrilor.ScalarTables.Common.PeakPeak();
        /// <summary>
        /// Read only by UpdateCrsAText and UpdateCrsBText, which sample the first waveform at the
        /// cursor's X position.
        /// </summary>
        private VerticalCursor _CrsA, _CrsB;
        private ExclamationDrawing _ExclamationDrawing;

        /// <summary>
        /// Per-slot display settings, F1 to F4 in row order. The digit count becomes the "N" format
        /// precision in FormatNumber, so 3 gives "N3".
        /// </summary>
        private int _NrOfDigitsF1 = 2, _NrOfDigitsF2 = 2, _NrOfDigitsF3 = 2, _NrOfDigitsF4 = 2;
        private bool _EngineeringModeF1 = false, _EngineeringModeF2 = false, _EngineeringModeF3 = false, _EngineeringModeF4 = false;
        /// <summary>
        /// GetDescription and SetDescription carry the digit counts and engineering flags, but
        /// these format modes are not part of the description.
        /// </summary>
        private Utils.NumberFormattingMode _numberFormatF1 = NumberFormattingMode.StandardFormat,
            _numberFormatF2 = NumberFormattingMode.StandardFormat,
            _numberFormatF3 = NumberFormattingMode.StandardFormat,
            _numberFormatF4 = NumberFormattingMode.StandardFormat;
        /// <summary>
        /// One dialog instance shared with every TriggerLevel this box creates. ChannelBox_Click
        /// positions it above the box.
        /// </summary>
        private ChannelDialog _dialog;
        /// <summary>
        /// Wraps CalculateScalarValues. EnableCalculation toggles its EnableCalculation flag as the
        /// channel is shown or hidden.
        /// </summary>
        private ChannelStrip.ScalarChannelCalculation _ChannelCalculation;
        private ChannelStrip _ChannelStrip;
        private Scope _scope;

        #region public properties
        /// <summary>
        /// Every setter here calls NeedsRedraw. ShowScalarFunctionDialog writes the backing fields
        /// through ref and so skips that call.
        /// </summary>
        public int NrOfDigitsF1
        {
            get { return _NrOfDigitsF1; }
            set { this._NrOfDigitsF1 = value; NeedsRedraw(); }
        }
        public int NrOfDigitsF2
        {
            get { return _NrOfDigitsF2; }
            set { this._NrOfDigitsF2 = value; NeedsRedraw(); }
        }
        public int NrOfDigitsF3
        {
            get { return _NrOfDigitsF3; }
            set { this._NrOfDigitsF3 = value; NeedsRedraw(); }
        }
        public int NrOfDigitsF4
        {
            get { return _NrOfDigitsF4; }
            set { this._NrOfDigitsF4 = value; NeedsRedraw(); }
        }
        public bool EngineeringModeF1
        {
            get { return _EngineeringModeF1; }
            set { this._EngineeringModeF1 = value; NeedsRedraw(); }
        }
        public bool EngineeringModeF2
        {
            get { return _EngineeringModeF2; }
            set { this._EngineeringModeF2 = value; NeedsRedraw(); }
        }
        public bool EngineeringModeF3
        {
            get { return _EngineeringModeF3; }
            set { this._EngineeringModeF3 = value; NeedsRedraw(); }
        }
        public bool EngineeringModeF4
        {
            get { return _EngineeringModeF4; }
            set { this._EngineeringModeF4 = value; NeedsRedraw(); }
        }
        public Utils.NumberFormattingMode NumberFormatF1
        {
            get { return _numberFormatF1; }
            set { this._numberFormatF1 = value; NeedsRedraw(); }
        }
        public Utils.NumberFormattingMode NumberFormatF2
        {
            get { return _numberFormatF2; }
            set { this._numberFormatF2 = value; NeedsRedraw(); }
        }
        public Utils.NumberFormattingMode NumberFormatF3
        {
            get { return _numberFormatF3; }
            set { this._numberFormatF3 = value; NeedsRedraw(); }
        }
        public Utils.NumberFormattingMode NumberFormatF4
        {
            get { return _numberFormatF4; }
            set { this._numberFormatF4 = value; NeedsRedraw(); }
        }
        public ChannelDialog Dialog
        {
            get { return _dialog; }
        }
        public ChannelStrip.ScalarChannelCalculation ChannelCalculation
        {
            get { return _ChannelCalculation; }
        }
        public Input Input
        {
            get { return _InputItem; }
        }
        /// <summary>
        /// Looked up on each access from the ColorPickerEngine singleton, keyed by the current
        /// Input.
        /// </summary>
        public InputColorItem ColorItem
        {
            get { return TransPC.ColorSystem.ColorPickerEngine.Instance.GetInputColorItem(Input); }
        }
        /// <summary>
        /// The name is read back from the input of the first waveform's data source, so it depends
        /// on that source being a TpcInputDataSource. With no waveforms it returns an empty string.
        /// </summary>
        public string ChannelName
        {
            get
            {
                if (YtWaveformList.Count == 0)
                    return "";
                TpcYTWaveformBase ytWaveform = YtWaveformList.First();
                TpcInputDataSource ds = ytWaveform.DataSource as TpcInputDataSource;
                return ds.Input.ToString();
            }
            // Stores the text as the "ChName" attribute of the input, then reads it back through
            // the getter so the label shows what the input now holds. With no waveforms nothing is
            // stored.
            set
            {
                // setting of channel name allowed only for ytWaveform
                // FFT has no name.
                if (YtWaveformList.Count == 0)
                    return;
                TpcYTWaveformBase ytWaveform = YtWaveformList.First();
                TpcInputDataSource ds = ytWaveform.DataSource as TpcInputDataSource;
                ds.Input.SetAttribute("ChName", value);
                SetChannelName(ChannelName);
            }
        }

        /// <summary>
        /// True for an odd input whose even neighbour below it (index − 1) is set to Differential,
        /// on hardware without HasDifferentialModuleType1. For example, input 3 is treated as the
        /// negative half when input 2 is differential. EnableChannel refuses to show such a
        /// channel, and the visibility handler forces its trace hidden.
        /// </summary>
        private bool IsDifferential
        {
            get
            {
                return (!_InputItem.Info.HasDifferentialModuleType1) && (_InputItem.InputIndex % 2 != 0)
                   && (_InputItem.Board.Inputs[_InputItem.InputIndex - 1].AmplifierSettings.InputMode == InputMode.Differential);
            }
        }

        public List<TpcWaveform> YtWaveformList
        {
            get { return _ytWaveformList; }
        }

        /// <summary>
        /// Rewritten by each of the four slot checks in CalculateScalarValues, so it reflects the
        /// last slot only. If slot 3 is skipped but slot 4 is computed, it ends up false.
        /// </summary>
        private bool _ScalarValuesNotCalculated = false;
        public bool ScalarValuesNotCalculated
        {
            get { return this._ScalarValuesNotCalculated; }
        }

        #endregion

        /// <summary>
        /// Shows the "---.--" placeholder in all four value labels.
        /// </summary>
        public void ClearScalarDataText()
        {
            lbCrsAData.Text = EmptyScalarCalculation;
            lbCrsBData.Text = EmptyScalarCalculation;
            lbRMSData.Text = EmptyScalarCalculation;
            lbPkPkData.Text = EmptyScalarCalculation;
        }

        #region public methods
        /// <summary>
        /// Wiring order: plot events, then the initial waveform (which may be null), then colors
        /// and the grid, the scalar function defaults, the configuration hook, and finally
        /// ReloadValues, which may hide the channel straight away. The initial waveform gets no
        /// TriggerLevel here; InitializeTriggerLevels adds it later.
        /// </summary>
        public ChannelBox(Scope scope, String ChannelName, Input InputItem
            , TpcWaveform ytWaveform, TransASPlotBase plot
            , VerticalCursor crsA, VerticalCursor crsB, ChannelDialog dialog, System.Timers.Timer _ScalarCalculationTimer, ChannelStrip strip)
        {
            _scope = scope;
            _ChannelStrip = strip;
            _timer = _ScalarCalculationTimer;
            // The strip gets this box's calculation through this wrapper and no longer needs a
            // direct call into the box.
            _ChannelCalculation = new ChannelStrip.ScalarChannelCalculation(new CalculateScalar(CalculateScalarValues));
            this.Name = "ChannelBox";
            // Every waveform the plot adds or removes is routed here; AddWaveform and
            // RemoveWaveform ignore the ones that belong to other inputs.
            plot.WaveformAdded += plot_WaveformAdded;
            plot.WaveformRemoved += plot_WaveformRemoved;
            this._InputItem = InputItem;
            if (ytWaveform != null)
                _ytWaveformList.Add(ytWaveform);
            this._dialog = dialog;
            // Only the initial waveform is hooked here. Waveforms added later are hooked in
            // AddWaveform, and Dispose unhooks every waveform in the list.
            if (ytWaveform != null)
                ytWaveform.ColorChangedEvent += new EventHandler(ytWaveform_ColorChangedEvent);
            if (ytWaveform != null)
                ytWaveform.VisibilityChanged += new EventHandler(ytWaveform_VisibilityChanged);
            this._plot = plot;
            EnableSelection = true;
            BubbleEvent = true;

            this.Height = this._height;
            this.Width = this._width;
            this.MarginRight = 2;
            this.MarginTop = 2;
            // The exclamation marker belongs to the box; the RMS and PP value labels are built as
            // LabelDrawingWithExclamation around this box.
            this._ExclamationDrawing = new ExclamationDrawing();
            AddSimpleDrawing(this._ExclamationDrawing);

            // Clicking the box itself toggles visibility (lbChannelName_Click), while clicking the
            // name label opens the dialog (ChannelBox_Click).
            this.Click += lbChannelName_Click;
            this.EnableBorder = true;
            // The background flag doubles as the shown/hidden state: lbChannelName_Click toggles
            // on it and MouseMove copies it into dragged traces. With no initial waveform the box
            // starts unfilled.
            this.EnableBackground = ytWaveform != null ? ytWaveform.Visible : false;
            // Border and background are both rebuilt component by component from the input's color
            // item.
            this.BorderColor = Color.FromArgb(ColorItem.InputColor.A, ColorItem.InputColor.R, ColorItem.InputColor.G, ColorItem.InputColor.B);
            this.BackgroundColor = Color.FromArgb(ColorItem.InputColor.A, ColorItem.InputColor.R, ColorItem.InputColor.G, ColorItem.InputColor.B);
            this.BorderType = BorderType.Simple;
            ColorItem.ColorChanged += new EventHandler<TransPC.ColorSystem.ColorInputEventArgs>(InputItem_ColorChanged);

            // Five rows by two columns. Column 0 is a fixed 10 units wide and column 1 takes the
            // remaining 100 percent; row 0 is set to height 5 for the name.
            _grid = new GridLayoutDrawing(5, 2);
            _grid.Columns[0].Type = SizeType.Absolute;
            _grid.Columns[0].Width = 10;
            _grid.Columns[1].Type = SizeType.Percent;
            _grid.Columns[1].Width = 100;
            _grid.Rows[0].Height = 5;
            _grid.SetMargin(2.5f);

            _lbChannelName = new LabelDrawing(ChannelName);
            _lbChannelName.ContentAlignment = ContentAlignment.MiddleRight;
            _lbChannelName.DockStyle = DockStyle.Fill;
            _lbChannelName.EnableSelection = true;
            _lbChannelName.Click += ChannelBox_Click;
            _lbChannelName.Font = new Font("Arial", 10f, FontStyle.Bold);
            // Judging by the calls below, the arguments are row, row span, column and column span:
            // the name sits in row 0 across both columns, and rows 1 to 4 put a caption in column
            // 0 and its value in column 1.
            _grid.Add(_lbChannelName, 0, 1, 0, 2);

            lbCrsA = new LabelDrawing("A", new Font("Arial", 8f, FontStyle.Regular));
            lbCrsA.DockStyle = DockStyle.Fill;
            lbCrsAData = new LabelDrawing();
            lbCrsAData.DockStyle = DockStyle.Fill;
            lbCrsAData.Font = new Font("Arial", 8f, FontStyle.Regular);

            lbCrsAData.EnableSelection = true;
            lbCrsAData.Click += lbCrsAData_Click;
            lbCrsAData.ContentAlignment = ContentAlignment.MiddleCenter;
            _grid.Add(lbCrsA, 1, 1, 0, 1);
            _grid.Add(lbCrsAData, 1, 1, 1, 1);

            lbCrsB = new LabelDrawing("B", new Font("Arial", 8f, FontStyle.Regular));
            lbCrsB.DockStyle = DockStyle.Fill;
            lbCrsBData = new LabelDrawing();
            lbCrsBData.DockStyle = DockStyle.Fill;
            lbCrsBData.Font = new Font("Arial", 8f, FontStyle.Regular);

            lbCrsBData.EnableSelection = true;
            lbCrsBData.Click += lbCrsBData_Click;
            lbCrsBData.ContentAlignment = ContentAlignment.MiddleCenter;
            _grid.Add(lbCrsB, 2, 1, 0, 1);
            _grid.Add(lbCrsBData, 2, 1, 1, 1);

            lbRMS = new LabelDrawing("RMS", new Font("Arial", 8f, FontStyle.Regular));
            lbRMS.DockStyle = DockStyle.Fill;
            lbRMSData = new LabelDrawingWithExclamation(this);
            lbRMSData.DockStyle = DockStyle.Fill;
            lbRMSData.Font = new Font("Arial", 8f, FontStyle.Regular);

            lbRMSData.EnableSelection = true;
            lbRMSData.Click += lbRMSData_Click;
            lbRMSData.ContentAlignment = ContentAlignment.MiddleCenter;
            _grid.Add(lbRMS, 3, 1, 0, 1);
            _grid.Add(lbRMSData, 3, 1, 1, 1);

            lbPkPk = new LabelDrawing("PP", new Font("Arial", 8f, FontStyle.Regular));
            lbPkPk.DockStyle = DockStyle.Fill;
            lbPkPkData = new LabelDrawingWithExclamation(this);
            lbPkPkData.DockStyle = DockStyle.Fill;
            lbPkPkData.Font = new Font("Arial", 8f, FontStyle.Regular);

            lbPkPkData.EnableSelection = true;
            lbPkPkData.Click += lbPkPkData_Click;
            lbPkPkData.ContentAlignment = ContentAlignment.MiddleCenter;
            _grid.Add(lbPkPk, 4, 1, 0, 1);
            _grid.Add(lbPkPkData, 4, 1, 1, 1);
            this.Add(_grid);

            // Slot 1 spans cursor indices 0 to 1 and carries a single cursor parameter labelled
            // 'A'.
            _ScalarFunction1.Cursor1 = 0;
            _ScalarFunction1.Cursor2 = 1;
            _ScalarFunction1.Parameters.Clear();
            _ScalarFunction1.Parameters.Add(new ScalarFunctionParameter_Cursor("Cursor 1", 'A'));

            // Slot 2 uses index 1 for both cursors and carries a cursor parameter labelled 'B'.
            _ScalarFunction2.Cursor1 = 1;
            _ScalarFunction2.Cursor2 = 1;
            _ScalarFunction2.Parameters.Clear();
            _ScalarFunction2.Parameters.Add(new ScalarFunctionParameter_Cursor("Cursor 2", 'B'));

            // RMS and peak-to-peak are evaluated between cursor indices 0 and 1.
            _ScalarFunction3.Cursor1 = 0;
            _ScalarFunction3.Cursor2 = 1;
            _ScalarFunction4.Cursor1 = 0;
            _ScalarFunction4.Cursor2 = 1;
            // With a null initial waveform the four functions keep whatever primary trace they
            // had; AddWaveform sets it once a matching waveform arrives.
            UpdateScalarFunctionDescriptions(ytWaveform);

            _CrsA = crsA;
            _CrsB = crsB;

            // The subscription is made only when a system exists, and Dispose checks the same
            // condition before detaching.
            if (TpcSystemHolder.TheTpcSystem != null)
            {
                TpcSystemHolder.TheTpcSystem.ConfigurationChanged += system_ConfigurationChanged;
            }
            // Brings the disabled state and the stored channel name in line with the input before
            // the box is first drawn.
            ReloadValues();
        }

        private void system_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            ReloadValues();
        }

        /// <summary>
        /// A drawing element that is not a TpcWaveform becomes null here, and AddWaveform ignores
        /// it.
        /// </summary>
        private void plot_WaveformAdded(object sender, DrawingElementEventArgs e)
        {
            TpcWaveform ytWaveform = e.DrawingElement as TpcWaveform;
            AddWaveform(ytWaveform);
        }

        private void plot_WaveformRemoved(object sender, DrawingElementEventArgs e)
        {
            TpcWaveform ytWaveform = e.DrawingElement as TpcWaveform;
            RemoveWaveform(ytWaveform);
        }

        /// <summary>
        /// Any tracked waveform's change is pushed to the box and, through Enable/DisableChannel,
        /// to every other waveform of this channel.
        /// </summary>
        private void ytWaveform_VisibilityChanged(object sender, EventArgs e)
        {
            if (YtWaveformList.Count == 0)
                return;

            TpcYTWaveformBase tpcYTWaveform = (TpcYTWaveformBase)sender;
            // A trace that becomes visible on the negative half of a differential pair is hidden
            // again before the box state is updated.
            if (tpcYTWaveform.Visible && IsDifferential) // Negative channel, there is no separate trace for it.
            {
                tpcYTWaveform.Visible = false;
            }
            if (tpcYTWaveform.Visible == true)
            {
                EnableChannel();
            }
            else
            {
                DisableChannel();
            }
        }

        /// <summary>
        /// With input colors enabled the box takes the color item's color, and the waveform's new
        /// color is not spread. Otherwise the new color is copied to every waveform of the channel
        /// and to the color item, which also raises InputItem_ColorChanged.
        /// </summary>
        private void ytWaveform_ColorChangedEvent(object sender, EventArgs e)
        {
            TpcYTWaveformBase ytWaveform = (TpcYTWaveformBase)sender;
            Color newColor = ytWaveform.Color;
            if (ColorPickerEngine.Instance.EnableInputColor)
            {
                InputColorItem colorItem = ColorPickerEngine.Instance.GetInputColorItem(Input);
                BackgroundColor = ColorItem.InputColor;
                BorderColor = ColorItem.InputColor;
            }
            else
            {
                foreach (var ytWfm in YtWaveformList)
                {
                    ytWfm.Color = newColor;
                }

                ColorItem.SetInputColor(newColor, true);
                BackgroundColor = newColor;
                BorderColor = newColor;
            }
        }

        /// <summary>
        /// Set by a left press and cleared only in MouseLeave, so any later left-button move inside
        /// the box starts a drag.
        /// </summary>
        private bool _StartDragDrop = false;
        public override bool MouseDown(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            // Consuming the left press keeps base handling from acting on what may become a drag.
            if (e.Button == MouseButtons.Left)
            {
                _StartDragDrop = true;
                return true;
            }
            return base.MouseDown(e, mousePosMm, IsSender, mouseState);
        }

        /// <summary>
        /// The drag carries a new TpcWaveform built from the color item's device, board and input,
        /// with the input color, this plot, and visibility taken from the box background. The
        /// existing waveforms are not handed over.
        /// </summary>
        public override bool MouseMove(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState, CartesianAxis axis)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (_StartDragDrop == true)
                {
                    TpcYTWaveformBase yt = new TpcWaveform(ColorItem.DeviceIndex, ColorItem.BoardAddress, ColorItem.InputIndex);
                    yt.Color = ColorItem.InputColor;
                    yt.SetPlot(_plot);
                    yt.Visible = this.EnableBackground;

                    DraggedTrace dt = new DraggedTrace(yt, _plot.WfmDisplay);
                    StartDragDrop(dt);
                    return false;
                }
            }
            return base.MouseMove(e, mousePosMm, IsSender, mouseState, axis);
        }

        /// <summary>
        /// Drags the trace out of the drawing control, as the plot's trace boxes do; displays,
        /// tables and readouts take it on drop.
        /// </summary>
        private void StartDragDrop(DraggedTrace trace)
        {
            // DoDragDrop runs a modal loop and returns only after the drop or a cancel, so
            // MouseMove returns false after the drag has ended.
            DrawingSurface.DrawingControl.DoDragDrop(trace, DragDropEffects.Copy | DragDropEffects.Move);
        }

        /// <summary>
        /// A right release asks for the popup menu; base handling runs for every button.
        /// </summary>
        public override void MouseUp(MouseEventArgs e, PointF mousePosMm, bool IsSender, MouseState mouseState)
        {
            if (e.Button == MouseButtons.Right)
            {
                base.RequestPopupMenu();
            }
            base.MouseUp(e, mousePosMm, IsSender, mouseState);
        }

        public override void MouseLeave()
        {
            _StartDragDrop = false;
            base.MouseLeave();
        }

        #region update value
        /// <summary>
        /// Each readout click passes the slot's fields by ref, so the picker's choices land
        /// straight in them, and the caption label, not the value label, receives the new
        /// abbreviation.
        /// </summary>
        private void lbCrsAData_Click(object sender, EventArgs e)
        {
            ShowScalarFunctionDialog(ref _ScalarFunction1, lbCrsA, ref _NrOfDigitsF1, ref _EngineeringModeF1, ref _numberFormatF1);
        }

        private void lbCrsBData_Click(object sender, EventArgs e)
        {
            ShowScalarFunctionDialog(ref _ScalarFunction2, lbCrsB, ref _NrOfDigitsF2, ref _EngineeringModeF2, ref _numberFormatF2);
        }

        private void lbRMSData_Click(object sender, EventArgs e)
        {
            ShowScalarFunctionDialog(ref _ScalarFunction3, lbRMS, ref _NrOfDigitsF3, ref _EngineeringModeF3, ref _numberFormatF3);
        }

        private void lbPkPkData_Click(object sender, EventArgs e)
        {
            ShowScalarFunctionDialog(ref _ScalarFunction4, lbPkPk, ref _NrOfDigitsF4, ref _EngineeringModeF4, ref _numberFormatF4);
        }

        /// <summary>
        /// Toggle for a click anywhere on the box, keyed on the background flag that
        /// SetVisibilityOfChannelBox maintains.
        /// </summary>
        private void lbChannelName_Click(object sender, EventArgs e)
        {
            if (EnableBackground == true)
            {
                DisableChannel();
            }
            else
            {
                EnableChannel();
            }
        }

        /// <summary>
        /// Keeps border and background in step with the input's color, whoever changed it.
        /// </summary>
        private void InputItem_ColorChanged(object sender, TransPC.ColorSystem.ColorInputEventArgs e)
        {
            this.BackgroundColor = Color.FromArgb(ColorItem.InputColor.A, ColorItem.InputColor.R, ColorItem.InputColor.G, ColorItem.InputColor.B);
            BorderColor = Color.FromArgb(ColorItem.InputColor.A, ColorItem.InputColor.R, ColorItem.InputColor.G, ColorItem.InputColor.B);
        }

        /// <summary>
        /// Opens the channel dialog above the box. The top is the box's InnerBounds.Y minus a 5 mm
        /// gap minus the dialog height in millimetres; for example Y = 40 mm with a 30 mm dialog
        /// gives 5 mm. pixelTop carries the X coordinate, shifted by the visible area's X, and both
        /// values are converted to pixels before ShowDialog.
        /// </summary>
        private void ChannelBox_Click(object sender, EventArgs e)
        {
            float pixelTop = InnerBounds.X;
            float dialogHeightMm = float.NaN;

            using (Graphics g = DrawingSurface.DrawingControl.CreateGraphics())
            {
                dialogHeightMm = GraphicsHelper.PixeltoMM(g, _dialog.Height);
            }
            float dialogTopMm = InnerBounds.Y - 5 - dialogHeightMm;

            // Convert to client coordinates
            if (VisibleArea.HasValue)
            {
                pixelTop -= VisibleArea.Value.X;
            }
            using (Graphics g = DrawingSurface.DrawingControl.CreateGraphics())
            {
                pixelTop = GraphicsHelper.MMtoPixel(g, pixelTop);
                dialogTopMm = GraphicsHelper.MMtoPixel(g, dialogTopMm);
            }
            _dialog.ShowDialog(DrawingSurface.DrawingControl, ColorItem, (int)pixelTop, (int)dialogTopMm);
        }

        /// <summary>
        /// Either trigger transition rebuilds the above/below marker for the waveform's Y band from
        /// the whole TriggerLevelList.
        /// </summary>
        private void triggerLevel_TriggerIsInside(object sender, TriggerStateArgs e)
        {
            MarkTriggerAboveBelow markTrigger = _ChannelStrip.MarkTriggers[e.Waveform.YBand];
            SetTriggerState(markTrigger);
        }

        private void triggerLevel_TriggerIsOutside(object sender, TriggerStateArgs e)
        {
            MarkTriggerAboveBelow markTrigger = _ChannelStrip.MarkTriggers[e.Waveform.YBand];
            SetTriggerState(markTrigger);
        }

        #endregion 
        #region drag&drop support

        /// <summary>
        /// Only another ChannelBox is accepted, as a copy; any other dragged element is refused.
        /// </summary>
        public override void OnDragOver(DragDropEventArgs e)
        {
            DrawingElement draggedElement = e.DrawingElement;
            if (draggedElement is ChannelBox)
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        /// <summary>
        /// The drop copies the dragged input's range, offset and coupling (rescaling this input's
        /// trigger levels), then its master-disable, trigger-mode and comparator settings. Trigger
        /// levels and the channel name are not copied.
        /// </summary>
        public override void OnDragDrop(DragDropEventArgs e)
        {
            DrawingElement draggedElement = e.DrawingElement;
            if (draggedElement is ChannelBox)
            {
                ChannelBox box = (ChannelBox)draggedElement;
                CopyChannel(box.Input, Input);
                Input.TriggerSettings.MasterDisable = box.Input.TriggerSettings.MasterDisable;
                Input.TriggerSettings.TriggerMode = box.Input.TriggerSettings.TriggerMode;
                Input.TriggerSettings.ComparatorMode = box.Input.TriggerSettings.ComparatorMode;
            }
        }
        #endregion
        /// <summary>
        /// Detaches handlers from the plot, the color item, every tracked waveform and the system
        /// before base disposal, so those sources stop calling into a disposed box.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.Click -= ChannelBox_Click;
            ColorItem.ColorChanged -= InputItem_ColorChanged;
            _plot.WaveformAdded -= plot_WaveformAdded;
            _plot.WaveformRemoved -= plot_WaveformRemoved;

            foreach (TpcYTWaveformBase ytWaveform in YtWaveformList)
            {
                ytWaveform.ColorChangedEvent -= ytWaveform_ColorChangedEvent;
                ytWaveform.VisibilityChanged -= ytWaveform_VisibilityChanged;
            }
            if (TpcSystemHolder.TheTpcSystem != null)
            {
                TpcSystemHolder.TheTpcSystem.ConfigurationChanged -= system_ConfigurationChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Hides the channel and remembers it in _channelOff when the input is disabled. The first
        /// reload after the input is enabled again shows it once and clears the flag; otherwise
        /// visibility is left alone. The name label is always refreshed from "ChName".
        /// </summary>
        private void ReloadValues()
        {
            if (_InputItem.AmplifierSettings.InputMode == InputMode.Disabled)
            {
                DisableChannel();
                _channelOff = true;
            }
            else if (_channelOff == true)
            {
                _channelOff = false;
                EnableChannel();
            }
            // get channel name
            string name = _InputItem.GetAttribute("ChName");
            SetChannelName(name);
        }

        /// <summary>
        /// Blanks all four readouts; RemoveWaveform calls this when the last waveform of the
        /// channel goes away.
        /// </summary>
        private void ClearScalarCalculations()
        {
            lbCrsAData.Text = "";
            lbCrsBData.Text = "";
            lbPkPkData.Text = "";
            lbRMSData.Text = "";
        }

        /// <summary>
        /// Points all four functions at the given waveform as their primary trace. A null waveform
        /// changes nothing.
        /// </summary>
        private void UpdateScalarFunctionDescriptions(TpcWaveform ytWaveform)
        {
            if (ytWaveform != null)
                _ScalarFunction1.TraceParameter.TraceDescription = new TraceDescription(ytWaveform.GetDescription(), 0, 0);
            if (ytWaveform != null)
                _ScalarFunction2.TraceParameter.TraceDescription = new TraceDescription(ytWaveform.GetDescription(), 0, 0);
            if (ytWaveform != null)
                _ScalarFunction3.TraceParameter.TraceDescription = new TraceDescription(ytWaveform.GetDescription(), 0, 0);
            if (ytWaveform != null)
                _ScalarFunction4.TraceParameter.TraceDescription = new TraceDescription(ytWaveform.GetDescription(), 0, 0);
        }

        /// <summary>
        /// Rebuilds tracking from the plot. The list is copied first because RemoveWaveform removes
        /// from YtWaveformList and would break a foreach over it. Removing also drops trigger
        /// levels, and adding recreates them.
        /// </summary>
        public void UpdateWaveforms()
        {
            List<TpcWaveform> ytWaveforms = new List<TpcWaveform>(YtWaveformList);
            foreach (TpcWaveform ytWfm in ytWaveforms)
            {
                RemoveWaveform(ytWfm);
            }
            List<TpcWaveformBase> waveforms = _plot.GetWaveforms();
            foreach (TpcWaveformBase waveform in waveforms)
            {
                if (waveform is TpcWaveform)
                    AddWaveform((TpcWaveform)waveform);
            }
            // get channel name
            ReloadValues();
        }

        /// <summary>
        /// Matches on device index, board address and input number. There is no duplicate check, so
        /// adding the same waveform twice tracks it twice, with two trigger levels. The first match
        /// shows the channel and gives the box its color.
        /// </summary>
        private void AddWaveform(TpcWaveform ytWaveform)
        {
            if (ytWaveform == null)
                return;
            TpcInputDataSource tpcDataSource = ytWaveform.DataSource as TpcInputDataSource;
            if (tpcDataSource == null)
                return;
            // apparently the Input is null sometimes?
            if (tpcDataSource.Input == null)
                tpcDataSource.ForceToFindInput();

            if (Input.Device.DeviceIndex == tpcDataSource.DeviceIndex &&
                Input.Board.BoardAddress == tpcDataSource.BoardAddress &&
                Input.InputIndex == tpcDataSource.InputNumber)
            {
                YtWaveformList.Add(ytWaveform);
                ytWaveform.ColorChangedEvent += new EventHandler(ytWaveform_ColorChangedEvent);
                ytWaveform.VisibilityChanged += new EventHandler(ytWaveform_VisibilityChanged);
                AddTriggerLevel(ytWaveform);

                if (YtWaveformList.Count == 1)
                {
                    EnableChannel();
                    BackgroundColor = ytWaveform.Color;
                    BorderColor = ytWaveform.Color;
                }
                UpdateScalarFunctionDescriptions(ytWaveform);
            }
        }
        /// <summary>
        /// Matches by comparing the color item's input object with the data source's Input, a
        /// different test from AddWaveform's numeric match. When the list becomes empty the
        /// readouts are blanked and the box is hidden before the trigger level is detached and its
        /// band marker recomputed.
        /// </summary>
        private void RemoveWaveform(TpcWaveform ytWaveform)
        {
            if (ytWaveform == null)
                return;
            TpcInputDataSource tpcDataSource = ytWaveform.DataSource as TpcInputDataSource;
            if (tpcDataSource == null)
                return;

            if (ColorItem.InputObject.Equals(tpcDataSource.Input))
            {
                YtWaveformList.Remove(ytWaveform);
                if (YtWaveformList.Count == 0)
                {
                    ClearScalarCalculations();
                    SetVisibilityOfChannelBox(false);
                }
                ytWaveform.ColorChangedEvent -= ytWaveform_ColorChangedEvent;
                ytWaveform.VisibilityChanged -= ytWaveform_VisibilityChanged;

                TriggerLevel level = TriggerLevelList.Find(item => item.Waveform.Equals(ytWaveform));
                if(level != null)
                {
                    level.TriggerIsOutside -= triggerLevel_TriggerIsOutside;
                    level.TriggerIsInside -= triggerLevel_TriggerIsInside;
                    
                    TriggerLevelList.Remove(level);
                    level.RemoveItself();
                    SetTriggerState(_ChannelStrip.MarkTriggers[level.YBand]);
                } 
            }
        }

        /// <summary>
        /// Each level is drawn on its waveform's Y ruler and band and shares this box's dialog.
        /// </summary>
        private void AddTriggerLevel(TpcYTWaveformBase ytWaveform)
        {
            TriggerLevel triggerLevel = new TriggerLevel(_scope, (TpcWaveform)ytWaveform, ytWaveform.YBand);
            triggerLevel.Dialog = _dialog;
            triggerLevel.TriggerIsOutside += triggerLevel_TriggerIsOutside;
            triggerLevel.TriggerIsInside += triggerLevel_TriggerIsInside;
            _plot.AddDrawingElement(triggerLevel, ytWaveform.YRuler, ytWaveform.YBand);
            TriggerLevelList.Add(triggerLevel);
        }

        /// <summary>
        /// Fills gaps only: a waveform that already has a level keeps it. The initial waveform from
        /// the constructor gets its level here.
        /// </summary>
        public void InitializeTriggerLevels()
        {
            foreach (TpcYTWaveformBase ytWaveform in YtWaveformList)
            {
                TriggerLevel triggerLevel = TriggerLevelList.Find(item => item.Waveform.Equals(ytWaveform));
                if(triggerLevel == null)
                {
                    AddTriggerLevel(ytWaveform);
                }
            }
        }

        /// <summary>
        /// Saves slot settings in order 1 to 4, with the board stored as its address minus 65
        /// (address 66 gives index 1) and the color as the background ARGB.
        /// </summary>
        public ChannelBoxDescription GetDescription()
        {
            ChannelBoxDescription channelBoxDescription = new ChannelBoxDescription();
            channelBoxDescription.DeviceIndex = Input.Device.DeviceIndex;
            channelBoxDescription.BoardIndex = Input.Board.BoardAddress - 65;
            channelBoxDescription.InputIndex = Input.InputIndex;
            channelBoxDescription.NrOfDigitsFunctions.Add(NrOfDigitsF1);
            channelBoxDescription.NrOfDigitsFunctions.Add(NrOfDigitsF2);
            channelBoxDescription.NrOfDigitsFunctions.Add(NrOfDigitsF3);
            channelBoxDescription.NrOfDigitsFunctions.Add(NrOfDigitsF4);
            channelBoxDescription.EngineeringModeFunctions.Add(EngineeringModeF1);
            channelBoxDescription.EngineeringModeFunctions.Add(EngineeringModeF2);
            channelBoxDescription.EngineeringModeFunctions.Add(EngineeringModeF3);
            channelBoxDescription.EngineeringModeFunctions.Add(EngineeringModeF4);
            channelBoxDescription.ScalarFunctions.Add(_ScalarFunction1.GetDescription());
            channelBoxDescription.ScalarFunctions.Add(_ScalarFunction2.GetDescription());
            channelBoxDescription.ScalarFunctions.Add(_ScalarFunction3.GetDescription());
            channelBoxDescription.ScalarFunctions.Add(_ScalarFunction4.GetDescription());
            channelBoxDescription.ARGB = this.BackgroundColor.ToArgb();
            return channelBoxDescription;
        }

        /// <summary>
        /// Replaces the function with a new one built from the stored ID, then restores the
        /// cursors, the primary trace and the parameters by index. The stored parameter count must
        /// not exceed what the new function has. The caption keeps only the text before the first
        /// '(' of the abbreviation, so "Abc(2)" becomes "Abc".
        /// </summary>
        private void SetScalarFunctionDescription(LabelDrawing label, ref ScalarFunction func, ScalarFunctionDesc desc)
        {
            func = ScalarFunctionList.GetScalarFunction(desc.ID);
            func.Cursor1 = desc.Cursor1;
            func.Cursor2 = desc.Cursor2;
            func.TraceParameter.SetDescription(desc.PrimaryTrace);
            for (int i = 0; i < desc.Parameters.Count; i++)
            {
                func.Parameters[i].SetDescription(desc.Parameters[i]);
            }
            string name = func.Abbreviation;
            label.Text = name.Split('(')[0];
        }

        /// <summary>
        /// Applies entries in a fixed order, and any exception, such as a list with fewer than four
        /// entries, is swallowed. Settings applied before the failure stay in place.
        /// </summary>
        public void SetDescription(ChannelBoxDescription desc)
        {
            try
            {
                NrOfDigitsF1 = desc.NrOfDigitsFunctions[0];
                NrOfDigitsF2 = desc.NrOfDigitsFunctions[1];
                NrOfDigitsF3 = desc.NrOfDigitsFunctions[2];
                NrOfDigitsF4 = desc.NrOfDigitsFunctions[3];
                EngineeringModeF1 = desc.EngineeringModeFunctions[0];
                EngineeringModeF2 = desc.EngineeringModeFunctions[1];
                EngineeringModeF3 = desc.EngineeringModeFunctions[2];
                EngineeringModeF4 = desc.EngineeringModeFunctions[3];

                SetScalarFunctionDescription(lbCrsA, ref _ScalarFunction1, desc.ScalarFunctions[0]);
                SetScalarFunctionDescription(lbCrsB, ref _ScalarFunction2, desc.ScalarFunctions[1]);
                SetScalarFunctionDescription(lbRMS, ref _ScalarFunction3, desc.ScalarFunctions[2]);
                SetScalarFunctionDescription(lbPkPk, ref _ScalarFunction4, desc.ScalarFunctions[3]);
            }
            catch (Exception) { }
        }

        public void SetChannelName(string name)
        {
            _lbChannelName.Text = name;
        }
        #endregion


        #region private funcs
        /// <summary>
        /// The shared timer is stopped so no calculation runs while a function is replaced, and
        /// restarted whether the user confirms or cancels. Cursor and trace selection are locked to
        /// this box's own. On OK, stale point descriptions are cleared from every tracked waveform
        /// before the new function and formatting are written back through ref.
        /// </summary>
        private void ShowScalarFunctionDialog(ref ScalarFunction function, LabelDrawing label, ref int nrOfDigits, ref bool engineeringMode, ref Utils.NumberFormattingMode nrFormat)
        {
            _timer.Stop();
            using (SelectScalarFunctionDialog dialog = new SelectScalarFunctionDialog(_plot.WfmDisplay))
            {
                dialog.Cursor1ComboBox.Enabled = false;
                dialog.Cursor2ComboBox.Enabled = false;
                dialog.ScalarFunction = function;
                dialog.NumDigits = nrOfDigits;
                dialog.NumberFormat = nrFormat;
                dialog.PrimaryTraceControl.TraceComboBox.Enabled = false;
                dialog.ShowDualPart = function.ShowDualPart;
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    foreach (TpcWaveformBase ytWaveform in YtWaveformList)
                    {
                        ytWaveform.ClearPointDescriptions();
                    }
                    function = dialog.ScalarFunction;
                    string name = dialog.ScalarFunction.Abbreviation;
                    label.Text = name.Split('(')[0];
                    nrOfDigits = dialog.NumDigits;
                    nrFormat = dialog.NumberFormat;
                    function.ShowDualPart = dialog.ShowDualPart;
                }
            }
            _timer.Start();
        }

        /// <summary>
        /// Visible means the calculation flag is updated, the trigger levels are active and the
        /// background is on; hiding reverses all three.
        /// </summary>
        private void SetVisibilityOfChannelBox(bool visible)
        {
            EnableCalculation(visible);
            SetTriggersInactive(!visible);
            this.EnableBackground = visible;
        }

        private void EnableCalculation(bool value)
        {
            ChannelCalculation.EnableCalculation = !value;
        }

        /// <summary>
        /// Applies the same flag to every TriggerLevel of this box.
        /// </summary>
        private void SetTriggersInactive(bool value)
        {
            foreach (TriggerLevel t in TriggerLevelList)
            {
                t.TriggerInactive = value;
            }
        }

        /// <summary>
        /// Records that ReloadValues hid the channel because the input was disabled, so a later
        /// reload re-enables it only once.
        /// </summary>
        private bool _channelOff = false;
        /// <summary>
        /// Does nothing for the negative half of a differential pair or when no waveform is
        /// tracked. Showing a channel whose input is disabled switches the input to SingleEnded.
        /// </summary>
        private void EnableChannel()
        {
            if (IsDifferential)
            {
                return;
            }

            foreach (TpcYTWaveformBase ytWaveform in YtWaveformList)
            {
                ytWaveform.Visible = true;
                SetVisibilityOfChannelBox(ytWaveform.Visible);
                if (_InputItem.AmplifierSettings.InputMode == InputMode.Disabled)
                {
                    _InputItem.AmplifierSettings.InputMode = InputMode.SingleEnded;
                }
            }
        }

        /// <summary>
        /// Hides each tracked waveform; with an empty list the box keeps its current state. The
        /// input mode is left untouched.
        /// </summary>
        private void DisableChannel()
        {
            foreach (TpcYTWaveformBase ytWaveform in YtWaveformList)
            {
                ytWaveform.Visible = false;
                SetVisibilityOfChannelBox(ytWaveform.Visible);
            }
        }

        /// <summary>
        /// Any fractional part of the source offset is dropped by the int cast before the copy.
        /// </summary>
        public static void CopyChannel(Input source, Input destination)
        {
            SetRangeAndOffset(destination, source.AmplifierSettings.RangeVolt, (int)source.AmplifierSettings.OffsetPercent, source.AmplifierSettings.InputCoupling);
        }

        /// <summary>
        /// When linked, the settings go to the first eight inputs across all devices and boards in
        /// index order. Once count reaches 8 the inner loop breaks at once for every later board.
        /// In that mode the given input and channel name are not used. When not linked, only the
        /// given input changes, and the name is written only if it is not empty.
        /// </summary>
        public static void CallSetRangeAndOffset(string channelName, bool AmplifierSettingsLinkWithChannels, bool TriggerModeLinkWithChannels, Input input, double Range, int Offset, string coupling)
        {
            if (AmplifierSettingsLinkWithChannels)
            {
                TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                if (system != null)
                {
                    int count = 0;
                    for (int devIndex = 0; devIndex < system.Devices.Count; devIndex++)
                    {
                        Device dev = system.Devices[devIndex];
                        for (int brdIndex = 0; brdIndex < dev.Boards.Count; brdIndex++)
                        {
                            Board board = dev.Boards[brdIndex];
                            for (int inputIndex = 0; inputIndex < board.Inputs.Count; inputIndex++)
                            {
                                if (count == 8)
                                    break;
                                Input inputElem = board.Inputs[inputIndex];
                                SetRangeAndOffset(inputElem, Range, Offset, coupling);
                                count++;
                            }
                        }
                    }
                }
            }
            else
            {
                SetRangeAndOffset(input, Range, Offset, coupling);
                if (!String.IsNullOrEmpty(channelName))
                    input.SetAttribute("ChName", channelName);
            }
        }

        /// <summary>
        /// Maps the coupling text to the enum; any text not listed falls back to DC1M.
        /// </summary>
        private static void SetRangeAndOffset(Input input, double range, int offset, string coupling)
        {
            InputCoupling inputCoupling = InputCoupling.DC1M;
            switch (coupling)
            {
                case "DC 1M": inputCoupling = InputCoupling.DC1M; break;
                case "AC 1M": inputCoupling = InputCoupling.AC1M; break;
                case "ICP": inputCoupling = InputCoupling.ICP; break;
                case "DC 50": inputCoupling = InputCoupling.DC50; break;
                case "AC 50": inputCoupling = InputCoupling.AC50; break;
            }
            SetRangeAndOffset(input, range, offset, inputCoupling);
        }

        /// <summary>
        /// Both trigger levels are scaled by old range / new range. Going from 10 V to 5 V gives a
        /// ratio of 2, so a level of 0.3 becomes 0.6. The offset is clamped to 0–100, so −5 becomes
        /// 0 and 120 becomes 100.
        /// </summary>
        private static void SetRangeAndOffset(Input input, double range, int offset, InputCoupling coupling)
        {
            if (input == null)
                return;
            double oldRange = input.AmplifierSettings.RangeVolt;
            input.AmplifierSettings.RangeVolt = range;
            double ratio = oldRange / range;
            input.TriggerSettings.LevelA *= ratio;
            input.TriggerSettings.LevelB *= ratio;

            int modifiedOffset = offset;
            if (modifiedOffset < 0)
                modifiedOffset = 0;
            if (modifiedOffset > 100)
                modifiedOffset = 100;
            input.AmplifierSettings.OffsetPercent = modifiedOffset;

            input.AmplifierSettings.InputCoupling = coupling;
        }

        /// <summary>
        /// A function without data leaves the label showing its previous text, and SFuncID.None
        /// blanks it. On any exception the label shows the message, and the point descriptions this
        /// function placed (class names 0, 1 and 2 at its cursors) are removed from every tracked
        /// waveform.
        /// </summary>
        private void CalculateFunction(ScalarFunction func, LabelDrawing labelResult, int nrOfDigits, Utils.NumberFormattingMode mode)
        {
            try
            {
                func.PrepareCalculation(_plot.WfmDisplay);
                if (!func.HasData)
                {
                    return;
                }

                if (func.ID == SFuncID.None)
                {
                    labelResult.Text = "";  // nothing to do
                }
                else
                {
                    ScalarFunctionResult results = func.Calculate();
                    labelResult.Text = FormatNumber(func, results, nrOfDigits, mode);
                }
            }
            catch (Exception func_ex)
            {
                labelResult.Text = func_ex.Message;
                if (YtWaveformList != null)
                {
                    foreach (TpcWaveformBase ytWaveform in YtWaveformList)
                    {
                        ytWaveform.RemovePointDescription(func.ClassName(), func.Cursor1, func.Cursor2);
                        ytWaveform.RemovePointDescription(func.ClassName(1), func.Cursor1, func.Cursor2);
                        ytWaveform.RemovePointDescription(func.ClassName(2), func.Cursor1, func.Cursor2);
                    }
                }
            }
        }

        /// <summary>
        /// Counts the samples of the first waveform visible between the display's cursors. Each
        /// slot is computed when that count is below 10485760 (10 × 1024 × 1024) or when the slot
        /// is a cursor function. For example, with 20 million samples only the cursor-function
        /// slots update, and the rest keep their old text. Any exception marks the values as not
        /// calculated.
        /// </summary>
        private void CalculateScalarValues()
        {
            Thread.CurrentThread.CurrentUICulture = _plot.WfmDisplay.ExternDisplayElements.GetCurrentCulture;
            try
            {
                double crsA = _plot.WfmDisplay.MainDrawing.CrsA;
                double crsB = _plot.WfmDisplay.MainDrawing.CrsB;
                if (YtWaveformList.Count == 0)
                    return;
                TpcYTWaveformBase ytWf = YtWaveformList.First();
                Int64 nrOfSamples = _plot.WfmDisplay.GetNrOfVisibleSamples(ytWf.DataSource, crsA, crsB);

                if (nrOfSamples < 10485760 || _ScalarFunction1.IsCursorFunction == true)
                {
                    CalculateFunction(_ScalarFunction1, lbCrsAData, NrOfDigitsF1, NumberFormatF1);
                    _ScalarValuesNotCalculated = false;
                }
                else
                {
                    _ScalarValuesNotCalculated = true;
                }
                if (nrOfSamples < 10485760 || _ScalarFunction2.IsCursorFunction == true)
                {
                    CalculateFunction(_ScalarFunction2, lbCrsBData, NrOfDigitsF2, NumberFormatF2);
                    _ScalarValuesNotCalculated = false;
                }
                else
                {
                    _ScalarValuesNotCalculated = true;
                }
                if (nrOfSamples < 10485760 || _ScalarFunction3.IsCursorFunction == true)
                {
                    CalculateFunction(_ScalarFunction3, lbRMSData, NrOfDigitsF3, NumberFormatF3);
                    _ScalarValuesNotCalculated = false;
                }
                else
                {
                    _ScalarValuesNotCalculated = true;
                }
                if (nrOfSamples < 10485760 || _ScalarFunction4.IsCursorFunction == true)
                {
                    CalculateFunction(_ScalarFunction4, lbPkPkData, NrOfDigitsF4, NumberFormatF4);
                    _ScalarValuesNotCalculated = false;
                }
                else
                {
                    _ScalarValuesNotCalculated = true;
                }
            }
            catch (Exception)
            {
                _ScalarValuesNotCalculated = true;
            }
        }

        /// <summary>
        /// A null result gives a single space. Standard mode uses the "N" format, so 2 digits turns
        /// 1234.5 into "1,234.50" in an English culture; other modes go through StringUtils.
        /// Seconds and hertz are redone with SI prefixes from func.Result, not from the result
        /// argument. Other units are appended with a space, except in LeadingSign mode: "1.23 V"
        /// versus "1.23V".
        /// </summary>
        private string FormatNumber(ScalarFunction func, ScalarFunctionResult result, int nrOfDigits, Utils.NumberFormattingMode mode)
        {
            String formattedNumber = " ";

            if (result == null)
                return formattedNumber;

            if (mode != NumberFormattingMode.StandardFormat)
                formattedNumber = StringUtils.NumberToString(result.DoubleValue, mode, nrOfDigits);
            else
                formattedNumber = result.DoubleValue.ToString("N" + nrOfDigits.ToString());

            if ((func.Unit == "s") || (func.Unit == "Hz"))
            {
                formattedNumber = PhysicalUnit.SIUnit(func.Unit, 1.0E-17, 1.0E+19).NumberToString(func.Result.DoubleValue, "N" + nrOfDigits.ToString());
            }
            else
            {
                // For the UserSpecific function the unit comes from the result rather than from the
                // function.
                String unitStr = (func.ID == SFuncID.UserSpecific) ? result.Unit : func.Unit;
                formattedNumber = mode == NumberFormattingMode.LeadingSign ? formattedNumber + unitStr : formattedNumber + " " + unitStr;
            }
            return formattedNumber;
        }

        /// <summary>
        /// The cursor position is read first, then the first waveform is sampled at that X. An
        /// empty sample array gives NaN. The unit comes from amplitude metadata (empty if absent)
        /// and is appended with no space, at 4 digits.
        /// </summary>
        private void UpdateCrsAText()
        {
            double x = _CrsA.GetPosition();
            if (YtWaveformList.Count == 0)
                return;
            TpcYTWaveformBase onewaveform = YtWaveformList.First();
            double[] y = onewaveform.GetYFromX(x);
            double yvalue = double.NaN;
            if (y.Length != 0)
            {
                yvalue = y[0];
            }
            TpcInputDataSource ds = onewaveform.DataSource as TpcInputDataSource;
            var amplmetadata = ds.TryGetAmplitudeMetaData();
            string unit = amplmetadata != null ? amplmetadata.PhysicalUnit : string.Empty;
            string number = StringUtils.NumberToString(yvalue, NumberFormattingMode.NoFormatting, 4);
            lbCrsAData.Text = number + unit;
        }
        /// <summary>
        /// Same steps as UpdateCrsAText, using cursor B and its label.
        /// </summary>
        private void UpdateCrsBText()
        {
            double x = _CrsB.GetPosition();
            if (YtWaveformList.Count == 0)
                return;
            TpcYTWaveformBase onewaveform = YtWaveformList.First();
            double[] y = onewaveform.GetYFromX(x);
            double yvalue = double.NaN;
            if (y.Length != 0)
            {
                yvalue = y[0];
            }
            TpcInputDataSource ds = onewaveform.DataSource as TpcInputDataSource;
            var amplmetadata = ds.TryGetAmplitudeMetaData();
            string unit = amplmetadata != null ? amplmetadata.PhysicalUnit : string.Empty;
            string number = StringUtils.NumberToString(yvalue, NumberFormattingMode.NoFormatting, 4);
            lbCrsBData.Text = number + unit;
        }

        #region lamps
        /// <summary>
        /// Takes the levels on the marker's Y band and hands the marker the lists of those above
        /// and those below. A level with both flags set goes into both lists, and one with neither
        /// goes into none.
        /// </summary>
        private void SetTriggerState(MarkTriggerAboveBelow markTrigger)
        {
            List<TriggerLevel> triggersOnYBand = TriggerLevelList.FindAll(item => item.YBand == markTrigger.YBand);
            List<TriggerLevel> aboveTriggers = new List<TriggerLevel>();
            List<TriggerLevel> belowTriggers = new List<TriggerLevel>();


            foreach(TriggerLevel triggerOnYBand in triggersOnYBand)
            {
                if(triggerOnYBand.IsAbove)
                {
                    aboveTriggers.Add(triggerOnYBand);
                }
                if(triggerOnYBand.IsBelow)
                {
                    belowTriggers.Add(triggerOnYBand);
                }
            }

            markTrigger.SetAboveAndBelowTriggers(aboveTriggers, belowTriggers);
        }
        #endregion
        #endregion
    }
}
