/*
 * Block node pairing a condition node with a statement block and four block positions supplied by
 * the caller, plus a DoWhile flag. Both the condition and the flag are fixed at construction and
 * exposed read-only, and Name gives the token text.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    public class TIpDoWhileVBANode : TIpBlockTreeNode
    {
        private bool _doWhile;
        private TIpTreeNode _ConditionNode;

        /// <summary>
        /// The block list comes before the flag and the four positions, which is not the order the
        /// base constructor takes them in.
        /// </summary>
        public TIpDoWhileVBANode(string SourcePath, TToken token, TIpTreeNode ConditionNode, List<TIpTreeNode> block, bool doWhile, int StartBlock, int EndBlock, int startInnerBlock, int endInnerBlock)
            : base(SourcePath, token, StartBlock, EndBlock, startInnerBlock, endInnerBlock, block)
        {
            _ConditionNode = ConditionNode;
            _doWhile = doWhile;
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

        public bool DoWhile
        {
            get { return _doWhile; }
        }
    }
}
