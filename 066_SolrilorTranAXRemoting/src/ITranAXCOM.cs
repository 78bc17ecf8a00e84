/*
 * Declares the COM-facing contract of the remoting bridge: a set of numbered codes, a dual
 * interface whose methods TranAXRemoting forwards to a remote service, and a board description
 * interface that one of those methods returns. Each interface member carries a fixed DispId, which
 * is the number late-bound clients such as scripting hosts use to call it, while early-bound
 * clients go through the vtable in declaration order. Callers normally call SetHost first and then
 * use the load, recording, data, cursor and calculation methods. In the implementing class the
 * calls share no state except the host set by SetHost.
 */
using System.Runtime.InteropServices;

namespace Solrilor.TranAX.Remoting
{
    /// <summary>
    /// Values follow declaration order starting at None = 0, so Minimum is 1, Maximum is 2,
    /// Peak_Peak is 7 and Cursor_FrqAtMax_FFT is 59. Inserting or reordering a member shifts every
    /// later number for anything that stores or exchanges these values as plain integers.
    /// </summary>
    public enum SFuncID
    {
        None = 0,

        Minimum,
        Maximum,
        Text,
        TMin,
        TMax,
        TTrigger,

        Peak_Peak,
        Abs_Max,

        Frequency,
        FundamentalPower,
        Period,
        NumPeriods,
        Slope,
        Slope_LinearRegression,
        Rise_Fall_time,
        Settling_time,
        OverFlow,
        UnderFlow,
        Overshoot_pos,
        Overshoot_neg,
        Pulse_Width_pos,
        Pulse_Width_neg,
        Duty_Cycle,

        RMS,
        RMS_Period,
        Mean,
        Mean_Period,
        Rect,
        Rect_Period,
        Energy,
        Area,
        Phase,
        Cos_phi,
        Power_Factor,
        Crest_Factor,
        Crest_Factor_Period,
        Total_Harmonic_Distortion,
        TxLeft,
        TxRight,
        Cadence,
        Velocity,
        Delta,
        DeltaT,

        Cursor_Readout,
        Cursor_Position,
        Cursor_Difference_Value,
        Cursor_Difference_Position,
        Cursor_Ratio,

        NumBlocks,
        NumTriggers,
        RightmostValue,
        ApparentPower,
        RealPower,
        ReactivePower,

        StdDev,
        StdDev_Period,
        Cursor_Position_FFT,
        Cursor_Difference_Position_FFT,
        Cursor_FrqAtMax_FFT
    };
    /// <summary>
    /// A dual interface can be called through IDispatch using the DispIds below and also through
    /// its vtable. The GUID identifies the interface to COM, so changing it, a DispId or the member
    /// order breaks clients built against the registered type library.
    /// </summary>
    [GuidAttribute("A080A096-9896-4EC0-BABD-325B308D4876"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITranAXCOM
    {
        /// <summary>
        /// Only changes which endpoint later calls reach. It neither connects nor checks the host,
        /// so a bad name shows up as a failure on the next call.
        /// </summary>
        [DispId(0)]
        void SetHost(string hostName);

        /// <summary>
        /// The implementing class returns 1 when the remote operation reports success and 0
        /// otherwise. The other load, write and save methods with an int result use the same
        /// convention, as do the recording log methods.
        /// </summary>
        [DispId(1)]
        int LoadLayoutFile(string fileName);

        [DispId(2)]
        int WriteLayoutFile(string fileName);

        [DispId(3)]
        int LoadSettingsFile(string fileName);

        [DispId(4)]
        int WriteSettingsFile(string fileName);

        [DispId(5)]
        int LoadFormulaFile(string fileName);

        [DispId(6)]
        int LoadAutoSequenceFile(string fileName);

        [DispId(7)]
        int LoadExperiment(string path);

        [DispId(8)]
        void ExecuteSystemCommand(int command);

        [DispId(9)]
        int GetRecordingState();

        [DispId(10)]
        void WaitForEndOfRecording();

        [DispId(11)]
        void SetRecordingMode(int device, int mode);

        /// <summary>
        /// The implementing class returns an empty array instead of throwing when the remote read
        /// fails, whereas GetFileDataArray lets the failure reach the caller.
        /// </summary>
        [DispId(26)]
        double[] GetDataArray(int deviceNr, int boardNr, int inputNr, int blockNr, int startSample, int nrOfSamples);

        [DispId(27)] 
        double[] GetFileDataArray(string fileName, int channelNr, int blockNr, int startSample, int nrOfSamples);

        [DispId(28)]
        double GetLength(string filePath, int channelNr, int blockNr);

        [DispId(29)]
        int GetNrOfBlocks(string filePath, int channelNr);

        [DispId(30)]
        int GetNrOfChannels(string filePath);

        [DispId(31)]
        double GetScalarTableADouble(string ScalarTable, string TraceName, int ScalarID, string Cursors);

        [DispId(32)]
        string GetScalarTableAString(string ScalarTable, string TraceName, int ScalarID, string Cursors);
        /// <summary>
        /// This DispId attribute belongs to the method after the blank line, because blank lines do
        /// not detach attributes. Overloads share one name in C#, but COM names must be unique, so
        /// the type library exporter gives later overloads suffixed names such as
        /// GetScalarTableADouble_2, and each keeps its own DispId.
        /// </summary>
        [DispId(33)]

        double GetScalarTableADouble(string ScalarTable, int ColumnIndex, int RowIndex);

        [DispId(34)]
        string GetScalarTableAString(string ScalarTable, int ColumnIndex, int RowIndex);

        [DispId(35)]
        double GetScalarTableBDouble(string ScalarTable, string TraceName, int ScalarID, string Cursors);

        [DispId(36)]
        string GetScalarTableBString(string ScalarTable, string TraceName, int ScalarID, string Cursors);

        [DispId(37)]
        double GetScalarTableBDouble(string ScalarTable, int ColumnIndex, int RowIndex);

        [DispId(38)]
        string GetScalarTableBString(string ScalarTable, int ColumnIndex, int RowIndex);

        [DispId(39)]
        void SetCursorA(string WaveformDisplayName, double CursorPosition);

        [DispId(40)]
        void SetCursorB(string WaveformDisplayName, double CursorPosition);

        [DispId(41)]
        void SetCursorC(string WaveformDisplayName, string CursorName, double CursorPosition);

        [DispId(42)]
        double GetCursorA(string WaveformDisplayName);

        [DispId(43)]
        double GetCursorB(string WaveformDisplayName);

        [DispId(44)]
        double GetCursorC(string WaveformDisplayName, string CursorName);

        [DispId(45)]
        int GetNrOfDevices();

        [DispId(46)]
        int GetNrOfBoards(int deviceIx);

        [DispId(47)]
        int GetNrOfInputs(int deviceIx, int boardAddress);

        [DispId(50)]
        double GetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter);

        [DispId(51)]
        void SetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter, double value);

        [DispId(52)]
        string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key);

