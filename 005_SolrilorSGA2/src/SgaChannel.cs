using System;
using System.Collections.Generic;
using System.Globalization;

namespace Solrilor.SGA2
{
    /// <summary>
    /// A channel of an SgaModule; every setting is read from and written to the module. A setting
    /// changed with a broadcast type goes to the channels of the module or of all modules.
    /// </summary>
    public class SgaChannel : ISgaChannel
    {
        private readonly SgaModule _module;
        private readonly int _index;
        private double _lastValue;

        public SgaChannel(SgaModule module, int index)
        {
            _module = module;
            _index = index;
        }

        public int ChannelIndex
        {
            get { return _index; }
        }

        public ISgaModule Module
        {
            get { return _module; }
        }

        public event EventHandler ErrorHappened;

        public bool ReversePinActivated()
        {
            return Get("GETREV") == 1;
        }

        public void SetExcitationVoltage(int voltage)
        {
            Set("SETEXC", voltage, BroadcastUpdateItem.ExcitationVoltage);
        }

        public int GetExcitationVoltage()
        {
            return Get("GETEXC");
        }

        public void SetVoltageSense(bool enable)
        {
            Set("SETSENSE", enable ? 1 : 0, BroadcastUpdateItem.VoltageSense);
        }

        public bool GetVoltageSense()
        {
            return Get("GETSENSE") == 1;
        }

        public void SetBridgeMode(BridgeMode mode)
        {
            Set("SETBRIDGE", (int)mode, BroadcastUpdateItem.BridgeMode);
        }

        public BridgeMode GetBridgeMode()
        {
            return (BridgeMode)Get("GETBRIDGE");
        }

        public void SetGain(int gain)
        {
            Set("SETGAIN", gain, BroadcastUpdateItem.Gain);
        }

        public int GetGain()
        {
            return Get("GETGAIN");
        }

        public void AutoOffset()
        {
            _module.BusyUntil = DateTime.Now.AddMilliseconds(Get("AUTOOFS"));
        }

        /// <summary>
        /// While the module is busy with an auto offset, the last value is returned.
        /// </summary>
        public double GetValue()
        {
            if (DateTime.Now >= _module.BusyUntil)
            {
                _lastValue = Get("GETVAL") / 32768d;
            }
            return _lastValue;
        }

        public void SuspendSerial()
        {
            _module.SgaDevice.Lock();
        }

        public void ResumeSerial()
        {
            _module.SgaDevice.Unlock();
        }

        public void Dispose()
        {
        }

        private int Get(string command)
        {
            string reply = _module.SgaDevice.Query(_module.ModuleAddress, string.Format("{0}:{1};", command, _index));
            int value;
            if (reply == null || !int.TryParse(reply, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                RaiseErrorHappened();
                return 0;
            }
            return value;
        }

        private void Set(string command, int value, BroadcastUpdateItem updateItem)
        {
            SgaDevice device = _module.SgaDevice;
            BroadcastType broadcastType = device.Broadcasting ? BroadcastType.None : device.Broadcast.BroadcastType;
            List<ISgaChannel> channels = new List<ISgaChannel>();
            if (broadcastType == BroadcastType.AllModules)
            {
                foreach (ISgaModule module in device.Modules)
                {
                    channels.AddRange(module.Channels);
                }
            }
            else
            {
                channels.AddRange(broadcastType == BroadcastType.PerModule ? _module.Channels : new List<ISgaChannel> { this });
            }

            foreach (SgaChannel channel in channels)
            {
                if (device.Query(channel._module.ModuleAddress, string.Format("{0}:{1},{2};", command, channel._index, value)) == null)
                {
                    channel.RaiseErrorHappened();
                }
            }

            if (broadcastType != BroadcastType.None)
            {
                device.Broadcasting = true;
                try
                {
                    device.Broadcast.UpdateValues(updateItem, _module);
                }
                finally
                {
                    device.Broadcasting = false;
                }
            }
        }

        private void RaiseErrorHappened()
        {
            if (ErrorHappened != null)
            {
                ErrorHappened(this, EventArgs.Empty);
            }
        }
    }
}
