/*
 * Keeps a registry of formula callback functions per event and parameter string, and lets callers
 * create, save and restore interpreter variable scopes. RegisterFunctionCall checks that the event
 * exists and the callback resolves, then appends it to the list stored under the key
 * "eventName-parameters". DeregisterFunctionCall removes either that whole list or one matching
 * entry. SaveCurrentScope and RestoreSavedScope must be called in that order, on the same thread
 * and with the same scope name, because the stored key joins the name with the managed thread id.
 */
using Solrilor.Plots;
using Solrilor.ScalarTables;
using System;
using System.Collections.Generic;
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Annotations;
using Solrilor.Utils.Services;
using Solrilor.FormulaInterface;
using System.Threading;
using System.Runtime.CompilerServices;
using Solrilor.DataSources;

namespace Solrilor.FormulaEditor
{
    public partial class IpContext : MarshalByRefObject,IIpContext, IDisposable
    {
		/// <summary>
		/// Listed oldest first, so the last entry is the newest runtime version.
		/// </summary>
		public static readonly Version[] RuntimeVersions = new Version[] { new Version("1.0"), new Version("2.0") };

		#region Breakpoint info

		/// <summary>
		/// BreakPoint information.
		/// </summary>
		public class BreakPointInfo
        {
						
			#region Variables
			
			private int _lineNr = 0;
            private string _sourcePath = "";

			#endregion

			#region Constuctor

			/// <summary>
			/// Creates a new Breakpoint Info instance.
			/// </summary>
			/// <param name="lineNr"></param>
			/// <param name="sourcePath"></param>
			public BreakPointInfo(int lineNr, string sourcePath)
            {
                this.LineNr = lineNr;
                this.SourcePath = sourcePath;

            }
			#endregion

			#region Properties

			/// <summary>
			/// Specifies the target linenumber for the manual break.
			/// </summary>
			public int LineNr
            {
                get { return _lineNr; }
                set { _lineNr = value; }
            }

			/// <summary>
			/// Specifies the source file path for this breakpoint.
			/// </summary>
			public string SourcePath
            {
                get { return _sourcePath; }
                set {
					// Together with the "" field default, this keeps SourcePath from ever
					// returning null.
					if(value== null)
					{
						value = "";
					}
					_sourcePath = value; 
				}
            }
			#endregion
		}


		#endregion

		#region TreeNode EventArgs

		/// <summary>
		/// Eventargs of a tree node.
		/// </summary>
		public class TIpTreeNodeEventArgs : EventArgs
        {
			#region Variables

			private TIpTreeNode _node;

			#endregion

			#region Constructor
			/// <summary>
			/// Create a new treenode.
			/// </summary>
			/// <param name="node"></param>
			public TIpTreeNodeEventArgs(TIpTreeNode node)
            {
                _node = node;
            }
			#endregion

			#region Properties
			/// <summary>
			/// Treenode
			/// </summary>
			public TIpTreeNode Node
            {
                get { return this._node; }
            }
			#endregion
		}
		#endregion

		public bool RegisterFunctionCall(string eventName, string parameters, string functionCallback, bool blockFormula)
		{
			// A null parameter string is treated as empty, so null and "" register under the same
			// key. For example, event "Start" gives the key "Start-" in both cases.
			if (parameters == null)
			{
				parameters = "";
			}
			var eventFunction = TraceMath.GetEventFunctions(eventName);
			if (eventFunction.Count == 0)
			{
				throw new NotImplementedException(FormulaEditor.EventFunctionNotFound);
			}
			var meth = GetCallMethod(functionCallback, parameters);
			if (meth == null)
			{
				throw new NotImplementedException(FormulaEditor.CallbackFunctionNotFound);
			}
			var key = $"{eventName}-{parameters}";
			if (!_registeredCallbackFunctions.ContainsKey(key)) 
			{
				var lst = new List<FuncRecCallback>();
				lst.Add(new FuncRecCallback(functionCallback, blockFormula));
				_registeredCallbackFunctions.Add(key, lst);
			}
			else
			{
				// There is no duplicate check. Registering the same callback twice stores it
				// twice.
				_registeredCallbackFunctions[key].Add(new FuncRecCallback(functionCallback, blockFormula));
			}
			return true;
		}


		public bool DeregisterFunctionCall(string eventName, string parameters)
		{
			return DeregisterFunctionCall(eventName, parameters, null);
		}

		public bool DeregisterFunctionCall(string eventName, string parameters, string methodCallback)
		{
			if (parameters == null)
			{
				parameters = "";
			}
			var key = $"{eventName}-{parameters}";
			// With no callback name, every callback registered for this event and parameter pair
			// is dropped at once.
			if (string.IsNullOrEmpty(methodCallback))
			{
				if (_registeredCallbackFunctions.ContainsKey(key))
				{
					_registeredCallbackFunctions.Remove(key);
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				List<FuncRecCallback> lst;
				if (!_registeredCallbackFunctions.TryGetValue(key, out lst))
				{
					return false;
				}
				// The name match ignores case, and only the first match is removed. Any duplicates
				// stay registered.
				var m = lst.Find(item =>  item.FunctionName.Equals(methodCallback, StringComparison.OrdinalIgnoreCase));
				if (m!=null)
				{
					lst.Remove(m);
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		public IScope<IpValue> CreateLocalScope(string scopeName, bool includeCurrentScope, bool assignToCurrentScope)
		{
			// The new scope only sees the current scope's variables when includeCurrentScope is
			// set. Otherwise it has no enclosing scope.
			var scope = new LocalScope<IpValue>(scopeName, includeCurrentScope ? CurrentScope : null);
			if (assignToCurrentScope)
			{
				CurrentScope = scope;
		}
			return scope;
		}

		public void SaveCurrentScope([CallerMemberName]string scopeName = null)
		{
			// The thread id keeps parallel threads that share a caller name apart. For example,
			// method "Calc" on thread 7 is stored as "Calc|7".
			var scopeNameWithId = $"{scopeName}|{Thread.CurrentThread.ManagedThreadId}";
			// Wrapping the current scope means the saved entry's EnclosingScope is the scope to
			// return to later.
			var newScope = new LocalScope<IpValue>(scopeNameWithId, CurrentScope);
			lock(_parallelLock)
			{
				// A second save with the same name on the same thread replaces the first one.
				_savedScopes.CreateOrUpdate(scopeNameWithId, newScope);
		}
		}

		public void RestoreSavedScope([CallerMemberName]string scopeName = null)
		{
			var scopeNameWithId = $"{scopeName}|{Thread.CurrentThread.ManagedThreadId}";
			lock(_parallelLock)
			{
				if (_savedScopes.ContainsKey(scopeNameWithId))
				{
					var savedScope = _savedScopes[scopeNameWithId];
					// Whatever scope is current at restore time is disposed, and the scope that
					// was current at save time becomes current again. The saved entry is kept in
					// _savedScopes, so the same name can be restored again.
					CurrentScope.Dispose();
					CurrentScope = savedScope.EnclosingScope;
				}
				else
				{
					throw new ArgumentException("Does not contain a saved scope. Use first the 'SaveCurrentScope' function.");
				}
			}
		}
	}

    /// <summary>
    /// Context for the interpreter and analyzer. With this context the current assignments
    /// and settings can be used in extern modules.
    /// </summary>
    public partial class IpContext : MarshalByRefObject, IIpContext
    {
        private class CalculationAbortException : Exception
        {
            public CalculationAbortException()
                : base(FormulaEditor.Cancelled)
            {
            }
        }

    }
}
