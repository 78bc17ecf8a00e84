/*
 * Forwards every ITraceCategory member unchanged to a category obtained from
 * Tracer.CreateCategory. Each member is virtual, so a subclass can intercept or alter single calls
 * while every other call still reaches the wrapped category.
 */
using System;
using System.Diagnostics;

namespace Solrilor.Utils.Tracer
{
    public class TraceCategoryWrapper: ITraceCategory
    {
        /// <summary>
        /// This is set only in the constructor and never replaced, so every call goes to the same
        /// underlying category.
        /// </summary>
        private ITraceCategory baseTracer;

        public TraceCategoryWrapper(string categoryName, SourceLevels defaultLevel)
        {
            baseTracer = Tracer.CreateCategory(categoryName, defaultLevel);
        }

        /// <summary>
        /// The default is Warning, which is the same level Tracer.CreateCategory uses when no level
        /// is given.
        /// </summary>
        public TraceCategoryWrapper(string categoryName)
            : this(categoryName, SourceLevels.Warning)
        { }

        #region ITraceCategory Members

        public virtual string Name
        {
            get { return baseTracer.Name; }
        }

        public virtual SourceLevels Level
        {
            get
            {
                return baseTracer.Level;
            }
            set
            {
                baseTracer.Level = value;
            }
        }

        public virtual bool ShouldTrace(TraceEventType eventType)
        {
            return baseTracer.ShouldTrace(eventType);
        }

        public virtual void Trace(TraceEventType eventType, string message)
        {
            baseTracer.Trace(eventType, message);
        }

        public virtual void Trace(TraceEventType eventType, string format, params object[] args)
        {
            baseTracer.Trace(eventType, format, args);
        }

        public virtual void Trace(TraceEventType eventType, TraceMessageBuilder messageBuilder)
        {
            baseTracer.Trace(eventType, messageBuilder);
        }

        public virtual void TraceData(TraceEventType eventType, string message, params object[] data)
        {
            baseTracer.TraceData(eventType, message, data);
        }

        public virtual void TraceException(TraceEventType eventType, string message, Exception exception)
        {
            baseTracer.TraceException(eventType, message, exception);
        }


        public virtual IActivityContext CreateActivity(string activityName)
        {
            return baseTracer.CreateActivity(activityName);
        }

        #endregion
    }
}
