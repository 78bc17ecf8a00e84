/*
 * Drives the interpreter's debugger and prepares values before they are bound to variable names.
 * CheckForDebug runs for each evaluated node. It matches breakpoints by line and path, raises the
 * page event, and then blocks the interpreting thread in StopDebugging until another caller sets a
 * step or continue flag or the worker is cancelled. Step-over and step-out record a node, and all
 * later nodes are passed through until the matching Release method is called with that node.
 * EvaluateExpressionResultType clones a value, names it and, for traces and spectra, writes the
 * data to a per-variable file. CheckForUpdate forwards named numbers and strings to the external
 * GUI sink.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Utils.Collections;
using Solrilor.Mathematic;
using static Solrilor.FormulaEditor.Parser;
using System.IO;
using Solrilor.Utils;
using System.Threading;
using System.Collections;
using Solrilor.FormulaInterface;
using Solrilor.SignalProcessing.VirtualArray;
using System.Numerics;
using Solrilor.FileImport;
using Solrilor.MeasurementMetaData;
using Solrilor.SignalProcessing.Waveform;


namespace Solrilor.FormulaEditor
{
	public partial class IpContext : MarshalByRefObject, IIpContext, IDisposable
	{

		/// <summary>
		/// Clears step-over state only when called with the exact node CheckForDebug recorded, so
		/// finishing some other nested node does not end the skipping early.
		/// </summary>
		private void ReleaseStepOverFlag(TIpTreeNode ReleaseNode)
		{
			if (_stepOverNode == ReleaseNode)
			{
				_mustStepOver = false;
				_stepOverNode = null;
			}
		}

		/// <summary>
		/// A user-function node is compared through its Method property rather than itself, so a
		/// step-out recorded on that method's node is released by passing the function node.
		/// </summary>
		private void ReleaseStepOutFlag(TIpTreeNode ReleaseNode)
		{
			if (ReleaseNode is TIpUserFuncTreeNode)
			{
				TIpUserFuncTreeNode parent = (TIpUserFuncTreeNode)ReleaseNode;
				ReleaseNode = parent.Method;
			}
			if (_stepOutNode == ReleaseNode)
			{
				_mustStepOut = false;
				_stepOutNode = null;
			}
		}

		/// <summary>
		/// Returns the live list, not a copy; GetBreakPoint searches it under SyncObj.
		/// </summary>
		public List<BreakPointInfo> BreakPointList
		{
			get
			{
				return _breakPointList;
			}
		}

		public Version RuntimeVersion
		{
			get
			{
				return _runtimeVersion;
			}
			private set
			{
				_runtimeVersion = value;
			}
		}

        public event EventHandler<TIpTreeNodeEventArgs> SetActiveDebugPageEvent;

		/// <summary>
		/// With no subscribers nothing is raised.
		/// </summary>
		private void RaiseActiveDebugPageEvent(TIpTreeNode node)
		{
			if (SetActiveDebugPageEvent != null)
			{
				SetActiveDebugPageEvent(this, new TIpTreeNodeEventArgs(node));
			}
		}


		/// <summary>
		/// A breakpoint matches on equal line number and a case-insensitive path comparison. A
		/// relative node path is first combined with WorkingDirectory, e.g. "calc.frm" under
		/// "/data" is compared as "/data/calc.frm", so stored breakpoint paths must be rooted to
		/// match. A null node yields null.
		/// </summary>
		private BreakPointInfo GetBreakPoint(TIpTreeNode node)
		{
			BreakPointInfo bp = null;
			if (node == null)
			{
				return bp;
			}
			int lineNr = node.LineNr;
            lock (SyncObj)
            {
                bp = _breakPointList.Find((item) =>
                {
                    string path = node.SourcePath;
                    if (!System.IO.Path.IsPathRooted(path))
                    {
                        path = System.IO.Path.Combine(WorkingDirectory, path);
                    }
                    return item.LineNr == lineNr && item.SourcePath.Equals(path, StringComparison.OrdinalIgnoreCase);
                });
            }
			return bp;
		}


		private void CheckForDebug(TIpTreeNode node)
		{
			if (IsDebug)
			{
				//Check if must step over or step out
				if (_mustStepOver || _mustStepOut)
				{
					return;
				}
				BreakPointInfo bp = GetBreakPoint(node);
				// The thread id and the page event are recorded before waiting, so the UI shows
				// the node where execution is about to stop.
				if (bp != null || StepInto || StepOut)
				{
					_currentDebugThreadId = Thread.CurrentThread.ManagedThreadId;
					RaiseActiveDebugPageEvent(node);
				}
				// Before the first breakpoint, or after Continue, only a breakpoint pauses, and it
				// clears ContinueDebug. Otherwise a pending step flag is consumed, and with no
				// flag the thread waits on every node.
				if (!_firstBreakpointHit || ContinueDebug)
				{
					if (bp != null)
					{
						_firstBreakpointHit = true;
						ContinueDebug = false;
						CheckDebug(node, false, false, true, false);
					}
				}
				else
				{
					if (StepOut)
					{
						StepOut = false;
						CheckDebug(node, false, true, false, false);
					}
					else if (StepInto)
					{
						StepInto = false;
						CheckDebug(node, true, false, false, false);
					}
					else if (StepOver)
					{
						StepOver = false;
						CheckDebug(node, false, false, false, true);
					}
					else
					{
						// No command is pending, so execution waits here until a step or continue
						// flag is set.
						StopDebugging();
					}
				}
				// StepOver now holds the command that ended the wait. Skipping is armed only when
				// a user function is involved: for a statement its expression is checked,
				// otherwise the node itself.
				if (StepOver)
				{
					if (node is TIpStmtTreeNode)
					{
						TIpStmtTreeNode stmt = (TIpStmtTreeNode)node;
						_mustStepOver = (stmt.Expr is TIpUserFuncTreeNode);
						_stepOverNode = stmt.Expr;
					}
					else
					{
						_mustStepOver = (node is TIpUserFuncTreeNode);
						_stepOverNode = node;
					}
				}
				// A loop, user-function or call node is recorded as the node to leave, preferring
				// the parent over the current node. For any other node no skipping is armed.
				if (StepOut)
				{
					if (node.Parent is TIpForLoopNodeVBA || node.Parent is TIpForEachNode || node.Parent is TIpDoUntilVBANode || node.Parent is TIpDoWhileVBANode || node.Parent is TIpUserFuncTreeNode || node.Parent is TIpCallMethodNode)
					{
						_mustStepOut = true;
						_stepOutNode = node.Parent;
					}
					else if (node is TIpForLoopNodeVBA || node is TIpForEachNode || node is TIpDoUntilVBANode || node is TIpDoWhileVBANode || node is TIpUserFuncTreeNode || node is TIpCallMethodNode)
					{
						_mustStepOut = true;
						_stepOutNode = node;
					}
				}
			}
			// Runs even when IsDebug is false. At the next node carrying a breakpoint,
			// EditingValues is raised synchronously. Handler exceptions are swallowed, and finally
			// clears both flags, so one request serves exactly one breakpoint.
			if (_editValues)
			{
				BreakPointInfo bp = GetBreakPoint(node);
				if (bp != null)
				{
					_isEditingValues = true;
					RaiseActiveDebugPageEvent(node);
					try
					{
						if (EditingValues != null)
						{
							EditingValues(this, EventArgs.Empty);
						}
						return;
					}
					catch (Exception)
					{
						return;
					}
					finally
					{
						_isEditingValues = false;
                        _editValues = false;
					}
				}
			}
		}

		public event System.EventHandler EditingValues;


		/// <summary>
		/// Only sets a flag; the edit happens when interpretation reaches a breakpoint node in
		/// CheckForDebug.
		/// </summary>
		public void DoEditValues()
		{
			_editValues = true;
		}

		public bool ProcessEditValues
		{
			get
			{
				return _editValues;
			}
		}

		public bool IsEditingValues
		{
			get
			{
				return _isEditingValues;
			}
		}

		/// <summary>
		/// Step-into, continue and step-over all raise the step-into event, while step-out raises
		/// its own event; every branch then waits for the next command. The non-short-circuit |
		/// gives the same result as || here.
		/// </summary>
		private void CheckDebug(TIpTreeNode node, bool HitStepInto, bool HitStepOut, bool HitContinue, bool HitStepOver)
		{
			int lineNr = node.LineNr;
			if (HitStepInto | HitContinue)
			{
				RaiseDebugStepIntoEvent(lineNr);
				StopDebugging();
			}
			else if (HitStepOut)
			{
				RaiseDebugStepOutEvent(lineNr);
				StopDebugging();
			}
			else if (HitStepOver)
			{
				RaiseDebugStepIntoEvent(lineNr);
				StopDebugging();
			}
		}
		/// <summary>
		/// Polls every 100 ms and returns once any step or continue flag is set, or when Worker is
		/// null or cancelled. The flags themselves are cleared by CheckForDebug, not here.
		/// </summary>
		private void StopDebugging()
		{
			while (CheckDebugSteps() && Worker != null && !Worker.IsCancellationRequested)
			{
				Thread.Sleep(100);
			}
		}



		/// <summary>
		/// True means no command is pending, which keeps StopDebugging waiting.
		/// </summary>
		public bool CheckDebugSteps()
		{
			return !StepInto && !StepOut && !ContinueDebug && !StepOver;
		}


		/// <summary>
		/// Only strings and numbers with a non-null Value are forwarded; other types and null
		/// values are ignored.
		/// </summary>
		public void CheckForUpdate(IpValue value)
		{
			if (value == null)
				return;
			if (value.IsString || value.IsNumber)
			{
				if (value.Value != null)
				{
					CheckForUpdate(value.Name, value.Value, value.Unit);
				}
			}
		}

		/// <summary>
		/// Cancellation is checked first, so it is observed even when GUI updates are off. The name
		/// is matched case-insensitively, and the list's spelling is passed on, e.g. "speed" found
		/// as "SPEED" calls UpdateVariable("SPEED", ...).
		/// </summary>
		public void CheckForUpdate(string variable, object value, string unit)
		{
			CheckForCancellation();
			if (_externFormulaElements == null || !FormulaEnvironment.UpdateGui)
				return;
			string var = _updateVariables.Find(delegate(string @var)
			{
				return (@var.Equals(variable, StringComparison.InvariantCultureIgnoreCase));
			});
			if (var != null)
			{
				_externFormulaElements.UpdateVariable(var, value, unit);
			}
		}

		/// <summary>
		/// Public entry; values assigned through it are never marked constant.
		/// </summary>
		public Solrilor.FormulaInterface.IpValue EvaluateExpressionResultType(IpValue evaluatedValue, string var, string unit)
		{
			return EvaluateExpressionResultType(evaluatedValue, var, unit, false);
		}

		/// <summary>
		/// Works on a clone named var and returns it. A null result returns null and an empty name
		/// throws. The unit is replaced only when non-empty.
		/// </summary>
		private IpValue EvaluateExpressionResultType(IpValue result, string var, string unit, bool isConstant)
		{
			if (String.IsNullOrEmpty(var))
			{
				throw new ArgumentException("Variable name can not be null");
			}
			if (result == null)
			{
				return null;
			}
			result = result.Clone();
			Solrilor.FormulaInterface.TDataType dt = result.Type;
			result.IsConstant = isConstant;
			result.Name = var;
			if (!String.IsNullOrEmpty(unit))
			{
				result.Unit = unit;
			}
			switch (dt)
			{
				case Solrilor.FormulaInterface.TDataType.dtNumber:
				case Solrilor.FormulaInterface.TDataType.dtString:
					break;
				case Solrilor.FormulaInterface.TDataType.dtTrace:
					// The unit is set before Copy so the copy carries it. The list saved to the
					// file holds result, while sig is only the source of the channel metadata.
					Solrilor.SignalProcessing.Waveform.Waveform sig = result.WaveformValue;
					if (!string.IsNullOrEmpty(unit))
					{
						sig.YUnit = unit;
					}
					sig = sig.Copy();
					string fileSig = GetFilePathForVariable(var, false);
					List<Solrilor.FormulaInterface.IpValue> signalList = new List<IpValue>();
					signalList.Add(result);
					bool okSaveTpc = true;
					// With DontSaveHDF no file is written: the value stays an in-memory trace
					// marked auxiliary. Otherwise Value becomes the file path and the type
					// dtTraceFile. If saving fails, neither the type nor the metadata changes.
					if (!FormulaEnvironment.DontSaveHDF)
					{
						okSaveTpc = SaveAsTpc5(signalList, fileSig, false, false, FormulaEnvironment.UseMemory);
					}
					if (okSaveTpc)
					{
						result.IsAuxilaryVariable = FormulaEnvironment.DontSaveHDF;
						if (!FormulaEnvironment.DontSaveHDF)
						{
							result.Value = fileSig;
							result.Type = Solrilor.FormulaInterface.TDataType.dtTraceFile;
						}
                        result.MetaData.ChannelInfo = sig.MetaData.Contains("ChannelInfo") ? sig.MetaData.ChannelInfo : null;
                        result.MetaData.ChannelInfoFile = sig.MetaData.Contains("ChannelInfoFile") ? sig.MetaData.ChannelInfoFile : null;
					}
					break;
				case Solrilor.FormulaInterface.TDataType.dtTraceFile:
					result.Name = var;
					string fileTpc = result.StringValue;
					string directorySig = Path.GetFileNameWithoutExtension(fileTpc);
					// Case-sensitive check: if the file name without extension already equals the
					// variable name the file is kept. Otherwise, e.g. var "y" holding "x.<ext>",
					// the data is loaded and saved again under y's own path, so each variable owns
					// its file.
					if (!var.Equals(directorySig))
					{
						string extension = Path.GetExtension(fileTpc);
						Solrilor.SignalProcessing.Waveform.Waveform sigImp = OpenFile(fileTpc, 0, 0, 0, -1);
						List<Solrilor.FormulaInterface.IpValue> signalListImp = new List<IpValue>();
						signalListImp.Add(new IpValue(sigImp));
						string filepath = GetFilePathForVariable(var, false);
						SaveAsTpc5(signalListImp, filepath, false, false, UseMemory);
						result.StringValue = filepath;
					}
					break;
				case Solrilor.FormulaInterface.TDataType.dtTraceSpec:
					Solrilor.SignalProcessing.Waveform.WaveformFFT spec = result.WaveformFFTValue;
					spec = spec.Copy();
					if (!string.IsNullOrEmpty(unit))
					{
						spec.YUnit = unit;
					}
					string fileSpec = GetFilePathForVariable(var, true);
					List<Solrilor.FormulaInterface.IpValue> specAsList = new List<IpValue>();
					specAsList.Add(result);
					bool okSaveTps = true;
					if (!FormulaEnvironment.DontSaveHDF)
					{
						// The copy's amplitude, phase and frequency are written; type and metadata
						// then follow the same rules as the trace case.
						okSaveTps = SaveAsTps5(var, fileSpec, spec.Amplitude.ToArray(), spec.Phase.ToArray(), spec.Frequency, FormulaEnvironment.UseMemory);
					}
					if (okSaveTps)
					{
						result.IsAuxilaryVariable = FormulaEnvironment.DontSaveHDF;
						if (!FormulaEnvironment.DontSaveHDF)
						{
							result.Value = fileSpec;
							result.Type = Solrilor.FormulaInterface.TDataType.dtTraceSpecFile;

						}
						result.MetaData.ChannelInfo = spec.MetaData.Contains("ChannelInfo") ? spec.MetaData.ChannelInfo : null;
						result.MetaData.ChannelInfoFile = spec.MetaData.Contains("ChannelInfoFile") ? spec.MetaData.ChannelInfoFile : null;
					}
					break;
				case Solrilor.FormulaInterface.TDataType.dtTraceSpecFile:
					result.Name = var;
					string fileSpektra = result.StringValue;
					string directorySpe = Path.GetFileNameWithoutExtension(fileSpektra);
					// Same ownership rule as for trace files, loaded through OpenFFTFile.
					if (!var.Equals(directorySpe))
					{
						string extensionSpe = Path.GetExtension(fileSpektra);
						Solrilor.SignalProcessing.Waveform.WaveformFFT specImp = OpenFFTFile(fileSpektra);
						string filepathSpe = GetFilePathForVariable(var, true);
						SaveAsTps5(var, filepathSpe, specImp.Amplitude.ToArray(), specImp.Phase.ToArray(), specImp.Frequency, FormulaEnvironment.UseMemory);
						result.StringValue = filepathSpe;
					}
					break;
				case Solrilor.FormulaInterface.TDataType.dtArray:
					// Under runtime 1.0 exactly, a named array is deep-copied so the new variable
					// does not share storage with its source, while unnamed temporaries are used
					// as they are. Unknown array kinds throw.
					if (RuntimeVersionIs(1, 0))
					{
						if (!String.IsNullOrEmpty(result.Name))
						{
							if (result.IsDoubleArray)
							{
								VirtualArray<double> values = result.DoubleArray;
								result = new IpValue(0.0);
								result.Value = values.Clone();
							}
							else if (result.IsComplexArray)
							{
								VirtualArray<Complex> values = result.ComplexArray;
								result = new IpValue(0.0);
								result.Value = values.Clone();
							}
							else if (result.IsStringArray)
							{
								VirtualArray<string> values = result.StringArray;
								result = new IpValue(0.0);
								result.Value = values.Clone();
							}
							else if (result.IsMultidimensionalArray)
							{
								System.Array values = result.Array;
								result = new IpValue(0.0);
								System.Array newArr = ArrayHelper.CopyArray(values);
								result.Value = newArr;
							}
							else
							{
								throw new NotImplementedException("This type of array is not supported");
							}
						}
					}
					// Versions greater or equal to 2.0. Arrays should not be copied.
					// Equal to operator and Grow function copies array when needed.
					// Even in this case no need to copy, because now function reshape changes variable itself. 
					else
					{
						bool versionIsEqualOrGreater = RuntimeVersionIsEqualOrGreater(2, 0);
					}
					// Read-only is lifted on double and string arrays so the new variable can be
					// written. The value is then rewrapped, and name, constant flag and unit are
					// applied again to the new wrapper.
					if (result.IsDoubleArray)
					{
						var v = result.DoubleArray;
						v.RemoveReadOnly();
					}
					else if (result.IsStringArray)
					{
						var v = result.StringArray;
						v.RemoveReadOnly();
					}
					result = new IpValue(Solrilor.FormulaInterface.TDataType.dtArray, result.Value);
					result.Name = var;
					result.IsConstant = isConstant;
					result.Type = Solrilor.FormulaInterface.TDataType.dtArray;
					if (!string.IsNullOrEmpty(unit))
					{
						result.Unit = unit;
					}
					break;
				case Solrilor.FormulaInterface.TDataType.dtList:
					// Same copy rule as arrays, using CollectionHelper.Clone for named lists under
					// runtime 1.0.
					if (RuntimeVersionIs(1, 0))
					{
						if (!String.IsNullOrEmpty(result.Name))
						{
							IList<object> newVar = CollectionHelper.Clone<object>(result.ListValue);
							result = new IpValue(0.0);
							result.Value = newVar;
						}
					}
					// Versions greater or equal to 2.0. Arrays should not be copied.
					// Equal to operator and Grow function copies array when needed.
					// Even in this case no need to copy, because now function reshape changes variable itself. 
					else
					{
						bool versionIsEqualOrGreater = RuntimeVersionIsEqualOrGreater(2, 0);
					}
					result = new IpValue(Solrilor.FormulaInterface.TDataType.dtList, result.Value);
					result.Name = var;
					result.IsConstant = isConstant;
					result.Type = Solrilor.FormulaInterface.TDataType.dtList;
					if (!string.IsNullOrEmpty(unit))
					{
						result.Unit = unit;
					}
					break;
			}
			// Applied to every non-null result, whatever its type.
			result.ShowVariable = FormulaEnvironment.ShowVariables;
			return result;
		}

		/// <summary>
		/// Exact match: 1.0 passes, 1.1 does not.
		/// </summary>
		private bool RuntimeVersionIs(int major, int minor)
		{
			return RuntimeVersion.Major == major && RuntimeVersion.Minor == minor;
		}

		private bool RuntimeVersionIsEqualOrGreater(int major, int minor)
		{
			return IsRuntimeVersionOrGreater(major, minor);
		}

		/// <summary>
		/// An undefined name throws EEvalError with the node's position. A trace file is loaded
		/// into memory so operators work on the waveform rather than the path; the cast relies on a
		/// conversion from the loaded waveform.
		/// </summary>
		private IpValue PrepareForExpressionOperator(TIpTreeNode node, string var)
		{
			IpValue value = CurrentScope.ResolveSymbol(var);
			if (value == null)
			{
				throw new EEvalError(FormulaEditor.UndefinedName, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
			}
			if (value.Type == Solrilor.FormulaInterface.TDataType.dtTraceFile)
			{
				return (IpValue)OpenFile(value.StringValue, 0, 0, 0, -1);
			}
			return value;
		}

		/// <summary>
		/// The base value comes from a function call for the x#.y(i) form, or from a scope lookup
		/// otherwise. It is then indexed by the overload starting at index level 0.
		/// </summary>
		public IpValue EvaluateArrayAccessVar(TIpArrayNode node,bool isSettingValue, out IpValue[] indexes)
		{
			IpValue value = null;
			//This is the function call in case of array access in the form x#.y(i)
			if (node.FuncNode != null)
			{
				value = EvaluateNode(node.FuncNode);
			}
			else//Normal case x.y(i) where x can be struct or list
			{
				value = CheckNameInScope(node, node.Name);
			}
			return EvaluateArrayAccessVar(node, value,0,isSettingValue, out indexes);
		}
	}
}
