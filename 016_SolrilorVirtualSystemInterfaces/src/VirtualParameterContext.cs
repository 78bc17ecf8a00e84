/*
 * Process-wide registry that keeps one VirtualParameterCounter per virtual device. It routes
 * change counts, explicit counter values and error codes to those counters by virtual device id.
 * Counters are created and dropped by following the DevicesChanged event of the
 * IVirtualHardwareManager assigned to Manager, and every counter's ParameterCounterChanged is
 * re-raised from here. SuspendCounters and ResumeCounters nest. While suspended, Increment and
 * SetParameterCounter are ignored, and the final resume can bump all counters once.
 */
using Solrilor.Utils.Collections;
using System;
using System.Collections.Generic;

namespace Solrilor.VirtualSystem.Interfaces
{
    /// <summary>
    /// Per-device change count that VirtualParameterCounter keeps for each device id.
    /// </summary>
    public class InternalDeviceStatus
    {
        #region Constructors
        public InternalDeviceStatus()
        {
        }
        #endregion

        #region Members
        private int _parameterChangeCounter;
        #endregion

        #region Properties
        public int ParameterChangeCounter
        {
            get
            {
                return _parameterChangeCounter;
            }
            set
            {
                _parameterChangeCounter = value;
            }
        }
        #endregion
    }


    public class VirtualParameterContext
    {
        #region Constructors
        private VirtualParameterContext()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Created on first access. The constructor is private.
        /// </summary>
        public static VirtualParameterContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new VirtualParameterContext();
                }
                return _instance;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Needs Manager set and DeviceIdxVirtual to be a valid index into Manager.Devices. The
        /// virtual device's id selects the counters, and GetDeviceID names the device whose count
        /// goes up. Every matching counter is incremented, not just the first.
        /// </summary>
        public void Increment(BoardLink link)
        {
            if (_suspendCounters > 0)
            {
                return;
            }

            IVirtualDevice vDevice = Manager.Devices[link.DeviceIdxVirtual];
            string devId = link.GetDeviceID();

            foreach (VirtualParameterCounter counter in _virtualParameterCounters)
            {
                if (counter.VirtualDeviceId.Equals(vDevice.Id))
                {
                    counter.IncrementCounter(devId);
                }
            }
        }

        /// <summary>
        /// Same as above with both ids given directly. An id with no counter changes nothing.
        /// </summary>
        public void Increment(string virtualDeviceId, string deviceId)
        {
            if (_suspendCounters > 0)
            {
                return;
            }

            foreach (VirtualParameterCounter counter in _virtualParameterCounters)
            {
                if (counter.VirtualDeviceId.Equals(virtualDeviceId))
                {
                    counter.IncrementCounter(deviceId);
                }
            }
        }

        /// <summary>
        /// Ignored while suspended. A counter raises its total only when the stored value actually
        /// differs.
        /// </summary>
        public void SetParameterCounter(string virtualDeviceId, string deviceId, int parameterCounter)
        {
            if (_suspendCounters > 0)
            {
                return;
            }

            foreach (VirtualParameterCounter counter in _virtualParameterCounters)
            {
                if (counter.VirtualDeviceId.Equals(virtualDeviceId))
                {
                    counter.SetCounter(deviceId, parameterCounter);
                }
            }
        }

        /// <summary>
        /// Returns the total of the first counter with this id. It returns 0 when none matches,
        /// which looks the same as a counter that never changed.
        /// </summary>
        public int GetParameterChangeCounter(string virtualDeviceId)
        {
            foreach (VirtualParameterCounter counter in _virtualParameterCounters)
            {
                if (counter.VirtualDeviceId.Equals(virtualDeviceId))
                {
                    return counter.ParameterChangedCounter;
                }
            }
            return 0;
        }

        /// <summary>
        /// Unlike the counting methods, error codes are stored even while counters are suspended.
        /// </summary>
        public void SetError(string virtualDeviceId, string deviceId, int errorCode)
        {
            foreach (VirtualParameterCounter counter in _virtualParameterCounters)
            {
                if (counter.VirtualDeviceId.Equals(virtualDeviceId))
                {
                    counter.SetErrorCode(deviceId, errorCode);
                }
            }
        }

        /// <summary>
        /// Returns 0 when no counter has this id.
        /// </summary>
        public int GetError(string virtualDeviceId)
        {
            foreach (VirtualParameterCounter counter in _virtualParameterCounters)
            {
                if (counter.VirtualDeviceId.Equals(virtualDeviceId))
                {
                    return counter.ErrorCode;
                }
            }
            return 0;
        }

