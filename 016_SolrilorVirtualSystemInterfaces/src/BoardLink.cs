/*
 * Represents one board that serves the inputs StartInput through EndInput and forwards
 * configuration and data calls to an IBoardAccess backend. Two backends can be attached: Access,
 * used with DeviceIdx and BoardIdx, and SimulatedAccess, used mainly with DeviceIdxSimulated and
 * BoardIdxSimulated. Query methods use Access when it is set and fall back to SimulatedAccess;
 * when neither is set they return an empty or neutral value. The Set methods and
 * ResetConfiguration call both backends when both are present. On the Access path, every call that
 * takes an inputNumber first converts it to a board-relative index with GetInputIndex, while
 * SimulatedAccess receives the number unchanged. Changes to BoardIdentifier or Status raise
 * BoardLinkChanged.
 */
using System;
using System.Collections.Generic;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.VirtualSystem.Interfaces.VhmDataContracts;

namespace Solrilor.VirtualSystem.Interfaces
{
    public class BoardLink
    {
        /// <summary>
        /// Backend that every dispatching method tries first; a non-null value makes Connected
        /// true.
        /// </summary>
        private IBoardAccess _access;
        /// <summary>
        /// Fallback backend, used when Access is null; the Set methods and ResetConfiguration call
        /// it as well, while ExecuteSystemCommand and the disk space queries never use it.
        /// </summary>
        private IBoardAccess _simulatedAccess;
        private int _startInput;
        private int _nrOfInputs;
        private string _hardwareDescription = "";
        /// <summary>
        /// DeviceIdxVirtual selects this board's device from the backend's VirtualManager.Devices
        /// when disconnecting; BoardIdxVirtual is compared with BoardAddress when parameters and
        /// attributes are copied to the simulated board.
        /// </summary>
        private int _deviceIdxVirtual;
        private int _boardIdxVirtual;
        /// <summary>
        /// Device and board indices that are passed to Access.
        /// </summary>
        private int _deviceIdx;
        private int _boardIdx;
        /// <summary>
        /// Device and board indices that most calls pass to SimulatedAccess.
        /// </summary>
        private int _deviceIdxSimulated;
        private int _boardIdxSimulated;
        private string _boardIdentifier = "";
        private string _url = "";
        /// <summary>
        /// Starts as an empty dictionary rather than null; the public setter can replace it.
        /// </summary>
        private SerializableDictionary<string, string> _information = new SerializableDictionary<string, string>();
        private VhmHardwareStatus _status;
        public string HardwareDescription
        {
            get { return _hardwareDescription; }
            set
            {
                // Returns early when StringHelper.CompareString reports a match; unlike
                // BoardIdentifier, this setter raises no event.
                if (StringHelper.CompareString(_hardwareDescription, value))
                    return;

                _hardwareDescription = value;
            }
        }

        public IBoardAccess Access
        {
            get { return _access; }
            set
            {
                _access = value;
            }
        }

        public IBoardAccess SimulatedAccess
        {
            get { return _simulatedAccess; }
            set
            {
                _simulatedAccess = value;
            }
        }

        public int StartInput
        {
            get { return _startInput; }
            set { _startInput = value; }
        }

        public int EndInput
        {
            // Last input, inclusive; StartInput 8 with NrOfInputs 4 gives 11, while NrOfInputs 0
            // gives 7, which is below StartInput, so ContaintInput then matches nothing.
            get { return StartInput + NrOfInputs - 1; }
        }

        public int NrOfInputs
        {
            get { return _nrOfInputs; }
            set { _nrOfInputs = value; }
        }

        public string BoardIdentifier
        {
            get { return _boardIdentifier; }
            set
            {
                if (StringHelper.CompareString(_boardIdentifier, value))
                    return;

                _boardIdentifier = value;
                // Raised only when the value actually changes, because of the early return above.
                RaiseBoardLinkChangedEvent();
            }
        }

        public string Url
        {
            get { return _url; }
            set
            {
                if (StringHelper.CompareString(_url, value))
                    return;

                _url = value;
            }
        }

        public int DeviceIdxVirtual
        {
            get { return _deviceIdxVirtual; }
            set
            {
                _deviceIdxVirtual = value;
            }
        }

        public int BoardIdxVirtual
        {
            get { return _boardIdxVirtual; }
            set
            {
                _boardIdxVirtual = value;
            }
        }

        public int DeviceIdx
        {
            get { return _deviceIdx; }
            set
            {
                // The equality check only skips the assignment; index changes raise no event.
                if (_deviceIdx == value)
                    return;

                _deviceIdx = value;
            }
        }

