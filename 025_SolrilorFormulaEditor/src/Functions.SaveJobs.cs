/*
 * Implements formula functions that query and stop background calculations and manipulate strings,
 * and turns traces into DataSourceJob lists that are then written to disk. Every public formula
 * function takes the context, an assignment variable name and an argument array, and returns an
 * IpValue. Saving runs in order: a GetSaveJobs overload wraps waveforms, FFT waveforms, file paths
 * or job expressions into data sources and prepares jobs, passing the caller's openedFiles list
 * through to HdfHelper. SaveFiles then exports the finished job list, and DisposeDataSourceJobs
 * releases the jobs afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Solrilor.DataSources;
using Solrilor.FormulaInterface;
using Solrilor.HdfFiles;
using Solrilor.SignalProcessing.Waveform;

namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {

        #region static functions

        #region GetCalculationResults_t
        /// <summary>
        /// Copies the result map of the calculation named by the first argument into a new
        /// object-keyed dictionary, which the return statement turns into an IpValue through an
        /// implicit conversion.
        /// </summary>
        public static IpValue GetCalculationResults(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var calcHandle = args[0].StringValue;

            var calcResults = ctx.GetCalculationResults(calcHandle);

            var dict = new Dictionary<object, IpValue> ();
                // A calculation with no Results map yields an empty dictionary instead of an
                // error.
                if (calcResults.Results != null)
                {
                    foreach (var key in calcResults.Results.Keys)
                    {
                        dict.Add(key, calcResults.Results[key]);
                    }
                }

            return dict;
        }
        #endregion

        #region IsCalculating_t
        /// <summary>
        /// Returns true if at least one of the given calculation handles is still active, ORing the
        /// context's answer for each handle. A list, a string array or plain arguments are all
        /// accepted as the handle set.
        /// </summary>
        public static IpValue IsCalculating(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            bool IsCalc = false;
            if (args[0].IsList)
            {
                foreach (var Obj in args[0].ListValue)
                {
                    // List items that are not strings are skipped, so a list holding no strings
                    // gives false.
                    if (Obj is string)
                    {
                        IsCalc |= ctx.IsCalculationActive(Obj.ToString());
                    }
                }
            }
            else if(args[0].IsStringArray)
            {
                foreach (var Obj in args[0].StringArray.ToArray())
                {
                    IsCalc |= ctx.IsCalculationActive(Obj);
                }
            }
            else
            {
                // Here every argument, not only the first, is taken as a handle:
                // IsCalculating("a", "b") is true when either "a" or "b" is running.
                foreach (var arg in args)
                {
                    IsCalc |= ctx.IsCalculationActive(arg.StringValue);
                }
            }
            return IsCalc;
        }
        #endregion
        #region StopCalculation_t
        public static IpValue StopCalculation(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var calcHandle = args[0].StringValue;
            // Whatever the context returns for the stop request is handed back to the formula as
            // the function result.
            return ctx.StopCalculation(calcHandle);
        }
        #endregion

        #region FormatString
        /// <summary>
        /// Composite formatting: the first argument is the format and the remaining arguments fill
        /// its placeholders in order, so ("{0}-{1}", 3, "x") gives "3-x".
        /// </summary>
        public static IpValue FormatString(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string format = args[0].StringValue;
            // With only a format argument this array is empty, and string.Format throws
            // FormatException if the format still refers to {0}.
            object[] args2 = new object[args.Length - 1];
            for (int i = 1; i < args.Length; i++)
            {
                var a = args[i];
                args2[i - 1] = a.Value;
            }
            return string.Format(format, args2);
        }
        #endregion

        #region ReplaceString
        public static IpValue ReplaceString(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string str = args[0].StringValue;
            // String.Replace swaps every occurrence of the second argument for the third and
            // throws ArgumentException when the searched text is empty.
            return str.Replace(args[1].StringValue, args[2].StringValue);
        }
        #endregion

        #region UnescapeString
        /// <summary>
        /// Turns backslash escape pairs into their control characters one pair at a time, so text
        /// holding a backslash followed by t becomes a single tab.
        /// </summary>
        public static IpValue UnescapeString(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string str = args[0].StringValue;
            // Each replacement works on the output of the previous one, so the sequence order
            // decides how overlapping escape pairs are handled.
            str = str.Replace("\\\"", "\"");
            str = str.Replace("\\r", "\r");
            str = str.Replace("\\n", "\n");
            str = str.Replace("\\t", "\t");
            str = str.Replace("\\b", "\b");
            str = str.Replace("\\a", "\a");
            str = str.Replace("\\f", "\f");
            str = str.Replace("\\v", "\v");
            str = str.Replace("\\'", "\'");
            return str;
        }
        #endregion

        #region SplitStringList
        /// <summary>
        /// Splits on the whole separator string, not on single characters.
        /// </summary>
        public static IpValue SplitString(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            string str = args[0].StringValue;
            string splitter = args[1].StringValue;
            // StringSplitOptions.None keeps empty entries, so splitting "a,,b" on "," yields three
            // items: "a", "" and "b".
            return new IpValue(str.Split(new string[] { splitter }, StringSplitOptions.None));
        }
        #endregion

        /// <summary>
        /// only floating numbers at the beginning are accepted, else NaN
        /// </summary>
        /// <param name="ctx"></param>
        /// <param name="AssingmentVar"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static IpValue StringToNumber(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // A full parse with the current culture is tried first, so "12.5" returns 12.5
            // directly.
            string str = args[0].StringValue;
            double res = double.NaN;
            bool suc = double.TryParse(str, out res);
            if (suc)
                return new IpValue(res);
            // Only if the whole string fails to parse is the first match of _floatingNumber parsed
            // on its own; with no match the result is NaN.
            Match m = _floatingNumber.Match(str);
            if (m.Success)
            {
                return new IpValue(double.Parse(m.Value));
            }
            return new IpValue(double.NaN);
        }
        
        /// <summary>
        /// The comparison is exact and case-sensitive and needs the leading dot, so ".TPC5" or
        /// "tpc5" return false.
        /// </summary>
        public static bool HasValidExtension(string extension)
        {
            switch (extension)
            {
                default: return false;
                case ".tpc5":
                case ".tps5":
                    return true;
            }
        }

        /// <summary>
        /// Opens each file and creates a data source for every channel of every measurement, each
        /// linked to a new TpcFFTDataSource drain. Jobs are prepared per file over the full time
        /// range without data reduction, with CheckBlock picking whole blocks.
        /// </summary>
        private static List<DataSourceJob> CreateTps5Jobs(string[] files, IIpContext ctx, List<IDisposable> openedFiles)
        {
            List<DataSourceJob> jobs = new List<DataSourceJob>();
            
            foreach (var file in files)
            {
                // A missing file throws EvalError at once, so files later in the array are not
                // processed.
                if (!File.Exists(file))
                {
                    throw new EvalError(FormulaEditor.FileNotFound);
                }

                List<object> dataSources = new List<object>();
                var h5 = Tpc5FileManager.OpenFileForRead(file, false);
                for (int m = 0; m < h5.Tpc5File.Measurements.Count; m++)
                {
                    var measurement = h5.Tpc5File.Measurements[m];
                    for (int i = 0; i < measurement.Channels.Count; i++)
                    {
                        var ds = new Tpc5FileDataSource(h5, m, i, false);
                        
                        var fftDs = new TpcFFTDataSource(ctx.MainSyncCtx, false);
                        ds.SetLinkedDataDrain(fftDs);
                        dataSources.Add(ds);
                    }
                }

                // If preparing jobs for one file throws, that file contributes no jobs and the
                // loop goes on with the next file.
                try
                {
                    var curJobs = HdfHelper.PrepareDataSourceJobs(dataSources, openedFiles, double.NegativeInfinity, double.PositiveInfinity, Utils.DataReductionInfo.None, Utils.DataReductionInfo.None, CheckBlock);
                    jobs.AddRange(curJobs);
                }
                catch (Exception)
                {
                }
            }
            return jobs;
        }
        /// <summary>
        /// Works like CreateTps5Jobs but without FFT drains, and it renames channels from
        /// channelNames in the order they are met.
        /// </summary>
        private static List<DataSourceJob> CreateTpc5Jobs(string[] files, IIpContext ctx, string[] channelNames, List<IDisposable> openedFiles)
        {
            List<DataSourceJob> jobs = new List<DataSourceJob>();
            // The counter runs across all files: with two files of two channels each and three
            // names, the first three channels are renamed and the fourth keeps its own name.
            int channelCount = 0;
            for (int f = 0;f < files.Length;f++)
            {
                var file = files[f];
                if (!File.Exists(file))
                {
                    throw new EvalError(FormulaEditor.FileNotFound);
                }

                List<object> dataSources = new List<object>();
                var h5 = Tpc5FileManager.OpenFileForRead(file, false);
                for (int m = 0; m < h5.Tpc5File.Measurements.Count; m++)
                {
                    var measurement = h5.Tpc5File.Measurements[m];
                    for (int i = 0; i < measurement.Channels.Count; i++)
                    {
                        var ds = new Tpc5FileDataSource(h5, m, i, false);

                        if (channelNames != null  && channelCount < channelNames.Length)
                        {
                            ds.ChannelName = channelNames[channelCount];
                            channelCount++;
                        }
                        dataSources.Add(ds);
                    }
                }

                try
                {
                    var curJobs = HdfHelper.PrepareDataSourceJobs(dataSources, openedFiles, double.NegativeInfinity, double.PositiveInfinity, Utils.DataReductionInfo.None, Utils.DataReductionInfo.None, CheckBlock);
                    jobs.AddRange(curJobs);
                }
                catch (Exception)
                {
                }
            }
            return jobs;
        }
        /// <summary>
        /// Job-preparation callback that ignores the requested time limits and selects every block
        /// whole, from sample 0 to the block's length, always accepting it.
        /// </summary>
        private static bool CheckBlock(WaveformDataSource DataSource, int BlockNr, double tStart, double tEnd, out long startSample, out long endSample, object MetaData)
        {
            startSample = 0;
            endSample = DataSource.BlockLength(BlockNr);
            return true;
        }

        /// <summary>
        /// Builds an in-memory FFT data source from a WaveformFFT: amplitude and phase share one
        /// frequency axis and one FFTInfo tag. An existing memory source with the same name is
        /// updated instead of a new one being created.
        /// </summary>
        public static TpcFFTDataSource CreateMemorySource(string UniqueName, WaveformFFT waveform)
        {
            List<Graph.Drawing.AbstractTimeData> X = new List<Graph.Drawing.AbstractTimeData>();
            List<Graph.Drawing.AbstractTimeData> Y = new List<Graph.Drawing.AbstractTimeData>();

            // The amplitude holds a half spectrum, so N is the full transform length. With 513
            // amplitude values, N is 1024 and N_hs is 513, one axis point per amplitude value.
            int N = (int)(waveform.Amplitude.Length - 1) * 2;
            int N_hs = N / 2 + 1;
            double[] time = new double[N_hs];
            // Frequency step per bin: with Frequency 1024 and N 1024, df is 1 and the axis runs
            // from 0 to 512.
            double df = waveform.Frequency / N;
            for (int i = 0; i < N_hs; i++)
            {
                time[i] = i * df;
            }

            Graph.Drawing.TimeData td = new Graph.Drawing.TimeData(time, waveform.Amplitude.ToArray());
            FFTInfo fftInfo = new FFTInfo(0, false);
            fftInfo.Name = UniqueName;
            fftInfo.PhysUnit = waveform.YUnit;
            fftInfo.StartDate = DateTime.Now;
            fftInfo.FrequenceStep = df;                
            td.Tag = fftInfo;
            X.Add(td);

            td = new Graph.Drawing.TimeData(time, waveform.Phase.ToArray());
            td.Tag = fftInfo;
            Y.Add(td);

            // Amplitude curves go in as the X list and phase curves as the Y list, with NaN axis
            // limits.
            SpectrumData tData = new SpectrumData(X, double.NaN, double.NaN, Y, double.NaN, double.NaN);
            var metaAmplitude = new MeasurementMetaData.AmplitudeMetaData(UniqueName);
            metaAmplitude.PhysicalUnit = waveform.YUnit;
            // The amplitude metadata range is taken from the actual minimum and maximum of the
            // amplitude values.
            var minMax = SignalProcessing.SignalMath.Scalar.GetMinMaxAndSumInfo(waveform.Amplitude);
            metaAmplitude.RangeMin = minMax.Min;
            metaAmplitude.RangeMax = minMax.Max;

            var metaTime = new MeasurementMetaData.TimeMetaData(waveform.Amplitude.Length, waveform.Frequency);
            // Looks up a memory source registered under UniqueName. The cast assumes any source
            // found for CalculationType.FFT is a TpcFFTDataSource.
            TpcFFTDataSource fftDS = (TpcFFTDataSource)TpcDataSourceManager.Instance.GetMemorySource(UniqueName, CalculationType.FFT);
            if (fftDS == null)
            {
                fftDS = new TpcFFTDataSource(UniqueName, tData, metaAmplitude, metaTime, false);
            }
            else
            {
                fftDS.SetStaticFFTSource(tData, metaAmplitude, metaTime);
            }
            return fftDS;
        }

        /// <summary>
        /// Creates save jobs for a mixed list of traces, choosing the wrapping by runtime type.
        /// Types are tested in order: Waveform, WaveformFFT, string, trace-file IpValue, FFT-file
        /// IpValue. Any other entry throws NotSupportedException.
        /// </summary>
        public static List<DataSourceJob> GetSaveJobs(IIpContext ctx, string filepath, List<object> traces, string[] names, List<IDisposable> openedFiles)
        {
            string channelBase = "channel";
            List<DataSourceJob> jobs = new List<DataSourceJob>();
            List<string> filestosave = new List<string>();
            for (int i = 0; i < traces.Count; i++)
            {
                object trace = traces[i];
                // The default name uses the position, so trace 2 becomes "channel2" unless names
                // supplies an entry at that index.
                string name = channelBase + i.ToString();
                if (names != null && i < names.Length)
                {
                    name = names[i];
                }
                if (trace is Waveform)
                {
                    Waveform wf = (Waveform)trace;
                    TpcVirtualArrayDataSource ds = new TpcVirtualArrayDataSource(name, wf, false);
                    DataSourceJob job = HdfHelper.PrepareDataSourceJob(ds, openedFiles);
                    jobs.Add(job);
                }
                else if (trace is WaveformFFT)
                {
                    WaveformFFT wfft = (WaveformFFT)trace;
                    TpcFFTDataSource fftds = CreateMemorySource(name, wfft);
                    DataSourceJob job = HdfHelper.PrepareDataSourceJob(fftds, openedFiles);
                    jobs.Add(job);
                }
                else if (trace is string)
                {
                    string expression = (string)trace;
                    // A string is first resolved as a TPC5 file path. If that file exists, all its
                    // channels are read, and they are named from the start of the whole names
                    // array, not from index i.
                    string abspath = ctx.GetRootedTpc5FilePath(expression);
                    if (File.Exists(abspath))
                    {
                        List<DataSourceJob> curjobs = CreateTpc5Jobs(new string[] { abspath }, ctx, names != null ? names.ToArray() : null, openedFiles);
                        jobs.AddRange(curjobs);
                    }
                    else
                    {
                        // Otherwise the string is parsed as a job description, in TPS5 mode when
                        // the target path is a TPS5 file. Its jobs are merged before preparation.
                        JobDescr jd = JobDescr.FromString(expression, Experiment.ExperimentHandle.IsTps5(filepath));
                        jd.MergeJobs();
                        List<DataSourceJob> curjobs = HdfHelper.PrepareDataSourceJobs(jd, openedFiles);
                        jobs.AddRange(curjobs);
                    }
                    if (names != null && i < names.Length)
                    {
                        filestosave.Add(name);
                    }
                }
                else if (trace is IpValue && ((IpValue)trace).IsTraceFile)
                {
                    IpValue ipVal = (IpValue)trace;
                    // Loads the referenced trace file into a Waveform, which is then saved like an
                    // in-memory waveform under the resolved name.
                    Waveform wf = ctx.OpenFile(ipVal.StringValue, 0, 0, 0, -1);
                    TpcVirtualArrayDataSource ds = new TpcVirtualArrayDataSource(name, wf, false);
                    DataSourceJob job = HdfHelper.PrepareDataSourceJob(ds, openedFiles);
                    jobs.Add(job);
                }
                else if (trace is IpValue && ((IpValue)trace).IsTraceFFTFile)
                {
                    IpValue ipVal = (IpValue)trace;
                    WaveformFFT wf = ctx.OpenFFTFile(ipVal.StringValue);
                    TpcFFTDataSource fftds = CreateMemorySource(name, wf);
                    DataSourceJob job = HdfHelper.PrepareDataSourceJob(fftds, openedFiles);
                    jobs.Add(job);
                }
                else
                {
                    throw new NotSupportedException();
                }
            }

            return jobs;
        }

        /// <summary>
        /// Creates save jobs from IpValue traces. In-memory FFTs and waveforms are wrapped at once,
        /// while FFT trace files are collected and processed together after the loop, so their jobs
        /// follow all in-memory jobs.
        /// </summary>
        public static List<DataSourceJob> GetSaveJobs(IIpContext ctx, List<IpValue> traces, List<IDisposable> openedFiles)
        {
            List<string> filestosave = new List<string>();
            List<DataSourceJob> jobs = new List<DataSourceJob>();
            for (int i = 0; i < traces.Count; i++)
            {
                string name = traces[i].Name;
                // Name fallback order: trace name, ChannelInfo text, ChannelInfoFile channel name,
                // then a random string, so every in-memory job gets a name.
                if (string.IsNullOrEmpty(name))
                {
                    ChannelInfo info = traces[i].MetaData.Contains("ChannelInfo", true) ? traces[i].MetaData.ChannelInfo : null;
                    ChannelInfoFile infoFile = traces[i].MetaData.Contains("ChannelInfoFile", true) ? traces[i].MetaData.ChannelInfoFile : null;
                    if (info != null)
                        name = info.ToString();
                    else if (infoFile != null)
                        name = infoFile.ChannelName;
                    if (string.IsNullOrEmpty(name))
                        name = Solrilor.Utils.StringHelper.GetRandomString();
                }
                if (traces[i].IsTraceFFTFile)
                {
                    filestosave.Add(traces[i].StringValue);
                }
                else if (traces[i].IsTraceFFT)
                {
                    WaveformFFT wf = traces[i].WaveformFFTValue;
                    TpcFFTDataSource ds = CreateMemorySource(name, wf);
                    DataSourceJob job = HdfHelper.PrepareDataSourceJob(ds, openedFiles);
                    jobs.Add(job);
                }
                else
                {
                    // Every trace that is neither an FFT file nor an FFT is read as a plain
                    // waveform.
                    Waveform wf = traces[i].WaveformValue;
                    TpcVirtualArrayDataSource ds = new TpcVirtualArrayDataSource(name, wf);
                    DataSourceJob job = HdfHelper.PrepareDataSourceJob(ds, openedFiles);
                    jobs.Add(job);
                }
            }
            if (filestosave.Count > 0)
            {
                var curjobs = CreateTps5Jobs(filestosave.ToArray(), ctx, openedFiles);
                
                jobs.AddRange(curjobs);
            }
            return jobs;
        }

        /// <summary>
        /// Saves the prepared jobs to filepath and returns whether it succeeded; an empty or null
        /// job list returns false and writes nothing.
        /// </summary>
        public static bool SaveFiles(IIpContext ctx, string filepath, string[] options, List<string> names, List<DataSourceJob> jobList)
        {
            var extServices = (IExternFormulaEditor)ctx.ServiceProvider.GetService(typeof(IExternFormulaEditor));
        
            // The extension is read from the path as given, before the context extends it, and
            // chooses the exporter.
            var ext = Path.GetExtension(filepath);
            filepath = ctx.ExtendFilePath(filepath, true);
            filepath = Utils.FileHelper.IncrementFileName(filepath, ctx.IncrementedFiles);       //已保存文件中有相同的文件名

            var fileExport = FileExport.UserInterface.ExportFunctions.GetFileExport(ext);
            bool success = false;
            try
            {
                if (jobList != null && jobList.Count > 0)
                {
                    ctx.SetStatus(string.Format(FormulaEditor.SaveFile, filepath));

                    // When FileExport knows the extension its exporter does the save. Otherwise
                    // the jobs are written as TPC5, using the HDF block format from the
                    // IExternFormulaEditor service or the default when that service is absent.
                    if (fileExport != null)
                        success = FileExport.UserInterface.ExportFunctions.Save(filepath, options, names, jobList, Experiment.ExperimentHandle.ExperimentPath, null, null);
                    else
                    {
                        HdfHelper.SaveFilesTPC5(jobList, filepath, null, false, (extServices != null) ? extServices.HdfBlockFormat : default(HdfFormatVersion), null, null, ctx.Worker);
                        success = true;
                    }
                } 
            }
            catch (Exception)
            {
                success = false;
            }
            finally
            {
                // The status text set before saving is cleared on every path, including failures.
                ctx.SetStatus(null);
            }
            return success;
        }

        /// <summary>
        /// Disposes each job in list order without removing it from the list; an exception from one
        /// job stops the rest.
        /// </summary>
        public static void DisposeDataSourceJobs(List<DataSourceJob> jobs)
        {
            for (int i = 0; i < jobs.Count; i++)
                jobs[i].Dispose();
        }
        #endregion
    }
}
