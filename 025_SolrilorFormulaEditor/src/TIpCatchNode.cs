/*
 * Block node that also holds an ErrorVariable node, fixed at construction. Its four block
 * positions are -1 and it reports ContainsEndToken as false.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    public class TIpCatchNode : TIpBlockTreeNode
    {
        public TIpCatchNode(string sourcePath, TToken token, List<TIpTreeNode> block, TIpVarTreeNode errorVariable) : base(sourcePath, token, -1, -1, -1, -1, block)
        {
            ErrorVariable = errorVariable;
        }

        public TIpVarTreeNode ErrorVariable { get; private set; }
        public override bool ContainsEndToken
        {
            get { return false; }
        }
    }
}
