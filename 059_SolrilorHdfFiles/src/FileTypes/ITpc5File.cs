/*
 * A file holds a read-only list of measurements and the SyncRoot object that Measurement locks
 * around each HDF access. It exposes its format versions and compression level, its path, access
 * and mode, and a MemoryStream with an IsStream flag. Flush, Close and Dispose end the file's use.
 */
using System.Collections.ObjectModel;
using System.IO;
using Solrilor.HdfFiles.FileStructure;

namespace Solrilor.HdfFiles.FileTypes
{
    public interface ITpc5File : System.IDisposable
    {
        ReadOnlyCollection<IMeasurement> Measurements { get; }

        bool IsReadOnly { get; }

        object SyncRoot { get; }

        int CompressionLevel { get; set; }

        string FileType { get; }

        int FileFormatCurrentVersion { get; }

        int FileFormatOldestVersion { get; }

        int FileFormatCompatibleVersion { get; }

        int BlockFormat { get; set; }

        string FilePath { get; }

        bool IsStream { get; }

        FileAccess FileAccess { get; }

        FileMode FileMode { get; }

        MemoryStream MemoryStream { get; }

        void Flush();

        void Close();

        IMeasurement AppendMeasurement();

        /// <summary>
        /// Takes a channel index and the new name.
        /// </summary>
        void RenameChannel(int ChnIdx, string name);
    }
}
