using System;
using System.IO;

namespace Solrilor.HdfFiles.FileStructure {
    /// <summary>
    /// Makes the dataset of the DatasetStream class to a stream and allows thus to access it like a stream.
    /// </summary>
    class DatasetStream : Stream {
        /// <summary>
        /// Initializes a new instance of the DatasetStream class.
        /// </summary>
        /// <param name="dataset">The dataset to get the streamlike view of.</param>
        public DatasetStream(HDF5.Dataset dataset) {
            Dataset = dataset;
            Position = 0;
        }

        /// <summary>
        /// Gets the dataset that is viewed as a stream.
        /// </summary>
        public HDF5.Dataset Dataset { get; private set; }

        /// <summary>
        /// Gets the length in bytes of the underlying stream.
        /// </summary>
        public override long Length {
            // Length is the first dimension of the dataspace, so one element counts as one byte of
            // the stream.
            get { return (long)Dataset.Dataspace.Dimension[0];}
        }

        /// <summary>
        /// Gets a value indicating whether the current stream supports reading.
        /// </summary>
        public override bool CanRead {
            get { return true; }
        }

        /// <summary>
        /// Always gets true.
        /// </summary>
        public override bool CanWrite {
            get { return true; }
        }

        /// <summary>
        /// Always gets false.
        /// </summary>
        public override bool CanSeek {
            get { return false; }
        }

        /// <summary>
        /// Gets or sets the position within the current stream.
        /// </summary>
        public override long Position { get; set; }

        /// <summary>
        /// All changes to the stream are immediately written to the file.
        /// Changes cannot be cached. Thus this method has no effect.
        /// </summary>
        public override void Flush() { }

        /// <summary>
        /// Reads a sequence of bytes from the current stream and advances the position within the stream by the number of bytes read.
        /// </summary>
        /// <param name="buffer">An array of bytes. When this method returns, the buffer contains the specified byte array with the values between offset and (offset + count - 1) replaced by the bytes read from the current source.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin storing the data read from the current stream.</param>
        /// <param name="count">The maximum number of bytes to be read from the current stream.</param>
        /// <returns>The total number of bytes read into the buffer. This can be less than the number of bytes requested if that many bytes are not currently available, or zero (0) if the end of the stream has been reached.</returns>
        public override int Read(byte[] buffer, int offset, int count) {
            // At or past the end nothing is read and 0 is returned, which callers take as end of
            // stream.
            if (Position >= Length) {
                return 0;
            }
            // Clamps count to the bytes left, e.g. Length 100, Position 90 and count 32 read only
            // 10 bytes. The cast is safe because the result is no larger than the int count.
            if (count > Length - Position) {
                count = (int)(Length - Position);
            }
            // Reads count bytes from the dataset at Position into buffer starting at offset.
            Dataset.GetRange((ulong)Position, buffer, offset, count);
            // Position advances only here and in Write, because Seek is not supported.
            Position += count;
            return count;
        }

        /// <summary>
        /// Seeking is not supported.
        /// </summary>
        /// <param name="offset">Not used.</param>
        /// <param name="origin">Not used.</param>
        /// <returns>Never returns.</returns>
        public override long Seek(long offset, SeekOrigin origin) {
            // Seek always throws, matching CanSeek returning false. The Position setter still
            // allows moving directly.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Setting the length is not supported.
        /// </summary>
        /// <param name="value">Not used.</param>
        public override void SetLength(long value) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Writes a sequence of bytes to the current stream and advances the current position within this stream by the number of bytes written.
        /// </summary>
        /// <param name="buffer">An array of bytes. This method copies count bytes from buffer to the current stream.</param>
        /// <param name="offset">The zero-based byte offset in buffer at which to begin copying bytes to the current stream.</param>
        /// <param name="count">The number of bytes to be written to the current stream.</param>
        public override void Write(byte[] buffer, int offset, int count) {
            // Position is not checked against Length here, so what happens when writing past the
            // end is up to Dataset.SetRange.
            Dataset.SetRange((ulong)Position, buffer, offset, count);
            Position += count;
        }
    }
}
