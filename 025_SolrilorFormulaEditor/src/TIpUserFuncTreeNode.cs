/*
 * Call node linked to a TIpCallMethodNode passed by reference, built either from argument nodes or
 * from already computed IpValue arguments. The value form leaves Args empty and fills
 * InjectedArgs, which makes IsCallback true once at least one value is given. Parameters and Block
 * read straight through to the linked method, while NArgs falls back to the argument-node count
 * only when no method is linked.
 */
namespace Solrilor.FormulaEditor
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using Solrilor.FormulaInterface;

    public class TIpUserFuncTreeNode : TIpTreeNode
    {
        protected string name;
        protected List<TIpTreeNode> args;
        private TIpCallMethodNode _method;
        private List<IpValue> injectedArgs = new List<IpValue>();

        /// <summary>
        /// The ref parameter is only read, so reassigning the caller's variable afterwards does not
        /// change the stored method.
        /// </summary>
        public TIpUserFuncTreeNode(string SourcePath, TToken token, string name, IEnumerable<TIpTreeNode> args, ref TIpCallMethodNode method)
            : base(SourcePath, token)
        {
            this.name = name;
            this.args = (args == null) ? new List<TIpTreeNode>() : new List<TIpTreeNode>(args);
            _method = method;
        }

        public TIpUserFuncTreeNode(string SourcePath, TToken token, string name, IEnumerable<IpValue> args, ref TIpCallMethodNode method)
            : base(SourcePath, token)
        {
            this.name = name;
            // This constructor fills only the injected values, so args starts out empty.
            this.args = new List<TIpTreeNode>();
            this.InjectedArgs = (args == null) ? new List<IpValue>() : new List<IpValue>(args);
            _method = method;
        }

        public override string Name
        {
            get
            {
                return name;
            }
        }

        public List<string> Parameters
        {
            get
            {
                // Needs a linked method: with a null method this throws, whereas NArgs falls back
                // to the argument count.
                return _method.Parameters;
            }
        }

        public override int NArgs
        {
            get
            {
                if (_method == null)
                {
                    return args.Count;
                }
                // Example: a linked registered function whose parameter string has three letters
                // gives 3, even if only two argument nodes were passed.
                return _method.NArgs;
            }
        }

        public override ReadOnlyCollection<TIpTreeNode> Args
        {
            get
            {
                return new ReadOnlyCollection<TIpTreeNode>(args);
            }
        }

        public List<TIpTreeNode> Block
        {
            get
            {
                return _method.Block;
            }
        }

        public TIpCallMethodNode Method
        {
            get
            {
                return _method;
            }
        }

        public List<IpValue> InjectedArgs
        {
            get { return injectedArgs; }
            set { injectedArgs = value; }
        }

        public bool IsCallback
        {
            // An empty value sequence, or null, gives zero injected values and so counts as not a
            // callback.
            get { return this.InjectedArgs.Count > 0; }
        }
    }
}
