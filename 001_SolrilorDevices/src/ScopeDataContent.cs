/*
 * Pairs a block counter with a Tpc5 file write handle.
 */
using Solrilor.HdfFiles;

namespace Solrilor.Devices
{
    public class ScopeDataContent
    {
        public int BlockCounter { get; set; }
        public Tpc5FileWriteHandle Handle { get; set; }
    }
}
