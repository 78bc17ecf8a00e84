// Stand-in for the BDF ("binary data file") layout of the TpcServer's BdFileAPI, which is not to
// be had: the file is the magic "BDF1" followed by records, each a type byte, an Int32 payload
// length and the payload (little-endian, strings as BinaryWriter writes them). Groups are the
// writer's clusters; inputs are numbered in the order their headers were written in the cluster.
namespace BdFileAPI
{
    internal enum BdfRecord : byte
    {
        /// <summary>cluster, start time (ticks), mode, sample rate, timebase divisor, trigger sample</summary>
        Cluster = 1,
        /// <summary>cluster, board, input, analog mask, marker mask, range, offset %, volt-to-physical factor and constant</summary>
        InputHeader = 2,
        /// <summary>cluster, input position, key, value</summary>
        Attribute = 3,
        /// <summary>cluster, streamer, input position, block</summary>
        Streamer = 4,
        /// <summary>cluster, streamer, count, count raw Int16 samples</summary>
        Data = 5,
        /// <summary>cluster, block, trigger time (ps), block length, input position</summary>
        EndOfRecord = 6,
        /// <summary>cluster: all its attributes are written</summary>
        AttributesWritten = 7,
    }

    internal static class BdfFormat
    {
        public static readonly byte[] Magic = { (byte)'B', (byte)'D', (byte)'F', (byte)'1' };
    }
}
