using System;
using System.Collections.Generic;

using Solrilor.Utils;
using System.Runtime.InteropServices;

namespace Tpc5FileSaverIfc
{
    /// <summary>
    /// Recording settings for channels.
    /// </summary>
    public enum RecordingSetting
    {
        /// <summary>
        /// Member order sets the numeric values, so new members go at the end to keep existing
        /// values stable across the remote boundary.
        /// </summary>
        SamplingRate,
        BlockLength,
        TriggerDelay,
        InputMode,
        Range,
        Offset,
        TriggerMode,
        YFactor,
        YConstant,
        NumberOfBlocks
    };

    /// <summary>
    /// Values are set explicitly and are passed as the int ScalarID of the scalar table calls, so
    /// existing numbers must not change.
    /// </summary>
    public enum SFuncID
    {   None= 0,
        Minimum= 1,
        Maximum= 2,
        Text= 3,
        TMin= 4,
        TMax= 5,
        TTrigger= 6,
        Peak_Peak= 7,
        Abs_Max= 8,
        Frequency= 9,
        FundamentalPower= 10,
        Period= 11,
        NumPeriods= 12,
        Slope= 13,
        Slope_LinearRegression= 14,
        Rise_Fall_time= 15,
        Settling_time= 16,
        OverFlow= 17,
        UnderFlow= 18,
        Overshoot_pos= 19,
        Overshoot_neg= 20,
        Pulse_Width_pos= 21,
        Pulse_Width_neg= 22,
        Duty_Cycle= 23,
        RMS= 24,
        RMS_Period= 25,
        Mean= 26,
        Mean_Period= 27,
        Rect= 28,
        Rect_Period= 29,
        Energy= 30,
        Area= 31,
        Phase= 32,
        Cos_phi= 33,
        Power_Factor= 34,
        Crest_Factor= 35,
        Crest_Factor_Period= 36,
        Total_Harmonic_Distortion= 37,
        TxLeft= 38,
        TxRight= 39,
        Cadence= 40,
        Velocity= 41,
        Delta= 42,
        DeltaT= 43,
        Cursor_Readout= 44,
        Cursor_Position= 45,
        Cursor_Difference_Value= 46,
        Cursor_Difference_Position= 47,
        Cursor_Ratio= 48,
        NumBlocks= 49,
        NumTriggers= 50,
        RightmostValue= 51,
        ApparentPower= 52,
        RealPower= 53,
        ReactivePower= 54,
        StdDev= 55,
        StdDev_Period= 56,
        Cursor_Position_FFT= 57,
        Cursor_Difference_Position_FFT= 58,
        /// <summary>
        /// The trailing comma is legal in C#, so a new member can follow without changing this
        /// line.
        /// </summary>
        Cursor_FrqAtMax_FFT = 59,
    }

    /// <summary>
    /// Interface that the remote service must implement.
    /// </summary>
    [ComVisible(false)]
    public interface ITpc5FileSaverRemoteService
    {
        /// <summary>
        /// Saves a tpc5 file with the specified filename containing the specified channel numbers.
        /// </summary>
        /// <param name="fileName">Name of file to save to.</param>
        /// <param name="channels">A string containing of the channel numbers to save to the file, separated by comma.</param>
        /// <returns>0 for successful operation, 1 if no data in buffer, 2 if no open file, &lt; 0 if something went wrong.</returns>
        long SaveTpc5File(string fileName, string channels);

        /// <summary>
        /// Saves a tpc5 file with the specified filename containing the specified channel numbers. Use this method if you want to define the limitations for blocks and time axis. If missing parameters take care, that they are set to -1 or -1.0. Use 0 to save all blocks to the left in comparison with the starting point.
        /// </summary>
        /// <param name="fileName">Name of file to save to.</param>
        /// <param name="channels">A string containing of the channel numbers to save to the file, separated by comma.</param>
        /// <param name="blkMin">Defines the minimum number of blocks to be saved. </param>
        /// <param name="blkMax">Defines the maximum number of blocks to be saved. </param>
        /// <param name="timeMin">Defines the minimum time which will be saved based on the starting point of the blocks. !!Please make sure that you put the unit of seconds!!</param>
        /// <param name="timeMax">Defines the maximum time which will be saved based on the starting point of the blocks. !!Please make sure that you put the unit of seconds!!</param>
        /// <returns>0 for successful operation, 1 if no data in buffer, 2 if no open file, &lt; 0 if something went wrong.</returns>
        long SaveTpc5File(string fileName, string channels, int blkMin, int blkMax, double timeMin, double timeMax);

