/*
 * Exposes a COM-creatable class that turns each ITranAXCOM call into a call on a .NET Remoting
 * proxy for ITpc5FileSaverRemoteService, built from the TCP URL held in _url. SetHost rewrites
 * that URL, and because every method fetches a new proxy, the change applies from the next call
 * on. Most methods pass arguments and results straight through. Boolean results become 1 or 0 for
 * COM clients, recording settings are routed through one generic setter and getter, and a few
 * methods catch failures and return sentinel values. BoardInfo is a plain holder that GetBoardInfo
 * fills from the remote BoardInformation.
 */
using System;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;


using System.Net.Sockets;
using System.Runtime.Remoting;
using Tpc5FileSaverIfc;

using Solrilor.Utils;

namespace Solrilor.TranAX.Remoting
{
    /// <summary>
    /// With ClassInterfaceType.None, COM clients see only the members of ITranAXCOM. The public
    /// recording-setting helpers below that are not in that interface can be reached only by .NET
    /// callers.
    /// </summary>
    [GuidAttribute("75A0969F-F9C2-4E50-83B8-07231E312A0A"), ClassInterface(ClassInterfaceType.None)]
    public class TranAXRemoting : ITranAXCOM
    {
        /// <summary>
        /// The only mutable state. It defaults to an endpoint on the local machine and is replaced
        /// by SetHost. Nothing synchronizes it, so a SetHost racing with other calls may be seen by
        /// some of them and not by others.
        /// </summary>
        private string _url = "tcp://localhost:12668/TransAS.rem";
        public TranAXRemoting()
        {
        }

        /// <summary>
        /// Activator.GetObject only builds a transparent proxy and does not contact the server. A
        /// wrong host or a stopped service therefore surfaces as an exception from the forwarded
        /// call, not here. A new proxy is created for every call, so no connection object has to be
        /// kept or reset after SetHost.
        /// </summary>
        private ITpc5FileSaverRemoteService GetRemoteService()
        {
            return (ITpc5FileSaverRemoteService)Activator.GetObject(typeof(ITpc5FileSaverRemoteService), this._url);
        }

        public void SetHost(string hostName)
        {
            // Only the scheme and the object URI are added around hostName, so the value must
            // carry its own port. For example, "name:12668" gives the same form as the default,
            // while a bare host name yields a URL with no port.
            this._url = "tcp://" + hostName + "/TransAS.rem";
        }

        #region ITranAXCOM MEMBERS
        public int LoadLayoutFile(string fileName)
        {
            // Exceptions from the remote call are not caught here and reach the COM client as a
            // failed call. Only a false result is mapped to 0.
            if (!GetRemoteService().LoadLayoutFile(fileName))
                return 0;
            else
                return 1;
        }
        public int WriteLayoutFile(string fileName)
        {
            if (!GetRemoteService().WriteLayoutFile(fileName))
                return 0;
            else
                return 1;
        }
        public int LoadSettingsFile(string fileName)
        {
            if (!GetRemoteService().LoadSettingsFile(fileName))
                return 0;
            else
                return 1;
        }
        public int WriteSettingsFile(string fileName)
        {
            if (!GetRemoteService().WriteSettingsFile(fileName))
                return 0;
            else
                return 1;
        }
        public int LoadFormulaFile(string fileName)
        {
            if (!GetRemoteService().LoadFormulaFile(fileName))
                return 0;
            else
                return 1;
        }
        public int LoadAutoSequenceFile(string fileName)
        {
            if (!GetRemoteService().LoadAutoSequenceFile(fileName))
                return 0;
            else
                return 1;
        }
        public int LoadExperiment(string fileName)
        {
            if (!GetRemoteService().LoadExperiment(fileName))
                return 0;
            else
                return 1;
        }
        public int LoadExperimentSet(string filepath)
        {
            if (!GetRemoteService().LoadExperimentSet(filepath))
                return 0;
            else
                return 1;
        }
        public int SaveExperimentSet()
        {
            if (!GetRemoteService().SaveExperimentSet())
                return 0;
            else
                return 1;
        }

