/*
 * Event data that hands a TransPCException to handlers. The exception is fixed at construction,
 * while Handled starts false and handlers may set it.
 */
using System;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.TransPC.ControlPanel
{
    public class TpcExceptionEventArgs : EventArgs
    {
        private TransPCException exception;
        public TransPCException Exception
        {
            get { return exception; }
        }

        private bool handled;
        public bool Handled
        {
            get { return handled; }
            set { handled = value; }
        }

        public TpcExceptionEventArgs(TransPCException exception)
        {
            this.exception = exception;
            handled = false;
        }
    }
}
