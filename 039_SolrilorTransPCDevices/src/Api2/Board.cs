using System;
using System.Collections.Generic;
using Solrilor.TransPC.Devices.Api2.Internal;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.Utils.Collections;
using Solrilor.TransPC.Devices.Connectors;

namespace Solrilor.TransPC.Devices.Api2
{
	/// <summary>
	/// Implements a Board device of a TransPC system.
	/// </summary>
    public class Board
    {
        /// <summary>
        /// Stored as an index; the public BoardAddress converts it to the labeling character on
        /// every read.
        /// </summary>
        Int32 _boardAddress;
        Device _device;
        BoardInfo _info;
        List<Input> _inputs;

        TimeBaseSettings _timeBaseSettings;
		TimeBaseSettings _previousTimeBaseSettings;
        RecordingStatus _recordingStatus = new RecordingStatus();
        /// <summary>
        /// A negative value means "not cached"; ClusterNumber fetches from the connector and
        /// ClearCaches resets it to -1.
        /// </summary>
        Int32 _cachedClusterNumber = -1;
        readonly object _mutex = new object();

        /// <summary>
        /// Caches "OperationMode" and "ScopeSingleShot" for IsFreeRun so repeated calls avoid
        /// connector round trips; cleared with the cluster number.
        /// </summary>
        Dictionary<String, double> _cachedFreeRunParameters = new Dictionary<string, double>();

        internal Board(Device device, Int32 boardAddress, BoardHardwareDescription hardwareDescription)
        {
            _device = device;
            _boardAddress = boardAddress;
            _info = new BoardInfo(hardwareDescription);

            _inputs = new List<Input>();
            _timeBaseSettings = new TimeBaseSettings(this, SettingsType.Current);
            _previousTimeBaseSettings = new TimeBaseSettings(this, SettingsType.Previous);

            // Every system event below only clears the caches, so any change to configuration,
            // hardware, errors or measurement forces fresh reads.
            TpcSystemHolder.ConfigurationChanged += new EventHandler<ConfigurationChangedEventArgs>(TpcSystemHolder_ConfigurationChanged);
            TpcSystemHolder.NewMeasurementStarted += new EventHandler<NewMeasurementStartedEventArgs>(TpcSystemHolder_NewMeasurementStarted);
            TpcSystemHolder.InstalledHardwareChanged += new EventHandler<InstalledHardwareChangedEventArgs>(TpcSystemHolder_InstalledHardwareChanged);
            TpcSystemHolder.ErrorStatusChanged += new EventHandler<ErrorStatusChangedEventArgs>(TpcSystemHolder_ErrorStatusChanged);
            TpcSystemHolder.TpcSystemChanged += new EventHandler( TpcSystemHolder_TpcSystemChanged );
        }

        private void TpcSystemHolder_NewMeasurementStarted(object sender, NewMeasurementStartedEventArgs e)
        {
            ClearCaches();
        }

        private void TpcSystemHolder_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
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

        private void TpcSystemHolder_TpcSystemChanged( object sender, EventArgs e )
        {
            ClearCaches();
        }

        /// <summary>
        /// Takes the same lock as IsFreeRun so a clear cannot interleave with a cache fill.
        /// ClusterNumber reads and writes its field without this lock.
        /// </summary>
        private void ClearCaches()
        {
            lock (_mutex)
            {
                _cachedClusterNumber = -1;
                _cachedFreeRunParameters.Clear();
            }
        }

        internal void AddInput(Input input)
        {
            _inputs.Add(input);
        }

        internal Int32 BoardIndex
        {
            get
            {
                return ServiceConnector.BoardCharToIndex(BoardAddress);
            }
        }

        /// <summary>
        /// Copies the raw status into the one RecordingStatus instance, so callers holding
        /// RecordingStatus see the update in place.
        /// </summary>
        internal void SetRecordingStatus(RawDeviceStatus.BoardStatus status)
        {
            _recordingStatus.RecordingState = status.RecordingState;
            _recordingStatus.TriggerState = status.TriggerState;
            _recordingStatus.BlockCounter = status.BlockCounter;
            _recordingStatus.DataCounter = status.DataCounter;
            _recordingStatus.LostCount = status.BlockLostCounter;
            _recordingStatus.LostSamples = status.DataLostCounter;
            
            // Inputs beyond the length of status.Inputs, or all inputs when it is null, keep their
            // previous status.
            for (Int32 x = 0; x < _inputs.Count; x++)
            {
                if (status.Inputs != null && x < status.Inputs.Length)
                    _inputs[x].Status = status.Inputs[x];
            }
        }

        /// <summary>
        /// The device to which this board belongs.
        /// </summary>
        public Device Device
        {
            get
            {
                return _device;
            }
        }

        /// <summary>
        /// Returns a TransPCSystem object representing the TransPC system to which the board belongs.
        /// </summary>
        public TransPCSystem TransPCSystem
        {
            get
            {
                return _device.TransPCSystem;
            }
        }

        /// <summary>
        /// Returns a ServiceConnector object that corresponds to the TransPC system to which the board belongs.
        /// </summary>
        public ServiceConnector Connector
        {
            get
            {
                return TransPCSystem.Connector;
            }
        }

        /// <summary>
        /// A board's address is a single character that identifies the board inside the device by its labeling.
        /// </summary>
        public Char BoardAddress
        {
            get
            {
                return ServiceConnector.BoardIndexToChar(_boardAddress);
            }
        }

        /// <summary>
        /// Returns the respective cluster number.
        /// </summary>
        public Int32 ClusterNumber
        {
            get
            {
                // Zero is a valid cluster number, so only negative values count as "not cached".
                if (_cachedClusterNumber >= 0)
                    return _cachedClusterNumber;

                // The connector returns numbers for all boards of the device; this board's entry
                // is picked by BoardIndex.
                _cachedClusterNumber = Connector.GetClusterNumbers(Device.SystemDeviceIndex)[BoardIndex];
                return _cachedClusterNumber;
            }
        }

