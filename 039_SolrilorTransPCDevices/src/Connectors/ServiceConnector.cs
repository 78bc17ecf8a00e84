/*
 * Forwards every device, parameter, data and lock call to one of two connectors: a TpcAccess
 * created at construction, or a VHMConnector built for the given TransPCSystem. The active
 * connector starts as TpcAccess. AddDevice switches it based on the URL scheme, and
 * ChooseConnector can switch it directly. Each switch first notifies the outgoing connector and
 * then initializes the incoming one. While the owning system is in viewer mode, calls that change
 * configuration or hardware state return early, and reads pass straight through. Only the VHM
 * connector's DevicesChanged event is subscribed here, and it is re-raised with this object as
 * sender.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.Api2.Internal;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;

namespace Solrilor.TransPC.Devices.Connectors
{
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1633")]
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1649")]
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310")]
    public class ServiceConnector
    {
        #region Fields

        public const Int32 MaxBoards = 16;

        public const Int32 MaxInputs = 32;

        public const Int32 TpcSystemMultiplier = 4096;

        /// <summary>
        /// Owning system; it is read only for its ViewerMode flag, which gates the
        /// configuration-changing calls below.
        /// </summary>
        private TransPCSystem _system;

        /// <summary>
        /// Connector that every forwarded call goes to; it always refers to one of the two
        /// instances below, so switching back reuses the same object and its state.
        /// </summary>
        private IServiceConnector _access;

        private TpcAccess _tpcAccessConnector;

        /// <summary>
        /// Created and subscribed once in the constructor, so its DevicesChanged is relayed even
        /// while the TpcAccess connector is active.
        /// </summary>
        private VHMConnector _vhmConnector;
        #endregion
        #region Constructor
        public ServiceConnector(TransPCSystem system)
        {
            _system = system;
            _tpcAccessConnector = new TpcAccess();
            _access = _tpcAccessConnector;
            _vhmConnector = new VHMConnector(system);
            _vhmConnector.DevicesChanged += _vhmConnector_DevicesChanged;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Reports which connector is active now, not which devices are configured.
        /// </summary>
        public bool IsVHM => _access is VHMConnector;

        /// <summary>
        /// Raised only when the VHM connector reports a device change; no event from TpcAccess is
        /// wired to it in this class.
        /// </summary>
        public event EventHandler DevicesChanged;
        protected void RaiseDevicesChangedEvent()
        {
            DevicesChanged?.Invoke(this, EventArgs.Empty);
        }

        private void _vhmConnector_DevicesChanged(object sender, EventArgs e)
        {
            RaiseDevicesChangedEvent();
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns without any calls when the requested connector is already active, so repeated
        /// calls do not re-initialize. Otherwise the old connector gets ConnectorChanging before
        /// the swap and the new one gets InitializeConnector after it, so each sees the switch from
        /// its own side.
        /// </summary>
        public void ChooseConnector(bool useVhmConnector)
        {
            if (useVhmConnector && _access is VHMConnector)
                return;
            if (!useVhmConnector && _access is TpcAccess)
                return;

            _access.ConnectorChanging();

            if (useVhmConnector)
                _access = _vhmConnector;
            else
                _access = _tpcAccessConnector;

            _access.InitializeConnector();

        }

        public ulong GetFreeDiskSpace(int deviceIndex)
        {
            return _access.GetFreeDiskSpace(deviceIndex);
        }

        public ulong GetTotalDiskSpace(int deviceIndex)
        {
            return _access.GetTotalDiskSpace(deviceIndex);
        }

        public int NewSystem()
        {
            return _access.NewSystem();
        }

        public void DeleteSystem(int id)
        {
            _access.DeleteSystem(id);
        }

        public void BeginSystemDefinition(int systemId)
        {
            _access.BeginSystemDefinition(systemId);
        }

        public int AddDevice(int systemId, string url, int recieveTimeOut, int sendTimeOut)
        {
            if (url.StartsWith("net.tcp://", StringComparison.OrdinalIgnoreCase))
            {
                ChooseConnector(true);
            }
            else
            {
                ChooseConnector(false);
            }
            return _access.AddDevice(systemId, url, recieveTimeOut, sendTimeOut);
        }

        /// <summary>
        /// Does not choose a connector, so the device is removed through whatever connector is
        /// currently active.
        /// </summary>
        public void RemoveDevice(int systemId, string url)
        {
            _access.RemoveDevice(systemId, url);
        }

        public ErrorCode EndSystemDefinition(int systemId, int connectionTimeoutMilliseconds)
        {
            return _access.EndSystemDefinition(systemId, connectionTimeoutMilliseconds);
        }

        internal DeviceEntry[] GetDeviceList(int systemId)
        {
            return _access.GetDeviceList(systemId);
        }

        internal DeviceHardwareDescription GetDeviceInfo(int deviceIx)
        {
            return _access.GetDeviceInfo(deviceIx);
        }

        /// <summary>
        /// From here on, a method that starts with the ViewerMode check does nothing in viewer
        /// mode; methods without it always forward.
        /// </summary>
        public void ResetConfiguration(int systemId)
        {
            if (_system.ViewerMode)
                return;

            _access.ResetConfiguration(systemId);
        }

        public int[] GetClusterNumbers(int deviceIx)
        {
            return _access.GetClusterNumbers(deviceIx);
        }

        public void SetClusterNumbers(int deviceIx, int[] clusterNumbers)
        {
            if (_system.ViewerMode)
                return;

            _access.SetClusterNumbers(deviceIx, clusterNumbers);
        }

        public void SetParameter(int deviceIx, int boardAddress, int inputNumber, Parameter parameter, double value)
        {
            if (_system.ViewerMode)
                return;

            _access.SetParameter(deviceIx, boardAddress, inputNumber, parameter, value);
        }

        public void SetParameters(List<ParameterEntry> parameters)
        {
            if (_system.ViewerMode)
                return;

            _access.SetParameters(parameters);
        }

        /// <summary>
        /// Reads such as this one are not gated, so viewer mode can still inspect the
        /// configuration.
        /// </summary>
        public double GetParameter(int deviceIx, int boardAddress, int inputNumber, Parameter parameter)
        {
            return _access.GetParameter(deviceIx, boardAddress, inputNumber, parameter);
        }

        public List<ParameterEntry> EnumerateAllParameters(Device device)
        {
            return _access.EnumerateAllParameters(device);
        }

        public List<ParameterEntry> EnumerateAllMetaDataParameters(Device device, int measurementNr)
        {
            return _access.EnumerateAllMetaDataParameters(device, measurementNr);
        }

        public void SetAttribute(int deviceIx, int boardAddress, int inputNumber, String key, String value)
        {
            if (_system.ViewerMode)
                return;

            _access.SetAttribute(deviceIx, boardAddress, inputNumber, key, value);
        }

        public void SetAttributes(int deviceIx, List<AttributeEntry> attributes)
        {
            if (_system.ViewerMode)
                return;

            _access.SetAttributes(deviceIx, attributes);
        }

        public String GetAttribute(int deviceIx, int boardAddress, int inputNumber, String key)
        {
            return _access.GetAttribute(deviceIx, boardAddress, inputNumber, key);
        }

        internal void EnumerateAllAttributes(int deviceIx, AttributeEnumerationCallback callback)
        {
            _access.EnumerateAllAttributes(deviceIx, callback);
        }

        public AssociatedChannel[] GetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber)
        {
            return _access.GetAssociatedChannels(deviceIx, boardAddress, inputNumber);
        }

        public void SetAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, IEnumerable<AssociatedChannel> associations)
        {
            if (_system.ViewerMode)
                return;

            _access.SetAssociatedChannels(deviceIx, boardAddress, inputNumber, associations);
        }

        public void BeginSet(int systemId)
        {
            if (_system.ViewerMode)
                return;

            _access.BeginSet(systemId);
        }

        public void EndSet(int systemId)
        {
            if (_system.ViewerMode)
                return;

            _access.EndSet(systemId);
        }

        public void CancelSet(int systemId)
        {
            if (_system.ViewerMode)
                return;

            _access.CancelSet(systemId);
        }

        /// <summary>
        /// In viewer mode, reports false and sets error to default(ErrorCode) without contacting
        /// any connector, so callers cannot tell this apart from a failure by the return value
        /// alone.
        /// </summary>
        public Boolean ExecuteSystemCommand(int systemId, TPC_SystemCommand command, out ErrorCode error)
        {
            if (_system.ViewerMode)
            {
                error = default(ErrorCode);
                return false;
            }

            return _access.ExecuteSystemCommand(systemId, command, out error);
        }

        public void StartCalibration(int deviceIx)
        {
            if (_system.ViewerMode)
                return;

            _access.StartCalibration(deviceIx);
        }

        public void SolrilorStartCalibration(int deviceIx, int command)
        {
            if (_system.ViewerMode)
                return;

            _access.SolrilorStartCalibration(deviceIx, command);
        }

        /// <summary>
        /// Raw write through an unmanaged buffer; count and the aux values are passed unchanged to
        /// the active connector, which interprets them.
        /// </summary>
        public void WriteDevice(int deviceIx, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2)
        {
            if (_system.ViewerMode)
                return;

            _access.WriteDevice(deviceIx, boardAddress, type, count, data, aux1, aux2);
        }

        public void WriteDevice<T>(int deviceIx, int boardAddress, int type, T data, uint aux1, uint aux2)
        {
            if (_system.ViewerMode)
                return;

            _access.WriteDevice<T>(deviceIx, boardAddress, type, data, aux1, aux2);
        }

        /// <summary>
        /// Not gated by ViewerMode, unlike WriteDevice; the connector fills the caller's buffer.
        /// </summary>
        public void ReadDevice(int deviceIx, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2)
        {
            _access.ReadDevice(deviceIx, boardAddress, type, count, data, aux1, aux2);
        }

        public void ReadDevice<T>(int deviceIx, int boardAddress, int type, ref T data, uint aux1, uint aux2)
        {
            _access.ReadDevice<T>(deviceIx, boardAddress, type, ref data, aux1, aux2);
        }

        /// <summary>
        /// Forwarded even in viewer mode, since this method has no ViewerMode check.
        /// </summary>
        public void ReadWriteTwi(int deviceIx, int boardAddress, int amplifier, Byte[] data)
        {
            _access.ReadWriteTwi(deviceIx, boardAddress, amplifier, data);
        }

        internal RawDeviceStatus GetDeviceStatus(int deviceIx)
        {
            return _access.GetDeviceStatus(deviceIx);
        }

        public YMetaData GetYMetaData(int deviceIx, int boardAddress, int inputNumber, int measurementNumber)
        {
            return _access.GetYMetaData(deviceIx, boardAddress, inputNumber, measurementNumber);
        }

        public double GetMetaDataParameter(int deviceIx, int boardAddress, int inputNumber, int measurementNumber, Parameter parameter)
        {
            return _access.GetMetaDataParameter(deviceIx, boardAddress, inputNumber, measurementNumber, parameter);
        }

        public String GetMetaDataAttribute(int deviceIx, int boardAddress, int inputNumber, String key, int measurementNumber)
        {
            return _access.GetMetaDataAttribute(deviceIx, boardAddress, inputNumber, key, measurementNumber);
        }

        internal void EnumerateAllMetaDataAttributes(int deviceIx, int measurementNumber, AttributeEnumerationCallback callback)
        {
            _access.EnumerateAllMetaDataAttributes(deviceIx, measurementNumber, callback);
        }

        public AssociatedChannel[] GetMetaDataAssociatedChannels(int deviceIx, int boardAddress, int inputNumber, int measurementNumber)
        {
            return _access.GetMetaDataAssociatedChannels(deviceIx, boardAddress, inputNumber, measurementNumber);
        }

        public TMetaData GetTMetaData(int deviceIx, int boardAddress, int blockNumber, int measurementNumber)
        {
            return _access.GetTMetaData(deviceIx, boardAddress, blockNumber, measurementNumber);
        }

        public TMetaData[] GetTMetaData(int deviceIx, int boardAddress, int firstBlockNumber, int lastBlockNumber, int measurementNumber)
        {
            return _access.GetTMetaData(deviceIx, boardAddress, firstBlockNumber, lastBlockNumber, measurementNumber);
        }

        /// <summary>
        /// The block, measurement and range arguments are forwarded unchanged; the active connector
        /// bounds them and builds the array.
        /// </summary>
        public double[] GetData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, Int64 dataStart, int dataLength)
        {
            return _access.GetData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength);
        }

        public double[] GetMinMaxData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, Int64 dataStart, Int64 dataLength, int resultLength)
        {
            return _access.GetMinMaxData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength, resultLength);
        }

        public int[] GetRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, Int64 dataStart, int dataLength)
        {
            return _access.GetRawData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength);
        }

        public int[] GetMinMaxRawData(int deviceIx, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, Int64 dataStart, Int64 dataLength, int resultLength)
        {
            return _access.GetMinMaxRawData(deviceIx, boardAddress, inputNumber, blockNumber, measurementNumber, dataStart, dataLength, resultLength);
        }

        public void ProcessDataRequests(int systemId, IEnumerable<AbstractDataRequest> requests, int measurementNumber)
        {
            _access.ProcessDataRequests(systemId, requests, measurementNumber);
        }

        /// <summary>
        /// Returns an empty string in viewer mode instead of the connector's reply, and the text is
        /// not loaded.
        /// </summary>
        public String LoadAutosequence(int deviceIdx, String text)
        {
            if (_system.ViewerMode)
                return "";

            return _access.LoadAutosequence(deviceIdx, text);
        }

        public String GetAutosequence(int deviceIdx)
        {
            return _access.GetAutosequence(deviceIdx);
        }

        public void StartAutosequence(int deviceIdx)
        {
            if (_system.ViewerMode)
                return;

            _access.StartAutosequence(deviceIdx);
        }

        public void StopAutosequence(int deviceIdx)
        {
            if (_system.ViewerMode)
                return;

            _access.StopAutosequence(deviceIdx);
        }

        public void SetTrigger(int deviceIx, int boardAddress, int inputNumber, TPC_EasyTriggerMode mode, TPC_EasyTriggerComperatorMode comp, TPC_EasyTriggerFlags flags, double level, double hysteresis, int time, int time2)
        {
            if (_system.ViewerMode)
                return;

            _access.SetTrigger(deviceIx, boardAddress, inputNumber, mode, comp, flags, level, hysteresis, time, time2);
        }

        public void GetTrigger(int deviceIx, int boardAddress, int inputNumber, out TPC_EasyTriggerMode mode, out TPC_EasyTriggerComperatorMode compMode, out TPC_EasyTriggerFlags flags, out double level, out double hysteresis, out int time, out int time2)
        {
            _access.GetTrigger(deviceIx, boardAddress, inputNumber, out mode, out compMode, out flags, out level, out hysteresis, out time, out time2);
        }

        /// <summary>
        /// Registers the callback only on the connector active at the time; a later ChooseConnector
        /// does not move the registration.
        /// </summary>
        public void SetStatusCallback(TransPCSystem system)
        {
            _access.SetStatusCallback(system);
        }

        public void ClearStatusCallback(int SystemId)
        {
            _access.ClearStatusCallback(SystemId);
        }

        /// <summary>
        /// Converts a board letter to a zero-based index, ignoring case: 'c' becomes 'C' - 'A' = 2.
        /// Characters outside A–Z are not rejected; for example '@' yields -1.
        /// </summary>
        public static int BoardCharToIndex(Char boardAddress)
        {
            return Char.ToUpperInvariant(boardAddress) - 'A';
        }

        /// <summary>
        /// Inverse of BoardCharToIndex: 2 gives 'C'. Any int is accepted and cast to char.
        /// </summary>
        public static char BoardIndexToChar(int boardAddress)
        {
            return (char)('A' + boardAddress);
        }

        public String ErrorToString(ErrorCode errorCode)
        {
            return _access.ErrorToString(errorCode);
        }

        #endregion

        #region API Version Methods

        public Int32 GetApiVersion()
        {
            return _access.GetApiVersion();
        }

        /// <summary>
        /// Splits a decimal-packed version number into major, minor and build parts: 20517 becomes
        /// 2.5.17 (20517/10000 = 2, (20517/100)%100 = 5, 20517%100 = 17). A negative input produces
        /// negative parts, and Version's constructor throws on those.
        /// </summary>
        public static Version ConvertVersion(Int32 version)
        {
            return new Version(version / 10000, (version / 100) % 100, version % 100);
        }
        #endregion
        #region VHM connectivity
        /// <summary>
        /// The lock calls below go to the active connector even when it is TpcAccess, and they are
        /// not gated by ViewerMode.
        /// </summary>
        public VhmLockInfo GetLockInfo()
        {
            return _access.GetLockInfo();
        }

        public void Lock()
        {
            _access.Lock();
        }

        public void Unlock()
        {
            _access.Unlock();
        }

        public void SetPassword(string password)
        {
            _access.SetPassword(password);
        }
        #endregion
    }
}
