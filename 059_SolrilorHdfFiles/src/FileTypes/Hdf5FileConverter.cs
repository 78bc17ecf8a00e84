using System.Collections.ObjectModel;
using Solrilor.HdfFiles.FileStructure;

namespace Solrilor.HdfFiles.FileTypes
{
    /// <summary>
    /// Base of the file types: a file type that can bring files of an older format up to date
    /// overrides ConvertFile and Conversion. By default no format is converted.
    /// </summary>
    public abstract class Hdf5FileConverter
    {
        /// <summary>
        /// Rewrites the parts of an opened file (and its combined measurements) that changed
        /// between the formats.
        /// </summary>
        public delegate void ConvertPart(HDF5.File file, ReadOnlyCollection<IMeasurement> measurements);

        /// <summary>
        /// Converts the file at path, written in format by creator revision CreatorRevision, into
        /// NewFormatVersion with conversion; true when the file was converted.
        /// </summary>
        protected virtual bool Conversion(int format, int CreatorRevision, int NewFormatVersion, int NewCompatibleVersion, string path, ConvertPart conversion)
        {
            return false;
        }

        /// <summary>
        /// Picks and runs the conversion for a file of the given format and creator revision;
        /// true when the file was converted and can be opened again.
        /// </summary>
        protected virtual bool ConvertFile(int format, int CreatorRevision, string path)
        {
            return false;
        }
    }
}
