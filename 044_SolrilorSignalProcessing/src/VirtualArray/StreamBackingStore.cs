using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Solrilor.SignalProcessing.VirtualArray
{
	/// <summary>
	/// Allows a stream to serve as backing for a VirtualArray object.
	/// The Stream must be readable and support random access. It can also
	/// be writeable.
	/// This class requires that the data in the stream has a specific
	/// arrangement; contiguous bytes in the steam correspond to an array,
	/// where the type of the array is the same type as given to the
	/// StreamBackingStore constructor.
	/// The length of the stream is not managed by the StreamBackingStore.
	/// When a stream grows to be bigger than the dataset, it is kept, although
	/// it should not be used. Beacuse of this, accessing this class through
	/// multiple StreamBackingStore objects may not give expected results.
	/// </summary>
	public class StreamBackingStore<T>
		: CacheDataSource<T>
		where T : struct
	{
		/// <summary>
		/// Becomes null after Dispose; any later Read or Write will then throw.
		/// </summary>
		Stream stream;
		readonly bool ownsStream;

		long itemCount;
		readonly int itemSize;
		/// <summary>
		/// Transfers are split so that one Stream.Read or Write moves at most about 64 KB; for
		/// 8-byte items that is 8192 items per call.
		/// </summary>
		readonly int maxItemsPerTransfer; // Max number of elements per call to Stream.Read/Write

		/// <summary>
		/// Logical length in items. It may be less than itemCount when a new store is created with
		/// a given length shorter than the stream, and it grows on writes past the end.
		/// </summary>
		long length;

		/// <summary>
		/// Construct a stream from an existing file.
		/// </summary>
		/// <param name="path">Path to the file containing the data</param>
		public StreamBackingStore(string path) : this(new FileStream(path, FileMode.Open), true) {
		}
		/// <summary>
		/// Construct a writeable stream from a new file.
		/// </summary>
		/// <param name="path">Path of the file that should be created</param>
		/// <param name="length">Length in elements</param>
		public StreamBackingStore(string path, long length) : this(new FileStream(path, FileMode.Create), true, length) {
		}
		/// <summary>
		/// Construct a stream from a stream.
		/// </summary>
		/// <param name="stream">The Stream used as backing for the VirtualArray</param>
		/// <param name="ownsStream"> Flag that indicates if the StreamBackingStore object owns
		/// the stream. If true, Dispose in the StreamBackingStore object will also close
		/// the stream object passed in here. </param>
		public StreamBackingStore(Stream stream, bool ownsStream) : base(Math.Max((32768 / Marshal.SizeOf(typeof(T))), 1)) {
			this.stream = stream;
			this.ownsStream = ownsStream;

			itemSize = Marshal.SizeOf(typeof(T));

			// Keeps at least one item per transfer, even for structs larger than 64 KB.
			maxItemsPerTransfer = Math.Max(65536 / itemSize, 1);

			// The stream may not be an exact multiple of the item size.
			// Since the itemCount is used to discriminate which parts of which
			// blocks are filled and which are not, we want to round down (if such occurs).
			itemCount = stream.Length / itemSize;
			// itemCount counts only whole items in the stream; a trailing partial item is ignored
			// by Read.
			length = itemCount;
		}

		/// <summary>
		/// Construct a writeable stream from a stream.
		/// </summary>
		/// <param name="stream">The Stream used as backing for the VirtualArray</param>
		/// <param name="ownsStream"> Flag that indicates if the StreamBackingStore object owns
		/// the stream. If true, Dispose in the StreamBackingStore object will also close
		/// the stream object passed in here. </param>
		/// <param name="length">Length in elements</param>
		public StreamBackingStore(Stream stream, bool ownsStream, long length) : this(stream, ownsStream) {
			if (itemCount < length) {
				// The stream is extended only, never shortened, so an existing longer file keeps
				// its extra bytes.
				stream.SetLength(length * itemSize);
				itemCount = length;
			}
			this.length = length;
		}


		public override bool IsReadOnly {
			get { return !stream.CanWrite; }
		}

		public override long Length {
			get { return length; }
		}


		public override void Dispose() {
			Dispose(true);
		}
		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				// Revoke all buffers that might be using this store.
				RevokeAllBuffers();

				if (ownsStream) {
					stream.Close();
				}
				stream = null;
			}
		}


		protected override void Read(long logicalIndex, T[] buffer, int count) {
			if (count <= 0) { return; }
			// Item i starts at byte i * itemSize; the data has no header.
			stream.Seek(logicalIndex * itemSize, SeekOrigin.Begin);

			int index = 0;

			var byteBuffer = buffer as byte[];
			// For byte arrays the data is read straight into the caller's buffer, with no copy or
			// pinning.
			if (byteBuffer != null) {
				do {
					int toRead = Math.Min(count, maxItemsPerTransfer);	// Some data types can't be transfered all at once
					if (logicalIndex + toRead > itemCount) {
						// Requests entirely past the stored data return without touching the rest
						// of the buffer, so those elements keep whatever values they already had.
						if (logicalIndex >= itemCount) { return; }
						toRead = (int)(itemCount - logicalIndex);
					}

					stream.Read(byteBuffer, index, toRead);

					logicalIndex += toRead;
					index += toRead;
					count -= toRead;
				} while (count > 0);
			} else {
				do {
					int toRead = Math.Min(count, maxItemsPerTransfer);	// Some data types can't be transfered all at once
					if (logicalIndex + toRead > itemCount) {
						if (logicalIndex >= itemCount) { return; }
						toRead = (int)(itemCount - logicalIndex);
					}

					int byteCount = toRead * itemSize;

					// The scratch array is sized by the first chunk, which is the largest, so it
					// is reused for every later, smaller chunk.
					if (byteBuffer == null) { byteBuffer = new byte[byteCount]; }
					stream.Read(byteBuffer, 0, byteCount);
					// Pinning keeps the managed array from moving while Marshal.Copy writes
					// through a raw address.
					GCHandle h = GCHandle.Alloc(buffer, GCHandleType.Pinned);
					try {
						Marshal.Copy(byteBuffer, 0, Marshal.UnsafeAddrOfPinnedArrayElement(buffer, index), byteCount);
					} finally {
						h.Free();
					}

					logicalIndex += toRead;
					index += toRead;
					count -= toRead;
				} while (count > 0);
			}
		}

		protected override void Write(long index, T[] buffer, int count) {
			if (count <= 0) { return; }
			stream.Seek(index * itemSize, SeekOrigin.Begin);
			int bufIndex = 0;

			var byteBuffer = buffer as byte[];

			if (byteBuffer != null) {
				do {
					int toWrite = Math.Min(count, maxItemsPerTransfer);	// Some data types can't be transfered all at once
					stream.Write(byteBuffer, bufIndex, toWrite);

					index += toWrite;
					bufIndex += toWrite;
					count -= toWrite;
				} while (count > 0);
			} else {
				do
				{
					int toWrite = Math.Min(count, maxItemsPerTransfer);	// Some data types can't be transfered all at once
					int byteCount = toWrite * itemSize;

					if (byteBuffer == null) { byteBuffer = new byte[byteCount]; }
					GCHandle h = GCHandle.Alloc(buffer, GCHandleType.Pinned);
					try {
						Marshal.Copy(Marshal.UnsafeAddrOfPinnedArrayElement(buffer, bufIndex), byteBuffer, 0, byteCount);
					} finally { h.Free(); }

					stream.Write(byteBuffer, 0, byteCount);

					index += toWrite;
					bufIndex += toWrite;
					count -= toWrite;
				} while (count > 0);
			}

			// A write past the end extends both the readable item count and the logical length.
			if (index > itemCount) { itemCount = index; }
			if (index > length) { length = index; }
		}
	}
}
