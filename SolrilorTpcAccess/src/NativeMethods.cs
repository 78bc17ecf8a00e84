using System;
using System.Runtime.InteropServices;
using System.Text;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TpcAccess.Structs;

namespace Solrilor.TpcAccess
{
    /// <summary>
    /// Called by the API whenever the status of a device changes; nativeStatus points to a
    /// <see cref="TPC_DeviceStatus"/> that is valid during the call only.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void TPC_StatusCallbackFunc(IntPtr userData, int deviceIndex, IntPtr nativeStatus);

    /// <summary>
    /// Called once per attribute by TPC_GetAllAttributes and TPC_GetAllMetaDataAttributes; returning
    /// false ends the enumeration.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
    public delegate bool TPC_AttributeCallbackFunc(IntPtr userData, int boardAddress, int inputNumber, string key, string value);

    /// <summary>
    /// The C API of the TpcAccess library. Systems are numbered in steps of 4096 and a device is
    /// addressed by its system id plus its position in the system; boards and inputs count from 0.
    /// </summary>
    public static class NativeMethods
    {
        private const string Library = "TpcAccess";

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern ErrorCode TPC_ErrorToString(ErrorCode errorCode, StringBuilder buffer, int bufferLength);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern int TPC_GetApiVersion();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_TerminateTpcAccess();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetFreeDiskSpace(int deviceIndex, ref ulong freeDiskSpace, ref ulong totalDiskSpace);

        #region System definition

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_NewSystem(out int systemId);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_DeleteSystem(int systemId);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_BeginSystemDefinitionSystem(int systemId);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern ErrorCode TPC_AddDeviceSystemEx(int systemId, string url, int receiveTimeout, int sendTimeout, out int deviceIndex);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern ErrorCode TPC_RemoveDeviceSystem(int systemId, string url);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_EndSystemDefinitionSystem(int systemId, int connectionTimeoutMilliseconds);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_NumDevicesSystem(int systemId, out int numDevices);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern ErrorCode TPC_GetDeviceUrlSystem(int systemId, int index, StringBuilder url, int urlLength);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetDeviceInfo(int deviceIndex, IntPtr deviceInfo, int size);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetBoardInfo(int deviceIndex, int boardAddress, ref TPC_BoardInfo boardInfo, int size);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetInputInfo(int deviceIndex, int boardAddress, int inputNumber, ref TPC_InputInfo inputInfo, int size);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_ResetConfigurationSystem(int systemId);

        /// <summary>clusterNumbers points to 16 ints, one per possible board.</summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetClusterNumbers(int deviceIndex, IntPtr clusterNumbers);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_SetClusterNumbers(int deviceIndex, IntPtr clusterNumbers);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_SetStatusCallbackSystem(int systemId, TPC_StatusCallbackFunc callback, IntPtr userData);

        #endregion

        #region Parameters and attributes

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_SetParameter(int deviceIndex, int boardAddress, int inputNumber, Parameter parameter, double value);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetParameter(int deviceIndex, int boardAddress, int inputNumber, Parameter parameter, out double value);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern ErrorCode TPC_SetAttribute(int deviceIndex, int boardAddress, int inputNumber, string key, string value);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern ErrorCode TPC_GetAttribute(int deviceIndex, int boardAddress, int inputNumber, string key, StringBuilder value, int valueLength);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetAllAttributes(int deviceIndex, TPC_AttributeCallbackFunc callback, IntPtr userData);

        /// <summary>channels points to count <see cref="TPC_AssociatedChannel"/>; count returns the number filled.</summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetAssociatedChannels(int deviceIndex, int boardAddress, int inputNumber, IntPtr channels, ref int count);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_SetAssociatedChannels(int deviceIndex, int boardAddress, int inputNumber, IntPtr channels, int count);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_BeginSetSystem(int systemId);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_EndSetSystem(int systemId);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_CancelSetSystem(int systemId);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_SetTrigger(int deviceIndex, int boardAddress, int inputNumber, TPC_EasyTriggerMode mode, TPC_EasyTriggerComperatorMode comparatorMode,
            TPC_EasyTriggerFlags flags, double level, double hysteresis, int time, int time2);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetTrigger(int deviceIndex, int boardAddress, int inputNumber, ref TPC_EasyTriggerMode mode, ref TPC_EasyTriggerComperatorMode comparatorMode,
            ref TPC_EasyTriggerFlags flags, ref double level, ref double hysteresis, ref int time, ref int time2);

