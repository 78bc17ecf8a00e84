/*
 * Static functions marked with IpFunctionCall that the formula interpreter calls with a context,
 * an assignment variable name and an argument array. They cover copying files, creating and
 * deleting folders, splitting paths, merging waveforms, writing waveforms into a TPC5 file,
 * reading and setting interpreter variables, showing messages, the debug flag and JSON parsing.
 * CopyFile, DeleteDirectory and CreateDirectory catch every exception and report failure as false.
 * The TPC5 writer finds its open file handles through the DisposableManager service, so repeated
 * calls with the same path append through one handle, and channels and blocks must be addressed in
 * ascending order.
 */
using Solrilor.Utils.Compression;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Solrilor.Licenses;
using Newtonsoft.Json.Linq;

namespace Solrilor.FormulaEditor
{
    using System.IO;
    using Solrilor.AddIn;
    using Solrilor.Controls.Overlays;
    using Solrilor.DataSources;
    using Solrilor.Experiment;
    using Solrilor.FormulaInterface;
    using Solrilor.HdfFiles;
    using Solrilor.HdfFiles.FileStructure;
    using Solrilor.HdfFiles.FileTypes;
    using Solrilor.SignalProcessing.Waveform;
    using Solrilor.Utils;
    using Solrilor.Utils.Interpreter;
    using RuntimeBinder = Microsoft.CSharp.RuntimeBinder;

