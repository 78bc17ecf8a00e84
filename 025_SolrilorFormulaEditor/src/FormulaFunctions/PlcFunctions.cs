/*
 * Registers the PLC formula functions and carries them out against devices reached by serial port
 * or HTTP. plcOpen creates one ConnectionController per address string and stores it in
 * _connections. The other functions look the controller up, point its Context at the calling
 * evaluation, and exchange messages while holding the controller's Mutex. Pin commands are encoded
 * as "PN:pin;TP:funcId;P0:...;" and the reply is read right after under the same lock, then
 * returned as a number or a string. plcWrite and plcRead pass raw messages and can keep reading
 * until the transport throws. plcClose disposes and forgets the controller.
 */
using System.Collections.Generic;
using System.Text;
using Solrilor.FormulaInterface;
using System;
using Solrilor.Utils;
using System.Threading;
using System.Globalization;

namespace Solrilor.FormulaEditor.FormulaFunctions
{
    public class PlcFunctions : AbstractMathFunction
    {
        public const string PlcLibrary = "PLC Functions";
        public const string PinTag = "PN";
        public const string TypeTag = "TP";
        public const string ParameterTag = "P";
        /// <summary>
        /// Static, so every PlcFunctions instance shares this one lock guarding _connections.
        /// </summary>
        private static Object _mutex = new Object();

        /// <summary>
        /// Keyed by the exact address string passed to plcOpen, so every later call must use the
        /// same spelling. The transports stay live until plcClose disposes them.
        /// </summary>
        private Dictionary<string, ConnectionController> _connections = new Dictionary<string, ConnectionController>();

