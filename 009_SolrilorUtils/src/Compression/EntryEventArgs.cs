using System;
using System.IO.Compression;

namespace Solrilor.Utils.Compression
{
    /// <summary>
    /// EventArgs is used to notify what happened during the add, update and remove operations
    /// </summary>
    public class EntryEventArgs : EventArgs
    {
        #region Fields
        private ZipContainer _archive;
        private ZipArchiveEntry _zipEntry;
        /// <summary>
        /// Stays null unless the five-argument constructor is used.
        /// </summary>
        private ZipArchiveEntry _oldZipEntry = null;
        private ZipChangeType _changeType;
        private string _oldFileName;
        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the EntryEventArgs class for a specific action, 
        /// an event for this class is created when an action is performed on an entry in a zip archive
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="type"></param>
        public EntryEventArgs(ZipContainer archive, ZipChangeType type)
        {
            // Every constructor chains here, so the container and change type are always set.
            this._archive = archive;
            this.ChangeType = type;
        }

        /// <summary>
        /// Creates a new instance of the EntryEventArgs class for a specific action,
        /// an event for this class created when an action is performed on an entry in a zip archive
        /// </summary>
        /// <param name="archive"></param>
        /// <param name="zipEntry"></param>
        /// <param name="type"></param>
        public EntryEventArgs(ZipContainer archive, ZipArchiveEntry zipEntry, ZipChangeType type) : this(archive, type)
        {
            this.ZipEntry = zipEntry;
        }

        /// <summary>
        /// For changes where one entry takes the place of another, this also carries the previous
        /// entry and its file name.
        /// </summary>
        public EntryEventArgs(ZipContainer archive, ZipArchiveEntry zipEntry, ZipArchiveEntry oldZipEntry, string oldFileName, ZipChangeType type) : this(archive, zipEntry, type)
        {
            this.OldZipEntry = oldZipEntry;
            this.OldFileName = oldFileName;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the archives filename path, a event for the 
        /// EntryEventData class in created when an action is performed on a file in a zip archive
        /// </summary>
        public string ArchiveFilepath
        {
            // This is read from the container on each access, not stored in the event, so it is
            // whatever the container's Filepath is at that moment.
            get { return this._archive.Filepath; }
        }

        /// <summary>
        /// Returns the zip container in which the action was performed
        /// </summary>
        public ZipContainer Container
        {
            get { return this._archive; }
        }

        /// <summary>
        /// Returns the way a entry in the zip archive got updated
        /// </summary>
        public ZipChangeType ChangeType
        {
            get { return this._changeType; }
            private set { this._changeType = value; }
        }

        /// <summary>
        /// Returns the current entry in the zip archive
        /// </summary>
        public ZipArchiveEntry ZipEntry
        {
            get { return this._zipEntry; }
            private set { this._zipEntry = value; }
        }
        /// <summary>
        /// Events built with the two-argument constructor have a null ZipEntry, so reading this
        /// throws NullReferenceException.
        /// </summary>
        public string FileName
        {
            get { return ZipEntry.FullName; }
        }

        public ZipArchiveEntry OldZipEntry
        {
            get { return this._oldZipEntry; }
            private set { this._oldZipEntry = value; }
        }

        public string OldFileName
        {
            get { return this._oldFileName; }
            private set { this._oldFileName = value; }
        }

        #endregion

        #region Member Functions
        /// <summary>
        /// Forwards to the container that raised the event. It throws NullReferenceException if the
        /// event was built with a null archive.
        /// </summary>
        public ZipContentFile<T> FindContentFile<T>(string fullname)
        {
            return _archive.FindContentFile<T>(fullname);
        }
        #endregion
    }
}
