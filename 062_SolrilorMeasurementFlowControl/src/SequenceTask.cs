/*
 * Runs a tree of measurement sequences as one task on a background worker and reports progress
 * through events. StartCalculation resets the run flags, rebuilds the Parser from the owning
 * SequenceManager and starts the worker with a GlobalSequenceContext. _worker_DoWork then creates
 * a fresh TaskContext, calls BeforeTaskBegin across the whole tree and picks a path by Rule: an
 * EventTask for interval rules, an autosequence on the TPC system for remote runs, or
 * RunTaskSequences otherwise. When the worker completes, AfterTaskFinished and Finished follow,
 * with an optional restart. A list-changed handler keeps nested sequence lists subscribed and
 * their SequenceManager set, and the XML methods build sequences by cloning registered templates.
 */
#region

using System;
using System.Collections;
using System.Linq;
using System.Threading;
using Solrilor.FormulaEditor;
using Solrilor.MeasurementFlowControl.AutoSequence;
using Solrilor.MeasurementFlowControl.Sequences;
using Solrilor.Utils;
using Solrilor.MeasurementFlowControl.UserInterface.Xml;
using System.Collections.Generic;
using System.ComponentModel;
using Solrilor.Utils.Collections;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;

#endregion

namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// Owns its worker, its sequence list and the current TaskContext, and releases all three in
    /// Dispose.
    /// </summary>
    public class SequenceTask : IDisposable
    {
        #region Fields

        private string _name = "";
        /// <summary>
        /// Written only through the Id setter, so an attached SequenceManager decides the stored
        /// value.
        /// </summary>
        private string _id;
        /// <summary>
        /// A new instance is created on each worker run. The TaskContext setter disposes the
        /// previous instance and moves the NextSequence and RefreshView subscriptions to the new
        /// one.
        /// </summary>
        private TaskContext _context;
        /// <summary>
        /// The top-level list is subscribed in the constructor. Nested Children and RootSequences
        /// lists are subscribed through RegisterEvents when their owner is added.
        /// </summary>
        private ListWithEvents<AbstractSequence> _sequences = new ListWithEvents<AbstractSequence>();
        /// <summary>
        /// May be null. The Id setter and StartCalculation check for it, but TraceMath and
        /// IsFirstTask dereference it directly, so those two require an attached manager.
        /// </summary>
        private SequenceManager _sequenceContext;
        private TaskRule _rule;
        /// <summary>
        /// Must stay a TaskWorker, because the Worker property casts it to that type. Dispose sets
        /// it to null.
        /// </summary>
        private IWorker _worker = new TaskWorker();
        private Parser _parser;
        /// <summary>
        /// Stored by StartCalculation so that RestartCalculation can start again with the same
        /// context.
        /// </summary>
        private GlobalSequenceContext _globalSequenceContext;
        /// <summary>
        /// True from StartCalculation until DoWork begins. It covers the gap before the worker
        /// reports busy, so IsCalculating stays true for the whole start-up.
        /// </summary>
        private bool _calculationStarting;
        /// <summary>
        /// Set by RaiseErrorHappenedEvent to its showError argument and cleared by
        /// StartCalculation. The completion handler reads it to decide whether to restart.
        /// </summary>
        private bool _hasError;
        private bool _atLeastCalculatedOnce;
        private bool _disposed;
        /// <summary>
        /// Cleared by StartRemoteMfc and set by the status handler when a device reports Stopped.
        /// The remote wait loop in DoWork ends on this flag or on cancellation.
        /// </summary>
        private bool _remtoteMfcStopped;
        private bool _restartTaskOnError;
        private bool _enabled = true;
        private IntervalType _intervalType = IntervalType.Time;
        /// <summary>
        /// For IntervalType.Time the value is read as seconds: with no EventTask,
        /// TimeIntervalElapsed returns FromSeconds(5), that is 5 s.
        /// </summary>
        private double _intervalValue = 5;

        /// <summary>
        /// The handler that is invoked before loading the element from the xml file.
        /// </summary>
        public Action BeforeLoadingLayout;
        /// <summary>
        /// The handler that is invoked after loading the element from the xml file.
        /// </summary>
        public Action AfterLoadingLayout;

#endregion

        #region Constructor

        /// <summary>
        /// _sequenceContext is still null at this point, so the random 10-character id is stored
        /// unchanged. The worker and list subscriptions made here are removed again in Dispose.
        /// </summary>
        public SequenceTask()
        {
            Id = StringHelper.RandomString(10);

            _worker.DoWork += _worker_DoWork;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
            _sequences.SuspendableListChanged += _sequences_ListChanged;
        }

        public SequenceTask(string name) : this()
        {
            Name = name;
        }

        #endregion

        #region Properties

        #region Public

        /// <summary>
        /// When a manager is attached, the stored id is whatever GetTaskID returns for this task
        /// and the requested value, which may differ from the value assigned.
        /// </summary>
        public string Id
        {
            get { return _id; }
            internal set
            {
                _id = value;
                if (_sequenceContext != null)
                {
                    _id = _sequenceContext.GetTaskID(this, _id);
                }
            }
        }

        /// <summary>
        /// Only a real change raises NameChanged. Assigning the current name again does nothing.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                // Make sure that the existing name is not equal to the name 
                // which is attempted to assign.

                // This needs to be done here, because when using the slider for the zoom control 
                // in a client application, the subscriber of the event acquired and unsubscribed 
                // the name change event thousands of times per second.
                // Hence the event would get fired and the task definition would get un-saved, making 
                // the user think that their changes compromised the measurement flow instance.

                if (StringHelper.CompareString(_name, value)) { return; }

                _name = value;
                RaiseNameChangedEvent();
            }
        }

        public ListWithEvents<AbstractSequence> Sequences
        {
            get { return _sequences; }
            private set { _sequences = value; }
        }

        public SequenceManager SequenceContext
        {
            get { return _sequenceContext; }
            internal set { _sequenceContext = value; }
        }
        
        /// <summary>
        /// Rebuilt on every StartCalculation while a manager is attached. Without a manager it
        /// keeps its previous value, which starts out null.
        /// </summary>
        public Parser Parser
        {
            get { return _parser; }
            private set { _parser = value; }
        }

        public TraceMath TraceMath
        {
            get { return SequenceContext.TraceMath; }
        }

        /// <summary>
        /// The old context is unsubscribed and disposed before the new one is stored. Assigning
        /// null, as Dispose does, therefore only releases the current context.
        /// </summary>
        public TaskContext TaskContext
        {
            get { return _context; }
            private set
            {
                if (_context != null)
                {
                    TaskContext.NextSequence -= TaskContext_NextSequence;
                    TaskContext.RefreshView -= TaskContext_RefreshView;

                    _context.Dispose();
                    _context = null;
                }

                _context = value;
                if (_context != null)
                {
                    TaskContext.NextSequence += TaskContext_NextSequence;
                    TaskContext.RefreshView += TaskContext_RefreshView;
                }
            }
        }

        /// <summary>
        /// Selects the path in DoWork. Interval uses an EventTask, Remote starts the device
        /// autosequence, and any other rule runs RunTaskSequences, which repeats its pass only for
        /// Repeat.
        /// </summary>
        public TaskRule Rule
        {
            get { return _rule; }
            set
            {
                if (_rule == value) { return; }

                _rule = value;
                RaiseRuleChangedEvent();
            }
        }

        /// <summary>
        /// IndexOf returns -1 when the task is not in the manager's Tasks list, so such a task
        /// reports false.
        /// </summary>
        public bool IsFirstTask
        {
            get { var index = SequenceContext.Tasks.IndexOf(this); return index == 0; }
        }

        /// <summary>
        /// StartCalculation refuses a disabled task, and AtLeastCalculatedOnce reports true for it.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) { return; }
                
                _enabled = value;
                RaiseEnableChangedEvent();
            }
        }

        /// <summary>
        /// Read in _worker_RunWorkerCompleted together with _hasError to decide on an automatic
        /// restart.
        /// </summary>
        public bool RestartTaskOnError
        {
            get { return _restartTaskOnError; }
            set
            {
                if (_restartTaskOnError == value) { return; }

                _restartTaskOnError = value;
                RaiseRestartTaskOnErrorChangedEvent();
            }
        }

        public bool CalculationStarting
        {
            get { return _calculationStarting; }
            private set { _calculationStarting = value; }
        }

        /// <summary>
        /// Combining both checks closes the window between StartCalculation and the worker becoming
        /// busy, so a second start in that window is refused.
        /// </summary>
        public bool IsCalculating
        {
            get { return CalculationStarting || _worker.IsBusy; }
        }

        public IntervalType IntervalType
        {
            get { return _intervalType; }
            set
            {
                if (_intervalType == value) { return; }
                _intervalType = value;
                RaiseIntervalTypeChangedEvent();
            }
        }

        public double IntervalValue
        {
            get { return _intervalValue; }
            set
            {
                if (_intervalValue == value) { return; }
                _intervalValue = value;
                RaiseIntervalValueChangedEvent();
            }
        }

        /// <summary>
        /// Exists only while an interval run is active in DoWork, and is null before and after.
        /// </summary>
        internal EventTask EventTask { get; set; }

        /// <summary>
        /// Falls back to 0, ProcessingMeasurementNumber to -1, and TimeIntervalElapsed to the
        /// configured interval, whenever no EventTask is running.
        /// </summary>
        internal long IntervalSum
        {
            get { return this.EventTask != null ? this.EventTask.IntervalSum : 0; }
        }

        internal int ProcessingMeasurementNumber
        {
            get { return this.EventTask != null ? this.EventTask.ProcessingMeasurementNumber : -1; }
        }

        public TimeSpan TimeIntervalElapsed
        {
            get { return this.EventTask != null ? this.EventTask.TimeIntervalElapsed : TimeSpan.FromSeconds(this.IntervalValue); }
        }

        public bool HasError
        {
            get { return _hasError; }
        }

        /// <summary>
        /// The backing flag is cleared when a calculation starts and set at the end of DoWork and
        /// in RunTaskSequences' finally block.
        /// </summary>
        public bool AtLeastCalculatedOnce
        {
            get
            {
                // Disabled tasks are always considered to be calculated at least once.
                if (!Enabled) { return true; }

                return _atLeastCalculatedOnce;
            }
            internal set { _atLeastCalculatedOnce = value; }
        }

        /// <summary>
        /// When true, DoWork skips every run path after BeforeTaskBegin. RunTaskSequences checks it
        /// at the start of each pass, and it ends that pass with an error result.
        /// </summary>
        public bool StopInitAndTerminate
        {
            get; set;
        }

        /// <summary>
        /// An interface which makes it possible to use new AutoSequences from external sources (.dll)
        /// </summary>
        public IExternalAutoSequences ExternalAutoSequences
        {
            get; set;
        }

        /// <summary>
        /// Status text for the remote path, written by DoWork and by the device status handler.
        /// </summary>
        public string RemoteMfcText
        {
            get; set;
        }

        /// <summary>
        /// The TaskWorker allows user to get information and history on all actions performed.
        /// The <see cref="Worker"/> is automatically created when registering a <see cref="SequenceTask"/> at the SequenceManagement. 
        /// Before the end of the task the results are set into the Worker.Result. <br/>
        /// <see cref="TaskWorker.Log"/> and <see cref="TaskWorker.Errors"/> are filled automatically during calculation.
        /// <see cref="TaskWorker.HasErrors"/> allows to check if non critical problems have occurred during the task execution.<br/>
        /// </summary>
        public TaskWorker Worker
        {
            // Direct cast, so this throws if _worker is ever not a TaskWorker, and returns null
            // after Dispose.
            get { return (TaskWorker)_worker; }
        }

        #endregion

        #endregion

        #region Events

        public event EventHandler<SequenceTaskEventArgs> NameChanged;
        public event EventHandler<SequenceEventArgs> NextSequence;
        public event EventHandler<SequenceEventArgs> RefreshView;
        public event EventHandler<SequenceTaskEventArgs> StartingCalculation;
        public event EventHandler<SequenceTaskEventArgs> Finished;
        public event EventHandler<SequenceErrorEventArgs> ErrorHappened;
        public event EventHandler<SequenceTaskEventArgs> EnableChanged;
        public event EventHandler<SequenceTaskEventArgs> RestartTaskOnErrorChangedEvent;
        public event EventHandler<SequenceTaskListChangedEventArgs> SequencesChanged;
        public event EventHandler<SequenceTaskEventArgs> RuleChanged;
        public event EventHandler<SequenceTaskEventArgs> IntervalTypeChanged;
        public event EventHandler<SequenceTaskEventArgs> IntervalValueChanged;
        /// <summary>
        /// Raised through the callback passed to WaitOnEndOfCalculationSequence.WaitForCalculation.
        /// FinishedWaitingForCalculations follows only when that wait returns true.
        /// </summary>
        public event EventHandler<SequenceTaskEventArgs> WaitingForCalculations;
        public event EventHandler<SequenceTaskEventArgs> FinishedWaitingForCalculations;
        #endregion

        #region Event Handlers

        /// <summary>
        /// Each Raise method invokes its event with this task as the sender. Those called from
        /// DoWork, namely RefreshView, NextSequence and ErrorHappened, run inside the worker's work
        /// method.
        /// </summary>
        protected void RaiseNameChangedEvent()
        {
            if (NameChanged != null)
                NameChanged(this, new SequenceTaskEventArgs(this));
        }

        protected void RaiseRuleChangedEvent()
        {
            if (RuleChanged != null)
                RuleChanged(this, new SequenceTaskEventArgs(this));
        }

        protected void RaiseIntervalTypeChangedEvent()
        {
            if (IntervalTypeChanged != null)
                IntervalTypeChanged(this, new SequenceTaskEventArgs(this));
        }

        protected void RaiseIntervalValueChangedEvent()
        {
            if (IntervalValueChanged != null)
                IntervalValueChanged(this, new SequenceTaskEventArgs(this));
        }

        protected void RaiseWaitingForCalculationsEvent()
        {
            if (WaitingForCalculations != null)
                WaitingForCalculations(this, new SequenceTaskEventArgs(this));
        }

        protected void RaiseFinishedWaitingForCalculationsEvent()
        {
            if (FinishedWaitingForCalculations != null)
                FinishedWaitingForCalculations(this, new SequenceTaskEventArgs(this));
        }

        protected void RaiseNextSequenceEvent(SequenceEventArgs e)
        {
            if (NextSequence != null)
                NextSequence(this, e);
        }

        protected void RaiseRefreshViewEvent(SequenceEventArgs e)
        {
            if (RefreshView != null)
                RefreshView(this, e);
        }

        /// <summary>
        /// Overwrites _hasError with showError, so a call with showError false clears an earlier
        /// error. The cancellation paths pass false, which keeps RestartTaskOnError from restarting
        /// after StopCalculation.
        /// </summary>
        protected void RaiseErrorHappenedEvent(AbstractSequence sequence, string errorMessage, bool showError)
        {
            _hasError = showError;
            if (this.ErrorHappened != null)
                this.ErrorHappened(this, new SequenceErrorEventArgs(sequence, errorMessage, showError));
        }

        private void RaiseStartingCalculationEvent()
        {
            if (StartingCalculation != null)
                StartingCalculation(this, new SequenceTaskEventArgs(this));
        }

        protected void RaiseFinishedEvent()
        {
            if (Finished != null)
                Finished(this, new SequenceTaskEventArgs(this));
        }

        protected void RaiseEnableChangedEvent()
        {
            if (this.EnableChanged != null)
                this.EnableChanged(this, new SequenceTaskEventArgs(this));
        }

        private void RaiseRestartTaskOnErrorChangedEvent()
        {
            if (RestartTaskOnErrorChangedEvent != null)
                RestartTaskOnErrorChangedEvent(this, new SequenceTaskEventArgs(this));
        }

        protected void RaiseSequencesChangedEvent(ListChangedEventArgs<AbstractSequence> e)
        {
            if (SequencesChanged != null)
                SequencesChanged(this, new SequenceTaskListChangedEventArgs(this, e));
        }