        public PlcFunctions()
        {
            // Each name is registered once for each accepted argument count, and the length of the
            // second argument matches the count that the handler checks; for example, "MN" matches
            // the two-argument plcAnalogRead(connectionAddr, pin). A new overload needs a matching
            // args.Length branch in its handler.
            Functions.Add(new TFuncRec("PLCANALOGREAD", "MN", TDataType.dtString, AnalogRead,
                "plcAnalogRead(connectionAddr, pin [, mode])", "plcAnalogRead(|,)", PlcLibrary, "plcAnalogRead(connectionAddr, pin)",
                        "*", "plcAnalogRead(connectionAddr, pin)"));
            Functions.Add(new TFuncRec("PLCANALOGREAD", "MNN", TDataType.dtString, AnalogRead,
                "plcAnalogRead(connectionAddr, pin, mode)"));

            Functions.Add(new TFuncRec("PLCANALOGWRITE", "MNN", TDataType.dtString, AnalogWrite,
                "plcAnalogWrite(connectionAddr, pin, value [, duration] [, mode])", "plcAnalogWrite(|,,)", PlcLibrary, "plcAnalogWrite(connectionAddr, pin, value)",
                        "*", "plcAnalogWrite(connectionAddr, pin, value)"));
            Functions.Add(new TFuncRec("PLCANALOGWRITE", "MNNN", TDataType.dtString, AnalogWrite,
                "plcAnalogWrite(connectionAddr, pin, value, duration)"));
            Functions.Add(new TFuncRec("PLCANALOGWRITE", "MNNNN", TDataType.dtString, AnalogWrite,
                "plcAnalogWrite(connectionAddr, pin, value, duration, mode)"));

            Functions.Add(new TFuncRec("PLCDIGITALREAD", "MN", TDataType.dtString, DigitalRead,
                "plcDigitalRead(connectionAddr, pin [, overwrite])", "plcDigitalRead(|,)", PlcLibrary, "plcDigitalRead(connectionAddr, pin)",
                        "*", "plcDigitalRead(connectionAddr, pin)"));
            Functions.Add(new TFuncRec("PLCDIGITALREAD", "MNN", TDataType.dtString, DigitalRead,
                "plcDigitalRead(connectionAddr, pin, overwrite)"));

            Functions.Add(new TFuncRec("PLCDIGITALWRITE", "MNN", TDataType.dtString, DigitalWrite,
                "plcDigitalWrite(connectionAddr, pin, value [, pulseDuration])", "plcDigitalWrite(|,,)", PlcLibrary, "plcDigitalWrite(connectionAddr, pin, value)",
                        "*", "plcDigitalWrite(connectionAddr, pin, value)"));
            Functions.Add(new TFuncRec("PLCDIGITALWRITE", "MNNN", TDataType.dtString, DigitalWrite,
                "plcDigitalWrite(connectionAddr, pin, value, pulseDuration)"));

            Functions.Add(new TFuncRec("PLCTEMPERATUREREAD", "MN", TDataType.dtString, TemperatureRead,
                "plcTemperatureRead(connectionAddr, pin [, sensor])", "plcTemperatureRead(|,)", PlcLibrary, "plcTemperatureRead(connectionAddr, pin)",
                        "*", "plcTemperatureRead(connectionAddr, pin)"));
            Functions.Add(new TFuncRec("PLCTEMPERATUREREAD", "MNN", TDataType.dtString, TemperatureRead,
                "plcTemperatureRead(connectionAddr, pin, sensor)"));

            Functions.Add(new TFuncRec("PLCWRITE", "SS", TDataType.dtString, ProtocolWrite,
                "plcWrite(connectionAddr, message)", "plcWrite(|,)", PlcLibrary, "plcWrite(connectionAddr, message)",
                        "*", "plcWrite(connectionAddr, message)"));
            Functions.Add(new TFuncRec("PLCWRITE", "SSN", TDataType.dtString, ProtocolWrite,
                "plcWrite(connectionAddr, message, delayMS)"));
            Functions.Add(new TFuncRec("PLCWRITE", "SSNN", TDataType.dtString, ProtocolWrite,
                "plcWrite(connectionAddr, message, delayMS, collectResults)"));

            Functions.Add(new TFuncRec("PLCREAD", "S", TDataType.dtString, ProtocolRead,
                "plcRead(connectionAddr)", "plcRead(|)", PlcLibrary, "plcRead(connectionAddr)",
                        "*", "plcRead(connectionAddr)"));
            Functions.Add(new TFuncRec("PLCREAD", "SN", TDataType.dtString, ProtocolRead,
                "plcRead(connectionAddr, delayMS)"));
            Functions.Add(new TFuncRec("PLCREAD", "SNN", TDataType.dtString, ProtocolRead,
                "plcRead(connectionAddr, delayMS, collectResults)"));

            Functions.Add(new TFuncRec("PLCOPEN", "S", TDataType.dtNumber, Open,
                "plcOpen(connectionAddr [, parameters])", "plcOpen(|)", PlcLibrary, "plcOpen(connectionAddr)",
                        "*", "plcOpen(connectionAddr)"));
            Functions.Add(new TFuncRec("PLCOPEN", "SD", TDataType.dtNumber, Open,
                "plcTemperatureRead(connectionAddr, parameters)"));

            Functions.Add(new TFuncRec("PLCCLOSE", "M", TDataType.dtString, Close,
                "plcClose(connectionAddr)", "plcClose(|)", PlcLibrary, "plcClose(connectionAddr)",
                        "*", "plcClose(connectionAddr)"));

            // These three take no arguments and give the constants 0, 1 and 2.
            Functions.Add(new TFuncRec("PLCLOW", "", TDataType.dtString, Low,
                "plcLow", "plcLow|", PlcLibrary, "plcLow",
                        "*", ""));
            Functions.Add(new TFuncRec("PLCHIGH", "", TDataType.dtString, High,
                "plcHigh", "plcHigh|", PlcLibrary, "plcHigh",
                        "*", ""));
            Functions.Add(new TFuncRec("PLCTOGGLE", "", TDataType.dtString, Toggle,
                "plcToggle", "plcToggle|", PlcLibrary, "plcToggle",
                        "*", ""));


        }

        /// <summary>
        /// Throws ArgumentException when plcOpen has not registered the address. Setting Context
        /// under the shared lock makes the transport use the calling evaluation's context, whose
        /// worker token the network transport waits on.
        /// </summary>
        private ConnectionController GetConnectionController(IIpContext context, string connectionAddress)
        {
            ConnectionController connectionControl = null;
            lock (_mutex)
            {
                if (!_connections.ContainsKey(connectionAddress))
                    throw new ArgumentException(string.Format("There is no device connection with {0}", connectionAddress));
                connectionControl = _connections[connectionAddress];
                connectionControl.Context = context;
            }
            return connectionControl;
        }


