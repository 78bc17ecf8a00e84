/*
 * Leaf tree node carrying only its source path and token; its Name is the token's text.
 */
namespace Solrilor.FormulaEditor
{
    public class TIpEndFormula : TIpTreeNode
    {
        public TIpEndFormula(string SourcePath, TToken token) : base(SourcePath, token)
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
