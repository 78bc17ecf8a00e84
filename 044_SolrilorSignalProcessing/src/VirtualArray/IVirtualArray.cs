/*
 * Non-generic contract for a virtual array: long-indexed object access, length and copy.
 */
namespace Solrilor.SignalProcessing.VirtualArray
{
    using System.Collections;

    public interface IVirtualArray : IEnumerable
    {
        object this[long index] { get; set; }

        long Length { get; }

        IVirtualArray Copy();
    }
}
