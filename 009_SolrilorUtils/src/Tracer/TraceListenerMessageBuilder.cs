/*
 * Base trace listener that routes every TraceListener entry point into one abstract
 * WriteMessage(cache, source, type, text). Text from Write and WriteLine is gathered in a shared
 * buffer, together with a TraceEventCache captured when the first piece arrives. That buffer is
 * emitted as a single Information event from source "Trace" before any structured event, or when
 * the listener flushes. The flush delay decides the timing: 0 flushes at once, -1 never schedules
 * a flush, and a positive value arms a one-shot timer. Flush cancels the timer, empties the buffer
 * and then calls FlushOutput. Close flushes, closes the base listener and then calls CloseOutput.
 */
using System.Globalization;
using System.Diagnostics;
using System.Threading;
using System.Text;
using System;

namespace Solrilor.Utils.Tracer
{
	public abstract class TraceListenerMessageBuilder : TraceListener
	{
		private Int32 flushDelay;
		private Timer flushTimer;
		private Boolean flushPending;
		private StringBuilder textMessageBuffer;
		private TraceEventCache textTraceCache;

        public TraceListenerMessageBuilder(Int32 flushDelay) : base()
		{
            // With only DateTime enabled, MultiLineTraceListener uses its compact header by
            // default.
            this.TraceOutputOptions	= TraceOptions.DateTime;

            this.flushDelay 		= flushDelay;
            // The timer is created disarmed; only QueueFlush arms it, and its callback runs on a
            // thread-pool thread.
            this.flushTimer			= new Timer(this.DelayedFlush, null, Timeout.Infinite, Timeout.Infinite);
            this.flushPending      = false;

            this.textMessageBuffer	= new StringBuilder();
            this.textTraceCache	  	= null;
		}

		public override void Close()
		{
			// Buffered text must be written before CloseOutput releases the output.
			Flush();
			base.Close();
			CloseOutput();
		}

		protected override void Dispose(Boolean disposing)
		{
			this.flushTimer.Dispose();
			base.Dispose(disposing);
		}

		public override void Fail(String message) { this.Fail(message, null); }

        public override void Fail(String message, String detailMessage)
        {
            // Every structured entry point empties the text buffer first, so earlier Write text
            // appears before this event.
            FlushTextMessageBuffer();
            StringBuilder messageBuilder = new StringBuilder();
            messageBuilder.Append(@"Fail");
            messageBuilder.Append(@" ");
            messageBuilder.Append(message);
            if (detailMessage != null)
            {
                messageBuilder.Append(@" ");
                messageBuilder.Append(detailMessage);
            }
            // Fail skips the Filter and writes a Critical event from source "Trace"; Fail("x",
            // "y") writes "Fail x y".
            this.WriteMessage(new TraceEventCache(), @"Trace", TraceEventType.Critical, messageBuilder.ToString());
        }

		protected virtual void FlushOutput() { }
		
		public override void Flush()
		{
			// The timer object also serves as the lock that guards flushPending.
			lock( this.flushTimer )
			{
				if( this.flushPending )
				{
					this.flushPending = false;
					this.flushTimer.Change( Timeout.Infinite, Timeout.Infinite );
				}
			}

			FlushTextMessageBuffer();
			FlushOutput();
		}

        private void InternalTraceData(TraceEventCache eventCache, String source, TraceEventType eventType, Int32 id, params Object[] data)
        {
            FlushTextMessageBuffer();
            // A null Filter means every event is traced.
            if ((this.Filter == null) ||
                this.Filter.ShouldTrace(eventCache, source, eventType, id, null, null, null, data))
            {
                StringBuilder messageBuilder = new StringBuilder();
                if (data != null)
                {
                    // Each entry goes on its own line and a null entry becomes "!NULL!"; data
                    // {"a", 5, null} gives "a\n5\n!NULL!\n".
                    foreach (Object entry in data)
                    {
                        if (entry != null)
                        {
                            String entryStr = entry as String;
                            if (null == entryStr) { entryStr = entry.ToString(); }
                            messageBuilder.Append(entryStr);
                            if (!entryStr.EndsWith("\n")) messageBuilder.Append('\n');
                        }
                        else
                        {
                            messageBuilder.Append("!NULL!");
                            messageBuilder.Append('\n');
                        }
                    }
                }

                WriteMessage(eventCache, source, eventType, messageBuilder.ToString());
            }
        }
		
		/// <summary>
		/// The single object is wrapped in a one-element params array.
		/// </summary>
		public override void TraceData(TraceEventCache eventCache, String source, TraceEventType eventType, Int32 id, Object data)
        { InternalTraceData(eventCache, source, eventType, id, data); }

        public override void TraceData(TraceEventCache eventCache, String source, TraceEventType eventType, Int32 id, params Object[] data)
        { InternalTraceData(eventCache, source, eventType, id, data); }

