/*
 * Fans each trace call out to every listener in an ordered list of target groups, where each group
 * is a listener collection plus an optional data formatter. The groups come either from one named
 * TraceSource, which is replaced by the global Trace.Listeners when it has only the default
 * listener, or from a text specification parsed by the second constructor. Only TraceData uses the
 * formatters: each group converts the data on its own before its listeners receive it. All other
 * calls pass their arguments unchanged to every listener, group by group in list order.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;

namespace Solrilor.Utils.Tracer
{
    public class MultiTraceListener: TraceListener
    {
        public class TargetGroup
        {
            private TraceSource sourceForListeners = null;

            public TraceListenerCollection Listeners;
            /// <summary>
            /// This may be null, in which case TraceData forwards the data unconverted.
            /// </summary>
            public ITraceDataFormatter DataFormatter;
            
            public TargetGroup(TraceListenerCollection listeners, ITraceDataFormatter dataFormatter)
            {
                Listeners = listeners;
                DataFormatter = dataFormatter;
            }

            public TargetGroup(TraceListenerCollection listeners): this(listeners, null)
            { }

            public TargetGroup(TraceSource sourceForListeners, ITraceDataFormatter dataFormatter)
            {
                this.sourceForListeners = sourceForListeners;
                // The source's own collection is shared rather than copied, so listeners added to
                // that source later also receive output.
                Listeners = sourceForListeners.Listeners;
                DataFormatter = dataFormatter;
            }
        }

        private List<TargetGroup> targets;
        public IList<TargetGroup> TargetGroups { get { return targets; } }

        public MultiTraceListener(string traceSourceName, ITraceDataFormatter defaultDataFormatter)
        {
            targets = new List<TargetGroup>();
            TraceSource source = new TraceSource(traceSourceName);
            // A source with only the default listener counts as unconfigured, so output goes to
            // the global Trace.Listeners instead.
            if (TraceListenerUtils.IsDefault(source.Listeners))
            {
                targets.Add(new TargetGroup(Trace.Listeners, defaultDataFormatter));
            }
            else
            {
                targets.Add(new TargetGroup(source, defaultDataFormatter));
            }
        }

        public MultiTraceListener(string targetGroups) 
        {
            targets = new List<TargetGroup>();
            // Each outer parameter defines one group and is split again into one to three
            // parameters: a TraceSource name (empty selects Trace.Listeners), an
            // ITraceDataFormatter type name, and the initialization string for that type.
            foreach (string groupDefinition in StringUtils.ParseParameters(targetGroups))
            {
                string[] groupDefinitionParams =
                    StringUtils.ParseParameters(groupDefinition);
                if (groupDefinitionParams.Length == 0 ||
                    groupDefinitionParams.Length > 3)
                {
                    throw new ArgumentException("MultiTraceListener: group specification must contain 1 to 3 parameters");
                }
                ITraceDataFormatter formatter = null;
                // With one parameter the group has no formatter. With two, the formatter is built
                // by its parameterless constructor. With three, the third is passed to the type's
                // string constructor.
                if (groupDefinitionParams.Length > 1)
                {
                    if (groupDefinitionParams.Length > 2)
                        formatter =
                            (ITraceDataFormatter)TraceListenerUtils.CreateClassInstance(groupDefinitionParams[1], typeof(ITraceDataFormatter),
                                                                                            groupDefinitionParams[2]);
                    else
                        formatter =
                            (ITraceDataFormatter)TraceListenerUtils.CreateClassInstance(groupDefinitionParams[1], typeof(ITraceDataFormatter),
                                                                                            null);
                }

                // For example, an empty first parameter sends the group to Trace.Listeners, while
                // a name such as app-out creates a new TraceSource of that name and uses its
                // configured listeners.
                if (groupDefinitionParams[0].Length == 0)
                    targets.Add(new TargetGroup(Trace.Listeners, formatter));
                else
                {
                    targets.Add(new TargetGroup(new TraceSource(groupDefinitionParams[0]), formatter));
                }
            }
        }

        public override bool IsThreadSafe
        {
            // Because this reports false, TraceCategory.CallListeners takes a lock on this
            // listener before each call, which serializes access to all the inner listeners.
            get { return false; }
        }


        /// <summary>
        /// This closes the inner listeners themselves, including those in the shared
        /// Trace.Listeners collection when a group uses it.
        /// </summary>
        public override void Close()
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.Close();
        }


        public override void Fail(string message)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.Fail(message);
        }

        public override void Fail(string message, string detailMessage)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.Fail(message, detailMessage);
        }


        public override void Flush()
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.Flush();
        }

        
        private void InternalTraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            object[] actualData = null;
            foreach (TargetGroup tg in targets)
            {
                // The reset happens per group so that one group's converted data never reaches the
                // next group's listeners.
                actualData = null;
                if (tg.DataFormatter != null)
                    actualData = tg.DataFormatter.Convert(data);
                // A formatter that returns null means no conversion, so the original data is
                // passed on.
                if (actualData == null)
                    actualData = data;
                foreach (TraceListener l in tg.Listeners)
                    l.TraceData(eventCache, source, eventType, id, actualData);
            }
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, object data)
        {
            // The single object is wrapped in an array so formatters always receive object[].
            InternalTraceData(eventCache, source, eventType, id, new object[]{data});
        }

        public override void TraceData(TraceEventCache eventCache, string source, TraceEventType eventType, int id, params object[] data)
        {
            InternalTraceData(eventCache, source, eventType, id, data);
        }


        /// <summary>
        /// This and the remaining overrides forward their arguments unchanged to every listener of
        /// every group, following the group order.
        /// </summary>
        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.TraceEvent(eventCache, source, eventType, id);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.TraceEvent(eventCache, source, eventType, id, message);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.TraceEvent(eventCache, source, eventType, id, format, args);
        }


        public override void TraceTransfer(TraceEventCache eventCache, string source, int id, string message, Guid relatedActivityId)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.TraceTransfer(eventCache, source, id, message, relatedActivityId);
        }


        public override void Write(object o)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.Write(o);
        }

        public override void Write(string message)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.Write(message);
        }

        public override void Write(object o, string category)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.Write(o, category);
        }

        public override void Write(string message, string category)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.Write(message, category);
        }

        public override void WriteLine(object o)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.WriteLine(o);
        }

        public override void WriteLine(string message)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.WriteLine(message);
        }

        public override void WriteLine(object o, string category)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.WriteLine(o, category);
        }

        public override void WriteLine(string message, string category)
        {
            foreach (TargetGroup tg in targets)
                foreach (TraceListener l in tg.Listeners)
                    l.WriteLine(message, category);
    }

   }
}
