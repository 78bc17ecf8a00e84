/*
 * Wraps an HDF5 file opened over a .NET stream, which is either a FileStream built from a path or
 * a stream the caller supplies, and handles flushing and teardown. Both constructors pass the
 * stream and an ownership flag to Init. Flush acts only while the native file id is positive and
 * the stream wrapper and context are set; DisposeUnmanaged needs a positive id and a context.
 * Explicit Dispose goes through Close. The finalizer takes the unmanaged path instead, which
 * forces the library-side close and zeroes the id.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using HDF5.Library.Native;
namespace HDF5
{
    public partial class File : Group, IDisposable
    {
        #region Process scope global static initializations

        /// <summary>
        /// Perform process scope global initializations needed for HDF5 
        /// </summary>
        static File()
        {
            // Never call H5close at process exit
            NativeMethods.H5dont_atexit();
            // Turn off native error reporting
            NativeMethods.H5Eset_auto2(0, IntPtr.Zero, IntPtr.Zero);
        }
        #endregion

        FileContext ctx;
        System.IO.Stream stream;
        bool streamOwner;
        String fileToDeleteOnWriteErrors;

        ClrstreamWrapper clrstreamWrapper;
        long file;


        public File(String path, System.IO.FileMode mode, 
            System.IO.FileAccess access)
        {
            // Append is rejected before any stream is opened, so no file is created or touched for
            // that mode.
            switch (mode)
            {
                case System.IO.FileMode.Append:
                    throw new System.ArgumentException("Append not allowed", "mode");
            }
            // Write-only access is rejected as well, so only Read and ReadWrite get past these
            // checks.
            if (access == System.IO.FileAccess.Write)
                throw new System.ArgumentException("Write not allowed", "access");
            this.fileToDeleteOnWriteErrors = path;
            System.IO.FileShare share;
            // Read access lets other readers share the file; ReadWrite, the only other value left,
            // locks it with FileShare.None.
            switch (access)
            {
                case System.IO.FileAccess.Read: share = System.IO.FileShare.Read; break;
                default:
                    share = System.IO.FileShare.None; break;
            }
            Init(new System.IO.FileStream(path, mode, access, share, 1 /*<= A value of 0 is invalid*/,
                /*SequentialScan is just a hint to the file system driver*/ System.IO.FileOptions.SequentialScan), true);
        }


        public File(System.IO.Stream stream, bool ownsStream
            )
        {
            Init(stream, ownsStream);
        }


        public void Flush()
        {
            // All three must be set; a zero id or a missing wrapper or context is treated as a
            // closed file and throws.
            if (this.file > 0 && this.clrstreamWrapper != null && this.ctx != null)
            {
                // A read-only stream skips the flush but still passes the open check, so Flush on
                // it does nothing rather than fail.
                if (this.stream.CanWrite)
                {
                    // Order matters: the library pushes its buffers into the wrapper first, the
                    // wrapper then writes to the stream, and only then is the stream itself
                    // flushed.
                    ctx.Check(NativeMethods.H5Fflush(this.file, H5F_scope_t.GLOBAL));
                    this.clrstreamWrapper.Flush(this.file);
                    this.stream.Flush();
                }
                // Keeps this object, and so its finalizer, alive until the native calls that use
                // the id have returned.
                GC.KeepAlive(this);
            }
            else
            {
                throw new ObjectDisposedException("HDF5.File", "The file is already closed");
            }
        }


        #region IDisposable Members

        ~File()
        {
            Dispose(false);
        }


        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]bool explicitDisposing)
        {
            // Explicit disposal runs the managed Close path; from the finalizer only native state
            // is released, since other managed objects may already have been finalized.
            if (explicitDisposing)
                this.Close();
            else
            {
                DisposeUnmanaged();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Stops the finalizer from running DisposeUnmanaged a second time after Close.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }

        private void DisposeManaged()
        {
            this.Close();
        }


        private void DisposeUnmanaged()
        {
            // A stream that is still set when the finalizer runs means Dispose was never called;
            // this is only traced, not thrown.
            if (this.stream != null)
                NotifyMissingDispose(this);
            long id = this.file;
            if (id > 0)
            {
                var ctx1 = this.ctx;
                if (ctx1 != null)
                {
                    // Set before base.Close so that close failures are not thrown; anything that
                    // still escapes is swallowed below, because an exception leaving a finalizer
                    // ends the process.
                    ctx1.DontThrowCloseExceptions = true;
                    try
                    {
                        base.Close();
                    }
                    catch (Exception)
                    { }
                    // The file id is closed after the group objects under it, and its return code
                    // is ignored.
                    NativeMethods.H5Fclose(id);
                    this.file = 0; // Remove all doubt
                }
            }
        }

        static void NotifyMissingDispose(object forObject)
        {
            System.Diagnostics.Trace.WriteLine("Missing Dispose for object of type " + forObject.GetType().FullName);
        }

        #endregion
    }
}
