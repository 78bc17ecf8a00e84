/*
 * Leaf tree node that adds no state of its own and reports its token's text as its Name.
 */
namespace Solrilor.FormulaEditor
{
    public class TIpBreakStatementNode : TIpTreeNode
    {
        public TIpBreakStatementNode(string SourcePath, TToken token)
            : base(SourcePath, token)
        {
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
