/*
 * Turns the text of one trace event into a list of lines and hands them to the abstract
 * WriteMessage overload that subclasses implement. If none of LogicalOperationStack, Timestamp,
 * ProcessId, ThreadId or Callstack is enabled, it writes a compact header made of an optional UTC
 * date, the event type and the source. With a negative DataLineIndent, single-line text is merged
 * into that header line. Otherwise the header also carries process and thread ids and is followed
 * by optional logical-operation and call-stack lines, then the text. Every path ends with
 * QueueFlush.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System;

namespace Solrilor.Utils.Tracer
{
    public abstract class MultiLineTraceListener : TraceListenerMessageBuilder
    {
        // -1  ... do not begin data on new line
        //  0+ ... begin data on a new line indented for specified number of columns
        private int dataLineIndent;

        public MultiLineTraceListener(int flushDelay) : base(flushDelay)
        {
            // The default of 0 puts the data on its own lines with no indentation.
            this.dataLineIndent = 0;
        }

        public int DataLineIndent
        {
            get
            {
                return this.dataLineIndent;
            }
            set
            {
                this.dataLineIndent = value;
            }
        }

        private bool IsEnabled(TraceOptions opts)
        {
            return  (opts & this.TraceOutputOptions) != 0;
        }

        protected override void WriteMessage(TraceEventCache eventCache, String source, TraceEventType eventType, String text)
        {
            // Callers may pass a null cache; a new cache supplies the current time and the process
            // and thread ids instead.
            TraceEventCache cache = eventCache != null ? eventCache : new TraceEventCache();
            Int32 lineBreakIndex		= text.IndexOf('\n');
            Boolean isMultiLine			= lineBreakIndex >= 0 && lineBreakIndex < text.Length - 1;
            Boolean isLineBreakTerminated	= (lineBreakIndex == text.Length - 1) || (isMultiLine && text.EndsWith("\n"));

            if( ! IsEnabled( TraceOptions.LogicalOperationStack | TraceOptions.Timestamp | TraceOptions.ProcessId | TraceOptions.ThreadId | TraceOptions.Callstack ) )
            {
                List<String> output = new List<String>();
                // A negative indent is clamped to 0 for splitting; the negative value only decides
                // whether text is merged into the header line.
                StringUtils.SplitLines(text, output, this.dataLineIndent >= 0 ? this.dataLineIndent : 0);
                // Empty text still produces one line, so a header is always written.
                if (output.Count == 0) output.Add(String.Empty);
                if (output.Count == 1 && this.dataLineIndent < 0)
                {
                    // With DateTime off, event type Information, source "Trace" and text that
                    // splits into the single line "hello", the result is "Information Trace
                    // hello".
                    output[0] = String.Format(CultureInfo.InvariantCulture,
                        IsEnabled(TraceOptions.DateTime) ? @"{0:yyyy-MM-dd HH:mm:ss.fff}Z {1} {2} {3}" : @"{1} {2} {3}", cache.DateTime, eventType, source, output[0]);
                    WriteMessage(source, eventType, output);
                    QueueFlush();
                    return;
                }
                output.Insert(0, String.Format(CultureInfo.InvariantCulture,
                    IsEnabled(TraceOptions.DateTime) ? @"{0:yyyy-MM-dd HH:mm:ss.fff}Z {1} {2}" : @"{1} {2}", cache.DateTime, eventType, source));
                WriteMessage(source, eventType, output);
                QueueFlush();
                return;
            }

            List<String> odata = new List<String>();
            // Timestamp is added only when the caller supplied a cache.
            odata.Add(String.Format(CultureInfo.InvariantCulture,
                IsEnabled(TraceOptions.DateTime) ? @"{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} Process={3} Thread={4}{5}" : @"{1} {2} Process={3} Thread={4}{5}",
                cache.DateTime, eventType, source, cache.ProcessId, cache.ThreadId,
                (eventCache != null && this.IsEnabled(TraceOptions.Timestamp)) ? @" Timestamp=" + eventCache.Timestamp : String.Empty));

            if (IsEnabled(TraceOptions.LogicalOperationStack))
            {
                String lops = "LogicalOperationStack=";
                Stack cstack = cache.LogicalOperationStack;
                Boolean firstOp = true;
                // Entries are joined with ", " in the stack's enumeration order, starting at the
                // top of the stack.
                foreach (Object op in cstack) {
                    if (!firstOp) lops += ", ";
                    lops += op.ToString();
                    firstOp = false;
                }
                odata.Add(lops);
            }

            if (eventCache != null && (IsEnabled(TraceOptions.Callstack)))
            {
                odata.Add("Callstack=");
                // Call-stack lines are appended without indentation after the "Callstack=" line.
                StringUtils.SplitLines(eventCache.Callstack, odata);
            }

            StringUtils.SplitLines(text, odata, this.dataLineIndent >= 0 ? this.dataLineIndent : 0);
            WriteMessage(source, eventType, odata);
            QueueFlush();
        }

        /// <summary>
        /// Implementations receive the finished lines with the header first and are responsible for
        /// writing them out.
        /// </summary>
        protected abstract void WriteMessage(String source, TraceEventType eventType, ICollection<String> message);
    }
}
