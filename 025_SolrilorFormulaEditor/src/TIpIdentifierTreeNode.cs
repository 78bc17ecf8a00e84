/*
 * Leaf node holding an identifier string alongside its token. Name reports the token text, while
 * Identifier reports the stored string, which is kept separately. The second constructor chains to
 * the first and then sets IsChar, which otherwise stays false.
 */
namespace Solrilor.FormulaEditor
{
    public class TIpIdentifierTreeNode : TIpTreeNode
    {
        private string _identifier;
        private bool _isChar;

        public TIpIdentifierTreeNode(string sourcePath, TToken token, string identifier) : base(sourcePath, token)
        {
            _identifier = identifier;
        }

        public TIpIdentifierTreeNode(string sourcePath, TToken token, string identifier, bool isChar) : this(sourcePath, token, identifier)
        {
            IsChar = isChar;
        }

        public string Identifier
        {
            get { return _identifier; }
        }

        public override string Name
        {
            get
            {
                return Token.Text;
            }
        }

        public bool IsChar
        {
            get { return _isChar; }
            private set { _isChar = value; }
        }
    }
}
