using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Solrilor.Utils.Collections;

namespace Solrilor.FormulaEditor
{
	#region Base Node

	/// <summary>
	/// Base class for the synatx tree nodes.
	/// </summary>
	public abstract class TIpTreeNode
    {
		#region Variables

		private TIpTreeNode _parent = null;
        private string _sourcePath = "";
        /// <summary>
        /// Every node gets its own metadata container, so MetaData never returns null.
        /// </summary>
        private MetaDataContainer _metaData = new MetaDataContainer();
        private TToken _token;
        private int _tokenPos;
        private int _tokenLen;
        private string _assignmentVariable;
		private bool _evaluated = false;


		//DIrektrem Variablenzugriff - Optimiert
		private Dictionary<string, object> _cachedEvaluationVariables = new Dictionary<string, object>();

		#endregion

		#region Constructor

		/// <summary>
		/// Create a new basic syntax tree node.
		/// </summary>
		/// <param name="sourcePath">Relative source path.</param>
		public TIpTreeNode(string sourcePath)
        {
            SourcePath = sourcePath;
        }

		/// <summary>
		/// Create a new tree basic syntax tree node.
		/// </summary>
		/// <param name="sourcePath">Relative source path</param>
		/// <param name="token">Used token in the parser.</param>
		public TIpTreeNode(string sourcePath, TToken token)
            : this(sourcePath)
        {
            // The token may be null for nodes built by the parser itself; the position then stays
            // at 0 with length 0.
            this._token = token;

            /*
			 * Workaround, hier sollen auch selbst generierte Tokens, also Tokens die den Ursprung im Parser haben 
			 * keine Fehleranzeigen hinterlassen. Dies passiert wenn beim auf das Handeln von Extra Buildern, also zB 
			 * TIpFunctionBuilder 
			 */
            if (token != null)
            { 
                // Start position and length come from the token and are used when errors are
                // marked in the editor.
                SetPos(token.Start, token.Length);
            }
			
		}

		#endregion

		#region Abstract and virtual members

		/// <summary>
		/// Abstract display name of this tree node.
		/// </summary>
		public abstract string Name { get; }
		#endregion

		#region Meta data

		/// <summary>
		/// Meta Data conatainer
		/// </summary>
		public dynamic MetaData
        {
            get { return this._metaData; }
        }
		#endregion

		#region Properties


		/// <summary>
		/// Gets or Sets parent nodes of this tree node.
		/// </summary>
		public TIpTreeNode Parent
        {
            get { return this._parent; }
            set { this._parent = value; }
        }

		/// <summary>
		/// Used token when creating this tree node.
		/// </summary>
		public TToken Token
        {
            get { return this._token; }
            set { this._token = value; }
        }

		/// <summary>
		/// Current line number of the executed masurement formula
		/// </summary>
		public int LineNr
        {
            get {
                // Returns -1 when the node has no token.
                if (this.Token != null)
                    return this.Token.Line;
                else
                    return -1; /*This should not happen ever*/
                
            }
        }

		/// <summary>
		/// Node start position in the code editor.
		/// </summary>
		public int NodeStart
        {
            get { return this._tokenPos; }
        }

		/// <summary>
		/// End of the node in the code editor.
		/// </summary>
		public int NodeEnd
        {
            // End is exclusive: start 10 and length 4 give 14.
            get { return this.NodeStart + this.NodeLength; }
        }

		/// <summary>
		/// Right count of characters of the node.
		/// </summary>
		public int NodeLength
        {
            get { return this._tokenLen; }
        }


		/// <summary>
		/// Number of arguments of the node. For everything other than functions it should return 0.
		/// </summary>
		public virtual int NArgs
        {
            get { return 0; }
        }

		/// <summary>
		/// Returns the parameters of a function as a readonly list.
		/// </summary>
		public virtual ReadOnlyCollection<TIpTreeNode> Args
        {
            // The base returns a new empty list on each call; nodes with arguments override it.
            get { return new ReadOnlyCollection<TIpTreeNode>(new TIpTreeNode[] { }); }
        }

		/// <summary>
		/// Code path of this tree node.
		/// </summary>
		public string SourcePath
        {
            get
            {
                return this._sourcePath;
            }
            private set
            {
                // A null path becomes empty, so SourcePath never returns null.
                if (value == null)
                {
                    value = "";
                }

                this._sourcePath = value;
            }
        }

