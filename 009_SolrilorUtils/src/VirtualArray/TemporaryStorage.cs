using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Solrilor.Utils.VirtualArray
{
	/// <summary>
	/// Provides for a sequential writing phase followed by random access
	/// through a VirtualArray. The transition occurs when calling GetVirtualArray.
	/// </summary>
	/// <typeparam name="T">element type of virtual array</typeparam>
	public class TemporaryStorage<T> : IDisposable
		where T : struct
	{
		private readonly Impl impl;
		private VirtualArrayWithBackingStore<T> va;

		/// <summary>
		/// Prepares temporary storage to be filled through the writer interface.
		/// </summary>
		/// <param name="tsm">storage manager to use as a context</param>
		public TemporaryStorage(TemporaryStorageManager tsm)
		{
			impl = new Impl(tsm);
			va = null;
		}

		/// <summary>
		/// Prepares temporary storage of the expected length to be filled through the writer interface.
		/// </summary>
		/// <param name="tsm">storage manager to use as a context</param>
		/// <param name="length">expected number of elements</param>
		public TemporaryStorage(TemporaryStorageManager tsm, long length)
		{
			impl = new Impl(tsm, length);
			va = null;
		}

		/// <summary>
		/// Exposes the protected Write overload with offset and DiscardAllBuffers to Impl.
		/// </summary>
		class StreamBackingStoreWriter : StreamBackingStore<T>
		{
			public StreamBackingStoreWriter(Stream stream, bool ownsStream)
				: base(stream, ownsStream)
			{
			}

			public StreamBackingStoreWriter(Stream stream, bool ownsStream, long length)
				: base(stream, ownsStream, length)
			{
			}

			public new void Write(long logicalIndex, T[] buffer, int offset, int count)
			{
				base.Write(logicalIndex, buffer, offset, count);
			}

			public new void DiscardAllBuffers()
			{
				base.DiscardAllBuffers();
			}
		}

		/// <summary>
		/// Implements IVirtualArrayBackingStore, and IArrayBlockWriter, which
		/// provides the programming interface for writing the data, whereas
		/// the backing store interface is actually used after all writing has
		/// completed, allowing for an IVirtualArray using the data.
		/// </summary>
		private class Impl : IArrayBlockWriter<T>, IVirtualArrayBackingStore<T>, IDisposable
		{
			private readonly TemporaryStorageManager tsm;
			private bool disableArrayBlockWriter;
			private readonly int blockSize;
			private List<T[]> memBuffers;
			private int lastBufferLength;
			private static readonly int itemSize = Marshal.SizeOf(typeof(T));
			/// <summary>
			/// In-memory data grows in blocks of about 16 KiB.
			/// </summary>
			private const int MemoryBlockBytes = 16*1024;
			private long allocatedBytes;
			private StreamBackingStoreWriter sbs;
			private long sbsWriteIndex;


			public Impl(TemporaryStorageManager tsm)
			{
				this.tsm = tsm;
				disableArrayBlockWriter = false;
				// Rounds up so a block holds at least 16 KiB. Example: 12-byte items give (16384 +
				// 11) / 12 = 1366 items.
				blockSize = (MemoryBlockBytes + itemSize - 1) / itemSize;
				this.memBuffers = new List<T[]>();
				this.lastBufferLength = blockSize;
				this.allocatedBytes = 0;
			}

			public Impl(TemporaryStorageManager tsm, long requestedLength)
			{
				this.tsm = tsm;
				disableArrayBlockWriter = false;
				long requestedSize = requestedLength * itemSize;
				// Uses a single in-memory block of exactly the requested length when the size fits
				// in an int and the manager grants it; otherwise the data goes straight to a
				// temporary stream.
				if (requestedLength > 0 && requestedSize < int.MaxValue && tsm.RequestMemory((int)requestedSize, 0))
				{
					this.blockSize = (int)requestedLength;
					this.memBuffers = new List<T[]>(1);
					this.memBuffers.Add(new T[requestedLength]);
					// Starts at 0 so Write fills the preallocated block; once it is full, the next
					// write asks for a further block of the same size.
					this.lastBufferLength = 0;
					this.allocatedBytes = requestedLength * itemSize;
					return;
				}
				this.memBuffers = null;
				// The stream is presized to the requested length.
				this.sbs = new StreamBackingStoreWriter(tsm.GetTemporaryStream(), true, requestedLength);
				sbsWriteIndex = 0;
				this.allocatedBytes = 0;
			}

			/// <summary>
			/// Prevents writing to array after creation of VirtualArray makes
			/// it impossible to maintain the buffer pages that have already been
			/// issued.
			/// </summary>
			public void StopAppend()
			{
				this.disableArrayBlockWriter = true;
			}

			public void Write(T[] buffer, int offset, int count)
			{
				// safety and convenience
				if (disableArrayBlockWriter)
					throw new InvalidOperationException("Can not append to temporary storage after VirtualArray has been created");
				if (count == 0)
					return;
				if (memBuffers != null)
				{
					// continue with memory buffers
					while (count > 0)
					{
						// before we can write to the current buffer we need to 
						// detect the case that it is full and replace it by a
						// new free buffer
						if (lastBufferLength >= blockSize)
						{
							// need a new block to continue appending
							int blockBytes = blockSize * itemSize;
							// The second argument is the memory already held by this instance,
							// presumably so the manager can weigh the new request against it.
							if (tsm.RequestMemory(blockBytes, (long)memBuffers.Count * blockBytes))
							{
								memBuffers.Add(new T[blockSize]);
								allocatedBytes += blockBytes;
								lastBufferLength = 0;
							}
							else
							{
								// could not allocate another memory block
								// move stuff over to stream and write there
								CopyToStream();
								// After CopyToStream, memBuffers is null, so this recursive call
								// takes the stream branch and the recursion goes only one level
								// deep.
								Write(buffer, offset, count);
								return;
							}
						}
						// safe to append to existing or newly allocated memory buffer
						int transferCount = blockSize - lastBufferLength;
						if (count < transferCount)
							transferCount = count;
						Array.Copy(
							buffer,
							offset,
							memBuffers[memBuffers.Count - 1],
							lastBufferLength,
							transferCount);
						lastBufferLength += transferCount;
						offset += transferCount;
						count -= transferCount;
					}
				}
				else
				{
					// already using stream backing store
					this.sbs.Write(sbsWriteIndex, buffer, offset, count);
					sbsWriteIndex += count;
				}
			}

			private void CopyToStream()
			{
				this.sbs = new StreamBackingStoreWriter(tsm.GetTemporaryStream(), true);
				sbsWriteIndex = 0;
				for (int i = 0; i < memBuffers.Count; i++)
				{
					// Only the last block is partly filled; all others hold blockSize items.
					int bufferLength = i == memBuffers.Count - 1 ? lastBufferLength : blockSize;
					sbs.Write(sbsWriteIndex, memBuffers[i], 0, bufferLength);
					sbsWriteIndex += bufferLength;
				}
				memBuffers = null;
				// The memory is returned only after all blocks have been written to the stream.
				tsm.ReturnMemory(allocatedBytes);
				allocatedBytes = 0;
			}

			public long Length
			{
				get
				{
					// All blocks but the last are full. Example: 3 blocks of 1366 items with 100
					// in the last give 2 * 1366 + 100 = 2832.
					return memBuffers != null
						? (long)(memBuffers.Count - 1)*blockSize + lastBufferLength
						: this.sbs.Length;
				}
			}
			public bool IsReadOnly
			{
				get { return false; }
			}
			public VirtualArrayBuffer<T> GetBuffer(long index)
			{
				if (memBuffers != null)
				{
					// try ensuring we are keeping everything in memory for best performance
					if (!tsm.RequestMemory(0, (long)memBuffers.Count * (blockSize * itemSize)))
					{
						// lost that one ... will have to write everything back to disk....
						CopyToStream();
						// continue with the stream backing store
						return sbs.GetBuffer(index);
					}

					// no stream to deal with here
					int blockIndex = (int)(index / blockSize);
					// The last block reports only its filled length, so unwritten slots are not
					// exposed.
					return blockIndex == memBuffers.Count - 1
						? new VirtualArrayBuffer<T>(memBuffers[blockIndex], (long)blockIndex * blockSize, this.lastBufferLength)
						: new VirtualArrayBuffer<T>(memBuffers[blockIndex], (long)blockIndex * blockSize, this.blockSize);
				}
				return this.sbs.GetBuffer(index);
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			protected virtual void Dispose(bool disposing)
			{
				if (disposing)
				{
					this.memBuffers = null;
					if (this.sbs != null)
					{
						// Buffers are discarded before Dispose, so nothing is written back to a
						// temporary stream that is about to close.
						sbs.DiscardAllBuffers();
						sbs.Dispose();
						sbs = null;
					}
				}
				// Also runs from the finalizer, so memory granted by the manager is returned even
				// without Dispose.
				if (allocatedBytes != 0)
				{
					tsm.ReturnMemory(this.allocatedBytes);
					this.allocatedBytes = 0;
				}
			}

			~Impl()
			{
				Dispose(false);
			}
		}

		/// <summary>
		/// Use this interface to provide the sequential filling function to
		/// initialize the underlying storage.
		/// </summary>
		/// <returns>array block writer</returns>
		public IArrayBlockWriter<T> GetBlockWriter()
		{
			return impl;
		}

		/// <summary>
		/// Allocates a VirtualArray instance which provides random access to the stored data. After this
		/// function has been called, the sequential writer interface cannot be used anymore.
		/// </summary>
		/// <returns></returns>
		public VirtualArray<T> GetVirtualArray()
		{
			if (this.va == null)
			{
				// Appending is stopped before the array exists, because buffers already handed out
				// by GetBuffer would not see later writes.
				this.impl.StopAppend();
				this.va = new VirtualArrayWithBackingStore<T>(impl);
			}
			// Every call returns the same instance, so all callers share one view.
			return this.va;
		}

		/// <summary>
		/// Releases resources used by this instance, and prevents further access via virtual array.
		/// <para>Always dispose after use, or will leak resources to use until finalization.</para>
		/// </summary>
		public void Dispose()
		{
			impl.Dispose();
		}
	}
}
