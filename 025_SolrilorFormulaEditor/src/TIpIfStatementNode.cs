/*
 * Block node holding a condition and its block, with all four block positions at -1. Else-if parts
 * are appended one by one through AddElseIfNode, and an optional else part is set through
 * AddElseNode.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    public class TIpIfStatementNode : TIpBlockTreeNode
    {
        private TIpTreeNode _ConditionNode;
        private List<TIpElseIfStatementNode> _ElseIfNodes;
        private TIpElseStatementNode _ElseNode;

        public TIpIfStatementNode(string SourcePath, TToken token, TIpTreeNode ConditionNode, List<TIpTreeNode> block) : base(SourcePath, token, -1, -1, -1, -1, block)
        {
            _ConditionNode = ConditionNode;
        }

        /// <summary>
        /// The list is created on the first call, so ElseIfNodes is null, not empty, until then.
        /// Nodes keep the order in which they were added.
        /// </summary>
        public void AddElseIfNode(TIpElseIfStatementNode node)
        {
            if (_ElseIfNodes == null)
            {
                _ElseIfNodes = new List<TIpElseIfStatementNode>();
            }
            _ElseIfNodes.Add(node);
        }

        /// <summary>
        /// A second call replaces the earlier else node rather than adding to it.
        /// </summary>
        public void AddElseNode(TIpElseStatementNode node)
        {
            _ElseNode = node;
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

        public List<TIpElseIfStatementNode> ElseIfNodes
        {
            get { return _ElseIfNodes; }
        }

        public TIpElseStatementNode ElseNode
        {
            get { return _ElseNode; }
        }
    }
}
