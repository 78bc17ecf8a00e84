using System;

namespace HDF5
{
    /// <summary>
    /// The kind of value a dataset or attribute stores, as read from its HDF5 type.
    /// </summary>
    public enum DatasetDataType
    {
        Unknown,
        Int8, UInt8, Int16, UInt16, Int32, UInt32, Int64, UInt64,
        Float32, Float64,
        String,
        Opaque
    }

    /// <summary>
    /// An object whose operations are serialised by locking <see cref="SyncRoot"/>.
    /// </summary>
    public interface SyncRootProvider
    {
        Object SyncRoot { get; }
    }
}
