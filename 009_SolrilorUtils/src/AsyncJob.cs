using System;
using System.ComponentModel;
using System.Threading;

namespace Solrilor.Utils
{
    /// <summary>
    /// Async work item with callbacks that are given on worker thread
    /// </summary>
    public abstract class AsyncJob : IAsyncJob, IComponent, IDisposable
    {
        private delegate void RaiseEventsCallback();

        /// <summary>
        /// Also serves as the disposed marker. IDisposable.Dispose sets it to null, after which
        /// Start, Abort and the AbortableBlockExecuter setter throw ObjectDisposedException.
        /// </summary>
        private object lockObject;

        private ISynchronizeInvoke synchronizingObject;

        private IAbortableBlock abortableBlockExecuter;
        private ThreadPriority priotity;

        /// <summary>
        /// True from a successful Start until events are raised or Dispose runs. It is only read or
        /// written under lockObject.
        /// </summary>
        private bool running;
        private bool abort;

        /// <summary>
        /// Executed on worker thread
        /// </summary>
        protected abstract void JobProc();

        /// <summary>
        /// Constructor of abstract class.
        /// </summary>
        public AsyncJob()
        {
            priotity = ThreadPriority.Normal;
            lockObject = new object();
            abortableBlockExecuter = null;
            running = false;
        }
        /// <summary>
        /// Sets or gets the thread priority.
		/// Must be set before starting execution.
        /// </summary>
        public ThreadPriority Priotity
        {
            set
            {
                priotity = value;
            }
            get
            {
                return priotity;
            }
        }

        /// <summary>
        /// Sets or gets the IAbortableMethodExecuter used for RunWorkerThread.
        /// Must be set before starting execution.
        /// </summary>
        public IAbortableBlock AbortableBlockExecuter
        {
            get
            {
                return abortableBlockExecuter;
            }
            set
            {
                if (lockObject == null) throw new ObjectDisposedException("AsyncJob");
                lock (lockObject)
                {
                    if (running) throw new InvalidOperationException("Job already running");
                    abortableBlockExecuter = value;
                }
            }
        }

        /// <summary>
        /// Start job method progress on worker thread.
        /// </summary>
        public virtual void Start()
        {
            if (lockObject == null) throw new ObjectDisposedException("AsyncJob");
            lock (lockObject)
            {
                if (running) throw new InvalidOperationException("Job already running");
                // A job started without an executer uses a new AbortableBlockPoll, which is kept
                // for later runs.
                if (abortableBlockExecuter == null) abortableBlockExecuter = new AbortableBlockPoll();
                if (!ThreadPool.QueueUserWorkItem(new WaitCallback(WorkProc))) throw new InvalidOperationException("Unable to queue job");
                // Set while still holding the lock, so WorkProc cannot take the lock and see
                // running false before this line runs.
                running = true;
            }
        }

        /// <summary>
        /// Abort asynchronous progress on worker thread.
        /// </summary>
        public virtual void Abort()
        {
            if (lockObject == null) throw new ObjectDisposedException("AsyncJob");
            lock (lockObject)
            {
                if (running)
                {
                    abort = true;
                    // Only a running job is signalled. The event raised later depends on what
                    // Execute returns, not on this flag.
                    abortableBlockExecuter.Abort(false);
                }
            }
        }

        //---------------------------------------

        /// <summary>
        /// Occurs on calling thread when work is completed normally or not.
        /// Also if work method raises exception (the exception is not rethrown).
        /// </summary>
        public event EventHandler JobCompleted;

        /// <summary>
        /// Occurs on calling thread if work method gives opportunity to abort and was interrupted by Abort method.
        /// Note: a work method may finish normally even if JobAborted was called due to thread schedule.
        /// </summary>
        public event EventHandler JobAborted;

        /// <summary>
        /// Optional. When set all events above will occur always on this object thread
        /// </summary>
        /// <value>The synchronizing object.</value>
        public ISynchronizeInvoke SynchronizingObject
        {
            get
            {
                return synchronizingObject;
            }
            set
            {
                synchronizingObject = value;
            }
        }

        private void RaiseEvents()
        {
            // Clearing running under the lock means at most one event is raised per run, and none
            // after Dispose. It also lets a JobCompleted handler call Start again.
            lock (lockObject)
            {
                if (!running) return;
                running = false;
            }

            EventHandler eventHandler = abort ? JobAborted : JobCompleted;
            if (eventHandler != null) eventHandler(this, EventArgs.Empty);
        }

        private void WorkProc(object stateInfo)
        {
			ThreadPriority originalThreadPriority = Thread.CurrentThread.Priority;
			// Pool threads are reused, so the original priority is restored in finally even when
			// JobProc throws.
			Thread.CurrentThread.Priority = priotity;
			bool completed;
			try
			{
				completed = abortableBlockExecuter.Execute(new AbortableCodeBlock(JobProc));
			}
			catch (Exception)
			{
				completed = true;
			}
			finally
			{
				Thread.CurrentThread.Priority = originalThreadPriority;
			}

            object syncRoot = lockObject;
            if (syncRoot == null) return;
            lock (syncRoot)
            {
                // Dispose has already cleared running, so no events are raised for a disposed job.
                if (!running) return;
                // A job that finishes despite Abort reports JobCompleted.
                abort = !completed;
            }

            ISynchronizeInvoke so = SynchronizingObject;
			// Without a synchronizing object, the events run on the pool thread.
			if (so != null && so.InvokeRequired)
			{
				// Invoke could be interrupted by ThreadAbortException when so or RaiseErrors has active Lock(Invoke) 
				try
				{
					so.Invoke(new RaiseEventsCallback(RaiseEvents), null);
				}
				catch (Exception)
				{
				}
			}
			else
			{
				RaiseEvents();
			}
		}

	//-----

		/// <summary>
		/// Occurs after Dispose is called.
		/// </summary>
		public event EventHandler Disposed = null;

		/// <summary>
		/// Implements IComponent.Site.
		/// </summary>
		ISite IComponent.Site
		{
			get
			{
				return site;
			}
			set
			{
				site = value;
			}
		}
		private ISite site = null;


		/// <summary>
		/// Raises OnDisposed. Safe to be called at any time.
		/// </summary>
		void IDisposable.Dispose()
		{
			if (lockObject != null)
			{
				lock (lockObject)
				{
					if (running)
					{
						abort = true;
						// We cannot leave with a running task!
						running = false;
						abortableBlockExecuter.Abort(false);
					}
				}
				// Nulling the lock object makes a second Dispose call a no-op.
				lockObject = null;
				// Disposed is raised outside the lock.
				if (Disposed != null) Disposed(this, EventArgs.Empty);
			}
		}
    }
}
