/*
 * Converts device status read through the TpcAccess structs into the Api2 internal RawDeviceStatus
 * model. ToRawDeviceStatus is the entry point: it copies the scalar fields, calls ToBoardStatus
 * for each board, which calls ToInputStatus for each input, and copies cluster numbers, operation
 * modes and temperatures. The methods keep no state, and each call builds a new result tree sized
 * from the source arrays.
 */
using System;

namespace Solrilor.TransPC.Devices.Connectors
{
    public static class TPC_Converter
    {
        public static Api2.Internal.RawDeviceStatus.BoardStatus.InputStatus ToInputStatus(Solrilor.TpcAccess.Structs.TPC_InputStatus status)
        {
            return new Api2.Internal.RawDeviceStatus.BoardStatus.InputStatus()
            {
                OverloadLive = status.overloadLive,
                OverloadMeas = status.overloadMeas
            };
        }
        public static Api2.Internal.RawDeviceStatus.BoardStatus ToBoardStatus(Solrilor.TpcAccess.Structs.TPC_BoardStatus status)
        {
            var boardStatus = new Api2.Internal.RawDeviceStatus.BoardStatus();
            boardStatus.RecordingState = status.recordingState;
            boardStatus.TriggerState = status.triggerState;

            boardStatus.BlockCounter = status.blockCounter;
            boardStatus.DataCounter = status.dataCounter;
            boardStatus.DataLostCounter = status.dataLostCounter;
            boardStatus.BlockLostCounter = status.blockLostCounter;
            // The result array has the same length as the source, so input i maps to slot i. An
            // empty source gives an empty array, and a null one throws at Length.
            boardStatus.Inputs = new Api2.Internal.RawDeviceStatus.BoardStatus.InputStatus[status.inputs.Length];
            for (int i = 0; i < status.inputs.Length; i++)
            {
                boardStatus.Inputs[i] = ToInputStatus(status.inputs[i]);
            }
            return boardStatus;
        }
        public static Api2.Internal.RawDeviceStatus ToRawDeviceStatus(Solrilor.TpcAccess.Structs.TPC_DeviceStatus status)
        {
            Api2.Internal.RawDeviceStatus res = new Api2.Internal.RawDeviceStatus();
            res.DeviceError = status.deviceError;
            res.MeasurementNumber = status.measurementNumber;
            res.MeasurementStartTime = status.measurementStartTime.ToDateTime();
            res.StartInProgress = status.startInProgress;
            res.Boards = new Api2.Internal.RawDeviceStatus.BoardStatus[status.boards.Length];
            for (int i = 0; i < status.boards.Length; i++)
            {
                res.Boards[i] = ToBoardStatus(status.boards[i]);
            }
            res.SettingsChangesCounter = status.settingsChangesCounter;
            // Copies element by element into a new array, so the result never shares the source's
            // cluster array.
            res.ClusterNumbers = new int[status.clusterNrs.Length];
            for (int i = 0; i < status.clusterNrs.Length; i++)
            {
                res.ClusterNumbers[i] = status.clusterNrs[i];
            }
            res.OperationModes = new Api2.OperationModeBits[status.operationModes.Length];
            for (int i = 0; i < status.operationModes.Length; i++)
            {
                // The cast does not check values, so bits with no named OperationModeBits member
                // pass through unchanged.
                res.OperationModes[i] = (Api2.OperationModeBits)status.operationModes[i];
            }
            res.AutoSequenceStatus = status.autosequenceState;
            res.ExternStartState = status.extStartState;
            res.TemperatureStatus = new Api2.TemperatureStatus();
            // A CPU temperature outside -45000..200000 is reported as 0, and the endpoints
            // themselves are kept. For example, 250000 becomes 0 and 45000 stays 45000. The write
            // goes into status before the copy below.
            if ((status.tempStatus.CPUTemp < -45000) || status.tempStatus.CPUTemp > 200000)
            {
                status.tempStatus.CPUTemp = 0;
            }
            res.TemperatureStatus.CPUTemp = status.tempStatus.CPUTemp;
            res.TemperatureStatus.BoardTemp = new Int32[status.tempStatus.BoardTemp.Length];
            for (int i = 0; i < status.tempStatus.BoardTemp.Length; i++)
            {
                // Each board temperature gets the same range check as the CPU value, one slot at a
                // time.
                if ((status.tempStatus.BoardTemp[i] < (float)-45000) || status.tempStatus.BoardTemp[i] > 200000)
                {
                    status.tempStatus.BoardTemp[i] = 0;
                }
                res.TemperatureStatus.BoardTemp[i] = status.tempStatus.BoardTemp[i];
            }
            // Res1Temp and Res2Temp are copied without any range check.
            res.TemperatureStatus.Res1Temp = status.tempStatus.Res1Temp;
            res.TemperatureStatus.Res2Temp = status.tempStatus.Res2Temp;

            return res;
        }
    }
}
