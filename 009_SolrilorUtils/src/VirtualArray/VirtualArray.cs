using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;



namespace Solrilor.Utils.VirtualArray
{
	/// <summary>
	/// A one-dimensional array-like structure, supporting exclusively array
	/// indexing and enumeration.
	/// 
	/// The full range is available for indexing, but instances which are
	/// based on paged data will automatically handle swapping fixed-size
	/// buffers of raw array data. This makes it possible to analyze more
	/// data than allowed by the memory resources.
	/// </summary>
	/// <remarks>
	/// <para>
    /// Performance considerations: As soon as any VirtualArray instance
    /// encounters an index which cannot be handled by the current buffer,
    /// the corresponding page or segment of data must be read into
    /// memory. This may involve writing of old page data, if it has been
    /// modified. Reading consecutive indices will not be affected by paging.
    /// However, in the unfortunate scenario of alternating read operations
    /// from two different pages, there will be frequent read and write
    /// operations for the involved pages.
    /// </para>
    /// <para>
    /// As the indexer always checks the buffer boundaries (which will occur
    /// rather often in the useful cases), a significant amount of time will
    /// be spent checking the boundaries and actually don't do any
    /// work. Therefore it is recommended to use the BufferedForEach method.
    /// It allows to specify a callback routine, which will be called for
    /// potentially large ranges of memory. This minimizes the check
    /// overhead by providing the indices of the allowed range in a single call.
    /// </para>
	/// </remarks>
	public class VirtualArray<T> : IVirtualArray<T>, IEnumerable<T>
	{
		/// <summary>
		/// Internal (data) index of the first element covered by this instance; external indices
		/// are mapped onto it through externToIntern.
		/// </summary>
		private long lowerBound;
		private long length;
		private VirtualArrayBuffer<T> buffer;
		private bool readOnly;

		// Given an external index i, the internal index is i + externToIntern.
		private long externToIntern;


		#region Variables for indexer

		// These variables are a kind of shortcut used by the indexer. They
		// provide a fast detection of external index values which lie within
		// the current buffer. In these situations the range check and IO is
		// quite fast, because no virtual functions and property getters need
		// to be called and all important information is contained in local
		// variables, which are likely to be allocated to CPU registers during
		// execution.
		//
		// The variables contain indices in internal units.

		/// <summary>
		/// Fast access to the buffer array itself.
		/// </summary>
		private T[] bufferArray;
		/// <summary>
		/// Given an external index i, the buffer index is i + externToBuffer.
		/// </summary>
		private long externToBuffer;
		/// <summary>
		/// The first valid internal index, which is less than or equal to bufferEndRead.
		/// </summary>
		private int bufferStart;
		/// <summary>
		/// The last valid internal index for reading, which is greater than or equal to bufferStart.
		/// </summary>
		private int bufferEndRead;
		/// <summary>
		/// The last valid internal index for writing, which is below bufferStart, if writing is not
		/// possible, and equl to or greater if bufferAccess is &gt;= ReadWrite,
		/// </summary>
		private int bufferEndWrite;


		#endregion


		#region Constructors

		/// <summary>
		/// Constructs a one-dimensional array of the data type T and the same number
		/// of elements as realArray.
		/// </summary>
		/// <param name="realArray">
		/// The existing physically allocated array providing the data for the 
		/// VirtualArray instance. Note that the array can be replaced using the indexer of
		/// the VirtualArray as soon as a buffer swap becomes necessary. 
		/// The array will always be used as buffer N° 0, starting at index 0.
		/// </param>
		public VirtualArray(T[] realArray)
			: this(realArray, false)
		{
		}

		/// <summary>
		/// Constructs a one-dimensional array of the data type T and the same number
		/// of elements as realArray.
		/// </summary>
		/// <param name="realArray">
		/// The existing physically allocated array providing the data for the 
		/// VirtualArray instance. Note that the array can be replaced using the indexer of
		/// the VirtualArray as soon as a buffer swap becomes necessary. 
		/// The array will always be used as buffer N° 0, starting at index 0.
		/// </param>
		public VirtualArray(T[] realArray, bool readOnly)
		{
			// Set before anything else so that slices and AsReadOnly can read IsReadOnly from the
			// very first use.
			this.readOnly = readOnly;

			// if needed, the lower bound is also available in the VirtualArrayBuffer which is
			// created here implicitly.
			this.buffer = new VirtualArrayBuffer<T>(realArray, 0);

			// External lower bound 0 equals the data lower bound 0, so externToIntern is 0 and
			// BufferedForEach can skip the index-adjusting wrapper.
			SetIndexRanges(0, realArray.Length, 0);
		}

		#endregion


		#region Utility static methods

		/// <summary>
		/// Returns a <see cref="VirtualArray{T}"/> based on a physically
		/// existing array.
		/// </summary>
		/// <param name="array">The array providing the data.</param>
		public static implicit operator VirtualArray<T>(T[] array)
		{
			return new VirtualArray<T>(array);
		}

		#endregion


		#region IVirtualArray<T> methods and properties

