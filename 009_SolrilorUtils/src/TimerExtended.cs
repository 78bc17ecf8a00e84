using System;
using System.Threading;

namespace Solrilor.Utils
{
	/// <summary>
	/// A repeating timer that also tells how long it is until it elapses next. Elapsed is raised
	/// on a thread-pool thread with the timer as sender.
	/// </summary>
	public class TimerExtended : IDisposable
	{
		private readonly Timer _timer;
		private DateTime _nextElapse;
		private bool _running;

		public TimerExtended()
		{
			_timer = new Timer(state =>
			{
				_nextElapse = DateTime.UtcNow + Interval;
				EventHandler elapsed = Elapsed;
				if (elapsed != null)
					elapsed(this, EventArgs.Empty);
			});
		}

		public event EventHandler Elapsed;

		public TimeSpan Interval { get; set; }

		/// <summary>
		/// The time until the next Elapsed; the whole Interval while the timer is stopped.
		/// </summary>
		public TimeSpan TimeLeft
		{
			get
			{
				if (!_running)
					return Interval;
				TimeSpan left = _nextElapse - DateTime.UtcNow;
				return left > TimeSpan.Zero ? left : TimeSpan.Zero;
			}
		}

		public void Start()
		{
			_running = true;
			_nextElapse = DateTime.UtcNow + Interval;
			_timer.Change(Interval, Interval);
		}

		public void Stop()
		{
			_running = false;
			_timer.Change(Timeout.Infinite, Timeout.Infinite);
		}

		public void Dispose()
		{
			_running = false;
			_timer.Dispose();
		}
	}
}
