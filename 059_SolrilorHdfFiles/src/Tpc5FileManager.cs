using System;
using System.Windows.Forms;

namespace Solrilor.HdfFiles
{
    using System.Collections.Generic;
    using System.IO;

    using Solrilor.HdfFiles.FileTypes;
    using Solrilor.Utils.Collections;

    /// <summary>
    /// static manager of Tpc5 files. Handles opening and closing of the same
    /// file, when its opened by more than one reader or writer. 
    /// You should not create a Tpc5File Object directly, but always use this
    /// FileManager to open or create files.
    /// </summary>
    public static class Tpc5FileManager
    {
        /// <summary>
        /// Event is raised when file is written (and closed for writing)
        /// </summary>
        public static event EventHandler<Tpc5FileWrittenEvent> FileWritten;
        /// <summary>
        /// Raised after a background open has finished, whether it succeeded or failed, so
        /// listeners can pick up the newly loaded file.
        /// </summary>
        public static event EventHandler FinishedAsynchronLoading;

        /// <summary>
        /// Senders get null because the event is static and has no owning instance.
        /// </summary>
        private static void RaiseFinishedAsynLoadingEvents()
        {
            if (FinishedAsynchronLoading != null)
            {
                FinishedAsynchronLoading(null, EventArgs.Empty);
            }
        }


        /// <summary>
        /// Shared record for one path, used by every handle that opens it; RefCount counts those
        /// handles, and FileHandle is null while the file is closed for a writer or is still
        /// opening.
        /// </summary>
        internal class FileEntry
        {
            public FileEntry(string filepath, ITpc5File fileHandle)
            {
                this.FilePath = filepath;
                this.FileHandle = fileHandle;
                // The first handle is created together with the record, so the count starts at one
                // rather than zero.
                this.RefCount = 1;
            }

            public event EventHandler<StatusChangedEventArgs> StatusChanged;

            public void RaiseChangedEvent(StatusChangedEventArgs args)
            {
                if (this.StatusChanged != null)
                {
                    this.StatusChanged(this, args);
                }
            }

            public string FilePath
            {
                get
                {
                    return this._filepath;
                }
                set
                {
                    this._filepath = value;
                }
            }

            public string Error
            {
                get
                {
                    return this._error;
                }
                set
                {
                    this._error = value;
                }
            }

            public int RefCount
            {
                get
                {
                    return this._refCount;
                }
                set
                {
                    this._refCount = value;
                }
            }


            public ITpc5File FileHandle
            {
                get
                {
                    return this._fileHandle;
                }
                set
                {
                    this._fileHandle = value;
                }
            }

            private string _error;

            private string _filepath;

            private int _refCount;

            private ITpc5File _fileHandle;
        }

        /// <summary>
        /// Backs LockObject; every change to the three dictionaries happens while holding this
        /// lock.
        /// </summary>
        private static object _mutex = new object();

