using System;
using System.Collections.Generic;
using System.Threading;
using Solrilor.DataSources;
using Solrilor.GlobalRecordingLogs;
using Solrilor.HdfFiles;
using Solrilor.Plots;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Tpc5FileSaverIfc;

namespace Solrilor.TranAX
{
    /// <summary>
    /// The remote service (030's contract) that the program hosts when started with -server, so
    /// that 066's client reaches it at tcp://localhost:12668/TransAS.rem. Each call goes to what
    /// the program already has; work the program does not offer throws NotSupportedException.
    /// </summary>
    public class Tpc5FileSaverRemoteService : MarshalByRefObject, ITpc5FileSaverRemoteService
    {
        /// <summary>
        /// The one instance lives as long as the program does.
        /// </summary>
        public override object InitializeLifetimeService() => null;

        private static Input GetInput(int deviceIx, int boardAddress, int inputNumber) =>
            TpcSystemHolder.TheTpcSystem.GetInput(deviceIx, (char)('A' + boardAddress), inputNumber);

        public double GetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter) =>
            GetInput(deviceIx, boardAddress, inputNumber)?.GetParameter((Parameter)parameter) ?? double.NaN;

        /// <summary>
        /// A refused value comes back as Tpc5FileSaverRemoteServiceException (TransPCException
        /// cannot cross the remote boundary).
        /// </summary>
        public void SetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter, double value)
        {
            try
            {
                GetInput(deviceIx, boardAddress, inputNumber).SetParameter((Parameter)parameter, value);
            }
            catch (TransPCException exc)
            {
                throw new Tpc5FileSaverRemoteServiceException(exc);
            }
        }

        /// <summary>
        /// A refused command comes back as Tpc5FileSaverRemoteServiceException, as in SetParameter.
        /// </summary>
        public void ExecuteSystemCommand(int command)
        {
            try
            {
                TpcSystemHolder.TheTpcSystem.ExecuteSystemCommand((TPC_SystemCommand)command);
            }
            catch (TransPCException exc)
            {
                throw new Tpc5FileSaverRemoteServiceException(exc);
            }
        }

        public void WaitForEndOfRecording()
        {
            while (TpcSystemHolder.TheTpcSystem.IsRecording(1, 0, null))
                Thread.Sleep(100);
        }

        /// <summary>
        /// Saves the channels (033's job text, e.g. "0A1-4") as the formula function SAVE does.
        /// </summary>
        public long SaveTpc5File(string fileName, string channels)
        {
            JobDescr jobDescr = JobDescr.FromString(channels, false);
            if (!jobDescr.Success)
                return -1;
            jobDescr.MergeJobs();
            List<IDisposable> disposables = new List<IDisposable>();
            try
            {
                List<DataSourceJob> jobs = HdfHelper.PrepareDataSourceJobs(jobDescr, disposables);
                if (jobs.Count == 0)
                    return 1;
                HdfHelper.SaveFilesTPC5(jobs, fileName, null, false, HdfFormatVersion.Auto, null, null, null);
                return 0;
            }
            finally
            {
                disposables.ForEach(d => d.Dispose());
            }
        }

        /// <summary>
        /// Loads the layout on the window's thread, as the autosequence step "Load layout" does; a
        /// missing file gives one empty page with a waveform display (and false).
        /// </summary>
        public bool LoadLayoutFile(string fileName) =>
            (bool)MainWindow.Current.Invoke(new Func<bool>(() => MainWindow.Current.SaveLoad.LoadLayout(fileName, false, true, null) != null));

        /// <summary>
        /// Adds the entry to the program's recording log (020), which the recorded data is saved with.
        /// </summary>
        public bool AddRecordingLogEntry(DateTime time, string text)
        {
            MainWindow.Current.Invoke(new Action(() =>
            {
                GlobalRecordingLogHolder.RecordingLogEntries.Add(new RecordingLogEntry(time, text));
                GlobalRecordingLogHolder.RaiseLogChanged();
            }));
            return true;
        }

        /// <summary>
        /// Reads the recorded block of the input as 033's data source does (physical unit, clipped
        /// at the end of the block).
        /// </summary>
        public double[] GetData(int deviceNr, int boardNr, int inputNr, int blockNr, long startSample, int nrOfSamples)
        {
            RecordedDataBlock block = GetInput(deviceNr, boardNr, inputNr).RecordedBlocks[blockNr];
            return block.GetData(startSample, (int)Math.Max(0, Math.Min(nrOfSamples, block.TMetaData.BlockLength - startSample)), DataType.PhysicalUnit);
        }

        /// <summary>
        /// Runs on the window's thread with the waveform display of that title on the pages; a
        /// display that does not exist gives none (cursor reads NaN, as 030's mock says).
        /// </summary>
        private static T OnDisplay<T>(string name, Func<WaveformDisplay, T> func, T none) =>
            (T)MainWindow.Current.Invoke(new Func<T>(() =>
            {
                WaveformDisplay display = MainWindow.Current.Skeleton.GetWaveformDisplayByName(name);
                return display == null ? none : func(display);
            }));

        private static double GetCursor(string name, bool cursorA) => OnDisplay(name, display =>
        {
            display.GetCrsPositions(out double crsA, out double crsB);
            return cursorA ? crsA : crsB;
        }, double.NaN);

        public double GetCursorA(string WaveformDisplayName) => GetCursor(WaveformDisplayName, true);
        public double GetCursorB(string WaveformDisplayName) => GetCursor(WaveformDisplayName, false);

        public void SetCursorA(string WaveformDisplayName, double CursorPosition) =>
            OnDisplay(WaveformDisplayName, display => { display.SetCursorA(CursorPosition); return true; }, false);

        public void SetCursorB(string WaveformDisplayName, double CursorPosition) =>
            OnDisplay(WaveformDisplayName, display => { display.SetCursorB(CursorPosition); return true; }, false);

        public long SaveTpc5File(string fileName, string channels, int blkMin, int blkMax, double timeMin, double timeMax) => throw new NotSupportedException();
        public long SaveTpc5File(string fileName, string channels, int blkMin, int blkMax, double timeMin, double timeMax, DataReductionType dataReductionType, int dataReductionFactor) => throw new NotSupportedException();
        public bool AddRecordingLogAttribute(string name, string text) => throw new NotSupportedException();
        public IDictionary<string, string> GetRecordingLogAttributes(string filename) => throw new NotSupportedException();
        public bool GetUnsavedFilesWarningFlag() => throw new NotSupportedException();
        public bool WriteLayoutFile(string fileName) => throw new NotSupportedException();
        public bool LoadSettingsFile(string fileName) => throw new NotSupportedException();
        public bool WriteSettingsFile(string fileName) => throw new NotSupportedException();
        public bool LoadFormulaFile(string fileName) => throw new NotSupportedException();
        public bool LoadAutoSequenceFile(string fileName) => throw new NotSupportedException();
        public bool LoadExperiment(string path) => throw new NotSupportedException();
        public bool LoadExperimentSet(string filepath) => throw new NotSupportedException();
        public bool SaveExperimentSet() => throw new NotSupportedException();
        public string GetExperimentPath() => throw new NotSupportedException();
        public string GetExperimentSetFilepath() => throw new NotSupportedException();
        public int GetTriggerState(int clusterNr) => throw new NotSupportedException();
        public void SetCompression(int level) => throw new NotSupportedException();
        public bool SaveRecordingLog(string filename) => throw new NotSupportedException();
        public void SetRecordingMode(int device, int mode) => throw new NotSupportedException();
        public int GetRecordingState() => throw new NotSupportedException();
        public void SetRecordingSetting(int deviceNr, int boardNr, int inputNr, RecordingSetting setting, object value) => throw new NotSupportedException();
        public object GetRecordingSetting(int deviceNr, int boardNr, int inputNr, RecordingSetting setting) => throw new NotSupportedException();
        public double[] GetFileData(string filePath, int channelNr, int blockNr, long startSample, int nrOfSamples) => throw new NotSupportedException();
        public double GetLength(string filePath, int channelNr, int blockNr) => throw new NotSupportedException();
        public int GetNrOfBlocks(string filePath, int channelNr) => throw new NotSupportedException();
        public int GetNrOfChannels(string filePath) => throw new NotSupportedException();
        public double GetScalarTableADouble(string ScalarTable, string TraceName, int ScalarID, string Cursors) => throw new NotSupportedException();
        public string GetScalarTableAString(string ScalarTable, string TraceName, int ScalarID, string Cursors) => throw new NotSupportedException();
        public double GetScalarTableADouble(string ScalarTable, int ColumnIndex, int RowIndex) => throw new NotSupportedException();
        public string GetScalarTableAString(string ScalarTable, int ColumnIndex, int RowIndex) => throw new NotSupportedException();
        public double GetScalarTableBDouble(string ScalarTable, string TraceName, int ScalarID, string Cursors) => throw new NotSupportedException();
        public string GetScalarTableBString(string ScalarTable, string TraceName, int ScalarID, string Cursors) => throw new NotSupportedException();
        public double GetScalarTableBDouble(string ScalarTable, int ColumnIndex, int RowIndex) => throw new NotSupportedException();
        public string GetScalarTableBString(string ScalarTable, int ColumnIndex, int RowIndex) => throw new NotSupportedException();
        public void SetCursorC(string WaveformDisplayName, char CursorName, double CursorPosition) => throw new NotSupportedException();
        public double GetCursorC(string WaveformDisplayName, char CursorName) => throw new NotSupportedException();
        public int GetNrOfDevices() => throw new NotSupportedException();
        public int GetNrOfBoards(int deviceIx) => throw new NotSupportedException();
        public int GetNrOfInputs(int deviceIx, int boardAddress) => throw new NotSupportedException();
        public string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key) => throw new NotSupportedException();
        public void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value) => throw new NotSupportedException();
        public void StartCalculation() => throw new NotSupportedException();
        public void StartCalculation(bool waitForCalculation) => throw new NotSupportedException();
        public void StopCalculation() => throw new NotSupportedException();
        public void Snapshot() => throw new NotSupportedException();
        public void Snapshot(string name) => throw new NotSupportedException();
        public void Snapshot(string name, string FilePath) => throw new NotSupportedException();
        public double GetVariableValue(string name) => throw new NotSupportedException();
        public BoardInformation GetBoardInfo(int deviceNr, int boardNr) => throw new NotSupportedException();
        public void SetAxisScaling(string displayName, int areaIndex, int axisIndex, string formula) => throw new NotSupportedException();
    }
}
