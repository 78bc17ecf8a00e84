using System;
using System.Runtime.Versioning;

namespace HDF5
{
    /// <summary>
    /// Exception that is throws for all HDF5 errors.
    /// This exception may be a duplicate if multiple errors occurred so it is not recommended to relay on the message itself.
    /// </summary>
    public class HDF5Error : Exception
    {
        public HDF5Error(String message, Exception innerException) : base(message, innerException) { }
        public HDF5Error(String message) : base(message) { }
    }

    public class HDF5LibraryError : HDF5Error
    {
        public HDF5LibraryError(String message, Exception innerException) : base(message, innerException) { }
        public HDF5LibraryError(String message) : base(message) { }
    }

    public class HDF5NotSupportedError : HDF5Error
    {
        public HDF5NotSupportedError(String message, Exception innerException) : base(message, innerException) { }
        public HDF5NotSupportedError(String message) : base(message) { }
    }

    /// <summary>
    /// An internal subtype of the not-supported error, used for features that have no
    /// implementation yet.
    /// </summary>
    class HDF5NotYetImplementetError : HDF5NotSupportedError
    {
        public HDF5NotYetImplementetError(String message, Exception innerException) : base(message, innerException) { }
        public HDF5NotYetImplementetError(String message) : base(message) { }
        public HDF5NotYetImplementetError() : base("Not yet implementet") { }
    }

}