        public override void TraceEvent(TraceEventCache eventCache, String source, TraceEventType eventType, Int32 id)
        {
            // An event without a message is written with empty text.
            TraceEvent(eventCache, source, eventType, id, String.Empty );
        }
		
        public override void TraceEvent(TraceEventCache eventCache, String source, TraceEventType eventType, Int32 id, String message)
        {
            FlushTextMessageBuffer();
            if ((this.Filter == null) ||
                this.Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
            {
                WriteMessage(eventCache, source, eventType, message);
            }
        }

        public override void TraceEvent(TraceEventCache eventCache, String source, TraceEventType eventType, Int32 id, String format, params Object[] args)
        {
            FlushTextMessageBuffer();
            if ((this.Filter == null) ||
                this.Filter.ShouldTrace(eventCache, source, eventType, id, format, args, null, null))
            {
                // A null args array writes the format as it is; an empty one still goes through
                // String.Format, so braces in the format must be escaped.
                WriteMessage(eventCache, source, eventType, (args == null) ? format : String.Format(CultureInfo.InvariantCulture, format, args)); 
            }
        }

		/// <summary>
		/// No Filter check is made here; the related activity id is appended to the message.
		/// </summary>
		public override void TraceTransfer(TraceEventCache eventCache, String source, Int32 id, String message, Guid relatedActivityId)
		{
			FlushTextMessageBuffer();
			WriteMessage(eventCache, source, TraceEventType.Transfer, message + ", relatedActivityId=" + relatedActivityId);
		}

		#region Private methods
		
		private Boolean IsEnabled(TraceOptions opts)
        {
            return (this.TraceOutputOptions & opts) != 0;
        }


        private void DelayedFlush(Object state)
        {
			Flush();
        }

        /// <summary>
        /// With a delay of 100, the first call arms the timer and marks the flush pending, and
        /// later calls before it fires do nothing; the flush therefore happens 100 ms after the
        /// first queued message instead of being pushed back by each new one.
        /// </summary>
        protected void QueueFlush()
        {
			if( this.flushDelay == 0 )
				Flush();
			else if( this.flushDelay != -1 )
				lock( this.flushTimer )
					if( ! this.flushPending )
					{
						this.flushTimer.Change( this.flushDelay, Timeout.Infinite );
						this.flushPending = true;
					}
        }
		
        protected abstract void WriteMessage(TraceEventCache eventCache, String source, TraceEventType eventType, String text);
				
		/// <summary>
		/// The cache is captured when the first piece of buffered text arrives, so the emitted
		/// event carries that moment's time, thread and call stack rather than those at flush time,
		/// which may be on the timer thread.
		/// </summary>
		private void SetupTextTraceCache()
		{
			if (null == this.textTraceCache)
			{
				this.textTraceCache = new TraceEventCache();

				// Note: We only need to check for support.
				// The getter will cache the value upon invocation.
				if (IsEnabled(TraceOptions.DateTime))
				{
					DateTime currentTime = this.textTraceCache.DateTime;
				}
				if (IsEnabled(TraceOptions.ThreadId))
				{
					String threadId = this.textTraceCache.ThreadId;
				}
				if (IsEnabled(TraceOptions.Callstack))
				{
					String callstack = this.textTraceCache.Callstack;
				}
			}
		}
		
		private void FlushTextMessageBuffer()
		{
			lock (this.textMessageBuffer)
			{
				if (this.textMessageBuffer.Length > 0)
				{
					// The buffer and cache are reset before WriteMessage runs, still under the
					// lock, so the same text cannot be emitted twice by concurrent flushes.
					String	message		= this.textMessageBuffer.ToString();
					TraceEventCache cache = this.textTraceCache;
					this.textTraceCache	= null;
					this.textMessageBuffer.Remove(0, this.textMessageBuffer.Length);
					
					WriteMessage(cache, "Trace", TraceEventType.Information, message);
				}
			}
		}

        public override void Write(String message)
        {
			// Null or empty text is ignored and queues no flush.
			if (message != null && message.Length > 0)
			{
				lock (this.textMessageBuffer)
				{
					this.SetupTextTraceCache();
					// WriteIndent writes through Write, which re-enters the buffer lock on the
					// same thread; Monitor allows this.
					if (this.NeedIndent) WriteIndent();
					this.textMessageBuffer.Append(message);
				}
				
				this.QueueFlush();
			}
        }

        public override void WriteLine(String message)
        {
			lock (this.textMessageBuffer)
			{
				this.SetupTextTraceCache();
				if (this.NeedIndent) WriteIndent();
				if (message != null && message.Length > 0)
				{
					this.textMessageBuffer.Append(message);
				}
				// The newline is always appended, so WriteLine with empty text adds a blank line;
				// setting NeedIndent makes the next write start with indentation.
				this.textMessageBuffer.Append('\n');
				this.NeedIndent = true;
			}
			
			this.QueueFlush();
        }

		/// <summary>
		/// Hook for subclasses to release their output after the listener is closed.
		/// </summary>
		protected virtual void CloseOutput() { }
		
		#endregion
	}
}
