using System;
using System.Collections.Generic;

namespace HDF5 {

	partial struct UniqueObjectId : IComparable, IComparable<UniqueObjectId>, IEquatable<UniqueObjectId> {
		UInt32 fileno1; // low part of fileno
		UInt32 fileno2; // high part of fileno
		UInt32 objno1; // low part of objno
		UInt32 objno2; // high part of objno

		/// <summary>
		/// Order is objno low word, then objno high word, then fileno words, and the sign is
		/// reversed: a larger other gives 1. This gives a consistent but reversed, non-numeric
		/// ordering.
		/// </summary>
		public Int32 CompareTo(UniqueObjectId other) {
			if(other.objno1 == objno1) {
				if(other.objno2 == objno2) {
					if(other.fileno1 == fileno1) {
						if(other.fileno2 == fileno2)
							return 0;
						if(other.fileno2 > fileno2)
							return 1;
						return -1;
					}

					if(other.fileno1 > fileno1)
						return 1;
					return -1;
				}

				if(other.objno2 > objno2)
					return 1;
				return -1;
			}

			if(other.objno1 > objno1)
				return 1;
			return -1;
		} // CompareTo


		public Boolean Equals(UniqueObjectId other) {
			return (objno1 == other.objno1) && (objno2 == other.objno2) && (fileno1 == other.fileno1) && (fileno2 == other.fileno2);
		} // Equals

		public override int GetHashCode() {
			// Since + binds tighter than ^, this is (objno2 + fileno2) XOR (objno1 + fileno1),
			// with unchecked wraparound on overflow.
			return (Int32)(objno2 + fileno2 ^ objno1 + fileno1);
		} // GetHashCode

		public override String ToString() {
			// Joins the high and low halves, e.g. high 1 and low 2 give 4294967298.
			UInt64 fileno = (((UInt64)fileno2) << 32) | fileno1;
			UInt64 objno = (((UInt64)objno2) << 32) | objno1;
			return String.Format("{0}:{1}", fileno, objno);
		}

	} // UniqueObjectId

	partial class FileContext {
		System.Exception pendingException;

		public Dictionary<UniqueObjectId, Object> SharedObjects;
		public Int32 TotalObjects;
		public bool IsReadonly;
		public bool DontThrowCloseExceptions;

		/// <summary>
		/// isReadonly is stored in IsReadonly.
		/// </summary>
		public FileContext(bool isReadonly) {
			SharedObjects = new Dictionary<UniqueObjectId, Object>();
			IsReadonly = isReadonly;
			this.TotalObjects = 0;
			DontThrowCloseExceptions = false;
		} // FileContext

		public void AddExceptionToContext(System.Exception e) {
			// Only the first exception is kept; later ones are dropped until it is thrown.
			if(pendingException == null)
				pendingException = e;
		} // AddExceptionToContext

		public void ThrowCloseException() {
			if(!DontThrowCloseExceptions) {
				System.Exception e = pendingException;
				if(e != null) {
					// Cleared before throwing, so each pending exception is thrown at most once.
					pendingException = null;
					throw e;
				} // if
			} // if
		} // ThrowCloseException

	} // FileContext

	/// <summary>
	/// Because of HDF5's various reference counting rules, extra tracking is added. The hId's used by HDF5 must
	/// be closed exactly once, when they are no longer needed by the entire application. HDF5 uses a custom reference
	/// counting system to track how many opens have happened. But, the hId's are not 'smart' and therefore there is
	/// a chance that a running application still has a hId which has already been closed. To prevent further use of
	/// a closed hId, the managed wrappers are smart and keep track of it.
	/// </summary>
	abstract class InternalObject {

		int linkCount;
		int refCount;

		/// <summary>
		/// Gets or sets the hid_t of the object. If the HDF5 object has been closed, the Id is specified as zero.
		/// </summary>
		internal Int64 Id;
		/// <summary>
		/// The FileContext instance which owns this object. If this member is null, the underlying object has been closed.
		/// </summary>
		protected FileContext ctx;
		protected UniqueObjectId Uid;

		/// <summary>
		/// Closes the HDF5 object.
		/// </summary>
		protected abstract void Close();

		/// <summary>
		/// Add one reference to the HDF5 Reference Count.
		/// </summary>
		public void AddRef() {
			if(ctx == null)
				throw new InvalidOperationException("Can not add reference to a closed object");

			// Not synchronized; callers must serialize access, for example by locking on SyncRoot.
			refCount++;
		} // AddRef

		/// <summary>
		/// Remove one reference to the HDF5 Reference Count. If the new reference count is zero, close the reference.
		/// </summary>
		public void RemoveRef() {
			Int32 refCount = this.refCount;
			if(refCount <= 0)
				throw new InvalidOperationException("refCount must be valid");

			Int32 newRefCount = refCount - 1;
			this.refCount = newRefCount;

			if(newRefCount == 0) {
				// Close runs before Id is cleared, so it can still use the handle.
				Close();
				Id = 0;

				FileContext ctx1 = ctx;
				// Only objects with more than one link are in SharedObjects, so the lookup table
				// matches the rule applied in the constructor.
				if((ctx1 != null) && (this.linkCount > 1))
					ctx1.SharedObjects.Remove(Uid);
				ctx = null;
			} // if
		} // RemoveRef

		public void AddLink() {
			FileContext ctx1 = ctx;
			if(ctx1 == null)
				throw new InvalidOperationException("Can not add link to a closed object");

			linkCount++;
			// The indexer overwrites any entry, so a duplicate uid replaces the earlier object
			// without an error.
			ctx1.SharedObjects[Uid] = this;
		} // AddLink

		public void RemoveLink() {
			Int32 linkCount = this.linkCount;
			if(linkCount <= 0)
				throw new InvalidOperationException("linkCount must be valid");

			Int32 newLinkCount = linkCount - 1;
			this.linkCount = newLinkCount;

			// At exactly one link the object is no longer shared, so it leaves the table; going
			// down further does not touch the table.
			if(newLinkCount == 1) {
				FileContext ctx1 = ctx;
				if(ctx1 != null)
					ctx1.SharedObjects.Remove(Uid);
			} // if
			GC.KeepAlive(this);
		} // RemoveLink

		public FileContext Context {
			get {
				return ctx;
			} // get
		} // Context

		protected InternalObject(FileContext ctx, Int32 linkCount, UniqueObjectId uid) {
			// Objects start with one reference and at least one link; the count of one means the
			// caller already holds that reference.
			if(linkCount < 1)
				throw new InvalidOperationException("linkCount should be equal or bigger than one");

			this.ctx = ctx;
			this.linkCount = linkCount;
			this.refCount = 1;
			Id = 0;
			Uid = uid;

			// Don't bother adding linkCounts == 1
			if(linkCount > 1)
				ctx.SharedObjects.Add(Uid, this);
		} // constructor

	} // InternalObject

	abstract partial class TypeManager {

		public static TypeManager GetTypeManager(FileContext ctx, Type type) {
			return TypeManagerCreator.GetTypeManager(ctx, type);
		} // GetTypeManager

		public abstract Int64 GetCreationTypeId(FileContext ctx, Dataspace dataspace, StorageProperties storageProp);

		public abstract void Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Array data, Int32[] offset, Int32[] count);
		public abstract Object Read(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id);

		public abstract void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Array data, Int32[] offset, Int32[] count);
		public abstract void Write(InternalDataObject ido, Int64 fileTypeId, Int64 file_space_id, Object scalar);

	} // TypeManager

} // HDF5
