/*
 * Stands in for the remote service with fixed answers and no side effects. No state is kept, no
 * argument is read or checked, and calls may come in any order with the same results. Save methods
 * report 0, the documented success code. Load, write and log methods report true. Numeric getters
 * report NaN, 0 or -1, string getters an empty string, and array getters a zero-length array.
 * GetRecordingSetting and GetBoardInfo return null, and every void method returns without doing
 * anything.
 */
using System;
using Solrilor.Utils;
using System.Collections.Generic;

namespace Tpc5FileSaverIfc
{
    public class MockTpc5FileSaverRemoteService : ITpc5FileSaverRemoteService
    {
        /// <inheritdoc/>
        public long SaveTpc5File(string fileName, string channels)
        {
            // Returns 0 whatever the file name or channel list, so even an empty channel string
            // looks like a successful save.
            return 0;
        }

        /// <inheritdoc/>
        public long SaveTpc5File(string fileName, string channels, int blkMin, int blkMax, double timeMin, double timeMax)
        {
            return 0;
        }

        /// <summary>
        /// The block and time limits, data reduction type and factor are all ignored; the result is
        /// 0.
        /// </summary>
        public long SaveTpc5File(string fileName, string channels, int blkMin, int blkMax, double timeMin, double timeMax, DataReductionType dataReductionType, int dataReductionFactor)
        {
            return 0;
        }

        /// <inheritdoc/>
        public bool AddRecordingLogEntry(DateTime time, string text)
        {
            return true;
        }

        /// <inheritdoc/>
        public bool AddRecordingLogAttribute(string name, string text)
        {
            return true;
        }

        public IDictionary<string, string> GetRecordingLogAttributes(string filename)
        {
            // A new empty dictionary on each call, so a caller may add to it without changing what
            // later calls return.
            return new Dictionary<string, string>();
        }

        /// <inheritdoc/>
        public bool GetUnsavedFilesWarningFlag()
        {
            // True, which the interface describes as the unsaved-files warning being off.
            return true;
        }

        /// <inheritdoc/>
        public bool LoadLayoutFile(string fileName)
        {
            return true;
        }

        /// <inheritdoc/>
        public bool WriteLayoutFile(string fileName)
        {
            return true;
        }

        /// <inheritdoc/>
        public bool LoadSettingsFile(string fileName)
        {
            return true;
        }

        /// <inheritdoc/>
        public bool WriteSettingsFile(string fileName)
        {
            return true;
        }

        /// <inheritdoc/>
        public bool LoadFormulaFile(string fileName)
        {
            return true;
        }

        /// <inheritdoc/>
        public bool LoadAutoSequenceFile(string fileName)
        {
            return true;
        }

        public bool LoadExperiment(string path)
        {
            return true;
        }

        public bool LoadExperimentSet(string filepath)
        {
            return true;
        }

        public bool SaveExperimentSet()
        {
            return true;
        }

        public string GetExperimentPath()
        {
            // Empty string rather than null, so callers can use string methods on the path without
            // a null check.
            return "";
        }

        public string GetExperimentSetFilepath()
        {
            return "";
        }

        public void SetCompression(int level)
        {
                
        }

        public bool SaveRecordingLog(string filename)
        {
            return true;
        }

        public void SetRecordingMode(int device, int mode)
        {

        }

        public void ExecuteSystemCommand(int command)
        {

        }

        public int GetRecordingState()
        {
            // Always -1; nothing here records, so the value never changes.
            return -1;
        }

        /// <summary>
        /// Returns at once, since there is no recording to wait for.
        /// </summary>
        public void WaitForEndOfRecording() { 
        }

        public void SetRecordingSetting(int deviceNr, int boardNr, int inputNr, RecordingSetting setting, object value) { }
        
        /// <summary>
        /// Null for every setting, so casting the result to a value type such as int throws.
        /// </summary>
        public object GetRecordingSetting(int deviceNr, int boardNr, int inputNr, RecordingSetting setting) => null;

