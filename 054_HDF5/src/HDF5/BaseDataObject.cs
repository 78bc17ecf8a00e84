using System;

namespace HDF5 {

	/// <summary>
	/// Base Class <see cref="DataObject"/> and <see cref="Attribute"/>
	/// </summary>
	public abstract class BaseDataObject : SyncRootProvider {

		private bool isAttribute;
		/// <summary>
		/// Loaded lazily by Init and dropped by Unload; null here means "not currently open", not
		/// "invalid".
		/// </summary>
		private protected InternalDataObject dataobj;
		private protected InternalObject parent;
		/// <summary>
		/// A null name marks the instance as closed or deleted, which AssertValid checks.
		/// </summary>
		private protected string name;

		/// <summary>
		/// Asserts whether the instance is still valid.
		/// </summary>
		/// <exception cref='InvalidOperationException'>
		/// Is thrown when the instance is no longer valid because it was closed
		/// or deleted.
		/// </exception>
		public void AssertValid() {
			if(name == null)
				throw new InvalidOperationException("The data object has already been closed or deleted");
			GC.KeepAlive(this);
		} // Isvalid

		/// <summary>
		/// Frees the resources associated with this instance. The other handles (datasets, groups or attributes)
		/// still stay valid, only the resources associated are freed. This can be used to free memory when the
		/// other handles are still needed, but they will not be used for a while.
		/// </summary>
		public void Unload() {
			// Read into a local first so that the reference removed is exactly the one that was
			// read, even if the field changes meanwhile.
			InternalDataObject dataobj1 = this.dataobj;
			if(dataobj1 != null) {
				dataobj1.RemoveRef();
				// Cleared after RemoveRef so a later Init reopens the object instead of using a
				// released handle.
				this.dataobj = null;
			} // if
		} // Unload

		/// <summary>
		/// Gets the data space of the object.
		/// </summary>
		/// <value>The space.</value>
		public Dataspace Dataspace {
			get {
				// Every public accessor calls Init first, because an Unload may have dropped the
				// handle; any of them can therefore reopen the native object.
				Init();
				Dataspace result = dataobj.Dataspace;
				GC.KeepAlive(this);
				return result;
			}
		} // Dataspace

		/// <summary>
		/// Gets the data type of the object.
		/// </summary>
		/// <value>The type.</value>
		public DatasetDataType Datatype {
			get {
				Init();
				DatasetDataType result = dataobj.Datatype;
				GC.KeepAlive(this);
				return result;
			}
		} // Datatype

		/// <summary>
		/// Gets a value of the dataset of the object. This should only be used with dataspace's which
		/// have only one element.
		/// </summary>
		/// <returns>The scalar.</returns>
		/// <typeparam name="T">The type of value to get</typeparam>
		public T GetScalar<T>() {
			Init();
			T value = (T)dataobj.GetScalar(typeof(T));
			GC.KeepAlive(this);
			return value;
		} // Getscalar

		/// <summary>
		/// Gets a value of the dataset of the object. This should only be used with dataspace's which
		/// have only one element.
		/// </summary>
		/// <returns>The scalar.</returns>
		/// <param name="type">The type of value to get</param>
		public Object GetScalar(Type type) {
			Init();
			Object result = dataobj.GetScalar(type);
			GC.KeepAlive(this);
			return result;
		} // GetScalar

		/// <summary>
		/// Sets a value of the dataset of the object. This should only be used when the dataspace
		/// has only one element.
		/// </summary>
		/// <param name="scalar">The value to set.</param>
		public void SetScalar(Object scalar) {
			Init();
			dataobj.SetScalar(scalar);
			GC.KeepAlive(this);
		} // SetScalar

		/// <summary>
		/// Read the entire dataset.
		/// </summary>
		/// <param name="data">The buffer to read to.</param>
		/// <remarks>
		/// <para>The dimensions and the type of the array passed must be compatible with the dimensions and type of the
		/// dataset, or an exception is thrown. The dimensions must be compatible in the sense that they must have the
		/// same rank, and in each dimensionm they must have at least the size of the dataset.</para>
		/// </remarks>
		public void GetAll(Array data) {
			Init();
			dataobj.GetAll(data);
			GC.KeepAlive(this);
		} // GetAll

		/// <summary>
		/// Write the entire dataset.
		/// </summary>
		/// <param name="data">The buffer containing the data to write.</param>
		/// <remarks>
		/// <para>The dimensions and the type of the array passed must be compatible with the dimensions and type of the
		/// dataset, or an exception is thrown. The dimensions must be compatible in the sense that they must have the
		/// same rank, and in each dimensionm they must have at least the size of the dataset.</para>
		/// </remarks>
		public void SetAll(Array data) {
			Init();
			dataobj.SetAll(data);
			GC.KeepAlive(this);
		} // SetAll


		//******************************
		// SyncRootProvider
		//******************************

		public virtual Object SyncRoot {
			get {
				AssertValid();
				// Locking on the file context makes every object in the same file share one lock.
				var result = this.parent.Context;
				GC.KeepAlive(this);
				return result;
			} // get
		} // SyncRoot


		//******************************
		// logic methods
		//******************************

		private protected BaseDataObject(InternalObject parent, String name, bool isAttribute) {
			this.parent = parent;
			this.name = name;
			this.isAttribute = isAttribute;
		} // BaseDataObject

		private protected void Init() {
			if(dataobj == null) {
				// Validity is only checked when reopening; an instance that still holds dataobj is
				// not rechecked here.
				AssertValid();
				if(isAttribute) {
					dataobj = InternalDataObject.OpenAttribute(parent, name);
				}
				else {
					dataobj = InternalDataObject.OpenDataset(parent, name);
				}
			}
			GC.KeepAlive(this);
		} // Init

		internal void Close() {
			Unload();
			this.name = null;
		} // Close

		internal void Delete() {
			// Checked before Unload so that deleting a closed object throws instead of passing a
			// null name to the delete call.
			AssertValid();
			// The handle is released before the native delete runs, so this wrapper holds no open
			// reference to the object while it is being removed.
			Unload();

			if(isAttribute) {
				InternalDataObject.DeleteAttribute(parent, name);
			}
			else {
				InternalDataObject.DeleteDataset(parent, name);
			}

			// Cleared last, so if the delete throws, the instance still keeps its name.
			this.name = null;
		} // Delete

	} // BaseDataObject


	/// <summary>
	/// A data object that can be associated to a <see cref="DataObject"/> or a <see cref="Group"/>. An attribute allows for
	/// very small datasets to be associated with a group or dataset. An attribute is represented as a name/value pair
	/// where the name is a <see cref="String"/> and the value is a dataset.
	/// </summary>
	public sealed class Attribute : BaseDataObject {

		//******************************
		// logic methods
		//******************************

		/// <summary>
		/// Gets the name of the attribute.
		/// </summary>
		/// <value>The name.</value>
		public String Name {
			get {
				return name;
			} // get
		} // Name

		internal Attribute(InternalObject parent, String name, InternalDataObject dataobj)
			: base(parent, name, isAttribute: true) {
			// Adopts an already open object; the reference it carries is released by Unload or
			// Close.
			this.dataobj = dataobj;
		} // constructor

		internal Attribute(InternalObject parent, String name)
			: base(parent, name, isAttribute: true) {
		} // constructor

	} // Attribute

} // HDF5