        public int BoardIdx
        {
            get { return _boardIdx; }
            set
            {
                if (_boardIdx == value)
                    return;

                _boardIdx = value;
            }
        }

        public int DeviceIdxSimulated
        {
            get { return _deviceIdxSimulated; }
            set
            {
                _deviceIdxSimulated = value;
            }
        }

        public int BoardIdxSimulated
        {
            get { return _boardIdxSimulated; }
            set
            {
                _boardIdxSimulated = value;
            }
        }

        public char BoardAddr
        {
            get
            {
                // Letter form of BoardIdx: 0 gives 'A' and 2 gives 'C'; HardwareInfo.BoardIdx
                // performs the reverse conversion.
                return (char)('A' + BoardIdx);
            }
        }

        public bool Connected
        {
            // Looks only at the Access backend, so a board with just SimulatedAccess reports false
            // here and true in IsSimulated.
            get { return Access != null; }
        }

        public VhmHardwareStatus Status
        {
            get { return _status; }
            set
            {
                if (_status == value)
                    return;

                _status = value;
                // Notifies BoardLinkChanged subscribers, with this link as the only entry in the
                // event args.
                RaiseBoardLinkChangedEvent();
            }
        }

        public bool IsSimulated
        {
            get { return (Access == null) && (SimulatedAccess != null); }
        }

        public SerializableDictionary<string, string> Information
        {
            get { return _information; }
            set { _information = value; }
        }

        public event EventHandler<BoardLinkEventArgs> BoardLinkChanged;
        /// <summary>
        /// Wraps this link in BoardLinkEventArgs, so Links holds exactly one entry; nothing is
        /// raised when there are no subscribers.
        /// </summary>
        private void RaiseBoardLinkChangedEvent()
        {
            BoardLinkEventArgs args = new BoardLinkEventArgs(this);
            if (BoardLinkChanged != null)
                BoardLinkChanged(this, args);
        }

        // *** Misc *** //
        public bool ContaintInput(int inputIdx)
        {
            // Inclusive at both ends: with StartInput 8 and NrOfInputs 4, inputs 8 to 11 match and
            // input 12 does not.
            return inputIdx >= StartInput && (inputIdx <= EndInput);
        }

        private int GetInputIndex(int inputIdx)
        {
            // Converts a global input number to a board-relative one, so input 10 on a board
            // starting at 8 becomes 2; only the Access path uses it.
            return inputIdx - StartInput;
        }

        public int GetVirtualInputIndex(int inputIdx)
        {
            // Reverse of GetInputIndex: board-relative input 2 on a board starting at 8 gives 10.
            return inputIdx + StartInput;
        }

        public void DisconnectHardware()
        {
            // Does nothing when no Access backend is attached.
            if (Access == null)
                return;

            // Guards the device lookup; if DeviceIdxVirtual is out of range, nothing is
            // disconnected and Access stays set.
            if (DeviceIdxVirtual < Access.VirtualManager.Devices.Count)
            {
                // The device is read before Access is cleared, because this lookup and the device
                // id lookup both go through Access.
                IVirtualDevice device = Access.VirtualManager.Devices[DeviceIdxVirtual];
                Access.DisconnectBoard(this);
                string deviceID = Access.GetDeviceId(this);
                // Removes the parameter context entry keyed by the virtual device's Id together
                // with the device id reported by the backend.
                VirtualParameterContext.Instance.Remove(device.Id, deviceID);
                // Clearing Access last makes Connected false, and later calls then fall back to
                // SimulatedAccess.
                Access = null;
            }
        }

        public void DisconnectSimulatedHardware()
        {
            if (SimulatedAccess == null)
                return;

            // Same steps as DisconnectHardware, applied to SimulatedAccess and its VirtualManager;
            // an out-of-range DeviceIdxVirtual leaves SimulatedAccess set.
            if (DeviceIdxVirtual < SimulatedAccess.VirtualManager.Devices.Count)
            {
                IVirtualDevice device = SimulatedAccess.VirtualManager.Devices[DeviceIdxVirtual];
                SimulatedAccess.DisconnectBoard(this);
                string deviceID = SimulatedAccess.GetDeviceId(this);
                VirtualParameterContext.Instance.Remove(device.Id, deviceID);
                SimulatedAccess = null;
            }
        }

