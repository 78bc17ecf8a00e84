/*
 * Shares ZipContainer instances per file path with reference counting, in separate registries for
 * read and write opens. OpenZipForRead and OpenZipForWrite either create and register a container
 * with a count of one, or raise the count of the existing one. ReleaseFile undoes one open and
 * disposes the container when its count reaches zero. Opening for write disposes the path's read
 * container, and the last write release reopens it. One lock guards both registries, rename events
 * from containers move registry keys, and error events from write containers are relayed through
 * the static ErrorHappened event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Solrilor.Utils.Compression
{
    public static class ZipContainerManager
    {
        internal class FileEntry
        {
            public FileEntry(string filepath, ZipContainer container)
            {
                this.Filepath = filepath;
                this.Container = container;
                // A new entry therefore starts at a count of one, standing for the open that
                // created it.
                this.RefCount++;
            }
            int _refCount;
            public int RefCount
            {
                get { return _refCount; }
                set { _refCount = value; }
            }

            string _filepath;
            public string Filepath
            {
                get { return _filepath; }
                private set { _filepath = value; }
            }

            ZipContainer _container;
            public ZipContainer Container
            {
                get { return _container; }
                private set { _container = value; }
            }
        }

        static object mutex = new object();

        /// <summary>
        /// Keys compare case-insensitively, so C:\A.zip and c:\a.zip share one entry; the same path
        /// can be a key in both dictionaries at once.
        /// </summary>
        static Dictionary<string, FileEntry> _readFiles = new Dictionary<string, FileEntry>(StringComparer.InvariantCultureIgnoreCase);
        static Dictionary<string, FileEntry> _writeFiles = new Dictionary<string, FileEntry>(StringComparer.InvariantCultureIgnoreCase);

        public static event EventHandler<ZipContainerErrorEventArgs> ErrorHappened;

        private static void RaiseErrorHappenedEvent(Object source, ZipContainerErrorEventArgs args)
        {
            if (ErrorHappened != null)
            {
                ErrorHappened(source, args);
            }
        }

        static void container_ZipfileRenamed(object sender, ZipContainerRenamedEventArgs e)
        {
            lock(mutex)
            {
                // Both registries are updated so that later opens and releases under the new path
                // find the existing entry and its count.
                RenameKey(_readFiles, e.OldFilepath, e.Filepath);
                RenameKey(_writeFiles, e.OldFilepath, e.Filepath);
            }
        }

        static void container_ErrorHappened(object sender, ZipContainerErrorEventArgs e)
        {
            RaiseErrorHappenedEvent(sender, e);
        }

        static void RenameKey(Dictionary<string, FileEntry> dict, string oldFilepath, string filepath)
        {
            // Does nothing when the old path is not registered; if the new path is already a key,
            // Add throws ArgumentException.
            if( dict.ContainsKey(oldFilepath))
            {
                FileEntry fileEntry = dict[oldFilepath];
                dict.Remove(oldFilepath);
                dict.Add(filepath, fileEntry);
            }
        }

        public static ZipContainer OpenZip(string filepath, FileAccess accessMode, bool createIfNotExists)
        {
            if( createIfNotExists )
            {
                if( !File.Exists(filepath))
                {
                    // Disposing a ZipArchive made in Create mode writes the records of an empty
                    // archive and closes the FileStream, so the file is a valid zip before it is
                    // opened below.
                    ZipArchive zipArchive = new ZipArchive(new FileStream(filepath, FileMode.Create, FileAccess.ReadWrite), ZipArchiveMode.Create);
                    zipArchive.Dispose();
                }
            }

            return OpenZip(filepath, accessMode);
        }

        public static ZipContainer OpenZip(string filepath, FileAccess accessMode)
        {
            switch (accessMode)
            {
                case FileAccess.Read:
                    return OpenZipForRead(filepath);

                case FileAccess.Write:
                case FileAccess.ReadWrite:
                    return OpenZipForWrite(filepath);
            }
            // Reached only for values outside the three FileAccess members, which are treated as
            // read access.
            return OpenZipForRead(filepath);
        }

        public static ZipContainer OpenZipForRead(string filepath)
        {
            lock (mutex)
            {
                if (!_readFiles.ContainsKey(filepath))
                {
                    // Only write containers get the error handler; read containers only report
                    // renames to the manager.
                    ZipContainer container = new ZipContainer(filepath, true);
                    container.ZipfileRenamed += new EventHandler<ZipContainerRenamedEventArgs>(container_ZipfileRenamed);
                    FileEntry fileEntry = new FileEntry(filepath, container);
                    _readFiles.Add(filepath, fileEntry);
                    return container;
                }
                else
                {
                    FileEntry fileEntry = _readFiles[filepath];
                    fileEntry.RefCount++;
                    return fileEntry.Container;
                }
            }
        }

        public static ZipContainer OpenZipForWrite(string filepath)
        {
            return OpenZipForWrite(filepath, false);
        }

        public static ZipContainer OpenZipForWrite(string filepath, bool createNewArchive)
        {
            // A read-only file goes through the read registry instead, so the caller gets a read
            // container whose count lives in _readFiles and must be released as a read.
            if (File.Exists(filepath) && (new FileInfo(filepath)).IsReadOnly)
            {
                return OpenZip(filepath, FileAccess.Read);
            }
            else
            {
                lock (mutex)
                {
                    // A reader for the same path is disposed but stays registered with its count,
                    // so the last write release can reopen it.
                    if (_readFiles.ContainsKey(filepath))
                    {
                        FileEntry fileEntry = _readFiles[filepath];
                        if (fileEntry.Container != null)
                            fileEntry.Container.Dispose();
                    }

                    if (!_writeFiles.ContainsKey(filepath))
                    {
                        ZipContainer container = new ZipContainer(filepath, false, true);
                        container.ZipfileRenamed += new EventHandler<ZipContainerRenamedEventArgs>(container_ZipfileRenamed);
                        container.ErrorHappened += new EventHandler<ZipContainerErrorEventArgs>(container_ErrorHappened);

                        // createNewArchive only takes effect when this call creates the container;
                        // if the path is already open for write, the existing container is
                        // returned unchanged.
                        if( createNewArchive )
                        {
                            container.Clear();
                        }

                        FileEntry fileEntry = new FileEntry(filepath, container);
                        _writeFiles.Add(filepath, fileEntry);
                        return container;
                    }
                    else
                    {
                        FileEntry fileEntry = _writeFiles[filepath];
                        fileEntry.RefCount++;
                        return fileEntry.Container;
                    }
                }
            }
        }

        internal static void ReleaseFile(string filepath, bool read)
        {
            lock (mutex)
            {
                if (read)
                {
                    FileEntry fileEntry = null;
                    if (_readFiles.ContainsKey(filepath))
                    {
                        fileEntry = _readFiles[filepath];
                    }
                    else
                    {
                        // Releasing a path that is not open for read is silently ignored, unlike
                        // the write branch, which throws.
                        return;
                    }

                    fileEntry.RefCount--;
                    if (fileEntry.RefCount < 0)
                    {
                        throw new InvalidOperationException("Reference count must not be less than zero");
                    }
                    else if (fileEntry.RefCount == 0)
                    {
                        // The entry is removed at zero, so a later open of this path creates a
                        // fresh container.
                        _readFiles.Remove(filepath);

                        if (fileEntry.Container != null)
                        {
                            fileEntry.Container.ZipfileRenamed -= container_ZipfileRenamed;
                            fileEntry.Container.DisposeContainer();
                        }
                    }
                }
                else
                {
                    if (!_writeFiles.ContainsKey(filepath))
                    {
                        throw new InvalidOperationException("File not open for write");
                    }

                    FileEntry fileEntry = _writeFiles[filepath];
                    fileEntry.RefCount--;
                    // There is no negative check here: an entry is removed at zero, so a further
                    // release hits the throw above.
                    if (fileEntry.RefCount == 0)
                    {
                        _writeFiles.Remove(filepath);
                        fileEntry.Container.ZipfileRenamed -= container_ZipfileRenamed;
                        fileEntry.Container.ErrorHappened -= container_ErrorHappened;
                        fileEntry.Container.DisposeContainer();

                        // Example: open for read (read count 1), then open for write (reader
                        // disposed, write count 1), then release the write (count 0): the writer
                        // is removed and disposed, and the reader found here is reopened with
                        // Reopen(false, null).
                        if (_readFiles.ContainsKey(filepath))
                        {
                            fileEntry = _readFiles[filepath];
                            fileEntry.Container.Reopen(false, null);
                        }
                    }
                }
            }
        }
    }
}
