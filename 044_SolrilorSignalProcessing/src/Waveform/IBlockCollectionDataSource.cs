/*
 * Supplies blocks by index for a read-only BlockCollection, plus a growing flag.
 */
namespace Solrilor.SignalProcessing.Waveform
{
    using System;

    public interface IBlockCollectionDataSource : IDisposable
    {
        int Count { get; }

        Block this[int index] { get; }

        bool IsGrowing { get; }
    }
}
