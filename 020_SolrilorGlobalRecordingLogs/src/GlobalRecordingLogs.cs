/*
 * Keeps one shared in-memory recording log, saves it to the application data folder and ties its
 * lifetime to measurements on the TPC system holder. RecLogFile stores the log together with the
 * measurement start time it belongs to. On restore, a log whose stored time differs from the
 * current measurement is backed up and cleared. Starting a new measurement also backs up and
 * clears it. Each save writes the recording-log XML and an accompanying-data file, then raises
 * LogChanged so views can refresh.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Solrilor.HdfFiles;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using Solrilor.Utils.Collections;

namespace Solrilor.GlobalRecordingLogs
{
    /// <summary>
    /// Serializable class for a recording log file
    /// </summary>
    [XmlRoot(Namespace = "http://www.vendor.example/schema/transas/recordinglogfile-1.x.xsd", ElementName = "RecordingLogFile")]
    public class RecLogFile : SimpleXmlSerializableDataStructure<RecLogFile>
    {
        /// <summary>
        /// Initialised so a newly created RecLogFile never has a null log.
        /// </summary>
        private RecordingLog recordingLog = new RecordingLog();

        [XmlElement("RecordingLog")]
        public RecordingLog RecordingLog
        {
            get { return recordingLog; }
            set { recordingLog = value; }
        }

        /// <summary>
        /// Holds the measurement start time when a measurement exists, otherwise the save time;
        /// RestoreLog compares it with the live start time.
        /// </summary>
        private DateTime lastMeasTime;

        [XmlElement("LastMeasurementTime")]
        public DateTime LastMeasTime
        {
            get { return lastMeasTime; }
            set { lastMeasTime = value; }
        }
    }


    /// <summary>
    /// Holds the user's recording log. It is the current state
    /// of the global "recording log", which is kept synchronized with any
    /// other views that exist of the global recording log object.
    /// </summary>
    public static class GlobalRecordingLogHolder
    {
        static RecordingLog log;
        /// <summary>
        /// Set when a system change begins while no system exists, so the following Changed event
        /// reloads the saved log.
        /// </summary>
        static bool doRestore = false;
        public static event System.EventHandler LogChanged;

        static GlobalRecordingLogHolder()
        {
            log = new RecordingLog();

            TpcSystemHolder.NewMeasurementStarted += TpcSystem_OnNewMeasurementStarted;
            TpcSystemHolder.TpcSystemChanged += TpcSystemHolder_OnTpcSystemChanged;
            TpcSystemHolder.TpcSystemChanging += new System.EventHandler(TpcSystemHolder_OnTpcSystemChanging);

            RestoreLog();
        }

        private static void TpcSystemHolder_OnTpcSystemChanging(object sender, EventArgs e)
        {
            if (TpcSystemHolder.TheTpcSystem == null)
            {
                doRestore = true;
            }
        }

        private static void TpcSystemHolder_OnTpcSystemChanged(object sender, EventArgs e)
        {
            if (doRestore)
            {
                RestoreLog();
            }
        }

        private static void TpcSystem_OnNewMeasurementStarted(object sender, NewMeasurementStartedEventArgs e)
        {
            // Returns only when a system with a status exists but has no recorded start time; with
            // no system at all the log is still cleared.
            if (TpcSystemHolder.TheTpcSystem != null
                && TpcSystemHolder.TheTpcSystem.Status != null
                && TpcSystemHolder.TheTpcSystem.Status.MeasurementStartTime == DateTime.MinValue)
                return;

            // If we get here, it means we have a new measurement.
            ClearLog(true);
        }

        public static void RaiseLogChanged()
        {
            // Copies the delegate first, so a handler removed after the null check cannot cause a
            // null call; the sender is null because the holder is static.
            EventHandler handlers = LogChanged;
            if (handlers != null)
            {
                handlers(null, EventArgs.Empty);
            }
        }

        private static void ClearLog(bool makeBackup)
        {
            if (makeBackup)
            {
                Backup();
            }
            log.RecordingLogEntries.Clear();
            log.RecordingLogAttributes.Clear();
            log.SetHardwareOrigin();
            // SaveLog already raises LogChanged, so listeners are notified twice on each clear.
            SaveLog();
            GlobalRecordingLogHolder.RaiseLogChanged();
        }

        /// <summary>
        /// The recording log object. This is the actual real
        /// logging object, from which all other views gets info.
        /// </summary>
        public static RecordingLog TheLog
        {
            get { return log; }
        }


        public static DateTime MeasurementStartTime
        {
            get
            {
                // Returns default(DateTime), which equals DateTime.MinValue, when there is no
                // system or no measurement.
                if (TpcSystemHolder.TheTpcSystem != null && TpcSystemHolder.TheTpcSystem.Status.HasMeasurement)
                {
                    return TpcSystemHolder.TheTpcSystem.Status.MeasurementStartTime;
                }
                else
                {
                    return new DateTime();
                }
            }
        }

        /// <summary>
        /// Save as XML to own app folder
        /// </summary>
        public static void SaveLog()
        {
            ExportAsRecLog(GetLogName());
            ExportAsFileData(GetFileName());
            RaiseLogChanged();
        }

        /// <summary>
        /// Export as recording log XML file to given file path
        /// </summary>
        /// <param name="filePath"></param>
        public static void ExportAsRecLog(string filePath)
        {
            lock (mutex)
            {
                RecLogFile recLogFile = new RecLogFile();
                recLogFile.RecordingLog = log;
                if (TpcSystemHolder.TheTpcSystem != null && TpcSystemHolder.TheTpcSystem.Status.HasMeasurement)
                {
                    recLogFile.LastMeasTime = TpcSystemHolder.TheTpcSystem.Status.MeasurementStartTime;
                }
                else
                {
                    // With no measurement the current time is stored, which RestoreLog does not
                    // compare against, because it checks only while a measurement exists.
                    recLogFile.LastMeasTime = DateTime.Now;
                }
                recLogFile.WriteToFile(filePath);
            }
        }

        /// <summary>
        /// Export as accompanying file data to given file path
        /// </summary>
        /// <param name="filePath"></param>
        public static void ExportAsFileData(string filePath)
        {
            lock (mutex)
            {
                Tpc5FileAccompanyingData tpc5FileData = new Tpc5FileAccompanyingData();
                // Wraps the single current log as the only measurement in the accompanying data.
                tpc5FileData.RecordingLog.Measurements.Add(log);
                tpc5FileData.WriteToFile(filePath);
            }
        }


        /// <summary>
        /// Import recording log from given file path
        /// </summary>
        /// <param name="filePath"></param>
        public static void Import(string filePath)
        {
            lock (mutex)
            {
                // First, using generics, create a structure from the XML file.
                RecLogFile tempStructure = SimpleXmlSerializableDataStructure<RecLogFile>.FromFile(filePath);
                // Replaces the log object without saving or raising LogChanged; the file's
                // LastMeasTime is ignored.
                log = tempStructure.RecordingLog;
            }
        }

        private static string GetLogName()
        {
            string folderPath = ApplicationInfo.ApplicationDataPath;
            return Path.Combine(folderPath, "RecordingLog.xml");
        }

        private static string GetFileName()
        {
            return GetBackupName(0);
        }

        private static string GetBackupName(int n)
        {
            string folderPath = ApplicationInfo.ApplicationDataPath;
            // Maps 0 to heap_.xml and n to heap_{n-1}.xml, e.g. 1 to heap_0.xml and 20 to
            // heap_19.xml.
            string filename = n == 0 ? "heap_.xml" : string.Format("heap_{0}.xml", n - 1);
            return Path.Combine(folderPath, filename);
        }

        private static void Backup()
        {
            lock (mutex)
            {
                // Writes the current log to heap_.xml first, so that file holds the state about to
                // be rotated.
                SaveLog();

                // Deletes the oldest slot, heap_19.xml, so the move into it below cannot collide
                // with an existing file.
                if (File.Exists(GetBackupName(20)))
                    File.Delete(GetBackupName(20));

                // Shifts from highest to lowest so no file is overwritten: heap_18 goes to
                // heap_19, and so on down to heap_.xml going to heap_0.xml, which keeps at most
                // twenty backups.
                for (int i = 19; i >= 0; i--)
                {
                    if (File.Exists(GetBackupName(i)))
                        File.Move(GetBackupName(i), GetBackupName(i + 1));
                }
            }
        }

        /// <summary>
        /// Serialises exports, import and backup. The lock is re-entrant, so Backup can call
        /// SaveLog while holding it.
        /// </summary>
        private static object mutex = new object();

        public static void RestoreLog()
        {
            // Any exception from reading, clearing or saving is swallowed. A missing or unreadable
            // file leaves the previous log in place.
            try
            {
                if (File.Exists(GetLogName()))
                {
                    RecLogFile tempStructure = SimpleXmlSerializableDataStructure<RecLogFile>.FromFile(GetLogName());
                    log = tempStructure.RecordingLog;
                    // The restored log is kept when there is no system or no measurement; it is
                    // also kept when its stored time matches the current start time.
                    if (TpcSystemHolder.TheTpcSystem != null &&
                        TpcSystemHolder.TheTpcSystem.Status.HasMeasurement &&
                        tempStructure.LastMeasTime != TpcSystemHolder.TheTpcSystem.Status.MeasurementStartTime)
                    {
                        // Backs up the stale restored log before clearing it for the current
                        // measurement.
                        ClearLog(true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each access reads from the current log, so a list fetched before Import or RestoreLog
        /// replaces the log still belongs to the old object.
        /// </summary>
        public static ListWithEvents<RecordingLogEntry> RecordingLogEntries
        {
            get { return log.RecordingLogEntries; }
        }
    }
}