        /// <summary>
        /// A new zero-length array regardless of nrOfSamples; asking for 1000 samples still yields
        /// Length 0.
        /// </summary>
        public double[] GetData(int deviceNr, int boardNr, int inputNr, int blockNr, long startSample, int nrOfSamples) => new double[0];

        public double[] GetFileData(string filePath, int channelNr, int blockNr, long startSample, int nrOfSamples) => new double[0];

        public double GetLength(string filePath, int channelNr, int blockNr) => 0.0;

        public int GetNrOfBlocks(string filePath, int channelNr) => 0;

        public int GetNrOfChannels(string filePath) => 0;

        /// <summary>
        /// NaN marks "no value" for the double scalar reads; any comparison with NaN is false, so
        /// test it with double.IsNaN.
        /// </summary>
        public double GetScalarTableADouble(string ScalarTable, string TraceName, int ScalarID, string Cursors) => double.NaN;
        public string GetScalarTableAString(string ScalarTable, string TraceName, int ScalarID, string Cursors) => string.Empty;
        public double GetScalarTableADouble(string ScalarTable, int ColumnIndex, int RowIndex) => double.NaN;
        public string GetScalarTableAString(string ScalarTable, int ColumnIndex, int RowIndex) => string.Empty;

        public double GetScalarTableBDouble(string ScalarTable, string TraceName, int ScalarID, string Cursors) => double.NaN;
        public string GetScalarTableBString(string ScalarTable, string TraceName, int ScalarID, string Cursors) => string.Empty;
        public double GetScalarTableBDouble(string ScalarTable, int ColumnIndex, int RowIndex) => double.NaN;
        public string GetScalarTableBString(string ScalarTable, int ColumnIndex, int RowIndex) => string.Empty;

        public void SetCursorA(string WaveformDisplayName, double CursorPosition) { }
        public void SetCursorB(string WaveformDisplayName, double CursorPosition) { }
        public void SetCursorC(string WaveformDisplayName, char CursorName, double CursorPosition) { }

        public double GetCursorA(string WaveformDisplayName) => double.NaN;
        public double GetCursorB(string WaveformDisplayName) => double.NaN;
        public double GetCursorC(string WaveformDisplayName, char CursorName) => double.NaN;

        /// <summary>
        /// No devices, so loops bounded by this count run zero times.
        /// </summary>
        public int GetNrOfDevices() => 0;

        /// <summary>
        /// 0 for every deviceIx, valid or not.
        /// </summary>
        public int GetNrOfBoards(int deviceIx) => 0;

        public int GetNrOfInputs(int deviceIx, int boardAddress) => 0;

        /// <summary>
        /// NaN, the same result the interface gives for a parameter that cannot be found.
        /// </summary>
        public double GetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter) => double.NaN;

        public void SetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter, double value) { }

        /// <summary>
        /// Empty string, the same result the interface gives for a missing attribute.
        /// </summary>
        public string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key) => string.Empty;

        public void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value) { }

        public void StartCalculation() { }
        /// <summary>
        /// Returns at once even when waitForCalculation is true.
        /// </summary>
        public void StartCalculation(bool waitForCalculation) { }

        public void StopCalculation() { }

        public void Snapshot() { }
        public void Snapshot(string name) { }
        public void Snapshot(string name, string FilePath) { }

        public double GetVariableValue(string name) => double.NaN;

        /// <summary>
        /// Null for any device and board, so callers reading BoardClass or other properties must
        /// handle a missing board.
        /// </summary>
        public BoardInformation GetBoardInfo(int deviceNr, int boardNr) => null;

        public void SetAxisScaling(string displayName, int areaIndex, int axisIndex, string formula) { }

        public int GetTriggerState(int clusterNr)
        {
            // Returns -1, which is none of the 0 to 3 trigger states the interface lists.
            return -1;
        }
    }
}