		/// <summary>
		/// Returns an object which for each element of the resulting VirtualArray
		/// forwards all array operations to the corresponding elements of the
		/// source. If IsReadOnly is true, the object does not allow write
		/// operations. In this case no copying occurs, so the asymptotic costs of
		/// this operation only depend on the number of virtual slice segments.
		/// Otherwise an independent copy of the source data is made. In this case
		/// the cost is linear in the length of the requested segment.
		/// </summary>
		/// <param name="startIndex">start index</param>
		/// <param name="length">length</param>
		/// <returns>virtual slice segment</returns>
		public VirtualArray<T> Slice(long startIndex, long length)
		{
			// A zero length is accepted and yields an empty slice.
			if (length < 0) throw new ArgumentOutOfRangeException("length", "length must not be negative");
			// The start and end checks are done in external units; only afterwards is the start
			// shifted by externToIntern into internal units for CreateSliceCore.
			if (startIndex < LowerBound || startIndex + length > LowerBound + Length) throw new ArgumentOutOfRangeException("length", "The requested range of the slice exceeds the range of the source");
			// The external start index is kept as the slice's lower bound, so the slice is indexed
			// with the same numbers as the source. Example: Slice(10, 5) on a zero-based array
			// exposes indices 10..14.
			return CreateSliceCore(startIndex + externToIntern, length, startIndex, IsReadOnly);
		}

		/// <summary>
		/// Returns an object which for each element of the resulting VirtualArray
		/// forwards all array operations to the corresponding elements of the
		/// source. The indices in the resulting object start at zero. If
		/// IsReadOnly is true, the object does not allow write operations. In
		/// this case no copying occurs, so the asymptotic costs of this operation
		/// only depend on the number of virtual slice segments. Otherwise an
		/// independent copy of the source data is made. In this case the cost is
		/// linear in the length of the requested segment.
		/// </summary>
		/// <param name="startIndex">start index</param>
		/// <param name="length">length</param>
		/// <returns>virtual slice segment</returns>
		public VirtualArray<T> ZeroBasedSlice(long startIndex, long length)
		{
			if (length < 0) throw new ArgumentOutOfRangeException("length", "length must not be negative");
			if (startIndex < LowerBound || startIndex + length > LowerBound + Length) throw new ArgumentOutOfRangeException("length", "The requested range of the slice exceeds the range of the source");
			// Same internal start as in Slice, but the external lower bound is 0, so
			// ZeroBasedSlice(10, 5) exposes indices 0..4 mapping to source 10..14.
			return CreateSliceCore(startIndex + externToIntern, length, 0, IsReadOnly);
		}

		/// <summary>
		/// Returns an object which forwards all array operations to this array. The
		/// object supports read operations only. If this instance is already
		/// read-only, it is returned without change.
		/// </summary>
		/// <returns>read-only object</returns>
		public VirtualArray<T> AsReadOnly()
		{
			if (IsReadOnly) return this;
			// Passes the internal lowerBound and the external LowerBound, so the result keeps this
			// instance's offset. The read-only view therefore exposes the same external
			// indices.
			return CreateSliceCore(lowerBound, length, LowerBound, true);
		}

		/// <summary>
		/// Indicates whether the (part of the) VirtualArray is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get { return readOnly; }
		}

		/// <summary>
		/// First valid index of this (part of the) VirtualArray. A read from an external index 
		/// smaller than LowerBound will lead to an exception.
		/// </summary>
		public long LowerBound
		{
			// Example: lowerBound 100 with externToIntern 90 gives LowerBound 10.
			get { return lowerBound - externToIntern; }
		}
		/// <summary>
		/// Last valid index of this (part of the) VirtualArray. A read from an external index 
		/// larger than UpperBound will lead to an exception.
		/// </summary>
		public long UpperBound
		{
			get { return lowerBound - externToIntern + Length - 1; }
		}
		/// <summary>
		/// Returns true if index is not lower than LowerBound and not higher than UpperBound 
		/// of this (part of the) VirtualArray; false otherwise.
		/// </summary>
		/// <param name="index"> The index to check.</param>
		/// <returns></returns>
		public bool IsValidIndex(long index)
		{
			// optimized var of Index Checking
			index += externToIntern;
			return (index >= lowerBound && index < lowerBound + length);
		}
		/// <summary>
		/// Number of elements in this (part of the) VirtualArray.
		/// </summary>
		public long Length
		{
			get { return length; }
		}
		/// <summary>
		/// Equal to Length.
		/// </summary>
		public long LongLength
		{
			get { return length; }
		}
		/// <summary>
		/// Equal to Length, but of integer type.
		/// </summary>
		public int IntLength
		{
			// checked throws OverflowException for lengths above int.MaxValue instead of silently
			// truncating.
			get { return checked((int)length); }
		}


