/*
 * Service contract for remote access to measurement hardware, exposed through WCF with
 * ISystemStatusChanged as its callback contract, so a client needs a duplex channel and an object
 * implementing that interface to receive callbacks. Operations address hardware by system id,
 * device index, board address, input number, block number and measurement number. They return
 * configuration, parameters, attributes, metadata, sample data and autosequence text.
 * UpdateAllDeviceStatus and LockChanged carry no OperationContract, so the service does not expose
 * them and they can be called only on an in-process implementation.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;

namespace Solrilor.VirtualSystem.Interfaces
{
    [ServiceContract(CallbackContract = typeof(ISystemStatusChanged))]
    public interface ITpcAccess : ILockManager
    {
        [OperationContract]
        void SubscribeToEvents();

        [OperationContract]
        void UnsubscribeToEvents();

        /// <summary>
        /// Returned as UInt64 so a large size is not cut off at the UInt32 limit; the unit is
        /// decided by the implementation.
        /// </summary>
        [OperationContract]
        UInt64 GetFreeDiskSpace(int deviceIndex);

        [OperationContract]
        UInt64 GetTotalDiskSpace(int deviceIndex);

        [OperationContract]
        int NewSystem();

        [OperationContract]
        void DeleteSystem(int id);

        [OperationContract]
        string GetDeviceUrl(int systemId, int deviceIdx);

        [OperationContract]
        void BeginSystemDefinition(int systemId);

        [OperationContract]
        int AddDevice(int systemId, string url, int recieveTimeOut, int sendTimeOut);

        [OperationContract]
        void RemoveDevice(int systemId, string url);

        /// <summary>
        /// The timeout is given in milliseconds, unlike the timeouts of AddDevice, whose unit the
        /// signature leaves open.
        /// </summary>
        [OperationContract]
        int EndSystemDefinition(int systemId, int connectionTimeoutMilliseconds);

        [OperationContract]
        int GetNrOfDevices(int systemId);

        [OperationContract]
        VhmDeviceInfo GetDeviceInfo(int deviceIx);

        [OperationContract]
        void ResetConfiguration(int systemId);

        [OperationContract]
        int[] GetClusterNumbers(int deviceIx);

        [OperationContract]
        void SetClusterNumbers(int deviceIx, int[] clusterNumbers);

        [OperationContract]
        void SetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter, double value);

        /// <summary>
        /// Each VhmParameter travels in one list, so many values cost one service round trip
        /// instead of one SetParameter call each.
        /// </summary>
        [OperationContract]
        void SetParameters(List<VhmParameter> parameters);

        [OperationContract]
        double GetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter);

        [OperationContract]
        List<VhmParameter> EnumerateAllParameters(int deviceIx);

        [OperationContract]
        List<VhmParameter> EnumerateAllMetaDataParameters(int deviceIx, int measurementNumber);

        [OperationContract]
        void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value);

        [OperationContract]
        void SetAttributes(int deviceIx, List<VhmAttribute> list);

        [OperationContract]
        string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key);

        [OperationContract]
        List<VhmAttribute> GetAttributes(int deviceIx);

        [OperationContract]
        List<VhmAssociatedChannel> GetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber);

        [OperationContract]
        void SetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, List<VhmAssociatedChannel> associations);

        [OperationContract]
        void BeginSet(int systemId);

        [OperationContract]
        void EndSet(int systemId);

        [OperationContract]
        void CancelSet(int systemId);

        [OperationContract]
        bool ExecuteSystemCommand(int systemId, int command);

        [OperationContract]
        void StartCalibration(int deviceIx);

        [OperationContract]
        void SolrilorStartCalibration(int deviceIx, int command);

        [OperationContract]
        VhmDeviceStatus GetDeviceStatus(int deviceIx);

        [OperationContract]
        VhmYMetaData GetYMetaData(int deviceIx, int boardAddress, int inputNumber, int measurementNumber);

        [OperationContract]
        double GetMetaDataParameter(int deviceIx, int boardAddress, int inputNumber, int measurementNumber, int parameter);

        [OperationContract]
        string GetMetaDataAttribute(int deviceIx, int boardAddress, int inputNumber, string key, int measurementNumber);

        [OperationContract]
        List<VhmAttribute> EnumerateAllMetaDataAttributes(int deviceIx, int measurementNumber);

        [OperationContract]
        List<VhmAssociatedChannel> GetMetaDataAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, int measurementNumber);

        [OperationContract]
        VhmTMetaData GetTMetaData(int deviceIx, int boardAddress, int blockNumber, int measurementNumber);

        [OperationContract]
        List<VhmTMetaData> GetTMetaDataList(int deviceIx, int boardAddress, int firstBlockNumber, int lastBlockNumber, int measurementNumber);

        /// <summary>
        /// dataStart is Int64 so a read can begin past the 2^31 mark within a block. dataLength is
        /// Int32 because the result is a .NET array, whose length is an int.
        /// </summary>
        [OperationContract]
        double[] GetData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, Int64 dataStart, Int32 dataLength);

        /// <summary>
        /// Unlike GetData, dataLength is Int64 here, so the requested span can be longer than any
        /// single array. The returned array's size is bounded separately by the Int32 resultLength.
        /// </summary>
        [OperationContract]
        double[] GetMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, Int64 dataStart, Int64 dataLength, Int32 resultLength);

        /// <summary>
        /// Same addressing as GetData, but the values come back as int[] rather than double[].
        /// </summary>
        [OperationContract]
        int[] GetRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, Int64 dataStart, Int32 dataLength);

        [OperationContract]
        int[] GetMinMaxRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, Int64 dataStart, Int64 dataLength, Int32 resultLength);

        /// <summary>
        /// The requests are scoped by system id rather than by device index, and the whole batch
        /// goes in one call with one list of packets returned.
        /// </summary>
        [OperationContract]
        List<VhmDeferredDataPacket> ProcessDeferredDataRequestsSystem(int systemId, int measurementNumber, List<VhmDeferredRequest> requests);

        [OperationContract]
        string LoadAutosequence(int deviceIdx, string text);

        [OperationContract]
        string GetAutosequence(int deviceIdx);

        [OperationContract]
        void StartAutosequence(int deviceIdx);

        [OperationContract]
        void StopAutosequence(int deviceIdx);

        /// <summary>
        /// All trigger settings for one input are sent in a single call. GetTrigger returns them
        /// bundled as one VhmEasyTriggerSettings.
        /// </summary>
        [OperationContract]
        void SetTrigger(int deviceIx, int boardAddress, int inputNumber, VhmEasyTriggerMode mode, VhmEasyTriggerComperatorMode comp, VhmEasyTriggerFlags flags, double level, double hysteresis, int time, int time2);

        [OperationContract]
        VhmEasyTriggerSettings GetTrigger(int deviceIx, int boardAddress, int inputNumber);

        [OperationContract]
        void SetStatusCallback();

        [OperationContract]
        void ClearStatusCallback(int SystemId);

        void UpdateAllDeviceStatus(bool rebuildDevices);
        void LockChanged();

        /// <summary>
        /// This is a two-way operation with no data, so a return without exception shows that the
        /// request reached the service and its reply came back.
        /// </summary>
        [OperationContract]
        void Ping();

    }
}
