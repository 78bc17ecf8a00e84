using System;

namespace HDF5.Utils
{
    /// <summary>
    /// A blob of bytes stored as one HDF5 opaque value (an empty blob is stored as a marked one-bit bitfield).
    /// </summary>
    public class OpaqueData
    {
        public byte[] data;

        public OpaqueData(byte[] data)
        {
            this.data = data;
        }
    }
}
