using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Threading;

namespace Solrilor.SGA2
{
    /// <summary>
    /// Command transfer on an open port. The SGA2 speaks ASCII: commands end with ';', "ADD:n;"
    /// selects module n without a reply, every other command is answered with one line ("\n"), and
    /// a command the module does not know or accept is answered with "ERR".
    /// </summary>
    public static class SgaHelper
    {
        /// <summary>
        /// The reply to an unknown command or a value out of range.
        /// </summary>
        internal const string Error = "ERR";

        /// <summary>
        /// Sends the command and reads the first reply line, after the read delay of the owner's
        /// settings. A port that stays silent throws a TimeoutException. Nothing is logged: the
        /// device search probes ports on a pool thread, and they need not be SGA2 devices.
        /// </summary>
        /// <returns>false if the module answered with an error.</returns>
        public static bool ReadCommand(SerialPort port, string command, IBroadcast owner, out string reply)
        {
            reply = Transfer(port, command, owner.Settings.IgnoreReadDelay ? 0 : owner.Settings.ReadDelayMS);
            return reply != Error;
        }

        /// <summary>
        /// Sends the command (one or more) and collects all reply lines, each one read as a T, into
        /// one string separated by ';'. An error reply or a reply that is no T throws.
        /// </summary>
        public static string ReadAndCollectToString<T>(SerialPort port, string command, IBroadcast owner)
        {
            string reply;
            Log(port, "<-", command);
            ReadCommand(port, command, owner, out reply);
            List<string> values = new List<string>();
            while (true)
            {
                Log(port, "->", reply);
                values.Add(Convert.ToString(Convert.ChangeType(reply, typeof(T), CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
                if (port.BytesToRead == 0)
                {
                    return string.Join(";", values);
                }
                reply = port.ReadLine().TrimEnd('\r');
            }
        }

        /// <summary>
        /// Writes the command, waits readDelay milliseconds for the module to answer and reads one
        /// line.
        /// </summary>
        internal static string Transfer(SerialPort port, string command, int readDelay)
        {
            port.Write(command);
            if (readDelay > 0)
            {
                Thread.Sleep(readDelay);
            }
            return port.ReadLine().TrimEnd('\r');
        }

        /// <summary>
        /// Writes one direction of the conversation to the serial log.
        /// </summary>
        internal static void Log(SerialPort port, string direction, string text)
        {
            SerialOutputLogger.Instance.Write(string.Format("{0} {1} {2}", port.PortName, direction, text), true);
        }
    }
}
