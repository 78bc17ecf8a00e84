/*
 * Exposes one channel of one measurement in a measurement file as a waveform data source, serving
 * block time metadata, amplitude metadata, raw and scaled samples, virtual arrays, envelope
 * requests and recording logs. The file handle is either passed in or opened from a path.
 * CheckFile turns the measurement and channel indexes into the cached channel, names and error
 * text, and it runs again on every StatusChanged event of the handle. Each block read checks
 * disposal, the channel and the block range, then switches to FixBlockNr when that is set, and
 * maps TStart/TEnd to a sample window when both are finite, with TShift moving trigger times and
 * block searches. Direct reads, request fulfilment, request replacement and the internal log all
 * lock the file manager's shared LockObject.
 */
using System;
using System.Collections.ObjectModel;

namespace Solrilor.DataSources
{
    /// <summary>
    /// Represents a channel in a measurement file
    /// </summary>
    public class Tpc5FileDataSource : WaveformDataSource
    {
        #region Private Fields
        /// <summary>
        /// Indexes into the file's measurement list and into that measurement's channel list.
        /// CheckFile checks both against the collections before use, so an out-of-range index
        /// leaves Channel null rather than throwing.
        /// </summary>
        private int _measurementIndex;
        private int _channelIndex;

        /// <summary>
        /// Text shown as Name and DeviceName when there is no handle, and the reason the channel
        /// could not be resolved. CheckFile sets it to null once a channel resolves.
        /// </summary>
        private String _errorText;

        private String _channelName;
        private String _deviceName;

        /// <summary>
        /// The path exactly as passed to the path constructors, which may be relative to the
        /// experiment folder. Name uses only its file name part, and Clone passes it on unchanged.
        /// </summary>
        private System.String _filePath;
        private Solrilor.HdfFiles.Tpc5FileHandle _file;
        /// <summary>
        /// Cached result of CheckFile. It is null until the file is open and both indexes are in
        /// range, which makes IsValid false and most reads return null, 0 or -1.
        /// </summary>
        private Solrilor.HdfFiles.FileStructure.IChannel _channel;
        #endregion
        #region Constructors
        /// <summary>
        /// Wraps an existing handle and registers the source with the manager. The handle is used
        /// as is and not opened here.
        /// </summary>
        public Tpc5FileDataSource(Solrilor.HdfFiles.Tpc5FileHandle file, int measurementIndex, int channelIndex)
            : this(file, measurementIndex, channelIndex, true)
        {

        }

        /// <summary>
        /// Current data requests, replaced as a whole by SetRequests under the file manager lock
        /// and read by FulfillRequests under the same lock.
        /// </summary>
        private System.Collections.Generic.List<DataRequest> _requests = new System.Collections.Generic.List<DataRequest>();
        #endregion
        /// <summary>
        /// -1 means no override. Any other value makes every block read use this block instead,
        /// after the requested number has already passed the range check.
        /// </summary>
        private int _fixBlock = -1;
        /// <summary>
        /// The infinite defaults mean no slice, because IsSlice needs both bounds to be finite.
        /// </summary>
        private double _tStart = Double.NegativeInfinity;
        private double _tEnd = Double.PositiveInfinity;
        /// <summary>
        /// Time shift in seconds. It is rounded down to whole sample periods per block by
        /// GetShiftSamples.
        /// </summary>
        private double _tShift = 0;

        /// <summary>
        /// Subscribes to StatusChanged before the first CheckFile, so a status change after
        /// construction re-resolves the channel. Dispose is the only place that removes the
        /// subscription.
        /// </summary>
        public Tpc5FileDataSource(Solrilor.HdfFiles.Tpc5FileHandle file, int measurementIndex, int channelIndex, bool addToManager)
            : base(CalculationType.None, addToManager)
        {
            _filePath = file.FilePath;
            _measurementIndex = measurementIndex;
            _channelIndex = channelIndex;
            _file = file;
            _file.StatusChanged += File_OnStatusChanged;
            CheckFile();
        }

        public Tpc5FileDataSource(String filePath, int measurementIndex, int channelIndex)
            : this(filePath, measurementIndex, channelIndex, false)
        {
        }

        /// <summary>
        /// addToManager defaults to true here.
        /// </summary>
        public Tpc5FileDataSource(String filePath, int measurementIndex, int channelIndex, bool openAsynchronous)
            : this(filePath, measurementIndex, channelIndex, openAsynchronous, true)
        {
        }

        /// <summary>
        /// The path is made absolute against the experiment folder only for opening. _filePath
        /// keeps the original form. With openAsynchronous set, the handle may not be open when
        /// CheckFile runs, so Channel stays null until a StatusChanged event calls CheckFile again.
        /// </summary>
        public Tpc5FileDataSource(String filePath, int measurementIndex, int channelIndex, bool openAsynchronous, bool addToManager)
            : base(CalculationType.None, addToManager)
        {

            _filePath = filePath;
            _measurementIndex = measurementIndex;
            _channelIndex = channelIndex;

            System.String filePathAbsolute = Solrilor.HdfFiles.Tpc5FileManager.RootedPath(Solrilor.Experiment.ExperimentHandle.ExperimentPath, filePath);

            _file = Solrilor.HdfFiles.Tpc5FileManager.OpenFileForRead(filePathAbsolute, openAsynchronous, null, false);
            _file.StatusChanged += File_OnStatusChanged;

            CheckFile();
        }
        #region Public Properties
        /// <summary>
        /// Block override shared by GetTimeMetaData, the raw and scaled reads, the virtual arrays
        /// and FulfillRequests. Setting it back to -1 restores normal block numbering.
        /// </summary>
        public int FixBlockNr
        {
            get
            {
                return _fixBlock;
            }

            set
            {
                _fixBlock = value;
            }
        }

