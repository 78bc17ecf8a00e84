/*
 * Drives the time axis of a waveform plot. It builds the x axis, trigger strip, auto-scroll
 * button, time window indicator and the play, origin and video markers, and keeps them consistent
 * as the axis switches between absolute time, relative time, trigger-overlay time and sample
 * counts. Block navigation asks a PlotTimeMetaDataFinder for the next, previous, first or last
 * block's TimeMetaData and turns its start, end and trigger seconds into a new x domain or new
 * indicator positions. SetXAxisMode can save every cursor and marker as a screen position, run a
 * conversion routine that rewrites the domain and number interpreter, and then map the saved
 * screen positions back into the new domain. Auto-scroll reads the x ranges or last trigger times
 * of the shown curves and moves the domain in one of three ways. SetupDrawing uses the x axis and
 * trigger strip made by CreateXAxis, so those must exist before it runs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Solrilor.Graph;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Misc;
using Solrilor.Graph.Scales;
using Solrilor.Graph.Scales.NumberInterpretations;
using Solrilor.Utils.Command;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Plots;
using System.ComponentModel;
using Solrilor.TransPC.Devices;
using Solrilor.MeasurementMetaData;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.DataSources;

namespace Solrilor.Plots
{
    /// <summary>
    /// Most members read or write xAxis, so CreateXAxis has to have run before they are used.
    /// </summary>
    public class TransASPlot : TransASPlotBase
    {
        /// <summary>
        /// Locates block TimeMetaData for this plot. Its cached info is cleared whenever a
        /// TpcWaveformBase is added or removed, and it is disposed with the plot.
        /// </summary>
        PlotTimeMetaDataFinder _finder;
        /// <summary>
        /// Auto-scroll toggle. Its DownState is the on/off switch that CheckAutoScroll reads and
        /// that AutoScrollOff and zoom starts clear.
        /// </summary>
        private Button btAutoScroll;
        /// <summary>
        /// The time axis, set by CreateXAxis and null until then.
        /// </summary>
        public TransAsAxis xAxis;
        private TriggerStrip _TriggerStrip;
        /// <summary>
        /// Start and end of the time window indicator in x-domain units. SetupDrawing wires both
        /// holders to raise TwiChanged.
        /// </summary>
        private ValueHolder<double> _TimeWindowPosition1;
        private ValueHolder<double> _TimeWindowPosition2;
        private TimeWindowIndicator _TimeWindowIndicator;
        /// <summary>
        /// Value holders for the play marker, the origin marker and the two video window edges, all
        /// created in SetupDrawing.
        /// </summary>
        private ValueHolder<double> _PlayMarkerPosition;
        private ValueHolder<double> _OriginMarkerPosition;
        private ValueHolder<double> _MovieMarkerPos1;
        private ValueHolder<double> _MovieMarkerPos2;
        /// <summary>
        /// Interpreter currently used for the relative modes. It points at either _RelTimeModelSmp
        /// or _RelTimeModelTime and is switched together with the axis mode.
        /// </summary>
        private TimeSpanInterpreter _RelTimeModel;
        private TimeSpanInterpreter _RelTimeModelSmp;
        private TimeSpanInterpreter _RelTimeModelTime;
        /// <summary>
        /// Interpreter for AbsoluteTime mode. Its T0 is the reference that SetAbsTimeT0 updates.
        /// </summary>
        private AbsoluteTimeInterpreter _AbsTimeModel;
        /// <summary>
        /// Backing value for EnableAutoScroll. CheckAutoScroll only scrolls while it is true.
        /// </summary>
        private bool _enableAutoScroll;
        private bool _ShowMarkerDescription;

        /// <summary>
        /// The setter replaces only the reference. Handlers and the layout slot added in
        /// SetupDrawing stay with the button that was there before.
        /// </summary>
        public Button BtAutoScroll
        {
            get { return btAutoScroll; }
            set { btAutoScroll = value; }
        }

        public TimeSpanInterpreter RelTimeModelTime
        {
            get { return _RelTimeModelTime; }
        }

        public AbsoluteTimeInterpreter AbsTimeModel
        {
            get { return _AbsTimeModel; }
        }

        #region constructors

        /// <summary>
        /// Passes "s" as the x-axis unit to the base. It then hooks drag-drop handlers on the color
        /// boxes and y axes of every band that already exists; Dispose removes them again.
        /// </summary>
        public TransASPlot(CommandStack commandStack, WaveformDisplay wfmDisplay)
            : base(commandStack, wfmDisplay, "s")
        {
            // In Marker and MarkerPlus slave modes the A and B cursors are hidden.
            if (wfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.Marker || wfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.MarkerPlus)
            {
                CursorA.Visible = false;
                CursorB.Visible = false;
            }
            _finder = new PlotTimeMetaDataFinder(this);
            foreach (var band in horizontalBand)
            {
                foreach (TraceColorBoxes box in band.TraceColors)
                    box.DragDrop += box_DragDrop;
                foreach (TransAsAxis y in band.YAxes)
                    y.DragDrop += yAxis_DragDrop;
            }
            wfmDisplay.StartingZooming += WfmDisplay_StartingZooming;
        }

        /// <summary>
        /// Releases the auto-scroll button when a zoom starts, but only during an active recording
        /// and when the display is set to drop auto-scroll on zoom. Without a system instance
        /// nothing changes.
        /// </summary>
        private void WfmDisplay_StartingZooming(object sender, EventArgs e)
        {
            IExternDisplayElements extElements = WfmDisplay.ExternDisplayElements;
            TransPCSystem system = TpcSystemHolder.TheTpcSystem;

            if(system != null && system.Status.IsRecordingActive && extElements.DeactivateAutoScrollWhenZooming)
            {
                btAutoScroll.DownState = false;
            }
        }

        /// <summary>
        /// Detaches every handler that the constructor and CreateHorizontalBand attached, so the
        /// display and bands keep no references to this plot. The finder is disposed here too.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (disposing)
            {
                foreach (var band in horizontalBand)
                {
                    foreach (TraceColorBoxes box in band.TraceColors)
                        box.DragDrop -= box_DragDrop;
                    foreach (TransAsAxis y in band.YAxes)
                        y.DragDrop -= yAxis_DragDrop;
                }
                wfmDisplay.StartingZooming -= WfmDisplay_StartingZooming;

                _finder.Dispose();

                foreach (HorizontalBand band in horizontalBand)
                {
                    band.TriggerGrid.TriggerDoubleClicked -= TriggerGrid_TriggerDoubleClicked;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Handles dropping one trace color box onto another to build digital buses. Only a dragged
        /// TpcDigitalWaveform is acted on, and a drop onto no curve is ignored.
        /// </summary>
        private void box_DragDrop(object sender, ColorBoxEventArgs e)
        {
            if (e.PointedCurve == null) return;

            if (e.PressedCurve is TpcDigitalWaveform)
            {
                TpcDigitalWaveform pressed = (TpcDigitalWaveform)e.PressedCurve;
                // Dropped on another digital trace: the dragged trace joins that trace's bus, or a
                // new bus is created from the two when the target has none.
                if (e.PointedCurve is TpcDigitalWaveform)
                {
                    TpcDigitalWaveform pointed = (TpcDigitalWaveform)e.PointedCurve;
                    if (pointed.AssignedBusWaveform != null)
                    {
                        TpcBusWaveform bw = pointed.AssignedBusWaveform;
                        pressed.AssignedBusWaveform = bw;
                        // The target's index is taken before the dragged trace is removed, so the
                        // dragged trace is inserted at the target's slot. If the dragged trace sat
                        // earlier in the list, the removal shifts the target down one place and
                        // the dragged trace ends up right after it.
                        int i = bw.DigitalWaveforms.IndexOf(pointed);
                        bw.DigitalWaveforms.Remove(pressed);
                        bw.DigitalWaveforms.Insert(i, pressed);
                    }
                    else
                    {
                        pointed.CreateBus(pressed);
                    }
                }
                else if (e.PointedCurve is TpcBusWaveform)
                {
                    // Dropped on a bus itself: the trace joins that bus.
                    TpcBusWaveform bus = (TpcBusWaveform)e.PointedCurve;
                    pressed.AssignedBusWaveform = bus;
                }
                else
                {
                    // Dropped on any other curve: the trace leaves its bus.
                    pressed.AssignedBusWaveform = null;
                }
            }
        }

        /// <summary>
        /// Dropping a dragged digital trace on a y axis detaches it from its bus. Other dragged
        /// data and other trace types are ignored.
        /// </summary>
        private void yAxis_DragDrop(object sender, Solrilor.Graph.Drawing.DragDropEventArgs e)
        {
            if (e.DragEvent.Data.GetDataPresent(typeof(Solrilor.Plots.WaveformDisplay.DraggedTrace)))
            {
                WaveformDisplay.DraggedTrace dt = (Solrilor.Plots.WaveformDisplay.DraggedTrace)e.Data.GetData(typeof(Solrilor.Plots.WaveformDisplay.DraggedTrace));

                if (dt.TraceReference is TpcDigitalWaveform)
                {
                    TpcDigitalWaveform pressed = (TpcDigitalWaveform)dt.TraceReference;
                    pressed.AssignedBusWaveform = null;
                }
            }
        }

        #endregion // constructors

        #region file / def helper methods

        /// <summary>
        /// Converts a screen x coordinate to a DateTime. When a measurement is present and the plot
        /// holds a TpcWaveform, that waveform's block 0 TimeMetaData anchors the conversion through
        /// the axis. Otherwise, or when reading the metadata throws, the absolute-time interpreter
        /// converts the domain value directly.
        /// </summary>
        public DateTime GetAbsTimeAtScrn(double x)
        {
            double domain = xScaling.FromScreen(x);
            TimeMetaData tMeta = null;

            try
            {
                TpcWaveform useData = null;

                // Only the first TpcWaveform found is used. Later ones are ignored even if they
                // belong to a different measurement.
                foreach (var dataSource in GetWaveforms())
                {
                    if (dataSource is TpcWaveform)
                    {
                        useData = dataSource as TpcWaveform;
                        break;
                    }
                }

                if (useData != null && useData.DataSource != null
                    && TpcSystemHolder.TheTpcSystem != null
                    && TpcSystemHolder.TheTpcSystem.Status.HasMeasurement)
                {
                    tMeta = useData.DataSource.GetTimeMetaData(0);
                }
            }
            catch (TransPCException)
            {
                // Both TransPCException and any other exception fall back to the interpreter path
                // below.
                tMeta = null;
            }
            catch (Exception)
            {
                tMeta = null;
            }

            DateTime outTime;
            if (tMeta != null)
            {
                outTime = xAxis.DomainToAbsTime(tMeta, domain);
            }
            else
            {
                outTime = _AbsTimeModel.NumberToInterpretation(domain) ;
            }
            return outTime;
        }

        /// <summary>
        /// Returns one file waveform per distinct pair of file path and measurement index. For each
        /// pair it keeps the first waveform met in plot order, and it skips waveforms without a
        /// file definition.
        /// </summary>
        private List<TpcFileWaveform> GetFromDifferentFiles()
        {
            Set<string> filesWithDifferentMeasurement = new Set<string>();
            List<TpcFileWaveform> filesFromDiffernetMeasurements = new List<TpcFileWaveform>();
                

            foreach (var obj in GetWaveforms())
            {
                TpcFileWaveform fileWaveform = obj as TpcFileWaveform;
                if (fileWaveform != null)
                {
                    Tpc5FileDef def = fileWaveform.GetFileDef();

                    if (def != null)
                    {
                        string path = def.FilePath;
                        int ix = def.MeasurementIndex;

                        // A match needs the same path and the same measurement index, so two
                        // measurements from one file count as separate entries.
                        int foundIx = filesFromDiffernetMeasurements.FindIndex(
                            delegate(TpcFileWaveform w)
                            {
                                Tpc5FileDef myDef = w.GetFileDef();
                                return myDef.FilePath == path && myDef.MeasurementIndex == ix;
                            });

                        if (foundIx == -1)
                        {
                            filesFromDiffernetMeasurements.Add(fileWaveform);
                            filesWithDifferentMeasurement.Add(path);
                        }
                    }
                }
            }
            return filesFromDiffernetMeasurements;
        }

        /// <summary>
        /// Builds the recording-log groups for this plot. The first group holds the live global
        /// log, added only when a measurement is present and the plot has a TpcWaveform. After it
        /// comes one group per distinct file measurement. The Soloist version type gets an empty
        /// list.
        /// </summary>
        public List<RecLogList> GetRecLogItems()
        {
            List<RecLogList> recLogList = new List<RecLogList>();

            if(ApplicationVersion.Instance.VersionType == ApplicationVersionType.Soloist)
            {
                return recLogList;
            }

            TpcWaveform useData = null;

            foreach (var data in GetWaveforms())
            {
                if (data is TpcWaveform)
                {
                    useData = data as TpcWaveform;
                    break;
                }
            }

            if (useData != null 
                && TpcSystemHolder.TheTpcSystem != null 
                && TpcSystemHolder.TheTpcSystem.Status.HasMeasurement)
            {

                DateTime dt0 = TpcSystemHolder.TheTpcSystem.Status.MeasurementStartTime;

                RecLogList rLog = new RecLogList();

                //add recordinglog-entries of file the current measurement was loaded from
                Solrilor.HdfFiles.RecordingLog recLogs = Solrilor.GlobalRecordingLogs.GlobalRecordingLogHolder.TheLog;

                // Loop through all the items. 
                foreach (Solrilor.HdfFiles.RecordingLogEntry recLogEntry in recLogs.RecordingLogEntries)
                {
                    // Each entry is paired with the block metadata closest to its time in the
                    // first TpcWaveform's source, so a later jump can land in the right block.
                    // FileName stays null for this group.
                    TimeMetaData tMeta = HorizontalBand.FindClosestMetaData(useData.DataSource, recLogEntry.Time);
                    rLog.Items.Add(new RecLogItem(recLogEntry.Time, tMeta, recLogEntry.Text));
                };
                recLogList.Add(rLog);
            }
 
            //add recordinglog-entries of files thta have a different measurement

            List<TpcFileWaveform> fromOtherFiles = GetFromDifferentFiles();

            // Each file group carries its path as FileName and takes its metadata from that file
            // waveform's own source.
            foreach (TpcFileWaveform fileWaveform in fromOtherFiles)
            {
                RecLogList rLog = new RecLogList();

                Tpc5FileDef def = fileWaveform.GetFileDef();

                if (def != null)
                {
                    rLog.FileName = def.FilePath;

                    // Loop through all the Items. 
                    foreach (Solrilor.HdfFiles.RecordingLogEntry recLogEntry in fileWaveform.GetRecLogEntries())
                    {
                        TimeMetaData w = HorizontalBand.FindClosestMetaData(fileWaveform.DataSource, recLogEntry.Time);
                        rLog.Items.Add(new RecLogItem(recLogEntry.Time, w, recLogEntry.Text));
                    };
                    recLogList.Add(rLog);
                }
            }
            return recLogList;
        }

        /// <summary>
        /// One group of recording-log items. FileName is null for the live log and the file path
        /// for file groups. Items is created with the object and never replaced.
        /// </summary>
        public class RecLogList
        {
            private string fileName;

            public string FileName
            {
                get { return fileName; }
                set { fileName = value; }
            }


            public List<RecLogItem> Items
            {
                get { return items; }
            }        
            List<RecLogItem> items = new List<RecLogItem>();
        }


        /// <summary>
        /// Jump to the given recording log entry.
        /// </summary>
        /// <param name="item"></param>
        public void JumpTo(RecLogItem item)
        {
            // The Soloist version type ignores jumps.
            if(ApplicationVersion.Instance.VersionType == ApplicationVersionType.Soloist)
            {
                return;
            }

            // Without metadata the axis jumps by time alone. With metadata the axis can position
            // inside that item's block.
            if (item.MetaData == null)
            {
                xAxis.JumpTo(item.Time);
            }
            else
            {
                xAxis.JumpTo(item.MetaData, item.Time);
            }
        }

        /// <summary>
        /// Jump to the block range of the most recently measurement.
        /// </summary>
        public void JumpToBlockRange()
        {
            // Uses the finder's current block. A null result makes the overload return without any
            // change.
            TimeMetaData tMeta = _finder.FindCurrentTimeMetaData();

            JumpToBlockRange(tMeta);
        }

        /// <summary>
        /// Jump to the block range with the given meta data.
        /// </summary>
        /// <param name="tMeta"></param>
        public void JumpToBlockRange(TimeMetaData tMeta)
        {
            // Sets the x domain to one block: it starts at the axis offset t0 from GetXAxisScaling
            // and spans BlockLength samples. In seconds modes the span is BlockLength /
            // SampleRateHertz, so t0 2 s with 1000 samples at 500 Hz gives 2 to 4. In
            // SamplesZeroAtTriggerOverlay the span is the sample count itself, giving 2 to 1002.
            if (tMeta == null) return;

            TransAsAxis axis = GetXAxis() as TransAsAxis;
            if (axis != null)
            {
                double numberOfSamples;
                double t0 = 0;
                axis.GetXAxisScaling(tMeta, out t0, out numberOfSamples);

                double start = t0;
                double end = t0 + tMeta.BlockLength * 1.0 / tMeta.SampleRateHertz;

                if (axis.AxisMode == TransAsXAxisMode.SamplesZeroAtTriggerOverlay)
                    end = t0 + tMeta.BlockLength;

                // The domain is set through the xAxis field although the mode came from
                // GetXAxis(); GetXAxis returns xAxis, so both are the same axis.
                xAxis.SetDomain(start, end);
            }
        }

        /// <summary>
        /// Moves the time window indicator onto the next or previous block from the finder. The
        /// view scrolls only if that block is not already fully visible. When the finder returns
        /// null the indicator stays put and JumpToBlockIfNotVisible returns at once.
        /// </summary>
        public void JumpTimeWindow(bool jumpForward)
        {
            TimeMetaData tMeta = null;
            if (jumpForward)
            {
                tMeta = _finder.NextBlock();
            }
            else
            {
                tMeta = _finder.PreviousBlock();
            }

            if (tMeta != null)
            {
                double pos0 = PosToCurrentDomain(tMeta.BlockStartSeconds, tMeta, xAxis.AxisMode);
                double pos1 = PosToCurrentDomain(tMeta.BlockEndSeconds, tMeta, xAxis.AxisMode);
                this.TimeWindowIndicator.XPos1.Value = pos0;
                this.TimeWindowIndicator.XPos2.Value = pos1;
            }

            // The finder's axis-changed handling is suspended while the domain may move and
            // resumed in finally. Finally also runs when the catch returns early. Errors during
            // the jump are swallowed.
            _finder.SuspendAxisChanged();

            try
            {
                JumpToBlockIfNotVisible(tMeta, jumpForward);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                _finder.ResumeAxisChanged();
            }
        }

        /// <summary>
        /// Same sequence as JumpTimeWindow, but for the finder's first block, scrolling as if
        /// moving forward.
        /// </summary>
        public void JumpToStartTimeWindow()
        {
            TimeMetaData tMeta = _finder.GetStartBlock();

            if (tMeta != null)
            {
                double pos0 = PosToCurrentDomain(tMeta.BlockStartSeconds, tMeta, xAxis.AxisMode);
                double pos1 = PosToCurrentDomain(tMeta.BlockEndSeconds, tMeta, xAxis.AxisMode);
                this.TimeWindowIndicator.XPos1.Value = pos0;
                this.TimeWindowIndicator.XPos2.Value = pos1;
            }

            _finder.SuspendAxisChanged();

            try
            {
                JumpToBlockIfNotVisible(tMeta, true);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                _finder.ResumeAxisChanged();
            }
        }

        /// <summary>
        /// Same as JumpToStartTimeWindow, but for the finder's last block. It also scrolls with
        /// forward set, so a hidden block is placed with its end at the right edge.
        /// </summary>
        public void JumpToEndTimeWindow()
        {
            TimeMetaData tMeta = _finder.GetEndBlock();

            if (tMeta != null)
            {
                double pos0 = PosToCurrentDomain(tMeta.BlockStartSeconds, tMeta, xAxis.AxisMode);
                double pos1 = PosToCurrentDomain(tMeta.BlockEndSeconds, tMeta, xAxis.AxisMode);
                this.TimeWindowIndicator.XPos1.Value = pos0;
                this.TimeWindowIndicator.XPos2.Value = pos1;
            }

            _finder.SuspendAxisChanged();

            try
            {
                JumpToBlockIfNotVisible(tMeta, true);
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                _finder.ResumeAxisChanged();
            }
        }

        /// <summary>
        /// Snaps the time window indicator to a whole block. If both indicator edges lie strictly
        /// inside the visible domain, the block is looked up at their midpoint; edges 3 and 5
        /// search at 4. Otherwise the finder's current block is used.
        /// </summary>
        public void FitTimeWindowToBlock()
        {
            double pos0 = this.TimeWindowIndicator.XPos1.Value;
            double pos1 = this.TimeWindowIndicator.XPos2.Value;

            TransAsAxis axis = GetXAxis() as TransAsAxis;

            // t0 may be null. It is passed to the finder together with the midpoint.
            DateTime? t0 = axis.TryGetT0();

            TimeMetaData tMeta = null;
            if (axis.DomainMin < pos0 && pos0 < axis.DomainMax
                && axis.DomainMin < pos1 && pos1 < axis.DomainMax)
            {
                double center = (pos1 + pos0) / 2.0;
                tMeta = _finder.FindCurrentTimeMetaData(center, t0);
            }
            else
            {
                tMeta = _finder.FindCurrentTimeMetaData();
            }

            if (tMeta != null)
            {
                double newPos0 = PosToCurrentDomain(tMeta.BlockStartSeconds, tMeta, xAxis.AxisMode);
                double newPos1 = PosToCurrentDomain(tMeta.BlockEndSeconds, tMeta, xAxis.AxisMode);
                this.TimeWindowIndicator.XPos1.Value = newPos0;
                this.TimeWindowIndicator.XPos2.Value = newPos1;

                // Scrolls forward when the block starts beyond the right edge of the domain.
                // Otherwise it scrolls backward, so the block start lands at the left edge.
                JumpToBlockIfNotVisible(tMeta, xAxis.DomainMax < tMeta.BlockStartSeconds);
            }
        }

        /// <summary>
        /// Maps a block time in seconds to the value the current axis mode uses. In
        /// SamplesZeroAtTriggerOverlay it becomes a rounded sample index relative to the trigger:
        /// pos 0.5 s with trigger 0.2 s at 1000 Hz gives 0.3 / 0.001 = 300. In TimeZeroAtTrigger
        /// the trigger time is subtracted first. In every other mode the value passes through the
        /// axis's screen mapping and back.
        /// </summary>
        private double PosToCurrentDomain(double pos, TimeMetaData tMeta, TransAsXAxisMode axisMode)
        {
            if (axisMode == TransAsXAxisMode.SamplesZeroAtTriggerOverlay)
            {
                double dif = 1.0 / tMeta.SampleRateHertz;
                return NumberHelper.Round((pos - tMeta.TriggerTimeSeconds) / dif);
            }
            else
            {
                if (axisMode == TransAsXAxisMode.TimeZeroAtTrigger)
                {
                    double screenPos = xAxis.CurrentDomainToScreen(pos - tMeta.TriggerTimeSeconds);
                    return xAxis.ScreenToCurrentDomain(screenPos);
                }
                double screenPosAll = xAxis.CurrentDomainToScreen(pos );
                return xAxis.ScreenToCurrentDomain(screenPosAll);
            }
        }


        /// <summary>
        /// Jump to the first block.
        /// </summary>
        public void JumpToStartBlock()
        {
            // Centres the first block's trigger time in the view and keeps the current visible
            // width: a 10 s wide view with the trigger at 3 s gives -2 to 8.
            TimeMetaData tMeta = _finder.GetStartBlock();

            if (tMeta != null)
            {
                double domainMin, domainMax;

                double screenMin = xAxis.ScreenMin;
                double screenMax = xAxis.ScreenMax;

                // ScreenMin and ScreenMax are converted to domain values, so the width is measured
                // in the axis's own units.
                screenMin = xAxis.ScreenToCurrentDomain(screenMin);
                screenMax = xAxis.ScreenToCurrentDomain(screenMax);

                double size = screenMax - screenMin;

                double halfSize = size / 2.0;

                domainMin = tMeta.TriggerTimeSeconds - halfSize;
                domainMax = tMeta.TriggerTimeSeconds + halfSize;

                xAxis.SetDomain(domainMin, domainMax);
            }
        }

        /// <summary>
        /// Jump to the last block.
        /// </summary>
        public void JumpToEndBlock()
        {
            // Same centring as JumpToStartBlock, applied to the last block.
            TimeMetaData tMeta = _finder.GetEndBlock();

            if (tMeta != null)
            {
                double domainMin, domainMax;

                double screenMin = xAxis.ScreenMin;
                double screenMax = xAxis.ScreenMax;

                screenMin = xAxis.ScreenToCurrentDomain(screenMin);
                screenMax = xAxis.ScreenToCurrentDomain(screenMax);

                double size = screenMax - screenMin;

                double halfSize = size / 2.0;

                domainMin = tMeta.TriggerTimeSeconds - halfSize;
                domainMax = tMeta.TriggerTimeSeconds + halfSize;

                xAxis.SetDomain(domainMin, domainMax);
            }
        }


        /// <summary>
        /// Scrolls just far enough to show a block that is not fully visible, keeping the current
        /// view width. Forward puts the block end at the right edge: end 12 s with a 5 s wide view
        /// gives 7 to 12. Backward puts the block start at the left edge: start 4 s gives 4 to 9.
        /// Null metadata or an already visible block leaves the domain alone.
        /// </summary>
        public void JumpToBlockIfNotVisible(TimeMetaData tMeta,bool forward)
        {
            if (tMeta == null) return;
            double blockLengthSeconds;

            bool isVisible = IsVisible(tMeta, out blockLengthSeconds);

            if(isVisible) return;

            TransAsAxis axis = GetXAxis() as TransAsAxis;
            if (axis != null)
            {
                double screenMin = xAxis.ScreenMin;
                double screenMax = xAxis.ScreenMax;

                double domainMin = xAxis.ScreenToCurrentDomain(screenMin);
                double domainMax = xAxis.ScreenToCurrentDomain(screenMax);

                // Math.Abs keeps the width positive even if the screen mapping runs right to left.
                double domainLength = Math.Abs(domainMax - domainMin);

                if (forward)
                {
                    // The trigger time plus the distance from trigger to block end equals
                    // BlockEndSeconds.
                    domainMax = tMeta.TriggerTimeSeconds + (tMeta.BlockEndSeconds - tMeta.TriggerTimeSeconds);
                    domainMin = domainMax - domainLength;
                }
                else
                {
                    domainMin = tMeta.BlockStartSeconds;
                    domainMax = domainMin + domainLength;
                }

                xAxis.SetDomain(domainMin, domainMax);

            }
        }

        /// <summary>
        /// Check if the block is visible inside that diagram.
        /// </summary>
        /// <param name="tMetaData"></param>
        /// <param name="blockLengthSeconds">the block length in Seconds.</param>
        /// <returns>True if block is visible in diagramm</returns>
        private bool IsVisible(TimeMetaData tMetaData,out double blockLengthSeconds)
        {
            // A block counts as visible only when BlockStartSeconds and BlockEndSeconds both lie
            // inside the current domain. blockLengthSeconds is computed as in JumpToBlockRange, so
            // in SamplesZeroAtTriggerOverlay it is a sample count. Without a TransAsAxis it is -1
            // and the result is false.
            TransAsAxis axis = GetXAxis() as TransAsAxis;
            if (axis != null)
            {
                double numberOfSamples;
                double t0 = 0;
                axis.GetXAxisScaling(tMetaData, out t0, out numberOfSamples);

                double start = t0;
                double end = t0 + tMetaData.BlockLength * 1.0 / tMetaData.SampleRateHertz;

                if (axis.AxisMode == TransAsXAxisMode.SamplesZeroAtTriggerOverlay)
                    end = t0 + tMetaData.BlockLength;

                blockLengthSeconds = end - start;
                if (axis.AxisScaling.Domain.First <= tMetaData.BlockStartSeconds)
                {
                    return tMetaData.BlockEndSeconds <= axis.AxisScaling.Domain.Last;
                }
                else return false;
            }
            blockLengthSeconds = -1.0;
            return false;
        }

        /// <summary>
        /// Middle of the visible domain in domain units; a view from 2 to 6 gives 4.
        /// </summary>
        private double GetDomainMiddle()
        {
            double screenMin = xAxis.ScreenMin;
            double screenMax = xAxis.ScreenMax;

            double domainMin = xAxis.ScreenToCurrentDomain(screenMin);
            double domainMax = xAxis.ScreenToCurrentDomain(screenMax);

            double domainLength = domainMax - domainMin;

            double middle = domainMin + domainLength / 2.0;

            return middle;
        }

        /// <summary>
        /// Returns GetDomainMiddle unchanged.
        /// </summary>
        private double GetRelativeMiddle()
        {
            double middle = GetDomainMiddle();

            return middle;
        }

        /// <summary>
        /// Recentres the view on the next or previous block's trigger, keeping the view width, but
        /// only outside the trigger-overlay modes. The trigger time is shifted by how far the
        /// block's StartTime lies from the axis T0: width 4, trigger 1 s and a block starting 10 s
        /// after T0 give 9 to 13. Without a T0 that shift is zero.
        /// </summary>
        public void JumpToBlockWithZoom(bool jumpForward)
        {
            if (this.XAxisMode != TransAsXAxisMode.TimeZeroAtTrigger
                && this.XAxisMode != TransAsXAxisMode.SamplesZeroAtTriggerOverlay)
            {
                double screenMin = xAxis.ScreenMin;
                double screenMax = xAxis.ScreenMax;

                double domainMin = xAxis.ScreenToCurrentDomain(screenMin);
                double domainMax = xAxis.ScreenToCurrentDomain(screenMax);

                double domainLength = domainMax - domainMin;
                double halfDomainLength = domainLength / 2.0;

                TimeMetaData tMeta = null;
                DateTime? t0 = xAxis.TryGetT0();
                if (jumpForward)
                {
                    tMeta = _finder.NextBlock();
                }
                else
                {
                    tMeta = _finder.PreviousBlock();
                }
                if (tMeta != null)
                {
                    double diff = 0;
                    if (t0.HasValue)
                    {
                        diff = (tMeta.StartTime - t0.Value).TotalSeconds;
                    }
                    domainMin = tMeta.TriggerTimeSeconds + diff - halfDomainLength;
                    domainMax = tMeta.TriggerTimeSeconds + diff + halfDomainLength;

                    xAxis.SetDomain(domainMin, domainMax);
                }
            }
        }

        /// <summary>
        /// Appends NewData unless the list already holds an entry that equals it or has both the
        /// same trigger time and the same trigger sample. Because &amp;&amp; binds tighter than ||,
        /// either condition alone marks a duplicate. ToAdd becomes true when a duplicate is found,
        /// and that blocks the add.
        /// </summary>
        public void ListMetaDataAdd(List<TMetaData> ListMetaData, TMetaData NewData)
        {
            bool ToAdd = false;
            foreach (TMetaData tMetadata in ListMetaData)
            {
                if (tMetadata.Equals(NewData)
                    || tMetadata.TriggerTimeSeconds == NewData.TriggerTimeSeconds && tMetadata.TriggerSample == NewData.TriggerSample)
                {
                    ToAdd = true;
                }
            }
            if (!ToAdd)
            {
                ListMetaData.Add(NewData);
            }
        }

        /// <summary>
        /// This function will jump to the given time in the datasource of the first TpcWaveform that has been found.
        /// If no TpcWaveform are in this diagram a running measurement will be used. If no measurement is running
        /// this will set AbsoluteTime as Domain.
        /// </summary>
        /// <param name="time"></param>
        public void JumpTo(DateTime time)
        {
            // Makes the same first-TpcWaveform choice as GetAbsTimeAtScrn, then looks up the block
            // metadata closest to the time.
            TimeMetaData tMeta = null;

            TpcWaveform useData = null;

            foreach(var data in GetWaveforms())
            {
                if(data is TpcWaveform)
                {
                    useData = data as TpcWaveform;
                    break;
                }
            }

            if (useData != null 
                && TpcSystemHolder.TheTpcSystem != null 
                && TpcSystemHolder.TheTpcSystem.Status.HasMeasurement)
            {
                tMeta = HorizontalBand.FindClosestMetaData(useData.DataSource, time);
            }
            if (tMeta == null)
            {
                xAxis.JumpTo(time);
            }
            else
            {
                xAxis.JumpTo(tMeta, time);
            }
        }

        /// <summary>
        /// True when any curve's source has more than one block. The conversions use this to choose
        /// between block-start offsets and trigger-based offsets.
        /// </summary>
        private bool HasMultiBlockCurve()
        {
            foreach (TpcWaveformBase curve in GetWaveforms())
            {
                if (curve.DataSource != null && curve.DataSource.NrOfBlocks > 1)
                {
                    return true;
                }
            }
            return false;
        }

        #endregion // file / def helper methods

        #region Conversion

        /// <summary>
        /// Switches from AbsoluteTime to TimeZeroAtMeasurementStart by subtracting an origin from
        /// the old domain. The origin starts at the mapping's DomainB bounds and is lowered by any
        /// visible waveform whose x range begins earlier. The waveform that lowers it last also
        /// decides the correction: diff for multi-block or point waveforms, X0 otherwise. With an
        /// old domain of 100 to 110 and an origin of 95, the result is 5 to 15.
        /// </summary>
        private void AbsTimeToRelTime()
        {
            Interval<double> oldDomain = xAxis.AxisScaling.DomainValueHolder.Value;
            double min = xAxis.AxisScaling.Mapping.DomainB.First;
            double max = xAxis.AxisScaling.Mapping.DomainB.Last;
            double diff = 0;
            double X0 = 0d;
            bool multiBlock = HasMultiBlockCurve();
            foreach (TpcWaveformBase wf in this.GetWaveforms())
            {
                if (wf.Visible)
                {
                    double Xmin;
                    double Xmax;
                    wf.GetXRange(out Xmin, out Xmax);
                    if (Xmin < min)
                    {
                        min = Xmin;
                        TimeMetaData meta = wf.DataSource.TryGetTimeMetaData(0);
                        if (multiBlock
                            || wf is TpcPointWaveform)
                        {
                            DateTime? t0 = xAxis.TryGetT0();
                            TimeMetaData meta1 = wf.DataSource.TryGetTimeMetaData(1);
                            if (meta != null && t0.HasValue)
                            {
                                // DateTime ticks are 100 ns, so multiplying by 0.0000001 gives
                                // seconds and dividing min by it gives ticks. diff is the gap
                                // between the block start and the axis T0, less the range start.
                                if (meta1 != null && meta1.SampleRateHertz != meta.SampleRateHertz)
                                {
                                    // In this case Blockstart will be exact a block change and not between
                                    // samples.  This realtion always has to be between samples.
                                    diff = (meta.StartTime.Ticks
                                        - t0.Value.Ticks
                                        - min / 0.0000001) * 0.0000001;
                                }
                                else
                                {
                                    // Don't convert ticks into seconds to reduce floating point errors.
                                    diff = (meta.StartTime.Ticks - t0.Value.Ticks) * 0.0000001 - min;
                                }
                            }
                        }
                        else if (meta != null)
                        {
                            // The trigger sample count divided by the rate is the trigger offset
                            // in seconds; 200 samples at 1000 Hz is 0.2 s. A positive
                            // TriggerTimeSeconds is subtracted from that offset.
                            X0 = meta.TriggerSample / meta.SampleRateHertz;
                            if (meta != null && meta.TriggerTimeSeconds > 0)
                            {
                                X0 = X0 - meta.TriggerTimeSeconds;
                            }
                        }
                    }
                    if (Xmax > max)
                    {
                        max = Xmax;
                    }
                }
            }
            // A zero sample rate can make X0 infinite or NaN. Such values are treated as no
            // offset.
            if (Double.IsNaN(X0) || Double.IsInfinity(X0))
            {
                X0 = 0;
            }
            // Mode and interpreter are switched before SetDomain, so the new domain is read as
            // relative time.
            xAxis.AxisMode = TransAsXAxisMode.TimeZeroAtMeasurementStart;
            _RelTimeModel = _RelTimeModelTime;
            xAxis.NumberInterpreter = _RelTimeModel;
            // The domain moves only when a real range was found, with min below max. Otherwise the
            // mode changes but the domain keeps its old numbers.
            if (min < max)
            {
                min = min + diff;
                min = min + X0;
                xAxis.SetDomain(oldDomain.First - min, oldDomain.Last - min);
            }
        }

        /// <summary>
        /// Switches from TimeZeroAtTrigger to TimeZeroAtMeasurementStart by adding the trigger
        /// offset back. The last visible waveform with metadata sets that offset. With several
        /// blocks the offset is TriggerSample / SampleRateHertz and X0 becomes that waveform's
        /// x-range start; otherwise it is a positive TriggerTimeSeconds. An old domain of -0.1 to
        /// 0.4 with a 0.2 s trigger and no X0 gives 0.1 to 0.6.
        /// </summary>
        private void RelTimeOverlayToRelTime()
        {
            Interval<double> oldDomain = xAxis.AxisScaling.DomainValueHolder.Value;
            double X0 = 0;
            double triggerTimeOffset = 0;
            double X1;
            double X2;
            bool multiBlock = HasMultiBlockCurve();
            xAxis.AxisMode = TransAsXAxisMode.TimeZeroAtMeasurementStart;
            _RelTimeModel = _RelTimeModelTime;
            xAxis.NumberInterpreter = _RelTimeModel;
            foreach (TpcWaveformBase wf in this.GetWaveforms())
            {
                if (wf.Visible)
                {
                    TimeMetaData meta = wf.DataSource.TryGetTimeMetaData(0);
                    if (meta != null)
                    {
                        if (multiBlock)
                        {
                            triggerTimeOffset = meta.TriggerSample / meta.SampleRateHertz;
                            wf.GetXRange(out X1, out X2);
                            if (!Double.IsNaN(X1))
                            {
                                X0 = X1;
                            }
                        }
                        else if (meta.TriggerTimeSeconds > 0)
                        {
                            triggerTimeOffset = meta.TriggerTimeSeconds;
                        }
                    }
                }
            }
            // NaN or infinity from a zero rate is treated as no offset.
            if (Double.IsNaN(triggerTimeOffset) || Double.IsInfinity(triggerTimeOffset))
            {
                triggerTimeOffset = 0;
            }
            X1 = oldDomain.First + X0 + triggerTimeOffset;
            X2 = oldDomain.Last + X0 + triggerTimeOffset;
            xAxis.SetDomain(X1, X2);
        }

        /// <summary>
        /// Switches from sample counts to TimeZeroAtMeasurementStart. sampleTime holds
        /// SampleRateHertz, so dividing by it turns samples into seconds before the offsets are
        /// added: 0 to 2000 at 1000 Hz with a 0.5 s trigger offset gives 0.5 to 2.5. With a single
        /// block the offset is reset to zero and then taken from a positive TriggerTimeSeconds.
        /// </summary>
        private void SamplesToRelTime()
        {
            Interval<double> oldDomain = xAxis.AxisScaling.DomainValueHolder.Value;
            double sampleTime = 1;
            double X0 = 0;
            double triggerTimeOffset = 0;
            double X1;
            double X2;
            bool multiBlock = HasMultiBlockCurve();
            xAxis.AxisMode = TransAsXAxisMode.TimeZeroAtMeasurementStart;
            _RelTimeModel = _RelTimeModelTime;
            xAxis.NumberInterpreter = _RelTimeModel;
            foreach (TpcWaveformBase wf in this.GetWaveforms())
            {
                if (wf.Visible)
                {
                    TimeMetaData meta = wf.DataSource.TryGetTimeMetaData(0);
                    if (meta != null)
                    {
                        sampleTime = meta.SampleRateHertz;
                        triggerTimeOffset = meta.TriggerSample / sampleTime;
                    }
                    if (multiBlock)
                    {
                        wf.GetXRange(out X1, out X2);
                        if (!Double.IsNaN(X1))
                        {
                            X0 = X1;
                        }
                    }
                    else
                    {
                        triggerTimeOffset = 0;
                        if (meta != null && meta.TriggerTimeSeconds > 0)
                        {
                            triggerTimeOffset = meta.TriggerTimeSeconds;
                        }
                    }
                }
            }
            if (Double.IsNaN(triggerTimeOffset) || Double.IsInfinity(triggerTimeOffset))
            {
                triggerTimeOffset = 0;
            }
            // A NaN or zero rate falls back to 1, which leaves the numbers unscaled.
            if (Double.IsNaN(sampleTime) || sampleTime == 0)
            {
                sampleTime = 1;
            }
            X1 = oldDomain.First / sampleTime + X0 + triggerTimeOffset;
            X2 = oldDomain.Last / sampleTime + X0 + triggerTimeOffset;
            xAxis.SetDomain(X1, X2);
        }

        /// <summary>
        /// Inverse of AbsTimeToRelTime. The same origin search runs, and the origin is then added
        /// to the old relative domain, so 5 to 15 with origin 95 becomes 100 to 110. Mode and
        /// interpreter are set before the loop, so the T0 read inside the loop is taken after the
        /// switch.
        /// </summary>
        private void RelTimeToAbsTime()
        {
            Interval<double> oldDomain = xAxis.AxisScaling.DomainValueHolder.Value;
            double min = xAxis.AxisScaling.Mapping.DomainB.First;
            double max = xAxis.AxisScaling.Mapping.DomainB.Last;
            double diff = 0;
            double X0 = 0;
            bool multiBlock = HasMultiBlockCurve();
            xAxis.AxisMode = TransAsXAxisMode.AbsoluteTime;
            xAxis.NumberInterpreter = _AbsTimeModel;
            double Xmin;
            double Xmax;
            foreach (TpcWaveformBase wf in this.GetWaveforms())
            {
                if (wf.Visible)
                {
                    wf.GetXRange(out Xmin, out Xmax);
                    if (Xmin < min)
                    {
                        min = Xmin;
                        TimeMetaData meta = wf.DataSource.TryGetTimeMetaData(0);
                        if (multiBlock
                            || wf is TpcPointWaveform)
                        {
                            DateTime? t0 = xAxis.TryGetT0();
                            TimeMetaData meta1 = wf.DataSource.TryGetTimeMetaData(1);
                            if (meta != null && t0.HasValue)
                            {
                                if (meta1 != null && meta1.SampleRateHertz != meta.SampleRateHertz)
                                {
                                    // In this case Blockstart will be exact a block change and not between
                                    // samples.  This realtion always has to be between samples.
                                    diff = (meta.StartTime.Ticks
                                        - t0.Value.Ticks
                                        - min / 0.0000001) * 0.0000001;
                                }
                                else
                                {
                                    // Don't convert ticks into seconds to reduce floating point errors.
                                    diff = (meta.StartTime.Ticks - t0.Value.Ticks) * 0.0000001 - min;
                                }
                            }
                        }
                        else if (meta != null)
                        {
                            X0 = meta.TriggerSample / meta.SampleRateHertz;
                            if (meta != null && meta.TriggerTimeSeconds > 0)
                            {
                                X0 = X0 - meta.TriggerTimeSeconds;
                            }
                        }
                    }
                    if (Xmax > max)
                    {
                        max = Xmax;
                    }
                }
            }
            // As in AbsTimeToRelTime, an infinite or NaN X0 from a zero rate counts as no offset.
            if (Double.IsNaN(X0) || Double.IsInfinity(X0))
            {
                X0 = 0;
            }
            if (min < max)
            {
                min = min + diff;
                min = min + X0;
                xAxis.SetDomain(min + oldDomain.First, min + oldDomain.Last);
            }
        }

        /// <summary>
        /// Goes through measurement-relative time. Each step sets the axis mode and interpreter
        /// itself, so the second step works on the first step's output.
        /// </summary>
        private void RelTimeOverlayToAbsTime()
        {
            // Convert to RelTime
            RelTimeOverlayToRelTime();

            // Convert to AbsTime
            RelTimeToAbsTime();
        }

        /// <summary>
        /// Converts samples to absolute time in the same two steps, through measurement-relative
        /// time.
        /// </summary>
        private void SamplesToAbsTime()
        {
            // Convert to RelTime
            SamplesToRelTime();

            // Convert to AbsTime
            RelTimeToAbsTime();
        }

        /// <summary>
        /// Inverse of RelTimeOverlayToRelTime. The same offset search runs, and X0 and the trigger
        /// offset are then subtracted, so 0.1 to 0.6 with a 0.2 s offset gives -0.1 to 0.4. Here
        /// the mode switches after the loop, unlike in the reverse conversion.
        /// </summary>
        private void RelTimeToRelTimeOverlay()
        {
            Interval<double> oldDomain = xAxis.AxisScaling.DomainValueHolder.Value;
            double X0 = 0;
            double triggerTimeOffset = 0;
            double X1;
            double X2;
            bool multiBlock = HasMultiBlockCurve();
            foreach (TpcWaveformBase wf in this.GetWaveforms())
            {
                if (wf.Visible)
                {
                    TimeMetaData meta = wf.DataSource.TryGetTimeMetaData(0);
                    if (meta != null)
                    {
                        if (multiBlock)
                        {
                            triggerTimeOffset = meta.TriggerSample / meta.SampleRateHertz;
                            wf.GetXRange(out X1, out X2);
                            if (!Double.IsNaN(X1))
                            {
                                X0 = X1;
                            }
                        }
                        else if (meta.TriggerTimeSeconds > 0)
                        {
                            triggerTimeOffset = meta.TriggerTimeSeconds;
                        }
                    }
                }
            }
            xAxis.AxisMode = TransAsXAxisMode.TimeZeroAtTrigger;
            _RelTimeModel = _RelTimeModelTime;
            xAxis.NumberInterpreter = _RelTimeModel;
            X1 = oldDomain.First - X0 - triggerTimeOffset;
            X2 = oldDomain.Last - X0 - triggerTimeOffset;
            xAxis.SetDomain(X1, X2);
        }

        /// <summary>
        /// Converts absolute time to trigger-overlay time through measurement-relative time.
        /// </summary>
        private void AbsTimeToRelTimeOverlay()
        {
            // Convert to RelTime
            AbsTimeToRelTime();

            // Convert to RelTimeOverlay
            RelTimeToRelTimeOverlay();
        }

        /// <summary>
        /// Turns trigger-overlay samples into trigger-overlay seconds by dividing by the last
        /// visible rate found: 0 to 2000 at 1000 Hz gives 0 to 2. No trigger offset is applied,
        /// because both modes are zeroed at the trigger.
        /// </summary>
        private void SampleToRelTimeOverlay()
        {
            Interval<double> oldDomain = xAxis.AxisScaling.DomainValueHolder.Value;
            double sampleTime = 1;
            xAxis.AxisMode = TransAsXAxisMode.TimeZeroAtTrigger;
            _RelTimeModel = _RelTimeModelTime;
            xAxis.NumberInterpreter = _RelTimeModel;
            foreach (TpcWaveformBase wf in this.GetWaveforms())
            {
                if (wf.Visible)
                {
                    TimeMetaData meta = wf.DataSource.TryGetTimeMetaData(0);
                    if (meta != null)
                    {
                        sampleTime = meta.SampleRateHertz;
                    }
                }
            }
            if (Double.IsNaN(sampleTime) || sampleTime == 0)
            {
                sampleTime = 1;
            }
            xAxis.SetDomain(oldDomain.First / sampleTime, oldDomain.Last / sampleTime);
        }

        /// <summary>
        /// Inverse of SamplesToRelTime: X0 and the trigger offset are subtracted, then the result
        /// is multiplied by the rate. At 1000 Hz with a 0.5 s offset, 1.5 s becomes (1.5 - 0.5) *
        /// 1000 = 1000 samples. The samples interpreter is set only after the loop.
        /// </summary>
        private void RelTimeToSamples()
        {
            Interval<double> oldDomain = xAxis.AxisScaling.DomainValueHolder.Value;
            double sampleTime = 1;
            double X0 = 0;
            double triggerTimeOffset = 0;
            double X1;
            double X2;
            bool multiBlock = HasMultiBlockCurve();
            foreach (TpcWaveformBase wf in this.GetWaveforms())
            {
                if (wf.Visible)
                {
                    TimeMetaData meta = wf.DataSource.TryGetTimeMetaData(0);
                    if (meta != null)
                    {
                        sampleTime = meta.SampleRateHertz;
                        triggerTimeOffset = meta.TriggerSample / sampleTime;
                    }
                    if (multiBlock)
                    {
                        wf.GetXRange(out X1, out X2);
                        if (!Double.IsNaN(X1))
                        {
                            X0 = X1;
                        }
                    }
                    else
                    {
                        triggerTimeOffset = 0;
                        if (meta != null && meta.TriggerTimeSeconds > 0)
                        {
                            triggerTimeOffset = meta.TriggerTimeSeconds;
                        }
                    }
                }
            }
            if (Double.IsNaN(triggerTimeOffset) || Double.IsInfinity(triggerTimeOffset))
            {
                triggerTimeOffset = 0;
            }
            if (Double.IsNaN(sampleTime) || sampleTime == 0)
            {
                sampleTime = 1;
            }
            xAxis.AxisMode = TransAsXAxisMode.SamplesZeroAtTriggerOverlay;
            _RelTimeModel = _RelTimeModelSmp;
            xAxis.NumberInterpreter = _RelTimeModel;
            X1 = (oldDomain.First - X0 - triggerTimeOffset) * sampleTime;
            X2 = (oldDomain.Last - X0 - triggerTimeOffset) * sampleTime;
            xAxis.SetDomain(X1, X2);
        }

        /// <summary>
        /// Converts absolute time to samples through measurement-relative time.
        /// </summary>
        private void AbsTimeToSamples()
        {
            // Convert to RelTime
            AbsTimeToRelTime();

            RelTimeToSamples();
        }

        /// <summary>
        /// Turns trigger-overlay seconds into samples by multiplying with the rate: 0 to 2 s at
        /// 1000 Hz gives 0 to 2000.
        /// </summary>
        private void RelTimeOverlayToSamples()
        {
            Interval<double> oldDomain = xAxis.AxisScaling.DomainValueHolder.Value;
            double sampleTime = 1;
            xAxis.AxisMode = TransAsXAxisMode.SamplesZeroAtTriggerOverlay;
            _RelTimeModel = _RelTimeModelSmp;
            xAxis.NumberInterpreter = _RelTimeModel;
            foreach (TpcWaveformBase wf in this.GetWaveforms())
            {
                if (wf.Visible)
                {
                    TimeMetaData meta = wf.DataSource.TryGetTimeMetaData(0);
                    if (meta != null)
                    {
                        sampleTime = meta.SampleRateHertz;
                    }
                }
            }
            if (Double.IsNaN(sampleTime) || sampleTime == 0)
            {
                sampleTime = 1;
            }
            xAxis.SetDomain(oldDomain.First * sampleTime, oldDomain.Last * sampleTime);
        }

        #endregion // Conversion

        #region axis mode handling

        /// <summary>
        /// Picks one of twelve conversions by old and new mode. Any pair not listed, including a
        /// target of TimeZeroAtFirstSample or SamplesZeroAtFirstSampleOverlay, does nothing here,
        /// so the domain and interpreter stay as they were.
        /// </summary>
        private void ChangeXAxisMode(
            TransAsXAxisMode oldMode,
            TransAsXAxisMode newMode)
        {
            TransAsXAxisMode T1TRel = TransAsXAxisMode.TimeZeroAtMeasurementStart;
            TransAsXAxisMode T1Abs = TransAsXAxisMode.AbsoluteTime;
            TransAsXAxisMode T1O = TransAsXAxisMode.TimeZeroAtTrigger;
            TransAsXAxisMode ISMpl = TransAsXAxisMode.SamplesZeroAtTriggerOverlay;

            if (oldMode == TransAsXAxisMode.SamplesZeroAtFirstSampleOverlay)
            {
                // SamplesZeroAtFirstSampleOverlay is handled as SamplesZeroAtTriggerOverlay, so both
                // sample modes share the same conversions.
                oldMode = TransAsXAxisMode.SamplesZeroAtTriggerOverlay;
            }

            if (oldMode == T1Abs && newMode == T1TRel)
            {
                AbsTimeToRelTime();
            }
            else if (oldMode == T1O && newMode == T1TRel)
            {
                RelTimeOverlayToRelTime();
            }
            else if (oldMode == ISMpl && newMode == T1TRel)
            {
                SamplesToRelTime();
            }
            else if (oldMode == T1TRel && newMode == T1Abs)
            {
                RelTimeToAbsTime();
            }
            else if (oldMode == T1O && newMode == T1Abs)
            {
                RelTimeOverlayToAbsTime();
            }
            else if (oldMode == ISMpl && newMode == T1Abs)
            {
                SamplesToAbsTime();
            }
            else if (oldMode == T1TRel && newMode == T1O)
            {
                RelTimeToRelTimeOverlay();
            }
            else if (oldMode == T1Abs && newMode == T1O)
            {
                AbsTimeToRelTimeOverlay();
            }
            else if (oldMode == ISMpl && newMode == T1O)
            {
                SampleToRelTimeOverlay();
            }
            else if(oldMode == T1TRel && newMode == ISMpl)
            {
                RelTimeToSamples();
            }
            else if(oldMode == T1Abs && newMode == ISMpl)
            {
                AbsTimeToSamples();
            }
            else if (oldMode == T1O && newMode == ISMpl)
            {
                RelTimeOverlayToSamples();
            }
        }

        #endregion // axis mode handling

        #region axis handling

        /// <summary>
        /// Returns current x-axis mode.
        /// </summary>
        public TransAsXAxisMode XAxisMode
        {
            get { return xAxis.AxisMode; }
        }

        public event EventHandler XAxisModeChanging;
        public event EventHandler XAxisModeChanged;

        /// <summary>
        /// Set the new XAxis mode. Cursors and time window indicator get recalculated dependent
        /// on the new mode if the option is set.
        /// </summary>
        /// <param name="mode"></param>
        /// <param name="saveCursorsAndTWI"></param>
        public void SetXAxisMode(TransAsXAxisMode mode,bool saveCursorsAndTWI)
        {
            // Setting the current mode again returns at once, so neither the events nor
            // AxisModeChanged fire.
            if (mode == xAxis.AxisMode) return;

            // With saving on, every x-bound item is recorded as a screen coordinate, the domain is
            // converted, and each coordinate is mapped back. Cursors, time window, labels, arrows
            // and markers then stay at the same pixel while their domain values change. Without
            // saving, only the mode and interpreter are swapped and items keep their raw values.
            if (saveCursorsAndTWI)
            {

                // XAxisModeChanging and XAxisModeChanged are raised only on the saving path:
                // before any position is read, and after all positions are restored.
                if (XAxisModeChanging != null)
                {
                    XAxisModeChanging(this,EventArgs.Empty);
                }

                // Save cursor positions in current mode and screen size
                double cAScrn = xAxis.CurrentDomainToScreen(crsA.GetPosition());
                double cBScrn = xAxis.CurrentDomainToScreen(crsB.GetPosition());
                double[] cCScrn = new double[crsC.Length];
                for (int i = 0; i < crsC.Length; ++i)
                {
                    cCScrn[i] = xAxis.CurrentDomainToScreen(crsC[i].GetPosition());
                }

                // Same with Time window marker
                double twiMScrn = _TimeWindowIndicator.XScale.ToScreen(_TimeWindowIndicator.XPos1.Value);
                double twiPScrn = _TimeWindowIndicator.XScale.ToScreen(_TimeWindowIndicator.XPos2.Value);

                // Same with text lables and measure arrows
                List<double> lblScrn = new List<double>();
                List<double[]> arrwScrn = new List<double[]>();
                List<double> initialarrwScrn = new List<double>();
                // Labels and arrows are stored in flat lists in waveform order, and the restore
                // loop below walks them in the same order. The waveforms, their labels and their
                // arrows must therefore not change between the two loops.
                foreach (TpcWaveformBase wf in GetWaveforms())
                {
                    foreach (PlotLabel label in wf.GetPlotLabels())
                    {
                        lblScrn.Add(_TimeWindowIndicator.XScale.ToScreen(label.AttachedCursor.Position));
                    }
                    foreach (ArrowMeasureIndicator arw in wf.GetMeasureIndicators())
                    {
                        double c1 = _TimeWindowIndicator.XScale.ToScreen(arw.Cursor1.Position);
                        double c2 = _TimeWindowIndicator.XScale.ToScreen(arw.Cursor2.Position);
                        arrwScrn.Add(new double[] { c1, c2 });
                        MeasureType mt = arw.MeasureType;
                        // Amplitude arrows keep their initial position on the y scale of their
                        // first cursor; time arrows keep it on the x scale.
                        switch (mt)
                        {
                            case MeasureType.Amplitude:
                                initialarrwScrn.Add(arw.Cursor1.YScale.ToScreen(arw.InitialArrowPosition));
                                break;
                            case MeasureType.Time:
                                initialarrwScrn.Add(_TimeWindowIndicator.XScale.ToScreen(arw.InitialArrowPosition));
                                break;
                        }
                    }
                }

                // Same with Playmarker
                double pmScrn = xAxis.CurrentDomainToScreen(this.PlayMarker.GetPosition());

                // Same with Origin marker
                double omScrn = xAxis.CurrentDomainToScreen(this.OriginMarker.GetPosition());

                // Also save video indicator
                double viScrn1 = VideoMarker.XScale.ToScreen(VideoMarker.XPos1.Value);
                double viScrn2 = VideoMarker.XScale.ToScreen(VideoMarker.XPos2.Value);

                // Now convert all values into new mode
                ChangeXAxisMode(xAxis.AxisMode, mode);

                // Set cursors into new mode
                crsA.SetPosition(xAxis.ScreenToCurrentDomain(cAScrn));
                crsB.SetPosition(xAxis.ScreenToCurrentDomain(cBScrn));
                for (int i = 0; i < crsC.Length; ++i)
                {
                    crsC[i].SetPosition(xAxis.ScreenToCurrentDomain(cCScrn[i]));
                }

                // Same with TWI
                _TimeWindowIndicator.XPos1.Value = _TimeWindowIndicator.XScale.FromScreen(twiMScrn);
                _TimeWindowIndicator.XPos2.Value = _TimeWindowIndicator.XScale.FromScreen(twiPScrn);

                // Same with text labels and measure arrows
                int ctrLbls = 0;
                int ctrArrw = 0;
                foreach (TpcWaveformBase wf in GetWaveforms())
                {
                    foreach (PlotLabel lbl in wf.GetPlotLabels())
                    {
                        lbl.AttachedCursor.Position = _TimeWindowIndicator.XScale.FromScreen(lblScrn[ctrLbls]);
                        ctrLbls += 1;
                    }
                    foreach (ArrowMeasureIndicator arw in wf.GetMeasureIndicators())
                    {
                        arw.Cursor1.Position = _TimeWindowIndicator.XScale.FromScreen(arrwScrn[ctrArrw][0]);
                        arw.Cursor2.Position = _TimeWindowIndicator.XScale.FromScreen(arrwScrn[ctrArrw][1]);
                        MeasureType mt = arw.MeasureType;
                        switch (mt)
                        {
                            case MeasureType.Amplitude:
                                arw.InitialArrowPosition = arw.Cursor1.YScale.FromScreen(initialarrwScrn[ctrArrw]);
                                break;
                            case MeasureType.Time:
                                arw.InitialArrowPosition = _TimeWindowIndicator.XScale.FromScreen(initialarrwScrn[ctrArrw]);
                                break;
                        }
                        ctrArrw += 1;
                    }
                }

                // Same with Playmarker
                this.PlayMarker.SetPosition(xAxis.ScreenToCurrentDomain(pmScrn));

                // Same with Origin marker
                this.OriginMarker.SetPosition(xAxis.ScreenToCurrentDomain(omScrn));

                // Also update video indicator
                VideoMarker.XPos1.Value = VideoMarker.XScale.FromScreen(viScrn1);
                VideoMarker.XPos2.Value = VideoMarker.XScale.FromScreen(viScrn2);

                // If the video is running the vlc needs to know the new Time0.
                if (PlayMarker.VlcControl != null)
                {
                    WfmDisplay.SetOriginSettings(this.OriginMarker.EventTimeOrigin);
                }

                if (XAxisModeChanged != null)
                {
                    XAxisModeChanged(this,EventArgs.Empty);
                }
            }
            else // Just switch axis mode
            {
                // Without saving, sample modes take the samples interpreter, time modes the time
                // interpreter, and AbsoluteTime the absolute one.
                xAxis.AxisMode = mode;
                AbstractNumberInterpreter newInt = null;
                switch (mode)
                {
                    case TransAsXAxisMode.AbsoluteTime:
                        newInt = _AbsTimeModel;break;
                    case TransAsXAxisMode.SamplesZeroAtFirstSampleOverlay:
                    case TransAsXAxisMode.SamplesZeroAtTriggerOverlay:
                        _RelTimeModel = _RelTimeModelSmp;
                        newInt = _RelTimeModel; break;
                    case TransAsXAxisMode.TimeZeroAtFirstSample:
                    case TransAsXAxisMode.TimeZeroAtTrigger:
                    case TransAsXAxisMode.TimeZeroAtMeasurementStart:
                        _RelTimeModel = _RelTimeModelTime;
                        newInt = _RelTimeModel; break;
                }

                // The interpreter is reassigned only when it differs from the current one.
                if (!(newInt == xAxis.NumberInterpreter))
                {
                    xAxis.NumberInterpreter = newInt;
                }
            }

            // AxisModeChanged runs on both the saving path and the plain switch.
            AxisModeChanged();
        }

        public bool IsXAxisInSamplesMode
        {
            get
            {
                return XAxisMode == TransAsXAxisMode.SamplesZeroAtFirstSampleOverlay
                    || XAxisMode == TransAsXAxisMode.SamplesZeroAtTriggerOverlay;
            }
        }

        /// <summary>
        /// Clamps x into the interval whichever way the interval runs; NaN or infinity returns
        /// ivl.First. For (5, 1), 7 gives 5 and 0 gives 1.
        /// </summary>
        private double Clip(double x, Interval<double> ivl)
        {
            if (Double.IsInfinity(x) || Double.IsNaN(x))
                return ivl.First;
            double min = Math.Min(ivl.First, ivl.Last);
            double max = Math.Max(ivl.First, ivl.Last);
            if (x < min)
                return min;
            if (x > max)
                return max;
            return x;
        }

        /// <summary>
        /// Sets the begin of measurement T0 for the absolute time axis capture (x-axis).
        /// </summary>
        public void SetAbsTimeT0(DateTime t0)
        {
            // Only a changed T0 has any effect. In AbsoluteTime mode the same interpreter is
            // assigned to the axis again and AxisModeChanged is called. In every mode the display
            // is asked to raise its cursor value change.
            if (_AbsTimeModel.T0 != t0)
            {
                _AbsTimeModel.T0 = t0;
                if (XAxisMode == TransAsXAxisMode.AbsoluteTime)
                {
                    xAxis.NumberInterpreter = _AbsTimeModel;
                    AxisModeChanged();
                }
                if(WfmDisplay != null)
                {
                    WfmDisplay.RaiseCursorValueChanged();
                }
            }
        }
        #endregion // axis handling
        #region cursor handling

        /// <summary>
        /// Relative time modes show the A position as a physical time. AbsoluteTime and the sample
        /// modes use the axis interpreter instead. Without shown cursors the text is empty.
        /// </summary>
        public override string GetCursorAText()
        {
            if (ShowCursors)
            {
                if (XAxisMode == TransAsXAxisMode.TimeZeroAtFirstSample
                        || XAxisMode == TransAsXAxisMode.TimeZeroAtMeasurementStart
                        || XAxisMode == TransAsXAxisMode.TimeZeroAtTrigger)
                {
                    return PhysicalUnit.Time.NumberToString(crsA.GetPosition(), "###.###");
                }
                else
                {
                    return xAxis.NumberInterpreter.NumberToString(crsA.GetPosition());
                }
            }
            return "";
        }

        /// <summary>
        /// Same formatting rules for cursor B as for cursor A.
        /// </summary>
        public override string GetCursorBText()
        {
            if (ShowCursors)
            {
                if (XAxisMode == TransAsXAxisMode.TimeZeroAtFirstSample
                        || XAxisMode == TransAsXAxisMode.TimeZeroAtMeasurementStart
                        || XAxisMode == TransAsXAxisMode.TimeZeroAtTrigger)
                {
                    return PhysicalUnit.Time.NumberToString(crsB.GetPosition(), "###.###");
                }
                else
                {
                    return xAxis.NumberInterpreter.NumberToString(crsB.GetPosition());
                }
            }
            return "";
        }

        /// <summary>
        /// B minus A is a duration, so AbsoluteTime joins the time modes here. Sample modes print
        /// the raw sample difference through the interpreter.
        /// </summary>
        public override string GetCursorDiffText()
        {
            if (ShowCursors)
            {
                double x = crsB.GetPosition() - crsA.GetPosition();
                if (XAxisMode == TransAsXAxisMode.TimeZeroAtFirstSample
                        || XAxisMode == TransAsXAxisMode.TimeZeroAtMeasurementStart
                        || XAxisMode == TransAsXAxisMode.TimeZeroAtTrigger || XAxisMode == TransAsXAxisMode.AbsoluteTime)
                {
                    return PhysicalUnit.Time.NumberToString(x, "###.###");
                }
                else
                {
                    return xAxis.NumberInterpreter.NumberToString(x);
                }
            }
            return "";
        }

        /// <summary>
        /// In time modes the reciprocal of B minus A is shown in hertz, so 0.002 s gives 500 Hz.
        /// Sample modes show the plain difference instead of a reciprocal.
        /// </summary>
        public override string GetCursorDiffReciprocalText()
        {
            if (ShowCursors)
            {
                double x = crsB.GetPosition() -
                crsA.GetPosition();
                if (XAxisMode == TransAsXAxisMode.TimeZeroAtFirstSample
                    || XAxisMode == TransAsXAxisMode.TimeZeroAtMeasurementStart
                    || XAxisMode == TransAsXAxisMode.TimeZeroAtTrigger || XAxisMode == TransAsXAxisMode.AbsoluteTime)
                {
                    return PhysicalUnit.Hertz.NumberToString(1.0 / x, "###.###");
                }
                else
                {
                    return xAxis.NumberInterpreter.NumberToString(x);
                }
            }
            return "";
        }

        /// <summary>
        /// A C cursor gets text only when IsVisibleCrsC accepts its index, and that text uses the
        /// axis interpreter.
        /// </summary>
        public override string GetCursorCText(int ix)
        {
            if (IsVisibleCrsC(ix))
            {
                return xAxis.NumberInterpreter.NumberToString(crsC[ix].GetPosition());
            }
            return "";
        }
        #endregion // cursor handling
        #region implement virtual functions from base

        /// <summary>
        /// Waveforms added as elements go through AddCurve at point (0, 0) with full scaling. All
        /// other elements go to the base.
        /// </summary>
        protected override void Add(DrawingElement element, object containerData)
        {
            if (element is TpcWaveformBase)
            {
                AddCurve((TpcWaveformBase)element, new System.Drawing.Point(0, 0), true, -1);
            }
            else
            {
                base.Add(element, containerData);
            }
        }

        /// <summary>
        /// Function to draw drawing elements.
        /// ruler.X -> Container index. ruler.Y -> VerticalBand index.
        /// </summary>
        /// <param name="element">The element to draw.</param>
        /// <param name="ruler">Container and vertical band index.</param>
        public void AddDrawingElement(CartesianDrawingElement element, System.Drawing.Point ruler)
        {
            // The x axis scaling is attached before the band check. An element with a band index
            // beyond the last band still gets it, but is not added.
            int containerIndex = ruler.X;
            int verticalBandIndex = ruler.Y;

            element.XAxis = xAxis.AxisScaling;
            
            if (verticalBandIndex >= horizontalBand.Count) return;

            horizontalBand[verticalBandIndex].AddDrawingElement(element, containerIndex);
        }

        /// <summary>
        /// Expects at least one curve, and only the first decides whether the batch counts as
        /// digital. A digital batch that would share a band with a non-digital, non-bus curve is
        /// moved to a new band appended at the end, and the target band's y axes switch to
        /// MarkerPlusMode. Every added curve is also registered with the trigger strip.
        /// </summary>
        public override void AddCurves(List<TpcWaveformBase> curves, System.Drawing.Point ruler , bool doFullScale, int containerIndex)
        {
            int categoryIndex = ruler.Y;
            if (categoryIndex >= horizontalBand.Count) return;
            if (curves[0] is TpcDigitalWaveform)
            {
                // Check if all curves in category are digital waveforms
                // Create new category if not
                List<TpcWaveformBase> containedCurves = horizontalBand[categoryIndex].GetWaveforms();
                foreach (var curve in containedCurves)
                {
                    if (!(curve is TpcDigitalWaveform) && !(curve is TpcBusWaveform))
                    {
                        // At least on waveform is not digital so put
                        // digital waveform into new category.
                        int returnVal = NrOfAreas;

                        // Create new Category
                        NrOfAreas++;

                        // If NrOfAreas did not grow, the new band could not be made and nothing is
                        // added.
                        if (NrOfAreas == returnVal)
                        {
                            return;
                        }

                        // The new band is the last one, at index NrOfAreas - 1; 3 bands become 4
                        // and the curves go to index 3.
                        ruler = new Point(ruler.X, NrOfAreas - 1);
                        break;
                    }
                }

                foreach (TransAsAxis axis in horizontalBand[ruler.Y].YAxes)
                    axis.MarkerPlusMode = true;
            }

            base.AddCurves(curves, ruler, doFullScale, containerIndex);

            foreach (var obj in curves)
            {
                _TriggerStrip.AddWaveform(obj);
            }
        }

        public override TransAsAxisBase GetXAxis()
        {
            return xAxis;
        }

        /// <summary>
        /// Creates the x axis and the trigger strip and places both in the layout. The trigger
        /// strip shares the same xScaling and axis, so it scrolls with the plot. An AutoScrollOff
        /// event from the axis is forwarded to AutoScrollOff.
        /// </summary>
        public override void CreateXAxis(CommandStack commandStack)
        {
            // x-axis
            xAxis = new Solrilor.Plots.TransAsAxis(Solrilor.Graph.Drawing.CartesianAxis.ScaleSide.Bottom, xScaling, commandStack, this, this);
            xAxis.SetAllColors(Color.Black);
            xAxis.GraduationMaxLevel = 1;
            xAxis.MarkLength = new float[] { 3.9f, 2.1f, 1.1f };
            xAxis.MarksFontFamilyName = "Arial Narrow";
            xAxis.MarksFontEmSize = 8;
            xAxis.LabelFontFamilyName = "Arial Narrow";
            xAxis.LabelFontEmSize = 9;
            layout.Add(xAxis, 2, 2, 0, 2);
            xAxis.DockStyle = Solrilor.Graph.Layout.DockStyle.Fill;
            xAxis.Label = ResUIPlot.TimeS;
            xAxis.AutoScrollOff += (a, b) => AutoScrollOff();

            // trigger strip
            _TriggerStrip = new TriggerStrip(commandStack, this);
            _TriggerStrip.XScaling = xScaling;
            _TriggerStrip.XAxis = xAxis;
            this.layout.Add(_TriggerStrip, 0 , 0, 0, 2);

            _TriggerStrip.RightClicked +=
                (object sender, EventArgs e) =>
                {
                    RaiseTriggerStripRightClicked(e);
                };
        }

        #endregion // implement virtual functions from base

        #region drawing

        /// <summary>
        /// Builds the auto-scroll button, the number interpreters, the time window indicator and
        /// the play, origin and video markers. The interpreter and the cursors are attached here to
        /// xAxis and _TriggerStrip.
        /// </summary>
        public override void SetupDrawing(CommandStack commandStack, string XAxisSIUnit)
        {
            base.SetupDrawing(commandStack, XAxisSIUnit);

            btAutoScroll = new Button();
            // The button is disabled when the system runs on the sample clock time base. A
            // TransPCException while checking enables it; any other exception disables it.
            try
            {
                if (TpcSystemHolder.TheTpcSystem != null && TpcSystemHolder.TheTpcSystem.GetCurrentTimeBaseMode() == Solrilor.TpcAccess.Enumerations.TimeBaseMode.SampleClock)
                {
                    btAutoScroll.Enabled = false;
                }
                else
                {
                    btAutoScroll.Enabled = true;
                }
            }
            catch (TransPCException)
            {
                btAutoScroll.Enabled = true;
            }
            catch (Exception)
            {
                btAutoScroll.Enabled = false;
            }
            btAutoScroll.Image = ResUIPlot.AutoScroll1;
            btAutoScroll.Alignment = ContentAlignment.BottomRight;
            // A plain click toggles DownState, which is the auto-scroll on/off flag.
            btAutoScroll.ButtonClicked +=
                delegate(object a, EventArgs b)
                {
                    btAutoScroll.DownState = !btAutoScroll.DownState;
                };

            // The pick button opens a menu of the three scroll modes with the current mode
            // checked. Normal is checked when the mode is none of them.
            btAutoScroll.PickButtonClicked +=
                delegate(object a, EventArgs b)
                {
                    ContextMenuStrip menu = new ContextMenuStrip();
                    ToolStripMenuItem itemNorm = new ToolStripMenuItem(ResUIPlot.NormalAutoscroll, null, new EventHandler(NormalScrollMode));
                    menu.Items.Add(itemNorm);
                    ToolStripMenuItem itemOffset = new ToolStripMenuItem(ResUIPlot.OffsetAutoscroll, null, new EventHandler(OffsetScrollMode));
                    menu.Items.Add(itemOffset);
                    ToolStripMenuItem itemShrink = new ToolStripMenuItem(ResUIPlot.ShrinkingAutoscroll, null, new EventHandler(ShrinkingScrollMode));
                    menu.Items.Add(itemShrink);

                    // The button corner is converted between device space and millimeter page
                    // space on a temporary Graphics, then mapped to screen coordinates. The menu
                    // opens three item heights plus one pixel each above it, so items 22 pixels
                    // high give 69.
                    using (Graphics g = WfmDisplay.CreateGraphics())
                    {
                        g.PageUnit = System.Drawing.GraphicsUnit.Millimeter;

                        System.Drawing.PointF[] points = new System.Drawing.PointF[]{
                                new PointF( btAutoScroll.BorderBounds.X, btAutoScroll.BorderBounds.Y) };

                        GraphicsHelper.TransformPoints(g, System.Drawing.Drawing2D.CoordinateSpace.Device,
                            System.Drawing.Drawing2D.CoordinateSpace.Page, points);

                        Point edPos = WfmDisplay.PointToScreen(
                                new Point((int)Math.Ceiling(points[0].X), (int)Math.Ceiling(points[0].Y)));

                        int diff = (itemNorm.Height + 1) * 3;

                        switch (xAxis.ScrollMode)
                        {
                            case TransAsAxis.AutoScrollMode.Normal:
                                itemNorm.Checked = true;
                                break;
                            case TransAsAxis.AutoScrollMode.Offset:
                                itemOffset.Checked = true;
                                break;
                            case TransAsAxis.AutoScrollMode.Shrinking:
                                itemShrink.Checked = true;
                                break;
                            default:
                                itemNorm.Checked = true;
                                break;
                        }
                        menu.Show(new Point(edPos.X, edPos.Y - diff));
                    }
                };
            btAutoScroll.MarginBottom = .5f;
            btAutoScroll.MarginRight = 1f;
            btAutoScroll.PickButton = true;
            btAutoScroll.ToolTipText = ResUIPlot.AutoScroll;
            layout.Add(btAutoScroll, 2, 2, 1, 1);

            // Sample and time modes get separate interpreters, and only the time one gets the
            // TimeBoundaries unit. Relative time is the starting interpretation. The absolute
            // interpreter starts at the measurement T0.
            _RelTimeModelSmp = new TimeSpanInterpreter();
            _RelTimeModelTime = new TimeSpanInterpreter();
            _AbsTimeModel = new AbsoluteTimeInterpreter(WaveformDisplay.GetMeasurementT0());
            _RelTimeModelTime.PhysUnit = PhysicalUnit.TimeBoundaries;
            _RelTimeModel = _RelTimeModelTime;

            xAxis.NumberInterpreter = _RelTimeModel;

            // Trigger strip items first then normal items because cursors will always
            // be displayed on top of the trigger strip. Otherwise the cursors will be
            // hidden behind the trigger strip.
            _TriggerStrip.Cursors.Add(crsA);
            _TriggerStrip.Cursors.Add(crsB);
            for (int i = 0; i < crsC.Length; i++)
            {
                _TriggerStrip.Cursors.Add(crsC[i]);
            }

            // time window indicator (TWI)
            _TimeWindowPosition1 = new ValueHolder<double>(0);
            _TimeWindowPosition2 = new ValueHolder<double>(.001);
            _TimeWindowIndicator = new TimeWindowIndicator(_TimeWindowPosition1, _TimeWindowPosition2,
                xScaling, Color.White, commandStack, this);
            _TimeWindowIndicator.EnableMouseDragging = true;
            layout.Add(_TimeWindowIndicator, 1, 1, 1, 1);
            _TimeWindowIndicator.Visible = false;
            _TimeWindowPosition1.ChangedEvent += (a, b) => RaiseTwiChanged();
            _TimeWindowPosition2.ChangedEvent += (a, b) => RaiseTwiChanged();
            _TimeWindowIndicator.IndicatorReleased +=
                delegate(object source, EventArgs e)
                {
                    RaiseTwiChanged();
                };

            // play marker
            _PlayMarkerPosition = new ValueHolder<double>(0);
            this.PlayMarker = new PlayMarker(_PlayMarkerPosition, xScaling,
                Color.AliceBlue, "VP", commandStack, this);
            _TriggerStrip.PlayMarker = this.PlayMarker;
            layout.Add(this.PlayMarker, 1, 1, 1, 1);
            this.PlayMarker.Visible = false;

            // origin marker
            _OriginMarkerPosition = new ValueHolder<double>(0);
            this.OriginMarker = new OriginMarker(_OriginMarkerPosition, xScaling,
                Color.Aquamarine, "VO", commandStack, this);
            _TriggerStrip.OriginMarker = this.OriginMarker;
            layout.Add(this.OriginMarker, 1, 1, 1, 1);
            this.OriginMarker.Visible = false;

            // video movie marker
            _MovieMarkerPos1 = new ValueHolder<double>(0);
            _MovieMarkerPos2 = new ValueHolder<double>(.001);
            _VideoMarker = new VideoWindowIndicator(_MovieMarkerPos1, _MovieMarkerPos2,
                xScaling, Color.White, commandStack, this);
            layout.Add(_VideoMarker, 1, 1, 1, 1);
            _VideoMarker.Visible = false;
        }
        
        /// <summary>
        /// Backs a menu item from the pick button. It and the two handlers below only set the axis
        /// scroll mode and leave the button state untouched.
        /// </summary>
        private void NormalScrollMode(object source, EventArgs e)
        {
            xAxis.ScrollMode = TransAsAxis.AutoScrollMode.Normal;
        }

        private void OffsetScrollMode(object source, EventArgs e)
        {
            xAxis.ScrollMode = TransAsAxis.AutoScrollMode.Offset;
        }

        private void ShrinkingScrollMode(object source, EventArgs e)
        {
            xAxis.ScrollMode = TransAsAxis.AutoScrollMode.Shrinking;
        }

        public void InitializeTimeWindowIndicator()
        {
        }

        /// <summary>
        /// Creates each band with the shared x axis and trigger strip and subscribes to its trigger
        /// double-click; Dispose removes that subscription. Only Marker mode sets MarkerMode here.
        /// Beginner mode whitens the y axes and swaps the full-scale button image.
        /// </summary>
        protected override HorizontalBand CreateHorizontalBand()
        {
            HorizontalBand band = new HorizontalBand(
                xAxis, _TriggerStrip, this.CommandStack, this);
            band.ShowTriggerLines = ShowTriggerLines;
            band.ShowHorizontalCursors = ShowHorizontalCursors;
            band.TriggerGrid.TriggerDoubleClicked += TriggerGrid_TriggerDoubleClicked;

            if (wfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.Marker)
            {
                foreach (TransAsAxis y in band.YAxes)
                    y.MarkerMode = true;
            }
            if (WfmDisplay.EnableBeginnerMode)
            {
                foreach (TransAsAxis y in band.YAxes)
                {
                    y.SetAllColors(Color.White);
                }
                foreach (Button button in band.BtFullScaleY)
                {
                    button.Image = ResUIPlot.FullScaleY1Scope;
                }
            }

            // Set axesproperties in new band like existing bands
            List<HorizontalBand> horizB = GetHorizontalBands();
            if (horizB.Count > 0)
            {
                foreach (TransAsAxis axis in band.YAxes)
                {
                    axis.ChannelNamesColor = horizB[0].YAxes[0].ChannelNamesColor;
                    axis.EnableChannelNames = horizB[0].YAxes[0].EnableChannelNames;
                }
            }

            return band;
        }

        /// <summary>
        /// Double-clicking a trigger zooms to that trigger's block.
        /// </summary>
        private void TriggerGrid_TriggerDoubleClicked(object sender, TriggerDescriptionEventArgs e)
        {
            JumpToBlockRange(e.Trigger.timeMetaData);
        }

        // Disables moving of the time window (TWI)
        public bool LockTimeWindow
        {
            get
            {
                return _TimeWindowIndicator.IsLockedOnScreen;
            }
            set
            {
                _TimeWindowIndicator.IsLockedOnScreen = value;
            }
        }

        /// <summary>
        /// In Offset mode with an enabled button, requests to stop auto-scroll are ignored.
        /// Otherwise the button is released.
        /// </summary>
        public void AutoScrollOff()
        {
            if (btAutoScroll.Enabled && xAxis.ScrollMode == TransAsAxis.AutoScrollMode.Offset)
                return;
            btAutoScroll.DownState = false;
        }

        public void AutoScrollOn()
        {
            btAutoScroll.DownState = true;
        }

        /// <summary>
        /// Turns auto-scroll on only if some curve asks for it and the axis is not in a
        /// trigger-overlay mode. It never turns auto-scroll off.
        /// </summary>
        public void AutoScrollOnIf()
        {
            List<TpcWaveformBase> drs = GetWaveforms();
            bool ctcCurveExisting = false;
            foreach(TpcWaveformBase curve in drs)
            {
                ctcCurveExisting |= curve.ActivateAutoscroll;
            }
            if (XAxisMode != TransAsXAxisMode.TimeZeroAtTrigger && XAxisMode != TransAsXAxisMode.SamplesZeroAtTriggerOverlay && ctcCurveExisting)
            {
                btAutoScroll.DownState = true;
            }
        }
        
        public bool EnableAutoScroll
        {
            get
            {
                return _enableAutoScroll;
            }
            // Going from enabled to disabled while the button is down runs AutoScroll once more
            // before the flag drops. After that, CheckAutoScroll does nothing.
            set
            {
                // Disable autoscroll (if on).
                if (_enableAutoScroll && !value && btAutoScroll.DownState)
                    AutoScroll();

                _enableAutoScroll = value;
            }
        }

        /// <summary>
        /// Scrolls only when the button is down and auto-scroll is enabled.
        /// </summary>
        public void CheckAutoScroll()
        {
            if (btAutoScroll.DownState && EnableAutoScroll)
                AutoScroll();
        }

        /// <summary>
        /// Full-scales x to the given range, then widens it by the screen-range factor width /
        /// (width - 2); a 102 unit wide screen range gives 1.02. Infinite or NaN limits leave the
        /// axis unchanged. Both scale steps are command-stack commands bracketed by BreakMerging.
        /// </summary>
        protected override void SetFullScaleX(double min, double max)
        {
            if (Double.IsInfinity(min) || Double.IsInfinity(max) || Double.IsNaN(min) || Double.IsNaN(max))
                return;

            CommandStack.BreakMerging();

            ScaleCommand cmd = new ScaleCommand(xAxis.AxisScaling, min, max);
            CommandStack.ExecuteCommand(cmd);

            Interval<double> sr = xAxis.AxisScaling.ScreenRange;
            double x = Math.Abs((sr.Last - sr.First) / (sr.Last - sr.First - 2));
            Interval<double> iv = xAxis.AxisScaling.Mapping.Stretch(x);

            cmd = new ScaleCommand(xAxis.AxisScaling, iv.First, iv.Last);
            CommandStack.ExecuteCommand(cmd);

            CommandStack.BreakMerging();
        }

        /// <summary>
        /// Runs a single scale command, bracketed by BreakMerging.
        /// </summary>
        public override void scaleX(double min, double max)
        {
            ScaleCommand cmd = new ScaleCommand(xAxis.AxisScaling, min, max);
            CommandStack.BreakMerging();
            CommandStack.ExecuteCommand(cmd);
            CommandStack.BreakMerging();
        }
        #region Scrollmode

        /// <summary>
        /// Chooses the scroll routine from the axis scroll mode. Any exception from scrolling is
        /// dropped, so it does not reach the caller.
        /// </summary>
        public void AutoScroll()
        {
            try
            {
                switch (xAxis.ScrollMode)
                {
                    case TransAsAxis.AutoScrollMode.Normal:
                        NormalScroll();
                        break;
                    case TransAsAxis.AutoScrollMode.Offset:
                        OffsetScroll();
                        break;
                    case TransAsAxis.AutoScrollMode.Shrinking:
                        ShrinkingScroll();
                        break;
                }
            }
            catch (Exception)
            {
                // Exceptions during auto scrolling are ignored.
            }
        }

        /// <summary>
        /// Keeps the current width and pins the right edge at the largest x of all visible drawing
        /// elements; width 10 with a maximum of 57 gives 47 to 57. The domain moves only when the
        /// collected range is non-empty.
        /// </summary>
        public void NormalScroll()
        {
            // Upper right corner moves to the right.
            double minValue = Double.PositiveInfinity;
            double maxValue = Double.NegativeInfinity;

            // Calculate min and max values of all curves.
            List<CartesianDrawingElement> drs = GetCartesianDrawingElements();
            foreach (CartesianDrawingElement dr in drs)
            {
                if (dr != null && dr.Visible)
                {
                    double min;
                    double max;
                    dr.GetXRange(out min, out max);
                    if (min < minValue)
                    {
                        minValue = min;
                    }
                    if (max > maxValue)
                    {
                        maxValue = max;
                    }
                }
            }

            if (maxValue > minValue)
            {
                Interval<double> iv = xAxis.AxisScaling.Domain;
                double width = iv.Last - iv.First;
                xAxis.SetDomain(maxValue - width, maxValue);
            }
        }

        /// <summary>
        /// Puts the right edge at the last time point plus RightAutoScrollOffset, and the left edge
        /// IntervalAutoScrollOffset before it: last point 30, offset 2 and interval 20 give 12 to
        /// 32. Nothing moves when the interval is not positive, in trigger-overlay modes, or when
        /// there is no last time point.
        /// </summary>
        public void OffsetScroll()
        {
            try
            {
                double lastTimePoint = Double.NaN;

                lastTimePoint = GetLastTimePoint();

                if (!Double.IsNaN(lastTimePoint))
                {
                    Interval<double> iv = xAxis.AxisScaling.Domain;
                    if (xAxis.IntervalAutoScrollOffset > 0 && xAxis.AxisMode != TransAsXAxisMode.TimeZeroAtTrigger && xAxis.AxisMode != TransAsXAxisMode.SamplesZeroAtTriggerOverlay)
                    {
                        double newMax = lastTimePoint + xAxis.RightAutoScrollOffset;
                        SetAutoScrollDomain(newMax - xAxis.IntervalAutoScrollOffset, newMax);
                    }
                }
            }
            catch(Exception)
            {
                // Ignore this exceptions. See function AutoScroll().
            }
        }

        /// <summary>
        /// Walks all waveforms and returns NaN when there are none. The flag is set by the first
        /// visible YT waveform whose input board uses one of the three listed time base modes, and
        /// it stays set for the rest of the loop. From then on each curve contributes its x-range
        /// end, and the smaller value is kept. Before that, each curve contributes its last trigger
        /// timestamp, and the larger value is kept. An exception ends the walk and returns what was
        /// found so far.
        /// </summary>
        public double GetLastTimePoint()
        {
            // Left lower corner is fixed.Right border moves to the right.
            // Compare the end of each waveform.
            double ctcTimeStamp;
            double domainMin;
            double domainMax;
            double lastTimePoint = Double.NaN;

            try
            {
                bool containsTpcYTWaveformWithFixedUpdateRate = false;
                foreach (TpcWaveformBase curve in GetWaveforms())
                {
                    CartesianDrawingElement dr = curve;
                    if (dr != null && dr.Visible)
                    {
                        if (dr is TpcYTWaveformBase)
                        {
                            TpcYTWaveformBase yt = (TpcYTWaveformBase)dr;
                            try
                            {
                                TpcInputDataSource dataSrc = yt.DataSource as TpcInputDataSource;
                                if (dataSrc != null && dataSrc.Input != null)
                                {
                                    switch (dataSrc.Input.Board.TimeBaseSettings.TimeBaseMode)
                                    {
                                        case Solrilor.TpcAccess.Enumerations.TimeBaseMode.RecMode1:
                                        case Solrilor.TpcAccess.Enumerations.TimeBaseMode.CtcInternalRecMode3:
                                        case Solrilor.TpcAccess.Enumerations.TimeBaseMode.SampleClockFixedUpdateRateRecMode20:
                                            containsTpcYTWaveformWithFixedUpdateRate = true;
                                            break;
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                // Ignore this exceptions. See function AutoScroll().
                            }
                        }
                    }

                    if (containsTpcYTWaveformWithFixedUpdateRate)
                    {
                        dr.GetXRange(out domainMin, out domainMax);
                        if (Double.IsNaN(lastTimePoint) || lastTimePoint > domainMax)
                        {
                            lastTimePoint = domainMax;
                        }
                    }
                    else
                    {
                        dr.GetLastTrigger(out ctcTimeStamp);
                        if (Double.IsNaN(lastTimePoint) || lastTimePoint < ctcTimeStamp)
                        {
                            lastTimePoint = ctcTimeStamp;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Ignore this exceptions. See function AutoScroll().
            }

            return lastTimePoint;
        }

        /// <summary>
        /// Fits the domain to the combined x range of all visible drawing elements, so everything
        /// stays on screen as data grows.
        /// </summary>
        public void ShrinkingScroll()
        {
            // Displays always all curves.Left lower corner is fixed.
            // Compare the end of each waveform.
            double minValue = Double.PositiveInfinity;
            double maxValue = Double.NegativeInfinity;

            // Calculate min and max values of all curves.
            List<CartesianDrawingElement> drs = GetCartesianDrawingElements();
            foreach (CartesianDrawingElement dr in drs)
            {
                if (dr != null && dr.Visible)
                {
                    double min;
                    double max;
                    dr.GetXRange(out min, out max);
                    if (min < minValue)
                    {
                        minValue = min;
                    }
                    if (max > maxValue)
                    {
                        maxValue = max;
                    }
                }
            }

            if (maxValue > minValue)
            {
                xAxis.SetDomain(minValue, maxValue);
            }
        }

        /// <summary>
        /// StopCalculating is raised around SetDomain and lowered afterwards.
        /// </summary>
        private void SetAutoScrollDomain(double min, double max)
        {
            xAxis.StopCalculating = true;
            xAxis.SetDomain(min, max);
            xAxis.StopCalculating = false;
        }
        #endregion
        #endregion // drawing

        #region hit testing

        /// <summary>
        /// Converts the point from millimeter page space to device space with the given Graphics,
        /// restoring its page unit afterwards. The result is tested against the layout cells the
        /// trigger strip was added to.
        /// </summary>
        public override bool IsMouseInTriggerStrip(Point p, Graphics g)
        {
            PointF[] pDev = { p };

            GraphicsUnit tmp = g.PageUnit;
            g.PageUnit = GraphicsUnit.Millimeter;
            GraphicsHelper.TransformPoints(g, 
                System.Drawing.Drawing2D.CoordinateSpace.Page,
                System.Drawing.Drawing2D.CoordinateSpace.Device, pDev);
            g.PageUnit = tmp;

            return this.layout.GetCellSpanBounds(0, 0, 0, 2).Contains(pDev[0]);
        }

        #endregion // hit testing

        public TriggerStrip TriggerStrip
        {
            get { return _TriggerStrip; }
        }

        public override TpcWaveformBase TriggerStripSelected
        {
            get { return _TriggerStrip.Selected; }
            set { _TriggerStrip.Selected = value; }
        }

        public override bool TriggerStripShowStatusLine
        {
            get { return _TriggerStrip.ShowStatusLine; }
            set { _TriggerStrip.ShowStatusLine = value; }
        }

        public TimeWindowIndicator TimeWindowIndicator
        {
            get { return _TimeWindowIndicator; }
        }

        public VideoWindowIndicator VideoMarker
        {
            get { return _VideoMarker; }
        }

        /// <summary>
        /// Raw edge values of the time window indicator in the current domain units.
        /// </summary>
        public double TwiPos1
        {
            get { return _TimeWindowPosition1.Value; }
        }
        public double TwiPos2
        {
            get { return _TimeWindowPosition2.Value; }
        }

        /// <summary>
        /// Sets both edges. Each holder's ChangedEvent is wired to TwiChanged in SetupDrawing.
        /// </summary>
        public void SetTwi(double a, double b)
        {
            _TimeWindowPosition1.Value = a;
            _TimeWindowPosition2.Value = b;
        }

        // Property to show/hide trigger lines in all Horizontalbands
        public bool ShowTriggerLines
        {
            // The first band stands for all bands, and with no bands true is reported. The setter
            // applies the value to every existing band.
            get
            {
                if (horizontalBand.Count == 0)
                {
                    return true;
                }
                return horizontalBand[0].ShowTriggerLines;
            }
            set
            {
                // Change all horizontalbands to current situation
                for (int i = 0; i < horizontalBand.Count; ++i)
                {
                    horizontalBand[i].ShowTriggerLines = value;
                }
                RaisePropertyChangedEvent("ShowTriggerLines");
            }
        }

        // Property to show/hide the description line of the Marker 
        public bool ShowMarkerDescription
        {
            get { return _ShowMarkerDescription; }
            // Changing the value requests a redraw; the flag itself is only stored here.
            set { _ShowMarkerDescription = value; NeedsRedraw(); }
        }

        // Property to show/hide blockLines in all Horizontalbands
        public bool ShowBlockDescription
        {
            get
            {
                // Same rule as ShowTriggerLines: the first band stands for all bands, and with no
                // bands true is reported.
                if (horizontalBand.Count == 0)
                {
                    return true;
                }
                return horizontalBand[0].ShowBlockDescription;
            }
            set
            {
                // Change all horizontalbands to current situation
                for (int i = 0; i < horizontalBand.Count; ++i)
                {
                    horizontalBand[i].ShowBlockDescription = value;
                }
                RaisePropertyChangedEvent("ShowBlockDescription");
            }
        }

        // Property to show/hide recording log entries in all Horizontalbands
        public bool ShowRecLogEntries
        {
            get
            {
                if (horizontalBand.Count == 0)
                {
                    return true;
                }
                return horizontalBand[0].ShowRecLogEntries;
            }
            // Applies to every existing band. Unlike the two settings above, no property change is
            // raised.
            set
            {
                // Change all horizontalbands to current situation
                for (int i = 0; i < horizontalBand.Count; ++i)
                {
                    horizontalBand[i].ShowRecLogEntries = value;
                }
            }
        }

        public event EventHandler TwiChanged;

        private void RaiseTwiChanged()
        {
            if (TwiChanged != null)
            {
                TwiChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Any added waveform clears the finder's cached block info, so blocks are looked up again
        /// with the new set.
        /// </summary>
        protected override void ElementAdded(DrawingElement drawingElement)
        {
            base.ElementAdded(drawingElement);
            if (drawingElement is TpcWaveformBase)
            {
                _finder.ClearCurrentInfo();
            }
        }

        /// <summary>
        /// Removing a waveform also clears the finder cache and drops the waveform from the trigger
        /// strip. In Normal mode, when its band is left without waveforms, that band's y axes leave
        /// MarkerPlusMode, undoing what AddCurves set.
        /// </summary>
        protected override void ElementRemoved(DrawingElement drawingElement)
        {
            base.ElementRemoved(drawingElement);
            if (drawingElement is TpcWaveformBase)
            {
                TpcWaveformBase wf = (TpcWaveformBase)drawingElement;
                _finder.ClearCurrentInfo();
                _TriggerStrip.RemoveWaveforms(wf);

                if ( WfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.Normal &&
                    CollectionHelper.WithinRange(horizontalBand, wf.YBand))
                {
                    HorizontalBand band = horizontalBand[wf.YBand];
                    if (band.GetWaveforms().Count == 0)
                    {
                        foreach (TransAsAxis axis in band.YAxes)
                            axis.MarkerPlusMode = false;
                    }
                }
            }
        }

        /// <summary>
        /// Get or set the value holder which holds the domain of the TransAs Plot.
        /// </summary>
        public override ValueHolder<Interval<double>> XAxisDomainValueHolder
        {
            get
            {
                return base.XAxisDomainValueHolder;
            }
            // Also pushes the holder into the axis scaling, so the plot and the axis read and
            // write the same domain object.
            set
            {
                base.XAxisDomainValueHolder = value;
                xAxis.AxisScaling.DomainValueHolder = value;
            }
        }
    }
}