		/// <summary>
		/// Package variable which is return by the parse class IpParser. 
		/// </summary>
		public string AssignmentVariable
        {
            get { return this._assignmentVariable; }
            set { _assignmentVariable = value; }
		}

		/// <summary>
		/// This is a pseudo function to indicate a cached member. 
		/// </summary>
		public bool Evaluated
		{
			get { return _evaluated; }
			set { _evaluated = value; }
		}

		/// <summary>
		/// Gets or sets variables which were touched by the Next() method.
		/// </summary>
		public Dictionary<string, object> CachedEvaluationVariables
		{
			get { return _cachedEvaluationVariables; }
			// Private setter: callers change the dictionary contents, never the instance.
			private set { _cachedEvaluationVariables = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Sets the position which is displayed in the log when printing errors etc. This position is also used by the Laufzeitanalyse 
		/// to mark themn important.
		/// </summary>
		/// <param name="pos">Text start position.</param>
		/// <param name="len">Text lenght.</param>
		public void SetPos(int pos, int len)
        {
            // Overrides the position taken from the token; nothing checks that it is consistent
            // with the token.
            this._tokenPos = pos;
            this._tokenLen = len;
        }

		/// <summary>
		/// Checks the posiibility to execute the arguments for a specific container context.
		/// </summary>
		/// <param name="context"></param>
		public virtual void CheckArgumentTypes(IpContext context)
        {
			
        }

		/// <summary>
		/// Display name of the tree node.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			// Example: "x -> LineNr: 3 TokenPos: 10 TokenLen: 1".
			return Name + " -> LineNr: " + this.LineNr.ToString()
				+ " TokenPos: " + NodeStart.ToString() + " TokenLen: " + NodeLength.ToString();
		}
		#endregion
	}
	#endregion

	#region Empty Node

	/// <summary>
	/// Container node which does nothing.
	/// </summary>
	public class TIpTreeNodeEmpty : TIpTreeNode
	{
		#region Constructor

		/// <summary>
		/// Creates a container node to return a specified token, which has no continous structure.
		/// </summary>
		/// <param name="SourcePath"></param>
		/// <param name="token"></param>
		public TIpTreeNodeEmpty(string SourcePath, TToken token) : base(SourcePath, token)
		{
			
		}
		#endregion

		#region Properties
		/// <summary>
		/// Renders the current token
		/// </summary>
		public override string Name
        {
            // Throws when the node was built with a null token.
            get { return this.Token.ToString(); }
        }
		#endregion
	}
	#endregion

	#region Const Nodes

	/// <summary>
	/// Double constant
	/// </summary>
	public class TIpConstTreeNode : TIpTreeNode
    {
        #region Variables		
		protected double value;
		#endregion

		#region Constructor

		/// <summary>
		/// 
		/// </summary>
		/// <param name="SourcePath"></param>
		/// <param name="value"></param>
		public TIpConstTreeNode(string SourcePath, double value) : base(SourcePath)
        {
            this.value = value;
        }

		/// <summary>
		/// 
		/// </summary>
		/// <param name="SourcePath"></param>
		/// <param name="token"></param>
		/// <param name="value"></param>
		public TIpConstTreeNode(string SourcePath, TToken token, double value) : base(SourcePath, token)
        {
            this.value = value;
        }
		#endregion

		#region Properties

		/// <summary>
		/// Returns the constant.
		/// </summary>
		public double Value
        {
            get { return this.value; }
        }

		/// <summary>
		/// Renders the value.
		/// Precision: 14
		/// </summary>
		public override string Name
        {
            // "g14" prints at most 14 significant digits, so values that differ only beyond that
            // render the same.
            get { return this.value.ToString("g14"); }
        }
		#endregion
	}


    /// <summary>
    /// Double constant
    /// </summary>
    public class TIpConstComplexTreeNode : TIpTreeNode
    {
        #region Variables		
        protected double value;
        #endregion

        #region Constructor

