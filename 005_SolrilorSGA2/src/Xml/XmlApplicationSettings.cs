/*
 * Holds the application's settings, serialized to XML as ApplicationSettings: serial port
 * parameters (defaults 19200 baud, one stop bit, no parity), timeouts and delays in milliseconds,
 * logger view options, window placement, the 10 V confirmation flag and a repeat count. The
 * constructor and initializers set the defaults, so values missing from a file keep them.
 */
using System.IO.Ports;
using System.Xml.Serialization;
using Solrilor.Utils;

namespace Solrilor.SGA2.Xml
{
    [XmlType("ApplicationSettings")]
    public class XmlApplicationSettings
    {
        public XmlApplicationSettings()
        {
            BaudRate = 19200;
            StopBits = StopBits.One;
            Parity = Parity.None;
            EnableSerialLogger = false;
            SerialLoggerSplitterHeightPercentage = 30;
        }

        public string ComPort { get; set; } = "";
        public int BaudRate { get; set; }
        public StopBits StopBits { get; set; }
        public Parity Parity { get; set; }

        public int ReadDelayMS { get; set; } = 50;

        public bool EnableSerialLogger { get; set; }
        public int SerialLoggerSplitterHeightPercentage { get; set; }

        public int SerialWriteTimeoutMS { get; set; } = 50;
        public int SerialReadTimeoutMS { get; set; } = 50;

        public WindowPlacement PositionAndSize { get; set; }

        public bool IgnoreReadDelay { get; set; }

        public bool AskQuestion10V { get; set; } = true;

        public int RepeatCount { get; set; } = 3;
    }
}