        public double TStart
        {
            get
            {
                return _tStart;
            }

            set
            {
                _tStart = value;
            }
        }

        public double TEnd
        {
            get
            {
                return _tEnd;
            }

            set
            {
                _tEnd = value;
            }
        }

        public double TShift
        {
            get
            {
                return _tShift;
            }

            set
            {
                _tShift = value;
            }
        }

        /// <summary>
        /// True only when both TStart and TEnd have been moved off their infinite defaults. If only
        /// one bound is set, the full block is read.
        /// </summary>
        public bool IsSlice
        {
            get
            {
                return TStart != Double.NegativeInfinity && TEnd != Double.PositiveInfinity;
            }
        }

        /// <summary>
        /// True when the handle is open and its file object reports IsStream. This reads _file
        /// directly, so calling it after Dispose has cleared the handle throws.
        /// </summary>
        public bool IsMemorySource
        {
            get
            {
                return (_file.IsOpen) && (_file.Tpc5File.IsStream);
            }
        }

        public Solrilor.HdfFiles.Tpc5FileHandle File
        {
            get
            {
                return _file;
            }
        }

        public int MeasurementIndex
        {
            get
            {
                return _measurementIndex;
            }
        }

        public int ChannelIndex
        {
            get
            {
                return _channelIndex;
            }
        }

        /// <summary>
        /// Returns null after disposal even though _channel itself is never cleared by Dispose.
        /// </summary>
        public Solrilor.HdfFiles.FileStructure.IChannel Channel
        {
            get
            {
                if (disposed) return null;
                return _channel;
            }
        }
        #endregion

        #region Overrides of WaveformDataSource
        /// <summary>
        /// Example: path "data/run.tpc5", measurement 0, channel 2, channel name "A" gives
        /// "run.tpc5[0,2] (A)". Without a channel name the part in brackets is left off.
        /// </summary>
        public override String Name
        {
            get
            {
                if (disposed) return null;
                if (_file == null) return _errorText;

                String name;
                if (ChannelName == null)
                {
                    name = String.Format("{0}[{1},{2}]", System.IO.Path.GetFileName(_filePath), MeasurementIndex, ChannelIndex);
                }
                else
                {
                    name = String.Format("{0}[{1},{2}] ({3})", System.IO.Path.GetFileName(_filePath), MeasurementIndex, ChannelIndex, ChannelName);
                }

                return name;
            }
        }

        /// <summary>
        /// Builds the same string as Name, using the same branches.
        /// </summary>
        public override String Name_BI
        {
            get
            {
                if (disposed) return null;
                if (_file == null) return _errorText;

                String name;
                if (ChannelName == null)
                {
                    name = String.Format("{0}[{1},{2}]", System.IO.Path.GetFileName(_filePath), MeasurementIndex, ChannelIndex);
                }
                else
                {
                    name = String.Format("{0}[{1},{2}] ({3})", System.IO.Path.GetFileName(_filePath), MeasurementIndex, ChannelIndex, ChannelName);
                }

                return name;
            }
        }

        /// <summary>
        /// An unresolved or unnamed device gives an empty string, while a missing handle gives the
        /// error text.
        /// </summary>
        public override String DeviceName
        {
            get
            {
                if (disposed) return null;
                if (_file == null) return _errorText;
                if (_deviceName == null) return "";
                return _deviceName;
            }
        }

        public override bool IsValid
        {
            get
            {
                return (Channel != null);
            }
        }

        public bool IsBdfFile
        {
            get
            {
                return Solrilor.HdfFiles.Tpc5FileManager.IsBdfFile(this.FilePath);
            }
        }

