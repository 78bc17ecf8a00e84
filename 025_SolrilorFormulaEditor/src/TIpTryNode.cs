/*
 * Block node holding a statement block and a catch node, set once by the constructor, with all
 * four block positions at -1.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    public class TIpTryNode : TIpBlockTreeNode
    {
        public TIpTryNode(string sourcePath, TToken token, List<TIpTreeNode> block, TIpCatchNode catchNode) : base(sourcePath, token, -1, -1, -1, -1, block)
        {
            CatchNode = catchNode;
        }

        public TIpCatchNode CatchNode { get; private set; }
    }
}
