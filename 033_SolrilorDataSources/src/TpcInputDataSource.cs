using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solrilor.GlobalRecordingLogs;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.MeasurementMetaData;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.DataSources
{
    /// <summary>
    /// An input of the connected recorder (TpcSystemHolder.TheTpcSystem), addressed by device
    /// index, board address and zero-based input number. It delivers the recorded blocks of the
    /// current measurement and reports new data through DataChanged, so displays and averaging
    /// request again after each recording.
    /// </summary>
    public class TpcInputDataSource : WaveformDataSource
    {
        private readonly int _deviceIndex = -1;
        private readonly char _boardAddress = 'A';
        private readonly int _inputNumber = -1;
        private Input _input;
        private string _lastDataState;
        private readonly List<DataRequest> _requests = new List<DataRequest>();

        /// <summary>
        /// A placeholder without input; it is given a description and initialised later.
        /// </summary>
        public TpcInputDataSource()
            : base(CalculationType.None, true)
        {
        }

        public TpcInputDataSource(int deviceIndex, char boardAddress, int inputNumber)
            : base(CalculationType.None, true)
        {
            _deviceIndex = deviceIndex;
            _boardAddress = boardAddress;
            _inputNumber = inputNumber;
            ForceToFindInput();
        }

        public TpcInputDataSource(Input input)
            : this(input.Device.DeviceIndex, input.Board.BoardAddress, input.InputIndex)
        {
            SetInput(input);
        }

        /// <summary>
        /// Runs from the base constructor, before the fields above are set.
        /// </summary>
        protected override void InitializeConstructor()
        {
            TpcSystemHolder.TpcSystemChanged += TpcSystemHolder_HardwareChanged;
            TpcSystemHolder.InstalledHardwareChanged += TpcSystemHolder_HardwareChanged;
            TpcSystemHolder.DeviceConnected += TpcSystemHolder_HardwareChanged;
        }

        #region Properties
        public Input Input
        {
            get { return _input; }
        }

        public int DeviceIndex
        {
            get { return _deviceIndex; }
        }

        public char BoardAddress
        {
            get { return _boardAddress; }
        }

        public int InputNumber
        {
            get { return _inputNumber; }
        }

        /// <summary>
        /// Board and one-based input, e.g. "A1".
        /// </summary>
        public override string Name_BI
        {
            get { return String.Format("{0}{1}", _boardAddress, _inputNumber + 1); }
        }

        /// <summary>
        /// Device index and Name_BI, e.g. "0.A1" (the name a channel saved from it is given as
        /// "A1 (0.A1)", as WaveformDescription.SetChannelName writes it).
        /// </summary>
        public override string Name
        {
            get { return String.Format("{0}.{1}", _deviceIndex, Name_BI); }
        }

        public override string DeviceName
        {
            get
            {
                Input input = _input;
                return input == null ? "" : input.Device.Info.DeviceName;
            }
        }

        public override bool IsValid
        {
            get { return !disposed && _input != null; }
        }

        public override int NrOfBlocks
        {
            get
            {
                Input input = _input;
                if (disposed || input == null)
                {
                    return 0;
                }
                try
                {
                    return input.RecordedBlocks.Count;
                }
                catch (TransPCException)
                {
                    return 0;
                }
            }
        }

        public override long TotalBlockLength
        {
            get
            {
                Input input = _input;
                return input == null ? -1 : input.RecordedBlocks.TotalBlockLength;
            }
        }

        public override ReadOnlyCollection<DataRequest> Requests
        {
            get { return new ReadOnlyCollection<DataRequest>(_requests); }
        }

        public override string UniqueDataSourceID
        {
            get
            {
                if (uniqueDataSourceID == null)
                {
                    uniqueDataSourceID = Guid.NewGuid().ToString();
                }
                return uniqueDataSourceID;
            }
            set { uniqueDataSourceID = value; }
        }

        public override bool SingletonDataSource
        {
            get { return false; }
        }
        #endregion

        #region Input lookup and system events
        /// <summary>
        /// Looks the input up again in the current system, e.g. after it was connected.
        /// </summary>
        public void ForceToFindInput()
        {
            TransPCSystem system = TpcSystemHolder.TheTpcSystem;
            SetInput(system == null ? null : system.GetInput(_deviceIndex, _boardAddress, _inputNumber));
        }

        private void SetInput(Input input)
        {
            if (_input != null)
            {
                _input.NewDataAvailable -= Input_NewDataAvailable;
            }
            _input = input;
            if (_input != null)
            {
                _input.NewDataAvailable += Input_NewDataAvailable;
            }
        }

        /// <summary>
        /// Drops the cached samples of all inputs, so the next read gets what the recorders hold
        /// now (e.g. after a recording was stopped).
        /// </summary>
        public static void ForceUpdate()
        {
            TpcInputDataCache.TheCache.Clear();
        }

        /// <summary>
        /// Reported once per change of what the input holds (measurement, blocks, samples); the
        /// recorder may announce the same data more than once.
        /// </summary>
        private void Input_NewDataAvailable(object sender, InputNewDataAvailableEventArgs e)
        {
            Input input = _input;
            if (input == null)
            {
                return;
            }
            string state = String.Format("{0}/{1}/{2}", input.TransPCSystem.Status.MeasurementNumber, input.RecordedBlocks.Count, input.RecordedBlocks.TotalBlockLength);
            if (state == _lastDataState)
            {
                return;
            }
            _lastDataState = state;
            RaiseDataChangedEvent();
        }

        private void TpcSystemHolder_HardwareChanged(object sender, EventArgs e)
        {
            ForceToFindInput();
            RaiseSourceChangedEvent();
            RaiseDataChangedEvent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                SetInput(null);
                TpcSystemHolder.TpcSystemChanged -= TpcSystemHolder_HardwareChanged;
                TpcSystemHolder.InstalledHardwareChanged -= TpcSystemHolder_HardwareChanged;
                TpcSystemHolder.DeviceConnected -= TpcSystemHolder_HardwareChanged;
            }
            base.Dispose(disposing);
        }
        #endregion

        public override WaveformDataSource Clone()
        {
            return new TpcInputDataSource(_deviceIndex, _boardAddress, _inputNumber);
        }

        #region Meta data
        /// <summary>
        /// Time meta data of a recorded block of the input; null when the block does not exist.
        /// </summary>
        public static TimeMetaData GetTimeMetaData(Input input, int blockNr)
        {
            if (input == null || blockNr < 0 || blockNr >= input.RecordedBlocks.Count)
            {
                return null;
            }
            TMetaData t = input.RecordedBlocks[blockNr].TMetaData;
            if (t == null)
            {
                return null;
            }
            TimeMetaData tmd = new TimeMetaData(t.BlockLength, t.SampleRateHertz, t.TriggerSample, t.TriggerTimeSeconds, t.StartTime);
            tmd.IsGrowing = t.IsGrowing;
            return tmd;
        }

        public override TimeMetaData GetTimeMetaData(int blockNr)
        {
            return GetTimeMetaData(_input, blockNr);
        }

        public override TimeMetaData TryGetTimeMetaData(int blockNr)
        {
            try
            {
                return GetTimeMetaData(blockNr);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Scaling of the last measurement: raw values to volts, volts to the physical unit.
        /// Null without input or meta data.
        /// </summary>
        public override AmplitudeMetaData GetAmplitudeMetaData()
        {
            Input input = _input;
            if (input == null)
            {
                return null;
            }
            YMetaData y = input.GetYMetaData();
            if (y == null)
            {
                return null;
            }
            string unit = input.GetMetaDataAttribute("ChPhysUnit");
            AmplitudeMetaData amd = new AmplitudeMetaData(String.IsNullOrEmpty(input.Name) ? Name_BI : input.Name);
            amd.SetPhysicalConversion(String.IsNullOrEmpty(unit) ? "V" : unit, y.VoltToPhysicalFactor, y.VoltToPhysicalConstant);
            amd.SetRawDataInfo(y.AnalogMask, y.MarkerMask, y.BinToVoltFactor, y.BinToVoltConstant);
            amd.HasData = y.InputActive;
            return amd;
        }

        public override AmplitudeMetaData TryGetAmplitudeMetaData()
        {
            try
            {
                return GetAmplitudeMetaData();
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region Data
        public override bool HasRawData()
        {
            return _input != null;
        }

        public override long BlockLength(int BlockNr)
        {
            TimeMetaData tmd = TryGetTimeMetaData(BlockNr);
            return tmd == null ? -1 : tmd.BlockLength;
        }

        /// <summary>
        /// The read is clipped at the end of the block.
        /// </summary>
        public override int[] GetRawData(int blockNumber, long start, long length)
        {
            RecordedDataBlock block = GetBlock(blockNumber, start, ref length);
            return block == null ? null : block.GetRawData(start, (int)length);
        }

        public override double[] GetData(int blockNumber, long start, long length)
        {
            RecordedDataBlock block = GetBlock(blockNumber, start, ref length);
            return block == null ? null : block.GetData(start, (int)length, DataType.PhysicalUnit);
        }

        private RecordedDataBlock GetBlock(int blockNumber, long start, ref long length)
        {
            if (disposed || _input == null || blockNumber < 0 || blockNumber >= NrOfBlocks)
            {
                return null;
            }
            RecordedDataBlock block = _input.RecordedBlocks[blockNumber];
            length = Math.Max(0, Math.Min(length, block.TMetaData.BlockLength - start));
            return block;
        }

        public override TpcRawDataVirtualArray GetRawDataArray(int blockNumber)
        {
            if (disposed || _input == null || blockNumber < 0 || blockNumber >= NrOfBlocks)
            {
                return null;
            }
            return new TpcRawDataVirtualArray(_input, blockNumber);
        }

        public override TpcDataVirtualArray GetDataArray(int blockNumber, DataType dataType)
        {
            if (disposed || _input == null || blockNumber < 0 || blockNumber >= NrOfBlocks)
            {
                return null;
            }
            return new TpcDataVirtualArray(_input, blockNumber, dataType);
        }

        /// <summary>
        /// The requests are fetched from the recorder in one batch of raw (or raw min/max)
        /// requests. A failed batch leaves the error text in every request. Listeners learn of the
        /// result through RequestedDataAvailable (or the linked drain).
        /// </summary>
        public override void SetRequests(IEnumerable<DataRequest> requests)
        {
            Input input = _input;
            if (disposed || input == null)
            {
                return;
            }

            List<AbstractDataRequest> hwRequests = new List<AbstractDataRequest>();
            lock (SyncLock)
            {
                _requests.Clear();
                _requests.AddRange(requests);
                int nrOfBlocks = NrOfBlocks;
                foreach (DataRequest request in _requests)
                {
                    request.Error = null;
                    if (request.BlockNr < 0 || request.BlockNr >= nrOfBlocks)
                    {
                        request.Error = "Invalid block number.";
                        continue;
                    }
                    RecordedDataBlock block = input.RecordedBlocks[request.BlockNr];
                    long length = Math.Min(request.NumberOfSamples, block.TMetaData.BlockLength - request.StartSample);
                    if (length <= 0)
                    {
                        continue;
                    }
                    AbstractDataRequest hw;
                    if (request.IsEnvelope && request.NumberOfMinMaxPairs <= length)
                    {
                        hw = new EnvelopeRawDataRequest(block, request.StartSample, length, request.NumberOfMinMaxPairs);
                    }
                    else
                    {
                        hw = new RawDataRequest(block, request.StartSample, (int)length);
                    }
                    hw.UserData = request;
                    hwRequests.Add(hw);
                }
            }

            string error = null;
            try
            {
                if (hwRequests.Count > 0)
                {
                    input.Connector.ProcessDataRequests(input.TransPCSystem.SystemId, hwRequests, input.TransPCSystem.Status.MeasurementNumber);
                }
            }
            catch (TransPCException ex)
            {
                error = ex.Message;
            }

            foreach (AbstractDataRequest hw in hwRequests)
            {
                DataRequest request = (DataRequest)hw.UserData;
                if (error != null || hw.Error != TpcAccess.Enumerations.ErrorCode.OK)
                {
                    request.Error = error ?? TransPCSystem.ErrorToString(hw.Error);
                }
                else if (hw is EnvelopeRawDataRequest)
                {
                    EnvelopeRawData envelope = ((EnvelopeRawDataRequest)hw).Data;
                    request.RawMinData = envelope.Min;
                    request.RawMaxData = envelope.Max;
                }
                else
                {
                    request.RawData = ((RawDataRequest)hw).Data;
                }
            }

            RaiseRequestedDataAvailableEvent();
        }
        #endregion

        public override RecordingLog GetRecordingLog()
        {
            return GlobalRecordingLogHolder.TheLog;
        }

        public override DateTime GetRecordingLogStartTime()
        {
            return GlobalRecordingLogHolder.MeasurementStartTime;
        }

        public override bool ShouldShowBlock(int blockNr)
        {
            return _input == null || GlobalBlockConf.GetShowBlockForChannel(_input, blockNr);
        }

        /// <summary>
        /// Written as raw channel, like the recorder's own files.
        /// </summary>
        public override void SaveToHdf(IMeasurement measurement, object description, BackgroundWorkerContext context)
        {
            DataSourceJob job = (DataSourceJob)description;
            IChannel channel = Hdf_AppendRawDataChannel(measurement, job.ARGBColor);
            Hdf_AppendBlocks(channel, job, context);
        }

        /// <summary>
        /// Relative time axis: the blocks that overlap the range; on a trigger or sample axis
        /// every block may be visible.
        /// </summary>
        public override void GetBlockIndexes(TimeAxisType type, double tRelStart, double tRelEnd, out int blockStart, out int blockEnd)
        {
            blockStart = -1;
            blockEnd = -1;
            if (NrOfBlocks <= 0)
            {
                return;
            }
            if ((type == TimeAxisType.ZeroAtTrigger) || (type == TimeAxisType.Samples))
            {
                blockStart = 0;
                blockEnd = NrOfBlocks - 1;
                return;
            }
            _input.RecordedBlocks.FindBlockIndexesInRange(tRelStart, tRelEnd, out blockStart, out blockEnd);
        }

        public override void GetBlockIndexes(DateTime start, DateTime end, out int blockStart, out int blockEnd)
        {
            blockStart = -1;
            blockEnd = -1;
            if (NrOfBlocks <= 0)
            {
                return;
            }
            _input.RecordedBlocks.FindBlockIndexesInRange(start, end, out blockStart, out blockEnd);
        }
    }
}
