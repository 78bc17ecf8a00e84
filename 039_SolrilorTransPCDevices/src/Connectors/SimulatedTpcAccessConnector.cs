/*
 * Wraps a TpcAccess instance behind IServiceConnector and forwards most calls to it unchanged,
 * except where the SimulateNoConnection flag is consulted. When the flag is true, a subset of
 * methods make results look like a lost hardware link: error codes become ComHardwareError,
 * enumeration and info calls return empty collections, attribute and metadata lookups return null,
 * and total disk space reads as zero. Some of these wrappers still call the wrapped connector
 * before overriding its result, so the real call runs either way, while others return early
 * without touching it. The flag is read on every guarded call, so flipping it takes effect on the
 * next call.
 */
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.Api2.Internal;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;
using System;
using System.Collections.Generic;

namespace Solrilor.TransPC.Devices.Connectors
{
    /// <summary>
    /// Payload for SystemStatusChanged, pairing a device index with the raw status that belongs to
    /// it.
    /// </summary>
    public class DeviceStatusEventArgs : EventArgs
    {
        public DeviceStatusEventArgs(int deviceIndex, RawDeviceStatus status)
        {
            DeviceIndex = deviceIndex;
            Status = status;
        }
        public int DeviceIndex { get; }
        public RawDeviceStatus Status { get; }
    }

    public class SimulatedTpcAccessConnector : IServiceConnector
    {
        /// <summary>
        /// The wrapped TpcAccess that receives every forwarded call; it is assigned in the
        /// constructor and not reassigned anywhere in this class.
        /// </summary>
        TpcAccess _connector;

        public event EventHandler DevicesChanged;
        public event EventHandler<DeviceStatusEventArgs> SystemStatusChanged;

        /// <summary>
        /// Stores the given TpcAccess without a null check, so a null argument only shows up as a
        /// NullReferenceException on the first call that forwards to it.
        /// </summary>
        public SimulatedTpcAccessConnector(TpcAccess connector)
        {
            _connector = connector;
        }

        /// <summary>
        /// Defaults to false, which leaves the wrapper transparent until a caller sets it; while
        /// true, the guarded methods below report a hardware communication failure.
        /// </summary>
        public bool SimulateNoConnection { get; set; }

        public int AddDevice(int systemId, string url, int recieveTimeOut, int sendTimeOut) =>
            _connector.AddDevice(systemId, url, recieveTimeOut, sendTimeOut);

        public void BeginSet(int systemId) =>
            _connector.BeginSet(systemId);

        public void BeginSystemDefinition(int systemId) => _connector.BeginSystemDefinition(systemId);

        public void CancelSet(int systemId) => _connector.CancelSet(systemId);

        public void ClearStatusCallback(int SystemId) => _connector.ClearStatusCallback(SystemId);

        public void ConnectorChanging() => _connector.ConnectorChanging();

        public void DeleteSystem(int id) => _connector.DeleteSystem(id);

        public void SolrilorStartCalibration(int deviceIx, int command) => _connector.SolrilorStartCalibration(deviceIx, command);

        public void EndSet(int systemId) => _connector.EndSet(systemId);

        /// <summary>
        /// Shared by EndSystemDefinition and ExecuteSystemCommand: while the flag is set, any
        /// incoming code, whatever its value, is replaced by ComHardwareError; otherwise the code
        /// is returned as is.
        /// </summary>
        private ErrorCode ModifyErrorCode(ErrorCode code)
        {
            if (SimulateNoConnection)
                code = ErrorCode.ComHardwareError;
            return code;
        }
        /// <summary>
        /// The real end-of-definition step runs first with the given timeout, so the wrapped
        /// connector still processes it, and only the returned code is masked.
        /// </summary>
        public ErrorCode EndSystemDefinition(int systemId, int connectionTimeoutMilliseconds)
        {
            ErrorCode r = _connector.EndSystemDefinition(systemId, connectionTimeoutMilliseconds);
            return ModifyErrorCode(r);
        }

