using System;
using Solrilor.Utils;
using System.Diagnostics;
using Solrilor.Utils.Tracer;

namespace Solrilor.Skeletons
{
    /// <summary>
    /// Tracing of the the Add in classes
    /// </summary>
    public class PluginTracer : TraceCategoryWrapper
    {
        /// <summary>
        /// Constructor of PluginTracer inherits the properties from TraceCategoryWrapper
        /// </summary>
        /// <param name="categoryName">Name of the category</param>
        /// <param name="defaultLevel">Level which is used to instantiate an entry inside the TraceSwitchRepository</param>
        public PluginTracer(String categoryName, SourceLevels defaultLevel) : 
            base(categoryName, defaultLevel)
        {
        }

        /// <summary>
        /// This function writes a trace line of the type error and includes the exception entries
        /// </summary>
        /// <param name="eventType">type of the event: for example error or information</param>
        /// <param name="message">message which should be traced</param>
        /// <param name="exception">exception within the source</param>
        public override void TraceException(TraceEventType eventType, string message, Exception exception)
        {
            // Message and exception are indented by three spaces on separate lines so they stand
            // out in the trace; the exception text holds its stack trace, and a null exception
            // throws.
            Trace(eventType, "   " + message + Environment.NewLine + "   " + exception.ToString());
        }
    }
}
