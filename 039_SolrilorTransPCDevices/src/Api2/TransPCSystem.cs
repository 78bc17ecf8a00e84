using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices.Api2.Internal;
using Solrilor.TransPC.Devices.Api2.Internal.SettingFiles;
using Solrilor.TransPC.Devices.Connectors;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;
using Parameter = Solrilor.TpcAccess.Enumerations.Parameter;

namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// A TransPC system: the recorders given in <see cref="Urls"/>, connected as one system of the
    /// TpcAccess API (or of the VHM service for net.tcp URLs). Status changes of the devices arrive
    /// on a thread of the API; they are worked off on a thread of this system (metadata of new
    /// blocks fetched, recording status updated) and the events are raised through
    /// <see cref="SynchronizingObject"/> when one is set.
    /// </summary>
    /// <example>
    /// <code language="CS">
    /// <![CDATA[TransPCSystem system = new TransPCSystem();
    /// TpcSystemHolder.TheTpcSystem = system;
    /// system.Urls.Add("127.0.0.1:10010");
    /// Input input = system.Devices[0].Boards['A'].Inputs[0];]]>
    /// </code>
    /// </example>
    public class TransPCSystem : IDisposable
    {
        private readonly ServiceConnector _connector;
        private readonly ListWithEvents<string> _urls = new ListWithEvents<string>();
        private List<Device> _devices = new List<Device>();
        private SystemStatus _status = new SystemStatus();
        private readonly ClusterStatusMonitor _monitor;
        private readonly object _processLock = new object();
        private readonly object _connectLock = new object();
        private readonly Queue<KeyValuePair<int, RawDeviceStatus>> _statusQueue = new Queue<KeyValuePair<int, RawDeviceStatus>>();
        private readonly AutoResetEvent _statusSignal = new AutoResetEvent(false);
        private readonly Thread _statusThread;
        private ISynchronizeInvoke _synchronizingObject;
        private VhmLockInfo _lockInfo;
        private bool _viewerMode;
        private volatile bool _disposed;

        public TransPCSystem()
        {
            ReceiveTimeout = 20;
            SendTimeout = 60;
            _connector = new ServiceConnector(this);
            SystemId = _connector.NewSystem();
            _monitor = new ClusterStatusMonitor(this);
            _monitor.NewBlock += (sender, e) => Raise(NewBlock, EventArgs.Empty);
            _urls.ListChanged += Urls_ListChanged;
            _statusThread = new Thread(StatusThread) { IsBackground = true, Name = "TransPCSystem status" };
            _statusThread.Start();
        }

        #region Events

        public event EventHandler<ConfigurationChangedEventArgs> ConfigurationChanged;
        public event EventHandler<NewMeasurementStartedEventArgs> NewMeasurementStarted;
        public event EventHandler<InstalledHardwareChangedEventArgs> InstalledHardwareChanged;
        public event EventHandler<ErrorStatusChangedEventArgs> ErrorStatusChanged;
        public event EventHandler<RecordingStatusChangedEventArgs> RecordingStatusChanged;
        public event EventHandler<NewDataAvailableEventArgs> NewDataAvailable;
        /// <summary>
        /// Raised once per device after the system has connected it.
        /// </summary>
        public event EventHandler<ConfigurationChangedEventArgs> DeviceConnected;
        public event EventHandler<DevicesEventArgs> DevicesDisconnected;
        public event EventHandler NewBlock;
        /// <summary>
        /// Raised when a running recording has ended.
        /// </summary>
        public event EventHandler MeasurementStopped;
        /// <summary>
        /// Raised when the external start or the autosequence state of a device changed.
        /// </summary>
        public event EventHandler<ConfigurationChangedEventArgs> ExternalASStatusChanged;
        public event EventHandler ViewerModeChanged;
        public event EventHandler<LockEventArgs> LockChanged;
        public event EventHandler BeforeHardwareSettingsLoad;
        /// <summary>
        /// Raised with the settings after <see cref="LoadConfiguration(TpcSettings)"/> applied them.
        /// </summary>
        public event Action<TpcSettings> SettingsLoaded;

        /// <summary>
        /// Called before and after <see cref="LoadConfiguration(TpcSettings)"/> writes the settings.
        /// </summary>
        public Action BeforeLoadingConfiguration { get; set; }
        public Action AfterLoadingConfiguration { get; set; }

        #endregion

        #region Properties

        public ServiceConnector Connector
        {
            get { return _connector; }
        }

        /// <summary>
        /// The id of this system in the TpcAccess API; device ids are this id plus the position.
        /// </summary>
        public int SystemId { get; private set; }

        /// <summary>
        /// The addresses of the devices ("ip:port", or "net.tcp://host:port/VhmTpcAccess"). Every
        /// change connects the system anew to the devices listed.
        /// </summary>
        public ListWithEvents<string> Urls
        {
            get { return _urls; }
        }

        public DeviceCollection Devices
        {
            get { return new DeviceCollection(_devices); }
        }

        public SystemStatus Status
        {
            get { return _status; }
        }

        /// <summary>
        /// Receive and send timeouts in seconds, handed to the API for each device added; the
        /// connection of the devices is waited for as long as the receive timeout.
        /// </summary>
        public int ReceiveTimeout { get; set; }
        public int SendTimeout { get; set; }

        /// <summary>
        /// The address of a recorder running on this machine, if any.
        /// </summary>
        public string LocalAddress { get; set; }

        /// <summary>
        /// True while the system connects to its devices; the events raised meanwhile describe a
        /// system that is still being built.
        /// </summary>
        public bool IsCheckingSystem { get; private set; }

        /// <summary>
        /// The object the events are raised through (usually the main form). A control must have
        /// its handle created before it is set.
        /// </summary>
        public ISynchronizeInvoke SynchronizingObject
        {
            get { return _synchronizingObject; }
            set
            {
                Control control = value as Control;
                if (control != null && !control.IsHandleCreated)
                    throw new InvalidOperationException(ResApi2.IfASystemWindowsFormsControlIsSetAsASynchronizingObjectForATransPCSystemTheHandleOfTheControlMustHaveBeenCreatedBeforeSettingItAsASynchronizingObjectCallControlCreateHandleToCreateTheHandle);
                _synchronizingObject = value;
            }
        }

        /// <summary>
        /// In viewer mode the system only reads; the connector skips every write.
        /// </summary>
        public bool ViewerMode
        {
            get { return _viewerMode; }
            set
            {
                if (_viewerMode == value)
                    return;
                _viewerMode = value;
                Raise(ViewerModeChanged, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The lock state of a VHM system, set by the VHM connector; null without a VHM.
        /// </summary>
        public VhmLockInfo LockInfo
        {
            get { return _lockInfo; }
            set
            {
                _lockInfo = value;
                Raise(LockChanged, new LockEventArgs(value));
            }
        }

        /// <summary>
        /// True when every cluster has a new block since this was last set to false.
        /// </summary>
        public bool HasEachClusterANewBlock
        {
            get { return _monitor.HasEachClusterANewBlock; }
            set { _monitor.HasEachClusterANewBlock = value; }
        }

        #endregion

        #region Connecting

        private void Urls_ListChanged(object sender, ListChangedEventArgs<string> e)
        {
            Connect();
        }

        /// <summary>
        /// Defines the system with the devices of <see cref="Urls"/> and builds the device objects.
        /// Devices that cannot be reached are listed with their error status.
        /// </summary>
        private void Connect()
        {
            lock (_connectLock)
            {
                IsCheckingSystem = true;
                try
                {
                    List<Device> oldDevices = DropDevices();
                    string[] urls = _urls.ToArray();

                    _connector.BeginSystemDefinition(SystemId);
                    try
                    {
                        foreach (Device device in oldDevices)
                        {
                            if (Array.IndexOf(urls, device.Url) < 0)
                                _connector.RemoveDevice(SystemId, device.Url);
                        }
                        foreach (string url in urls)
                        {
                            if (!oldDevices.Any(d => d.Url == url))
                                _connector.AddDevice(SystemId, url, ReceiveTimeout, SendTimeout);
                        }
                    }
                    finally
                    {
                        // Devices that cannot be reached are listed with their error status.
                        _connector.EndSystemDefinition(SystemId, ReceiveTimeout * 1000);
                    }

                    var devices = new List<Device>();
                    foreach (DeviceEntry entry in _connector.GetDeviceList(SystemId))
                    {
                        devices.Add(new Device(this, entry.DeviceId, entry.Url, entry.Url));
                    }
                    lock (_processLock)
                    {
                        _devices = devices;
                        // The measurement the devices already hold is taken over; only a later
                        // one counts as new.
                        foreach (Device device in devices)
                        {
                            RawDeviceStatus status = device.RawStatus;
                            if (status.DeviceError == ErrorCode.NoError && status.MeasurementNumber > _status.MeasurementNumber)
                            {
                                _status.MeasurementNumber = status.MeasurementNumber;
                                _status.MeasurementStartTime = status.MeasurementStartTime;
                            }
                        }
                    }
                    _connector.SetStatusCallback(this);
                    foreach (Device device in devices)
                    {
                        Raise(DeviceConnected, new ConfigurationChangedEventArgs(device));
                    }
                }
                finally
                {
                    IsCheckingSystem = false;
                }
            }
        }

        /// <summary>
        /// Empties the device list and the recording state; raises DevicesDisconnected for the
        /// devices dropped.
        /// </summary>
        private List<Device> DropDevices()
        {
            List<Device> old;
            _connector.ClearStatusCallback(SystemId);
            lock (_processLock)
            {
                old = _devices;
                _devices = new List<Device>();
                _monitor.ClearMeasurement();
                _status = new SystemStatus();
            }
            lock (_statusQueue)
            {
                _statusQueue.Clear();
            }
            if (old.Count > 0)
                Raise(DevicesDisconnected, new DevicesEventArgs(old));
            return old;
        }

        /// <summary>
        /// Drops all devices and empties <see cref="Urls"/>.
        /// </summary>
        /// <param name="deleteSystem">If true, the system is also deleted in the API; it cannot be
        /// connected again afterwards.</param>
        public void Disconnect(bool deleteSystem)
        {
            lock (_connectLock)
            {
                _urls.ListChanged -= Urls_ListChanged;
                try
                {
                    _urls.Clear();
                }
                finally
                {
                    _urls.ListChanged += Urls_ListChanged;
                }
                List<Device> old = DropDevices();
                if (old.Count > 0)
                {
                    _connector.BeginSystemDefinition(SystemId);
                    foreach (Device device in old)
                        _connector.RemoveDevice(SystemId, device.Url);
                    _connector.EndSystemDefinition(SystemId, ReceiveTimeout * 1000);
                }
                if (deleteSystem)
                    _connector.DeleteSystem(SystemId);
            }
        }

        /// <summary>
        /// Removes the device from the system (its URL from <see cref="Urls"/>).
        /// </summary>
        public void RemoveDevice(Device device)
        {
            _urls.Remove(device.Url);
        }

        /// <summary>
        /// The devices connected under the given URL.
        /// </summary>
        public List<Device> Find(string url)
        {
            return _devices.FindAll(d => string.Equals(d.Url, url, StringComparison.OrdinalIgnoreCase));
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            Disconnect(true);
            _statusSignal.Set();
        }

        #endregion

        #region Status

        /// <summary>
        /// Called by the connectors (on their own thread) whenever the status of a device changed.
        /// </summary>
        internal void StatusChangedCallback(int deviceIndex, RawDeviceStatus status)
        {
            lock (_statusQueue)
            {
                _statusQueue.Enqueue(new KeyValuePair<int, RawDeviceStatus>(deviceIndex, status));
            }
            _statusSignal.Set();
        }

        private void StatusThread()
        {
            while (!_disposed)
            {
                _statusSignal.WaitOne();
                while (!_disposed)
                {
                    KeyValuePair<int, RawDeviceStatus> item;
                    lock (_statusQueue)
                    {
                        if (_statusQueue.Count == 0)
                            break;
                        item = _statusQueue.Dequeue();
                    }
                    try
                    {
                        ProcessStatus(item.Key, item.Value);
                    }
                    catch (TransPCException)
                    {
                        // A device that fails while its status is worked off shows the error in
                        // its next status.
                    }
                }
            }
        }

        /// <summary>
        /// Reads the status of every device from the API and works it off at once.
        /// </summary>
        public void UpdateStatusManually()
        {
            foreach (Device device in _devices)
            {
                ProcessStatus(device.DeviceId, _connector.GetDeviceStatus(device.DeviceId));
            }
        }

        private void ProcessStatus(int deviceIndex, RawDeviceStatus status)
        {
            Device device;
            Device.DeviceStatusChangeInfo changes;
            bool newMeasurement = false, recStateChanged, newMeasScope, newData, stopped;
            lock (_processLock)
            {
                device = _devices.Find(d => d.DeviceIndex == deviceIndex % ServiceConnector.TpcSystemMultiplier);
                if (device == null)
                    return;
                changes = device.SetStatusInfo(status);
                // Set before the measurement number: a caller that waits for a new number reads the
                // devices' state of that same status.
                _status.AreAllDevicesOk = _devices.All(d => d.RawStatus.DeviceError == ErrorCode.NoError);

                if (status.DeviceError == ErrorCode.NoError && status.MeasurementNumber > _status.MeasurementNumber)
                {
                    newMeasurement = true;
                    _monitor.ClearMeasurement();
                    _status.MeasurementNumber = status.MeasurementNumber;
                    _status.MeasurementStartTime = status.MeasurementStartTime;
                }

                _monitor.UpdateStatus(device, status, out recStateChanged, out newMeasScope);
                try
                {
                    _monitor.DoMetaDataUpdateWork();
                }
                catch (TransPCException)
                {
                    // Metadata of a block the device does not give yet (e.g. block 0 of an armed
                    // scope); it is asked for again with the next status.
                }
                // A new measurement is announced before its data goes public, so what is cleared
                // for it (e.g. cached samples) is never data of the new measurement itself.
                if (newMeasurement || newMeasScope)
                    Raise(NewMeasurementStarted, new NewMeasurementStartedEventArgs());
                newData = _monitor.MakeNewDataPublic();

                bool wasActive = _status.IsRecordingActive;
                _status.IsRecordingActive = _monitor.IsRecordingActive();
                _status.IsRecordingStopped = _monitor.IsRecordingStopped();
                _status.TotalRecordedBlocks = _monitor.GetTotalRecordedBlocks();
                _status.TotalRecordedSamples = _monitor.GetTotalRecordedSamples();
                _status.TotalDataLosses = _monitor.GetTotalDataLosses();
                stopped = wasActive && !_status.IsRecordingActive;
            }

            if (changes.HardwareChanged)
                Raise(InstalledHardwareChanged, new InstalledHardwareChangedEventArgs(device));
            if (changes.ErrorStatusChanged)
                Raise(ErrorStatusChanged, new ErrorStatusChangedEventArgs(device));
            if (changes.ParameterChanged)
                Raise(ConfigurationChanged, new ConfigurationChangedEventArgs(device));
            if (recStateChanged || changes.RecordingStatusChanged)
                Raise(RecordingStatusChanged, new RecordingStatusChangedEventArgs());
            if (changes.RecordingStatusChanged || changes.ExternalASStatusChanged)
                Raise(ExternalASStatusChanged, new ConfigurationChangedEventArgs(device));
            if (newData)
                Raise(NewDataAvailable, new NewDataAvailableEventArgs());
            if (stopped)
                Raise(MeasurementStopped, EventArgs.Empty);
        }

        /// <summary>
        /// True while any cluster is armed or recording.
        /// </summary>
        public bool IsRecording()
        {
            return _status.IsRecordingActive;
        }

        /// <summary>
        /// True while the given board is armed or recording (false once the worker is cancelled).
        /// </summary>
        public bool IsRecording(int deviceNr, char boardAddress, IWorker worker)
        {
            if (worker != null && worker.IsCancellationRequested)
                return false;
            Board board = GetBoard(deviceNr, boardAddress);
            if (board == null)
                return false;
            RecordingState state = board.RecordingStatus.RecordingState;
            return state == RecordingState.Armed || state == RecordingState.Active;
        }

        /// <summary>
        /// Asks the devices up to <paramref name="checks"/> times, <paramref name="delayMilliseconds"/>
        /// apart, whether a recording is running; stops early when the worker is cancelled.
        /// </summary>
        public bool IsRecording(int checks, int delayMilliseconds, IWorker worker)
        {
            for (int i = 0; i < checks; i++)
            {
                if (worker != null && worker.IsCancellationRequested)
                    return false;
                UpdateStatusManually();
                if (IsRecording())
                    return true;
                Thread.Sleep(delayMilliseconds);
            }
            return false;
        }

        #endregion

        #region Commands

        /// <summary>
        /// Sends a command to all devices; an error of the API is thrown as TransPCException.
        /// </summary>
        public bool ExecuteSystemCommand(TPC_SystemCommand command)
        {
            ErrorCode error;
            return _connector.ExecuteSystemCommand(SystemId, command, out error);
        }

        public void StartMeasurement()
        {
            ExecuteSystemCommand(TPC_SystemCommand.StartMeasurement);
        }

        public void StartGPSSync()
        {
            ExecuteSystemCommand(TPC_SystemCommand.StartGPSSync);
        }

        public bool SoftwareTrigger()
        {
            return ExecuteSystemCommand(TPC_SystemCommand.SoftwareTrigger);
        }

        public void AbortMeasurement()
        {
            ExecuteSystemCommand(TPC_SystemCommand.StopMeasurement);
        }

        /// <summary>
        /// Arms the devices to start on the external start signal.
        /// </summary>
        public void ExtStart()
        {
            ExecuteSystemCommand(TPC_SystemCommand.ArmExternalStart);
        }

        public void ExtStop()
        {
            ExecuteSystemCommand(TPC_SystemCommand.DisarmExternalStart);
        }

        public void StopAutosequence()
        {
            foreach (Device device in _devices)
                _connector.StopAutosequence(device.DeviceId);
        }

        /// <summary>
        /// The autosequence text the first recorder holds ("" without recorders).
        /// </summary>
        public string GetAutosequence()
        {
            return _devices.Count > 0 ? _connector.GetAutosequence(_devices[0].DeviceId) : "";
        }

        /// <summary>
        /// Loads the autosequence text (the TpcServer's format) into every recorder.
        /// </summary>
        public void LoadAutosequence(string text)
        {
            foreach (Device device in _devices)
                _connector.LoadAutosequence(device.DeviceId, text);
        }

        public void StartAutosequence()
        {
            foreach (Device device in _devices)
                _connector.StartAutosequence(device.DeviceId);
        }

        public void BeginSet()
        {
            _connector.BeginSet(SystemId);
        }

        public void EndSet()
        {
            _connector.EndSet(SystemId);
        }

        public void CancelSet()
        {
            _connector.CancelSet(SystemId);
        }

        public void ResetConfiguration()
        {
            _connector.ResetConfiguration(SystemId);
        }

        /// <summary>
        /// The text of an API error, from the connector of the current system.
        /// </summary>
        public static string ErrorToString(ErrorCode error)
        {
            return TpcSystemHolder.TheTpcSystem.Connector.ErrorToString(error);
        }

        #endregion

        #region Boards, inputs and clusters

        public List<Board> GetAllBoards()
        {
            var boards = new List<Board>();
            foreach (Device device in _devices)
                boards.AddRange(device.Boards);
            return boards;
        }

        public Input[] GetAllInputs()
        {
            return _devices.SelectMany(d => d.GetAllInputs()).ToArray();
        }

        public Input GetInput(int deviceNr, char boardAddress, int inputNr)
        {
            Board board = GetBoard(deviceNr, boardAddress);
            return board != null && inputNr >= 0 && inputNr < board.Inputs.Count ? board.Inputs[inputNr] : null;
        }

        /// <summary>
        /// The first input whose channel name is <paramref name="name"/>, or null.
        /// </summary>
        public Input GetInputByName(string name)
        {
            return GetAllInputs().FirstOrDefault(i => i.Name == name);
        }

        /// <summary>
        /// The number of recorded blocks of the input that can be read now.
        /// </summary>
        public int GetNumberOfAvailableBlocks(int deviceNr, char boardAddress, int inputNr)
        {
            Input input = GetInput(deviceNr, boardAddress, inputNr);
            return input == null ? 0 : input.RecordedBlocks.Count;
        }

        private Board GetBoard(int deviceNr, char boardAddress)
        {
            List<Device> devices = _devices;
            return deviceNr >= 0 && deviceNr < devices.Count ? devices[deviceNr].Boards[boardAddress] : null;
        }

        public IList<Board> GetBoardsWithClusterNr(int clusterNr)
        {
            return GetAllBoards().FindAll(b => b.ClusterNumber == clusterNr);
        }

        public IList<Input> GetInputsWithClusterNr(int clusterNr, bool mustBeActive)
        {
            var inputs = new List<Input>();
            foreach (Board board in GetBoardsWithClusterNr(clusterNr))
            {
                foreach (Input input in board.Inputs)
                {
                    if (!mustBeActive || input.AmplifierSettings.InputMode != InputMode.NotAvailable)
                        inputs.Add(input);
                }
            }
            return inputs;
        }

        public IList<int> GetClusterNrsInUse()
        {
            return GetAllBoards().Select(b => b.ClusterNumber).Distinct().OrderBy(n => n).ToList();
        }

        /// <summary>
        /// Limits of the cluster: the smallest block length and sample rate of its boards, ECR
        /// extensions only when all boards have them.
        /// </summary>
        public ClusterInfo GetClusterInfo(int clusterNr)
        {
            IList<Board> boards = GetBoardsWithClusterNr(clusterNr);
            if (boards.Count == 0)
                return new ClusterInfo(0, 0, false);
            return new ClusterInfo(boards.Min(b => b.Info.MaximumBlockLength), boards.Min(b => b.Info.MaximumSampleRate),
                boards.All(b => b.Info.SupportsEcrExtensions));
        }

        /// <summary>
        /// The time base of the cluster (that of its first board), or null.
        /// </summary>
        public TimeBaseSettings GetTimeBaseSettingsOfCluster(int clusterNr)
        {
            Board board = GetBoardsWithClusterNr(clusterNr).FirstOrDefault();
            return board == null ? null : board.TimeBaseSettings;
        }

        public RecordingStatus GetRecordingStatusOfCluster(int clusterNr)
        {
            Board board = GetBoardsWithClusterNr(clusterNr).FirstOrDefault();
            return board == null ? null : board.RecordingStatus;
        }

        /// <summary>
        /// The operation mode the devices last reported for the cluster, or null when no board
        /// of the cluster has reported one.
        /// </summary>
        public TimeBaseMode? GetOperationMode(int clusterNr)
        {
            foreach (Device device in _devices)
            {
                RawDeviceStatus status = device.RawStatus;
                if (status.ClusterNumbers == null || status.OperationModes == null)
                    continue;
                foreach (Board board in device.Boards)
                {
                    int index = board.BoardIndex;
                    if (index < status.ClusterNumbers.Length && index < status.OperationModes.Length && status.ClusterNumbers[index] == clusterNr)
                        return (TimeBaseMode)status.OperationModes[index];
                }
            }
            return null;
        }

        /// <summary>
        /// The time base mode set on the first board.
        /// </summary>
        public TimeBaseMode GetCurrentTimeBaseMode()
        {
            Board board = GetAllBoards().FirstOrDefault();
            return board == null ? TimeBaseMode.Scope : board.TimeBaseSettings.TimeBaseMode;
        }

        /// <summary>
        /// The time base mode the current measurement was recorded with (of the first board).
        /// </summary>
        public TimeBaseMode GetPreviousTimeBaseMode()
        {
            Board board = GetAllBoards().FirstOrDefault();
            if (board == null)
                return TimeBaseMode.Scope;
            TimeBaseMode? mode = GetOperationMode(board.ClusterNumber);
            return mode ?? board.TimeBaseSettings.TimeBaseMode;
        }

        /// <summary>
        /// Board-wide (time base) parameters are numbered below the input parameters.
        /// </summary>
        public static bool IsTimebaseParameter(Parameter parameter)
        {
            return parameter < Parameter.InputMode;
        }

        #endregion

        #region Hardware settings (.tps.xml)

        /// <summary>
        /// The settings of all devices as written to a hardware settings file.
        /// </summary>
        public TpcSettings GetConfiguration(List<AdditionalSetting> additionalSettings)
        {
            var settings = new TpcSettings();
            foreach (Device device in _devices)
            {
                var fileDevice = new Internal.SettingFiles.Device { Url = device.Url };
                foreach (Board board in device.Boards)
                {
                    var fileBoard = new Internal.SettingFiles.Board { Address = board.BoardIndex, ClusterNumber = board.ClusterNumber };
                    foreach (var name in SettingNames.Timebase)
                        AddParameter(fileBoard.Timebase.Parameters, board, 0, name.Key, name.Value);
                    foreach (Input input in board.Inputs)
                    {
                        var fileInput = new Internal.SettingFiles.Input { Number = input.InputIndex };
                        foreach (var name in SettingNames.Input)
                            AddParameter(fileInput.Parameters, board, input.InputIndex, name.Key, name.Value);
                        fileBoard.Inputs.Add(fileInput);
                    }
                    fileDevice.Boards.Add(fileBoard);
                }
                if (device.Boards.Count > 0)
                    fileDevice.SyncClockOut = device.Boards[0].TimeBaseSettings.ExternalTimebaseOutFrequency != 0;
                foreach (AttributeEntry attribute in device.GetAllAttributes())
                {
                    fileDevice.TpcAttributes.Add(new TpcAttribute
                    {
                        BoardAddress = ServiceConnector.BoardCharToIndex(attribute.BoardAddress),
                        InputNumber = attribute.InputNumber,
                        Name = attribute.Name,
                        Value = attribute.Value
                    });
                }
                settings.Devices.Add(fileDevice);
            }
            if (additionalSettings != null)
                settings.AdditionalSettings.AddRange(additionalSettings);
            return settings;
        }

        private void AddParameter(List<Internal.SettingFiles.Parameter> list, Board board, int inputNumber, Parameter parameter, string name)
        {
            try
            {
                list.Add(new Internal.SettingFiles.Parameter(name, _connector.GetParameter(board.Device.DeviceId, board.BoardIndex, inputNumber, parameter)));
            }
            catch (TransPCException ex)
            {
                // A parameter this hardware does not have is left out of the file.
                if (ex.ErrorCode != ErrorCode.UnsupportedParameter)
                    throw;
            }
        }

        public void SaveConfiguration(string filepath, TpcSettings settings)
        {
            using (var stream = new FileStream(filepath, FileMode.Create))
            {
                new XmlSerializer(typeof(TpcSettings)).Serialize(stream, settings);
            }
        }

        public bool LoadConfiguration(string filepath)
        {
            TpcSettings settings;
            using (var stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
            {
                settings = (TpcSettings)new XmlSerializer(typeof(TpcSettings)).Deserialize(stream);
            }
            return LoadConfiguration(settings);
        }

        /// <summary>
        /// Writes the settings to the devices (the device of the same URL, else the one at the same
        /// position) in one set; a value a device refuses cancels the set and is thrown as
        /// TransPCException.
        /// </summary>
        public bool LoadConfiguration(TpcSettings settings)
        {
            Raise(BeforeHardwareSettingsLoad, EventArgs.Empty);
            if (BeforeLoadingConfiguration != null)
                BeforeLoadingConfiguration();
            try
            {
                BeginSet();
                try
                {
                    for (int i = 0; i < settings.Devices.Count; i++)
                    {
                        Internal.SettingFiles.Device fileDevice = settings.Devices[i];
                        Device device = _devices.Find(d => d.Url == fileDevice.Url) ?? (i < _devices.Count ? _devices[i] : null);
                        if (device != null)
                            LoadDevice(device, fileDevice);
                    }
                    EndSet();
                }
                catch (Exception)
                {
                    CancelSet();
                    throw;
                }
            }
            finally
            {
                if (AfterLoadingConfiguration != null)
                    AfterLoadingConfiguration();
            }
            if (SettingsLoaded != null)
                SettingsLoaded(settings);
            return true;
        }

        private void LoadDevice(Device device, Internal.SettingFiles.Device fileDevice)
        {
            int[] clusters = device.GetClusterNumbers();
            bool clustersChanged = false;
            foreach (Internal.SettingFiles.Board fileBoard in fileDevice.Boards)
            {
                Board board = device.Boards[ServiceConnector.BoardIndexToChar(fileBoard.Address)];
                if (board == null)
                    continue;
                if (fileBoard.Address < clusters.Length && clusters[fileBoard.Address] != fileBoard.ClusterNumber)
                {
                    clusters[fileBoard.Address] = fileBoard.ClusterNumber;
                    clustersChanged = true;
                }
                foreach (Internal.SettingFiles.Parameter parameter in fileBoard.Timebase.Parameters)
                    SetParameter(device, board, 0, SettingNames.Timebase, parameter);
                foreach (Internal.SettingFiles.Input fileInput in fileBoard.Inputs)
                {
                    if (fileInput.Number < board.Inputs.Count)
                    {
                        foreach (Internal.SettingFiles.Parameter parameter in fileInput.Parameters)
                            SetParameter(device, board, fileInput.Number, SettingNames.Input, parameter);
                    }
                }
            }
            if (clustersChanged)
                device.SetClusterNumbers(clusters);
            foreach (TpcAttribute attribute in fileDevice.TpcAttributes)
                device.SetAttribute(ServiceConnector.BoardIndexToChar(attribute.BoardAddress), attribute.InputNumber, attribute.Name, attribute.Value);
        }

        private static void SetParameter(Device device, Board board, int inputNumber, IDictionary<Parameter, string> names, Internal.SettingFiles.Parameter parameter)
        {
            foreach (var name in names)
            {
                if (name.Value == parameter.Name)
                {
                    device.SetParameter(board.BoardAddress, inputNumber, name.Key, parameter.Value);
                    return;
                }
            }
        }

        #endregion

        /// <summary>
        /// Raises the event through the synchronizing object when one is set (without waiting for
        /// the handlers), else on the calling thread.
        /// </summary>
        private void Raise<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler == null)
                return;
            ISynchronizeInvoke sync = _synchronizingObject;
            if (sync != null && sync.InvokeRequired)
                sync.BeginInvoke(handler, new object[] { this, args });
            else
                handler(this, args);
        }

        private void Raise(EventHandler handler, EventArgs args)
        {
            if (handler == null)
                return;
            ISynchronizeInvoke sync = _synchronizingObject;
            if (sync != null && sync.InvokeRequired)
                sync.BeginInvoke(handler, new object[] { this, args });
            else
                handler(this, args);
        }
    }
}
