/*
 * Provides a plot axis that converts between sample indices, relative or absolute times, domain
 * values and screen positions, switches between linear and logarithmic scaling, and keeps one
 * saved domain per axis mode. TransAsAxis builds its saved states and subscribes to domain changes
 * when it is constructed, then recomputes auto-scroll offsets while overlay mode is active. Every
 * time conversion goes through GetXAxisScaling, which gives the rule domain = sampleIndex * dt +
 * t0 for the current x-axis mode. CalculateGraduation picks one of three tick layouts: a
 * marker-name ruler, the base linear graduation with a time or sample label, or a decade-based log
 * scale. AxisState is the serializable record, keyed by name, that SaveState, LoadState and
 * SetStates read and write.
 */
namespace Solrilor.Plots
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using Solrilor.DataSources;
    using Solrilor.Graph;
    using Solrilor.Graph.Drawing;
    using Solrilor.Graph.Mappings;
    using Solrilor.Graph.Misc;
    using Solrilor.Graph.Scales;
    using Solrilor.Graph.Scales.NumberInterpretations;
    using Solrilor.MeasurementMetaData;
    using Solrilor.TransPC.Devices;
    using Solrilor.TransPC.Devices.Api2;
    using Solrilor.Utils;
    using Solrilor.Utils.Command;

    public class TransAsAxis : TransAsAxisBase 
    {
        #region private member

        /// <summary>
        /// Field initializers do not run the AxisMode setter, so its mapping limits are applied
        /// only once AxisMode is assigned.
        /// </summary>
        private TransAsXAxisMode _axisMode = TransAsXAxisMode.TimeZeroAtMeasurementStart;
        
        /// <summary>
        /// Raised from OnDragDrop before the base class handles the same arguments.
        /// </summary>
        public event EventHandler<DragDropEventArgs> DragDrop;
        private bool _markerMode = false;
        private bool _markerPlusMode = false;
        private bool _logarithmic = false;
        /// <summary>
        /// The second constructor replaces this default instance, and AmplitudeScalingText reads
        /// and writes its Text.
        /// </summary>
        private BoxLabel _amplitudeScalingLabel = new BoxLabel();
        /// <summary>
        /// Holds the StateKey of the active AxisState; InitializeStates gives every state the name
        /// of an AxisMode value as its key.
        /// </summary>
        private string _currentState;
        private List<string> _formulas = new List<string>();
        /// <summary>
        /// -1 selects no formula, so Formula returns null.
        /// </summary>
        private int _activeFormulaIdx = -1;
        private AutoScrollMode _mode;
        /// <summary>
        /// Both offsets are written only by CalculateOffset.
        /// </summary>
        private double _rightOffset;
        private double _intervalOffset;
        /// <summary>
        /// While true, domain changes do not recompute the auto-scroll offsets.
        /// </summary>
        private bool _stopCalculating;
        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// Returns null whenever the index is outside the list, for example the initial -1 or an
        /// index left over after Formulas is replaced by a shorter list.
        /// </summary>
        public string Formula
        {
            get
            {
                if (ActiveFormulaIdx >= 0 && ActiveFormulaIdx < _formulas.Count)
                {
                    return _formulas[ActiveFormulaIdx];
                }
                return null;
            }
        }

        public List<string> Formulas
        {
            get
            {
                return _formulas;
            }
            set
            {
                _formulas = value;
            }
        }

        /// <summary>
        /// The setter does no range check; it stores the index and sends the resulting Formula,
        /// which may be null, to every waveform that GetWaveforms returns.
        /// </summary>
        public int ActiveFormulaIdx
        {
            get
            {
                return _activeFormulaIdx;
            }
            set
            {
                _activeFormulaIdx = value;
                string s = this.Formula;
                List<TpcWaveformBase> _listWaveforms = this.GetWaveforms();
                if (_listWaveforms != null)
                {
                    foreach (TpcWaveformBase w in _listWaveforms)
                    {
                        w.SetSingleFormula(s);
                    }
                }
            }
        }
        protected void RaiseDragDropEvents(DragDropEventArgs args)
        {
            if (DragDrop != null)
            {
                DragDrop(this, args);
            }
        }

        /// <summary>
        /// Subscribers get the arguments before the base implementation runs.
        /// </summary>
        public override void OnDragDrop(DragDropEventArgs args)
        {
            RaiseDragDropEvents(args);
            base.OnDragDrop(args);
        }

        public TransAsAxis(ScaleSide side, CartesianAxisScaling axisScaling, CommandStack commandStack, DrawingElement ParentElement, TransASPlotBase plot)
            : base(side, axisScaling, commandStack, ParentElement, plot)
        {
            InitializeAxis();
        }

        /// <summary>
        /// Chains to the other constructor, so the axis is fully initialized before the default
        /// label is replaced by the supplied one.
        /// </summary>
        public TransAsAxis(ScaleSide side, CartesianAxisScaling axisScaling, BoxLabel label, CommandStack commandStack, DrawingElement ParentElement, TransASPlotBase plot)
            : this(side, axisScaling, commandStack, ParentElement, plot)
        {
            _amplitudeScalingLabel = label;
        }

        /// <summary>
        /// Setting ScrollMode runs CalculateOffset at once, and the ChangedEvent subscription keeps
        /// the offsets current after later domain changes.
        /// </summary>
        private void InitializeAxis()
        {
            ScrollMode = AutoScrollMode.Normal;
            axisScaling.DomainValueHolder.ChangedEvent += new EventHandler<Solrilor.Graph.DataDependency.HolderEventArgs<Interval<double>>>(DomainValueHolder_ChangedEvent);
            InitializeStates();
        }

        /// <summary>
        /// Creates one AxisState for each AxisMode enum value. Log gets a fixed domain of 0.001 to
        /// 10 because a log mapping needs positive bounds; every other mode copies the current
        /// domain. A second call would add duplicate keys, and Find would then return only the
        /// first match.
        /// </summary>
        protected virtual void InitializeStates()
        {
            CurrentState = Logarithmic ? Solrilor.Plots.AxisMode.Log.ToString() : Solrilor.Plots.AxisMode.Lin.ToString();
            List<AxisMode> modes = new List<AxisMode>((AxisMode[]) Enum.GetValues(typeof(AxisMode)));

            foreach (AxisMode mode in modes)
            {
                AxisState state = new AxisState(mode.ToString());
                state.AxisMode = mode;

                if (mode == Solrilor.Plots.AxisMode.Log)
                {
                    state.Domain = new Domain(new Interval<double>(0.001, 10));
                }
                else
                {
                    state.Domain = new Domain(new Interval<double>(AxisScaling.DomainValueHolder.Value.First, AxisScaling.DomainValueHolder.Value.Last));
                }

                YAxisState.Add(state);
            }
        }
        
        private List<AxisState> _YAxisState = new List<AxisState>();

        public List<AxisState> YAxisState
        {
            get { return _YAxisState; }
        }

        /// <summary>
        /// Offsets are recalculated only when calculation is not stopped and the plot's waveform
        /// display is in Overlay mode.
        /// </summary>
        private void DomainValueHolder_ChangedEvent(object sender, Solrilor.Graph.DataDependency.HolderEventArgs<Interval<double>> e)
        {
            if (!this.StopCalculating)
            {
                if (this.Plot.WfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.Overlay)
                {
                   CalculateOffset();
                }
            }
        }
     
        /// <summary>
        /// Unsubscribing ChangingEvent is harmless when MarkerPlusMode never added the handler,
        /// because removing a delegate that is not attached does nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            axisScaling.DomainValueHolder.ChangingEvent -= DomainValueHolder_ChangingEvent;
            axisScaling.DomainValueHolder.ChangedEvent -= DomainValueHolder_ChangedEvent;
            base.Dispose(disposing);
        }

        #endregion

        #region Public property

        public string CurrentState
        {
            get { return _currentState; }
            protected set { _currentState = value; }
        }

        /// <summary>
        /// Returns the first state whose key equals StateKey, or null when there is none.
        /// </summary>
        public virtual AxisState GetState(string StateKey)
        {
            AxisState state = YAxisState.Find(delegate(AxisState item) { return item.StateKey.Equals(StateKey); });
            if (state != null)
            {
                return state;
            }
            return null;
        }

        /// <summary>
        /// Copies only Domain and YScaleModi onto states that already exist with a matching key.
        /// Unknown keys are ignored, no states are added, and AxisMode and FftAxisMode are left as
        /// they were.
        /// </summary>
        public virtual void SetStates(List<AxisState> states)
        {
            foreach (AxisState state in states)
            {
                AxisState item = YAxisState.Find(delegate(AxisState i) { return i.StateKey.Equals(state.StateKey); });
                if (item != null)
                {
                  item.Domain = state.Domain;
                  item.YScaleModi = state.YScaleModi;
                }
            }
        }

        /// <summary>
        /// Stores the visible domain into the active state so that a later LoadState of the same
        /// key restores it.
        /// </summary>
        public virtual void SaveState()
        {
            AxisState state = GetState(CurrentState);
            if (state != null)
              state.Domain = new Domain(AxisScaling.DomainValueHolder.Value.First, AxisScaling.DomainValueHolder.Value.Last);
        }

        /// <summary>
        /// CurrentState is set even when the key is unknown. Any exception thrown while switching
        /// mode or setting the domain is discarded, so the mode can be changed while the saved
        /// domain was not applied.
        /// </summary>
        public virtual void LoadState(string StateKey)
        {
            this.CurrentState = StateKey;
            AxisState state = YAxisState.Find(delegate(AxisState item) { return item.StateKey.Equals(StateKey); });

            try
            {
                if (state != null)
                {
                   SetAxisMode(state.AxisMode);
                   AxisScaling.SetDomain(new Interval<double>(state.Domain.Min, state.Domain.Max));
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// AxisMode values other than Lin and Log leave the scaling unchanged.
        /// </summary>
        private void SetAxisMode(AxisMode mode)
        {
            switch (mode)
            {
                case Solrilor.Plots.AxisMode.Lin:
                    this.SetYAxisLogMode(false);
                    break;
                case Solrilor.Plots.AxisMode.Log:
                    this.SetYAxisLogMode(true);
                    break;
            }
        }

        /// <summary>
        /// Performs the same steps as SetYAxisLogMode.
        /// </summary>
        private void LogMode(bool log)
        {
            var axis = this;
            if (axis == null) return;

            axis.Logarithmic = log;
            double min = axis.AxisScaling.DomainValueHolder.Value.First;
            double max = axis.AxisScaling.DomainValueHolder.Value.Last;
            // Widens max by 1/16777216 of the span; for a domain of 0 to 16, max becomes about
            // 16.00000095.
            ScaleY(min, max + (max - min) / (1 << 24));
        }

        /// <summary>
        /// BreakMerging before and after keeps this scale command from merging with neighbouring
        /// commands on the stack, so it stays a separate step.
        /// </summary>
        protected void ScaleY(double min, double max)
        {
            ScaleCommand command = new ScaleCommand(AxisScaling, min, max);
            if (command != null)
            {
                CommandStack.BreakMerging();

                CommandStack.ExecuteCommand(command);

                CommandStack.BreakMerging();
            }
        }

        #region ampilituding scaling

        public string AmplitudeScalingText
        {
            get { return _amplitudeScalingLabel.Text; }
            set { _amplitudeScalingLabel.Text = value; }
        }

        #endregion

        public TransAsXAxisMode AxisMode
        {
            get { return _axisMode; }
            set
            {
                _axisMode = value;
                // Sample overlay modes get bounds of ±1e16 with a smallest span of 1e-6; all time
                // modes get ±1e10 with a smallest span of 1e-15.
                if (_axisMode == TransAsXAxisMode.SamplesZeroAtFirstSampleOverlay ||
                    _axisMode == TransAsXAxisMode.SamplesZeroAtTriggerOverlay)
                {
                    this.axisScaling.Mapping.LimitBMin = -1.0e16;
                    this.axisScaling.Mapping.LimitBMax = 1.0e16;
                    this.axisScaling.Mapping.LimitBMinDiffAbs = 1.0e-6;
                }
                else
                {
                    this.axisScaling.Mapping.LimitBMin = -1.0e10;
                    this.axisScaling.Mapping.LimitBMax = 1.0e10;
                    this.axisScaling.Mapping.LimitBMinDiffAbs = 1.0e-15;
                }
            }
        }

        /// <summary>
        /// Assigning the current value does nothing. Leaving log mode installs a linear mapping and
        /// keeps the domain as it is; both directions raise ChangedEvent so that listeners react to
        /// the new mapping.
        /// </summary>
        public bool Logarithmic
        {
            get
            {
                return _logarithmic;
            }
            set
            {
                if (_logarithmic != value)
                {
                    _logarithmic = value;
                    if (_logarithmic)
                    {
                        // A log mapping needs a positive domain. An all-nonpositive domain becomes
                        // 0.001 to 1.0, and one that starts at or below zero keeps its top and
                        // starts six decades lower, so -5 to 100 becomes 0.0001 to 100.
                        if (this.AxisScaling.Domain.Last <= 0)
                        {
                            this.AxisScaling.DomainValueHolder.Value = new Interval<double>(0.001, 1.0);
                        }
                        else if (this.AxisScaling.Domain.First <= 0)
                        {
                            this.AxisScaling.DomainValueHolder.Value = new Interval<double>(this.AxisScaling.Domain.Last / 1.0E06, this.AxisScaling.Domain.Last);
                        }
                        this.AxisScaling.Mapping = new LogarithmicMapping(0.0, 1.0, 0.001, 1.0);
                        this.AxisScaling.DomainValueHolder.RaiseChangedEvent(Solrilor.Graph.DataDependency.HolderEventArgs<Solrilor.Graph.Misc.Interval<double>>.Empty);
                    }
                    else
                    {
                        this.AxisScaling.Mapping = new LinearMapping(0.0, 1.0, 0.0, 1.0);
                        this.AxisScaling.DomainValueHolder.RaiseChangedEvent(Solrilor.Graph.DataDependency.HolderEventArgs<Solrilor.Graph.Misc.Interval<double>>.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Changes Logarithmic first, which can adjust the domain, then reissues that domain
        /// through ScaleY so the change passes through the command stack.
        /// </summary>
        protected void SetYAxisLogMode(bool log)
        {
            var axis = this;
            if (axis == null) return;

            axis.Logarithmic = log;
            double min = axis.AxisScaling.DomainValueHolder.Value.First;
            double max = axis.AxisScaling.DomainValueHolder.Value.Last;
            ScaleY(min, max + (max- min)/(1 << 24));
        }

        /// <summary>
        /// Only a flag read by OnPrepareDrawing and CalculateGraduation; unlike MarkerPlusMode,
        /// changing it triggers no redraw.
        /// </summary>
        public bool MarkerMode
        {
            get { return _markerMode; }
            set
            {
                if (_markerMode == value) return;

                _markerMode = value;
            }
        }

        public bool MarkerPlusMode
        {
            get { return _markerPlusMode; }
            set
            {
                if (_markerPlusMode == value) return;

                _markerPlusMode = value;

                // The equality guard above ensures the ChangingEvent handler is added at most once
                // and removed only after it was added.
                if (_markerPlusMode)
                    axisScaling.DomainValueHolder.ChangingEvent += DomainValueHolder_ChangingEvent;
                else
                    axisScaling.DomainValueHolder.ChangingEvent -= DomainValueHolder_ChangingEvent;

                // Discards the old ticks so the next drawing pass builds the marker ruler or the
                // normal scale.
                ResetGraduation();
                NeedsRedraw();
            }
        }

        private void DomainValueHolder_ChangingEvent(object sender, Solrilor.Graph.DataDependency.HolderEventArgs<Solrilor.Graph.Misc.Interval<double>> e)
        {
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Converts the time to a domain value, then moves the visible domain to the interval that
        /// Mapping.ShiftTo builds for that value.
        /// </summary>
        public void JumpTo(TimeMetaData metaData, DateTime dateTime)
        {
            double domainValue = AbsTimeToDomain(metaData, dateTime);
            Interval<double> domain = AxisScaling.Mapping.ShiftTo(domainValue);
            AxisScaling.SetDomain(domain);
        }

        /// <summary>
        /// Uses the metadata found by JustGetSomeMetaData, so the result is only as exact as that
        /// first recorded block.
        /// </summary>
        public void JumpTo(DateTime dateTime)
        {
            double domainValue = AbsTimeToDomain(dateTime);
            Interval<double> domain = AxisScaling.Mapping.ShiftTo(domainValue);
            AxisScaling.SetDomain(domain);
        }

        /// <summary>
        /// Gives the affine rule domain = sampleIndex * dt + t0. Null metadata yields the identity,
        /// t0 = 0 and dt = 1. Example: TimeZeroAtTrigger at 1000 Hz with trigger sample 200 gives
        /// dt = 0.001 and t0 = -0.2, so sample 200 maps to 0 and sample 0 to -0.2.
        /// </summary>
        public void GetXAxisScaling(TimeMetaData metaData, out double t0, out double dt)
        {
            if (metaData == null)
            {
                t0 = 0;
                dt = 1;
                return;
            }
            switch (AxisMode)
            {
                case TransAsXAxisMode.SamplesZeroAtFirstSampleOverlay:
                    dt = 1;
                    t0 = 0;
                    break;
                case TransAsXAxisMode.SamplesZeroAtTriggerOverlay:
                    dt = 1;
                    t0 = -metaData.TriggerSample;
                    break;
                case TransAsXAxisMode.TimeZeroAtFirstSample:
                    dt = 1 / metaData.SampleRateHertz;
                    t0 = 0;
                    break;
                case TransAsXAxisMode.TimeZeroAtTrigger:
                    dt = 1 / metaData.SampleRateHertz;
                    t0 = -metaData.TriggerSample * dt;
                    break;
                case TransAsXAxisMode.TimeZeroAtMeasurementStart:
                    dt = 1 / metaData.SampleRateHertz;
                    // Adds the trigger time, so domain values are seconds since the start of the
                    // measurement.
                    t0 = -metaData.TriggerSample * dt + metaData.TriggerTimeSeconds;
                    break;
                case TransAsXAxisMode.AbsoluteTime:
                    dt = 1 / metaData.SampleRateHertz;
                    // The difference between the block start and the interpreter's T0 is added in
                    // seconds, since ticks are 100 ns each, so 2 s after T0 adds 2.0. GetT0 throws
                    // unless the axis uses an AbsoluteTimeInterpreter.
                    TimeSpan dateTime = metaData.StartTime - GetT0();
                    t0 = -metaData.TriggerSample * dt + metaData.TriggerTimeSeconds + dateTime.Ticks * 1e-7;
                    break;
                default:
                    // Any unhandled mode value throws instead of returning an undefined scaling.
                    throw new InvalidOperationException();
            }
        }

        private DateTime GetT0()
        {
            AbsoluteTimeInterpreter interpreter = NumberInterpreter as AbsoluteTimeInterpreter;
            if (interpreter == null)
                throw new InvalidOperationException();
            else
                return interpreter.T0;
        }

        /// <summary>
        /// Non-throwing counterpart of GetT0, returning null when there is no absolute-time
        /// interpreter.
        /// </summary>
        public DateTime? TryGetT0()
        {
            AbsoluteTimeInterpreter interpreter = NumberInterpreter as AbsoluteTimeInterpreter;
            return interpreter == null ? null : interpreter.T0;
        }

        /// <summary>
        /// The time argument is used only when metaData is null; otherwise FractionTime, in seconds
        /// from the block start, decides the result.
        /// </summary>
        public double AbsTimeToDomain(TimeMetaData metaData, double FractionTime, DateTime time)
        {
            if (metaData == null)
                return AbsTimeToDomain(time);
            // Turns seconds into a sample index; at 1000 Hz with trigger sample 200 at 0.5 s,
            // FractionTime 0.7 gives index (0.7 - 0.5) * 1000 + 200 = 400.
            double indexToDraw = (FractionTime - metaData.TriggerTimeSeconds) * metaData.SampleRateHertz + metaData.TriggerSample;
            double t0;
            double dt;
            GetXAxisScaling(metaData, out t0, out dt);
            return indexToDraw * dt + t0;
        }

        public double AbsTimeToDomain(TimeMetaData metaData, DateTime time)
        {
            if (metaData == null)
                return AbsTimeToDomain(time);

            // Same index formula, with the seconds taken as time minus the block StartTime.
            double indexToDraw = ((time - metaData.StartTime).Ticks * 1e-7 - metaData.TriggerTimeSeconds) * metaData.SampleRateHertz + metaData.TriggerSample;
            double t0; double dt;
            GetXAxisScaling(metaData, out t0, out dt);
            return indexToDraw * dt + t0;
        }

        /// <summary>
        /// Inverse of AbsTimeToDomain. metaData must not be null, since its fields are read
        /// directly, and the seconds are cut to whole ticks by the long cast.
        /// </summary>
        public DateTime DomainToAbsTime(TimeMetaData metaData, double value)
        {
            double timeSeconds = DomainToRelativeFractionalTime(metaData, value);
            return metaData.StartTime + TimeSpan.FromTicks((long)(timeSeconds / 1e-7));
        }

        public double DomainToRelativeFractionalTime(TimeMetaData metaData, double value)
        {
            double t0;
            double dt;
            GetXAxisScaling(metaData, out t0, out dt);
            // Reverses domain = index * dt + t0, then reverses the index formula of
            // AbsTimeToDomain.
            double indexToDraw = (value - t0) / dt;
            return (indexToDraw - metaData.TriggerSample) / metaData.SampleRateHertz + metaData.TriggerTimeSeconds;
        }

        public double AbsTimeToScrn(TimeMetaData metaData, double FractionTime, DateTime time)
        {
            return axisScaling.ToScreen(AbsTimeToDomain(metaData, FractionTime, time));
        }

        public double AbsTimeToScrn(TimeMetaData metaData, DateTime time)
        {
            return axisScaling.ToScreen(AbsTimeToDomain(metaData, time));
        }

        /// <summary>
        /// Walks the cluster numbers in ascending order, then their boards and inputs, and copies
        /// the metadata of the first recorded block of the first input that has one.
        /// </summary>
        private TimeMetaData JustGetSomeMetaData()
        {
            TransPCSystem pc = TpcSystemHolder.TheTpcSystem;
            if (pc != null && pc.Status.HasMeasurement)
            {
                List<int> clusterNrs = new List<int>(pc.GetClusterNrsInUse());
                clusterNrs.Sort();
                foreach (int clusterNr in clusterNrs)
                {
                    foreach (var board in pc.GetBoardsWithClusterNr(clusterNr))
                    {
                        foreach (var input in board.Inputs)
                        {
                            if (input.RecordedBlocks.Count > 0)
                            {
                                var tMetaData = input.RecordedBlocks[0].TMetaData;
                                return new TimeMetaData(tMetaData.BlockLength, tMetaData.SampleRateHertz, tMetaData.TriggerSample, tMetaData.TriggerTimeSeconds, tMetaData.StartTime);
                            }
                        }
                    }
                }
            }
            // The fallback of one sample at 1 Hz with trigger sample 0 and start at the current
            // time makes the sample index equal the seconds elapsed since now.
            return new TimeMetaData(1, 1, 0, 0, DateTime.Now);
        }

        /// <summary>
        /// Provide a reasonable estimate on where time T would land on the TransAS domain.
        /// </summary>
        /// <param name="time">Supplied by the user</param>
        /// <returns>TransAS domain value which corresponds to time</returns>
        public double AbsTimeToDomain(DateTime time)
        {
            TimeMetaData metaData = JustGetSomeMetaData();
            return this.AbsTimeToDomain(metaData, time);
        }

        /// <summary>
        /// Applies the mode's t0 and dt to the sample, then maps the result to screen.
        /// </summary>
        public double SampleToScreen(TimeMetaData metaData, double sample)
        {
            double t0;
            double dt;
            GetXAxisScaling(metaData, out t0, out dt);
            return axisScaling.ToScreen(sample * dt + t0);
        }

        /// <summary>
        /// Inverse of SampleToScreen; dt comes from GetXAxisScaling, which gives 1 for sample
        /// modes.
        /// </summary>
        public double ScreenToSample(TimeMetaData metaData, double screen)
        {
            double t0;
            double dt;
            GetXAxisScaling(metaData, out t0, out dt);
            return (axisScaling.FromScreen(screen) - t0) / dt;
        }

        /// <summary>
        /// Reaches the sample index by way of screen coordinates.
        /// </summary>
        public double CurrentDomainToSample(double value, TimeMetaData metaData)
        {
            return ScreenToSample(metaData, CurrentDomainToScreen(value));
        }

        /// <summary>
        /// Throws unless the axis sits in a HorizontalBand, and lists names in the band's sorted
        /// waveform order.
        /// </summary>
        private IList<string> GetMarkerNames()
        {
            DrawingElementContainer c = this.Container;
            HorizontalBand band = c as HorizontalBand;
            if (band == null)
                throw new InvalidOperationException();

            List<TpcWaveformBase> waveforms = band.GetWaveformsSorted(this.axisScaling);
            List<string> ret = new List<string>();

            // Each element is cast to TpcYTWaveformBase by the foreach, so an element of another
            // type throws InvalidCastException.
            foreach (TpcYTWaveformBase wfm in waveforms)
            {
                TpcInputDataSource dataSource = wfm.DataSource as TpcInputDataSource;
                // Waveforms whose source is not a TpcInputDataSource are included; input sources
                // are included only while valid. Digital waveforms add one name, bus waveforms add
                // the literal Bus, and others add all of their MarkerNames.
                if (dataSource == null || dataSource.IsValid)
                {
                    if (wfm is TpcDigitalWaveform)
                    {
                        TpcDigitalWaveform dWfm = (TpcDigitalWaveform)wfm;
                        ret.Add(dWfm.MarkerName);                    
                    }
                    else if (wfm is TpcBusWaveform)
                    {
                        ret.Add("Bus");
                    }
                    else
                    {
                        ret.AddRange(wfm.MarkerNames);
                    }
                }
            }

            return ret;
        }

        protected override void OnPrepareDrawing(DrawingContext c, int pass, out bool ok)
        {
            try
            {
                // Clearing the graduation in marker modes forces the marker ruler to be rebuilt on
                // every pass.
                if (this.MarkerMode || this.MarkerPlusMode)
                {
                    this.graduation = null;
                }
                base.OnPrepareDrawing(c, pass, out ok);
            }
            catch (Exception)
            {
                // Any exception marks this pass as not ready instead of propagating.
                ok = false;
                return;
            }
        }

        protected override void CalculateGraduation(DrawingContext c)
        {
            if (this.MarkerMode || this.MarkerPlusMode)
            {
                this.graduation = new ScaleGraduation();

                // The marker ruler uses the DomainB range, sorted ascending, and is built only
                // when its lower end lies between -1000 and 0; otherwise the graduation stays
                // empty.
                IntervalBijection mapping = axisScaling.Mapping;
                double min = mapping.DomainB.First;
                double max = mapping.DomainB.Last;
                if (min > max)
                {
                    double tmp = min;
                    min = max;
                    max = tmp;
                }
                if (min < -1000 || min > 0)
                {
                    return;
                }

                // Each marker slot is 6.5 wide, followed by a 2.0 gap. For a minimum of -20, slots
                // start at 0, -8.5 and -17, with labels at -3.25, -11.75 and -20.25; slots beyond
                // the available names get ticks but no label.
                double delta = 6.5;
                double distance = 2.0;

                IList<string> names = GetMarkerNames();
                int nameIdx = 0;

                for (double x = 0; x > min; x -= distance + delta)
                {
                    // add small tick
                    graduation.Add(new GraduationLine(x, "", 1.0, 0));

                    graduation.Add(new GraduationLine(x - delta, "", 1.0, 0));

                    if (nameIdx < names.Count)
                    {
                        graduation.Add(new GraduationLine(x - delta / 2, names[nameIdx], 1.0, -1));
                        nameIdx++;
                    }
                }

                return;
            }

            // Linear scale. In the three relative-time modes, the plot's time unit is given the
            // visible span before the base graduation is computed.
            if (!_logarithmic)
            {
                if (Plot != null && Plot is TransASPlot)
                {
                    TransASPlot tp = (TransASPlot)Plot;
                    if (AxisMode == TransAsXAxisMode.TimeZeroAtFirstSample ||
                        AxisMode == TransAsXAxisMode.TimeZeroAtTrigger ||
                        AxisMode == TransAsXAxisMode.TimeZeroAtMeasurementStart)
                    {
                        tp.RelTimeModelTime.PhysUnit.SetScaleInterval(this.AxisScaling.Domain.Last - this.AxisScaling.Domain.First);
                    }
                }

                base.CalculateGraduation(c);

                // A non-empty result is inserted into the Time0 label format; an empty one falls
                // back to the plain Time label.
                string texts = RevisitGraduationTexts(graduation);
                // Only a horizontal axis receives the samples or time label.
                if (!IsVertical)
                {
                    switch (AxisMode)
                    {
                        case TransAsXAxisMode.SamplesZeroAtFirstSampleOverlay:
                        case TransAsXAxisMode.SamplesZeroAtTriggerOverlay:
                            this.Label = string.Format(ResUIPlot.Samples);
                            break;
                        case TransAsXAxisMode.TimeZeroAtFirstSample:
                        case TransAsXAxisMode.TimeZeroAtTrigger:
                        case TransAsXAxisMode.TimeZeroAtMeasurementStart:
                            if (!string.IsNullOrEmpty(texts))
                            {
                                this.Label = string.Format(ResUIPlot.Time0, texts);
                            }
                            else
                            {
                                this.Label = string.Format(ResUIPlot.Time);
                            }                            
                            break;
                        case TransAsXAxisMode.AbsoluteTime:
                            if (texts == "")
                                this.Label = string.Format(ResUIPlot.Time);
                            else
                                this.Label = string.Format(ResUIPlot.Time0, texts);
                            break;
                        default:
                            this.Label = string.Format(ResUIPlot.Time);
                            break;
                    }
                }
            }
            else
            {
                // The logarithmic graduation is built only for vertical axes; a horizontal log
                // axis throws after being given an empty graduation.
                this.graduation = new ScaleGraduation();
                if (this.IsVertical)
                {
                    CalcVLogGraduation(c);
                }
                else
                {
                    throw new InvalidOperationException();
                }
            }
        }

        private string RenderLogText(double number)
        {
            return this.RenderLogText(number, number);
        }

        private string RenderLogText(double number, double resolution)
        {
            // Overlay and Zoom modes use a fixed one-decimal format; other modes use the axis's
            // number interpreter at the given resolution.
            if (Plot.WfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.Overlay || Plot.WfmDisplay.Mode == WaveformDisplay.WfmSlaveMode.Zoom)
            {
                return StringUtils.NumberToString(number, NumberFormattingMode.FixedDecimalPoint, 1);
            }
            else
            {
                return this.numberInterpreter.NumberToString(number, resolution);
            }
        }

        private void CalcVLogGraduation(DrawingContext c)
        {
            using (Font font = this.CreateMarkFont())
            {
                // The height of a sample text sets the spacing; major labels need about twice that
                // height between them.
                SizeF size = c.graphics.MeasureText("0123", font);
                double vMaxDistance = size.Height * 2.0;

                IntervalBijection mapping = this.axisScaling.Mapping;
                double scrMin = mapping.DomainB.First;
                double scrMax = mapping.DomainB.Last;
                if (scrMin > scrMax)
                {
                    double tmp = scrMin;
                    scrMin = scrMax;
                    scrMax = tmp;
                }
                // Logarithms need positive bounds, so a range that touches zero or below gets no
                // ticks.
                if (scrMin <= 0 || scrMax <= 0)
                {
                    return;
                }

                // ld is the number of decades shown, and hPixelsPerLD is the number of pixels per
                // decade taken from the DomainA span.
                double ld = Math.Log10(scrMax / scrMin);
                double hPixelsPerLD = Math.Abs(mapping.DomainA.Last - mapping.DomainA.First) / ld;

                // Below a factor of 5 between the ends, for example 1 to 4, decades are too few,
                // so the base graduation is used.
                if (scrMax / scrMin < 5)
                {
                    base.CalculateGraduation(c);
                    return;
                }
                else if (hPixelsPerLD < vMaxDistance * 3.0)
                {
                    // Crowded case, fewer than 6 text heights per decade: labels go every del
                    // decades. At 10 px per decade with 30 px needed, del is 3, so labels go at
                    // every third decade with minor ticks at ×10 and ×100.
                    int del;
                    del = (int)Math.Round(vMaxDistance / hPixelsPerLD);
                    if (del < 1)
                    {
                        del = 1;
                    }

                    // Starts at a decade at or below the minimum aligned to a multiple of del; for
                    // a minimum of 0.05 and del 3, floor(-2 / 3) * 3 = -3, giving 0.001, then 1,
                    // then 1000.
                    double val = Math.Floor(Math.Log10(scrMin));
                    val = Math.Floor(val / del) * del;
                    double i = Math.Pow(10, val);
                    double mul = Math.Pow(10, del);

                    while (i <= scrMax)
                    {
                        graduation.Add(new GraduationLine(i, this.RenderLogText(i), i, 0));
                        if (del == 1)
                        {
                            // With at least 13 px per decade, unlabeled ticks go at 1 to 9 times
                            // the decade value, limited to the visible range.
                            if (hPixelsPerLD >= 13.0)
                            {
                                for (int j = 1; j <= 9; j++)
                                {
                                    double val2 = i * j;
                                    if (scrMin <= val2 && val2 <= scrMax)
                                    {
                                        graduation.Add(new GraduationLine(val2, "", i, 1));
                                    }
                                }
                            }
                        }
                        else if (del <= 3)
                        {
                            double val2 = i * 10;
                            graduation.Add(new GraduationLine(val2, "", val2, 1));
                            if (del > 2)
                            {
                                val2 *= 10;
                                graduation.Add(new GraduationLine(val2, "", val2, 1));
                            }
                        } // else nothing
                        i = i * mul;
                    }
                }
                else
                {
                    // Roomy case: every decade gets a labeled tick, and 2 to 9 times the decade
                    // get ticks too.
                    double val = Math.Floor(Math.Log10(scrMin));
                    double i = Math.Pow(10, val);

                    if (i > val)
                    {
                        i /= 10;
                    }

                    while (i <= scrMax)
                    {
                        graduation.Add(new GraduationLine(i, this.RenderLogText(i), i, 0));
                        for (int del = 2; del <= 9; del++)
                        {
                            double val2 = i * del;
                            // A label is drawn only if the pixel gap to the previous multiple
                            // exceeds the text height. At 100 px per decade and a 15 px text
                            // height, 2 is labeled (30.1 px) and 3 is labeled (17.6 px), but 4
                            // (12.5 px) and 9 (5.1 px) are not.
                            if ((Math.Log10(del) - Math.Log10(del - 1)) * hPixelsPerLD > size.Height)
                            {
                                graduation.Add(new GraduationLine(val2, this.RenderLogText(val2, i), i, 1));
                            }
                            else
                            {
                                graduation.Add(new GraduationLine(val2, "", i, 1));
                            }
                        }
                        i *= 10;
                    }
                }
            }
        }

        public AutoScrollMode ScrollMode
        {
            get
            {
                return _mode;
            }

            set
            {
                // Every mode recomputes the offsets in the same way; this class only stores the
                // value.
                _mode = value;
                CalculateOffset();
                this.NeedsRedraw();
            }
        }

        public double RightAutoScrollOffset
        {
            get { return _rightOffset; }
        }

        public double IntervalAutoScrollOffset
        {
            get { return _intervalOffset; }
        }

        public bool StopCalculating
        {
            get
            {
                return _stopCalculating;
            }
            set
            {
                _stopCalculating = value;
            }
        }

        /// <summary>
        /// At a domain of 0 to 10 with the last time point at 8, the interval offset becomes 10 and
        /// the right offset 2. A NaN last point keeps the previous values, and a plot that is not a
        /// TransASPlot zeroes both.
        /// </summary>
        private void CalculateOffset()
        {
            if (this.Plot == null) 
                return;

            TransASPlot tasp = this.Plot as TransASPlot;
            if (tasp != null)
            {
                double last = tasp.GetLastTimePoint();
                if (!double.IsNaN(last))
                {
                    Interval<double> domain = this.AxisScaling.Domain;
                    this._intervalOffset = domain.Last - domain.First;
                    this._rightOffset = domain.Last - last;
                }
            }
            else
            {
                this._rightOffset = 0; this._intervalOffset = 0;
            }
        }

        #endregion

        public enum AutoScrollMode
        {
            Normal,
            Offset,
            Shrinking
        }
    } 


    /// <summary>
    /// A snapshot of one axis mode, looked up by StateKey; TransAsAxis restores its Domain and
    /// AxisMode in LoadState.
    /// </summary>
    [Serializable]
    public class AxisState
    {
        #region Constructors

        public AxisState()
        {
        }

        public AxisState(string stateKey)
        {
            this.StateKey = stateKey;
        }

        #endregion

        #region private data member

        private string _stateKey;
        private Domain _domain;
        private AxisMode _axisMode;
        /// <summary>
        /// SetStates copies this value, but TransAsAxis does not read it.
        /// </summary>
        private int _yScaleModi;
        /// <summary>
        /// TransAsAxis never reads or copies this value.
        /// </summary>
        private TransAsFFTAxisMode _fftAxisMode;
        #endregion

        #region property
        public string StateKey
        {
            get { return _stateKey; }
            set { this._stateKey = value; }
        }

        public Domain Domain
        {
            get
            {
                return this._domain;
            }
            set
            {
                this._domain = value;
            }
        }

        public AxisMode AxisMode
        {
            get
            {
                return this._axisMode;
            }
            set
            {
                this._axisMode = value;
            }
        }

        public int YScaleModi
        {
            get
            {
                return this._yScaleModi;
            }
            set
            {
                this._yScaleModi = value;
            }
        }
        public TransAsFFTAxisMode FftAxisMode
        {
            get
            {
                return this._fftAxisMode;
            }
            set
            {
                this._fftAxisMode = value;
            }
        }
        #endregion
    }
}
