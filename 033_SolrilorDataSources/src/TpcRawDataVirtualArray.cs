/*
 * Wraps raw integer samples in a VirtualArray<int>, read from one block of an Input through
 * TpcInputRawData or from any IDataSource<int> supplied.
 */
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.DataSources
{
    public class TpcRawDataVirtualArray : VirtualArray<int>
    {
        public TpcRawDataVirtualArray(Input input, int blockNr)
            : base(new TpcInputRawData(input, blockNr))
        {

        }
        public TpcRawDataVirtualArray(IDataSource<int> dataSource) : base(dataSource)
        {
            
        }
    }
}
