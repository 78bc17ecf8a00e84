using System;
using HDF5.Library.Native;

namespace HDF5
{
    public partial class File
    {
        /// <summary>
        /// Opens the HDF5 file held in the stream (an empty writable stream gets a new file) and reads its
        /// tree. On failure the stream is disposed when owned, and a file this call was to create is deleted.
        /// </summary>
        void Init(System.IO.Stream stream, bool ownsStream)
        {
            this.stream = stream;
            this.streamOwner = ownsStream;
            this.ctx = new FileContext(!stream.CanWrite);
            bool creating = stream.CanWrite && stream.Length == 0;
            // The thread-safe library keeps the error reporting per thread: turn it off on this one too.
            NativeMethods.H5Eset_auto2(0, IntPtr.Zero, IntPtr.Zero);
            try
            {
                this.clrstreamWrapper = new ClrstreamWrapper(stream, ctx);
                this.file = clrstreamWrapper.Open(creating);
                this.group = InternalGroup.OpenRoot(ctx, file);
                this.name = "/";
            }
            catch
            {
                if (this.file > 0)
                    NativeMethods.H5Fclose(this.file);
                this.file = 0;
                if (ownsStream)
                    stream.Dispose();
                this.stream = null;
                if (creating && fileToDeleteOnWriteErrors != null)
                    System.IO.File.Delete(fileToDeleteOnWriteErrors);
                throw;
            }
        }

        /// <summary>
        /// Closes every object of the file, writes it to the stream (when writable) and closes it; an owned
        /// stream is disposed. Closing a closed file does nothing.
        /// </summary>
        public new void Close()
        {
            if (this.file <= 0)
                return;
            try
            {
                base.Close();
                if (this.stream.CanWrite)
                    Flush();
            }
            finally
            {
                ctx.CheckClose(NativeMethods.H5Fclose(this.file));
                this.file = 0;
                if (streamOwner)
                    this.stream.Dispose();
                this.stream = null;
            }
            ctx.ThrowCloseException();
        }
    }
}
