using System;
using System.Collections.Generic;
using Solrilor.Utils.Collections;

namespace Solrilor.SGA2
{
    /// <summary>
    /// The demo device (port name COM666): two modules with four channels each, kept in memory,
    /// no hardware. A channel's value is a small bridge signal per channel times the gain, which
    /// the auto offset zeroes.
    /// </summary>
    public class SgaDemoDevice : ISgaDevice
    {
        private readonly ListWithEvents<ISgaModule> _modules = new ListWithEvents<ISgaModule>();

        public SgaDemoDevice(string comPort)
        {
            ComPort = comPort;
        }

        public string ComPort { get; private set; }

        public ListWithEvents<ISgaModule> Modules
        {
            get { return _modules; }
        }

        public void Connect()
        {
            _modules.AddRange(new ISgaModule[] { new DemoModule(this, 0), new DemoModule(this, 1) });
        }

        public void ClearSerialBuffer()
        {
        }

        public void Dispose()
        {
        }

        private class DemoModule : ISgaModule
        {
            public DemoModule(ISgaDevice device, int address)
            {
                Device = device;
                ModuleAddress = address;
                Channels = new List<ISgaChannel>();
                for (int i = 0; i < 4; i++)
                {
                    Channels.Add(new DemoChannel(this, i));
                }
            }

            public int ModuleAddress { get; private set; }

            public List<ISgaChannel> Channels { get; private set; }

            public ISgaDevice Device { get; private set; }

            public event EventHandler ErrorHappened;

            public string GetFirmwareVersion()
            {
                return "Demo";
            }
        }

        private class DemoChannel : ISgaChannel
        {
            private static readonly Random _noise = new Random();
            private int _excitationVoltage = 5;
            private bool _voltageSense;
            private BridgeMode _bridgeMode = BridgeMode.Full;
            private int _gain = 1;
            private double _offset;

            public DemoChannel(ISgaModule module, int index)
            {
                Module = module;
                ChannelIndex = index;
            }

            public int ChannelIndex { get; private set; }

            public ISgaModule Module { get; private set; }

            public event EventHandler ErrorHappened;

            public bool ReversePinActivated()
            {
                return false;
            }

            public void SetExcitationVoltage(int voltage)
            {
                _excitationVoltage = voltage;
            }

            public int GetExcitationVoltage()
            {
                return _excitationVoltage;
            }

            public void SetVoltageSense(bool enable)
            {
                _voltageSense = enable;
            }

            public bool GetVoltageSense()
            {
                return _voltageSense;
            }

            public void SetBridgeMode(BridgeMode mode)
            {
                _bridgeMode = mode;
            }

            public BridgeMode GetBridgeMode()
            {
                return _bridgeMode;
            }

            public void SetGain(int gain)
            {
                _gain = gain;
            }

            public int GetGain()
            {
                return _gain;
            }

            public void AutoOffset()
            {
                _offset = BridgeSignal();
            }

            public double GetValue()
            {
                return Math.Max(-1, Math.Min(1, (BridgeSignal() - _offset + (_noise.NextDouble() - 0.5) * 1e-4) * _gain));
            }

            public void SuspendSerial()
            {
            }

            public void ResumeSerial()
            {
            }

            public void Dispose()
            {
            }

            /// <summary>
            /// The bridge output relative to full scale: grows with the channel index and the
            /// excitation, a half or quarter bridge gives half of a full bridge.
            /// </summary>
            private double BridgeSignal()
            {
                return 0.002 * (ChannelIndex + 1) * _excitationVoltage / 5 / (_bridgeMode == BridgeMode.HalfOrQuarter ? 2 : 1);
            }
        }
    }
}