        /// <summary>
        /// Gets the general hardware informations about this board.
        /// </summary>
        public BoardInfo Info
        {
            get
            {
                return _info;
            }
        }

        /// <summary>
        /// Returns the input object for the specified number.
        /// </summary>
        public InputCollection Inputs
        {
            get
            {
                // A new wrapper per call over the live list, so inputs added later are visible
                // through it.
                return new InputCollection(_inputs);
            }
        }

        /// <summary>
        /// Returns the time base parameters for the board's cluster. Use CommitOrUpdateTimeBaseSettings to commit a change in that time base parameters.
        /// </summary>
        public TimeBaseSettings TimeBaseSettings
        {
            get
            {
                return _timeBaseSettings;
            }
        }

        /// <summary>
        /// Returns the previously committed time base parameters at the start of the current measurment for the board's cluster.
        /// </summary>
        public TimeBaseSettings PreviousTimeBaseSettings
        {
            get
            {
                return _previousTimeBaseSettings;
            }
        }

        /// <summary>
        /// Returns the current recording status of the board.
        /// </summary>
        public RecordingStatus RecordingStatus
        {
            get
            {
                return _recordingStatus;
            }
        }
        
        internal void SetParameter(Int32 inputNumber, Parameter parameter, double value)
        {
            Connector.SetParameter(Device.SystemDeviceIndex, BoardIndex, inputNumber, parameter, value); 
        }

        internal double GetParameter(Int32 inputNumber, Parameter parameter)
        {
            return Connector.GetParameter(Device.SystemDeviceIndex, BoardIndex, inputNumber, parameter);
        }

        internal double GetMetaDataParameter(Int32 inputNumber, Parameter parameter)
        {
            return Connector.GetMetaDataParameter(Device.SystemDeviceIndex, BoardIndex, inputNumber, Device.TransPCSystem.Status.MeasurementNumber, parameter);
        }

        /// <summary>
        /// A flag that indicates whether each input has its own list of recorded blocks instead of having a common list per cluster.
        /// In this case the property RecordedBlocks of the cluster and the BoardAndInput-objects should not be used as this is only supported
        /// in a limited mode and should be replaced by the corresponding properties of the Input class.
        /// </summary>
        public Boolean HasIndividualBlocksPerInput
        {
            get
            {
                // Individual block lists depend only on the time base mode that was used at
                // measurement start, not the current settings.
                if (PreviousTimeBaseSettings == null)
                    return false;

				return (PreviousTimeBaseSettings.TimeBaseMode == TimeBaseMode.TriggeredBlockModeWithSweeps ||
						 PreviousTimeBaseSettings.TimeBaseMode == TimeBaseMode.TriggeredBlockModeWithSweepsAndAuto);
            }
        }

		/// <summary>
		/// Returns the collection of blocks recorded in the respective cluster.
		/// </summary>
		public RecordedBlocksCollection RecordedBlocks
        {
            get
            {
                // Otherwise the cluster's common list is taken from input 0, which requires the
                // board to have at least one input.
                if(HasIndividualBlocksPerInput)
                    throw new InvalidOperationException(ResApi2.EachInputHasItsOwnCollectionOfRecordedBlocksAccordingToTheCurrentTimeBaseOperationModeThereIsNoCommonListOfRecordedBlocksForThisBoard);

                return Inputs[0].RecordedBlocks;
            }
        }

        public _SolrilorBoard _Solrilor { get { return new _SolrilorBoard(this); } }

        /// <summary>
        /// Returns false rather than throwing when the device, system or cluster time base is
        /// missing.
        /// </summary>
        public bool IsFreeRun()
        {
            if(_device == null)
                return false;
            if (_device.TransPCSystem == null)
                return false;
            var timebase = TransPCSystem.GetTimeBaseSettingsOfCluster(ClusterNumber);
            if (timebase == null)
                return false;

            lock(_mutex)
            {
                // Both parameters are read from input 0 and stored as doubles; the mode is stored
                // as its integer value so the cast back is exact.
                if (!_cachedFreeRunParameters.ContainsKey("OperationMode"))
                {
                    var timeBaseMode = (TimeBaseMode)(int)GetParameter(0, Parameter.OperationMode);
                    _cachedFreeRunParameters.CreateOrUpdate("OperationMode", (int)timeBaseMode);
                }
                var mode = (TimeBaseMode) (int) _cachedFreeRunParameters["OperationMode"];

                bool ssMod;
                if(!_cachedFreeRunParameters.ContainsKey("ScopeSingleShot"))
                {
                    ssMod = GetParameter(0, Parameter.ScopeSingleShot) != 0;
                    _cachedFreeRunParameters.CreateOrUpdate("ScopeSingleShot", ssMod ? 1d : 0d);
                }
                else
                {
                    ssMod = Convert.ToBoolean(_cachedFreeRunParameters["ScopeSingleShot"]);
                }

                // Free run means mode value 0 with single shot off; for example mode 0 with
                // ScopeSingleShot 1 gives false.
                return mode == 0 && !ssMod;
            }
        }

		public override string ToString()
		{
			// Placeholder 5 puts the address first although it is the last argument;
			// MaximumBlockLength is per input in words.
			return String.Format("{0}(Address:{5}, {1} inputs, serialNr {2}, {3}W, {4}Hz)",
				GetType().Name, Info.NumberOfInputs, Info.SerialNr, Info.MaximumBlockLength, Info.MaximumSampleRate, BoardAddress);
		}
	}
}
