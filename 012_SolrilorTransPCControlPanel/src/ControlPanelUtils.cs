/*
 * Runs a block of code and turns any TransPCException it throws into a call to a caller-supplied
 * handler, which decides through Handled whether the failure is logged as a warning and reported
 * as false, or logged as an error and rethrown. Other exception types pass through untouched.
 */
using System;
using System.Diagnostics;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.ControlPanel
{
    public class ControlPanelUtils
    {
        public delegate void TpcTryBlockDelegate();
        public static bool TpcTryBlock(TpcTryBlockDelegate code, object source, Action<object, TpcExceptionEventArgs> tpcExceptionHandler)
        {
            try
            {
                code();
                return true;
            }
            catch (TransPCException ex)
            {
                TpcExceptionEventArgs tpcExceptionArgs = new TpcExceptionEventArgs(ex);
                tpcExceptionHandler(source, tpcExceptionArgs);
                if (tpcExceptionArgs.Handled)
                {
                    TpcControlsTracer.Tracer.TraceException(TraceEventType.Warning, ResTpcControls.ErrorSettingProperty, ex);
                    return false;
                }
                else
                {
                    TpcControlsTracer.Tracer.TraceException(TraceEventType.Error, ResTpcControls.ErrorSettingProperty, ex);
                    // The bare throw keeps the original stack trace when the handler leaves the
                    // exception unhandled.
                    throw;
                }
            }
        }
    }
}
