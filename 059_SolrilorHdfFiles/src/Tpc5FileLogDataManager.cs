/*
 * Keeps the per-file data that travels with a recording file: the recording log, plus six settings
 * strings for layout, hardware settings, auto sequence, formula editor, plot page and measurement
 * settings. Tpc5FileAccompanyingData is an XML-serializable container. Its load and save methods
 * move the recording log between this container and the Settings bytes of each measurement in an
 * ITpc5File, matched by index. The six strings are read from the first measurement's
 * LoadAllSettings. Tpc5MeasurementInternalData is the byte form of one log entry. Every file
 * access here runs inside the shared Tpc5FileManager.LockObject lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solrilor;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.HdfFiles.FileTypes;
using Solrilor.HdfFiles;
using System.Xml.Serialization;
using Solrilor.Utils;
namespace Solrilor.HdfFiles
{
    /// <summary>
    /// Class Tpc5FileAccompanyingData: Used to read data from and write data to the .xml file accompanying
    /// a .tpc5-file.
    /// </summary>
    [XmlRootAttribute(Namespace = "http://www.recorderdata.example/schema/transas/tpc5filedata-1.x.xsd", ElementName = "Tpc5FileAccompanyingData")]
    public class Tpc5FileAccompanyingData : SimpleXmlSerializableDataStructure<Tpc5FileAccompanyingData>, IHdf, IDisposable
    {
        /// <summary>
        /// These six strings stay null until set or loaded; LoadFromTpc5File fills them from
        /// LoadAllSettings indices 0 to 5 in the order they are declared here.
        /// </summary>
        private string _layout;
        private string _HardwareSettings;
        private string _AutoSequence;
        private string _FormulaEditor;
        private string _PlotPage;
        private string _measurementSettings;

        // Always keep the following flag false, except for debugging! Otherwise you will confuse older and newer
        // versions of DO Pro.
        public const bool UseSeparateFile = false;

        /// <summary>
        /// Created up front so RecordingLog.Measurements can be read or added to right after
        /// construction, as LoadFromTpc5File does on a fresh instance.
        /// </summary>
        private Tpc5RecordingLogData _RecordingLog = new Tpc5RecordingLogData();

        [XmlElement("RecordingLog")]
        public Tpc5RecordingLogData RecordingLog
        {
            get { return _RecordingLog; }
            set { _RecordingLog = value; }
        }

        [XmlElement]
        public string Layout
        {
            get { return _layout; }
            set { _layout = value; }
        }

        [XmlElement]
        public string HWSettings
        {
            get { return _HardwareSettings; }
            set { _HardwareSettings = value; }
        }

        [XmlElement]
        public string AutoSeq
        {
            get { return _AutoSequence; }
            set { _AutoSequence = value; }
        }

        [XmlElement]
        public string FormulaEditor
        {
            get { return _FormulaEditor; }
            set { _FormulaEditor = value; }
        }

        /// <summary>
        /// The XML element is named PlotPage even though the property is DisplayPage, so any stored
        /// XML must use PlotPage.
        /// </summary>
        [XmlElement("PlotPage")]
        public string DisplayPage
        {
            get { return _PlotPage; }
            set { _PlotPage = value; }
        }

        [XmlElement]
        public string MeasurementSettings
        {
            get { return _measurementSettings; }
            set { _measurementSettings = value; }
        }

        public static string GetLogFilePath(string tpc5FilePath)
        {
            // Swaps only the extension and keeps folder and base name, e.g. C:\data\run.tpc5
            // becomes C:\data\run.xml.
            return Path.ChangeExtension(tpc5FilePath, ".xml");
        }

        public void SaveToTpc5File(ITpc5File tpc5File, IMeasurement measurement)
        {
            // Every file access in this class takes the same static lock, so loads and saves from
            // different threads run one at a time.
            lock (Tpc5FileManager.LockObject)
            {
                var length = Math.Min(_RecordingLog.Measurements.Count, tpc5File.Measurements.Count);
                // save recording log data
                Tpc5MeasurementInternalData data = new Tpc5MeasurementInternalData();
                // Each pass writes to the same measurement, so after the loop its Settings hold
                // the log entry at index length-1; when length is 0 the Settings are left
                // unchanged.
                for (int i = 0; i < length; i++)
                {
                    data.RecordingLog = _RecordingLog.Measurements[i];
                    measurement.Settings = data.ToByteArray();
                }

                measurement.SaveAllSettings();

                if (measurement == null && tpc5File is Tdp5File)
                {
                    tpc5File.AppendMeasurement();
                    tpc5File.Measurements[0].SaveAllSettings();
                }
            }
        }

        public void SaveToTpc5File(ITpc5File tpc5File)
        {
            lock (Tpc5FileManager.LockObject)
            {
                // Log entries and file measurements are paired by index, and the extra ones on
                // either side are skipped, e.g. 3 log entries and 2 measurements write only
                // entries 0 and 1.
                var length = Math.Min(_RecordingLog.Measurements.Count, tpc5File.Measurements.Count);
                // save recording log data
                for (int i = 0; i < length; i++)
                {
                    IMeasurement measurement = tpc5File.Measurements[i];
                    // A new wrapper for each measurement, so no log entry is carried over into the
                    // next measurement's bytes.
                    Tpc5MeasurementInternalData data = new Tpc5MeasurementInternalData();
                    data.RecordingLog = _RecordingLog.Measurements[i];
                    measurement.Settings = data.ToByteArray();
                    measurement.SaveAllSettings();
                }
                // IMeasurement 0-element is created if tpc5 file is empty.
                if (length == 0 && tpc5File is Tdp5File)
                {
                    tpc5File.AppendMeasurement();
                    tpc5File.Measurements[0].SaveAllSettings();
                }
            }
        }

        public static Tpc5FileAccompanyingData LoadFromTpc5File(ITpc5File tpc5File)
        {
            var result = new Tpc5FileAccompanyingData();
            lock (Tpc5FileManager.LockObject)
            {
                // Load recording log data
                for (int i = 0; i < tpc5File.Measurements.Count; i++)
                {
                    RecordingLog rl = null;
                    // Any exception while reading or decoding one measurement's bytes is
                    // swallowed, so the other measurements still load.
                    try
                    {
                        IMeasurement measurement = tpc5File.Measurements[i];
                        byte[] data = measurement.Settings;
                        if (data != null)
                        {
                            Tpc5MeasurementInternalData inData = Tpc5MeasurementInternalData.FromByteArray(data);
                            rl = inData.RecordingLog;
                        }
                    }
                    catch (Exception)
                    {
                        // We are silently dropping any erroneous data (corrupt or old versions).
                    }
                    // An empty log stands in for missing or unreadable data, so
                    // RecordingLog.Measurements always has one entry per file measurement, at the
                    // same index.
                    if (rl == null)
                    {
                        rl = new RecordingLog();
                    }
                    result.RecordingLog.Measurements.Add(rl);

                }

                // With no measurements there is nothing to read the settings strings from, so all
                // six stay null.
                if (tpc5File.Measurements.Count == 0)
                {
                    return result;
                }
                IMeasurement measu = tpc5File.Measurements[0];
                String[] s;
                try
                {
                    // Only NotSupportedException is caught, and it yields six empty strings; any
                    // other exception from LoadAllSettings leaves this method.
                    s = measu.LoadAllSettings();
                }
                catch (NotSupportedException)
                {
                    s = new string[] { "", "", "", "", "", "" };
                }
                // When LoadAllSettings returns null the strings stay null. A non-null array is
                // indexed up to 5, so it must hold at least six entries.
                if (s != null)
                {
                    result.Layout = s[0];
                    result.HWSettings = s[1];
                    result.AutoSeq = s[2];
                    result.FormulaEditor = s[3];
                    result.DisplayPage = s[4];
                    result.MeasurementSettings = s[5];
                }
            }
            return result;
        }

        /// <summary>
        /// Saves HWSettings, Layout, AutoSeq, FormulaEditor and Log data for an exported measurement.
        /// </summary>
        public void SaveToHdf(IMeasurement measurement, object description, BackgroundWorkerContext context)
        {
            lock (Tpc5FileManager.LockObject)
            {
                // save recording log data
                Tpc5MeasurementInternalData data = new Tpc5MeasurementInternalData();
                // Only the first log entry is exported; with an empty log, the new wrapper's
                // default empty RecordingLog is written instead.
                if (_RecordingLog.Measurements.Count > 0)
                {
                    data.RecordingLog = _RecordingLog.Measurements[0];
                }
                measurement.Settings = data.ToByteArray();


                measurement.SaveAllSettings();

                if (measurement == null && measurement.File is Tdp5File)
                {
                    measurement.File.AppendMeasurement();
                    measurement.File.Measurements[0].SaveAllSettings();
                }
            }
        }
        /// <summary>
        /// The class holds nothing to release, so calling this has no effect.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Class Tpc5MeasurementInternalData
    /// </summary>
    [XmlRootAttribute(Namespace = "http://www.recorderdata.example/schema/transas/tpc5filedata-1.x.xsd", ElementName = "Tpc5MeasurementInternalData")]
    public class Tpc5MeasurementInternalData : SimpleXmlSerializableDataStructure<Tpc5MeasurementInternalData>
    {
        /// <summary>
        /// Starts as an empty log, so a freshly constructed wrapper serializes a RecordingLog
        /// element even when none was assigned.
        /// </summary>
        private RecordingLog recordingLog = new RecordingLog();

        /// <summary>
        /// Gets or sets the recording log.
        /// </summary>
        /// <value>The recording log.</value>
        [XmlElement]
        public RecordingLog RecordingLog
        {
            get
            {
                return recordingLog;
            }
            set
            {
                recordingLog = value;
            }
        }

        public static Tpc5MeasurementInternalData FromByteArray(byte[] byteArray)
        {
            // The bytes are decoded as UTF-8 text and that text is handed to
            // ObjectHelper.DeserializeObject to rebuild the wrapper.
            var json = System.Text.Encoding.UTF8.GetString(byteArray);
            return ObjectHelper.DeserializeObject<Tpc5MeasurementInternalData>(json);
        }

        public byte[] ToByteArray()
        {
            using (MemoryStream result = new MemoryStream())
            {
                // Writes this wrapper as XML into the memory stream; the stream's bytes are the
                // value stored in a measurement's Settings.
                XmlSerializer ser = new XmlSerializer(typeof(Tpc5MeasurementInternalData));

                ser.Serialize(result, this);
                return result.ToArray();
            }
        }
    }

    public class Tpc5RecordingLogData
    {
        /// <summary>
        /// The list is created here because the property has only a getter; XmlSerializer fills a
        /// get-only list by adding to the existing instance.
        /// </summary>
        private List<RecordingLog> _measurements = new List<RecordingLog>();

        /// <summary>
        /// Serializes as a Measurements array element with one Measurement child per log entry.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Measurement")]
        public List<RecordingLog> Measurements
        {
            get { return _measurements; }
        }
    }
}
