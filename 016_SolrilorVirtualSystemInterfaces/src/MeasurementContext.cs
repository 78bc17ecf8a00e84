/*
 * Keeps one shared store of per-device measurement status, keyed by device id string and reached
 * through the static Instance. GetStatus creates a status the first time an id is asked for and
 * returns that same object on later calls. Once a manager is assigned, its device-removal events
 * drop the statuses of removed devices. The store also holds a list of VhmTMetaData that callers
 * can replace.
 */
using Solrilor.Utils.Collections;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class MeasurementContext
    {

        private static MeasurementContext _instance;

        IVirtualHardwareManager _manager;

        public List<VhmTMetaData> TMetaDataList { get { return _tMetaDataList; } set { _tMetaDataList = value; } }

        private List<VhmTMetaData> _tMetaDataList = new List<VhmTMetaData>();

        ConcurrentDictionary<String, MeasurementDeviceStatus> _measurements = new ConcurrentDictionary<string, MeasurementDeviceStatus>();

        private MeasurementContext()
        {
        }
		
        /// <summary>
        /// Built on first access and reused for every later access.
        /// </summary>
        public static MeasurementContext Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new MeasurementContext();
                }
                return _instance;
            }
        }
        public IVirtualHardwareManager Manager
        {
            get
            {
                return _manager;
            }
            // The handler is moved from the old manager to the new one, so removals reported by
            // the old manager stop affecting the store. Assigning null detaches it completely.
            set
            {
                if (_manager != null)
                {
                    _manager.DevicesChanged -=
                       _manager_DevicesChanged;
                }

                _manager = value;

                if (_manager != null)
                {
                    _manager.DevicesChanged +=
                        _manager_DevicesChanged;
                }
            }
        }

        void _manager_DevicesChanged(object sender, ListChangedEventArgs<IVirtualDevice> e)
        {
            // Only removal-type changes act here, each dropping the status for every device in
            // e.Items; other change types leave statuses untouched.
            switch (e.ChangeType)
            {
                case ChangeType.Remove:
                case ChangeType.RemoveRange:
                case ChangeType.Cleared:
                    foreach (var device in e.Items)
                    {
                        RemoveStatus(device.Id);
                    }
                    break;
                default:
                    break;
            }
        }
        public MeasurementDeviceStatus GetStatus(string deviceId)
        {
            if (!_measurements.ContainsKey(deviceId))
            {
                // The update delegate keeps the existing value, so a status added between the
                // check and this call is not replaced. For example, two calls for "A" get the same
                // instance.
                _measurements.AddOrUpdate(deviceId, new MeasurementDeviceStatus(),
                    (key, existingVal) =>
                    {
                        return existingVal;
                    });
            }

            return _measurements[deviceId];
        }

        public void RemoveStatus(string deviceId)
        {
            MeasurementDeviceStatus val;

            // An unknown id is ignored.
            _measurements.TryRemove(deviceId, out val);
        }

        public void ClearMeasurementStatus()
        {
            // The next GetStatus call for any id creates a fresh status.
            _measurements.Clear();
        }
    }
}
