using Solrilor.Devices.Finder;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;

namespace Solrilor.Devices
{
    /// <summary>
    /// Process-wide singleton. Devices are only created and removed through changes to Urls.
    /// </summary>
    public class System
    {
        #region Fields  
        /// <summary>
        /// Lazy with a factory is thread-safe by default, so concurrent first calls to Instance
        /// still build a single System.
        /// </summary>
        private static readonly Lazy<System> _instance = new Lazy<System>(() => new System());
            
        List<Device> _devices = new List<Device>();
        SystemStatus _status;
        ReadOnlyCollection<Device> _readonlyDevices;
        ExternalMeasurementContainer _externalContainer;
        ManualResetEventSlim _waitOnStartTime;
        #endregion

        #region Properties  
        public ListWithEvents<ConnectionInfo> Urls { get; } = new ListWithEvents<ConnectionInfo>();
        #endregion

        #region constructor 
        private System()
        {
            _externalContainer = new ExternalMeasurementContainer();
            _status = new SystemStatus(_externalContainer);
            // Wraps the live list, so Devices shows later adds and removes without a new wrapper.
            _readonlyDevices = new ReadOnlyCollection<Device>(_devices);

            // Subscribed in the constructor so that every Urls change after creation adds or
            // removes a device.
            Urls.ListChanged += _urls_ListChanged;
        }
        #endregion
        #region Properties

        /// <summary>
        /// Singleton Instanz
        /// Wird überall benutzt
        /// </summary>
        public static System Instance { get { return _instance.Value; } }

        /// <summary>
        /// Item mit IExternalMeasurment Interface
        /// get im System nicht im SystemStatus genutzt
        /// </summary>
        public IExternalMeasurement ExternalMeasurement
        {
            get
            {
                return _externalContainer.ExternalMeasurement;
            }
            // The old object is unsubscribed before it is replaced, so its status events stop
            // reaching this System. Setting null only detaches.
            set
            {
                if (_externalContainer.ExternalMeasurement != null)
                {
                    _externalContainer.ExternalMeasurement.SystemStatusChanged -= ExternalMeasurement_SystemStatusChanged;
                }

                _externalContainer.ExternalMeasurement = value;

                if (_externalContainer.ExternalMeasurement != null)
                {
                    _externalContainer.ExternalMeasurement.SystemStatusChanged += ExternalMeasurement_SystemStatusChanged;
                }
            }
        }

        /// <summary>
        /// SystemStatus 
        /// genutzt in BoardView 
        /// </summary>
        public SystemStatus Status { get { return _status; } }

        /// <summary>
        /// IReadOnlyList mit allen aktiven Devices 
        /// </summary>
        public ReadOnlyCollection<Device> Devices { get { return _readonlyDevices; } }