        /// <summary>
        /// Any exception while counting the blocks is treated as zero blocks. Every range check in
        /// the block reads depends on this count.
        /// </summary>
        public override int NrOfBlocks
        {
            get
            {
                if (disposed) return 0;
                if (Channel == null) return 0;
                try
                {
                    return this.Channel.Blocks.Count;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// The ReadOnlyCollection wraps the live list rather than a copy, so a later SetRequests
        /// changes what an earlier caller sees.
        /// </summary>
        public override ReadOnlyCollection<DataRequest> Requests
        {
            get { return new ReadOnlyCollection<DataRequest>(this._requests); }
        }

        public String FilePath
        {
            get
            {
                return _filePath;
            }
        }

        public String ChannelName
        {
            get
            {
                return _channelName;
            }
            set
            {
                _channelName=value;
            }
        }

        public String ErrorText
        {
            get { return _errorText;  }
        }

        /// <summary>
        /// A new GUID is created on first read and kept. Clone builds a new object, so a clone gets
        /// its own ID unless one is assigned.
        /// </summary>
        public override String UniqueDataSourceID
        {
            get
            {
                if (this.uniqueDataSourceID == null)
                {
                    this.uniqueDataSourceID = System.Guid.NewGuid().ToString();
                }
                return this.uniqueDataSourceID;
            }
            set
            {
                this.uniqueDataSourceID = value;
            }
        }

        public override Boolean SingletonDataSource
        {
            get { return false; }
        }

        /// <summary>
        /// -1 stands for no channel, and also for any failure while reading the length.
        /// </summary>
        public override long TotalBlockLength
        {
            get
            {
                try
                {
                    if (Channel == null) return -1;
                    return Channel.TotalBlockLength;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// The channel is re-resolved before the data-changed event fires, so listeners already see
        /// the new Channel, Name and error text.
        /// </summary>
        private void File_OnStatusChanged(object sender, Solrilor.HdfFiles.StatusChangedEventArgs e)
        {
            CheckFile();
            if (e.RaiseDataChangedEvent)
            {
                this.RaiseDataChangedEvent();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Enum.IsDefined with a string checks for an exact, case-sensitive member name. An
        /// unknown, null or missing ChannelType falls back to CalculationType.None.
        /// </summary>
        private void SetMathType(Solrilor.HdfFiles.FileStructure.IChannel channel)
        {
            CalculationType type=CalculationType.None;
            if ((channel != null)&&(channel.ChannelType != null) && (Enum.IsDefined(typeof(CalculationType), channel.ChannelType)))
            {
                type = (CalculationType)System.Enum.Parse(typeof(CalculationType), channel.ChannelType);
            }
            this.calculationType = this.ConvertMathTypes(type);
        }

        /// <summary>
        /// AvrgFFTListener is reported as FFT. All other types pass through unchanged.
        /// </summary>
        private CalculationType ConvertMathTypes(CalculationType mathType)
        {

            if (mathType == CalculationType.AvrgFFTListener)
            {
                return CalculationType.FFT;
            }

            return mathType;
        }
        #endregion


        /// <summary>
        /// Reopens the file synchronously by path with the default manager registration.
        /// FixBlockNr, TStart, TEnd, TShift and a channel name set through the property are not
        /// carried over, because CheckFile reloads the name from the file.
        /// </summary>
        public override Solrilor.DataSources.WaveformDataSource Clone()
        {
            if (_file == null) return null;
            return new Tpc5FileDataSource(this._filePath, MeasurementIndex, ChannelIndex);
        }

        #region Read Operations -> wait for load handle finished

        /// <summary>
        /// Same as GetTimeMetaData, except that any exception becomes a null result.
        /// </summary>
        public override Solrilor.MeasurementMetaData.TimeMetaData TryGetTimeMetaData(int blockNr)
        {
            if (disposed) return null;
            if (Channel == null) return null;
            try
            {
                return this.GetTimeMetaData(blockNr);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// For a slice, the length is the slice sample count and the trigger sample is counted from
        /// the slice start. Example: trigger sample 500 and slice start 400 give trigger sample
        /// 100. In both branches the trigger time is moved back by the rounded shift.
        /// </summary>
        public override Solrilor.MeasurementMetaData.TimeMetaData GetTimeMetaData(int blockNr)
        {
            if (disposed) return null;
            if (Channel == null) return null;
            if ((blockNr < 0) || (blockNr >= NrOfBlocks))
            {
                return null;
            }
            if (FixBlockNr != -1) blockNr = FixBlockNr;
            Solrilor.HdfFiles.FileStructure.IBlock blockPtr = Channel.Blocks[blockNr];

            if (IsSlice)
            {
                long startSample;
                long endSample;
                double shiftSamples;
                this.GetSliceStartEndSample(blockPtr, out startSample, out endSample, out shiftSamples);

                long sampleCount = endSample - startSample + 1;
                return new Solrilor.MeasurementMetaData.TimeMetaData(sampleCount, blockPtr.SampleRateHertz, blockPtr.TriggerSample-startSample, blockPtr.TriggerTimeSeconds-shiftSamples, blockPtr.StartTime);
            }
            else
            {
                double shiftSamples = GetShiftSamples(blockPtr);
                return new Solrilor.MeasurementMetaData.TimeMetaData(blockPtr.BlockLength, blockPtr.SampleRateHertz, blockPtr.TriggerSample, blockPtr.TriggerTimeSeconds-shiftSamples, blockPtr.StartTime);
            }
        }

        /// <summary>
        /// Overload for callers that need only the sample window.
        /// </summary>
        private void GetSliceStartEndSample(Solrilor.HdfFiles.FileStructure.IBlock block, out long startSample, out long endSample)
        {
            double shiftLength;
            this.GetSliceStartEndSample(block, out startSample, out endSample, out shiftLength);
        }

        /// <summary>
        /// blockStartTime is the time of sample 0, taken from the trigger. Example: 1000 Hz with
        /// trigger sample 500 at 0 s gives -0.5 s. With TStart -0.1 and TEnd 0.2 this gives
        /// startSample 400 and endSample 700, so 301 samples. The 1e-10 keeps a bound that lands a
        /// rounding error off a sample time from moving one sample. Results are not clipped to the
        /// block.
        /// </summary>
        private void GetSliceStartEndSample(Solrilor.HdfFiles.FileStructure.IBlock block, out long startSample, out long endSample, out double shiftLength)
        {
            double timeDelta = 1.0 / block.SampleRateHertz;
            double blockStartTime = block.TriggerTimeSeconds - block.TriggerSample * timeDelta;
            startSample = (long)Math.Ceiling(((TStart - blockStartTime) / timeDelta) - 1e-10);
            endSample = (long)Math.Floor(((TEnd - blockStartTime) / timeDelta) + 1e-10);
            shiftLength = GetShiftSamples(block);
        }

        /// <summary>
        /// Returns seconds, not a sample count. Example: TShift 0.00125 s at 1000 Hz gives
        /// floor(1.25) = 1 sample, so 0.001 s. A negative shift rounds toward more negative values.
        /// </summary>
        private double GetShiftSamples(Solrilor.HdfFiles.FileStructure.IBlock block)
        {
            double timeDelta = 1.0 / block.SampleRateHertz;
            if (TShift != 0)
            {
                long shiftSamples = (long)Math.Floor(TShift / timeDelta + 1e-10);
                return shiftSamples * timeDelta;
            }
            return 0;
        }

        public override Solrilor.MeasurementMetaData.AmplitudeMetaData TryGetAmplitudeMetaData()
        {
            if (disposed) return null;
            if (Channel == null) return null;
            try
            {
                return this.GetAmplitudeMetaData();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// RangeMin, RangeMax and MarkerNames are only filled when the channel is the concrete
        /// Channel class. Other IChannel implementations get just the unit conversion and raw data
        /// info.
        /// </summary>
        public override Solrilor.MeasurementMetaData.AmplitudeMetaData GetAmplitudeMetaData()
        {
            if (disposed) return null;
            if (Channel == null)
            {
                return null;
            }
            Solrilor.MeasurementMetaData.AmplitudeMetaData metaData = new Solrilor.MeasurementMetaData.AmplitudeMetaData(ChannelName);
            metaData.SetPhysicalConversion(this.Channel.PhysicalUnit, this.Channel.VoltToPhysicalFactor, this.Channel.VoltToPhysicalConstant);
            metaData.SetRawDataInfo(this.Channel.AnalogMask, this.Channel.MarkerMask, this.Channel.BinToVoltFactor, this.Channel.BinToVoltConstant);
            Solrilor.HdfFiles.FileStructure.Channel channel = this.Channel as Solrilor.HdfFiles.FileStructure.Channel;
            if (channel != null)
            {
                metaData.RangeMin = channel.RangeMin;
                metaData.RangeMax = channel.RangeMax;
                metaData.MarkerNames = channel.MarkerNames;
            }

            return metaData;
        }



        /// <summary>
        /// The range check uses the caller's block number before any FixBlockNr override. Clipping
        /// and reading run inside one lock, so the block cannot change between the two steps.
        /// </summary>
        public override int[] GetRawData(int blockNumber, long start, long length)
        {
            if (disposed) return null;
            if (Channel == null) return null;
            if ((blockNumber < 0) || (blockNumber >= NrOfBlocks))
            {
                return null;
            }

            if (FixBlockNr != -1) blockNumber = FixBlockNr;
            lock (Solrilor.HdfFiles.Tpc5FileManager.LockObject)
            {
                Solrilor.HdfFiles.FileStructure.IBlock blockPtr = GetClippedBlock(blockNumber, ref start, ref length);

                // The length was clipped to the block before this cast to Int32, but a request
                // longer than Int32.MaxValue that fits in the block would still be cast unchecked.
                return blockPtr.GetRawData(start, (Int32)length);
            }
        }

        /// <summary>
        /// Returns the block to read from and moves start and length onto it: a slice's offset is
        /// added to start, and the read is clipped at the end of the block. Callers hold the
        /// file-manager lock.
        /// </summary>
        private Solrilor.HdfFiles.FileStructure.IBlock GetClippedBlock(int blockNumber, ref long start, ref long length)
        {
            // For a slice, start is moved to be relative to the slice start.
            Solrilor.HdfFiles.FileStructure.IBlock blockPtr = Channel.Blocks[blockNumber];

            if (IsSlice)
            {
                long startSample;
                long endSample;
                this.GetSliceStartEndSample(blockPtr, out startSample, out endSample);
                start += startSample;
            }

            // Example: BlockLength 1000, start 900, length 200 ends at 1099, so length becomes
            // 100. A start of 1100 gives -100, which is raised to 0.
            if (start + length - 1 >= blockPtr.BlockLength)
            {
                length = blockPtr.BlockLength - start;
                if (length < 0)
                {
                    length = 0;
                }
            }
            return blockPtr;
        }

        /// <summary>
        /// Same path as GetRawData, but the values come back in the physical unit.
        /// </summary>
        public override double[] GetData(int blockNumber, long start, long length)
        {
            if (disposed) return null;
            if (Channel == null) return null;
            if ((blockNumber < 0) || (blockNumber >= NrOfBlocks))
            {
                return null;
            }

            if (FixBlockNr != -1) blockNumber = FixBlockNr;
            lock (Solrilor.HdfFiles.Tpc5FileManager.LockObject)
            {
                Solrilor.HdfFiles.FileStructure.IBlock blockPtr = GetClippedBlock(blockNumber, ref start, ref length);

                return blockPtr.GetData(start, (Int32)length, Solrilor.HdfFiles.FileStructure.DataType_File.PhysicalUnit);
            }
        }



        public override bool HasRawData()
        {
            if (Channel == null) return false;
            return Channel.HasRawData;
        }

        /// <summary>
        /// Markers count only when raw data is present and the marker mask has at least one bit
        /// set.
        /// </summary>
        public bool HasMarkers()
        {
            if (Channel == null) return false;
            if (Channel.HasRawData && Channel.MarkerMask != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The backing store always covers the whole block, even when a slice is set.
        /// </summary>
        public TpcDataVirtualArray GetMarkerDataArray(int blockNumber, int markerNr)
        {
            if (disposed) return null;
            if (Channel == null) return null;
            if ((blockNumber < 0) || (blockNumber >= NrOfBlocks))
            {
                return null;
            }
            if (FixBlockNr != -1) blockNumber = FixBlockNr;
            Tpc5FileRawVirtualArrayBackingStore backingStore = new Tpc5FileRawVirtualArrayBackingStore(this._file, this.MeasurementIndex, this.ChannelIndex, blockNumber);

            int mask;
            double scaleFactor;
            double additionalOffset = 0;

            int allMasks = Channel.AnalogMask | Channel.MarkerMask;

            if (markerNr < 0)
            {
                mask = allMasks;
                scaleFactor = 1;
                additionalOffset = 0;
            }
            else
            {
                // Example: marker 3 gives mask 8 and factor 0.125, so the masked value 8 becomes
                // 1. A negative marker number selects the analog and marker masks together, with
                // factor 1.
                mask = 1 << markerNr;
                scaleFactor = 1.0 / mask;
                additionalOffset = 0.0;
            }

            TpcRawToDoubleConverter converter = new TpcRawToDoubleConverter(backingStore, mask, scaleFactor, additionalOffset);
            return new TpcDataVirtualArray(converter);
        }

        /// <summary>
        /// For a slice, the array starts at the slice start sample and holds endSample -
        /// startSample + 1 samples. Otherwise it spans the whole block.
        /// </summary>
        public override TpcRawDataVirtualArray GetRawDataArray(int blockNumber)
        {
            if (disposed) return null;
            if (Channel == null) return null;
            if ((blockNumber < 0) || (blockNumber >= NrOfBlocks))
            {
                return null;
            }
            if (FixBlockNr != -1) blockNumber = FixBlockNr;
            Tpc5FileRawVirtualArrayBackingStore backingStore = null;
            if (IsSlice)
            {
                Solrilor.HdfFiles.FileStructure.IBlock blockPtr = Channel.Blocks[blockNumber];
                long startSample;
                long endSample;
                this.GetSliceStartEndSample(blockPtr, out startSample, out endSample);
                backingStore = new Tpc5FileRawVirtualArrayBackingStore(this._file, this.MeasurementIndex, this.ChannelIndex, blockNumber, startSample, endSample - startSample + 1);
            }
            else
            {
                backingStore = new Tpc5FileRawVirtualArrayBackingStore(this._file, this.MeasurementIndex, this.ChannelIndex, blockNumber);
            }
            return new TpcRawDataVirtualArray(backingStore);
        }

        /// <summary>
        /// Same windowing as GetRawDataArray, with dataType passed to the backing store.
        /// </summary>
        public override TpcDataVirtualArray GetDataArray(int blockNumber, Solrilor.TransPC.Devices.Api2.DataType dataType)
        {
            if (disposed) return null;
            if (Channel == null) return null;
            if ((blockNumber < 0) || (blockNumber >= NrOfBlocks))
            {
                return null;
            }
            if (FixBlockNr != -1) blockNumber = FixBlockNr;
            Tpc5FileVirtualArrayBackingStore backingStore = null;
            if (IsSlice)
            {
                Solrilor.HdfFiles.FileStructure.IBlock blockPtr = Channel.Blocks[blockNumber];
                long startSample;
                long endSample;
                this.GetSliceStartEndSample(blockPtr, out startSample, out endSample);
                backingStore = new Tpc5FileVirtualArrayBackingStore(this._file, this.MeasurementIndex, this.ChannelIndex, blockNumber, startSample, endSample - startSample + 1, dataType);
            }
            else
            {
                backingStore = new Tpc5FileVirtualArrayBackingStore(this._file, this.MeasurementIndex, this.ChannelIndex, blockNumber, dataType);
            }
            return new TpcDataVirtualArray(backingStore);
        }

        /// <summary>
        /// DateTime.MinValue is the fallback when there is no channel or no blocks.
        /// </summary>
        public override DateTime GetRecordingLogStartTime()
        {
            if (disposed) return DateTime.MinValue;
            if (Channel == null) return DateTime.MinValue;

            if (NrOfBlocks == 0)
            {
                return DateTime.MinValue;
            }

            return Channel.Blocks[0].StartTime;
        }

        /// <summary>
        /// In older versions the recording is written not within the bdf/ bmf file but next to it, with additional attributes.
        /// Newer bdf/ bmf files contain the recording log within themselves.
        /// </summary>
        private Solrilor.HdfFiles.RecordingLog TryGetExternLog()
        {
            // Reads an XML file that sits next to the data file. Only the entries of this
            // measurement are copied, and attributes are not copied.
            string logFilePath = HdfFiles.Tpc5FileAccompanyingData.GetLogFilePath(this._file.FilePath);
            if (System.IO.File.Exists(logFilePath))
            {
                var accompanyingData = Utils.SimpleXmlSerializableDataStructure<HdfFiles.Tpc5FileAccompanyingData>.FromFile(logFilePath);
                var recordingLogData = accompanyingData.RecordingLog;

                if (Utils.Collections.CollectionHelper.WithinRange(recordingLogData.Measurements, this.MeasurementIndex))
                {
                    Solrilor.HdfFiles.RecordingLog log = new HdfFiles.RecordingLog();
                    log.SetFileOrigin(this._file.FilePath);
                    log.RecordingLogEntries.Clear();
                    log.RecordingLogEntries.AddRange(recordingLogData.Measurements[MeasurementIndex].RecordingLogEntries);
                    return log;
                }
            }
            return null;
        }

        /// <summary>
        /// Runs under the file manager lock because it reads the open file object.
        /// </summary>
        private Solrilor.HdfFiles.RecordingLog TryGetInternLog()
        {
            lock (Solrilor.HdfFiles.Tpc5FileManager.LockObject)
            {
                if (this._file.Tpc5File != null)
                {
                    Solrilor.HdfFiles.Tpc5FileAccompanyingData accompanyingData = Solrilor.HdfFiles.Tpc5FileAccompanyingData.LoadFromTpc5File(this._file.Tpc5File);
                    if (accompanyingData != null)
                    {
                        var recordingLogData = accompanyingData.RecordingLog;

                        if (Utils.Collections.CollectionHelper.WithinRange(recordingLogData.Measurements, this.MeasurementIndex))
                        {
                            Solrilor.HdfFiles.FileStructure.IMeasurement measurement = null;
                            if (Utils.Collections.CollectionHelper.WithinRange(this._file.Tpc5File.Measurements, this.MeasurementIndex))
                            {
                                measurement = this._file.Tpc5File.Measurements[this.MeasurementIndex];
                            }


                            Solrilor.HdfFiles.RecordingLog log = new Solrilor.HdfFiles.RecordingLog();
                            log.SetFileOrigin(this._file.FilePath);

                            log.RecordingLogEntries.Clear();
                            log.RecordingLogAttributes.Clear();

                            if (measurement != null)
                            {
                                //fix incorrect timestamp of log-entries from old data
                                foreach (var entry in recordingLogData.Measurements[MeasurementIndex].RecordingLogEntries)
                                {
                                    // Each stored time is paired with the measurement's UTC offset
                                    // and then converted to the machine's local time. Example:
                                    // 10:00 at offset +02:00 becomes 08:00 on a machine at UTC.
                                    // Without a measurement, entries are copied unchanged.
                                    DateTimeOffset offsetEntryTime = new DateTimeOffset(entry.Time, measurement.StartTimeOffset.Offset);
                                    log.RecordingLogEntries.Add(new Solrilor.HdfFiles.RecordingLogEntry(offsetEntryTime.LocalDateTime, entry.Text));
                                }
                            }
                            else
                            {
                                log.RecordingLogEntries.AddRange(recordingLogData.Measurements[MeasurementIndex].RecordingLogEntries);
                            }

                            log.RecordingLogAttributes.AddRange(recordingLogData.Measurements[MeasurementIndex].RecordingLogAttributes);
                            return log;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The internal log takes priority over the external one. If neither exists, an empty log
        /// still records its origin file, so callers get null only after disposal or when there is
        /// no channel.
        /// </summary>
        public override Solrilor.HdfFiles.RecordingLog GetRecordingLog()
        {
            if (disposed) return null;
            if (Channel == null) return null;

            Solrilor.HdfFiles.RecordingLog log = TryGetInternLog();
            if (log != null)
            {
                return log;
            }

            log = TryGetExternLog();
            if (log != null)
            {
                return log;
            }

            log = new Solrilor.HdfFiles.RecordingLog();
            log.SetFileOrigin(this._file.FilePath);
            return log;
        }
        #endregion

        #region BlockingCollection
        /// <summary>
        /// The list is replaced, not merged. Fulfilment starts right after the lock is released and
        /// takes the lock again itself. A null sequence makes AddRange throw.
        /// </summary>
        public override void SetRequests(System.Collections.Generic.IEnumerable<DataRequest> requests)
        {
            if (disposed) return;
            if (Channel == null) return;
            lock (Solrilor.HdfFiles.Tpc5FileManager.LockObject)
            {
                _requests.Clear();
                _requests.AddRange(requests);
            }
            FulfillRequests();
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// The handle is unsubscribed, its event cleared, disposed and set to null. Name,
        /// DeviceName, Clone and GetBlockIndexes check for that null or for the disposed flag.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_file != null)
                {
                    _file.StatusChanged -= this.File_OnStatusChanged;
                    _file.ClearStatusChangedEvent();
                    _file.Dispose();
                    _file = null;
                }
            }

            base.Dispose(disposing);
        }
        #endregion

        #region Hilfsmethoden
        /// <summary>
        /// Indexes measurement 0 of the open file with the given channel and block numbers,
        /// independent of this source's MeasurementIndex and ChannelIndex. Returns 0 if the file is
        /// not open.
        /// </summary>
        public int GetBlockLength(int ChannelNumber, int BlockNumber)
        {
            if (_file.IsOpen)
            {
                Solrilor.HdfFiles.FileTypes.ITpc5File filePtr = this._file.Tpc5File;
                Solrilor.HdfFiles.FileStructure.IMeasurement measurement = filePtr.Measurements[0];
                return (int)(measurement.Channels[ChannelNumber].Blocks[BlockNumber].BlockLength);
            }
            return 0;
        }

        /// <summary>
        /// Fills each request in place and then raises RequestedDataAvailable once for the whole
        /// batch. If the file is closed or no channel is resolved, no event is raised.
        /// </summary>
        private void FulfillRequests()
        {
            lock (Solrilor.HdfFiles.Tpc5FileManager.LockObject)
            {
                try
                {
                    if ((this._file != null) && (this._file.IsOpen))
                    {
                        Solrilor.HdfFiles.FileStructure.IChannel channel = this.Channel;
                        if (channel != null)
                        {
                            foreach (var request in this._requests)
                            {
                                int blockNr=request.BlockNr;
                                if (FixBlockNr != -1) blockNr = FixBlockNr;
                                Solrilor.HdfFiles.FileStructure.IBlock block = channel.Blocks[blockNr];

                                long shiftSample = 0;
                                if (IsSlice)
                                {
                                    long endSample;
                                    this.GetSliceStartEndSample(block, out shiftSample, out endSample);
                                }

                                if (request.IsEnvelope)
                                {
                                    // Samples per min/max pair, using integer division. If a
                                    // request has zero pairs, this throws DivideByZeroException,
                                    // which leaves the method because only OutOfMemoryException is
                                    // caught.
                                    long elementsPerNumberOfMinMaxPairs = request.NumberOfSamples / request.NumberOfMinMaxPairs;


                                    long multiplyFactor = elementsPerNumberOfMinMaxPairs;
                                    long countRawRead = 1;

                                    // Rounds up to a multiple of a power of 128 whose multiplier
                                    // is below 128. Example: 200 samples per pair gives
                                    // countRawRead 128 and multiplier 1, raised to 2, so 256. A
                                    // value of 100 stays 100.
                                    while (multiplyFactor >= 128)
                                    {
                                        countRawRead = countRawRead * 128;
                                        multiplyFactor = elementsPerNumberOfMinMaxPairs / countRawRead;
                                    }
                                    if (multiplyFactor * countRawRead < elementsPerNumberOfMinMaxPairs)
                                    {
                                        multiplyFactor = multiplyFactor + 1;
                                    }


                                    elementsPerNumberOfMinMaxPairs = multiplyFactor * countRawRead;

                                    if (channel.HasRawData)
                                    {
                                        // Reads min/max pairs over the rounded span from the
                                        // slice-adjusted start. The arrays are sized by the number
                                        // of pairs actually returned, which may be fewer than
                                        // requested.
                                        int[,] minMaxPairs = block.GetMinMaxRawData(request.StartSample + shiftSample, elementsPerNumberOfMinMaxPairs, request.NumberOfMinMaxPairs);
                                        int nrReturnedPairs = minMaxPairs.GetLength(0);
                                        request.RawMinData = new Int32[nrReturnedPairs];
                                        request.RawMaxData = new Int32[nrReturnedPairs];
                                        for (int i = 0; i < nrReturnedPairs;i++ )
                                        {
                                            request.RawMinData[i] = minMaxPairs[i, 0];
                                            request.RawMaxData[i] = minMaxPairs[i, 1];
                                        }
                                    }
                                    else
                                    {
                                        double[,] minMaxPairs = block.GetMinMaxData(request.StartSample + shiftSample, elementsPerNumberOfMinMaxPairs, request.NumberOfMinMaxPairs);
                                        int nrReturnedPairs = minMaxPairs.GetLength(0);
                                        request.MinData = new Double[nrReturnedPairs];
                                        request.MaxData = new Double[nrReturnedPairs];
                                        for (int i = 0; i < nrReturnedPairs; i++)
                                        {
                                            request.MinData[i] = minMaxPairs[i, 0];
                                            request.MaxData[i] = minMaxPairs[i, 1];
                                        }
                                    }
                                }
                                else if (channel.HasRawData)
                                {
                                    request.RawData = block.GetRawData(request.StartSample + shiftSample, (Int32)request.NumberOfSamples);
                                }
                                else
                                {
                                    // Plain requests without raw data get values in volts, unlike
                                    // GetData, which returns physical units.
                                    request.Data = block.GetData(request.StartSample + shiftSample, (Int32)request.NumberOfSamples, Solrilor.HdfFiles.FileStructure.DataType_File.Volt);
                                }
                            }
                            this.RaiseRequestedDataAvailableEvent();
                        }
                    }
                }
                catch (OutOfMemoryException)
                {
                    // After a memory failure only a message box is shown. Requests processed so
                    // far keep their data, but no availability event is raised.
                    Solrilor.Utils.Win32.Dialog.MsgBox.Show("Your system is running out of memory!", "Attention", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
                }
            }
        }

        /// <summary>
        /// Works out the current error message from the file state without touching _errorText. An
        /// empty string means both indexes resolve.
        /// </summary>
        public String GetError2()
        {
            if ((this._file != null) && (this._file.IsOpen))
            {
                Solrilor.HdfFiles.FileTypes.ITpc5File filePtr = this._file.Tpc5File;
                if (Utils.Collections.CollectionHelper.WithinRange(filePtr.Measurements, this.MeasurementIndex))
                {
                    Solrilor.HdfFiles.FileStructure.IMeasurement measurement = filePtr.Measurements[this.MeasurementIndex];
                    if (Utils.Collections.CollectionHelper.WithinRange(measurement.Channels, this.ChannelIndex))
                    {
                        return "";
                    }
                    else
                    {
                        return "Invalid channel number.";
                    }
                }
                else
                {
                    return "Invalid measurement number.";
                }
            }
            else if (this._file != null)
            {
                return String.Format("Error: {0}", this._file.ErrorString);
            }
            else
            {
                return "Could not open file.";
            }
        }

        /// <summary>
        /// Clears the cached channel, names and error text first, so a failed lookup never leaves
        /// stale values. _channel is set last, after the math type, so Channel becomes non-null
        /// only when everything is resolved. Any exception becomes the error text.
        /// </summary>
        private void CheckFile()
        {
            this._channelName = null;
            this._deviceName = null;
            this._channel = null;
            try
            {
                if ((this._file != null) && (this._file.IsOpen))
                {
                    Solrilor.HdfFiles.FileTypes.ITpc5File filePtr = this._file.Tpc5File;
                    if (Utils.Collections.CollectionHelper.WithinRange(filePtr.Measurements, this.MeasurementIndex))
                    {
                        Solrilor.HdfFiles.FileStructure.IMeasurement measurement = filePtr.Measurements[this.MeasurementIndex];
                        if (Utils.Collections.CollectionHelper.WithinRange(measurement.Channels, this.ChannelIndex))
                        {
                            Solrilor.HdfFiles.FileStructure.IChannel channel = measurement.Channels[this.ChannelIndex];
                            this._channelName = channel.Name;
                            this._deviceName = channel.DeviceName;
                            this._errorText = null;
                            this.SetMathType(channel);
                            this._channel = channel;
                            return;
                        }
                        else
                        {
                            this._errorText = "<no data>";
                        }
                    }
                    else
                    {
                        this._errorText = "<no data>";
                    }
                }
                else if (this._file != null)
                {
                    if (!String.IsNullOrEmpty(this._file.ErrorString))
                    {
                        this._errorText = String.Format("<Error: {0}>", this._file.ErrorString);
                    }
                    else
                    {
                        // An unopened handle with no error string leaves the error text null.
                        this._errorText = null;
                    }
                }
                else
                {
                    this._errorText = "<Could not open file>";
                }
            }
            catch (Exception ex)
            {
                this._errorText = ex.Message;
            }
        }

        #endregion


        public override bool ShouldShowBlock(int blockNr)
        {
            // Visibility is looked up in GlobalBlockConf by file path, measurement, channel and
            // block number.
            return GlobalBlockConf.GetShowBlockForFile(FilePath, this.MeasurementIndex, this.ChannelIndex, blockNr);
        }

        /// <summary>
        /// description must be a DataSourceJob, or the cast throws. A raw data channel is appended
        /// with the job's colour, and the blocks are written through the base class helpers.
        /// </summary>
        public override void SaveToHdf(Solrilor.HdfFiles.FileStructure.IMeasurement measurement, object description, Solrilor.HdfFiles.BackgroundWorkerContext context)
        {
            Solrilor.HdfFiles.DataSourceJob job = (Solrilor.HdfFiles.DataSourceJob)description;
            WaveformDataSource it = this;
            Solrilor.HdfFiles.FileStructure.IChannel channel = this.Hdf_AppendRawDataChannel(measurement, job.ARGBColor);
            this.Hdf_AppendBlocks(channel, job, context);
        }

        /// <summary>
        /// Returns -1 for a block number past the end and for any exception.
        /// </summary>
        public override long BlockLength(int BlockNr)
        {
            try
            {
                if (NrOfBlocks > BlockNr)
                {
                    return Channel.Blocks[BlockNr].BlockLength;
                }

                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Outputs stay -1 when the source is disposed, the file is not open, or there are no
        /// blocks.
        /// </summary>
        public override void GetBlockIndexes(TimeAxisType type, double tStart, double tEnd, out int blockStart, out int blockEnd)
        {
            blockStart = -1;
            blockEnd = -1;

            if (this.disposed) return;
            if ((this._file == null) || (!this._file.IsOpen))
            {
                return;
            }

            if (this.NrOfBlocks <= 0)
            {
                return;
            }

            // For these axis types the whole range 0 to NrOfBlocks-1 is returned without a search.
            if ((type == TimeAxisType.ZeroAtTrigger)||(type == TimeAxisType.Samples))
            {
                blockStart = 0;
                blockEnd = this.NrOfBlocks - 1;
                return;
            }

            // The shift is rounded with block 0's sample rate and applied to every block during
            // the search.
            double shiftSamples = GetShiftSamples(Channel.Blocks[0]);

            FakeBlock searchStart = new FakeBlock(tStart, DateTime.MinValue);
            FakeBlock searchEnd = new FakeBlock(tEnd, DateTime.MinValue);

            var comparer = new BlockIndexComparer();
            comparer.UseAbsoluteTime = false;
            comparer.TShift = shiftSamples;

            Utils.Collections.BinarySearchResult p;
            blockStart = Utils.Collections.CollectionHelper.BinarySearch(this.Channel.Blocks, searchStart, comparer, out p);
            Utils.Collections.BinarySearchResult p2;
            blockEnd = Utils.Collections.CollectionHelper.BinarySearch(this.Channel.Blocks, searchEnd, comparer, out p2);

            // When the start time falls between blocks, the start index moves one block later. A
            // start before every block begins at block 0, and an end after every block stops at
            // the last block.
            if (p == Solrilor.Utils.Collections.BinarySearchResult.InBetween)
            {
                blockStart++;
            }

            if (p == Solrilor.Utils.Collections.BinarySearchResult.OutOfRangeLower)
            {
                blockStart = 0;
            }

            if (p2 == Solrilor.Utils.Collections.BinarySearchResult.OutOfRangeUpper)
            {
                blockEnd = this.NrOfBlocks - 1;
            }

        }

        /// <summary>
        /// Same search as the overload above, but on absolute date-times. There is no
        /// between-blocks adjustment for the start.
        /// </summary>
        public override void GetBlockIndexes(DateTime start, DateTime end, out int blockStart, out int blockEnd)
        {
            blockStart = -1;
            blockEnd = -1;

            if (this.disposed) return;
            if ((this._file == null) || (!this._file.IsOpen))
            {
                return;
            }

            if (this.NrOfBlocks <= 0)
            {
                return;
            }

            double shiftSamples = GetShiftSamples(Channel.Blocks[0]);

            FakeBlock searchStart = new FakeBlock(0,start);
            FakeBlock searchEnd = new FakeBlock(0,end);

            var comparer = new BlockIndexComparer();
            comparer.UseAbsoluteTime = true;
            comparer.TShift = shiftSamples;

            Utils.Collections.BinarySearchResult p;
            blockStart = Utils.Collections.CollectionHelper.BinarySearch(this.Channel.Blocks, searchStart, comparer, out p);
            Utils.Collections.BinarySearchResult p2;
            blockEnd = Utils.Collections.CollectionHelper.BinarySearch(this.Channel.Blocks, searchEnd, comparer, out p2);

            if (p == Solrilor.Utils.Collections.BinarySearchResult.OutOfRangeLower)
            {
                blockStart = 0;
            }

            if (p2 == Solrilor.Utils.Collections.BinarySearchResult.OutOfRangeUpper)
            {
                blockEnd = this.NrOfBlocks - 1;
            }
        }

        /// <summary>
        /// Compares a block x with a search key y, using only y's TriggerTimeSeconds or StartTime.
        /// It returns 0 when the key lies inside x, 1 when the key is before x, and -1 when it is
        /// after x.
        /// </summary>
        public class BlockIndexComparer : System.Collections.Generic.IComparer<Solrilor.HdfFiles.FileStructure.IBlock>
        {
            public bool UseAbsoluteTime { get; set; }
            public double TShift { get; set; }

            public int Compare(HdfFiles.FileStructure.IBlock x, HdfFiles.FileStructure.IBlock y)
            {
                // Example: trigger at 0 s, trigger sample 500, 1000 Hz and 1000 samples give a
                // span from -0.5 s to 0.499 s. A key at 0.7 s returns -1.
                double start = x.TriggerTimeSeconds - (x.TriggerSample / x.SampleRateHertz) - TShift;
                double end = start + (x.BlockLength - 1) / x.SampleRateHertz;

                if (UseAbsoluteTime)
                {
                    // In absolute mode the relative span is added to the block's StartTime, and
                    // the key's StartTime is compared against it.
                    DateTime startTime = x.StartTime.AddSeconds(start);
                    DateTime endTime = x.StartTime.AddSeconds(end);

                    DateTime yTime = y.StartTime;

                    if ((startTime <= yTime) && (yTime <= endTime))
                    {
                        return 0;
                    }

                    if (yTime < startTime)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
                else
                {
                    double yTime = y.TriggerTimeSeconds;

                    if ((start <= yTime) && (yTime <= end))
                    {
                        return 0;
                    }

                    if (yTime < start)
                    {
                        return 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
        }
    }
}
