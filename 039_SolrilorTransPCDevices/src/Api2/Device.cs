using System.Collections.Generic;
using Solrilor.TransPC.Devices.Api2.SolrilorInternal;
using Solrilor.TransPC.Devices.Api2.Internal;
using Solrilor.TransPC.Devices.Connectors;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.Utils.Collections;
using System;

namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Represents the connection to a TransPC device.<br/>
	/// Instances of this class are created by the <see cref="TransPCSystem"/>, do not create your own instances.
	/// </summary>
	public class Device
	{
		/// <summary>
		/// Current caches hold live values and previous caches hold the metadata of the
		/// measurement. All four are guarded by _mutex and cleared together.
		/// </summary>
		private Dictionary<string, string> _previousCachedAttributes = new Dictionary<string, string>();
		private Dictionary<string, string> _currentCachedAttributes = new Dictionary<string, string>();
		private readonly object _mutex = new object();

		private Dictionary<string, double> _currentCachedParameters = new Dictionary<string, double>();
		private Dictionary<string, double> _previousCachedParameters = new Dictionary<string, double>();


		private int _deviceId;
		private string _url;
		private string _bonjourUrl;
		private TransPCSystem _transPCSystem;
		private List<Board> _boards;
		private List<Board> _newBoardList;
		private DeviceHardwareDescription _Hardware;
		private RawDeviceStatus _CurrentStatus;
		private ulong _AvailableDiskSpace;
		private ulong _TotalDiskSpace;
		private bool _doNotRequestAttributeData;

		internal Device(TransPCSystem transPCSystem, int deviceId, string url, string bonjourUrl)
		{
			_transPCSystem = transPCSystem;
			_deviceId = deviceId;
			_url = url;
			_bonjourUrl = bonjourUrl;
			_boards = new List<Board>();
			InitializeStatus();
			// Any configuration change or new measurement empties the caches, so values read
			// afterwards always come from the device.
			_transPCSystem.ConfigurationChanged += system_ConfigurationChanged;
			_transPCSystem.NewMeasurementStarted += system_NewMeasurementStarted;
		}

		private void system_NewMeasurementStarted(object sender, NewMeasurementStartedEventArgs e)
		{
			ClearCaches();
		}

		void system_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
		{
			ClearCaches();
		}

		private void TpcSystemHolder_InstalledHardwareChanged(object sender, InstalledHardwareChangedEventArgs e)
		{
			ClearCaches();
		}

		private void TpcSystemHolder_ErrorStatusChanged(object sender, ErrorStatusChangedEventArgs e)
		{
			ClearCaches();
		}

		private void TpcSystemHolder_TpcSystemChanged(object sender, EventArgs e)
		{
			ClearCaches();
		}

		private void ClearCaches()
		{
			lock (_mutex)
			{
				_currentCachedParameters.Clear();
				_previousCachedParameters.Clear();
				_currentCachedAttributes.Clear();
				_previousCachedAttributes.Clear();
				// After a cache clear, metadata attributes are requested again even if an earlier
				// FileNotFound disabled them.
				_doNotRequestAttributeData = false;
			}
		}

		/// <summary>
		/// Occurs, when the disk space of this device has changed.<br/>
		/// This can happen because of recordings or in case of environment changes, e.g. the user is deleting unused recordings.
		/// </summary>
		/// <seealso cref="DiskSpaceChanged"/>
		public event EventHandler DiskSpaceChanged;

		/// <summary>
		/// Gets the SDK service connector, use the methods provided by this object to communicate with the target device.
		/// </summary>
		/// <value>
		/// The connector.
		/// </value>
		public ServiceConnector Connector
		{
			get { return TransPCSystem.Connector; }
		}

		/// <summary>
		/// Gets the TransPC configuration object, accessing this values reflects the state of search action in time of the last search call.
		/// </summary>
		/// <value>The configuration object.</value>
		public TransPCSystem TransPCSystem
		{
			get { return _transPCSystem; }
		}


		/// <summary>
		/// Gets the index of this device.
		/// </summary>
		/// <value>
		/// The device index.
		/// </value>
		public int DeviceIndex
		{
			// DeviceIndex is the remainder of _deviceId modulo 4096, while DeviceId and
			// SystemDeviceIndex return the full value. For example, an id of 4099 gives index 3.
			get { return _deviceId % 4096; }
			// The setter stores the whole id, so a value of 4096 or more changes DeviceId as well.
			set { _deviceId = value; }
		}

		/// <summary>
		/// Gets the api2SystemDeviceIndex of the TransPC object as used by api1.
		/// </summary>
		/// <value>The API2 system device index.</value>
		public int DeviceId
		{
			get { return _deviceId; }
		}

		/// <summary>
		/// Gets internal API1 registry URL.
		/// </summary>
		/// <value>The URL.</value>
		public string Url
		{
			get { return _url; }
			private set { _url = value; }
		}

		/// <summary>
		/// Gets the Bonjour TransPC URL.
		/// </summary>
		/// <value>The Bonjour URL.</value>
		public string BonjourUrl
		{
			get { return _bonjourUrl; }
			private set { _bonjourUrl = value; }
		}

		/// <summary>
		/// Gets the hardware information struct of this device.
		/// </summary>
		/// <value>
		/// The device info struct.
		/// </value>
		public DeviceInfo Info
		{
			get
			{
				// Without hardware information only the URL is filled in. Disk space and hardware
				// fields stay at their defaults.
				lock (_mutex)
				{
					if (_Hardware == null)
					{
						return new DeviceInfo(_url);
					}
					return new DeviceInfo(_url, _Hardware, _AvailableDiskSpace, _TotalDiskSpace);
				}
			}
		}

		/// <summary>
		/// Gets the status struct of this device.
		/// </summary>
		/// <value>
		/// The status struct.
		/// </value>
		public DeviceStatus Status
		{
			get
			{
				DeviceStatus status = new DeviceStatus();
				status.NativeDeviceErrorCode = _CurrentStatus.DeviceError;
				status.SettingsChangeCounter = _CurrentStatus.SettingsChangesCounter;
				status.ExternalStartArmed = (_CurrentStatus.ExternStartState == ExternStartState.Armed);
				status.AutoSequenceStatus = _CurrentStatus.AutoSequenceStatus;
				status.TemperatureStatus = _CurrentStatus.TemperatureStatus;

				return status;
			}
		}

		/// <summary>
		/// Gets the read-only list of boards this device.
		/// </summary>
		/// <value>
		/// The board collection.
		/// </value>
		public BoardCollection Boards
		{
			get
			{
				// A new wrapper is returned on each call. The list it wraps is replaced whenever
				// the board list is rebuilt.
				return new BoardCollection(_boards, false);
			}
		}

		internal int SystemDeviceIndex
		{
			get { return _deviceId; }
		}

		/// <summary>
		/// Gets all inputs of this device.
		/// </summary>
		/// <returns></returns>
		public IList<Input> GetAllInputs()
		{
			return GetAllInputs(false);
		}

		/// <summary>
		/// Gets all inputs.
		/// </summary>
		/// <param name="mustBeActive">If set to true, return all active inputs, otherwise return all inputs.</param>
		/// <returns></returns>
		public IList<Input> GetAllInputs(bool mustBeActive)
		{
			List<Input> result = new List<Input>();
			foreach (Board board in this.Boards)
			{
				for (int i = 0; i < board.Inputs.Count; i++)
				{
					Input input = board.Inputs[i];
					if (mustBeActive)
					{
						// Active means an input mode other than NotAvailable. Each call reads
						// AmplifierSettings from every input.
						if (input.AmplifierSettings.InputMode != InputMode.NotAvailable)
						{
							result.Add(input);
						}
					}
					else
					{
						result.Add(input);
					}
				}
			}
			return result;
		}
	
		/// <summary>
		/// Starts the zero calibration, see TPLS manual/handbook for more details.
		/// </summary>
		public void StartCalibration()
		{
			Connector.StartCalibration(SystemDeviceIndex);
		}

		/// <summary>
		/// Sets the cluster numbers of this device.
		/// </summary>
		/// <param name="clusterNumbers">The cluster numbers.</param>
		public void SetClusterNumbers(int[] clusterNumbers)
		{
			Connector.SetClusterNumbers(SystemDeviceIndex, clusterNumbers);
		}

		/// <summary>
		/// Gets the cluster numbers of this device.
		/// </summary>
		public int[] GetClusterNumbers()
		{
			return Connector.GetClusterNumbers(SystemDeviceIndex);
		}

		/// <summary>
		/// Sets an attribute.
		/// </summary>
		/// <param name="boardAddress">The board address, see <see cref="ServiceConnector.GetBoardAddress"/> to get more informations about this value</param>
		/// <param name="inputNumber">The input number.</param>
		/// <param name="key">The key.</param>
		/// <param name="value">The value.</param>
		public void SetAttribute(char boardAddress, int inputNumber, string key, string value)
		{
			lock (_mutex)
			{
				// Cache keys combine board address, input number and key, for example "A_0_key".
				// Setting a value drops the cached entry in both caches so the next read goes to
				// the device.
				string keyName = string.Format("{0}_{1}_{2}", boardAddress, inputNumber, key);
				if (_currentCachedAttributes.ContainsKey(keyName)) { _currentCachedAttributes.Remove(keyName); }
				if (_previousCachedAttributes.ContainsKey(keyName)) { _previousCachedAttributes.Remove(keyName); }
			}

			Connector.SetAttribute(_deviceId, ServiceConnector.BoardCharToIndex(boardAddress), inputNumber, key, value);
		}

		internal void SetParameter(char boardAddress, int inputNumber, Parameter parameter, double value)
		{
			// Same key scheme as the attributes. Both cached entries are invalidated before the
			// write goes to the device.
			string keyName = string.Format("{0}_{1}_{2}", boardAddress, inputNumber, parameter);
			lock (_mutex)
			{
				if (_currentCachedParameters.ContainsKey(keyName))
				{
					_currentCachedParameters.Remove(keyName);
				}

				if (_previousCachedParameters.ContainsKey(keyName))
				{
					_previousCachedParameters.Remove(keyName);
				}
			}

			Connector.SetParameter(_deviceId, ServiceConnector.BoardCharToIndex(boardAddress), inputNumber, parameter, value);
		}
		
		internal void SetParameters(List<ParameterEntry> parameters)
		{
			Connector.SetParameters(parameters);
		}

		/// <summary>
		/// Sets the attribute values of a certain mapping table recording.
		/// </summary>
		/// <remarks>
		/// <para>Sets the given attributes for the given device.
		/// The key and value pair of the given attributes has to be supported by the device.
		/// 
		///  The MetaData attribute set of the measurement will be initialized with the current device attributesList.
		///  With this method the user can change the attribute set for the given device and the corresponding measurement (after the MetrigoPC process has put the MetaData).
		///  Used e.g. for map files.
		///  Get all available parameter for the given device from the device configuration, see TransPC and Particular Remote handbooks.
		///  
		///  Also the MetaData attribute setting can be changed with this method if it is set to configuration mode and
		///  gets a measurement again. The readout of the MetaData is done automatically after a measurement.</para>
		/// </remarks>
		/// <param name="deviceIx">The device index.</param>
		/// <param name="attributes">The attributes.</param>
		public void SetAttributes(int deviceIx, List<AttributeEntry> attributes)
		{
			Connector.SetAttributes(deviceIx, attributes);
		}

		internal double GetParameter(char boardAddress, int inputNumber, Parameter parameter)
		{
			double value = Double.NaN;
			string keyName = string.Format("{0}_{1}_{2}", boardAddress, inputNumber, parameter);
			lock (_mutex)
			{
				Board b = this.Boards[boardAddress];
				// Boards in free run bypass the cache and query the device on every read.
				if (_currentCachedParameters.ContainsKey(keyName) && !b.IsFreeRun())
				{
					value = _currentCachedParameters[keyName];
				}
				else
				{
					value = Connector.GetParameter(_deviceId, ServiceConnector.BoardCharToIndex(boardAddress), inputNumber, parameter);
					// A NaN from the device is not cached and is returned as 0. Only real values
					// are stored.
					if (!Double.IsNaN(value))
						_currentCachedParameters.CreateOrUpdate(keyName, value);
					else
						value = 0;
				}
				return value;
			}
		}
		
		internal double GetMetadataParameter(char boardAddress, int inputNumber, Parameter parameter)
		{
			double value = Double.NaN;
			string keyName = string.Format("{0}_{1}_{2}", boardAddress, inputNumber, parameter);
			lock (_mutex)
			{
				Board b = this.Boards[boardAddress];
				if (_previousCachedParameters.ContainsKey(keyName) && !b.IsFreeRun())
				{
					value = _previousCachedParameters[keyName];
				}
				else
				{
					// Metadata is read for the measurement number currently reported by the
					// system.
					value = Connector.GetMetaDataParameter(_deviceId, ServiceConnector.BoardCharToIndex(boardAddress), inputNumber, MeasurementNumber, parameter);
					if (!Double.IsNaN(value))
						_previousCachedParameters.CreateOrUpdate(keyName, value);
					else
						value = 0;
				}
				return value;
			}
		}

		/// <summary>
		/// Gets an attribute value of this device.
		/// </summary>
		/// <param name="boardAddress">The board address, see <see cref="ServiceConnector.GetBoardAddress"/> to get more informations about this value</param>
		/// <param name="inputNumber">The input number.</param>
		/// <param name="key">The key.</param>
		/// <returns>A string containing the value or an empty string if the key is not supported by the device.</returns>
		public string GetAttribute(char boardAddress, int inputNumber, string key)
		{
			string value = null;
			string keyName = String.Format("{0}_{1}_{2}", boardAddress, inputNumber, key);
			lock (_mutex)
			{
				var b = this.Boards[boardAddress];
				if (_currentCachedAttributes.ContainsKey(keyName) && !b.IsFreeRun())
				{
					value = _currentCachedAttributes[keyName];
				}
				else
				{
					value = Connector.GetAttribute(_deviceId, ServiceConnector.BoardCharToIndex(boardAddress), inputNumber, key);
					// A null from the device is returned as an empty string and is not cached.
					if (value != null)
						_currentCachedAttributes.CreateOrUpdate(keyName, value);
					else
						value = "";
				}
			}
			return value;
		}

		/// <summary>
		/// Gets the meta data attribute value of this device.
		/// </summary>
		/// <param name="boardAddress">The board address, see <see cref="ServiceConnector.GetBoardAddress"/> to get more informations about this value</param>
		/// <param name="inputNumber">The input number.</param>
		/// <param name="key">The key.</param>
		/// <returns>A string containing the value or an empty string if the key is not supported by the device.</returns>
		public string GetMetaDataAttribute(char boardAddress, int inputNumber, string key)
		{
			string value = null;
			// Once a FileNotFound has been seen, this method returns null without asking the
			// device until the caches are cleared.
			if (_doNotRequestAttributeData)
				return value;
			try
			{
				string keyName = String.Format("{0}_{1}_{2}", boardAddress, inputNumber, key);
				lock (_mutex)
				{
					Board b = this.Boards[boardAddress];
					if (_previousCachedAttributes.ContainsKey(keyName) && !b.IsFreeRun())
					{
						value = _previousCachedAttributes[keyName];
					}
					else
					{
						value = Connector.GetMetaDataAttribute(_deviceId, ServiceConnector.BoardCharToIndex(boardAddress), inputNumber, key, TransPCSystem.Status.MeasurementNumber);
						if (value != null)
							_previousCachedAttributes.CreateOrUpdate(keyName, value);
						else
							value = "";
					}
				}
			}
			catch (TransPCException ex)
			{
				// A FileNotFound stops further metadata requests. Any other TransPCException is
				// swallowed and the method returns null.
				if(ex.ErrorCode == ErrorCode.FileNotFound)
				{
					_doNotRequestAttributeData = true;
				}
			}
			return value;
		}

		/// <summary>
		/// Gets all parameters of this device. This method may take some time to complete.
		/// </summary>
		/// <returns>A list containing all parameters including settings values.</returns>
		public List<ParameterEntry> GetAllParameters()
		{
			return Connector.EnumerateAllParameters(this);
		}

		/// <summary>
		/// Gets all MetaData parameters of current measurement
		/// </summary>
		/// <returns>A list containing all parameters including values from last measurement.</returns>
		/// <remarks>In compression mode only one data block exists, so only one meta data parameter set will be returned.</remarks>
		public List<ParameterEntry> GetAllMetaDataParameters()
		{
			return Connector.EnumerateAllMetaDataParameters(this, this.MeasurementNumber);
		}


		/// <summary>
		/// Returns a list with all attribute keys and associated values of this device. This method may take some time to complete.
		/// </summary>
		/// <returns>The list containing the informations.</returns>
		public List<AttributeEntry> GetAllAttributes()
		{
			List<AttributeEntry> list = new List<AttributeEntry>();
			Connector.EnumerateAllAttributes(_deviceId, (boardAddr, inputNumber, key, value) =>
				list.Add(new AttributeEntry(this.DeviceIndex, ServiceConnector.BoardIndexToChar(boardAddr), inputNumber, key, value))
			);
			return list;
		}

		/// <summary>
		/// Returns a list of all attribute keys and associated values of the MetaData set of the last measurement of the device.
		/// </summary>
		/// <returns>The list containing all informations.</returns>
		/// <remarks>In compression mode only one data block exists, so only one MetaData attribute set will be returned.</remarks>
		public List<AttributeEntry> GetAllMetaDataAttributes()
		{
			List<AttributeEntry> list = new List<AttributeEntry>();
			Connector.EnumerateAllMetaDataAttributes(_deviceId, this.MeasurementNumber, (boardAddr, inputNumber, key, value) =>
				list.Add(new AttributeEntry(this.DeviceIndex, ServiceConnector.BoardIndexToChar(boardAddr), inputNumber, key, value))
			);
			return list;
		}


		/// <summary>
		/// Occurs, when the disk space of this object has changed.<br/>
		/// This can happen because of recordings or in case of environment changes, e.g. the user is deleting unused recordings.
		/// </summary>
		/// <seealso cref="Device.DiskSpaceChanged"/>
		protected void RaiseDiskSpaceChangedEvent()
		{
			var handler = DiskSpaceChanged;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Updates the internal disk space information of this device.
		/// </summary>
		internal void UpdateDiskSpace()
		{
			ulong newFreeDiskSpace = Connector.GetFreeDiskSpace(_deviceId);
			ulong newTotalDiskSpace = Connector.GetTotalDiskSpace(_deviceId);
			// The event is raised only when free or total space actually differs from the stored
			// values.
			if(newFreeDiskSpace != _AvailableDiskSpace || newTotalDiskSpace != _TotalDiskSpace)
			{
				_AvailableDiskSpace = newFreeDiskSpace;
				_TotalDiskSpace = newTotalDiskSpace;
				RaiseDiskSpaceChangedEvent();
			}
		}


		internal class DeviceStatusChangeInfo
		{
			public bool HardwareChanged;
			public bool ErrorStatusChanged;
			public bool ParameterChanged;
			public bool RecordingStatusChanged;
			public bool ExternalASStatusChanged;


			public DeviceStatusChangeInfo(bool hardwareChanged, bool errorStatusChanged, bool parameterChanged, bool recordingStatusChanged, bool externalASStatusChanged)
			{
				this.HardwareChanged = hardwareChanged;
				this.ErrorStatusChanged = errorStatusChanged;
				this.ParameterChanged = parameterChanged;
				this.RecordingStatusChanged = recordingStatusChanged;
				this.ExternalASStatusChanged = externalASStatusChanged;
			}
		}

		internal DeviceStatusChangeInfo SetStatusInfo(RawDeviceStatus status)
		{
			// Parameter changes are detected through the settings change counter.
			bool parameterChanged = status.SettingsChangesCounter != _CurrentStatus.SettingsChangesCounter;
			bool hardwareChanged = false;
			try
			{
				var newHardware = Connector.GetDeviceInfo(_deviceId);
				lock (_mutex)
				{
					// Hardware descriptions are compared with !=. When they differ, the boards,
					// inputs and caches are rebuilt under the lock before the new description is
					// stored.
					if (_Hardware != newHardware)
					{
						hardwareChanged = true;
						RebuildBoardList(newHardware);
						UseNewBoardList();
						_Hardware = newHardware;
					}
				}
			}
			catch (TransPCException ex)
			{
				// Communication errors and timeouts become the device error of the status instead
				// of propagating. All other errors are rethrown.
				if(ex.ErrorCode == ErrorCode.CommunicationsError || ex.ErrorCode == ErrorCode.TimeOut)
				{
					status.DeviceError = ex.ErrorCode;
				}
				else
				{
					throw;
				}
			}
			bool errorStatusChanged = status.DeviceError != _CurrentStatus.DeviceError;
			bool extStartArmedChanged = status.ExternStartState != _CurrentStatus.ExternStartState;
			bool autoSeqStatusChanged = status.AutoSequenceStatus != _CurrentStatus.AutoSequenceStatus;
			// The flags above compare against the old status, so they must be computed before
			// _CurrentStatus is replaced.
			_CurrentStatus = status;
			foreach (Board board in _boards)
			{
				// The status may carry no board array or fewer entries than there are boards.
				// Boards without an entry keep their previous recording status.
				if (_CurrentStatus.Boards != null && board.BoardIndex < _CurrentStatus.Boards.Length)
				{
					board.SetRecordingStatus(_CurrentStatus.Boards[board.BoardIndex]);
				}
			}
			// The fourth argument is the extern start change and the fifth is the auto sequence
			// change, in that order.
			return new DeviceStatusChangeInfo(hardwareChanged, errorStatusChanged, parameterChanged, extStartArmedChanged, autoSeqStatusChanged);
		}

		internal RawDeviceStatus RawStatus
		{
			get { return _CurrentStatus; }
		}

		/// <summary>
		/// Gets the serial number.
		/// </summary>
		/// <value>
		/// The serial number.
		/// </value>
		public int MeasurementNumber
		{
			get { return _transPCSystem.Status.MeasurementNumber; }
		}

		private void InitializeStatus()
		{
			try
			{
				// Hardware is only read when the device reports no error. Otherwise the board list
				// stays empty.
				_CurrentStatus = Connector.GetDeviceStatus(_deviceId);
				if (_CurrentStatus.DeviceError == ErrorCode.None)
				{
					lock (_mutex)
					{
						_Hardware = Connector.GetDeviceInfo(_deviceId);
						RebuildBoardList(_Hardware);
						UseNewBoardList();
					}
				}
			}
			catch(TransPCException ex)
			{
				if(ex.ErrorCode == ErrorCode.CommunicationsError || ex.ErrorCode == ErrorCode.TimeOut)
				{
					// Communication errors and timeouts are recorded in the status instead of
					// failing construction.
					_CurrentStatus.DeviceError = ex.ErrorCode;
				}
				else
				{
					throw;
				}
			}
		}

		internal void UseNewBoardList()
		{
			// This only does something after RebuildBoardList. A second call does nothing because
			// the pending list is reset to null.
			if(_newBoardList != null)
			{		
				_boards = _newBoardList;
				_newBoardList = null;
				foreach (Board board in _boards)
				{
					// As in SetStatusInfo, boards without a status entry keep their previous
					// recording status.
					if (_CurrentStatus.Boards != null && board.BoardIndex < _CurrentStatus.Boards.Length)
					{
						board.SetRecordingStatus(_CurrentStatus.Boards[board.BoardIndex]);
					}
				}
			}
		}

		private void RebuildBoardList(DeviceHardwareDescription hw)
		{
			// Caches are cleared because cached keys refer to the old boards and inputs.
			ClearCaches();

			List<Board> newBoardList = new List<Board>();
			// A Board and its Inputs are created for each installed board index. The list is only
			// staged here and takes effect in UseNewBoardList.
			foreach (int boardIndex in hw.InstalledBoards)
			{
				BoardHardwareDescription boardInfo = hw.GetBoardInfo(boardIndex);
				var newBoard = new Board(this, boardIndex, boardInfo);
				newBoardList.Add(newBoard);
				for (int inputIndex = 0; inputIndex < boardInfo.NumberOfInputs; inputIndex++)
				{
					InputHardwareDescription inputInfo = hw.GetInputInfo(boardIndex, inputIndex);
					Input input = new Input(newBoard, inputIndex, inputInfo);
					newBoard.AddInput(input);
				}
			}
			_newBoardList = newBoardList;
		}

		/// <summary>
		/// Returns a debug string representation of this instance.
		/// </summary>
		/// <returns>The debug string.</returns>
		public override string ToString()
		{
			// Placeholder {1} is DeviceIndex, the value reduced modulo 4096.
			return string.Format("{0}(Url:{2}, Name:{3}, DeviceId:{1})", this.GetType().Name, this.DeviceIndex, this.Info.Url, this.Info.DeviceName);
		}

		/// <summary>
		/// Placeholder for API1/API2 adapters
		/// </summary>
		public _SolrilorDevice _Solrilor
		{
			// Each access creates a new wrapper around this device.
			get { return new _SolrilorDevice(this); }
		}
	}
}