		/// <summary>
		/// Reading and writing interface for an element of a virtual array.
		/// </summary>
		/// <param name="index">
		/// The element index. It must be in the valid range, ie. inside the range
		/// spanned by the LowerBound and UpperBound properties.
		/// </param>
		/// <returns>
		/// The element at the specified external index.
		/// </returns>
		/// <remarks>
		/// Read and write operations can be a bit slow. The performance of each
		/// access is comparable to read/write access to a true managed array.
		/// However, every index must be tested against the limits of the current
		/// physical array buffer.If index is outside of this range, a swap of
		/// buffers becomes necessary. This will have a large impact on
		/// performance, even for simple usage, for example in a loop iterating
		/// over all array elements.
		/// </remarks>
		public T this[long index]
		{
			get
			{
				// See documentation of variables in indexer for explanation!
				long k = index + externToBuffer;
				// Fast path: k is a buffer-array index. An empty or absent buffer sets
				// bufferEndRead below bufferStart, so this test always fails and GetItem takes
				// over.
				if (bufferStart <= k && k <= bufferEndRead)
					return bufferArray[k];
				else
					return GetItem(index);
			}
			set
			{
				// See documentation of variables in indexer for explanation!
				long k = index + externToBuffer;
				// Writes use bufferEndWrite, which stays below bufferStart until the buffer is
				// marked Modified. The first write to a clean buffer therefore always goes through
				// SetItem.
				if (bufferStart <= k && k <= bufferEndWrite)
					bufferArray[k] = value;
				else
					SetItem(index, value);
			}
		}


		/// <summary>
		/// Sequentially copies elements from one <see cref="VirtualArray{T}"/> to
		/// another.
		/// </summary>
		/// <param name="source">The source VirtualArray.</param>
		/// <param name="sourceIndex">The index in the source where the copying should start.</param>
		/// <param name="destination">The destination VirtualArray.</param>
		/// <param name="destinationIndex">The index in the destination where the copying should start.</param>
		/// <param name="count">The number of array elements to copy.</param>
		public static void Copy(VirtualArray<T> source, long sourceIndex,
			VirtualArray<T> destination, long destinationIndex, long count)
		{
			// Zero or negative counts copy nothing and skip all range and read-only checks.
			if (count <= 0) return;

			if (sourceIndex < source.LowerBound)
				throw new ArgumentOutOfRangeException("startIndex");
			if (sourceIndex + count - 1 > source.UpperBound)
				throw new ArgumentOutOfRangeException("count");

			if (destinationIndex < destination.LowerBound)
				throw new ArgumentOutOfRangeException("startIndex");
			if (destinationIndex + count - 1 > destination.UpperBound)
				throw new ArgumentOutOfRangeException("count");

			if (destination.IsReadOnly)
				throw new InvalidOperationException("Can not write to a read-only virtual array");

			// Performance is horrible when the buffer size for the temporary
			// array equals that of the virtual arrays. 3K elements is a good
			// value, 4K is worse, and for 32K things get really nasty.
			long chunkSize = Math.Min(count, 3072);

			// One transfer array is reused for all chunks; the last chunk is shortened in the
			// loop.
			T[] buffer = new T[chunkSize];
			while (count > 0)
			{
				if (count < chunkSize) chunkSize = count;

				// Reading into a plain array first means source and destination never hold their
				// buffers at the same time, so both may share one paged backing store.
				source.CopyTo(sourceIndex, buffer, 0, chunkSize);
				destination.CopyFrom(buffer, 0, destinationIndex, chunkSize);

				sourceIndex += chunkSize;
				destinationIndex += chunkSize;
				count -= chunkSize;
			}
		}


		/// <summary>
		/// Copies a range of elements to an <see cref="System.Array"/> starting at the
		/// specified array index.
		/// </summary>
		/// <param name="sourceIndex">
		/// The index in the source virtual array at which copying begins.
		/// </param>
		/// <param name="destination">
		/// The one-dimensional <see cref="System.Array"/> that is the destination
		/// of the elements copied from this VirtualArray. The array must have a
		/// zero-based index.
		/// </param>
		/// <param name="destinationIndex">
		/// A 32-bit integer that represents the index in array at which copying
		/// begins.
		/// </param>
		/// <param name="count">
		/// The number of elements to copy.
		/// </param>
		public void CopyTo(long sourceIndex, T[] destination, long destinationIndex, long count)
		{
			BufferedForEach(BufferAccess.ReadOnly, sourceIndex, count, delegate(BufferedForEachArgs<T> args)
			{
				Array.Copy(
					args.Buffer,
					args.First,
					destination,
					args.BufferToVirtualIndex(args.First) - sourceIndex + destinationIndex,
					args.Count);
			});
		}


		/// <summary>
		/// Copies a range of elements from an <see cref="System.Array"/> starting at the
		/// specified array index.
		/// </summary>
		/// <param name="source">
		/// The one-dimensional <see cref="System.Array"/> that is the source of the elements
		/// copied to this VirtualArray. The array must have a zero-based index.
		/// </param>
		/// <param name="sourceIndex">
		/// A 32-bit integer that represents the index in array at which copying begins.
		/// </param>
		/// <param name="destinationIndex">
		/// The index in the destination virtual array at which copying begins.
		/// </param>
		/// <param name="count">
		/// The number of elements to copy.
		/// </param>
		public void CopyFrom(T[] source, long sourceIndex, long destinationIndex, long count)
		{
			BufferedForEach(BufferAccess.ReadWrite, destinationIndex, count, delegate(BufferedForEachArgs<T> args)
			{
				Array.Copy(
					source,
					args.BufferToVirtualIndex(args.First) - destinationIndex + sourceIndex,
					args.Buffer,
					args.First,
					args.Count);
			});
		}


