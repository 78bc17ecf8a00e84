/*
 * Shows the sample rate, block size and time window of the first input and board of the
 * acquisition system in a small selectable panel, and refreshes them on each configuration change.
 * Clicking the panel opens one TimebaseDlg above it; OK or Cancel unhooks and discards that
 * dialog. Frequency, BlockSize and AutoBlockSize hold the panel's own timebase choice and raise
 * TimeBaseChangedEvent on every set. Static helpers derive selectable block sizes and frequencies
 * from the first board of cluster 1, and TimeWindow uses them to snap a requested duration to the
 * nearest reachable window.
 */
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Solrilor.TransPC.ControlPanel;

namespace Solrilor.Scope
{
    public class TimebaseInfos : DrawingElementContainer
    {
        private GridLayoutDrawing _gridLay;
        private LabelDrawing lbSamplingRateData;
        private LabelDrawing lbBlockSizeData;
        private LabelDrawing lbTimeWindowData;

        /// <summary>
        /// Always positive after the constructor: the setter replaces zero, negative or NaN with
        /// 1e6.
        /// </summary>
        private double _frequency;
        private int _blockSize;

        /// <summary>
        /// Non-null only while a dialog is shown; the click handler uses it to allow a single
        /// dialog at a time.
        /// </summary>
        private TimebaseDlg _dialog;

        /// <summary>
        /// Chooses which of the two snapping strategies TimeWindow.OnValueChanging applies.
        /// </summary>
        private bool _autoBlockSize = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimebaseInfos"/> class.
        /// </summary>
        public TimebaseInfos()
        {
            this.Width = 65;
            this.Height = 32;

            this.EnableSelection = true;
            this.BubbleEvent = true;
            this.Click += new EventHandler(TimebaseInfos_Click);

            // Four rows by two columns: the title spans both columns of the first row, and each
            // later row pairs a caption in column 0 with a value label in column 1.
            _gridLay = new GridLayoutDrawing(4, 2);
            _gridLay.ShowGrid = true;
            _gridLay.Columns[0].Type = SizeType.Percent;
            _gridLay.Columns[0].Width = 23;
            _gridLay.SetMargin(4);

            LabelDrawing timebase = new LabelDrawing(SolrilorScope.Timebase, new Font("Arial", 10, FontStyle.Bold));
            timebase.DockStyle = DockStyle.Fill;
            timebase.Width = 35;
            _gridLay.Add(timebase, 0, 1, 0, 2);

            LabelDrawing label = new LabelDrawing(SolrilorScope.Samplerate + ":", new Font("Arial", 8));
            label.DockStyle = DockStyle.Fill;
            label.Width = 25;
            _gridLay.Add(label, 1, 1, 0, 1);
            lbSamplingRateData = new LabelDrawing();
            lbSamplingRateData.DockStyle = DockStyle.Fill;
            lbSamplingRateData.ContentAlignment = Graph.Layout.ContentAlignment.MiddleCenter;
            lbSamplingRateData.Font = new Font("Arial", 8);
            _gridLay.Add(lbSamplingRateData, 1, 1, 1, 1);

            LabelDrawing label2 = new LabelDrawing(SolrilorScope.Blocksize + ":", new Font("Arial", 8));
            label2.DockStyle = DockStyle.Fill;
            _gridLay.Add(label2, 2, 1, 0, 1);
            lbBlockSizeData = new LabelDrawing();
            lbBlockSizeData.DockStyle = DockStyle.Fill;
            lbBlockSizeData.ContentAlignment = Graph.Layout.ContentAlignment.MiddleCenter;
            lbBlockSizeData.Font = new Font("Arial", 8);
            _gridLay.Add(lbBlockSizeData, 2, 1, 1, 1);

            LabelDrawing label3 = new LabelDrawing(SolrilorScope.TimeWindow + ":", new Font("Arial", 8));
            label3.DockStyle = DockStyle.Fill;
            _gridLay.Add(label3, 3, 1, 0, 1);
            lbTimeWindowData = new LabelDrawing();
            lbTimeWindowData.DockStyle = DockStyle.Fill;
            lbTimeWindowData.ContentAlignment = Graph.Layout.ContentAlignment.MiddleCenter;
            lbTimeWindowData.Font = new Font("Arial", 8);
            _gridLay.Add(lbTimeWindowData, 3, 1, 1, 1);

            this.Add(_gridLay, null);

            TransPCSystem system = TpcSystemHolder.TheTpcSystem;
            // Without a system, the labels stay empty until a configuration change arrives.
            if (system != null)
            {
                system.ConfigurationChanged += new EventHandler<ConfigurationChangedEventArgs>(system_ConfigurationChanged);
                UpdateInfos();
            }

            // A missing system, device, board or input, or a non-double parameter, throws here and
            // falls back to 1e6 Hz.
            try
            {
                Frequency = (double)system.Devices[0].Boards[0].Inputs[0].GetParameter(TpcAccess.Enumerations.Parameter.Frequency);
            }
            catch (Exception)
            {
                Frequency = 1e+6;
            }
        }


