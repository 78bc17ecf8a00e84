/*
 * Leaf node holding a ChannelInfo and an optional marker node, both fixed at construction. Name
 * writes the channel after a C and, when a marker is set, adds an apostrophe and the marker, using
 * each part's string conversion.
 */
namespace Solrilor.FormulaEditor
{
    public class TIpTPCTreeNode : TIpTreeNode
    {
        private readonly ChannelInfo _chn;
        private readonly TIpTreeNode _markerNode;

        public TIpTPCTreeNode(string sourcePath, TToken token, ChannelInfo channel)
            : base(sourcePath, token)
        {
            _chn = channel;
            _markerNode = null;
        }

        public TIpTPCTreeNode(string sourcePath, TToken token, ChannelInfo chn, TIpTreeNode markerNode)
            : this(sourcePath, token, chn)
        {
            this._markerNode = markerNode;
        }

        public ChannelInfo Chn
        {
            get { return _chn; }
        }

        public TIpTreeNode MarkerNode
        {
            get { return _markerNode; }
        }

        public override string Name
        {
            get
            {
                // Example: if the channel prints as 3 and there is no marker, Name is C3; with a
                // marker printing as M, it is C3'M.
                if (_markerNode == null)
                    return string.Format("C{0}", _chn);
                return string.Format("C{0}'{1}", _chn, _markerNode);
            }
        }
    }
}
