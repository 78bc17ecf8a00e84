/*
 * Block node pairing a condition node with a statement block and four block positions supplied by
 * the caller. The condition is fixed at construction and exposed read-only, and Name gives the
 * token text.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    public class TIpDoUntilVBANode : TIpBlockTreeNode
    {
        private TIpTreeNode _ConditionNode;

        public TIpDoUntilVBANode(string SourcePath, TToken token, TIpTreeNode ConditionNode, List<TIpTreeNode> block, int StartBlock, int EndBlock, int startInnerBlock, int endInnerBlock) : base(SourcePath, token, StartBlock, EndBlock, startInnerBlock, endInnerBlock, block)
        {
            _ConditionNode = ConditionNode;
        }

        public TIpTreeNode ConditionNode
        {
            get { return _ConditionNode; }
        }

        public override string Name
        {
            get
            {
                return Token.Text;
            }
        }
    }
}