        public override string ToString()
        {
            // For example "HW: X | Url: u | NrOfInputs: 4 | InputRange: 8-11".
            return string.Format("HW: {0} | Url: {1} | NrOfInputs: {2} | InputRange: {3}-{4}",
                HardwareDescription, Url, NrOfInputs, StartInput, EndInput);
        }

        public object ResolveBoard(IVirtualBoard vBoard)
        {
            // Needs at least one backend: when both are null, the call on SimulatedAccess throws
            // NullReferenceException.
            if (Access != null)
                return Access.ResolveBoard(vBoard, this);
            return SimulatedAccess.ResolveBoard(vBoard, this);
        }

        public bool IsHardwareBoardLinkTheSame(BoardLink link)
        {
            // Checks only the Access backend and returns false when it is not set, unlike
            // IsBoardLinkTheSame, which falls back to SimulatedAccess.
            return (Access != null) && Access.IsBoardLinkTheSame(this, link);
        }

        public bool IsBoardLinkTheSame(BoardLink link)
        {
            if (Access != null)
                return Access.IsBoardLinkTheSame(this, link);

            if (SimulatedAccess != null)
                return SimulatedAccess.IsBoardLinkTheSame(this, link);

            return false;
        }
        public string GetBoardLinkIdentifier(BoardLink link)
        {
            // The identifier is computed for the passed link, not for this one; this link only
            // supplies the backend.
            if (Access != null)
                return Access.GetBoardLinkIdentifier(link);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetBoardLinkIdentifier(link);

            return null;
        }

        // *** VirtualHardware functions *** //
        public VhmBoardInfo GetBoardInfo(VhmDeviceInfo deviceInfo)
        {
            // Each backend receives its own index pair; with no backend attached, a default
            // VhmBoardInfo is returned.
            if (Access != null)
                return Access.GetBoardInfo(deviceInfo, DeviceIdx, BoardIdx);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetBoardInfo(deviceInfo, DeviceIdxSimulated, BoardIdxSimulated);

            return new VhmBoardInfo();
        }

        public VhmBoardStatus GetBoardStatus()
        {
            if (Access != null)
                return Access.GetBoardStatus(DeviceIdx, BoardIdx);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetBoardStatus(DeviceIdxSimulated, BoardIdxSimulated);

            return new VhmBoardStatus();
        }

        public void ResetConfiguration()
        {
            // Both calls can run: when both backends are attached, both are reset.
            if (Access != null)
                Access.ResetConfiguration();

            if (SimulatedAccess != null)
                SimulatedAccess.ResetConfiguration();
        }

        public void SetParameter(int inputNumber, int parameter, double value)
        {
            // Writes go to both backends: Access receives the board-relative input from
            // GetInputIndex and SimulatedAccess the input as given, so with StartInput 8 and input
            // 10 they receive 2 and 10.
            if (Access != null)
                Access.SetParameter(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), parameter, value);

            if (SimulatedAccess != null)
                SimulatedAccess.SetParameter(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, parameter, value);
        }

        public double GetParameter(int inputNumber, int parameter)
        {
            // Reads come from Access when it is attached; NaN means no backend is attached.
            if (Access != null)
                return Access.GetParameter(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), parameter);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetParameter(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, parameter);

