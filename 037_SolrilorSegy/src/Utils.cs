/*
 * Static helpers that write negated integers to a stream and convert text bytes between ASCII and
 * the IBM037 (EBCDIC) code page.
 */
using System;
using System.Text;
using System.IO;

namespace Solrilor.Segy
{
    public class Utils
    {
        /// <summary>
        /// Writes the two's complement of value, which is -value, as 4 bytes in the machine's byte
        /// order and adds 4 to offset; WriteShort does the same with 2 bytes.
        /// </summary>
        public static void WriteInt32(FileStream stream, int value, ref int offset)
        {
            byte[] data = Utils.TwosComplement(value);
            stream.Write(data, 0, data.Length);
            offset = offset + data.Length;
        }

        public static void WriteShort(FileStream stream, short value, ref int offset)
        {

            byte[] data = Utils.TwosComplement(value);
            stream.Write(data, 0, data.Length);
            offset = offset + data.Length;
        }

        public static short TwosComplementShort(short value)
        {
            // ~value + 1 negates: 5 gives -5, and short.MinValue wraps back to itself when cast to
            // short.
            return (short)(~value + 1);
        }

        public static byte[] TwosComplement(short value)
        {
            short data = TwosComplementShort(value);
            return BitConverter.GetBytes(data);
        }

        public static int TwosComplementInt32(int value)
        {
            return ~value + 1;
        }

        public static byte[] TwosComplement(int value)
        {
            int data = TwosComplementInt32(value);
            return BitConverter.GetBytes(data);
        }

        /// <summary>
        /// Encoding.GetEncoding throws if the IBM037 code page is not available to the runtime, and
        /// ASCII decoding turns bytes above 127 into '?'.
        /// </summary>
        public static byte[] ConvertAsciiToEbcdic(byte[] asciiData)
        {
            Encoding asciiEncode = Encoding.ASCII;
            Encoding ebcdicEncode = Encoding.GetEncoding("IBM037");
            return Encoding.Convert(asciiEncode, ebcdicEncode, asciiData);
        }

        /// <summary>
        /// Characters of code page 037 that have no ASCII equivalent come out as '?'.
        /// </summary>
        public static byte[] ConvertEbcdicToAscii(byte[] ebcdicData)
        {
            Encoding asciiEncode = Encoding.ASCII;
            Encoding ebcdicEncode = Encoding.GetEncoding("IBM037");
            return Encoding.Convert(ebcdicEncode, asciiEncode, ebcdicData);
        }

    }
}
