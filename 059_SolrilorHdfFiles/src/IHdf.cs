using Solrilor.HdfFiles.FileStructure;

namespace Solrilor.HdfFiles
{
    /// <summary>
    /// Interface to derive from to be able to load and save to a HDF file with <see cref="IHdfAccess"/>.
    /// </summary>
    public interface IHdf : System.IDisposable
    {
        /// <summary>
        /// Interface to implement saving to hdf file.
        /// </summary>
        /// <param name="measurement">Hdf measurement.</param>
        /// <param name="description">Description of the measurement.</param>
        /// <param name="context">Background task.</param>
        void SaveToHdf(IMeasurement measurement, object description, BackgroundWorkerContext context);
    }
}
