/*
 * Leaf tree node with no fields of its own, whose Name is simply its token's text.
 */
namespace Solrilor.FormulaEditor
{
    public class TIpFakeErrorTreeNode : TIpTreeNode
    {
        public TIpFakeErrorTreeNode(string sourcePath, TToken token) : base(sourcePath, token)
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
