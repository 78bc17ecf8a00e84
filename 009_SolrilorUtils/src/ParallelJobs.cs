using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace Solrilor.Utils
{
	/// <summary>
    /// Multiple work items executed in parallel.
    /// </summary>
    /// <remarks>
    /// Works as such that a thread pool is filled with a number of jobs and then updated
    /// and new elements from the queue appended when some threads finished.
    /// </remarks>
	public class ParallelJobs : IAsyncJob
    {

        /// <summary>
        /// Guards runningExecuters and pendingJobs. Both event handlers take it, and they run on
        /// executer threads or on the synchronizing object's thread.
        /// </summary>
        private readonly object lockObject;
        private readonly AsyncCallbackJob[] executers;
        /// <summary>
        /// Number of executers currently holding a job; the group events fire when it drops back to
        /// zero.
        /// </summary>
        private int runningExecuters;
        private bool anyAborted;

        /// <summary>
        /// A queue of unstarted jobs.
        /// </summary>
        private readonly Queue<JobCallback> pendingJobs;

        /// <summary>
        /// Creates ParallelJobs object with an empty queue.
        /// </summary>
        public ParallelJobs()
            : this(Environment.ProcessorCount, () => new AbortableBlockThreadAbort())
        {
        }

        /// <summary>
        /// Creates an empty queue of jobs.
        /// </summary>
        /// <param name="numParallelJobs">The number of parallel jobs.</param>
        /// <param name="abortableBlockFactory">The abortable block factory.</param>
        public ParallelJobs(int numParallelJobs, AbortableBlockFactory abortableBlockFactory)
        {
            // At least one executer is needed; the default constructor uses one per processor.
            if (numParallelJobs <= 0) throw new ArgumentOutOfRangeException("numParallelJobs");
            this.lockObject = new object();
            this.executers = new AsyncCallbackJob[numParallelJobs];
            this.runningExecuters = 0;
            this.pendingJobs = new Queue<JobCallback>();
            for (int i = 0; i < numParallelJobs; i++)
            {
                this.executers[i] = new AsyncCallbackJob();
                // The factory is called once per executer, so each one gets its own abortable
                // block.
                this.executers[i].AbortableBlockExecuter = abortableBlockFactory();
                this.executers[i].JobCompleted += this.executers_JobCompleted;
                this.executers[i].JobAborted += this.executers_JobAborted;
            }
        }

        /// <summary>
        /// Gets or sets the thread priority.
        /// </summary>
        /// <remarks>
        /// Can only be set before starting the jobs.
        /// </remarks>
        public ThreadPriority Priotity
        {
            get
            {
                // All executers share one priority because the setter writes to every one of them.
                return this.executers[0].Priotity;
            }
            set
            {
                foreach (var executer in this.executers) executer.Priotity = value;
            }
        }

        /// <summary>
        /// Appends jobs to the queue of unstarted jobs.
        /// </summary>
        /// <remarks>
        /// May only be performed if the currently set jobs are finished.
        /// </remarks>
        /// <param name="items">The jobs to append to the queue</param>
        public void AppendJobs(params JobCallback[] items)
        {
            lock (lockObject)
            {
                // The queue may only grow while nothing runs. Jobs left over after an abort stay
                // queued for the next Start.
                if (runningExecuters > 0) throw new InvalidOperationException("Jobs already running");
                foreach (var job in items)
                {
                    this.pendingJobs.Enqueue(job);
                }
            }
        }

        /// <summary>
        /// Starts work on the worker thread.
        /// </summary>
		public void Start()
        {
            int index = 0;
            lock (lockObject)
            {
                anyAborted = false;
                if (runningExecuters > 0) throw new InvalidOperationException("Jobs already running");
                // Starts at most one job per executer, and the rest wait in the queue. With 4
                // executers and 10 jobs, 4 start and 6 wait.
                while (index < executers.Length && this.pendingJobs.Count > 0)
                {
                    runningExecuters++;
                    executers[index].Start(this.pendingJobs.Dequeue());
                    index++;
                }
            }
            // An empty queue completes immediately, on the calling thread and without the
            // synchronizing object.
            if (index == 0)
            {
                if (JobCompleted != null) JobCompleted(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Abort asynchronous work on the worker thread.
        /// </summary>
        public void Abort()
        {
            lock (lockObject)
            {
                // Abort does not clear the queue. An executer whose job still completes normally
                // goes on taking pending jobs.
                anyAborted = true;
                foreach (AsyncCallbackJob executer in executers)
                {
                    executer.Abort();
                }
            }
        }

        /// <summary>
        /// Occurs when all work is completed normally or not.
        /// </summary>
        public event EventHandler JobCompleted;

        /// <summary>
        /// Occurs if all work was aborted.
        /// </summary>
        public event EventHandler JobAborted;

        /// <summary>
        /// Optional. When set all events above will occur always on this object thread
        /// </summary>
        public ISynchronizeInvoke SynchronizingObject
        {
            get
            {
                return executers[0].SynchronizingObject;
            }
            set
            {
                foreach (AsyncCallbackJob executer in executers) executer.SynchronizingObject = value;
            }
        }

        private void executers_JobCompleted(object sender, EventArgs e)
        {
            bool finished;
            lock (lockObject)
            {
                // The finishing executer is reused at once. AsyncJob clears its running flag
                // before raising JobCompleted, so this Start does not throw, and runningExecuters
                // stays unchanged.
                if (this.pendingJobs.Count > 0)
                {
                    var executer = (AsyncCallbackJob)sender;
                    executer.Start(this.pendingJobs.Dequeue());
                    finished = false;
                }
                else
                {
                    finished = (--this.runningExecuters == 0);
                }
            }
            // Events are raised outside the lock. The group reports JobAborted if Abort was called
            // during this run, even when every job completed.
            if (finished)
            {
                if (anyAborted)
                {
                    if (JobAborted != null) JobAborted(this, EventArgs.Empty);
                }
                else
                {
                    if (JobCompleted != null) JobCompleted(this, EventArgs.Empty);
                }
            }
        }

        private void executers_JobAborted(object sender, EventArgs e)
        {
            bool allAborted;
            lock (lockObject)
            {
                // An aborted executer takes no further jobs. When the last running one aborts,
                // JobAborted is raised.
                allAborted = (--runningExecuters == 0);
            }
            if (allAborted && JobAborted != null) JobAborted(this, EventArgs.Empty);
        }

        /// <summary>
        /// Delegate function for constructing new abortable block executor instances.
        /// </summary>
        public delegate IAbortableBlock AbortableBlockFactory();
    }
}