		/// <summary>
		/// Sets the specified range of elements of this virtual array to a specified value.
		/// </summary>
		/// <param name="startIndex">
		/// The index at which setting elements begins.
		/// </param>
		/// <param name="count">
		/// The number of elements to set.
		/// </param>
		/// <param name="value">
		/// The new value for the elements.
		/// </param>
		public void FillRange(long startIndex, long count, T value)
		{
			BufferedForEach(BufferAccess.ReadWrite, startIndex, count, delegate(BufferedForEachArgs<T> args)
			{
				// First and Last are inclusive buffer indices.
				for (int i = args.First; i <= args.Last; i++)
					args.Buffer[i] = value;
			});
		}
		#region BufferedForEach


		/// <summary>
		/// Performs a certain action (callback routine) for each virtual array element in the specified range.
		/// The callback routine is called once for each accessible segment of contiguous memory.
		/// </summary>
		/// <param name="bufferAccess">
		/// This parameter controls what the callback process intends to do with the actual data.
		/// If set to ReadOnly, the callback process must not modify the buffer data.
		/// If set to Write, the callback process won't read the buffer data, therefore it must 
		/// perform write operations to all buffer elements requested by the callback. The underlying 
		/// physical buffer is not loaded if bufferAccess is set to Write, resulting in improved
		/// performance.
		/// If it is set to ReadWrite, the callback process must read and write buffer elements
		/// according to its own logic.
		/// </param>
		/// <param name="process">
		/// The callback process which does the actual accessing and manipulation of array data.
		/// </param>
		public void BufferedForEach(BufferAccess bufferAccess, BufferedForEachCallback<T> process)
		{
			BufferedForEach(bufferAccess, LowerBound, Length, process, BufferedForEachDirection.DontCare);
		}


		/// <summary>
		/// Performs a certain action (callback routine) for each virtual array element in the specified range.
		/// The callback routine is called once for each accessible segment of contiguous memory.
		/// </summary>
		/// <param name="bufferAccess">
		/// This parameter controls what the callback process intends to do with the actual data.
		/// If set to ReadOnly, the callback process must not modify the buffer data.
		/// If set to Write, the callback process won't read the buffer data, therefore it must 
		/// perform write operations to all buffer elements requested by the callback. The underlying 
		/// physical buffer is not loaded if bufferAccess is set to Write, resulting in improved
		/// performance.
		/// If it is set to ReadWrite, the callback process must read and write buffer elements
		/// according to its own logic.
		/// </param>
		/// <param name="process">
		/// The callback process which does the actual accessing and manipulation of array data.
		/// </param>
		/// <param name="direction">
		/// Express the direction in which the given callback function process elements in a 
		/// finer grain as it should.
		/// Can be either Ascending or Descending. Any other value means do not care.
		/// </param>
		public void BufferedForEach(BufferAccess bufferAccess, BufferedForEachCallback<T> process, BufferedForEachDirection direction)
		{
			BufferedForEach(bufferAccess, LowerBound, Length, process, direction);
		}


		/// <summary>
		/// Performs a certain action (callback routine) for each virtual array element in the specified range.
		/// The callback routine is called once for each accessible segment of contiguous memory.
		/// </summary>
		/// <param name="bufferAccess">
		/// This parameter controls what the callback process intends to do with the actual data.
		/// If set to ReadOnly, the callback process must not modify the buffer data.
		/// If set to Write, the callback process won't read the buffer data, therefore it must 
		/// perform write operations to all buffer elements requested by the callback. The underlying 
		/// physical buffer is not loaded if bufferAccess is set to Write, resulting in improved
		/// performance.
		/// If it is set to ReadWrite, the callback process must read and write buffer elements
		/// according to its own logic.
		/// </param>
		/// <param name="startIndex">
		/// The index at which the iteration of elements starts.
		/// </param>
		/// <param name="count">
		/// The number of elements to iterate.
		/// </param>
		/// <param name="process">
		/// The callback process which does the actual accessing and manipulation of array data.
		/// </param>
		public void BufferedForEach(BufferAccess bufferAccess, long startIndex, long count, BufferedForEachCallback<T> process)
		{
			BufferedForEach(bufferAccess, startIndex, count, process, BufferedForEachDirection.DontCare);
		}


