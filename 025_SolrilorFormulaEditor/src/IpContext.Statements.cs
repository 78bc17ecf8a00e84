/*
 * Interprets one parsed statement tree node at a time. Evaluate picks the branch by node type and
 * handles assignments, element writes into arrays, lists and dictionaries, for and for-each loops
 * (sequential or parallel), do/while loops, if chains, function calls, runtime checks, region,
 * lock and try/catch nodes. EvaluateBlock runs a node list through Evaluate in order and stops
 * when BreakStmt reports the _shouldBreakStmt flag; break and exit-for nodes set that flag, and
 * loops clear it with BreakStmt(true). Loops and try blocks swap CurrentScope and put the saved
 * scope back afterwards, and the parallel loops build each worker's scope under _parallelLock.
 * Conditions go through the EvaluateCond overloads, which recurse over or, and and not nodes.
 * EvaluateCondition is an entry point that seeds the global symbol table with known values and
 * stores any error in ErrorException instead of throwing it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting;

using Solrilor.FormulaInterface;
using Solrilor.SignalProcessing;
using Solrilor.Utils.Collections;

namespace Solrilor.FormulaEditor
{
	public partial class IpContext : MarshalByRefObject, IIpContext, IDisposable
	{
		/// <summary>
		/// Stores the node as _currentTreeNode and dispatches on its runtime type; a type that
		/// matches no branch throws InvalidOperationException. When a branch finishes without
		/// throwing or returning early, the method closes disposables if AlwaysCloseFiles is set
		/// and then reports progress.
		/// </summary>
		public void Evaluate(TIpTreeNode node)
		{
			this._currentTreeNode = node;

			// Is Statement Node => evaluate
			if (node is TIpStmtTreeNode)
			{
				// evaluate expression
				TIpStmtTreeNode tn = (TIpStmtTreeNode)node;

				CheckForDebug(tn);

				bool makeGlobal = false;

				string s_name = tn.Name;
				string s_unit = tn.UnitStr;

				TIpTreeNode tnExpr = tn.Expr;
				// Argument types are checked against this context before anything is evaluated, so
				// a type error is raised before the expression can have side effects.
				tnExpr.CheckArgumentTypes(this);

				try
				{
					IpValue val = EvaluateNode(s_name, tnExpr);
					// if no assignment should take place (e.g. constants), skip the addition of the variables
					if (val == null)
					{
						// A null result becomes a NaN value so that the unit lookup and operator
						// steps below still have an object to work on.
						val = new IpValue(Double.NaN);
					}
					else
					{
						val.AssignmentVariable = s_name;
					}
					// When the evaluated value carries CreateVariableName, that name replaces the
					// statement's target name and its VariableUseGlobalScope flag picks the scope;
					// compound operators below then read that replaced name.
					if (val != null && !String.IsNullOrEmpty(val.CreateVariableName))
					{
						s_name = val.CreateVariableName;
						makeGlobal = val.VariableUseGlobalScope;
					}

					// A unit written on the statement takes precedence; the value's own unit is
					// used only when the statement gives none.
					if (String.IsNullOrEmpty(s_unit))
						s_unit = val.Unit;

					// For compound operators, PrepareForExpressionOperator supplies the current
					// value of the target and the IpValue operator combines it with the new value;
					// for example, with x holding 3, "x += 2" stores 5. An operator string that
					// matches none of the listed cases throws NotImplementedException.
					if (tn.ExpressionOperator == "=")
					{
						// nothing to do
					}
					else if (tn.ExpressionOperator == "+=")
					{
						IpValue left = PrepareForExpressionOperator(node, s_name);
						val = left + val;
					}
					else if (tn.ExpressionOperator == "-=")
					{
						IpValue left = PrepareForExpressionOperator(node, s_name);
						val = left - val;
					}
					else if (tn.ExpressionOperator == "*=")
					{
						IpValue left = PrepareForExpressionOperator(node, s_name);
						val = left * val;
					}
					else if (tn.ExpressionOperator == "/=")
					{
						IpValue left = PrepareForExpressionOperator(node, s_name);
						val = left / val;
					}
					else if (tn.ExpressionOperator == "%=")
					{
						IpValue left = PrepareForExpressionOperator(node, s_name);
						val = left % val;
					}
					else if (tn.ExpressionOperator == "^=")
					{
						IpValue left = PrepareForExpressionOperator(node, s_name);
						val = left ^ val;
					}
					else
					{
						throw new NotImplementedException($"Expression operator '{tn.ExpressionOperator}' not supported yet");
					}

					// Reference statements are handed to Functions.SetReference as the name, false
					// and the value; they are not placed in a scope by this method.
					if (tn.IsReference)
					{
						Solrilor.DataSources.ReferenceManager.Instance.FindReference(s_name);
						Functions.SetReference(this, s_name, s_unit, new IpValue[] { s_name, false, val });
					}
					else
					{

                        // CreateVariableName and VariableUseGlobalScope are cleared on the stored
                        // value, so the redirect flags from this evaluation are not stored with
                        // the variable.
                        IpValue result = EvaluateExpressionResultType(val, s_name, s_unit, tn.IsConstant);
						result.CreateVariableName = "";
						result.VariableUseGlobalScope = false;

						// The stored symbol goes to GlobalScope only when the value asked for
						// global scope; otherwise it goes to the scope active at this moment,
						// which may be a loop or parallel worker scope.
						if (makeGlobal)
						{
							GlobalScope.DefineSymbol(result.Name, result);
						}
						else
						{
							CurrentScope.DefineSymbol(result.Name, result);
						}
						CheckForUpdate(result);
					}
				}
				catch (CalculationAbortException)
				{
					// An aborted calculation ends only this statement, without raising an error,
					// and returns before the AlwaysCloseFiles and ReportProgress steps at the end
					// of the method.
					return;
				}
			}

			// Is it set value node => evaluate
			else if (node is TIpSetArrayListNode)
			{
				TIpSetArrayListNode tn = (TIpSetArrayListNode)node;
				CheckForDebug(tn);

				// The right-hand content is evaluated before the target container, then
				// EvaluateArrayAccessVar resolves the container and returns the evaluated index
				// values through ipAccessValues.
				IpValue val = EvaluateNode(tn.Content);

				IpValue[] ipAccessValues;
				var array = EvaluateArrayAccessVar(tn, true, out ipAccessValues);


				// Complex arrays take complex values or plain numbers; only the first index is
				// used, and the stored element is built from the value's real and imaginary parts.
				if (array.IsComplexArray)
				{

					var arr = array.ComplexArray;

					if (!val.IsComplex && !val.IsNumber) { throw new Parser.EEvalError(FormulaEditor.MixedDataTypes, tn.LineNr, tn.NodeStart, tn.NodeLength, tn.SourcePath); }

					arr[ipAccessValues[0].IntValue] = new System.Numerics.Complex(val.Real, val.Imaginary);
				}
				else if (array.IsDoubleArray)
				{

					// Double arrays accept only numbers, and string arrays only strings; a
					// mismatch raises MixedDataTypes at the statement's position. Both use only
					// the first index.
					var arr = (SignalProcessing.VirtualArray.VirtualArray<double>)array.Value;

					if (!val.IsNumber) { throw new Parser.EEvalError(FormulaEditor.MixedDataTypes, tn.LineNr, tn.NodeStart, tn.NodeLength, tn.SourcePath); }

					arr[ipAccessValues[0].IntValue] = val.DoubleValue;
				}
				else if (array.IsStringArray)
				{

					var arr = (SignalProcessing.VirtualArray.VirtualArray<string>)array.Value;

					if (!val.IsString) { throw new Parser.EEvalError(FormulaEditor.MixedDataTypes, tn.LineNr, tn.NodeStart, tn.NodeLength, tn.SourcePath); }

					arr[ipAccessValues[0].IntValue] = val.StringValue;
				}
				else if (array.IsMultidimensionalArray)
				{
					// The element type comes from the runtime array type and must match the
					// value's runtime type exactly. The only exception is a double written into a
					// Complex array, which is widened: 3.5 is stored as Complex(3.5, 0). All index
					// values are passed to the indexer.
					var arr = array.Array;
					var elementType = arr.GetType().GetElementType();
					if (elementType != val.Value.GetType())
					{
						if (!(elementType == typeof(System.Numerics.Complex) && val.Value.GetType() == typeof(double)))
						{
							throw new Parser.EEvalError(FormulaEditor.MixedDataTypes, tn.LineNr, tn.NodeStart, tn.NodeLength, tn.SourcePath);
						}
					}
					object valueToPut = val.Value;
					if (elementType == typeof(System.Numerics.Complex) && val.Value.GetType() == typeof(double))
					{
						valueToPut = new System.Numerics.Complex(val.DoubleValue, 0.0);
					}
					array[ipAccessValues] = valueToPut;
				}
				else if (array.IsList)
				{

					var arr = array;
					string valName = val.Name;
					// An unnamed value with indices gets a name built from the list name and those
					// indices. When there are no indices, the name is always built from the
					// current Count, even if the value already has a name; for a list holding 3
					// items, the index used is 3.
					if (String.IsNullOrEmpty(valName) && ipAccessValues != null)
					{
						valName = Functions.GetVariableNameForList(arr.Name, ipAccessValues);

					}
					else if (ipAccessValues == null)
					{
						valName = Functions.GetVariableNameForList(arr.Name, new IpValue[] { (double)arr.ListValue.Count });
					}

					// The value is rebuilt with its element name and unit before AddValueToList
					// receives the indices, which may be null.
					val = EvaluateExpressionResultType(val, valName, val.Unit);
					arr.AddValueToList(ipAccessValues, val);
				}
				else if (array.IsDictionary)
				{

					var arr = array;
					string valName = val.Name;
					// The dictionary key is the string form of the first index value; an unnamed
					// value is named from the dictionary name and that key before it is stored
					// under a single-key index.
					if (String.IsNullOrEmpty(valName))
					{
						valName = Functions.GetVariableNameForDictionary(arr.Name, ipAccessValues[0].StringValue);
					}

					val = EvaluateExpressionResultType(val, valName, val.Unit);
					arr[new IpValue[] { ipAccessValues[0] }] = val;
				}
				else
				{
					// Containers of any other kind raise NotSupportedType.
					throw new Parser.EEvalError(FormulaEditor.NotSupportedType, tn.LineNr, tn.NodeStart, tn.NodeLength, tn.SourcePath);
				}
			}
			// Is For Loop node => evaluate
			else if (node is TIpForLoopNodeVBA)
			{
				TIpForLoopNodeVBA tn = (TIpForLoopNodeVBA)node;
				CheckForDebug(tn);

				// The limit goes through CheckForDoubleValue, so a string limit is treated as a
				// variable name that must exist. The step defaults to 1 and is resolved only when
				// the statement gives one.
				IpValue rightLimit = ResolveVariableOrNumber(tn.NumberOrVariable);
				rightLimit = CheckForDoubleValue(tn, rightLimit);
				IpValue step = (IpValue)1.0;
				if (tn.Step != null)
				{
					step = ResolveVariableOrNumber(tn.Step);
				}

				// The loop variable is looked up before EvaluateAssignment runs.
				// EvaluateAssignment writes the start value into this same object in place, so
				// leftValue follows the assignment. A missing variable is created as 0 and a
				// non-numeric one is reset to 0 first.
				IpValue leftValue = CurrentScope.ResolveSymbol(tn.Assignment.LeftVariableNode.Name);
				if (leftValue == null)
				{
					var tmpValue = new IpValue(0.0);
					tmpValue.Name = tn.Assignment.LeftVariableNode.Name;
					CurrentScope.DefineSymbol(tmpValue.Name, tmpValue);
					leftValue = tmpValue;
				}
				else if (!leftValue.IsNumber)
				{
					leftValue.Value = 0.0;
				}

				if (tn.IsParallel)
				{
					EvaluateAssignment(tn.Assignment);
					var parentScope = CurrentScope;
					IsParallel = true;

					var exceptions = new System.Collections.Concurrent.ConcurrentBag<Exception>();
					// The iteration count includes the right limit, so 1 to 5 runs i = 1..5.
					// The start, the step and the limit are read once here and are not
					// re-resolved during the loop.
					double start = leftValue.IntValue;
					double stepValue = step.DoubleValue;
					// Example: start 1, limit 5 and step 2 give floor(4 / 2) + 1 = 3 iterations, i
					// = 0..2, which map to values 1, 3 and 5. A zero step gives 0 iterations, and
					// a start past the limit, such as 5 to 1 with step 1, gives floor(-4) + 1 =
					// -3, which Math.Max clamps to 0.
					long count = stepValue == 0.0 ? 0L : (long)Math.Floor((rightLimit.IntValue - start) / stepValue) + 1;
					// Each index i is turned back into a loop value as start + i * step; with
					// start 1 and step 2, i = 2 gives 5.
					System.Threading.Tasks.Parallel.For(0L, Math.Max(count, 0L), (i) =>
					{
						Exception ex = null;
						// CurrentScope is kept per thread; each worker builds its scope and
						// defines its own copy of the loop variable under the lock. The copy
						// keeps the iterations from writing into the shared leftValue.
						lock (_parallelLock)
						{
							var threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

							var parallelScope = new LocalScope<IpValue>($"parallelScope_{threadId}", parentScope);
							CurrentScope = parallelScope;

							var tmpValue = leftValue.Clone();
							tmpValue.Value = start + i * stepValue;
							CurrentScope.DefineSymbol(leftValue.Name, tmpValue, false);
						}
						try
						{
							EvaluateBlock(tn.Block, false);
						}
						catch (Exception e)
						{
							ex = e;
						}
						finally
						{
							// Worker scope teardown runs under the same lock as scope setup. An
							// exception is collected instead of rethrown, so every other iteration
							// still runs to completion.
							lock (_parallelLock)
							{
								CurrentScope.Dispose();
								CurrentScope = null;
								RemoveDisposables();
							}
							if (ex != null)
							{
								exceptions.Add(ex);
							}
						}
					});
					// After all workers finish, the parent scope is restored and parallel mode is
					// switched off. If any iteration failed, one collected exception's message
					// goes to AbortFormula; which one is not defined, because ConcurrentBag has no
					// order.
					CurrentScope = parentScope;
					IsParallel = false;
					Exception exception;
					if (exceptions.Count > 0 && exceptions.TryPeek(out exception))
					{ 
						AbortFormula(exception.Message);
					}
				}
				else
				{

					Func<bool> conditionFunction;
					// The comparison direction is fixed once from the sign of the initial step. A
					// negative step loops while the variable is at least the limit, so 3 down to 1
					// with step -1 runs 3, 2 and 1 and stops at 0.
					if (step.DoubleValue < 0.0)
					{
						conditionFunction = () =>
						{
							// var is inside function because it can be re-assigned in the body
							rightLimit = ResolveVariableOrNumber(tn.NumberOrVariable);
							return leftValue.DoubleValue >= rightLimit.DoubleValue;

						};
					}
					else
					{
						conditionFunction = () =>
						{
							// var is inside function because it can be re-assigned in the body
							rightLimit = ResolveVariableOrNumber(tn.NumberOrVariable);
							return leftValue.DoubleValue <= rightLimit.DoubleValue;
						};
					}

					// The assignment runs after the condition is built but before the first test,
					// so the first comparison sees the start value.
					EvaluateAssignment(tn.Assignment);




					while (conditionFunction())
					{
						EvaluateBlock(tn.Block, false);
						// BreakStmt(true) consumes the break flag so it does not stop the
						// enclosing block as well. It is checked before the increment, so after a
						// break the variable keeps the value of the iteration that broke.
						if (BreakStmt(true))
						{
							break;
						}

						// The body may assign a non-number to the loop variable; this is reported
						// as MustBeANumber at the variable's position in the source.
						if (!leftValue.IsNumber)
						{
							throw new Parser.EEvalError(FormulaEditor.MustBeANumber, tn.LineNr, tn.Assignment.LeftVariableNode.NodeStart, tn.Assignment.LeftVariableNode.NodeLength, tn.SourcePath);
						}

						// var can be re-assigned in the body => check if it should be changed to double
						if (tn.Step != null)
						{
							step = ResolveVariableOrNumber(tn.Step);
						}
						leftValue.DoubleValue = leftValue.DoubleValue + step.DoubleValue;
					}
				}
				ReleaseStepOutFlag(node);
			}
			// Is For Each Node => evaluate
			else if (node is TIpForEachNode)
			{
				TIpForEachNode tn = (TIpForEachNode)node;
				CheckForDebug(tn);

				// The element variable is resolved or created as 0 in the scope that is current
				// before the "foreach" scope is pushed. Writes to elementVal therefore land in a
				// variable that belongs to the outer scope.
				IpValue elementVal = CurrentScope.ResolveSymbol(tn.Element.Name);
				if (elementVal == null)
				{
					elementVal = new IpValue(0.0);
					elementVal.Name = tn.Element.Name;
					CurrentScope.DefineSymbol(elementVal.Name, elementVal);
				}
				IpValue enumerableObject = EvaluateNode(tn.Enumerable);

				// The evaluated enumerable is given this context before it is iterated.
				enumerableObject.SetContext(this);

				LocalScope<IpValue> parentScope = new LocalScope<IpValue>("foreach", CurrentScope);
				CurrentScope = parentScope;

				if (tn.IsParallel)
				{
					var parentScope2 = CurrentScope;
					IsParallel = true;
                    var exceptions = new System.Collections.Concurrent.ConcurrentBag<Exception>();
					// The parallel path iterates EnumerableObject and stores each raw item in a
					// cloned element variable inside a per-thread scope. Unlike the sequential
					// path, it does not unwrap IpValue items. Errors are collected and passed to
					// AbortFormula in the same way as in the parallel For.
					System.Threading.Tasks.Parallel.ForEach(enumerableObject.EnumerableObject, (item) =>
					{
						Exception ex = null;
						lock (_parallelLock)
						{
							var threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;

							var parallelScope = new LocalScope<IpValue>($"parallelBlockScope_{threadId}", parentScope2);
							CurrentScope = parallelScope;

							var tmpValue = elementVal.Clone();
							tmpValue.Value = item;
							CurrentScope.DefineSymbol(elementVal.Name, tmpValue, false);
						}
						try
						{
							EvaluateBlock(tn.Block, false);
						}
						catch (Exception ex0)
						{
							ex = ex0;
						}
						finally
						{
							lock (_parallelLock)
							{
								CurrentScope.Dispose();
								CurrentScope = null;
								if (CurrentScope != null)
								{ 
									CurrentScope.Dispose();
								}
							}
							if (ex != null)
							{
								exceptions.Add(ex);
							}
						}
					});
					CurrentScope = parentScope2;
					IsParallel = false;
					Exception exception;
					if (exceptions.Count > 0 && exceptions.TryPeek(out exception))
					{
						AbortFormula(exception.Message);
					}
				}
				else
				{ 
					foreach (var item in enumerableObject.Enumerable)
					{

						// IpValue items give both their value and their type to the element
						// variable; any other item is stored as the value and the type is left
						// unchanged.
						if (item is IpValue)
						{ 
							IpValue _item = (IpValue)item;
							elementVal.Value = _item.Value;
							elementVal.Type = _item.Type;
						}
						else
						{	elementVal.Value = item; }
						

						// new Scope for each block-content-iteration!! 
						// this is to avoid issues with recursion!!!!!  -- see currentscopetests for recursion_enumerable.iptext

						LocalScope<IpValue> blockScope = new LocalScope<IpValue>("foreach_blockScope", CurrentScope);
						CurrentScope = blockScope;


						EvaluateBlock(tn.Block, false);

						// The block scope is disposed and left first; DefineSymbols then copies
						// its symbols into the enclosing "foreach" scope, so variables changed in
						// the body are carried into the next iteration.
						CurrentScope.Dispose();
						CurrentScope = blockScope.EnclosingScope;

						// this is the quick and dirty fix because just setting the "CurrentScope = currentScope" does not work because the variables changed in block are lost
						CurrentScope.DefineSymbols(blockScope);
						CurrentScope.Dispose();

						// The break check comes after the symbols are copied back, so values set
						// in the iteration that broke are kept.
						if (BreakStmt(true))
						{
							break;
						}
					}
				}
				// On exit, the "foreach" scope is disposed, CurrentScope returns to the scope that
				// enclosed it, and that scope receives the loop's symbols, including the element
				// variable's final value.
				CurrentScope.Dispose();
				CurrentScope = parentScope.EnclosingScope;
				// this is the quick dirty fix (see above)
				CurrentScope.DefineSymbols(parentScope);
				ReleaseStepOutFlag(node);
			}
			// Is DoUntil Node => evaluate
			else if (node is TIpDoUntilVBANode)
			{
				TIpDoUntilVBANode tn = (TIpDoUntilVBANode)node;
				CheckForDebug(tn);
				// The until condition is tested before each pass, so the body runs zero times if
				// the condition is already true.
				while (!EvaluateCond(tn.ConditionNode))
				{
					EvaluateBlock(tn.Block, false);
					if (BreakStmt(true))
					{
						break;
					}
				}
				ReleaseStepOutFlag(node);
			}
			// Is DoWhile Node => evaluate
			else if (node is TIpDoWhileVBANode)
			{
				TIpDoWhileVBANode tn = (TIpDoWhileVBANode)node;
				CheckForDebug(tn);
				// The do form runs the body at least once. After each pass the break check comes
				// first, so once a break is consumed the condition is not evaluated again. The
				// other form tests the condition before each pass.
				if (tn.DoWhile)
				{
					do
					{
						EvaluateBlock(tn.Block, false);
					}
					while (!BreakStmt(true) && EvaluateCond(tn.ConditionNode));
					ReleaseStepOutFlag(node);
				}
				else
				{
					while (EvaluateCond(tn.ConditionNode))
					{
						EvaluateBlock(tn.Block, false);
						if (BreakStmt(true))
						{
							break;
						}
					}
					ReleaseStepOutFlag(node);
				}
			}
			// Is If-Statement Node => evaluate
			else if (node is TIpIfStatementNode)
			{
				TIpIfStatementNode tn = (TIpIfStatementNode)node;
				CheckForDebug(tn);
				// Only the first true branch runs. Else-if conditions after the first true one are
				// not evaluated, and the else block runs only when the if and every else-if
				// condition are false.
				if (EvaluateCond(tn.ConditionNode) == true)
				{
					EvaluateBlock(tn.Block, false);
				}
				else
				{
					bool conditionIsTrue = false;
					if (tn.ElseIfNodes != null)
					{
						foreach (TIpElseIfStatementNode ipElseIfStmt in tn.ElseIfNodes)
						{
							if (EvaluateCond(ipElseIfStmt.ConditionNode))
							{
								EvaluateBlock(ipElseIfStmt.Block, false);
								conditionIsTrue = true;
								break;
							}
						}
					}

					if (!conditionIsTrue)
					{
						if (tn.ElseNode != null)
						{
							EvaluateBlock(tn.ElseNode.Block, false);
						}
					}
				}
			}
			// Is Exit For statement node => evaluate
			else if (node is TIpExitForStatementNode)
			{
				TIpExitForStatementNode tn = (TIpExitForStatementNode)node;
				CheckForDebug(tn);
				// Exit For and Break both set _shouldBreakStmt. EvaluateBlock stops at the next
				// check, without clearing it, up to the loop that calls BreakStmt(true); only the
				// Exit For branch calls CheckForDebug.
				this._shouldBreakStmt = true;
			}
			else if (node is TIpBreakStatementNode)
			{
				this._shouldBreakStmt = true;
			}
			// Is it function node => evaluate
			else if (node is TIpFuncTreeNode)
			{
				TIpFuncTreeNode tn = (TIpFuncTreeNode)node;
				CheckForDebug(tn);

				// evaluate function
				var result = EvaluateFuncNode(tn);


				// if no assignment should take place (e.g constants), skip the addition of the variables 
				if (result != null && !String.IsNullOrEmpty(result.CreateVariableName))
				{
					bool makeGlobal = result.VariableUseGlobalScope;
					IpValue val = EvaluateExpressionResultType(result, result.CreateVariableName, "", false);

					if (makeGlobal)
					{
						GlobalScope.DefineSymbol(val.Name, val);
					}
					else
					{
						CurrentScope.DefineSymbol(val.Name, val);
					}
					CheckForUpdate(val);
				}

			}
			else if (node is TIpUsingNode)
			{
				TIpUsingNode tn = (TIpUsingNode)node;
				CheckForDebug(tn);
				Version runtimeVersion;
				bool isMixedRuntime;

				// A version string that cannot be parsed falls back to the major and minor parts
				// of the last entry in RuntimeVersions. If the runtime check fails, a mixed
				// runtime raises MixedRuntimesNotSupported; otherwise the error shows the version
				// with two parts, such as "2.1".
				if (!Version.TryParse(tn.RuntimeVersion, out runtimeVersion))
				{
					var latestVersion = RuntimeVersions[RuntimeVersions.Length - 1];
					runtimeVersion = new Version(latestVersion.Major, latestVersion.Minor);
				}
				if (!CheckRuntimeVersion(runtimeVersion, true, out isMixedRuntime))
				{
					if (isMixedRuntime)
					{
						throw new Parser.EEvalError(FormulaEditor.MixedRuntimesNotSupported, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
					}
					else
					{
						throw new Parser.EEvalError(String.Format(FormulaEditor.RuntimeVersionNotSupported, runtimeVersion.ToString(2)), node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
					}
				}
			}
			// Is it a call method node => evaluate
			else if (node is TIpCallMethodNode)
			{
				TIpCallMethodNode tn = (TIpCallMethodNode)node;
			}
			// Is it user function node => evaluate
			else if (node is TIpUserFuncTreeNode)
			{
				TIpUserFuncTreeNode tn = (TIpUserFuncTreeNode)node;
				CheckForDebug(tn);
				EvaluateUserFuncNode(tn);
				// After a user function both the step-out and the step-over flags are released for
				// that node.
				ReleaseStepOutFlag(tn);
				ReleaseStepOverFlag(tn);
			}
			// end formula node
			else if (node is TIpEndFormula)
			{
				this._shouldEndFormula = true;
			}
			else if (node is TIpRegionNode)
			{
				TIpRegionNode tn = (TIpRegionNode)node;
				// A region runs its block in the current scope; no new scope is pushed.
				EvaluateBlock(tn.Block, false);
			}
			else if (node is TIpLockTreeNode)
			{
				TIpLockTreeNode tn = (TIpLockTreeNode)node;
				// The lock node uses _parallelLock, the same lock the parallel loops take around
				// their scope setup and teardown. Its block therefore also excludes those steps in
				// other workers while it runs.
				lock (_parallelLock)
				{ 
					EvaluateBlock(tn.Block, false);
				}
			}
			else if (node is TIpTryNode)
			{
				TIpTryNode tn = (TIpTryNode)node;
				// tryScope is never made current. It only records, through EnclosingScope, the
				// scope that was active on entry so that scope can be restored after an exception.
				var tryScope = new LocalScope<IpValue>(node.Name + "_scope", CurrentScope);
				try
				{
					EvaluateBlock(tn.Block, false);
				}
				catch (Exception ex)
				{
					// Cancellation and thread abort are rethrown unless IgnoreAbortDuringTryCatch
					// is set. When they are caught, the outermost such try node is recorded and
					// _ignoreCancellation stays set until that node's catch block has finished.
					if (ex is System.OperationCanceledException || ex is System.Threading.ThreadAbortException)
					{ 
                        if (!FormulaEnvironment.IgnoreAbortDuringTryCatch)
						{
							throw ex;
						}
						if (_firstTryNode == null)
						{
							_firstTryNode = tn;
							_ignoreCancellation = true;
						}
					}

					// An exception may leave CurrentScope on a scope pushed inside the try block;
					// that scope is disposed before the entry scope is restored.
					if (!CurrentScope.Equals(tryScope.EnclosingScope))
					{
						CurrentScope.Dispose();
					}
					CurrentScope = tryScope.EnclosingScope;
					if (tn.CatchNode != null)
					{
						if (tn.CatchNode.ErrorVariable != null)
						{
							// The error variable is a map with Message, SourcePath, DateTime,
							// LineNr, Pos, Length and Cancelled. Positions default to NaN and are
							// filled in only for EEvalError, and Cancelled is true only for
							// cancellation or thread abort.
							var map = new Dictionary<object, IpValue>();
							map.Add("Message", ex.Message);
							map.Add("SourcePath", tn.SourcePath);
							map.Add("DateTime", DateTime.Now);
							map.Add("LineNr", double.NaN);
							map.Add("Pos", double.NaN);
							map.Add("Length", double.NaN);
							map.Add("Cancelled", false);
							if (ex is Parser.EEvalError)
							{
								Parser.EEvalError e = (Parser.EEvalError)ex;
								map.CreateOrUpdate("DateTime", e.DateTime);
								map.CreateOrUpdate("LineNr", e.LineNr);
								map.CreateOrUpdate("Pos", e.ErrPos);
								map.CreateOrUpdate("Length", e.ErrLen);
							}
							else if (ex is System.OperationCanceledException || ex is System.Threading.ThreadAbortException)
							{
								map.CreateOrUpdate("Cancelled", true);
							}
							CurrentScope.DefineSymbol(tn.CatchNode.ErrorVariable.Name, map);
						}
						// An exception thrown in the catch block is held until the finally block
						// has cleared the cancellation flags for this try node, and is then
						// rethrown.
						Exception catchException = null;

						// if an execption is thrown within this block, the execution has to stop
						try
						{
							EvaluateBlock(tn.CatchNode.Block, false);
						}
						catch (Exception e)
						{
							catchException = e;
						}
						finally
						{
							if (_firstTryNode != null && _firstTryNode.Equals(tn))
							{
								_firstTryNode = null;
								_ignoreCancellation = false;
							}
						}
						if (catchException != null)
						{
							throw catchException;
						}
					}
				}
			}
			else
			{
				throw new InvalidOperationException();
			}

			if (FormulaEnvironment.AlwaysCloseFiles)
			{
				RemoveDisposables();
			}

			ReportProgress(false);
		}

		/// <summary>
		/// Returns whether a For loop continues: upward while left &lt;= right, downward, for a
		/// negative step, while left &gt;= right. For example, (5, 5, false) gives true and (6, 5,
		/// false) gives false.
		/// </summary>
		private bool EvaluateForCondition(double leftVal, double rightVal, bool stepNeg)
		{
			// upward loop
			if (!stepNeg && leftVal <= rightVal)
				return true;

			// downward loop
			if (stepNeg && leftVal >= rightVal)
				return true;

			return false;
		}

		/// <summary>
		/// Only double and string arrays are accepted; the content type must be dtNumber or
		/// dtString to match, or MixedDataTypes is raised at the node.
		/// </summary>
		private void CheckForValidArrayContent(TIpTreeNode node, IpValue array, IpValue content)
		{
			TDataType refType = 0;
			if (array.IsDoubleArray)
			{
				refType = TDataType.dtNumber;
			}
			else if (array.IsStringArray)
			{
				refType = TDataType.dtString;
			}
			else { throw new Parser.EEvalError(FormulaEditor.NotSupportedType, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath); }

			if (content.Type != refType) { throw new Parser.EEvalError(FormulaEditor.MixedDataTypes, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath); }
		}

		private IpValue CheckNameInScope(TIpTreeNode node, string name)
		{
			// Resolves through the whole scope chain from CurrentScope; an unknown name raises
			// UndefinedName at the node's position.
			IpValue val = this.CurrentScope.ResolveSymbol(name);
			if (val == null)
			{
				throw new Parser.EEvalError(FormulaEditor.UndefinedName, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
			}
			return val;
		}

		/// <summary>
		/// A string value is treated as a variable name and the resolved variable is returned
		/// without checking its type again. A number is returned unchanged, and any other type is a
		/// SyntaxError.
		/// </summary>
		private IpValue CheckForDoubleValue(TIpTreeNode node, IpValue value)
		{
			if (value.IsString)
			{
				return CheckNameInScope(node, value.Value.ToString());
			}
			else if (value.IsNumber)
			{
				return value;
			}
			else
			{
				throw new Parser.EEvalError(FormulaEditor.SyntaxError, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
			}
		}

		/// <summary>
		/// Every caller in this code passes ResetBreak false, which leaves the break flag set so it
		/// reaches the loop that consumes it with BreakStmt(true).
		/// </summary>
		private void EvaluateBlock(List<TIpTreeNode> BlockNodes, bool ResetBreak)
		{
			// for all the inner statements
			foreach (TIpTreeNode tn in BlockNodes)
			{
				// evaluate in Block
				this.Evaluate(tn);

				// if error occured, then exit
				if (BreakStmt(ResetBreak))
				{
					break;
				}
			}
		}

		/// <summary>
		/// A pending break is reported without checking for cancellation. Only when no break is
		/// pending is CheckForCancellation called, which makes every block statement and loop pass
		/// a cancellation point.
		/// </summary>
		public bool BreakStmt(bool reset)
		{
			if (this._shouldBreakStmt)
			{
				if (reset)
				{
					this._shouldBreakStmt = false;
				}
				return true;
			}
			CheckForCancellation();
			return false;
		}

		/// <summary>
		/// Maps a marker expression to an index: a null node gives -1, 0 gives -2, and 1..32 become
		/// zero-based, so 5 gives 4. Values below 0 or above 32 raise the range error, and
		/// non-numbers raise ExpectedNumber.
		/// </summary>
		public int EvaluateMarkerNode(TIpTreeNode markerNode)
		{
			if (markerNode == null)
			{
				return -1;
			}

			IpValue val = EvaluateNode(markerNode);
			if (!val.IsNumber)
			{
				throw new Parser.EEvalError(FormulaEditor.ExpectedNumber, markerNode.LineNr, markerNode.NodeStart, markerNode.NodeLength, markerNode.SourcePath);
			}
			else if (val.DoubleValue < 0 || val.DoubleValue > 32)
			{
				throw new Parser.EEvalError(string.Format(FormulaEditor.ExpectedNumberRangeWithin, 1, 32), markerNode.LineNr, markerNode.NodeStart, markerNode.NodeLength, markerNode.SourcePath);
			}
			else if (val.IntValue == 0)
			{
				return -2;
			}
			else
			{
				// -1 based index
				return val.IntValue - 1;
			}

		}

		/// <summary>
		/// A missing variable is created as 0 only when there is an initial value; otherwise
		/// NoIntitialValue is raised. The right side must be a number and is written into the
		/// existing object in place, so callers that already hold that object, such as the For
		/// loop, see the new value.
		/// </summary>
		public void EvaluateAssignment(TIpAssignmentTreeNode node)
		{
			IpValue scopeValue = null;
			IpValue val = null;
			scopeValue = CurrentScope.ResolveSymbol(node.LeftVariableNode.Name);
			// if missing define the initial value if there is one
			if (scopeValue == null && node.HasAssignment)
			{
				var tmpValue = new IpValue(0.0);
				tmpValue.Name = node.LeftVariableNode.Name;
				CurrentScope.DefineSymbol(tmpValue.Name, tmpValue);
				scopeValue = CurrentScope.ResolveSymbol(node.LeftVariableNode.Name);
			}
			else if (scopeValue == null)
			{
				throw new Parser.EEvalError(FormulaEditor.NoIntitialValue, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
			}

			// no initial value must be a number
			if (node.HasAssignment)
			{
				val = EvaluateNode(node.RightNode);
				if (val.IsNumber)
				{
					scopeValue.DoubleValue = val.DoubleValue;
				}
				else
				{
					throw new Parser.EEvalError(FormulaEditor.ExpectedNumber, node.LineNr, node.LeftVariableNode.NodeStart, node.LeftVariableNode.NodeLength, node.SourcePath);
				}
			}
		}

		/// <summary>
		/// The thread cultures are taken from ExternDisplayElements when it is present. The known
		/// values are defined directly in the global symbol table and remain there after the call.
		/// On an error the method returns false and stores the error in ErrorException; exceptions
		/// that are neither EEvalError nor cancellation are wrapped with the condition node's
		/// position.
		/// </summary>
		public bool EvaluateCondition(TIpTreeNode node, Dictionary<string, IpValue> knownValues)
		{
			if (this.ExternDisplayElements != null)
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = this.ExternDisplayElements.GetCurrentCulture;
				System.Threading.Thread.CurrentThread.CurrentCulture = this.ExternDisplayElements.GetCurrentCulture;
			}

			CurrentScope = this._globalSymbolTable;
			foreach (string name in knownValues.Keys)
			{
				CurrentScope.DefineSymbol(name, knownValues[name]);
			}

			_fileList.Clear();

			_measureRuntime.Start();
			bool result = false;
			try
			{
				result = EvaluateCond(node);
			}
			catch (Parser.EEvalError ex)
			{
				this.ErrorException = ex;
			}
			catch (Exception ex)
			{
				if (ex is System.OperationCanceledException || ex is System.Threading.ThreadAbortException)
				{ 
					this.ErrorException = ex;
				}
				else
				{ 
					this.ErrorException = new Parser.EEvalError(ex.Message, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
				}
			}
			_measureRuntime.Stop();
			return result;
		}

		/// <summary>
		/// The cast picks the matching overload at compile time. Or, and and not nodes recurse into
		/// this dispatcher, and any other node type is a SyntaxError.
		/// </summary>
		private bool EvaluateCond(TIpTreeNode node)
		{
			if (node is TIpConditionTreeNode)
			{
				return EvaluateCond((TIpConditionTreeNode)node);
			}
			else if (node is TIpOrTreeNode)
			{
				return EvaluateCond((TIpOrTreeNode)node);
			}
			else if (node is TIpAndTreeNode)
			{
				return EvaluateCond((TIpAndTreeNode)node);
			}
			else if (node is TIpNotTreeNode)
			{
				return EvaluateCond((TIpNotTreeNode)node);
			}
			else
			{
				throw new Parser.EEvalError(FormulaEditor.SyntaxError, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
			}
		}

		private bool EvaluateCond(TIpOrTreeNode node)
		{

			// || short-circuits: the right operand is not evaluated when the left is true. && in
			// the next overload skips the right operand when the left is false.
			return EvaluateCond(node.LeftNode) || EvaluateCond(node.RightNode);
		}

		private bool EvaluateCond(TIpAndTreeNode node)
		{
			return EvaluateCond(node.LeftNode) && EvaluateCond(node.RightNode);
		}

		private bool EvaluateCond(TIpNotTreeNode node)
		{
			// A not node keeps its single operand in RightNode.
			return !(EvaluateCond(node.RightNode));
		}
	}
}
