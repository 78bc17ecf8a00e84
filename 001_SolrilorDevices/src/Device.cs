using Solrilor.Devices.Finder;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solrilor.Devices
{
    /// <summary>
    /// One connected device: the communicator a plug-in made for its connection, the boards and
    /// inputs it reports, and the local buffer (DataReader) that holds what it recorded.
    /// </summary>
    public class Device : IDisposable
    {
        #region Fields
        private readonly List<Board> _boards = new List<Board>();
        private readonly List<TimeMetaDataList> _timeMetaDataLists = new List<TimeMetaDataList>();
        private readonly Dictionary<string, string> _parameterCache = new Dictionary<string, string>();
        private readonly object _lockStatus = new object();
        #endregion

        #region Constructor
        /// <summary>
        /// Connects the communicator and builds one Board, with its own TimeMetaDataList, for
        /// each board of the communicator's DeviceInfo.
        /// </summary>
        public Device(IDeviceCommunicator communicator)
        {
            Communicator = communicator;
            var dataWriterReader = new DeviceDataWriterReader(this);
            DataReader = dataWriterReader;
            Communicator.DeviceStatusManipulator = dataWriterReader;
            Boards = new ReadOnlyCollection<Board>(_boards);

            Communicator.Connect();
            List<BoardInfo> boards = Communicator.Info.Boards;
            for (int boardIndex = 0; boardIndex < boards.Count; boardIndex++)
            {
                var timeMetaDataList = new TimeMetaDataList(this, boardIndex);
                _timeMetaDataLists.Add(timeMetaDataList);
                _boards.Add(new Board(this, boards[boardIndex], timeMetaDataList));
            }

            Status = Communicator.GetDeviceStatus();
            Communicator.DeviceStatusChanged += Communicator_DeviceStatusChanged;
            Communicator.ParameterChanged += Communicator_ParameterChanged;
        }
        #endregion

        #region Properties
        public IDeviceCommunicator Communicator { get; }

        public ConnectionInfo Connection => Communicator.Connection;

        public ReadOnlyCollection<Board> Boards { get; }

        /// <summary>
        /// The last status the communicator reported.
        /// </summary>
        public DeviceStatus Status { get; private set; }

        public IDataWriterReader DataReader { get; }

        public bool IsRecording => Communicator.IsRecording;

        /// <summary>
        /// Set when the device reports an error during a measurement; cleared by the next start.
        /// </summary>
        public bool MeasurementAborted { get; private set; }

        /// <summary>
        /// Set by a stop command; cleared by the next start.
        /// </summary>
        public bool MeasurementStopped { get; private set; }
        #endregion

        #region Events
        public event EventHandler<DeviceEventArgs> DeviceStatusChanged;

        public event EventHandler<ParamCheckerEventArgs> CheckParameterChanged;
        #endregion

        #region Methods
        /// <summary>
        /// A start opens a new local buffer with the System's measurement settings before the
        /// command goes to the device.
        /// </summary>
        public bool ExecuteCommand(string command)
        {
            if (command.Equals(CommandDefinitions.StartMeasurement))
            {
                MeasurementAborted = false;
                MeasurementStopped = false;
                DataReader.Initialize(this, System.Instance.Status.MeasurementSettings);
            }

            bool result = Communicator.ExecuteSystemCommand(command);

            if (result && command.Equals(CommandDefinitions.StopMeasurement))
            {
                MeasurementStopped = true;
            }
            return result;
        }

        /// <summary>
        /// With CacheParameters a value written successfully is kept, so reading it back needs no
        /// request to the device.
        /// </summary>
        public bool SetParameter(int boardIndex, int inputIndex, ParameterAccess parameter, string value)
        {
            bool result = Communicator.SetParameter(boardIndex, inputIndex, parameter, value);
            if (result && Communicator.CacheParameters)
            {
                lock (_parameterCache)
                {
                    _parameterCache[GetCacheKey(boardIndex, inputIndex, parameter.Id)] = value;
                }
            }
            return result;
        }

        public string GetParameter(int boardIndex, int inputIndex, ParameterAccess parameter)
        {
            if (!Communicator.CacheParameters)
                return Communicator.GetParameter(boardIndex, inputIndex, parameter);

            string key = GetCacheKey(boardIndex, inputIndex, parameter.Id);
            lock (_parameterCache)
            {
                if (!_parameterCache.TryGetValue(key, out string value))
                {
                    value = Communicator.GetParameter(boardIndex, inputIndex, parameter);
                    _parameterCache[key] = value;
                }
                return value;
            }
        }

        private static string GetCacheKey(int boardIndex, int inputIndex, string id)
        {
            return boardIndex + "/" + inputIndex + "/" + id;
        }

        /// <summary>
        /// Inputs whose block or data counter changed, each with the first block that changed; with
        /// no old status every input with data.
        /// </summary>
        private static List<InputDataDifference> GetInputDataDifferences(DeviceStatus oldStatus, DeviceStatus newStatus)
        {
            var differences = new List<InputDataDifference>();
            for (int boardIndex = 0; boardIndex < newStatus.Boards.Count; boardIndex++)
            {
                List<InputStatus> inputs = newStatus.Boards[boardIndex].Inputs;
                for (int inputIndex = 0; inputIndex < inputs.Count; inputIndex++)
                {
                    InputStatus oldInput = null;
                    if (oldStatus != null && oldStatus.Boards != null && boardIndex < oldStatus.Boards.Count && inputIndex < oldStatus.Boards[boardIndex].Inputs.Count)
                        oldInput = oldStatus.Boards[boardIndex].Inputs[inputIndex];

                    int oldBlocks = oldInput == null ? 0 : oldInput.BlockCounter;
                    long oldData = oldInput == null ? 0 : oldInput.DataCounter;
                    if (inputs[inputIndex].BlockCounter != oldBlocks || inputs[inputIndex].DataCounter != oldData)
                    {
                        // The last block known before may have grown, so it is read again.
                        differences.Add(new InputDataDifference(boardIndex, inputIndex, Math.Max(0, oldBlocks - 1)));
                    }
                }
            }
            return differences;
        }

        /// <summary>
        /// Copies the samples the local buffer does not hold yet from the device, block by block.
        /// </summary>
        private void CopyNewData(InputDataDifference difference)
        {
            int boardIndex = difference.BoardIndex;
            int inputIndex = difference.InputIndex;
            bool raw = Boards[boardIndex].Inputs[inputIndex].GetAmplitudeMetaData().HasRawData;
            int blockCounter = Status.Boards[boardIndex].Inputs[inputIndex].BlockCounter;

            for (int blockNr = difference.StartBlock; blockNr < blockCounter; blockNr++)
            {
                TimeMetaData timeMetaData = Communicator.GetTimeMetaData(boardIndex, inputIndex, blockNr);
                long stored = DataReader.GetBlockLength(boardIndex, inputIndex, blockNr);
                int length = (int)(timeMetaData.BlockLength - stored);
                if (length <= 0)
                    continue;

                if (raw)
                    DataReader.WriteRawData(boardIndex, inputIndex, blockNr, timeMetaData.SampleRate, timeMetaData.TriggerTime, timeMetaData.TriggerSample,
                        Communicator.GetRawData(boardIndex, inputIndex, blockNr, stored, length));
                else
                    DataReader.WriteData(boardIndex, inputIndex, blockNr, timeMetaData.SampleRate, timeMetaData.TriggerTime, timeMetaData.TriggerSample,
                        Communicator.GetData(boardIndex, inputIndex, blockNr, stored, length));
            }
        }

        public void Dispose()
        {
            Communicator.DeviceStatusChanged -= Communicator_DeviceStatusChanged;
            Communicator.ParameterChanged -= Communicator_ParameterChanged;
            Communicator.Disconnect();

            foreach (var board in _boards)
            {
                board.Dispose();
            }
            foreach (var timeMetaDataList in _timeMetaDataLists)
            {
                timeMetaDataList.Dispose();
            }
            DataReader.Dispose();
        }
        #endregion

        #region Handler
        /// <summary>
        /// New data of the changed inputs is copied into the local buffer and their boards' time
        /// meta data are updated; a new measurement number rebuilds all of them.
        /// </summary>
        private void Communicator_DeviceStatusChanged(object sender, DeviceStatusEventArgs e)
        {
            lock (_lockStatus)
            {
                DeviceStatus oldStatus = Status;
                Status = e.DeviceStatus;

                if (Status.Error != ErrorCode.NoError && IsRecording)
                    MeasurementAborted = true;

                bool newMeasurement = oldStatus.MeasurementNumber != Status.MeasurementNumber;
                List<InputDataDifference> differences = GetInputDataDifferences(newMeasurement ? null : oldStatus, Status);
                foreach (var difference in differences)
                {
                    CopyNewData(difference);
                }

                if (newMeasurement)
                {
                    foreach (var timeMetaDataList in _timeMetaDataLists)
                    {
                        timeMetaDataList.UpdateNewData(new List<InputDataDifference>());
                    }
                }
                else if (differences.Count > 0)
                {
                    for (int boardIndex = 0; boardIndex < _timeMetaDataLists.Count; boardIndex++)
                    {
                        var boardDifferences = differences.FindAll(item => item.BoardIndex == boardIndex);
                        if (boardDifferences.Count > 0)
                            _timeMetaDataLists[boardIndex].UpdateNewData(boardDifferences);
                    }
                }
            }

            if (DeviceStatusChanged != null)
                DeviceStatusChanged(this, new DeviceEventArgs(this));
        }

        /// <summary>
        /// A parameter the device changed replaces its cached value and is handed on for checking.
        /// </summary>
        private void Communicator_ParameterChanged(object sender, ParameterEventArgs e)
        {
            if (e.SuccessfullyChanged && Communicator.CacheParameters)
            {
                lock (_parameterCache)
                {
                    _parameterCache[GetCacheKey(e.BoardIndex, e.InputIndex, e.Parameter.Id)] = e.Value;
                }
            }

            if (CheckParameterChanged != null)
                CheckParameterChanged(this, new ParamCheckerEventArgs(this, e.BoardIndex, e.InputIndex, e.Parameter.Id));
        }
        #endregion
    }
}
