/*
 * Block node with only a statement block and no condition, and with positions at -1. It reports
 * ContainsEndToken as false and is attached to an if node through AddElseNode.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    public class TIpElseStatementNode : TIpBlockTreeNode
    {
        public TIpElseStatementNode(string SourcePath, TToken token, List<TIpTreeNode> block) : base(SourcePath, token, -1, -1, -1, -1, block)
        {
        }

        public override string Name
        {
            get
            {
                return Token.Text;
            }
        }

        public override bool ContainsEndToken
        {
            get
            {
                return false;
            }
        }
    }
}
