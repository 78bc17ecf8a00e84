/*
 * Implements IWorker as a no-op: start, cancel and progress calls do nothing, every status
 * property and CancellationRequested report false, and the three work events plus CancelWork are
 * declared but never raised here. The only state is a CancellationTokenSource exposed through
 * TokenSource.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Solrilor.Utils
{
    public class FakeWorker : IWorker, IDisposable
    {
        private CancellationTokenSource _token = new CancellationTokenSource();

        public event EventHandler<DoWorkEventArgs> DoWork;
        public event EventHandler<ProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<RunWorkerCompletedEventArgs> RunWorkerCompleted;
        public event EventHandler CancelWork;

        public bool IsCancellationRequested => false;

        public bool IsBusy => false;

        public bool IsRunning => false;

        public CancellationTokenSource TokenSource
        {
            get => _token;
            // Disposes the current source before replacing it, and substitutes a fresh source when
            // given null, so the getter never returns null.
            set
            {
                if (_token != null)
                {
                    _token.Dispose();
                }
                _token = value;
                if (_token == null)
                {
                    _token = new CancellationTokenSource();
                }
            }
        }


        public void CancelAsync()
        {
        }

        public bool CancellationRequested()
        {
            return false;
        }

        /// <summary>
        /// Dispose leaves the held token source undisposed.
        /// </summary>
        public void Dispose()
        {
        }

        public void ReportProgress(int percent)
        {
        }

        public void ReportProgress(string message)
        {
        }

        public void ReportProgress(object data)
        {
        }

        public void StartAsync()
        {
        }

        public void StartAsync(object data)
        {
        }

        /// <summary>
        /// The supplied token source is not stored, so TokenSource is unaffected.
        /// </summary>
        public void StartAsync(object data, CancellationTokenSource tokenSource)
        {
        }

        public void ThrowIfCancellationRequested()
        {
        }
    }
}
