/*
 * Leaf node naming a reference, with a marker node and a block given either as a number or as a
 * node, chosen by constructor. The number form records whether the user supplied the number. The
 * node form always marks the block as user-defined and leaves BlockNr at 0. Name is the reference
 * name, not the token text.
 */
namespace Solrilor.FormulaEditor
{
    public class TIpReferenceTreeNode : TIpTreeNode
    {
        private string _referenceName;
        private int _blockNr;
        private bool _blockNrDefinedByUser;
        private TIpTreeNode _blockNode;
        private TIpTreeNode _markerNode;

        public string ReferenceName
        {
            get { return _referenceName; }
        }

        public int BlockNr
        {
            get { return _blockNr; }
        }

        public bool BlockNrDefinedByUser
        {
            get { return _blockNrDefinedByUser; }
        }

        public TIpTreeNode BlockNode
        {
            get { return _blockNode; }
        }

        public TIpTreeNode MarkerNode
        {
            get { return _markerNode; }
        }

        public TIpReferenceTreeNode(string SourcePath, TToken token, string referenceName, int blockNr, bool blockNrDefinedByUser, TIpTreeNode markerNode)
            : base(SourcePath, token)
        {
            _referenceName = referenceName;
            _blockNr = blockNr;
            _blockNrDefinedByUser = blockNrDefinedByUser;
            _markerNode = markerNode;
        }

        /// <summary>
        /// A non-null BlockNode identifies this form, since the number form never sets it.
        /// </summary>
        public TIpReferenceTreeNode(string SourcePath, TToken token, string referenceName, TIpTreeNode BlockNode, TIpTreeNode markerNode)
            : base(SourcePath, token)
        {
            _referenceName = referenceName;
            _blockNode = BlockNode;
            _blockNrDefinedByUser = true;
            _markerNode = markerNode;
        }

        public override string Name
        {
            get { return ReferenceName; }
        }
    }
}