#endregion Event Handlers

        #region Event Handle Methods (Worker)

        /// <summary>
        /// Clearing _calculationStarting first hands IsCalculating over to the worker's busy state.
        /// The argument must be a GlobalSequenceContext, because ExternDisplay is read from it
        /// without a null check.
        /// </summary>
        private void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            _calculationStarting = false;
            RaiseRefreshViewEvent(new SequenceEventArgs(this.TaskContext, null));

            var sequenceContext = e.Argument as GlobalSequenceContext;
            // The thread is named only when it has no name yet, because a thread's name can be set
            // just once.
            if (string.IsNullOrEmpty(Thread.CurrentThread.Name))
                Thread.CurrentThread.Name = this.ToString();
            // Copying the display culture onto the thread makes number and text formatting in the
            // sequences match the external display.
            if (sequenceContext.ExternDisplay != null)
            {
                Thread.CurrentThread.CurrentUICulture = sequenceContext.ExternDisplay.GetCurrentCulture;
                Thread.CurrentThread.CurrentCulture = sequenceContext.ExternDisplay.GetCurrentCulture;
            }

            // Each run gets a fresh context, and the setter disposes the previous run's context.
            // BeforeTaskBegin runs before the StopInitAndTerminate check, so the sequences are
            // prepared even when the run is skipped.
            this.TaskContext = new TaskContext(this, _worker, sequenceContext);
            BeforeTaskBegin(this.Sequences, this.TaskContext);
            if (!StopInitAndTerminate)
            {
                // An interval rule whose IntervalType is none of the three listed cases falls
                // through the switch and does nothing.
                if (Rule == TaskRule.Interval)
                {
                    switch (this.IntervalType)
                    {
                        case IntervalType.Time:
                        case IntervalType.Blocks:
                        case IntervalType.Samples:
                            // For time, block and sample intervals the EventTask drives the runs;
                            // this thread only polls for cancellation every 50 ms and then
                            // disposes it. IntervalSum, ProcessingMeasurementNumber and
                            // TimeIntervalElapsed read from it only while it exists.
                            this.EventTask = new EventTask(this);
                            this.EventTask.Run();
                            while (!this.TaskContext.Worker.IsCancellationRequested)
                                this.TaskContext.Sleep50ms();
                            this.EventTask.Dispose();
                            this.EventTask = null;
                            break;
                    }
                }
                else 
                { 
                    if (Rule == TaskRule.Remote)
                    {
                        RemoteMfcText = Resource.WaitForRemoteSequence;
                        // Subscribed before the remote run is started so an early status change
                        // is not lost; the handler sets _remtoteMfcStopped, which ends the wait
                        // loop below along with cancellation.
                        TpcSystemHolder.ExternalASStatusChanged += TpcSystemHolder_ExternalASStatusChanged;
                        // A false result means an exception occurred during upload or start. The
                        // handler is then removed at once and a could-not-start text is shown.
                        var started = StartRemoteMfc();
                        if (started)
                        {
                            while (!_worker.IsCancellationRequested && !_remtoteMfcStopped)
                                System.Threading.Thread.Sleep(10);
                            TpcSystemHolder.ExternalASStatusChanged -= TpcSystemHolder_ExternalASStatusChanged;
                            RemoteMfcText = Resource.RemoteMFCFinished;
                        }
                        else
                        {
                            TpcSystemHolder.ExternalASStatusChanged -= TpcSystemHolder_ExternalASStatusChanged;
                            RemoteMfcText = Resource.MeasurementFlowCouldNotStart;
                        }
                    }
                    else
                    {
                        RunTaskSequences();
                    }
                }
            }

            // Runs after every path, including the skipped and remote ones. It waits for pending
            // end-of-calculation work and signals both the start and the end of that wait.
            if (_context != null)
            {
                var waitForCalculations = WaitOnEndOfCalculationSequence.WaitForCalculation(_context, null, false, false,
                    RaiseWaitingForCalculationsEvent);
                if (waitForCalculations)
                    RaiseFinishedWaitingForCalculationsEvent();
            }
            // Set after the wait, so the flag becomes true only once pending calculations have
            // been handled. The context is handed back as the worker result.
            AtLeastCalculatedOnce = true;
            e.Result = sequenceContext;
        }

        /// <summary>
        /// Each status change replaces the text and refreshes the view. The stop flag follows the
        /// latest status, so any status other than Stopped clears it again.
        /// </summary>
        private void TpcSystemHolder_ExternalASStatusChanged(object sender, ConfigurationChangedEventArgs e)
        {
            var status = e.Device.Status.AutoSequenceStatus;
            var remoteText = RenderRemoteStatus(status);
            RemoteMfcText = remoteText;
            RaiseRefreshViewEvent(new SequenceEventArgs(this.TaskContext, null));
            _remtoteMfcStopped = status == Solrilor.TpcAccess.Enumerations.AutoseqStatus.Stopped;
        }

        /// <summary>
        /// Takes the largest counters over all clusters in use. Example: clusters reporting
        /// DataCounter values of 100 and 250 give 250 for Samples. Any type other than Samples or
        /// Blocks returns 0.
        /// </summary>
        private long GetMaxIntervalValue(IntervalType intervalType)
        {
            TransPCSystem sys = TpcSystemHolder.TheTpcSystem;
            var clusterNrUsedInSystem = sys.GetClusterNrsInUse();
            long maxDataCounter = 0;
            int maxBlockCounter = 0;
            foreach (int clusterNr in clusterNrUsedInSystem)
            {
                var recordingStatus = sys.GetRecordingStatusOfCluster(clusterNr);
                if (recordingStatus.DataCounter > maxDataCounter)
                    maxDataCounter = recordingStatus.DataCounter;
                if (recordingStatus.BlockCounter > maxBlockCounter)
                    maxBlockCounter = recordingStatus.BlockCounter;
            }
            
            if (intervalType == IntervalType.Samples)
                return maxDataCounter;
            
            if (intervalType == IntervalType.Blocks)
                return maxBlockCounter;
            
            return 0;
        }

        /// <summary>
        /// The finish handling and the Finished event run before any restart, so listeners see this
        /// run end first. The restart reuses the stored global context and happens only when an
        /// error was raised with showError true.
        /// </summary>
        private void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            TaskFinished();
            if(RestartTaskOnError && _hasError) { RestartCalculation(); }
        }

        private void TaskFinished()
        {
            AfterTaskFinished(this.Sequences, this.TaskContext);
            RaiseFinishedEvent();
        }