        /// <summary>
        /// Adds data reduction of the given type and factor to the block and time limited save; the
        /// return codes are presumably the same as for the other overloads.
        /// </summary>
        long SaveTpc5File(string fileName, string channels, int blkMin, int blkMax, double timeMin, double timeMax, DataReductionType dataReductionType, int dataReductionFactor);

        /// <summary>
        /// Adds a custom log entry to the recording log.
        /// </summary>
        /// <param name="time">Time of log entry.</param>
        /// <param name="text">Log entry text.</param>
        /// <returns>True.</returns>
        bool AddRecordingLogEntry(DateTime time, string text);

        /// <summary>
        /// Adds a custom log attribute to the recording log.
        /// </summary>
        /// <param name="name">Name of log attribute.</param>
        /// <param name="text">Log attribute text.</param>
        /// <returns>True.</returns>
        bool AddRecordingLogAttribute(string name, string text);

        /// <summary>
        /// Reads the attributes of the recording log in the named file as name to text pairs.
        /// </summary>
        IDictionary<string, string> GetRecordingLogAttributes(string filename);

        /// <summary>
        /// Returns the status of the UnsavedFilesWarningFlag.
        /// </summary>
        /// <returns>True if the warning for unsaved files is off.</returns>
        bool GetUnsavedFilesWarningFlag();

        /// <summary>
        /// Loads a layout file.
        /// </summary>
        /// <param name="fileName">Name of file to load.</param>
        /// <returns>True if successful.</returns>
        bool LoadLayoutFile(string fileName);

        ///<summary>
        ///  Saves the current session layout to a file.
        ///</summary>
        /// <param name="fileName">Name of file to write.</param>
        /// <returns>True if successful.</returns>
        bool WriteLayoutFile(string fileName);

        /// <summary>
        /// Load settings from file.
        /// </summary>
        /// <param name="fileName">Name of settings file to load.</param>
        /// <returns>True if successful.</returns>
        bool LoadSettingsFile(string fileName);

        /// <summary>
        /// Save settings to file.
        /// </summary>
        /// <param name="fileName">Name of file to write.</param>
        /// <returns>True if successful.</returns>
        bool WriteSettingsFile(string fileName);

        /// <summary>
        /// Loads a formula file.
        /// </summary>
        /// <param name="fileName">Name of file to load.</param>
        /// <returns>True if successful.</returns>
        bool LoadFormulaFile(string fileName);

        /// <summary>
        /// Loads a loop file.
        /// </summary>
        /// <param name="fileName">Name of loop file to load.</param>
        /// <returns>True if successful.</returns>
        bool LoadAutoSequenceFile(string fileName);

        /// <summary>
        /// Loads an experiment.
        /// </summary>
        /// <param name="path">Absolute path to experiment.</param>
        /// <returns>True if successful.</returns>
        bool LoadExperiment(string path);

        /// <summary>
        /// Loads an experiment set from an experiment set file.
        /// </summary>
        /// <param name="filepath">Absolute path to experimentset file.</param>
        /// <returns>True if successful.</returns>
        bool LoadExperimentSet(string filepath);

        /// <summary>
        /// Saves the experiment set
        /// </summary>
        /// <returns>True if successful.</returns>
        bool SaveExperimentSet();

        /// <summary>
        /// Gets the path used when saving experiment data.
        /// </summary>
        /// <returns>The current experiment path .</returns>
        string GetExperimentPath();

        /// <summary>
        /// Assigns the full pathname of the experiment set configuration file.
        /// </summary>
        /// <returns>Full pathname of the experiment set configuration file.</returns>
        string GetExperimentSetFilepath();

