/*
 * Evicts least recently used cache buffers, writing modified ones back through Write when the
 * source is writable, and offers an optional abort callback that makes GetBuffer throw
 * OperationCanceledException.
 */
using System;

namespace Solrilor.SignalProcessing.VirtualArray
{
	public abstract partial class CacheDataSource<T>
	{
		private void TrimBuffersCount(int maxCount)
		{
			while (buffers.Count > maxCount)
			{
				// Index 0 is the least recently used buffer, because GetBuffer moves each hit to
				// the end.
				VirtualArrayBuffer<T> old = buffers[0];

				buffers.RemoveAt(0);
				if (IsReadOnly)
				{
					if (old.Modified)
						throw new InvalidOperationException("Bug: Readonly VirtualArrayBuffer was modified.");
				}
				else
				{
					old.Revoke();
					if (old.Modified)
					{
						Write(old.StartIndex, old.BufferArray, old.Length);
						old.Modified = false;
					}
				}
			}
		}

		private Func<bool> _abortFunc;

		public Func<bool> AbortFunction
		{
			get { return _abortFunc; }
			set { _abortFunc = value; }
		}

		private void ShouldAbort()
		{
			if ((AbortFunction != null) && AbortFunction.Invoke())
			{
				throw new OperationCanceledException();
			}
		}
	}
}
