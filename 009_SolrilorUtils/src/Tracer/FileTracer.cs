/*
 * Trace listener that writes formatted messages to a TextWriter. The writer is either a log file
 * opened through LogFileManager with a name suffix, or one supplied by the caller. A delay of 100
 * ms is passed to the base class, so output is flushed about 100 ms after the first queued
 * message. A ProcessExit handler flushes and closes the listener. CloseOutput removes that handler
 * and drops the writer, after which writes are ignored.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Collections.Generic;

namespace Solrilor.Utils.Tracer
{
	public class FileTracer : MultiLineTraceListener
	{
		private EventHandler exitHandler;
		private TextWriter output;
		
        public FileTracer(String suffix) : base(100)
        {
            // A null suffix is treated as an empty one.
            if( suffix == null ) suffix = String.Empty;
            this.output = new StreamWriter(LogFileManager.OpenFile(suffix));
            exitHandler = delegate(Object sender, EventArgs e){ this.Flush(); this.Close(); };
            AppDomain.CurrentDomain.ProcessExit += exitHandler;
		}

        public FileTracer(TextWriter output) : base(100)
        {
            this.output = output;
            exitHandler = delegate(Object sender, EventArgs e){ this.Flush(); this.Close(); };
            AppDomain.CurrentDomain.ProcessExit += exitHandler;
		}


		public override bool IsThreadSafe { get { return true; } }

        protected override void WriteMessage(String source, TraceEventType eventType, ICollection<String> message)
        {
            // The extra empty element makes Join end the message with a newline; lines "a" and "b"
            // become "a", NewLine, "b", NewLine.
            String[] array = new String[message.Count + 1];
            message.CopyTo(array, 0);
            array[message.Count] = String.Empty;
            if (this.output != null)
            {
                String toWrite = String.Join(this.output.NewLine, array);
                // Locking the writer keeps the whole message in one Write relative to concurrent
                // writes and flushes.
                lock(this.output) this.output.Write(toWrite);
            }
        }
		
        protected override void FlushOutput()
        {
            if (this.output != null) { lock(this.output) this.output.Flush(); }
        }

        protected override void CloseOutput()
        {
            if (this.output != null)
            {
                // The handler is removed so the AppDomain event no longer references this listener
                // and does not close it a second time at exit.
                AppDomain.CurrentDomain.ProcessExit -= this.exitHandler;
                this.exitHandler = null;
                this.output.Close();
                this.output = null;
            }
        }
    }
}