            return double.NaN;
        }

        public List<VhmParameter> EnumerateAllParameters()
        {
            // Returns an empty list rather than null when no backend is attached.
            if (Access != null)
                return Access.EnumerateAllParameters(DeviceIdx, this);

            if (SimulatedAccess != null)
                return SimulatedAccess.EnumerateAllParameters(DeviceIdx, this);

            return new List<VhmParameter>();
        }

        public List<VhmParameter> EnumerateAllMetaDataParameters(int measurementNr)
        {
            if (Access != null)
                return Access.EnumerateAllMetaDataParameters(DeviceIdx, measurementNr, this);

            if (SimulatedAccess != null)
                return SimulatedAccess.EnumerateAllMetaDataParameters(DeviceIdx, measurementNr, this);

            return new List<VhmParameter>();
        }

        public void SetAttribute(int inputNumber, string key, string value)
        {
            // As in SetParameter, both backends are written when both are present, each with its
            // own input numbering.
            if (Access != null)
                Access.SetAttribute(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), key, value);

            if (SimulatedAccess != null)
                SimulatedAccess.SetAttribute(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, key, value);
        }

        public string GetAttribute(int inputNumber, string key)
        {
            if (Access != null)
                return Access.GetAttribute(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), key);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetAttribute(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, key);

            // Returns an empty string when no backend is attached, while GetMetaDataAttribute
            // returns null in the same case.
            return "";
        }

        public List<VhmAttribute> GetAllAttributes()
        {
            if (Access != null)
                return Access.GetAttributes(DeviceIdx, this);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetAttributes(DeviceIdxSimulated, this);

            return new List<VhmAttribute>();
        }

        public List<VhmAttribute> EnumerateAllMetaDataAttributes(int measurementNr)
        {
            if (Access != null)
                return Access.EnumerateAllMetaDataAttributes(DeviceIdx, measurementNr, this);

            if (SimulatedAccess != null)
                return SimulatedAccess.EnumerateAllMetaDataAttributes(DeviceIdx, measurementNr, this);

            return new List<VhmAttribute>();
        }

        public List<VhmAssociatedChannel> GetAssociatedChannels(int inputNumber)
        {
            // Access receives the board-relative input; with no backend the result is an empty
            // list.
            if (Access != null)
                return Access.GetAssociatedChannels(DeviceIdx, BoardIdx, GetInputIndex(inputNumber));

            if (SimulatedAccess != null)
                return SimulatedAccess.GetAssociatedChannels(DeviceIdxSimulated, BoardIdxSimulated, inputNumber);

            return new List<VhmAssociatedChannel>();
        } 

        public void SetAssociatedChannels(int inputNumber, List<VhmAssociatedChannel> associations)
        {
            // Sends the same associations list instance to both backends when both are attached.
            if (Access != null)
                Access.SetAssociatedChannels(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), associations);

            if (SimulatedAccess != null)
                SimulatedAccess.SetAssociatedChannels(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, associations);
        }

        public VhmYMetaData GetYMetaData(int inputNumber, int measurementNumber)
        {
            if (Access != null)
                return Access.GetYMetaData(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), measurementNumber);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetYMetaData(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, measurementNumber);

            // Returns null, not an empty object, when no backend is attached.
            return null;
        }

        public double GetMetaDataParameter(int inputNumber, int measurementNumber, int parameter)
        {
            if (Access != null)
                return Access.GetMetaDataParameter(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), 
                                                   measurementNumber, parameter);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetMetaDataParameter(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, 
                                                            measurementNumber, parameter);

            // NaN means no backend is attached, as in GetParameter.
            return double.NaN;
        }

        public string GetMetaDataAttribute(int inputNumber, string key, int measurementNumber)
        {
            if (Access != null)
                return Access.GetMetaDataAttribute(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), key, measurementNumber);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetMetaDataAttribute(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, key, measurementNumber);

            return null;
        }

        public List<VhmAssociatedChannel> GetMetaDataAssociatedChannels(int inputNumber, int measurementNumber)
        {
            if (Access != null)
                return Access.GetMetaDataAssociatedChannels(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), measurementNumber);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetMetaDataAssociatedChannels(DeviceIdxSimulated, BoardIdxSimulated,
                                                        inputNumber, measurementNumber);

            return new List<VhmAssociatedChannel>();
        } 

        public VhmTMetaData GetTMetaData(int blockNumber, int measurementNumber)
        {
            // Takes a block number rather than an input, so neither path applies GetInputIndex; a
            // default VhmTMetaData is returned when no backend is attached.
            if (Access != null)
                return Access.GetTMetaData(DeviceIdx, BoardIdx, blockNumber, measurementNumber);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetTMetaData(DeviceIdxSimulated, BoardIdxSimulated, blockNumber, measurementNumber);

            return new VhmTMetaData();
        }

        public List<VhmTMetaData> GetTMetaDataList(int firstBlockNumber, int lastBlockNumber, int measurementNumber)
        {
            if (Access != null)
                return Access.GetTMetaDataList(DeviceIdx, BoardIdx, firstBlockNumber, lastBlockNumber, measurementNumber);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetTMetaDataList(DeviceIdxSimulated, BoardIdxSimulated,
                    firstBlockNumber, lastBlockNumber, measurementNumber);

            return new List<VhmTMetaData>();
        } 

        public double[] GetData(int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength)
        {
            // With no backend attached, the result is an empty array.
            if (Access != null)
                return Access.GetData(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), blockNumber, measurementNumber, dataStart, dataLength);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetData(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, blockNumber,
                    measurementNumber, dataStart, dataLength);

            return new double[0];
        }

        public double[] GetMinMaxData(int inputNumber, int blockNumber, int measurementNumber, 
                                          long dataStart, long dataLength, int resultLength)
        {
            // Only the input number is converted on the Access path; the range and resultLength
            // are passed to either backend unchanged, and the result is an empty array when no
            // backend is attached.
            if (Access != null)
                return Access.GetMinMaxData(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), blockNumber, measurementNumber, 
                                                dataStart, dataLength, resultLength);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetMinMaxData(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, blockNumber, 
                                            measurementNumber, dataStart, dataLength, resultLength);

            return new double[0];
        }

        public int[] GetRawData(int inputNumber, int blockNumber, int measurementNumber, long dataStart, int dataLength)
        {
            if (Access != null)
                return Access.GetRawData(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), blockNumber, 
                                             measurementNumber, dataStart, dataLength);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetRawData(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, blockNumber, 
                        measurementNumber, dataStart, dataLength);

            return new int[0];
        }

        public int[] GetMinMaxRawData(int inputNumber, int blockNumber, int measurementNumber, 
                                          long dataStart, long dataLength, int resultLength)
        {
            if (Access != null)
                return Access.GetMinMaxRawData(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), blockNumber, measurementNumber,
                                                           dataStart, dataLength, resultLength);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetMinMaxRawData(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, blockNumber, measurementNumber,
                                        dataStart, dataLength, resultLength);

            return new int[0];
        }

        public int DeferredGetData(int inputNumber, int blockNumber,
                                    ulong dataStart, int dataLength, DataSession dataSession)
        {
            // Hands the request and the DataSession to the backend and returns the backend's
            // result; 0 is returned when no backend is attached.
            if (Access != null)
                return Access.DeferredGetData(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), blockNumber, dataStart, dataLength, dataSession);

            if (SimulatedAccess != null)
                return SimulatedAccess.DeferredGetData(DeviceIdxSimulated, BoardIdxSimulated,
                    inputNumber, blockNumber, dataStart, dataLength, dataSession);

            return 0;
        }

        public int DeferredGetMinMaxData(int inputNumber, int blockNumber,
                                          ulong dataStart, ulong dataLength, int resultLength, DataSession dataSession)
        {
            if (Access != null)
                return Access.DeferredGetMinMaxData(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), blockNumber,
                                dataStart, dataLength, resultLength, dataSession);

            if (SimulatedAccess != null)
                return SimulatedAccess.DeferredGetMinMaxData(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, blockNumber,
                                                             dataStart, dataLength, resultLength, dataSession);

            return 0;
        }

        public int DeferredGetRawData(int inputNumber, int blockNumber,
                                       ulong dataStart, int dataLength, DataSession dataSession)
        {
            if (Access != null)
                return Access.DeferredGetRawData(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), blockNumber, 
                    dataStart, dataLength, dataSession);

            if (SimulatedAccess != null)
                return SimulatedAccess.DeferredGetRawData(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, blockNumber,
                     dataStart, dataLength, dataSession);

            return 0;
        }


        public int DeferredGetRawMinMaxData(int inputNumber, int blockNumber,
                                             ulong dataStart, ulong dataLength, int resultLength, DataSession dataSession)
        {
            if (Access != null)
                return Access.DeferredGetRawMinMaxData(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), blockNumber, 
                    dataStart, dataLength, resultLength, dataSession);

            if (SimulatedAccess != null)
                return SimulatedAccess.DeferredGetRawMinMaxData(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, blockNumber,
                    dataStart, dataLength, resultLength, dataSession);

            return 0;
        }

        public int ProcessDeferredDataRequestsSystem(int measurementNumber, DataSession dataSession)
        {
            // Passes no device or board index, only the measurement number and the session; 0 when
            // no backend is attached.
            if (Access != null)
                return Access.ProcessDeferredDataRequestsSystem(measurementNumber, dataSession);            
            
            if (SimulatedAccess != null)
                return SimulatedAccess.ProcessDeferredDataRequestsSystem(measurementNumber, dataSession);

            return 0;
        }

        public int CancelDeferredDataRequestsSystem(DataSession dataSession)
        {
            // Like ProcessDeferredDataRequestsSystem, this passes only the session; 0 when no
            // backend is attached.
            if (Access != null)
                return Access.CancelDeferredDataRequestsSystem(dataSession);

            if (SimulatedAccess != null)
                return SimulatedAccess.CancelDeferredDataRequestsSystem(dataSession);

            return 0;
        }

        public void SetTrigger(int inputNumber, VhmEasyTriggerMode mode, VhmEasyTriggerComperatorMode comp, 
                                   VhmEasyTriggerFlags flags, double level, double hysteresis, int time, int time2)
        {
            if (Access != null)
                Access.SetTrigger(DeviceIdx, BoardIdx, GetInputIndex(inputNumber), mode, comp, flags, level,
                                      hysteresis, time, time2);

            if (SimulatedAccess != null)
                SimulatedAccess.SetTrigger(DeviceIdxSimulated, BoardIdxSimulated, inputNumber, mode, comp, flags, level,
                                      hysteresis, time, time2);
        }

        public VhmEasyTriggerSettings GetTrigger(int inputNumber)
        {
            if (Access != null)
                return Access.GetTrigger(DeviceIdx, BoardIdx, GetInputIndex(inputNumber));

            if (SimulatedAccess != null)
                return SimulatedAccess.GetTrigger(DeviceIdxSimulated, BoardIdxSimulated, inputNumber);

            return new VhmEasyTriggerSettings();
        }

        public void ExecuteSystemCommand(int command)
        {
            // Only the Access backend receives system commands, so with only SimulatedAccess
            // attached the call does nothing.
            if (Access == null)
                return;

            Access.ExecuteSystemCommand(command);
        }

        public ulong GetFreeDiskSpace()
        {
            // Disk space comes from Access only, so a board with only SimulatedAccess reports 0.
            if (Access != null)
                return Access.GetFreeDiskSpace(this);

            return 0;
        }

        public ulong GetTotalDiskSpace()
        {
            // Follows the same Access-only rule as GetFreeDiskSpace.
            if (Access != null)
                return Access.GetTotalDiskSpace(this);

            return 0;
        }

        public int GetClusterNr() 
        {            
            // Returns 0 when no backend is attached.
            if (Access != null)
                return Access.GetClusterNr(DeviceIdx, BoardIdx);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetClusterNr(DeviceIdxSimulated, BoardIdxSimulated);

            return 0;
        }

        public string GetDeviceID()
        {
            // Returns null when no backend is attached.
            if (Access != null)
                return Access.GetDeviceId(this);

            if (SimulatedAccess != null)
                return SimulatedAccess.GetDeviceId(this);

            return null;
        }


        // *** Misc *** //
        // Copy all parameters and attibutes of the hardware board to the simulated board
        public void CopyAllParametersAndAttributesToSimulatedBoard()
        {
            // The copy needs Access as its source, so without it nothing is read or written.
            if (Access == null)
                return;

            // Enumerated before the counters are suspended, and even when SimulatedAccess is null.
            List<VhmParameter> parameterList = Access.EnumerateAllParameters(DeviceIdx, this);

            // Counters are suspended during the bulk writes and resumed in the finally block with
            // false, so they resume even if a read or write throws.
            VirtualParameterContext.Instance.SuspendCounters();
            try
            {
                if (SimulatedAccess != null)
                    foreach (VhmParameter vhmParameter in parameterList)
                    {
                        // Keeps only entries whose BoardAddress equals BoardIdxVirtual and whose
                        // InputNumber lies in StartInput..EndInput; with a range of 8-11, an entry
                        // for input 12 is skipped. The input number is passed to the simulated
                        // board unchanged.
                        if (vhmParameter.BoardAddress != BoardIdxVirtual) continue;
                        if (vhmParameter.InputNumber >= StartInput && vhmParameter.InputNumber <= EndInput)
                            SimulatedAccess.SetParameter(DeviceIdxSimulated, BoardIdxSimulated,
                                                                                            vhmParameter.InputNumber,
                                                                                            vhmParameter.Parameter,
                                                                                            vhmParameter.Value);
                    }

                // Fetched inside the try block, so a failure here still resumes the counters.
                List<VhmAttribute> attributeList = Access.GetAttributes(DeviceIdx, this);

                if (SimulatedAccess != null)
                    foreach (VhmAttribute virtualAttribute in attributeList)
                    {
                        // Applies the same board and input-range filter as for parameters, then
                        // writes each attribute's name and value.
                        if (virtualAttribute.BoardAddress != BoardIdxVirtual) continue;
                        if (virtualAttribute.InputNumber >= StartInput && virtualAttribute.InputNumber <= EndInput)
                            SimulatedAccess.SetAttribute(DeviceIdxSimulated, BoardIdxSimulated,
                                                                                virtualAttribute.
                                                                                    InputNumber,
                                                                                virtualAttribute.Name,
                                                                                virtualAttribute.Value);
                    }

            }
            finally
            {
                VirtualParameterContext.Instance.ResumeCounters(false);
            }
        }

    }
}
