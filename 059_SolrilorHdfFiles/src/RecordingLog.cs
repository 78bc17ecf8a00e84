using System;
using System.Xml.Serialization;
using Solrilor.Utils.Collections;

namespace Solrilor.HdfFiles
{
    /// <summary>
    /// The recording log of a measurement: time-stamped notes and named attributes. It is stored
    /// as XML in the measurement's settings (<see cref="Tpc5MeasurementInternalData"/>), in the
    /// accompanying .xml file and in the application's own log file.
    /// </summary>
    public class RecordingLog
    {
        private readonly ListWithEvents<RecordingLogEntry> _recordingLogEntries = new ListWithEvents<RecordingLogEntry>();
        private readonly ListWithEvents<RecordingLogAttribute> _recordingLogAttributes = new ListWithEvents<RecordingLogAttribute>();

        [XmlArray("Entries")]
        [XmlArrayItem("Entry")]
        public ListWithEvents<RecordingLogEntry> RecordingLogEntries
        {
            get { return _recordingLogEntries; }
        }

        [XmlArray("Attributes")]
        [XmlArrayItem("Attribute")]
        public ListWithEvents<RecordingLogAttribute> RecordingLogAttributes
        {
            get { return _recordingLogAttributes; }
        }

        /// <summary>
        /// The file the log was read from; null when it belongs to the recorder's current
        /// measurement.
        /// </summary>
        [XmlElement]
        public string OriginFile { get; set; }

        public void SetFileOrigin(string filePath)
        {
            OriginFile = filePath;
        }

        public void SetHardwareOrigin()
        {
            OriginFile = null;
        }
    }

    /// <summary>
    /// One note of the recording log.
    /// </summary>
    public class RecordingLogEntry
    {
        public RecordingLogEntry()
        {
        }

        public RecordingLogEntry(DateTime time, string text)
        {
            Time = time;
            Text = text;
        }

        [XmlAttribute]
        public DateTime Time { get; set; }

        [XmlText]
        public string Text { get; set; }
    }

    /// <summary>
    /// A named value of the recording log (operator, test object ...).
    /// </summary>
    public class RecordingLogAttribute
    {
        [XmlAttribute]
        public string Name { get; set; }

        [XmlText]
        public string Text { get; set; }
    }
}