		/// <summary>
		/// Performs a certain action (callback routine) for each virtual array element in the specified range.
		/// The callback routine is called once for each accessible segment of contiguous memory.
		/// </summary>
		/// <param name="bufferAccess">
		/// This parameter controls what the callback process intends to do with the actual data.
		/// If set to ReadOnly, the callback process must not modify the buffer data.
		/// If set to Write, the callback process won't read the buffer data, therefore it must 
		/// perform write operations to all buffer elements requested by the callback. The underlying 
		/// physical buffer is not loaded if bufferAccess is set to Write, resulting in improved
		/// performance.
		/// If it is set to ReadWrite, the callback process must read and write buffer elements
		/// according to its own logic.
		/// </param>
		/// <param name="startIndex">
		/// The index at which the iteration of elements starts.
		/// </param>
		/// <param name="count">
		/// The number of elements to iterate.
		/// </param>
		/// <param name="process">
		/// The callback process which does the actual accessing and manipulation of array data.
		/// </param>
		/// <param name="direction">
		/// Express the direction in which the given callback function process elements in a 
		/// finer grain as it should.
		/// Can be either Ascending or Descending. Any other value means do not care.
		/// </param>
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
			Justification = "process is not null, the called functions (BufferedForEachCore, IndexAdjustingBufferedForEachCoreWrapper) check that.")]
		public void BufferedForEach(BufferAccess bufferAccess, long startIndex, long count,
			BufferedForEachCallback<T> process, BufferedForEachDirection direction)
		{
			// argument checking
			if (startIndex < LowerBound)
				throw new ArgumentOutOfRangeException("startIndex");
			// startIndex + count - 1 may exceed UpperBound for a negative count as well, so the
			// count < 0 test is still needed for small negative values.
			if (startIndex + count - 1 > UpperBound || count < 0)
				throw new ArgumentOutOfRangeException("count");

			// initial data validity check
			if (bufferAccess != BufferAccess.ReadOnly && IsReadOnly)
				throw new InvalidOperationException("Can not write to a read-only virtual array");

			// Checked after validation, so an empty range on a read-only array still rejects write
			// access.
			if (count == 0)
				return;

			// With no offset, the callback receives the core arguments directly and the wrapper
			// delegate is not needed.
			if (externToIntern == 0)
				BufferedForEachCore(bufferAccess, startIndex + externToIntern, count, direction, process);
			else
				IndexAdjustingBufferedForEachCoreWrapper(bufferAccess, startIndex + externToIntern, count, direction, process);
		}

		private void IndexAdjustingBufferedForEachCoreWrapper(BufferAccess bufferAccess, long startIndex, long count,
			BufferedForEachDirection direction, BufferedForEachCallback<T> process)
		{
			BufferedForEachCore(bufferAccess, startIndex, count, direction,
				delegate(BufferedForEachArgs<T> args)
				{
					// The core reports internal virtual indices; shifting by -externToIntern gives
					// callers their external indices.
					args.AdjustVirtualIndexOffset(-externToIntern);
					process(args);
				});
		}

		#endregion
		


		/// <summary>
		/// Returns a String representing this instance of VirtualArray.
		/// </summary>
		/// <returns>
		/// A String containing this instance's type name and LowerBound and
		/// UpperBound values, if applicable.
		/// </returns>
		public override string ToString()
		{
			return String.Format("{0}[{1}..{2}]", GetType().Name, LowerBound, UpperBound);
		}
		#endregion


		#region IVirtualArray<T> private versions of some methods
		IVirtualArray<T> IVirtualArray<T>.Slice(long startIndex, long length)
		{
			return Slice(startIndex, length);
		}
		IVirtualArray<T> IVirtualArray<T>.ZeroBasedSlice(long startIndex, long length)
		{
			return ZeroBasedSlice(startIndex, length);
		}
		IVirtualArray<T> IVirtualArray<T>.AsReadOnly()
		{
			return AsReadOnly();
		}
		#endregion


		#region Protected constructors and properties
		/// <summary>
		/// Constructs an instance which is not valid. The derived class must set
		/// IndexRanges and Buffer at some time.
		/// </summary>
		protected VirtualArray()
			: this(false)
		{
		}


		/// <summary>
		/// Constructs an instance which is not valid. The derived class must set
		/// IndexRanges and Buffer at some time.
		/// </summary>
		protected VirtualArray(bool readOnly)
		{
			this.readOnly = readOnly;
			// Leaves the indexer variables in the "no buffer" state, so every access falls back to
			// GetItem or SetItem until a subclass supplies a buffer.
			InvalidateBuffer();
		}


		/// <summary>
		/// Sets the lower bound and length of the data and maps the corresponding external index range to the specified values.
		/// </summary>
		/// <param name="dataLowerBound">The new lower bound if the data set.</param>
		/// <param name="length">The new data length.</param>
		/// <param name="externalLowerBound">The external index (may differ from the data index) corresponding to lowerBound. Use 0 for non-offset indices.</param>
		protected void SetIndexRanges(long dataLowerBound, long length, long externalLowerBound)
		{
			this.length = length;
			this.lowerBound = dataLowerBound;
			// Example: data lower bound 100 exposed as external 0 gives externToIntern 100, so
			// external index 5 reads data index 105.
			this.externToIntern = dataLowerBound - externalLowerBound;
			// The fast-path window depends on both the range and the buffer, so it must be
			// recomputed whenever either changes.
			UpdateAuxiliaryVariablesForIndexer();
		}


		/// <summary>
		/// Manages the physical storage of data, transparently swaps buffers if necessary.
		/// </summary>
		protected VirtualArrayBuffer<T> Buffer
		{
			get
			{
				return buffer;
			}
			private set
			{
				// Deregisters from the old buffer so that its Revoke no longer invalidates this
				// instance.
				if (buffer != null)
					buffer.RemoveUser(this);

				buffer = value;

				if (buffer != null)
					buffer.AddUser(this);

				// Without this call the indexer would keep using the array of the previous buffer.
				UpdateAuxiliaryVariablesForIndexer();
			}
		}


		/// <summary>
		/// If an array is backed by secondary storage, it needs to cache parts of
		/// the array in a form which offers frame based access to the internal data.
		/// Under these circumstances, the following method can be used to remove the
		/// current buffer and free the underlying physical memory.
		/// </summary>
		protected void SetNoBuffer()
		{
			Buffer = null;
		}


		/// <summary>
		/// Unchecked lowest index of the internal data. If a subrange (slice) is represented
		/// by this instance, the value does not need to be valid.
		/// </summary>
		protected long DataIndexMin
		{
			get { return lowerBound; }
		}
		/// <summary>
		/// Unchecked highest index of the internal data. If a subrange (slice) is represented
		/// by this instance, the value does not need to be valid.
		/// </summary>
		protected long DataIndexMax
		{
			get { return lowerBound + Length - 1; }
		}


		/// <summary>
		/// Lock or unlock the current buffer to prevent it being revoked.
		/// </summary>
		/// <param name="lockFlag">New lock state.</param>
		protected void SetBufferLock(bool lockFlag)
		{
			// Locked throws on a double lock or double unlock, so every lock must be paired with
			// exactly one unlock.
			Buffer.Locked = lockFlag;
		}

		#endregion


		#region Protected methods (can be overridden)
		/// <summary>
		/// When overridden in a derived class, retrieves a buffer containing data of 
		/// the VirtualArray starting at the index externalIndex. To increase the 
		/// chance that continuous indices/index ranges can be successfully queried,
		/// the VirtualArray can itself decide how exactly the method should react to
		/// a certain externalIndex, for example by choosing to load more data than
		/// requested.
		/// </summary>
		/// <param name="index">
		/// The index that should be contained in the buffer returned by this method.
		/// </param>
		/// <returns>
		/// Returns a buffer containing the element at index.
		/// </returns>
		protected virtual VirtualArrayBuffer<T> ObtainBuffer(long index)
		{
			// The base class only works with the buffer handed to the constructor; ObtainBuffer is
			// reached when an index falls outside it.
			throw new InvalidOperationException("ObtainBuffer must be overridden by derived classes.");
		}

		/// <summary>
		/// When overridden in a derived class, produces a new VirtualArray instance,
		/// which shares the buffer with this object,
		/// but has different values for the LowerBound/UpperBound properties.
		/// <para>
		/// The method is called from the Slice method, which handles argument
		/// checking and index translation.
		/// </para>
		/// </summary>
		/// <param name="startIndex">
		/// The internal lower bound of the resulting instance.
		/// </param>
		/// <param name="length">
		/// Number of elements.
		/// </param>
		/// <param name="newStartIndex">
		/// The external lower bound of the resulting instance.
		/// </param>
		/// <param name="makeReadOnly">
		/// Whether the new instance is read-only.
		/// </param>
		/// <returns>
		/// A slice of the VirtualArray, modeled on a windowing approach.
		/// </returns>
		protected virtual VirtualArray<T> CreateSliceCore(long startIndex, long length, long newStartIndex, bool makeReadOnly)
		{
			var va = new VirtualArray<T>(makeReadOnly);
			// Assigns the field directly, bypassing the Buffer setter, so the slice is not
			// registered with AddUser and is not invalidated by Revoke. SetIndexRanges on the next
			// line still computes the fast-path window.
			va.buffer = this.buffer;
			va.SetIndexRanges(startIndex, length, newStartIndex);
			return va;
		}


		/// <summary>
		/// Performs a certain action (callback routine) for each virtual array element in the specified range.
		/// The callback routine is called once for each accessible segment of contiguous memory.
		/// </summary>
		/// <param name="bufferAccess">read, write or none.</param>
		/// <param name="startIndex">inclusive start index of range</param>
		/// <param name="count">number of elements in the range</param>
		/// <param name="direction">hint on how to process segments</param>
		/// <param name="process">callback to invoke for each segment</param>
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
			Justification = "Checked by caller.")]
		protected virtual void BufferedForEachCore(BufferAccess bufferAccess, long startIndex, long count,
			BufferedForEachDirection direction, BufferedForEachCallback<T> process)
		{
			long endIndex = startIndex + count - 1;
			// iteration advances by each segment size; the loop ends once count elements have been
			// passed to the callback.
			for (long iteration = 0; iteration < count; )
			{
				long remainingIterations = count - iteration;
				long searchIndex;

				// check direction limitation
				if (direction == BufferedForEachDirection.Descending)
				{
					// begin at end of remaining range to search first segment of remainding range if
					// caller requests reverse order
					searchIndex = startIndex + remainingIterations - 1;
				}
				else
				{
					// ascending order or caller does not care about access order: continue
					// right after the end of the last segment.
					searchIndex = startIndex + iteration;
				}

				// check for buffer: get the correct buffer for the current search index
				if (Buffer == null || !Buffer.ContainsDataIndex(searchIndex))
				{
					// note that this calls a protected virtual function with a parameter derived
					// from searchIndex. This operation may have a performance impact!
					GetBufferForIndex(searchIndex);
				}

				// Clips the buffer to the requested range; both values are internal indices.
				long overlapFirst = Math.Max(Buffer.DataIndex, startIndex);
				long overlapLast = Math.Min(Buffer.DataIndex + Buffer.Length - 1, endIndex);

				// The casts are valid because both values lie within the buffer, whose Length is
				// an int.
				int partitionFirst = (int)(overlapFirst - Buffer.DataIndex);
				int partitionLast = (int)(overlapLast - Buffer.DataIndex);

				// Locking prevents the buffer from being revoked while the callback works on its
				// array.
				SetBufferLock(true);
				try
				{
					var bfea = new BufferedForEachArgs<T>(Buffer.BufferArray, partitionFirst, partitionLast, Buffer.DataIndex);
					// perform action defined by the callback
					process(bfea);
					// Set after the callback returns, so a callback that throws does not mark the
					// buffer as modified.
					if (bufferAccess != BufferAccess.ReadOnly)
						Buffer.Modified = true;
				}
				finally
				{
					SetBufferLock(false);
				}

				// count this partition
				iteration += partitionLast - partitionFirst + 1;

			} // for
		}


		#endregion


		/// <summary>
		/// Called from buffer when user count drops to zero.
		/// </summary>
		internal void InvalidateBuffer()
		{
			// Writes the field directly: going through the Buffer setter would call RemoveUser on
			// a buffer that is already clearing its user list.
			this.buffer = null;
			UpdateAuxiliaryVariablesForIndexer();
		}


		#region Private methods
		/// <summary>
		/// Calls ObtainBuffer, assigns the buffer to the current buffer variable, and asserts this buffer contains the element at that index.
		/// </summary>
		/// <param name="index">internal index</param>
		protected void GetBufferForIndex(long index)
		{
			Buffer = ObtainBuffer(index);
			// Guards against ObtainBuffer returning a buffer that does not contain the index,
			// which would otherwise make GetItem throw later or the core loop stop advancing.
			if (Buffer == null || !(Buffer.ContainsDataIndex(index)))
				throw new InvalidOperationException("Problem in subclass implementation of ObtainBuffer. The method did not return the requested buffer.");
		}


		/// <summary>
		/// Takes an external index; it is reached only when the fast path in the indexer missed.
		/// </summary>
		private T GetItem(long index)
		{
			// caller has not adjusted the index
			index += externToIntern;

			CheckIndex(index);
			GetBufferForIndex(index);
			return Buffer.GetItem(index);
		}


		private void SetItem(long index, T value)
		{
			if (IsReadOnly)
				throw new InvalidOperationException("Can not write to a read-only virtual array");

			// Validates in internal units without changing index, because the fast-path check
			// below needs the external value.
			CheckIndex(index + externToIntern);

			long k = index + externToBuffer;
			// Checks against bufferEndRead rather than bufferEndWrite: the element is buffered,
			// but the buffer is still clean.
			if (bufferStart <= k && k <= bufferEndRead)
			{
				// The element is in the current buffer, which has not been marked
				// as modified yet. Mark it and enable direct writing through the
				// indexer for the whole buffered range.
				Buffer.Modified = true;
				bufferEndWrite = bufferEndRead;
				bufferArray[k] = value;
			}
			else
			{
				// caller has not adjusted the index
				index += externToIntern;

				GetBufferForIndex(index);
				Buffer.SetItem(index, value);
			}
		}


		private void CheckIndex(long index)
		{
			// Internal units; valid indices are lowerBound through lowerBound + Length - 1.
			if (index < lowerBound || index > lowerBound + Length - 1)
				throw new ArgumentOutOfRangeException("index", "The index is outside of the range of the VirtualArray.");
		}

		/// <summary>
		/// Updates bufferArray, bufferStart, and bufferEnd.
		/// </summary>
		private void UpdateAuxiliaryVariablesForIndexer()
		{
			bool valuesAssigned = false;
			if (Buffer != null)
			{
				long bufferedIndexMin = Buffer.DataIndex;
				long bufferedIndexMax = Buffer.DataIndex + Buffer.Length - 1;

				// check if the current buffer overlaps with the represented (sub)range 
				//
				//      |===|=== Buffered range      Overlap: OvMin<=OvMax -> True
				// |......'.....| Relevant range
				//      |===|=== Buffered range      Overlap: OvMin<=OvMax -> True
				//  |...| | |...| Relevant range
				//    |===|===|=== Buffered range      Overlap: OvMin<=OvMax -> True
				//  |...'.....'...| Relevant range
				//  |..........'...| Relevant range
				//  |..........|... Relevant range
				// |=================| Buffered range   Overlap: OvMin<=OvMax -> True
				// |.....'.....|.....| Relevant range
				//              |===|=== Buffered range Overlap: OvMin<=OvMax -> False
				//\---------->-/<-'....| Relevant range 
				//              \---- OvMin > OvMax
				//          '--------< OvMax < OvMin
				//
				if (DataIndexMin > bufferedIndexMin) bufferedIndexMin = DataIndexMin;
				// Intersects the buffer with the represented range, so the fast path never reaches
				// elements outside this slice even if they share the buffer.
				if (DataIndexMax < bufferedIndexMax) bufferedIndexMax = DataIndexMax;

				if (bufferedIndexMin <= bufferedIndexMax)
				{
					// If the buffer and the range are not disjunct, assign the four variables
					// that enables the fast visit of the class T indexing
					bufferArray = Buffer.BufferArray;
					// Combines both offsets so the indexer needs a single addition: external +
					// externToIntern - DataIndex.
					externToBuffer = externToIntern - Buffer.DataIndex;
					bufferStart = (int)(bufferedIndexMin - Buffer.DataIndex);
					bufferEndRead = (int)(bufferedIndexMax - Buffer.DataIndex);
					if (Buffer.Modified)
					{
						// can write immediatelly if buffer has already been changed
						bufferEndWrite = bufferEndRead;
					}
					else
					{
						// can not write immediatelly, give SetItem a chance to
						// perform required setup
						bufferEndWrite = bufferStart - 1;
					}
					valuesAssigned = true;
				}
			}
			if (!valuesAssigned)
			{
				// no usable buffer: revoke direct access to the buffer by the indexer.
				// Furthermore, it forces a new buffer creation in setItem(). This is essential if the 
				// same array has been accessed previously. Otherwise old data would be saved by 
				// setItem while new data has been integrated in the buffer.
				bufferArray = null;
				externToBuffer = 0;
				bufferStart = 0;
				// bufferEndRead -1 is below bufferStart 0, so the fast path in the indexer can
				// never succeed.
				bufferEndRead = -1;
				bufferEndWrite = -1;
			}
		}
		#endregion


		#region IEnumerable<T> Members
		/// <summary>
		/// Returns an enumerator that iterates through the array.
		/// </summary>
		/// <returns>The enumerator for iterating through the array.</returns>
		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return new ArrayEnumerator(this);
		}
		#endregion


		#region IEnumerable Members
		/// <summary>
		/// Returns an enumerator that iterates through the array.
		/// </summary>
		/// <returns>The enumerator for iterating through the array.</returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return ((IEnumerable<T>)this).GetEnumerator();
		}
		#endregion


		/// <summary>
		/// Supports a simple iteration over a VirtualArray.
		/// </summary>
		/// <remarks>
		/// Apparently the indexer must be called for each element, therefore this
		/// implementation is rather useless and slow.
		/// </remarks>
		[Serializable]
		private sealed class ArrayEnumerator : IEnumerator<T>, ICloneable
		{
			private VirtualArray<T> va;
			private long endIndex;
			private long index;


			/// <summary>
			/// Constructs an ArrayEnumerator instance.
			/// </summary>
			/// <param name="va">The VirtualArray to enumerate.</param>
			internal ArrayEnumerator(VirtualArray<T> va)
			{
				this.va = va;
				// Starts one before the first element, as IEnumerator requires before the first
				// MoveNext.
				index = va.LowerBound - 1;
				// Exclusive end index.
				endIndex = va.LowerBound + va.Length;
			}


			#region IEnumerator Members
			public object Clone()
			{
				// A shallow copy shares the array but keeps its own position.
				return this.MemberwiseClone();
			}


			/// <summary>
			/// Advances the enumerator to the next element of the VirtualArray.
			/// </summary>
			/// <returns>True if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the VirtualArray.</returns>
			public bool MoveNext()
			{
				if (index < endIndex)
				{
					++index;
					// Returns false on the step that moves onto endIndex; index then stays there,
					// so further calls keep returning false.
					return index < endIndex;
				}
				return false;
			}


			/// <summary>
			/// Sets the enumerator to its initial position, which is before the first element in the VirtualArray.
			/// </summary>
			public void Reset()
			{
				index = va.LowerBound - 1;
			}
			#endregion


			#region IEnumerator<T> Members
			/// <summary>
			/// Gets the element in the VirtualArray at the current position of the enumerator.
			/// </summary>
			public T Current
			{
				// Reads through the indexer, so reading Current before MoveNext or after the end
				// throws ArgumentOutOfRangeException.
				get { return va[index]; }
			}
			#endregion


			#region IEnumerator Members
			/// <summary>
			/// Gets the element in the VirtualArray at the current position of the enumerator.
			/// </summary>
			object IEnumerator.Current
			{
				get { return va[index]; }
			}
			#endregion


			#region IDisposable Members
			void IDisposable.Dispose()
			{
				// Nothing to do, since the enumerator does not hold any managed
				// resources.
			}
			#endregion
		}

	}
}
