// Stands in for a device plug-in of the generic device layer (001): none ships in the project, so
// this communicator reaches a TransPC recorder through the recorder stand-in's native API
// (Solrilor.TpcAccess.NativeMethods over bin/libTpcAccess.so; a recorder is "127.0.0.1:<port>").
// ConnectionInfo: Identifier "TpcAccess", DeviceId the recorder's URL. Parameter ids are the names
// of Solrilor.TpcAccess.Enumerations.Parameter, values their numbers as invariant text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Solrilor.Devices;
using Solrilor.Devices.Finder;
using Solrilor.Devices.Layout;
using Solrilor.TpcAccess;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TpcAccess.Structs;
using DeviceErrorCode = Solrilor.Devices.ErrorCode;
using DeviceStatus = Solrilor.Devices.DeviceStatus;
using TpcErrorCode = Solrilor.TpcAccess.Enumerations.ErrorCode;

namespace Solrilor.Stubs.TpcDevicePlugin
{
    [Communicator("TpcAccess")]
    public class TpcAccessCommunicator : IDeviceCommunicator
    {
        private readonly TPC_StatusCallbackFunc _statusCallback;
        private int _systemId = -1;
        private int _deviceIndex;
        private DeviceStatus _status;

        public TpcAccessCommunicator(ConnectionInfo connection)
        {
            Connection = connection;
            _statusCallback = (userData, deviceIndex, nativeStatus) => OnStatus(nativeStatus);
        }

        public string Identifier => Info?.Id;
        public ConnectionInfo Connection { get; }
        public DeviceInfo Info { get; private set; }
        public bool IsRecording => _status != null && _status.Boards.Any(board =>
            (RecordingState)board["RecordingState"] == RecordingState.Armed || (RecordingState)board["RecordingState"] == RecordingState.Active);
        public bool IsConnected => _systemId >= 0;
        public bool HasRawData => false;
        public bool HasEnvelope => true;
        public IDeviceStatusManipulator DeviceStatusManipulator { get; set; }
        public bool CacheParameters => false;

        public event EventHandler<DeviceStatusEventArgs> DeviceStatusChanged;
        public event EventHandler<ParameterEventArgs> ParameterChanged;

        private static bool Ok(TpcErrorCode error) => error == TpcErrorCode.NOERROR;

        /// <summary>
        /// Defines a system of this one recorder, reads its boards and inputs and follows its status.
        /// </summary>
        public bool Connect()
        {
            if (!Ok(NativeMethods.TPC_NewSystem(out int systemId)))
                return false;
            _systemId = systemId;
            if (!Ok(NativeMethods.TPC_BeginSystemDefinitionSystem(systemId))
                || !Ok(NativeMethods.TPC_AddDeviceSystemEx(systemId, Connection.DeviceId, 5000, 5000, out _deviceIndex))
                || !Ok(NativeMethods.TPC_EndSystemDefinitionSystem(systemId, 5000)))
            {
                Disconnect();
                return false;
            }

            var boards = new List<BoardInfo>();
            var boardInfo = new TPC_BoardInfo();
            for (int board = 0; Ok(NativeMethods.TPC_GetBoardInfo(_deviceIndex, board, ref boardInfo, Marshal.SizeOf(boardInfo))); board++)
                boards.Add(new BoardInfo(board, Enumerable.Range(0, boardInfo.numberOfInputs).Select(input => new InputInfo(input)).ToList()));
            Info = new DeviceInfo(Connection.DeviceId, ReadDeviceInfo().deviceId.ToString(CultureInfo.InvariantCulture), boards);

            _status = GetDeviceStatus();
            NativeMethods.TPC_SetStatusCallbackSystem(systemId, _statusCallback, IntPtr.Zero);
            return true;
        }

        public bool Disconnect()
        {
            if (_systemId < 0)
                return false;
            NativeMethods.TPC_SetStatusCallbackSystem(_systemId, null, IntPtr.Zero);
            bool result = Ok(NativeMethods.TPC_DeleteSystem(_systemId));
            _systemId = -1;
            return result;
        }

        public bool Ping() => Ok(NativeMethods.TPC_NumDevicesSystem(_systemId, out _));

