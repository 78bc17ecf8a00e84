/*
 * Bridge wiring choices that a channel is set to and read back from.
 */
namespace Solrilor.SGA2
{
    public enum BridgeMode
    {
        None,
        Full,
        HalfOrQuarter
    }
}
