/*
 * Block node holding an initial assignment node, a NumberOrVariable node and an optional step
 * node, along with the statement block and four block positions supplied by the caller. The two
 * constructors differ only in the step: the shorter one leaves Step null, so code that reads Step
 * must handle that case. IsParallel defaults to false and, unlike the other fields, stays publicly
 * settable after construction.
 */
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{

    public class TIpForLoopNodeVBA : TIpBlockTreeNode
    {
        private TIpAssignmentTreeNode _assignment;

        private TIpTreeNode _NumberOrVariable;

        private TIpTreeNode _step;

        private bool _IsParallel;
        
        public TIpForLoopNodeVBA(string SourcePath, TToken token, TIpAssignmentTreeNode assignment,TIpTreeNode NumberOrVariable,  List<TIpTreeNode> block, int StartBlock, int EndBlock, int startInnerBlock, int  endInnerBlock, bool IsParallel = false)
            : base(SourcePath, token, StartBlock, EndBlock, startInnerBlock, endInnerBlock, block)
        {
            _assignment = assignment;
            _NumberOrVariable = NumberOrVariable;
            this.IsParallel = IsParallel;
        }

        /// <summary>
        /// Same as the shorter constructor except that the step is stored; passing null here gives
        /// the same node as the shorter form.
        /// </summary>
        public TIpForLoopNodeVBA(string SourcePath, TToken token, TIpAssignmentTreeNode assignment, TIpTreeNode NumberOrVariable, TIpTreeNode step, List<TIpTreeNode> block, int StartBlock, int EndBlock, int startInnerBlock, int endInnerBlock, bool IsParallel = false)
            : base(SourcePath, token, StartBlock, EndBlock, startInnerBlock, endInnerBlock, block)
        {
            _assignment = assignment;
            _NumberOrVariable = NumberOrVariable;
            _step = step;
            this.IsParallel = IsParallel;
        }

        public bool IsParallel
        {
            get { return _IsParallel; }
            set { _IsParallel = value; }
        }

        public TIpAssignmentTreeNode Assignment
        {
            get
            {
                return _assignment;
            }
        }

        public TIpTreeNode NumberOrVariable
        {
            get
            {
                return _NumberOrVariable;
            }
        }

        /// <summary>
        /// Null when the node came from the constructor without a step argument.
        /// </summary>
        public TIpTreeNode Step
        {
            get
            {
                return _step;
            }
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