        /// <summary>
        /// Removes only the first counter with this id.
        /// </summary>
        public void Remove(string virtualDeviceId)
        {
            VirtualParameterCounter counter = _virtualParameterCounters.Find(item => item.VirtualDeviceId.Equals(virtualDeviceId));
            if (counter != null)
            {
                _virtualParameterCounters.Remove(counter);
            }
        }

        /// <summary>
        /// Drops one device's entry inside the counter. The counter's total stays as it is.
        /// </summary>
        public void Remove(string virtualDeviceId, string deviceId)
        {
            VirtualParameterCounter counter = _virtualParameterCounters.Find(item => item.VirtualDeviceId.Equals(virtualDeviceId));
            if (counter != null)
            {
                counter.Remove(deviceId);
            }
        }

        /// <summary>
        /// Each call must be matched by one ResumeCounters call.
        /// </summary>
        public void SuspendCounters()
        {
            _suspendCounters++;
        }

        /// <summary>
        /// A resume with nothing suspended is ignored. Only the resume that brings the depth to
        /// zero acts on incrementByOne. After two SuspendCounters calls, the first
        /// ResumeCounters(true) does nothing. The second raises every device entry of every counter
        /// by one, and each step raises that counter's total and its event.
        /// </summary>
        public void ResumeCounters(bool incrementByOne)
        {
            if (_suspendCounters == 0)
            {
                return;
            }

            _suspendCounters--;

            if (_suspendCounters == 0)
            {
                if (incrementByOne)
                {
                    foreach (VirtualParameterCounter counter in _virtualParameterCounters)
                    {
                        counter.IncrementCounter();
                    }
                }
            }
        }
        #endregion

        #region Virtual DeviceManager
        public IVirtualHardwareManager Manager
        {
            get
            {
                return _manager;
            }
            // The handler is detached from the old manager before the swap. This keeps the same
            // manager from being subscribed twice and stops an old manager from driving this
            // registry.
            set
            {
                if (_manager != null)
                {
                    _manager.DevicesChanged -= _manager_DevicesChanged;
                }

                _manager = value;

                if (_manager != null)
                {
                    _manager.DevicesChanged += _manager_DevicesChanged;
                }
            }
        }

        /// <summary>
        /// Added and InsertItem create one counter per device in e.Items and subscribe to it.
        /// Removed and Cleared unsubscribe and drop the first counter whose id matches each listed
        /// device, so Cleared removes only the devices the event lists. Other change types leave
        /// the counters as they are.
        /// </summary>
        private void _manager_DevicesChanged(object sender, ListChangedEventArgs<IVirtualDevice> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Added:
                case ChangeType.InsertItem:
                    {
                        foreach (IVirtualDevice vDevice in e.Items)
                        {
                            VirtualParameterCounter counter = new VirtualParameterCounter(vDevice);
                            counter.ParameterCounterChanged += counter_ParameterCounterChanged;
                            _virtualParameterCounters.Add(counter);
                        }
                        break;
                    }
                case ChangeType.Removed:
                case ChangeType.Cleared:
                    {
                        foreach (IVirtualDevice vDevice in e.Items)
                        {
                            VirtualParameterCounter counter = _virtualParameterCounters.Find(item => item.VirtualDeviceId.Equals(vDevice.Id));
                            if (counter != null)
                            {
                                counter.ParameterCounterChanged -= counter_ParameterCounterChanged;
                                _virtualParameterCounters.Remove(counter);
                            }
                        }
                        break;
                    }
            }

        }
        #endregion

        #region Events
        public event EventHandler<CounterEventArgs> ParameterCounterChanged;
        /// <summary>
        /// Passes the counter's own event data on unchanged, so subscribers see which
        /// VirtualParameterCounter changed.
        /// </summary>
        protected void RaiseParameterCoutnerChangedEvent(CounterEventArgs args)
        {
            if (ParameterCounterChanged != null)
            {
                ParameterCounterChanged(this, args);
            }
        }

        private void counter_ParameterCounterChanged(object sender, CounterEventArgs e)
        {
            RaiseParameterCoutnerChangedEvent(e);
        }
        #endregion

        #region Members
        private static VirtualParameterContext _instance;
        private int _suspendCounters;
        /// <summary>
        /// Can hold more than one counter per id if the same device is added twice. Some lookups
        /// touch all matches and others only the first.
        /// </summary>
        List<VirtualParameterCounter> _virtualParameterCounters = new List<VirtualParameterCounter>();
        private IVirtualHardwareManager _manager;
        #endregion
    }
}
