using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Solrilor.Utils.VirtualArray
{
	/// <summary>
	/// Wrapper around an ordinary managed array of type {T}[], with additional
	/// properties to support paged access of VirtualArray objects. The elements of
	/// a VirtualArray are mapped to the VirtualArrayBuffer
	/// </summary>
	public class VirtualArrayBuffer<T>
	{
		private int addCallCounter;
		private int lastGCCount;
		private T[] bufferArray;
		private int bufferLength;
		private long dataIndex;
		private bool modified;
		private bool locked;
		/// <summary>
		/// Weak references, so a buffer does not keep its virtual arrays alive; dead entries are
		/// pruned in RemoveUser.
		/// </summary>
		private List<WeakReference> bufferUsers = new List<WeakReference>();

		/// <summary>
		/// Creates an instance from an existing array of type T. External external index units
		/// are identical to local array index units.
		/// </summary>
		/// <param name="buffer">Existing array</param>
		/// <param name="dataIndex">External index (virtual array coordinate) of first element.</param>
		public VirtualArrayBuffer(T[] buffer, long dataIndex)
			: this(buffer, dataIndex, buffer.Length)
		{
		}

		/// <summary>
		/// Creates an instance from the first length elements of an existing array of type T.
		/// External index units are identical to local array index units for the kept elements.
		/// </summary>
		/// <param name="buffer">Existing array</param>
		/// <param name="dataIndex">External index (virtual array coordinate) of first element.</param>
		/// <param name="length">Number of valid elements</param>
		public VirtualArrayBuffer(T[] buffer, long dataIndex, int length)
		{
			this.bufferArray = buffer;
			// length may be smaller than buffer.Length; elements past it are never exposed.
			this.bufferLength = length;
			this.dataIndex = dataIndex;
		}


		/// <summary>
		/// Fast access to the underlying array. It is intended to be of use for performance optimized functions.
		/// The use-case for these functions is to copy data samples to and from non-checking core calculation routines like FFT or
		/// resampling, and to perform optimized iteration through a contiguous segment. The caller is able to store the the
		/// array object intermediately in a local variable, and may choose to use external indices, or to iterate array elements
		/// within this physical array. This way a number of relatively expensive virtual function calls and potentially expensive proc. 
		/// of checking the range of the indices can be avoided.
		/// </summary>
		public T[] BufferArray
		{
			get { return this.bufferArray; }
		}


		/// <summary>
		/// Number of elements in BufferArray
		/// </summary>
		public int Length
		{
			get { return this.bufferLength; }
		}


		/// <summary>
		/// External index of the first element of the buffer.
		/// </summary>
		public long DataIndex
		{
			get { return this.dataIndex; }
		}


		/// <summary>
		/// The buffer must be written back prior to replacing it be another buffer,
		/// if it has been modified. The setter of this property is internal, so only
		/// the virtual arrays using the buffer can mark it as modified.
		/// </summary>
		public bool Modified
		{
			get { return this.modified; }
			internal set
			{
				this.modified = value;
			}
		}


		/// <summary>
		/// Read an element from the underlying array.
		/// </summary>
		/// <param name="dataIndex">The external index of the element requested.</param>
		public T GetItem(long dataIndex)
		{
			// local index adjust: shift-dimension element
			long internalDataIndex = dataIndex - this.dataIndex;
			// Local index is the external index minus DataIndex; valid values are 0 through Length
			// - 1.
			if (internalDataIndex < 0 || internalDataIndex >= this.bufferLength)
				throw new ArgumentOutOfRangeException("dataIndex", "Index is out of range of buffer.");
			return bufferArray[internalDataIndex];
		}


		/// <summary>
		/// Write element to underlying array.
		/// </summary>
		/// <param name="dataIndex">External index of the new element.</param>
		/// <param name="value">New element value.</param>
		public void SetItem(long dataIndex, T value)
		{
			long internalDataIndex = dataIndex - this.dataIndex;
			if (internalDataIndex < 0 || internalDataIndex >= this.bufferLength)
				throw new ArgumentOutOfRangeException("dataIndex", "Index is out of range of buffer.");
			this.bufferArray[internalDataIndex] = value;
			// Setting the flag here ensures the data is written back before the buffer is
			// replaced.
			modified = true;
		}


		/// <summary>
		/// Returns true if the requested index is contained in the range returned by the properties {DataIndex, DataIndex+Length-1}
		/// </summary>
		/// <param name="index">External index.</param>
		/// <returns></returns>
		public bool ContainsDataIndex(long index)
		{
			// Inclusive range; for Length 0 the upper end lies below DataIndex, so no index
			// matches.
			return (this.DataIndex <= index && index <= this.DataIndex + this.Length - 1);
		}


		/// <summary>
		/// Invalidates the buffer.
		/// </summary>
		public void Revoke()
		{
			// Revoking while BufferedForEachCore holds the lock would leave the callback with an
			// array the owner is replacing.
			if (locked)
				throw new InvalidOperationException("The buffer is locked.");
			foreach (WeakReference user in bufferUsers)
			{
				var va = (VirtualArray<T>)user.Target;
				if (va != null)
					va.InvalidateBuffer();
			}
			bufferUsers.Clear();
		}

		/// <summary>
		/// Returns a String representing this instance of VirtualArrayBuffer.
		/// </summary>
		/// <returns>
		/// A String containing this instance's type name, DataIndex, and Length values.
		/// </returns>
		public override string ToString()
		{
			return string.Format("{0}[{1}..{2}]", this.GetType().Name, this.DataIndex, this.DataIndex + this.Length - 1);
		}


		/// <summary>
		/// Internal servant for VirtualArray objects. Each active instance of VirtualArray registers with its
		/// current buffer to that the buffer can notify it when it is invalidated for any reason. This is required
		/// so that Virtual arrays can not obtain a reference to an invalidated buffer by a IEnumeration member or
		/// changed property value.
		/// </summary>
		/// <param name="virtualArray">User of this buffer.</param>
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
			Justification = "name checked by caller")]
		internal void AddUser(VirtualArray<T> virtualArray)
		{
			this.addCallCounter++;
			// Every 1000 registrations, dead references are pruned, but only if a gen-0 collection
			// has happened since the last prune, as otherwise none could have died.
			if (this.addCallCounter == 1000)
			{
				// used to make sure that we do not accumulate an unlimited # of references
				int count = GC.CollectionCount(0);
				if (this.lastGCCount != count)
				{
					// With null as the argument, RemoveUser keeps every live entry and drops only
					// collected ones.
					this.RemoveUser(null);
					this.lastGCCount = count;
				}
				this.addCallCounter = 0;
			}
			this.bufferUsers.Add(new WeakReference(virtualArray));
		}


		/// <summary>
		/// Internal servant for VirtualArray objects. Used to remove a user and clean up stale entries in the user list.
		/// </summary>
		/// <param name="virtualArray"></param>
		[SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods",
			Justification = "name checked by caller")]
		[SuppressMessage("Microsoft.Performance", "CA1806:DoNotIgnoreMethodResults",
			Justification = "providing a list with matching capacity for the new list")]
		internal void RemoveUser(VirtualArray<T> virtualArray)
		{
			var newBufferUsers = new List<WeakReference>(this.bufferUsers.Count);
			foreach (WeakReference weakReference in this.bufferUsers)
			{
				object user = weakReference.Target;
				// Rebuilds the list, dropping both the given user and entries whose targets were
				// collected. A user registered twice loses every entry at once.
				if (user != null && user != virtualArray)
					newBufferUsers.Add(weakReference);
			}
			this.bufferUsers = newBufferUsers;
		}


		internal bool Locked
		{
			get { return this.locked; }
			set
			{
				// Locking is not reentrant: both a double lock and a double unlock throw.
				if (value && this.locked)
					throw new InvalidOperationException("The buffer is already locked");
				if (!value && !this.locked)
					throw new InvalidOperationException("Attempt to unlock an unlocked buffer");
				this.locked = value;
			}
		}

	}
}
