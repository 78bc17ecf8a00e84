using System;

namespace Solrilor.DataSources
{
    /// <summary>
    /// A recorder input whose averaged data a reference or the averaging wizard points at; stored
    /// in XML with the layout.
    /// </summary>
    [Serializable]
    public class AveragingChannel
    {
        public int DeviceIndex;
        public char BoardIndex;
        public int InputIndex;
        public CalculationType MathType;
    }
}