        /// <summary>
        /// 
        /// </summary>
        /// <param name="SourcePath"></param>
        /// <param name="token"></param>
        /// <param name="value"></param>
        public TIpConstComplexTreeNode(string SourcePath, TToken token, double value) : base(SourcePath, token)
        {
            this.value = value;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Returns the constant.
        /// </summary>
        public double Value
        {
            get { return this.value; }
        }

        /// <summary>
        /// Renders the value.
        /// Precision: 14
        /// </summary>
        public override string Name
        {
            // Prints at most 14 significant digits, as the real constant node does.
            get { return this.value.ToString("g14"); }
        }
        #endregion
    }
	#endregion

	#region AssignmentNode

	/// <summary>
	/// Assignment node.
	/// </summary>
	public class TIpAssignmentTreeNode : TIpTreeNode
	{
		#region Variables

		private TIpVarTreeNode _LeftVariableNode;
		private TIpTreeNode _RightNode;
		#endregion

		#region Constructor

		/// <summary>
		/// Assignment tree node.
		/// </summary>
		/// <param name="SourcePath"></param>
		/// <param name="IdentOrEqualToken"></param>
		/// <param name="LeftVariableNode"></param>
		/// <param name="RightNode"></param>
		public TIpAssignmentTreeNode(string SourcePath, TToken IdentOrEqualToken, TIpVarTreeNode LeftVariableNode, TIpTreeNode RightNode)
			: base(SourcePath, IdentOrEqualToken)
		{
			this._LeftVariableNode = LeftVariableNode;
			this._RightNode = RightNode;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Renders the token.
		/// </summary>
		public override string Name
		{
			get { return this.Token.ToString(); }
		}


		/// <summary>
		/// States a assignment or V.
		/// </summary>
		public bool HasAssignment
		{
			// A null right side means a declaration with no assigned value.
			get
			{
				if (this.RightNode == null)
				{
					return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Variable tree node on the left side.
		/// </summary>
		public TIpVarTreeNode LeftVariableNode
		{
			get { return this._LeftVariableNode; }
		}

		/// <summary>
		/// Assignment to a variable comes on the right side.
		/// </summary>
		public TIpTreeNode RightNode
		{
			get { return this._RightNode; }
		}
		#endregion
	}
	#endregion

	#region Equalityity Nodes

	/// <summary>
	/// Tree node for equality: Is ==  or !=
	/// </summary>
	public class TIpConditionTreeNode : TIpTreeNode
	{
		#region Variables

		private bool _IsVBANode = false;
		private TIpTreeNode _left = null;
		private TIpTreeNode _right = null;
		#endregion

		#region Constructor
		/// <summary>
		/// Ceates an tree node for a equality comparison.
		/// </summary>
		/// <param name="SourcePath">Relative source path.</param>
		/// <param name="token"></param>
		/// <param name="left">Left equality node.</param>
		/// <param name="right">Right equality node.</param>
		public TIpConditionTreeNode(string SourcePath, TToken ConditionToken, TIpTreeNode left, TIpTreeNode right)
			: base(SourcePath, ConditionToken)
		{
			this._left = left;
			this._right = right;
		}

		/// <summary>
		/// Creates an tree node for a equality comparison. 
		/// With VBA habit.
		/// </summary>
		/// <param name="SourcePath"></param>
		/// <param name="token"></param>
		/// <param name="left"></param>
		/// <param name="right"></param>
		/// <param name="IsVBA"></param>
		public TIpConditionTreeNode(string SourcePath, TToken ConditionToken, TIpTreeNode left, TIpTreeNode right, bool IsVBA)
			: this(SourcePath, ConditionToken, left, right)
		{
			this._IsVBANode = IsVBA;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Renders the token.
		/// </summary>
		public override string Name
		{
			get { return this.Token.ToString(); }
		}

		/// <summary>
		/// Left assignment node.
		/// </summary>
		public TIpTreeNode LeftNode
		{
			get { return this._left; }
		}

		/// <summary>
		/// Right assignment node.
		/// </summary>
		public TIpTreeNode RightNode
		{
			get { return this._right; }
		}

		/// <summary>
		/// States if the node is a VBA node.
		/// </summary>
		public bool IsVBA
		{
            get { return this._IsVBANode; }
		}
		#endregion
	}
	#endregion

	#region Not Node

	/// <summary>
	/// Not expression.
	/// </summary>
	public class TIpNotTreeNode : TIpTreeNode
	{
		#region Variables

		private TIpTreeNode _right;
		#endregion

		#region Constructor

		/// <summary>
		/// Creates an empty not tree node.
		/// </summary>
		/// <param name="sourcePath"></param>
		/// <param name="token"></param>
		public TIpNotTreeNode(string sourcePath, TToken token)
			: base(sourcePath, token)
		{
			
		}

		/// <summary>
		/// Creates a not tree node.
		/// </summary>
		/// <param name="sourcePath"></param>
		/// <param name="notToken"></param>
		/// <param name="right"></param>
		public TIpNotTreeNode(string sourcePath, TToken notToken, TIpTreeNode right) : this(sourcePath, notToken)
		{	
			this._right = right;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the tree node of this not expression.
		/// </summary>
		public TIpTreeNode RightNode
		{
			get {
				return this._right;
			}
			set
			{
				this._right = value;
			}
		}

		/// <summary>
		/// Renders the token.
		/// </summary>
		public override string Name
        {
            // Uses the token's raw text and not ToString(); a null token throws.
            get { return this.Token.Text; }
        }
		#endregion
	}
	#endregion

	#region Concat Nodes

	/// <summary>
	/// Or conntect two expressions.
	/// </summary>
	public class TIpOrTreeNode : TIpTreeNode
    {
        private TIpTreeNode _left = null;
		private TIpTreeNode _right = null;	
		
		/// <summary>
		/// Left tree node of the or expression.
		/// </summary>
		public TIpTreeNode LeftNode
        {
            get { return this._left; }
            set { this._left = value; }
        }

		/// <summary>
		/// Right tree node of the or expression.
		/// </summary>
        public TIpTreeNode RightNode
        {
            get { return this._right; }
            set { this._right = value; }
        }

		/// <summary>
		/// Creates an empty or node.
		/// </summary>
		/// <param name="sourcePath"></param>
		/// <param name="token"></param>
		public TIpOrTreeNode(string sourcePath, TToken token)
			: base(sourcePath, token)
		{
			
		}

		/// <summary>
		/// Renders the token.
		/// </summary>
		public override string Name
        {
            // A null token throws here.
            get { return this.Token.Text; }
        }

		/// <summary>
		/// Creates a new or tree node.
		/// </summary>
		/// <param name="sourcePath"></param>
		/// <param name="disjunctionToken"></param>
		/// <param name="left"></param>
		/// <param name="right"></param>
		public TIpOrTreeNode(string sourcePath, TToken disjunctionToken, TIpTreeNode left, TIpTreeNode right)
            : base(sourcePath, disjunctionToken)
        {
            this._left = left;
            this._right = right;
        }
    }

	/// <summary>
	/// And concat.
	/// </summary>
	public class TIpAndTreeNode : TIpTreeNode
    {
        private TIpTreeNode _left = null;
		private TIpTreeNode _right = null;

		/// <summary>
		/// Left tree node of the and expression.
		/// </summary>
		public TIpTreeNode LeftNode
        {
            get { return this._left; }
            set { this._left = value; }
        }

		/// <summary>
		/// Right tree node of the and expression.
		/// </summary>
        public TIpTreeNode RightNode
        {
            get { return this._right; }
            set { this._right = value; }
        }


		/// <summary>
		/// Creates an empty and tree node.
		/// </summary>
		/// <param name="sourcePath"></param>
		/// <param name="token"></param>
		public TIpAndTreeNode(string sourcePath, TToken token)
			: base(sourcePath, token)
		{
			
		}

		/// <summary>
		/// Renders the token.
		/// </summary>
		public override string Name
        {
            // A null token throws here.
            get { return this.Token.Text; }
        }

		/// <summary>
		/// Creates an and tree node.
		/// </summary>
		/// <param name="sourcePath"></param>
		/// <param name="conjunctionToken"></param>
		/// <param name="left"></param>
		/// <param name="right"></param>
		public TIpAndTreeNode(string sourcePath, TToken conjunctionToken, TIpTreeNode left, TIpTreeNode right)
            : base(sourcePath, conjunctionToken)
        {
            this._left = left;
            this._right = right;
        }
    }
	#endregion

	#region Increment and Decrement

	/// <summary>
	/// Increment expression.
	/// </summary>
	public class TIpIncrementTreeNode : TIpTreeNode
    {
        private TIpVarTreeNode _VariableNode;
		
		/// <summary>
		/// Renders the token.
		/// </summary>
		public override string Name
        {
            get { return this.Token.ToString(); }
        }

		/// <summary>
		/// Variable of the increment tree node.
		/// </summary>
        public TIpVarTreeNode VariableNode
        {
            get { return this._VariableNode; }
        }

		/// <summary>
		/// Post increment: some_variable++
		/// </summary>
		/// <param name="SourcePath"></param>
		/// <param name="LeftToken"></param>
		/// <param name="RightVariableNode"></param>
		public TIpIncrementTreeNode(string SourcePath, TToken LeftToken, TIpVarTreeNode RightVariableNode) : base(SourcePath, LeftToken)
        {
            // The node's position comes from the operator token that precedes the variable.
            this._VariableNode = RightVariableNode;
        }
		
		/// <summary>
		/// Pre increment: ++some_variable.
		/// </summary>
		/// <param name="SourcePath"></param>
		/// <param name="LeftVariableNode"></param>
		/// <param name="RightToken"></param>
		public TIpIncrementTreeNode(string SourcePath, TIpVarTreeNode LeftVariableNode, TToken RightToken) : base(SourcePath, RightToken)
        {
            // The node's position comes from the operator token that follows the variable.
            this._VariableNode = LeftVariableNode;
        }
    }

	/// <summary>
	/// Decrement expression.
	/// </summary>
	public class TIpDecrementTreeNode : TIpTreeNode
    {
        private TIpVarTreeNode _VariableNode;
		
		/// <summary>
		/// Renders the token.
		/// </summary>
		public override string Name
        {
            get { return this.Token.ToString(); }
        }

		/// <summary>
		/// Variable of the decrement expression tree node.
		/// </summary>
        public TIpVarTreeNode VariableNode
        {
            get { return this._VariableNode; }
        }

		/// <summary>
		/// Post decrement: some_variable--
		/// </summary>
		/// <param name="SourcePath"></param>
		/// <param name="LeftToken"></param>
		/// <param name="RightVariableNode"></param>
		public TIpDecrementTreeNode(string SourcePath, TToken LeftToken, TIpVarTreeNode RightVariableNode) : base(SourcePath, LeftToken)
        {
            // The node's position comes from the operator token that precedes the variable.
            this._VariableNode = RightVariableNode;
        }

		/// <summary>
		/// Pre decrement: --some_variable.
		/// </summary>
		/// <param name="SourcePath"></param>
		/// <param name="LeftVariableNode"></param>
		/// <param name="RightToken"></param>
		public TIpDecrementTreeNode(string SourcePath, TIpVarTreeNode LeftVariableNode, TToken RightToken) : base(SourcePath, RightToken)
        {
            // The node's position comes from the operator token that follows the variable.
            this._VariableNode = LeftVariableNode;
        }
    }
	#endregion

	#region Var Node

	/// <summary>
	/// Variable tree node.
	/// </summary>
	public class TIpVarTreeNode : TIpTreeNode
    {
        #region Variables
        protected string name;


		#endregion

		#region Constructor

		/// <summary>
		/// Create  new variable tree node
		/// </summary>
		/// <param name="SourcePath">Source path</param>
		/// <param name="name">Variable name</param>
		/// <param name="token">Used token to create the variable.</param>
		public TIpVarTreeNode(string SourcePath, string name, TToken token) : base(SourcePath, token)
        {
            this.name = name;
        }

		/// <summary>
		/// Creates an empty variable node.
		/// </summary>
		/// <param name="SourcePath">Source path</param>
		/// <param name="token">Used token to create the variable.</param>
		public TIpVarTreeNode(string SourcePath, TToken token)
            : base(SourcePath, token)
        {
            // The token must not be null, because the name is read from its ToString().
            this.name = token.ToString();
        }
		#endregion

		#region Properties

		/// <summary>
		/// Name of the variable tree node.
		/// </summary>
		public override string Name
        {
            get { return this.name; }
        }
		#endregion
	}
	#endregion
}
