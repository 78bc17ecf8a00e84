using Solrilor.Utils;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.SignalProcessing.SignalMath
{
    public static partial class Signal
    {
        /// <summary>
        /// Reduces the signal from sample start on by factor with the given method; the engine
        /// tells the reduced trigger sample, the effective factor and the samples skipped first.
        /// </summary>
        public static VirtualArray<double> Reduce(VirtualArray<double> x, DataReductionType type, int factor, long trigIdx, int start, out DataReductionEngine engine)
        {
            engine = new DataReductionEngine(type, factor, trigIdx, start, -1, 0);
            var data = x.Slice(x.LowerBound + start, x.Length - start).ToArray();
            return new VirtualArray<double>(engine.Reduce(data).ToArray());
        }
    }
}
