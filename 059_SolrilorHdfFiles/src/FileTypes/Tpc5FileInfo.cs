using System;
using System.Collections.ObjectModel;
using System.IO;
using Solrilor.HdfFiles.FileStructure;

namespace Solrilor.HdfFiles.FileTypes
{
    /// <summary>
    /// A short look into a data file: opens it for reading through the
    /// <see cref="Tpc5FileManager"/> and gives its measurements and channel count until disposed.
    /// </summary>
    public class Tpc5FileInfo : IDisposable
    {
        private Tpc5FileReadHandle _handle;

        /// <summary>
        /// Throws IOException with the manager's error text when the file cannot be opened.
        /// </summary>
        public Tpc5FileInfo(string filePath)
        {
            _handle = Tpc5FileManager.OpenFileForRead(filePath, false);
            if (!_handle.IsOpen)
            {
                string error = _handle.ErrorString;
                Dispose();
                throw new IOException(error);
            }
        }

        public ReadOnlyCollection<IMeasurement> Measurements
        {
            get { return _handle.Tpc5File.Measurements; }
        }

        /// <summary>
        /// Channels of the (combined) first measurement.
        /// </summary>
        public int NrOfChannels
        {
            get { return Measurements.Count > 0 ? Measurements[0].Channels.Count : 0; }
        }

        public void Dispose()
        {
            if (_handle != null)
            {
                _handle.Dispose();
                _handle = null;
            }
        }
    }
}
