using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Solrilor.Utils.Collections;

namespace Solrilor.SGA2
{
    /// <summary>
    /// An SGA2 amplifier on a serial port. Its modules answer at the addresses 0, 1, ... (the
    /// first address without an answer ends the list); per module:
    /// GETID; (identification, contains "Solrilor SGA"), GETCH; (number of channels), GETFW;
    /// (firmware version); per channel c: SETEXC:c,5|10; GETEXC:c; SETSENSE:c,0|1; GETSENSE:c;
    /// SETBRIDGE:c,1|2; GETBRIDGE:c; (1 full, 2 half or quarter bridge) SETGAIN:c,1|10|100;
    /// GETGAIN:c; GETREV:c; (reverse pin, 0|1) AUTOOFS:c; (answers the busy time in ms) and
    /// GETVAL:c; (the value, -32768..32767). A SET command answers the value it set.
    /// </summary>
    public class SgaDevice : ISgaDevice
    {
        private readonly object _serialLock = new object();
        private readonly int _readDelay;
        private readonly IBroadcast _broadcast;
        private readonly ListWithEvents<ISgaModule> _modules = new ListWithEvents<ISgaModule>();

        public SgaDevice(string comPort, int baudRate, StopBits stopBits, Parity parity, int readDelay, IBroadcast broadcast)
        {
            _readDelay = readDelay;
            _broadcast = broadcast;
            SerialPort = new SerialPort(comPort, baudRate, parity, 8, stopBits);
            SerialPort.NewLine = "\n";
            SerialPort.ReadTimeout = broadcast.Settings.SerialReadTimeoutMS;
            SerialPort.WriteTimeout = broadcast.Settings.SerialWriteTimeoutMS;
        }

        public string ComPort
        {
            get { return SerialPort.PortName; }
        }

        public SerialPort SerialPort { get; private set; }

        public ListWithEvents<ISgaModule> Modules
        {
            get { return _modules; }
        }

        internal IBroadcast Broadcast
        {
            get { return _broadcast; }
        }

        /// <summary>
        /// True while a broadcast change refreshes the controls; the settings they write back then
        /// go to their own channel only.
        /// </summary>
        internal bool Broadcasting { get; set; }

        /// <summary>
        /// Opens the port and lists the modules that answer; a port that cannot be opened leaves
        /// the list empty, which the form shows as not connected.
        /// </summary>
        public void Connect()
        {
            try
            {
                SerialPort.Open();
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                SgaHelper.Log(SerialPort, "->", "Error: " + e.Message);
                return;
            }
            List<ISgaModule> modules = new List<ISgaModule>();
            for (int address = 0; address < 26; address++)
            {
                string id = Query(address, "GETID;");
                int channels;
                if (id == null || id.IndexOf("Solrilor SGA", StringComparison.OrdinalIgnoreCase) < 0
                    || !int.TryParse(Query(address, "GETCH;"), out channels))
                {
                    break;
                }
                modules.Add(new SgaModule(this, address, channels));
            }
            _modules.AddRange(modules);
        }

        public void ClearSerialBuffer()
        {
            if (SerialPort.IsOpen)
            {
                SerialPort.DiscardInBuffer();
            }
        }

        internal void Lock()
        {
            Monitor.Enter(_serialLock);
        }

        internal void Unlock()
        {
            Monitor.Exit(_serialLock);
        }

        /// <summary>
        /// Sends the command to the module, repeated up to RepeatCount times while the module stays
        /// silent or answers an error.
        /// </summary>
        /// <returns>the reply, or null if none came.</returns>
        internal string Query(int address, string command)
        {
            int readDelay = _broadcast.Settings.IgnoreReadDelay ? 0 : _readDelay;
            lock (_serialLock)
            {
                for (int i = 0; i < Math.Max(1, _broadcast.Settings.RepeatCount); i++)
                {
                    try
                    {
                        string addressed = string.Format("ADD:{0};{1}", address, command);
                        SgaHelper.Log(SerialPort, "<-", addressed);
                        string reply = SgaHelper.Transfer(SerialPort, addressed, readDelay);
                        SgaHelper.Log(SerialPort, "->", reply);
                        if (reply != SgaHelper.Error)
                        {
                            return reply;
                        }
                    }
                    catch (TimeoutException)
                    {
                    }
                    catch (IOException)
                    {
                    }
                    catch (InvalidOperationException)
                    {
                        // the port is closed
                        break;
                    }
                }
            }
            SgaHelper.Log(SerialPort, "->", string.Format("Error: no answer to ADD:{0};{1}", address, command));
            return null;
        }

        public void Dispose()
        {
            SerialPort.Dispose();
        }
    }
}
