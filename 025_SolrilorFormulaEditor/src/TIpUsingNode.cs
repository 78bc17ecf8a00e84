/*
 * Leaf node holding a path string, a second token for the string the path came from, and a runtime
 * version string, all fixed at construction. Name is the node's own token text, while StringToken
 * keeps the second token separately.
 */
namespace Solrilor.FormulaEditor
{
    public class TIpUsingNode : TIpTreeNode
    {
        private string _path;
        private TToken _stringToken;
        private string _runtimeVersion;

        public TIpUsingNode(string SourcePath, TToken token, TToken stringToken, string path, string runtimeVersion) : base(SourcePath, token)
        {
            _path = path;
            _stringToken = stringToken;
            RuntimeVersion = runtimeVersion;
        }

        public override string Name
        {
            get
            {
                return Token.Text;
            }
        }

        public string Path
        {
            get { return _path; }
        }

        public TToken StringToken
        {
            get { return _stringToken; }
        }

        public string RuntimeVersion
        {
            get { return _runtimeVersion; }
            private set { _runtimeVersion = value; }
        }
    }
}
