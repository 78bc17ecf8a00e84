using System;
using System.Threading;

namespace Solrilor.Utils
{
	/// <summary>
	/// Runs a job every interval until it returns true or the job is disposed. A job started on
	/// the UI thread runs on the UI thread.
	/// </summary>
	public class TaskTimerJob : IDisposable
	{
		private readonly Func<bool> _job;
		private readonly int _interval;
		private readonly SynchronizationContext _context;
		private readonly Timer _timer;
		private bool _disposed;

		public TaskTimerJob(int intervalMilliseconds, Func<bool> job)
		{
			_job = job;
			_interval = intervalMilliseconds;
			_context = SynchronizationContext.Current;
			_timer = new Timer(state =>
			{
				if (_context != null)
					_context.Post(s => Run(), null);
				else
					Run();
			}, null, _interval, Timeout.Infinite);
		}

		private void Run()
		{
			if (_disposed)
				return;
			if (_job())
				Dispose();
			else
				lock (_timer)
				{
					// The next run is timed from the end of this one, so runs never overlap.
					if (!_disposed)
						_timer.Change(_interval, Timeout.Infinite);
				}
		}

		public void Dispose()
		{
			lock (_timer)
			{
				_disposed = true;
				_timer.Dispose();
			}
		}
	}
}
