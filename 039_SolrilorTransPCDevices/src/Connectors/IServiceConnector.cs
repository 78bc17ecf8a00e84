/*
 * Declares the contract that a connector implements to reach TransPC devices. It covers defining
 * systems, getting and setting parameters, attributes and channel associations, reading
 * measurement data and metadata, autosequences, triggers, status callbacks and locking. Systems
 * are addressed by the id that NewSystem returns, devices by an index, and single channels by
 * board address plus input number. Begin and end pairs bracket system definition and settings
 * changes.
 */
using System;
using System.Collections.Generic;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.Api2.Internal;
using Solrilor.TpcAccess;
using Solrilor.TpcAccess.Enumerations;
using ErrorCode = Solrilor.TpcAccess.Enumerations.ErrorCode;

namespace Solrilor.TransPC.Devices.Connectors
{
    /// <summary>
    /// Invoked with one key and value per call, tagged with the board address and input number they
    /// belong to; EnumerateAllAttributes and EnumerateAllMetaDataAttributes take it to hand
    /// attributes back.
    /// </summary>
    public delegate void AttributeEnumerationCallback(int boardAddr, int inputNumber, string key, string value);

    public interface IServiceConnector
    {
        ulong GetFreeDiskSpace(int deviceIndex);
        ulong GetTotalDiskSpace(int deviceIndex);
        int NewSystem();
        void DeleteSystem(int id);
        void BeginSystemDefinition(int systemId);
        int AddDevice(int systemId, string url, int recieveTimeOut, int sendTimeOut);
        void RemoveDevice(int systemId, string url);
        /// <summary>
        /// Closes a definition started by BeginSystemDefinition, takes its connection timeout in
        /// milliseconds and reports the outcome as an ErrorCode.
        /// </summary>
        ErrorCode EndSystemDefinition(int systemId, int connectionTimeoutMilliseconds);
        DeviceEntry[] GetDeviceList(int systemId);
        DeviceHardwareDescription GetDeviceInfo(int deviceIx);
        void ResetConfiguration(int systemId);
        int[] GetClusterNumbers(int deviceIx);
        void SetClusterNumbers(int deviceIx, int[] clusterNumbers);
        void SetParameter(int deviceIx, int boardAddress, int inputNumber, Parameter parameter, double value);
        void SetParameters(List<ParameterEntry> parameters);
        double GetParameter(int deviceIx, int boardAddress, int inputNumber, Parameter parameter);
        List<ParameterEntry> EnumerateAllParameters(Device device);
        List<ParameterEntry> EnumerateAllMetaDataParameters(Device device, int measurementNr);
        void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value);
        void SetAttributes(int deviceIx, List<AttributeEntry> attributes);
        string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key);
        void EnumerateAllAttributes(int deviceIx, AttributeEnumerationCallback callback);
        AssociatedChannel[] GetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber);
        void SetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, IEnumerable<AssociatedChannel> associations);
        /// <summary>
        /// BeginSet is paired with either EndSet or CancelSet for the same system id.
        /// </summary>
        void BeginSet(int systemId);
        void EndSet(int systemId);
        void CancelSet(int systemId);
        /// <summary>
        /// Returns a success flag and also hands back the ErrorCode through the out parameter.
        /// </summary>
        bool ExecuteSystemCommand(int systemId, TPC_SystemCommand command, out ErrorCode error);
        void StartCalibration(int deviceIx);
        void SolrilorStartCalibration(int deviceIx, int command);
        /// <summary>
        /// The untyped form passes a count and an unmanaged pointer, so the caller owns the buffer
        /// at data; the generic form passes a value of type T instead.
        /// </summary>
        void WriteDevice(int deviceIx, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2);
        void WriteDevice <T>(int deviceIx, int boardAddress, int type, T data, uint aux1, uint aux2);
        void ReadDevice(int deviceIx, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2);


        /// <summary>
        /// The value is passed by ref, so the read result lands in the caller's variable.
        /// </summary>
        void ReadDevice<T>(int deviceIx, int boardAddress, int type, ref T data, uint aux1, uint aux2
            );
        void ReadWriteTwi(int deviceIx, int boardAddress, int amplifier, byte[] data);

        RawDeviceStatus GetDeviceStatus(int deviceIx);
        YMetaData GetYMetaData(int deviceIx, int boardAddress, int inputNumber, int measurementNumber);
        double GetMetaDataParameter(int deviceIx, int boardAddress, int inputNumber, int measurementNumber, Parameter parameter);
        string GetMetaDataAttribute(int deviceIx, int boardAddress, int inputNumber, string key, int measurementNumber);
        void EnumerateAllMetaDataAttributes(int deviceIx, int measurementNumber, AttributeEnumerationCallback callback);
        AssociatedChannel[] GetMetaDataAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, int measurementNumber);
        /// <summary>
        /// Returns metadata for one block; the overload below returns an array covering
        /// firstBlockNumber through lastBlockNumber.
        /// </summary>
        TMetaData GetTMetaData(int deviceIx, int boardAddress, int blockNumber, int measurementNumber);
        TMetaData[] GetTMetaData(int deviceIx, int boardAddress, int firstBlockNumber, int lastBlockNumber, int measurementNumber);
        /// <summary>
        /// GetData returns doubles and GetRawData returns ints for the same channel, block and
        /// measurement addressing; dataStart is a long in both, but dataLength is an int.
        /// </summary>
        double[] GetData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength);
        /// <summary>
        /// Unlike GetData, dataLength here is a long and resultLength is passed separately from it.
        /// </summary>
        double[] GetMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength);
        int[] GetRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength);
        int[] GetMinMaxRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength);
        /// <summary>
        /// Takes a whole collection of requests for one system and one measurement number in a
        /// single call.
        /// </summary>
        void ProcessDataRequests(int systemId, IEnumerable<AbstractDataRequest> requests, int measurementNumber);


        string LoadAutosequence(int deviceIdx, string text);
        string GetAutosequence(int deviceIdx);
        void StartAutosequence(int deviceIdx);
        void StopAutosequence(int deviceIdx);

        void SetTrigger(int deviceIx, int boardAddress, int inputNumber, TPC_EasyTriggerMode mode, TPC_EasyTriggerComperatorMode comp, TPC_EasyTriggerFlags flags, double level, double hysteresis, int time, int time2);
        /// <summary>
        /// Hands back through out parameters the same mode, comparator, flags, level, hysteresis
        /// and two time values that SetTrigger takes.
        /// </summary>
        void GetTrigger(int deviceIx, int boardAddress, int inputNumber, out TPC_EasyTriggerMode mode, out TPC_EasyTriggerComperatorMode compMode, out TPC_EasyTriggerFlags flags, out double level, out double hysteresis, out int time, out int time2);

        /// <summary>
        /// Registration takes the whole TransPCSystem, while clearing needs only its id.
        /// </summary>
        void SetStatusCallback(TransPCSystem system);
        void ClearStatusCallback(int SystemId);

        string ErrorToString(ErrorCode error);

        int GetApiVersion();

        void ConnectorChanging();
        void InitializeConnector();
        /// <summary>
        /// Lock and Unlock form a pair; GetLockInfo returns the current lock state as a
        /// VhmLockInfo.
        /// </summary>
        void Lock();
        void Unlock();
        Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmLockInfo GetLockInfo();
        void SetPassword(string password);
    }
}
