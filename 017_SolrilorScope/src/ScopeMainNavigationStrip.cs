/*
 * Builds a scope navigation strip that places five acquisition-mode buttons and a measurement
 * panel in two cells of a grid layout. The measurement panel holds a WinForms table with a
 * time-window editor, a trigger-delay editor and a draggable trigger. A button click highlights
 * that one button and calls static methods that abort the running measurement and, 100 later
 * through DelayedDelegate, write the trigger settings and start again. Editor changes are written
 * into the timebase settings. Configuration-change events call ReloadValues, which reads the
 * settings back and rebuilds the time-window list, either by halving block lengths or by stepping
 * sample frequencies at a fixed block size. The ignoreChangeEvents counter keeps these
 * programmatic editor updates from feeding back into the setters, and _SingleShotStarted lets the
 * recording-status event move the highlight from Single to Stop.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Controls;
using Solrilor.Graph.Drawing;
using System.Windows.Forms;

using Solrilor.Graph.Layout;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.ControlPanel;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Utils.GDI;

namespace Solrilor.Scope
{
    /// <summary>
    /// Its only direct child is the grid layout added at the end of the constructor; every other
    /// drawing element and WinForms control hangs off that grid.
    /// </summary>
    public class ScopeMainNavigationStrip : DrawingElementContainer
    {

        #region fields
        /// <summary>
        /// The button flow and the measurement panel go into this grid; the two Add calls differ
        /// only in their third argument (0 and 1), which puts them in different cells.
        /// </summary>
        GridLayoutDrawing _gridLay = new GridLayoutDrawing(1, 2);
        /// <summary>
        /// Lays out the buttons in the order they are added: Auto, Normal, Single, Man. Trig, Stop.
        /// </summary>
        FlowLayoutDrawing _flowLayNavButtons = new FlowLayoutDrawing();

        // auto, normal, single, triggered(manual), stop
        private ButtonDrawing btAuto;
        private ButtonDrawing btNormal;
        private ButtonDrawing btSingle;
        private ButtonDrawing btManualTrigger;
        private ButtonDrawing btStop;

        // measurement section
        PanelDrawing _panelMeasurement = new PanelDrawing();
        System.Windows.Forms.FlowLayoutPanel _flowLayMeasurement = new System.Windows.Forms.FlowLayoutPanel();
        /// <summary>
        /// One row and five auto-sized columns. The five controls added below (label, time window,
        /// label, duration, draggable trigger) fill the columns in that order.
        /// </summary>
        System.Windows.Forms.TableLayoutPanel _tableLayMeasurement = new System.Windows.Forms.TableLayoutPanel();
        TimeWindow _timeWindowControl;
        DurationControl _durationControl;
        DraggableTrigger _draggableTrigger;
        /// <summary>
        /// Its AutoBlockSize flag decides which time-window list is built. Its BlockSize is the
        /// fixed block length used when that flag is off.
        /// </summary>
        private TimebaseInfos _timebaseInfos;
        #endregion
        #region ctors
        /// <summary>
        /// Order matters: the editors must exist before the system events are subscribed and before
        /// ReloadValues runs, because both paths write into _timeWindowControl and
        /// _durationControl.
        /// </summary>
        public ScopeMainNavigationStrip(TimebaseInfos timebaseInfos)
        {
            _timebaseInfos = timebaseInfos;
            base.BorderColor = Color.White;
            BorderThickness = .5f;

            _tableLayMeasurement.AutoSize = true;
            _tableLayMeasurement.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            _tableLayMeasurement.ColumnCount = 5;
            _tableLayMeasurement.RowCount = 1;
            _tableLayMeasurement.Margin = new Padding(0);
            // TableLayoutPanel does not create styles from ColumnCount and RowCount, so one style
            // is added per column and per row. Without this, the indexed SizeType assignments
            // below would be out of range.
            for (int i = 0; i < _tableLayMeasurement.ColumnCount; i++)
            {
                _tableLayMeasurement.ColumnStyles.Add(new ColumnStyle());
            }
            for (int i = 0; i < _tableLayMeasurement.RowCount; i++)
            {
                _tableLayMeasurement.RowStyles.Add(new RowStyle());
            }
            
            _tableLayMeasurement.RowStyles[0].SizeType = System.Windows.Forms.SizeType.AutoSize;
            _tableLayMeasurement.ColumnStyles[0].SizeType = System.Windows.Forms.SizeType.AutoSize;
            _tableLayMeasurement.ColumnStyles[1].SizeType = System.Windows.Forms.SizeType.AutoSize;
            _tableLayMeasurement.ColumnStyles[2].SizeType = System.Windows.Forms.SizeType.AutoSize;
            _tableLayMeasurement.ColumnStyles[3].SizeType = System.Windows.Forms.SizeType.AutoSize;
            _tableLayMeasurement.ColumnStyles[4].SizeType = System.Windows.Forms.SizeType.AutoSize;

            _gridLay.SetMargin(1);
            _gridLay.Rows[0].Type = Solrilor.Graph.Layout.SizeType.AutoSize;
            _gridLay.Rows[0].Height = 7;
            _gridLay.Columns[0].Type = Solrilor.Graph.Layout.SizeType.AutoSize;
            _gridLay.Columns[0].Width = 125;
            _gridLay.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;

            _flowLayNavButtons.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
            _gridLay.Add(_flowLayNavButtons, 0, 1, 0, 1);

            _panelMeasurement.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
            _gridLay.Add(_panelMeasurement, 0, 1, 1, 1);
            #region auto
            btAuto = new ButtonDrawing(new LabelDrawing("Auto") { Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Regular), ContentAlignment = Solrilor.Graph.Layout.ContentAlignment.MiddleCenter });
            // Only Auto gets an explicit XPos. The other buttons get a left margin of 2 instead.
            btAuto.XPos = 23.5f;
            // Translucent yellow (alpha 100 of 255) serves as the active-mode highlight.
            // ResetButtonBackgrounds and the click handlers switch it per button through
            // EnableBackground.
            btAuto.BackgroundColor = Color.FromArgb(100, Color.Yellow);
            btAuto.Click += new EventHandler(btAuto_Click);
            #endregion
            #region normal
            btNormal = new ButtonDrawing(new LabelDrawing("Normal") { Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Regular), ContentAlignment = Solrilor.Graph.Layout.ContentAlignment.MiddleCenter });
            btNormal.BackgroundColor = Color.FromArgb(100, Color.Yellow);
            btNormal.MarginLeft = 2;  
            btNormal.Click += new EventHandler(btNormal_Click);
            #endregion
            #region single
            btSingle = new ButtonDrawing(new LabelDrawing("Single") { Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Regular), ContentAlignment = Solrilor.Graph.Layout.ContentAlignment.MiddleCenter });
            btSingle.BackgroundColor = Color.FromArgb(100, Color.Yellow);
            btSingle.MarginLeft = 2;  
            btSingle.Click += new EventHandler(btSingle_Click);
            #endregion
            #region triggered
            // Unlike the other mode buttons, this one's click handler leaves _SingleShotStarted
            // unchanged.
            btManualTrigger = new ButtonDrawing(new LabelDrawing("Man. Trig") { Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Regular), ContentAlignment = Solrilor.Graph.Layout.ContentAlignment.MiddleCenter });
            btManualTrigger.BackgroundColor = Color.FromArgb(100, Color.Yellow);
            btManualTrigger.MarginLeft = 2;  
            btManualTrigger.Click += new EventHandler(btManualTrigger_Click);
            #endregion
            #region stop
            btStop = new ButtonDrawing(new LabelDrawing("Stop") { Font = new System.Drawing.Font("Arial", 10, System.Drawing.FontStyle.Regular), ContentAlignment = Solrilor.Graph.Layout.ContentAlignment.MiddleCenter });
            btStop.BackgroundColor = Color.FromArgb(100, Color.Yellow);
            btStop.MarginLeft = 2;  
            btStop.Click += new EventHandler(btStop_Click);
            #endregion 

            _flowLayNavButtons.Add(btAuto);
            _flowLayNavButtons.Add(btNormal);
            _flowLayNavButtons.Add(btSingle);
            _flowLayNavButtons.Add(btManualTrigger);
            _flowLayNavButtons.Add(btStop);

            #region measurement section

            #region timewindow
            System.Windows.Forms.Label lblTimeWindow = new System.Windows.Forms.Label();
            lblTimeWindow.Anchor = System.Windows.Forms.AnchorStyles.Left;
            lblTimeWindow.AutoSize = true;
            lblTimeWindow.Text = SolrilorScope.TimeWindow;
            lblTimeWindow.ForeColor = Color.White;

            
            // Shares the same TimebaseInfos as the strip. Editing and alternate unit are both set
            // to samples, with the alternate unit hidden.
            _timeWindowControl = new TimeWindow(timebaseInfos);
            _timeWindowControl.ShowAlternateUnit = false;
            _timeWindowControl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            _timeWindowControl.AlternateUnit = DurationEditUnit.Samples;
            _timeWindowControl.ButtonSwapEnabled = true;
            _timeWindowControl.EditUnit = DurationEditUnit.Samples;
            _timeWindowControl.EditValueChanged += new EventHandler(_TimeWindowControl_EditValueChanged);

            _tableLayMeasurement.Controls.Add(lblTimeWindow);
            _tableLayMeasurement.Controls.Add(_timeWindowControl);
            #endregion

            #region Trigger Delay
            System.Windows.Forms.Label lblTriggerDelay = new System.Windows.Forms.Label();
            lblTriggerDelay.Anchor = System.Windows.Forms.AnchorStyles.Left;
            lblTriggerDelay.AutoSize = true;
            lblTriggerDelay.Text = SolrilorScope.TriggerDelay;
            lblTriggerDelay.ForeColor = Color.White;

            
            // Edits the trigger delay as a percentage. SetTriggerDelay later sets its sample range
            // from the current block size.
            _durationControl = new DurationControl();
            _durationControl.ShowAlternateUnit = false;
            _durationControl.Anchor = System.Windows.Forms.AnchorStyles.Left;
            _durationControl.AlternateUnit = DurationEditUnit.Percent;
            _durationControl.ButtonSwapEnabled = true;
            _durationControl.EditUnit = DurationEditUnit.Percent;
            _durationControl.EditValueChanged += new EventHandler(_DurationControl_EditValueChanged);

            _draggableTrigger = new DraggableTrigger();
            _draggableTrigger.Anchor = System.Windows.Forms.AnchorStyles.Left;
            _draggableTrigger.Size = new Size(120, 20).ToPixels();


            _tableLayMeasurement.Controls.Add(lblTriggerDelay);
            _tableLayMeasurement.Controls.Add(_durationControl);
            _tableLayMeasurement.Controls.Add(_draggableTrigger);
            #endregion
            
            // The whole WinForms table is hosted inside the drawing panel at origin (0,0), docked
            // to fill.
            _panelMeasurement.Controls.Add(new KeyValuePair<System.Windows.Forms.Control, ControlInfo>(_tableLayMeasurement, new ControlInfo(new PointF(0, 0), Solrilor.Graph.Layout.DockStyle.Fill)));

            _tableLayMeasurement.BackColor = System.Drawing.Color.Black;

            #endregion

            this.Add(_gridLay);

            // With no system present, nothing is subscribed, and the strip only shows the values
            // read once by ReloadValues below.
            TransPCSystem system = TpcSystemHolder.TheTpcSystem;

            if (system != null)
            {
                system.ConfigurationChanged += new EventHandler<ConfigurationChangedEventArgs>(system_ConfigurationChanged);
                system.RecordingStatusChanged += new EventHandler<RecordingStatusChangedEventArgs>(system_RecordingStatusChanged);
            }
            ReloadValues();
        }
        #endregion

        public TimeWindow TimeWindowControl
        {
            get
            {
                return _timeWindowControl;
            }
        }



        #region event handlers
        /// <summary>
        /// Adjusts the time of the showed timeWindowControl regarding the blocklenth etc.
        /// </summary>
        public void OnTimeBaseChanged_Event(object sender, EventArgs e)
        {
            // Only a TimebaseInfos sender is handled; any other sender is ignored.
            TimebaseInfos timebaseInfos = sender as TimebaseInfos;
            if (timebaseInfos == null)
            {
                return;
            }
            // Auto block size keeps the displayed time and lets GetBlocksize pick a block size for
            // it. The time is then recomputed from that size; for example, 4096 samples at 1e6 Hz
            // give 0.004096 s.
            if (timebaseInfos.AutoBlockSize)
            {
                int blockSize = TimeWindow.GetBlocksize(timebaseInfos.Frequency, _timeWindowControl.Time, TimebaseInfos.GetBlockSizes());
                double time = blockSize / timebaseInfos.Frequency;
                SetBasicTimeWindow(time);
            }
            else
            {
                // Fixed block size keeps the block and derives the frequency; for example, 8192
                // samples over 0.01 s give 819200 Hz. The time is recomputed from the
                // SamplingFrequency value read back from the settings.
                int blockSize = timebaseInfos.BlockSize;
                double frequency = blockSize / _timeWindowControl.Time;
                TimeBaseSettings timeBaseSettings = TimebaseInfos.GetTbSettings();
                if (timeBaseSettings == null)
                {
                    return;
                }
                timeBaseSettings.SamplingFrequency = frequency;
                double time = blockSize / timeBaseSettings.SamplingFrequency;
                SetBasicTimeWindow(time);

            }
        }
        void _TimeWindowControl_EditValueChanged(object sender, EventArgs e)
        {
            // Only times that exactly equal a listed item are applied; any other value in the
            // editor is ignored.
            TimeWindowItem item = GetTimeWindowItem(_timeWindowControl.Time);
            if (item == null)
            {
                return;
            }
            SetBasicTimeWindow(item.TimeWindow);
        }
        void system_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            ReloadValues();
        }
        /// <summary>
        /// Acts only after Single was pressed. Once recording is reported inactive, the highlight
        /// moves to Stop and the flag is cleared, so later status changes leave the buttons alone.
        /// </summary>
        void system_RecordingStatusChanged(object sender, RecordingStatusChangedEventArgs e)
        {
            TransPCSystem system = TpcSystemHolder.TheTpcSystem;
            if (system != null)
            {
                if (_SingleShotStarted)
                {
                    if (!system.Status.IsRecordingActive)
                    {
                        ResetButtonBackgrounds();
                        btStop.EnableBackground = true;
                        _SingleShotStarted = false;
                    }
                }
            }
        }
        void _DurationControl_EditValueChanged(object sender, EventArgs e)
        {
            // The percent value is passed on unchanged, because the settings store the trigger
            // delay natively in percent.
            double percent = _durationControl.Percent;
            BasicSetTriggerDelay(percent);
        }
        /// <summary>
        /// Each mode handler follows the same order: set the single-shot flag, clear all
        /// highlights, highlight its own button, then call the static start or stop method.
        /// </summary>
        void btAuto_Click(object sender, EventArgs e)
        {
            _SingleShotStarted = false;
            ResetButtonBackgrounds();
            btAuto.EnableBackground = true;
            StartAutoMeasurement();
        }
        void btNormal_Click(object sender, EventArgs e)
        {
            _SingleShotStarted = false;
            ResetButtonBackgrounds();
            btNormal.EnableBackground = true;
            StartNormalMeasurement();
        }
        /// <summary>
        /// The flag is set before the start so that the recording-status handler can recognise the
        /// end of this single shot.
        /// </summary>
        void btSingle_Click(object sender, EventArgs e)
        {
            _SingleShotStarted = true;
            ResetButtonBackgrounds();
            btSingle.EnableBackground = true;
            StartSingleShotMeasurement();
        }
        void btManualTrigger_Click(object sender, EventArgs e)
        {
            ResetButtonBackgrounds();
            btManualTrigger.EnableBackground = true;
            StartSoftwareTrigger();
        }
        void btStop_Click(object sender, EventArgs e)
        {
            _SingleShotStarted = false;
            ResetButtonBackgrounds();
            btStop.EnableBackground = true;
            StopMeasurement();
        }
        #endregion
        /// <summary>
        /// Removing a handler with a fresh delegate instance works because delegates compare equal
        /// by target and method. Unsubscribing from the system matters because the system object,
        /// reached through a static holder, would otherwise keep this strip referenced.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                btAuto.Click -= new EventHandler(btAuto_Click);
                btNormal.Click -= new EventHandler(btNormal_Click);
                btSingle.Click -= new EventHandler(btSingle_Click);
                btManualTrigger.Click -= new EventHandler(btManualTrigger_Click);
                btStop.Click -= new EventHandler(btStop_Click);

                _timeWindowControl.EditValueChanged -= new EventHandler(_TimeWindowControl_EditValueChanged);
                _durationControl.EditValueChanged -= new EventHandler(_DurationControl_EditValueChanged);
                TransPCSystem system = TpcSystemHolder.TheTpcSystem;

                if (system != null)
                {
                    system.ConfigurationChanged -= new EventHandler<ConfigurationChangedEventArgs>(system_ConfigurationChanged);
                    system.RecordingStatusChanged -= new EventHandler<RecordingStatusChangedEventArgs>(system_RecordingStatusChanged);
                }
            }
            base.Dispose(disposing);
        }

        #region private methods
        /// <summary>
        /// Non-zero while SetTriggerDelay pushes values into _durationControl. The resulting
        /// EditValueChanged then returns early in BasicSetTriggerDelay instead of writing the value
        /// back, and nested SetTriggerDelay calls return at once.
        /// </summary>
        protected int ignoreChangeEvents = 0;

        /// <summary>
        /// These fields cache what ReloadValues and BasicSetTriggerDelay last read from the
        /// settings; the trigger-delay path uses them to pick the scope or block field.
        /// </summary>
        TpcAccess.Enumerations.TimeBaseMode _timeBaseMode;
        bool _ecrMode;
        bool _scopeMode;
        int _blockSize;
        double _triggerDelay;
        bool _SingleShotStarted = false;

        /// <summary>
        /// In scope mode (CLK_SRC_SCOPE) the Scope* block length and trigger delay are read,
        /// otherwise the Blk* ones. Any exception stops the reload at that point and is discarded,
        /// so fields assigned before it keep their new values.
        /// </summary>
        private void ReloadValues()
        {
            try
            {
                TimeBaseSettings timeBaseSettings = TimebaseInfos.GetTbSettings();
                _timeBaseMode = timeBaseSettings.TimeBaseMode;
                _ecrMode = TimeBaseControl.IsECRMode(_timeBaseMode);
                _scopeMode = _timeBaseMode == TpcAccess.Enumerations.TimeBaseMode.CLK_SRC_SCOPE;
                _blockSize = _scopeMode ? timeBaseSettings.ScopeBlockLength : timeBaseSettings.BlkBlockLength;
                _triggerDelay = _scopeMode ? timeBaseSettings.ScopeTriggerDelay : timeBaseSettings.BlkTriggerDelay;
                // Both list builders also select the item matching the current setting; the
                // trigger delay is refreshed afterwards.
                if (_timebaseInfos.AutoBlockSize)
                {
                    SetTimeWindow();
                }
                else
                {
                    SetTimeWindowConstBlkSize();
                }

                SetTriggerDelay();
            }
            catch (System.Exception)
            {


            }
        }



        /// <summary>
        /// Returns without writing while a sync is running, for NaN or infinite input, and when the
        /// value differs from the cached one by at most 1e-12. In block mode with ECR active
        /// nothing is written. The stored value is read back into the cache, and a TransPCException
        /// from the setter leaves the cache unchanged.
        /// </summary>
        void BasicSetTriggerDelay(double value)
        {
            if (ignoreChangeEvents != 0) return;

            if (!AuxMath.IsFinite(value)) return;

            if (AuxMath.AreEqual(_triggerDelay, value, 1e-12)) return;

            TimeBaseSettings tbSettings = TimebaseInfos.GetTbSettings();
            if (tbSettings != null)
            {
                try
                {
                    if (_scopeMode)
                    {
                        tbSettings.ScopeTriggerDelay = value;
                        _triggerDelay = tbSettings.ScopeTriggerDelay;
                    }
                    else
                    {
                        if (_ecrMode)
                        {
                            return;
                        }
                        tbSettings.BlkTriggerDelay = value;
                        _triggerDelay = tbSettings.BlkTriggerDelay;
                    }
                    SetTriggerDelay();
                }
                catch (TransPCException)
                {
                }
            }
        }

        /// <summary>
        /// Sets 100% to one block, the minimum to minus one block and the maximum to two blocks.
        /// With 1024 samples that is 1024, -1024 and 2048 samples, i.e. -100% to 200%. The
        /// try/finally keeps the counter balanced if a setter throws.
        /// </summary>
        private void SetTriggerDelay()
        {
            if (ignoreChangeEvents != 0)
            {
                return;
            }
            ignoreChangeEvents++;
            try
            {

                _durationControl.OneHundredPercentSamples = _blockSize;
                _durationControl.MinSamples = -_blockSize;
                _durationControl.MaxSamples = 2 * _blockSize;

                // use native percent values
                _durationControl.Percent = _triggerDelay;
            }
            finally
            {
                ignoreChangeEvents--;
            }
        }



        /// <summary>
        /// NaN input is ignored. With auto block size the time becomes a truncated block length;
        /// for example, 0.005 s at 1e6 Hz gives 5000. Otherwise it becomes a frequency, for example
        /// 4096 / 0.002 s = 2048000 Hz. Both paths rebuild the list, and any exception is
        /// discarded.
        /// </summary>
        void SetBasicTimeWindow(double time)
        {
            if (double.IsNaN(time))
            {
                return;
            }
            try
            {
                TimeBaseSettings timeBaseSettings = TimebaseInfos.GetTbSettings();
                if (timeBaseSettings == null)
                {
                    return;
                }
                if (_timebaseInfos.AutoBlockSize)
                {
                    timeBaseSettings.BlkBlockLength = (int)(time * timeBaseSettings.SamplingFrequency);
                    SetTimeWindow();
                }
                else
                {
                    int blockSize = _timebaseInfos.BlockSize;
                    timeBaseSettings.SamplingFrequency = blockSize / time;
                    SetTimeWindowConstBlkSize();
                }

            }
            catch (System.Exception )
            {
            }
        }
        void SetTimeWindowConstBlkSize()
        {
              // The block size comes from _timebaseInfos, not from the settings. No null check
              // follows, and both callers catch all exceptions.
              int blockSize = _timebaseInfos.BlockSize;
            TimeBaseSettings timeBaseSettings = TimebaseInfos.GetTbSettings();
            double maxFrequency = timeBaseSettings.GetMaximumSampleFrequency();
            List<double> frequencies = new List<double>();

            // Each step doubles the previous frequency and passes it through
            // AuxMath.RoundGeometric with steps 1, 2, 5 and 10. Collection stops at 1e12 or before
            // reaching a tenth of the maximum frequency.
            for(double frequ = 1; frequ <= 1e12; frequ = AuxMath.RoundGeometric(frequ * 2, new double[] { 1, 2, 5, 10 }))
            {
                if (frequ >= maxFrequency / 10)
                    break;
                frequencies.Add(frequ);
            }


            // Appends max/10, max/9, … max/1, so with a 1e6 Hz maximum the top entries run 100000,
            // about 111111, … 1000000.
            for(int i = 10; i > 0; i--)
            {
                frequencies.Add(maxFrequency / i);
            }

            List<TimeWindowItem> timeWindowItems = new List<TimeWindowItem>();
            foreach (var frequency in frequencies)
            {
                // Each frequency becomes a time of blockSize / frequency, so the list runs from
                // longest to shortest; for example, 1000 samples at 1 Hz give 1000 s.
                timeWindowItems.Add(new TimeWindowItem(blockSize / frequency));
            }
            _timeWindowControl.Edit.Items.Clear();
            _timeWindowControl.Edit.Items.AddRange(timeWindowItems.ToArray());
            // The current window comes from the fixed block size and the sampling frequency now
            // stored in the settings.
            double tw = blockSize / timeBaseSettings.SamplingFrequency;
            // An exact double comparison may find no item. In that case no item is selected and
            // the editor shows the time itself.
            var us =  GetTimeWindowItem(tw);
            _timeWindowControl.Edit.SelectedItem = us;
            _timeWindowControl.Edit.Text = us != null ? us.ToString() : new TimeWindowItem(tw).ToString();
        }
        /// <summary>
        /// extrapolate view time so that it fits blocksize again
        /// </summary>
        void SetTimeWindow()
        {
            // Null settings leave the editor untouched. Otherwise the maximum block length and
            // sampling frequency are cached for the list built below.
            TimeBaseSettings timeBaseSettings = TimebaseInfos.GetTbSettings();
            if (timeBaseSettings == null)
            {
                return;
            }
            _maxBlockLength = timeBaseSettings.GetMaximumBlockLength();
            _samplingFrequency = timeBaseSettings.SamplingFrequency;
            List<TimeWindowItem> timeWindowItems = new List<TimeWindowItem>();
            // Integer halving down to 1024. For example, a maximum of 100000 yields 100000, 50000,
            // 25000, 12500, 6250, 3125 and 1562, then stops at 781. A maximum below 1024 leaves
            // the list empty.
            for (int bls = _maxBlockLength; bls >= 1024; bls = bls / 2)
            {
                timeWindowItems.Add(new TimeWindowItem(bls / _samplingFrequency));
            }
            _timeWindowControl.Edit.Items.Clear();
            _timeWindowControl.Edit.Items.AddRange(timeWindowItems.ToArray());
            // The selection is matched against the stored block length divided by the cached
            // frequency.
            double tw = timeBaseSettings.BlkBlockLength / this._samplingFrequency;
            var us = GetTimeWindowItem(tw);
            _timeWindowControl.Edit.SelectedItem =us;
            _timeWindowControl.Edit.Text = us != null ? us.ToString() : new TimeWindowItem(tw).ToString();
        }

        /// <summary>
        /// Linear search with exact equality that returns the first match. It returns null when
        /// nothing matches or the list is empty.
        /// </summary>
        private TimeWindowItem GetTimeWindowItem(double time)
        {
            TimeWindowItem timeWindowItem = null;
            foreach (TimeWindowItem item in _timeWindowControl.Edit.Items)
            {
                if (item.TimeWindow == time)
                {
                    timeWindowItem = item;
                    break;
                }
            }
            return timeWindowItem;
        }
        /// <summary>
        /// Set only by SetTimeWindow, so these values reflect the last auto-block list that was
        /// built.
        /// </summary>
        int _maxBlockLength;
        double _samplingFrequency;
        #endregion 

        #region public
        /// <summary>
        /// Clears all five highlights; each caller then switches one back on.
        /// </summary>
        private void ResetButtonBackgrounds()
        {
            btAuto.EnableBackground = false;
            btNormal.EnableBackground = false;
            btSingle.EnableBackground = false;
            btManualTrigger.EnableBackground = false;
            btStop.EnableBackground = false;
        }




        /// <summary>
        /// Static, so it can be used without a strip instance. The delayed part is queued through
        /// DelayedDelegate with 100, the same value every start path uses.
        /// </summary>
        public static void StartSingleShotMeasurement()
        {
            // auto is always interrupted with single
            StopMeasurement();
            Solrilor.Utils.DelayedDelegate.Add(new System.Windows.Forms.MethodInvoker(StartDelayedSingleShotMeasurement), 100);
        }

        /// <summary>
        /// Unlike the mode starts, no abort comes first; only the trigger call is queued.
        /// </summary>
        public static void StartSoftwareTrigger()
        {
            Solrilor.Utils.DelayedDelegate.Add(new System.Windows.Forms.MethodInvoker(StartDelayedSoftwareTrigger), 100);
        }

        /// <summary>
        /// A missing system does nothing, and any exception from the trigger call is discarded.
        /// </summary>
        private static void StartDelayedSoftwareTrigger()
        {
            try
            {
                TransPCSystem system = TpcSystemHolder.TheTpcSystem;

                if (system != null)
                {
                    system.SoftwareTrigger();
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The trigger flags are written before StartMeasurement runs: auto trigger off, single
        /// shot on.
        /// </summary>
        private static void StartDelayedSingleShotMeasurement()
        {
            SetAutoTrigger(false);
            SetSingleShot(true);
            TryStart();
        }

        public static void StartAutoMeasurement()
        {
            StopMeasurement();
            Solrilor.Utils.DelayedDelegate.Add(new System.Windows.Forms.MethodInvoker(StartDelayedAutoMeasurement), 100);
        }

        /// <summary>
        /// Auto mode: auto trigger on, single shot off.
        /// </summary>
        private static void StartDelayedAutoMeasurement()
        {
            SetAutoTrigger(true);
            SetSingleShot(false);
            TryStart();
        }

        public static void StartNormalMeasurement()
        {
            StopMeasurement();
            Solrilor.Utils.DelayedDelegate.Add(new System.Windows.Forms.MethodInvoker(StartDelayedNormalMeasurement), 100);
        }

        /// <summary>
        /// Normal mode differs from auto only in that auto trigger is off.
        /// </summary>
        private static void StartDelayedNormalMeasurement()
        {
            SetAutoTrigger(false);
            SetSingleShot(false);
            TryStart();
        }

        /// <summary>
        /// Only TransPCException is caught here; any other exception from StartMeasurement
        /// propagates.
        /// </summary>
        private static void TryStart()
        {
            if (TpcSystemHolder.TheTpcSystem != null)
            {
                try
                {
                    TpcSystemHolder.TheTpcSystem.StartMeasurement();
                }
                catch (TransPCException)
                {
                }
            }
        }

        /// <summary>
        /// Aborts the running measurement if a system exists. TransPCException is discarded, and
        /// other exceptions propagate.
        /// </summary>
        public static void StopMeasurement()
        {
            if (TpcSystemHolder.TheTpcSystem != null)
            {
                try
                {
                    TpcSystemHolder.TheTpcSystem.AbortMeasurement();
                }
                catch (TransPCException)
                {
                }
            }
        }

        /// <summary>
        /// Missing settings make this a no-op, and a TransPCException from the setter is discarded.
        /// </summary>
        public static void SetAutoTrigger(bool autoTrig)
        {
            TimeBaseSettings tbSettings = TimebaseInfos.GetTbSettings();
            if (tbSettings != null)
            {
                try
                {
                    tbSettings.ScopeAutoTrigger = autoTrig;
                }
                catch (TransPCException)
                {
                }
            }
        }

        /// <summary>
        /// Same pattern as SetAutoTrigger, applied to the single-shot flag.
        /// </summary>
        public static void SetSingleShot(bool singleShot)
        {
            TimeBaseSettings tbSettings = TimebaseInfos.GetTbSettings();
            if (tbSettings != null)
            {
                try
                {
                    tbSettings.ScopeSingleShot = singleShot;
                }
                catch (TransPCException)
                {
                }
            }
        }
        #endregion
    }
}