        public void EnumerateAllAttributes(int deviceIx, AttributeEnumerationCallback callback) => _connector.EnumerateAllAttributes(deviceIx, callback);

        public void EnumerateAllMetaDataAttributes(int deviceIx, int measurementNumber, AttributeEnumerationCallback callback) => _connector.EnumerateAllMetaDataAttributes(deviceIx, measurementNumber, callback);

        /// <summary>
        /// While simulating, returns a new empty list without querying the wrapped connector, so
        /// callers see zero parameters rather than null.
        /// </summary>
        public List<ParameterEntry> EnumerateAllMetaDataParameters(Device device, int measurementNr)
        {
            if (SimulateNoConnection)
                return new List<ParameterEntry>();
            return _connector.EnumerateAllMetaDataParameters(device, measurementNr);
        }

        /// <summary>
        /// Same rule as the metadata variant: an empty list, not null, and no call to the wrapped
        /// connector while simulating.
        /// </summary>
        public List<ParameterEntry> EnumerateAllParameters(Device device)
        {
            if (SimulateNoConnection)
                return new List<ParameterEntry>();
            return _connector.EnumerateAllParameters(device);
        }

        public string ErrorToString(ErrorCode error) => _connector.ErrorToString(error);

        /// <summary>
        /// While simulating, the command is never sent: error is set to ComHardwareError and false
        /// is returned.
        /// </summary>
        public bool ExecuteSystemCommand(int systemId, TPC_SystemCommand command, out ErrorCode error)
        {
            if (SimulateNoConnection)
            {
                error = ErrorCode.ComHardwareError;
                return false;
            }
            bool r = _connector.ExecuteSystemCommand(systemId, command, out error);
            // This second masking only changes the code if the flag became true while the real
            // command was running, because the early return already covers the case where it was
            // set beforehand.
            error = ModifyErrorCode(error);
            return r;
        }

        public int GetApiVersion() => _connector.GetApiVersion();

        public AssociatedChannel[] GetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber) => _connector.GetAssociatedChannels(deviceIx, boardAddress, inputNumber);

