/*
 * Exposes a directory tree on disk through IFileSystem. The root is a PhysicalDirectoryEntity for
 * the path given at construction, and paths use a backslash as the separator.
 */
using System;
namespace Solrilor.Utils.VFS
{
    public class PhysicalFileSystem
        : IFileSystem, IDisposable
    {
        ISystemEntity _initialPath;

        public PhysicalFileSystem(string initialPath)
        {
            // The root is built once here; DirectoryInfo does not require the directory to exist
            // at this point.
            _initialPath = new PhysicalDirectoryEntity(this, new System.IO.DirectoryInfo(initialPath));
        }
        #region IFileSystem Implementation

        public ISystemEntity Root
        {
            get { return _initialPath; }
        }

        public string DirectorySeparator
        {
            // SystemEntity uses this separator to split and compare paths when searching.
            get { return @"\"; }
        }

        private void UpdateFileSystem()
        {
        }
        #endregion

        #region IDisposable Implementation

        public void Dispose()
        {
        }
        #endregion
    }
}