        /// <summary>
        /// Null until a start command is run while an external measurement is used. Each new start
        /// disposes and replaces it, so callers should read it again rather than keep it across
        /// starts.
        /// </summary>
        public ManualResetEventSlim WaitOnStartTime
        {
            get
            {
                return _waitOnStartTime;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// wird in BoardView aufgerufen 
        /// </summary>
        public event EventHandler<DeviceEventArgs> DeviceConnected;

        /// <summary>
        /// Wird in BoardView aufgerufen
        /// </summary>
        public event EventHandler<DeviceEventArgs> DeviceDisconnected;

        /// <summary>
        /// Wird in System.Device_DeviceStatusChanged() aufgerufen 
        /// </summary>
        public event EventHandler<DeviceEventArgs> DeviceStatusChanged;

        /// <summary>
        /// Wird im Sensor Calc genutzt 
        /// </summary>
        public event EventHandler<ParamCheckerEventArgs> DeviceCheckParameterChanged;

        #endregion
        #region Handler  
        /// <summary>
        /// Wird im Constructor von System Instanziert 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _urls_ListChanged(object sender, ListChangedEventArgs<ConnectionInfo> e)
        {
            // Every item in an add or replace change gets a new device, built from a communicator
            // chosen for its connection.
            switch (e.ChangeType)
            {
                case ChangeType.Added:
                case ChangeType.NewInstance:
                case ChangeType.ChangedItem:
                case ChangeType.AddItemRange:
                    foreach (var item in e.Items)
                    {
                        var device = new Device(CommunicatorSelector.Instance.CreateCommunicator(item));
                        // Handlers are attached before the device is listed and announced, so no
                        // status event from it is missed.
                        device.DeviceStatusChanged += Device_DeviceStatusChanged;
                        device.CheckParameterChanged += Device_CheckParameterChanged;
                        this._devices.Add(device);

                        if (DeviceConnected != null)
                            DeviceConnected(this, new DeviceEventArgs(device));

                    }
                    break;
                case ChangeType.Remove:
                case ChangeType.RemoveAll:
                    foreach (var connection in e.Items)
                    {
                        // Index muss gefunden werden, da die Reihenfolge geändert werden kann 
                        var device = this._devices.Find(item => item.Connection.Equals(connection));
                        // The device is disposed before it is unsubscribed and removed.
                        // DeviceDisconnected still receives that disposed object.
                        device.Dispose();
                        device.DeviceStatusChanged -= Device_DeviceStatusChanged;
                        device.CheckParameterChanged -= Device_CheckParameterChanged;
                        this._devices.Remove(device);

                        if (DeviceDisconnected != null)
                            DeviceDisconnected(this, new DeviceEventArgs(device));
                    }
                    break;
            }
        }

        /// <summary>
        /// Invoke Methode von Externalmeasurment 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExternalMeasurement_SystemStatusChanged(object sender, EventArgs e)
        {
            // Waiters are released only while a start is pending and the external start time is
            // later than the current one. An equal or earlier time leaves them blocked.
            if (this._waitOnStartTime != null && this.Status.StartTime < ExternalMeasurement.StartTime)
            {
                this.Status.StartTime = ExternalMeasurement.StartTime;
                this._waitOnStartTime.Set();
            }
        }

        /// <summary>
        /// Invoked Event von Device_DeviceStatusChangedEvent 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Device_DeviceStatusChanged(object sender, DeviceEventArgs e)
        {
            // A newer start time or measurement number from any device updates the shared status.
            // StartTime is copied unless an external measurement object is set and uses external
            // measurement.
            var s = e.Device.Status;

            // nicht SetProperty , da bei Refire Event kein Update gesendet werden soll 
            if (this.Status.StartTime < s.StartTime || this.Status.MeasurementNumber < s.MeasurementNumber)
            {
                this.Status.MeasurementNumber = s.MeasurementNumber;
                if (this._externalContainer.ExternalMeasurement == null || !this._externalContainer.ExternalMeasurement.UseExternalMeasurement)
                {
                    this.Status.StartTime = s.StartTime;
                }
                
            }

            // Forwarded with the device as sender, even when the shared status did not change.
            if (this.DeviceStatusChanged != null)
                this.DeviceStatusChanged(sender, e);
        }

        /// <summary>
        /// Methode des Fireevent wird vom Sensor Calc wieder aufjenommen 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Device_CheckParameterChanged(object sender, ParamCheckerEventArgs e)
        {
            if (this.DeviceCheckParameterChanged != null)
                this.DeviceCheckParameterChanged(sender, e);
        }
        #endregion
        /// <summary>
        /// Command ex in ChartScope 
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public bool ExecuteCommand(string command)
        {
            // "0" and "1" are short forms for start and stop. Any other string is passed on
            // unchanged.
            if (command.Equals("0"))
            {
                command = CommandDefinitions.StartMeasurement;
            }
            else if (command.Equals("1"))
            {
                command = CommandDefinitions.StopMeasurement;
            }

            if (command.Equals(CommandDefinitions.StartMeasurement))
            {
                // A new start drops the previous wait handle. A new one is made only for external
                // measurement, so otherwise WaitOnStartTime stays null.
                if (this._waitOnStartTime != null)
                {
                    this._waitOnStartTime.Dispose();
                    this._waitOnStartTime = null;
                }

                if (ExternalMeasurement != null && ExternalMeasurement.UseExternalMeasurement)
                {
                    _waitOnStartTime = new ManualResetEventSlim(false);
                }
            }

            // False when there are no devices, otherwise true only if every device succeeds. &=
            // does not short-circuit, so every device still gets the command after a failure.
            var result = Devices.Count > 0;

            foreach (var device in Devices)
            {
                result &= device.ExecuteCommand(command);
            }
            return result;
        }
    }
}
