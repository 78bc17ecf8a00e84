/*
 * Leaf tree node with no state of its own beyond its base; its Name is the token's text.
 */
namespace Solrilor.FormulaEditor
{
    public class TIpCommentNode : TIpTreeNode
    {
        public TIpCommentNode(string sourcePath, TToken token) : base(sourcePath, token)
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
