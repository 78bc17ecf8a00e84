/*
 * Formula-language functions that create, fill, read and clear named references kept in
 * ReferenceManager.Instance, plus helpers for normal-distribution math, variable inspection and
 * array search. Each function receives the interpreter context, the assignment variable name and
 * the evaluated IpValue arguments, and returns an IpValue, or null when it only has side effects.
 * SetReference, SetReferenceFileList and ClearReference take the name from a string or reference
 * argument and check it with the IExternFormulaEditor service. They then do every lookup, creation
 * and Data assignment inside ctx.MainSyncCtx.Send callbacks. Contains builds its 0/1 result from
 * the other Find overload, which the Find function also calls.
 */
using System;
using Solrilor.FormulaInterface;
using Solrilor.Mathematic;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Utils.Collections;
using System.IO;
using Solrilor.Utils;
using Solrilor.Interfaces.Application;
using Solrilor.DataSources;
using Solrilor.Experiment;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {
        /// <summary>
        /// Argument layout: args[0] is the reference name or reference, args[1] selects hardware
        /// channels versus files, and args[2] onward are the sources. The unit is only passed to
        /// expression evaluation in the file branch. The whole Data content is replaced in one step
        /// at the end, so an exception thrown while collecting sources leaves the previous Data in
        /// place, though the reference may already have been created.
        /// </summary>
        public static IpValue SetReference(IIpContext ctx, string AssingmentVar, string unit, IpValue[] args)
        {
            string referenceName = "";
            if (args[0].IsString)
            {
                referenceName = args[0].StringValue;
            }
            else if (args[0].IsReference)
            {
                referenceName = args[0].Reference.Name;
            }
            else
            {
                throw new ArgumentException("Expect string or reference");
            }
            IExternFormulaEditor extService = (IExternFormulaEditor)ctx.ServiceProvider.GetService(typeof(IExternFormulaEditor));
            if (!extService.CheckReferenceName(referenceName))
            {
                throw new ArgumentException(FormulaEditor.WrongReferenceName);
            }

            bool isHardwareBased = args[1].BoolValue;
            IReferenceObject refObj = null;
            // The reference is created or fetched inside Send, and refObj is only used after the
            // call returns, so later code relies on Send completing the callback before returning.
            ctx.MainSyncCtx.Send((obj) => { refObj = ReferenceManager.Instance.GetOrCreateReference(referenceName); }, null);
            if (isHardwareBased)
            {
                List<string> channels = new List<string>();
                for (int i = 2; i < args.Length; i++)
                {
                    // Every source after args[1] must carry ChannelInfo metadata; one without it
                    // aborts the whole call.
                    ChannelInfo channelInfo = args[i].MetaData.Contains("ChannelInfo", true) ? args[i].MetaData.ChannelInfo : null;
                    if (channelInfo == null)
                        throw new NotSupportedException(FormulaEditor.ExpectedHardwareInfo);
                    // The channel key joins Device, Board and Input with no separator.
                    channels.Add(string.Format("{0}{1}{2}", channelInfo.Device, channelInfo.Board, channelInfo.Input));
                }
                ctx.MainSyncCtx.Send((obj) => { refObj.Data = channels; }, null);
            }
            else
            {
                List<Tpc5FileDescription> files = new List<Tpc5FileDescription>();
                for (int i = 2; i < args.Length; i++)
                {
                    // A source without a name is evaluated into a variable named after the
                    // reference, so its result has a file path to look up.
                    string varName = args[i].Name;
                    if (string.IsNullOrEmpty(varName))
                        varName = referenceName;
                    // Evaluating first lets GetFilePathForVariable find the file for the variable.
                    // Each entry uses 0 for both numeric fields of Tpc5FileDescription.
                    ctx.EvaluateExpressionResultType(args[i], varName, unit);
                    string file = ctx.GetFilePathForVariable(varName, false);
                    files.Add(new Tpc5FileDescription(file, 0, 0));
                }
                ctx.MainSyncCtx.Send((obj) => { refObj.Data = files; }, null);
            }
            return null;
        }

        /// <summary>
        /// After the name in args[0], each further argument is a list read in pairs: the even
        /// position holds a file path string or a trace-file IpValue, and the next position holds
        /// an integer index. For example, the list ("a", 2, "b", 5) adds two descriptions with
        /// indices 2 and 5.
        /// </summary>
        public static IpValue SetReferenceFileList(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string referenceName = "";
            if (args[0].IsString)
            {
                referenceName = args[0].StringValue;
            }
            else if (args[0].IsReference)
            {
                referenceName = args[0].Reference.Name;
            }
            else
            {
                throw new ArgumentException("Expect string or reference");
            }
            IExternFormulaEditor extService = (IExternFormulaEditor)ctx.ServiceProvider.GetService(typeof(IExternFormulaEditor));
            if (!extService.CheckReferenceName(referenceName))
            {
                throw new ArgumentException(FormulaEditor.WrongReferenceName);
            }

            IReferenceObject refObj = null;
            List<Tpc5FileDescription> files = new List<Tpc5FileDescription>();
            ctx.MainSyncCtx.Send((obj) => { refObj = ReferenceManager.Instance.GetOrCreateReference(referenceName); }, null);
            for (int i = 1; i < args.Length; i++)
            {
                List<object> lst = args[i].ListValue;
                for (int j = 0; j < lst.Count; j+=2)
                {
                    object o = lst[j];
                    string file;
                    if (o is string)
                    {
                        file = o.ToString();
                    }
                    else if (o is IpValue)
                    {
                        IpValue val = (IpValue)o;
                        if (val.IsTraceFile)
                        {
                            file = val.StringValue;
                        }
                        else
                        {
                            throw new ArgumentException("Expect filepath or trace");
                        }
                    }
                    else
                    {
                        throw new ArgumentException("Expect filepath or trace");
                    }
                    // The path is extended and then has the experiment folder prefix plus
                    // backslash removed, so files inside the experiment are stored relative to it.
                    // The existence check extends the stored path again before testing it.
                    file = ctx.ExtendFilePath(file, false);
                    file = file.Replace(ExperimentHandle.ExperimentPath + "\\", "");
                    if (!File.Exists(ctx.ExtendFilePath(file, false)))
                    {
                        throw new ArgumentException(FormulaEditor.FileNotFound);
                    }
                    // The paired index goes into the third field of Tpc5FileDescription; the
                    // second field is always 0 here.
                    int index = Convert.ToInt32(lst[j + 1]);
                    files.Add(new Tpc5FileDescription(file, 0, index));
                }
            }
            ctx.MainSyncCtx.Send((obj) => { refObj.Data = files; }, null);
            return null;
        }

        /// <summary>
        /// Reads the manager's reference list directly, outside MainSyncCtx, and returns the names
        /// in list order.
        /// </summary>
        public static IpValue GetReferenceNames(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            List<string> names = new List<string>();
            foreach (IReferenceObject reference in ReferenceManager.Instance.References)
            {
                names.Add(reference.Name);
            }
            return new IpValue(names.ToArray());
        }

        public static IpValue GetNrOfReferences(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(ReferenceManager.Instance.References.Count);
        }

        /// <summary>
        /// args[0] selects the reference either by name or by position in
        /// ReferenceManager.Instance.References. Optional args[1] to args[3] give i0, i1 and n,
        /// which default to 0, 0 and -1 and are passed on to ctx.OpenReference.
        /// </summary>
        public static IpValue GetReference(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IReferenceObject refObj = null;
            string referenceName = "";
            if (args[0].IsString)
            {
                referenceName = args[0].StringValue;
                ctx.MainSyncCtx.Send((obj) => { refObj = ReferenceManager.Instance.GetReference(referenceName); }, null);
            }
            else
            {
                int refIndex = args[0].IntValue;
                // An index outside 0 to Count-1 leaves refObj null, so the function returns NaN
                // instead of opening anything.
                if (refIndex >= 0 && refIndex < ReferenceManager.Instance.References.Count)
                {
                    ctx.MainSyncCtx.Send((obj) => { refObj = ReferenceManager.Instance.References[refIndex]; }, null);
                    referenceName = refObj.Name;
                }
            }
            // NaN, not an exception, signals a missing reference to the formula.
            if (refObj == null)
                return double.NaN;
            int i0 = 0;
            int i1 = 0;
            int n = -1;
            if (args.Length > 1)
                i0 = args[1].IntValue;
            if (args.Length > 2)
                i1 = args[2].IntValue;
            if (args.Length > 3)
                n = args[3].IntValue;
            return ctx.OpenReference(referenceName, i0, i1, n);
        }

        /// <summary>
        /// Optional args[1] chooses whether to keep the index information. When it is false or
        /// absent, Data is set to null. A name that passes the check but has no existing reference
        /// is ignored without error.
        /// </summary>
        public static IpValue ClearReference(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string referenceName = "";
            if (args[0].IsString)
            {
                referenceName = args[0].StringValue;
            }
            else if (args[0].IsReference)
            {
                referenceName = args[0].Reference.Name;
            }
            else
            {
                throw new ArgumentException("Expect string or reference");
            }
            bool keepIndices = false;
                if (args.Length >= 2)
            {
                keepIndices = args[1].BoolValue;
            }
            IExternFormulaEditor extService = (IExternFormulaEditor)ctx.ServiceProvider.GetService(typeof(IExternFormulaEditor));
            if (!extService.CheckReferenceName(referenceName))
            {
                throw new ArgumentException(FormulaEditor.WrongReferenceName);
            }
            ctx.MainSyncCtx.Send(
                (obj) =>
                {
                    // Lookup and assignment share one Send callback, so the reference found is the
                    // one that gets modified.
                    IReferenceObject refObj = ReferenceManager.Instance.GetReference(referenceName);
                    if (refObj != null)
                    {
                        if (keepIndices)
                        {
                            // With keepIndices, the reference's current Length is stored as its
                            // Data in place of the previous content.
                            refObj.Data = refObj.Length;
                        }
                        else
                        {
                            refObj.Data = null;
                        }
                    }
                }, null);
            return null;
        }

        /// <summary>
        /// A reference argument returns its Length directly. A string is looked up with
        /// FindReference and gives 0 when no reference matches, and any other argument type also
        /// gives 0.
        /// </summary>
        public static IpValue NTracesInReference(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue referenceValue = args[0];
            if (referenceValue.IsReference)
            {
                return referenceValue.Reference.Length;
            }
            else if (referenceValue.IsString)
            {
                IReferenceObject reference = ReferenceManager.Instance.FindReference(referenceValue.StringValue);
                if (reference != null)
                {
                    return reference.Length;
                }
                else
                {
                    return 0.0;
                }
            }
            return 0.0;
        }

        public static IpValue NormInv(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            double normMean = args[0].DoubleValue;
            double normStDev = args[1].DoubleValue;
            double alpha = args[2].DoubleValue;
            // Argument order is mean, standard deviation, then the probability alpha.
            return Formulas.NormInv(normMean, normStDev, alpha);
        }

        public static IpValue NormDist(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            double x = args[0].DoubleValue;
            double μ = args[1].DoubleValue;
            double σ = args[2].DoubleValue;
            bool cumulative = args[3].BoolValue;
            // The last argument selects the cumulative form when true.
            return Formulas.NormDist(x, μ, σ, cumulative);
        }

        /// <summary>
        /// Returns the name the argument was bound to, not its value; an unnamed value gives its
        /// Name as-is.
        /// </summary>
        public static IpValue VariableToString(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return args[0].Name;
        }

        /// <summary>
        /// Sets the ShowVariable flag on the symbol found by the argument's name in the current
        /// scope, defaulting to true when no second argument is given. Inside a nested scope, the
        /// same value is also defined in the global scope so it is visible there.
        /// </summary>
        public static IpValue ShowVariable(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue variable = args[0];
            IpValue val = ctx.CurrentScope.ResolveSymbol(variable.Name);

            if (args.Length > 1)
            {
                val.ShowVariable = args[1].BoolValue;
            }
            else
            {
                val.ShowVariable = true;
            }

            if (!ctx.GlobalScope.Equals(ctx.CurrentScope))
            {
                string name = val.Name;
                // When the value is one of the four trace kinds, addScopName is true and the plain
                // name is kept. Other values get the scope prefix; for example, with FullScopeName
                // "A" a variable x is defined globally as "A\x".
                bool addScopName = val.IsTrace 
                    || val.IsTraceFile 
                    || val.IsTraceFFT 
                    || val.IsTraceFFTFile;
                if (!addScopName)
                {
                    name = ctx.CurrentScope.FullScopeName + @"\" + val.Name;
                }

                ctx.GlobalScope.DefineSymbol(name, val);
            }
            return null;
        }

        /// <summary>
        /// Builds a dictionary of descriptive entries for the argument. Every type gets name,
        /// dataType, unit, length and value; time traces, spectra and arrays add type-specific
        /// keys.
        /// </summary>
        public static IpValue GetProperties(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            Dictionary<object, IpValue> props = new Dictionary<object, IpValue>();
            IpValue val = args[0];

            string varName = val.Name;

            ChannelInfo channelInfo = val.MetaData.Contains("ChannelInfo", true) ? val.MetaData.ChannelInfo : null;

            ChannelInfoFile channelInfoFile = val.MetaData.Contains("ChannelInfoFile", true) ? val.MetaData.ChannelInfoFile : null;
            props.Add("name", varName);
            props.Add("dataType", val.RenderDataType());
            props.Add("unit", val.Unit);

            // Reading Length can throw for some value types, so the entry falls back to 0.0.
            try
            {
                props.Add("length", val.Length);
            }
            catch (Exception)
            {
                props.Add("length", 0.0);
            }
            props.Add("value", new IpValue(val.Value));

            switch (val.Type)
            {
                case TDataType.dtTrace:
                    props.Add("tBegin", val.WaveformValue.TMin);
                    props.Add("tEnd", val.WaveformValue.TMax);
                    props.Add("tDiff", Math.Abs(val.WaveformValue.TMax - val.WaveformValue.TMin));
                    props.Add("dt", val.WaveformValue.XAxis.Dt);
                    // Sampling rate is the reciprocal of dt; for example, dt = 0.001 gives fs =
                    // 1000.
                    props.Add("fs", 1 / val.WaveformValue.XAxis.Dt);
                    props.Add("triggerTime", val.WaveformValue.XAxis.TrigTime);
                    props.Add("triggerSample", val.WaveformValue.XAxis.TrigSample);
                    // A trace with no absolute time reports the current time instead.
                    props.Add("absTime", val.WaveformValue.XAxis.AbsTime ?? DateTime.Now);

                    string file = ctx.GetFilePathForVariable(varName, false);
                    // With an empty variable name there is no variable file, so the path recorded
                    // in the ChannelInfoFile metadata is used when present.
                    if (string.IsNullOrEmpty(varName))
                    {
                        // in case of constant variable (no tpc/trc file) get hardware info
                        if (channelInfoFile != null)
                        {
                            file = channelInfoFile.FilePath;
                        }
                    }
                    // A path that does not exist on disk is reported as an empty string.
                    props.Add("filepath", File.Exists(file) ? file : "");
                    break;

                case TDataType.dtTraceSpec:
                    props.Add("df", val.WaveformFFTValue.FrequencyStep);
                    props.Add("amplitudes", val.WaveformFFTValue.Amplitude);
                    props.Add("phases", val.WaveformFFTValue.Phase);
                    props.Add("frequencies", val.WaveformFFTValue.Frequencies);
                    props.Add("frequency", val.WaveformFFTValue.Frequency);

                    // The second argument of GetFilePathForVariable is true here and false in the
                    // trace branch.
                    string filepath = ctx.GetFilePathForVariable(varName, true);
                    props.Add("filepath", File.Exists(filepath) ? filepath : "");
                    break;
                case TDataType.dtArray:
                    // Array properties come from GetTimeValues, and its dictionary entries are
                    // merged into the result.
                    IpValue vals = GetTimeValues(ctx, "", new IpValue[] { val });
                    props.AddRange(vals.Dictionary);
                    break;
            }
            return new IpValue(props);
        }

        /// <summary>
        /// Returns 1 or 0 when the other Find overload gives a single position, and a 0/1 flag
        /// array the length of array1 when it gives an array of indices.
        /// </summary>
        public static IpValue Contains(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue array1 = args[0];
            IpValue array2 = args[1];
            bool returnArrayIndices = false;
            if (args.Length > 2)
            {
                returnArrayIndices = args[2].BoolValue;
            }
            IpValue result = Find(array1, array2, returnArrayIndices);
            if (result.IsNumber)
            {
                // A non-negative position means a match was found.
                return (result.DoubleValue >= 0) ? 1 : 0;
            }
            else if (result.IsDoubleArray)
            {
                // For example, with array1 of length 4 and indices [1, 3], the result is [0, 1, 0,
                // 1].
                VirtualArray<double> flags = new VirtualArray<double>(new double[array1.Length]);
                foreach (double index in result.DoubleArray)
                {
                    flags[(int)index] = 1;
                }
                return flags;
            }
            // Result types other than a number or a double array are not handled.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Optional args[2] requests array indices and optional args[3] gives the start position;
        /// they default to false and 0.
        /// </summary>
        public static IpValue Find(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue array1 = args[0];
            IpValue array2 = args[1];
            bool returnArrayIndices = false;
            if (args.Length > 2)
            {
                returnArrayIndices = args[2].BoolValue;
            }
            int startPos = 0;
            if (args.Length > 3)
            {
                startPos = args[3].IntValue;
            }
            return Find(array1, array2, returnArrayIndices, startPos);

        }
    }
}
