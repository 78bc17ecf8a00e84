using System;
using System.Collections.Generic;

namespace Solrilor.SignalProcessing.VirtualArray
{
	/// <summary>
	/// Wrapper around array containing a set of data values, indexed from 0
	/// to length-1. The buffer has two properties: BufferArray and
	/// StartIndex. BufferArray is a normal array that contains the values
	/// of the data. StartIndex indicates which index in a VirtualArray this
	/// buffer starts at. It represents the index at which the first element
	/// of BufferArray is located in the VirtualArray.
	/// Most importantly, the buffer is constant length. It is not possible
	/// to append or remove elements at the end of the buffer, after it has
	/// been created. If you need a larger array, the only way to do it is
	/// to create a new one.
	/// The situation is slightly more complicated than with a normal array,
	/// because a buffer can be shared. Any number of VirtualArray objects
	/// can use the same buffer. To make sure that all users are aware when
	/// the buffer changes, the VirtualArrayBuffer has a Revoke method. When
	/// it is called, all VirtualArray objects that use the buffer will
	/// discard out of date information. The values in a buffer can be
	/// changed with the SetItem method, but since all users of the buffer are
	/// invalidated after changing a buffer, you usually do not want this.
	/// As with evertything in this namespace, this class is not thread
	/// safe.
	/// </summary>
	public class VirtualArrayBuffer<T>
	{
		/// <summary>
		/// Counts AddUser calls so the dead-entry sweep of bufferUsers runs at most once every 1000
		/// additions.
		/// </summary>
		int addCallCounter;
		/// <summary>
		/// Gen-0 collection count seen at the last sweep; if it has not changed, no weak reference
		/// can have died since, so the sweep is skipped.
		/// </summary>
		int lastGCCount;

		T[] bufferArray;
		int bufferLength;
		long startIndex;

		bool modified;
		bool locked;


		/// <summary>
		/// Constructs a buffer object that wraps an array.
		/// Uses the supplied index as the data index of the first element.
		/// </summary>
		/// <param name="buffer">The array to wrap</param>
		/// <param name="dataIndex">Data index of the first element</param>
		public VirtualArrayBuffer(T[] buffer, long dataIndex)
			: this(buffer, dataIndex, buffer.Length) {
		}

		/// <summary>
		/// Constructs a buffer object that wraps an array.
		/// Uses the supplied index as the data index of the first element.
		/// </summary>
		/// <param name="buffer">The array to wrap</param>
		/// <param name="dataIndex">Data index of the first element</param>
        /// <param name="length">Actual number of elements in the buffer</param>
        public VirtualArrayBuffer(T[] buffer, long dataIndex, int length)
        {
            bufferArray = buffer;
            bufferLength = length;
            startIndex = dataIndex;
        }

        /// <summary>
        /// Weak references, so that holding a buffer never keeps its VirtualArray users alive; dead
        /// entries are dropped by RemoveUser.
        /// </summary>
        List<WeakReference> bufferUsers = new List<WeakReference>();

		/// <summary>
		/// Gets the array that is wrapped by this object.
		/// </summary>
		public T[] BufferArray { get { return bufferArray; } }
		/// <summary>
		/// Gets the number of elements in the buffer.
		/// </summary>
		public int Length { get { return bufferLength; } }
		/// <summary>
		/// Gets the index in the virtual array that the first element
		/// of the wrapped array should be taken from.
		/// </summary>
		public long StartIndex { get { return startIndex; } }

		/// <summary>
		/// Flag that indicates if the contents of the buffer has been modified.
		/// </summary>
		public bool Modified { get { return modified; } internal set { modified = value; } }

		/// <summary>
		/// Check if a given data index is contained within this buffer.
		/// </summary>
		public bool ContainsDataIndex(long index) {
			// Inclusive range check; for StartIndex 100 and Length 50 it accepts 100 through 149.
			// With Length 0 it accepts nothing.
			return StartIndex <= index && index <= StartIndex + Length - 1;
		}

		/// <summary>
		/// Revoke all validity of this buffer.
		/// Calls InvalidateBuffer on all VirtualArray objects that use
		/// this buffer.
		/// </summary>
		public void Revoke() {
			// A locked buffer cannot be revoked, so its users keep their view of the data while
			// the lock is held.
			if (locked) { throw new InvalidOperationException("The buffer is locked."); }

			foreach (var buffercontainer in bufferUsers) {
				var virtarray = (VirtualArray<T>)buffercontainer.Target;
				if (virtarray != null) {
					virtarray.InvalidateBuffer();
				}
			}
			// Users are told only once; after a revoke the buffer has no registered users until
			// AddUser is called again.
			bufferUsers.Clear();
		}

		public override string ToString() {
			return string.Format("{0}[{1}..{2}]", GetType().Name, StartIndex, StartIndex + Length - 1);
		}

		#region VirtualArray interface

		internal T GetItem(long dataIndex) {
			// Converts a data index to an array index; with StartIndex 100, data index 105 maps to
			// array element 5.
			var arrIndex = dataIndex - startIndex;
			// The check is against bufferLength, not the array length, because the wrapped array
			// may be larger than the valid part.
			if (arrIndex < 0 || arrIndex >= bufferLength) {
				throw new ArgumentOutOfRangeException("dataIndex", "Index is out of range of buffer.");
			}
			return bufferArray[arrIndex];
		}
		internal void SetItem(long dataIndex, T value) {
			var arrIndex = dataIndex - startIndex;
			if (arrIndex < 0 || arrIndex >= bufferLength) {
				throw new ArgumentOutOfRangeException("dataIndex", "Index is out of range of buffer.");
			}
			bufferArray[arrIndex] = value;
			// Marks the buffer as changed but does not revoke it; the caller decides when users
			// are invalidated.
			modified = true;
		}

		internal void AddUser(VirtualArray<T> virtualArray) {
			// Garbage collection is expensive. We only want to collect garbage
			// if there is a signficant number of objects to collect.
			// The IsAlive check is much faster, so we need to call it often.
			addCallCounter++;
			// The counter resets whether or not a sweep ran, so the GC count is checked only every
			// 1000th call.
			if (addCallCounter == 1000) {
				int gccount = GC.CollectionCount(0);
				if (lastGCCount != gccount) {
					// Passing null removes only entries whose target has been collected, because
					// no live user equals null.
					RemoveUser(null);
					lastGCCount = gccount;
				}
				addCallCounter = 0;
			}
			bufferUsers.Add(new WeakReference(virtualArray));
		}

		internal void RemoveUser(VirtualArray<T> virtualArray) {
			// Builds a new list instead of removing in place, so a caller enumerating the old list
			// is not disturbed.
			var newUserList = new List<WeakReference>(bufferUsers.Count);
			foreach (var user in bufferUsers) {
				object currentUser = user.Target;
				if (currentUser != null && currentUser != virtualArray) {
					newUserList.Add(user);
				}
			}
			bufferUsers = newUserList;
		}

		internal bool Locked {
			get { return locked; }
			set {
				// Lock and unlock must alternate; locking twice or unlocking an unlocked buffer
				// throws.
				if (value && locked) { throw new InvalidOperationException("The buffer is already locked"); }
				if (!value && !locked) { throw new InvalidOperationException("Attempt to unlock an unlocked buffer"); }

				locked = value;
			}
		}
		#endregion
	}
}