        /// <summary>
        /// Gets or sets the auto block size.
        /// </summary>
        /// <value>The auto block size.</value>
        public bool AutoBlockSize
        {
            get { return _autoBlockSize; }
            set
            {
                _autoBlockSize = value;
                RaiseTimebaseChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets the frequency.
        /// </summary>
        /// <value>The frequency.</value>
        public double Frequency
        {
            get { return _frequency; }
            set
            {
                // NaN also fails the comparison, so it too becomes 1e6.
                _frequency = value > 0.0 ? value : 1e+6;
                RaiseTimebaseChangedEvent();
            }
        }

        /// <summary>
        /// Gets or sets the size of the block.
        /// </summary>
        /// <value>The size of the block.</value>
        public int BlockSize
        {
            get { return _blockSize; }
            set
            {
                // Zero or negative block sizes become 1000; the event fires even when the stored
                // value does not change.
                _blockSize = value > 0 ? value : 1000;
                RaiseTimebaseChangedEvent();
            }
        }

        /// <summary>
        /// Occurs when [time base changed event].
        /// </summary>
        public event EventHandler TimeBaseChangedEvent;
        private void RaiseTimebaseChangedEvent()
        {
            if (TimeBaseChangedEvent != null)
                TimeBaseChangedEvent.Invoke(this, EventArgs.Empty);
        }

        void TimebaseInfos_Click(object sender, EventArgs e)
        {
            // A second click while the dialog is open is ignored; only OK or Cancel clear the
            // field.
            if (_dialog != null)
                return;

            _dialog = new TimebaseDlg(this);
            _dialog.Dialog.SampleRateControl.OkClicked += new EventHandler(sampleRateControl_OkClicked);
            _dialog.Dialog.SampleRateControl.CancelClicked += new EventHandler(sampleRateControl_CancelClicked);

            // The position is computed in millimetres: the dialog height is converted to mm so
            // that its bottom sits 5 mm above the panel's inner top edge.
            float x = InnerBounds.X;
            float y, h = float.NaN;
            using (Graphics g = this.DrawingSurface.DrawingControl.CreateGraphics())
            {
                h = GraphicsHelper.PixeltoMM(g, _dialog.Height);
            }
            y = InnerBounds.Y - 5 - h;

            // Shifts by the visible area's origin so the dialog follows the scrolled view rather
            // than the full drawing.
            if (VisibleArea != null)
                x -= VisibleArea.Value.X;

            using (Graphics g = this.DrawingSurface.DrawingControl.CreateGraphics())
            {
                x = GraphicsHelper.MMtoPixel(g, x);
                y = GraphicsHelper.MMtoPixel(g, y);
            }

            // ShowDialog then clamps x so the dialog does not run past the right edge of the
            // control.
            _dialog.ShowDialog(DrawingSurface.DrawingControl, (int)x, (int)y);
        }

        void sampleRateControl_OkClicked(object sender, EventArgs e)
        {
            // Must run before _dialog is set to null, since RemoveEventHandler reaches the control
            // through it.
            RemoveEventHandler();
            _dialog.RemoveItself();
            _dialog = null;
        }

        void sampleRateControl_CancelClicked(object sender, EventArgs e)
        {
            RemoveEventHandler();
            _dialog.RemoveItself();
            _dialog = null;
        }

        void system_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            UpdateInfos();
        }

        private void RemoveEventHandler()
        {
            // Unsubscribing with a new delegate works because delegates compare equal when target
            // and method match.
            _dialog.Dialog.SampleRateControl.OkClicked -= new EventHandler(sampleRateControl_OkClicked);
            _dialog.Dialog.SampleRateControl.CancelClicked -= new EventHandler(sampleRateControl_CancelClicked);
        }

        /// <summary>
        /// Any failure while reading parameters is swallowed, leaving the labels with their
        /// previous text and skipping the redraw.
        /// </summary>
        private void UpdateInfos()
        {
            try
            {
                TransPCSystem system = TpcSystemHolder.TheTpcSystem;

                NumberInterpreterHelper num = NumberInterpreterHelper.ParseNumber(system.Devices[0].Boards[0].Inputs[0].GetParameter(TpcAccess.Enumerations.Parameter.Frequency).ToString() ?? "");
                // Whole frequencies use the default format; fractional ones are shown with two
                // decimals.
                if (num.Fractional == 0)
                    lbSamplingRateData.Text = PhysicalUnit.Hertz.NumberToString((double)system.Devices[0].Boards[0].Inputs[0].GetParameter(TpcAccess.Enumerations.Parameter.Frequency));
                else
                    lbSamplingRateData.Text = PhysicalUnit.Hertz.NumberToString((double)system.Devices[0].Boards[0].Inputs[0].GetParameter(TpcAccess.Enumerations.Parameter.Frequency), "0.00");
                lbBlockSizeData.Text = BlkBlockSizeControl.BlockSizeToString((int)system.Devices[0].Boards[0].Inputs[0].GetParameter(TpcAccess.Enumerations.Parameter.BlkSize));
                TimeBaseSettings tb = system.Devices[0].Boards[0].TimeBaseSettings;
                // Window length in seconds; for example 1024 samples at 1e6 Hz gives 0.001024 s.
                double len = tb.BlkBlockLength / tb.SamplingFrequency;
                string unit = "";
                string str = DurationControl.TimeString(len, out unit);

                // The duration string is parsed again before its unit is appended.
                num = NumberInterpreterHelper.ParseNumber(str, 1);
                lbTimeWindowData.Text = num.Value + unit;

                NeedsRedraw();
            }
            catch (Exception) { }
        }

        protected override void OnDraw(DrawingContext c)
        {
            base.OnDraw(c);

            using (Pen p = new Pen(Color.White))
            {
                // Drawn after the base content so the white rounded border lies on top of it.
                RectangleF rect = new RectangleF(BorderBounds.X, BorderBounds.Y, ActualWidth, ActualHeight);
                Utils.DrawingHelper.DrawRoundedRectangle(c.graphics, rect, 10, p);
            }
        }

        /// <summary>
        /// Gets the tb settings.
        /// </summary>
        /// <returns></returns>
        public static TimeBaseSettings GetTbSettings()
        {
            TimeBaseSettings settings = null;
            var device = TpcSystemHolder.TheTpcSystem;

            // Returns null when there is no system or cluster 1 has no boards; GetBlockSizes and
            // GetFrequencies then return empty lists.
            if (device != null)
            {
                var boards = device.GetBoardsWithClusterNr(1); // the first cluster; 0 holds the boards left out of the measurement
                if (boards.Count > 0)
                {
                    settings = boards[0].TimeBaseSettings;
                }
            }
            return settings;
        }

        /// <summary>
        /// Gets the block sizes.
        /// </summary>
        /// <returns></returns>
        public static List<Int32> GetBlockSizes()
        {
            TimeBaseSettings settings = GetTbSettings();
            if (settings == null)
                return new List<int>();

            List<Int32> blockSizes = new List<int>();
            // Halves the maximum with integer division down to 1024; a maximum of 1048576 yields
            // 11 sizes from 1048576 to 1024 in descending order, 3000 yields only 3000 and 1500,
            // and anything below 1024 yields an empty list.
            for (int maximumBlkSize = settings.GetMaximumBlockLength(); maximumBlkSize >= 1024; maximumBlkSize /= 2)
            {
                blockSizes.Add(maximumBlkSize);
            }
            return blockSizes;
        }

        /// <summary>
        /// Gets the frequencies.
        /// </summary>
        /// <returns></returns>
        public static List<Double> GetFrequencies()
        {
            List<Double> frequencies = new List<double>();
            TimeBaseSettings settings = GetTbSettings();
            if (settings == null)
                return new List<double>();

            Double sampFreq = 1;
            Double maxFreq = settings.GetMaximumSampleFrequency();
            // Collects stepped frequencies from 1 Hz until reaching a tenth of the maximum or
            // exceeding 1e12.
            for (; sampFreq <= 1E+12; sampFreq = Solrilor.TransPC.ControlPanel.AuxMath.RoundGeometric(sampFreq * 2, new double[] { 1, 2, 5, 10}))
            {
                if (sampFreq >= maxFreq / 10)
                    break;
                else
                    frequencies.Add(sampFreq);
            }
            // Appends maxFreq/10 up to maxFreq itself; for a 2e6 Hz maximum this adds 200000,
            // 222222.2, 250000, and so on, ending with 1000000 and 2000000.
            for (int i = 10; i > 0; i--)
                frequencies.Add(maxFreq / i);
            return frequencies;
        }
    }

