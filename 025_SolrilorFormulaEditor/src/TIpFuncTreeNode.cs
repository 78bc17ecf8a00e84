/*
 * Expression node for a call by name with a list of argument nodes. Both constructors copy the
 * given arguments into a fresh list, so later changes to the caller's array or sequence do not
 * reach this node, and a null argument set becomes an empty list. Args wraps that list read-only,
 * and NArgs is its count.
 */
namespace Solrilor.FormulaEditor
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class TIpFuncTreeNode : TIpTreeNode
    {
        protected string funcName;
        protected List<TIpTreeNode> args;

        public TIpFuncTreeNode(string SourcePath, TToken token, string name, params TIpTreeNode[] args) : base(SourcePath, token)
        {
            funcName = name;
            // A params array is null only when null is passed explicitly; a call with no arguments
            // gives an empty array instead.
            if (args == null)
            {
                this.args = new List<TIpTreeNode>();
            }
            else
            {
                this.args = new List<TIpTreeNode>(args);
            }
        }

        public TIpFuncTreeNode(string SourcePath, TToken token, string name, IEnumerable<TIpTreeNode> args) : base(SourcePath, token)
        {
            funcName = name;
            if (args == null)
            {
                this.args = new List<TIpTreeNode>();
            }
            else
            {
                this.args = new List<TIpTreeNode>(args);
            }
        }

        public override string Name
        {
            get
            {
                return funcName;
            }
        }

        public override int NArgs
        {
            get
            {
                return args.Count;
            }
        }

        public override ReadOnlyCollection<TIpTreeNode> Args
        {
            get
            {
                return new ReadOnlyCollection<TIpTreeNode>(args);
            }
        }
    }
}
