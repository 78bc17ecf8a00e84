/*
 * Defines access to a set of boards: board info and status, per-input parameters and attributes,
 * channel associations, measurement metadata, sample data, triggers, system commands and disk
 * space. Most calls address an input by device index, board address and input number, while
 * whole-board calls take a BoardLink from IBoardSelector. Metadata and data reads add a
 * measurement number, and sample reads also add a block number. Implementations are disposable.
 */
using System;
using System.Collections.Generic;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;

namespace Solrilor.VirtualSystem.Interfaces
{
    public interface IBoardAccess : IDisposable
    {
        string HardwareDescription { get; }
        bool IsDemo { get; }
        /// <summary>
        /// These four collaborators have setters, so an implementation can be given them after it
        /// is constructed.
        /// </summary>
        IVirtualHardwareManager VirtualManager { get; set; }
        IBoardSelector BoardSelector { get; set; }
        IIdManager IdManager { get; set; }
        ISystemStatusChanged SystemStatus { get; set; }
        BoardConfigurationInfo BoardConfigurationInfo { get; }

        bool IsBoardLinkTheSame(BoardLink link1, BoardLink link2);
        string GetBoardLinkIdentifier(BoardLink link);
        /// <summary>
        /// ResolveBoard returns object, so callers must cast the result to the type the
        /// implementation produces.
        /// </summary>
        object ResolveBoard(IVirtualBoard board, BoardLink link);
        bool DisconnectBoard(BoardLink link);

        VhmBoardInfo GetBoardInfo(VhmDeviceInfo deviceInfo, int deviceIx, int boardAddr);
        VhmBoardStatus GetBoardStatus(int deviceIdx, int boardAddr);
        void ResetConfiguration();

        /// <summary>
        /// A parameter is identified by an int and holds a double, while attributes use string keys
        /// and string values.
        /// </summary>
        void SetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter, double value);

        double GetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter);

        List<VhmParameter> EnumerateAllParameters(int deviceIx, BoardLink link);

        List<VhmParameter> EnumerateAllMetaDataParameters(int deviceIx, int measurementNr, BoardLink link);

        void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value);

        string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key); 

        List<VhmAttribute> GetAttributes(int deviceIx, BoardLink link);

        List<VhmAttribute> EnumerateAllMetaDataAttributes(int deviceIx, int measurementNr, BoardLink link);

        List<VhmAssociatedChannel> GetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber);

        void SetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, List<VhmAssociatedChannel> associations);

        VhmYMetaData GetYMetaData(int deviceIx, int boardAddress, int inputNumber, int measurementNumber);

        double GetMetaDataParameter(int deviceIx, int boardAddress, int inputNumber, int measurementNumber, int parameter);

        /// <summary>
        /// Here the key comes before the measurement number, the reverse of GetMetaDataParameter,
        /// where the parameter id comes last.
        /// </summary>
        string GetMetaDataAttribute(int deviceIx, int boardAddress, int inputNumber, string key, int measurementNumber);

        List<VhmAssociatedChannel> GetMetaDataAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, int measurementNumber);

        VhmTMetaData GetTMetaData(int deviceIx, int boardAddress, int blockNumber, int measurementNumber);

        List<VhmTMetaData> GetTMetaDataList(int deviceIx, int boardAddress, int firstBlockNumber, int lastBlockNumber, int measurementNumber);

        double[] GetData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength);

        /// <summary>
        /// MinMax reads take the span length as a long plus a separate int resultLength, so the
        /// span can exceed int range while the result size stays an int.
        /// </summary>
        double[] GetMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength);

        int[] GetRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength);

        int[] GetMinMaxRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength);

        /// <summary>
        /// Deferred reads take an unsigned start and a DataSession and return an int instead of
        /// data, with no measurement number. ProcessDeferredDataRequestsSystem takes the
        /// measurement number and the same session, and CancelDeferredDataRequestsSystem takes only
        /// the session.
        /// </summary>
        int DeferredGetData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, int dataLength, DataSession dataSession);

        int DeferredGetMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, ulong dataLength, int resultLength, DataSession dataSession);

        int DeferredGetRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, int dataLength, DataSession dataSession);

        int DeferredGetRawMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, ulong dataLength, int resultLength, DataSession dataSession);

        int ProcessDeferredDataRequestsSystem(int measurementNumber, DataSession dataSession);

        int CancelDeferredDataRequestsSystem(DataSession dataSession);

        /// <summary>
        /// The seven arguments after inputNumber match the members of the VhmEasyTriggerSettings
        /// that GetTrigger returns.
        /// </summary>
        void SetTrigger(int deviceIx, int boardAddress, int inputNumber, VhmEasyTriggerMode mode, VhmEasyTriggerComperatorMode comp, VhmEasyTriggerFlags flags, double level, double hysteresis, int time, int time2);

        VhmEasyTriggerSettings GetTrigger(int deviceIx, int boardAddress, int inputNumber);

        void ExecuteSystemCommand(int command);

        UInt64 GetFreeDiskSpace(BoardLink link);

        UInt64 GetTotalDiskSpace(BoardLink link);

        int GetClusterNr(int deviceIx, int boardAddress);

        string GetDeviceId(BoardLink link);
    }
}
