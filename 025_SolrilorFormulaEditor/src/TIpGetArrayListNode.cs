/*
 * Nodes for indexed access. TIpArrayNode holds a target node and a list of ArrayAccess steps. The
 * get form keeps both, while the set form passes a null target and adds a Content node. Each
 * ArrayAccess holds either a list of index nodes or an append marker, chosen by constructor.
 */
using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    using System.Collections.Generic;

    public class TIpGetArrayListNode : TIpArrayNode
    {
        public TIpGetArrayListNode(string sourcePath, TToken token, TIpTreeNode funcNode, List<ArrayAccess> arrayAccess) : base(sourcePath, token, funcNode, arrayAccess)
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

    public class ArrayAccess
    {
        private bool _append;
        private List<TIpTreeNode> _indexes = new List<TIpTreeNode>();

        /// <summary>
        /// The given list replaces the initial empty list and is kept by reference; Append stays
        /// false.
        /// </summary>
        public ArrayAccess(List<TIpTreeNode> indexes)
        {
            _indexes = indexes;
        }

        /// <summary>
        /// The index list stays empty here, so the indexer has nothing to return and throws
        /// ArgumentOutOfRangeException for any index.
        /// </summary>
        public ArrayAccess(bool append)
        {
            _append = append;
        }

        /// <summary>
        /// Example: for an access built from the index nodes [i, j], this[1] returns the j node.
        /// </summary>
        public TIpTreeNode this[int index]
        {
            get
            {
                return _indexes[index];
            }
        }

        public List<TIpTreeNode> Indexes
        {
            get { return _indexes; }
        }

        public bool Append
        {
            get { return _append; }
        }
    }

    public abstract class TIpArrayNode : TIpTreeNode
    {
        private TIpTreeNode _funcNode;
        private List<ArrayAccess> _arrayAccess;

        public TIpArrayNode(string sourcePath, TToken token, TIpTreeNode funcNode, List<ArrayAccess> arrayAccess) : base(sourcePath, token)
        {
            FuncNode = funcNode;
            _arrayAccess = arrayAccess;
        }

        public TIpTreeNode FuncNode
        {
            get { return _funcNode; }
            private set { _funcNode = value; }
        }


        public List<ArrayAccess> ArrayAccess
        {
            get { return _arrayAccess; }
        }
    }

    public class TIpSetArrayListNode : TIpArrayNode
    {
        private TIpTreeNode _content;

        /// <summary>
        /// Passes null as FuncNode, so FuncNode is null on every TIpSetArrayListNode; the value to
        /// store is in Content instead.
        /// </summary>
        public TIpSetArrayListNode(string SourcePath, TToken token,  List<ArrayAccess> arrayAccess, TIpTreeNode content) : base(SourcePath, token, null, arrayAccess)
        {
            _content = content;
        }

        public override string Name
        {
            get
            {
                return Token.Text;
            }
        }

        public TIpTreeNode Content
        {
            get { return _content; }
        }
    }
}
