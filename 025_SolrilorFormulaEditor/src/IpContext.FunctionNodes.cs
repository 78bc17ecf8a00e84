/*
 * Evaluates function calls in the formula interpreter and exposes its symbol tables to callers.
 * For a built-in call, each argument is evaluated and turned into a one-letter type code, and the
 * resulting signature picks a function record from TraceMath. A user-defined call either
 * dispatches to a plug-in math function or runs its body in a fresh FunctionScope, then copies
 * trace parameters back to the caller's variables. Averaging channels from the device data source
 * manager become waveforms or FFT values. Other helpers filter global and debug scopes for
 * display, resolve file paths against the working directory, and match event callbacks to
 * registered call methods by name and parameter signature.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Solrilor.AddIn;
using Solrilor.DataSources;
using Solrilor.FileImport.Ifc;
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.TransPC.Devices;

#endregion

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Represents the context of interpreter
    /// The context contains the symbol table.
    /// </summary>
    public partial class IpContext : MarshalByRefObject, IIpContext, IDisposable
   {
        /// <summary>
        /// Reads an averaging channel from the device data source manager and returns it as an
        /// IpValue. DC and RMS channels are rejected up front. A TimeAveraging channel becomes a
        /// scaled Waveform. Any other calculation type becomes a WaveformFFT built from two raw
        /// arrays. When data is missing, the result is NaN if
        /// FormulaEnvironment.IgnoreDataAvailability is set. Otherwise it throws, with the node's
        /// position when a node is given.
        /// </summary>
        private IpValue GetAveragingChannel(ChannelInfo channelInfo, TIpTreeNode node)
        {
            var ds = TpcDataSourceManager.Instance;

            if (channelInfo.CalculationType == CalculationType.DC ||
                channelInfo.CalculationType == CalculationType.RMS)
            {
                throw new NotSupportedException("Only averaging channels are supported");
            }

            // The searched input index is one lower than ChannelInfo.Input, so Input 1 searches
            // index 0.
            var source = ds.SearchDataSource(channelInfo.Device, channelInfo.Board, channelInfo.Input - 1, channelInfo.CalculationType);
            if (source == null)
            {
                if (FormulaEnvironment.IgnoreDataAvailability)
                    return double.NaN;

                if (node != null)
                {
                    throw new Parser.EEvalError(FormulaEditor.NoDataAvailable, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
                }

                throw new InvalidOperationException(FormulaEditor.NoDataAvailable);
            }

            // The found source is cast directly to TpcAveragingDataSource, so any other source
            // type makes this cast throw.
            var dsAvg = (TpcAveragingDataSource)source;

            if (channelInfo.CalculationType == CalculationType.DC ||
                channelInfo.CalculationType == CalculationType.TimeAveraging)
            {
                // Slot 0 is read as scaled values for the time-domain waveform.
                VirtualArray<double> yValues = dsAvg.GetDataArray(0, Solrilor.TransPC.Devices.Api2.DataType.Scaled);

                if (yValues == null)
                {
                    if (FormulaEnvironment.IgnoreDataAvailability)
                    {
                        // With data availability ignored, an empty array stands in for the data,
                        // and further down it gets a default XAxis instead of the metadata axis.
                        yValues = new VirtualArray<double>(new double[] { });
                    }
                    else
                    {
                        if (node != null)
                        {
                            throw new Parser.EEvalError(FormulaEditor.NoDataAvailable, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
                        }

                        throw new InvalidOperationException(FormulaEditor.NoDataAvailable);
                    }
                }

                var timeMeta = dsAvg.GetTimeMetaData(0);
                var amplMeta = dsAvg.GetAmplitudeMetaData();

                // Builds the time axis from the metadata. For example, 1000 Hz gives dt = 0.001 s,
                // and a trigger sample of 200 gives t0 = -0.2 s, so the trigger lands at time
                // zero.
                var dt = 1/timeMeta.SampleRateHertz;
                var t0 = -timeMeta.TriggerSample*dt;
                var metaXAxis = new XAxis(t0, dt, timeMeta.TriggerSample, amplMeta?.PhysicalUnit ?? "", timeMeta.StartTime);
                // The amplitude unit falls back to an empty string when there is no amplitude
                // metadata. The ChannelInfo is attached so later code can tell which channel the
                // value came from.
                IpValue result = new IpValue(new Waveform(yValues, yValues.Length == 0 ? new XAxis() : metaXAxis, amplMeta?.PhysicalUnit ?? ""));
                result.MetaData.ChannelInfo = channelInfo;

                return result;
            }

            var fftTimeMeta = dsAvg.GetTimeMetaData(0);
            // The FFT is built from the raw arrays at indices 0 and 1 together with the sample
            // rate of slot 0. Missing arrays are handled like a missing source.
            var firstValues = dsAvg.GetDataArray(0, Solrilor.TransPC.Devices.Api2.DataType.Raw);
            var secondValues = dsAvg.GetDataArray(1, Solrilor.TransPC.Devices.Api2.DataType.Raw);
            if (firstValues == null || secondValues == null)
            {
                if (FormulaEnvironment.IgnoreDataAvailability)
                    return double.NaN;

                if (node != null)
                {
                    throw new Parser.EEvalError(FormulaEditor.NoDataAvailable, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
                }

                throw new InvalidOperationException(FormulaEditor.NoDataAvailable);
            }
            // The -1 argument is passed unchanged into the WaveformFFT constructor together with
            // both raw arrays.
            WaveformFFT fft = new WaveformFFT(firstValues, -1, secondValues, fftTimeMeta.SampleRateHertz);

            return fft;
        }

        /// <summary>
        /// Throws an evaluation error at the node's position when the index lies below
        /// va.LowerBound or above va.UpperBound + 1. For bounds 0..9, indices 0 through 10 pass and
        /// 11 fails.
        /// </summary>
        private void CheckForArrayBounds<T>(TIpTreeNode node, VirtualArray<T> va, int index)
        {
            if (index < va.LowerBound || va.UpperBound <= index - 1)
            {
                throw new Parser.EEvalError(FormulaEditor.ArrayOutOfBound, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
            }
        }

        /// <summary>
        /// Accepts only indices 0 through list.Count - 1. For an empty list, every index fails.
        /// </summary>
        private void CheckForListBounds(TIpTreeNode node, List<object> list, int index)
        {
            if (index < 0 || list.Count <= index)
            {
                throw new Parser.EEvalError(FormulaEditor.ArrayOutOfBound, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
            }
        }

        private IpValue ResolveArrayIndex(TIpTreeNode node)
        {
            return EvaluateNode(node);
        }

#pragma warning disable CS1591
//*********************************************************************************************
// User defined functions
//*********************************************************************************************
        public IpValue EvaluateUserFuncNode(TIpUserFuncTreeNode node)
        {
            // A DLL-backed method is resolved by the runtime types of its arguments. If no loaded
            // function matches, the plug-in file is loaded, its functions are merged into
            // TraceMath, and the lookup is retried once.
            if (node.Method.IsDLL)
            {
                var call = node.Method;

                IpValue[] args = new IpValue[node.NArgs];
                for (int i = 0; i < node.NArgs; i++)
                {
                    args[i] = EvaluateNode(node.Args[i]);
                }

                // The evaluated argument types are rendered into a signature string, which
                // CheckArgumentTypes compares with the registered parameter lists without any
                // group types.
                string vals = CSharpRenderer.EvaluateDataTypesAtRuntime(args);
                var check = _traceMath.CheckArgumentTypes(node.Name, null, vals);

                if (check.Func == null)
                {
                    // The plug-in is loaded only when the first lookup fails, so a function that
                    // is already registered does not reload the file.
                    var dll = Solrilor.Utils.Plugin.Plugin<Solrilor.FormulaInterface.IMathFunction>.TryLoad(call.Filepath);

                    if (dll == null)
                        throw new Parser.EEvalError("Could not load math function", node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);

                    foreach (var method in dll.Instances)
                    {
                        foreach (var rec in method.Functions)
                        {
                            // Any disabled function in the plug-in aborts the whole load with a
                            // syntax error, even if it is not the one being called. The FREE
                            // version type reports it as unsupported in that edition.
                            if (!rec.IsEnabled)
                            {
                                if (Solrilor.Utils.ApplicationVersion.Instance.VersionType == Utils.ApplicationVersionType.FREE)
                                    throw new Parser.ESyntaxError(Parser.SyntaxErrors.ErrNotSupportedInLE, null, node.NodeStart, node.NodeLength, node.LineNr, node.SourcePath);
                                else
                                    throw new Parser.ESyntaxError(Parser.SyntaxErrors.ErrNotSupportedFunction, null, node.NodeStart, node.NodeLength, node.LineNr, node.SourcePath);
                            }
                            // Functions are matched case-insensitively on syntax name plus
                            // parameter list. A match is replaced by the plug-in's record, and a
                            // new signature is appended, so repeated loads do not create
                            // duplicates.
                            int index = _traceMath.FormulaFunctions.FindIndex(item => string.IsNullOrEmpty(item.SyntaxName) == false && item.SyntaxName.ToLower().Equals(rec.SyntaxName.ToLower()) &&
                                                                      item.Parameters.ToLower().Equals(rec.Parameters.ToLower()));

                            if (index < 0)
                                _traceMath.FormulaFunctions.Add(rec);
                            else
                                _traceMath.FormulaFunctions[index] = rec;
                        }
                    }
                    check = _traceMath.CheckArgumentTypes(node.Name, null, vals);
                    if (check.Func == null)
                        throw new ArgumentException("Function not found");
                }

                // Invoked with an empty assignment-variable name, so the plug-in function gets no
                // target variable.
                return check.Func.Func(this, "", args);
            }
            else
            {
                // The new scope encloses the current scope, so the body can still resolve symbols
                // from the caller.
                FunctionScope<IpValue> localsymboltable = new FunctionScope<IpValue>(node.Name, CurrentScope);

                List<string> tmpFiles = new List<string>();

                // IsEvaluatingParameters stays true only while the arguments are evaluated into
                // the caller-side values.
                IsEvaluatingParameters = true;
                for (int i = 0; i < node.NArgs; i++)
                {
                    IpValue evalArg;
                    // Injected arguments are values that are already evaluated. CallFunction
                    // supplies them for callbacks, and they are then used in place of the argument
                    // nodes.
                    if (node.InjectedArgs.Count > 0)
                    {
                        evalArg = node.InjectedArgs[i];
                    }
                    else
                    {
                        evalArg = EvaluateNode(node.Args[i]);
                    }
                    // Each value is renamed to its formal parameter name and defined in the local
                    // scope, so the body refers to it by that name.
                    evalArg.Name = node.Parameters[i];
                    localsymboltable.DefineSymbol(evalArg.Name, evalArg);
                }
                IsEvaluatingParameters = false;

                //Switch scope
                CurrentScope = localsymboltable;
                IpValue result;
                try
                {
                    //Evaluate function
                    EvaluateBlock(node.Block, false);

                    // The return value is read from the symbol named like the function, so the
                    // body returns a result by assigning to the function's own name. It is null
                    // when no such assignment happened.
                    result = CurrentScope.ResolveSymbol(node.Name);
                }
                finally
                {
                    // The local scope is disposed and the outer scope is restored in finally, so
                    // an exception in the body does not leave CurrentScope pointing at the
                    // function's scope.
                    CurrentScope.Dispose();
                    // The outer scope is restored whether the body completes normally or throws.
                    CurrentScope = localsymboltable.EnclosingScope;
                }

                if (result != null)
                {
                    result = OpenVariableValue(node, result);
                }

                // Callbacks skip the copy-back because their arguments come from InjectedArgs
                // rather than from caller variables.
                if (node.IsCallback == false)
                {
                    //Hand back parameters
                    for (int i = 0; i < node.NArgs; i++)
                    {
                        string key = node.Parameters[i];
                        IpValue valLocal = localsymboltable.ResolveSymbol(key);
                        // The caller variable is looked up by the argument node's name in the
                        // restored scope. If the argument was not a plain variable there,
                        // valGlobal is null and no value is copied back.
                        IpValue valGlobal = CurrentScope.ResolveSymbol(node.Args[i].Name);

                        if (valLocal.IsTrace)
                        {
                            if (valGlobal != null)
                            {
                                valGlobal.Value = valLocal.Value;
                                valGlobal.Type = valLocal.Type;
                            }

                            // With UseMemory set, an in-memory trace parameter is also written as
                            // a tpc5 file at the variable's file path.
                            if (UseMemory && valLocal.IsTrace)
                            {
                                var paras = new List<IpValue>();
                                paras.Add(valLocal);
                                SaveAsTpc5(paras, GetFilePathForVariable(node.Args[i].Name, false), false, false, true);
                            }

                        }
                        else if (valLocal.IsTraceFile)
                        {
                            if (valGlobal != null)
                            {
                                // A file-backed trace parameter is opened, saved under the caller
                                // variable's own file path, and the caller variable is pointed at
                                // that path with type dtTraceFile.
                                Waveform waveform = OpenFile(valLocal.StringValue, 0, 0, 0, -1);
                                var vparas = new List<IpValue>();
                                vparas.Add(new IpValue(waveform));
                                SaveAsTpc5(vparas, GetFilePathForVariable(node.Args[i].Name, false), false, false, this.UseMemory);
                                valGlobal.Value = GetFilePathForVariable(node.Args[i].Name, false);
                                valGlobal.Type = TDataType.dtTraceFile;
                            }
                        }

                        if (valGlobal != null)
                        {
                            valGlobal.Name = node.Args[i].Name;
                            // CheckForUpdate is called for every caller variable that was
                            // resolved, even if only its name was reset.
                            CheckForUpdate(valGlobal.Name, valGlobal.Value, valGlobal.Unit);
                        }
                    }
                }

                // Deletion failures are swallowed so cleanup never replaces the function's result
                // with an exception.
                try
                {
                    foreach (string filename in tmpFiles)
                        File.Delete(filename);
                }
                catch (Exception)
                {

                }

                return result;
            }
        }

//*********************************************************************************************
// Functions
//*********************************************************************************************
        public IpValue EvaluateFuncNode(TIpFuncTreeNode node)
        {
            // Evaluates a built-in function call. Each argument is evaluated and encoded as one
            // type letter; for example, a number, a number and a trace give "NNT". The function
            // record for that signature is then invoked, and failures are rethrown as EEvalError
            // at the node or at the failing argument.
            _currentTreeNode = node;
            var argTypes = new StringBuilder();
            List<IpValue> evaluatedArgs = new List<IpValue>();

            string nodeName = node.Name.ToUpper();

            // FILEEXIST and FILEINDEXEXISTS set a flag only while their arguments are evaluated,
            // and the flag is cleared again after the argument loop.
            switch (nodeName)
            {
                case "FILEEXIST":
                    _evaluateFileExist = true;
                    break;
                case "FILEINDEXEXISTS":
                    _evaluateFileIndexExist = true;
                    break;
            }

            var origScope = CurrentScope;
            foreach (var arg in node.Args)
            {
                // Arguments are evaluated with the call's assignment variable so they can see the
                // target of the enclosing assignment.
                IpValue evalArg = EvaluateNode(node.AssignmentVariable, arg);
                if (evalArg.Type == TDataType.dtNumber)
                    argTypes.Append('N');
                else if (evalArg.Type == TDataType.dtTrace)
                    argTypes.Append('T');
                else if (evalArg.Type == TDataType.dtTraceSpec)
                    argTypes.Append('U');
                else if (evalArg.Type == TDataType.dtString)
                    argTypes.Append('S');
                else if (evalArg.Type == TDataType.dtComplexPair)
                    argTypes.Append('C');
                else if (evalArg.Type == TDataType.dtArray)
                    argTypes.Append('A');
                else if (evalArg.Type == TDataType.dtList)
                    argTypes.Append('L');
                else if (evalArg.Type == TDataType.dtDictionary)
                    argTypes.Append('D');
                else if (evalArg.Type == TDataType.dtTraceFile)
                {
                    string name = evalArg.Name;
                    // A trace file argument is loaded into an in-memory waveform and coded as 'T',
                    // so functions treat it like an ordinary trace. The variable name is kept on
                    // the new value.
                    evalArg = new IpValue(OpenFile(evalArg.StringValue, 0, 0, 0, -1));
                    evalArg.Name = name;
                    argTypes.Append('T');
                }
                else if (evalArg.Type == TDataType.dtTraceSpecFile)
                {
                    string name = evalArg.Name;
                    // A spectrum file is reopened with the amplitude scaling and dB setting read
                    // from its FFT info, and is coded 'U' like an in-memory spectrum.
                    WaveformFFTInfo info = GetFFTInfo(evalArg);
                    evalArg = new IpValue(OpenFFTFile(evalArg.StringValue, info.AmplitudeScaling, info.IsDBScaled));
                    evalArg.Name = name;

                    argTypes.Append('U');
                }
                else if (evalArg.Type == TDataType.dtDate)
                    argTypes.Append('Z');
                else if (evalArg.Type == TDataType.dtChar)
                    argTypes.Append('Y');
                else if (evalArg.Type == TDataType.dtTimeSpan)
                    argTypes.Append('X');
                else if (evalArg.Type == TDataType.dtVariant)
                    argTypes.Append('M');
                else if (evalArg.IsEnumerable)
                    argTypes.Append('M');
                else if (evalArg.Type == TDataType.dtNone)
                    throw new InvalidOperationException(FormulaEditor.ArgumentNodeDidNotEvaluateToAnything);

                evaluatedArgs.Add(evalArg);
            }

            string undefinedFunc = node.Name.ToUpper();
            switch (undefinedFunc)
            {
                case "FILEEXIST": _evaluateFileExist = false;
                    break;
                case "FILEINDEXEXISTS": _evaluateFileIndexExist = false;
                    break;
            }


            string argList = argTypes.ToString();
            // The environment's group types are passed to the signature check. When no function
            // matches, ErrParam selects the argument to highlight, and a negative value highlights
            // the whole call.
            var checkArg = this.TraceMath.CheckArgumentTypes(node.Name, _environment.GroupTypes, argList);
            TFuncRec func = checkArg.Func;
            if (func == null)
            {
                int errParam = checkArg.ErrParam;
                if (errParam < 0)
                {
                    throw new Parser.EEvalError(FormulaEditor.InvalidArgument, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
                }
                else
                {
                    throw new Parser.EEvalError(FormulaEditor.InvalidArgument, node.LineNr, node.Args[errParam].NodeStart, node.Args[errParam].NodeLength, node.SourcePath);
                }
            }

            FuncDelegate method = func.Func;

            try
            {
                // CallFunctions on the record runs before the function delegate itself, and both
                // receive the same evaluated arguments.
                func.CallFunctions(this, evaluatedArgs.ToArray());
                IpValue result = method(this, node.AssignmentVariable, evaluatedArgs.ToArray());

                return result;
            }
            catch (Functions.EvalError e)
            {
                int lineNr, nodeStart, nodeLength;
                // An EvalError argument number outside the argument list falls back to the
                // position of the whole call.
                if (e.ArgNr < 0 || e.ArgNr >= node.Args.Count)
                {
                    lineNr = node.LineNr;
                    nodeStart = node.NodeStart;
                    nodeLength = node.NodeLength;
                }
                else
                {
                    lineNr = node.Args[e.ArgNr].LineNr;
                    nodeStart = node.Args[e.ArgNr].NodeStart;
                    nodeLength = node.Args[e.ArgNr].NodeLength;
                }
                throw new Parser.EEvalError(e.Message, lineNr, nodeStart, nodeLength, node.SourcePath, e);
            }
            catch (Exception e)
            {
                // Cancellation and thread aborts are rethrown unwrapped so they still stop
                // evaluation. Errors from a DLL function are prefixed with the DLL file name.
                if ((e is OperationCanceledException) || (e is ThreadAbortException))
                    throw e;
                else
                {
                    string message = e.Message;
                    if (func.IsDLLFunction)
                    {
                        message = func.DLLFilename + " : " + message;
                    }
                    throw new Parser.EEvalError(message, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath, e);
                }
            }
        }

        /// <summary>
        /// Searches the global symbols case-insensitively, returns the first match wrapped with its
        /// stored key, and returns null if nothing matches.
        /// </summary>
        public ScalarValueWrapper GetValueByName(string name)
        {
            foreach (KeyValuePair<string, IpValue> pair in _globalSymbolTable.Symbols)
            {
                if (pair.Key.ToLower().Equals(name.ToLower()))
                {
                    return new ScalarValueWrapper(pair.Key, pair.Value);
                }
            }

            return null;
        }

        /// <summary>
        /// While debugging, lists the current debug scope's symbols and shows hidden variables
        /// during a calculation. Otherwise it lists only the visible global symbols.
        /// </summary>
        public IEnumerable<ScalarValueWrapper> ScalarValues()
        {
            if (IsDebug)
            {
                var currentDebugScope = CurrentDebugScope;
                if (currentDebugScope != null)
                {
                    foreach (var instance in GetScalarValues(currentDebugScope.AllSymbols, IsCalculating))
                        yield return instance;
                }
            }
            else
            {
                foreach (var instance in GetScalarValues(_globalSymbolTable.Symbols))
                    yield return instance;
            }
        }

        /// <summary>
        /// Yields the symbols that are not auxiliary and are either shown or forced by
        /// ignoreShowVariable, and keeps only the scalar-like types: number, string, complex pair,
        /// array, list, date, dictionary, char and time span.
        /// </summary>
        private IEnumerable<ScalarValueWrapper> GetScalarValues(IReadOnlyDictionary<string, IpValue> list, bool ignoreShowVariable = false)
        {
            foreach (KeyValuePair<string, IpValue> pair in list)
            {
                if (!pair.Value.IsAuxilaryVariable
                    && (pair.Value.ShowVariable | ignoreShowVariable))
                {
                    if (pair.Value.Type == TDataType.dtNumber)
                        yield return new ScalarValueWrapper(pair.Key, pair.Value);
                    else if (pair.Value.Type == TDataType.dtString)
                        yield return new ScalarValueWrapper(pair.Key, pair.Value);
                    else if (pair.Value.Type == TDataType.dtComplexPair)
                        yield return new ScalarValueWrapper(pair.Key, pair.Value);
                    else if (pair.Value.Type == TDataType.dtArray)
                        yield return new ScalarValueWrapper(pair.Key, pair.Value);
                    else if (pair.Value.Type == TDataType.dtList)
                        yield return new ScalarValueWrapper(pair.Key, pair.Value);
                    else if (pair.Value.Type == TDataType.dtDate)
                        yield return new ScalarValueWrapper(pair.Key, pair.Value);
                    else if (pair.Value.Type == TDataType.dtDictionary)
                        yield return new ScalarValueWrapper(pair.Key, pair.Value);
                    else if (pair.Value.Type == TDataType.dtChar)
                        yield return new ScalarValueWrapper(pair.Key, pair.Value);
                    else if (pair.Value.Type == TDataType.dtTimeSpan)
                        yield return new ScalarValueWrapper(pair.Key, pair.Value);
                }
            }
        }

        /// <summary>
        /// Returns the value of the last key in the global symbol enumeration, whatever its type.
        /// With no symbols the count is -1, nothing matches, and the result is null.
        /// </summary>
        public IpValue GetLastTraceValue()
        {
            int count = _globalSymbolTable.Symbols.Count - 1;
            int i = 0;
            foreach (string value in _globalSymbolTable.Symbols.Keys)
            {
                if (i == count)
                    return _globalSymbolTable.Symbols[value];
                i++;
            }
            return null;
        }

        /// <summary>
        /// Yields the global file-backed traces first. When debugging outside the root scope, it
        /// then adds the current debug scope's own traces. Hidden variables are included only while
        /// debugging during a calculation.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> TraceValues()
        {
            bool isDebugTraceValues = IsDebug && IsCalculating;
            var traceValues = GetTracesFromSymbolTable(_globalSymbolTable.Symbols, isDebugTraceValues);
            foreach (var pair in traceValues)
            {
                yield return pair;
            }

            if (IsDebug)
            {
                var debugScope = CurrentDebugScope;
                if (debugScope != null && !debugScope.IsRoot)
                {
                    var valuesDebug = GetTracesFromSymbolTable(debugScope.Symbols, IsCalculating);
                    foreach (var pair in valuesDebug)
                        yield return pair;
                }
            }
        }

        /// <summary>
        /// Only dtTraceFile and dtTraceSpecFile symbols are yielded, and each Value is cast to
        /// string as the file path.
        /// </summary>
        private IEnumerable<KeyValuePair<string, string>> GetTracesFromSymbolTable(IReadOnlyDictionary<string, IpValue> symbolTable, bool ignoreShowVariable = false)
        {
            foreach (KeyValuePair<string, IpValue> pair in symbolTable)
            {
                if (!pair.Value.IsAuxilaryVariable
                    && (pair.Value.ShowVariable | ignoreShowVariable))
                {
                    if (pair.Value.Type == TDataType.dtTraceFile)
                        yield return new KeyValuePair<string, string>(pair.Key, (string)pair.Value.Value);
                    else if (pair.Value.Type == TDataType.dtTraceSpecFile)
                        yield return new KeyValuePair<string, string>(pair.Key, (string)pair.Value.Value);
                }

            }
        }

        /// <summary>
        /// Works like TraceValues, but for in-memory spectra: the global ones first, then those of
        /// the current non-root debug scope while debugging.
        /// </summary>
        public IEnumerable<KeyValuePair<string, TpcFFTDataSource>> TraceFFTMemoryValues()
        {
            bool isDebugTraceValues = IsDebug && IsCalculating;
            var traceValues = GetFFTMemoryTracesFromSymbolTable(_globalSymbolTable.Symbols, isDebugTraceValues);
            foreach (var pair in traceValues)
            {
                yield return pair;
            }

            if (IsDebug)
            {
                var debugScope = CurrentDebugScope;
                if (debugScope != null && !debugScope.IsRoot)
                {
                    var valuesDebug = GetFFTMemoryTracesFromSymbolTable(debugScope.Symbols, IsCalculating);
                    foreach (var pair in valuesDebug)
                        yield return pair;
                }
            }
        }

        private IEnumerable<KeyValuePair<string, TpcFFTDataSource>> GetFFTMemoryTracesFromSymbolTable(IReadOnlyDictionary<string, IpValue> symbolTable, bool ignoreShowVariable = false)
        {
            foreach (KeyValuePair<string, IpValue> pair in symbolTable)
            {
                // Only in-memory spectra of type dtTraceSpec qualify. Each one is wrapped in a
                // memory data source named after its symbol.
                if (!pair.Value.IsAuxilaryVariable
                    && ((pair.Value.ShowVariable || ignoreShowVariable) && pair.Value.Type == TDataType.dtTraceSpec))
                {
                    var fftData = pair.Value.WaveformFFTValue;
                    yield return new KeyValuePair<string, TpcFFTDataSource>(pair.Key, Functions.CreateMemorySource(pair.Key, fftData));
                }
            }
        }

//*********************************************************************************************
// File Operations
//*********************************************************************************************

        public string ExtendFilePath(string filename, bool attachDefaultExtension)
        {
            // Translate 'filename' first...
            filename = Utils.EnvironmentPathManager.Instance.Translate(filename);

            // Path.ChangeExtension adds ".tpc5" when there is no extension, so "result" becomes
            // "result.tpc5". An existing extension is kept.
            if (!Path.HasExtension(filename) && attachDefaultExtension)
            {
                filename = Path.ChangeExtension(filename, ".tpc5");
            }

            //Concat every none rooted filename (a full filename) with given working directory and the given
            //data sub-folder (in many cases the default is "data/")
            if (!Path.IsPathRooted(filename))
            {
                //Prepend the default data folder, only if there was no rooting constant at the beginning.
                if (!Utils.FileHelper.IsRelativePath(filename))
                    filename = Path.Combine("data", filename);

                //Ensure existence of data folder
                if (!Directory.Exists(DataDirectory))
                    Directory.CreateDirectory(DataDirectory);

                // concat with working directory
                filename = Path.Combine(WorkingDirectory, filename);
            }
            return filename;
        }

//*********************************************************************************************
// Import and Export Data
//*********************************************************************************************
        public void InjectGlobalData(string variableName, object value)
        {
            // Only double arrays, VirtualArray<double> and IpValue are accepted. A value of any
            // other type, including null, defines nothing.
            if (value is Double[])
            {
                GlobalScope.DefineSymbol(variableName, new IpValue(new VirtualArray<double>((Double[])value)));
            }
            else if (value is VirtualArray<double>)
            {
                GlobalScope.DefineSymbol(variableName, new IpValue((VirtualArray<double>)value));
            }
            else if (value is IpValue)
            {
                GlobalScope.DefineSymbol(variableName, (IpValue)value);
            }
        }

        public void InjectGlobalWaveform(string variableName, double t0, double dt, double[] yValues)
        {
            // The waveform gets an XAxis built only from t0 and dt, with no unit.
            GlobalScope.DefineSymbol(variableName, new IpValue(new Waveform(new VirtualArray<double>(yValues), new XAxis(t0, dt))));
        }

        /// <summary>
        /// Method to check the status of the channel if it is connected or not using IFC API's
        /// </summary>
        /// <param name="DeviceIndex"> given Device Index </param>
        /// <param name="BoardIndex"> given Board Index </param>
        /// <param name="InputIndex"> given Input Index </param>
        /// <param name="ThrowError"> To throw error if it is true </param>
        /// <returns></returns>
        public bool CheckChannelStatus(int DeviceIndex, int BoardIndex, int InputIndex, bool ThrowError)
        {
            return Functions.CheckChannelStatus(DeviceIndex, BoardIndex, InputIndex, ThrowError);
        }

        /// <summary>
        /// Stops the old stop watch, resets it and starts a new stop watch.
        /// </summary>
        public void StartWatch()
        {
            // The watch is stopped before Reset so that Start begins a fresh measurement from
            // zero.
            if (_functionWatch.IsRunning)
                _functionWatch.Stop();

            _functionWatch.Reset();
            _functionWatch.Start();
        }

        /// <summary>
        /// Reads the stop watch without stopping it and returns the elapsed time. Does not set the stop watch to 0.
        /// </summary>
        /// <returns></returns>
        public double ElapsedWatch()
        {
            return _functionWatch.Elapsed.TotalMilliseconds;
        }

        /// <summary>
        /// Stops the old stop watch, reads it and returns the elapsed time. Does not set the stop watch to 0.
        /// </summary>
        /// <returns></returns>
        public double StopWatch()
        {
            _functionWatch.Stop();
            return _functionWatch.Elapsed.TotalMilliseconds;
        }

        public void CallFunction(string eventName, Func<TEventRec, IpValue[]> callFuncDelegate)
        {
            // A null context makes the matched callbacks run on this context, with their errors
            // stored in ErrorException.
            CallFunction(null, eventName, callFuncDelegate);
        }

        public void CallFunction(IpContext context, string eventName, Func<TEventRec, IpValue[]> callFuncDelegate)
        {
            // The work runs on a thread-pool task that is not awaited, so this method returns
            // before any callback has run.
            Task task = Task.Run(() =>
            {
                List<TEventRec> eventFunctions = TraceMath.GetEventFunctions(eventName);

                for (int i = 0; i < eventFunctions.Count; i++)
                {
                    TEventRec eventRec = eventFunctions[i];
                    string key = eventRec.ToString();
                    // Callbacks are registered under the event record's string form. For each
                    // registered callback the delegate is called again to build its arguments, and
                    // a null result skips that callback.
                    if (_registeredCallbackFunctions.ContainsKey(key))
                    {
                        List<FuncRecCallback> funcRecCallback = _registeredCallbackFunctions[key];
                        foreach (var item in funcRecCallback)
                        {
                            IpValue[] ipValues = callFuncDelegate(eventRec);

                            if (ipValues != null)
                            {
                                CallFunction(context, item.FunctionName, ipValues);
                            }
                        }
                    }
                }
            });
        }

        private TIpCallMethodNode GetCallMethod(string funcName, string parameters)
        {
            // Returns the first call method whose name matches case-insensitively and whose
            // parameter signature equals the rendered one. A method with an empty parameter
            // signature matches any arguments.
            var result = _callMethods.Find(item => item.Name != null && item.Name.Equals(funcName, StringComparison.OrdinalIgnoreCase) && item.FuncParameters != null && (item.FuncParameters.Equals(parameters) || item.FuncParameters.Equals("")));

            return result;
        }

        public void CallFunction(IpContext context, string funcName, IpValue[] args)
        {
            StringBuilder argTypes = new StringBuilder();

            for (int i = 0; i < args.Length; i++)
            {
                IpValue evalArg = args[i];
                // Each argument renders its own signature fragment, and GetCallMethod matches the
                // joined fragments against the method's parameter string.
                argTypes.Append(evalArg.RenderParameter());
            }

            string argList = argTypes.ToString();
            TIpCallMethodNode callMethod = GetCallMethod(funcName, argList);

            if (callMethod != null)
            {
                // The arguments become the node's injected arguments, so EvaluateUserFuncNode
                // binds them directly without evaluating argument nodes.
                TIpUserFuncTreeNode node = new TIpUserFuncTreeNode(callMethod.SourcePath, callMethod.Token, callMethod.FuncSyntaxName, args, ref callMethod);

                if (context == null)
                {
                    try
                    {
                        EvaluateUserFuncNode(node);
                    }
                    catch (Exception e)
                    {
                        // On this context, errors are stored in ErrorException rather than thrown.
                        // Cancellation and thread aborts are stored as they are; any other error
                        // is wrapped with the node's position.
                        if ((e is OperationCanceledException) || (e is ThreadAbortException))
                            ErrorException = e;
                        else
                            ErrorException = new Parser.EEvalError(e.Message, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath, e);
                    }
                }
                else
                {
                    // On another context, exceptions from the evaluation propagate to the caller,
                    // and that context's ErrorException is copied here.
                    context.EvaluateUserFuncNode(node);
                    ErrorException = context.ErrorException;
                    return;
                }
            }
            else
            {
                // When no call method matches by name and signature, an ArgumentException is
                // stored in ErrorException instead of being thrown.
                ErrorException = new ArgumentException(string.Format("There is no callback function with the name '{0}' or with the right amount of parameters", funcName));
            }
        }
#pragma warning restore CS1591
    }
}
