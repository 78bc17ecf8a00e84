/*
 * Declares a channel's read-only block count, held as a long.
 */
namespace Solrilor.FormulaEditor
{
    public interface IChannelInfo
    {
        long NrOfBlocks { get; }
    }
}
