/*
 * Event argument types for hardware, error, configuration, device list, measurement, recording and
 * data events. Some carry the affected device or a list of devices; the rest carry no data.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.TransPC.Devices.Api2
{
    public class InstalledHardwareChangedEventArgs : EventArgs
    {
		private Device device;

		public InstalledHardwareChangedEventArgs( Device device )
        {
			this.device = device;
        }

        public Device Device
        {
            get
            {
                return device;
            }
        }
    }

    public class ErrorStatusChangedEventArgs : EventArgs
    {
        Device device;
        public ErrorStatusChangedEventArgs(Device device)
        {
            this.device = device;
        }

        public Device Device
        {
            get { return device; }
        }
    }

    public class ConfigurationChangedEventArgs : EventArgs
    {
		private Device device;

		public ConfigurationChangedEventArgs( Device device )
        {
			this.device = device;
        }

        public Device Device
        {
            get
            {
                return device;
            }
        }
    }

	public class DevicesEventArgs : EventArgs
	{
		/// <summary>
		/// The empty list from the initializer is replaced by the constructor argument. The
		/// reference passed in is stored as is, so a null argument makes Devices null.
		/// </summary>
		private List<Device> _devices = new List<Device>();

		public DevicesEventArgs( List<Device> devices )
		{
			_devices = devices;
		}

		public List<Device> Devices
		{
			get
			{
				return _devices;
			}
		}
	}

    /// <summary>
    /// These four argument types carry no data. Handlers learn only that the event happened and
    /// must query the system for details.
    /// </summary>
    public class NewMeasurementStartedEventArgs : EventArgs
    {
        public NewMeasurementStartedEventArgs()
        {
        }
    }

    public class RecordingStatusChangedEventArgs : EventArgs
    {
        public RecordingStatusChangedEventArgs()
        {
        }
    }

    public class NewDataAvailableEventArgs : EventArgs
    {
        public NewDataAvailableEventArgs()
        {
        }
    }

    public class InputNewDataAvailableEventArgs : EventArgs
    {
        public InputNewDataAvailableEventArgs()
        {
        }
    }
}
