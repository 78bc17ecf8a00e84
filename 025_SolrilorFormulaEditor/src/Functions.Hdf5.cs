/*
 * Exposes functions that formula scripts can call: every method takes the interpreter context, the
 * name of the variable being assigned and an argument array, and returns an IpValue, or null when
 * there is nothing to hand back. The HDF5 functions form a chain of handles: h5OpenFile gives a
 * file handle, from which measurements, then channels, then blocks are fetched or appended, and
 * h5AppendData writes samples into a block. Attributes can be set or read on measurements,
 * channels and blocks, and h5CloseFile ends the chain. Open file handles are shared with the
 * context's DisposableManager when one is available, added on open and removed on close. The
 * functions that read or write FormulaEnvironment flags cast the context to IpContext, so they
 * fail on any other context type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Numerics;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Utils;
using Solrilor.Utils.Compression;
using Newtonsoft.Json; 
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Tpc = Solrilor.Mathematic;
using Solrilor.FormulaInterface;
using Solrilor.SignalProcessing.Solrilor;
using Solrilor.Interfaces;
using NAudio.Codecs;
using Solrilor.FileExport;


namespace Solrilor.FormulaEditor
{
    public static partial class Functions
    {
        public static IpValue PathCombine(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // The first segment is read through StringValue and the rest through an explicit
            // string conversion; with one argument the path is returned unchanged.
            var result = args[0].StringValue;
            for (var i = 1; i < args.Length; i++)
            {
                // Path.Combine drops earlier segments when a later one is rooted, so ("data",
                // "/tmp/x") yields "/tmp/x", not a nested path.
                result = System.IO.Path.Combine(result, (string) args[i]);
            }
            return result;
        }

        public static IpValue RenameFile(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var oldFile = ctx.ExtendFilePath(args[0].StringValue, false);
            var newFile = ctx.ExtendFilePath(args[1].StringValue, false);
            var overwrite = args[2].BoolValue;
            var result = FileHelper.Rename(oldFile, newFile, overwrite);
            // The boolean outcome is returned as a number, 1.0 for success and 0.0 for failure, so
            // scripts can test it arithmetically.
            return new IpValue(result ? 1.0 : 0.0);
        }

        public static IpValue CheckExtension(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var filepath = args[0].StringValue;
            var extention = args[1].StringValue;
            var result = Mathematic.Formulas.CheckExtension(filepath, extention);
            // Same numeric flag convention as RenameFile: 1.0 when the extension matches, 0.0
            // otherwise.
            return new IpValue(result ? 1.0 : 0.0);
        }
        
        /// <summary>
        /// Checks if two values are equal and throws an exception if not 
        /// </summary>
        public static IpValue Assert(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // The branch is picked by the types of the first two arguments, which must share a
            // kind; mixed kinds, such as a number and an array, fall through to the final else and
            // throw. The third argument is needed by every branch except the waveform one.
            if (args[0].IsNumber && args[1].IsNumber)
            {
                var n1 = args[0].DoubleValue;
                var n2 = args[1].DoubleValue;
                // Both numbers go through their string form and ParseNumber with the same integer
                // from the third argument, so equality is decided on the parsed values, not on the
                // raw doubles.
                var n1_h = NumberInterpreterHelper.ParseNumber(n1.ToString(), (int)args[2].DoubleValue);
                var n2_h = NumberInterpreterHelper.ParseNumber(n2.ToString(), (int)args[2].DoubleValue);
                if (n1_h.Value != n2_h.Value)
                    throw new ArgumentException("Numbers are not equal");
            }
            else if (args[0].IsComplex && args[1].IsComplex)
            {
                // Real and imaginary parts are parsed separately with the same third argument, and
                // the assertion fails if either pair differs.
                var n1_Real = NumberInterpreterHelper.ParseNumber(args[0].Real.ToString(), (int)args[2].DoubleValue);
                var n2_Imag = NumberInterpreterHelper.ParseNumber(args[0].Imaginary.ToString(), (int)args[2].DoubleValue);
                var n3_Real = NumberInterpreterHelper.ParseNumber(args[1].Real.ToString(), (int)args[2].DoubleValue);
                var n4_Imag = NumberInterpreterHelper.ParseNumber(args[1].Imaginary.ToString(), (int)args[2].DoubleValue);
                if (n1_Real.Value != n3_Real.Value ||
                    n2_Imag.Value != n4_Imag.Value)
                    throw new ArgumentException("Complex numbers are not equal");
            }
            else if (args[0].IsTrace && args[1].IsTrace)
            {
                // Waveforms are compared with Equals on the waveform objects themselves, so the
                // third argument plays no part here.
                if (!args[0].WaveformValue.Equals(args[1].WaveformValue))
                    throw new ArgumentException("Waveforms are not equal");
            }
            else if (args[0].IsDoubleArray && args[1].IsDoubleArray)
            {
                // Arrays of different lengths are not equal; otherwise every index is compared.
                double[] a = args[0].DoubleArray.ToArray();
                // Both virtual arrays are copied to plain arrays so they can be compared by index.
                double[] b = args[1].DoubleArray.ToArray();
                if (a.Length != b.Length)
                    throw new ArgumentException("Arrays are not equal");
                for (int i = 0; i < a.Length; i++)
                {
                    var aval = NumberInterpreterHelper.ParseNumber(a[i].ToString(), (int)args[2].DoubleValue);
                    var bval = NumberInterpreterHelper.ParseNumber(b[i].ToString(), (int)args[2].DoubleValue);
                    if (aval.Value != bval.Value)
                        throw new ArgumentException("Arrays are not equal");
                }
            }
            else if (args[0].IsDoubleList && args[1].IsDoubleList)
            {
                // Lists are first turned into double arrays, then checked like arrays: a length
                // mismatch fails at once, otherwise each element is parsed and compared.
                double[] a = args[0].ConvertListToDoubleArray();
                double[] b = args[1].ConvertListToDoubleArray();
                if (a.Length != b.Length)
                    throw new ArgumentException("Lists are not equal");
                for (int i = 0; i < a.Length; i++)
                {
                    var aval = NumberInterpreterHelper.ParseNumber(a[i].ToString(), (int)args[2].DoubleValue);
                    var bval = NumberInterpreterHelper.ParseNumber(b[i].ToString(), (int)args[2].DoubleValue);
                    if (aval.Value != bval.Value)
                        throw new ArgumentException("Lists are not equal");
                }
            }
            else
                throw new ArgumentException("Can not match an any assertion");
            // Success gives no value; failure always shows up as an ArgumentException.
            return null;
        }

        public static IpValue Pi(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var pi = System.Math.PI;
            return new IpValue(pi);
        }
        
        public static IpValue UseMemory(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var ctx2 = (IpContext)ctx;
            // Only a value of exactly 1 turns the flag on; 0, 2 or 0.5 all turn it off.
            ctx2.FormulaEnvironment.UseMemory = (args[0].DoubleValue == 1 ? true : false);
            return null;
        }

        public static IpValue EnableScreenUpdate(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var ctx2 = (IpContext)ctx;
            ctx2.FormulaEnvironment.UpdateGui = args[0].BoolValue;
            return null;
        }

        public static IpValue EnableSaveHdf (IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var ctx2 = (IpContext)ctx;
            // One argument drives two flags in opposite senses: true enables saving (DontSaveHDF
            // false) and also sets AlwaysCloseFiles, while false disables saving and clears
            // AlwaysCloseFiles.
            ctx2.FormulaEnvironment.DontSaveHDF = !args[0].BoolValue;
            ctx2.FormulaEnvironment.AlwaysCloseFiles = args[0].BoolValue;
            return null;
        }

        public static IpValue EnableShowVariables(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var ctx2 = (IpContext)ctx;
            ctx2.FormulaEnvironment.ShowVariables = args[0].BoolValue;
            return null;
        }

        /// <summary>
        /// Merges the samples of two waveforms and returns a waveform
        /// </summary>
        public static IpValue MergeVa(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // The two sample arrays are not copied; a Concatenation data source is built over both
            // and wrapped in a new VirtualArray.
            VirtualArray<double> samples1 = args[0].WaveformValue.Samples;
            VirtualArray<double> samples2 = args[1].WaveformValue.Samples;
            var concatenation = new Solrilor.SignalProcessing.VirtualArray.Functions.Concatenation<double>(new Solrilor.SignalProcessing.VirtualArray.IDataSource<double>[] { samples1, samples2 });
            // The result reuses the first waveform's XAxis, so the appended samples of the second
            // waveform take on the first one's timing.
            return new IpValue(new Waveform(new VirtualArray<double>(concatenation), args[0].WaveformValue.XAxis));
        }

        public static IpValue ScanPeriods(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            var wf = args[0].WaveformValue;
            var threshold = args[1].DoubleValue;
            var baseline = args[2].DoubleValue;
            // The kernel runs on the waveform's samples with the given threshold and baseline;
            // nothing is returned to the script.
            SignalKernelFunctions.ScanPeriods(wf.Samples, threshold, baseline);
            return null;
        }

        public static IpValue NaN(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Lets scripts produce NaN, the value other functions here return to signal failure.
            return new IpValue(double.NaN);
        }

        public static IpValue Tab(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // Tab, Semicolon, Comma and Space each return a fixed one-character string.
            return new IpValue("\t");
        }

        public static IpValue Semicolon(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(";");
        }

        public static IpValue Comma(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(",");
        }
        public static IpValue Space(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            return new IpValue(" ");
        }

        public static IpValue GetHarmonics(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            Waveform wf = args[0].WaveformValue;
            int n = args[1].IntValue;
            double fmin = double.NaN;
            double fmax = double.NaN;
            // Frequency limits are used only when at least four arguments are given; with exactly
            // three, the third is ignored and both limits stay NaN.
            if (args.Length > 3)
            {
                fmin = args[2].DoubleValue;
                fmax = args[3].DoubleValue;
            }
            List<Mathematic.HarmonicLine> lines = new List<Tpc.HarmonicLine>();
            // CalculateHarmonics fills the lines list through its out parameter; when it returns
            // false the function returns NaN instead of a dictionary.
            if (Mathematic.HarmonicsFormulas.CalculateHarmonics(wf, fmin, fmax, n, out lines))
            {
                // The result is a dictionary of six parallel lists keyed by property name; index i
                // of every list describes the same harmonic line, in the order CalculateHarmonics
                // produced them.
                Dictionary<object, IpValue> harmonics = new Dictionary<object, IpValue>();
                harmonics.Add("percent", new List<object>());
                harmonics.Add("peak", new List<object>());
                harmonics.Add("rms", new List<object>());
                harmonics.Add("decibel", new List<object>());
                harmonics.Add("frequency", new List<object>());
                harmonics.Add("phase", new List<object>());

                foreach (var harmLine in lines)
                {
                    harmonics["percent"].Add(harmLine.Percent);
                    harmonics["peak"].Add(harmLine.Peak);
                    harmonics["rms"].Add(harmLine.Rms);
                    harmonics["decibel"].Add(harmLine.Decibel);
                    harmonics["frequency"].Add(harmLine.Frequency);
                    harmonics["phase"].Add(harmLine.Phase);
                }
                // The dictionary is handed back as an IpValue by implicit conversion.
                return harmonics;
            }
            // NaN marks a failed harmonic calculation, so scripts must test for it before indexing
            // the lists.
            return new IpValue(double.NaN);
        }
        #region HDF5 stuff
        
        /// <summary>
        /// Opens a tpc5 file in read/write mode
        /// Argument 1: file name to open
        /// Argument 2: create file if, it does not exist
        /// </summary>
        /// <returns>HDF5 write handle</returns>
        public static IpValue h5OpenFile(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            try
            {
                string file, nameToLoad;
                // The argument string may carry a zip path; it is split into the file part and a
                // name, and only the file part is opened.
                ZipHelper.ExtractZipPathFromString(args[0].StringValue, out file, out nameToLoad);

                // The file path is resolved relative to the context before opening; the second
                // argument of OpenFileForReadWrite decides whether a missing file is created.
                file = ctx.ExtendFilePath(file, true);
                var handle = Tpc5FileManager.OpenFileForReadWrite(file, args[1].BoolValue);
                // The handle is registered with the DisposableManager service when the context
                // provides one; h5CloseFile removes it again.
                var dispoable = ctx.ServiceProvider.GetService(typeof(DisposableManager)) as DisposableManager;
                if (dispoable != null)
                {
                    dispoable.Disposables.Add(handle);
                }
                return new IpValue(handle);
            }
            catch (Exception)
            {
                // Any failure while opening, including a bad path, gives NaN rather than an
                // exception, so callers must check the result before passing it on as a handle.
                return new IpValue(double.NaN);
            }
        }

        /// <summary>
        /// Determine the number of measurements of a file
        /// </summary>
        public static IpValue h5NrOfMeasurements(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // A non-handle argument, including the NaN returned by a failed h5OpenFile, gives null
            // here and triggers the exception.
            Tpc5FileWriteHandle handle = args[0].Value as Tpc5FileWriteHandle;
            if (handle == null)
                throw new ArgumentException("HDF5 handle not valid");

            return new IpValue(handle.Tpc5File.Measurements.Count);
        }
        
        public static IpValue h5GetMeasurement(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            Tpc5FileWriteHandle handle = args[0].Value as Tpc5FileWriteHandle;
            if (handle == null)
                throw new ArgumentException("HDF5 handle not valid");

            // The index comes from IntValue; no bounds check is made here, so an out-of-range
            // index fails in the Measurements indexer.
            return new IpValue(handle.Tpc5File.Measurements[args[1].IntValue]);
        }

        public static IpValue h5AppendMeasurement(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            Tpc5FileWriteHandle handle = args[0].Value as Tpc5FileWriteHandle;
            if (handle == null)
                throw new ArgumentException("HDF5 handle not valid");

            // The new measurement is created in the file and returned as the handle for the
            // channel-level functions.
            IMeasurement m = handle.Tpc5File.AppendMeasurement();
            return new IpValue(m);
        }
        
        public static IpValue h5NrOfChannels(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IMeasurement handle = args[0].Value as IMeasurement;
            if (handle == null)
                throw new ArgumentException("Measurement handle not valid");

            // Takes a measurement handle from h5GetMeasurement or h5AppendMeasurement, not a file
            // handle.
            return new IpValue(handle.Channels.Count);
        }

        public static IpValue h5GetChannel(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IMeasurement handle = args[0].Value as IMeasurement;
            if (handle == null)
                throw new ArgumentException("HDF5 handle not valid");

            // No bounds check is made here; an out-of-range index fails in the Channels indexer.
            return new IpValue(handle.Channels[args[1].IntValue]);
        }

        public static IpValue h5AppendChannel(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IMeasurement handle = args[0].Value as IMeasurement;
            if (handle == null)
                throw new ArgumentException("Measurement handle not valid");

            IChannel c = handle.AppendChannel();
            // The channel name is set right after creation, so every channel made through this
            // function is named.
            c.Name = args[1].StringValue;
            return new IpValue(c);
        }

        public static IpValue h5NrOfBlocks(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IChannel handle = args[0].Value as IChannel;
            if (handle == null)
                throw new ArgumentException("Channel handle not valid");

            // Takes a channel handle from h5GetChannel or h5AppendChannel.
            return new IpValue(handle.Blocks.Count);
        }
        public static IpValue h5GetBlock(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IChannel handle = args[0].Value as IChannel;
            if (handle == null)
                throw new ArgumentException("HDF5 handle not valid");

            // Returns the block handle used by h5AppendData and the attribute functions.
            return new IpValue(handle.Blocks[args[1].IntValue]);
        }

        public static IpValue h5AppendBlock(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IChannel handle = args[0].Value as IChannel;
            if (handle == null)
                throw new ArgumentException("Channel handle not valid");

            IBlock b = handle.AppendBlock();
            // Sample rate, trigger sample and trigger time are set right after the block is
            // created, before any data is appended.
            b.SampleRateHertz = args[1].DoubleValue;
            // The trigger sample is truncated toward zero by the cast, so 12.9 becomes 12.
            b.TriggerSample = (long)args[2].DoubleValue;
            b.TriggerTimeSeconds = args[3].DoubleValue;
            return new IpValue(b);
        }

        /// <summary>
        /// Append data to a block
        /// Argument 1: HDF5 block handle
        /// Argument 2: data to append
        /// </summary>
        public static IpValue h5AppendData(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            try
            {
                // The whole body sits inside the try, so an invalid handle gives false here
                // instead of throwing, unlike the count and get functions.
                IBlock handle = args[0].Value as IBlock;
                if (handle == null)
                    throw new ArgumentException("Block handle not valid");

                // Every supported input kind is flattened into one double buffer: arrays and
                // waveform samples are copied, lists are converted, and a single number becomes a
                // one-element buffer.
                double[] buf;
                if (args[1].IsDoubleArray)
                {
                    VirtualArray<double> vWave = args[1].DoubleArray;
                    buf = vWave.ToArray();
                }
                else if (args[1].IsDoubleList)
                {
                    buf = args[1].ConvertListToDoubleArray();
                }
                else if (args[1].IsTrace)
                {
                    Waveform wf = args[1].WaveformValue;
                    VirtualArray<double> vWave = wf.Samples;
                    buf = vWave.ToArray();
                }
                else if (args[1].IsNumber)
                {
                    buf = new double[] {args[1].DoubleValue};
                }
                else
                    throw new ArgumentException("Data type not supported");
                
                // The whole buffer is appended from offset 0, so each call adds buf.Length samples
                // to the block.
                handle.AppendData(buf, 0, buf.Length);
                return new IpValue(true);
            }
            catch (Exception)
            {
                // Any failure, including an unsupported data type or a write error, gives false
                // instead of an exception.
                return new IpValue(false);
            }
        }

        /// <summary>
        /// Sets hdf5 attribute to a measurement, channel or block
        /// </summary>
        public static IpValue h5SetAttr(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            try
            {
                // The handle must be one of the concrete Measurement, Channel or Block classes;
                // objects of other classes fall to the else branch and return false.
                var handle = args[0];
                var attrName = args[1];
                var value = args[2];
                HDF5.Group g = null;
                if (handle.Value is Solrilor.HdfFiles.FileStructure.Measurement)
                {
                    var m = (Solrilor.HdfFiles.FileStructure.Measurement)handle.Value;
                    g = m.HdfGroup;
                }
                else if (handle.Value is Solrilor.HdfFiles.FileStructure.Channel)
                {
                    var m = (Solrilor.HdfFiles.FileStructure.Channel)handle.Value;
                    g = m.HdfGroup;
                }
                else if (handle.Value is Solrilor.HdfFiles.FileStructure.Block)
                {
                    var m = (Solrilor.HdfFiles.FileStructure.Block)handle.Value;
                    g = m.HdfGroup;
                }
                else
                    throw new ArgumentException("Can not set attribute on given handle");

                // The raw object held by the value argument is written as a scalar attribute under
                // the given name on the group behind the handle.
                g.Attributes.SetScalar(attrName.StringValue, value.Value);

                return new IpValue(true);
            }
            catch (Exception)
            {
                // Failures return false rather than throwing, matching h5AppendData.
                return new IpValue(false);
            }
        }
        /// <summary>
        /// Gets hdf5 attribute from a measurement, channel or block
        /// </summary>
        public static IpValue h5GetAttr(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            try
            {
                var handle = args[0];
                var attrName = args[1];
                // Group lookup works as in h5SetAttr; an unsupported handle throws, and the outer
                // catch turns that into NaN.
                HDF5.Group g = null;
                if (handle.Value is Solrilor.HdfFiles.FileStructure.Measurement)
                {
                    var m = (Solrilor.HdfFiles.FileStructure.Measurement)handle.Value;
                    g = m.HdfGroup;
                }
                else if (handle.Value is Solrilor.HdfFiles.FileStructure.Channel)
                {
                    var m = (Solrilor.HdfFiles.FileStructure.Channel)handle.Value;
                    g = m.HdfGroup;
                }
                else if (handle.Value is Solrilor.HdfFiles.FileStructure.Block)
                {
                    var m = (Solrilor.HdfFiles.FileStructure.Block)handle.Value;
                    g = m.HdfGroup;
                }
                else
                    throw new ArgumentException("Can not get attribute on given handle");

                try
                {
                    // The attribute is read as a string first; if that fails, the inner catch
                    // tries again as a double.
                    string val = g.Attributes.GetScalar<string>(attrName.StringValue);
                    return new IpValue(val);
                }
                catch (Exception)
                {
                    double val = g.Attributes.GetScalar<double>(attrName.StringValue);
                    return new IpValue(val);
                }
                
            }
            catch (Exception)
            {
                // NaN is returned when the handle is unsupported or the attribute can be read
                // neither as a string nor as a double.
                return new IpValue(double.NaN);
            }
        }

        /// <summary>
        /// Close a file 
        /// Argument: HDF5 file handle
        /// </summary> 
        public static IpValue h5CloseFile(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            Tpc5FileWriteHandle handle = args[0].Value as Tpc5FileWriteHandle;
            if (handle == null)
                throw new ArgumentException("HDF5 handle not valid");

            // The handle is disposed first, then removed from the DisposableManager so the manager
            // no longer holds it.
            handle.Dispose();
            var dispoable = ctx.ServiceProvider.GetService(typeof(DisposableManager)) as DisposableManager;
            if (dispoable != null)
            {
                dispoable.Disposables.Remove(handle);
            }
            // An invalid handle throws above; once the handle is valid the function returns true.
            return new IpValue(true);
        }
        #endregion

        #region Library functions

        public static IpValue GetSamplingRate(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            Waveform wf = args[0].WaveformValue;
            // The rate is the reciprocal of the sample spacing, so a Dt of 0.0005 s gives 2000 Hz.
            return new IpValue(1 / wf.XAxis.Dt);
        }

        /// <summary>
        /// Get the number of samples between two timestamps
        /// </summary>
        public static IpValue GetNrOfSamples(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            Waveform wf = args[0].WaveformValue;
            var t1 = args[1].DoubleValue;
            var t2 = args[2].DoubleValue;
            // Both times are converted to sample positions and truncated toward zero by the cast
            // to long.
            var startIndex = (long)wf.XAxis.ToSamples(t1);
            var endIndex = (long)wf.XAxis.ToSamples(t2);
            // Both indices are clamped to the range 0 to wf.Length so times outside the waveform
            // count only the covered part.
            if (startIndex < 0)
                startIndex = 0;
            if (endIndex < 0)
                endIndex = 0;
            if (startIndex > wf.Length)
                startIndex = wf.Length;
            if (endIndex > wf.Length)
                endIndex = wf.Length;
            // The count includes both ends: indices 10 and 19 give 10 samples. If t2 maps before
            // t1, the result is zero or negative, and when both clamp to the same bound it is 1.
            var nrSamples = endIndex - startIndex + 1;
            return new IpValue(nrSamples);
        }

        /// <summary>
        /// sets environment option
        /// </summary>
        public static IpValue SetEnvironment(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue opt = args[0];
            IpValue set = args[1];
            var ctx2 = (IpContext)ctx;
            // The first argument is an option code from 0 to 10. For the boolean options only a
            // value of exactly 1 means true, and anything else means false.
            if (opt.DoubleValue == 0)
                ctx2.FormulaEnvironment.UseMemory = set.DoubleValue == 1 ? true : false;
            else
            if (opt.DoubleValue == 1)
                ctx2.FormulaEnvironment.AlwaysCloseFiles = set.DoubleValue == 1 ? true : false;
            else
            if (opt.DoubleValue == 2)
                ctx2.FormulaEnvironment.IsWatchingMemoryConsumption = set.DoubleValue == 1 ? true : false;
            else
            if (opt.DoubleValue == 3)
                ctx2.FormulaEnvironment.MaxMemoryConsumption = set.DoubleValue;
            else
            if (opt.DoubleValue == 4)
            {
                // Option 4 needs a string array; its items are copied into a new list, so later
                // changes to the script's array do not touch the environment.
                if (!set.IsStringArray)
                    throw new ArgumentException("Must be a string array");

                // The new list replaces GroupTypes as a whole instead of merging with the old
                // entries.
                ctx2.FormulaEnvironment.GroupTypes = new List<string>(set.StringArray.ToArray());
            }
            else
            if (opt.DoubleValue == 5)
                ctx2.FormulaEnvironment.DontSaveHDF = set.DoubleValue == 1 ? true : false;
            else
            if (opt.DoubleValue == 6)
                ctx2.FormulaEnvironment.IgnoreDataAvailability = set.DoubleValue == 1 ? true : false;
            else
            if (opt.DoubleValue == 7)
                ctx2.FormulaEnvironment.UpdateGui = set.DoubleValue == 1 ? true : false;
            else
            if (opt.DoubleValue == 8)
                ctx2.FormulaEnvironment.IsDebug = set.DoubleValue == 1 ? true : false;
            else
            if (opt.DoubleValue == 9)
                ctx2.FormulaEnvironment.IgnoreAbortDuringTryCatch = set.DoubleValue == 1 ? true : false;
            else
            if (opt.DoubleValue == 10)
                ctx2.FormulaEnvironment.ShowVariables = set.DoubleValue == 1 ? true : false;
            else
                throw new InvalidOperationException();

            // An unknown option code throws InvalidOperationException above; on success the
            // function returns 0.0.
            return new IpValue(0.0);
        }

        /// <summary>
        /// gets environment option
        /// </summary>
        public static IpValue GetEnvironment(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            IpValue opt = args[0];
            var ctx2 = (IpContext)ctx;
            // Readable option codes are 0 to 8, using the same numbering as SetEnvironment; any
            // other code throws InvalidOperationException.
            if (opt.DoubleValue == 0)
                return new IpValue(ctx2.FormulaEnvironment.UseMemory);
            if (opt.DoubleValue == 1)
                return new IpValue(ctx2.FormulaEnvironment.AlwaysCloseFiles);
            if (opt.DoubleValue == 2)
                return new IpValue(ctx2.FormulaEnvironment.IsWatchingMemoryConsumption);
            if (opt.DoubleValue == 3)
                return new IpValue(ctx2.FormulaEnvironment.MaxMemoryConsumption);
            if (opt.DoubleValue == 4)
            {
                // GroupTypes is copied into a new object list, so a script that changes the
                // returned list does not change the environment.
                var result = new List<object>();
                foreach (var t in ctx2.FormulaEnvironment.GroupTypes)
                    result.Add(t);
                return new IpValue(result);
            }
            if (opt.DoubleValue == 5)
                return new IpValue(ctx2.FormulaEnvironment.DontSaveHDF);
            if (opt.DoubleValue == 6)
                return new IpValue(ctx2.FormulaEnvironment.IgnoreDataAvailability);
            if (opt.DoubleValue == 7)
                return new IpValue(ctx2.FormulaEnvironment.UpdateGui);
            if (opt.DoubleValue == 8)
                return new IpValue(ctx2.FormulaEnvironment.IsDebug);
            else
                throw new InvalidOperationException();
        }

        /// <summary>
        /// Delays by x seconds
        /// </summary>
        public static IpValue Delay(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            // The wait uses the worker's cancellation token so a running delay can be cut short.
            var token = ctx.Worker.TokenSource.Token;
            ctx.SetStatus("Delay " + args[0].DoubleValue.ToString() + " s");
            // Seconds are turned into whole milliseconds by truncation: 1.5 gives 1500 ms and
            // 0.0004 gives 0 ms.
            int milliseconds = (int)(args[0].DoubleValue * 1000);
            // WaitOne returns true only when the token is cancelled before the timeout, and in
            // that case the context's cancellation check runs.
            bool abort = token.WaitHandle.WaitOne(milliseconds);
            if (abort)
                ctx.CheckForCancellation();
            // The status line is cleared only after a wait that was not cut short by cancellation.
            ctx.SetStatus(null);
            return null;
        }

        /// <summary>
        /// Plays a sound from a waveform or from a given file
        /// </summary>
        public static IpValue PlaySound(IIpContext ctx, string AssingmentVar, IpValue[] args)
        {
            NAudio.Wave.IWaveProvider audioReader = null;
            NAudio.Wave.IWavePlayer player = null;
            try
            {
                // With one argument, the value is a path to an audio file; with two, the first is
                // a data source and the second is the channel number.
                if (args.Length == 1)
                {
                    string fileName = args[0].StringValue;
                    fileName = ctx.ExtendFilePath(fileName, false);
                    audioReader = GetAudioReader(fileName, -1, -1);
                }
                else
                {
                    string path = null;
                    if (args[0].IsString)
                    {
                        path = args[0].StringValue;
                        path = ctx.ExtendFilePath(path, false);
                    }
                    else
                    {
                        // A non-string source is named after its variable plus ".tpc5" in the
                        // expression directory.
                        path = args[0].Name + ".tpc5";
                        path = System.IO.Path.Combine(ctx.ExpressionDirectory, path);
                    }

                    // In memory mode the data is written to that path first, so the audio reader
                    // has a file to open.
                    if (ctx.UseMemory)
                        ctx.SaveAsTpc5(args[0], path, true);

                    int channel = (int)args[1].DoubleValue;
                    // Playback from measurement data always uses 16 bits per sample.
                    int bits = 16;
                    audioReader = GetAudioReader(path, channel, bits);
                }

                // Output goes to device 0 through WaveOut.
                player = new NAudio.Wave.WaveOut();
                ((NAudio.Wave.WaveOut)player).DeviceNumber = 0;
                player.Init(audioReader);
                player.Play();
                // Playback blocks this call and checks state every 100 ms; cancellation is checked
                // on each pass, and a false CheckDebugSteps stops waiting before the sound ends.
                while (player.PlaybackState == NAudio.Wave.PlaybackState.Playing)
                {
                    Thread.Sleep(100);
                    ctx.CheckForCancellation();
                    if (!ctx.CheckDebugSteps())
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The finally block runs on every path, including exceptions: it waits 500 ms,
                // then closes the player and reader together.
                Thread.Sleep(500);
                CloseAudioHandles(player, audioReader);
            }
            return null;
        }

        #endregion
    }
}
