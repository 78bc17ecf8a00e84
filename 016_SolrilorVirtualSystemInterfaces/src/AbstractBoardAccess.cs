/*
 * Defines an abstract base that subclasses complete to reach boards: it keeps a hardware
 * description and a demo flag fixed at construction, and exposes four settable collaborator
 * properties. Nearly every operation (link matching, configuration, parameters, attributes,
 * metadata, data reads, deferred reads, triggering, disk space, clusters) is abstract, so its
 * behaviour lives entirely in the subclass. The base itself supplies only the two fixed values, a
 * default empty BoardConfigurationInfo and a no-op Dispose. BoardConfigurationInfo carries
 * description strings plus option lists that start out empty rather than null.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace Solrilor.VirtualSystem.Interfaces
{
    /// <summary>
    /// Implements IBoardAccess and IDisposable, but leaves nearly all members abstract, so a
    /// concrete subclass must supply every operation listed below.
    /// </summary>
    public abstract class AbstractBoardAccess : IBoardAccess, IDisposable
    {
        /// <summary>
        /// Assigned only in the constructor and exposed through getter-only properties, so both
        /// values stay fixed for the object's lifetime.
        /// </summary>
        private string _hardwareDescription;
        private bool _isDemo;

        /// <summary>
        /// Although public, this constructor can only run through a subclass constructor because
        /// the class is abstract.
        /// </summary>
        public AbstractBoardAccess(string hardwareDescription, bool isDemo)
        {
            _hardwareDescription = hardwareDescription;
            _isDemo = isDemo;
        }

        public string HardwareDescription { get { return _hardwareDescription; } }
        public bool IsDemo { get { return _isDemo; } }

        /// <summary>
        /// None of these four properties is set by the constructor, so each stays null until
        /// something assigns it after construction.
        /// </summary>
        public IVirtualHardwareManager VirtualManager { get; set; }
        public IBoardSelector BoardSelector { get; set; }
        public IIdManager IdManager { get; set; }
        public ISystemStatusChanged SystemStatus { get; set; }

        // Handling access

        public abstract bool IsBoardLinkTheSame(BoardLink link1, BoardLink link2);
        /// <summary>
        /// Together with IsBoardLinkTheSame, this is how the subclass decides which BoardLink
        /// values refer to the same board.
        /// </summary>
        public abstract string GetBoardLinkIdentifier(BoardLink link);
        public abstract object ResolveBoard(IVirtualBoard board, BoardLink link);
        public abstract bool DisconnectBoard(BoardLink link);


        // meta information

        public virtual BoardConfigurationInfo BoardConfigurationInfo { get { return new BoardConfigurationInfo(); } }

        // Board configuration
        public abstract Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmBoardInfo GetBoardInfo(Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmDeviceInfo deviceInfo, int deviceIx, int boardAddr);
        /// <summary>
        /// Most board-level calls address a board by a device index plus a board address, while
        /// others such as EnumerateAllParameters take a BoardLink instead.
        /// </summary>
        public abstract Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmBoardStatus GetBoardStatus(int deviceIdx, int boardAddr);
        public abstract void ResetConfiguration();
        /// <summary>
        /// Parameters are numeric values keyed by an int parameter number under device, board and
        /// input; SetAttribute and GetAttribute below use string keys and values for the same
        /// address.
        /// </summary>
        public abstract void SetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter, double value);
        public abstract double GetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter);

        public abstract List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmParameter> EnumerateAllParameters(int deviceIx, BoardLink link);
        /// <summary>
        /// The metadata enumerations add a measurement number to the device index and link that the
        /// plain enumerations use.
        /// </summary>
        public abstract List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmParameter> EnumerateAllMetaDataParameters(int deviceIx, int measurementNr, BoardLink link);
        public abstract void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value);
        public abstract string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key);
        public abstract List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute> GetAttributes(int deviceIx, BoardLink link);
        public abstract List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAttribute> EnumerateAllMetaDataAttributes(int deviceIx, int measurementNr, BoardLink link);
        public abstract List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel> GetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber);
        public abstract void SetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel> associations);

        // general parameterization
        public abstract Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmYMetaData GetYMetaData(int deviceIx, int boardAddress, int inputNumber, int measurementNumber);
        /// <summary>
        /// Each metadata getter extends the usual device, board and input address with a
        /// measurement number, and GetTMetaData uses a block number in place of the input number.
        /// </summary>
        public abstract double GetMetaDataParameter(int deviceIx, int boardAddress, int inputNumber, int measurementNumber, int parameter);
        public abstract string GetMetaDataAttribute(int deviceIx, int boardAddress, int inputNumber, string key, int measurementNumber);
        public abstract List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmAssociatedChannel> GetMetaDataAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, int measurementNumber);
        public abstract Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmTMetaData GetTMetaData(int deviceIx, int boardAddress, int blockNumber, int measurementNumber);
        public abstract List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmTMetaData> GetTMetaDataList(int deviceIx, int boardAddress, int firstBlockNumber, int lastBlockNumber, int measurementNumber);

        // data acquisition
        public abstract double[] GetData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength);
        /// <summary>
        /// The min/max reads take dataLength as long and add a resultLength parameter, whereas the
        /// plain reads use an int dataLength and have no resultLength.
        /// </summary>
        public abstract double[] GetMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength);
        public abstract int[] GetRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength);
        public abstract int[] GetMinMaxRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, long dataStart, long dataLength, int resultLength);

        // data acquisition with deferred execution
        public abstract int DeferredGetData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, int dataLength, DataSession dataSession);
        /// <summary>
        /// Deferred requests return an int instead of data, use unsigned start and length values,
        /// and carry a DataSession that is also passed to ProcessDeferredDataRequestsSystem and
        /// CancelDeferredDataRequestsSystem.
        /// </summary>
        public abstract int DeferredGetMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, ulong dataLength, int resultLength, DataSession dataSession);
        public abstract int DeferredGetRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, int dataLength, DataSession dataSession);
        public abstract int DeferredGetRawMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, ulong dataLength, int resultLength, DataSession dataSession);
        /// <summary>
        /// Unlike the per-input deferred requests, processing and cancelling are addressed only by
        /// session (plus a measurement number when processing), not by device or board.
        /// </summary>
        public abstract int ProcessDeferredDataRequestsSystem(int measurementNumber, DataSession dataSession);
        public abstract int CancelDeferredDataRequestsSystem(DataSession dataSession);

        // triggering
        public abstract void SetTrigger(int deviceIx, int boardAddress, int inputNumber, Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerMode mode, Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerComperatorMode comp, Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerFlags flags, double level, double hysteresis, int time, int time2);
        public abstract Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmEasyTriggerSettings GetTrigger(int deviceIx, int boardAddress, int inputNumber);

        // status and control

        public abstract void ExecuteSystemCommand(int command);

        // hard disk recording

        public abstract ulong GetFreeDiskSpace(BoardLink link);
        /// <summary>
        /// Disk space is reported per BoardLink as an unsigned 64-bit count.
        /// </summary>
        public abstract ulong GetTotalDiskSpace(BoardLink link);

        // cluster
        public abstract int GetClusterNr(int deviceIx, int boardAddress);
        /// <summary>
        /// The cluster number is looked up by device index and board address, but the device id is
        /// looked up by BoardLink.
        /// </summary>
        public abstract string GetDeviceId(BoardLink link);

        /// <summary>
        /// The base holds nothing that needs releasing, so this is empty; subclasses that own
        /// resources must override it.
        /// </summary>
        public virtual void Dispose()
        {
        }

    }

    public class BoardConfigurationInfo
    {
        public string HardwareDescription { get; set; }
        public string BoardDescription { get; set; }
        public List<double> SampleRates { get; set; }
        public List<int> MemorySizes { get; set; }
        public List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmTriggerExtensionOptions> TriggerOptions { get; set; }
        public List<Solrilor.VirtualSystem.Interfaces.VhmDataContracts.VhmOperationModeOptions> OperationModes { get; set; }

        /// <summary>
        /// The four lists are created here so callers can add to them without null checks, while
        /// the two description strings remain null unless assigned; the public setters still allow
        /// any list to be replaced with null.
        /// </summary>
        public BoardConfigurationInfo()
        {
            SampleRates = new List<double>();
            MemorySizes = new List<int>();
            TriggerOptions = new List<VhmDataContracts.VhmTriggerExtensionOptions>();
            OperationModes = new List<VhmDataContracts.VhmOperationModeOptions>();
        }
    }
}
