using System;

namespace HDF5 {
	/// <summary>
	/// The various options that can be specified when writing a dataset.
	/// </summary>
	public class StorageProperties {
		/// <summary>
		/// Chunk size per dimension. If this is null, the dataset will be laid out contigously,
		/// else the dataset will be layed-out in chunks of the given dimensions.
		/// </summary>
		public UInt64[] ChunkSize;
		/// <summary>
		/// Size of opaque blob to store within opaque types. This is not applicable for normal datasets.
		/// </summary>
		public UInt64 OpaqueDataSize;

		/// <summary>
		/// These two fields have no defaults set in the constructor, so compression starts off and
		/// the level starts at zero.
		/// </summary>
		public bool EnableZLIBCompression;
		public UInt64 ZLIBCompressionLevel;

		/// <summary>
		/// Empty constructor for <see cref="HDF5.StorageProperties"/>
		/// </summary>
		public StorageProperties() {
			ChunkSize = null;
			// UInt64.MaxValue appears to act as the "not set" value for OpaqueDataSize.
			OpaqueDataSize = UInt64.MaxValue;
		} // StorageProperties

	} // StorageProperties

} // HDF5