        /// <summary>
        /// Returns the trigger state of the selected anti jock up cluster.
        /// </summary>
        /// <param name="clusterNr">Cluster number, 1-3.</param>
        /// <returns>0 if there is a clock up condition, 1 if Channel A is active, 2 if Channel B is active and 3 if no clock up condition is present.</returns>
        int GetTriggerState(int clusterNr);

        /// <summary>
        /// Sets the compression level.
        /// </summary>
        /// <param name="level">Compression level from 0 to 9. 0 is no compression and 9 is maximum compression.</param>
        void SetCompression(int level);

        /// <summary>
        /// Saves the log of the most recent recording to a file.
        /// </summary>
        /// <param name="filename">Name of file.</param>
        bool SaveRecordingLog(string filename);

        /// <summary>
        /// Sets the recording mode of a device.
        /// </summary>
        /// <param name="device">The index of the device.</param>
        /// <param name="mode">The recording mode.</param>
        void SetRecordingMode(int device, int mode);

        /// <summary>
        /// Executes a system command.
        /// </summary>
        /// <param name="command">The system command.</param>
        void ExecuteSystemCommand(int command);

        /// <summary>
        /// Gets the recording state.
        /// </summary>
        int GetRecordingState();

        /// <summary>
        /// Waits for the recording to finish.
        /// </summary>
        void WaitForEndOfRecording();

        /// <summary>
        /// Sets recording settings for a channel that are applicable when starting a new recording. Only applicable if active channel mapping is enabled.
        /// </summary>
        void SetRecordingSetting(int deviceNr, int boardNr, int inputNr, RecordingSetting setting, object value);

        /// <summary>
        /// Gets recording settings for a channel that are applicable when starting a new recording. Only applicable if active channel mapping is enabled.
        /// </summary>
        object GetRecordingSetting(int deviceNr, int boardNr, int inputNr, RecordingSetting setting);

        /// <summary>
        /// Gets recorded data from buffer.
        /// </summary>
        /// <param name="deviceNr">The index of the device.</param>
        /// <param name="boardNr">The address of the board.</param>
        /// <param name="inputNr">The number of the input.</param>
        /// <param name="blockNr">The block number.</param>
        /// <param name="startSample">The first sample to get.</param>
        /// <param name="nrOfSamples">The number of samples to get.</param>
        /// <returns>A vector containing the specified data.</returns>
        double[] GetData(int deviceNr, int boardNr, int inputNr, int blockNr, long startSample, int nrOfSamples);

        /// <summary>
        /// Gets recorded data from file.
        /// </summary>
        /// <param name="filePath">Absolut path to the file.</param>
        /// <param name="channelNr">The input number + 1.</param>
        /// <param name="blockNr">Block number.</param>
        /// <param name="startSample">The first sample to get.</param>
        /// <param name="nrOfSamples">The number of samples to get.</param>
        /// <returns>A vector containing the specified data.</returns>
        double[] GetFileData(string filePath, int channelNr, int blockNr, long startSample, int nrOfSamples);

        /// <summary>
        /// Gets the length of the given block of a channel in a file in seconds.
        /// </summary>
        /// <param name="filePath">Absolut path to the file.</param>
        /// <param name="channelNr">The input number + 1.</param>
        /// <param name="blockNr">The block number.</param>
        /// <returns>Length of the block in seconds.</returns>
        double GetLength(string filePath, int channelNr, int blockNr);

        /// <summary>
        /// Gets the number of blocks of a channel in a file.
        /// </summary>
        /// <param name="filePath">Absolut path to the file.</param>
        /// <param name="channelNr">The input number + 1.</param>
        /// <returns>The number of blocks for the channel in the file.</returns>
        int GetNrOfBlocks(string filePath, int channelNr);

        /// <summary>
        /// Gets the number of channels in a file.
        /// </summary>
        /// <param name="filePath">Absolut path to the file.</param> 
        /// <returns>The number of channels in the file.</returns>
        int GetNrOfChannels(string filePath);

