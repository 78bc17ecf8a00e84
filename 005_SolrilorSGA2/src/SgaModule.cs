using System;
using System.Collections.Generic;

namespace Solrilor.SGA2
{
    /// <summary>
    /// A module of an SgaDevice, reached at its address on the device's port.
    /// </summary>
    public class SgaModule : ISgaModule
    {
        private readonly SgaDevice _device;
        private readonly int _address;
        private readonly List<ISgaChannel> _channels = new List<ISgaChannel>();

        public SgaModule(SgaDevice device, int address, int channelCount)
        {
            _device = device;
            _address = address;
            for (int i = 0; i < channelCount; i++)
            {
                _channels.Add(new SgaChannel(this, i));
            }
        }

        public int ModuleAddress
        {
            get { return _address; }
        }

        public List<ISgaChannel> Channels
        {
            get { return _channels; }
        }

        public ISgaDevice Device
        {
            get { return _device; }
        }

        internal SgaDevice SgaDevice
        {
            get { return _device; }
        }

        /// <summary>
        /// The end of the module's auto offset; until then it gives no values.
        /// </summary>
        internal DateTime BusyUntil { get; set; }

        public event EventHandler ErrorHappened;

        public string GetFirmwareVersion()
        {
            string version = _device.Query(_address, "GETFW;");
            if (version == null && ErrorHappened != null)
            {
                ErrorHappened(this, EventArgs.Empty);
            }
            return version;
        }
    }
}
