namespace Solrilor.HdfFiles
{
    /// <summary>
    /// Implements safe interface that can be used to control writing
    /// Only one file handle can be requested from the manager for a
    /// file. But it is possible to create a read handle for reading
    /// a file, while a separate write handle for the same file exists.
    /// The written data is only flushed to the hdd if the write handle
    /// is closed! The FileManager does not take care that the written
    /// content is actually written to the harddisk, it is even normal
    /// that the newly written data is only partially written to hdd.
    /// For security reasons the ressource locking ensures that the
    /// same file when opened for read access has no accessible changes
    /// until the write access was finished. In general it is recommended
    /// to use a read handle if someone wants to read a file.
    /// </summary>
    public class Tpc5FileWriteHandle : Tpc5FileHandle
    {
        internal Tpc5FileWriteHandle(Tpc5FileManager.FileEntry file)
            : base(file)
        {
            // Handles created without the flag always raise FileWritten when they are released.
            this._raiseEvent = true;
        }

        internal Tpc5FileWriteHandle(Tpc5FileManager.FileEntry file, bool raiseEvent)
            : base(file)
        {
            this._raiseEvent = raiseEvent;
        }

        protected override void Dispose(bool disposing)
        {
            // we are only interested in managed resources
            if (disposing && this._file != null)
            {
                // The flag decides whether readers and FileWritten listeners are notified when the
                // handle is released.
                Tpc5FileManager.ReleaseFile(this, this._raiseEvent);
                // Clearing _file makes repeated Dispose calls do nothing, so the write entry is
                // never released twice.
                this._file = null;
            }
        }

        private bool _raiseEvent = true;
    }
}