        /// <summary>
        /// Simulated loss yields null without querying the wrapped connector, so callers must
        /// accept a null attribute value.
        /// </summary>
        public string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key)
        {
            if (SimulateNoConnection)
                return null;
            return _connector.GetAttribute(deviceIx, boardAddress, inputNumber, key);
        }

        public string GetAutosequence(int deviceIdx) => _connector.GetAutosequence(deviceIdx);

        public int[] GetClusterNumbers(int deviceIx) => _connector.GetClusterNumbers(deviceIx);

        /// <summary>
        /// Data, min/max and raw reads are not guarded, so they keep returning real values while
        /// SimulateNoConnection is true.
        /// </summary>
        public double[] GetData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength) =>
            _connector.GetData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength);

        /// <summary>
        /// While simulating, builds a DeviceInfo from an empty property dictionary and an empty
        /// board list, so code that walks the boards sees none.
        /// </summary>
        public DeviceInfo GetDeviceInfo(int deviceIx)
        {
            if (SimulateNoConnection)
                return new DeviceInfo(new Dictionary<string, object>(), new List<BoardInfo>());
            return _connector.GetDeviceInfo(deviceIx);
        }

        public DeviceEntry[] GetDeviceList(int systemId) => _connector.GetDeviceList(systemId);

        /// <summary>
        /// The real status is fetched on every call; only its DeviceError is overwritten when
        /// simulating, so every other field in the returned status still comes from the wrapped
        /// connector.
        /// </summary>
        public RawDeviceStatus GetDeviceStatus(int deviceIx)
        {
            RawDeviceStatus r = _connector.GetDeviceStatus(deviceIx);
            if (SimulateNoConnection)
                r.DeviceError = ErrorCode.ComHardwareError;
            return r;

        }

        public ulong GetFreeDiskSpace(int deviceIndex) => _connector.GetFreeDiskSpace(deviceIndex);

        public VhmLockInfo GetLockInfo() => _connector.GetLockInfo();
        public AssociatedChannel[] GetMetaDataAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, int measurementNumber) =>
            _connector.GetMetaDataAssociatedChannels(deviceIx, boardAddress, inputNumber, measurementNumber);

        public string GetMetaDataAttribute(int deviceIx, int boardAddress, int inputNumber, string key, int measurementNumber) =>
            _connector.GetMetaDataAttribute(deviceIx, boardAddress, inputNumber, key, measurementNumber);

        public double GetMetaDataParameter(int deviceIx, int boardAddress, int inputNumber, int measurementNumber, Parameter parameter) =>
            _connector.GetMetaDataParameter(deviceIx, boardAddress, inputNumber, measurementNumber, parameter);

        public double[] GetMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength) =>
            _connector.GetMinMaxData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength, resultLength);

        public int[] GetMinMaxRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength) =>
            _connector.GetMinMaxRawData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength, resultLength);

        public double GetParameter(int deviceIx, int boardAddress, int inputNumber, Parameter parameter) =>
            _connector.GetParameter(deviceIx, boardAddress, inputNumber, parameter);

        public int[] GetRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength) =>
            _connector.GetRawData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength);

        public TMetaData GetTMetaData(int deviceIx, int boardAddress, int blockNumber, int measurementNumber) => _connector.GetTMetaData(deviceIx, boardAddress, blockNumber, measurementNumber);

        public TMetaData[] GetTMetaData(int deviceIx, int boardAddress, int firstBlockNumber, int lastBlockNumber, int measurementNumber) => _connector.GetTMetaData(deviceIx, boardAddress, firstBlockNumber, lastBlockNumber, measurementNumber);

        /// <summary>
        /// Reports zero bytes while simulating, whereas GetFreeDiskSpace has no check and still
        /// forwards.
        /// </summary>
        public ulong GetTotalDiskSpace(int deviceIndex)
        {
            if (SimulateNoConnection)
                return 0;
            return _connector.GetTotalDiskSpace(deviceIndex);
        }

        /// <summary>
        /// All seven trigger settings come back through out parameters straight from the wrapped
        /// connector, and the simulation flag has no effect on them.
        /// </summary>
        public void GetTrigger(int deviceIx, int boardAddress, int inputNumber, out TPC_EasyTriggerMode mode, out TPC_EasyTriggerComperatorMode compMode, out TPC_EasyTriggerFlags flags, out double level, out double hysteresis, out int time, out int time2) =>
            _connector.GetTrigger(deviceIx, boardAddress, inputNumber, out mode, out compMode, out flags, out level, out hysteresis, out time, out time2);

        /// <summary>
        /// Unlike GetAttribute, the real metadata request runs before the flag is checked, so the
        /// wrapped connector is still called, any exception it throws still propagates, and only
        /// the result is discarded.
        /// </summary>
        public YMetaData GetYMetaData(int deviceIx, int boardAddress, int inputNumber, int measurementNumber)
        {
            YMetaData r = _connector.GetYMetaData(deviceIx, boardAddress, inputNumber, measurementNumber);
            if (SimulateNoConnection)
                return null;
            return r;

        }

        public void InitializeConnector() => _connector.InitializeConnector();

        public string LoadAutosequence(int deviceIdx, string text) => _connector.LoadAutosequence(deviceIdx, text);

        public void Lock() => _connector.Lock();

        public int NewSystem() => _connector.NewSystem();

        /// <summary>
        /// The requests are handed to the wrapped connector first; when simulating,
        /// SetError(ComHardwareError) is then called on each one. Because requests is enumerated
        /// twice, it should be a materialized collection, so that the error lands on the same
        /// objects the connector processed.
        /// </summary>
        public void ProcessDataRequests(int systemId, IEnumerable<AbstractDataRequest> requests, int measurementNumber)
        {
            _connector.ProcessDataRequests(systemId, requests, measurementNumber);
            if (SimulateNoConnection)
                foreach (var request in requests)
                    request.SetError(ErrorCode.ComHardwareError);
        }

        /// <summary>
        /// The caller owns the buffer behind data; the pointer and count are passed through
        /// untouched, with no simulation check.
        /// </summary>
        public void ReadDevice(int deviceIx, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2) =>
            _connector.ReadDevice(deviceIx, boardAddress, type, count, data, aux1, aux2);

        /// <summary>
        /// data is passed by ref, so the wrapped connector writes into the caller's variable
        /// directly.
        /// </summary>
        public void ReadDevice<T>(int deviceIx, int boardAddress, int type, ref T data, uint aux1, uint aux2) => _connector.ReadDevice<T>(deviceIx, boardAddress, type, ref data, aux1, aux2);

        public void ReadWriteTwi(int deviceIx, int boardAddress, int amplifier, byte[] data) => _connector.ReadWriteTwi(deviceIx, boardAddress, amplifier, data);

        public void RemoveDevice(int systemId, string url) => _connector.RemoveDevice(systemId, url);

        public void ResetConfiguration(int systemId) => _connector.ResetConfiguration(systemId);

        public void SetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, IEnumerable<AssociatedChannel> associations) =>
            _connector.SetAssociatedChannels(deviceIx, boardAddress, inputNumber, associations);

        public void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value) => _connector.SetAttribute(deviceIx, boardAddress, inputNumber, key, value);

        public void SetAttributes(int deviceIx, List<AttributeEntry> attributes) => _connector.SetAttributes(deviceIx, attributes);

        /// <summary>
        /// Forwards the cluster numbers as given, with no simulation check and no validation of the
        /// array.
        /// </summary>
        public void SetClusterNumbers(int deviceIx, int[] clusterNumbers)
        {
            _connector.SetClusterNumbers(deviceIx, clusterNumbers);
        }

        public void SetParameter(int deviceIx, int boardAddress, int inputNumber, Parameter parameter, double value) =>
            _connector.SetParameter(deviceIx, boardAddress, inputNumber, parameter, value);

        public void SetParameter(int deviceIx, int boardAddress, int inputNumber, string parameter, string value)
        {
        }
        
        public void SetParameters(List<ParameterEntry> parameters) => _connector.SetParameters(parameters);

        public string GetParameter(int deviceIx, int boardAddress, int inputNumber, string parameter)
        {
            return null;
        }
        
        public void SetPassword(string password) => _connector.SetPassword(password);
        public void SetStatusCallback(TransPCSystem system) => _connector.SetStatusCallback(system);

        public void SetTrigger(int deviceIx, int boardAddress, int inputNumber, TPC_EasyTriggerMode mode, TPC_EasyTriggerComperatorMode comp, TPC_EasyTriggerFlags flags, double level, double hysteresis, int time, int time2) =>
            _connector.SetTrigger(deviceIx, boardAddress, inputNumber, mode, comp, flags, level, hysteresis, time, time2);

        public void StartAutosequence(int deviceIdx) => _connector.StartAutosequence(deviceIdx);

        public void StartCalibration(int deviceIx) => _connector.StartCalibration(deviceIx);

        public void StopAutosequence(int deviceIdx) => _connector.StopAutosequence(deviceIdx);

        public void Unlock() => _connector.Unlock();

        public void WriteDevice(int deviceIx, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2) => _connector.WriteDevice(deviceIx, boardAddress, type, count, data, aux1, aux2);

        /// <summary>
        /// Unlike ReadDevice&lt;T&gt;, data is passed by value here because it only flows toward
        /// the device.
        /// </summary>
        public void WriteDevice<T>(int deviceIx, int boardAddress, int type, T data, uint aux1, uint aux2) =>
            _connector.WriteDevice<T>(deviceIx, boardAddress, type, data, aux1, aux2);
        

        /// <summary>
        /// Has no simulation check, so layout text still comes from the wrapped connector while
        /// SimulateNoConnection is set.
        /// </summary>
        public string GetLayout(int deviceIdx, string language)
        {
            return _connector.GetLayout(deviceIdx, language);
        }

        public List<ParameterInfo> GetParameterInfo(int deviceIx)
        {
            return new List<ParameterInfo>();
        }
    }
}
