/*
 * Event arguments that carry one DeviceStatus snapshot to handlers.
 */
using System;

namespace Solrilor.Devices
{
    public class DeviceStatusEventArgs : EventArgs
    {
        public DeviceStatusEventArgs(DeviceStatus status)
        {
            DeviceStatus = status;
        }

        public DeviceStatus DeviceStatus { get; }
    }
}