        public double SaveTpc5File(string FilePath, string channels)
        {
            return GetRemoteService().SaveTpc5File(FilePath, channels);
        }
        public double SaveTpc5File(string FilePath, string channels, int blkMin, int blkMax, double timeMin, double timeMax)
        {
            return GetRemoteService().SaveTpc5File(FilePath, channels, blkMin, blkMax, timeMin, timeMax);
        }
        public double SaveTpc5File(string FilePath, string channels, int blkMin, int blkMax, double timeMin, double timeMax, int reductionType, int dataReductionFactor)
        {
            // A C# enum cast accepts any int without a range check, so the value reaches the
            // remote side unchanged even if DataReductionType has no member for it.
            return GetRemoteService().SaveTpc5File(FilePath, channels, blkMin, blkMax, timeMin, timeMax, (DataReductionType)reductionType, dataReductionFactor);
        }
        public void ExecuteSystemCommand(int command)
        {
            GetRemoteService().ExecuteSystemCommand(command);
        }
        public int GetRecordingState()
        {
            return GetRemoteService().GetRecordingState();
        }
        public void WaitForEndOfRecording()
        {
            GetRemoteService().WaitForEndOfRecording();
        }
        public void SetRecordingMode(int device, int mode)
        {
            GetRemoteService().SetRecordingMode(device, mode);
        }
        /// <summary>
        /// Settings that apply to a whole device pass 0 as board and input. Per-input settings such
        /// as InputMode, Offset and Range pass the real numbers through the same
        /// SetRecordingSetting call.
        /// </summary>
        public void SetBlockLength(int deviceNr, int blockLength)
        {
            GetRemoteService().SetRecordingSetting(deviceNr, 0, 0, RecordingSetting.BlockLength, blockLength);
        }
        public void SetInputMode(int deviceNr, int boardNr, int inputNr, int mode)
        {
            GetRemoteService().SetRecordingSetting(deviceNr, boardNr, inputNr, RecordingSetting.InputMode, mode);
        }
        public void SetNumberOfBlocks(int deviceNr, int nrOfBlocks)
        {
            GetRemoteService().SetRecordingSetting(deviceNr, 0, 0, RecordingSetting.NumberOfBlocks, nrOfBlocks);
        }
        public void SetOffset(int deviceNr, int boardNr, int inputNr, double offset)
        {
            GetRemoteService().SetRecordingSetting(deviceNr, boardNr, inputNr, RecordingSetting.Offset, offset);
        }
        public void SetRange(int deviceNr, int boardNr, int inputNr, double range)
        {
            GetRemoteService().SetRecordingSetting(deviceNr, boardNr, inputNr, RecordingSetting.Range, range);
        }
        public void SetSamplingRate(int deviceNr, double samplingRate)
        {
            GetRemoteService().SetRecordingSetting(deviceNr, 0, 0, RecordingSetting.SamplingRate, samplingRate);
        }
        public void SetTriggerDelayPercent(int deviceNr, double delayInPercent)
        {
            GetRemoteService().SetRecordingSetting(deviceNr, 0, 0, RecordingSetting.TriggerDelay, delayInPercent);
        }
        /// <summary>
        /// Reads back with the same device, 0, 0 addressing the setter uses, so each getter and
        /// setter pair refers to one setting. The cast turns the generic result into the type the
        /// caller expects.
        /// </summary>
        public int GetBlockLength(int deviceNr)
        {
            return (int)GetRemoteService().GetRecordingSetting(deviceNr, 0, 0, RecordingSetting.BlockLength);
        }
        public int GetInputMode(int deviceNr, int boardNr, int inputNr)
        {
            return (int)GetRemoteService().GetRecordingSetting(deviceNr, boardNr, inputNr, RecordingSetting.InputMode);
        }
        public int GetNumberOfBlocks(int deviceNr)
        {
            return (int)GetRemoteService().GetRecordingSetting(deviceNr, 0, 0, RecordingSetting.NumberOfBlocks);
        }
        public double GetOffset(int deviceNr, int boardNr, int inputNr)
        {
            return (double)GetRemoteService().GetRecordingSetting(deviceNr, boardNr, inputNr, RecordingSetting.Offset);
        }
        public double GetRange(int deviceNr, int boardNr, int inputNr)
        {
            return (double)GetRemoteService().GetRecordingSetting(deviceNr, boardNr, inputNr, RecordingSetting.Range);
        }
        public double GetSamplingRate(int deviceNr)
        {
            return (double)GetRemoteService().GetRecordingSetting(deviceNr, 0, 0, RecordingSetting.SamplingRate);
        }
        public double GetTriggerDelayPercent(int deviceNr)
        {
            return (double)GetRemoteService().GetRecordingSetting(deviceNr, 0, 0, RecordingSetting.TriggerDelay);
        }
        public int GetNrOfDevices()
        {
            return GetRemoteService().GetNrOfDevices();
        }
        public int GetNrOfBoards(int deviceIx)
        {
            return GetRemoteService().GetNrOfBoards(deviceIx);
        }
        public int GetNrOfInputs(int deviceIx, int boardAddress)
        {
            return GetRemoteService().GetNrOfInputs(deviceIx, boardAddress);
        }
        public double GetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter)
        {
            return GetRemoteService().GetParameter(deviceIx, boardAddress, inputNumber, parameter);
        }
        public void SetParameter(int deviceIx, int boardAddress, int inputNumber, int parameter, double value)
        {
            GetRemoteService().SetParameter(deviceIx, boardAddress, inputNumber, parameter, value);
        }
        public string GetAttribute(int deviceIx, int boardAddress, int inputNumber, string key)
        {
            return GetRemoteService().GetAttribute(deviceIx, boardAddress, inputNumber, key);
        }
        public void SetAttribute(int deviceIx, int boardAddress, int inputNumber, string key, string value)
        {
            GetRemoteService().SetAttribute(deviceIx, boardAddress, inputNumber, key, value);
        }
        /// <summary>
        /// Any exception, including a connection failure or an out-of-range request, is swallowed
        /// and turned into an empty array. A caller therefore cannot tell an error from a read that
        /// returned no samples.
        /// </summary>
        public double[] GetDataArray(int deviceNr, int boardNr, int inputNr, int blockNr, int startSample, int nrOfSamples)
        {
            try
            {
                return GetRemoteService().GetData(deviceNr, boardNr, inputNr, blockNr, startSample, nrOfSamples);
            }
            catch (Exception)
            {
                return new double[] { };
            }
        }
        public double GetLength(string filePath, int channelNr, int blockNr)
        {
            return GetRemoteService().GetLength(filePath, channelNr, blockNr);
        }
        public int GetNrOfBlocks(string filePath, int channelNr)
        {
            return GetRemoteService().GetNrOfBlocks(filePath, channelNr);
        }
        public int GetNrOfChannels(string filePath)
        {
            return GetRemoteService().GetNrOfChannels(filePath);
        }

