using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Solrilor.Utils.VirtualArray
{
	/// <summary>
	/// Provides backing store from a stream, usually an open file.
	/// </summary>
	public class StreamBackingStore<T> : DualBlockBufferBackingStore<T>
		where T : struct
	{
		private Stream stream;
		private readonly bool ownsStream;
		private long itemCount;
		private readonly int itemSize;
		private readonly int maxItemsPerTransfer;


		/// <summary>
		/// Provides backing store from a file, opened allowing read, write,
		/// and sharing.
		/// </summary>
		/// <param name="path">path to file</param>
		public StreamBackingStore(string path)
			: this(new FileStream(path, FileMode.Open), true)
		{
		}


		/// <summary>
		/// Provides backing store from a file, opened allowing read, write,
		/// and sharing.
		/// </summary>
		/// <param name="path">path to file</param>
		/// <param name="length">desired length of virtual array</param>
		public StreamBackingStore(string path, long length)
			: this(new FileStream(path, FileMode.Create), true, length)
		{
		}


		/// <summary>
		/// Constructs a new backing store instance depending on the
		/// specified stream and ownership.
		/// </summary>
		/// <param name="stream">stream that provides backing store</param>
		/// <param name="ownsStream">true if the specified instance
		/// passes ownership to this instance</param>
		public StreamBackingStore(Stream stream, bool ownsStream)
			: base(!stream.CanWrite)
		{
			this.stream = stream;
			// The stream is closed on Dispose only when ownsStream is true.
			this.ownsStream = ownsStream;
			itemSize = Marshal.SizeOf(typeof(T));
			// Transfers are capped at 64 KiB of data per call, with at least one item for elements
			// larger than that.
			maxItemsPerTransfer = Math.Max(65536 / itemSize, 1);
			// Trailing bytes that do not fill a whole item are ignored.
			itemCount = stream.Length / itemSize;
			// The length of the backing store starts as the number of whole items in the stream.
			length = itemCount;
		}


		/// <summary>
		/// Constructs a new backing store instance depending on the
		/// specified stream and ownership, with the desired length.
		/// </summary>
		/// <param name="stream">stream that provides backing store</param>
		/// <param name="ownsStream">true if the specified instance
		/// passes ownership to this instance</param>
		/// <param name="length">desired length of virtual array</param>
		public StreamBackingStore(Stream stream, bool ownsStream, long length)
			: this(stream, ownsStream)
		{
			// the provided stream could be bigger than requested length
			if (itemCount < length)
			{
				stream.SetLength(length * itemSize);
				itemCount = length;
			}
			// Length is taken as requested even when the stream is longer, so extra items in the
			// stream are hidden.
			this.length = length;
		}



		/// <summary>
		/// Releases resources owned by this instance according to ownership.
		/// </summary>
		/// <param name="disposing">true when being disposed</param>
		protected override void Dispose(bool disposing)
		{
			// The base dispose runs first, while the stream is still open.
			base.Dispose(disposing);
			if (disposing)
			{
				if (ownsStream)
					stream.Close();
				stream = null;
			}
		}


		protected override void Read(long logicalIndex, T[] buffer, int count)
		{
			if (count <= 0)
				return;
			stream.Seek(logicalIndex * itemSize, SeekOrigin.Begin);
			int offset = 0;
			// For byte elements the caller's array can receive stream data directly, since items
			// and bytes coincide.
			byte[] rawBuffer = buffer as byte[];
			if (rawBuffer != null)
			{
				// direct read from stream into buffer without conversion
				do
				{
					int batchItemCount = Math.Min(count, maxItemsPerTransfer);
					// some streams and backing stores could turn out larger then actually available
					if (logicalIndex + batchItemCount > itemCount)
					{
						// reached an index beyond what's actually there
						if (logicalIndex >= itemCount)
							return;
						// Clips the batch at itemCount; the rest of the caller's buffer keeps its
						// earlier contents.
						batchItemCount = (int)(itemCount - logicalIndex);
					}
					stream.Read(rawBuffer, offset, batchItemCount);
					logicalIndex += batchItemCount;
					offset += batchItemCount;
					count -= batchItemCount;
				} while (count > 0);
				return;
			}
			// use blocks of raw storage to convert as needed into appropriate type
			do
			{
				int batchItemCount = Math.Min(count, maxItemsPerTransfer);
				// some streams and backing stores could turn out larger then actually available
				if (logicalIndex + batchItemCount > itemCount)
				{
					// reached an index beyond what's actually there
					if (logicalIndex >= itemCount)
						return;
					batchItemCount = (int)(itemCount - logicalIndex);
				}
				int batchByteSize = batchItemCount * itemSize;
				if (rawBuffer == null)
					rawBuffer = new byte[batchByteSize];
				stream.Read(rawBuffer, 0, batchByteSize);
				// Pinning keeps the managed array from moving while Marshal.Copy writes through
				// its raw address.
				GCHandle h = GCHandle.Alloc(buffer, GCHandleType.Pinned);
				try
				{
					// Copies raw bytes, so T must have no references and its layout must match the
					// stored bytes.
					Marshal.Copy(rawBuffer, 0, Marshal.UnsafeAddrOfPinnedArrayElement(buffer, offset), batchByteSize);
				}
				finally
				{
					h.Free();
				}
				logicalIndex += batchItemCount;
				offset += batchItemCount;
				count -= batchItemCount;
			} while (count > 0);
		}


		protected override void Write(long logicalIndex, T[] buffer, int count)
		{
			Write(logicalIndex, buffer, 0, count);
		}

		/// <summary>
		/// Extension of writing functionality for array block writer.
		/// </summary>
		/// <param name="logicalIndex"></param>
		/// <param name="buffer"></param>
		/// <param name="offset"></param>
		/// <param name="count"></param>
		protected void Write(long logicalIndex, T[] buffer, int offset, int count)
		{
			if (count <= 0)
				return;
			stream.Seek(logicalIndex * itemSize, SeekOrigin.Begin);
			// Same direct byte path as in Read.
			byte[] rawBuffer = buffer as byte[];
			if (rawBuffer != null)
			{
				// direct write from buffer into stream without conversion
				do
				{
					int batchItemCount = Math.Min(count, maxItemsPerTransfer);
					stream.Write(rawBuffer, offset, batchItemCount);
					logicalIndex += batchItemCount;
					offset += batchItemCount;
					count -= batchItemCount;
				} while (count > 0);
			}
			else
			{
				// use blocks of raw storage to convert as needed into appropriate type
				do
				{
					int batchItemCount = Math.Min(count, maxItemsPerTransfer);
					int batchByteSize = batchItemCount * itemSize;
					if (rawBuffer == null)
						rawBuffer = new byte[batchByteSize];
					GCHandle h = GCHandle.Alloc(buffer, GCHandleType.Pinned);
					try
					{
						Marshal.Copy(Marshal.UnsafeAddrOfPinnedArrayElement(buffer, offset), rawBuffer, 0, batchByteSize);
					}
					finally
					{
						h.Free();
					}
					stream.Write(rawBuffer, 0, batchByteSize);
					logicalIndex += batchItemCount;
					offset += batchItemCount;
					count -= batchItemCount;
				} while (count > 0);
			}
			// Writing past the end grows itemCount and length, so the written data becomes
			// readable.
			if (logicalIndex > itemCount)
				itemCount = logicalIndex;
			if (logicalIndex > length)
				length = logicalIndex;
		}
	}
}
