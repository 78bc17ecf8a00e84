/*
 * Base for tree nodes that own a list of child statements and four positions bounding the block
 * and its inner part. Setting the child list, including through the constructor, makes this node
 * the Parent of every child, so each child can reach its enclosing block. Subclasses that pass -1
 * for all four positions leave them unset. HeaderCollapsed and StepOut are held here only for
 * callers to read and write, and Name comes from the token's text.
 */
using Solrilor.FormulaInterface;

namespace Solrilor.FormulaEditor
{
    using System.Collections.Generic;

    public abstract class TIpBlockTreeNode : TIpTreeNode
    {

        private int _StartBlock;
        private int _EndBlock;
        private string _HeaderCollapsed;
        private bool _StepOut;
        private List<TIpTreeNode> _block;
        private int _startInnerBlock;
        private int _endInnerBlock;

        public TIpBlockTreeNode(string sourcePath, TToken token, int startBlock, int endBlock, int startInnerBlock, int endInnerBlock, List<TIpTreeNode> block) : base(sourcePath, token)
        {
            this.Block = block;
            this.StartBlock = startBlock;
            this.EndBlock = endBlock;
            this.StartInnerBlock = startInnerBlock;
            this.EndInnerBlock = endInnerBlock;
        }

        public int StartBlock
        {
            get
            {
                return _StartBlock;
            }
            set
            {
                _StartBlock = value;
            }
        }

        public int EndBlock
        {
            get
            {
                return _EndBlock;
            }
            set
            {
                _EndBlock = value;
            }
        }

        public int StartInnerBlock
        {
            get { return _startInnerBlock; }
            set { _startInnerBlock = value; }
        }

        public int EndInnerBlock
        {
            get { return _endInnerBlock; }
            set { _endInnerBlock = value; }
        }

        public override string Name
        {
            get
            {
                return Token.Text;
            }
        }

        public string HeaderCollapsed
        {
            get
            {
                return _HeaderCollapsed;
            }
            set
            {
                _HeaderCollapsed = value;
            }
        }

        public bool StepOut
        {
            get { return _StepOut; }
            set { _StepOut = value; }
        }

        public List<TIpTreeNode> Block
        {
            get { return _block; }
            set 
            {
                // A null list is stored as it is, with no parents set. A list handed to two nodes
                // ends up with its children parented to whichever node set it last.
                if (value != null)
                {
                    foreach (TIpTreeNode b in value)
                    {
                        b.Parent = this;
                    }
                }
                _block = value; 
            }
        }

        /// <summary>
        /// True by default; the else, else-if and catch nodes override it to false.
        /// </summary>
        public virtual bool ContainsEndToken
        {
            get { return true; }
        }
    }
}