    /// <summary>
    /// Alle mit [IpFunctionCall()] gekennzeichneten Funktionen m√ºssen static sein und aus genau 3 Argumenten bestehen:
    /// <fieldset>
    ///		<legend>Parameter</legend>
    ///		<para>
    ///			<paramref name="ctx" /> Kontext des Interpreters
    ///		</para>
    ///		<para>
    ///			<paramref name="AssingmentVar" /> Name der Variablen (falls ein Zuweisung erfolgt). Auch wenn eine Zuweisung erfolgt,
    ///			das Ergebniss wird an die Variable zur√ºckgegeben, und muss deswegen auch mit return zur√ºckgegeben werden.
    ///		</para>
    ///		<para>
    ///			<paramref name="args" /> Argumente.
    ///		</para>
    /// </fieldset>
    ///<example>
    /// <code>
    /// [IpFunctionCall()]
    ///	public static IpValue MyFunction(IIpContext ctx, string AssingmentVar, IpValue[] args)
    /// </code>
    /// </example>
    /// </summary>
    public static partial class Functions
    {
        /// <summary>
        /// Kopiert eine Datei von source nach dest
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="AssingmentVar"></param>
        /// <param name="args">args[0]: Quelle
        /// args[1]: Ziel
        /// args[2]: overwrite existing
        /// args[3]: bool cancelAllowed
        /// 
        /// </param>
        /// <returns></returns>
        [IpFunctionCall()]
        public static IpValue CopyFile(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Any exception, including one from having fewer than three arguments, is caught
            // below, so the caller only sees false.
            try
            {
                string source = ctx.ExtendFilePath(args[0].StringValue, false);
                string destination = ctx.ExtendFilePath(args[1].StringValue, false);
                bool overwrite = args[2].BoolValue;
                bool cancelable = false;
                // The fourth argument is optional, and without it the copy cannot be cancelled.
                if (args.Length >= 4)
                {
                    cancelable = args[3].BoolValue;
                }

                // With overwrite false, FailIfExists is added so an existing destination is not
                // replaced.
                FileHelper.CopyFileOptions options = FileHelper.CopyFileOptions.None;
                if (!overwrite)
                {
                    options |= FileHelper.CopyFileOptions.FailIfExists;
                }

                if (cancelable)
                {
                    // The context is passed as the callback state, and CancelCopyFunc casts it
                    // back to IIpContext to read the worker's cancellation flag.
                    FileHelper.CopyFile(source, destination, options, CancelCopyFunc, ctx);
                }
                else
                {
                    FileHelper.CopyFile(source, destination, options, null, null);
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// FileHelper calls this during a cancelable copy. The state must be the IIpContext handed
        /// over by CopyFile, and the copy continues until the context's worker requests
        /// cancellation.
        /// </summary>
        private static FileHelper.CopyFileCallbackAction CancelCopyFunc(System.IO.FileInfo source, System.IO.FileInfo destination, object state, long totalFileSize, long totalBytesTransferred)
        {
            IIpContext context = (IIpContext)state;
            if (context.Worker.IsCancellationRequested)
            {
                return FileHelper.CopyFileCallbackAction.Cancel;
            }
            return FileHelper.CopyFileCallbackAction.Continue;
        }

        [IpFunctionCall()]
        public static IpValue DeleteDirectory(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            try
            {
                string folder = args[0].StringValue;

                // The path is translated by EnvironmentPathManager first. A result that is still
                // relative is then resolved against the experiment folder, so "data\old" becomes
                // ExperimentPath\data\old.
                folder = EnvironmentPathManager.Instance.Translate(folder);

                if (!System.IO.Path.IsPathRooted(folder))
                {
                    folder = System.IO.Path.Combine(ExperimentHandle.ExperimentPath, folder);
                }

                // The recursive flag deletes all contents too, and a missing folder throws and so
                // returns false.
                System.IO.Directory.Delete(folder, true);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        [IpFunctionCall()]
        public static IpValue CreateDirectory(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            try
            {
                string folder = args[0].StringValue;
                folder = EnvironmentPathManager.Instance.Translate(folder);

                if (!System.IO.Path.IsPathRooted(folder))
                {
                    folder = System.IO.Path.Combine(ExperimentHandle.ExperimentPath, folder);
                }

                // Directory.CreateDirectory also creates any missing parent folders and does not
                // fail if the folder already exists.
                System.IO.Directory.CreateDirectory(folder);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        [IpFunctionCall()]
        public static IpValue GetFileExtension(IIpContext ctx, string AssingmentVar, IpValue[] args) // path, allowedExtensions
        {
            // The optional second argument is enumerated and each element is added as its ToString
            // text. Without it the list stays empty and PathHelper gets no allowed extensions.
            var allowedExtensions = new List<string>();
            if (args.Length >= 2)
            {
                foreach (var obj in args[1])
                {
                    allowedExtensions.Add(obj.ToString());
                }
            }
            return PathHelper.GetExtension(args[0].StringValue, allowedExtensions);
        }

        [IpFunctionCall()]
        public static IpValue GetFilename(IIpContext ctx, string AssingmentVar, IpValue[] args) // path, withoutExt
        {
            string path = args[0].StringValue;
            // With one argument the name keeps its extension, and a true second argument strips
            // it.
            if (args.Length == 1)
                return System.IO.Path.GetFileName(path);
            else
                return args[1].BoolValue ? System.IO.Path.GetFileNameWithoutExtension(path) : System.IO.Path.GetFileName(path);
        }

        [IpFunctionCall()]
        public static IpValue GetDirectoryName(IIpContext ctx, string AssingmentVar, IpValue[] args) // path
        {
            string path = args[0].StringValue;
            // Unlike DeleteDirectory and CreateDirectory, the path is used as given, without
            // translation or resolution against the experiment folder.
            return System.IO.Path.GetDirectoryName(path);
        }

        [IpFunctionCall()]
        public static IpValue DirectoryExists(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string path = args[0].StringValue;
            // A relative path here is checked against the process working directory, not the
            // experiment folder.
            return System.IO.Directory.Exists(path);
        }

        /// <summary>
        /// Verbindet Traces miteinander
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="AssingmentVar"></param>
        /// <param name="args">
        /// 0: continous merge
        /// 1-1000: Traces
        /// </param>
        /// <returns></returns>
        [IpFunctionCall()]
        public static IpValue MergeTraces(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Traces are either the elements of one list argument or the remaining plain
            // arguments, optionally preceded by a numeric continuity flag.
            List<Waveform> traces = new List<Waveform>();



            int tracesStartFrom = 0;
            bool continuous = false;
            // A leading number shifts the trace start to index 1 and sets continuous for any value
            // above zero. For example, (1, a, b) merges a and b continuously, (0, a, b) merges
            // them non-continuously, and (a, b) starts at index 0 with continuous false.
            if (args[0].IsNumber)
            {
                tracesStartFrom ++;
                continuous =  args[0].DoubleValue <= 0 ? false : true;
            }

            // When the first trace argument is a list, only its Waveform elements are taken. Other
            // elements and any arguments after the list are ignored.
            if (args[tracesStartFrom].IsList)
            {
                List<Object> listWithTraces = args[tracesStartFrom].ListValue;

                foreach (Object objT in listWithTraces)
                {
                    if (objT is Waveform)
                    {
                        Waveform t = (Waveform)objT;
                        traces.Add(t);
                    }
                }
            }
            else
            {
                // Otherwise every remaining argument is converted through WaveformValue.
                for (int i = tracesStartFrom; i < args.Length; i++)
                {
                    IpValue ipVal = args[i];
                    traces.Add(ipVal.WaveformValue);
                }
            }

            // The flag and the collected traces are handed to Waveform.ContinuousMerging, which
            // builds the single result waveform.
            Waveform trace = Waveform.ContinuousMerging(continuous, traces);

            return new IpValue(trace);
        }

        /// <summary>
        /// SST --> file, channel
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        [IpFunctionCall()]
        public static IpValue MergeTraces_SST(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            // The file path and channel name are followed by the traces from index 2, written to
            // channel 0, block 0 with trigger sample and trigger time 0.
            string filepath = args[0].StringValue;
            string channelName = args[1].StringValue;

            int tracesStartFrom = 2;
            MergeTraces(ctx, filepath, channelName, 0, 0, 0, 0, tracesStartFrom, args);
            return null;
        }

        /// <summary>
        /// SSNT --> file, channel, block
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        [IpFunctionCall()]
        public static IpValue MergeTraces_SSNT(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            string filepath = args[0].StringValue;
            string channelName = args[1].StringValue;

            // The channel index comes from argument 2, the traces start at index 3, and the block
            // and trigger values stay 0.
            int channelIdx = args[2].IntValue;
            int blockIdx = 0;
            long triggerSample = 0;
            double triggerTime = 0;

            int tracesStartFrom = 3;
            MergeTraces(ctx, filepath, channelName, channelIdx, blockIdx, triggerSample, triggerTime, tracesStartFrom, args);
            return null;
        }

        /// <summary>
        /// filename, channel, block
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="assingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        [IpFunctionCall()]
        public static IpValue MergeTraces_SSNNNNT(IIpContext ctx, string assingmentVar, IpValue[] args)
        {
            string filepath = args[0].StringValue;
            string channelName = args[1].StringValue;

            // The full form reads channel, block, trigger sample and trigger time from arguments 2
            // to 5, and the traces start at index 6.
            int channelIdx = args[2].IntValue;
            int blockIdx = args[3].IntValue;
            long triggerSample = args[4].LongValue;
            double triggerTime = args[5].DoubleValue;

            int tracesStartFrom = 6;

            MergeTraces(ctx, filepath, channelName, channelIdx, blockIdx, triggerSample, triggerTime, tracesStartFrom, args);

            return null;
        }

        /// <summary>
        /// Shared writer for the three MergeTraces variants. It opens or reuses the file, makes
        /// sure the channel and block exist, and appends every trace from tracesStartFrom onward to
        /// that block.
        /// </summary>
        private static void MergeTraces(IIpContext ctx, string filepath, string channelName, int channelIdx, int blockIdx, long triggerSample, double triggerTime, int tracesStartFrom, IpValue[] args)
        {
            string zipPath;
            // ZipHelper returns the path part in filepath, which is then extended by the context
            // before the handle lookup.
            ZipHelper.ExtractZipPathFromString(filepath, out filepath, out zipPath);
            filepath = ctx.ExtendFilePath(filepath, true);

            // The "as" cast yields null if no DisposableManager service is registered.
            DisposableManager dispManager = ctx.ServiceProvider.GetService(typeof(DisposableManager)) as DisposableManager;

            // An already open write handle is reused when its FilePath string equals the extended
            // path exactly, so one file receives appends from several calls.
            var tpc5fileObj = dispManager.Disposables.Find((item) => item is Tpc5FileWriteHandle && ((Tpc5FileWriteHandle)item).FilePath.Equals(filepath));

            Tpc5FileWriteHandle fw = null;
            if (tpc5fileObj != null)
            {
                fw = (Tpc5FileWriteHandle)tpc5fileObj;
            }
            else
            {
                // A newly opened handle is added to the manager's list so later calls with the
                // same path find it.
                fw = Tpc5FileManager.OpenFileForReadWrite(filepath, true, false);
                if (dispManager != null)
                {
                    dispManager.Disposables.Add(fw);
                }
            }

            // If the handle is not open, the call returns without writing and without an error.
            if (fw.IsOpen)
            {
                ITpc5File f = fw.Tpc5File;

                IMeasurement m;
                if (f.Measurements[0].Channels.Count == 0)
                {
                    m = f.AppendMeasurement();
                }
                // Writing targets the first measurement.
                m = f.Measurements[0];

                IChannel c;
                // A channel index equal to the current count appends a new channel, and a larger
                // one throws. For example, with 2 channels index 2 appends and index 3 throws.
                if (m.Channels.Count <= channelIdx)
                {
                    // append new channel
                    if (m.Channels.Count + 1 <= channelIdx)
                    {
                        throw new ArgumentException("You have to access each channel continuously");
                    }
                    c = m.AppendChannel();
                    c.Name = channelName;
                    // The unit comes from the first trace argument. The range starts inverted,
                    // with min at MaxValue and max at MinValue, so the first sample written sets
                    // both bounds.
                    c.PhysicalUnit = args[tracesStartFrom].Unit;
                    c.RangeMin = double.MaxValue;
                    c.RangeMax = double.MinValue;
                }
                else
                {
                    c = m.Channels[channelIdx];
                }


                IBlock b;
                // Blocks follow the same rule as channels, so only the next index after the last
                // existing block can be appended.
                if (c.Blocks.Count <= blockIdx)
                {
                    if (c.Blocks.Count + 1 <= blockIdx)
                    {
                        throw new ArgumentException("You have to access each block continuously");
                    }
                    // append new block
                    b = c.AppendBlock();

                    // The sample rate is the reciprocal of the first trace's Dt, for example Dt
                    // 0.001 gives 1000 Hz. The start time is set only when the trace has an
                    // absolute time.
                    b.SampleRateHertz = 1 / args[tracesStartFrom].WaveformValue.XAxis.Dt;
                    if (args[tracesStartFrom].WaveformValue.XAxis.AbsTime.HasValue)
                    {
                        b.StartTime = args[tracesStartFrom].WaveformValue.XAxis.AbsTime.Value;
                    }
                    // The trigger values apply only to a newly created block, and an existing
                    // block keeps its own.
                    b.TriggerSample = triggerSample;
                    b.TriggerTimeSeconds = triggerTime;
                }
                else
                {
                    b = c.Blocks[blockIdx];
                }



                // The channel and block are looked up again by index from the file before writing.
                c = f.Measurements[0].Channels[channelIdx];
                b = c.Blocks[blockIdx];

                // Each trace is appended to the same block in argument order, so the block grows
                // with every trace.
                for (int traceIdx = tracesStartFrom; traceIdx < args.Length; traceIdx++)
                {
                    IpValue trace = args[traceIdx];

                    Waveform w = trace.WaveformValue;
                    long length = w.Length;
                    long block_offset = 0;

                    while (length > 0)
                    {
                        // Samples are copied in chunks of at most 32768. For example, 70000
                        // samples are written as 32768, 32768 and 4464.
                        long currentLength = Math.Min(32768, length);
                        double[] block = new double[currentLength];

                        for (int i = 0; i < block.Length; i++)
                        {
                            block[i] = w.Samples[block_offset + i];

                            // The channel range widens per sample and keeps growing across calls
                            // that write to the same channel.
                            if (block[i] < c.RangeMin)
                            {
                                c.RangeMin = block[i];
                            }
                            if (c.RangeMax < block[i])
                            {
                                c.RangeMax = block[i];
                            }
                        }

                        // After each chunk, the offset advances and the remaining length shrinks
                        // by the chunk size until none is left.
                        b.AppendData(block, 0, block.Length);
                        block_offset += currentLength;
                        length -= currentLength;
                    }
                }
            }
        }

        [IpFunctionCall()]
        public static IpValue GetVariableValue(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // The optional second argument chooses the global scope instead of the current one.
            string name = args[0].StringValue;
            bool global = false;
            if (args.Length >= 2)
            {
                global = args[1].BoolValue;
            }


            IpValue varValue = null;
            if (global)
            {
                varValue = ctx.GlobalScope.ResolveSymbol(name);
            }
            else
            {
                varValue = ctx.CurrentScope.ResolveSymbol(name);
            }
            if (varValue != null)
            {
                varValue = varValue.Clone();

                varValue.CreateVariableName = ""; // dont write back to the variable
                // The global-scope flag is also reset on the copy, complementing the cleared
                // target name.
                varValue.VariableUseGlobalScope = false;

                return varValue;
            }
            else
            {
                // Variable does not exist - maybe it is a valid variable string

                Match m = RegexPatterns.ChannelExpression.Match(name);
                // If no variable has that name, the name is parsed as a hardware channel
                // expression with device, board, input, an optional block and an optional math
                // type.
                if (m.Success)
                {
                    // "@" selects channel standard deviation, "%" selects power spectrum, and any
                    // other math type leaves None.
                    Group mathType = m.Groups["MathType"];

                    CalculationType type = CalculationType.None;
                    if (mathType != null)
                    {
                        string strType = mathType.Value;

                        if (strType.Equals("@"))
                        {
                            type = CalculationType.ChannelStandardDeviation;
                        }
                        else if (strType.Equals("%"))
                        {
                            type = CalculationType.ChannelPowerSpectrum;
                        }
                    }



                    string device = m.Groups["device"].Value;
                    string board = m.Groups["board"].Value;
                    string input = m.Groups["input"].Value;
                    string block = m.Groups["block"].Value;

                    // Device and input are parsed as integers, the board is its first character,
                    // and an empty block group means block 0.
                    return ctx.GetHardwareChannel(int.Parse(device), board[0], int.Parse(input), string.IsNullOrEmpty(block) ? 0 : int.Parse(block), type);
                }
                else
                {
                    // A name that is neither a variable nor a channel expression yields NaN
                    // instead of an error.
                    return new IpValue(double.NaN);
                }
            }
        }

        [IpFunctionCall()]
        public static IpValue SetVariableValue(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string name = args[0].StringValue;

            // Nothing is stored here. The argument value is tagged with the target name and
            // returned, which is the same tag GetVariableValue clears so that read values are not
            // written back.
            args[1].CreateVariableName = name;

            if (args.Length >= 3)
            {
                // An optional third argument selects the global scope for that assignment.
                args[1].VariableUseGlobalScope = args[2].BoolValue;
            }

            return args[1];
        }

        [IpFunctionCall()]
        public static IpValue SetMessage(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            bool show_overlay = false;
            // The overlay is shown only with exactly two arguments and a second value of exactly
            // 1. A value such as 2 still sends the text to the status line.
            if (args.Length == 2)
            {
                show_overlay = args[1].DoubleValue == 1;
            }

            if (show_overlay)
            {
                var extendern = ctx.ServiceProvider.GetService(typeof(IExternFormulaEditor));
                // Without an external formula editor service, the message is dropped and null is
                // returned.
                if (extendern == null)
                    return null;
                IExternFormulaEditor extern_manuallog = (IExternFormulaEditor)extendern;

                // The overlay is built on the main synchronization context through Send, which
                // blocks until the overlay is created.
                ctx.MainSyncCtx.Send((obj) =>
                {
                    OverlaySettings settings = new OverlaySettings(extern_manuallog.MainControl,
                        args[0].StringValue, //Text
                        FormulaEditor.Message_32x32);

                    TextOverlay.CreateOverlay(settings);
                }, null);
            }
            else
            {
                // Without an overlay, the text goes to the interpreter's status through the
                // context.
                ctx.SetStatus(args[0].StringValue);
            }
            return null;
        }

        [IpFunctionCall()]
        public static IpValue IsDebug(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(ctx.IsDebug);
        }

        [IpFunctionCall()]
        public static IpValue ParseJSON(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string json = args[0].StringValue;
            // The result is converted by ParseDeserializedObject, starting without a previous
            // object. A value that is not a JToken reaches it as null.
            dynamic deserializedObject = JsonConvert.DeserializeObject(json);

            var value = ParseDeserializedObject(deserializedObject as JToken, /**lastObject**/ null);

            return new IpValue(value);
        }
    }
}
