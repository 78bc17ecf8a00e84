/*
 * Block node holding a condition and its statement block, with all four block positions at -1. It
 * reports ContainsEndToken as false, and TIpIfStatementNode collects such nodes through
 * AddElseIfNode.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    public class TIpElseIfStatementNode : TIpBlockTreeNode
    {
        private TIpTreeNode _ConditionNode;

        public TIpElseIfStatementNode(string SourcePath, TToken token, TIpTreeNode ConditionNode, List<TIpTreeNode> block) : base(SourcePath, token, -1, -1, -1, -1, block)
        {
            _ConditionNode = ConditionNode;
        }

        public override string Name
        {
            get
            {
                return Token.Text;
            }
        }

        public TIpTreeNode ConditionNode
        {
            get { return _ConditionNode; }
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
