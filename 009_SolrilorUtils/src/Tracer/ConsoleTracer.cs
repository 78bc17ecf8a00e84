/*
 * Trace listener that writes each formatted message to standard error, one line at a time.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace Solrilor.Utils.Tracer
{
	public class ConsoleTracer : MultiLineTraceListener
	{
		#region Constructors
		
		/// <summary>
		/// A flush delay of -1 means QueueFlush never schedules a flush; output is flushed only by
		/// an explicit Flush or Close.
		/// </summary>
		public ConsoleTracer() : base(-1) { }

		#endregion
		
		#region Properties

		public override bool IsThreadSafe { get { return true; } }

		#endregion

		protected override void WriteMessage(String source, TraceEventType eventType, ICollection<String> message)
		{
			// Locking Console.Error keeps the lines of one message together when several threads
			// trace at once.
			lock(Console.Error)
			{
				foreach(String line in message)
				{
					Console.Error.WriteLine(line);
				}
			}
		}

		protected override void FlushOutput() { Console.Error.Flush(); }
	}
}
