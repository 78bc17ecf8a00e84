using System;

namespace Solrilor.Utils
{
    /// <summary>
    /// Async work item callbacking a work method
    /// Then use events from AsyncJob to synchronize GUI or use Job-Framework
    /// </summary>

    public class AsyncCallbackJob : AsyncJob
    {
        /// <summary>
        /// Read when the job runs, not when it starts. JobProc is sealed, so work comes only from
        /// this callback.
        /// </summary>
        private JobCallback jobCallback;

        public AsyncCallbackJob()
        {
        }

        public AsyncCallbackJob(JobCallback jobCallback)
        {
            this.jobCallback = jobCallback;
        }

        /// <summary>
        /// A callback that is to be executed, can be anonymous also
        /// </summary>
        public JobCallback JobCallback
        {
            get
            {
                return jobCallback;
            }
            set
            {
                jobCallback = value;
            }
        }

        /// <summary>
        /// Starts work on the worker thread.
        /// </summary>
        public override void Start()
        {
            // Checked here so a missing callback fails on the calling thread instead of inside the
            // worker.
            if (jobCallback == null)
            {
                throw new InvalidOperationException("JobCallback must be set before calling Start");
            }
            base.Start();
        }

        /// <summary>
        /// Sets the job callback and starts work on the worker thread.
        /// </summary>
        public void Start(JobCallback jobCallback)
        {
            this.jobCallback = jobCallback;
            Start();
        }

        protected sealed override void JobProc()
        {
            jobCallback();
        }
    }
}
