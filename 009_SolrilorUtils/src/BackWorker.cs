using System;
using System.ComponentModel;
using System.Threading;

namespace Solrilor.Utils
{
    /// <summary>
    /// This class helps to simplify the procedure of creating a BackgroundWorker on a form.
    /// Form BackgroundWorker and helps to work with events and check if form is disposed while work is doing or similar.
    /// </summary>
    public class BackWorker : IWorker, IDisposable
    {
        /// <summary>
        /// Set on the worker thread in DoWork and cleared after the RunWorkerCompleted handlers.
        /// IsRunning therefore stays true during those handlers, when IsBusy is already false.
        /// </summary>
        private bool _isRunning;

        /// <summary>
        /// The _worker
        /// </summary>
        BackgroundWorker _worker = new BackgroundWorker();

        /// <summary>
        /// The _token
        /// </summary>
        CancellationTokenSource _token = new CancellationTokenSource();

        /// <summary>
        /// Initializes a new instance of the <see cref="BackWorker"/> class.
        /// </summary>
        public BackWorker()
        {
            // Both flags are required, because ReportProgress and CancelAsync throw
            // InvalidOperationException on a BackgroundWorker without them.
            _worker.WorkerReportsProgress = true;
            _worker.WorkerSupportsCancellation = true;

            _worker.DoWork += _worker_DoWork;
            _worker.ProgressChanged += _worker_ProgressChanged;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BackWorker"/> class.
        /// </summary>
        /// <param name="worker">The worker.</param>
        public BackWorker(BackgroundWorker worker)
        {
            // The supplied worker keeps its own settings. It must allow progress reporting and
            // cancellation for ReportProgress and CancelAsync to work.
            this._worker = worker;
            this._worker.DoWork += _worker_DoWork;
            this._worker.ProgressChanged += _worker_ProgressChanged;
            this._worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
        }

        #region PROPERTIES

        /// <summary>
        /// Gets a value indicating whether [cancellation requested].
        /// </summary>
        /// <value><c>true</c> if [cancellation requested]; otherwise, <c>false</c>.</value>
        public bool IsCancellationRequested
        {
            get
            {
                // Either the worker's cancel flag or the token source counts as a request.
                return _worker.CancellationPending || (_token != null && _token.IsCancellationRequested);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is busy.
        /// </summary>
        /// <value><c>true</c> if this instance is busy; otherwise, <c>false</c>.</value>
        public bool IsBusy
        {
            get
            {
                return _worker.IsBusy;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is running.
        /// </summary>
        /// <value><c>true</c> if this instance is running; otherwise, <c>false</c>.</value>
        public bool IsRunning
        {
            get
            {
                return _isRunning || IsBusy;
            }
            private set
            {
                _isRunning = value;
            }
        }

        /// <summary>
        /// Gets or sets the token source.
        /// </summary>
        /// <value>The token source.</value>
        public CancellationTokenSource TokenSource
        {
            get { return _token; }
            set
            {

                // The previous source is disposed, so a source handed in is owned from then on and
                // must not be reused once replaced.
                if (_token != null) _token.Dispose();
                _token = value;
                // Null is replaced by a fresh source, which keeps _token non-null.
                if (_token == null) _token = new CancellationTokenSource();
            }
        }

        #endregion

        #region EVENTS

        /// <summary>
        /// Occurs when [do work].
        /// </summary>
        public event EventHandler<DoWorkEventArgs> DoWork;

        /// <summary>
        /// Occurs when [progress changed].
        /// </summary>
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        /// <summary>
        /// Occurs when [run worker completed].
        /// </summary>
        public event EventHandler<RunWorkerCompletedEventArgs> RunWorkerCompleted;
        /// <summary>
        /// Occurs when [cancel work].
        /// </summary>
        public event EventHandler CancelWork;

        /// <summary>
        /// Handles the DoWork event of the _worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            IsRunning = true;
            // Handlers receive this wrapper as sender, not the BackgroundWorker.
            if (DoWork != null) DoWork(this, e);
        }

        /// <summary>
        /// Handles the ProgressChanged event of the _worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ProgressChangedEventArgs"/> instance containing the event data.</param>
        void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressChanged != null) ProgressChanged(this, e);
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the _worker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (RunWorkerCompleted != null) RunWorkerCompleted(this, e);
            // Cleared only after the handlers, so code in them still sees IsRunning true.
            IsRunning = false;
        }
        #endregion

        #region IBackWorker Members

        /// <summary>
        /// Call if you are not using this anymore.
        /// </summary>
        public void Dispose()
        {
            // Only unhooks the handlers; the worker and the token source are not disposed.
            _worker.DoWork -= _worker_DoWork;
            _worker.ProgressChanged -= _worker_ProgressChanged;
            _worker.RunWorkerCompleted -= _worker_RunWorkerCompleted;
        }

        /// <summary>
        /// Starts the asynchronous.
        /// </summary>
        public void StartAsync()
        {
            StartAsync(null);
        }

        /// <summary>
        /// Starts the asynchronous.
        /// </summary>
        /// <param name="data">Some user-data which can be anything</param>
        public void StartAsync(object data)
        {
            // Each start gets a new token source, so a cancel from an earlier run does not carry
            // over.
            StartAsync(data, new CancellationTokenSource());
        }

        /// <summary>
        /// Starts the asynchronous.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <param name="tokenSource">The token source.</param>
        public void StartAsync(object data, CancellationTokenSource tokenSource)
        {
            // Swapped in before the run starts, so DoWork already sees the new token.
            TokenSource = tokenSource;
            _worker.RunWorkerAsync(data);
        }
        /// <summary>
        /// Cancels this instance.
        /// </summary>
        public void CancelAsync()
        {
            _worker.CancelAsync();
            if (_token != null) _token.Cancel();
            // CancelWork is raised on the thread that calls CancelAsync.
            if (CancelWork != null) CancelWork(this, EventArgs.Empty);
        }

        /// <summary>
        /// Return true if cancel is requested
        /// </summary>
        /// <returns></returns>
        public bool CancellationRequested()
        {
            return IsCancellationRequested;
        }

        /// <summary>
        /// Throws if cancellation already requested.
        /// </summary>
        public void ThrowIfCancellationRequested()
        {
            if (IsCancellationRequested)
            {
                // Thrown inside DoWork, this surfaces as RunWorkerCompletedEventArgs.Error, as an
                // AbortException rather than an OperationCanceledException.
                throw new AbortException();
            }
        }

        /// <summary>
        /// Reports the progress to 0-100%.
        /// </summary>
        /// <param name="percent">If set to 0-100</param>
        public void ReportProgress(int percent)
        {
            // Progress reported after a cancel request is dropped silently.
            if (!IsCancellationRequested)
            {
                _worker.ReportProgress(percent);
            }
        }

        /// <summary>
        /// Reports the progress.
        /// </summary>
        /// <param name="message">The message.</param>
        public void ReportProgress(string message)
        {
            if (!IsCancellationRequested)
            {
                // Text-only progress reports 0 percent and passes the message as UserState.
                _worker.ReportProgress(0, message);
            }
        }
        #endregion
    }
}
