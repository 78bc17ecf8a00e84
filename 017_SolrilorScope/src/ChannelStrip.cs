/*
 * Builds and maintains a strip of channel boxes, one per device input up to eight, followed by a
 * timebase info element. The constructor wires the plot's horizontal band events, creates one
 * shared channel dialog and the first mark trigger, and builds the boxes with new plot waveforms.
 * It then starts a 350 ms timer whose ticks recalculate each box's scalar values on the scope's
 * thread. Device connection and error status events rebuild the boxes without adding new curves.
 * MarkTriggers keeps one entry per horizontal band, matched by index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;
using Solrilor.Plots;
using Solrilor.TransPC;
using Solrilor.TransPC.ColorSystem;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.Scope
{
    public class ChannelStrip : FlowLayoutDrawing
    {
        public const int AmountOfInputs = 8;
        private ChannelDialog _dialog;
        private List<ChannelBox> _channelBoxes = new List<ChannelBox>();
        private TransASPlotBase _plot;
        private Scope _scope;
        private TimebaseInfos _timebaseInfos;

        /// <summary>
        /// Pairs a box's scalar calculation delegate with a flag that CalculateBoxes checks on each
        /// timer tick.
        /// </summary>
        public class ScalarChannelCalculation {
            private bool _StopCalculation;
            private CalculateScalar _function;
            public ScalarChannelCalculation(CalculateScalar func)
            {
                _function = func;
            }
            /// <summary>
            /// The value is stored in _StopCalculation, and CalculateBoxes reads it in that sense:
            /// true clears the box's scalar text, false runs Function.
            /// </summary>
            public bool EnableCalculation
            {
                get { return _StopCalculation; }
                set { _StopCalculation = value; }
            }
            public CalculateScalar Function
            {
                get { return _function; }
            }
            /// <summary>
            /// Any exception from the delegate is swallowed, so one failing calculation does not
            /// end the loop over the remaining boxes.
            /// </summary>
            public void CallFunction()
            {
                try {
                    _function();
                }
                catch (Exception) {
                    return;
                }
            }
        }
        private Timer _timer = new Timer();
        public ChannelStrip(Scope scope, TransASPlotBase plot) {
            _scope = scope;
            _plot = plot;
            // These two handlers keep MarkTriggers in step with the plot's horizontal bands, one
            // trigger per band index.
            _plot.YBands.HorizontalBandAdded += new EventHandler<HorizontalBandArgs>(YBands_HorizontalBandAdded);
            _plot.YBands.HorizontalBandRemoved += new EventHandler<HorizontalBandArgs>(YBands_HorizontalBandRemoved);

            _dialog = new ChannelDialog(); //create single instance of dialog
            //create single mark triggers and place them in Scope area (before the boxes, whose trigger levels report to it):
            MarkTriggerAboveBelow markTriggerAboveBelow = new MarkTriggerAboveBelow(0);
            this.MarkTriggers.Add(markTriggerAboveBelow);
            _plot.AddDrawingElementToMain(markTriggerAboveBelow, 0);
            // This runs before the timer starts and before the system events are hooked, and the
            // default argument makes this first build create new waveforms.
            InitializeSimpleScope();
            this.Name = "ChannelStrip";
            this.DockStyle = DockStyle.Fill;
            // System.Timers.Timer raises Elapsed on a thread-pool thread; timer_Tick hands the work to the UI thread.
            _timer.Elapsed += new ElapsedEventHandler(timer_Tick);
            // Milliseconds between ticks. Because timer_Tick stops the timer and restarts it when
            // finished, this is the pause after each recalculation, not a fixed rate.
            _timer.Interval = 350;
            _timer.Start();
            //handle events from TpcSystem
            TpcSystemHolder.DeviceConnected += new EventHandler<ConfigurationChangedEventArgs>(TpcSystemHolder_DeviceConnected);
            TpcSystemHolder.ErrorStatusChanged += new EventHandler<ErrorStatusChangedEventArgs>(TpcSystemHolder_ErrorStatusChanged);
        }
        
        public List<ChannelBox> ChannelBoxes {
            get
            {
                return _channelBoxes;
            }
        }
        
        public Timer Timer
        {
            get { return _timer; }
        }

        private List<MarkTriggerAboveBelow> _markTriggers = new List<MarkTriggerAboveBelow>();
        public List<MarkTriggerAboveBelow> MarkTriggers
        {
            get { return _markTriggers; }
        }

        public TimebaseInfos TimebaseInfos {
            get { return _timebaseInfos; }
        }

        
        /// <summary>
        /// Stopping the timer first keeps another Elapsed from firing on a second pool thread while
        /// this one works. Invoke blocks until CalculateBoxes has run on the scope's thread, so the
        /// restart in finally comes only after the work is done.
        /// </summary>
        void timer_Tick(object sender, ElapsedEventArgs e)
        {
            try
            {
                _timer.Stop();
                // The boxes change drawing elements, so they are recalculated on the scope's thread.
                if (_scope.InvokeRequired)
                    _scope.Invoke(new System.Windows.Forms.MethodInvoker(CalculateBoxes));
                else
                    CalculateBoxes();
            }
            catch (Exception)
            {
                // a failing box must not stop the periodic update of the others
                return;
            }
            finally
            {
                _timer.Start();
            }
        }

        private void CalculateBoxes()
        {
            foreach (ChannelBox channelBox in _channelBoxes)
            {
                if (channelBox.ChannelCalculation.EnableCalculation)
                {
                    channelBox.ClearScalarDataText();
                }
                else
                {
                    channelBox.ChannelCalculation.CallFunction();
                }
            }
        }

        void YBands_HorizontalBandAdded(object sender, HorizontalBandArgs e)
        {
            // The new band is taken to be the last one. Going from two bands to three gives index
            // 2, so the new trigger becomes MarkTriggers[2] and is added to the plot's main
            // drawing with that index.
            int index = _plot.YBands.HorizontalBands.Count - 1;

            MarkTriggerAboveBelow newMarkTrigger = new MarkTriggerAboveBelow(index);
            this.MarkTriggers.Add(newMarkTrigger);
            _plot.AddDrawingElementToMain(newMarkTrigger, index);
        }
        
        void YBands_HorizontalBandRemoved(object sender, HorizontalBandArgs e)
        {
            // Count is read after the removal, so it equals the index the last band had: going
            // from three bands to two removes MarkTriggers[2]. This lines up only when the removed
            // band was the last.
            int index = _plot.YBands.HorizontalBands.Count;
            MarkTriggerAboveBelow removedElement = this.MarkTriggers[index];
            removedElement.RemoveItself();
            this.MarkTriggers.RemoveAt(index);
        }

        /// <summary>
        /// Picks the flow from where the strip was dropped in a grid: left or right stacks the
        /// boxes top-down, top or bottom lays them out left to right. Any other container or
        /// location leaves the flow unchanged.
        /// </summary>
        public override void AfterDragDrop(object ContainerData)
        {
            GridLayoutElement gridLayout = ContainerData as GridLayoutElement;
            if (gridLayout == null)
            {
                return;
            }
            ToolContainerDrawing.ToolLocation toolLocation = ToolContainerDrawing.GetToolLocation(gridLayout.Row, gridLayout.RowSpan, gridLayout.Column, gridLayout.ColumnSpan);
            switch (toolLocation)
            {
                case ToolContainerDrawing.ToolLocation.Left:

                    this.FlowDirection = FlowDirection.TopDown;

                    break;
                case ToolContainerDrawing.ToolLocation.Right:

                    this.FlowDirection = FlowDirection.TopDown;

                    break;
                case ToolContainerDrawing.ToolLocation.Top:

                    this.FlowDirection = FlowDirection.LeftToRight;

                    break;
                case ToolContainerDrawing.ToolLocation.Bottom:

                    this.FlowDirection = FlowDirection.LeftToRight;

                    break;
            }
        }

        /// <summary>
        /// Rebuilds with createWaveform false, so no new curves are added to the plot. The error
        /// status handler below does the same.
        /// </summary>
        void TpcSystemHolder_DeviceConnected(object sender, ConfigurationChangedEventArgs e)
        {
            InitializeChannelBoxes(false);
        }

        void TpcSystemHolder_ErrorStatusChanged(object sender, ErrorStatusChangedEventArgs e)
        {
            InitializeChannelBoxes(false);
        }

        /// <summary>
        /// Unsubscribing with new delegate instances works because delegates compare equal by
        /// target and method. Without this, the static TpcSystemHolder events would keep this strip
        /// alive and keep triggering rebuilds.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_timer != null)
            {
                _timer.Elapsed -= new ElapsedEventHandler(timer_Tick);
                _timer.Stop();
                _timer = null;
            }
            _plot.YBands.HorizontalBandAdded -= new EventHandler<HorizontalBandArgs>(YBands_HorizontalBandAdded);
            _plot.YBands.HorizontalBandRemoved -= new EventHandler<HorizontalBandArgs>(YBands_HorizontalBandRemoved);
            TpcSystemHolder.DeviceConnected -= new EventHandler<ConfigurationChangedEventArgs>(TpcSystemHolder_DeviceConnected);
            TpcSystemHolder.ErrorStatusChanged -= new EventHandler<ErrorStatusChangedEventArgs>(TpcSystemHolder_ErrorStatusChanged);
            base.Dispose(disposing);
        }

        /// <summary>
        /// With createWaveform true, each input gets a new TpcWaveform added to the plot. With
        /// false, every element is removed first, timebase info included, and each box calls
        /// UpdateWaveforms instead.
        /// </summary>
        private void InitializeChannelBoxes(bool createWaveform = true)
        {
            // Any exception ends the build where it occurred, keeping the boxes added so far and
            // possibly skipping the timebase info.
            try
            {
                // when no new waveforms are to be created, 
                // remove the existing elements first
                if (!createWaveform)
                {
                    // The loop relies on each RemoveItself call taking the element out of
                    // Elements, so index 0 holds the next element.
                    while (this.Elements.Count > 0)
                    {
                        this.Elements[0].RemoveItself();
                    }
                    _channelBoxes.Clear();
                }

                TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                int inputCounter = 0;
                if (system != null)
                {//create one Channelbox for each input:
                    for (int deviceIndex = 0; deviceIndex < system.Devices.Count; deviceIndex++)
                    {
                        Device device = system.Devices[deviceIndex];
                        for (int boardIndex = 0; boardIndex < device.Boards.Count; boardIndex++)
                        {
                            Board board = device.Boards[boardIndex];
                            for (int InputIndex = 0; InputIndex < board.Inputs.Count; InputIndex++)
                            {
                                // break leaves only this board's input loop. Later boards still
                                // loop, but each breaks on its first input, so at most
                                // AmountOfInputs boxes are built.
                                if (inputCounter == AmountOfInputs)
                                    break; 
                                Solrilor.TransPC.Devices.Api2.Input input = board.Inputs[InputIndex];
                                InputColorItem inputColor = ColorPickerEngine.Instance.GetInputColorItem(input);
                                TpcWaveform ytWaveformAmplified = null;
                                if (createWaveform)
                                {
                                    ytWaveformAmplified = new TpcWaveform(input.Device.DeviceIndex, input.Board.BoardAddress, input.InputIndex);
                                    if (inputColor != null)
                                    {
                                        ytWaveformAmplified.Color = Color.FromArgb(inputColor.InputColor.A, inputColor.InputColor.R, inputColor.InputColor.G, inputColor.InputColor.B);
                                    }
                                    // Only a TransASPlot receives the curve. For other plot types
                                    // the waveform is created but not added.
                                    if (_plot is TransASPlot)
                                    {
                                        ((TransASPlot)_plot).AddCurve(ytWaveformAmplified, new Point(0, 0), false, -1);
                                    }
                                }
                                // Every box shares the strip's single dialog and timer, and takes
                                // its name from the input's ChName attribute.
                                ChannelBox channelBox = new ChannelBox(_scope, input.GetAttribute("ChName"), input, ytWaveformAmplified, _plot, _plot.CursorA, _plot.CursorB, _dialog, _timer, this);
                                if(createWaveform == false)
                                {
                                    channelBox.UpdateWaveforms();
                                }
                                _channelBoxes.Add(channelBox);
                                // InputIndex restarts at 0 for each board, so the first input of
                                // every board gets this x position, not only the first box
                                // overall.
                                if (InputIndex == 0)//first input:
                                {
                                    channelBox.XPos = 23.5f;
                                }
                                Add(channelBox);
                                channelBox.InitializeTriggerLevels();
                                inputCounter++;
                            }
                        }
                    }
                    InputColorItem.ResetColorCounter();
                }

                // Created and given its margins once. Later rebuilds re-add the same instance
                // after the boxes, so it stays last in the flow.
                if (_timebaseInfos == null)
                {
                    _timebaseInfos = new TimebaseInfos();
                    this.TimebaseInfos.MarginTop = 2;
                    this.TimebaseInfos.MarginLeft = 20;
                }

                this.Add(this.TimebaseInfos);
            }
            catch (Exception)
            {
            }
        }

        private void InitializeSimpleScope()
        {
            try
            {
                InitializeChannelBoxes();
            }
            catch (Exception)
            {
            }
        }

    }
}
