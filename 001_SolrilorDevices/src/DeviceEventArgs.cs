/*
 * Event arguments that carry the Device an event concerns.
 */
using System;

namespace Solrilor.Devices
{
    public class DeviceEventArgs : EventArgs
    {
        public DeviceEventArgs(Device device)
        {
            Device = device;
        }

        public Device Device { get; }
    }
}
