using System;
using System.Collections.Generic;
using Solrilor.TransPC.Devices.Api2;
using System.IO;

using Solrilor.TpcAccess.Enumerations;
using Solrilor.TpcAccess.Structs;
using Solrilor.TransPC.Devices.Api2.Internal;
using Solrilor.Utils;

namespace Solrilor.TransPC.Devices.Connectors
{
    /// <summary>
    /// Represents a VHM connector that implements the IServiceConnector interface for communication with TransPC devices.
    /// </summary>
    /// \ingroup Api2
	public class VHMConnector : IServiceConnector
    {
        /// <summary>
        /// Recreated on every ConnectToService. It is set to null on errors and when the connector
        /// changes.
        /// </summary>
        private System.ServiceModel.DuplexChannelFactory<Solrilor.VirtualSystem.Interfaces.ITpcAccess> _factory = null;
        private Solrilor.VirtualSystem.Interfaces.ITpcAccess _access = null;
        /// <summary>
        /// Reconnect timer. It is started only by ExceptionHappened and restarted by its own
        /// handler while reconnecting keeps failing.
        /// </summary>
        private System.Timers.Timer _checkTimerAfterError = new System.Timers.Timer();

        private TransPCSystem _transPCSystem = null;
        private AutoMapper.IMapper _map = null;
        /// <summary>
        /// Device count from the last GetDeviceList. The check timer uses it to know which device
        /// indices to refresh after reconnecting.
        /// </summary>
        private int _lastNrOfDevices = 0;
        /// <summary>
        /// One placeholder per device, created by GetDeviceList and filled with board and input
        /// shapes by GetDeviceStatus. ExceptionHappened uses these shapes to build no-connection
        /// statuses.
        /// </summary>
        private List<VhmInternalDevice> _devices = new List<VhmInternalDevice>();
        private System.Timers.Timer _pingTimer = new System.Timers.Timer();
        private string _lastUrl = "";
        /// <summary>
        /// While true, every remote method returns its fallback value without touching _access.
        /// Only the check timer clears it, and ConnectorChanging resets it.
        /// </summary>
        private bool _errorHappened = false;
        /// <summary>
        /// Gates ExceptionHappened and both timer handlers. Set by InitializeConnector and cleared
        /// by ConnectorChanging.
        /// </summary>
        private bool _connectorEnabled = false;

        private object _lockObject = new object();

        /// <summary>
        /// Triggered when the connected federation is changed, or a federation is changed or created 
        /// </summary>
        public event EventHandler DevicesChanged;

        /// <summary>
        /// Initializes a new instance of the VHMConnector class with a given TransPCSystem.
        /// It sets up the timers for checking after an error and pinging and applies AutoMapper configurations for mapping between various data contracts.
        /// </summary>
        /// \ingroup Api2
        public VHMConnector(TransPCSystem system)
        {
            string common = ApplicationInfo.CommonApplicationDataPath;
            string logPath = Path.Combine(common, "log.txt");

            //Init _checkTimerAfterError
            this._checkTimerAfterError.Interval = 5000;
            // Fires on a thread pool thread. The handler stops the timer itself, and the timer is
            // not started here.
            this._checkTimerAfterError.Elapsed += _checkTimerAfterError_Elapsed;

            //Init _pingTimer
            this._pingTimer.Interval = 3000;
            // Started by AddDevice after a successful connection, not here.
            this._pingTimer.Elapsed += _pingTimer_Elapsed;

            this._transPCSystem = system;
            // ShouldMapProperty also admits internal getters (IsAssembly), so internal properties
            // take part in mapping. Protected internal getters are not included.
            var c = new AutoMapper.MapperConfiguration((AutoMapper.IMapperConfigurationExpression cfg) =>
            {
                //Add all public and internal properties that have get methods to mapping
                cfg.ShouldMapProperty = p => p.GetMethod.IsPublic || p.GetMethod.IsAssembly;

                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAdcOverloadState, Solrilor.TpcAccess.Enumerations.ADCOverloadState>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel, AssociatedChannel>().ReverseMap();
                //For the mapping between VhmParameter and ParameterEntry, we need to create our own mapping, because the BoardAddress is handled differently in the VHM-Interface and in the TransPCSystem interfaces (different data types)
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmParameter, ParameterEntry>()
                    .ForMember(dest => dest.BoardAddress, opt => opt.MapFrom(src => src.BoardAddress + 65))
                    .ForMember(dest => dest.Parameter, opt => opt.MapFrom(src => (Parameter)src.Parameter));
				// Together with the map above, BoardAddress differs by 65 between the VHM
				// contracts and this API: VHM board 0 becomes 65 here, and this reverse map
				// subtracts 65 again, so a round trip gives back the same value. Parameter goes
				// through a plain int cast in both directions, so both sides must use the same
				// numeric values.
				cfg.CreateMap<ParameterEntry, Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmParameter>()
                    .ForMember(dest => dest.BoardAddress, opt => opt.MapFrom(src => src.BoardAddress - 65))
                    .ForMember(dest => dest.Parameter, opt => opt.MapFrom(src => (int)src.Parameter));
                //For the mapping between VhmAttribute and AttributeEntry, we need to create our own mapping, because the BoardAddress is handled differently in the VHM-Interface and in the TransPCSystem interfaces (different data types)
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute, AttributeEntry>()
                    .ForMember(dest => dest.BoardAddress, opt => opt.MapFrom(src => src.BoardAddress + 65));
                // Attribute maps use the same offset of 65 as the parameter maps: VHM board 2
                // becomes 67 here and 67 goes back as 2. If one direction changes, the other must
                // change with it or round trips drift.
                cfg.CreateMap<AttributeEntry, Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute>()
                    .ForMember(dest => dest.BoardAddress, opt => opt.MapFrom(src => src.BoardAddress - 65));
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAutoseqStatus, Solrilor.TpcAccess.Enumerations.AutoseqStatus>().ReverseMap();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAveragingOptions, Solrilor.TpcAccess.Enumerations.AveragingOptions>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmBoardInfo, Solrilor.TpcAccess.Structs.TPC_BoardInfo>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmBoardStatus, RawDeviceStatus.BoardStatus>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDateTime, Solrilor.TpcAccess.Structs.TPC_DateTime>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeviceInfo, Solrilor.TpcAccess.Structs.TPC_DeviceInfo>();
                //We Need a user defined data conversion for converting the VhmDateTime Struct to DateTime
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeviceStatus, RawDeviceStatus>()
                    .ForMember(dest => dest.MeasurementStartTime, opt => opt.MapFrom(src => new DateTime(src.MeasurementStartTime.Year,
                                                                                                        src.MeasurementStartTime.Month,
                                                                                                        src.MeasurementStartTime.Day,
                                                                                                        src.MeasurementStartTime.Hour,
                                                                                                        src.MeasurementStartTime.Minute,
                                                                                                        src.MeasurementStartTime.Second,
                                                                                                        src.MeasurementStartTime.MilliSecond)));
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDifferentialInputOptions, Solrilor.TpcAccess.Enumerations.DifferentialInputOptions>();
                // These three enum maps carry ReverseMap because SetTrigger maps from this API to
                // the VHM types. Enum maps without ReverseMap work only from the VHM side to this
                // side.
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerComperatorMode, Solrilor.TpcAccess.Enumerations.TPC_EasyTriggerComperatorMode>().ReverseMap();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerFlags, Solrilor.TpcAccess.Enumerations.TPC_EasyTriggerFlags>().ReverseMap();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerMode, Solrilor.TpcAccess.Enumerations.TPC_EasyTriggerMode>().ReverseMap();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmExternStartState, Solrilor.TpcAccess.Enumerations.ExternStartState>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmFilterOptions, Solrilor.TpcAccess.Enumerations.FilterOptions>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmInputInfo, Solrilor.TpcAccess.Structs.TPC_InputInfo>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmInputStatus, RawDeviceStatus.BoardStatus.InputStatus>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmOffsetOptions, Solrilor.TpcAccess.Enumerations.OffsetOptions>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmOperationModeBits, OperationModeBits>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmOperationModeOptions, Solrilor.TpcAccess.Enumerations.OperationModeOptions>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmRecordingState, Solrilor.TpcAccess.Enumerations.RecordingState>();
                // As with the device status map above, the start time is built field by field into
                // a DateTime. Any component outside DateTime's range, such as a month of 0, makes
                // the mapping throw. Callers turn that into a fallback value: GetTMetaData returns
                // an empty TMetaData, and GetDeviceStatus reports no connection.
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmTMetaData, TMetaData>()
                    .ForMember(dest => dest.StartTime, opt => opt.MapFrom(src => new DateTime(src.StartTime.Year, src.StartTime.Month,
                                                                                                          src.StartTime.Day, src.StartTime.Hour,
                                                                                                          src.StartTime.Minute, src.StartTime.Second,
                                                                                                          src.StartTime.MilliSecond)));
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmTriggerExtensionOptions, Solrilor.TpcAccess.Enumerations.TriggerExtensionOptions>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmTriggerState, Solrilor.TpcAccess.Enumerations.TriggerState>();
                cfg.CreateMap<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmYMetaData, YMetaData>();
            });
            // The mapper is built once per connector and shared by all calls and by
            // WcfStatusCallbacks through Map.
            this._map = c.CreateMapper();
        }
        /// <summary>
        /// Exposed internally so WcfStatusCallbacks can map statuses with the same configuration.
        /// </summary>
        internal AutoMapper.IMapper Map => this._map;

