/*
 * Holds one shared static trace category named "TransPC.TpcControls", created with
 * SourceLevels.Warning.
 */
using System.Diagnostics;
using Solrilor.Utils.Tracer;

namespace Solrilor.TransPC.ControlPanel
{
    internal static class TpcControlsTracer
    {
        public static ITraceCategory Tracer = Solrilor.Utils.Tracer.Tracer.CreateCategory("TransPC.TpcControls", SourceLevels.Warning);
    }
}
