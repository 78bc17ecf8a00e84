/*
 * Implements trace categories, which filter events by their own SourceSwitch and then write to the
 * listeners of one shared master TraceSource, together with the activity scopes these categories
 * create. Each TraceCategory event is built as a callback, and CallListeners runs that callback
 * against every master listener with one TraceEventCache, locking any listener that is not
 * thread-safe and flushing when Trace.AutoFlush is set. ActivityContext, returned by
 * CreateActivity, emits a Start event and pushes a logical operation onto
 * Trace.CorrelationManager. Disposing it pops that stack back to the depth seen at creation and
 * emits one Stop event per pop.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

namespace Solrilor.Utils.Tracer
{
    internal class ActivityContext: IActivityContext
    {
        private TraceCategory traceCategory;
        private string activityName;
        /// <summary>
        /// This is the depth of the logical operation stack before the activity started, and
        /// Dispose pops down to it.
        /// </summary>
        private int stackSize;

        internal ActivityContext(TraceCategory traceCategory, string activityName)
        {
            this.traceCategory = traceCategory;
            this.activityName = activityName;
            stackSize = Trace.CorrelationManager.LogicalOperationStack.Count;
            // When Start events are filtered out, nothing is pushed, so Dispose finds the stack at
            // its recorded depth and emits no Stop event.
            if(traceCategory.ShouldTrace(TraceEventType.Start))
            {
                if (activityName != null)
                {
                    traceCategory.Trace(TraceEventType.Start, activityName);
                    Trace.CorrelationManager.StartLogicalOperation(activityName);
                }
                else
                {
                    traceCategory.Trace(TraceEventType.Start, activityName);
                    Trace.CorrelationManager.StartLogicalOperation();
                }
            }
        }

        public void Dispose()
        {
            // Everything above the recorded depth is popped, so disposing an outer activity also
            // ends any inner ones still open, and each pop emits Stop under this activity's name.
            while (Trace.CorrelationManager.LogicalOperationStack.Count > stackSize)
            {
                Trace.CorrelationManager.StopLogicalOperation();
                traceCategory.Trace(TraceEventType.Stop, activityName);
            }
        }
    }
    
    internal class TraceCategory: ITraceCategory
    {
        private delegate void TraceListenerCaller(TraceEventCache eventCache, TraceListener listener);

        private static object globalLockObject = null;

        static TraceCategory()
        {
            // This turns off the Trace class's global lock for the whole AppDomain the first time
            // a category type is used.
            System.Diagnostics.Trace.UseGlobalLock = false;
        }

        private TraceSource masterSource;
        private SourceSwitch sourceSwitch;

        internal TraceCategory(string category, SourceLevels defaultLevel, TraceSource masterSource)
        {
            this.masterSource = masterSource;
            // The switch is named after the category, and the level text is parsed by
            // SourceSwitch; a switch of the same name in the configuration file takes precedence
            // over defaultLevel.
            this.sourceSwitch = new SourceSwitch(category, defaultLevel.ToString());
        }

        private void CallListeners(TraceListenerCaller caller)
        {
            // One cache is created per event, so every listener sees the same timestamp, thread
            // and stack data.
            TraceEventCache eventCache = new TraceEventCache();
            TraceListenerCollection ls = masterSource.Listeners;
            // While globalLockObject is null, the else branch runs, in which thread-safe listeners
            // are called directly and all others are called under a lock on the listener object.
            if (globalLockObject != null && System.Diagnostics.Trace.UseGlobalLock)
            {
                lock (globalLockObject)
                {
                    foreach (TraceListener l in ls)
                    {
                        caller(eventCache, l);
                        if (System.Diagnostics.Trace.AutoFlush)
                        {
                            l.Flush();
                        }
                    }
                }
            }
            else
            {
                foreach (TraceListener l in ls)
                {
                    if (l.IsThreadSafe)
                    {
                        caller(eventCache, l);
                        if (System.Diagnostics.Trace.AutoFlush)
                        {
                            l.Flush();
                        }
                    }
                    else
                    {
                        lock (l)
                        {
                            caller(eventCache, l);
                            if (System.Diagnostics.Trace.AutoFlush)
                            {
                                l.Flush();
                            }
                        }
                    }
                }
            }
        }

        #region ITraceCategory Members

        public string Name
        {
            get { return sourceSwitch.DisplayName; }
        }

        public SourceLevels Level
        {
            get
            {
                return sourceSwitch.Level;
            }
            set
            {
                sourceSwitch.Level = value;
            }
        }

        public bool ShouldTrace(TraceEventType eventType)
        {
            return sourceSwitch.ShouldTrace(eventType);
        }

        public void Trace(TraceEventType eventType, string message)
        {
            if (sourceSwitch.ShouldTrace(eventType))
            {
                CallListeners(delegate(TraceEventCache eventCache, TraceListener listener) {
                        // Events carry id 0 and use the category's name as their source.
                        listener.TraceEvent(eventCache, sourceSwitch.DisplayName, eventType, 0, message);
                    });
            }
        }

        public void Trace(TraceEventType eventType, string format, params object[] args)
        {
            if (this.ShouldTrace(eventType))
            {
                // Formatting happens only after the level check and uses the invariant culture, so
                // the text does not vary by locale; the called overload checks the level again.
                Trace(eventType, string.Format(System.Globalization.CultureInfo.InvariantCulture,
                                               format, args));
            }
        }

        public void Trace(TraceEventType eventType, TraceMessageBuilder messageBuilder)
        {
            if (this.ShouldTrace(eventType))
            {
                StringBuilder sb = new StringBuilder();
                // The builder callback runs only when the event passes the switch, so costly
                // message assembly is skipped otherwise.
                messageBuilder(sb);
                Trace(eventType, sb.ToString());
            }                
        }

        public void TraceData(TraceEventType eventType, string message, params object[] data)
        {
            if (sourceSwitch.ShouldTrace(eventType))
            {
                CallListeners(
                    delegate(TraceEventCache eventCache, TraceListener listener) {
                        // The message comes first, followed by the data items: message m with data
                        // [a, b] becomes [m, a, b], and null data gives just [m].
                        object[] traceData = new object[data != null ? data.Length + 1 : 1];
                        traceData[0] = message;
                        if (data != null)
                            data.CopyTo(traceData, 1);
                        listener.TraceData(eventCache, sourceSwitch.DisplayName, eventType, 0, traceData);
                    });
            }
        }

        public void TraceException(TraceEventType eventType, string message, Exception exception)
        {
            // The exception is the only data item, so listeners receive [message, exception].
            this.TraceData(eventType, message, new object[]{exception});
        }

        public IActivityContext CreateActivity(string activityName)
        {
            return new ActivityContext(this, activityName);
        }

        #endregion
    }
}