        /// <summary>
        /// Encodes a pin command and writes it without reading a reply; callers that need the reply
        /// go through SendCommandAndReadStatus. Example: pin 5, funcId 3 and parameters {"2"} give
        /// "PN:5;TP:3;P0:2;". With no extra parameters, only the PN and TP pairs are sent.
        /// </summary>
        public void SendSerialCommand(IIpContext ctx, string connectionAddress, int pin, int funcId, params string[] parameters)
        {
            ConnectionController connectionControl = GetConnectionController(ctx, connectionAddress);
            // Monitor locks are re-entrant, so this succeeds when SendCommandAndReadStatus already
            // holds the same Mutex on this thread.
            lock (connectionControl.Mutex)
            {
                ICommunication communicator = connectionControl.Communication;
                StringBuilder builder = new StringBuilder();
                builder.Append(PinTag);
                builder.Append(":");
                builder.Append(pin);
                builder.Append(";");
                builder.Append(TypeTag);
                builder.Append(":");
                builder.Append(funcId);
                builder.Append(";");
                if (parameters != null)
                {
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        builder.Append("P");
                        builder.Append(i);
                        builder.Append(":");
                        builder.Append(parameters[i]);
                        builder.Append(";");
                    }
                }
                string message = builder.ToString();
                communicator.Write(message);
            }
        }

        /// <summary>
        /// Reads one reply. A network reply is passed to ObjectHelper.DeserializeObject as a
        /// Results object, and only its Value is returned. Any other reply becomes a double when
        /// double.TryParse, using the current culture, accepts it; otherwise it stays the raw
        /// string.
        /// </summary>
        public object ReadStatus(IIpContext ctx, string connectionAddress)
        {
       
            ConnectionController connectionControl = GetConnectionController(ctx, connectionAddress);
            lock (connectionControl.Mutex)
            {

                ICommunication communicator = connectionControl.Communication;
                string response = communicator.ReadValue();
                if (communicator is NetworkCommunication)
                {
                    Results res = ObjectHelper.DeserializeObject<Results>(response);
                    return res.Value;
                }

                double realResponse;
                if (double.TryParse(response, out realResponse))
                {
                    return realResponse;
                }
                return response;
            }
        }

        /// <summary>
        /// Shape of a network reply; only Value is read from it.
        /// </summary>
        public class Results
        {
            public double Value { get; set; }
        }



        /// <summary>
        /// Sends one command and reads its reply while holding the connection's lock, so no other
        /// command's reply can come in between.
        /// </summary>
        private IpValue SendCommandAndReadStatus(IIpContext ctx, string connectionAddr, int pin, int funcId, params string[] parameters)
        {
            lock (GetConnectionController(ctx, connectionAddr).Mutex)
            {
                SendSerialCommand(ctx, connectionAddr, pin, funcId, parameters);
                return new IpValue(ReadStatus(ctx, connectionAddr));
            }
        }

        /// <summary>
        /// The pin handlers send these funcId values: 0 for digital write, 1 for digital read, 2
        /// for analog write, 3 for analog read and 4 for temperature read. Here two arguments send
        /// no parameters, and three send the third argument as an integer in P0.
        /// </summary>
        public IpValue AnalogRead(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            string connectionAddr = args[0].StringValue;
            if (args.Length == 2)
            {
                return SendCommandAndReadStatus(ctx, connectionAddr, args[1].IntValue, 3);
            }
            return SendCommandAndReadStatus(ctx, connectionAddr, args[1].IntValue, 3, args[2].IntValue.ToString());
        }

