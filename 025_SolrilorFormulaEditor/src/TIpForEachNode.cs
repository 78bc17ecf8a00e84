/*
 * Block node that holds an Element node, an Enumerable node, a statement block, four block
 * positions supplied by the caller, and an IsParallel flag. All of them are set once in the
 * constructor and exposed through properties with private setters. Name is not overridden here, so
 * it comes from TIpBlockTreeNode, which returns the token's text.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    public class TIpForEachNode : TIpBlockTreeNode
    {
        private TIpTreeNode _element;
        private TIpTreeNode _enumerable;
        private bool _isParallel;

        public TIpForEachNode(string sourcePath, TToken token, int startBlock, int endBlock,
            int startInnerBlock, int endInnerBlock, TIpTreeNode element, TIpTreeNode enumerable,
            List<TIpTreeNode> block, bool isParallel) : base(sourcePath, token, startBlock, endBlock, startInnerBlock, endInnerBlock, block)
        {
            Element = element;
            Enumerable = enumerable;
            IsParallel = isParallel;
        }

        public TIpTreeNode Element
        {
            get { return _element; }
            private set { _element = value; }
        }

        public TIpTreeNode Enumerable
        {
            get { return _enumerable; }
            private set { _enumerable = value; }
        }

        public bool IsParallel
        {
            get { return _isParallel; }
            private set { _isParallel = value; }
        }
    }
}
