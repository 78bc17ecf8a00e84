/*
 * Node holding a file given either as a literal filename or as a filename node. It also holds a
 * Meas number, channel and block nodes, a block-number flag, an output variable and a settable
 * marker node. All three constructors funnel into the literal-filename one: the node form passes
 * an empty filename and then stores the node, and the third form adds IsReference. Name quotes the
 * literal filename inside FILE(...).
 */
namespace Solrilor.FormulaEditor
{
    public class TIpTPCFTreeNode : TIpTreeNode
    {
        private string _fFilename;

        private int _meas;

        private bool _isReference;

        private TIpTreeNode _blockVariable;

        private TIpTreeNode _fMarkerNode;
        private TIpTreeNode _channelNr;
        private TIpTreeNode _filenameNode;
        private TIpVarTreeNode _variable;
        private bool _blockNrDefinedByUser;

        public TIpTPCFTreeNode(string SourcePath, TToken token, string aFilename, int meas, TIpTreeNode channel, TIpTreeNode blk, bool blockNrDefinedByUser, TIpVarTreeNode variable) : base(SourcePath, token)
        {
            this._fFilename = aFilename;
            this._meas = meas;
            this._channelNr = channel;
            this._blockVariable = blk;
            this._blockNrDefinedByUser = blockNrDefinedByUser;
            // Starts null in every constructor; only the public FMarkerNode setter changes it.
            this._fMarkerNode = null;
            this._variable = variable;
        }

        /// <summary>
        /// Chains with an empty literal filename, so FFilename is empty and Name reads FILE("") for
        /// this form; the filename is held only in FilenameNode.
        /// </summary>
        public TIpTPCFTreeNode(string SourcePath, TToken token, TIpTreeNode filename,  int meas, TIpTreeNode channel, TIpTreeNode blk, bool blockNrDefinedByUSer, TIpVarTreeNode variable) : this(SourcePath, token, "", meas, channel, blk, blockNrDefinedByUSer, variable)
        {
            this._filenameNode = filename;
        }

        public TIpTPCFTreeNode(string SourcePath, TToken token, string filename, int meas, TIpTreeNode channel, TIpTreeNode blk, bool blockNrDefinedByUser, TIpVarTreeNode variable, bool isReference) : this(SourcePath, token, filename,  meas, channel, blk, blockNrDefinedByUser,  variable)
        {
            this._isReference = isReference;
        }

        public override string Name
        { 
            get 
            {
                // Example: the filename data.tpc gives FILE("data.tpc"); the text is inserted as
                // it is, with no escaping.
                return "FILE(\"" + FFilename + "\")";
            }
        }

        public TIpTreeNode ChannelNr
        {
            get
            {
                return _channelNr;
            }
        }

        public TIpTreeNode FilenameNode
        {
            get { return _filenameNode; }
        }

        public TIpVarTreeNode OutVariable
        {
            get { return _variable; }
        }

        public TIpTreeNode BlockVariable
        {
            get
            {
                return _blockVariable;
            }
        }

        /// <summary>
        /// False unless the third constructor was called with true.
        /// </summary>
        public bool IsReference
        {
            get { return _isReference; }
        }

        public bool BlockNrDefinedByUser
        {
            get { return _blockNrDefinedByUser; }
        }

        public string FFilename
        {
            get { return _fFilename; }
        }

        public int Meas
        {
            get { return _meas; }
        }

        public TIpTreeNode FMarkerNode
        {
            get { return _fMarkerNode; }
            set { _fMarkerNode = value; }
        }
    }
}
