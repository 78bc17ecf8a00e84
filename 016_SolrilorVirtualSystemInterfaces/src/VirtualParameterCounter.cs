/*
 * Change counter for one virtual device. It keeps a count per device id and a running total that
 * raises ParameterCounterChanged whenever it changes. VirtualParameterContext creates one per
 * virtual device and drives it through the methods below.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class VirtualParameterCounter
    {
        #region Constructors
        public VirtualParameterCounter(IVirtualDevice vDevice)
        {
            VirtualDevice = vDevice;
        }
        #endregion

        #region Members
        private IVirtualDevice _virtualDevice;
        private int _parameterChangedCounter;
        Dictionary<string, InternalDeviceStatus> _deviceStatus = new Dictionary<string, InternalDeviceStatus>();
        private int _errorCode;
        #endregion

        #region Properties
        public IVirtualDevice VirtualDevice
        {
            get
            {
                return _virtualDevice;
            }
            private set
            {
                _virtualDevice = value;
            }
        }

        /// <summary>
        /// Read straight from the device, so VirtualDevice must not be null when this is used.
        /// </summary>
        public string VirtualDeviceId
        {
            get
            {
                return VirtualDevice.Id;
            }
        }

        public int ParameterChangedCounter
        {
            get
            {
                return _parameterChangedCounter;
            }
            // Raises the event only when the value differs. The total only moves upward, through
            // the methods below.
            private set
            {
                if (_parameterChangedCounter == value)
                {
                    return;
                }
                _parameterChangedCounter = value;
                RaiseParameterCoutnerChangedEvent();
            }
        }

        public int ErrorCode
        {
            get
            {
                return _errorCode;
            }
            private set
            {
                _errorCode = value;
            }
        }
        #endregion

        #region Events
        public event EventHandler<CounterEventArgs> ParameterCounterChanged;
        protected void RaiseParameterCoutnerChangedEvent()
        {
            if (ParameterCounterChanged != null)
            {
                ParameterCounterChanged(this, new CounterEventArgs(this));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Adds one to every known device. Each key already exists, so the dictionary does not
        /// change structurally and enumerating Keys stays valid. With two devices, the total rises
        /// by two and the event fires twice.
        /// </summary>
        internal void IncrementCounter()
        {
            foreach (string id in _deviceStatus.Keys)
            {
                IncrementCounter(id);
            }
        }

        /// <summary>
        /// A device seen for the first time gets a new entry, so its first increment leaves it at
        /// 1. The total rises by one per call, and a null deviceId throws from the dictionary.
        /// </summary>
        public void IncrementCounter(string deviceId)
        {
            if (!_deviceStatus.ContainsKey(deviceId))
            {
                _deviceStatus.Add(deviceId, new InternalDeviceStatus());
            }
            InternalDeviceStatus status = _deviceStatus[deviceId];
            status.ParameterChangeCounter++;

            ParameterChangedCounter++;
        }

        /// <summary>
        /// Raises the total by one only if the value changed, whatever the difference. A device at
        /// 3 set to 7 ends at 7, with the total up by one. A new device set to 0 gets an entry but
        /// no increment.
        /// </summary>
        public void SetCounter(string deviceId, int parameterCounter)
        {
            if (!_deviceStatus.ContainsKey(deviceId))
            {
                _deviceStatus.Add(deviceId, new InternalDeviceStatus());
            }
            InternalDeviceStatus status = _deviceStatus[deviceId];

            if (status.ParameterChangeCounter == parameterCounter)
            {
                return;
            }

            status.ParameterChangeCounter = parameterCounter;

            ParameterChangedCounter++;
        }

        /// <summary>
        /// Keeps one error code for the whole virtual device. Each call overwrites it, and deviceId
        /// takes no part.
        /// </summary>
        public void SetErrorCode(string deviceId, int errorCode)
        {
            ErrorCode = errorCode;
        }

        /// <summary>
        /// Forgets the device's count. The total is not reduced.
        /// </summary>
        public void Remove(string deviceId)
        {
            if (_deviceStatus.ContainsKey(deviceId))
            {
                _deviceStatus.Remove(deviceId);
            }
        }

        #endregion
    }

}