        /// <summary>
        /// Gets a scalar value from the A table in the Report tool. Gets a component from the A-scalar-table using waveform display name and the function ID.
        /// </summary>
        /// <param name="ScalarTable">Text A (0)/Text B (1)/Text C(2).</param>
        /// <param name="TraceName">Waveform display name.</param>
        /// <param name="ScalarID">Function ID (ScalarFunc enum).</param>
        /// <param name="Cursors">Call with eScalarCursors0A, eScalarCursors1A, eScalarCursorsAAB, eScalarCursors0AFFT, eScalarCursors1AFFT.</param>
        /// <returns>The scalar value.</returns>
        double GetScalarTableADouble(string ScalarTable, string TraceName, int ScalarID, string Cursors);
        /// <summary>
        /// Gets a scalar value from the A table in the Report tool. Gets a component from the A-scalar-table using waveform display name and the function ID.
        /// </summary>
        /// <param name="ScalarTable">Text A (0)/Text B (1)/Text C(2).</param>
        /// <param name="TraceName">Waveform display name.</param>
        /// <param name="ScalarID">Function ID (ScalarFunc enum).</param>
        /// <param name="Cursors">Call with eScalarCursors0A, eScalarCursors1A, eScalarCursorsAAB, eScalarCursors0AFFT, eScalarCursors1AFFT.</param>
        /// <returns>The scalar value.</returns>
        string GetScalarTableAString(string ScalarTable, string TraceName, int ScalarID, string Cursors);
        /// <summary>
        /// Gets a scalar value from the A table in the Report tool. Gets a component from the A-scalar-table using column and row indexes.
        /// </summary>
        /// <param name="ScalarTable">Text A (0)/Text B (1)/Text C(2).</param>
        /// <param name="ColumnIndex">Column index.</param>
        /// <param name="RowIndex">Row index.</param>
        /// <returns>The scalar value.</returns>
        double GetScalarTableADouble(string ScalarTable, int ColumnIndex, int RowIndex);
        /// <summary>
        /// Gets a scalar value from the A table in the Report tool. Gets a component from the A-scalar-table using column and row indexes.
        /// </summary>
        /// <param name="ScalarTable">Text A (0)/Text B (1)/Text C(2).</param>
        /// <param name="ColumnIndex">Column index.</param>
        /// <param name="RowIndex">Row index.</param>
        /// <returns>The scalar value.</returns>
        string GetScalarTableAString(string ScalarTable, int ColumnIndex, int RowIndex);

        /// <summary>
        /// Gets a scalar value from the B table in the Report tool. Gets a component from the B-scalar-table using waveform display name and the function ID.
        /// </summary>
        /// <param name="ScalarTable">Text A (0)/Text B (1)/Text C(2).</param>
        /// <param name="TraceName">Instrumentation or arithmetic waveform display name.</param>
        /// <param name="ScalarID">Function ID (ScalarFunc enum).</param>
        /// <param name="Cursors">Call with eScalarCursors0A, eScalarCursors1A, eScalarCursorsAAB, eScalarCursors0AFFT, eScalarCursors1AFFT or eScalarCursorsBAB.</param>
        /// <returns>The scalar value.</returns>
        double GetScalarTableBDouble(string ScalarTable, string TraceName, int ScalarID, string Cursors);
        /// <summary>
        /// Gets a scalar value from the B table in the Report tool. Gets a component from the B-scalar-table using waveform display name and the function ID.
        /// </summary>
        /// <param name="ScalarTable">Text A (0)/Text B (1)/Text C(2).</param>
        /// <param name="TraceName">Instrumentation or arithmetic waveform display name.</param>
        /// <param name="ScalarID">Function ID (ScalarFunc enum).</param>
        /// <param name="Cursors">Call with eScalarCursors0A, eScalarCursors1A, eScalarCursorsAAB, eScalarCursors0AFFT, eScalarCursors1AFFT or eScalarCursorsBAB.</param>
        /// <returns>The scalar value.</returns>
        string GetScalarTableBString(string ScalarTable, string TraceName, int ScalarID, string Cursors);
        /// <summary>
        /// Gets a scalar value from the B table in the Report tool. Gets a component from the B-scalar-table using column and row indexes.
        /// </summary>
        /// <param name="ScalarTable">Text A (0)/Text B (1)/Text C(2).</param>
        /// <param name="ColumnIndex">Column index.</param>
        /// <param name="RowIndex">Row index.</param>
        /// <returns>The scalar value.</returns>
        double GetScalarTableBDouble(string ScalarTable, int ColumnIndex, int RowIndex);
        /// <summary>
        /// Gets a scalar value from the B table in the Report tool. Gets a component from the B-scalar-table using column and row indexes.
        /// </summary>
        /// <param name="ScalarTable">Text A (0)/Text B (1)/Text C(2).</param>
        /// <param name="ColumnIndex">Column index.</param>
        /// <param name="RowIndex">Row index.</param>
        /// <returns>The scalar value.</returns>
        string GetScalarTableBString(string ScalarTable, int ColumnIndex, int RowIndex);

