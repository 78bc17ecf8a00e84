/*
 * Carries a list of DeviceInformation with an event; the constructor stores the caller's list
 * reference, and only this class can replace it.
 */
using Solrilor.NetworkTpcFinder;
using System;
using System.Collections.Generic;

namespace Solrilor.TransPC.Devices.UserInterface
{
    public class DeviceEventArgs : EventArgs
    {
        private List<DeviceInformation> _devices = new List<DeviceInformation>();
        public DeviceEventArgs(List<DeviceInformation> devices)
        {
            Devices = devices;
        }

        public List<DeviceInformation> Devices
        {
            get => _devices;
            private set => _devices = value;
        }
    }
}