        /// maps filepath on filehandle of files that are read.
        private static Dictionary<String, FileEntry> _readFiles =
            new Dictionary<string, FileEntry>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// maps filepath on filehandle of files that are created an available for writing and reading
        /// </summary>
        private static Dictionary<string, FileEntry> _writeFiles =
            new Dictionary<string, FileEntry>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Entries whose background open has not finished yet; a path is in here or in _readFiles,
        /// never in both.
        /// </summary>
        private static Dictionary<string, FileEntry> _isOpeningFile =
            new Dictionary<string, FileEntry>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Runs on a thread pool thread once the background open ends, and moves the entry from
        /// _isOpeningFile into _readFiles.
        /// </summary>
        private static void FinishedOpeningFile(IAsyncResult result)
        {
            object[] arguments = (object[])result.AsyncState;
            OpenHdf5Read openHdf5Read = (OpenHdf5Read)arguments[0];
            FileEntry newEntry = (FileEntry)arguments[1];
            ITpc5File newFileHandle = null;
            // Takes the lock before EndInvoke so that no other open or release can see the entry
            // halfway between the two dictionaries.
            lock (LockObject)
            {
                try
                {
                    newFileHandle = openHdf5Read.EndInvoke(result);
                    newEntry.FileHandle = newFileHandle;
                    // Every reader may have released the entry while it was opening; then its
                    // count is zero, and the file just opened is closed instead of kept.
                    if (_isOpeningFile.ContainsKey(newEntry.FilePath))
                    {
                        _isOpeningFile.Remove(newEntry.FilePath);
                        if (newEntry.RefCount > 0)
                            _readFiles.CreateOrUpdate(newEntry.FilePath, newEntry);
                        else if (newFileHandle != null)
                            newFileHandle.Close();
                    }
                    // An empty Error marks success; the delegate can still return null when the
                    // file vanished, which leaves FileHandle null.
                    newEntry.Error = "";
                }
                catch (Exception ex)
                {
                    newEntry.Error = ResTpc5File.CouldNotOpenFile;
                    if (_isOpeningFile.ContainsKey(newEntry.FilePath))
                    {
                        _isOpeningFile.Remove(newEntry.FilePath);
                    }
                    // A failed entry is stored anyway, so later opens of the same path find the
                    // record and its error text.
                    _readFiles.CreateOrUpdate(newEntry.FilePath, newEntry);
                }
            }

            // Events are raised outside the lock, and any exception a subscriber throws is
            // swallowed so the callback thread does not crash.
            try
            {
                newEntry.RaiseChangedEvent(new StatusChangedEventArgs());
            }
            catch (Exception ex)
            {
            }

            // now see if need to call adding new events to graphs
            try
            {
                RaiseFinishedAsynLoadingEvents();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Opens a tpc5File for reading the content. A request is sent to the manager to open
        /// the requested file.
        /// </summary>
        /// <param name="filepath">
        /// the path to the file to read
        /// </param>
        /// <param name="useMemory">
        /// true: the file is held in memory and need not exist on disk
        /// </param>
        /// <returns>
        /// returns a <see cref="Tpc5FileReadHandle"/> that is used to access the file. If the
        /// error string of the readHandle is not empty an error has occured while opening the file.
        /// </returns>
        public static Tpc5FileReadHandle OpenFileForRead(string filepath, bool useMemory)
        {
            return OpenFileForRead(filepath, false, null, useMemory);
        }

        /// <summary>
        /// Opens a file on disk for reading, see <see cref="OpenFileForRead(string, bool)"/>.
        /// </summary>
        public static Tpc5FileReadHandle OpenFileForRead(string filepath)
        {
            return OpenFileForRead(filepath, false);
        }

        /// <summary>
        /// Picks the format from the file extension and fills record.FileHandle. When
        /// openAsynchronous stays true, the open is queued and the record goes into _isOpeningFile.
        /// On any failure openAsynchronous is set to false, so the caller stores the record
        /// directly.
        /// </summary>
        private static void OpenFileForRead(string filepath, bool useMemory, ref bool openAsynchronous, FileEntry record, out string error)
        {
            error = null;
            try
            {
                if (IsBdfFile(filepath)) // Bdf read file
                {
                    if (!useMemory && !File.Exists(filepath))
                    {
                        openAsynchronous = false;
                        error = ResTpc5File.FileDoesNotExist;
                        return;
                    }
                    else if (!openAsynchronous)
                    {
                        ITpc5File newFileHandle = new BdfFile(filepath);
                        record.FileHandle = newFileHandle;
                    }
                    else
                    {
                        // The worker takes the manager lock while opening, so it cannot race with
                        // a writer that closes or replaces the same path.
                        var asyncOpen = new OpenHdf5Read(fn =>
                           {
                               lock (LockObject)
                               {
                                   // The file is checked again because it can be deleted between
                                   // queuing the open and running it.
                                   if (File.Exists(filepath))
                                   {
                                       return new BdfFile(filepath);
                                   }
                                   return null;
                               }                               
                           });
                        // Added before BeginInvoke, so the callback always finds the entry, even
                        // if it finishes at once.
                        _isOpeningFile.Add(filepath, record);
                        var callback = new AsyncCallback(FinishedOpeningFile);
                        asyncOpen.BeginInvoke(
                            filepath,
                            callback,
                            new object[] { asyncOpen, record });
                    }
                }
                else if (IsTpc5File(filepath)) // tpc5 read file
                {
                    if (!useMemory && !File.Exists(filepath))
                    {
                        openAsynchronous = false;
                        error = ResTpc5File.FileDoesNotExist;
                        return;
                    }
                    // Memory files are always opened right away, because there is nothing on disk
                    // to load in the background.
                    if (useMemory || !openAsynchronous)
                    {
                        ITpc5File newFileHandle = null;
                        if (useMemory)
                        {
                            newFileHandle = new Tpc5File();
                        }
                        else
                        {
                            newFileHandle = new Tpc5File(filepath, FileMode.Open, FileAccess.Read);
                        }
                        record.FileHandle = newFileHandle;
                    }
                    else
                    {
                        var asyncOpen = new OpenHdf5Read(fn =>
                        {
                            lock (LockObject)
                            {
                                if (File.Exists(filepath))
                                {
                                    return new Tpc5File(filepath, FileMode.Open, FileAccess.Read);
                                }
                                return null;
                            }
                        });
                        _isOpeningFile.Add(filepath, record);
                        var callback = new AsyncCallback(FinishedOpeningFile);
                        asyncOpen.BeginInvoke(
                            filepath,
                            callback,
                            new object[] { asyncOpen, record });
                    }
                }
                else if (IsTps5File(filepath)) // tps5 read file
                {
                    if (!useMemory && !File.Exists(filepath))
                    {
                        openAsynchronous = false;
                        error = ResTpc5File.FileDoesNotExist;
                        return;
                    }
                    else if (!openAsynchronous)
                    {
                        ITpc5File newFileHandle = new Tps5File(filepath, FileMode.Open, FileAccess.Read);
                        record.FileHandle = newFileHandle;
                    }
                    else
                    {
                        var asyncOpen = new OpenHdf5Read(fn =>
                        {
                            lock (LockObject)
                            {
                                if (File.Exists(filepath))
                                {
                                    return new Tps5File(filepath, FileMode.Open, FileAccess.Read);
                                }
                                return null;
                            }
                        });
                        _isOpeningFile.Add(filepath, record);
                        var callback = new AsyncCallback(FinishedOpeningFile);
                        asyncOpen.BeginInvoke(
                            filepath,
                            callback,
                            new object[] { asyncOpen, record });
                    }
                }
                else if (IsTdpFile(filepath)) // tdp5 read file
                {
                    if (!useMemory && !File.Exists(filepath))
                    {
                        openAsynchronous = false;
                        error = ResTpc5File.FileDoesNotExist;
                        return;
                    }
                    else if (!openAsynchronous)
                    {
                        ITpc5File newFileHandle = new Tdp5File(filepath, FileMode.Open, FileAccess.Read);
                        record.FileHandle = newFileHandle;
                    }
                    else
                    {
                        var asyncOpen = new OpenHdf5Read(fn =>
                        {
                            lock (LockObject)
                            {
                                if (File.Exists(filepath))
                                {
                                    return new Tdp5File(filepath, FileMode.Open, FileAccess.Read);
                                }
                                return null;
                            }
                        });
                        _isOpeningFile.Add(filepath, record);
                        var callback = new AsyncCallback(FinishedOpeningFile);
                        asyncOpen.BeginInvoke(
                            filepath,
                            callback,
                            new object[] { asyncOpen, record });
                    }
                }
                else // other
                {
                    openAsynchronous = false;
                    error = ResTpc5File.FileFormatNotRecognized;
                    return;
                }
            }
            catch (Exception ex)
            {
                openAsynchronous = false;
                error = ex.Message;
            }
        }

        /// <summary>
        /// Handles three cases: a new path, a path that is already open, and a path that is still
        /// opening. Every call adds one reference, which the returned handle gives back when it is
        /// disposed.
        /// </summary>
        public static Tpc5FileReadHandle OpenFileForRead(string filepath, bool openAsynchronous, EventHandler<StatusChangedEventArgs> fileChanged, bool useMemory)
        {
            Tpc5FileReadHandle readHandle;
            string error;

            lock (LockObject)
            {
                // Paths are normalized so that "a/b/" and "a\b" map to the same key in the
                // dictionaries.
                filepath = CanonizePath(filepath);
                string canonizedPath = filepath;

                if (!_readFiles.ContainsKey(canonizedPath) &&
                    !_isOpeningFile.ContainsKey(canonizedPath))
                {
                    FileEntry record = new FileEntry(filepath, null);
                    readHandle = new Tpc5FileReadHandle(record);
                    // add event to new list
                    readHandle.StatusChanged += fileChanged;
                    OpenFileForRead(filepath, useMemory, ref openAsynchronous, record, out error);
                    // For an asynchronous open the record is already in _isOpeningFile, and
                    // FinishedOpeningFile adds it to _readFiles later.
                    if (!openAsynchronous)
                    {
                        // create a new record at the end
                        _readFiles.Add(canonizedPath, record);
                    }

                    if (error != null)
                    {
                        readHandle.ErrorString = error;
                    }
                }
                else if (_readFiles.ContainsKey(canonizedPath))
                {
                    // old Record from read dictionary
                    FileEntry record = _readFiles[canonizedPath];
                    record.RefCount++;

                    // new ReadHandle with old Record
                    readHandle = new Tpc5FileReadHandle(record);
                    readHandle.StatusChanged += fileChanged;

                    // The shared handle may have been closed by a writer, so it is reopened here
                    // for this reader.
                    if (!readHandle.IsOpen)
                    {
                        OpenFileForRead(filepath, useMemory, ref openAsynchronous, record, out error);
                        if (error != null)
                        {
                            readHandle.ErrorString = error;
                        }
                    }
                }
                else // opening file
                {
                    FileEntry record = _isOpeningFile[canonizedPath];
                    record.RefCount++;
                    readHandle = new Tpc5FileReadHandle(record);
                    readHandle.StatusChanged += fileChanged;
                }
            }

            return readHandle;
        }

        /// <summary>
        /// Opens a tpc5File for reading and writing. A previously opened read handle
        /// on the same file is closed until the write handle is released.
        /// It is not possible to create a writeHandle to a bdf file (read only)
        /// </summary>
        /// <param name="filepath">Path to the file</param>
        /// <param name="createFile">
        /// true: Truncate the file if it already exists, file is writable and empty
        /// or create a new one; false: Open the file read/write or create it.
        /// </param>
        /// <returns>
        /// returns a <see cref="Tpc5FileWriteHandle"/> that is used to access the file
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when a request is made to open a bdfFile (read only)
        /// </exception>
        public static Tpc5FileWriteHandle OpenFileForReadWrite(string filepath, bool createFile)
        {
            return OpenFileForReadWrite(filepath, createFile, false);
        }

        /// <summary>
        /// Closes any read handle on the same path before opening, and raises StatusChanged so
        /// readers see that the file is gone. At most one writer per path is allowed.
        /// </summary>
        public static Tpc5FileWriteHandle OpenFileForReadWrite(string filepath, bool createFile, bool useMemory)
        {
            lock (LockObject)
            {
                filepath = CanonizePath(filepath);
                string canonizedPath = filepath;

                if (IsBdfFile(filepath))
                {
                    throw new InvalidOperationException(ResTpc5File.BdfFilesAreReadOnly);
                }

                // The read handle is closed before the duplicate-writer check, so a rejected
                // second writer still leaves readers closed.
                if (_readFiles.ContainsKey(canonizedPath))
                {
                    FileEntry oldRecord = _readFiles[canonizedPath];
                    if (oldRecord.FileHandle != null)
                    {
                        oldRecord.FileHandle.Close();
                        oldRecord.FileHandle = null;
                        oldRecord.RaiseChangedEvent(new StatusChangedEventArgs());
                    }
                }

                if (_writeFiles.ContainsKey(canonizedPath))
                {
                    throw new InvalidOperationException(ResTpc5File.FileAlreadyOpenedForWriting);
                }

                ITpc5File newFileHandle = null;
                if (IsTpc5File(filepath))
                {
                    if (useMemory)
                    {
                        newFileHandle = new Tpc5File();
                    }
                    else
                    {
                        // createFile true truncates an existing file, while false keeps its
                        // content and only creates the file if it is missing.
                        newFileHandle = new Tpc5File(filepath, createFile ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    }
                }
                else if (IsTps5File(filepath))
                {
                    if (useMemory)
                    {
                        newFileHandle = new Tps5File();
                    }
                    else
                    {
                        newFileHandle = new Tps5File(filepath, createFile ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.ReadWrite);
                    }
                }
                else if (IsTdpFile(filepath))
                {
                    // Tdp files are always opened on disk; useMemory has no effect for them.
                    newFileHandle = new Tdp5File(filepath, createFile ? FileMode.Create : FileMode.OpenOrCreate, FileAccess.ReadWrite);
                }
                else
                {
                    throw new ArgumentException("File format not recognized!");
                }

                // create a new Record at the end
                FileEntry record = new FileEntry(filepath, newFileHandle);
                _writeFiles.Add(canonizedPath, record);

                return new Tpc5FileWriteHandle(record);
            }
        }

        /// <summary>
        /// Opens a tpc5File for writing (or creation), only. Previously opened read files
        /// will be closed, and further flushed write calls will be visible in the written file.
        /// The readHandle is still usable the changed data is flushed, after the write handle
        /// is closed
        /// </summary>
        /// <param name="filepath">
        /// The path to the file to read or write
        /// </param>
        /// <returns>
        /// returns a <see cref="Tpc5FileWriteHandle"/> that is used to access the file
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when a request is made to open a read only bdf file,
        /// or when file is alread open for writing at another write handle.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown when filepath has no extension which can be used to determine the filetype
        /// </exception>
        public static Tpc5FileWriteHandle OpenFileForWrite(string filepath, bool useMemory)
        {
            return OpenFileForWrite(filepath, useMemory, true);
        }

        /// <summary>
        /// Opens a tpc5File for writing (or creation), only. Previously opened read files
        /// will be closed, and further flushed write calls will be visible in the written file.
        /// The readHandle is still usable the changed data is flushed, after the write handle
        /// is closed
        /// </summary>
        /// <param name="filepath">
        /// The path to the file to read or write
        /// </param>
        /// <param name="raiseEvent">
        /// raiseEvent has to be true to tell the application that the file was written.
        /// </param>
        /// <returns>
        /// returns a <see cref="Tpc5FileWriteHandle"/> that is used to access the file
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown when a request is made to open a read only bdf file,
        /// or when file is alread open for writing at another write handle.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown when filepath has no extension which can be used to determine the filetype
        /// </exception>
        public static Tpc5FileWriteHandle OpenFileForWrite(string filepath, bool useMemory, bool raiseEvent)
        {
            // Unlike OpenFileForReadWrite, this always uses FileMode.Create and so always
            // truncates an existing file.
            lock (LockObject)
            {
                string canonizedPath = CanonizePath(filepath);

                if (IsBdfFile(canonizedPath))
                {
                    throw new InvalidOperationException(ResTpc5File.BdfFilesAreReadOnly);
                }

                FileEntry record = null;

                if (_readFiles.ContainsKey(canonizedPath))
                {
                    // old Record from read dictionary
                    FileEntry oldRecord = _readFiles[canonizedPath];
                    if (oldRecord.FileHandle != null)
                    {
                        oldRecord.FileHandle.Close();
                        oldRecord.FileHandle = null;
                        if (raiseEvent)
                        {
                            oldRecord.RaiseChangedEvent(new StatusChangedEventArgs());
                        }
                    }
                }

                if (_writeFiles.ContainsKey(canonizedPath))
                {
                    throw new InvalidOperationException(ResTpc5File.FileAlreadyOpenedForWriting);
                }

                ITpc5File newFileHandle = null;
                if (IsTpc5File(canonizedPath))
                {
                    if (useMemory)
                    {
                        newFileHandle = new Tpc5File();
                    }
                    else
                    {
                        newFileHandle = new Tpc5File(canonizedPath, FileMode.Create, FileAccess.ReadWrite);
                    }
                }
                else if (IsTps5File(canonizedPath))
                {
                    if (useMemory)
                    {
                        newFileHandle = new Tps5File();
                    }
                    else
                    {
                        newFileHandle = new Tps5File(canonizedPath, FileMode.Create, FileAccess.ReadWrite);
                    }
                }
                else if (IsTdpFile(canonizedPath))
                {
                    newFileHandle = new Tdp5File(canonizedPath, FileMode.Create, FileAccess.ReadWrite);
                }
                else
                {
                    throw new ArgumentException("File format not recognized!");
                }

                record = new FileEntry(canonizedPath, newFileHandle);

                _writeFiles.Add(record.FilePath, record);
                return new Tpc5FileWriteHandle(record, raiseEvent);
            }
        }

        /// <summary>
        /// Copies the flushed memory content of a memory-backed writer into a new read handle on
        /// filepath. The writer is disposed on the way.
        /// </summary>
        public static void TransformToReadHandle(string filepath, Tpc5FileWriteHandle writeHandle, bool incrementRefCount, bool raiseDataChangedEvent)
        {
            if (!writeHandle.Tpc5File.IsStream)
            {
                throw new ArgumentException("Only memory streams can be transformed to read handles");
            }

            // The data is copied before disposing the writer, because disposing a memory writer
            // closes its stream.
            MemoryStream destStream = new MemoryStream();
            writeHandle.Tpc5File.Flush();
            writeHandle.Tpc5File.MemoryStream.Position = 0;
            writeHandle.Tpc5File.MemoryStream.CopyTo(destStream);
            destStream.Position = 0;

            writeHandle.Dispose(); // have to close writeHandle before
                                   // -TransformToReadHandle- to avoid
                                   // warning of double open tpc5/hdf5 files
            ITpc5File newFileHandle;

            FileEntry readHandleFile = null;
            lock (LockObject)
            {
                if (IsTpc5File(filepath))
                {
                    newFileHandle = new Tpc5File(destStream, false);
                }
                else if (IsTps5File(filepath))
                {
                    newFileHandle = new Tps5File(destStream, false);
                }
                else
                {
                    throw new NotImplementedException("Can not convert memory source");
                }

                // filepath is used exactly as given, without CanonizePath, so callers must pass
                // the same form that was used as the key.
                if (!_readFiles.ContainsKey(filepath))
                {
                    readHandleFile = new FileEntry(filepath, newFileHandle);
                    _readFiles.Add(filepath, readHandleFile);
                }
                else
                {
                    readHandleFile = _readFiles[filepath];
                    if (readHandleFile.FileHandle != null)
                    {
                        readHandleFile.FileHandle.Close();
                        readHandleFile.FileHandle = null;
                    }

                    if (incrementRefCount)
                    {
                        readHandleFile.RefCount++;
                    }
                    readHandleFile.FileHandle = newFileHandle;
                }
            }

            if (readHandleFile != null)
            {
                readHandleFile.RaiseChangedEvent(new StatusChangedEventArgs(raiseDataChangedEvent));
            }
        }

        /// <summary>
        /// Releases one reference on each memory-backed read file; a null list means all of them.
        /// Keys are collected first, because ReleaseFile removes entries from _readFiles.
        /// </summary>
        public static void RemoveMemoryFiles(List<string> filepaths)
        {
            List<string> removedFilepaths =
                new List<string>();
            lock (LockObject)
            {
                foreach (string entry in _readFiles.Keys)
                {
                    if (_readFiles[entry].FileHandle != null && _readFiles[entry].FileHandle.IsStream)
                    {
                        if (filepaths != null)
                        {
                            bool isEqual = false;
                            foreach (string filepath in filepaths)
                            {
                                // Uses ordinal, case-sensitive Equals, unlike the dictionary,
                                // which ignores case.
                                if (entry.Equals(filepath))
                                {
                                    isEqual = true;
                                    break;
                                }
                            }

                            if (isEqual)
                            {
                                removedFilepaths.Add(entry);
                            }
                        }
                        else
                        {
                            removedFilepaths.Add(entry);
                        }
                    }
                }
            }

            foreach (string entry in removedFilepaths)
            {
                ReleaseFile(entry);
            }
        }

        /// <summary>
        /// Compares the extension only, ignoring case; for example "C:\x\Run.BDF" counts as a bdf
        /// file.
        /// </summary>
        public static bool IsBdfFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;
            return string.Equals(Path.GetExtension(filePath).ToLower(), ".bdf");
        }

        public static bool IsTpc5File(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;
            return string.Equals(Path.GetExtension(filePath).ToLower(), ".tpc5");
        }

        public static bool IsTps5File(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;
            return string.Equals(Path.GetExtension(filePath).ToLower(), ".tps5");
        }

        public static bool IsTdpFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
                return false;
            return string.Equals(Path.GetExtension(filePath).ToLower(), ".tdp");
        }

        /// <summary>
        /// Ends a write session and removes the path from _writeFiles. Readers on the path get a
        /// fresh handle: reopened from disk for disk files, or copied from the stream for memory
        /// files. After that, FileWritten is raised.
        /// </summary>
        internal static void ReleaseFile(Tpc5FileWriteHandle tpc5File, bool raiseEvent)
        {
            string filepath = tpc5File.FilePath;
            var canonizedPath = filepath;

            lock (LockObject)
            {
                if (!_writeFiles.ContainsKey(canonizedPath))
                {
                    throw new InvalidOperationException(ResTpc5File.FileNotOpenForWrite);
                }

                FileEntry writeRecord = _writeFiles[canonizedPath];
                _writeFiles.Remove(canonizedPath);

                // A disk file is closed before read handles reopen it, so the file is not open
                // twice.
                if (!tpc5File.Tpc5File.IsStream)
                {
                    writeRecord.FileHandle.Close();
                }

                if (_readFiles.ContainsKey(canonizedPath))
                {
                    FileEntry readRecord = _readFiles[canonizedPath];
                    
                    if (!tpc5File.Tpc5File.IsStream)
                    {
                        if (Tpc5FileManager.IsTpc5File(filepath))
                        {
                            readRecord.FileHandle = new Tpc5File(
                                tpc5File.FilePath,
                                FileMode.Open,
                                FileAccess.Read);
                        }
                        else if (Tpc5FileManager.IsTps5File(filepath))
                        {
                            readRecord.FileHandle = new Tps5File(
                                tpc5File.FilePath,
                                FileMode.Open,
                                FileAccess.Read);
                        }
                        else if (Tpc5FileManager.IsTdpFile(filepath))
                        {
                            readRecord.FileHandle = new Tdp5File(
                                tpc5File.FilePath,
                                FileMode.Open,
                                FileAccess.Read);
                        }
                    }
                    else if (tpc5File.OutOfMemoryException == null)
                    {
                        MemoryStream destStream = new MemoryStream();
                        tpc5File.Tpc5File.Flush();
                        tpc5File.Tpc5File.MemoryStream.Position = 0;
                        tpc5File.Tpc5File.MemoryStream.CopyTo(destStream);
                        destStream.Position = 0;

                        if (Tpc5FileManager.IsTpc5File(filepath))
                        {
                            readRecord.FileHandle = new Tpc5File(destStream, true);
                        }
                        else if (Tpc5FileManager.IsTps5File(filepath))
                        {
                            readRecord.FileHandle = new Tps5File(destStream, true);
                        }
                        else if (Tpc5FileManager.IsTdpFile(filepath))
                        {
                            readRecord.FileHandle = new Tdp5File(destStream, true);
                        }
                    }
                    else // No file exists
                    {
                        readRecord.FileHandle = null;
                        readRecord.Error = tpc5File.OutOfMemoryException.Message;
                    }

                    // Raise only if wanted
                    if (raiseEvent)
                    {
                        readRecord.RaiseChangedEvent(new StatusChangedEventArgs());
                    }
                }

                // A memory writer's stream is closed only after its content has been copied for
                // the readers above.
                if (tpc5File.Tpc5File.IsStream && tpc5File.OutOfMemoryException == null)
                {
                    writeRecord.FileHandle.Close();
                }
            }

            // Raise only if wanted
            if (raiseEvent && FileWritten != null)
            {
                FileWritten(null, new Tpc5FileWrittenEvent(filepath));
            }
        }

        /// <summary>
        /// moves the file located at sourceFilePath to destPath
        /// Raise the file filewritten Event
        /// </summary>
        public static void MoveTempFile(string sourceFilePath, string destFullFilePath)
        {
            MoveTempFile(sourceFilePath, destFullFilePath, true);
        }

        /// <summary>
        /// moves the file located at sourceFilePath to destPath
        /// with the ability not to raise the fileWritten event
        /// </summary>
        public static void MoveTempFile(string sourceFilePath, string destFullFilePath, bool raiseEvent)
        {
            // Replaces destFullFilePath with the temp file. The reader's handle is closed during
            // the move and then reopened on the new content.
            FileEntry record = null;
            lock (LockObject)
            {
                var canonizedPath = CanonizePath(destFullFilePath);

                if (IsBdfFile(canonizedPath))
                {
                    throw new InvalidOperationException(ResTpc5File.BdfFilesAreReadOnly);
                }

                if (_readFiles.ContainsKey(canonizedPath))
                {
                    // old Record from read dictionary
                    FileEntry oldRecord = _readFiles[canonizedPath];
                    if (oldRecord.FileHandle != null)
                    {
                        oldRecord.FileHandle.Close();
                        oldRecord.FileHandle = null;
                    }

                    record = oldRecord;
                }

                if (_writeFiles.ContainsKey(canonizedPath))
                {
                    throw new InvalidOperationException(ResTpc5File.FileAlreadyOpenedForWriting);
                }

                // File.Move fails if the target exists, so the old file is deleted first; deleting
                // a file that is missing does not throw.
                File.Delete(destFullFilePath);
                try
                {
                    File.Move(sourceFilePath, destFullFilePath);
                }
                catch (IOException ex)
                {
                    // wait for 50 Ms and try one more time
                    System.Threading.Thread.Sleep(50);
                    File.Move(sourceFilePath, destFullFilePath);
                }
            
                if (_readFiles.ContainsKey(canonizedPath))
                {
                    // old Record from read dictionary
                    FileEntry oldRecord = _readFiles[canonizedPath];
                    if (IsTpc5File(canonizedPath))
                    {
                        oldRecord.FileHandle = new Tpc5File(canonizedPath, FileMode.Open, FileAccess.Read);
                    }
                    else if (IsTps5File(canonizedPath))
                    {
                        oldRecord.FileHandle = new Tps5File(canonizedPath, FileMode.Open, FileAccess.Read);
                    }
                    else if (IsTdpFile(canonizedPath))
                    {
                        oldRecord.FileHandle = new Tdp5File(canonizedPath, FileMode.Open, FileAccess.Read);
                    }
                }
            }

            if (record != null)
            {
                // Raised even when raiseEvent is false; the flag is only passed on inside the
                // event args.
                record.RaiseChangedEvent(new StatusChangedEventArgs(raiseEvent));
            }
        }

        public static bool IsMemoryFile(string filepath)
        {
            lock (LockObject)
            {
                if (_readFiles.ContainsKey(filepath))
                {
                    FileEntry record = _readFiles[filepath];
                    return record.FileHandle != null && record.FileHandle.IsStream;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true if the file of the handle is registered as read file
        /// </summary>
        public static bool IsReadHandleValid(Tpc5FileReadHandle handle)
        {
            // Reads the dictionary without taking LockObject.
            if (!_readFiles.ContainsKey(handle.FilePath))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true if the file is registered as read file
        /// </summary>
        public static bool IsReadHandleValid(string filepath)
        {
            if (!_readFiles.ContainsKey(filepath))
            {
                return false;
            }
            return true;
        }

        public static bool IsOpeningFile(string filepath)
        {
            lock (LockObject)
            {
                return _isOpeningFile.ContainsKey(filepath);
            }
        }

        internal static void ReleaseFile(Tpc5FileReadHandle tpc5File)
        {
            string filepath = tpc5File.FilePath;
            ReleaseFile(filepath);
        }

        /// <summary>
        /// Releases one reference. When the count reaches zero, the entry is removed from
        /// _readFiles and its handle is closed. An unknown path is ignored.
        /// </summary>
        internal static void ReleaseFile(string filePath)
        {
            lock (LockObject)
            {
                FileEntry oldRecord = null;
                if (_readFiles.ContainsKey(filePath))
                {
                    oldRecord = _readFiles[filePath];
                }
                else if (_isOpeningFile.ContainsKey(filePath))
                {
                    oldRecord = _isOpeningFile[filePath];
                }
                else
                {
                    return;
                }

                oldRecord.RefCount--;

                if (oldRecord.RefCount < 0)
                {
                    // Reached only when the count goes below zero, which means more releases than
                    // opens.
                    throw new InvalidOperationException();
                }
                else if (oldRecord.RefCount == 0)
                {
                    // When the record is still opening, it stays in _isOpeningFile;
                    // FinishedOpeningFile then sees the count at zero only through this record.
                    _readFiles.Remove(filePath);
                    if (oldRecord.FileHandle != null)
                    {
                        oldRecord.FileHandle.Close();
                    }
                }
            }
        }

        /// <summary>
        /// returns <b>a static object</b> - use lock(Tpc5FileManager.LockObject) {...} in
        /// calling code when you access Tpc5Files created by Tpc5fileManager to ensure
        /// threadsavety in destructows
        /// </summary>
        public static object LockObject
        {
            get
            {
                return _mutex;
            }
        }

        // Rerooting a path
        public static string RootedPath(
            string DirectoryPath,
            string path)
        {
            if (!Path.IsPathRooted(path))
                path = Path.Combine(
                    DirectoryPath,
                    path);
            return path;
        }

        /// <summary>
        /// Changes '/' to '\' and removes one trailing separator, except from a root. For example
        /// "C:/data/" becomes "C:\data", and "C:\" stays as it is.
        /// </summary>
        public static string CanonizePath(string path)
        {
            path = path.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            if (path.Length > 0) 
            {
                if (path[path.Length-1] == Path.DirectorySeparatorChar) 
                {
                    string root = Path.GetPathRoot(path);
                    if (path.Length > root.Length) 
                    {
                        path = path.Substring(0, path.Length-1);
                    }
                }
            }
            return path;
        }

        // Asynchronous file reading

        private delegate ITpc5File OpenHdf5Read(string filename);
    }
}
