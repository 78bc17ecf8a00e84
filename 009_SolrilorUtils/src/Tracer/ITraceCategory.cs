using System;
using System.Diagnostics;
using System.Text;

namespace Solrilor.Utils.Tracer
{
    /// <summary>
    /// A named trace category with its own level, made by Tracer.CreateCategory.
    /// </summary>
    public interface ITraceCategory
    {
        string Name { get; }

        SourceLevels Level { get; set; }

        bool ShouldTrace(TraceEventType eventType);

        void Trace(TraceEventType eventType, string message);

        void Trace(TraceEventType eventType, string format, params object[] args);

        void Trace(TraceEventType eventType, TraceMessageBuilder messageBuilder);

        void TraceData(TraceEventType eventType, string message, params object[] data);

        void TraceException(TraceEventType eventType, string message, Exception exception);

        /// <summary>
        /// Starts a logical operation that ends when the returned context is disposed.
        /// </summary>
        IActivityContext CreateActivity(string activityName);
    }

    /// <summary>
    /// A logical operation started by ITraceCategory.CreateActivity; Dispose ends it.
    /// </summary>
    public interface IActivityContext : IDisposable
    {
    }

    /// <summary>
    /// Builds a trace message; called only when the event is traced.
    /// </summary>
    public delegate void TraceMessageBuilder(StringBuilder message);

    /// <summary>
    /// Converts the payload of TraceData calls before MultiTraceListener hands it on. Returning
    /// null passes the original data.
    /// </summary>
    public interface ITraceDataFormatter
    {
        object[] Convert(object[] data);
    }
}