        public IpValue AnalogWrite(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            string connectionAddr = args[0].StringValue;
            // Three arguments send the value as P0, four add the duration as P1, and five add the
            // mode as P2.
            switch (args.Length)
            {
                case 3:
                    return SendCommandAndReadStatus(ctx, connectionAddr, args[1].IntValue, 2, args[2].IntValue.ToString());
                case 4:
                    // DoubleValue is formatted with the invariant culture, so 1.5 goes out as
                    // "1.5".
                    return SendCommandAndReadStatus(ctx, connectionAddr, args[1].IntValue, 2, args[2].IntValue.ToString(), args[3].DoubleValue.ToString(CultureInfo.InvariantCulture));
                case 5:
                    return SendCommandAndReadStatus(ctx, connectionAddr, args[1].IntValue, 2, args[2].IntValue.ToString(), args[3].DoubleValue.ToString(CultureInfo.InvariantCulture), args[4].DoubleValue.ToString(CultureInfo.InvariantCulture));
            }
            // Reached only for argument counts outside 3 to 5. No command is written first, so
            // this only reads whatever reply comes next.
            return new IpValue(ReadStatus(ctx, connectionAddr));
        }

        public IpValue DigitalRead(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            // Two arguments send no parameters; a third, the overwrite argument, goes out as an
            // integer in P0.
            string connectionAddr = args[0].StringValue;
            if (args.Length == 2)
            {
                return SendCommandAndReadStatus(ctx, connectionAddr, args[1].IntValue, 1);
            }
            return SendCommandAndReadStatus(ctx, connectionAddr, args[1].IntValue, 1, args[2].IntValue.ToString());
        }
        public IpValue DigitalWrite(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            // Three arguments send only the value as P0. Otherwise args[3] is the pulse duration,
            // sent as P1 in the invariant culture.
            string connectionAddr = args[0].StringValue;
            if (args.Length == 3)
            {
                return SendCommandAndReadStatus(ctx, connectionAddr, args[1].IntValue, 0, args[2].IntValue.ToString());
            }
            return SendCommandAndReadStatus(ctx, connectionAddr, args[1].IntValue, 0, args[2].IntValue.ToString(), args[3].DoubleValue.ToString(CultureInfo.InvariantCulture));
        }
        public IpValue Low(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            return new IpValue(0d);
        }
        public IpValue High(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            return new IpValue(1d);
        }
        public IpValue Toggle(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            return new IpValue(2d);
        }
        public IpValue TemperatureRead(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            // Two arguments send no parameters; a third, the sensor argument, goes out as an
            // integer in P0.
            string connectionAddr = args[0].StringValue;
            if (args.Length == 2)
            {
                return SendCommandAndReadStatus(ctx, connectionAddr, args[1].IntValue, 4);
            }
            return SendCommandAndReadStatus(ctx, connectionAddr, args[1].IntValue, 4, args[2].IntValue.ToString());
        }
        /// <summary>
        /// Sends the message as given, with no PN/TP encoding. delayMs (default 0) is slept after
        /// the write and after each read. collectResults (default false) switches from a plain true
        /// result to reading every reply that follows.
        /// </summary>
        public IpValue ProtocolWrite(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            string connectionAddr = args[0].StringValue;
            string message = args[1].StringValue;
            var ctrl = GetConnectionController(ctx, connectionAddr);
            int delayMs = 0;
            if (args.Length >= 3)
            {
                delayMs = args[2].IntValue;
            }

            bool collect = false;

            if (args.Length >= 4)
            {
                collect = args[3].BoolValue;
            }

            // The whole write-then-read sequence stays under the device lock, so replies meant for
            // other formulas cannot be collected here.
            lock (ctrl.Mutex)
            {
                var comm = ctrl.Communication;
                if (collect)
                {
                    // In this branch, exceptions from Write are not caught and reach the caller.
                    comm.Write(message);
                    Thread.Sleep(delayMs);
                    List<object> response = ReadAndCollect(comm, delayMs);
                    // An empty list means the first read already threw, so no reply arrived; NaN
                    // marks that case.
                    if (response.Count == 0)
                    {
                        return (IpValue)Double.NaN;
                    }
                    return (IpValue)response;
                }
                else
                {
                    // Any failure while writing or sleeping becomes NaN instead of an exception.
                    try
                    {
                        comm.Write(message);
                        Thread.Sleep(delayMs);
                        return (IpValue)true;
                    }
                    catch (Exception)
                    {
                        return (IpValue)Double.NaN;
                    }
                }
            }
        }

