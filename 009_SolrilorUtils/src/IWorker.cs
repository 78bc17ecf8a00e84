using System;
using System.ComponentModel;
using System.Threading;

namespace Solrilor.Utils
{
    /// <summary>
    /// Background work with progress reports and cancellation, shaped like a BackgroundWorker.
    /// DoWork runs on the worker thread; long work checks IsCancellationRequested or calls
    /// ThrowIfCancellationRequested.
    /// </summary>
    public interface IWorker : IDisposable
    {
        event EventHandler<DoWorkEventArgs> DoWork;

        event EventHandler<ProgressChangedEventArgs> ProgressChanged;

        event EventHandler<RunWorkerCompletedEventArgs> RunWorkerCompleted;

        /// <summary>
        /// Raised by CancelAsync.
        /// </summary>
        event EventHandler CancelWork;

        bool IsCancellationRequested { get; }

        bool IsBusy { get; }

        /// <summary>
        /// True while the work or its RunWorkerCompleted handlers run.
        /// </summary>
        bool IsRunning { get; }

        CancellationTokenSource TokenSource { get; set; }

        void StartAsync();

        void StartAsync(object data);

        void StartAsync(object data, CancellationTokenSource tokenSource);

        void CancelAsync();

        bool CancellationRequested();

        void ThrowIfCancellationRequested();

        void ReportProgress(int percent);

        void ReportProgress(string message);
    }
}
