/*
 * Declares lookups for devices, boards and their BoardLink records, addressed either by device and
 * board indices, optionally narrowed by an input or parameter index, or by a board identifier or
 * device URL.
 */
using System.Collections.Generic;

namespace Solrilor.VirtualSystem.Interfaces
{
    public interface IVirtualBoardSelector
    {
        IVirtualDevice GetDevice(int deviceIdx);
        IVirtualBoard GetBoard(string boardIdentifier);
        /// <summary>
        /// The GetBoardLink overloads return a single BoardLink, while the plural methods return
        /// lists.
        /// </summary>
        BoardLink GetBoardLink(int deviceIdx, int boardIdx);
        BoardLink GetBoardLink(int deviceIdx, int boardIdx, int inputIdx);
        BoardLink GetBoardLink(string boardIdentifier);
        List<BoardLink> GetBoardLinks(int deviceIdx, int boardIdx);
        List<BoardLink> GetBoardLinks(string deviceUrl);
        List<BoardLink> GetBoardParameterLinks(int deviceIdx, int boardIdx, int inputIdx, int parameter);
        List<BoardLink> GetBoardLinksDependingOnMeasurement(int deviceIdx, int boardIdx);
        List<BoardLink> GetOnlyDifferentBoardLinks();
        List<BoardLink> GetOnlyDifferentBoardLinks(int deviceIdx);
    }
}