        /// <summary>
        /// Reads without writing first. Defaults: delayMs 0, collectResults false. A single read
        /// returns a double when parsing succeeds and the raw string otherwise, and NaN if the read
        /// throws, such as on a serial read timeout.
        /// </summary>
        public IpValue ProtocolRead(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            string connectionAddr = args[0].StringValue;
            var ctrl = GetConnectionController(ctx, connectionAddr);
            int delayMs = 0;
            if (args.Length >= 2)
            {
                delayMs = args[1].IntValue;
            }
            bool collect = false;
            if (args.Length >= 3)
            {
                collect = args[2].BoolValue;
            }
            lock (ctrl.Mutex)
            {
                var comm = ctrl.Communication;

                if (collect)
                {
                    List<object> response = ReadAndCollect(comm, delayMs);
                    if (response.Count == 0)
                    {
                        return (IpValue)Double.NaN;
                    }
                    return (IpValue)response;
                }
                else
                {

                    try
                    {
                        string response = comm.ReadValue();
                        Thread.Sleep(delayMs);
                        double douResponse;

                        if (Double.TryParse(response, out douResponse))
                        {
                            return (IpValue)douResponse;
                        }
                        return (IpValue)response;
                    }
                    catch (Exception)
                    {
                        return (IpValue)Double.NaN;
                    }
                }
            }
        }

        /// <summary>
        /// Reads replies until ReadValue or the sleep throws, and returns all of them in order,
        /// with numbers as doubles. The exception is the only way out of the loop; for a serial
        /// port it is the ReadLine timeout, 2000 ms unless readTimeout is set, so an idle line ends
        /// the collection. Example: the replies "12" and "ok" followed by a timeout give [12,
        /// "ok"].
        /// </summary>
        public static List<object> ReadAndCollect(ICommunication communication, int delayMs)
        {
            List<object> actual = new List<object>();
            try
            {
                while (true)
                {
                    string response = communication.ReadValue();
                    Thread.Sleep(delayMs);
                    double douResponse;
                    if (Double.TryParse(response, out douResponse))
                    {
                        actual.Add(douResponse);
                    }
                    else
                    {
                        actual.Add(response);
                    }
                }
            }
            catch (Exception)
            {
                //Stop Reading.
            }
            return actual;
        }

        /// <summary>
        /// Creates the controller the first time an address is used and reuses it afterwards. On
        /// reuse, the parameters are ignored and only Context is updated. The result is IsValid:
        /// true for any network address, and whether the port opened for a serial one.
        /// </summary>
        public IpValue Open(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            lock (_mutex)
            {
                string connectionAddr = args[0].StringValue;
                // Case-insensitive keys, so "BaudRate" and "baudrate" both reach the transport
                // constructors.
                Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                if (args.Length > 1)
                {
                    foreach (var item in args[1].Dictionary.Keys)
                    {
                        parameters.Add(item.ToString(), args[1].Dictionary[item].Value);
                    }
                }

                ConnectionController ctrl = null;
                if (!_connections.ContainsKey(connectionAddr))
                {
                    // If the transport cannot be created, because the address is not recognized or
                    // the port fails to open, this throws before Add, so nothing is registered.
                    ctrl = new ConnectionController(connectionAddr, parameters);
                    _connections.Add(connectionAddr, ctrl);
                }
                else
                {
                    ctrl = _connections[connectionAddr];
                }
                ctrl.Context = ctx;
                return new IpValue(ctrl.IsValid);
            }
        }

        /// <summary>
        /// Disposes the transport and removes the entry; an address that was never opened is
        /// ignored. The formula result is null in every case.
        /// </summary>
        public IpValue Close(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            lock (_mutex)
            {
                string connectionAddr = args[0].StringValue;
                if (_connections.ContainsKey(connectionAddr))
                {
                    ConnectionController controller = _connections[connectionAddr];
                    controller.Dispose();
                    _connections.Remove(connectionAddr);
                }
            }
            return null;
        }
    }
}
