using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;

namespace Solrilor.Utils
{
	/// <summary>
	/// Calls a method once after a delay. A call added on the UI thread runs on the UI thread.
	/// </summary>
	public static class DelayedDelegate
	{
		// Keeps the timers reachable until they have fired.
		private static readonly HashSet<System.Threading.Timer> _pending = new HashSet<System.Threading.Timer>();

		public static void Add(MethodInvoker method, int delayMilliseconds)
		{
			SynchronizationContext context = SynchronizationContext.Current;
			System.Threading.Timer timer = null;
			timer = new System.Threading.Timer(state =>
			{
				lock (_pending)
				{
					_pending.Remove(timer);
				}
				timer.Dispose();
				if (context != null)
					context.Post(s => method(), null);
				else
					method();
			});
			lock (_pending)
			{
				_pending.Add(timer);
			}
			timer.Change(delayMilliseconds, Timeout.Infinite);
		}
	}
}