        /// <summary>
        /// Retrieves or sets the TransPCSystem associated with the VHMConnector.
        /// </summary>
        /// \ingroup Api2
        public TransPCSystem TransPCSystem { get => _transPCSystem; set => _transPCSystem = value; }
        protected void RaiseDevicesChangedEvent()
        {
            // Does nothing when there are no subscribers. Raised from the ping timer thread.
            if (DevicesChanged != null)
                DevicesChanged(this, EventArgs.Empty);
        }

        public void ConnectToService(string url)
        {
            // Closes the previous factory before a new one is built, so a reconnect does not leave
            // two channels open. An exception from Close leaves this method before anything else
            // changes.
            if (_factory != null)
            {
                _factory.Close();
                _factory = null;
            }

            System.ServiceModel.NetTcpBinding binding = new System.ServiceModel.NetTcpBinding();
            //Always Increase message size up to 2GByte
            binding.MaxReceivedMessageSize = 2147483647;
            // In buffered transfer mode WCF requires MaxBufferSize to equal
            // MaxReceivedMessageSize. Both are int.MaxValue, 2147483647 bytes.
            binding.MaxBufferSize = 2147483647;
            // No transport or message security is applied on this binding, so the traffic,
            // including SetPassword, goes unprotected over TCP.
            binding.Security.Mode = System.ServiceModel.SecurityMode.None;
            System.ServiceModel.EndpointAddress endpointAddress = new System.ServiceModel.EndpointAddress(url);

            // Stored before the channel is created so that the check timer can retry the same
            // address even if creation or subscription below throws.
            _lastUrl = url;

            WcfStatusCallbacks wcfStatusCallbacks = new WcfStatusCallbacks(this);
            // The duplex channel delivers server callbacks to this WcfStatusCallbacks instance. It
            // holds a reference back to this connector to reach Map and TransPCSystem.
            System.ServiceModel.InstanceContext instanceContext = new System.ServiceModel.InstanceContext(wcfStatusCallbacks);

            _factory = new System.ServiceModel.DuplexChannelFactory<Solrilor.VirtualSystem.Interfaces.ITpcAccess>(instanceContext, 
                                                                                                               binding, 
                                                                                                               endpointAddress);
            _access = _factory.CreateChannel();
            // Status and lock callbacks arrive only after this subscription. Exceptions from here
            // or from GetLockInfo propagate to the caller; AddDevice and the check timer catch
            // them.
            _access.SubscribeToEvents();

            var lockInfo = _access.GetLockInfo();
            // TransPCSystem must not be null when connecting, or this line throws after the
            // channel is already open.
            this.TransPCSystem.LockInfo = lockInfo;
        }

        /// <summary>
        /// Initiates a new system and returns its identifier.
        /// </summary>
        /// <returns>The identifier of the newly created system.</returns>
        /// \ingroup Api2
        public int NewSystem()
        {
            // Always 0. No remote system is created here.
            return 0;
        }

