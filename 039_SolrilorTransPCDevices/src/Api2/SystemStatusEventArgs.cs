using System;

namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// Raised once a device's new status is already in place.
    /// </summary>
    public class SystemStatusEventArgs : EventArgs
    {
        public SystemStatusEventArgs(Device device)
        {
            Device = device;
        }

        /// <summary>
        /// The device with the new status (The status has already been applied and you can just read it, no need to call GetDeviceStatus)
        /// </summary>
        public Device Device { get; }
    }
}
