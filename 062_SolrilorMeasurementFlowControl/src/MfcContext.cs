/*
 * Carries the session name, services and debug flag that are passed when measurement flow control
 * is started.
 */
using Solrilor.Utils.Services;

namespace Solrilor.MeasurementFlowControl
{
    public class MfcContext
    {
        public string SessionName { get; set; } = "";
        public ServiceDictionary Services { get; set; } = new ServiceDictionary();
        public bool EnableDebug { get; set; }
    }
}
