/*
 * Static helpers that move ASCII text or raw bytes over a NetworkStream without framing: a read
 * returns whatever is buffered at that moment, so it may hold several writes or part of one. A
 * null stream makes every call a no-op.
 */
using Solrilor.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;

namespace Solrilor.Utils.Network
{
    public class TcpHelper
    {
        public static void WriteMessage(NetworkStream stream, string message)
        {
            if (stream == null)
                return;

            // Encoding.ASCII turns every character above 127 into '?'.
            var msg = Encoding.ASCII.GetBytes(message);
            stream.Write(msg, 0, msg.Length);
        }

        /// <summary>
        /// Writes the bytes as they are; a null stream makes this a no-op.
        /// </summary>
        public static void WriteMessage(NetworkStream stream, byte[] message)
        {
            if (stream == null)
                return;
            stream.Write(message, 0, message.Length);
        }

        /// <summary>
        /// message stays null when the stream is null or the poll below times out, and no exception
        /// signals either case.
        /// </summary>
        public static void ReadMessage(NetworkStream stream, out string message)
        {
            message = null;
            if (stream == null)
                return;

            // Polls every 100 ms until data arrives, giving up after the stream's ReadTimeout when one is set.
            int waited = 0;
            while (!stream.DataAvailable)
            {
                if (stream.ReadTimeout != System.Threading.Timeout.Infinite && waited >= stream.ReadTimeout)
                    return;
                System.Threading.Thread.Sleep(100);
                waited += 100;
            }

            List<byte> data = new List<byte>();
            // Reads in chunks of up to 4096 bytes until nothing more is buffered, e.g. 5000
            // waiting bytes take at least two reads.
            do
            {
                byte[] message_buffer = new byte[4096];
                int bytesRead = 0;
                bytesRead = stream.Read(message_buffer, 0, message_buffer.Length);
                data.AddRange(ArrayHelper.Slice(message_buffer, 0, bytesRead));
            } while (stream.DataAvailable);
            message = Encoding.ASCII.GetString(data.ToArray());
        }
    }
}
