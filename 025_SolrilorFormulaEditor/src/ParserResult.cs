using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
	/// <summary>
	/// Holds everything one parse of a formula produced; each list starts empty, so readers can
	/// iterate without null checks unless a setter assigns null.
	/// </summary>
	public class ParserResult
	{
		List<Parser.ESyntaxError> _errorReferences = new List<Parser.ESyntaxError>();
		Parser.TExprParseResult _result = new Parser.TExprParseResult();
		List<TIpIdentifierTreeNode> _stringList = new List<TIpIdentifierTreeNode>();
		List<TIpFuncTreeNode> _funcList = new List<TIpFuncTreeNode>();
		List<TIpTreeNode> _variables = new List<TIpTreeNode>();
		List<TIpUserFuncTreeNode> _userFuncs = new List<TIpUserFuncTreeNode>();
		List<TIpCallMethodNode> _callStack = new List<TIpCallMethodNode>();
		List<FunctionScope<TIpTreeNode>> _functionScopes = new List<FunctionScope<TIpTreeNode>>();
		Dictionary<string, TIpTreeNode> _globalScope = new Dictionary<string, TIpTreeNode>();
		Dictionary<string, TIpTreeNode> _globalAndLocalScope = new Dictionary<string, TIpTreeNode>();
		
		/// <summary>
		/// Identifies the formula ID
		/// </summary>
		public string FormulaId { get; set; }

		/// <summary>
		/// List with syntax and semantic errors.
		/// </summary>
		public List<Parser.ESyntaxError> ErrorStack
		{
			get { return _errorReferences; }
			set { _errorReferences = value; }
		}

		/// <summary>
		/// Contains Parser result and syntax errors.
		/// </summary>
		public Parser.TExprParseResult Result 
		{
			get { return _result; }
			set { _result = value; }
		}

		/// <summary>
		/// List with parser reference of all string variables in the formula text.
		/// </summary>
		public List<TIpIdentifierTreeNode> StringList
		{
			get { return _stringList; }
			set { _stringList = value; }
		}

		/// <summary>
		/// List with parser reference of all Functions in the formula text.
		/// </summary>
		public List<TIpFuncTreeNode> FuncList
		{
			get { return _funcList; }
			set { _funcList = value; }
		}

		/// <summary>
		/// List with parser reference of all hierarchy string variables in the formula text.
		/// </summary>
		public List<TIpTreeNode> Variables
		{
			get { return _variables; }
			set { _variables = value; }
		}

		/// <summary>
		/// List with parser reference of all used user defined functions in the formula text.
		/// </summary>
		public List<TIpUserFuncTreeNode> UserFuncs
		{
			get { return _userFuncs; }
			set { _userFuncs = value; }
		}

		/// <summary>
		/// List with parser reference of all function calls in the formula text.
		/// </summary>
		public List<TIpCallMethodNode> CallStack
		{
			get { return _callStack; }
			set { _callStack = value; }
		}

		/// <summary>
		/// List with parser reference of all scopes in the formula text.
		/// </summary>
		public List<FunctionScope<TIpTreeNode>> FunctionScopes
		{
			get { return _functionScopes; }
			set { _functionScopes = value; }
		}

		/// <summary>
		/// List with parser reference of all global and local variables in the formula text.
		/// </summary>
		public Dictionary<string, TIpTreeNode> GlobalAndLocalScope
		{
			get { return _globalAndLocalScope; }
			set { _globalAndLocalScope = value; }
		}

		/// <summary>
		/// List with parser reference of all global variables in the formula text.
		/// </summary>
		public Dictionary<string, TIpTreeNode> GlobalScope
		{
			get { return _globalScope; }
			set { _globalScope = value; }
		}

		/// <summary>
		/// Free slot for caller data; Copy never carries it over, so a copy always starts with a
		/// null Tag.
		/// </summary>
		public object Tag { get; set; }

		/// <summary>
		/// Make Copy of current object
		/// </summary>
		public ParserResult Copy()
		{
			// Shallow copy: every list and dictionary is new, so adding or removing entries in the
			// copy leaves this object untouched, but the tree nodes inside are shared, and
			// changing a node shows in both.
			var newResult = new ParserResult();
			newResult.FormulaId = this.FormulaId;
			newResult.CallStack = new List<TIpCallMethodNode>(this.CallStack);
			newResult.ErrorStack = new List<Parser.ESyntaxError>(this.ErrorStack);
			newResult.FunctionScopes = new List<FunctionScope<TIpTreeNode>>(this.FunctionScopes);
			// The new dictionaries take the source's key comparer only if it is passed explicitly;
			// here the default comparer is used.
			newResult.GlobalAndLocalScope = new Dictionary<string, TIpTreeNode>(this.GlobalAndLocalScope);
			newResult.GlobalScope = new Dictionary<string, TIpTreeNode>(this.GlobalScope);
			// Result is assigned, not copied, so both objects point to the same parse result.
			newResult.Result = this.Result;
			newResult.StringList = new List<TIpIdentifierTreeNode>(this.StringList);
			newResult.FuncList = new List<TIpFuncTreeNode>(this.FuncList);
			newResult.Variables = new List<TIpTreeNode>(this.Variables);
			newResult.UserFuncs = new List<TIpUserFuncTreeNode>(this.UserFuncs);

			return newResult;
		}
	}
}