        /// <summary>
        /// Sets the Cursor position for cursor A in a waveform display.
        /// </summary>
        /// <param name="WaveformDisplayName">Waveform display name.</param>
        /// <param name="CursorPosition">Position.</param>
        void SetCursorA(string WaveformDisplayName, double CursorPosition);

        /// <summary>
        /// Sets the Cursor position for cursor B in a waveform display.
        /// </summary>
        /// <param name="WaveformDisplayName">Waveform display name.</param>
        /// <param name="CursorPosition">Position.</param>
        void SetCursorB(string WaveformDisplayName, double CursorPosition);

        /// <summary>
        /// Sets the Cursor position for cursor C in a waveform display.
        /// </summary>
        /// <param name="WaveformDisplayName">Waveform display name.</param>
        /// <param name="CursorName">Cursor name. Use '1'-'9' for Y-cursors and 'X'/'Y' for X-/Y-position cursors.</param>
        /// <param name="CursorPosition">Position.</param>
        void SetCursorC(string WaveformDisplayName, char CursorName, double CursorPosition);

        /// <summary>
        /// Gets the Cursor position for cursor A in a waveform display.
        /// </summary>
        /// <param name="WaveformDisplayName">Waveform display name.</param>
        /// <returns>Cursor position.</returns>
        double GetCursorA(string WaveformDisplayName);

        /// <summary>
        /// Gets the Cursor position for cursor B in a waveform display.
        /// </summary>
        /// <param name="WaveformDisplayName">Waveform display name.</param>
        /// <returns>Cursor position.</returns>
        double GetCursorB(string WaveformDisplayName);

        /// <summary>
        /// Gets the Cursor position for cursor C in a waveform display.
        /// </summary>
        /// <param name="WaveformDisplayName">Waveform display name.</param>
        /// <param name="CursorName">Cursor name. Use '1'-'9' for Y-cursors and 'X'/'Y' for X-/Y-position cursors.</param>
        /// <returns>Cursor position.</returns>
        double GetCursorC(string WaveformDisplayName, char CursorName);

        /// <summary>
        /// Gets the number of connected devices.
        /// </summary>
        /// <returns>Number of connected devices. </returns>
        int GetNrOfDevices();

        /// <summary>
        /// Gets the number of boards of a device.
        /// </summary>
        /// <param name="deviceIx">Device index.</param>
        /// <returns>The number of boards of the device, -1 if not valid deviceIx.</returns>
        int GetNrOfBoards(int deviceIx);

        /// <summary>
        /// Gets the number of inputs of a board.
        /// </summary>
        /// <param name="deviceIx">Device index.</param>
        /// <param name="boardAddress">Board address.</param>
        /// <returns>The number of inputs of the board, -1 if not valid deviceIx or boardAddress.</returns>
        int GetNrOfInputs(int deviceIx, int boardAddress);

        /// <summary>
        /// Gets the value of a parameter.
        /// </summary>
        /// <param name="deviceIx">Device index.</param>
        /// <param name="boardAddress">Board address.</param>
        /// <param name="inputNumber">Input number.</param>
        /// <param name="parameter">Parameter.</param>
        /// <returns>The parameter value. Returns NaN if not the parameter could not be found.</returns>
        double GetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter);

