/*
 * Provides script-callable file functions for the formula language: saving data sources and
 * waveforms into export files, and reading, writing, closing, deleting and moving text files. The
 * SaveFile variants turn their arguments into DataSourceJob lists and pass them, with an optional
 * option array and the target path, to SaveFiles. They then dispose the jobs and the helper
 * objects collected along the way. Text reads and writes share open streams through the
 * DisposableManager service, where each path keeps one registered reader or writer. Successive
 * WriteLine, Write, WriteColumn or ReadLineSeparator calls therefore continue the same stream
 * until CloseFile or DeleteFile disposes and unregisters it.
 */
using System;
using System.Collections.Generic;

using Solrilor.FormulaEditor;
using Solrilor.FormulaInterface;
using Solrilor.Utils;

using Solrilor.Mathematic;

using System.IO;
using System.Numerics;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Plots;



using Dt = System.DateTime;
using Solrilor.DataSources;
using sp = Solrilor.SignalProcessing;
using Solrilor.Experiment;
using Solrilor.HdfFiles;
 

using Solrilor.FileExport.Ifc;
using Solrilor.FileExport.UserInterface;
#pragma warning disable 1591
namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {
        /// <summary>
        /// Argument layout: args[0] is the target path and every further argument is a data source
        /// to save. No options or names reach SaveFiles, and the result wraps the success value
        /// that SaveFiles returns.
        /// </summary>
        public static IpValue SaveFile_ST(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
//           SaveFile(filepath, names, DataSource)
            string filepath = args[0].StringValue;
            // Collects args[1..] so that GetSaveJobs sees only the data sources; for example,
            // three arguments give two entries here.
            var dsOnly = new List<IpValue>();
            for (int i = 1; i < args.Length; i++)
            {
                dsOnly.Add(args[i]);
            }
            
            // GetSaveJobs receives this list, and whatever ends up in it is disposed after saving,
            // once the jobs themselves have been disposed.
            var disposables = new List<IDisposable>();
            var datasourceJobs = GetSaveJobs(ctx, dsOnly, disposables);
            

            // The two nulls are the option array and the plot-name list; this variant supplies
            // neither.
            var success = SaveFiles(ctx, filepath, null, null, datasourceJobs);

            DisposeDataSourceJobs(datasourceJobs);
            foreach (var dispose in disposables)
            {
                dispose.Dispose();   
            }

            // done..
            return new IpValue(success);
        }

        /// <summary>
        /// Works like SaveFile_ST, except that args[1] must be a string array of options forwarded
        /// to SaveFiles and the data sources start at args[2]. A non-string-array option argument
        /// throws before any job is created.
        /// </summary>
        public static IpValue SaveFile_SAT(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            //           SaveFile(filepath, names, DataSource)
            string filepath = args[0].StringValue;
            if (!args[1].IsStringArray)
            {
                throw new ArgumentException("Needs a string option array");
            }
            // Copies the script string array into a plain string[] for SaveFiles.
            var options = args[1].StringArray.ToArray();
           

            var dsOnly = new List<IpValue>();
            // Starts at 2 because args[0] is the path and args[1] holds the options.
            for (int i = 2; i < args.Length; i++)
            {
                dsOnly.Add(args[i]);
            }

            var disposables = new List<IDisposable>();
            var datasourceJobs = GetSaveJobs(ctx, dsOnly, disposables);


            var success = SaveFiles(ctx, filepath, options, null, datasourceJobs);

            DisposeDataSourceJobs(datasourceJobs);
            foreach (var dispose in disposables)
            {
                dispose.Dispose();
            }

            // done..
            return new IpValue(success);
        }


        /// <summary>
        /// Layout is args[0] as the path and args[1] as one list of data sources. This GetSaveJobs
        /// overload also receives the target path and a null names array.
        /// </summary>
        public static IpValue SaveFile_SL(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
//           SaveFile(filepath, names, DataSources)
            string filepath = args[0].StringValue;
            var list = args[1].ListValue;

            var disposables = new List<IDisposable>();
            // The null is the names argument; the SLL, SALL, SLA and SALA variants pass names here
            // instead.
            var datasourceJobs = GetSaveJobs(ctx, filepath, list, null, disposables);


            var success = SaveFiles(ctx, filepath, null, null, datasourceJobs);

            DisposeDataSourceJobs(datasourceJobs);
            foreach (var dispose in disposables)
            {
                dispose.Dispose();
            }

            // done..
            return new IpValue(success);
        }

        /// <summary>
        /// Same flow as SaveFile_SL, with an option string array in args[1] and the data-source
        /// list moved to args[2].
        /// </summary>
        public static IpValue SaveFile_SAL(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            //           SaveFile(filepath, names, DataSources)
            string filepath = args[0].StringValue;
            if (!args[1].IsStringArray)
            {
                throw new ArgumentException("Needs a string option array");
            }
            var options = args[1].StringArray.ToArray();
            var list = args[2].ListValue;

            var disposables = new List<IDisposable>();
            var datasourceJobs = GetSaveJobs(ctx, filepath, list, null, disposables);


            var success = SaveFiles(ctx, filepath, options, null, datasourceJobs);

            DisposeDataSourceJobs(datasourceJobs);
            foreach (var dispose in disposables)
            {
                dispose.Dispose();
            }

            // done..
            return new IpValue(success);
        }

        /// <summary>
        /// args[2] must be a string list of names. It is converted to a string array and passed to
        /// GetSaveJobs together with the data-source list and the target path.
        /// </summary>
        public static IpValue SaveFile_SLL(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            //           SaveFile(filepath, names, DataSources)
            string filepath = args[0].StringValue;
            var list = args[1].ListValue;
            var names = args[2];
            // The type is checked before any job is built, so a wrong names argument throws
            // without anything needing disposal.
            if (!names.IsStringList)
            {
                throw new ArgumentException("Needs a string list");
            }

            var disposables = new List<IDisposable>();
            var datasourceJobs = GetSaveJobs(ctx, filepath, list, names.ConvertListToStringArray(), disposables);


            var success = SaveFiles(ctx, filepath, null, null, datasourceJobs);

            DisposeDataSourceJobs(datasourceJobs);
            foreach (var dispose in disposables)
            {
                dispose.Dispose();
            }

            // done..
            return new IpValue(success);
        }

        /// <summary>
        /// Combines the option array (args[1]), the data-source list (args[2]) and a string list of
        /// names (args[3]). Both the options and the names are type-checked before any job is
        /// built.
        /// </summary>
        public static IpValue SaveFile_SALL(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            //           SaveFile(filepath, names, DataSources)
            string filepath = args[0].StringValue;
            if (!args[1].IsStringArray)
            {
                throw new ArgumentException("Needs a string option array");
            }
            var options = args[1].StringArray.ToArray();
            var list = args[2].ListValue;
            var names = args[3];
            if (!names.IsStringList)
            {
                throw new ArgumentException("Needs a string list");
            }

            var disposables = new List<IDisposable>();
            var datasourceJobs = GetSaveJobs(ctx, filepath, list, names.ConvertListToStringArray(), disposables);


            var success = SaveFiles(ctx, filepath, options, null, datasourceJobs);

            DisposeDataSourceJobs(datasourceJobs);
            foreach (var dispose in disposables)
            {
                dispose.Dispose();
            }

            // done..
            return new IpValue(success);
        }


        /// <summary>
        /// Same as SaveFile_SLL, but the names arrive as a string array rather than a list, and the
        /// error message differs accordingly.
        /// </summary>
        public static IpValue SaveFile_SLA(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            //           SaveFile(filepath, names, DataSources)
            string filepath = args[0].StringValue;
            var list = args[1].ListValue;
            var names = args[2];
            if (!names.IsStringArray)
            {
                throw new ArgumentException("Needs a string array for the names");
            }
            
            var disposables = new List<IDisposable>();
            var datasourceJobs = GetSaveJobs(ctx, filepath, list, names.StringArray.ToArray(), disposables);


            var success = SaveFiles(ctx, filepath, null, null, datasourceJobs);

            DisposeDataSourceJobs(datasourceJobs);
            foreach (var dispose in disposables)
            {
                dispose.Dispose();
            }

            // done..
            return new IpValue(success);
        }

        /// <summary>
        /// Takes an option array, a data-source list and a string array of names in args[1..3],
        /// with the same checks and disposal order as the other variants.
        /// </summary>
        public static IpValue SaveFile_SALA(IIpContext ctx, string AssignmentVar, IpValue[] args)
        {
            //           SaveFile(filepath, names, DataSources)
            string filepath = args[0].StringValue;
            if (!args[1].IsStringArray)
            {
                throw new ArgumentException("Needs a string option array");
            }
            var options = args[1].StringArray.ToArray();
            var list = args[2].ListValue;
            var names = args[3];
            if (!names.IsStringArray)
            {
                throw new ArgumentException("Needs a string array for the names");
            }

            var disposables = new List<IDisposable>();
            var datasourceJobs = GetSaveJobs(ctx, filepath, list, names.StringArray.ToArray(), disposables);


            var success = SaveFiles(ctx, filepath, options, null, datasourceJobs);

            DisposeDataSourceJobs(datasourceJobs);
            foreach (var dispose in disposables)
            {
                dispose.Dispose();
            }

            // done..
            return new IpValue(success);
        }

        
        /// <summary>
        /// args[0] is the target path, and the type of args[1] selects how the remaining arguments
        /// become jobs: a string array of names, one or more strings, or waveform values. Unlike
        /// the other variants, this one extends the path through the context, runs it through
        /// IncrementFileName, turns save errors into a false result, and disposes in a finally
        /// block.
        /// </summary>
        public static IpValue SaveFile(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var ctrl = (IExternFormulaEditor)ctx.ServiceProvider.GetService(typeof(IExternFormulaEditor));

            IpValue filePathVal = args[0];
            string filepath = ctx.ExtendFilePath(filePathVal.StringValue, true);
            // The final path is fixed here before any job is built, so the Tps5 checks below and
            // SaveFiles all use the same name.
            filepath = Utils.FileHelper.IncrementFileName(filepath, ctx.IncrementedFiles);

            var datasourceJobs = new List<DataSourceJob>();
            
            bool result = false;

            // plotNames stays empty in this method; it is passed both to CreateTpc5Jobs and to
            // SaveFiles.
            List<string> plotNames = new List<string>();
            var disposables = new List<IDisposable>();
            var channels = new List<IChannel>();

            // get the file extension of the target
            var fileExt = Path.GetExtension(filepath);


            IFileExport export = ExportFunctions.GetFileExport(fileExt);

            // Branch for a name array: only the entries of args[1] are processed, and arguments
            // after args[1] are not read here.
            if (args[1].IsArray)
            {
                if (!args[1].IsStringArray)
                {
                    throw new ArgumentException(FormulaEditor.ExpectedStringArray);
                }
                var names = args[1].StringArray;

                // what should happen, if tpc4 and tpc5 are allowed
                // A filepath is either tpc4 or tpc5 or .csv ...
                // but not inbetween
                var namesAsStringArray = names.ToArray();
                for (int i = 0; i < namesAsStringArray.Length; i++)
                {
                    // Each name is resolved to a rooted path. If a file exists there, its contents
                    // are loaded as jobs; otherwise the name is parsed as a job description.
                    string name = ctx.GetRootedTpc5FilePath(namesAsStringArray[i]);

                    if (File.Exists(name))
                    {
                        var newJobs = CreateTpc5Jobs(new string[]  { name }, ctx, plotNames.ToArray(), disposables);
                        datasourceJobs.AddRange(newJobs);
                    }
                    else
                    {
                        // Only scalar tables or key variables...
                        var jobDescr = JobDescr.FromString(namesAsStringArray[i], ExperimentHandle.IsTps5(filepath));
                        jobDescr.MergeJobs();
                        // The description is parsed with a flag saying whether the target path is
                        // Tps5, then merged, then turned into jobs by HdfHelper, which also
                        // receives the shared disposables list.
                        var twData = HdfHelper.PrepareDataSourceJobs(jobDescr, disposables);
                        datasourceJobs.AddRange(twData);
                    }
                }
            }
            else if (args[1].IsString)
            {
               

                // Branch for strings: every argument from args[1] on is taken as a string. The
                // extended path decides whether a file exists, but the raw string, not the
                // extended path, is what gets parsed as a job description.
                for (int i = 1; i < args.Length; i++)
                {
                    string entry = ctx.ExtendFilePath(args[i].StringValue, true);

                    if (File.Exists(entry))
                    {
                        var newJobs = CreateTpc5Jobs(new string[] { entry }, ctx, plotNames.ToArray(), disposables);
                        datasourceJobs.AddRange(newJobs);
                    }
                    else
                    {
                        var jobDescr = JobDescr.FromString(args[i].StringValue, ExperimentHandle.IsTps5(filepath));
                        jobDescr.MergeJobs();
                        // try with job descrs
                        var twData = HdfHelper.PrepareDataSourceJobs(jobDescr, disposables);
                        datasourceJobs.AddRange(twData);
                    }
                }

            }
            else
            {
                // Branch for values. FFT trace files are collected and turned into jobs together
                // after the loop via CreateTps5Jobs. In-memory FFT traces are copied into a memory
                // data source, and any other value is read as a Waveform and wrapped in a
                // TpcVirtualArrayDataSource named after the argument.
                var tpc5Files = new List<string>();
                for (int i = 1; i < args.Length; i++)
                {
                    if (args[i].IsTraceFFTFile)
                    {
                        tpc5Files.Add(args[i].StringValue);
                    }
                    else if (args[i].IsTraceFFT)
                    {
                        WaveformFFT source = args[i].WaveformFFTValue;

                        // create the TpcDataSource and copy the data, cr8ed before.
                        TpcFFTDataSource tpcDs = CreateMemorySource(args[i].Name, source);

                        // create a datasourjob for t Herr tpc5 and the datasource
                        DataSourceJob jobTpc5 = HdfHelper.PrepareDataSourceJob(tpcDs, disposables);
                        datasourceJobs.Add(jobTpc5);
                    }
                    else
                    {
                        sp.Waveform.Waveform compTrace = args[i].WaveformValue;

                        TpcVirtualArrayDataSource tpcDs = new TpcVirtualArrayDataSource(args[i].Name, compTrace);
                        DataSourceJob jobTpc5 = HdfHelper.PrepareDataSourceJob(tpcDs, disposables);

                        datasourceJobs.Add(jobTpc5);
                    }
                }

                // CreateTps5Jobs is called only when at least one FFT trace file was collected.
                if (tpc5Files.Count > 0)
                {
                    string[] args1 = tpc5Files.ToArray();
                    var newJobs = CreateTps5Jobs(args1, ctx, disposables);
                    datasourceJobs.AddRange(newJobs);
                }
            }


            // Only exceptions from SaveFiles are caught and reported as false; exceptions thrown
            // while building the jobs above propagate to the caller.
            try
            {
                result = SaveFiles(ctx, filepath, null, plotNames, datasourceJobs);
            }
            catch (Exception)
            {
                result = false;
            }
            finally
            {
                // Here the helper objects are disposed before the jobs, and the status is cleared
                // with SetStatus(null) whether or not the save succeeded.
                foreach (var dispose in disposables)
                {
                    dispose.Dispose();
                }

                DisposeDataSourceJobs(datasourceJobs);

                ctx.SetStatus(null);
            }


            IpValue returnIp = new IpValue(result);

            return returnIp;
        }

        

        /// <summary>
        /// Returns the reader registered for filepath in the DisposableManager, or opens and
        /// registers a new StreamReader when none exists. Because the same instance is reused, each
        /// ReadLine continues where the previous one stopped. A missing file throws
        /// ArgumentException even when a reader is already registered.
        /// </summary>
        private static FileInstance<StreamReader> GetStreamReader(IIpContext context, string filepath)
        {
            if (!File.Exists(filepath))
            {
                throw new ArgumentException(FormulaEditor.FileNotFound);
            }

            // get manager
            DisposableManager manager = context.ServiceProvider.GetService(typeof(DisposableManager)) as DisposableManager;

            // Both sides are lowercased, so "Data.csv" and "data.CSV" share one registered reader.
            IDisposable instance = manager.Disposables.Find(item => item is FileInstance<StreamReader> && 
                ((FileInstance<StreamReader>)item).FilePath.ToLower().Equals(filepath.ToLower()));

            FileInstance<StreamReader> streamDis = null;
            if (instance != null)
            {
                streamDis = (FileInstance<StreamReader>)instance;
            }            

            if (streamDis == null)
            {
                try
                {
                    streamDis = new FileInstance<StreamReader>(filepath, new StreamReader(filepath));
                    manager.Disposables.Add(streamDis);
                }
                catch (IOException ex)
                {
                    // The error is rethrown as an IOException whose message is prefixed with the
                    // CanNotAccessFile text; the original exception is not attached as an inner
                    // exception.
                    throw new IOException(string.Format("{0}: {1}", FormulaEditor.CanNotAccessFile, ex.Message));
                }

            }
            return streamDis;
        }

        /// <summary>
        /// Resolution order: a registered writer for the path (compared case-insensitively), else
        /// an existing file opened for appending, else a new file when create is true. Returns null
        /// only when create is false and neither of the first two applies.
        /// </summary>
        private static FileInstance<StreamWriter> GetStreamWriter(IIpContext ctx, string filepath, bool create)
        {
            DisposableManager manager = ctx.ServiceProvider.GetService(typeof(DisposableManager)) as DisposableManager;
            IDisposable instance = manager.Disposables.Find(item => item is FileInstance<StreamWriter> && 
                ((FileInstance<StreamWriter>)item).FilePath.ToLower().Equals(filepath.ToLower()));
            FileInstance<StreamWriter> streamDis = null;

            if (instance != null)
            {
                streamDis = (FileInstance<StreamWriter>)instance;
            }

            if (streamDis == null && File.Exists(filepath))
            {
                try
                {
                    // The second argument true opens the file in append mode, so text written
                    // before the stream was last closed is kept.
                    streamDis = new FileInstance<StreamWriter>(filepath, new StreamWriter(filepath, true));
                    manager.Disposables.Add(streamDis);
                }
                catch (IOException ex)
                {
                    throw new IOException(string.Format("{0}: {1}", FormulaEditor.CanNotAccessFile, ex.Message));
                }

            }

            if (create && streamDis == null)
            {
                // The new file name goes through IncrementFileName, but the instance is registered
                // under the requested filepath, so later calls with that path find this writer.
                string newFile = FileHelper.IncrementFileName(filepath, ctx.IncrementedFiles);
                streamDis = new FileInstance<StreamWriter>(filepath, File.CreateText(newFile));
                manager.Disposables.Add(streamDis);
            }
            return streamDis;
        }

        /// <summary>
        /// Reads one line from the shared reader and splits it on the separator, keeping empty
        /// fields; for example, "1;;3" with ";" gives {"1","","3"}. Returns null at the end of the
        /// file.
        /// </summary>
        private static string[] ReadLine(Solrilor.FormulaInterface.IIpContext context, string filepath, string separator)
        {
            var stream = GetStreamReader(context, filepath);

            var line = stream.Instance.ReadLine();
            if (line == null)
            {
                return null;
            }
            return line.Split(new string[] { separator }, StringSplitOptions.None);
        }

        /// <summary>
        /// Writes raw text with no newline through the shared writer, creating the file when none
        /// is registered or present.
        /// </summary>
        static private void Write(IIpContext context, string filepath, string value)
        {
            var stream = GetStreamWriter(context, filepath, true);

            stream.Instance.Write(value);
        }

        /// <summary>
        /// Writes args[startIdx..] as one line. A separator follows each value, including each
        /// element of array and list arguments, except after the last element of the last argument;
        /// a null separator concatenates the values. For example, 5 and {1,2} with ";" give "5;1;2"
        /// plus a newline. An unsupported type throws with the earlier values already written and
        /// no newline.
        /// </summary>
        static private void WriteLine(IIpContext context, string filepath, string separator, int startIdx, Solrilor.FormulaInterface.IpValue[] args)
        {
            var stream = GetStreamWriter(context, filepath, true);

            for (int i = startIdx; i < args.Length; i++)
            {
                if (args[i].IsString || args[i].IsNumber)
                {
                    if (i < args.Length)
                    {
                        stream.Instance.Write(args[i].Value.ToString());
                    }
                    if (separator != null && i < (args.Length-1))
                    {
                        stream.Instance.Write(separator);
                    }
                }
                else if (args[i].IsDate)
                {
                    if (i < args.Length)
                    {
                        Dt date = args[i].DateValue;
                        // "G" is the general date/time pattern of the current culture.
                        string str = date.ToString("G");
                        stream.Instance.Write(str);
                    }
                    if (separator != null && i < (args.Length - 1))
                    {
                        stream.Instance.Write(separator);
                    }
                    
                }
                else if (args[i].IsTimeSpan)
                {
                    if (i < args.Length)
                    {
                        stream.Instance.Write(args[i].TimeSpanValue.ToString("G"));
                    }
                    if (separator != null && i < (args.Length - 1))
                    {
                        stream.Instance.Write(separator);
                    }
                }
                else if (args[i].IsDoubleArray)
                {
                    // The loop runs from LowerBound to UpperBound inclusive, so arrays that do not
                    // start at zero are covered too.
                    for (var j = args[i].DoubleArray.LowerBound; j <= args[i].DoubleArray.UpperBound; j++)
                    {
                        if (i < args.Length)
                        {
                            stream.Instance.Write(args[i].DoubleArray[j].ToString());
                        }
                        if (separator != null)
                        {
                            if (j < args[i].DoubleArray.UpperBound || i < (args.Length - 1))
                            {
                                stream.Instance.Write(separator);
                            }
                        }
                    }
                }
                else if (args[i].IsStringArray)
                {
                    for (var j = args[i].StringArray.LowerBound; j <= args[i].StringArray.UpperBound; j++)
                    {
                        if (i < args.Length)
                        {
                            stream.Instance.Write(args[i].StringArray[j].ToString());
                        }
                        if (separator != null)
                        {
                            if (j < args[i].StringArray.UpperBound || i < (args.Length - 1))
                            {
                                stream.Instance.Write(separator);
                            }
                        }
                    }
                }
                else if (args[i].IsComplexArray)
                {
                    for (var j = args[i].ComplexArray.LowerBound; j <= args[i].ComplexArray.UpperBound; j++)
                    {
                        if (i < args.Length)
                        {
                            Complex number = args[i].ComplexArray[j];
                            // A complex number is written as "re + imj" or "re - |im|j"; for
                            // example, (1,-2) gives "1 - 2j" and (1,0) gives "1 + 0j".
                            if (number.Imaginary >= 0)
                            {
                                stream.Instance.Write(string.Format("{0} + {1}j", number.Real, number.Imaginary));
                            }
                            else
                            {
                                stream.Instance.Write(string.Format("{0} - {1}j", number.Real, Math.Abs(number.Imaginary)));
                            }
                        }
                        if (separator != null)
                        {
                            if (j < args[i].ComplexArray.UpperBound || i < (args.Length - 1))
                            {
                                stream.Instance.Write(separator);
                            }
                        }
                    }
                }
                else if(args[i].IsMultidimensionalArray)
                {
                    // cnt counts the elements visited so far, which lets the separator be left out
                    // after the last of multiArr.Length elements when this is the last argument.
                    // Complex elements use the same format as above.
                    int cnt = 0;
                    var multiArr = args[i].Array;
                    var elements = multiArr.Length;
                    ArrayHelper.IterateArray(multiArr, (value, indices) =>
                    {
                        object print = value;
                        if (value is Complex)
                        {
                            var number = (Complex)value;
                            if (number.Imaginary >= 0)
                            {
                                print = string.Format("{0} + {1}j", number.Real, number.Imaginary);
                            }
                            else
                            {
                                print = string.Format("{0} - {1}j", number.Real, Math.Abs(number.Imaginary));
                            }
                        }
                        stream.Instance.Write(print.ToString());
                        if (separator != null)
                        {
                            if (cnt < multiArr.Length-1 || i < (args.Length-1))
                            {
                                stream.Instance.Write(separator);
                            }
                        }
                        cnt++;
                        return value;
                    });
                }
                else if (args[i].IsList)
                {
                    // Each list item is written with its own ToString(), using the same separator
                    // rule as for arrays.
                    for (var j = 0; j < args[i].ListValue.Count; j++)
                    {
                        if (i < args.Length)
                        {
                            stream.Instance.Write(args[i].ListValue[j].ToString());
                        }
                        if (separator != null)
                        {
                            if (j < args[i].ListValue.Count-1 || i < (args.Length - 1))
                            {
                                stream.Instance.Write(separator);
                            }
                        }
                    }
                }
                else
                {
                    throw new ArgumentException("Type is not supported");
                }
            }

            stream.Instance.WriteLine();
        }

        /// <summary>
        /// Writes the arguments as side-by-side columns, one per argument, where a scalar is a
        /// one-cell column. It then writes one line per row up to the longest column. Short columns
        /// leave empty cells but still write separators, so {1,2,3} and "a" with ";" give "1;a",
        /// "2;", "3;". Dates and time spans are not accepted here and throw.
        /// </summary>
        static private void WriteColumn(IIpContext context, string filepath, string separator, int startIdx,
            Solrilor.FormulaInterface.IpValue[] args)
        {
            var stream = GetStreamWriter(context, filepath, true);
            var names = new List<VirtualArray<object>>();
            for (int i = startIdx; i < args.Length; i++)
            {
                if (args[i].IsString || args[i].IsNumber)
                {
                    names.Add(new VirtualArray<object>(new[] { args[i].Value }));
                }
                else if (args[i].IsDoubleArray)
                {
                    object[] vals = new object[args[i].DoubleArray.Length];
                    for (var j = args[i].DoubleArray.LowerBound; j <= args[i].DoubleArray.UpperBound; j++)
                    {
                        vals[j] = args[i].DoubleArray[j];
                    }
                    names.Add(new VirtualArray<object>(vals));
                }
                else if (args[i].IsStringArray)
                {
                    object[] vals = new object[args[i].StringArray.Length];
                    for (var j = args[i].StringArray.LowerBound; j <= args[i].StringArray.UpperBound; j++)
                    {
                        vals[j] = args[i].StringArray[j];
                    }
                    names.Add(new VirtualArray<object>(vals));
                }
                else if (args[i].IsComplexArray)
                {
                    // Complex cells are pre-formatted into strings in the same "re ± imj" form
                    // that WriteLine uses.
                    object[] vals = new object[args[i].ComplexArray.Length];
                    for (var j = args[i].ComplexArray.LowerBound; j <= args[i].ComplexArray.UpperBound; j++)
                    {
                        Complex number = args[i].ComplexArray[j];
                        string val;
                        if (number.Imaginary >= 0)
                        {
                            val = string.Format("{0} + {1}j", number.Real, number.Imaginary);
                        }
                        else
                        {
                            val = string.Format("{0} - {1}j", number.Real, Math.Abs(number.Imaginary));
                        }
                        vals[j] = val;
                    }
                    names.Add(new VirtualArray<object>(vals));
                }
                else if (args[i].IsList)
                {
                    object[] vals = new object[args[i].ListValue.Count];
                    for (var j = 0; j < args[i].ListValue.Count; j++)
                    {
                        vals[j] = args[i].ListValue[j];
                    }
                    names.Add(new VirtualArray<object>(vals));
                }
                else
                {
                    throw new ArgumentException("Type is not supported");
                }
            }

            // The row count starts at the first column's length, or 1 when that column is empty,
            // and is raised to the longest column. For example, two empty arrays give one row
            // holding only a separator.
            long elements = names[0].Length == 0 ? 1 : names[0].Length;
            for (int i = 0; i < names.Count; i++)
            {
                elements = elements < names[i].Length ? names[i].Length : elements;
            }
            for (int j = 0; j < elements; j++)
            {
                for (int i = 0; i < names.Count; i++)
                {
                    if (j < names[i].Length)
                    {
                        stream.Instance.Write(names[i][j].ToString());
                    }
                    if (separator != null && i < (names.Count - 1))
                    {
                        stream.Instance.Write(separator);
                    }
                }
                stream.Instance.WriteLine();
            }
        }

        /// <summary>
        /// Appends one line of args[1..] with nothing between the values. It returns null, so the
        /// call yields no value to assign.
        /// </summary>
        public static IpValue WriteLine(IIpContext ctx, string AssingmentVar, Solrilor.FormulaInterface.IpValue[] args)
        {
            string filepath = args[0].StringValue;

            filepath = ctx.ExtendFilePath(filepath, false);

            WriteLine(ctx, filepath, null, 1, args);

            return null;
        }

        /// <summary>
        /// args[1] must be a string or char and serves as the separator; the values start at
        /// args[2].
        /// </summary>
        public static IpValue WriteLineSeparator(IIpContext ctx, string AssingmentVar, Solrilor.FormulaInterface.IpValue[] args)
        {
            string filepath = args[0].StringValue;
            if (!args[1].IsString && !args[1].IsChar)
            {
                throw new ArgumentException("String or character expected for separator symbol");
            }
            string separator = args[1].StringValue;

            filepath = ctx.ExtendFilePath(filepath, false);

            WriteLine(ctx, filepath, separator, 2, args);

            return null;
        }

        /// <summary>
        /// Appends each of args[1..] as text with no separator or newline. Dates and time spans use
        /// the "G" format instead of Value.ToString(). Each value looks up the writer again, which
        /// finds the one registered on the first write.
        /// </summary>
        public static IpValue Write(IIpContext ctx, string AssingmentVar, Solrilor.FormulaInterface.IpValue[] args)
        {
            string filepath = args[0].StringValue;

            filepath = ctx.ExtendFilePath(filepath, false);

            for (int i = 1; i < args.Length; i++)
            {
                string val = args[i].Value.ToString();
                if (args[i].IsDate)
                {
                    Dt date = args[i].DateValue;
                    string str = date.ToString("G");
                    val = str;
                }
                else if (args[i].IsTimeSpan)
                {
                    val = args[i].TimeSpanValue.ToString("G");
                }
                
                Write(ctx, filepath, val);
            }            

            return null;
        }

        /// <summary>
        /// Column layout without separators, taking the values from args[1] on.
        /// </summary>
        public static IpValue WriteColumn(IIpContext ctx, string AssingmentVar, Solrilor.FormulaInterface.IpValue[] args)
        {
            string filepath = args[0].StringValue;

            filepath = ctx.ExtendFilePath(filepath, false);
            WriteColumn(ctx, filepath, null, 1, args);

            return null;
        }

        /// <summary>
        /// args[1] is used as the separator without a type check, and the columns start at args[2].
        /// </summary>
        public static IpValue WriteColumnSeparator(IIpContext ctx, string AssingmentVar, Solrilor.FormulaInterface.IpValue[] args)
        {
            string filepath = args[0].StringValue;
            string separator = args[1].StringValue;
            
            filepath = ctx.ExtendFilePath(filepath, false);
            WriteColumn(ctx, filepath, separator, 2, args);

            return null;
        }

        /// <summary>
        /// Reads the next line of args[0] and splits it on the separator into a string array. At
        /// the end of the file it returns NaN instead of an array.
        /// </summary>
        public static IpValue ReadLineSeparator(IIpContext ctx, string AssingmentVar, Solrilor.FormulaInterface.IpValue[] args)
        {
            string filepath = args[0].StringValue;
            if (!args[1].IsString && !args[1].IsChar)
            {
                throw new ArgumentException("String or character expected for separator symbol");
            }
            string separator = args[1].StringValue;
            
            filepath = ctx.ExtendFilePath(filepath, false);
            var values = ReadLine(ctx, filepath, separator);
            if (values == null)
            {
                return new IpValue(double.NaN);
            }
            return new IpValue(values);
        }

        /// <summary>
        /// Passes the raw path to the overload, which does the path extension.
        /// </summary>
        public static IpValue CloseFile(IIpContext ctx, string AssingmentVar, Solrilor.FormulaInterface.IpValue[] args)
        {
            string filepath = args[0].StringValue;

            // create absolut path
            CloseFile(ctx, filepath);

            return null;
        }

        /// <summary>
        /// Disposes every registered file instance, reader or writer, whose path equals the
        /// extended path, and unregisters it. After that, the next read starts again at the
        /// beginning of the file and the next write reopens the file for appending. The match uses
        /// plain Equals, without the lowercasing used when streams are looked up.
        /// </summary>
        public static void CloseFile(IIpContext ctx, string filepath)
        {
            filepath = ctx.ExtendFilePath(filepath, false);
            // get manager to shutdown all filestreams
            DisposableManager manager = ctx.ServiceProvider.GetService(typeof(DisposableManager)) as DisposableManager;
            List<IDisposableFile> allDisposables = manager.GetAllDisposablesAs<IDisposableFile>();

            List<IDisposableFile> FileDisposables = allDisposables.FindAll(item => item.FilePath.Equals(filepath) );


            // FindAll returned a separate list, so removing entries from manager.Disposables
            // inside this loop does not disturb the iteration.
            for (int i = 0; i < FileDisposables.Count; i++)
            {
                FileDisposables[i].Dispose();
                manager.Disposables.Remove(FileDisposables[i]);
            }
        }

        /// <summary>
        /// Deletes one path, each entry of a string array, or each string entry of a list, closing
        /// registered streams first so that none of them keeps the file open. Returns 1 on success
        /// and 0 on any exception, including an unsupported argument type. With several paths,
        /// processing stops at the first failure, and earlier deletions remain.
        /// </summary>
        public static IpValue DeleteFile(IIpContext ctx, string AssingmentVar, Solrilor.FormulaInterface.IpValue[] args)
        {
            try
            {
                if (args[0].IsString)
                {
                    string filepath = args[0].StringValue;

                    filepath = ctx.ExtendFilePath(filepath, false);

                    CloseFile(ctx, filepath);
                    File.Delete(filepath);
                }
                else if (args[0].IsStringArray)
                {
                    var filepaths = args[0].StringArray;
                    foreach (var path in filepaths)
                    {
                        string filepathExtend = ctx.ExtendFilePath(path, false);

                        CloseFile(ctx, filepathExtend);
                        File.Delete(filepathExtend);
                    }
                }
                else if (args[0].IsList)
                {
                    var paths = args[0].ListValue;

                    foreach (var path in paths)
                    {
                        // Non-string list entries are skipped without error.
                        if (path is string)
                        {
                            string filepathExtend = ctx.ExtendFilePath((string)path, false);

                            CloseFile(ctx, filepathExtend);
                            File.Delete(filepathExtend);
                        }
                    }
                }
                else
                {
                    throw new ArgumentException(FormulaEditor.WrongType);
                }
                return new IpValue(1d);
            }
            catch (Exception)
            {
                return new IpValue(0d);
            }
        }

        /// <summary>
        /// Extends both paths and calls FileHelper.MoveFile with the bool from args[2]. Returns
        /// true on success; any exception, including one from missing arguments, gives false.
        /// </summary>
        public static IpValue MoveFile(IIpContext ctx, string AssingmentVar, Solrilor.FormulaInterface.IpValue[] args)
        {
            try
            {
                string pathFrom = ctx.ExtendFilePath(args[0].StringValue, false);
                string pathTo = ctx.ExtendFilePath(args[1].StringValue, false);

                FileHelper.MoveFile(pathFrom, pathTo, args[2].BoolValue);
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }
    }
}
#pragma warning restore 1591
