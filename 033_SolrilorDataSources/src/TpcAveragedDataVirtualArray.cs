/*
 * Wraps averaged double values in a VirtualArray<double>, taken either from an in-memory array or
 * from an IDataSource<double> passed straight to the base.
 */
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.DataSources
{
    public class TpcAveragedDataVirtualArray : VirtualArray<double>
    {
        public TpcAveragedDataVirtualArray(double[] AveragedData)
            : base(AveragedData)
        {

        }

        public TpcAveragedDataVirtualArray(IDataSource<double> dataSource)
            : base(dataSource)
        {

        }
    }
}
