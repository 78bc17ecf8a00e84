/*
 * An XML-serializable list of timestamped log entries, each with a type and a message.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Solrilor.Devices
{
    public class EventLog
    {
        public EventLog() { }

        public List<LogItem> Items { get; set; } = new List<LogItem>();
    }

    public class LogItem
    {
        private string _dateTimeText = null;

        public LogItem() { }

        [XmlIgnore]
        public DateTime DateTime { get; set; } = DateTime.MinValue;

        /// <summary>
        /// Only this text form is serialized: the instant converted to UTC, with milliseconds and a
        /// Z suffix. On read, DateTime.Parse turns the Z string into local time, and the getter
        /// converts it back to the same UTC instant.
        /// </summary>
        [XmlElement("DateTime")]
        public string DateTimeText
        {
            get => DateTime.ToUniversalTime().ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fff'Z'");
            set
            {
                _dateTimeText = value;
                DateTime = DateTime.Parse(_dateTimeText);
            }
        }

        public string Type { get; set; }

        public string Message { get; set; }
    }
}
