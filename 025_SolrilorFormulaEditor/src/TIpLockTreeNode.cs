/*
 * Block node adding nothing to its base; it forwards the statement list and four caller-supplied
 * block positions unchanged.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    public class TIpLockTreeNode : TIpBlockTreeNode
    {
        public TIpLockTreeNode(string sourcePath, TToken token, int startBlock, int endBlock, int startInnerBlock, int endInnerBlock, List<TIpTreeNode> blockStatements) : base(sourcePath, token, startBlock, endBlock, startInnerBlock, endInnerBlock, blockStatements)
        {
        }
    }
}
