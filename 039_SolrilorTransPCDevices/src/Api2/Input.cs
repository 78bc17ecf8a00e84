namespace Solrilor.TransPC.Devices.Api2
{
    using System;
    using System.Collections.Generic;
    using Solrilor.TpcAccess.Enumerations;
    using Solrilor.TransPC.Devices.Api2.Internal;
    using Solrilor.TransPC.Devices.Connectors;

    /// <summary>
    /// The Input class is used to determine an inputs available recorded blocks and offers various methods to get information about recording maximum, peak voltage and further detailed information (<see cref="YMetaData"/>).
    /// </summary>
    /// <example>
    /// An <see cref="Input"/> object can be obtained in following manner:
    /// <code language="CS">
    /// <![CDATA[TransPCSystem system = new TransPCSystem();
    /// Device device = system.Devices[0];
    /// Input input = device.Boards[0].Inputs[0];]]>
    /// </code>
    /// </example>
    public class Input
    {
        /// <summary>
        /// Guards _cachedName, _cachedYMetaData and _doNotRequest. These three are cleared together
        /// in ClearChaches.
        /// </summary>
        private readonly object _cacheMutex = new object();
        /// <summary>
        /// Guards _blocksCollection and its wrapper. It is kept separate from the cache lock, so
        /// reading the block collection does not wait on a slow YMetaData request.
        /// </summary>
        private readonly object _blockCollectionMutex = new object();

        private int _inputNumber;
        private Board _board;
        private InputInfo _info;
        /// <summary>
        /// A struct-like status value set from outside. The overload properties read it directly
        /// without locking.
        /// </summary>
        private RawDeviceStatus.BoardStatus.InputStatus _status;
        private AmplifierSettings _amplifierSettings;
        private TriggerSettings _triggerSettings;
        private AmplifierSettings _previousAmplifierSettings;
        private TriggerSettings _previousTriggerSettings;
        private MetaDataList _blocksCollection;
        private RecordedBlocksCollection _recordedBlockCollectionWrapper;

        private string _cachedName;
        private YMetaData _cachedYMetaData;
        private bool _doNotRequest;

        /// <summary>
        /// The Previous settings objects are bound to the same input but read the values that were
        /// in force during the last measurement.
        /// </summary>
        internal Input(Board board, int inputNumber, InputHardwareDescription hardwareDescription)
        {
            this._board = board;
            this._inputNumber = inputNumber;
            this._info = new InputInfo(hardwareDescription);

            this._amplifierSettings = new AmplifierSettings(this, SettingsType.Current);
            this._triggerSettings = new TriggerSettings(this, SettingsType.Current);
            this._previousAmplifierSettings = new AmplifierSettings(this, SettingsType.Previous);
            this._previousTriggerSettings = new TriggerSettings(this, SettingsType.Previous);

            // These static events hold a reference to this Input, and the subscriptions are never
            // removed. The Input therefore stays alive as long as TpcSystemHolder does.
            TpcSystemHolder.NewMeasurementStarted += this.system_NewMeasurementStarted;
            TpcSystemHolder.ConfigurationChanged += this.system_ConfigurationChanged;
            TpcSystemHolder.InstalledHardwareChanged += this.TpcSystemHolder_InstalledHardwareChanged;
            TpcSystemHolder.ErrorStatusChanged += this.TpcSystemHolder_ErrorStatusChanged;
            TpcSystemHolder.TpcSystemChanged += this.TpcSystemHolder_TpcSystemChanged;
        }

        /// <summary>
        /// Gets the service connector used to communicate with the TransPC-System.
        /// </summary>
        /// <remarks>
        /// Don't use this property without deep knowledge of the API and its internal workings.
        /// </remarks>
        public ServiceConnector Connector
        {
            get
            {
                return this.Device.TransPCSystem.Connector;
            }
        }

        /// <summary>
        /// Fires when new data is avaialble for the input and a new measurement is available via <see cref="RecordedBlocks"/>.
        /// </summary>
        /// <remarks>You have to cache GetAmountOfInvocations yourself.
        /// Example:
        /// <code language="CS">
        /// static int amountOfRegisteredNewDataAvailableEvent = 0;
        /// public Input CurrentInput { get; set;}
        /// private void EventRegistration()
        /// {
        ///     if (this.CurrentInput.GetAmountOfInvocations > 0)
        ///     {
        ///         return;
        ///     }
        ///
        ///     this.CurrentInput.NewDataAvailable += this.CurrentInput_NewDataAvailable;
        /// }
        ///
        /// private void EventDeregistration()
        /// {
        ///     if (this.CurrentInput.GetAmountOfInvocations > 1)
        ///     {
        ///         return;
        ///     }
        ///
        ///     this.CurrentInput.NewDataAvailable -= this.CurrentInput_NewDataAvailable;
        /// }
        /// </code>
        /// </remarks>
        public event EventHandler<InputNewDataAvailableEventArgs> NewDataAvailable;

        /// <summary>
        /// Gets the amount of currently registered event handers for NewDataAvailable event.
        /// </summary>
        public int GetAmountOfInvocations
        {
            get
            {
                // A null delegate means no subscribers, so this gives 0 instead of throwing.
                return NewDataAvailable?.GetInvocationList().Length ?? 0;
            }
        }

        /// <summary>
        /// Gets or sets the Name of the input.
        /// </summary>
        /// <exception cref="ArgumentException">Name is longer than 256 characters.</exception>
        public string Name
        {
            get
            {
                lock (this._cacheMutex)
                {
                    // In free-run mode the name is re-fetched on every read, because the cache
                    // could go stale while the device runs. An empty name is also re-fetched each
                    // time.
                    if (string.IsNullOrEmpty(this._cachedName) || this.Board.IsFreeRun())
                    {
                        this._cachedName = this.GetAttribute("ChName");
                    }

                    return this._cachedName;
                }
            }

            set
            {
                // The device is written before the cache is invalidated, so the next read fetches
                // the stored value rather than the old one. The write happens outside the lock,
                // which keeps a slow device call from blocking readers.
                this.SetAttribute("ChName", value);

                lock (this._cacheMutex)
                {
                    this._cachedName = null;
                }
            }
        }

        /// <summary>
        /// Gets the board the input belongs to.
        /// </summary>
        public Board Board
        {
            get
            {
                return this._board;
            }
        }

        /// <summary>
        /// Gets the device the input belongs to.
        /// </summary>
        public Device Device
        {
            get
            {
                return this._board.Device;
            }
        }

        /// <summary>
        /// Gets the TransPC-System the input belongs to.
        /// </summary>
        public TransPCSystem TransPCSystem
        {
            get
            {
                return this._board.Device.TransPCSystem;
            }
        }

        /// <summary>
        /// Gets the index of the input within the device. It is zero-based (the i/o which is the first from top in WaveformsView is numbered "0").
        /// </summary>
        /// <value>Zero-based index of the input.</value>
        public int InputIndex
        {
            get
            {
                return this._inputNumber;
            }
        }

        /// <summary>
        /// Gets <see cref="InputInfo"/> containing hardware specific informations, which are not available in the measurement file.
        /// </summary>
        public InputInfo Info
        {
            get
            {
                return this._info;
            }
        }

        /// <summary>
        /// Gets AmplifierSettings containing informations about amplifier settings, such as amplification, input coupling, existing filter.
        /// </summary>
        public AmplifierSettings AmplifierSettings
        {
            get
            {
                return this._amplifierSettings;
            }
        }

        /// <summary>
        /// Gets TriggerSettings containing informations about the trigger/comparator settings.
        /// </summary>
        public TriggerSettings TriggerSettings
        {
            get
            {
                return this._triggerSettings;
            }
        }

        /// <summary>
        /// Gets AmplifierSettings containing all amplification settings present during the last measurement.
        /// </summary>
        public AmplifierSettings PreviousAmplifierSettings
        {
            get
            {
                return this._previousAmplifierSettings;
            }
        }

        /// <summary>
        /// Gets TriggerSettings containing all trigger settings present during the last measurement.
        /// </summary>
        public TriggerSettings PreviousTriggerSettings
        {
            get
            {
                return this._previousTriggerSettings;
            }
        }

        /// <summary>
        /// Gets recorded blocks number of current available data. This is a wrapper to RecordedBlocksCollection of Board. Recorded data is cached by datafile.
        /// </summary>
        public RecordedBlocksCollection RecordedBlocks
        {
            get
            {
                lock (this._blockCollectionMutex)
                {
                    // The wrapper is created lazily. SetBlocksCollection resets it to null so it
                    // gets rebuilt around the new collection.
                    if (this._recordedBlockCollectionWrapper is null)
                    {
                        if (this._blocksCollection is null)
                        {
                            // A collection built here has no NewData handler attached.
                            // NewDataAvailable only fires once SetBlocksCollection has supplied a
                            // collection.
                            this._blocksCollection = new MetaDataList(this.TransPCSystem, this.Board.ClusterNumber);
                        }

                        this._recordedBlockCollectionWrapper = new RecordedBlocksCollection(this, this._blocksCollection);
                    }

                    return this._recordedBlockCollectionWrapper;
                }
            }
        }

        /// <summary>
        /// Gets or sets the input status of sample rate measurement.
        /// </summary>
        public RawDeviceStatus.BoardStatus.InputStatus Status
        {
            get
            {
                return this._status;
            }

            set
            {
                this._status = value;
            }
        }

        /// <summary>
        /// Gets the overload status of the measurement input.
        /// </summary>
        /// <value>The overload status of live and measurement data.</value>
        public ADCOverloadState OverloadStatusMeasurement
        {
            get
            {
                return this._status.OverloadMeas;
            }
        }

        /// <summary>
        /// Gets the overload status of live input.
        /// </summary>
        /// <value>The overload status of live data.</value>
        public ADCOverloadState OverloadStatusLive
        {
            get
            {
                return this._status.OverloadLive;
            }
        }

        private void TpcSystemHolder_TpcSystemChanged(object sender, EventArgs e)
        {
            this.ClearChaches();
        }

        private void TpcSystemHolder_ErrorStatusChanged(object sender, ErrorStatusChangedEventArgs e)
        {
            this.ClearChaches();
        }

        private void TpcSystemHolder_InstalledHardwareChanged(object sender, InstalledHardwareChangedEventArgs e)
        {
            this.ClearChaches();
        }

        private void system_ConfigurationChanged(object sender, ConfigurationChangedEventArgs e)
        {
            this.ClearChaches();
        }

        private void system_NewMeasurementStarted(object sender, NewMeasurementStartedEventArgs e)
        {
            this.ClearChaches();
        }

        private void BlocksCollection_OnNewData(object sender, System.EventArgs e)
        {
            this.OnNewDataAvailable();
        }

        /// <summary>
        /// Runs on any system, configuration, hardware, error or new-measurement event. It also
        /// resets _doNotRequest, so a new measurement file gets another chance at loading
        /// YMetaData.
        /// </summary>
        private void ClearChaches()
        {
            lock (this._cacheMutex)
            {
                this._cachedYMetaData = null;
                this._doNotRequest = false;
                this._cachedName = null;
            }
        }

        /// <summary>
        /// Sets a specific parameter of an input.
        /// </summary>
        /// <param name="parameter">Parameter which is to be altered.</param>
        /// <param name="value">New value of the parameter.</param>
        /// <remarks>
        /// Using this method might not be directly supported and should be avoided without reason.
        /// </remarks>
        public void SetParameter(Parameter parameter, double value)
        {
            this.Board.Device.SetParameter(this.Board.BoardAddress, this.InputIndex, parameter, value);
        }

        /// <summary>
        /// Gets a specific parameter of an input.
        /// </summary>
        /// <param name="parameter">Parameter to be returned.</param>
        /// <returns>Current value of the parameter.</returns>
        /// <remarks>
        /// Using this method might not be directly supported and should be avoided without reason.
        /// </remarks>
        public double GetParameter(Parameter parameter)
        {
            return this.Board.Device.GetParameter(this.Board.BoardAddress, this.InputIndex, parameter);
        }

        /// <summary>
        /// Gets a specific parameter of an input in the last measurement file.
        /// </summary>
        /// <param name="parameter">Parameter to be returned.</param>
        /// <returns>Current value of the parameter.</returns>
        /// <remarks>
        /// Using this method might not be directly supported and should be avoided without reason.
        /// </remarks>
        public double GetMetaDataParameter(Parameter parameter)
        {
            return this.Board.Device.GetMetadataParameter(this.Board.BoardAddress, this.InputIndex, parameter);
        }

        /// <summary>
        /// Gets all associated channels for calibration.
        /// </summary>
        public IList<Input> GetAssociatedChannels()
        {
            var acs = this.Connector.GetAssociatedChannels(this.Board.Device.SystemDeviceIndex, this.Board.BoardIndex, this.InputIndex);
            var result = new List<Input>();
            foreach (var channel in acs)
            {
                // BoardAddress is used here as an index into Boards, while the connector call
                // above is given BoardIndex.
                var other = this.Board.Device.Boards[channel.BoardAddress].Inputs[channel.InputNumber];
                result.Add(other);
            }

            return result;
        }

        /// <summary>
        /// Sets associated channels for calibration.
        /// </summary>
        public void SetAssociatedChannels(IEnumerable<Input> associatedChannels)
        {
            var list = new List<AssociatedChannel>();
            // A null argument is sent as an empty list, which clears the associations instead of
            // throwing.
            if (associatedChannels != null)
            {
                foreach (var input in associatedChannels)
                {
                    list.Add(new AssociatedChannel(input.Board.BoardAddress, input.InputIndex));
                }
            }

            this.Connector.SetAssociatedChannels(this.Board.Device.SystemDeviceIndex, this.Board.BoardIndex, this.InputIndex, list);
        }

        /// <summary>
        /// Retrieves the YMetaData.
        /// </summary>
        /// <value>YMetaData for an input recorded in the last measurement.</value>
        /// <remarks>
        /// The time of the request depends on the measurement in the file. Big measurements could take longer.
        /// </remarks>
        public YMetaData GetYMetaData()
        {
            lock (this._cacheMutex)
            {
                try
                {
                    // The fetch is skipped once a file was rejected as InvalidTchFormat, until
                    // ClearChaches runs. Free-run mode fetches every time, even after a rejection.
                    if ((this._doNotRequest == false && this._cachedYMetaData is null) || this.Board.IsFreeRun())
                    {
                        this._cachedYMetaData = this.Connector.GetYMetaData(this.Board.Device.SystemDeviceIndex, this.Board.BoardIndex, this.InputIndex, this.MeasurementNumber);
                    }
                }
                catch (TransPCException ex)
                {
                    // Other TransPCException codes are swallowed without setting the flag, so the
                    // previously cached value, or null, is returned and the fetch is retried on
                    // the next call.
                    if (ex.ErrorCode == ErrorCode.InvalidTchFormat)
                    {
                        this._doNotRequest = true;
                    }
                }

                return this._cachedYMetaData;
            }
        }

        /// <summary>
        /// Gets all associated channels for calibration from the metadata of the last measurment.
        /// </summary>
        public IList<AssociatedChannel> GetMetaDataAssociatedChannels()
        {
            return this.Connector.GetMetaDataAssociatedChannels(this.Board.Device.SystemDeviceIndex, this.Board.BoardIndex, this.InputIndex, this.MeasurementNumber);
        }

        /// <summary>
        /// Gets the input marker name from the metadata of the last measurment.
        /// </summary>
        public string GetMetaDataAttribute(string key)
        {
            string value = this.Device.GetMetaDataAttribute(this.Board.BoardAddress, this.InputIndex, key);
            // Only the two marker name keys get special handling. All other values are passed
            // through unchanged.
            if (!(key == "MrkName1" || key == "MrkName2"))
            {
                return value;
            }

            if ((key == "MrkName1" && this.AmplifierSettings.InvertMarker1 == true) || (key == "MrkName2" && this.AmplifierSettings.InvertMarker2 == true))
            {
                // A trailing backslash marks an inverted marker, so the name carries the inversion
                // state. The value is taken from current AmplifierSettings even though it is
                // metadata from the last measurement.
                value += @"\";
            }

            return value;
        }

        internal void SetBlocksCollection(MetaDataList blocksCollection)
        {
            lock (this._blockCollectionMutex)
            {
                if (this._blocksCollection != null)
                {
                    // The old collection is unhooked first, so a replaced collection can no longer
                    // raise NewDataAvailable on this input.
                    this._blocksCollection.NewData -= this.BlocksCollection_OnNewData;
                }

                this._blocksCollection = blocksCollection;
                if (this._blocksCollection != null)
                {
                    this._blocksCollection.NewData += this.BlocksCollection_OnNewData;
                }

                // Dropping the wrapper forces RecordedBlocks to rebuild it around the new
                // collection on the next read.
                this._recordedBlockCollectionWrapper = null;
            }
        }

        /// <summary>
        /// Creates a human readable string representation of the <see cref="Input"/>.
        /// </summary>
        public override string ToString()
        {
            // The three parts are concatenated with no separator, and the input number is shown
            // one-based. For example, device 0, board 2, index 3 prints "(024)".
            return string.Format("{0} ({1}{2}{3})", this.Name, this.Device.DeviceIndex, this.Board.BoardAddress, this.InputIndex + 1);
        }

        /// <summary>
        /// Sets an attribute at the input.
        /// </summary>
        /// <param name="key">This string parameter specifies the SettingsKey which is to be manipulated.</param>
        /// <param name="value">This string parameter specifies the new value to be assigned.</param>
        /// <remarks>This API method must not be used without knowledge about SettingsKeys and their meanings!</remarks>
        public void SetAttribute(string key, string value)
        {
            this.Device.SetAttribute(this.Board.BoardAddress, this.InputIndex, key, value);
        }

        /// <summary>
        /// Retrieves the value of an attribute given by StgKeyString.
        /// </summary>
        /// <param name="key">This string parameter specifies the SettingsKey which is to be manipulated.</param>
        /// <returns>This function returns the value for the give settings key. This can be any string value.</returns>
        /// <remarks>This API method must not be used without knowledge about SettingsKeys and their meanings!</remarks>
        public string GetAttribute(string key)
        {
            string value = this.Device.GetAttribute(this.Board.BoardAddress, this.InputIndex, key);
            if (!(key == "MrkName1" || key == "MrkName2"))
            {
                return value;
            }

            if ((key == "MrkName1" && this.AmplifierSettings.InvertMarker1 == true) || (key == "MrkName2" && this.AmplifierSettings.InvertMarker2 == true))
            {
                // This uses the same backslash suffix rule as GetMetaDataAttribute, so names read
                // here and from metadata match.
                value += @"\";
            }

            return value;
        }

        /// <summary>
        /// Configures the trigger for the 2in1-Function.
        /// </summary>
        /// <param name="mode">Only one of the following: TR_OFF, TR_FALL, TR_RISE,TR_HIGH,TR_LOW or TR_GATE.</param>
        /// <param name="comp">One of:Either<br/>TRF_AS_COMPARATOR -treat as comperator.<br/>TRF_AS_TRIGGER - treat as trigger.</param>
        /// <param name="flags">May be combined of:TRF_AND_PRETRIGGER - Only select this if the device has a special 2in1-function.<br/>TRF_BIT3 - if you want to control marker 1 status. In addition handle the marker1 state like this:Send a SETTINGSCHANGE command with the parameter TRF_AS_TRIGGER 0 after you changed your marker state.</param>
        /// <param name="level">The trigger level percent value: -100% to +100%.</param>
        /// <param name="hysteresis">The trigger hysteresis value: -100% to +100%. Only used for the TRF_AS_COMPARATOR flag is selected.</param>
        /// <param name="time">The time for the TR_GATE Mode, else 0.</param>
        /// <param name="time2">Must be zero.</param>
        /// <remarks>
        /// This API method must not be used without knowledge about trigger and 2in1-function settings!
        /// </remarks>
        public void SetTrigger(TPC_EasyTriggerMode mode, TPC_EasyTriggerComperatorMode comp, TPC_EasyTriggerFlags flags, double level, double hysteresis, int time, int time2)
        {
            this.Connector.SetTrigger(this.Device.SystemDeviceIndex, this.Board.BoardIndex, this._inputNumber, mode, comp, flags, level, hysteresis, time, time2);
        }

        /// <summary>
        /// Gets the settings made by SetTrigger.
        /// </summary>
        /// <param name="level">The trigger level percent value: -100% to +100%.</param>
        /// <param name="hysteresis">The trigger hysteresis value: -100% to +100%.</param>
        /// <remarks>This API method must not be used without knowledge about trigger and 2in1-function settings!</remarks>
        public void GetTrigger(out double level, out double hysteresis)
        {
            TPC_EasyTriggerMode mode;
            TPC_EasyTriggerComperatorMode compMode;
            TPC_EasyTriggerFlags flags;

            int time, time2;

            // The other trigger values are fetched and then discarded.
            this.GetTrigger(out mode, out compMode, out flags, out level, out hysteresis, out time, out time2);
        }

        /// <summary>
        /// Gets the settings made by SetTrigger.
        /// </summary>
        /// <param name="mode">Only one of the following: TR_OFF, TR_FALL, TR_RISE,TR_HIGH,TR_LOW or TR_GATE.</param>
        /// <param name="compMode">One of:Either<br/>TRF_AS_COMPARATOR - treat as comperator<br/>TRF_AS_TRIGGER - treat as trigger.</param>
        /// <param name="flags">May be combined of: TRF_AND_PRETRIGGER - Only select this if the device has a special 2in1-function.<br/>TRF_BIT3 - if you want to control marker 1 status. In addition handle the marker1 state like this:Send a SETTINGSCHANGE command with the parameter TRF_AS_TRIGGER 0 after you changed your marker state.</param>
        /// <param name="level">The trigger level percent value: -100% to +100%.</param>
        /// <param name="hysteresis">The trigger hysteresis value: -100% to +100%. Only used for the TRF_AS_COMPARATOR flag is selected.</param>
        /// <param name="time">The time for the TR_GATE Mode, else 0.</param>
        /// <param name="time2">Must be zero.</param>
        /// <remarks>This API method must not be used without knowledge about trigger and 2in1-function settings!</remarks>
        public void GetTrigger(out TPC_EasyTriggerMode mode, out TPC_EasyTriggerComperatorMode compMode, out TPC_EasyTriggerFlags flags, out double level, out double hysteresis, out int time, out int time2)
        {
            this.Connector.GetTrigger(this.Device.SystemDeviceIndex, this.Board.BoardIndex, this._inputNumber, out mode, out compMode, out flags, out level, out hysteresis, out time, out time2);
        }

        /// <summary>
        /// Gets the measurement number.
        /// </summary>
        internal int MeasurementNumber
        {
            get
            {
                // Each read goes through the system status, so a measurement number cached in a
                // caller can lag behind a new measurement.
                return this.Board.Device.TransPCSystem.Status.MeasurementNumber;
            }
        }

        internal void OnNewDataAvailable()
        {
            // The delegate is copied before being invoked, so a handler that unsubscribes
            // concurrently can't cause a null reference.
            this.NewDataAvailable?.Invoke(this, new InputNewDataAvailableEventArgs());
        }
    }

    /// <summary>
    /// Collection of <see cref="Input"/> objects. Contains <see cref="Input"/> bject of a device, as listed in <see cref="Device.Inputs"/> and <see cref="Board.Inputs"/>.
    /// </summary>
    /// <preliminary />
    public class InputCollection : System.Collections.ObjectModel.ReadOnlyCollection<Input>
    {
        /// <summary>
        /// Wraps the given list without copying it, so the collection reflects any later change to
        /// that list.
        /// </summary>
        internal InputCollection(IList<Input> list)
            : base(list)
        {
        }
    }
}
