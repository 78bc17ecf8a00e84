using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.DataSources
{
    /// <summary>
    /// A class representing a virtual array with private data
    /// Data is only read when asked for and cached with the VirtualArray class
    /// </summary>
    public class TpcDataVirtualArray : VirtualArray<double>
    {

        /// <summary>
        /// Converts the raw samples of one input block to doubles on demand. The base VirtualArray
        /// caches them.
        /// </summary>
        public TpcDataVirtualArray(Input input, int blockNr, DataType dataType)
            : base(new TpcRawToDoubleConverter(input, blockNr, dataType))
        {

        }

        /// <summary>
        /// Create a virtual array that marker data as data
        /// </summary>
        /// <param name="input">Input reference</param>
        /// <param name="blockNr">Block number to acces inside the input</param>
        /// <param name="markerNr">Starts counting at 0. If it is -1 Raw data is returned</param>
        public TpcDataVirtualArray(Input input, int blockNr, int markerNr) :
            base(new TpcRawToDoubleConverter(input, blockNr, markerNr))
        {

        }

        /// <summary>
        /// Wraps an existing double source, so data is read only when indexed.
        /// </summary>
        public TpcDataVirtualArray(IDataSource<double> dataSource)
            : base(dataSource)
        {

        }
    }
}
