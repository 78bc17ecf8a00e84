/*
 * Wraps a Win32 file handle behind IFile so callers can open, read and write whole byte arrays or
 * raw structs and get an IOResult back instead of an exception. Each open method first closes any
 * handle this instance opened, stores the new handle in fh and records in is_open whether it is
 * usable. Every transfer takes my_locker, checks fh and starts the operation. When overlapped I/O
 * is on and the call is still pending, the transfer waits up to msecs_to_wait milliseconds on one
 * lazily created event shared by all transfers, then cancels and drains the operation if it has
 * not finished. A transfer succeeds only when the byte count equals the requested length exactly.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Diagnostics;

namespace GalsaVex
{
    /// <summary>
    /// This class impements the IFile interface using 
    /// Windows file Win32 API calls. This allows us
    /// to make calls to USB devices and receive data
    /// from them.
    /// </summary>
    public class Win32File : IFile
    {
        /// <summary>
        /// Handle used by every transfer; each open replaces it, and it is released by Close when
        /// is_open is set, or by Dispose.
        /// </summary>
        private SafeFileHandle fh;
        /// <summary>
        /// Event placed in each OVERLAPPED block; SetupOverlapped creates it on the first
        /// overlapped transfer and reuses it afterwards. One event can serve all transfers because
        /// my_locker lets only one run at a time.
        /// </summary>
        private SafeFileHandle eh;
        /// <summary>
        /// Makes Dispose(bool) run its body at most once per instance.
        /// </summary>
        private bool already_disposed;
        /// <summary>
        /// Lock taken by Read, Write, ReadStruct and WriteStruct, so transfers on one instance
        /// never overlap and the shared event and any pinned buffer belong to a single pending
        /// operation.
        /// </summary>
        private object my_locker;
        /// <summary>
        /// Fixed at construction. It is passed to every Win32IO open call and decides whether
        /// SetupOverlapped attaches the event and whether a pending result is waited on or treated
        /// as an error.
        /// </summary>
        private bool use_overlapped_io;
        /// <summary>
        /// Upper bound for WaitForSingleObject on a pending transfer; when it expires the transfer
        /// is cancelled and reported as TIMED_OUT.
        /// </summary>
        private int msecs_to_wait;
        /// <summary>
        /// True only after an open method got a handle that is neither invalid nor closed. Close
        /// checks it to avoid closing twice, and IsReadyToGo() returns it without rechecking fh.
        /// </summary>
        private bool is_open;

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="use_overlapped_io_">True if overlapped wait should be used in all reads and writes.</param>
        /// <param name="msecs_to_wait_">How many milliseconds to wait for an overlapped I/O operation to complete.</param>
        public Win32File(bool use_overlapped_io_, int msecs_to_wait_)
        {
            my_locker = new object();
            use_overlapped_io = use_overlapped_io_;
            msecs_to_wait = msecs_to_wait_;
            // SetHandleAsInvalid marks the handle as closed without releasing it, so eh reads as
            // both invalid and closed until SetupOverlapped replaces it.
            eh = new SafeFileHandle((IntPtr)(-1), true);
            eh.SetHandleAsInvalid();
            is_open = false;
            // fh starts the same way, so a transfer attempted before any successful open returns
            // HANDLE_INVALID rather than failing on a null field.
            fh = new SafeFileHandle((IntPtr)(-1), true);
            fh.SetHandleAsInvalid();
            already_disposed = false;
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the object.
        /// </summary>
        /// <param name="disposing">If true, then dispose.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!already_disposed)
            {
                if (disposing)
                {
                    // Disposing fh releases the handle whether or not Close already ran;
                    // SafeHandle ignores a second release.
                    fh.Dispose();
                }
                already_disposed = true;
            }
        }

        /// <summary>
        /// Creates a file.
        /// </summary>
        /// <param name="PathName">The path to the file to create.</param>
        /// <returns>True if we succeeded.</returns>
        public bool Create(string PathName)
        {
            // Closing first releases the handle from any earlier successful open before fh is
            // overwritten. If the last open failed, is_open is false and nothing is closed.
            Close();
            fh = Win32IO.Create(PathName, use_overlapped_io);
            // A failed open leaves is_open false, so IsReadyToGo() reports false and transfers
            // return HANDLE_INVALID or HANDLE_CLOSED, depending on the handle Win32IO returned.
            is_open = IsReadyToGo(fh);
            return is_open;
        }

        /// <summary>
        /// Opens a file for reading.
        /// </summary>
        /// <param name="PathName">The path to the file to open for reading.</param>
        /// <returns>True if we succeeded.</returns>
        public bool OpenForReading(string PathName)
        {
            // Same sequence as Create: release the earlier handle, open in the configured
            // overlapped mode, then record whether the new handle is usable.
            Close();
            fh = Win32IO.OpenForReading(PathName, use_overlapped_io);
            is_open = IsReadyToGo(fh);
            return is_open;
        }

        /// <summary>
        /// Opens a file for writing.
        /// </summary>
        /// <param name="PathName">The path to the file to open for writing.</param>
        /// <returns>True if we succeeded.</returns>
        public bool OpenForWriting(string PathName)
        {
            // As in Create, but the handle is opened for writing only.
            Close();
            fh = Win32IO.OpenForWriting(PathName, use_overlapped_io);
            is_open = IsReadyToGo(fh);
            return is_open;
        }

        /// <summary>
        /// Opens a file for reading and writing.
        /// </summary>
        /// <param name="PathName">The path to the file to open for reading and writing.</param>
        /// <returns>True if we succeeded.</returns>
        public bool OpenForReadWrite(string PathName)
        {
            // As in Create, but the handle is opened for both reading and writing.
            Close();
            fh = Win32IO.OpenForReadWrite(PathName, use_overlapped_io);
            is_open = IsReadyToGo(fh);
            return is_open;
        }

        /// <summary>
        /// Releases fh without touching is_open; Close is the only caller and clears the flag
        /// itself.
        /// </summary>
        private void DoTheClose()
        {
            fh.Close();
        }

        /// <summary>
        /// Closes the file.
        /// </summary>
        public void Close()
        {
            // The flag makes repeated Close calls harmless and skips the never-opened handle left
            // by the constructor or by a failed open.
            if (is_open)
            {
                DoTheClose();
                is_open = false;
            }
        }

        /// <summary>
        /// Builds the OVERLAPPED block for one transfer. It is returned by value and kept as a
        /// local in the caller, which later passes the same block by ref to GetOverlappedResult for
        /// that operation.
        /// </summary>
        private Win32IO.OVERLAPPED SetupOverlapped()
        {
            Win32IO.OVERLAPPED overlapped = Win32IO.DefaultOverlapped();
            if (use_overlapped_io)
            {
                // eh starts out invalid and closed, so the first overlapped transfer creates the
                // event here and later transfers reuse it.
                if (eh.IsInvalid || eh.IsClosed)
                {
                    // If the event handle isn't open, we need
                    // to open the event handle now.
                    Win32IO.SECURITY_ATTRIBUTES sec_attr = Win32IO.DefaultSecurityAttributes();
                    eh = Win32IO.CreateEvent(ref sec_attr, false, true, "");
                }
                // In non-overlapped mode this step is skipped and hEvent keeps the value
                // DefaultOverlapped gave it.
                overlapped.hEvent = eh.DangerousGetHandle();
            }
            return overlapped;
        }

        /// <summary>
        /// Reads an array worth of data from the device.
        /// </summary>
        /// <param name="buff">A reference to the read data buffer.</param>
        /// <returns>An IOResult that describes what happened.</returns>
        public IOResult Read(byte[] buff)
        {
            // Starts as GENERIC_ERROR, so any path that does not set a more specific code reports
            // failure.
            IOResult result = IOResult.GENERIC_ERROR;
            // A default GCHandle is not allocated, so finally frees it only if the Alloc below was
            // reached.
            GCHandle pin = new GCHandle();
            lock (my_locker)
            {
                try
                {
                    // Invalid is tested before closed, so the constructor's handle, which is both,
                    // reports HANDLE_INVALID.
                    if (fh.IsInvalid)
                    {
                        result = IOResult.HANDLE_INVALID;
                    }
                    else if (fh.IsClosed)
                    {
                        result = IOResult.HANDLE_CLOSED;
                    }
                    else
                    {
                        result = IOResult.SUCCESS;
                        Win32IO.OVERLAPPED o = SetupOverlapped();

                        // Try to do a USB read.
                        int transerred;
                        bool rc;
                        // The array is pinned so its address stays fixed while a pending
                        // overlapped read may still write into it. The pin is freed in finally,
                        // only after the wait or cancel below has ended the operation.
                        pin = GCHandle.Alloc(buff, GCHandleType.Pinned);
                        rc = Win32IO.ReadFile(fh, buff, buff.Length, out transerred, ref o);
                        // A true return means the read completed at once. Only an exact fill
                        // counts: a 65-byte buffer that receives 64 bytes yields
                        // NOT_ENOUGH_BYTES_TRANSFERRED.
                        if (rc)
                        {
                            // UF, SUCCESS
                            if (transerred != buff.Length)
                            {
                                result = IOResult.NOT_ENOUGH_BYTES_TRANSFERRED;
                            }
                            else
                            {
                                result = IOResult.SUCCESS;
                            }
                        }
                        else
                        {
                            result = IOResult.GENERIC_ERROR;
                            int gle;
                            // The error code is fetched right after the failed call, before any
                            // other API call can replace it.
                            gle = Win32IO.GetLastError();
                            // Code 1167 maps to DEVICE_NOT_CONNECTED; every code other than it and
                            // 997 leaves the result at GENERIC_ERROR.
                            if (gle == 1167)
                            {
                                result = IOResult.DEVICE_NOT_CONNECTED;
                            }
                            else if (gle == 997 /* ERROR_IO_PENDING */)
                            {
                                // A pending result is handled only in overlapped mode. Otherwise
                                // the exception below is caught by this method's own catch and
                                // becomes GENERIC_ERROR.
                                if (use_overlapped_io)
                                {
                                    int r;
                                    // Blocks for at most msecs_to_wait milliseconds on eh, the
                                    // event the pending read signals when it finishes.
                                    r = Win32IO.WaitForSingleObject(eh, msecs_to_wait);
                                    switch (r)
                                    {
                                        case 0: /* WAIT_OBJECT_0 */
                                            bool the_rc;
                                            // Because the event was signalled, the read has ended;
                                            // with wait set to true this call only collects the
                                            // final count, which must again equal buff.Length.
                                            the_rc = Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            if (the_rc)
                                            {
                                                if (transerred == buff.Length)
                                                {
                                                    // UF, SUCCESS
                                                    result = IOResult.SUCCESS;
                                                }
                                                else
                                                {
                                                    // UF, ERROR
                                                    result = IOResult.NOT_ENOUGH_BYTES_TRANSFERRED;
                                                }
                                            }
                                            else
                                            {
                                                // UF, ERROR
                                                gle = Win32IO.GetLastError();
                                                // The completed read failed: 1167 becomes
                                                // DEVICE_NOT_CONNECTED and any other code
                                                // GENERIC_ERROR, and CancelIo then runs on the
                                                // handle.
                                                if (gle == 1167)
                                                {
                                                    result = IOResult.DEVICE_NOT_CONNECTED;
                                                }
                                                else
                                                {
                                                    result = IOResult.GENERIC_ERROR;
                                                }
                                                Win32IO.CancelIo(fh);
                                            }
                                            break;
                                        // On timeout the read is cancelled, then
                                        // GetOverlappedResult is called with wait set to true to
                                        // block until the cancelled operation has ended. This way
                                        // the pinned array and the stack OVERLAPPED block are no
                                        // longer in use when the pin is freed. Its return value is
                                        // ignored because the result is already TIMED_OUT.
                                        case 258 /* WAIT_TIMEOUT */:
                                            // UF, ERROR
                                            Win32IO.CancelIo(fh);
                                            Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            result = IOResult.TIMED_OUT;
                                            break;
                                        // Any other wait outcome gets the same cancel-and-drain
                                        // handling as a timeout but reports GENERIC_ERROR.
                                        default:
                                            // UF, ERROR
                                            Win32IO.CancelIo(fh);
                                            Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            result = IOResult.GENERIC_ERROR;
                                            break;
                                    }
                                }
                                else
                                {
                                    // I should never get here! If overlapped read was used, we needed
                                    // to also be using an overlapped wait.
                                    throw new Exception("Assert error in Win32File.Read()");
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // No exception leaves this method, including the one thrown above or a failed
                    // pin allocation; each is written to debug output and reported as
                    // GENERIC_ERROR.
                    Debug.WriteLine("Exception thrown in Win32File.Read()");
                    result = IOResult.GENERIC_ERROR;
                }
                finally
                {
                    // Runs on every path, including exceptions; IsAllocated is false when the
                    // method never reached the pin.
                    if (pin.IsAllocated)
                    {
                        pin.Free();
                    }
                }
                // Returned inside the lock after finally has run, so the next transfer cannot
                // start while this buffer is still pinned or its operation still pending.
                return result;
            }
        }

        /// <summary>
        /// Writes an array worth of data to the device.
        /// </summary>
        /// <param name="buff">The data buffer we're writing.</param>
        /// <returns>An IOResult that describes what happened.</returns>
        public IOResult Write(byte[] buff)
        {
            // Write follows Read step for step, with WriteFile in place of ReadFile; the result
            // codes and the waiting and cancel rules are the same.
            IOResult result = IOResult.GENERIC_ERROR;
            GCHandle pin = new GCHandle();
            // Shares my_locker with the read methods, so a write never runs while a read on the
            // same instance is pending.
            lock (my_locker)
            {
                try
                {
                    if (fh.IsInvalid)
                    {
                        result = IOResult.HANDLE_INVALID;
                    }
                    else if (fh.IsClosed)
                    {
                        result = IOResult.HANDLE_CLOSED;
                    }
                    else
                    {
                        result = IOResult.SUCCESS;
                        Win32IO.OVERLAPPED o = SetupOverlapped();

                        // Try to do a USB write.
                        int transerred;
                        bool rc;
                        // Pinned for the same reason as in Read: a pending write may still read
                        // from the array until it completes or is cancelled.
                        pin = GCHandle.Alloc(buff, GCHandleType.Pinned);
                        rc = Win32IO.WriteFile(fh, buff, buff.Length, out transerred, ref o);
                        // Only a complete write counts as success; a short write is reported as
                        // NOT_ENOUGH_BYTES_TRANSFERRED and is not retried.
                        if (rc)
                        {
                            // UF, SUCCESS
                            if (transerred != buff.Length)
                            {
                                result = IOResult.NOT_ENOUGH_BYTES_TRANSFERRED;
                            }
                            else
                            {
                                result = IOResult.SUCCESS;
                            }
                        }
                        else
                        {
                            result = IOResult.GENERIC_ERROR;
                            int gle;
                            gle = Win32IO.GetLastError();
                            // Same error mapping as Read: 1167 means DEVICE_NOT_CONNECTED, and 997
                            // means the write is pending.
                            if (gle == 1167)
                            {
                                result = IOResult.DEVICE_NOT_CONNECTED;
                            }
                            else if (gle == 997 /* ERROR_IO_PENDING */)
                            {
                                // As in Read, a pending write outside overlapped mode ends in the
                                // exception below, which the catch turns into GENERIC_ERROR.
                                if (use_overlapped_io)
                                {
                                    int r;
                                    // Waits on the same shared event as the reads, bounded by
                                    // msecs_to_wait.
                                    r = Win32IO.WaitForSingleObject(eh, msecs_to_wait);
                                    switch (r)
                                    {
                                        case 0: /* WAIT_OBJECT_0 */
                                            bool the_rc;
                                            the_rc = Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            if (the_rc)
                                            {
                                                if (transerred == buff.Length)
                                                {
                                                    // UF, SUCCESS
                                                    result = IOResult.SUCCESS;
                                                }
                                                else
                                                {
                                                    // UF, ERROR
                                                    result = IOResult.NOT_ENOUGH_BYTES_TRANSFERRED;
                                                }
                                            }
                                            else
                                            {
                                                // UF, ERROR
                                                gle = Win32IO.GetLastError();
                                                if (gle == 1167)
                                                {
                                                    result = IOResult.DEVICE_NOT_CONNECTED;
                                                }
                                                else
                                                {
                                                    result = IOResult.GENERIC_ERROR;
                                                }
                                                Win32IO.CancelIo(fh);
                                            }
                                            break;
                                        // The write is cancelled and drained before returning, so
                                        // the pinned array is no longer in use when finally frees
                                        // it.
                                        case 258 /* WAIT_TIMEOUT */:
                                            // UF, ERROR
                                            Win32IO.CancelIo(fh);
                                            Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            result = IOResult.TIMED_OUT;
                                            break;
                                        // Any other wait outcome is cancelled and drained the same
                                        // way and reported as GENERIC_ERROR.
                                        default:
                                            // UF, ERROR
                                            Win32IO.CancelIo(fh);
                                            Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            result = IOResult.GENERIC_ERROR;
                                            break;
                                    }
                                }
                                else
                                {
                                    // I should never get here! If overlapped write was used, we needed
                                    // to also be using an overlapped wait.
                                    throw new Exception("Assert error in Win32File.Write()");
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // Exceptions, including the assert above, are logged and reported as
                    // GENERIC_ERROR instead of propagating.
                    Debug.WriteLine("Exception thrown in Win32File.Write()");
                    result = IOResult.GENERIC_ERROR;
                }
                finally
                {
                    // Frees the pin on every path; it is unallocated when the handle checks failed
                    // before pinning.
                    if (pin.IsAllocated)
                    {
                        pin.Free();
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the current file handle.
        /// </summary>
        /// <returns>The current file handle, possibly invalid.</returns>
        public SafeFileHandle Handle
        {
            // Returns the live fh object. The next open replaces it and Close or Dispose releases
            // it, so a caller that keeps it can end up holding a closed handle.
            get
            {
                return fh;
            }
        }

        /// <summary>
        /// Returns true if the file is considered "ready" to read from or write to.
        /// </summary>
        /// <param name="h">The handle to test with.</param>
        /// <returns>True if the file is probably ready to function well.</returns>
        protected static bool IsReadyToGo(SafeFileHandle h)
        {
            // A handle counts as usable only when it is neither invalid nor closed; the open
            // methods apply this to the handle Win32IO returns.
            return !(h.IsInvalid || h.IsClosed);
        }

        /// <summary>
        /// Returns true if the file is considered "ready" to read from or write to.
        /// </summary>
        /// <returns>True if the file is probably ready to function well.</returns>
        public bool IsReadyToGo()
        {
            // Reports the state cached by the last open or Close, without examining fh again.
            return is_open;
        }

        /// <summary>
        /// A method to invoke after a file has been closed.
        /// </summary>
        public delegate void CloseMethodInvoker();

        /// <summary>
        /// Reads in a raw structure from the file.
        /// </summary>
        /// <typeparam name="TYPE">The struct type we're reading in.</typeparam>
        /// <param name="buff">The buffer to read into.</param>
        /// <returns>A result code.</returns>
        public unsafe IOResult ReadStruct<TYPE>(void *buff) where TYPE : struct
        {
            // Same flow as Read, but the transfer uses caller-supplied unmanaged memory sized to
            // TYPE instead of a managed array.
            IOResult result = IOResult.GENERIC_ERROR;
            lock (my_locker)
            {
                try
                {
                    if (fh.IsInvalid)
                    {
                        result = IOResult.HANDLE_INVALID;
                    }
                    else if (fh.IsClosed)
                    {
                        result = IOResult.HANDLE_CLOSED;
                    }
                    else
                    {
                        result = IOResult.SUCCESS;
                        Win32IO.OVERLAPPED o = SetupOverlapped();

                        // Try to do a USB read.
                        int transerred;
                        bool rc;
                        // The transfer length is the marshalled size of TYPE. buff must point to
                        // at least that many bytes, and the size must fit in a short because of
                        // the cast.
                        short siz = (short)Marshal.SizeOf(typeof(TYPE));
                        // No pin is taken because buff is already a raw pointer. The caller must
                        // keep that memory fixed and alive until this method returns, including
                        // while a pending read is waited on or cancelled.
                        rc = Win32IO.RawReadFile(fh, buff, siz, out transerred, ref o);
                        // Success requires transerred to equal siz exactly; a partial struct gives
                        // NOT_ENOUGH_BYTES_TRANSFERRED.
                        if (rc)
                        {
                            // UF, SUCCESS
                            if (transerred != siz)
                            {
                                result = IOResult.NOT_ENOUGH_BYTES_TRANSFERRED;
                            }
                            else
                            {
                                result = IOResult.SUCCESS;
                            }
                        }
                        else
                        {
                            result = IOResult.GENERIC_ERROR;
                            int gle;
                            gle = Win32IO.GetLastError();
                            // Same error mapping as Read: 1167 means DEVICE_NOT_CONNECTED, and 997
                            // means the read is pending and is waited on in overlapped mode.
                            if (gle == 1167)
                            {
                                result = IOResult.DEVICE_NOT_CONNECTED;
                            }
                            else if (gle == 997 /* ERROR_IO_PENDING */)
                            {
                                if (use_overlapped_io)
                                {
                                    int r;
                                    // Bounded by msecs_to_wait, using the same shared event as
                                    // every other transfer.
                                    r = Win32IO.WaitForSingleObject(eh, msecs_to_wait);
                                    switch (r)
                                    {
                                        case 0: /* WAIT_OBJECT_0 */
                                            bool the_rc;
                                            the_rc = Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            if (the_rc)
                                            {
                                                if (transerred == siz)
                                                {
                                                    // UF, SUCCESS
                                                    result = IOResult.SUCCESS;
                                                }
                                                else
                                                {
                                                    // UF, ERROR
                                                    result = IOResult.NOT_ENOUGH_BYTES_TRANSFERRED;
                                                }
                                            }
                                            else
                                            {
                                                // UF, ERROR
                                                gle = Win32IO.GetLastError();
                                                if (gle == 1167)
                                                {
                                                    result = IOResult.DEVICE_NOT_CONNECTED;
                                                }
                                                else
                                                {
                                                    result = IOResult.GENERIC_ERROR;
                                                }
                                                Win32IO.CancelIo(fh);
                                            }
                                            break;
                                        // The read is cancelled and drained before returning, so
                                        // the caller's memory is no longer written once the method
                                        // returns TIMED_OUT.
                                        case 258 /* WAIT_TIMEOUT */:
                                            // UF, ERROR
                                            Win32IO.CancelIo(fh);
                                            Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            result = IOResult.TIMED_OUT;
                                            break;
                                        default:
                                            // UF, ERROR
                                            Win32IO.CancelIo(fh);
                                            Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            result = IOResult.GENERIC_ERROR;
                                            break;
                                    }
                                }
                                else
                                {
                                    // I should never get here! If overlapped read was used, we needed
                                    // to also be using an overlapped wait.
                                    throw new Exception("Assert error in Win32File.Read()");
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // No finally block is needed here because nothing was pinned; every exception
                    // becomes GENERIC_ERROR.
                    Debug.WriteLine("Exception thrown in Win32File.Read()");
                    result = IOResult.GENERIC_ERROR;
                }
                // Returned while still holding my_locker, so no other transfer starts until this
                // one is fully settled.
                return result;
            }
        }

        /// <summary>
        /// Writes out a raw structure from the file.
        /// </summary>
        /// <typeparam name="TYPE">The struct type we're writing out.</typeparam>
        /// <param name="buff">The buffer to write.</param>
        /// <returns>A result code.</returns>
        public unsafe IOResult WriteStruct<TYPE>(void *buff) where TYPE : struct
        {
            // Mirror of ReadStruct using RawWriteFile. The caller's memory must stay fixed and
            // hold at least the marshalled size of TYPE until the method returns.
            IOResult result = IOResult.GENERIC_ERROR;
            lock (my_locker)
            {
                try
                {
                    if (fh.IsInvalid)
                    {
                        result = IOResult.HANDLE_INVALID;
                    }
                    else if (fh.IsClosed)
                    {
                        result = IOResult.HANDLE_CLOSED;
                    }
                    else
                    {
                        result = IOResult.SUCCESS;
                        Win32IO.OVERLAPPED o = SetupOverlapped();

                        // Try to do a USB write.
                        int transerred;
                        bool rc;
                        // The byte count is taken from TYPE, not from the pointer, so a buffer
                        // smaller than the struct is not detected here.
                        short siz = (short)Marshal.SizeOf(typeof(TYPE));
                        // Starts the raw write from the caller's memory; a false return is
                        // followed by the same error mapping and pending handling as in
                        // ReadStruct.
                        rc = Win32IO.RawWriteFile(fh, buff, siz, out transerred, ref o);
                        if (rc)
                        {
                            // UF, SUCCESS
                            if (transerred != siz)
                            {
                                result = IOResult.NOT_ENOUGH_BYTES_TRANSFERRED;
                            }
                            else
                            {
                                result = IOResult.SUCCESS;
                            }
                        }
                        else
                        {
                            result = IOResult.GENERIC_ERROR;
                            int gle;
                            gle = Win32IO.GetLastError();
                            if (gle == 1167)
                            {
                                result = IOResult.DEVICE_NOT_CONNECTED;
                            }
                            else if (gle == 997 /* ERROR_IO_PENDING */)
                            {
                                if (use_overlapped_io)
                                {
                                    int r;
                                    // Waits on the shared event for at most msecs_to_wait
                                    // milliseconds before the cancel-and-drain branches below.
                                    r = Win32IO.WaitForSingleObject(eh, msecs_to_wait);
                                    switch (r)
                                    {
                                        case 0: /* WAIT_OBJECT_0 */
                                            bool the_rc;
                                            the_rc = Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            if (the_rc)
                                            {
                                                if (transerred == siz)
                                                {
                                                    // UF, SUCCESS
                                                    result = IOResult.SUCCESS;
                                                }
                                                else
                                                {
                                                    // UF, ERROR
                                                    result = IOResult.NOT_ENOUGH_BYTES_TRANSFERRED;
                                                }
                                            }
                                            else
                                            {
                                                // UF, ERROR
                                                gle = Win32IO.GetLastError();
                                                if (gle == 1167)
                                                {
                                                    result = IOResult.DEVICE_NOT_CONNECTED;
                                                }
                                                else
                                                {
                                                    result = IOResult.GENERIC_ERROR;
                                                }
                                                Win32IO.CancelIo(fh);
                                            }
                                            break;
                                        // On timeout the write is cancelled and drained, so the
                                        // caller's memory is no longer read after the method
                                        // returns TIMED_OUT.
                                        case 258 /* WAIT_TIMEOUT */:
                                            // UF, ERROR
                                            Win32IO.CancelIo(fh);
                                            Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            result = IOResult.TIMED_OUT;
                                            break;
                                        default:
                                            // UF, ERROR
                                            Win32IO.CancelIo(fh);
                                            Win32IO.GetOverlappedResult(fh, ref o, out transerred, true /* wait? */);
                                            result = IOResult.GENERIC_ERROR;
                                            break;
                                    }
                                }
                                else
                                {
                                    // I should never get here! If overlapped write was used, we needed
                                    // to also be using an overlapped wait.
                                    throw new Exception("Assert error in Win32File.Write()");
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // All exceptions, including the assert above, are logged and returned as
                    // GENERIC_ERROR.
                    Debug.WriteLine("Exception thrown in Win32File.Write()");
                    result = IOResult.GENERIC_ERROR;
                }
                return result;
            }
        }
    }
}
