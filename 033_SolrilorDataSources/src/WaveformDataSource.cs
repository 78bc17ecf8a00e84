/*
 * Defines the abstract base for waveform data sources, which are joined into a doubly linked
 * chain: each source points upstream to its linked data source and downstream to its linked data
 * drain, and Index records the distance from the head so Count, the indexer and enumeration walk
 * the chain from there. A source can also hold listeners, which subscribe to its ListenerChanged
 * event and point back to it without joining the chain. Data-changed and requested-data
 * notifications are passed down the drain links, so only the last source of a chain raises them to
 * subscribers. For saving, Hdf_AppendRawDataChannel or Hdf_AppendDataChannel fills a new channel
 * from amplitude metadata, and Hdf_AppendBlocks writes the samples, calling PrepareBlock per block
 * and reading chunks through GetRawData or GetData. Disposal unregisters a source from the shared
 * TpcDataSourceManager and clears its links.
 */
namespace Solrilor.DataSources
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using Solrilor.FFT;
    using Solrilor.HdfFiles;
    using Solrilor.HdfFiles.FileStructure;
    using Solrilor.MeasurementMetaData;
    using Solrilor.TransPC.Devices.Api2;
    using Solrilor.Utils;

    public abstract class WaveformDataSource :  IHdf, IDisposable, IEnumerable<WaveformDataSource>
    {
        public bool LockRequest;
        public object SyncLock = new Object();
        protected string uniqueDataSourceID;
        /// <summary>
        /// Sources added by RegisterListener; kept apart from the drain chain, so enumeration,
        /// Count and the indexer never visit them.
        /// </summary>
        protected List<WaveformDataSource> listeners = new List<WaveformDataSource>();
        protected CalculationType calculationType;
        private int _index;
        /// <summary>
        /// Starts true, so a source counts as initialized until something sets IsInitialized to
        /// false.
        /// </summary>
        private bool _IsInitialized = true;
        /// <summary>
        /// Set only by RegisterListener on the registered source; deregistering leaves both this
        /// flag and the listener's upstream link unchanged.
        /// </summary>
        private bool _IsListener;
        private WaveformDescription _description;
        private string _xAxisLabel;
        /// <summary>
        /// Downstream neighbour in the chain; null on the last source.
        /// </summary>
        private WaveformDataSource _LinkedDataDrain;
        /// <summary>
        /// Upstream neighbour; null on the first source. For a listener it points at the source it
        /// listens to, which is why ListenerDataSource returns this same field.
        /// </summary>
        private WaveformDataSource _LinkedDataSource;
        /// <summary>
        /// Set only after the manager accepts the removal in Dispose(bool); a second disposal then
        /// returns at once.
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// Registers the instance with the shared manager first when addToManager is true, then
        /// resets the index and calls the InitializeConstructor hook. Because the hook is virtual
        /// and called from the base constructor, an override runs before the derived constructor
        /// body, so it cannot rely on fields that body sets.
        /// </summary>
        protected WaveformDataSource(CalculationType type, bool addToManager)
        {
            calculationType = type;
            if (addToManager)
            {
                TpcDataSourceManager.Instance.AddDataSource(this);
            }

            _index = 0;
            InitializeConstructor();
        }

        protected virtual void InitializeConstructor()
        {
        }

        public abstract bool IsValid { get; }

        /// <summary>
        /// Raised only by the last source of a chain; earlier sources call their drain's
        /// Linked_RequestedDataAvailable hook instead.
        /// </summary>
        public event EventHandler RequestedDataAvailable;

        /// <summary>
        /// Raised only on the last source; RaiseDataChangedEvent on any member walks down the
        /// drains to it.
        /// </summary>
        public event EventHandler DataChanged;

        /// <summary>
        /// Raised once, when Dispose(bool) succeeds.
        /// </summary>
        public event EventHandler Disposed;

        public event EventHandler SourceChanged;

        /// <summary>
        /// Raised by RaiseListenersEvent; RegisterListener subscribes each listener's ListenerData
        /// to it.
        /// </summary>
        public event EventHandler ListenerChanged;

        public event EventHandler MemoryCleared;

        #region REFACTORING

        public abstract WaveformDataSource Clone();

        public abstract string Name { get; }

        public abstract string Name_BI { get; }

        public abstract string DeviceName { get; }

        public abstract AmplitudeMetaData TryGetAmplitudeMetaData();

        public abstract AmplitudeMetaData GetAmplitudeMetaData();

        public abstract int NrOfBlocks { get; }

        public abstract TimeMetaData TryGetTimeMetaData(int blockNr);

        public abstract TimeMetaData GetTimeMetaData(int blockNr);

        /// <summary>
        /// Returns the start and the end block for the indicated time
        /// </summary>
        public abstract void GetBlockIndexes(TimeAxisType type, double tRelStart, double tRelEnd, out int blockStart, out int blockEnd);

        /// <summary>
        /// Returns the start and the end block for the corresponding time frame
        /// </summary>
        public abstract void GetBlockIndexes(DateTime start, DateTime end, out int blockStart, out int blockEnd);

        public abstract bool HasRawData();

        /// <summary>
        /// Hdf_AppendBlocks calls this when HasRawData is true and GetData otherwise; a null result
        /// skips the chunk while still counting its samples as saved.
        /// </summary>
        public abstract int[] GetRawData(int blockNumber, long start, long length);

        public abstract double[] GetData(int blockNumber, long start, long length);

        public abstract long BlockLength(int BlockNr);

        public abstract long TotalBlockLength { get; }

        public abstract TpcRawDataVirtualArray GetRawDataArray(int blockNumber);

        public abstract TpcDataVirtualArray GetDataArray(int blockNumber, DataType dataType);

        public abstract RecordingLog GetRecordingLog();

        /// <summary>
        /// Gets the start time of the recording log.
        /// </summary>
        /// <returns>DateTime started</returns>
        public abstract DateTime GetRecordingLogStartTime();

        public abstract void SaveToHdf(IMeasurement measurement, object description, BackgroundWorkerContext context);
        
        public abstract void SetRequests(IEnumerable<DataRequest> requests);

        public abstract System.Collections.ObjectModel.ReadOnlyCollection<DataRequest> Requests { get; }

        public abstract bool ShouldShowBlock(int blockNr);

        public abstract string UniqueDataSourceID { get; set; }

        public abstract bool SingletonDataSource { get; }

        #endregion
        //----------------------------------------------------------------------
        //--------------------> HELPER METHODS
        //----------------------------------------------------------------------
        #region HELPER METHODS

        public override string ToString()
        {
            return this.GetType().ToString() + " -> " + Name;
        }

        /// <summary>
        /// Compares by kind rather than by reference: two file sources match on path, measurement
        /// index and channel index; two hardware inputs on device index, board address and input
        /// number; two averaging sources when the heads of their chains match. A null argument,
        /// differing kinds or any other kind gives false, so even the same instance of another kind
        /// is not equal to itself here.
        /// </summary>
        public static bool CheckEquality(WaveformDataSource Source0, WaveformDataSource Source1)
        {
            if ((Source0 == null) || (Source1 == null))
            {
                return false;
            }

            if ((Source0 is Tpc5FileDataSource) && (Source1 is Tpc5FileDataSource))
            {
                Tpc5FileDataSource s0 = (Tpc5FileDataSource)Source0;
                Tpc5FileDataSource s1 = (Tpc5FileDataSource)Source1;

                if (!s0.FilePath.Equals(s1.FilePath))
                {
                    return false;
                }

                if (!s0.MeasurementIndex.Equals(s1.MeasurementIndex))
                {
                    return false;
                }

                if (!s0.ChannelIndex.Equals(s1.ChannelIndex))
                {
                    return false;
                }

                return true;
            }

            if ((Source0 is TpcInputDataSource) && (Source1 is TpcInputDataSource))
            {
                TpcInputDataSource s0 = (TpcInputDataSource)Source0;
                TpcInputDataSource s1 = (TpcInputDataSource)Source1;

                if (s0.DeviceIndex != s1.DeviceIndex)
                {
                    return false;
                }

                if (s0.BoardAddress != s1.BoardAddress)
                {
                    return false;
                }

                if (s0.InputNumber != s1.InputNumber)
                {
                    return false;
                }

                return true;
            }

            if ((Source0 is TpcAveragingDataSource) && (Source1 is TpcAveragingDataSource))
            {
                TpcAveragingDataSource s0 = (TpcAveragingDataSource)Source0;
                TpcAveragingDataSource s1 = (TpcAveragingDataSource)Source1;

                // Compares the heads of the two chains with the same rules.
                return CheckEquality(s0.FirstLinkedDataSource, s1.FirstLinkedDataSource);
            }

            return false;
        }

        /// <summary>
        /// Appends a raw integer channel using the analog and marker masks, and copies the
        /// bin-to-volt and volt-to-physical conversion from GetAmplitudeMetaData. Marker names,
        /// range and colour are set only when the measurement returns the concrete Channel type.
        /// </summary>
        protected Solrilor.HdfFiles.FileStructure.IChannel Hdf_AppendRawDataChannel(
            IMeasurement measurement,
            int ARGBColor)
        {
            AmplitudeMetaData amplitudeMetaData = this.GetAmplitudeMetaData();

            Solrilor.HdfFiles.FileStructure.IChannel channel = null;

            channel = measurement.AppendRawChannel(
                amplitudeMetaData.AnalogMask,
                amplitudeMetaData.MarkerMask);

            channel.BinToVoltFactor = amplitudeMetaData.BinToVoltFactor;
            channel.BinToVoltConstant = amplitudeMetaData.BinToVoltConstant;
            channel.VoltToPhysicalConstant = amplitudeMetaData.VoltToPhysicalConstant;
            channel.VoltToPhysicalFactor = amplitudeMetaData.VoltToPhysicalFactor;
            channel.Name = amplitudeMetaData.Name;
            channel.DeviceName = DeviceName;
            channel.PhysicalUnit = amplitudeMetaData.PhysicalUnit;

            Solrilor.HdfFiles.FileStructure.Channel chan =
                channel as Solrilor.HdfFiles.FileStructure.Channel;

            if (chan != null)
            {
                chan.MarkerNames = amplitudeMetaData.MarkerNames;
                chan.RangeMin = amplitudeMetaData.RangeMin;
                chan.RangeMax = amplitudeMetaData.RangeMax;
                chan.ArgbValue = ARGBColor;
            }

            channel.UniqueInputID = this.UniqueDataSourceID;
            // Name must contain a '.', otherwise indexing [1] throws IndexOutOfRangeException; for
            // Name "A.B1" the channel name becomes "B1 (A.B1)".
            channel.ChannelName = Name.Split('.')[1] + " (" + Name + ")";
            // Stores the first name the enum declares for the current MathType, so aliases of one
            // value all write the same name.
            channel.ChannelType = CalculationHelper.GetName(MathType);

            return channel;
        }

        /// <summary>
        /// Appends a channel for converted double data; unlike the raw variant it writes no masks
        /// or conversion factors and takes its metadata from TryGetAmplitudeMetaData.
        /// </summary>
        protected Solrilor.HdfFiles.FileStructure.IChannel Hdf_AppendDataChannel(
            IMeasurement measurement,
            int ARGBColor)
        {
            AmplitudeMetaData amplitudeMetaData = this.TryGetAmplitudeMetaData();
            Solrilor.HdfFiles.FileStructure.IChannel channel = null;

            channel = measurement.AppendChannel();

            channel.Name = amplitudeMetaData.Name;
            channel.DeviceName = DeviceName;
            // A null unit is written as an empty string.
            channel.PhysicalUnit = amplitudeMetaData.PhysicalUnit != null ? amplitudeMetaData.PhysicalUnit : "";

            Solrilor.HdfFiles.FileStructure.Channel chan =
                channel as Solrilor.HdfFiles.FileStructure.Channel;

            if (chan != null)
            {
                chan.MarkerNames = amplitudeMetaData.MarkerNames;
                chan.RangeMin = amplitudeMetaData.RangeMin;
                chan.RangeMax = amplitudeMetaData.RangeMax;
                chan.ArgbValue = ARGBColor;
            }

            channel.UniqueInputID = this.UniqueDataSourceID;

            var splits = Name.Split('.');
            // Tolerates names without a '.': "A.B1" gives "B1 (A.B1)" while "A" stays "A"; only
            // the second segment is used, so "A.B.C" gives "B (A.B.C)".
            channel.ChannelName = splits.Length > 1 ? splits[1] + " (" + Name + ")" : Name;
            channel.ChannelType = CalculationHelper.GetName(MathType);

            return channel;
        }

        /// <summary>
        /// Per-block timing passed from PrepareBlock to Hdf_AppendBlocks, which copies it either
        /// onto a new HDF block or into a BinaryBlock definition.
        /// </summary>
        protected struct BlockInformation
        {
            public double SampleRateHertz { get; set; }

            public DateTime StartTime { get; set; }

            public ulong BlockLength { get; set; }

            public long TriggerSample { get; set; }

            public double TriggerTimeSeconds { get; set; }
        }

        /// <summary>
        /// Builds the timing for one block to be saved and creates the reduction engine that
        /// Hdf_AppendBlocks applies to its samples; the engine gets the reduction type and factor,
        /// the original trigger sample, the job's start sample and the amplitude masks.
        /// </summary>
        protected BlockInformation PrepareBlock(int blkNr, BlockSaveJob blkJob, AmplitudeMetaData yMetaData, out DataReductionEngine reductionEngine)
        {
            BlockInformation bi = new BlockInformation();

            Solrilor.MeasurementMetaData.TimeMetaData tmd = null;

            if (WaveformDataSource.IsFFTSource(this))
            {
                // Average FFT --should-- have the same meta data for
                // all blocks because the data source returns the 
                // same FFT for all requests.
                tmd = GetTimeMetaData(0);
            }
            else
            {
                tmd = GetTimeMetaData(blkNr);
            }

            // A block that is still growing gets rebuilt metadata with the same length, rate and
            // start time but with the job's end sample and its time in seconds, so the saved
            // trigger matches the end of the saved range; end sample 50000 at 10000 Hz gives 5 s.
            if (tmd.IsGrowing)
            {
                tmd =
                    new TimeMetaData(
                        tmd.BlockLength,
                        tmd.SampleRateHertz,
                        blkJob.EndSample,
                        (blkJob.EndSample / tmd.SampleRateHertz),
                        tmd.StartTime);
            }

            reductionEngine = new DataReductionEngine(
                blkJob.ReductionInfo.Type,
                blkJob.ReductionInfo.Factor,
                tmd.TriggerSample,
                blkJob.StartSample,
                yMetaData.AnalogMask,
                yMetaData.MarkerMask);

            // Reduction lowers the stored rate by the engine's effective factor: 1000000 Hz
            // reduced by 10 is saved as 100000 Hz.
            bi.SampleRateHertz =
                tmd.SampleRateHertz / reductionEngine.EffectiveFactor;

            bi.StartTime = tmd.StartTime;

            // For the FFT calculation, this is somewhat wrong, actually. We 
            // should do reduction on the output of the FFT block by block.
            if (WaveformDataSource.IsFFTSource(this))
            {
                // FFT sources store the block number in place of a trigger sample; other sources
                // take the trigger sample the engine recomputed for the reduced data.
                bi.TriggerSample = blkNr;
            }
            else
            {
                bi.TriggerSample = reductionEngine.NewTrigSample;
            }

            bi.TriggerTimeSeconds = tmd.TriggerTimeSeconds;
            // The length comes from the metadata, not from the job's start and end samples.
            bi.BlockLength = (ulong)tmd.BlockLength;

            return bi;
        }

        /// <summary>
        /// Writes every block of the job into the channel. In single-dataset mode each block gets
        /// its own HDF block with its timing set directly, dropped once its data is written; in
        /// multi-block mode one HDF block receives all data, and each block's timing is collected
        /// as a BinaryBlock definition attached at the end. Samples are read in chunks, optionally
        /// reduced, appended, and counted into the context for progress and cancellation.
        /// </summary>
        protected virtual void Hdf_AppendBlocks(
            IChannel channel,
            DataSourceJob sourceJob,
            BackgroundWorkerContext context)
        {
            // Chunk size in samples; BDF file sources use a quarter of it.
            const int ONE_MIB = 1024 * 1024;
            int fileBlkCounter = 0;

            AmplitudeMetaData yMetaData = TryGetAmplitudeMetaData();

            System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
            stopWatch.Start();

            HdfFormatVersion blkFormat = context.HdfBlockFormat;

            bool doMultiBlock = false;

            // AutoDetect and any unlisted format choose multi-block only above 10000 blocks in the
            // context: 10001 blocks select multi-block, exactly 10000 select single-dataset.
            switch (blkFormat)
            {

                case HdfFormatVersion.AutoDetect:
                    doMultiBlock = context.NrOfBlocks > 10000;
                    break;

                case HdfFormatVersion.MultiBlock:
                    doMultiBlock = true;
                    break;

                case HdfFormatVersion.SingleDataset:
                    doMultiBlock = false;
                    break;

                default:

                    doMultiBlock = context.NrOfBlocks > 10000;
                    break;

            }

            Solrilor.HdfFiles.FileStructure.IBlock hdfBlk = null;
            List<BinaryBlock> lstDefinitions = new List<BinaryBlock>();

            if (doMultiBlock)
            {
                // The file's format flag is set before any block is appended, and in multi-block
                // mode the one shared HDF block is created here, so the loop's hdfBlk == null
                // branch never runs in that mode.
                channel.Measurement.File.BlockFormat = (int)HdfFormatVersion.MultiBlock;

                hdfBlk = channel.AppendBlock();
            }
            else
            {
                channel.Measurement.File.BlockFormat = (int)HdfFormatVersion.SingleDataset;
            }

            ulong totalSize = 0;
            double blkRate = 1.0;
            DateTime blkTime = DateTime.MinValue;
            // False for the first chunk of the whole job; in multi-block mode it is set true after
            // each block, so the first chunk of every later block is appended with it set.
            bool firstTimeAppending = false;
            int totalBlocks = sourceJob.Blocks.Count;

            foreach (BlockSaveJob bj in sourceJob.Blocks)
            {
                int blkNr = bj.BlockNr;
                long blkStartSample = bj.StartSample;
                long blkEndSample = bj.EndSample;

                // Start and end samples are inclusive: samples 0 to 999 give 1000.
                long blkLength = (blkEndSample - blkStartSample) + 1;

                DataReductionEngine reductionEngine = null;
                WaveformDataSource.BlockInformation blockInfo = this.PrepareBlock(
                    blkNr, bj, yMetaData, out reductionEngine);

                blkRate = blockInfo.SampleRateHertz;
                blkTime = blockInfo.StartTime;

                BinaryBlock bd = new BinaryBlock();

                // hdfBlk is null here only in single-dataset mode, where bd then stays an empty
                // BinaryBlock; in multi-block mode every block, the first included, adds a
                // definition to lstDefinitions.
                if (hdfBlk == null)
                {
                    hdfBlk = channel.AppendBlock();

                    hdfBlk.SampleRateHertz = blockInfo.SampleRateHertz;
                    hdfBlk.StartTime = blockInfo.StartTime;
                    hdfBlk.TriggerSample = blockInfo.TriggerSample;
                    hdfBlk.TriggerTimeSeconds = blockInfo.TriggerTimeSeconds;
                }
                else
                {
                    // Copy values into BinaryBlock for storing it in the list
                    bd.BlockLength = blockInfo.BlockLength;
                    bd.SampleRateHertz = blockInfo.SampleRateHertz;
                    bd.StartTime = blockInfo.StartTime;
                    bd.TriggerSample = blockInfo.TriggerSample;
                    bd.TriggerTimeSeconds = blockInfo.TriggerTimeSeconds;

                    totalSize += bd.BlockLength;
                    lstDefinitions.Add(bd);
                }

                long srcStart = 0;
                long srcRemaining = blkLength;
                int srcStride = ONE_MIB;

                // BDF file sources read in chunks of 262144 samples instead of 1048576.
                if ((this is Tpc5FileDataSource)
                    && ((Tpc5FileDataSource)this).IsBdfFile)
                {
                    srcStride = ONE_MIB / 4;
                }

                while (srcRemaining > 0)
                {
                    // A 2500000-sample block with 1048576-sample chunks is read as 1048576,
                    // 1048576 and 402848.
                    int srcLength = (int)Math.Min(srcRemaining, srcStride);

                    if (this.HasRawData())
                    {
                        int[] data = this.GetRawData(blkNr, blkStartSample + srcStart, srcLength);

                        if (data != null)
                        {
                            // MinMax reduction and factor 1 append the chunk unreduced; other
                            // reductions pass it through the engine first. The last argument is
                            // the total block count in multi-block mode and -1 otherwise, and bd
                            // carries this block's definition.
                            if ((reductionEngine.ReductionInfo.Type == DataReductionType.MinMax)
                                || (reductionEngine.ReductionInfo.Factor == 1))
                            {
                                hdfBlk.AppendRawData(data, 0, data.Length, firstTimeAppending, doMultiBlock ? totalBlocks : -1, bd);
                            }
                            else
                            {
                                List<int> dataReduced = reductionEngine.Reduce(data);
                                hdfBlk.AppendRawData(
                                    dataReduced.ToArray(),
                                    0,
                                    dataReduced.Count,
                                    firstTimeAppending, doMultiBlock ? totalBlocks : -1, bd);
                            }
                        }
                    }
                    else
                    {
                        double[] data = this.GetData(blkNr, blkStartSample + srcStart, srcLength);

                        if (data != null)
                        {
                            // The dB reversal applies to every block of TpcFFTDataSource instances
                            // only.
                            if (this is TpcFFTDataSource)
                            {
                                // When the FFT isn't averaged, we must convert the dB data
                                // in each block back to peak amplitude data.  Shifting back
                                // to the peak amplitude domain in the graph widget will make
                                // the button strings that the user sees in the graph widget
                                // for FFT amplitude scale mode the same as what gets
                                // rehydrated when the hdf file is loaded, and what is shown
                                // for the 'save as' pane in the graph controller.
                                TpcFFTDataSource srcFft = ((TpcFFTDataSource)this);
                                TpcFFTDataSource.Inverse_dB(data, srcFft.AmplitudeScaling, srcFft.FFTYAxisMode);
                                data = Solrilor.FFT.FFT.AmplitudeScaleToPeak(data, srcFft.AmplitudeScaling);
                            }

                            if ((reductionEngine.ReductionInfo.Type == DataReductionType.MinMax)
                                || (reductionEngine.ReductionInfo.Factor == 1))
                            {
                                // Double data follows the same reduction rule as raw data.
                                hdfBlk.AppendData(data, 0, data.Length, firstTimeAppending, doMultiBlock ? totalBlocks : -1, bd);
                            }
                            else
                            {
                                List<double> dataReduced = reductionEngine.Reduce(data);
                                hdfBlk.AppendData(
                                    dataReduced.ToArray(),
                                    0,
                                    dataReduced.Count,
                                    firstTimeAppending, doMultiBlock ? totalBlocks : -1, bd);
                            }
                        }
                    }

                    // Cleared after the first chunk so later chunks of the same block append
                    // without it.
                    firstTimeAppending = false;

                    srcStart += srcLength;
                    srcRemaining -= srcLength;

                    // Counted even when the source returned null for the chunk.
                    context.SamplesSaved += srcLength;

                    // 250000 saved of 1000000 total gives 25.
                    int percentDone = (int)((100.0 / context.SamplesTotal) * context.SamplesSaved);

                    if (context.Worker != null)
                    {
                        // Progress is reported and cancellation checked at most about every 100
                        // ms, so a cancel takes effect only at the next such check.
                        if (stopWatch.ElapsedMilliseconds >= 100)
                        {
                            context.Worker.ReportProgress(percentDone);
                            if( context.Worker != null)
                            {
                                context.Worker.ThrowIfCancellationRequested();
                            }
                            stopWatch.Restart();
                        }
                    }
                }

                fileBlkCounter++;

                // In single-dataset mode the channel drops its current block and hdfBlk is cleared
                // so the next block creates a new one; an IOException here reaches the caller as
                // an ArgumentException without a message.
                try
                {
                    if (!doMultiBlock)
                    {

                        channel.RemoveCurrentBlockFromDictionary();

                        hdfBlk = null;
                    }
                }
                catch (IOException)
                {
                    // Introduced this block for a cleaner fix for SOL-3352, by
                    // fixing the unhandled IO exception that was resulting from
                    // calling RemoveCurrentBlockFromDictionary.
                    throw new ArgumentException();
                }

                if (doMultiBlock)
                {
                    firstTimeAppending = true;
                }
			}

            if (doMultiBlock)
            {
                // Remove the first element in the block definitions because we already saved it in AppendBlock
                hdfBlk.RemoveLastDataset(lstDefinitions.Count);

                // Attach block definitions that we filled while appending data
                hdfBlk.BlockDefinitions = lstDefinitions;

                // The shared block takes its rate and start time from the last block processed
                // (rate 1.0 if the job had no blocks) and puts its trigger at its final sample: a
                // BlockLength of 5000 at 1000 Hz gives a trigger time of 5 s.
                hdfBlk.SampleRateHertz = blkRate;
                hdfBlk.StartTime = blkTime;

                hdfBlk.StopTriggerSample = hdfBlk.BlockLength;
                hdfBlk.TimeBaseSource = TimeBaseSource.External;
                hdfBlk.TriggerSample = hdfBlk.BlockLength;
                hdfBlk.TriggerTimeSeconds = 1.0 / blkRate * hdfBlk.BlockLength;
            }
		}
		#endregion

        /// <summary>
        /// Setting a value that StringHelper.CompareString judges equal changes nothing and raises
        /// no event; otherwise DataChanged is raised on the last source of the chain.
        /// </summary>
        public virtual string XAxisLabel
        {
            get
            {
                return _xAxisLabel;
            }
            set
            {
                if (StringHelper.CompareString(_xAxisLabel, value))
                {
                    return;
                }

                _xAxisLabel = value;
                RaiseDataChangedEvent();
            }
        }

		public virtual string DataSourceIdentifier
        {
            get
            {
                return "";
            }
        }

        #region LINK METHODS

        /// <summary>
        /// Appends DataSourceDrain below this source: both directions of the link are set, the
        /// drain's index is raised by one per upstream link, and the manager runs
        /// StrippingDataSources. With A first and B below it, linking C under B gives C an index of
        /// 2 when its index started at 0.
        /// </summary>
        public void SetLinkedDataDrain(WaveformDataSource DataSourceDrain)
        {
            _LinkedDataDrain = DataSourceDrain;
            DataSourceDrain.SetLinkedDataSource(this);
            SetIndex(DataSourceDrain, ref DataSourceDrain._index);
            TpcDataSourceManager.Instance.StrippingDataSources();
        }

        /// <summary>
        /// Adds one to index for each upstream link above DataSource, stopping at the first source;
        /// the count is added to the current value, not assigned.
        /// </summary>
        private void SetIndex(WaveformDataSource DataSource, ref int index)
        {
            if (DataSource.LinkedDataSource != null)
            {
                index++;
                SetIndex(DataSource.LinkedDataSource, ref index);
            }
        }

        protected void SetLinkedDataSource(WaveformDataSource DataSource)
        {
            _LinkedDataSource = DataSource;
        }

        // Index is only used for property synchronisation purposes, it will be
        // set when ever the property is changed. The Index of the first
        // DataSource is always 0, to access the last dataSource use:
        // Source.LastLinkedDataSource.Index+1 = Count
        public int Index
        {
            get
            {
                return _index;
            }
            protected set
            {
                _index = value;
            }
        }

        /// <summary>
        /// Counts the chain from head to tail using the last source's index; the chain A, B, C
        /// gives 3.
        /// </summary>
        public int Count
        {
            get
            {
                return this.LastLinkedDataSource.Index + 1;
            }
        }

        /// <summary>
        /// The index is relative to the chain head, not to this source, so every member of a chain
        /// returns the same element for the same index.
        /// </summary>
        public WaveformDataSource this[int index]
        {
            get
            {
                return this.GetDataSource(FirstLinkedDataSource, index);
            }
        }

        /// <summary>
        /// Walks down the drain links comparing each Index; an index past the last source, or below
        /// 0, throws IndexOutOfRangeException.
        /// </summary>
        private WaveformDataSource GetDataSource(WaveformDataSource FirstSource, int index)
        {
            if (FirstSource.Index == index)
            {
                return FirstSource;
            }

            if (FirstSource.LinkedDataDrain != null)
            {
                return this.GetDataSource(FirstSource.LinkedDataDrain, index);
            }

            throw new IndexOutOfRangeException();
        }

        // For DataSources, that directly request from binary files. The input
        // is a list of specified datarequests, the list must include directly
        // the requests which are needed in the DataSource being of type
        // IsBinaryRequest. Initialisation over this method prevents multiple
        // requests of the same data from binary files.
        public virtual void SetSourceRequest(IEnumerable<DataRequest> requests)
        {
        }

        public bool IsInitialized
        {
            get
            {
                return _IsInitialized;
            }
            set
            {
                _IsInitialized = value;
            }
        }

        public virtual void InitializeDataSource(WaveformDataSource DataSource)
        {
        }

        #endregion
        #region PROPERTIES

        public WaveformDescription Description
        {
            get
            {
                return _description;
            }
            set
            {
                _description = value;
            }
        }
        
        /// <summary>
        /// Read by IsFFTSource, IsAveragingSource, GetDataSource(source, type) and the saved
        /// channel type; SetMathType can change it after construction.
        /// </summary>
        public CalculationType MathType
        {
            get
            {
                return calculationType;
            }
        }

        public void SetMathType(CalculationType type)
        {
            this.calculationType = type;
        }

        public WaveformDataSource LinkedDataSource
        {
            get
            {
                return _LinkedDataSource;
            }
        }

        public WaveformDataSource LinkedDataDrain
        {
            get
            {
                return _LinkedDataDrain;
            }
        }

        /// <summary>
        /// Climbs the upstream links recursively; a source without one returns itself, and a
        /// listener climbs through the source it listens to.
        /// </summary>
        public WaveformDataSource FirstLinkedDataSource
        {
            get
            {
                return GetFirstDataSource(this);
            }
        }

        public WaveformDataSource LastLinkedDataSource
        {
            get
            {
                return GetLastDataSource(this);
            }
        }

        public bool IsLastDataSource
        {
            get
            {
                if (this.LinkedDataDrain == null)
                {
                    return true;
                }
                return false;
            }
        }

        public bool IsFirstDataSource
        {
            get
            {
                if (this.LinkedDataSource == null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Classifies by the head of the chain, so any source below a file source counts as a file
        /// source, including a listener registered on one.
        /// </summary>
        public static bool IsFileSource(WaveformDataSource source)
        {
            if (source == null)
            {
                return false;
            }

            if (source.FirstLinkedDataSource as Tpc5FileDataSource == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same rule as IsFileSource, with a hardware input as the head.
        /// </summary>
        public static bool IsHardwareSource(WaveformDataSource source)
        {
            if (source == null)
            {
                return false;
            }

            if (source.FirstLinkedDataSource as TpcInputDataSource == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// True only for a non-null source whose Input is set.
        /// </summary>
        public static bool HasActiveInput(TpcInputDataSource source)
        {
            if (source == null)
            {
                return false;
            }

            if (source.Input == null)
            {
                return false;
            }

            return true;

        }

        #endregion
        #region HELPER FUNCTIONS
        // The first data source is always the source of all data sources
        public static WaveformDataSource GetFirstDataSource(WaveformDataSource source)
        {
            // Null input returns null; otherwise there is one recursive call per upstream link.
            WaveformDataSource first = source;
            if ((source != null) && (source.LinkedDataSource != null))
            {
                first = GetFirstDataSource(source.LinkedDataSource);
            }

            return first;
        }

        // The last data source is always the drain of all data sources
        public static WaveformDataSource GetLastDataSource(WaveformDataSource source)
        {
            // Null input returns null; otherwise there is one recursive call per drain link.
            WaveformDataSource Last = source;
            if ((source != null) && (source.LinkedDataDrain != null))
            {
                Last = GetLastDataSource(source.LinkedDataDrain);
            }

            return Last;
        }

        /// <summary>
        /// Empty hook that RegisterListener subscribes; a listener's override runs each time its
        /// source calls RaiseListenersEvent.
        /// </summary>
        public virtual void ListenerData(Object source, EventArgs e)
        {
        }

        // Registers an new Listener to the DataSource --- [Listener] --- 
        public virtual void RegisterListener(WaveformDataSource DataSource)
        {
            // The listener is linked upstream to this source, but this source's drain is left
            // alone, so the listener is reached only through listeners and ListenerChanged, not by
            // walking this chain down. Registering the same listener twice adds it and its handler
            // twice.
            listeners.Add(DataSource);
            this.ListenerChanged += new EventHandler(DataSource.ListenerData);
            DataSource.SetLinkedDataSource(this);
            DataSource._IsListener = true;
        }

        public virtual void DeregisterListener(WaveformDataSource DataSource)
        {
            listeners.Remove(DataSource);
            // A new delegate with the same target and method removes one matching subscription;
            // the listener keeps its upstream link and IsListener flag.
            this.ListenerChanged -= new EventHandler(DataSource.ListenerData);
        }

        public virtual void DeregisterAllListeners()
        {
            // Unsubscribes each listed listener once before clearing the list.
            foreach (WaveformDataSource DataSource in listeners)
            {
                this.ListenerChanged -= new EventHandler(DataSource.ListenerData);
            }
            listeners.Clear();
        }

        // The Listener DataSource is the source of the listener DataSource!
        public WaveformDataSource ListenerDataSource
        {
            get
            {
                return _LinkedDataSource;
            }
        }

        // Checks for Listeners on that source
        public bool HasListeners
        {
            get
            {
                return listeners.Count > 0;
            }
        }

        public bool IsListener
        {
            get
            {
                return _IsListener;
            }
        }
        #endregion HELPER FUNCTIONS

        /// <summary>
        /// Returns source itself when its MathType matches; otherwise scans from the chain head
        /// down the drains and returns the first match, or null. Listeners aren't searched, and
        /// source must not be null.
        /// </summary>
        public static WaveformDataSource GetDataSource(WaveformDataSource source, CalculationType type)
        {
            if (source.MathType == type)
            {
                return source;
            }

            WaveformDataSource DataSource = source;

            if (!source.IsFirstDataSource)
            {
                DataSource = source.FirstLinkedDataSource;
            }

            for (; DataSource != null; DataSource = DataSource.LinkedDataDrain)
            {
                if (DataSource.MathType == type)
                {
                    return DataSource;
                }
            }

            return null;
        }

        // Returns the physical unit of a data source. It takes care about the FFT amplitude scales
        // and FFT units - do not delete with the intent of cleaning code ;-p
        public static string GetPhysicalUnit(WaveformDataSource DataSource)
        {
            if (DataSource == null)
            {
                return "";
            }

            // Get the corresponding meta data.
            AmplitudeMetaData yMetaData = DataSource.TryGetAmplitudeMetaData();

            // If FFT in the last element, we have to display amplitude scaling, etc
            if (IsFFTSource(DataSource.LastLinkedDataSource))
            {
                // Mode and scaling come from the chain's last source, which is expected to be a
                // TpcFFTDataSource or a TpcAveragingDataSource, while the unit text comes from
                // this source's own amplitude metadata.
                TpcFFTDataSource fftsrc = DataSource.LastLinkedDataSource as TpcFFTDataSource;
                TpcAveragingDataSource avgsrc = DataSource.LastLinkedDataSource as TpcAveragingDataSource;

                TransAsFFTAxisMode yMode;
                FFTAmplitudeScaling scaling;

                if (fftsrc != null)
                {
                    yMode = fftsrc.FFTYAxisMode;
                    scaling = fftsrc.AmplitudeScaling;
                }
                else // assume avgsrc != null
                {
                    yMode = avgsrc.FFTYAxisMode;
                    scaling = avgsrc.AmplitudeScaling;
                }

                if (yMetaData != null)
                {
                    // With unit "V": dB mode with MeanSquare gives "dBV²", other dB scalings give
                    // "dBV", Phase gives "°", and other modes give "V²" or "V".
                    string phUnit = (yMode == TransAsFFTAxisMode.dBUnit) ? "dB" : "";
                    if (yMode == TransAsFFTAxisMode.Phase)
                    {
                        phUnit = "°";
                    }
                    else
                    {   //if linear and vreg the physical unit is ^2
                        if (scaling == FFTAmplitudeScaling.MeanSquare
                            || scaling == FFTAmplitudeScaling.RootMeanSquare)
                        {
                            phUnit = phUnit + yMetaData.PhysicalUnit + "²";
                        }
                        else
                        {
                            phUnit += yMetaData.PhysicalUnit;
                        }
                    }
                    return phUnit;
                }

                // An FFT chain without metadata gets an empty unit.
                return "";
            }

            if (yMetaData != null)
            {
                return yMetaData.PhysicalUnit;
            }

            return "";
        }

        /// <summary>
        /// True only with at least two blocks whose first two both have metadata and differ in
        /// SampleRateHertz, such as 1000000 Hz then 10000 Hz; later blocks are not compared.
        /// </summary>
        public virtual bool HasDual()
        {
            TimeMetaData meta0 = TryGetTimeMetaData(0);
            if(meta0 != null && this.NrOfBlocks > 1)
            { 
                TimeMetaData meta1 = TryGetTimeMetaData(1);
                if( meta1 != null)
                {
                    
                    if (meta1.SampleRateHertz != meta0.SampleRateHertz)
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            return false;

        }

        // Some DataSources may have memory which could be cleared, e.q. ReductionLevels
        public virtual void ClearMemory( bool ActivateGC, bool ClearMemoryOnRecording )
        {
        }

        /// <summary>
        /// Called by the upstream source's RaiseRequestedDataAvailableEvent instead of raising the
        /// event; the default does nothing, so the notification stops here unless an override
        /// passes it on.
        /// </summary>
        protected virtual void Linked_RequestedDataAvailable()
        {
        }

        // We need that for the ComboBoxSource which has an own build source method
        public virtual void BuildAutomaticRequests(Object UserData)
        {
        }
        #region EVENTS

        protected void RaiseRequestedDataAvailableEvent()
        {
            if (_LinkedDataDrain != null)
            {
                _LinkedDataDrain.Linked_RequestedDataAvailable();
            }
            else
            {
                EventHandler handler = this.RequestedDataAvailable;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        protected void RaiseListenersEvent()
        {
            // Raised on this source itself, not forwarded down the chain.
            if (this.ListenerChanged != null)
            {
                this.ListenerChanged(this, EventArgs.Empty);
            }
        }

        protected void RaiseSourceChangedEvent()
        {
            if (this.SourceChanged != null)
            {
                this.SourceChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Recurses down the drains, so DataChanged subscribers on earlier sources are never
        /// called.
        /// </summary>
        public void RaiseDataChangedEvent()
        {
            if (_LinkedDataDrain != null)
            {
                _LinkedDataDrain.RaiseDataChangedEvent();
            }
            else
            {
                EventHandler handler = this.DataChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        private void RaiseDisposedEvent()
        {
            EventHandler handler = this.Disposed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected void RaiseMemoryClearedEvent()
        {
            if (this.MemoryCleared != null)
            {
                this.MemoryCleared(this, EventArgs.Empty);
            }
        }

        #endregion
        #region DISPOSE

        /// <summary>
        /// Disposes one neighbour, the upstream source if present and otherwise the drain, then
        /// this source; Dispose(bool) does not recurse, so Dispose on the last of A, B, C disposes
        /// B and C and leaves A.
        /// </summary>
        public void Dispose()
        {
            // Remove linked data sources
            if (LinkedDataSource != null)
            {
                LinkedDataSource.Dispose(true);
            }
            else if (LinkedDataDrain != null)
            {
                LinkedDataDrain.Dispose(true);
            }

            this.Dispose(true);
        }

        /// <summary>
        /// Disposes only this source, leaving its neighbours.
        /// </summary>
        public void DisposeListener()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Runs to completion at most once per source. When the manager refuses the removal the
        /// method returns without clearing links or setting the flag, so a later call tries again;
        /// on success links are cleared before Disposed is raised.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            bool success = TpcDataSourceManager.Instance.RemoveDataSource(this);
            if (!success)
            {
                return;
            }

            _LinkedDataSource = null;
            _LinkedDataDrain = null;

            disposed = true;
            this.RaiseDisposedEvent();
        }
        #endregion

        /// <summary>
        /// This method checks if the given data source is an averaging source or an FFT averaging listener.
        /// </summary>
        /// <param name="source">WaveformDataSourceSource from where the data (FFT average) should be taken</param>
        /// <returns>true: It is an averaging source or fft averaging listener else false</returns>
        public static bool IsAveragingSource(WaveformDataSource source)
        {
            // source must not be null; AveragingYT counts as averaging but not as FFT.
            if ((source.MathType == CalculationType.AveragingYT) ||
                (source.MathType == CalculationType.AveragingFFT) ||
                (source.MathType == CalculationType.AvrgFFTListener))
                return true;
            else
                return false;
        }

        /// <summary>
        /// This method checks if the given data source is a "FFT" source.
        /// </summary>
        /// <param name="source">WaveformDataSourceSource from where the data (FFT average) should be taken</param>
        /// <returns>true: It is a FFT source else false</returns>
        public static bool IsFFTSource(WaveformDataSource source)
        {
            return IsFFTSource(source.MathType);
        }

        // same as above, but just uses teh type
        public static bool IsFFTSource(CalculationType type)
        {
            // The same three types as CalculationHelper.IsFFT: FFT, AveragingFFT and
            // AvrgFFTListener.
            switch (type)
            {
                case CalculationType.FFT:
                    return true;

                case CalculationType.AveragingFFT:
                    return true;

                case CalculationType.AvrgFFTListener:
                    return true;
            }
            return false;
        }

        public IEnumerator<WaveformDataSource> GetEnumerator()
        {
            // Enumerates the whole chain from its head, whichever member it is called on.
            return new WaveformDataSourceEnumerator(FirstLinkedDataSource);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new WaveformDataSourceEnumerator(FirstLinkedDataSource);
        }
    }
}
