/*
 * Wraps a shared file entry for reading and forwards the entry's status changes to this handle's
 * listeners until it is disposed.
 */
namespace Solrilor.HdfFiles
{
    /// <summary>
    /// Readhandle for accessing a file
    /// </summary>
    public class Tpc5FileReadHandle : Tpc5FileHandle
    {
        internal Tpc5FileReadHandle(Tpc5FileManager.FileEntry file)
            : base(file)
        {
            file.StatusChanged += this.File_OnStatusChanged;
        }

        private void File_OnStatusChanged(object sender, StatusChangedEventArgs e)
        {
            this.RaiseChangedEvent(e);
        }

        protected override void Dispose(bool disposing)
        {
            // we are only interested in managed resources
            if (disposing && this._file != null)
            {
                this._file.StatusChanged -= this.File_OnStatusChanged;
                // Unsubscribing comes first; the manager then lowers the entry's shared count and
                // closes the file once the count reaches zero.
                Tpc5FileManager.ReleaseFile(this); 
                this._file = null;
            }
        }
    }
}
