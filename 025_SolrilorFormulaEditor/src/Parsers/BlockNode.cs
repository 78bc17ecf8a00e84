/*
 * A concrete block tree node that hands all its positions and its child list unchanged to the base
 * class; FoldingParser creates these for folds.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor.Parsers
{
    public class BlockNode : TIpBlockTreeNode
    {
        public BlockNode(string sourcePath, TToken token, int startBlock, int endBlock, int startInnerBlock, int endInnerBlock, List<TIpTreeNode> block)
            : base(sourcePath, token, startBlock, endBlock, startInnerBlock, endInnerBlock, block)
        {
        }
    }
}
