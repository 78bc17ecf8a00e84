using System;
using Solrilor.HdfFiles.FileTypes;

namespace Solrilor.HdfFiles
{
    /// <summary>
    /// A reference to a file record of the <see cref="Tpc5FileManager"/>. Disposing the handle
    /// gives the reference back; the file itself is shared by every handle on the same path.
    /// </summary>
    public abstract class Tpc5FileHandle : IDisposable
    {
        internal Tpc5FileManager.FileEntry _file;

        internal Tpc5FileHandle(Tpc5FileManager.FileEntry file)
        {
            this._file = file;
        }

        /// <summary>
        /// Raised when the shared file was closed, reopened or rewritten.
        /// </summary>
        public event EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// Removes every handler of StatusChanged.
        /// </summary>
        public void ClearStatusChangedEvent()
        {
            this.StatusChanged = null;
        }

        protected void RaiseChangedEvent(StatusChangedEventArgs e)
        {
            if (this.StatusChanged != null)
            {
                this.StatusChanged(this, e);
            }
        }

        /// <summary>
        /// The opened file, null while it is closed for a writer, still opening or failed to open.
        /// </summary>
        public ITpc5File Tpc5File
        {
            get { return this._file != null ? this._file.FileHandle : null; }
        }

        public bool IsOpen
        {
            get { return this.Tpc5File != null; }
        }

        public string FilePath
        {
            get { return this._file != null ? this._file.FilePath : null; }
        }

        /// <summary>
        /// Why the file could not be opened; null or empty when it was opened.
        /// </summary>
        public string ErrorString
        {
            get { return this._file != null ? this._file.Error : null; }
            internal set { this._file.Error = value; }
        }

        /// <summary>
        /// Set by a writer that ran out of memory before releasing an in-memory file; the readers
        /// of the path then get this error instead of the incomplete file.
        /// </summary>
        public OutOfMemoryException OutOfMemoryException { get; set; }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected abstract void Dispose(bool disposing);
    }

    /// <summary>
    /// Tells the handles of a file that it changed; RaiseDataChangedEvent says whether the data
    /// shown from it has to be read again.
    /// </summary>
    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs()
            : this(true)
        {
        }

        public StatusChangedEventArgs(bool raiseDataChangedEvent)
        {
            this.RaiseDataChangedEvent = raiseDataChangedEvent;
        }

        public bool RaiseDataChangedEvent { get; private set; }
    }
}
