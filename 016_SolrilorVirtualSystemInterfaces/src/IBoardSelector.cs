/*
 * Maps device and board indexes to virtual devices, boards and BoardLinks, and picks out link sets
 * by input, by parameter, by measurement, by cluster number or as distinct links.
 */
using System.Collections.Generic;

namespace Solrilor.VirtualSystem.Interfaces
{
    public interface IBoardSelector
    {
        IVirtualDevice GetDevice(int deviceIdx);

        IVirtualBoard GetBoard(int deviceIdx, int boardIdx);

        BoardLink GetBoardLink(int deviceIdx, int boardIdx);

        /// <summary>
        /// This overload adds an input index, so it can return the link for a single input rather
        /// than for the whole board.
        /// </summary>
        BoardLink GetBoardLink(int deviceIdx, int boardIdx, int inputIdx);

        List<BoardLink> GetBoardLinks(int deviceIdx, int boardIdx);

        List<BoardLink> GetBoardParameterLinks(int deviceIdx, int boardIdx, int inputIdx, int parameter);

        List<BoardLink> GetBoardLinksDependingOnMeasurement(int deviceIdx, int boardIdx);

        List<BoardLink> GetOnlyDifferentBoardLinks();

        List<BoardLink> GetOnlyDifferentBoardLinks(int deviceIdx);

        List<BoardLink> GetBoardsWithClusterNr(int clusterNr);
    }
}
