/*
 * Owns the SequenceTask objects that make up a measurement flow and runs them in three phases.
 * Adding a task wires its error, finished and change events to this manager and gives it a fresh
 * Id, and removing one disposes it. StartCalc saves the experiment set, builds one
 * GlobalSequenceContext shared by all tasks, registers lock variables and services, and starts the
 * initialize tasks on a background thread. The normal tasks start once those have stopped. Each
 * task's Finished event drives the end of a run: when every normal task has run at least once and
 * none is busy, terminate tasks are started, then state is reset, the context disposed and
 * CalculationStopped raised.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.MeasurementFlowControl.Actions;
using Solrilor.FormulaEditor;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.Services;
using Solrilor.Utils.Win32.Dialog;
using Solrilor.MeasurementFlowControl.Sequences;
using Solrilor.Controls;
using Solrilor.Utils.Win32;
using Solrilor.Plots;
using System.Threading;
using System.Threading.Tasks;
using Solrilor.Controls.Overlays;
using Solrilor.Experiment;

#endregion

namespace Solrilor.MeasurementFlowControl
{
    public class SequenceManager : IDisposable
    {
        #region Members

        private IMfcExternals _mpcExternals;
        /// <summary>
        /// Set once the terminate tasks have been launched for the current run, so the Finished
        /// handler does not launch them again; cleared at teardown and at each start.
        /// </summary>
        private bool _terminatingTasksStarted = false;
        /// <summary>
        /// Holds the context built by the last StartCalc; terminate tasks reuse it and the Finished
        /// handler disposes it at teardown.
        /// </summary>
        private GlobalSequenceContext _cachedContext;

        #endregion

        #region Ctors

        public SequenceManager()
        {
            AutostartOnLoad = false;
            RunFast = false;

            _tasks.ListChanged += new EventHandler<ListChangedEventArgs<SequenceTask>>(_tasks_ListChanged);
        }

        #endregion

        #region Properties

        public bool AutostartOnLoad { get; set; }

        public bool RunFast { get; set; }

        public SynchronizationContext GuiSyncContext { get; set; }

        #region Tasks

        /// <summary>
        /// Set at the start of StartCalc before any task runs, so IsCalculating already reports
        /// true while the experiment set is being saved; only RaiseCalculationStoppedEvent clears
        /// it.
        /// </summary>
        private bool _managerIsCalculating = false;

        private ListWithEvents<SequenceTask> _tasks = new ListWithEvents<SequenceTask>();

        public ListWithEvents<SequenceTask> Tasks
        {
            get { return _tasks; }
            private set { _tasks = value; }
        }

        /// <summary>
        /// Holds every task that is neither an initialize nor a terminate interval task. A task
        /// whose Rule is not Interval always qualifies, and an Interval task qualifies for any
        /// IntervalType other than Initialize and Terminate. Each of these properties builds a new
        /// list on every read.
        /// </summary>
        public List<SequenceTask> NormalTasks
        {
            get
            {
                return Tasks.FindAll(delegate (SequenceTask item)
                {
                    return item.Rule != TaskRule.Interval || (item.Rule == TaskRule.Interval && item.IntervalType != IntervalType.Initialize && item.IntervalType != IntervalType.Terminate);
                });
            }
        }

        /// <summary>
        /// An Interval task with IntervalType Initialize lands here and in no other list; together
        /// the three filters place every task in exactly one list.
        /// </summary>
        public List<SequenceTask> InitializeTasks
        {
            get
            {
                return Tasks.FindAll(delegate (SequenceTask item)
                {
                    return (item.Rule == TaskRule.Interval && item.IntervalType == IntervalType.Initialize);
                });
            }
        }

        public List<SequenceTask> TerminateTasks
        {
            get
            {
                return Tasks.FindAll(delegate (SequenceTask item)
                {
                    return (item.Rule == TaskRule.Interval && item.IntervalType == IntervalType.Terminate);
                });
            }
        }

        #endregion

        public IMfcExternals MpcExternals
        {
            get { return _mpcExternals; }
            set { _mpcExternals = value; }
        }

        /// <summary>
        /// True while the manager flag is set or any single task reports calculating.
        /// </summary>
        public bool IsCalculating
        {
            get
            {
                bool calculating = _managerIsCalculating;
                foreach (SequenceTask task in Tasks)
                {
                    calculating |= task.IsCalculating;
                }
                return calculating;
            }
        }

        private TraceMath _traceMath = new TraceMath(true);

        public TraceMath TraceMath
        {
            get { return _traceMath; }
            private set { _traceMath = value; }
        }
        
        internal string GetTaskID()
        {
            return GetTaskID(null, null);
        }

        /// <summary>
        /// Starts from the given id, or from a random 10-character string when none is given, and
        /// draws new random ids until no task uses it. thisTask is excluded from the first check,
        /// so a task keeping its own id does not count as a clash. The parameterless overload used
        /// when tasks are added always yields a random id.
        /// </summary>
        internal string GetTaskID(SequenceTask thisTask, string givenId)
        {
            string id = StringHelper.RandomString(10);
            if (!string.IsNullOrEmpty(givenId))
            {
                id = givenId;
            }

            SequenceTask task = Tasks.Find(delegate (SequenceTask item)
            {
                return !item.Equals(thisTask) && item.Id != null && item.Id.Equals(id);
            });

            while (task != null)
            {
                id = StringHelper.RandomString(10);
                task = Tasks.Find(delegate (SequenceTask item)
                {
                    return item.Id.Equals(id);
                });
            }

            return id;
        }

        #region not inited tasks
        /// <summary>
        /// gibt true zurueck wenn alle tasks disabled, damit der "Run"-Button in der MFC-Leiste disabled ist.
        /// </summary>
        public bool AllTasksDisabled
        {
            // Starts true and turns false on the first enabled task, so an empty task list also
            // counts as all disabled; StartCalc returns early in that case.
            get
            {
                bool allTasksDisabled = true;
                foreach (SequenceTask task in Tasks)
                {
                    allTasksDisabled &= !task.Enabled;
                }
                return allTasksDisabled;

            }
        }

        #endregion

        #endregion

        #region IDisposable Members

        public event EventHandler StartingCalculation;

        public event EventHandler<SequenceStoppedEventArgs> CalculationStopped;

        public event EventHandler<SequenceTaskEventArgs> TaskFinished;

        public event EventHandler<SequenceErrorEventArgs> ErrorHappened;

        public event EventHandler<SequenceTaskListChangedEventArgs> SequencesChanged;

        protected void RaiseStartingCalculationEvent()
        {
            if (StartingCalculation != null)
            {
                StartingCalculation(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clears the manager flag before notifying, so handlers that read IsCalculating see the
        /// manager idle, though tasks still marked as calculating keep it true.
        /// </summary>
        protected void RaiseCalculationStoppedEvent(bool successful)
        {
            _managerIsCalculating = false;
            if (CalculationStopped != null)
            {
                CalculationStopped(this, new SequenceStoppedEventArgs(successful));
            }
        }

        protected void RaiseErrorHappenedEvent(SequenceErrorEventArgs e)
        {
            if (ErrorHappened != null)
            {
                ErrorHappened(this, e);
            }
        }

        protected void RaiseTaskFinishedEvent(SequenceTaskEventArgs e)
        {
            if (TaskFinished != null)
            {
                TaskFinished(this, e);
            }
        }

        /// <summary>
        /// New tasks get this manager as their context, the three handlers, and a fresh random Id
        /// that replaces whatever Id they carried. Removed tasks are disposed and unhooked.
        /// ItemsAddedWhileLocked falls to the default branch, so such tasks get neither handlers
        /// nor an Id here.
        /// </summary>
        private void _tasks_ListChanged(object sender, ListChangedEventArgs<SequenceTask> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.ItemAdded:
                case ChangeType.AddItemRange:
                    for (int i = 0; i < e.Items.Length; i++)
                    {
                        e.Items[i].SequenceContext = this;
                        e.Items[i].ErrorHappened += new EventHandler<SequenceErrorEventArgs>(SequenceManager_ErrorHappened);
                        e.Items[i].Finished += new EventHandler<SequenceTaskEventArgs>(SequencesContext_Finished);
                        e.Items[i].SequencesChanged += new EventHandler<SequenceTaskListChangedEventArgs>(SequenceManager_SequencesChanged);

                        e.Items[i].Id = GetTaskID();
                    }
                    break;
                case ChangeType.ItemRemoved:
                case ChangeType.RemoveItemRange:
                case ChangeType.ItemsRemovedWhileLocked:
                    for (int i = 0; i < e.Items.Length; i++)
                    {
                        e.Items[i].Dispose();
                        e.Items[i].ErrorHappened -= new EventHandler<SequenceErrorEventArgs>(SequenceManager_ErrorHappened);
                        e.Items[i].Finished -= new EventHandler<SequenceTaskEventArgs>(SequencesContext_Finished);
                        e.Items[i].SequencesChanged -= new EventHandler<SequenceTaskListChangedEventArgs>(SequenceManager_SequencesChanged);
                    }
                    break;
                case ChangeType.ItemsAddedWhileLocked:
                default:
                    break;
            }
        }

        private void SequenceManager_ErrorHappened(object sender, SequenceErrorEventArgs e)
        {
            RaiseErrorHappenedEvent(e);
        }

        /// <summary>
        /// Runs on each task's Finished event, on whatever thread raised it, and tears the run down
        /// only after every normal task has finished at least once.
        /// </summary>
        private void SequencesContext_Finished(object sender, SequenceTaskEventArgs e)
        {
            bool successful;
            RaiseTaskFinishedEvent(e);

            bool canTerminate = true;
            var atLeastOnce = NormalTasks.FindAll(x => x.AtLeastCalculatedOnce);
            // For example, with three normal tasks of which two have finished once, 2 is not 3, so
            // the handler stops after raising TaskFinished.
            canTerminate = atLeastOnce.Count == NormalTasks.Count;

            if (canTerminate)
            {
                bool tasksCalculating = false;
                successful = true;
                foreach (SequenceTask task in Tasks)
                {
                    tasksCalculating |= task.IsCalculating;
                    successful &= !task.HasError;
                    // successful accumulates over the tasks seen so far. Once any earlier task has
                    // an error, a task with RestartTaskOnError counts as still running and
                    // teardown waits.
                    if (!successful && task.RestartTaskOnError)
                    {
                        tasksCalculating = true;
                    }
                }
                if (!tasksCalculating)
                {
                    // if no other task is terminating start terminate tasks
                    List<SequenceTask> terminateTasks = TerminateTasks;
                    // The flag makes sure terminate tasks are launched at most once per run.
                    if (terminateTasks.Count > 0 && !_terminatingTasksStarted)
                    {
                        _terminatingTasksStarted = true;
                        bool terminateTaskAlreadyStarted = false;
                        foreach (SequenceTask task in terminateTasks)
                        {
                            // If any StartCalculation call returns true, this handler returns
                            // early. Teardown then happens when those tasks raise Finished again,
                            // and that later pass skips this block because the flag is already
                            // set.
                            terminateTaskAlreadyStarted |= task.StartCalculation(_cachedContext);
                        }
                        if (terminateTaskAlreadyStarted)
                        {
                            // stop here and wait for other tasks to be started, else
                            // this event would call this part of the code again
                            return;
                        }
                    }
                    // Resets the launch flag and each task's once-run marker so the next run
                    // starts clean, then disposes the shared context.
                    _terminatingTasksStarted = false;
                    foreach(SequenceTask task in Tasks)
                    {
                        task.AtLeastCalculatedOnce = false;
                    }
                    if (_cachedContext != null)
                    {
                        _cachedContext.Dispose();
                    }

                    // Only a session named MFC, compared ignoring case, is stopped here, so a run
                    // started under another session name leaves that session open.
                    var sessManager = this.MpcExternals.FormulaEditorManager.SessionManager;

                    if(sessManager.Session != null && sessManager.Session.Name.Equals("MFC", StringComparison.OrdinalIgnoreCase))
                    {
                        sessManager.StopSession(true);
                    }

                    // Send runs the notification synchronously on the GUI thread, so handlers may
                    // touch controls; without a context the event is raised on the calling thread.
                    if (GuiSyncContext != null)
                    {
                        GuiSyncContext.Send(delegate (object state)
                        {
                            RaiseCalculationStoppedEvent(successful);
                        }, null);
                    }
                    else
                    {
                        RaiseCalculationStoppedEvent(successful);
                    }
                }
            }
        }

        private void SequenceManager_SequencesChanged(object sender, SequenceTaskListChangedEventArgs e)
        {
            if (SequencesChanged != null)
            {
                SequencesChanged(sender, e);
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the list while the handler is still attached, so any removal notification from
        /// Clear disposes and unhooks each task before the manager detaches itself.
        /// </summary>
        public void Dispose()
        {
            _tasks.Clear();
            _tasks.ListChanged -= new EventHandler<ListChangedEventArgs<SequenceTask>>(_tasks_ListChanged);
        }

        public void StartCalculation()
        {
            StartCalculation(null, false, "MFC");
        }

        public void StartDebugging()
        {
            StartCalculation(null, true, "MFC");
        }

        /// <summary>
        /// Hands a new MFCCalculationSession to the formula editor's session manager; MpcExternals
        /// must be set before this is called.
        /// </summary>
        public void StartCalculation(ServiceDictionary services, bool enableDebug, string sessionName = "MFC")
        {
            var sessManager = this.MpcExternals.FormulaEditorManager.SessionManager;
            sessManager.StartSession(new MFCCalculationSession(sessionName, this, services, enableDebug));
        }

        internal void StartCalc(ServiceDictionary services, bool enableDebug)
        {

            // A second start while anything is calculating, or while every task is disabled, is
            // ignored.
            if (IsCalculating || this.AllTasksDisabled) return;
            _managerIsCalculating = true;

            // The overlay is switched off only around SaveExperimentSet and back on afterwards.
            TextOverlay.DisableOverlay = true;
            ExperimentHandle.SaveExperimentSet();
            TextOverlay.DisableOverlay = false;

            // Clears the stop flag left by StopInitOrTerminateTasks and the once-run markers that
            // the Finished handler counts.
            foreach (var task in Tasks)
            {
                task.StopInitAndTerminate = false;
                task.AtLeastCalculatedOnce = false;
            }

            RaiseStartingCalculationEvent();

            // The context captures SynchronizationContext.Current from the calling thread, and
            // this one context is shared by every task in all three phases.
            GlobalSequenceContext context = new GlobalSequenceContext(this, MpcExternals, SynchronizationContext.Current);
            context.RunFast = RunFast;
            context.EnableDebug = enableDebug;

            // Every LockSequence's lockVariable is registered before any task starts, so all tasks
            // see the same set of locks.
            foreach (var task in Tasks)
            {
                task.IterateThroughSequences((sequence) =>
                {
                    if (sequence is LockSequence)
                    {
                        SequenceArgument argument = sequence.GetParameter("lockVariable");
                        context.RegisterLockVariable(argument.StringValue);
                    }
                });
            }
            _cachedContext = context;
            _terminatingTasksStarted = false;
            // Services passed by the caller are registered first, then those from MpcExternals,
            // and last this manager as IMeasurementFlowControl.
            if (services != null)
            {
                ServiceLocator locator = context.ServiceProvider as ServiceLocator;
                if (locator != null)
                {
                    locator.RegisterServices(services);
                }
            }
            if (MpcExternals.Services != null)
            {
                ServiceLocator locator = context.ServiceProvider as ServiceLocator;
                if (locator != null)
                {
                    locator.RegisterServices(MpcExternals.Services);
                }
            }

            ServiceLocator locator2 = context.ServiceProvider as ServiceLocator;
            locator2.RegisterService(typeof(IMeasurementFlowControl), new MeasurementFlowControlService(this));

            // Both lists are taken here on the calling thread, so tasks added after this point are
            // not started in this run.
            var initTasks = InitializeTasks;
            var normalSequenceTasks = NormalTasks;

            // Starts the initialize tasks, then polls them every millisecond until none reports
            // calculating; the continuation then starts the normal tasks. ContinueWith without
            // options runs even if the polling task faulted.
            Task.Run(() =>
            {
                foreach (SequenceTask task in initTasks)
                {
                    task.StartCalculation(context);
                }
                bool calculating = false;
                do
                {
                    calculating = false;
                    foreach (SequenceTask task in initTasks)
                    {
                        calculating |= task.IsCalculating;
                    }
                    Thread.Sleep(1);
                } while (calculating);
            }).ContinueWith((task) =>
            {
                foreach (SequenceTask sequenceTask in normalSequenceTasks)
                {
                    sequenceTask.StartCalculation(context);
                }
            });
        }

        /// <summary>
        /// Does nothing unless something is calculating; otherwise every task, of any phase, is
        /// asked to suspend.
        /// </summary>
        public void SuspendCalculation()
        {
            if (IsCalculating)
            {
                foreach (SequenceTask task in Tasks)
                {
                    task.SuspendCalculation();
                }
            }
        }

        public void StopCalculation()
        {
            StopCalculation(true, true, true);
        }

        /// <summary>
        /// With asking on and at least one stop flag set, a running initialize phase prompts first,
        /// and a Yes stops both the initialize and terminate tasks; otherwise a running terminate
        /// phase prompts, and a Yes stops only those. With asking off, the phases chosen by the
        /// flags are stopped without a prompt. With asking on and both flags false, neither phase
        /// is touched. Normal tasks are stopped in every case, whatever the answer.
        /// </summary>
        public void StopCalculation(bool askToStopInitOrTerminate, bool stopInitTask, bool stopTerminateTask)
        {
            if (askToStopInitOrTerminate && (stopInitTask | stopTerminateTask))
            {
                List<SequenceTask> initTasks = InitializeTasks;
                List<SequenceTask> terminateTasks = TerminateTasks;

                bool initCalculating = false;
                foreach (SequenceTask task in initTasks)
                {
                    initCalculating |= task.IsCalculating;
                }

                if (initCalculating && stopInitTask)
                {
                    DialogResult result = MsgBox.Show(MpcExternals.MainForm, Resource.InitializeTaskRunning, "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (result == DialogResult.Yes)
                    {
                        StopInitOrTerminateTasks(initTasks);
                        StopInitOrTerminateTasks(terminateTasks);
                    }
                }
                else
                {
                    bool terminateCalculating = false;
                    foreach (SequenceTask task in terminateTasks)
                    {
                        terminateCalculating |= task.IsCalculating;
                    }

                    if (terminateCalculating && stopTerminateTask)
                    {
                        DialogResult result = MsgBox.Show(MpcExternals.MainForm, Resource.TerminateTaskRunning, "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                        if (result == DialogResult.Yes)
                        {
                            StopInitOrTerminateTasks(terminateTasks);
                        }
                    }
                }
            }
            else
            {
                if (!askToStopInitOrTerminate && stopInitTask)
                {
                    StopInitOrTerminateTasks(InitializeTasks);
                }
                if (!askToStopInitOrTerminate && stopTerminateTask)
                {
                    StopInitOrTerminateTasks(TerminateTasks);
                }
            }

            var normalTasks = NormalTasks;
            foreach (SequenceTask task in normalTasks)
            {
                task.StopCalculation();
            }
        }

        /// <summary>
        /// Marks every task, not only the given ones, with StopInitAndTerminate before stopping the
        /// given tasks; StartCalc clears the mark at the next start.
        /// </summary>
        private void StopInitOrTerminateTasks(List<SequenceTask> tasks)
        {
            foreach (SequenceTask task in Tasks)
            {
                task.StopInitAndTerminate = true;
            }
            foreach (SequenceTask task in tasks)
            {
                task.StopCalculation();
            }
        }

        #endregion
    }
}