#endregion

        #region Event Handle Methods (TaskContext)

        private void TaskContext_NextSequence(object sender, SequenceEventArgs e)
        {
            RaiseNextSequenceEvent(e);
        }

        private void TaskContext_RefreshView(object sender, SequenceEventArgs e)
        {
            RaiseRefreshViewEvent(e);
        }

        #endregion

        /// <summary>
        /// The same handler is attached to every nested Children and RootSequences list. A change
        /// anywhere in the tree therefore raises SequencesChanged from this task, and added items
        /// get this task's manager. A change with no items raises nothing.
        /// </summary>
        private void _sequences_ListChanged(object sender, ListChangedEventArgs<AbstractSequence> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Add:
                case ChangeType.Insert:
                case ChangeType.ChangedItem:
                {
                    foreach (var item in e.Items)
                    {
                        RegisterEvents(item);
                        item.SequenceManager = _sequenceContext;
                    }

                    if (e.Items.Length > 0)
                    {
                        RaiseSequencesChangedEvent(e);
                    }

                    break;
                }
                case ChangeType.Clear:
                case ChangeType.Remove:
                case ChangeType.MoveLeft:
                case ChangeType.MoveRight:
                {
                    foreach (var item in e.Items)
                    {
                        UnregisterEvents(item);
                        item.SequenceManager = null;
                    }

                    if (e.Items.Length > 0)
                    {
                        RaiseSequencesChangedEvent(e);
                    }

                    break;
                }
            }
        }

        /// <summary>
        /// Recurses through both Children and RootSequences, so every nested list of an added
        /// sequence reports to this task.
        /// </summary>
        private void RegisterEvents(AbstractSequence sequence)
        {
            sequence.Children.SuspendableListChanged += _sequences_ListChanged;
            sequence.RootSequences.SuspendableListChanged += _sequences_ListChanged;

            foreach (var child in sequence.Children)
                RegisterEvents(child);
            foreach (var root in sequence.RootSequences)
                RegisterEvents(root);
        }

        /// <summary>
        /// Mirror of RegisterEvents. It walks the same two lists so that each nested subscription
        /// is removed.
        /// </summary>
        private void UnregisterEvents(AbstractSequence sequence)
        {
            sequence.Children.SuspendableListChanged -= _sequences_ListChanged;
            sequence.RootSequences.SuspendableListChanged -= _sequences_ListChanged;

            foreach (var child in sequence.Children)
                UnregisterEvents(child);
            foreach (var root in sequence.RootSequences)
                UnregisterEvents(root);
        }

        /// <summary>
        /// The _disposed flag makes repeated calls do nothing. The list is cleared while the
        /// handler is still attached, so the Clear change is still handled for the removed items.
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                if (_worker != null)
                {
                    _worker.DoWork -= _worker_DoWork;
                    _worker.RunWorkerCompleted -= _worker_RunWorkerCompleted;
                    _worker.Dispose();
                    _worker = null;
                }

                _sequences.Clear();
                _sequences.SuspendableListChanged -= _sequences_ListChanged;

                TaskContext = null;
            }
        }

        /// <summary>
        /// Returns false without side effects when the task is disabled or already calculating.
        /// Otherwise the flags are set before StartingCalculation, so listeners already see
        /// IsCalculating as true.
        /// </summary>
        public bool StartCalculation(GlobalSequenceContext context)
        {
            if (!this.Enabled || this.IsCalculating)
                return false;

            _calculationStarting = true;
            this.AtLeastCalculatedOnce = false;

            RaiseStartingCalculationEvent();

            if (_sequenceContext != null)
            {
                Parser = new Parser("", _sequenceContext.MpcExternals.GetWorkingDirectory(),
                                    _sequenceContext.TraceMath,
                                    _sequenceContext.MpcExternals.FormulaEditorManager.ExternDisplayElements);
            }
            // Reset here so that an error from a previous run cannot trigger a restart after this
            // one.
            _hasError = false;
            _globalSequenceContext = context;
            _worker.StartAsync(context);
            return true;
        }

        /// <summary>
        /// Starts with the context from the last StartCalculation call, and follows the same
        /// Enabled and IsCalculating checks.
        /// </summary>
        public bool RestartCalculation()
        {
            return StartCalculation(_globalSequenceContext);
        }

        /// <summary>
        /// Converts this task's sequences and uploads them, then starts the device autosequence
        /// only when no device already reports Running. Any exception returns false, but
        /// UploadRemoteMFC swallows its own failures, so a failed upload alone does not.
        /// </summary>
        private bool StartRemoteMfc()
        {
            try
            {
                _remtoteMfcStopped = false;
                var system = TpcSystemHolder.TheTpcSystem;
                var autoXml = system.GetAutosequence();
                var converter = new AutosequenceConverter(this, this.ExternalAutoSequences);
                UploadRemoteMFC();

                bool noneRunning = true;
                foreach (var dev in system.Devices)
                {
                    if (dev.Status.AutoSequenceStatus == Solrilor.TpcAccess.Enumerations.AutoseqStatus.Running)
                    {
                        noneRunning = false;
                        break;
                    }
                }

                // Don't try and restart Remote MFC if one is running
                if (noneRunning)
                    system.StartAutosequence();

            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Only sets a flag on the current context, so it has no effect before the first run
        /// creates one.
        /// </summary>
        public void SuspendCalculation()
        {
            if (this.TaskContext != null)
                this.TaskContext.SuspendCalculation = true;
        }

        /// <summary>
        /// Only requests cancellation. DoWork's interval and remote loops, and the sequences
        /// through the TaskContext, have to notice the request.
        /// </summary>
        public void StopCalculation()
        {
            _worker.CancelAsync();
        }

        /// <summary>
        /// Depth-first: each sequence is prepared before its Children and then its RootSequences.
        /// </summary>
        private void BeforeTaskBegin(ListWithEvents<AbstractSequence> sequences, TaskContext context)
        {
            foreach (AbstractSequence sequence in sequences)
            {
                sequence.BeforeTaskBegin(context);
                BeforeTaskBegin(sequence.Children, context);
                BeforeTaskBegin(sequence.RootSequences, context);
            }
        }

        /// <summary>
        /// Same traversal order as BeforeTaskBegin, run from the completion handler with the last
        /// run's context.
        /// </summary>
        private void AfterTaskFinished(ListWithEvents<AbstractSequence> sequences, TaskContext context)
        {
            foreach (AbstractSequence sequence in sequences)
            {
                sequence.AfterTaskFinished(context);
                AfterTaskFinished(sequence.Children, context);
                AfterTaskFinished(sequence.RootSequences, context);
            }
        }

        /// <summary>
        /// Returns true when an exception was caught or StopInitAndTerminate ended the loop. A rule
        /// other than Repeat makes exactly one pass.
        /// </summary>
        internal bool RunTaskSequences()
        {
            bool hasErrorHappened = false;
            try
            {
                // We need to do/while loop because:
                // 1. IfEnd {} statement which should terminate the statement must always be executed.
                // 2. EndOfCalculation should always be executed.
                do
                {
                    if (this.StopInitAndTerminate)
                    {
                        hasErrorHappened = true;
                        break;
                    }
                    foreach (AbstractSequence sequence in this.Sequences)
                    {
                        // ExitLoop only leaves this foreach. The null call below still runs, and
                        // the flag is reset there before the outer loop ends.
                        this.TaskContext.ExectueSequence(sequence);
                        if (this.TaskContext.ExitLoop) { break; }
                    }
                    this.TaskContext.ExectueSequence(null);
                    if (this.TaskContext.ExitLoop)
                    {
                        this.TaskContext.ExitLoop = false;
                        break;
                    }
                } while (Rule == TaskRule.Repeat);
            }
            catch (SequenceException e)
            {
                // While cancellation is pending the error is reported with showError false, so a
                // stop is not shown as an error and _hasError stays false.
                if (_worker.IsCancellationRequested) RaiseErrorHappenedEvent(null, null, false);
                else RaiseErrorHappenedEvent(e.Sequence, e.Message, e.ShowError);
                hasErrorHappened = true;
            }
            catch (OperationCanceledException)
            {
                RaiseErrorHappenedEvent(null, null, false);
                hasErrorHappened = true;
            }
            catch (Exception ex)
            {
                if (_worker.IsCancellationRequested) RaiseErrorHappenedEvent(null, null, false);
                else RaiseErrorHappenedEvent(null, ex.Message, true);
                hasErrorHappened = true;
            }
            finally
            {
                this.AtLeastCalculatedOnce = true;
            }
            return hasErrorHappened;
        }

        /// <summary>
        /// Also used as the worker thread's name when that thread has none yet.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Task: {0}", this.Name);
        }

        /// <summary>
        /// Loads the layout from the xml element.
        /// </summary>
        /// <param name="xmlTask">The element from which the data is loaded.</param>
        public void SetLayout(XmlSequenceTask xmlTask)
        {
            // AfterLoadingLayout is called in finally, so it runs even when a sequence id is
            // unknown and SetXmlSequence throws. Each property assignment raises its own change
            // event, and Id passes through the manager's GetTaskID.
            if (BeforeLoadingLayout != null)
                BeforeLoadingLayout();

            try
            {
                this.Id = xmlTask.Id;
                this.Name = xmlTask.Name;
                this.Rule = xmlTask.Rule;
                this.IntervalType = xmlTask.IntervalType;
                this.IntervalValue = xmlTask.IntervalValue;
                this.Enabled = xmlTask.Enabled;
                this.RestartTaskOnError = xmlTask.RestartTaskOnError;
                // Appends to the existing list without clearing it first. The public
                // SetXmlSequence overload clears the list first.
                foreach (var item in xmlTask.Sequences)
                    SetXmlSequence(item, this.Sequences);
            }
            finally
            {
                if (AfterLoadingLayout != null)
                    AfterLoadingLayout();
            }
        }

        /// <summary>
        /// Replaces the whole list. Clear comes first, so removed sequences are unsubscribed before
        /// the new ones are added.
        /// </summary>
        public void SetXmlSequence(List<XmlSequence> xmlSequences)
        {
            this.Sequences.Clear();
            for (int ih = 0; ih < xmlSequences.Count;++ih )
                SetXmlSequence(xmlSequences[ih], this.Sequences );
        }

        private void SetXmlSequence(XmlSequence xmlSequence, ListWithEvents<AbstractSequence> sequences)
        {
            // Template records are matched by id, ignoring case. An unknown id throws
            // ArgumentException with no message.
            var xmlHaedOfSeq = SequenceRecordManager.Instance.Records.Find(item => item.Id.Equals(xmlSequence.Id, StringComparison.OrdinalIgnoreCase));
            if (xmlHaedOfSeq == null)
                throw new ArgumentException();
            // Cloned so that the shared template record is not changed by the parameter values set
            // below.
            var seq = (AbstractSequence)xmlHaedOfSeq.Clone();
            foreach (XmlParameter item in xmlSequence.Parameters)
            {
                SequenceArgument argument;
                object parsedValue;
                // A parameter whose name is unknown, or whose value fails the constraint, is
                // skipped, and the clone keeps its default for it.
                if (seq.TryGetParameter(item.Name, out argument))
                    if (argument.Constraint.Validate(item.Value, argument.IsOptional, out parsedValue))
                        argument.Value = parsedValue;
            }
            // The nested lists are filled before the sequence is added, so the list-changed
            // handler can subscribe the complete subtree at once.
            foreach (var sub in xmlSequence.Sequences)
                SetXmlSequence(sub, seq.Children);
            foreach (var sub in xmlSequence.RootSequences)
                SetXmlSequence(sub, seq.RootSequences);
            sequences.Add(seq);
        }

        /// <summary>
        /// Builds sequences without adding them to this task's Sequences list.
        /// </summary>
        public List<AbstractSequence> GetSequencesFromXml(List<XmlSequence> xmlSequences)
        {
            List<AbstractSequence> ret = new List<AbstractSequence>();
            foreach (var xmlSeq in xmlSequences)
                ret.Add(GetSequenceFromXml(xmlSeq));
            return ret;
        }

        /// <summary>
        /// Same steps as the private SetXmlSequence, but the result is returned instead of added to
        /// a list. Nested children still go into the clone's own lists.
        /// </summary>
        public AbstractSequence GetSequenceFromXml(XmlSequence xmlSequence)
        {
            var xmlHaedOfSeq = SequenceRecordManager.Instance.Records.Find(item => item.Id.Equals(xmlSequence.Id, StringComparison.OrdinalIgnoreCase));
            if (xmlHaedOfSeq == null)
                throw new ArgumentException();
            var seq = (AbstractSequence)xmlHaedOfSeq.Clone();
            foreach (XmlParameter item in xmlSequence.Parameters)
            {
                SequenceArgument argument;
                object parsedValue;
                if (seq.TryGetParameter(item.Name, out argument))
                    if (argument.Constraint.Validate(item.Value, argument.IsOptional, out parsedValue))
                        argument.Value = parsedValue;
            }
            foreach (var sub in xmlSequence.Sequences)
                SetXmlSequence(sub, seq.Children);
            foreach (var sub in xmlSequence.RootSequences)
                SetXmlSequence(sub, seq.RootSequences);
            return seq;
        }

        /// <summary>
        /// Visits each sequence before its Children, depth-first, and does not descend into
        /// RootSequences. A null action does nothing.
        /// </summary>
        public void IterateThroughSequences(Action<AbstractSequence> func)
        {
            if (func == null) { return; }

            IterateThroughSequences(this.Sequences);

            void IterateThroughSequences(IList<AbstractSequence> sequences)
            {
                foreach (var sequence in sequences)
                {
                    func(sequence);
                    IterateThroughSequences(sequence.Children);
                }
            }
        }

        /// <summary>
        /// Reads the device's current autosequence and loads it into this task through the
        /// converter. Exceptions are swallowed, so the caller gets no signal of failure.
        /// </summary>
        public void DownloadRemoteMFC()
        {
            try
            {
                var system = TpcSystemHolder.TheTpcSystem;
                var autoXml = system.GetAutosequence();
                ConvertAndLoadAutosequenceXml(autoXml);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Converts this task into the server format and loads it onto the system. Exceptions are
        /// swallowed, which StartRemoteMfc relies on when it continues to the start step.
        /// </summary>
        public void UploadRemoteMFC()
        {
            try
            {
                var system = TpcSystemHolder.TheTpcSystem;
                var converter = new AutosequenceConverter(this, this.ExternalAutoSequences);
                var tpcRemote = converter.GetTpcServerFormat();
                system.LoadAutosequence(tpcRemote);
            }
            catch (Exception)
            {
            }
        }

        private void ConvertAndLoadAutosequenceXml(string oldXml)
        {
            var converter = new AutosequenceConverter(this, this.ExternalAutoSequences);
            converter.Load(oldXml);
        }

        /// <summary>
        /// Some states use localized resource texts and others fixed English strings. Any unlisted
        /// status yields "...".
        /// </summary>
        public static string RenderRemoteStatus(Solrilor.TpcAccess.Enumerations.AutoseqStatus status)
        {
            switch (status)
            {
                case Solrilor.TpcAccess.Enumerations.AutoseqStatus.Loaded:
                    return "Loaded";
                case Solrilor.TpcAccess.Enumerations.AutoseqStatus.Cal:
                    return Resource.SeqAutocalibration;
                case Solrilor.TpcAccess.Enumerations.AutoseqStatus.Delay:
                    return Resource.SeqDelay;
                case Solrilor.TpcAccess.Enumerations.AutoseqStatus.LoadSet:
                    return "Load Settings";
                case Solrilor.TpcAccess.Enumerations.AutoseqStatus.RecStart:
                    return "Start Recording";
                case Solrilor.TpcAccess.Enumerations.AutoseqStatus.Save:
                    return "Save";
                case Solrilor.TpcAccess.Enumerations.AutoseqStatus.WaitEor:
                    return "Wait on EOR";
                case Solrilor.TpcAccess.Enumerations.AutoseqStatus.Stopped:
                    return "Stopped";
                default:
                    return "...";
            }
        }
    }

    /// <summary>
    /// Pairs the task with the list change it relays. That change may come from a nested Children
    /// or RootSequences list rather than the top-level Sequences.
    /// </summary>
    public class SequenceTaskListChangedEventArgs : EventArgs
    {
        private SequenceTask _task;
        private ListChangedEventArgs<AbstractSequence> _listChangedEventArgs;

        public SequenceTaskListChangedEventArgs(SequenceTask task, ListChangedEventArgs<AbstractSequence> listChangedEventArgs)
        {
            Task = task;
            ListChangedEventArgs = listChangedEventArgs;
        }

        public SequenceTask Task
        {
            get { return _task; }
            private set { _task = value; }
        }

        public ListChangedEventArgs<AbstractSequence> ListChangedEventArgs
        {
            get { return _listChangedEventArgs; }
            private set { _listChangedEventArgs = value; }
        }
    }
}
