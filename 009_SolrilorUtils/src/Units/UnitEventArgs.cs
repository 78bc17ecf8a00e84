using System;

namespace Solrilor.Utils.Units
{
    /// <summary>
    /// A default unit changed from OldInfo (null when there was none) to NewInfo.
    /// </summary>
    public class UnitEventArgs : EventArgs
    {
        public UnitEventArgs(QuantityInfo oldInfo, QuantityInfo newInfo)
        {
            OldInfo = oldInfo;
            NewInfo = newInfo;
        }

        public QuantityInfo OldInfo { get; private set; }

        public QuantityInfo NewInfo { get; private set; }
    }
}
