/*
 * Event data holding a settable HardwareStatus, which keeps its default value until assigned.
 */
using System;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class HardwareStatusEventArgs : System.EventArgs
    {
        private HardwareStatus _status;

        public HardwareStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }
    }
}