        private TPC_DeviceInfo ReadDeviceInfo()
        {
            int size = Marshal.SizeOf(typeof(TPC_DeviceInfo));
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                NativeMethods.TPC_GetDeviceInfo(_deviceIndex, ptr, size);
                return (TPC_DeviceInfo)Marshal.PtrToStructure(ptr, typeof(TPC_DeviceInfo));
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        public DeviceStatus GetDeviceStatus()
        {
            int size = Marshal.SizeOf(typeof(TPC_DeviceStatus));
            IntPtr ptr = Marshal.AllocHGlobal(size);
            try
            {
                if (!Ok(NativeMethods.TPC_GetDeviceStatus(_deviceIndex, ptr, size)))
                    return new DeviceStatus(new Dictionary<string, object> { { "Error", DeviceErrorCode.NoConnection } }, new List<BoardStatus>());
                return ToDeviceStatus(ptr);
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        private DeviceStatus ToDeviceStatus(IntPtr nativeStatus)
        {
            var status = (TPC_DeviceStatus)Marshal.PtrToStructure(nativeStatus, typeof(TPC_DeviceStatus));
            var boards = Info.Boards.Select(board =>
            {
                TPC_BoardStatus boardStatus = status.boards[board.Index];
                var inputs = board.Inputs.Select(input => new InputStatus(new Dictionary<string, object>
                {
                    { "BlockCounter", boardStatus.blockCounter }, { "DataCounter", boardStatus.dataCounter },
                })).ToList();
                return new BoardStatus(new Dictionary<string, object>
                {
                    { "RecordingState", boardStatus.recordingState }, { "TriggerState", boardStatus.triggerState },
                }, inputs);
            }).ToList();
            return new DeviceStatus(new Dictionary<string, object>
            {
                { "Error", DeviceErrorCode.NoError },
                { "StartTime", status.measurementStartTime.ToDateTime() },
                { "MeasurementNumber", status.measurementNumber },
            }, boards);
        }

        private void OnStatus(IntPtr nativeStatus)
        {
            _status = ToDeviceStatus(nativeStatus);
            DeviceStatusChanged?.Invoke(this, new DeviceStatusEventArgs(_status));
        }

        /// <summary>
        /// StartMeasurement, StopMeasurement and ManualTrigger, as the recorder's system commands.
        /// </summary>
        public bool ExecuteSystemCommand(string command)
        {
            TPC_SystemCommand systemCommand;
            switch (command)
            {
                case CommandDefinitions.StartMeasurement: systemCommand = TPC_SystemCommand.StartMeasurement; break;
                case CommandDefinitions.StopMeasurement: systemCommand = TPC_SystemCommand.StopMeasurement; break;
                case CommandDefinitions.ManualTrigger: systemCommand = TPC_SystemCommand.SoftwareTrigger; break;
                default: return false;
            }
            return Ok(NativeMethods.TPC_ExecuteSystemCommandSystem(_systemId, systemCommand));
        }

        /// <summary>
        /// Every parameter of the recorder's list, at the level the recorder reads it.
        /// </summary>
        public List<ParameterInfo> GetParameters()
        {
            return Enum.GetNames(typeof(Parameter)).Select(name => new ParameterInfo(name, "double",
                new ParameterAccess(name, name.StartsWith("tb") ? AccessLevel.Board : AccessLevel.Channel))).ToList();
        }

        /// <summary>
        /// The recorder describes no layout of its own.
        /// </summary>
        public LayoutContainer GetLayout(string language) => null;

        public bool SetParameter(int boardIndex, int inputIndex, ParameterAccess parameter, string value)
        {
            bool result = Enum.TryParse(parameter.Id, out Parameter id)
                && Ok(NativeMethods.TPC_SetParameter(_deviceIndex, boardIndex, inputIndex, id, double.Parse(value, CultureInfo.InvariantCulture)));
            ParameterChanged?.Invoke(this, new ParameterEventArgs(boardIndex, inputIndex, parameter, value, result));
            return result;
        }

        /// <summary>
        /// Null for a parameter the recorder does not know.
        /// </summary>
        public string GetParameter(int boardIndex, int inputIndex, ParameterAccess parameter)
        {
            if (!Enum.TryParse(parameter.Id, out Parameter id) || !Ok(NativeMethods.TPC_GetParameter(_deviceIndex, boardIndex, inputIndex, id, out double value)))
                return null;
            return value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads into a native buffer of count items of itemSize bytes; empty when the recorder refuses.
        /// </summary>
        private static T[] Read<T>(int count, Func<IntPtr, TpcErrorCode> read, Action<IntPtr, T[]> copy)
        {
            IntPtr ptr = Marshal.AllocHGlobal(Math.Max(1, count) * 8);
            try
            {
                var result = new T[count];
                if (!Ok(read(ptr)))
                    return new T[0];
                copy(ptr, result);
                return result;
            }
            finally
            {
                Marshal.FreeHGlobal(ptr);
            }
        }

        private int MeasurementNumber => _status.MeasurementNumber;

        public double[] GetData(int boardIndex, int inputIndex, int blockIdx, long offset, int length)
        {
            return Read<double>(length, ptr => NativeMethods.TPC_GetData(_deviceIndex, boardIndex, inputIndex, blockIdx, MeasurementNumber, (ulong)offset, length, ptr),
                (ptr, result) => Marshal.Copy(ptr, result, 0, result.Length));
        }

        public int[] GetRawData(int boardIndex, int inputIndex, int blockIdx, long offset, int length)
        {
            return Read<int>(length, ptr => NativeMethods.TPC_GetRawData(_deviceIndex, boardIndex, inputIndex, blockIdx, MeasurementNumber, (ulong)offset, length, ptr),
                (ptr, result) => Marshal.Copy(ptr, result, 0, result.Length));
        }

        /// <summary>
        /// length samples from offset as length / 2 min/max pairs (the recorder's pair count).
        /// </summary>
        public EnvelopeData GetMinMaxData(int boardIndex, int inputIndex, int blockIdx, long offset, int length)
        {
            double[] pairs = Read<double>(length, ptr => NativeMethods.TPC_GetMinMaxData(_deviceIndex, boardIndex, inputIndex, blockIdx, MeasurementNumber, (ulong)offset, (ulong)length, length, ptr),
                (ptr, result) => Marshal.Copy(ptr, result, 0, result.Length));
            return new EnvelopeData(pairs.Where((v, i) => i % 2 == 0).ToArray(), pairs.Where((v, i) => i % 2 == 1).ToArray());
        }

        public EnvelopeRawData GetRawMinMaxData(int boardIndex, int inputIndex, int blockIdx, long offset, int length)
        {
            int[] pairs = Read<int>(length, ptr => NativeMethods.TPC_GetRawMinMaxData(_deviceIndex, boardIndex, inputIndex, blockIdx, MeasurementNumber, (ulong)offset, (ulong)length, length, ptr),
                (ptr, result) => Marshal.Copy(ptr, result, 0, result.Length));
            return new EnvelopeRawData(pairs.Where((v, i) => i % 2 == 0).ToArray(), pairs.Where((v, i) => i % 2 == 1).ToArray());
        }

        /// <summary>
        /// The last recorded block of every input, whole or its first length samples.
        /// </summary>
        public List<ChannelData> GetDeviceData() => GetDeviceData(int.MaxValue);

        public List<ChannelData> GetDeviceData(int length)
        {
            return GetDeviceData(new HashSet<ChannelRequest>(Info.Boards.Select(board => new ChannelRequest(board.Index, length))));
        }

        public List<ChannelData> GetDeviceData(HashSet<ChannelRequest> requests)
        {
            var result = new List<ChannelData>();
            foreach (ChannelRequest request in requests)
            {
                int block = _status.Boards[request.BoardIndex].Inputs.Count == 0 ? 0 : _status.Boards[request.BoardIndex].Inputs[0].BlockCounter - 1;
                TimeMetaData metaData = GetTimeMetaData(request.BoardIndex, 0, block);
                foreach (InputInfo input in Info.Boards[request.BoardIndex].Inputs)
                    result.Add(new ChannelData(request.BoardIndex, input.Index, metaData == null ? new double[0]
                        : GetData(request.BoardIndex, input.Index, block, 0, (int)Math.Min(request.Length, metaData.BlockLength))));
            }
            return result;
        }

        /// <summary>
        /// Null for a block the current measurement does not hold.
        /// </summary>
        public TimeMetaData GetTimeMetaData(int boardIndex, int inputIndex, int blockIdx)
        {
            var metaData = new TPC_TMetaData();
            if (!Ok(NativeMethods.TPC_GetTMetaData(_deviceIndex, boardIndex, blockIdx, MeasurementNumber, ref metaData, Marshal.SizeOf(metaData))))
                return null;
            return new TimeMetaData
            {
                SampleRate = metaData.sampleRate,
                BlockLength = metaData.blockLength,
                TriggerTime = metaData.triggerTime * 1e-12,
                TriggerSample = metaData.triggerSample,
                StopTriggerSample = metaData.stopTriggerSample,
                StartTime = metaData.startTime.ToDateTime(),
                IsGrowing = metaData.growing,
                BoardIndex = boardIndex,
                InputIndex = inputIndex,
                BlockNr = blockIdx,
            };
        }

        public AmplitudeMetaData GetAmplitudeMetaData(int boardIndex, int inputIndex) => new AmplitudeMetaData { HasRawData = HasRawData };

        public string GetState() => IsRecording ? "Recording" : "Idle";

        /// <summary>
        /// The recorder keeps no event log.
        /// </summary>
        public EventLog GetEventLog() => new EventLog();
    }
}
