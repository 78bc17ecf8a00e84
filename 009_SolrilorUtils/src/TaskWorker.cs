using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace Solrilor.Utils
{
    /// <summary>
    /// IWorker that runs DoWork as a Task. ProgressChanged and RunWorkerCompleted are raised on
    /// the SynchronizationContext of the thread that started the work (the UI thread of a form),
    /// or on the worker thread when there is none or the worker was made without it.
    /// </summary>
    public class TaskWorker : IWorker
    {
        private readonly bool _raiseOnStartingContext;
        private readonly bool _longRunning;
        private CancellationTokenSource _token = new CancellationTokenSource();
        private SynchronizationContext _context;
        private volatile bool _isBusy;
        private volatile bool _isRunning;

        public TaskWorker()
            : this("TaskWorker", true, true)
        {
        }

        /// <param name="name">Name of the worker, e.g. for the debugger.</param>
        /// <param name="raiseOnStartingContext">If true, ProgressChanged and RunWorkerCompleted are
        /// raised on the synchronization context of the thread that calls StartAsync.</param>
        /// <param name="longRunning">If true, the work gets a thread of its own instead of a pool
        /// thread.</param>
        public TaskWorker(string name, bool raiseOnStartingContext, bool longRunning)
        {
            Name = name;
            _raiseOnStartingContext = raiseOnStartingContext;
            _longRunning = longRunning;
        }

        public string Name { get; private set; }

        public event EventHandler<DoWorkEventArgs> DoWork;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<RunWorkerCompletedEventArgs> RunWorkerCompleted;
        public event EventHandler CancelWork;

        public bool IsCancellationRequested
        {
            get { return _token != null && _token.IsCancellationRequested; }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
        }

        public bool IsRunning
        {
            get { return _isRunning || _isBusy; }
        }

        /// <summary>
        /// Replacing the source disposes the previous one; null installs a fresh source.
        /// </summary>
        public CancellationTokenSource TokenSource
        {
            get { return _token; }
            set
            {
                if (_token != null) _token.Dispose();
                _token = value ?? new CancellationTokenSource();
            }
        }

        public void StartAsync()
        {
            StartAsync(null);
        }

        public void StartAsync(object data)
        {
            StartAsync(data, new CancellationTokenSource());
        }

        /// <summary>
        /// Throws InvalidOperationException while the previous work is still busy, like
        /// BackgroundWorker.RunWorkerAsync.
        /// </summary>
        public void StartAsync(object data, CancellationTokenSource tokenSource)
        {
            if (_isBusy)
                throw new InvalidOperationException("The worker is busy.");
            TokenSource = tokenSource;
            _context = _raiseOnStartingContext ? SynchronizationContext.Current : null;
            _isBusy = true;
            Task.Factory.StartNew(() => Run(data),
                CancellationToken.None,
                _longRunning ? TaskCreationOptions.LongRunning : TaskCreationOptions.None,
                TaskScheduler.Default);
        }

        private void Run(object data)
        {
            _isRunning = true;
            DoWorkEventArgs args = new DoWorkEventArgs(data);
            Exception error = null;
            try
            {
                DoWork?.Invoke(this, args);
            }
            catch (Exception ex)
            {
                error = ex;
            }
            bool cancelled = args.Cancel || (error is OperationCanceledException) || (error is AbortException && IsCancellationRequested);
            var completed = new RunWorkerCompletedEventArgs(error == null && !cancelled ? args.Result : null, cancelled ? null : error, cancelled);
            Raise(delegate
            {
                _isBusy = false;
                try
                {
                    RunWorkerCompleted?.Invoke(this, completed);
                }
                finally
                {
                    _isRunning = false;
                }
            });
        }

        private void Raise(Action action)
        {
            SynchronizationContext context = _context;
            if (context != null)
                context.Post(state => action(), null);
            else
                action();
        }

        public void CancelAsync()
        {
            if (_token != null) _token.Cancel();
            CancelWork?.Invoke(this, EventArgs.Empty);
        }

        public bool CancellationRequested()
        {
            return IsCancellationRequested;
        }

        /// <summary>
        /// Thrown inside DoWork, the cancellation ends the work as cancelled.
        /// </summary>
        public void ThrowIfCancellationRequested()
        {
            if (IsCancellationRequested)
                throw new AbortException();
        }

        /// <summary>
        /// Progress reported after a cancel request is dropped.
        /// </summary>
        public void ReportProgress(int percent)
        {
            if (!IsCancellationRequested)
                RaiseProgress(new ProgressChangedEventArgs(percent, null));
        }

        /// <summary>
        /// Text-only progress reports 0 percent with the message as UserState.
        /// </summary>
        public void ReportProgress(string message)
        {
            if (!IsCancellationRequested)
                RaiseProgress(new ProgressChangedEventArgs(0, message));
        }

        private void RaiseProgress(ProgressChangedEventArgs e)
        {
            Raise(delegate { ProgressChanged?.Invoke(this, e); });
        }

        /// <summary>
        /// Cancels running work and drops every handler.
        /// </summary>
        public void Dispose()
        {
            if (_isBusy && _token != null) _token.Cancel();
            DoWork = null;
            ProgressChanged = null;
            RunWorkerCompleted = null;
            CancelWork = null;
        }
    }
}