        /// <summary>
        /// Unlike GetDataArray there is no catch here, so failures propagate to the caller.
        /// </summary>
        public double[] GetFileDataArray(string filePath, int channelNr, int blockNr, int startSample, int nrOfSamples)
        {
            return GetRemoteService().GetFileData(filePath, channelNr, blockNr, startSample, nrOfSamples);
        }

        public double GetScalarTableADouble(string ScalarTable, string TraceName, int ScalarID, string Cursors)
        {
            return GetRemoteService().GetScalarTableADouble(ScalarTable, TraceName, ScalarID, Cursors);
        }
        public string GetScalarTableAString(string ScalarTable, string TraceName, int ScalarID, string Cursors)
        {
            return GetRemoteService().GetScalarTableAString(ScalarTable, TraceName, ScalarID, Cursors);
        }
        public double GetScalarTableADouble(string ScalarTable, int ColumnIndex, int RowIndex)
        {
            return GetRemoteService().GetScalarTableADouble(ScalarTable, ColumnIndex, RowIndex);
        }
        public string GetScalarTableAString(string ScalarTable, int ColumnIndex, int RowIndex)
        {
            return GetRemoteService().GetScalarTableAString(ScalarTable, ColumnIndex, RowIndex);
        }
        public double GetScalarTableBDouble(string ScalarTable, string TraceName, int ScalarID, string Cursors)
        {
            return GetRemoteService().GetScalarTableBDouble(ScalarTable, TraceName, ScalarID, Cursors);
        }
        public string GetScalarTableBString(string ScalarTable, string TraceName, int ScalarID, string Cursors)
        {
            return GetRemoteService().GetScalarTableBString(ScalarTable, TraceName, ScalarID, Cursors);
        }
        public double GetScalarTableBDouble(string ScalarTable, int ColumnIndex, int RowIndex)
        {
            return GetRemoteService().GetScalarTableBDouble(ScalarTable, ColumnIndex, RowIndex);
        }
        public string GetScalarTableBString(string ScalarTable, int ColumnIndex, int RowIndex)
        {
            return GetRemoteService().GetScalarTableBString(ScalarTable, ColumnIndex, RowIndex);
        }
        public void SetCursorA(string WaveformDisplayName, double CursorPosition)
        {
            GetRemoteService().SetCursorA(WaveformDisplayName, CursorPosition);
        }
        public void SetCursorB(string WaveformDisplayName, double CursorPosition)
        {
            GetRemoteService().SetCursorB(WaveformDisplayName, CursorPosition);
        }
        /// <summary>
        /// The remote side takes a single character, so only the first character of CursorName is
        /// sent. For example, "Bx" sends 'B' and an empty string falls back to 'A'. A null
        /// CursorName throws on Length before any remote call.
        /// </summary>
        public void SetCursorC(string WaveformDisplayName, string CursorName, double CursorPosition)
        {
            char cName = 'A';
            if (CursorName.Length > 0) cName = CursorName[0];
            GetRemoteService().SetCursorC(WaveformDisplayName, cName, CursorPosition);
        }
        public double GetCursorA(string WaveformDisplayName)
        {
            return GetRemoteService().GetCursorA(WaveformDisplayName);
        }
        public double GetCursorB(string WaveformDisplayName)
        {
            return GetRemoteService().GetCursorB(WaveformDisplayName);
        }
        /// <summary>
        /// Uses the same first-character rule as SetCursorC, so both address the same cursor for
        /// the same name.
        /// </summary>
        public double GetCursorC(string WaveformDisplayName, string CursorName)
        {
            char cName = 'A';
            if (CursorName.Length > 0) cName = CursorName[0];
            return GetRemoteService().GetCursorC(WaveformDisplayName, cName);
        }
        public void StartCalculation()
        {
            GetRemoteService().StartCalculation();
        }
        public void StartCalculation(bool waitForCalculation)
        {
            GetRemoteService().StartCalculation(waitForCalculation);
        }
        public void StopCalculation()
        {
            GetRemoteService().StopCalculation();
        }
        public void Snapshot()
        {
            GetRemoteService().Snapshot();
        }
        public void Snapshot(string name)
        {
            GetRemoteService().Snapshot(name);
        }
        public void Snapshot(string name, string FilePath)
        {
            GetRemoteService().Snapshot(name, FilePath);
        }
        public int SaveRecordingLog(string FilePath)
        {
            if (!GetRemoteService().SaveRecordingLog(FilePath))
                return 0;
            else
                return 1;
        }
        /// <summary>
        /// The text is parsed with DateTime.TryParse under the current culture. If it cannot be
        /// parsed, 0 is returned without contacting the server, so a parse failure and a remote
        /// rejection look the same to the caller.
        /// </summary>
        public int AddRecordingLogEntry(string time, string text)
        {
            DateTime dtime;
            // The same date string can parse differently, or fail to parse, on machines with
            // different culture settings, for example day-first versus month-first formats.
            bool ok = DateTime.TryParse(time, out dtime);
            if (ok)
            {
                if (!GetRemoteService().AddRecordingLogEntry(dtime, text))
                    return 0;
                else
                    return 1;
            }
            return 0;
        }
        public int AddRecordingLogAttribute(string name, string text)
        {
            if (!GetRemoteService().AddRecordingLogAttribute(name, text))
                return 0;
            else
                return 1;
        }
        public double GetVariableValue(string name)
        {
            return GetRemoteService().GetVariableValue(name);
        }
        public string GetExperimentPath()
        {
            return GetRemoteService().GetExperimentPath();
        }
        public string GetExperimentSetFilepath()
        {
            return GetRemoteService().GetExperimentSetFilepath();
        }
        public int GetTriggerState(int clusterNr)
        {
            return GetRemoteService().GetTriggerState(clusterNr);
        }
        /// <summary>
        /// Converts the remote BoardInformation into a COM-visible BoardInfo by copying each field.
        /// Version and calibration values are turned into strings because IBoardInfo exposes them
        /// as strings.
        /// </summary>
        public IBoardInfo GetBoardInfo(int deviceNr, int boardNr)
        {
            try
            {
                BoardInformation info = GetRemoteService().GetBoardInfo(deviceNr, boardNr);
                // The new instance is typed as IBoardInfo and filled through the interface
                // setters. On success it carries every remote field.
                IBoardInfo ib = new BoardInfo();
                ib.BoardClass = info.BoardClass;
                // ToString on a null field would throw here, and the catch below would then turn
                // that into the BoardClass -1 result, just like a connection failure.
                ib.DriverVersion = info.DriverVersion.ToString();
                ib.FirmwareVersion = info.FirmwareVersion.ToString();
                ib.HardwareVersion = info.HardwareVersion.ToString();
                ib.LastFactoryCalibration = info.LastFactoryCalibration.ToString();
                ib.LastUserCalibration = info.LastUserCalibration.ToString();
                ib.MaxMemory = info.MaxMemory;
                ib.MaxSpeed = info.MaxSpeed;
                ib.NumberOfInputs = info.NumberOfInputs;
                ib.SerialNr = info.SerialNr;
                ib.Supports16BitAveraging = info.Supports16BitAveraging;
                ib.SupportsEcrExtensions = info.SupportsEcrExtensions;
                ib.SupportsPowerTrigger = info.SupportsPowerTrigger;
                ib.SupportsSlewRateTrigger = info.SupportsSlewRateTrigger;
                return ib;
            }
            catch (Exception)
            {
                // A fresh object is built instead of returning the partly filled one. Every field
                // except BoardClass is therefore at its default, with 0, false or null, and
                // BoardClass -1 is the only sign of failure.
                BoardInfo ib = new BoardInfo();
                ib.BoardClass = -1;
                return ib;
            }
        }
        public void SetAxisScaling(string displayName, int areaIndex, int axisIndex, string formula)
        {
            GetRemoteService().SetAxisScaling(displayName, areaIndex, axisIndex, formula);
        }
        public void Test()
        {
        }
        #endregion
    }
    /// <summary>
    /// A plain data holder for one board's description. With ClassInterfaceType.None, COM clients
    /// reach it only through IBoardInfo.
    /// </summary>
    [GuidAttribute("2886E427-E8C1-4A78-ABD2-E17C5414CA34"), ClassInterface(ClassInterfaceType.None)]
    public class BoardInfo : IBoardInfo
    {
        /// <summary>
        /// The backing fields start at 0, false and null until set. Only GetBoardInfo fills them,
        /// either completely or, on failure, with BoardClass alone.
        /// </summary>
        private int _BoardClass;
        private string _HardwareVersion;
        private int _SerialNr;
        private string _DriverVersion;
        private string _FirmwareVersion;
        private int _NumberOfInputs;
        private int _MaxMemory;
        private int _MaxSpeed;
        private bool _SupportsEcrExtensions;
        private bool _Supports16BitAveraging;
        private bool _SupportsSlewRateTrigger;
        private bool _SupportsPowerTrigger;
        private string _LastFactoryCalibration;
        private string _LastUserCalibration;

        /// <summary>
        /// COM can create a class only through a public parameterless constructor, and GetBoardInfo
        /// also uses it before setting the properties.
        /// </summary>
        public BoardInfo() { }

        #region IBoardInfo Members

        /// <summary>
        /// Holds -1 when GetBoardInfo failed. Otherwise it holds the value copied from the remote
        /// board information.
        /// </summary>
        public int BoardClass
        {
            get { return _BoardClass; }
            set { _BoardClass = value; }
        }

        public string HardwareVersion
        {
            get { return _HardwareVersion; }
            set { _HardwareVersion = value; }
        }

        public int SerialNr
        {
            get { return _SerialNr; }
            set { _SerialNr = value; }
        }

        public string DriverVersion
        {
            get { return _DriverVersion; }
            set { _DriverVersion = value; }
        }

        public string FirmwareVersion
        {
            get { return _FirmwareVersion; }
            set { _FirmwareVersion = value; }
        }

        public int NumberOfInputs
        {
            get { return _NumberOfInputs; }
            set { _NumberOfInputs = value; }
        }

        public int MaxMemory
        {
            get { return _MaxMemory; }
            set { _MaxMemory = value; }
        }

        public int MaxSpeed
        {
            get { return _MaxSpeed; }
            set { _MaxSpeed = value; }
        }

        public bool SupportsEcrExtensions
        {
            get { return _SupportsEcrExtensions; }
            set { _SupportsEcrExtensions = value; }
        }

        public bool Supports16BitAveraging
        {
            get { return _Supports16BitAveraging; }
            set { _Supports16BitAveraging = value; }
        }

        public bool SupportsSlewRateTrigger
        {
            get { return _SupportsSlewRateTrigger; }
            set { _SupportsSlewRateTrigger = value; }
        }

        public bool SupportsPowerTrigger
        {
            get { return _SupportsPowerTrigger; }
            set { _SupportsPowerTrigger = value; }
        }

        public string LastFactoryCalibration
        {
            get { return _LastFactoryCalibration; }
            set { _LastFactoryCalibration = value; }
        }

        public string LastUserCalibration
        {
            get { return _LastUserCalibration; }
            set { _LastUserCalibration = value; }
        }

        #endregion
    }
}