        /// <summary>
        /// Sets the value of a parameter.
        /// </summary>
        /// <param name="deviceIx">Device index.</param>
        /// <param name="boardAddress">Board address.</param>
        /// <param name="inputNumber">Input number.</param>
        /// <param name="parameter">Parameter.</param>
        /// <param name="value">Parameter value.</param>
        void SetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter, double value);

        /// <summary>
        /// Gets an attribute value.
        /// </summary>
        /// <param name="deviceIx">Device index.</param>
        /// <param name="boardAddress">Board address.</param>
        /// <param name="inputNumber">Input number.</param>
        /// <param name="key">Attribute name (see the Channel node's Attributes section in the settings file).</param>
        /// <returns>The attribute value as a string. If the attribute doesn't exist an empty string is returned.</returns>
        string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key);

        /// <summary>
        /// Sets an attribute value.
        /// </summary>
        /// <param name="deviceIx">The device index.</param>
        /// <param name="boardAddress">The board address.</param>
        /// <param name="inputNumber">The input number.</param>
        /// <param name="key">The attribute name (see the Channel node's Attributes section in the settings file).</param>
        /// <param name="value">The attribute value.</param>
        void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value);

        /// <summary>
        /// Starts the calculation of the math results.
        /// </summary>
        void StartCalculation();

        /// <summary>
        /// Starts the calculation of the math results possibly waiting for the calculation to finnish. If waitForCalculation is set to true the calling thread is suspended until the calculation is finished.
        /// </summary>
        /// <param name="waitForCalculation">Set to true to wait for the calculation to finish or false to return immediately</param>
        void StartCalculation(bool waitForCalculation);

        /// <summary>
        /// Stops the calculation of the math results.
        /// </summary>
        void StopCalculation();

        /// <summary>
        /// Takes a snapshot. The output filename MemSnapResult-dot-ArithmeticResult is generated automatically.
        /// </summary>
        void Snapshot();

        /// <summary>
        /// Takes a snapshot. Using PeakTool or Report tool the arithmetic result should be visible.
        /// </summary>
        /// <param name="name">Result name.</param>
        void Snapshot(string name);

        /// <summary>
        /// Takes a snapshot and writes it to /'path/to/User/name.arihmeticResult'.
        /// </summary>
        /// <param name="name">Result name.</param>
        /// <param name="FilePath">Absolute path to the file.</param>
        void Snapshot(string name, string FilePath);

        /// <summary>
        /// Get variable value.
        /// </summary>
        /// <param name="name">name of variable.</param>
        /// <returns>value</returns>
        double GetVariableValue(string name);

        BoardInformation GetBoardInfo(int deviceNr, int boardNr);

        /// <summary>
        /// Sets the scaling of one axis in one area of a named display from a formula string.
        /// </summary>
        void SetAxisScaling(string displayName, int areaIndex, int axisIndex, string formula);
    }

    /// <summary>
    /// Tpc5FileSaverRemoteServiceException represents the exception that is thrown when Tpc5FileSaverRemoteServiceHost catches some kind of an exception which can not be passed on to the Tpc5FileSaverRemoteServiceProxy.
    /// </summary>
    [Serializable]
    public class Tpc5FileSaverRemoteServiceException : Exception
    {
        /// <summary>
        /// Needed for deserialization, so the exception can cross a serialization boundary.
        /// </summary>
        protected Tpc5FileSaverRemoteServiceException(
          System.Runtime.Serialization.SerializationInfo info,
          System.Runtime.Serialization.StreamingContext ctxt)
            : base(info, ctxt) { }

        /// <summary>
        /// Constructor taking the exception that caused this exception.
        /// </summary>
        /// <param name="exc"></param>
        public Tpc5FileSaverRemoteServiceException(Exception exc)
            : base(string.Format("Exception:{0}, Message:{1}", exc.GetType().Name, exc.Message))
        {
        }
    }
}
