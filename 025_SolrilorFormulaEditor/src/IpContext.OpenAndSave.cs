/*
 * Opens and saves TPC5 measurement files for formula evaluation. OpenFile takes a file reference
 * from a parse tree node, converts other formats to TPC5 through a matching import, and may
 * redirect to the experiment set's file. It checks the measurement, channel and block numbers and
 * returns a Waveform backed by a virtual array of marker or waveform data. The opened file and its
 * arrays go into the current scope's Disposables under Tpc5FileManager.LockObject, and ShouldAbort
 * is wired into each array so reads can poll for cancellation. The save methods write into a
 * temporary file, then either move it to the target path or turn the write handle into an
 * in-memory read handle, using _memoryPaths to tell whether a path is new in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Solrilor.FormulaInterface;
using Solrilor.ScalarTables;
using Solrilor.DataSources;
using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.HdfFiles.FileTypes;
using Solrilor.Mathematic;
using Solrilor.SignalProcessing.Waveform;
using Solrilor.Experiment;
using Solrilor.FileImport.Ifc;
using Solrilor.FileImport.UserInterface;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.MeasurementMetaData;
using Solrilor.Utils;
using Solrilor.Controls;
using Solrilor.Graph.Drawing;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Implementation of kernel to formula interface.
    /// </summary>
    public partial class IpContext : MarshalByRefObject, IIpContext, IDisposable
    {
        /// <summary>
        /// Builds a waveform for one channel and block of a file. If the node has an OutVariable,
        /// an invalid file returns an empty Waveform and leaves that variable at 0.0 instead of
        /// throwing. It becomes 1.0 only after the validity, block range and marker checks pass.
        /// </summary>
        private Waveform OpenFile(TIpTPCFTreeNode node)
        {
            //if this is here flagged as a variable, interprete its content as the filename
            string filename = node.FFilename;
            // With no literal filename, the FilenameNode's name is looked up as a symbol, and only
            // a string symbol supplies the name; otherwise the filename becomes null.
            if (string.IsNullOrEmpty(filename))
            {
                var symbol = CurrentScope.ResolveSymbol(node.FilenameNode.Name);
                if (symbol != null && symbol.Type == TDataType.dtString)
                {
                    // Appending "" turns the symbol value into a string, and a null value gives an
                    // empty string.
                    filename = symbol.Value + "";
                }
                else
                {
                    filename = null;
                }
            }
            string extension = Path.GetExtension(filename);
            IFileImport import = null;
            // When an import is registered for the extension, the file is converted to TPC5 first.
            // Only a successful conversion swaps the extension, so "run.csv" becomes "run.tpc5".
            if (ImportFunctions.HasFileImport(extension, out import))
            {
                var converted = ImportFunctions.ImportToTpc5(import, filename);
                this.CheckFileStatus(import);
                if (converted)
                {
                    filename = Path.ChangeExtension(filename, "tpc5");
                }
            }
            
            string internalFilename = null;

            ExperimentSet expSet = ExperimentHandle.ExperimentSet;
            // When the experiment set includes external files, the bare file name is searched
            // inside it. On a hit, the path to open becomes the experiment set's own file.
            if (expSet != null && expSet.Settings.ExternalsIncluded)
            {
                internalFilename = expSet.Find("", Path.GetFileName(filename));
                if (!string.IsNullOrEmpty(internalFilename))
                {
                    filename = expSet.Filepath;
                }
            }

            filename = GetRootedTpc5FilePath(filename);

            // The existence check is skipped when the file was found inside the experiment set,
            // because the path then points to the set's file.
            if (string.IsNullOrEmpty(internalFilename) && !File.Exists(filename))
            {
                throw new Parser.EEvalError(FormulaEditor.FileNotFound, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
            }

            // The measurement number comes straight from the node, while channel and block are
            // evaluated expressions. Each must be a number and is truncated by the cast, so 2.7
            // becomes channel 2.
            int measurementNumber = node.Meas;
            IpValue channelValue = EvaluateNode(node.ChannelNr);
            if (!channelValue.IsNumber)
            {
                throw new Parser.EEvalError(FormulaEditor.ExpectedNumber, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
            }
            int channelNumber = (int)channelValue.DoubleValue;
            IpValue blockValue = EvaluateNode(node.BlockVariable);
            if (!blockValue.IsNumber)
            {
                throw new Parser.EEvalError(FormulaEditor.ExpectedNumber, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
            }
            int blockNumber = (int)blockValue.DoubleValue;


            // All three numbers are checked for being negative only after both expressions have
            // been evaluated, so an evaluation error is reported first.
            if (measurementNumber < 0)
            {
                throw new Parser.EEvalError(FormulaEditor.InvalidMeasurementNumber, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
            }
            if (channelNumber < 0)
            {
                throw new Parser.EEvalError(FormulaEditor.InvalidChannelNumber, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
            }
            if (blockNumber < 0)
            {
                throw new Parser.EEvalError(FormulaEditor.InvalidBlockNumber, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
            }

            // Opened for read access without loading into memory; the status check right after
            // reports problems raised while opening.
            Tpc5FileDataSource file = new Tpc5FileDataSource(filename, measurementNumber, channelNumber, true /* read access */, false /* use memory */);
            this.CheckFileStatus(file);

            IpValue outVariable = null;

            bool errorHandling = false;
            // The out variable is defined with 0.0 before the validity check, so the script sees
            // it as a failure flag even on the early empty return.
            if (node.OutVariable != null)
            {
                outVariable = new IpValue(0.0);
                outVariable.Name = node.OutVariable.Name;
                CurrentScope.DefineSymbol(outVariable.Name, outVariable);
            }
            if (!file.IsValid)
            {
                errorHandling = true;
                // The error text is read before Dispose, because it comes from the file object.
                string errormessage=file.GetError2();
                file.Dispose();
                if (outVariable == null)
                {
                    throw new Parser.EEvalError(errormessage, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
                }
            }
            if (errorHandling)
            {
                return new Waveform();
            }

            // A block index at or beyond NrOfBlocks is rejected unless IgnoreDataAvailability is
            // set; for example, with 3 blocks, block 3 fails.
            if (blockNumber >= file.NrOfBlocks && !FormulaEnvironment.IgnoreDataAvailability)
            {
                file.Dispose();
                throw new Parser.EEvalError(FormulaEditor.InvalidBlockNumber, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
            }

            if (node.FMarkerNode != null && !file.HasMarkers())
            {
                file.Dispose();
                throw new Parser.EEvalError(FormulaEditor.FileDoesNotHaveMarkerData, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
            }

            if (node.OutVariable != null)
            {
                outVariable.DoubleValue = 1.0;
            }

            // From here on the scope's Disposables owns the file, so the later branches do not
            // dispose it themselves.
            lock (Tpc5FileManager.LockObject)
            {
                CurrentScope.Disposables.Add(file);
            }

            // If the block has no time metadata, IgnoreDataAvailability substitutes
            // TimeMetaData(0, -1); otherwise BlockNotFound is thrown.
            var blockTimeMetaData = file.TryGetTimeMetaData(blockNumber);
            if (blockTimeMetaData == null)
            {
                if (FormulaEnvironment.IgnoreDataAvailability)
                    blockTimeMetaData = new TimeMetaData(0, -1);
                else
                    throw new Parser.EEvalError(FormulaEditor.BlockNotFound, node.LineNr, node.NodeStart, node.NodeLength, node.SourcePath);
            }


            // dt is the time of sample 0: trigger time minus the trigger sample count divided by
            // the rate. For example, trigger at 1.0 s, trigger sample 1000 and 1000 Hz give dt =
            // 0.0. fs holds the sample period, 0.001 s at 1000 Hz.
            double dt = blockTimeMetaData.TriggerTimeSeconds - blockTimeMetaData.TriggerSample / blockTimeMetaData.SampleRateHertz;
            double fs = 1.0 / blockTimeMetaData.SampleRateHertz;

            // Marker data carries no physical unit, so this waveform gets an empty y unit.
            if (node.FMarkerNode != null)
            {
                var markerNumber = EvaluateMarkerNode(node.FMarkerNode);

                VirtualArray<double> array = null;
                try
                {
                    array = file.GetMarkerDataArray(blockNumber, markerNumber);
                    // The wrapper lets long reads call ShouldAbort, which reports progress and
                    // checks for cancellation.
                    array = Functions.InsertAbortPolling(array, ShouldAbort);
                }
                catch (Exception e)
                {
                    // With IgnoreDataAvailability, any read failure yields an empty array instead
                    // of an error.
                    if (FormulaEnvironment.IgnoreDataAvailability)
                        array = new VirtualArray<double>(new double[0]);
                    else
                        throw e;
                }

                var result = new Waveform(
                    array,
                    new XAxis(dt, fs, blockTimeMetaData.TriggerSample, "s", blockTimeMetaData.StartTime),
                    "");

                // Records the source file, channel, block, block count and channel name, which
                // SaveAsTpc5 can later use for naming.
                result.MetaData.ChannelInfoFile = new ChannelInfoFile(filename, channelNumber, blockNumber, file.NrOfBlocks, file.ChannelName);

                return result;
            }
            else
            {
                // Without amplitude metadata the unit falls back to an empty string.
                var amplitudeMetaData = file.TryGetAmplitudeMetaData();
                string physicalUnit = amplitudeMetaData != null ? amplitudeMetaData.PhysicalUnit : "";

                VirtualArray<double> data = null;

                try
                {
                    data = file.GetDataArray(blockNumber, Solrilor.TransPC.Devices.Api2.DataType.Waveform);

                    lock (Tpc5FileManager.LockObject)
                    {
                        CurrentScope.Disposables.Add(data);
                    }


                    // With UseMemory, the file-backed array is copied behind a memory backing
                    // store. Both the original and the wrapper are registered for disposal.
                    if (FormulaEnvironment.UseMemory)
                    {
                        var memoryBackingStore = new TpcMemoryArrayBackingStore(-1, 'A', -1, data);

                        data = new TpcDataVirtualArray(memoryBackingStore);

                        lock (Tpc5FileManager.LockObject)
                        {
                            CurrentScope.Disposables.Add(data);
                        }
                    }

                    data = Functions.InsertAbortPolling(data, ShouldAbort);
                }
                catch (Exception e)
                {
                    if (FormulaEnvironment.IgnoreDataAvailability)
                        data = new VirtualArray<double>(new double[0]);
                    else
                        throw e;
                }


                var result = new Waveform(data,
                                        new XAxis(dt, fs, blockTimeMetaData.TriggerSample, "s", blockTimeMetaData.StartTime),
                                        physicalUnit);

                result.MetaData.ChannelInfoFile = new ChannelInfoFile(filename, channelNumber, blockNumber, file.NrOfBlocks, file.ChannelName);

                return result;
            }
        }

        /// <summary>
        /// Helper function to abort evaluation.
        /// </summary>
        /// <returns>True if the evaluation should be aborted.</returns>
        private bool ShouldAbort()
        {
            // Called from the polling wrapper. Each poll reports progress first, then returns the
            // worker's cancellation state, or false when there is no worker.
            ReportProgress(false);
            if (Worker == null)
                return false;
            else
                return Worker.IsCancellationRequested;
        }

        /// <summary>
        /// Checks if a cancellation is requested and decides what to do then.
        /// </summary>
        public void CheckForCancellation()
        {
            // Unlike ShouldAbort, this throws OperationCanceledException on cancellation, unless
            // _ignoreCancellation is set.
            if (Worker == null)
                return;

            if (Worker.IsCancellationRequested && !_ignoreCancellation)
            {
                throw new OperationCanceledException();
            }
        }


        /// <summary>
        /// Always throws. Without a current tree node it throws an ArgumentException carrying the
        /// message; otherwise it throws an EEvalError positioned at that node.
        /// </summary>
        public void AbortFormula(string error)
        {
            if (_currentTreeNode == null)
                throw new ArgumentException(error);

            throw new Parser.EEvalError(
                error,
                _currentTreeNode.LineNr,
                _currentTreeNode.NodeStart,
                _currentTreeNode.NodeLength,
                _currentTreeNode.SourcePath);
        }

        /// <summary>
        /// Writes an amplitude and phase spectrum as a single measurement into a temporary file,
        /// then publishes it at filepath. It returns true unless an exception propagates, since no
        /// path here returns false.
        /// </summary>
        public bool SaveAsTps5(string name, string filepath, double[] amplitudeValues, double[] phaseValues, double frequencyStep, bool useMemory)
        {
            string tempFile = GetTempFilePath(true);
            tempFile = Tpc5FileManager.RootedPath(WorkingDirectory, tempFile);

            var tpc5Handle = Tpc5FileManager.OpenFileForWrite(tempFile, useMemory, FormulaEnvironment.UpdateGui);
            var job = PrepareTps5Job(name, amplitudeValues, phaseValues, frequencyStep);
            var tpc5File = tpc5Handle.Tpc5File;
            tpc5File.AppendMeasurement();

            var hdfSaver = new HdfFileSaver.DataSourceCollection();
            hdfSaver.AddDataSourceJob(job);

            // The context is sized from the collection's total sample and block counts and written
            // in the latest HDF format version.
            var context = new BackgroundWorkerContext(null, hdfSaver.TotalAmountOfSamples, hdfSaver.NrOfBlocks, HdfFormatVersion.Latest);

            // The job saves into the first measurement, the one appended just above.
            job.HdfObj.SaveToHdf(tpc5File.Measurements[0], job, context);

            filepath = Tpc5FileManager.RootedPath(WorkingDirectory, filepath);
            // On disk, the write handle is disposed before the temporary file is moved to the
            // rooted target path.
            if (!useMemory)
            {
                tpc5Handle.Dispose();

                Tpc5FileManager.MoveTempFile(tempFile, filepath, FormulaEnvironment.UpdateGui);
            }
            else
            {
                // Is that file new in memory? 
                bool inMemory = false;

                // _memoryPaths keeps every target already held in memory. inMemory is true only
                // the first time a path is seen, and TransformToReadHandle receives that flag.
                if (!_memoryPaths.Contains(filepath))
                {
                    _memoryPaths.Add(filepath);
                    inMemory = true;
                }

                Tpc5FileManager.TransformToReadHandle(filepath, tpc5Handle, inMemory, FormulaEnvironment.UpdateGui);
            }

            return true;
        }

        /// <summary>
        /// Builds a save job for a one-sided spectrum. nrFreqs = (n - 1) * 2 and nSpec = nrFreqs /
        /// 2 + 1, which equals n. For example, 5 amplitudes give 8, then 5, and with a step of 10
        /// the frequency axis is 0, 10, 20, 30, 40. An empty array gives -2, then 0. A null name
        /// throws ArgumentException.
        /// </summary>
        private DataSourceJob PrepareTps5Job(string name, double[] amplitudeValues, double[] phaseValues, double FrequencyStep)
        {

            if (name == null)
                throw new ArgumentException("Name must not be null!");

            int nrFreqs = (amplitudeValues.Length - 1) * 2;
            int nSpec = nrFreqs / 2 + 1;

            var frequency = new double[nSpec];

            for (int index = 0; index < nSpec; index++)
                frequency[index] = index * FrequencyStep;

            var amplitudeData = new List<AbstractTimeData>();
            var phaseData = new List<AbstractTimeData>();

            // frequency = real (x-axis)
            // amplitudeValues or phaseValues are stored as double
            var Data = new TimeData(frequency, amplitudeValues);
            // Amplitude and phase each become one TimeData over the same frequency axis, and that
            // axis must match each array's length.
            amplitudeData.Add(Data);

            Data = new TimeData(frequency, phaseValues);
            phaseData.Add(Data);

            var spec = new SpectrumData(amplitudeData, double.NaN, double.NaN, phaseData, double.NaN, double.NaN);

            AmplitudeMetaData AmpMetaData = new AmplitudeMetaData(name);
            TimeMetaData TimeMetaData = new TimeMetaData(0, FrequencyStep, 0, 0, DateTime.Now);

            var hdf = new TpcFFTDataSource(name, spec, AmpMetaData, TimeMetaData, false);

            var job = new DataSourceJob(hdf);
            // Two block save jobs, one with first argument 0 and one with 1, each span nSpec
            // values. They are added in amplitude then phase order.
            var JobAmp = new BlockSaveJob(0, 0, nSpec);
            var JobPhase = new BlockSaveJob(1, 0, nSpec);

            job.AddBlockSaveJob(JobAmp);
            job.AddBlockSaveJob(JobPhase);

            return job;
        }

        /// <summary>
        /// Saves one waveform with no time merging, no continuous merging and no in-memory target.
        /// </summary>
        public bool SaveAsTpc5(IpValue waveform, string filename, bool VariableNameFromIpValue)
        {
            var waveforms = new List<IpValue>();
            waveforms.Add(waveform);
            return SaveAsTpc5(waveforms, filename, VariableNameFromIpValue, false, false);
        }

        /// <summary>
        /// Same as the full overload, with continuous merging and sample insertion switched off.
        /// </summary>
        public bool SaveAsTpc5(List<IpValue> waveforms, string filename, bool VariableNameFromIpValue, bool tmerge, bool UseMemory)
        {
            return SaveAsTpc5(waveforms, filename, VariableNameFromIpValue, tmerge, false, false, UseMemory);
        }

        /// <summary>
        /// Writes waveforms into a temporary TPC5 file. With tmerge, all of them go into one
        /// channel as successive blocks; otherwise each gets its own block through PrepareBlock.
        /// Returns false on a failed append or any ordinary exception, and rethrows abort,
        /// cancellation and out-of-memory exceptions.
        /// </summary>
        public bool SaveAsTpc5(List<IpValue> waveforms, string filename, bool VariableNameFromIpValue, bool tmerge, bool continuousMerging, bool insertSamples, bool UseMemory)
        {
            string tempFile = GetTempFilePath(false);
            tempFile = Tpc5FileManager.RootedPath(WorkingDirectory, tempFile);

            var file = Tpc5FileManager.OpenFileForWrite(tempFile, UseMemory, FormulaEnvironment.UpdateGui);
            try
            {
                if (tmerge)
                {
                    ITpc5File tpc5File = file.Tpc5File;
                    IChannel currentChannel = null;
                    lock (Tpc5FileManager.LockObject)
                    {
                        string xUnit = null;
                        string yUnit = " ";
                        // The y unit is taken from the first waveform, and a blank " " is used
                        // when that unit is empty or the list is empty.
                        if (waveforms.Count > 0)
                        {
                            yUnit = String.IsNullOrEmpty(waveforms[0].WaveformValue.YUnit) ? " " : waveforms[0].WaveformValue.YUnit;
                        }
                        currentChannel = PrepareChannel(tpc5File, filename, yUnit, xUnit);
                    }
                    double curMin = double.PositiveInfinity;
                    double curMax = double.NegativeInfinity;
                    // Continuous merging replaces the caller's list contents with one merged
                    // waveform, so the list passed in is changed.
                    if (continuousMerging)
                    {
                        var list = new List<Waveform>();
                        foreach (var w in waveforms)
                        {
                            list.Add(w.WaveformValue);
                        }
                        var mergedWaveform = Waveform.ContinuousMerging(insertSamples, list);
                        waveforms.Clear();
                        waveforms.Add(new IpValue(mergedWaveform));
                    }
                    foreach (var w in waveforms)
                    {
                        IBlock currentBlock = PrepareBlock(tpc5File, currentChannel, w.WaveformValue);
                        // curMin and curMax are out parameters, so each pass overwrites them, and
                        // the range assigned below comes from the last appended waveform.
                        bool success = AppendDataToBlock(currentBlock, w.WaveformValue, out curMin, out curMax);
                        if (!success)
                        {
                            file.Dispose();

                            return false;
                        }
                    }
                    // The range is set only when it is finite; with an empty list both bounds stay
                    // infinite and the channel range is left alone.
                    if (currentChannel != null && !double.IsInfinity(curMin) && !double.IsInfinity(curMax))
                    {
                        currentChannel.RangeMin = curMin;
                        currentChannel.RangeMax = curMax;
                    }
                    try
                    {
                        // If this call throws, including when the channel is null, the handle is
                        // disposed and false is returned.
                        currentChannel.RemoveCurrentBlockFromDictionary();
                    } catch(Exception)
                    {
                        file.Dispose();
                        return false;
                    }
                }
                else
                {
                    foreach (var w in waveforms)
                    {
                        Solrilor.HdfFiles.FileTypes.ITpc5File tpc5File = file.Tpc5File;
                        IBlock currentBlock;
                        double curMin, curMax;
                        bool success;
                        lock (Tpc5FileManager.LockObject)
                        {
                            string xUnit = null;
                            // The value passed as xUnit is picked in this order: the IpValue's
                            // name, then the ChannelName from the waveform's ChannelInfoFile, then
                            // ChannelInfo.ToString(). It stays null when VariableNameFromIpValue
                            // is false or none of them is present.
                            if (VariableNameFromIpValue)
                            {
                                ChannelInfo cInfo;
                                if (w.WaveformValue.MetaData.Contains("ChannelInfo"))
                                {
                                    cInfo = w.WaveformValue.MetaData.ChannelInfo;
                                }
                                else
                                {
                                    cInfo = null;
                                }

                                ChannelInfoFile cFileInfo;
                                if (w.WaveformValue.MetaData.Contains("ChannelInfoFile"))
                                {
                                    cFileInfo = w.WaveformValue.MetaData.ChannelInfoFile;
                                }
                                else
                                {
                                    cFileInfo = null;
                                }
                                if (w.Name != null)
                                {
                                    xUnit = w.Name;
                                }
                                else if (cFileInfo != null)
                                {
                                    xUnit = cFileInfo.ChannelName;
                                }
                                else if (cInfo != null)
                                {
                                    xUnit = cInfo.ToString();
                                }
                            }
                            currentBlock = PrepareBlock(tpc5File, filename, w.WaveformValue, xUnit);
                        }
                        // The bounds are reset for each waveform, so every channel gets the range
                        // of its own data.
                        curMin = double.PositiveInfinity;
                        curMax = double.NegativeInfinity;
                        success = AppendDataToBlock(currentBlock, w.WaveformValue, out curMin, out curMax);
                        if (!success)
                        {
                            file.Dispose();

                            return false;
                        }
                        // The range is written only when the block's channel is the concrete
                        // Channel type.
                        Channel currentChannel = currentBlock.Channel as Channel;
                        if (currentChannel != null && !double.IsInfinity(curMin) && !double.IsInfinity(curMax))
                        {
                            currentChannel.RangeMin = curMin;
                            currentChannel.RangeMax = curMax;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Only abort, cancel and out-of-memory exceptions are rethrown, after the handle
                // is disposed. Any other exception disposes the handle and false is returned.
                if (e is Solrilor.Utils.AbortException || e is System.OperationCanceledException || e is System.OutOfMemoryException)
                {
                    
                    // The out-of-memory exception is stored on the handle before it is disposed.
                    if(e is System.OutOfMemoryException)
                    {
                        file.OutOfMemoryException = (OutOfMemoryException)e;
                    }

                    if (file != null)
                        file.Dispose();

                    throw e;
                }

                file.Dispose();
                return false;
            }

            // On disk, the handle is closed and the temporary file moved to the rooted filename.
            // In memory, the write handle becomes a read handle, and _memoryPaths decides the
            // inMemory flag as in SaveAsTps5.
            if (!UseMemory)
            {
                file.Dispose();

                filename = Tpc5FileManager.RootedPath(WorkingDirectory, filename);
                Tpc5FileManager.MoveTempFile(tempFile, filename, FormulaEnvironment.UpdateGui);
            }
            else
            {
                // Is that file new in memory? 
                bool inMemory = false;
                string path = Tpc5FileManager.RootedPath(WorkingDirectory, filename);
                if (!_memoryPaths.Contains(path))
                {
                    _memoryPaths.Add(path);
                    inMemory = true;
                }

                Tpc5FileManager.TransformToReadHandle(path, file, inMemory, FormulaEnvironment.UpdateGui);
            }

            return true;
        }

    }

}