    /// <summary>
    /// Duration editor whose stepping walks a list of TimeWindowItem entries and whose committed
    /// values are snapped to windows the hardware can reach.
    /// </summary>
    public class TimeWindow : DurationControl
    {
        private TimebaseInfos _TimebaseInfo;

        public TimeWindow(TimebaseInfos timebaseInfo)
        {
            Edit.EnabledList = true;
            Edit.VisibleListButton = true;
            _TimebaseInfo = timebaseInfo;
        }

        /// <summary>
        /// Left empty so the list button and unit changes trigger nothing here.
        /// </summary>
        protected override void UpDownEdit_ListButtonClicked(object sender, EventArgs e)
        {
        }

        protected override void OnEditUnitChanged()
        {
        }

        /// <summary>
        /// A negative sign moves to the next list entry, zero or positive to the previous one. At
        /// either end, or with nothing selected on a positive step, it returns the current item's
        /// window, or NaN when no item is selected. Items must be TimeWindowItem or the casts
        /// throw.
        /// </summary>
        protected override double CalculateSteppedValue(int sign)
        {
            int i = Edit.SelectedIndex;
            if (sign < 0)
            {
                if (i <= Edit.Items.Count - 2)
                {
                    Edit.SelectedIndex = i + 1;
                    return ((TimeWindowItem)Edit.Items[i + 1]).TimeWindow;
                }
            }
            else
            {
                if (i >= 1)
                {
                    Edit.SelectedIndex = i - 1;
                    return ((TimeWindowItem)Edit.Items[i - 1]).TimeWindow;
                }
            }

            if (Edit.SelectedItem == null)
                return double.NaN;
            else
                return ((TimeWindowItem)Edit.SelectedItem).TimeWindow;
        }

