/*
 * Leaf tree node that keeps nothing beyond its base; Name reports the token's text unchanged.
 */
namespace Solrilor.FormulaEditor
{
    public class TIpExitForStatementNode : TIpTreeNode
    {
        public TIpExitForStatementNode(string SourcePath, TToken token) : base(SourcePath, token)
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
