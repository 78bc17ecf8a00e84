/*
 * Wraps a SerialPort as a line-based transport. Write sends a message followed by NewLine, and
 * ReadValue blocks until a full line arrives, throwing once ReadTimeout expires. Settings come
 * from the parameter dictionary, with defaults. The port is opened in the constructor, so creating
 * a controller either yields an open port or throws.
 */
using Solrilor.FormulaInterface;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text.RegularExpressions;
namespace Solrilor.FormulaEditor.FormulaFunctions
{
    public class SerialCommunication : ICommunication, IDisposable
    {
        private SerialPort _serialPort;

        public SerialCommunication(string comPort,
            Dictionary<string, object> connectionParameters)
        {
            // Defaults when a key is absent: 115200 baud, 8 data bits, one stop bit, 2000 ms read
            // and write timeouts, a "\n" line ending, and DTR off.
            _serialPort = new SerialPort();
            if (connectionParameters.ContainsKey("baudrate"))
            {
                _serialPort.BaudRate = Convert.ToInt32(connectionParameters["baudrate"]);
            }
            else
            {
                _serialPort.BaudRate = 115200;
            }
            if (connectionParameters.ContainsKey("dataBits"))
            {
                _serialPort.DataBits = Convert.ToInt32(connectionParameters["dataBits"]);
            }
            else
            {
                _serialPort.DataBits = 8;
            }
            if (connectionParameters.ContainsKey("stopBits"))
            {
                // The number is cast straight to the StopBits enum, where 1 is One, 2 is Two and 3
                // is OnePointFive.
                _serialPort.StopBits = (StopBits)Convert.ToInt32(connectionParameters["stopBits"]);
            }
            else
            {
                _serialPort.StopBits = StopBits.One;
            }
            if (connectionParameters.ContainsKey("writeTimeout"))
            {
                _serialPort.WriteTimeout = Convert.ToInt32(connectionParameters["writeTimeout"]);
            }
            else
            {
                _serialPort.WriteTimeout = 2000;
            }
            if (connectionParameters.ContainsKey("readTimeout"))
            {
                _serialPort.ReadTimeout = Convert.ToInt32(connectionParameters["readTimeout"]);
            }
            else
            {
                _serialPort.ReadTimeout = 2000;
            }
            if (connectionParameters.ContainsKey("newLine"))
            {
                string newLine = (string)connectionParameters["newLine"];
                // Unescapes the text, so a parameter written as backslash-r backslash-n becomes
                // the two characters CR and LF.
                newLine = Regex.Unescape(newLine);
                _serialPort.NewLine = newLine;
            }
            else
            {
                _serialPort.NewLine = "\n";
            }
            if (connectionParameters.ContainsKey("dtrEnable"))
            {
                _serialPort.DtrEnable = Convert.ToBoolean(connectionParameters["dtrEnable"]);
            }
            else
            {
                _serialPort.DtrEnable = false;
            }
            _serialPort.PortName = comPort;
            _serialPort.Open();
            // Discarding both buffers right after opening keeps bytes left over from before the
            // open from being read as the first reply.
            _serialPort.DiscardInBuffer();
            _serialPort.DiscardOutBuffer();

        }

        public bool ValidConnection { get { return _serialPort.IsOpen; } }

        /// <summary>
        /// Stored so ConnectionController can set it; the serial reads and writes do not use it.
        /// </summary>
        public IIpContext Context
        {
            get;
            set;
        }

        public void Dispose()
        {
            _serialPort.Dispose();
            _serialPort = null;
        }

        public string ReadValue()
        {
            // Throws TimeoutException after ReadTimeout; PlcFunctions.ReadAndCollect relies on
            // that to stop reading.
            return _serialPort.ReadLine();
        }

        public void Write(string message)
        {
            // WriteLine appends NewLine, which the constructor sets to "\n" unless the newLine
            // parameter is given.
            _serialPort.WriteLine(message);
        }
    }
}
