/*
 * Named events pair FireEvent with WaitOnTask through a dictionary guarded by one lock object. A
 * fired event is remembered until a waiter consumes it, and a waiter polls every 100 ms until the
 * event fires, checking its task context for cancellation on each poll. Lock variables are
 * one-slot semaphores registered by name and disposed together in Dispose.
 */
using System;
using System.Collections.Generic;
using Solrilor.Experiment;
using Solrilor.FormulaEditor;
using Solrilor.FormulaInterface;
using System.Threading;
using Solrilor.Utils.Services;
using System.Collections.Concurrent;

namespace Solrilor.MeasurementFlowControl
{
    /// <summary>
    /// This class contains all variables which are shared between all measurement control sequences. Or
    /// it contains global Mpc-specific information and the current synchronization context of the root task.
    /// </summary>
    public class GlobalSequenceContext : IDisposable
    {
        IMfcExternals _mfcExternals;
        SequenceManager _manager;
        SynchronizationContext _synchronizationContext;
        bool _runFast;
        /// <summary>
        /// Guards _waitOnTasks and is also handed out through LockObject.
        /// </summary>
        private readonly object _lockObject = new Object();
        /// <summary>
        /// Event id to flag: true means a waiter is registered and the event has not fired yet;
        /// false means it fired and is waiting to be consumed.
        /// </summary>
        private Dictionary<string, bool> _waitOnTasks = new Dictionary<string, bool>();
        private Dictionary<string, int> _incrementedFilenames = new Dictionary<string, int>();
        private Dictionary<string, FormulaMemoryObject> _memoryVariables = new Dictionary<string, FormulaMemoryObject>();
        private IServiceProvider _serviceProvider = new ServiceLocator();
        private ConcurrentDictionary<string, SemaphoreSlim> _lockVariables = new ConcurrentDictionary<string, SemaphoreSlim>();

        public GlobalSequenceContext(SequenceManager manager, IMfcExternals mpcExternals, SynchronizationContext context)
        {
            Manager = manager;
            MfcExternals = mpcExternals;
            SynchronizationContext = context;
        }

        public object LockObject
        {
            get { return _lockObject; }
        }

        public SequenceManager Manager
        {
            get { return _manager; }
            private set { _manager = value; }
        }

        public IMfcExternals MfcExternals
        {
            get { return _mfcExternals; }
            private set { _mfcExternals = value; }
        }

        public SynchronizationContext SynchronizationContext
        {
            get { return _synchronizationContext; }
            set { _synchronizationContext = value; }
        }

        public IExternFormulaEditor ExternFormula
        {
            // Reaches the formula editor through Manager.MpcExternals, not through the
            // MfcExternals passed to the constructor.
            get { return Manager.MpcExternals.FormulaEditorManager.ExternFormulaElements; }
        }

        public Plots.IExternDisplayElements ExternDisplay
        {
            get { return Manager.MpcExternals.FormulaEditorManager.ExternDisplayElements; }
        }

        public Dictionary<string, int> IncrementedFilenames
        {
            get { return _incrementedFilenames; }
            private set { _incrementedFilenames = value; }
        }

        public Dictionary<string, FormulaMemoryObject> MemoryVariables
        {
            get { return _memoryVariables; }
            private set { _memoryVariables = value; }
        }

        public bool RunFast
        {
            get { return _runFast; }
            set { _runFast = value; }
        }

        public IServiceProvider ServiceProvider
        {
            get { return _serviceProvider; }
            internal set { _serviceProvider = value; }
        }

        public bool EnableDebug { get; set; }
        
        public void Dispose()
        {
            // Disposes each registered semaphore and then empties the map, so GetLockVariable
            // afterwards throws KeyNotFoundException for every name.
            foreach (var item in _lockVariables.Keys)
            {
                var semaphore = _lockVariables[item];
                semaphore.Dispose();
            }
            _lockVariables.Clear();
        }

        public void WaitOnTask(TaskContext ctx, string eventId)
        {
            // True here means the event has not fired yet, so the loop below keeps polling.
            bool hasTaskFinished = true;

            lock (_lockObject)
            {
                if (!_waitOnTasks.ContainsKey(eventId))
                {
                    _waitOnTasks.Add(eventId, true);
                }
                else
                {
                    // An existing false entry means FireEvent ran before this call, so the loop is
                    // skipped and the entry is consumed at once.
                    hasTaskFinished = _waitOnTasks[eventId];
                }
            }
            
            while (hasTaskFinished)
            {
                Thread.Sleep(100);

                lock (_lockObject)
                {
                    // A missing entry means the event fired and another waiter consumed it.
                    _waitOnTasks.TryGetValue(eventId, out hasTaskFinished);
                }

                // Gives the task context a chance to stop the wait between polls.
                ctx.CheckForCancellation();
            }

            lock (_lockObject)
            {
                // Removing the entry consumes the event; the next WaitOnTask with this id waits
                // again until another FireEvent.
                _waitOnTasks.Remove(eventId);
            }
        }

        public void FireEvent(string eventId)
        {
            lock (_lockObject)
            {
                if (!_waitOnTasks.ContainsKey(eventId))
                {
                    // Firing before anyone waits stores false, so a later WaitOnTask returns
                    // without polling.
                    _waitOnTasks.Add(eventId, false);
                }
                else
                {
                    _waitOnTasks[eventId] = false;
                }
            }
        }

        public void RegisterLockVariable(string variable)
        {
            // A name already registered keeps its existing semaphore; the new one is discarded.
            _lockVariables.TryAdd(variable, new SemaphoreSlim(1, 1));
        }

        public SemaphoreSlim GetLockVariable(string variable)
        {
            // Throws KeyNotFoundException for a name that was never registered;
            // ContainsLockVariable can check first.
            return _lockVariables[variable];
        }

        public bool ContainsLockVariable(string variable)
        {
            return _lockVariables.ContainsKey(variable);
        }
    }
}