        /// <summary>
        /// Deletes a system with the given identifier.
        /// </summary>
        /// <param name="id">The identifier of the system to be deleted.</param>
        /// \ingroup Api2
        public void DeleteSystem(int id)
        {
            if (_errorHappened)
                return;
            try
            {
                _access.DeleteSystem(id);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Begins the definition of a system with the given identifier.
        /// </summary>
        /// <param name="systemId">The identifier of the system for which the definition begins.</param>
        /// \ingroup Api2
		public void BeginSystemDefinition(int systemId)
        {
        }

        /// <summary>
        /// Adds a device to a system with the given identifier and URL, along with timeout values for receiving and sending.
        /// </summary>
        /// <param name="systemId">The identifier of the system to which the device will be added.</param>
        /// <param name="url">The URL of the device to be added.</param>
        /// <param name="recieveTimeOut">The timeout value (in milliseconds) for receiving data from the device.</param>
        /// <param name="sendTimeOut">The timeout value (in milliseconds) for sending data to the device.</param>
        /// <returns>The status or result of the device addition operation.</returns>
        /// \ingroup Api2
        public int AddDevice(int systemId, string url, int recieveTimeOut, int sendTimeOut)
        {
            try
            {
                ConnectToService(url);
                // The ping starts only after ConnectToService succeeded. On failure
                // ExceptionHappened starts the check timer instead.
                this._pingTimer.Start();
                return 0;
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                // 0 means connected and -1 means the connection attempt threw.
                return -1;
            }
        }

        /// <summary>
        /// Removes a device from a system with the given identifier and URL.
        /// </summary>
        /// <param name="systemId">The identifier of the system from which the device will be removed.</param>
        /// <param name="url">The URL of the device to be removed.</param>
        /// \ingroup Api2
        public void RemoveDevice(int systemId, string url)
        {
            if (_errorHappened)
                return;
            try
            {
                _access.RemoveDevice(systemId, url);
                // Events are unsubscribed only after the removal succeeded. If RemoveDevice
                // throws, the subscription stays.
                _access.UnsubscribeToEvents();
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Ends the system definition for a system with the given identifier and connection timeout.
        /// </summary>
        /// <param name="systemId">The identifier of the system for which the definition ends.</param>
        /// <param name="connectionTimeoutMilliseconds">The timeout value (in milliseconds) for the system connection.</param>
        /// <returns>An ErrorCode enum value indicating the status or result of the system definition ending operation.</returns>
        /// \ingroup Api2
		public ErrorCode EndSystemDefinition(int systemId, int connectionTimeoutMilliseconds)
        {
            if (_errorHappened)
                return ErrorCode.SE_ErrorNoConnection;
            try
            {
                // The remote int result is cast directly to ErrorCode, so both sides must share
                // the numeric values.
                return (ErrorCode)_access.EndSystemDefinition(systemId, connectionTimeoutMilliseconds);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return ErrorCode.SE_ErrorNoConnection;
            }
        }

        /// <summary>
        /// Retrieves a list of devices for a system with the given identifier.
        /// </summary>
        /// <param name="systemId">The identifier of the system for which to retrieve the device list.</param>
        /// <returns>An array of DeviceEntry representing the devices in the system.</returns>
        /// \ingroup Api2
		public Solrilor.TransPC.Devices.Api2.Internal.DeviceEntry[] GetDeviceList(int systemId)
        {
            if (_errorHappened)
                return new Solrilor.TransPC.Devices.Api2.Internal.DeviceEntry[0];
            int count = 0;
            string url = "";

            try
            {
                count = _access.GetNrOfDevices(systemId);
                // Stored for the check timer, which refreshes exactly this many devices after a
                // reconnect.
                _lastNrOfDevices = count;
                // Placeholders are replaced wholesale. Shapes stored earlier by GetDeviceStatus
                // are lost until the next status read.
                _devices.Clear();
                for (int i = 0; i < _lastNrOfDevices; i++)
                {
                    VhmInternalDevice vhmDevice = new VhmInternalDevice();
                    _devices.Add(vhmDevice);
                }
                // The device url reported is the channel's listen address, the same for every
                // entry.
                url = _factory.Endpoint.ListenUri.AbsoluteUri;
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }

            Solrilor.TransPC.Devices.Api2.Internal.DeviceEntry[] list = new Solrilor.TransPC.Devices.Api2.Internal.DeviceEntry[count];
            for (int i = 0; i < count; i++)
            {
                // Device ids are systemId plus the position, so systemId 4096 with three devices
                // gives 4096, 4097 and 4098. GetDeviceStatus folds these back to slots 0, 1 and 2
                // with modulo 4096. If the remote count was read but a later step threw, url stays
                // empty and the entries carry an empty url.
                list[i] = new Solrilor.TransPC.Devices.Api2.Internal.DeviceEntry(systemId + i, url);
            }

            return list;
        }

        /// <summary>
        /// Retrieves information about a device with the given device index.
        /// </summary>
        /// <param name="deviceIx">The index of the device for which to retrieve information.</param>
        /// <returns>A DeviceHardwareDescription object containing hardware information about the device.</returns>
        /// \ingroup Api2
		public Solrilor.TransPC.Devices.Api2.Internal.DeviceHardwareDescription GetDeviceInfo(int deviceIx) {
            if (_errorHappened) {
                return new Solrilor.TransPC.Devices.Api2.Internal.DeviceHardwareDescription(new Solrilor.TpcAccess.Structs.TPC_DeviceInfo());
            }
            try {
                Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeviceInfo vhmDeviceInfo = this._access.GetDeviceInfo(deviceIx);
                Solrilor.TpcAccess.Structs.TPC_DeviceInfo tPC_DeviceInfo = this._map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeviceInfo, Solrilor.TpcAccess.Structs.TPC_DeviceInfo>(vhmDeviceInfo);
                Solrilor.TransPC.Devices.Api2.Internal.DeviceHardwareDescription deviceHardwareDescription = new Solrilor.TransPC.Devices.Api2.Internal.DeviceHardwareDescription(tPC_DeviceInfo);

                // The board's position in the list is its board index, and the input's position is
                // its input index. This must line up with what SetBoardInfo and SetInputInfo
                // expect.
                for (int i = 0; i < vhmDeviceInfo.Boards.Count; i++) {
                    Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmBoardInfo vhmBoardInfo = vhmDeviceInfo.Boards[i];
                    Solrilor.TpcAccess.Structs.TPC_BoardInfo tPC_BoardInfo = this._map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmBoardInfo, Solrilor.TpcAccess.Structs.TPC_BoardInfo>(vhmBoardInfo);
                    BoardHardwareDescription BoardHardwaredescription = TpcAccess.ConvertBoardInfo(tPC_BoardInfo);

                    deviceHardwareDescription.SetBoardInfo(i, BoardHardwaredescription);

                    for (int j = 0; j < vhmBoardInfo.Inputs.Count; j++) {
                        Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmInputInfo vhmInputInfo = vhmBoardInfo.Inputs[j];
                        Solrilor.TpcAccess.Structs.TPC_InputInfo tPC_InputInfo = this._map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmInputInfo, Solrilor.TpcAccess.Structs.TPC_InputInfo>(vhmInputInfo);
                        InputHardwareDescription inputHardwareDescription = TpcAccess.ConvertInputInfo(tPC_InputInfo);

                        // IsSimulatedInput is copied straight from the VHM record onto the
                        // converted description.
                        inputHardwareDescription.IsSimulatedInput = vhmInputInfo.IsSimulatedInput;

                        deviceHardwareDescription.SetInputInfo(i, j, inputHardwareDescription);
                    }
                }

                return deviceHardwareDescription;
            }
            catch (Exception exc) {
                ExceptionHappened(exc);
                return new Solrilor.TransPC.Devices.Api2.Internal.DeviceHardwareDescription(new Solrilor.TpcAccess.Structs.TPC_DeviceInfo());
            }
        }

        /// <summary>
        /// Resets the configuration for a system with the given identifier.
        /// </summary>
        /// <param name="systemId">The identifier of the system for which to reset the configuration.</param>
        /// \ingroup Api2
		public void ResetConfiguration(int systemId)
        {
            if (_errorHappened)
                return;
            try
            {
                _access.ResetConfiguration(systemId);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }


        /// <summary>
        /// Retrieves an array of cluster numbers for a device with the given device index.
        /// </summary>
        /// <param name="deviceIx">The index of the device for which to retrieve cluster numbers.</param>
        /// <returns>An array of integers containing cluster numbers for the device.</returns>
        /// \ingroup Api2
		public int[] GetClusterNumbers(int deviceIx)
        {
            // The fallback is 16 zeros rather than an empty array.
            if (_errorHappened)
                return new int[16];
            try
            {
                return _access.GetClusterNumbers(deviceIx);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return new int[16];
            }
        }

        /// <summary>
        /// Sets the cluster numbers for a device with the given device index and specified cluster numbers.
        /// </summary>
        /// <param name="deviceIx">The index of the device for which to set cluster numbers.</param>
        /// <param name="clusterNumbers">An array of integers representing the cluster numbers to be set for the device.</param>
        /// \ingroup Api2
		public void SetClusterNumbers(int deviceIx, int[] clusterNumbers)
        {
            if (_errorHappened)
                return;
            try
            {
                _access.SetClusterNumbers(deviceIx, clusterNumbers);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Sets a parameter for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="parameter">The parameter to be set.</param>
        /// <param name="value">The new value for the parameter.</param>
        /// \ingroup Api2
		public void SetParameter(int deviceIx, int boardAddress, int inputNumber, Solrilor.TpcAccess.Enumerations.Parameter parameter, double value)
        {
            if (_errorHappened)
                return;
            try
            {
                _access.SetParameter(deviceIx, boardAddress, inputNumber, (int)parameter, value);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Sets parameters for multiple inputs based on the specified list of parameter entries.
        /// </summary>
        /// <param name="parameters">A list of ParameterEntry representing the parameters to be set.</param>
        /// \ingroup Api2
		public void SetParameters(List<Solrilor.TransPC.Devices.Api2.ParameterEntry> parameters)
        {
            if (_errorHappened)
                return;
            try
            {
                List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmParameter> list = _map.Map<List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmParameter>>(parameters);
                _access.SetParameters(list);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Retrieves the value of a parameter for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="parameter">The parameter to retrieve.</param>
        /// <returns>The value of the specified parameter.</returns>
        /// \ingroup Api2
		public double GetParameter(int deviceIx, int boardAddress, int inputNumber, Solrilor.TpcAccess.Enumerations.Parameter parameter)
        {
            if (_errorHappened)
                return 0.0;
            try
            {
                return _access.GetParameter(deviceIx, boardAddress, inputNumber, (int)parameter);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return 0.0;
            }
        }

        /// <summary>
        /// Retrieves a list of all parameters for a device.
        /// </summary>
        /// <param name="device">The device for which to enumerate all parameters.</param>
        /// <returns>A list of ParameterEntry representing all parameters for the device.</returns>
        /// \ingroup Api2
		public List<Solrilor.TransPC.Devices.Api2.ParameterEntry> EnumerateAllParameters(Solrilor.TransPC.Devices.Api2.Device device)
        {
            if (_errorHappened)
                return new List<Solrilor.TransPC.Devices.Api2.ParameterEntry>();
            try
            {
                List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmParameter> list = _access.EnumerateAllParameters(device.DeviceId);
                return _map.Map<List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmParameter>, List<ParameterEntry>>(list);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return new List<ParameterEntry>();
            }
        }

        /// <summary>
        /// Retrieves a list of all meta data parameters for a device's measurement.
        /// </summary>
        /// <param name="device">The device for which to enumerate meta data parameters.</param>
        /// <param name="measurementNr">The index of the measurement for which to retrieve meta data parameters.</param>
        /// <returns>A list of ParameterEntry representing all meta data parameters for the specified measurement.</returns>
        /// \ingroup Api2
		public List<Solrilor.TransPC.Devices.Api2.ParameterEntry> EnumerateAllMetaDataParameters(Solrilor.TransPC.Devices.Api2.Device device, int measurementNr)
        {
            if (_errorHappened)
                return new List<Solrilor.TransPC.Devices.Api2.ParameterEntry>();
            try
            {
                List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmParameter> list = _access.EnumerateAllMetaDataParameters(device.DeviceId, measurementNr);
                return _map.Map<List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmParameter>, List<ParameterEntry>>(list);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return new List<ParameterEntry>();
            }
        }

        /// <summary>
        /// Sets an attribute for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="key">The key of the attribute to be set.</param>
        /// <param name="value">The new value for the attribute.</param>
        /// \ingroup Api2
		public void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value)
        {
            if (_errorHappened)
                return;
            try
            {
                _access.SetAttribute(deviceIx, boardAddress, inputNumber, key, value);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Sets multiple attributes for a device based on the specified list of attribute entries.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="attributes">A list of AttributeEntry representing the attributes to be set.</param>
        /// \ingroup Api2
		public void SetAttributes(int deviceIx, List<Solrilor.TransPC.Devices.Api2.AttributeEntry> attributes)
        {
            if (_errorHappened)
                return;
            try
            {
                List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute> list = this._map.Map<List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute>>(attributes);
                _access.SetAttributes(deviceIx, list);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Retrieves the value of an attribute for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="key">The key of the attribute to retrieve.</param>
        /// <returns>The value of the specified attribute.</returns>
        /// \ingroup Api2
		public string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key)
        {
            if (_errorHappened)
                return "";
            try
            {
                return _access.GetAttribute(deviceIx, boardAddress, inputNumber, key);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return "";
            }
        }

        /// <summary>
        /// Enumerates all attributes for a device and invokes a callback function for each attribute.
        /// </summary>
        /// <param name="deviceIx">The index of the device for which to enumerate attributes.</param>
        /// <param name="callback">A callback function that is invoked for each attribute.</param>
        /// \ingroup Api2
		public void EnumerateAllAttributes(int deviceIx, AttributeEnumerationCallback callback)
        {
            if (_errorHappened)
                return;
            // With a null callback nothing is fetched at all. On a failed fetch the list stays
            // empty and the callback is never called.
            if (callback != null)
            {
                List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute> list = new List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute>();
                try
                {
                    list = _access.GetAttributes(deviceIx);
                }
                catch (Exception exc)
                {
                    ExceptionHappened(exc);
                }
                for (int i = 0; i < list.Count; i++)
                {
                    Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute vhmAttribute = list[i];
                    // Values go to the callback as received. No mapping, and so no board address
                    // offset, is applied on this path.
                    callback(vhmAttribute.BoardAddress, vhmAttribute.InputNumber, vhmAttribute.Name, vhmAttribute.Value);
                }
            }
        }

        /// <summary>
        /// Retrieves an array of associated channels for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <returns>An array of AssociatedChannel representing the associated channels.</returns>
        /// \ingroup Api2
		public AssociatedChannel[] GetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber)
        {
            AssociatedChannel[] result = new AssociatedChannel[0];
            if (_errorHappened)
                return result;
            try
            {
                List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel> list = _access.GetAssociatedChannels(deviceIx, boardAddress, inputNumber);
                result = new AssociatedChannel[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel vhmAssociatedChannel = list[i];
                    result[i] = _map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel, AssociatedChannel>(vhmAssociatedChannel);
                }
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
            return result;
        }

        /// <summary>
        /// Sets the associated channels for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="associations">An enumerable collection of AssociatedChannel representing the associated channels to be set for the input.</param>
        /// \ingroup Api2
		public void SetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, IEnumerable<AssociatedChannel> associations)
        {
            if (_errorHappened)
                return;
            try
            {
                List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel> associations2 = new List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel>();
                foreach (AssociatedChannel item in associations)
                {
                    Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel vhmAssociatedChannel = _map.Map<AssociatedChannel, Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel>(item);
                    associations2.Add(vhmAssociatedChannel);
                }
                _access.SetAssociatedChannels(deviceIx, boardAddress, inputNumber, associations2);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }
        /// <summary>
        /// Signal the devices that they have to receive parameters from the Api
        /// </summary> 
        /// \ingroup Api2
		public void BeginSet(int systemId)
        {
            if (_errorHappened)
                return;
            try
            {
                this._access.BeginSet(systemId);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }
        /// <summary>
        /// Signal the devices that they can start processing the parameters
        /// </summary> 
        /// \ingroup Api2
		public void EndSet(int systemId)
        {
            if (_errorHappened)
                return;
            try
            {
                this._access.EndSet(systemId);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Cancel all parameters that have been sent between BeginSet and EndSet
        /// </summary> 
        /// \ingroup Api2
		public void CancelSet(int systemId)
        {
            if (_errorHappened)
                return;
            try
            {
                this._access.CancelSet(systemId);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// 
        /// Executes a system command.
        /// 
        /// </summary>
        /// <param name="systemId">The system id.</param>
        /// <param name="command">Command to execute.</param>
        /// <param name="error">Error status. A system command was not executed if this is not SE_Success.</param>
        /// <returns>
        /// True, if system command was processed successfully; otherwise False.
        /// </returns>
        /// \ingroup Api2
		public bool ExecuteSystemCommand(int systemId, Solrilor.TpcAccess.Enumerations.TPC_SystemCommand command, out Solrilor.TpcAccess.Enumerations.ErrorCode error)
        {
            if (_errorHappened)
            {
                error = Solrilor.TpcAccess.Enumerations.ErrorCode.SE_SysErrorCompatibility;
                return false;
            }
            try
            {
                // Set before the call because out parameters must be assigned on every path. The
                // catch below overwrites it.
                error = Solrilor.TpcAccess.Enumerations.ErrorCode.SE_Success;
                return _access.ExecuteSystemCommand(systemId, (int)command);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                error = Solrilor.TpcAccess.Enumerations.ErrorCode.SE_SysErrorCompatibility;
                return false;
            }
        }

        /// <summary>
        /// Starts a calibration cycle
        /// </summary>
        /// <param name="deviceIdx">The device index.</param>
        /// \ingroup Api2
		public void StartCalibration(int deviceIx)
        {
            if (_errorHappened)
                return;
            try
            {
                _access.StartCalibration(deviceIx);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Starts a calibration cycle with the command number given.
        /// This method is not intended for public use in applications.
        /// </summary>
        /// <param name="deviceIdx">The device index.</param>
        /// \ingroup Api2
		public void SolrilorStartCalibration(int deviceIx, int command)
        {
            if (_errorHappened)
                return;
            try
            {
                _access.SolrilorStartCalibration(deviceIx, command);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Writes data to a device. The remaining parameters are handled in the same way as in WriteDevice<T>.
        /// </summary>
        /// <param name="deviceIndex">Index of the TPC device.</param>
        /// <param name="boardAddress">Start board address (currently always 0).</param>
        /// <param name="type">Type of data, see DATATYPE_ macros.</param>
        /// <param name="count">Number of elements (of the given type).</param>
        /// <param name="data">Pointer to memory with data to send.</param>
        /// <param name="aux1">DATATYPE_TWI_1BYTE_SENSOR_DATA: index to read (8 bit)</param>
        /// <param name="aux2">DATATYPE_TWI_1BYTE_SENSOR_DATA: index to write</param>
        /// \ingroup Api2
        public void WriteDevice(int deviceIx, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Writes data to a device, with generically typed data.
        /// </summary>
        /// <typeparam name="T">
        /// Possible types for data: 
        /// byte, ushort, short, uint, int, ulong, long; arrays of the above; 
        /// any struct that can be marshaled with Framework Marshaler class.
        /// </typeparam>
        /// <param name="deviceIndex">Index of the TPC device.</param>
        /// <param name="boardAddress">Start board address (currently always 0).</param>
        /// <param name="type">Type of data, see DATATYPE_ macros.</param>
        /// <param name="data">Data to send. The type argument must match the data argument!</param>
        /// <param name="aux1">DATATYPE_TWI_1BYTE_SENSOR_DATA: index to read (8 bit)</param>
        /// <param name="aux2">DATATYPE_TWI_1BYTE_SENSOR_DATA: index to write</param>
        /// \ingroup Api2
        public void WriteDevice<T>(int deviceIx, int boardAddress, int type, T data, uint aux1, uint aux2)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Reads data from a device. The remaining parameters are handled in the same way as in ReadDevice<T>.
        /// </summary>
        /// <param name="deviceIndex">Index of the TPC device.</param>
        /// <param name="boardAddress">Start board address (currently always 0).</param>
        /// <param name="type">Type of data, see DATATYPE_ macros.</param>
        /// <param name="count">Number of elements (of the given type).</param>
        /// <param name="data">Pointer to memory with data to send.</param>
        /// <param name="aux1">DATATYPE_TWI_1BYTE_SENSOR_DATA: index to read (8 bit)</param>
        /// <param name="aux2">DATATYPE_TWI_1BYTE_SENSOR_DATA: index to write</param>
        /// \ingroup Api2
        public void ReadDevice(int deviceIx, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Reads data from a TPC device.
        /// </summary>
        /// <typeparam name="T">
        /// Possible types for data: 
        /// byte, ushort, short, uint, int, ulong, long; arrays of the above; 
        /// any struct that can be marshaled with Framework Marshaler class.
        /// </typeparam>
        /// <param name="deviceIndex">Index of the TPC device.</param>
        /// <param name="boardAddress">Start board address (currently always 0).</param>
        /// <param name="type">Type of data, see DATATYPE_ macros.</param>
        /// <param name="data">Data to send. The type argument must match the data argument!</param>
        /// <param name="aux1">DATATYPE_TWI_1BYTE_SENSOR_DATA: index to read (8 bit)</param>
        /// <param name="aux2">DATATYPE_TWI_1BYTE_SENSOR_DATA: index to write</param>
        /// \ingroup Api2
        public void ReadDevice<T>(int deviceIx, int boardAddress, int type, ref T data, uint aux1, uint aux2)
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Low-level API function that calls ReadDevice in TpcAccess.dll.
        /// This function is specifically for twi devices.
        /// It allows you to read and write with twi-devices.
        /// </summary>
        /// <param name="deviceIndex">Index of the TPC device.</param>
        /// <param name="boardAddress">Start board address (currently always 0).</param>
        /// <param name="amplifier">Address of the twi-device to write to / to read from.</param>
        /// <param name="data">Data to send. Input: Input Data to send; Output: Data from the twi-device</param>
        /// \ingroup Api2
        public void ReadWriteTwi(int deviceIx, int boardAddress, int amplifier, byte[] data)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Retrieves the status of a device with the given device index.
        /// </summary>
        /// <param name="deviceIx">The index of the device for which to retrieve the status.</param>
        /// <returns>A RawDeviceStatus object containing the status information of the device.</returns>
        /// \ingroup Api2
		public RawDeviceStatus GetDeviceStatus(int deviceIx)
        {
            if (_errorHappened)
            {
                return new RawDeviceStatus()
                {
                    DeviceError = ErrorCode.SE_ErrorNoConnection
                };
            }
            try
            {
                
                Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeviceStatus status = _access.GetDeviceStatus(deviceIx);
                // The device index is folded modulo 4096 to pick a slot in _devices, which
                // GetDeviceList filled with one placeholder per device: 4097 maps to slot 1. An
                // index that lands at or past _devices.Count makes the indexer throw, and the
                // catch below returns a no-connection status for it.
                int internalIndex = deviceIx % 4096; 
                VhmInternalDevice internalDevice = this._devices[internalIndex];
                // The stored shape is rebuilt on every status read, so it follows the latest board
                // and input counts.
                internalDevice.Boards.Clear();

                for (int i = 0; i < status.Boards.Count; i++) {
                    Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmBoardStatus boardStatus = status.Boards[i];
                    // Null boards are skipped, so a device whose status has a null board stores
                    // fewer boards than status.Boards.Count, and later boards move down one
                    // position.
                    if (boardStatus != null) {
                        VhmInternalBoard internalBoard = new VhmInternalBoard();
                        for (int j = 0; j < boardStatus.Inputs.Count; j++) {
                            internalBoard.Inputs.Add(new VhmInternalInput());
                        }
                        internalDevice.Boards.Add(internalBoard);
                    }
                }
                return _map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeviceStatus, RawDeviceStatus>(status);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return new RawDeviceStatus()
                {
                    DeviceError = ErrorCode.SE_ErrorNoConnection
                };
            }
        }

        /// <summary>
        /// Retrieves Y meta data for a specific measurement on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="measurementNumber">The number of the measurement.</param>
        /// <returns>A YMetaData object containing Y meta data for the specified measurement.</returns>
        /// \ingroup Api2
        public YMetaData GetYMetaData(int deviceIx, int boardAddress, int inputNumber, int measurementNumber)
        {
            if (_errorHappened)
                return new YMetaData();
            try
            {
                Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmYMetaData vhmYMetaData = _access.GetYMetaData(deviceIx, boardAddress, inputNumber, measurementNumber);
                return _map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmYMetaData, YMetaData>(vhmYMetaData);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return new YMetaData();
            }
        }

        /// <summary>
        /// Retrieves the value of a meta data parameter for a specific measurement on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board where the meta data was recorded.</param>
        /// <param name="measurementNumber">The number of the measurement.</param>
        /// <param name="parameter">The parameter to retrieve.</param>
        /// <returns>The value of the meta data parameter.</returns>
        /// \ingroup Api2
		public double GetMetaDataParameter(int deviceIx, int boardAddress, int inputNumber, int measurementNumber, Solrilor.TpcAccess.Enumerations.Parameter parameter)
        {
            if (_errorHappened)
                return 0.0;
            try
            {
                return _access.GetMetaDataParameter(deviceIx, boardAddress, inputNumber, measurementNumber, (int)parameter);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return 0.0;
            }
        }

        /// <summary>
        /// Retrieves the value of a meta data attribute for a specific measurement on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board where the meta data was recorded.</param>
        /// <param name="key">The key of the attribute to retrieve.</param>
        /// <param name="measurementNumber">The number of the measurement.</param>
        /// <returns>The value of the meta data attribute.</returns>
        /// \ingroup Api2
        public string GetMetaDataAttribute(int deviceIx, int boardAddress, int inputNumber, string key, int measurementNumber)
        {
            if (_errorHappened)
                return "";
            try
            {
                return _access.GetMetaDataAttribute(deviceIx, boardAddress, inputNumber, key, measurementNumber);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return "";
            }
        }

        /// <summary>
        /// Enumerates all meta data attributes for a specific measurement on a device and invokes a callback function for each attribute.
        /// </summary>
        /// <param name="deviceIx">The index of the device for which to enumerate meta data attributes.</param>
        /// <param name="measurementNumber">The index of the measurement for which to enumerate meta data attributes.</param>
        /// <param name="callback">A callback function that is invoked for each meta data attribute.</param>
        /// \ingroup Api2
		public void EnumerateAllMetaDataAttributes(int deviceIx, int measurementNumber, AttributeEnumerationCallback callback)
        {
            if (_errorHappened)
                return;
            if (callback != null)
            {
                List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute> list = new List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute>();
                try
                {
                    list = _access.EnumerateAllMetaDataAttributes(deviceIx, measurementNumber);
                }
                catch (Exception exc)
                {
                    ExceptionHappened(exc);
                }
                for (int i = 0; i < list.Count; i++)
                {
                    Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute vhmAttribute = list[i];
                    // As in EnumerateAllAttributes, values reach the callback unmapped, and a
                    // failed fetch leaves the list empty so the callback is never called.
                    callback(vhmAttribute.BoardAddress, vhmAttribute.InputNumber, vhmAttribute.Name, vhmAttribute.Value);
                }
            }
        }

        /// <summary>
        /// Retrieves an array of associated channels for meta data from a specific measurement on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board where the meta data was recorded.</param>
        /// <param name="measurementNumber">The number of the measurement.</param>
        /// <returns>An array of AssociatedChannel representing the associated channels for meta data.</returns>
        /// \ingroup Api2
		public AssociatedChannel[] GetMetaDataAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, int measurementNumber)
        {
            List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel> list = new List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel>();
            AssociatedChannel[] array = new AssociatedChannel[0];
            if (_errorHappened)
                return array;
            try
            {
                list = _access.GetMetaDataAssociatedChannels(deviceIx, boardAddress, inputNumber, measurementNumber);
                // The array is sized only after a successful call. On failure both list and array
                // stay empty, so the loop below does nothing and an empty array is returned.
                array = new AssociatedChannel[list.Count];
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
            for (int i = 0; i < list.Count; i++)
            {
                Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel vhmAssociatedChannel = list[i];
                array[i] = _map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel, AssociatedChannel>(vhmAssociatedChannel);
            }
            return array;
        }

        /// <summary>
        /// Retrieves T meta data for a specific block on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="blockNumber">The number of the block.</param>
        /// <param name="measurementNumber">The number of the measurement.</param>
        /// <returns>A TMetaData object containing T meta data for the specified block and measurement.</returns>
        /// \ingroup Api2
		public TMetaData GetTMetaData(int deviceIx, int boardAddress, int blockNumber, int measurementNumber)
        {
            if (_errorHappened)
                return new TMetaData();
            VirtualSystem.Interfaces.VhmDataContracts.VhmTMetaData vhmTMetaData = null;
            try
            {
                vhmTMetaData = _access.GetTMetaData(deviceIx, boardAddress, blockNumber, measurementNumber);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
            // Mapping is tried even when the remote call failed and the source is null. Any
            // mapping exception gives an empty TMetaData.
            try
            {
                return _map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmTMetaData, TMetaData>(vhmTMetaData);
            }
            catch (Exception)
            {
                return new TMetaData();
            }
        }

        /// <summary>
        /// Retrieves an array of T meta data for a range of blocks on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="firstBlockNumber">The number of the first block in the range.</param>
        /// <param name="lastBlockNumber">The number of the last block in the range.</param>
        /// <param name="measurementNumber">The number of the measurement.</param>
        /// <returns>An array of TMetaData containing T meta data for the specified blocks and measurement.</returns>
        /// \ingroup Api2
        public TMetaData[] GetTMetaData(int deviceIx, int boardAddress, int firstBlockNumber, int lastBlockNumber, int measurementNumber)
        {
            if (_errorHappened)
                return new TMetaData[0];
            List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmTMetaData> list = new List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmTMetaData>();
            TMetaData[] array;
            try
            {
                list = _access.GetTMetaDataList(deviceIx, boardAddress, firstBlockNumber, lastBlockNumber, measurementNumber);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
            // The array length follows the list, which stays empty if the remote call failed.
            array = new TMetaData[list.Count];
            // If one entry fails to map, the loop stops there. That entry and all later ones keep
            // their default value, while the array length stays the same.
            try
            {
                for (int i = 0; i < list.Count; i++)
                {
                    Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmTMetaData vhmTMetaData = list[i];
                    array[i] = _map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmTMetaData, TMetaData>(vhmTMetaData);
                }
            }
            catch (Exception)
            {
            }
            return array;
        }

        /// <summary>
        /// Retrieves an array of data for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="blockNumber">The number of the block.</param>
        /// <param name="measurementNumber">The number of the measurement.</param>
        /// <param name="dataStart">The starting index of the data.</param>
        /// <param name="dataLength">The length of the data.</param>
        /// <returns>An array of doubles representing the data for the specified input and measurement.</returns>
        /// \ingroup Api2
        public double[] GetData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength)
        {
            if (_errorHappened)
                return new double[0];
            try
            {
                return _access.GetData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return new double[0];
            }
        }

        /// <summary>
        /// Retrieves an array of minimum and maximum data values for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="blockNumber">The number of the block.</param>
        /// <param name="measurementNumber">The number of the measurement.</param>
        /// <param name="dataStart">The starting index of the data.</param>
        /// <param name="dataLength">The length of the data.</param>
        /// <param name="resultLength">The desired length of the result array.</param>
        /// <returns>An array of doubles representing the minimum and maximum data values for the specified input and measurement.</returns>
        /// \ingroup Api2
		public double[] GetMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength)
        {
            if (_errorHappened)
                return new double[0];
            try
            {
                // Clearing the lowest bit rounds resultLength down to an even number, so the
                // result splits into whole pairs: 7 becomes 6 and 1 becomes 0. The check below
                // compares the number of pairs with the source length, so a resultLength of 6
                // passes for a dataLength of 3 but fails for a dataLength of 2. The
                // ArgumentException thrown there is caught a few lines down like any other
                // exception, so the caller gets an empty array instead of the exception.
                resultLength &= -2;
                if (resultLength / 2 > dataLength)
                    throw new ArgumentException(ResApi2.ResultLengthCannotBeGreaterThanSourceDataLength, "resultLength");
                return _access.GetMinMaxData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength, resultLength);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return new double[0];
            }
        }

        /// <summary>
        /// Retrieves an array of raw data for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="blockNumber">The number of the block.</param>
        /// <param name="measurementNumber">The number of the measurement.</param>
        /// <param name="dataStart">The starting index of the data.</param>
        /// <param name="dataLength">The length of the data.</param>
        /// <returns>An array of integers representing the raw data for the specified input and measurement.</returns>
        /// \ingroup Api2
		public int[] GetRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength)
        {
            if (_errorHappened)
                return new int[0];
            try
            {
                return _access.GetRawData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return new int[0];
            }
        }

        /// <summary>
        /// Retrieves an array of minimum and maximum raw data values for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="blockNumber">The number of the block.</param>
        /// <param name="measurementNumber">The number of the measurement.</param>
        /// <param name="dataStart">The starting index of the data.</param>
        /// <param name="dataLength">The length of the data.</param>
        /// <param name="resultLength">The desired length of the result array.</param>
        /// <returns>An array of integers representing the minimum and maximum raw data values for the specified input and measurement.</returns>
        /// \ingroup Api2
		public int[] GetMinMaxRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength)
        {
            if (_errorHappened)
                return new int[0];
            try
            {
                // Same rounding and pair check as in GetMinMaxData: 9 becomes 8, which needs a
                // dataLength of at least 4. The ArgumentException ends in the catch below, and the
                // caller gets an empty array.
                resultLength &= -2;
                if (resultLength / 2 > dataLength)
                    throw new ArgumentException(ResApi2.ResultLengthCannotBeGreaterThanSourceDataLength, "resultLength");
                return _access.GetMinMaxRawData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength, resultLength);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return new int[0];
            }
        }

        /// <summary>
        /// Processes a collection of data requests for a system and measurement.
        /// </summary>
        /// <param name="systemId">The identifier of the system.</param>
        /// <param name="requests">An enumerable collection of data requests to be processed.</param>
        /// <param name="measurementNumber">The number of the measurement.</param>
        /// \ingroup Api2
        public void ProcessDataRequests(int systemId, IEnumerable<AbstractDataRequest> requests, int measurementNumber)
        {
            if (_errorHappened)
                return;
            try
            {
                List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredRequest> list = new List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredRequest>();
                foreach (AbstractDataRequest item in requests)
                {
                    // The type checks run in this order, so a request type that derives from a
                    // type checked earlier takes the earlier branch.
                    if (item is EnvelopeDataRequest)
                    {
                        Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredRequest item2 = new Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredRequest(item.DeviceIx, item.BoardAddress, item.InputNumber, item.BlockNumber, (ulong)item.DataStart, (ulong)item.DataLength, item.ResultLength, isRaw: false, isEnvelope: true);
                        list.Add(item2);
                    }
                    else if (item is UserDefinedDataRequest)
                    {
                        Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredRequest item3 = new Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredRequest(item.DeviceIx, item.BoardAddress, item.InputNumber, item.BlockNumber, (ulong)item.DataStart, (ulong)item.DataLength, isRaw: false, isEnvelope: true);
                        list.Add(item3);
                    }
                    else if (item is EnvelopeRawDataRequest)
                    {
                        Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredRequest item4 = new Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredRequest(item.DeviceIx, item.BoardAddress, item.InputNumber, item.BlockNumber, (ulong)item.DataStart, (ulong)item.DataLength, item.ResultLength, isRaw: true, isEnvelope: true);
                        list.Add(item4);
                    }
                    else if (item is RawDataRequest)
                    {
                        Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredRequest item5 = new Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredRequest(item.DeviceIx, item.BoardAddress, item.InputNumber, item.BlockNumber, (ulong)item.DataStart, (ulong)item.DataLength, isRaw: true, isEnvelope: false);
                        list.Add(item5);
                    }
                    else
                    {
                        // An unsupported request type aborts the whole batch before anything is
                        // sent. The exception ends in the catch below, so no request in the batch
                        // receives data.
                        throw new NotImplementedException("VHMConnector: This request type is not implemented yet");
                    }
                }
                // All requests for the system go out in one remote call. The packets come back as
                // a list that the loop below walks by index.
                List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredDataPacket> list2 = _access.ProcessDeferredDataRequestsSystem(systemId, measurementNumber, list);

                // Results are matched to requests by position, so requests is enumerated a second
                // time here and must yield the same items in the same order as in the loop above.
                List<AbstractDataRequest> list3 = new List<AbstractDataRequest>(requests);
                for (int i = 0; i < list2.Count; i++)
                {
                    Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeferredDataPacket vhmDeferredDataPacket = list2[i];
                    // Packets beyond the number of requests are skipped. Requests beyond the
                    // number of packets receive neither data nor an error.
                    if (i >= list3.Count)
                        continue;
                    AbstractDataRequest abstractDataRequest = list3[i];
                    // An error of 0 means success: the request gets its data along with that code
                    // cast to ErrorCode. Any other value is passed on through SetError as the same
                    // numeric ErrorCode.
                    if (vhmDeferredDataPacket.Error == 0)
                    {
                        // Envelope and user-defined requests read the Data field, and the two raw
                        // kinds read RawData. This pairing must match the isRaw flag each request
                        // was sent with.
                        if (abstractDataRequest is EnvelopeDataRequest)
                        {
                            abstractDataRequest.SetData(vhmDeferredDataPacket.Data, (ErrorCode)vhmDeferredDataPacket.Error);
                        }
                        else if (abstractDataRequest is UserDefinedDataRequest)
                        {
                            abstractDataRequest.SetData(vhmDeferredDataPacket.Data, (ErrorCode)vhmDeferredDataPacket.Error);
                        }
                        else if (abstractDataRequest is EnvelopeRawDataRequest)
                        {
                            abstractDataRequest.SetData(vhmDeferredDataPacket.RawData, (ErrorCode)vhmDeferredDataPacket.Error);
                        }
                        else if (abstractDataRequest is RawDataRequest)
                        {
                            abstractDataRequest.SetData(vhmDeferredDataPacket.RawData, (ErrorCode)vhmDeferredDataPacket.Error);
                        }
                    }
                    else
                    {
                        abstractDataRequest.SetError((ErrorCode)vhmDeferredDataPacket.Error);
                    }
                }
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Loads an autosequence into the device and returns the autosequence.
        /// </summary>
        /// <param name="deviceIdx">The index of the device to load the autosequence into.</param>
        /// <param name="text">The autosequence to load.</param>
        /// \ingroup Api2
		public string LoadAutosequence(int deviceIdx, string text)
        {
            if (_errorHappened)
                return "";
            try
            {
                return _access.LoadAutosequence(deviceIdx, text);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return "";
            }
        }

        /// <summary>
        /// Retrieves the autosequence stored in the device.
        /// </summary>
        /// <param name="deviceIdx">The index of the device to retrieve the autosequence from.</param>
        /// <returns>A string representing the stored autosequence.</returns>
        /// \ingroup Api2
		public string GetAutosequence(int deviceIdx)
        {
            if (_errorHappened)
                return "";
            try
            {
                return _access.GetAutosequence(deviceIdx);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return "";
            }
        }

        /// <summary>
        /// Starts the autosequence for a device with the given device index.
        /// </summary>
        /// <param name="deviceIdx">The index of the device to start the autosequence for.</param>
        /// \ingroup Api2
		public void StartAutosequence(int deviceIdx)
        {
            if (_errorHappened)
                return;
            try
            {
                _access.StartAutosequence(deviceIdx);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Stops the autosequence for a device with the given device index.
        /// </summary>
        /// <param name="deviceIdx">The index of the device to stop the autosequence for.</param>
        /// \ingroup Api2
		public void StopAutosequence(int deviceIdx)
        {
            if (_errorHappened)
                return;
            try
            {
                _access.StopAutosequence(deviceIdx);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Sets the easy trigger settings for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="mode">The easy trigger mode to be set.</param>
        /// <param name="comp">The easy trigger comparator mode to be set.</param>
        /// <param name="flags">The easy trigger flags to be set.</param>
        /// <param name="level">The level value to be set.</param>
        /// <param name="hysteresis">The hysteresis value to be set.</param>
        /// <param name="time">The time value to be set.</param>
        /// <param name="time2">The second time value to be set.</param>
        /// \ingroup Api2
		public void SetTrigger(int deviceIx, int boardAddress, int inputNumber, TPC_EasyTriggerMode mode, TPC_EasyTriggerComperatorMode comp, TPC_EasyTriggerFlags flags, double level, double hysteresis, int time, int time2)
        {
            if (_errorHappened)
                return;
            try
            {
                Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerMode mode2 = _map.Map<TPC_EasyTriggerMode, Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerMode>(mode);
                Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerComperatorMode comp2 = _map.Map<Solrilor.TpcAccess.Enumerations.TPC_EasyTriggerComperatorMode, Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerComperatorMode>(comp);
                Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerFlags flags2 = _map.Map<Solrilor.TpcAccess.Enumerations.TPC_EasyTriggerFlags, Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerFlags>(flags);
                _access.SetTrigger(deviceIx, boardAddress, inputNumber, mode2, comp2, flags2, level, hysteresis, time, time2);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Retrieves the easy trigger settings for a specific input on a board within a device.
        /// </summary>
        /// <param name="deviceIx">The index of the device.</param>
        /// <param name="boardAddress">The address of the board within the device.</param>
        /// <param name="inputNumber">The number of the input on the board.</param>
        /// <param name="mode">The easy trigger mode to be retrieved.</param>
        /// <param name="compMode">The easy trigger comparator mode to be retrieved.</param>
        /// <param name="flags">The easy trigger flags to be retrieved.</param>
        /// <param name="level">The level value to be retrieved.</param>
        /// <param name="hysteresis">The hysteresis value to be retrieved.</param>
        /// <param name="time">The time value to be retrieved.</param>
        /// <param name="time2">The second time value to be retrieved.</param>
        /// \ingroup Api2
		public void GetTrigger(int deviceIx, int boardAddress, int inputNumber, out TPC_EasyTriggerMode mode, out TPC_EasyTriggerComperatorMode compMode, out TPC_EasyTriggerFlags flags, out double level, out double hysteresis, out int time, out int time2)
        {
            if (_errorHappened)
            {
                // Out parameters must be assigned on every path, so both this branch and the catch
                // below fill in neutral trigger settings.
                mode = TPC_EasyTriggerMode.TEM_Off;
                compMode = TPC_EasyTriggerComperatorMode.TECM_EasyMode;
                flags = TPC_EasyTriggerFlags.TEF_None;
                // The chained assignment sets both out parameters to 0.0.
                level = (hysteresis = 0.0);
                time = (time2 = 0);
            }
            else
            {
                try
                {
                    Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerSettings easyTrigger = _access.GetTrigger(deviceIx, boardAddress, inputNumber);
                    mode = this._map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerMode, TPC_EasyTriggerMode>(easyTrigger.EasyTriggerMode);
                    compMode = this._map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerComperatorMode, TPC_EasyTriggerComperatorMode>(easyTrigger.EasyTriggerComperatorMode);
                    flags = this._map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerFlags, TPC_EasyTriggerFlags>(easyTrigger.EasyTriggerFlags);
                    level = easyTrigger.Level;
                    hysteresis = easyTrigger.Hysteresis;
                    time = easyTrigger.Time;
                    time2 = easyTrigger.Time2;
                }
                catch (Exception exc)
                {
                    // The defaults are assigned before ExceptionHappened so the out parameters are
                    // set even if the handler throws.
                    mode = TPC_EasyTriggerMode.TEM_Off;
                    compMode = TPC_EasyTriggerComperatorMode.TECM_EasyMode;
                    flags = TPC_EasyTriggerFlags.TEF_None;
                    level = (hysteresis = 0.0);
                    time = (time2 = 0);
                    ExceptionHappened(exc);
                }
            }
        }

        /// <summary>
        /// Locks the particular resource on the federation, device or SubSystem
        /// </summary>
        /// 
        /// \ingroup Api2
		public void Lock()
        {
            if (_errorHappened)
                return;
            try
            {
                _access.Lock();
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Unlocks the particular resource on the federation, device or SubSystem
        /// </summary>
        /// \ingroup Api2
		public void Unlock()
        {
            if (_errorHappened)
                return;
            try
            {
                _access.Unlock();
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Creates the lock information and returns it
        /// </summary>
        /// \ingroup Api2
		public Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmLockInfo GetLockInfo()
        {
            if (_errorHappened)
                return new Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmLockInfo();
            try
            {
                // Returns the server's lock info without storing it. ConnectToService and
                // LockChanged are what update TransPCSystem.LockInfo.
                return _access.GetLockInfo();
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return new Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmLockInfo();
            }
        }

        /// <summary>
        /// Sets the given password to the device server
        /// </summary>
        /// \ingroup Api2
		public void SetPassword(string password)
        {
            if (_errorHappened)
                return;
            try
            {
                _access.SetPassword(password);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }




        /// <summary>
        /// Subscribes the eventcallback of the device server
        /// </summary>
        /// \ingroup Api2
		public void SetStatusCallback(TransPCSystem system)
        {
            if (_errorHappened)
                return;
            try
            {
                // Subscribes again on the current channel. ConnectToService already subscribes
                // once on every connect.
                _access.SubscribeToEvents();
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Unsubscribes from the eventcallback
        /// </summary>
        /// \ingroup Api2
		public void ClearStatusCallback(int SystemId)
        {
            if (_errorHappened)
                return;
            try
            {
                // Unsubscribes the current channel. The SystemId argument is not sent.
                _access.UnsubscribeToEvents();
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
            }
        }

        /// <summary>
        /// Returns the free disk space of the particular TPC hardware in bytes.
        /// </summary>
        /// \ingroup Api2
		public ulong GetFreeDiskSpace(int deviceIndex)
        {
            if (_errorHappened)
                return 0;
            try
            {
                return _access.GetFreeDiskSpace(deviceIndex);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return 0;
            }
        }

        /// <summary>
        /// Returns the total disk space of the particular TPC hardware in bytes.
        /// </summary>
        /// \ingroup Api2
        public ulong GetTotalDiskSpace(int deviceIndex)
        {
            if (_errorHappened)
                return 0;
            try
            {
                return _access.GetTotalDiskSpace(deviceIndex);
            }
            catch (Exception exc)
            {
                ExceptionHappened(exc);
                return 0;
            }
        }

        /// <summary>
        /// Converts an error code to a string
        /// </summary>
        /// <param name="error">Error code as defined in TpcAccessDll.h</param>
        /// <returns></returns>
        /// \ingroup Api2
		public string ErrorToString(ErrorCode error)
        {
            // Only the lost-connection code has text. Every other code gives "?".
            switch (error)
            {
                case ErrorCode.SE_ErrorNoConnection:
                    return "No network connection";
                default:
                    return "?";
            }
        }

        /// <summary>
        /// Returns the version of the TpcAccess API. Must be 1002.
        /// </summary>
        /// \ingroup Api2
		public int GetApiVersion()
        {
            // Fixed value that callers compare against. It does not come from the remote side.
            return 1002; //This is the current API version of the tpcAccess.dll   
        }



        /// <summary>
        /// Central error handler for every remote call. It does nothing while the connector is
        /// disabled, so errors before InitializeConnector or after ConnectorChanging leave no
        /// trace. Otherwise it drops the factory and, on the first error only, reports a lost
        /// connection for each known device and starts the reconnect timer.
        /// </summary>
        private void ExceptionHappened(Exception exc)
        {
            if (_connectorEnabled == false)
                return;

            //Setting _factory to null, just in case there is an exception inside the methods that accesses the _factor var.
            this._factory = null;

            // Only the first error after a successful state sends status and starts the check
            // timer. Later errors only null the factory until _checkTimerAfterError_Elapsed clears
            // the flag.
            if (this._errorHappened == false)
            {
                this._errorHappened = true;

                // One synthetic status goes out per placeholder in _devices, using the list
                // position as the device index. This matches the indices the check timer later
                // uses for its recovery statuses.
                for (int i = 0; i < this._devices.Count; ++i) {
                    VhmInternalDevice internalDevice = this._devices[i];

                    RawDeviceStatus deviceStatus;
                    deviceStatus = new RawDeviceStatus();
                    deviceStatus.DeviceError = ErrorCode.SE_ErrorNoConnection;
                    // Board and input counts come from the shapes GetDeviceStatus stored last. For
                    // a device whose status was never read, the status carries zero boards.
                    deviceStatus.Boards = new RawDeviceStatus.BoardStatus[internalDevice.Boards.Count];
                    for (int j = 0; j < internalDevice.Boards.Count; ++j)
                    {
                        VhmInternalBoard internalBoard = internalDevice.Boards[j];

                        deviceStatus.Boards[j] = new RawDeviceStatus.BoardStatus();
                        deviceStatus.Boards[j].Inputs = new RawDeviceStatus.BoardStatus.InputStatus[internalBoard.Inputs.Count];
                        for (int k = 0; k < internalBoard.Inputs.Count; ++k)
                        {
                            var inputStatus = new RawDeviceStatus.BoardStatus.InputStatus();
                            deviceStatus.Boards[j].Inputs[k] = inputStatus;
                        }
                    }

                    // TransPCSystem must be set here. The callback runs on whatever thread raised
                    // the error, which can be a timer thread.
                    var system = this._transPCSystem;
                    system.StatusChangedCallback(i, deviceStatus);
                }

                // Reconnection is driven only by this timer. The ping timer is not restarted after
                // an error; _checkTimerAfterError_Elapsed starts it again once a reconnect
                // succeeds.
                this._checkTimerAfterError.Start();
            }
        }

        /// <summary>
        /// Until this is called, errors are ignored by ExceptionHappened and both timer handlers
        /// return without work.
        /// </summary>
        public void InitializeConnector()
        {
            this._connectorEnabled = true;
        }

        /// <summary>
        /// Disabling comes first, so a timer tick or error that runs during the reset finds the
        /// connector off and does nothing. All connection state goes back to its initial values,
        /// and lock info is cleared on the system.
        /// </summary>
        public void ConnectorChanging()
        {
            this._connectorEnabled = false;
            this._checkTimerAfterError.Stop();
            this._pingTimer.Stop();
            this._errorHappened = false;
            this._lastNrOfDevices = 0;
            this._devices.Clear();
            this._lastUrl = "";
            if (this.TransPCSystem != null) {
                this.TransPCSystem.LockInfo = null;
            }
            if (this._factory != null)
            {
                this._factory.Close();
                this._factory = null;
            }
        }

        /// <summary>
        /// Periodic liveness check, every 3000 ms. Besides Ping it compares the remote device count
        /// with the placeholders from GetDeviceList.
        /// </summary>
        private void _pingTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopped on entry so that ticks do not overlap while the remote calls are slow.
            this._pingTimer.Stop();

            if (this._connectorEnabled)
            {
                bool exceptionHappened = false;
                try
                {
                    this._access.Ping();

                    int nrOfDevices = this._access.GetNrOfDevices(this._transPCSystem.SystemId);
                    // DevicesChanged is raised on every tick while the counts differ, because
                    // _devices changes only when GetDeviceList runs again.
                    if (nrOfDevices != this._devices.Count)
                    {  
                        RaiseDevicesChangedEvent();
                    }
                }
                catch (Exception exc)
                {
                    ExceptionHappened(exc);
                    exceptionHappened = true;
                }

                // After a failure the ping stays stopped. ExceptionHappened has already started
                // the check timer, which restarts the ping once a reconnect succeeds.
                if (exceptionHappened == false)
                    this._pingTimer.Start();
            }
        }

        /// <summary>
        /// Retries the connection after an error. It runs every 5000 ms until a reconnect and the
        /// status reads that follow all succeed.
        /// </summary>
        private void _checkTimerAfterError_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopped on entry so that a slow reconnect does not overlap the next tick. Whichever
            // timer fits the outcome is started again at the end.
            this._checkTimerAfterError.Stop();

            if (this._connectorEnabled)
            {
                try
                {
                    // The flag is cleared before reconnecting so a full success leaves it false.
                    // Any exception in the block sets it again, and the check timer runs once
                    // more.
                    this._errorHappened = false;
                    // ConnectToService does not check _errorHappened, and on success it stores a
                    // new channel and lock info again.
                    this.ConnectToService(this._lastUrl);

                    // Uses the device count from the last GetDeviceList and indices 0 to n-1, the
                    // same indices ExceptionHappened used for its no-connection statuses.
                    for (int i = 0; i < this._lastNrOfDevices; ++i) {
                        var status = this._access.GetDeviceStatus(i);

                        var raw = this._map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeviceStatus, RawDeviceStatus>(status);
                        // RebuildDevice marks each status as coming from a fresh connection, not
                        // from a normal status change.
                        raw.RebuildDevice = true;

                        var system = this._transPCSystem;
                        system.StatusChangedCallback(i, raw);
                    }
                }
                catch (Exception)
                {
                    //Connection still lost, set _factory to null
                    if (this._factory != null)
                        this._factory = null;
                    this._errorHappened = true;
                }

                //Check if the _errorHappened still true, if yes restart the _checkTimerAfterError, otherwise restart the _pingTimer
                if (this._errorHappened)
                    this._checkTimerAfterError.Start();
                else
                    this._pingTimer.Start();
            }
        }

        //This must be thread safe, because SystemStatusChanged can up called asynchronously.
        [System.ServiceModel.CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = System.ServiceModel.ConcurrencyMode.Multiple)]
        internal class WcfStatusCallbacks : Solrilor.VirtualSystem.Interfaces.ISystemStatusChanged
        {
            private VHMConnector _connector = null;
            /// <summary>
            /// Keeps the connector so each callback reads its current mapper and system, not copies
            /// taken at construction.
            /// </summary>
            public WcfStatusCallbacks(VHMConnector connector)
            {
                this._connector = connector;
            }

            /// <summary>
            /// Called on a WCF thread, possibly several at once, as set by the CallbackBehavior
            /// above. Each status is mapped and forwarded with the device index as sent by the
            /// server.
            /// </summary>
            public void SystemStatusChanged(int deviceIdx, Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeviceStatus status)
            {
                // Exceptions are swallowed so a bad status or a failing receiver does not
                // propagate back into the WCF callback dispatch. That status is simply lost.
                try
                {
                    var raw = _connector.Map.Map<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeviceStatus, RawDeviceStatus>(status);
                    var system = this._connector.TransPCSystem;
                    system.StatusChangedCallback(deviceIdx, raw);
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Forwards lock changes straight to the system. Unlike status callbacks this has no
            /// exception handling.
            /// </summary>
            public void LockChanged(VirtualSystem.Interfaces.VhmDataContracts.VhmLockInfo lockInfo)
            {
                this._connector.TransPCSystem.LockInfo = lockInfo;
            }
        }
    }
}