        [DispId(53)]
        void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value);

        [DispId(54)]
        void StartCalculation();

        [DispId(55)]
        void Snapshot();

        [DispId(56)]
        void Snapshot(string name);

        [DispId(57)]
        void Snapshot(string name, string FilePath);

        /// <summary>
        /// The double result is passed through unchanged from the remote service. The longer
        /// overloads add a block range and a time range, and then a reduction type and factor.
        /// </summary>
        [DispId(58)]
        double SaveTpc5File(string FilePath, string channels);

        [DispId(59)]
        double SaveTpc5File(string FilePath, string channels, int blkMin, int blkMax, double timeMin, double timeMax);

        /// <summary>
        /// The implementing class casts reductionType to the remote DataReductionType enum, so the
        /// integer must follow that enum's numbering.
        /// </summary>
        [DispId(60)]
        double SaveTpc5File(string FilePath, string channels, int blkMin, int blkMax, double timeMin, double timeMax, int reductionType, int dataReductionFactor);

        [DispId(61)]
        int SaveRecordingLog(string FilePath);

        [DispId(62)]
        int AddRecordingLogEntry(string time, string text);

        [DispId(63)]
        int AddRecordingLogAttribute(string name, string text);

        [DispId(64)]
        double GetVariableValue(string name);
        [DispId(65)]
        string GetExperimentPath();
        /// <summary>
        /// The implementing class returns no null here: on any failure it returns a BoardInfo whose
        /// BoardClass is -1.
        /// </summary>
        [DispId(66)]
        IBoardInfo GetBoardInfo(int deviceNr, int boardNr);
        [DispId(67)]
        void SetAxisScaling(string displayName, int areaIndex, int axisIndex, string formula);
        
        [DispId(68)]
        int LoadExperimentSet(string filepath);
        [DispId(69)]
        int SaveExperimentSet();

        [DispId(70)]
        void StartCalculation(bool waitForCalculation);
        [DispId(71)]
        void StopCalculation();
        [DispId(72)]
        string GetExperimentSetFilepath();

        [DispId(73)]
        int GetTriggerState(int clusterNr);
    }
    /// <summary>
    /// Describes one board. The setters let the implementing class fill a fresh instance, and COM
    /// clients read it through the DispIds below.
    /// </summary>
    [GuidAttribute("C7C3050E-E627-4313-A0F9-2064BF56C56F"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IBoardInfo
    {
        /// <summary>
        /// In TranAXRemoting.GetBoardInfo, -1 marks a failed lookup, and every other member is then
        /// left at its default value.
        /// </summary>
        [DispId(1)]
        int BoardClass { get; set; }

        [DispId(2)]
        string HardwareVersion { get; set; }

        [DispId(3)]
        int SerialNr { get; set; }

        [DispId(4)]
        string DriverVersion { get; set; }

        [DispId(5)]
        string FirmwareVersion { get; set; }

        [DispId(6)]
        int NumberOfInputs { get; set; }

        [DispId(7)]
        int MaxMemory { get; set; }

        [DispId(8)]
        int MaxSpeed { get; set; }

        [DispId(9)]
        bool SupportsEcrExtensions { get; set; }

        [DispId(10)]
        bool Supports16BitAveraging { get; set; }

        [DispId(11)]
        bool SupportsSlewRateTrigger { get; set; }

        [DispId(12)]
        bool SupportsPowerTrigger { get; set; }

        [DispId(13)]
        string LastFactoryCalibration { get; set; }

        [DispId(14)]
        string LastUserCalibration { get; set; }
    }
}