        /// <summary>
        /// Snaps the requested duration to a reachable one; any exception, including Aggregate on
        /// an empty list, leaves value as requested.
        /// </summary>
        protected override void OnValueChanging(ref double value, bool byUser)
        {
            try
            {
                if (_TimebaseInfo != null && _TimebaseInfo.AutoBlockSize)
                {
                    TimeBaseSettings settings = TimebaseInfos.GetTbSettings();
                    if (settings == null) return;

                    // Example: at 1e6 Hz and 0.003 s the target is 3000 samples; 2048 lies 952
                    // away and 4096 lies 1096, so 2048 is chosen and the window becomes 0.002048
                    // s.
                    int blkSize = GetBlocksize(_TimebaseInfo.Frequency, value, TimebaseInfos.GetBlockSizes());

                    double tzOld = blkSize / _TimebaseInfo.Frequency;

                    int maxBlkSize = settings.GetMaximumBlockLength();
                    double maxTime = maxBlkSize / _TimebaseInfo.Frequency;

                    // When even the largest block cannot cover the request, the sampling frequency
                    // is lowered instead: 2 s with a 1048576 maximum gives 524288 Hz, and the
                    // window reads back as maxBlkSize over the stored frequency.
                    if (maxTime < value)
                    {
                        double frequ = maxBlkSize / value;
                        settings.SamplingFrequency = frequ;
                        tzOld = maxBlkSize / settings.SamplingFrequency;
                    }
                    else if (_TimebaseInfo.Frequency > 0)
                    {
                        settings.SamplingFrequency = _TimebaseInfo.Frequency;
                    }

                    value = tzOld;
                }
                else
                {
                    // Fixed block size: the frequency nearest BlockSize/value is picked, so 1000
                    // samples over 0.001 s aims at 1e6 Hz.
                    if (_TimebaseInfo == null) return;

                    double frequ = GetNextFrequency(_TimebaseInfo.BlockSize, value, TimebaseInfos.GetFrequencies());
                    double tzOld = _TimebaseInfo.BlockSize / frequ;
                    value = tzOld;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The list must not be empty, or Aggregate throws. The strict comparison lets ties go to
        /// the later element.
        /// </summary>
        public static double GetNextFrequency(int constBlkSize, double time, List<Double> frequencies)
        {
            double frequency = constBlkSize / time;
            return frequencies.Aggregate((x, y) => Math.Abs(x - frequency) < Math.Abs(y - frequency) ? x : y);
        }

        /// <summary>
        /// With sizes [4096, 2048, 1024] and a target of 3072, both neighbours lie 1024 away and
        /// the later one, 2048, wins.
        /// </summary>
        public static int GetBlocksize(double frequency, double time, List<Int32> blocksizes)
        {
            double blkSize = time * frequency;
            return blocksizes.Aggregate((x, y) => Math.Abs(x - blkSize) < Math.Abs(y - blkSize) ? x : y);
        }

        public Controls.UpDownEdit Edit
        {
            get { return this.UpDownEdit; }
        }
    }

    /// <summary>
    /// List entry for TimeWindow; its ToString gives the duration with its unit appended for
    /// display.
    /// </summary>
    public class TimeWindowItem
    {
        private double _TimeWindow;
        public double TimeWindow
        {
            get { return _TimeWindow; }
        }

        public TimeWindowItem(double timeWindow)
        {
            this._TimeWindow = timeWindow;
        }

        public override string ToString()
        {
            string unit = "";
            string str = DurationControl.TimeString(this.TimeWindow, out unit);
            return str + unit;
        }
    }
}
