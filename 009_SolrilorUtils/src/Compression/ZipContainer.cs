using Solrilor.Utils.Collections;
using Solrilor.Utils.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace Solrilor.Utils.Compression
{
    /// <summary>
    /// Access to zip.
    /// This class is not thread safe on its own.
    /// </summary>
    public class ZipContainer : ISuspendEvents, IDisposable
    {
        private bool _isDisposed;
        private string _filepath;

        private ZipArchive _archive;
        private ZipFileSystem _fileSystem;
        int _suspendEventCount;
        private bool _readOnly;
        private MemoryStream _writeStream;
        private FileStream _lockStream;

        private ListWithEvents<IContentFile> _zipContentFiles = new ListWithEvents<IContentFile>();

        private object _lockObj = new object();

        private Encoding _encoding = Encoding.UTF8;

        internal ZipContainer(string filepath, bool readOnly)
            : this(filepath, readOnly, false)
        {
        }

        internal ZipContainer(string filepath, bool readOnly, bool create)
        {
            this.Filepath = filepath;
            this.ReadOnly = readOnly;
            this.FileSystem = new ZipFileSystem(this);

            this.Reopen(create);

            _zipContentFiles.SuspendableListChanged += _zipContentFiles_ListChanged;
        }

        ZipArchiveEntry this[string fullname]
        {
            get { return this.FindEntry(fullname); }
        }

        /// <summary>
        /// Gets the filepath of the container.
        /// </summary>
        public string Filepath
        {
            get
            {
                return _filepath;
            }
            private set
            {
                _filepath = value;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is opened.
        /// </summary>
        public bool IsOpened
        {
            get
            {
                return _archive != null;
            }
        }

        /// <summary>
        /// Gets the file system.
        /// </summary>
        public ZipFileSystem FileSystem
        {
            get
            {
                return _fileSystem;
            }
            private set
            {
                _fileSystem = value;
            }
        }

        /// <summary>
        /// Gets the entries in this zip file.
        /// </summary>
        internal IReadOnlyCollection<ZipArchiveEntry> Entries
        {
            get
            {
                if (_archive == null)
                {
                    return new System.Collections.ObjectModel.ReadOnlyCollection<ZipArchiveEntry>(new List<ZipArchiveEntry>());
                }
                return _archive.Entries;
            }
        }

        public bool IsDisposed
        {
            get { return _isDisposed; }
        }

        public ReadOnlyCollection<IContentFile> ZipContentFiles
        {
            get
            {
                return new ReadOnlyCollection<IContentFile>(_zipContentFiles);
            }
        }

        public bool ReadOnly
        {
            get { return _readOnly; }
            private set { _readOnly = value; }
        }

        public object LockObj
        {
            get { return _lockObj; }
        }

        #region Events
        /// <summary>
        /// Called when the zip file or its entries change.
        /// </summary>
        public event EventHandler FileStatusChanged;
        /// <summary>
        /// Called when an entry changes.
        /// </summary>
        public event EventHandler<EntryEventArgs> EntriesChanged;
        /// <summary>
        /// Called when an content file of the container was saved.
        /// When this gets called the zip container itself was save through.
        /// </summary>
        public event EventHandler<ZipContentArgs> ContentSaved;
        /// <summary>
        /// Called when the zip was renamed.
        /// </summary>
        public event EventHandler<ZipContainerRenamedEventArgs> ZipfileRenamed;
        /// <summary>
        /// Called when an error occured.
        /// </summary>
        public event EventHandler<ZipContainerErrorEventArgs> ErrorHappened;

        protected void RaiseFileStatusChangedEvent()
        {
            if (_suspendEventCount > 0)
                return;

            var handle = FileStatusChanged;
            if (handle != null)
                handle(this, EventArgs.Empty);
        }

        protected void RaiseZipfileRenamedEvent(string oldFilepath, string filepath)
        {
            if (_suspendEventCount > 0)
                return;

            var handle = ZipfileRenamed;
            if (handle != null)
                handle(this, new ZipContainerRenamedEventArgs(this, oldFilepath, filepath));
        }

        protected void RaiseEntriesChangedEvent(EntryEventArgs args)
        {
            if (_suspendEventCount > 0)
                return;

            var handle = EntriesChanged;
            if (handle != null)
                handle(this, args);
        }

        protected void RaiseContentSavedEvent(ZipContentArgs args)
        {
            if (_suspendEventCount > 0)
                return;

            var handle = ContentSaved;
            if (handle != null)
                handle(this, args);
        }

        /// <summary>
        /// Returns null when events are suspended or nobody listens, and then the save failure is
        /// treated as not handled and the backup is reopened.
        /// </summary>
        protected ZipContainerErrorEventArgs RaiseErrorHappenedEvent(bool canNotSave,Exception exc)
        {
            if( _suspendEventCount > 0)
                return null;

            var handle = ErrorHappened;
            if (handle != null)
            {
                var args = new ZipContainerErrorEventArgs(Filepath, canNotSave,exc);
                handle(this, args);
                return args;
            }

            return null;
        }
        #endregion

        #region Eventhandler
        /// <summary>
        /// Keeps the Saved subscription in step with the list, so every tracked content file
        /// forwards its saves as ContentSaved.
        /// </summary>
        void _zipContentFiles_ListChanged(object sender, ListChangedEventArgs<IContentFile> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Initialized:
                case ChangeType.Added:
                case ChangeType.Assigned:
                    foreach(var file in e.Items)
                    {
                        file.Saved += file_Saved;
                    }
                    break;
                case ChangeType.Removed:
                case ChangeType.Cleared:
                case ChangeType.Reset:
                    foreach (var file in e.Items)
                    {
                        file.Saved -= file_Saved;
                    }
                    break;
                default:
                    break;
            }
        }

        void file_Saved(object sender, ZipContentArgs e)
        {
            RaiseContentSavedEvent(e);
        }
        #endregion

        /// <summary>
        /// Disposes the zipcontainer but does not save it.
        /// The file will be released though.
        /// </summary>
        public void Dispose()
        {
            // Releasing goes through the manager, which is expected to call DisposeContainer;
            // closing here never saves.
            if (_archive != null && !IsDisposed)
            {
                ZipContainerManager.ReleaseFile(this.Filepath, this.ReadOnly);
            }
        }

        /// <summary>
        /// Disposes the container but does not save it.
        /// </summary>
        internal void DisposeContainer()
        {
            // A final close: content files are dropped, the lock is released and nothing is
            // written.
            Save(false, false);
        }

        /// <summary>
        /// Disposes the contentfiles.
        /// The changes however are saved throug the container.
        /// </summary>
        internal void DisposeContentFiles()
        {
            //Dispose the files.
            foreach (var item in _zipContentFiles)
                item.Dispose();

            _zipContentFiles.Clear();
        }

        /// <summary>
        /// Renames the zip container.
        /// If the new filename has a file extension it will be used. If not, the current one will be used.
        /// </summary>
        /// <param name="filepath">New filepath</param>
        public void RenameZip(string filepath)
        {
            // The archive and the lock stream must be closed before the file can be moved.
            lock (LockObj)
            {
                byte[] data = null;
                if (_archive != null)
                {
                    _archive.Dispose();
                    _archive = null;
                    data = _writeStream.ToArray();
                    _writeStream.Dispose();
                    _writeStream = null;
                }
                if (_lockStream != null)
                {
                    _lockStream.Dispose();
                    _lockStream = null;
                }

                var oldFilepath = Filepath;
                // When the rename fails the old filepath stays and no renamed event is raised.
                if (FileHelper.Rename(oldFilepath, filepath))
                {
                    Filepath = filepath;
                    RaiseZipfileRenamedEvent(oldFilepath, Filepath);
                }
                // Reopen uses the bytes of the closed archive, so changes not yet saved are kept.
                Reopen(false, data);
                return;
            }
        }

        /// <summary>
        /// Closes and saves the ZipContainer.
        /// Returns false when the file could not be written.
        /// </summary>
        public bool Save()
        {
            return Save(true, true);
        }

        private bool Save(bool reopen, bool save)
        {
            lock (LockObj)
            {
                // Content files are only dropped on a final close; on a save-and-reopen they stay
                // and are rebound to the new entries in Reopen.
                if (!reopen)
                {
                    DisposeContentFiles();
                    _zipContentFiles.SuspendableListChanged -= _zipContentFiles_ListChanged;
                }

                ZipContainerErrorEventArgs args = null;
                byte[] backupData = null;
                bool saved = false;
                if (_archive != null)
                {
                    // Disposing the archive in update mode writes its central directory into the
                    // memory stream; this has to happen before the stream is copied to disk.
                    _archive.Dispose();
                    _archive = null;
                    // On a final close the lock stream is released before saving, so the save then
                    // has no stream to write to.
                    if (!reopen)
                    {
                        _lockStream.Dispose();
                        _lockStream = null;
                    }

                    if (save)
                        saved = TrySaving(out args, out backupData);

                    _writeStream.Dispose();
                    _writeStream = null;
                }

                if (reopen)
                {
                    // With no error, or with a handler that asked for a reopen, the archive is
                    // rebuilt; the backup bytes are used in place of rereading the file.
                    if (args == null || args.Reopen)
                        Reopen(false, backupData);

                    if(args != null && args.LoadDelegate != null)
                    {
                        args.LoadDelegate(args.NewFilepath);
                    }
                }
                else
                {
                    // After a final close the file system is gone, so this instance cannot be
                    // reopened through its own members.
                    _isDisposed = true;
                    _fileSystem.Dispose();
                    _fileSystem = null;
                    RaiseFileStatusChangedEvent();
                }
                return saved;
            }
        }

        private bool TrySaving(out ZipContainerErrorEventArgs args, out byte[] backupData)
        {
            args = null;
            backupData = null;
            //Do not even try to save it.
            if (ReadOnly)
                return false;

            Exception exc = null;
            do
            {
                try
                {
                    // Truncating and rewriting from position zero keeps the locked handle open, so
                    // the file is never released to other processes between close and write.
                    _lockStream.SetLength(0);
                    _lockStream.Position = 0;
                    // ToArray works after the archive is disposed and returns the full buffer,
                    // including the central directory the archive wrote on dispose.
                    var data = _writeStream.ToArray();
                    // The bytes are kept even if the write fails, so the caller can reopen from
                    // memory without losing the unsaved edits.
                    backupData = data;
                    _lockStream.Write(data, 0, data.Length);
                    _lockStream.Flush(true);
                    exc = null;
                }
                catch (Exception e)
                {
                    if (e is PathTooLongException
                        || e is DirectoryNotFoundException
                        || e is IOException
                        || e is UnauthorizedAccessException
                        || e is SecurityException
                        || e is FileNotFoundException)
                    {
                        exc = e;
                        args = RaiseErrorHappenedEvent(true, e);
                        if (args != null)
                        {
                            if (args.Cancel)
                                break;

                            if (args.Reopen && !string.IsNullOrEmpty(args.NewFilepath))
                                Filepath = args.NewFilepath;
                        }
                    }
                    // Every exception ends the loop after one pass, so the do-while only ever runs
                    // once; a handler that sets a new filepath only changes where the next reopen
                    // looks.
                    break;
                }
            }
            while (exc != null);

            // False when the container is read only, and false when the write failed and the error
            // was not cleared.
            return exc == null;
        }

        /// <summary>
        /// Reads the whole file into memory and opens the archive on that copy; the file on disk
        /// stays locked with FileShare.None until the container is closed.
        /// </summary>
        internal void Reopen(bool create, byte[] backupData = null)
        {
            lock (LockObj)
            {
                try
                {
                    // Creating an empty archive on disk first lets the open below succeed;
                    // failures here are ignored and surface as a failed open.
                    if (create && !File.Exists(Filepath))
                    {
                        using (var archive = ZipFile.Open(Filepath, ZipArchiveMode.Update))
                        {
                        }
                    }
                }
                catch(Exception)
                {

                }

                try
                {

                    byte[] data = null;

                    // The lock stream is reused across save-and-reopen cycles, so the exclusive
                    // lock is held for the whole lifetime.
                    if (_lockStream == null)
                    {
                        var fileAccess = ReadOnly ? FileAccess.Read : FileAccess.ReadWrite;
                        _lockStream = new FileStream(Filepath, FileMode.Open, fileAccess, FileShare.None);
                    }

                    if (backupData == null)
                    {
                        _lockStream.Position = 0;

                        var list = new List<byte>();
                        long length = _lockStream.Length;
                        // Reads in blocks of at most 1024 bytes; a 2500 byte file takes blocks of
                        // 1024, 1024 and 452.
                        while (length > 0)
                        {
                            byte[] buffer = new byte[Math.Min(1024, length)];
                            _lockStream.Read(buffer, 0, buffer.Length);
                            length -= buffer.Length;
                            list.AddRange(buffer);
                        }
                        data = list.ToArray();
                    }
                    else
                        data = backupData;

                    //Copy the filestream into the memory stream.
                    _writeStream = new MemoryStream();
                    _writeStream.Write(data, 0, data.Length);

                    // leaveOpen is true so disposing the archive does not close the memory stream,
                    // which Save still needs to read.
                    _archive = new ZipArchive(_writeStream, ReadOnly ? ZipArchiveMode.Read : ZipArchiveMode.Update, true, Encoding.UTF8);
                    _isDisposed = false;

                    // Content files hold entries from the archive that was just disposed; each is
                    // pointed at the entry with the same name in the new archive.
                    foreach (var item in _zipContentFiles)
                    {
                        var oldEntry = item.Entry;
                        var newEntry = this.FindEntry(oldEntry.FullName);
                        UpdateZipEntry(item.Entry, newEntry);
                    }

                    FileSystem.UpdateFileSystem();
                    RaiseFileStatusChangedEvent();
                    return;
                }
                catch (FileNotFoundException)
                {
                    return;
                }
                catch (IOException)
                {
                    return;
                }
                catch (Exception)
                {
                    return;
                }
            }
        }
        #region Add Files

        /// <summary>
        /// Adds the file at root-level.
        /// </summary>
        public void AddFile(string filepath)
        {
            AddFile(filepath, null);
        }

        /// <summary>
        /// Adds the file to the archive.
        /// </summary>
        /// <param name="filepath">Filepath on the Disk and/or inside a zip. Uses ZipHelper.CombineFullname to combine it.</param>
        /// <param name="zipPath">Path to location in zip.</param>
        public void AddFile(string filepath, string zipPath)
        {
            lock (LockObj)
            {
                if (!File.Exists(filepath) || _archive == null)
                    return;

                var filename = Path.GetFileName(filepath);

                // Path.Combine uses backslashes on Windows, so the name is normalised to the
                // forward slashes used in zip names.
                var zipFullname = String.IsNullOrEmpty(zipPath) ? filename : Path.Combine(zipPath, filename);
                zipFullname = ChangeBackslashToForwardslash(zipFullname);

                var existing = FindEntry(zipFullname);
                if (existing != null)
                {
                    using (var source = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    using (var destination = existing.Open())
                    {
                        destination.SetLength(0);
                        source.CopyTo(destination);
                    }
                    return;
                }

                _archive.CreateEntryFromFile(filepath, zipFullname);
            }
        }

        internal void AddFile(ZipArchiveEntry entry)
        {
            lock (LockObj)
            {
                // An entry with the same name is reused, so the copied data replaces the existing
                // content.
                var newEntry = CreateOrOpenEntry(entry.FullName);
                using (var stream = entry.Open())
                {
                    using (var newStream = newEntry.Open())
                    {
                        newStream.SetLength(0);
                        stream.CopyTo(newStream);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Clears all entries.
        /// </summary>
        internal void Clear()
        {
            lock (LockObj)
            {
                if (_archive == null)
                    return;

                DisposeContentFiles();

                // Entries are deleted from the end so the live entry list can be walked while it
                // shrinks.
                while (_archive.Entries.Count > 0)
                {
                    _archive.Entries[_archive.Entries.Count - 1].Delete();
                }
            }
        }

        /// <summary>
        /// Removes the entry.
        /// </summary>
        /// <param name="zipFullname">Fullname of the file.</param>
        /// <returns>true if the file was removed.</returns>
        public bool RemoveFile(string zipFullname)
        {
            lock (LockObj)
            {
                zipFullname = ChangeBackslashToForwardslash(zipFullname);

                var entry = this.FindEntry(zipFullname);

                return RemoveFile(entry);
            }
        }

        /// <summary>
        /// Removes the entry.
        /// </summary>
        /// <param name="entry">Entry to remove.</param>
        /// <returns></returns>
        public bool RemoveFile(ZipArchiveEntry entry)
        {
            lock (LockObj)
            {
                if (entry != null)
                {
                    var fullname = entry.FullName;

                    // The name is read before Delete because a deleted entry can no longer be
                    // used.
                    entry.Delete();
                    RaiseEntriesChangedEvent(new EntryEventArgs(this, entry, ZipChangeType.Removed));

                    // Removing a null from the content list when no content file is tracked for
                    // the name has no effect.
                    var contentfile = FindContentFile(fullname);
                    _zipContentFiles.Remove(contentfile);

                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Reads the text file.
        /// </summary>
        /// <param name="zipFullname">The zip fullname.</param>
        /// <returns></returns>
        public string ReadTextFile(string zipFullname)
        {
            zipFullname = ChangeBackslashToForwardslash(zipFullname);

            var entry = this.FindEntry(zipFullname);

            return ReadTextFile(entry);
        }

        /// <summary>
        /// Any read error is swallowed and returns null, the same as a missing entry.
        /// </summary>
        internal string ReadTextFile(ZipArchiveEntry entry)
        {
            try
            {
                lock (LockObj)
                {
                    if (entry != null)
                    {
                        using (var stream = entry.Open())
                        {
                            using (var reader = new StreamReader(stream))
                            {
                                return reader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }


        /// <summary>
        /// Reads the byte array.
        /// </summary>
        /// <param name="zipFullname">The zip fullname.</param>
        /// <returns></returns>
        public byte[] ReadByteArray(string zipFullname)
        {
            zipFullname = ChangeBackslashToForwardslash(zipFullname);

            var entry = this.FindEntry(zipFullname);

            return ReadByteArray(entry);
        }

        internal byte[] ReadByteArray(ZipArchiveEntry entry)
        {
            lock (LockObj)
            {
                if (entry != null)
                {
                    using (var stream = entry.Open())
                    {
                        return ObjectHelper.ToByteArray(stream);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Reads an image from the zip container.
        /// </summary>
        /// <param name="zipFullname"></param>
        /// <returns></returns>
        public Image ReadImage(string zipFullname)
        {
            lock (LockObj)
            {
                zipFullname = ChangeBackslashToForwardslash(zipFullname);

                if (!EntryExists(zipFullname))
                    return null;

                //Create a stream, open the file from the cache and copy it into this stream.
                var streamHandle = new MemoryStream();
                using (Stream stream = OpenStream(zipFullname))
                {
                    stream.CopyTo(streamHandle);
                }

                streamHandle.Position = 0;
                return Image.FromStream(streamHandle);
            }
        }

        /// <summary>
        /// Converts the image to another zip coordinate.
        /// </summary>
        /// <param name="zipFullname"></param>
        /// <param name="destZipFullname"></param>
        /// <param name="encoder"></param>
        /// <param name="encoderParams"></param>
        /// <returns></returns>
        public bool ConvertImageTo(string zipFullname, string destZipFullname, ImageCodecInfo encoder, EncoderParameters encoderParams)
        {
            lock (LockObj)
            {
                zipFullname = ChangeBackslashToForwardslash(zipFullname);

                if (EntryExists(zipFullname))
                {
                    destZipFullname = ChangeBackslashToForwardslash(destZipFullname);

                    using (var stream = OpenStream(zipFullname))
                    {
                        //Open Source Image.
                        var image = Image.FromStream(stream);

                        //Save image to destination.
                        SaveImage(destZipFullname, image, encoder, encoderParams);
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Saves the image to the zip container as a stream.
        /// </summary>
        /// <param name="zipFullname"></param>
        /// <param name="image"></param>
        /// <param name="encoder"></param>
        /// <param name="encoderParams"></param>
        public void SaveImage(string zipFullname, Image image, ImageCodecInfo encoder, EncoderParameters encoderParams)
        {
            lock (LockObj)
            {
                if (_archive == null)
                    return;

                zipFullname = ChangeBackslashToForwardslash(zipFullname);

                if (!EntryExists(zipFullname))
                {
                    // A new entry is created only when none exists; an existing entry is
                    // truncated before it is overwritten.
                    _archive.CreateEntry(zipFullname);
                }

                using (Stream stream = OpenStream(zipFullname))
                {
                    stream.SetLength(0);
                    image.Save(stream, encoder, encoderParams);
                }
            }
        }

        private Stream OpenStream(string zipFullname)
        {
            zipFullname = ChangeBackslashToForwardslash(zipFullname);

            var archiveEntry = this.FindEntry(zipFullname);

            if (archiveEntry != null)
            {
                return archiveEntry.Open();
            }
            return null;
        }

        /// <summary>
        /// Deserializes a xml file as an object of type T.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="zipFullname"></param>
        /// <returns></returns>
        public T DeserializeXmlContent<T>(string zipFullname)
        {
            lock (LockObj)
            {
                zipFullname = ChangeBackslashToForwardslash(zipFullname);

                using (Stream stream = OpenStream(zipFullname))
                {
                    XmlSerializer formatter = new XmlSerializer(typeof(T));
                    return (T)formatter.Deserialize(stream);
                }
            }
        }

        #region Open
        /// <summary>
        /// Opens a text file of the zip container.
        /// </summary>
        public ZipContentFile<T> OpenContent<T>(string zipFullname)
        {
            return OpenContent<T>(zipFullname, ZipContentType.Text);
        }

        /// <summary>
        /// Opens a XmlContent object for a file. Warning: Can only be opened once.
        /// Open Content
        /// </summary>
        /// <param name="zipFullname"></param>
        /// <param name="contentType"></param>
        /// <returns></returns>
        public ZipContentFile<T> OpenContent<T>(string zipFullname, ZipContentType contentType)
        {
            // Not locked and no check for an open archive; with no archive FindEntry returns null,
            // so null is returned.
            zipFullname = ChangeBackslashToForwardslash(zipFullname);
            var entry = this.FindEntry(zipFullname);

            if (entry == null)
                return null;

            // Only one content object exists per name; a second call gets the same one back, or
            // null if it was opened with another type parameter.
            var xml = this.FindContentFile<T>(zipFullname);
            if (xml == null)
            {
                xml = new ZipContentFile<T>(this, entry, contentType);
                _zipContentFiles.Add(xml);
            }
            return xml;
        }
        #endregion

        #region Create or open
        /// <summary>
        /// Adds a file as XmlContent to the zip container.
        /// </summary>
        /// <param name="zipFullname"></param>
        /// <param name="contentType"></param>
        /// <returns></returns>
        public ZipContentFile<T> CreateOrOpenContent<T>(string zipFullname, ZipContentType contentType)
        {
            bool created;
            return CreateOrOpenContent<T>(zipFullname, contentType, out created);
        }

        /// <summary>
        /// Adds a text file to the zip container, or opens it.
        /// </summary>
        public ZipContentFile<T> CreateOrOpenContent<T>(string zipFullname, out bool newlyCreated)
        {
            return CreateOrOpenContent<T>(zipFullname, ZipContentType.Text, out newlyCreated);
        }

        /// <summary>
        /// Adds a file as XmlContent to the zip container.
        /// </summary>
        /// <param name="zipFullname"></param>
        /// <param name="contentType"></param>
        /// <returns></returns>
        public ZipContentFile<T> CreateOrOpenContent<T>(string zipFullname, ZipContentType contentType, out bool created)
        {
            lock (LockObj)
            {
                if (_archive == null)
                {
                    created = false;
                    return null;
                }

                zipFullname = ChangeBackslashToForwardslash(zipFullname);

                var entry = this.FindEntry(zipFullname);

                if (entry == null)
                {
                    entry = _archive.CreateEntry(zipFullname);

                    if (contentType == ZipContentType.Xml)
                    {
                        // New XML content is seeded with a serialized default instance so that
                        // deserializing it later does not fail on an empty entry.
                        var xml = ObjectHelper.SerializeObject<T>(Activator.CreateInstance<T>());
                        UpdateTextFile(entry, xml);
                    }

                    created = true;

                    var xmlFile = OpenContent<T>(zipFullname, contentType);
                    RaiseEntriesChangedEvent(new EntryEventArgs(this, entry, ZipChangeType.Created));

                    return xmlFile;
                }
                else
                {
                    created = false;
                    return OpenContent<T>(zipFullname, contentType);
                }
            }
        }
        #endregion

        #region Methods that work with the basic entries.
        /// <summary>
        /// Creates a "file" without any contents. Can be checked through <c>ZipHelper.ContainsEntry</c>.
        /// </summary>
        /// <param name="fullname"></param>
        public void CreateFolder(string fullname)
        {
            // The trailing slash is what marks the entry as a folder in the zip.
            if (!fullname.EndsWith("/"))
                fullname += "/";

            fullname = ChangeBackslashToForwardslash(fullname);
            CreateOrOpenEntry(fullname);
        }

        /// <summary>
        /// Creates or opens an entry from the fullname.
        /// </summary>
        /// <param name="zipFullname"></param>
        internal ZipArchiveEntry CreateOrOpenEntry(string zipFullname)
        {
            return CreateOrOpenEntry(zipFullname, null);
        }

        /// <summary>
        /// Creates or opens an entry from the fullname.
        /// </summary>
        /// <param name="zipFullname"></param>
        private ZipArchiveEntry CreateOrOpenEntry(string zipFullname, CompressionLevel? level)
        {
            lock (LockObj)
            {
                // With no open archive this returns null, and callers that open the entry then
                // fail.
                if (_archive == null)
                    return null;

                zipFullname = ChangeBackslashToForwardslash(zipFullname);

                var entry = this.FindEntry(zipFullname);

                if (entry == null)
                {
                    if (level.HasValue)
                        entry = _archive.CreateEntry(zipFullname, level.Value);
                    else
                        entry = _archive.CreateEntry(zipFullname);

                    RaiseEntriesChangedEvent(new EntryEventArgs(this, entry, ZipChangeType.Created));
                }

                return entry;
            }
        }
        #endregion

        #region Copy Directory or File

        /// <summary>
        /// Copies a directory.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="zipPath"></param>
        public void CopyDirectoryTo(string path, string zipPath)
        {
            lock (LockObj)
            {
                if (String.IsNullOrEmpty(path))
                    return;

                if (!Directory.Exists(path))
                    return;

                var directory = new DirectoryInfo(path);
                CopyDirectoryTo(path, zipPath, directory);
            }
        }

        /// <summary>
        /// The relative folder is found by removing the root path from each file's directory, so
        /// the zip layout mirrors the disk layout below the root.
        /// </summary>
        private void CopyDirectoryTo(string path, string zipPath, DirectoryInfo directory)
        {
            //Iterate through all 
            foreach (var item in directory.EnumerateFileSystemInfos())
            {
                if (item is DirectoryInfo)
                {
                    var dir = (DirectoryInfo)item;
                    CopyDirectoryTo(path, zipPath, dir);
                }
                else if (item is FileInfo)
                {
                    var file = (FileInfo)item;

                    var dirname = Path.GetDirectoryName(file.FullName);
                    var newZipPath = Path.Combine(zipPath, dirname.Replace(path, "").TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                    CopyFileTo(file.FullName, newZipPath);
                }
            }
        }

        /// <summary>
        /// Copies a file to the zip.
        /// </summary>
        /// <param name="filepath"></param>
        /// <param name="zipFullname"></param>
        public string CopyFileTo(string filepath, string zipFullname)
        {
            lock (LockObj)
            {
                if (String.IsNullOrEmpty(filepath))
                    return null;

                if (!File.Exists(filepath) && !ZipHelper.FileExists(filepath))
                    return null;

                // A target without an extension is taken as a folder, and the source file name is
                // added to it.
                if (Path.GetExtension(zipFullname).Equals(""))
                {
                    if (!String.IsNullOrEmpty(zipFullname))
                        zipFullname = Path.Combine(zipFullname, Path.GetFileName(filepath));
                    else
                        zipFullname = Path.GetFileName(filepath);
                }

                zipFullname = ChangeBackslashToForwardslash(zipFullname);


                string filepathInZip;
                string zipPath;

                // The source can name a file inside another zip; it is then split into the zip
                // file on disk and the path inside it.
                if (ZipHelper.ExtractZipPathFromString(filepath, out filepathInZip, out zipPath))
                {
                    //Yes there is a path in the first part
                    filepath = filepathInZip;
                }


                //Update the file
                if (!String.IsNullOrEmpty(zipPath) && !ZipHelper.FileExists(filepath, zipPath))
                    return null;


                if (String.IsNullOrEmpty(zipPath))
                {
                    //use the filepath
                    var entry = CreateOrOpenEntry(zipFullname);

                    lock (LockObj)
                    {
                        using (Stream source = new FileStream(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            using (Stream destination = entry.Open())
                            {
                                destination.SetLength(0);
                                source.CopyTo(destination);
                            }
                        }
                    }
                    return zipFullname;
                }
                else
                {
                    //get the values from the zipPath
                    var entry = CreateOrOpenEntry(zipFullname);

                    lock (LockObj)
                    {
                        // The source zip is opened read only in its own container and is released
                        // when this block ends.
                        using (var foreignZip = new ZipContainer(filepath, true))
                        {
                            using (Stream destination = entry.Open())
                            {
                                using (Stream source = foreignZip.OpenStream(zipPath))
                                {
                                    source.CopyTo(destination);
                                }
                            }
                        }
                    }
                    return zipFullname;
                }
            }
        }
        #endregion

        /// <summary>
        /// Creates a text file.
        /// </summary>
        public void CreateTextFile(string zipFullname, string content, bool overwrite)
        {
            lock (LockObj)
            {
                if (_archive == null)
                    return;

                zipFullname = ChangeBackslashToForwardslash(zipFullname);
                var entry = this.FindEntry(zipFullname);

                if (entry != null && !overwrite)
                    throw new ArgumentException("Entry already existing");

                if (entry == null)
                {
                    entry = _archive.CreateEntry(zipFullname);
                    RaiseEntriesChangedEvent(new EntryEventArgs(this, entry, ZipChangeType.Created));
                }

                using (var stream = entry.Open())
                {
                    // The entry stream is truncated first so that shorter new content leaves no
                    // trailing bytes from the old content.
                    stream.SetLength(0); //Clear the stream 
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.Write(content);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Updates the textfile or creates it if it does not exist.
        /// </summary>
        /// <param name="zipFullname">Fullname of the file in the zip container</param>
        /// <param name="content">String to replace the contents of that file with.</param>
        public void UpdateTextFile(string zipFullname, string content)
        {
            zipFullname = ChangeBackslashToForwardslash(zipFullname);
            var entry = FindEntry(zipFullname);

            if (entry == null)
            {
                CreateTextFile(zipFullname, content, true);
                return;
            }
            else
            {
                UpdateTextFile(entry, content);
            }
        }

        private void UpdateTextFile(ZipArchiveEntry entry, string content)
        {
            lock (LockObj)
            {
                if (entry == null)
                {
                    return;
                }

                using (var stream = entry.Open())
                {
                    stream.SetLength(0); //Clear the stream 
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.Write(content);
                        return;
                    }
                }
            }
        }

        private void UpdateZipEntry(ZipArchiveEntry oldEntry, ZipArchiveEntry newEntry)
        {
            // Called while reopening and renaming, so the content object keeps pointing at a live
            // entry.
            var file = FindContentFile(oldEntry.FullName);
            if (file != null)
                file.Entry = newEntry;

            RaiseEntriesChangedEvent(new EntryEventArgs(this, newEntry, oldEntry, oldEntry.FullName, ZipChangeType.Updated));
        }

        /// <summary>
        /// Creates a binary file.
        /// </summary>
        public void CreateBinaryFile(string zipFullname, byte[] content, bool overwrite)
        {
            lock (LockObj)
            {
                if (_archive == null)
                    return;

                zipFullname = ChangeBackslashToForwardslash(zipFullname);
                var entry = this.FindEntry(zipFullname);

                if (entry != null &&  !overwrite)
                    throw new ArgumentException("Entry already existing");

                if (entry == null)
                {
                    entry = _archive.CreateEntry(ChangeBackslashToForwardslash(zipFullname));
                    RaiseEntriesChangedEvent(new EntryEventArgs(this, entry, ZipChangeType.Created));
                }

                using (var stream = entry.Open())
                {
                    stream.SetLength(0); //Clear the stream 
                    using (var writer = new BinaryWriter(stream))
                    {
                        writer.Write(content);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a binary file.
        /// </summary>
        public void CreateBinaryFile(string zipFullname, Stream stream, bool overwrite)
        {
            lock (LockObj)
            {
                if (_archive == null)
                    return;

                zipFullname = ChangeBackslashToForwardslash(zipFullname);
                var entry = this.FindEntry(zipFullname);

                if (entry != null && !overwrite)
                    throw new ArgumentException("Entry already existing");

                if (entry == null)
                {
                    entry = _archive.CreateEntry(ChangeBackslashToForwardslash(zipFullname));
                    RaiseEntriesChangedEvent(new EntryEventArgs(this, entry, ZipChangeType.Created));
                }

                using (var destinationStream = entry.Open())
                {
                    destinationStream.SetLength(0); //Clear the stream 
                    stream.CopyTo(destinationStream);
                    return;
                }
            }
        }

        /// <summary>
        /// Renames the all files that have one of the following extensions to the new filename. Assumes folder instead of file, when no extension is 
        /// in the input and will then use the same extension as all others.
        /// </summary>
        /// <param name="newFilename">New filename</param>
        /// <param name="extensionsToInclude">Extensions with '.' e.g. ".dat"</param>
        public void RenameFilesTo(string newFilename, params string[] extensionsToInclude)
        {
            var filepaths = new List<string>();

            var exts = new List<String>(extensionsToInclude);
            RenameResult result;

            foreach (var entry in Entries)
            {
                var extension = PathHelper.GetExtension(entry.FullName, exts);

                // Only extensions from the given list are matched; PathHelper is given the list so
                // that extensions containing dots can be recognised.
                if (exts.Find(item => item.Equals(extension, StringComparison.OrdinalIgnoreCase)) != null)
                {
                    filepaths.Add(entry.FullName);
                }
            }

            foreach (var file in filepaths)
            {
                var ext = PathHelper.GetExtension(file, exts);
                // newFilename is reassigned each time, so the extension of each file is swapped
                // onto the name used for the next one.
                newFilename = PathHelper.ChangeExtension(newFilename, ext, exts);
                RenameFile(file, newFilename, out result);
            }
        }

        /// <summary>
        /// Renames all files in the container (except the files where the extensions are known)
        /// </summary>
        /// <param name="newFilename">name of the new file without extension.</param>
        /// <param name="knownExtensions"></param>
        public void RenameAllFilesTo(string newFilename, params string[] knownExtensions)
        {
            var filepaths = new List<string>();

            var exts = new List<String>(knownExtensions);
            RenameResult result;

            foreach (var entry in Entries)
            {
                filepaths.Add(entry.FullName);
            }

            foreach (var file in filepaths)
            {
                var ext = PathHelper.GetExtension(file, exts);
                newFilename = Path.ChangeExtension(newFilename, ext);
                RenameFile(file, newFilename, out result);
            }
        }

        /// <summary>
        /// Renames the filename of the specified file. 
        /// Returns true if the rename was successful.
        /// </summary>
        /// <param name="fullname"></param>
        /// <param name="newFilename"></param>
        /// <returns></returns>
        public bool RenameFile(string fullname, string newFilename, out RenameResult result)
        {
            return RenameFileInternal(fullname, newFilename, out result) != null;
        }

        internal ZipArchiveEntry RenameFileInternal(string fullname, string newFilename, out RenameResult result)
        {
            if (_archive == null)
            {
                result = RenameResult.Cancel;
                return null;
            }

            fullname = ChangeBackslashToForwardslash(fullname);
            newFilename = ChangeBackslashToForwardslash(newFilename);

            // The target is checked first so an existing entry is never overwritten; the name
            // match ignores case.
            var movedStreamExists = FindEntry(newFilename) != null;
            if (movedStreamExists)
            {
                result = RenameResult.NewFilenameAlreadyExists;
                return null;
            }

            var oldEntry = FindEntry(fullname);

            if (oldEntry == null)
            {
                result = RenameResult.FileNotFound;
                return null;
            }

            var oldFullname = oldEntry.FullName;

            //Create a new one with new filename and copy all the data over.
            var newEntry = _archive.CreateEntry(newFilename);
            lock (LockObj)
            {
                using (var originalStream = oldEntry.Open())
                {
                    using (var copiedStream = newEntry.Open())
                    {
                        originalStream.CopyTo(copiedStream);
                    }
                }

                // Content files are rebound before the old entry is deleted, while its name can
                // still be read.
                UpdateZipEntry(oldEntry, newEntry);

                oldEntry.Delete();
            }

            RaiseEntriesChangedEvent(new EntryEventArgs(this,newEntry,oldEntry,oldFullname,ZipChangeType.Renamed));

            result = RenameResult.Ok;
            return newEntry;
        }

        /// <summary>
        /// Checks if an entry exists.
        /// </summary>
        /// <param name="fullname"></param>
        /// <returns></returns>
        public bool EntryExists(string fullname)
        {
            fullname = ChangeBackslashToForwardslash(fullname);

            return FindEntry(fullname) != null;
        }

        internal ZipArchiveEntry FindEntry(string fullname)
        {
            if (_archive == null)
                return null;

            // Names are compared ignoring case, so two entries that differ only in case cannot be
            // told apart.
            return _archive.Entries.Find(item => item.FullName.Equals(fullname, StringComparison.OrdinalIgnoreCase));
        }

        private string ChangeBackslashToForwardslash(string zipFullname)
        {
            if(zipFullname == null)
            {
                // A null name becomes the empty string, which no valid entry has, so lookups with
                // it find nothing.
                return "";
            }

            return zipFullname.Replace('\\', '/');
        }

        /// <summary>
        /// Finds a file that has the extension. Returns the first one.
        /// </summary>
        /// <param name="extension"></param>
        /// <returns></returns>
        public string Find(string extension)
        {
            if (_archive == null)
                return "";

            foreach (var entry in _archive.Entries)
            {
                if (entry.FullName.EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                {
                    return entry.FullName;
                }
            }

            return "";
        }

        /// <summary>
        /// Searches a file with a search pattern and an optional path.
        /// Returns an ZipPath in the Format of zipPath:filepath.
        /// </summary>
        /// <param name="zipPath"></param>
        /// <param name="searchPattern">Simple search pattern "*.dat" or "f.xml" are supported</param>
        /// <returns>File that matches the search pattern.</returns>
        public string Find(string zipPath, string searchPattern)
        {
            if (_archive == null)
            {
                return "";
            }

            searchPattern = RegexPatterns.FileSearchToRegexPattern(searchPattern);

            foreach (var entry in _archive.Entries)
            {
                // StartsWith compares by culture and is case sensitive, unlike FindEntry.
                if (String.IsNullOrEmpty(zipPath) || entry.FullName.StartsWith(zipPath))
                {
                    if (String.IsNullOrEmpty(searchPattern) || MatchSearchPattern(entry.FullName, searchPattern))
                    {
                        return entry.FullName;
                    }
                }
            }

            return "";
        }

        private bool MatchSearchPattern(string data, string regexPattern)
        {
            // The wildcard pattern has already been turned into a regex by the caller; a new Regex
            // is built for each entry.
            var rx = new Regex(regexPattern);
            return rx.Match(data).Success;
        }

        /// <summary>
        /// Finds all files with the provided extensions.
        /// </summary>
        public List<string> FindAllWithExtensions(params string[] extensions)
        {
            if (_archive == null)
                return new List<string>();

            var list = new List<string>();

            var exts = new List<String>(extensions);
            foreach (var entry in _archive.Entries)
            {
                var entryExtension = PathHelper.GetExtension(entry.FullName, exts);

                if (exts.Find(item => item.Equals(entryExtension, StringComparison.OrdinalIgnoreCase)) != null)
                {
                    list.Add(entry.FullName);
                }
            }

            return list;
        }

        /// <summary>
        /// Finds all files with the searchpattern and inside a optional zippath.
        /// Returns a zip path in the format of zip:path
        /// </summary>
        /// <param name="zipPath"></param>
        /// <param name="searchPattern"></param>
        /// <returns></returns>
        public List<string> FindAll(string zipPath, string searchPattern)
        {
            if (_archive == null)
                return new List<string>();

            var list = new List<string>();

            searchPattern = RegexPatterns.FileSearchToRegexPattern(searchPattern);

            foreach (var entry in _archive.Entries)
            {
                if (String.IsNullOrEmpty(zipPath) || entry.FullName.StartsWith(zipPath))
                {
                    if (String.IsNullOrEmpty(searchPattern) || MatchSearchPattern(entry.FullName, searchPattern))
                    {
                        list.Add(entry.FullName);
                    }
                }
            }

            return list;
        }


        /// <summary>
        /// Find the XmlContent for a filepath.
        /// </summary>
        /// <param name="zipFullname"></param>
        /// <returns></returns>
        public ZipContentFile<T> FindContentFile<T>(string zipFullname)
        {
            zipFullname = ChangeBackslashToForwardslash(zipFullname);

            var content = _zipContentFiles.Find(item => item.Fullname.Equals(zipFullname, StringComparison.OrdinalIgnoreCase));

            if (content == null)
                return null;

            return content as ZipContentFile<T>;
        }

        private IContentFile FindContentFile(string zipFullname)
        {
            zipFullname = ChangeBackslashToForwardslash(zipFullname);

            return _zipContentFiles.Find(item => item.Fullname.Equals(zipFullname, StringComparison.OrdinalIgnoreCase));
        }


        public override string ToString()
        {
            return this.Filepath;
        }


        /// <summary>
        /// Suspends events until ResumeEvents is called.
        /// </summary>
        public void SuspendEvents()
        {
            _suspendEventCount++;
        }

        /// <summary>
        /// Resumes events after SuspendEvents.
        /// </summary>
        public void ResumeEvents()
        {
            this.ResumeEvents(true);
        }

        /// <summary>
        /// Resumes events after SuspendEvents.
        /// </summary>
        /// <param name="fireLastEvent">if true the last event that was suspended will be fired</param>
        public void ResumeEvents(bool fireLastEvent)
        {
            ResumeEvents(fireLastEvent, false);
        }

        /// <summary>
        /// Resumes events after SuspendEvents.
        /// </summary>
        /// <param name="fireLastEvent">if true the last event that was suspended will be fired</param>
        /// <param name="resumeImmediately">if true events will be resumed immediately even if SuspendEvents was called multiple times</param>
        public void ResumeEvents(bool fireLastEvent, bool resumeImmediately)
        {
            // Extra resume calls are ignored so the counter never goes below zero.
            if(_suspendEventCount==0)
                return;

            // Drops every nested suspend at once; suspended events are never replayed, whatever
            // fireLastEvent says.
            if(resumeImmediately)
            {
                _suspendEventCount = 0;
                return;
            }

            _suspendEventCount--;
        }
    }
}
