/*
 * Runs a delegate on the calling thread so that another thread can cut it short with Thread.Abort,
 * passing this instance as the abort state. Execute and Abort share a lock that guards
 * executingThread and aborting. Execute drops the lock while the block runs and pulses waiters
 * once it ends.
 */
using System;
using System.Security.Permissions;

namespace Solrilor.Utils
{
	public class AbortableBlockThreadAbort : IAbortableBlock
	{
		readonly object lockObject = new object();
		System.Threading.Thread executingThread = null;
		bool aborting = false;
		
		public bool Execute(AbortableCodeBlock abortableCodeBlock)
		{
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				if (executingThread != null)
				{
					// fail if this method was called recursively or from multiple threads
					throw new System.InvalidOperationException("Execute must not be called recursively or by multiple threads");
				}
				
				bool aborted = false;
				
				try
				{
					executingThread = System.Threading.Thread.CurrentThread;
					aborting = false;
					
					try
					{
						// Releasing the lock lets Abort acquire it while the block runs.
						System.Threading.Monitor.Exit(lockObject);
						abortableCodeBlock();
					}
					finally
					{
						System.Threading.Monitor.Enter(lockObject);
						executingThread = null;
						System.Threading.Monitor.PulseAll(lockObject);
					}
				}
				catch (System.Threading.ThreadAbortException ex)
				{
					// Only aborts tagged with this instance are swallowed and reset; any other
					// abort keeps propagating.
					if (ex.ExceptionState == this)
					{
						// indicate block has been aborted successfully
						aborted = true;
						System.Threading.Thread.ResetAbort();
					}
					else
					{
						// some other code aborted this thread
						throw;
					}
				}
				
				return !aborted;
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}
		
		public bool Abort(bool wait)
		{
			System.Threading.Monitor.Enter(lockObject);
			try
			{
				if (executingThread != null)
				{
					if (!aborting)
					{
						executingThread.Abort(this);
						aborting = true;
					}
					
					if (wait)
					{
						// Wait releases the lock until Execute's finally pulses after the block
						// ends.
						System.Threading.Monitor.Wait(lockObject);
					}
					
					return true;
				}
				else
				{
					return false;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(lockObject);
			}
		}
	}
}
