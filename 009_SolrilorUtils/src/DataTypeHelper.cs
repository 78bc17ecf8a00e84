/*
 * Converts shorts, ints, floats and byte arrays between little- and big-endian order. Overloads
 * taking one ordering compare it with the machine's native order from BitConverter.IsLittleEndian
 * and reverse bytes only when they differ. Overloads taking a source and a destination ordering
 * reverse whenever the two differ, without looking at the machine. The ConvertFromSource methods
 * use native order as the destination and delegate to the two-ordering overloads, while the
 * private ReverseBytes helpers do the swapping through BitConverter.GetBytes and Array.Reverse.
 */
namespace Solrilor.Utils
{
    using System;

    public class DataTypeHelper
    {
        /// <summary>
        /// Returns the float's four bytes laid out in the destination order, ready to write out; an
        /// unrecognised ordering yields native order.
        /// </summary>
        public static byte[] ConvertToOrdering(float value, Endianness destinationOrdering)
        {
            switch (destinationOrdering)
            {
                case Endianness.LittleEndian:
                    return BitConverter.IsLittleEndian
                        ? BitConverter.GetBytes(value)
                        : ReverseBytes(value);
                case Endianness.BigEndian:
                    return BitConverter.IsLittleEndian
                        ? ReverseBytes(value)
                        : BitConverter.GetBytes(value);
                default:
                    return BitConverter.GetBytes(value);
            }
        }

        /// <summary>
        /// The returned int holds its bytes in destination order when stored natively, so its
        /// numeric value can change: on a little-endian machine, 1 converted to BigEndian becomes
        /// 16777216 (0x01000000).
        /// </summary>
        public static int ConvertToOrdering(int value, Endianness destinationOrdering)
        {
            switch (destinationOrdering)
            {
                case Endianness.LittleEndian:
                    return BitConverter.IsLittleEndian
                        ? value
                        : ReverseBytes(value);
                case Endianness.BigEndian:
                    return BitConverter.IsLittleEndian
                        ? ReverseBytes(value)
                        : value;
                default:
                    return value;
            }
        }

        /// <summary>
        /// Reverses purely on inequality of the two orderings, so applying it twice with the same
        /// arguments gives back the original value.
        /// </summary>
        public static int ConvertToOrdering(int value, Endianness sourceOrdering, Endianness destinationOrdering)
        {
            if (sourceOrdering == destinationOrdering)
                return value;
            return ReverseBytes(value);
        }

        public static short ConvertToOrdering(short value, Endianness ordering)
        {
            switch (ordering)
            {
                case Endianness.LittleEndian:
                    return BitConverter.IsLittleEndian
                        ? value
                        : ReverseBytes(value);
                case Endianness.BigEndian:
                    return BitConverter.IsLittleEndian
                        ? ReverseBytes(value)
                        : value;
                default:
                    return value;
            }
        }

        public static short ConvertToOrdering(short value, Endianness sourceOrdering, Endianness destinationOrdering)
        {
            if (sourceOrdering == destinationOrdering)
                return value;
            return ReverseBytes(value);
        }

        /// <summary>
        /// Returns the same array instance when the orderings match; otherwise it returns a
        /// reversed copy and leaves the input untouched. The whole array is reversed as one value,
        /// so a buffer holding several values would also have their sequence swapped.
        /// </summary>
        public static byte[] ConvertToOrdering(byte[] value, Endianness sourceOrdering, Endianness destinationOrdering)
        {
            if (sourceOrdering == destinationOrdering)
                return value;

            var result = new byte[value.Length];
            Array.Copy(value, result, value.Length);
            Array.Reverse(result);
            return result;
        }

        /// <summary>
        /// Converts a value read in sourceEndianness into native order; for example, 0x0102 read as
        /// big-endian becomes 0x0201 on a little-endian machine.
        /// </summary>
        public static short ConvertFromSource(short value, Endianness sourceEndianness)
        {
            var desinationEndianness = BitConverter.IsLittleEndian
                                           ? Endianness.LittleEndian
                                           : Endianness.BigEndian;
            return ConvertToOrdering(value, sourceEndianness, desinationEndianness);
        }

        public static int ConvertFromSource(int value, Endianness sourceEndianness)
        {
            var desinationEndianness = BitConverter.IsLittleEndian
                                           ? Endianness.LittleEndian
                                           : Endianness.BigEndian;
            return ConvertToOrdering(value, sourceEndianness, desinationEndianness);
        }

        public static byte[] ConvertFromSource(byte[] value, Endianness sourceEndianness)
        {
            var desinationEndianness = BitConverter.IsLittleEndian
                                           ? Endianness.LittleEndian
                                           : Endianness.BigEndian;
            return ConvertToOrdering(value, sourceEndianness, desinationEndianness);
        }

        private static byte[] ReverseBytes(float value)
        {
            var buffer = BitConverter.GetBytes(value);
            Array.Reverse(buffer);
            return buffer;
        }

        private static byte[] ReverseBytes(double value)
        {
            var buffer = BitConverter.GetBytes(value);
            Array.Reverse(buffer);
            return buffer;
        }

        /// <summary>
        /// Round-trips through a byte array with GetBytes, a reverse, then ToInt32 from offset 0,
        /// so 0x01020304 becomes 0x04030201.
        /// </summary>
        private static int ReverseBytes(int value)
        {
            var buffer = BitConverter.GetBytes(value);
            Array.Reverse(buffer);
            return BitConverter.ToInt32(buffer, 0);
        }

        private static short ReverseBytes(short value)
        {
            var buffer = BitConverter.GetBytes(value);
            Array.Reverse(buffer);
            return BitConverter.ToInt16(buffer, 0);
        }
    }
}