        #endregion

        #region Commands and raw device access

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_ExecuteSystemCommandSystem(int systemId, TPC_SystemCommand command);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_StartCalibration(int deviceIndex);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_Solrilor_StartCalibration(int deviceIndex, int command);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_WriteDev(int deviceIndex, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_ReadDev(int deviceIndex, int boardAddress, int type, uint count, IntPtr data, uint aux1, uint aux2);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_ReadWriteTwi(int deviceIndex, int boardAddress, int amplifier, int count, IntPtr data);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern ErrorCode TPC_LoadAutosequence(int deviceIndex, StringBuilder text, int textLength);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern ErrorCode TPC_GetAutoSequence(int deviceIndex, StringBuilder text, int textLength);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_StartAutoSequence(int deviceIndex);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_StopAutoSequence(int deviceIndex);

        #endregion

        #region Status and meta data

        /// <summary>status points to size bytes for a <see cref="TPC_DeviceStatus"/>.</summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetDeviceStatus(int deviceIndex, IntPtr status, int size);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetYMetaData(int deviceIndex, int boardAddress, int inputNumber, int measurementNumber, ref TPC_YMetaData metaData, int size);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetTMetaData(int deviceIndex, int boardAddress, int blockNumber, int measurementNumber, ref TPC_TMetaData metaData, int size);

        /// <summary>Fills metaData with the blocks firstBlock to lastBlock (inclusive), size bytes in all.</summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetAllTMetaData(int deviceIndex, int boardAddress, int firstBlock, int lastBlock, int measurementNumber, IntPtr metaData, int size);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetMetaDataParameter(int deviceIndex, int boardAddress, int inputNumber, int measurementNumber, Parameter parameter, out double value);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern ErrorCode TPC_GetMetaDataAttribute(int deviceIndex, int boardAddress, int inputNumber, int measurementNumber, string key, StringBuilder value, int valueLength);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetAllMetaDataAttributes(int deviceIndex, int measurementNumber, TPC_AttributeCallbackFunc callback, IntPtr userData);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetMetaDataAssociatedChannels(int deviceIndex, int boardAddress, int inputNumber, int measurementNumber, IntPtr channels, ref int count);

        #endregion

        #region Data

        /// <summary>Reads dataLength samples in volts, from sample dataStart of the block, into data (doubles).</summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, ulong dataStart, int dataLength, IntPtr data);

        /// <summary>Reduces dataLength samples to resultLength/2 (min, max) pairs, in volts.</summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetMinMaxData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, ulong dataStart, ulong dataLength, int resultLength, IntPtr data);

        /// <summary>As TPC_GetData, raw ADC values (ints).</summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetRawData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, ulong dataStart, int dataLength, IntPtr data);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_GetRawMinMaxData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, int measurementNumber, ulong dataStart, ulong dataLength, int resultLength, IntPtr data);

        /// <summary>
        /// The deferred requests are queued per system and filled by TPC_ProcessDeferredDataRequestsSystem;
        /// each writes its own result code to the int that error points to.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_DeferredGetData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, int dataLength, IntPtr data, IntPtr error);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_DeferredGetMinMaxData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, ulong dataLength, int resultLength, IntPtr data, IntPtr error);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_DeferredGetRawData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, int dataLength, IntPtr data, IntPtr error);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_DeferredGetRawMinMaxData(int deviceIndex, int boardAddress, int inputNumber, int blockNumber, ulong dataStart, ulong dataLength, int resultLength, IntPtr data, IntPtr error);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_ProcessDeferredDataRequestsSystem(int systemId, int measurementNumber);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        public static extern ErrorCode TPC_CancelDeferredDataRequestsSystem(int systemId);

        #endregion
    }
}
