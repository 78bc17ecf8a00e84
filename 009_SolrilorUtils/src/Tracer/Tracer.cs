/*
 * Holds the single TraceSource, named tracer and open at all levels, that every category writes
 * to, so all filtering is left to each category's own switch. On first use it installs a
 * MultiTraceListener if that source has no configured listeners, registers a flush at process
 * exit, and starts automatic rereading of the configuration when the configuration asks for it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Solrilor.Utils.Tracer
{
    public static class Tracer
    {
        private static readonly string sourceName = "tracer";
        private static TraceSource source = new TraceSource(sourceName, SourceLevels.All);
        private static AutoTraceRefresh autoRefresh;

        public static MultiTraceListener GetMultiTraceListener()
        {
            foreach (TraceListener l in source.Listeners)
                if (l is MultiTraceListener)
                    return (MultiTraceListener)l;
            return null;
        }

        public static TraceListener[] GetCategoryTraceListeners()
        {
            TraceListener[] result = new TraceListener[source.Listeners.Count];
            source.Listeners.CopyTo(result, 0);
            return result;
        }

        static Tracer()
        {
            //check whether it is a default configuration and use default streams if so
            if (TraceListenerUtils.IsDefault(source.Listeners))
            {
                // Output goes to the tracer-output source, or to Trace.Listeners when that source
                // is itself unconfigured.
                MultiTraceListener listener = new MultiTraceListener(sourceName + "-output", null);
                source.Listeners.Clear();
                source.Listeners.Add(listener);
                // Reference equality identifies the fallback to Trace.Listeners. If the global
                // listeners are also at their default, a FileTracer for Information and above is
                // added so output still reaches a file. Otherwise, the tracer-output listeners are
                // copied into an unconfigured Trace.Listeners so that plain Trace calls reach them
                // too.
                if (ReferenceEquals(listener.TargetGroups[0].Listeners, Trace.Listeners))
                {
                    if (TraceListenerUtils.IsDefault(Trace.Listeners))
                    {
                        FileTracer fileTracer = new FileTracer(".log");
                        fileTracer.Filter = new EventTypeFilter(SourceLevels.Information);
                        Trace.Listeners.Add(fileTracer);
                    }
                }
                else
                    if (TraceListenerUtils.IsDefault(Trace.Listeners))
                        Trace.Listeners.AddRange(listener.TargetGroups[0].Listeners);
            }

            // Flushing at process exit writes out any output still buffered by the source's
            // listeners.
            AppDomain.CurrentDomain.ProcessExit += delegate(object sender, EventArgs e) { Flush(); };

            if (TracerConfiguration.AutoRereadAppConfigFile)
                autoRefresh = new AutoTraceRefresh();
        }

        public static void Flush()
        {
            source.Flush();
        }

        public static ITraceCategory CreateCategory(string categoryName, SourceLevels defaultLevel)
        {
            return new TraceCategory(categoryName, defaultLevel, source);
        }

        public static ITraceCategory CreateCategory(string categoryName)
        {
            return new TraceCategory(categoryName, SourceLevels.Warning, source);
        }
    }
}
