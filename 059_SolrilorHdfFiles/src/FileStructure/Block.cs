/*
 * Stores one channel's sample block in an HDF5 group and keeps min/max reductions of the samples
 * beside it, so long recordings can be drawn at any zoom without reading every sample. Block
 * either opens an existing group or creates new datasets in it, mirrors the group's metadata
 * attributes in fields, and sends reads and appends to a chain of AnyData levels. The chain starts
 * with the full-rate "data" or "raw" dataset, followed by "data@N" levels of min/max pairs, each
 * covering divisorToNext entries of the level before. Appends pass down the chain, and each level
 * keeps one partial bucket between calls. Min/max reads start from the coarsest level whose
 * divisor fits the request, and public work locks the file-wide SyncRoot.
 */
using System;
using System.IO;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;
using Solrilor.Utils;

namespace Solrilor.HdfFiles.FileStructure
{
    /// <summary>
    /// One block of one channel, backed by an HDF5 group. It can be appended to only when it was
    /// created with a non-zero length; when it was opened with length 0 its length is fixed to the
    /// stored dataset size.
    /// </summary>
    public class Block : IBlock, IComparable
    {
        private readonly IChannel _channel;
        private readonly HDF5.AttributeDictionary _hdfAttr;
        private string _groupName;
        /// <summary>
        /// Number of full-rate samples written so far, or the stored first dimension for an opened
        /// block. BlockLength reports this value, and the min/max range checks rely on it.
        /// </summary>
        private ulong _currentLength;
        /// <summary>
        /// Head of the reduction chain: a DataDoubleFull, DataFloatFull or DataRawFull whose
        /// nextReduced links lead to the coarser levels.
        /// </summary>
        private readonly AnyData _data;
        /// <summary>
        /// True only for newly created blocks (non-zero blockLength). The append methods and
        /// ClearData throw while it is false.
        /// </summary>
        private readonly bool _canAppend;
        /// <summary>
        /// Staging buffers used for chunked double reads and appends. Only the one that matches the
        /// storage type is allocated, sized by PreferredTransferSize at first use.
        /// </summary>
        private float[] _floatTemp;
        private double[] _doubleTemp;
        private HDF5.Group _hdfGroup;

        private TimeBaseSource _timeBaseSource;
        private double _sampleRateHertz;
        private DateTime _startTime;
        private DateTimeOffset _startTimeOffset;
        private double _triggerTimeSeconds;
        private long _triggerSample;
        private long _stopTriggerSample;
        /// <summary>
        /// Sub-block descriptions for multiplexed recordings. The StartSamples of each entry give,
        /// per reduction level, where that sub-block begins in the level's dataset.
        /// </summary>
        private List<BinaryBlock> _blockDefinitions = new List<BinaryBlock>();

        #region Constructors
        /// <summary>
        /// A blockLength of 0 opens the existing datasets of hdfGroup. Any other value creates new
        /// ones, and a negative value gives an unlimited extent (see Data.Init). Metadata missing
        /// from the group falls back to defaults, and useDouble is ignored for raw blocks and for
        /// opened blocks.
        /// </summary>
        internal Block(IChannel channel, HDF5.Group hdfGroup, Int64 blockLength, bool useDouble = false)
        {
            _channel = channel;
            _canAppend = blockLength != 0;
            _groupName = hdfGroup.Name;
            _hdfGroup = hdfGroup;
            _hdfAttr = hdfGroup.Attributes;
            // New blocks default to reducing by 128 per level. Opened blocks without the attribute
            // get 0, which makes GetNextReduced attach no reduced levels.
            var relativeDivisor = _hdfAttr.GetScalarOpt("relativeDivisor", _canAppend ? 128 : 0);
            _timeBaseSource = _hdfAttr.GetScalarOpt("timeBaseSource", FileStructure.TimeBaseSource.Internal);
            _sampleRateHertz = _hdfAttr.GetScalarOpt("sampleRateHertz", 1.0);
            _startTime = _hdfAttr.GetScalarOpt("startTime", DateTime.UtcNow);
            // The same attribute is read a second time as text and parsed into the offset form, so
            // StartTimeOffset keeps whatever offset was stored in the text.
            var startTimeString = _hdfAttr.GetScalarOpt("startTime", "");

            DateTimeHelper.TryStringToDateTimeOffset(startTimeString, out _startTimeOffset);

            _triggerTimeSeconds = _hdfAttr.GetScalarOpt("triggerTimeSeconds", 0.0);
            _triggerSample = _hdfAttr.GetScalarOpt("triggerSample", 0L);
            _stopTriggerSample = _hdfAttr.GetScalarOpt("stopTriggerSample", 0L);

            // Sub-block definitions are optional. When present, the byte dataset holds protobuf
            // messages with Base128 length prefixes and field number 1, the same format the
            // BlockDefinitions setter writes.
            if (hdfGroup.Datasets.ContainsKey("blockDefinitions"))
            {
                //type of block definition
                var blockDefSet = hdfGroup.Datasets["blockDefinitions"];
                using (DatasetStream dataSetStream = new DatasetStream(blockDefSet))
                {
                    foreach (BinaryBlock blockDef in Serializer.DeserializeItems<BinaryBlock>(dataSetStream, PrefixStyle.Base128, 1))
                    {
                        _blockDefinitions.Add(blockDef);
                    }
                }
            }
            if (HasRawData)
            {
                // Masks that need any bit above the low 16 force Int32 storage; otherwise UInt16
                // is enough. For example, AnalogMask 0xFFFF with MarkerMask 0 stores UInt16, while
                // a MarkerMask of 0x10000 stores Int32.
                if (((channel.AnalogMask | channel.MarkerMask) & ~0xFFFF) != 0)
                    _data = new DataRawFull(blockLength, hdfGroup, relativeDivisor, typeof(Int32), channel.AnalogMask, channel.MarkerMask);
                else
                    _data = new DataRawFull(blockLength, hdfGroup, relativeDivisor, typeof(UInt16), channel.AnalogMask, channel.MarkerMask);
            }
            else
            {
                // For an opened block, the stored element type of "data" decides between double
                // and float handling, overriding the caller's useDouble.
                if (!_canAppend)
                {
                    var set = hdfGroup.Datasets["data"];
                    useDouble = set.Datatype == HDF5.DatasetDataType.Float64;
                }
                if (useDouble)
                    _data = new DataDoubleFull(blockLength, hdfGroup, relativeDivisor);
                else
                    _data = new DataFloatFull(blockLength, hdfGroup, relativeDivisor);
            }
            //if creating new block... currentLength=0 // else currentLength = full dimension of dataset "data"
            if (_canAppend)
            {
                // A created block starts empty; each append then grows the length by its sample
                // count.
                _currentLength = 0;
            }
            else
            {
                // An opened block's length is the full first dimension of its dataset (the "data"
                // or "raw" dataset chosen above).
                _currentLength = _data.DataSet.Dataspace.Dimension[0];
            }
        }

        /// <summary>
        /// Builds a block from a template. A blockLength of 0 borrows the template's length, so the
        /// new block is appendable whenever the template is not empty; if both lengths are 0, the
        /// chained constructor opens existing datasets instead. Storage is always float or raw,
        /// never double.
        /// </summary>
        internal Block(IChannel channel, HDF5.Group hdfGroup, IBlock templateBlock, Int64 blockLength, bool copyData)
            : this(channel, hdfGroup, blockLength != 0 ? blockLength : templateBlock.BlockLength, false)
        {
            // Metadata is copied into the new group's attributes before any data arrives.
            SetMetaData(templateBlock);
            // This has to run before the copy below: once the first append creates a reduced
            // level, the ReductionFactor setter throws.
            ReductionFactor = templateBlock.ReductionFactor;
            // The copy reads the whole template in PreferredTransferSize chunks through
            // AppendDataFromBlock.
            if (copyData)
                AppendDataFromBlock(templateBlock, 0, templateBlock.BlockLength);
        }
        #endregion

        /// <summary>
        /// One lock object shared by every block of the file, so the HDF5 calls of all blocks are
        /// serialized. C# locks are re-entrant, so the public methods here can call each other
        /// while holding it.
        /// </summary>
        object SyncRoot { get { return _channel.Measurement.File.SyncRoot; } }

        #region Common properties
        public HDF5.Group HdfGroup { get { return _hdfGroup; } }
        public string GroupName { get { return _groupName; } }

        public HDF5.Group Group { get { return _hdfGroup; } }
        /// <summary>
        /// Counts full-rate samples, not entries of any reduced level.
        /// </summary>
        public Int64 BlockLength { get { return (Int64)_currentLength; } }
        /// <summary>
        /// Number of entries of one level folded into each min/max pair of the next level. Reading
        /// it returns the full level's divisorToNext.
        /// </summary>
        public int ReductionFactor
        {
            get { return _data.divisorToNext; }
            set
            {
                // Changing the factor after a reduced level exists would mix two bucket sizes in
                // one chain, so it is allowed only while the full level has no nextReduced. Note
                // that opening a block attaches existing levels at once.
                if (_data.nextReduced != null)
                    throw new InvalidOperationException(ResTpc5File.TheReductionFactorCanOnlyBeSetOnNewlyCreatedBlocksBeforeAddingAnyData);
                _data.divisorToNext = value;
            }
        }
        /// returns the preferred transfer size in elements (to acces MinMaxData)
        public int PreferredTransferSize
        {
            // Chunk size for reads and copies, chosen so that min/max requests line up with
            // reduction buckets.
            get
            {
                const int maxTransferSize = 16384;
                const int overalMinTransferSize = 24576;

                var divisor = ReductionFactor;
                // A divisor of 0 or 1 means no reduction, so the plain maximum is used.
                if (divisor <= 1)
                    return maxTransferSize;
                if (divisor < 128)
                {
                    // For small divisors the size is a multiple of divisor squared, so a chunk
                    // covers whole buckets two levels down. For example, divisor 10 gives (24576 /
                    // 100) * 100 = 24500, and divisor 127 gives 1 * 16129.
                    int squareDivisor = divisor * divisor;
                    return (overalMinTransferSize / squareDivisor) * squareDivisor;
                }
                // For divisors 128 to 8191 the size is the largest multiple of the divisor up to
                // 16384, so divisor 128 gives 16384 and divisor 1000 gives 16000.
                if (divisor < 8192)
                {
                    return (maxTransferSize / divisor) * divisor;
                }
                else
                    return maxTransferSize;
            }
        }

        [Browsable(false)]
        public TimeBaseSource TimeBaseSource
        {
            get
            {
                return _timeBaseSource;
            }
            set
            {
                // The attribute is written before the field, under the file lock, so the file and
                // the cached value change together. The other metadata setters follow the same
                // pattern.
                lock (SyncRoot)
                {
                    _hdfAttr.SetScalar("timeBaseSource", value);
                    _timeBaseSource = value;
                }
            }
        }
        public double SampleRateHertz
        {
            get { return _sampleRateHertz; }
            set
            {
                lock (SyncRoot)
                {
                    _hdfAttr.SetScalar("sampleRateHertz", value);
                    _sampleRateHertz = value;
                }
            }
        }
        /// <summary>
        /// Die Startzeit des ersten (bzw aller, wenn es keine weiteren gibt) Samples los.
        /// Im MultiplexedMode muss startTime mit TimeBaseSource.Measurement und sampleRateHertz=runtimeForSamplingHertz gesetzt werden damit startTime + n * SampleRate die Zeitpunkte aller Samples im Block ergibt,
        /// n=0,1,2,...BlockLength-1
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return _startTime;
            }
            set
            {
                lock (SyncRoot)
                {
                    // Only the kind label changes to Local; the clock reading stays the same and
                    // is not converted. The field keeps the caller's value with its original kind.
                    var toWrite = new DateTime(value.Ticks, DateTimeKind.Local);
                    _hdfAttr.SetScalar("startTime", toWrite); //lokale Zeit
                    _startTime = value;
                }
            }
        }

        /// <summary>
        /// Has no setter and is filled only from the stored attribute text in the constructor, so
        /// setting StartTime does not change it.
        /// </summary>
        public DateTimeOffset StartTimeOffset
        {
            get
            {
                return _startTimeOffset;
            }
        }

        public double TriggerTimeSeconds
        {
            get { return _triggerTimeSeconds; }
            set
            {
                lock (SyncRoot)
                {
                    _hdfAttr.SetScalar("triggerTimeSeconds", value);
                    _triggerTimeSeconds = value;
                }

            }
        }
        public long TriggerSample
        {
            get { return _triggerSample; }
            set
            {
                lock (SyncRoot)
                {
                    _hdfAttr.SetScalar("triggerSample", value);
                    _triggerSample = value;
                }
            }
        }
        public long StopTriggerSample
        {
            get { return _stopTriggerSample; }
            set
            {
                lock (SyncRoot)
                {
                    _hdfAttr.SetScalar("stopTriggerSample", value);
                    _stopTriggerSample = value;
                }
            }
        }

        [Browsable(false)]
        public List<BinaryBlock> BlockDefinitions
        {
            get
            {
                return _blockDefinitions;
            }

            // Replacing the list rewrites the whole "blockDefinitions" dataset. Entries are
            // serialized twice, first into memory only to learn the byte length.
            set
            {
                lock (SyncRoot)
                {
                    _blockDefinitions = value;
                    // The dataset is created on each assignment (CreateReplace drops an existing
                    // one), sized to the serialized length of the current list.
                    MemoryStream ms = new MemoryStream();

                    // The format (Base128 prefix, field 1) has to match the DeserializeItems call
                    // in the constructor, or the definitions cannot be read back.
                    foreach (BinaryBlock blk in _blockDefinitions)
                    {
                        Serializer.SerializeWithLengthPrefix(ms, blk, PrefixStyle.Base128, 1);
                    }
                    HDF5.Dataspace space = new HDF5.Dataspace((ulong)ms.Length, (ulong)ms.Length);
                    HDF5.Dataset blockDefSet = _hdfGroup.Datasets.CreateReplace("blockDefinitions", space, typeof(Byte));
                    using (DatasetStream dataSetStream = new DatasetStream(blockDefSet))
                    {
                        foreach (BinaryBlock blk in _blockDefinitions)
                        {
                            Serializer.SerializeWithLengthPrefix(dataSetStream, blk, PrefixStyle.Base128, 1);
                        }
                    }
                }
            }
        }

        #endregion

        #region Common methods

        [Browsable(false)]
        public IChannel Channel { get { return _channel; } }

        public bool HasRawData { get { return _channel.HasRawData; } }
        /// <summary>
        /// Allocates the staging buffer for the storage type only once. A later change to
        /// PreferredTransferSize does not resize it, and the chunked loops handle any buffer
        /// length.
        /// </summary>
        private void InitTemporaryArray()
        {
            lock (SyncRoot)
            {
                if (_data is DataDoubleFull)
                {
                    if (_doubleTemp == null)
                        _doubleTemp = new double[PreferredTransferSize];
                }
                else
                {
                    if (_floatTemp == null)
                        _floatTemp = new float[PreferredTransferSize];
                }
            }
        }

        /// <summary>
        /// Copies the metadata through the public setters, so each value is also written to this
        /// block's attributes. Assigning BlockDefinitions stores the source's list object itself,
        /// not a copy.
        /// </summary>
        public void SetMetaData(IBlock sourceBlock)
        {
            // Copying from itself would only rewrite the same attributes, so it returns at once.
            if (sourceBlock == this)
                return;
            TimeBaseSource = sourceBlock.TimeBaseSource;
            SampleRateHertz = sourceBlock.SampleRateHertz;
            StartTime = sourceBlock.StartTime;
            TriggerTimeSeconds = sourceBlock.TriggerTimeSeconds;
            TriggerSample = sourceBlock.TriggerSample;
            StopTriggerSample = sourceBlock.StopTriggerSample;
            BlockDefinitions = sourceBlock.BlockDefinitions;
        }

        /// <summary>
        /// Reads count values starting at offsetInBlock into data. Raw blocks are converted to
        /// volts; float and double blocks are read directly into the caller's array.
        /// </summary>
        public void GetData(Int64 offsetInBlock, float[] data, int offsetInDataParam, int count)
        {
            if (this.HasRawData)
            {
                // Raw samples are read as a whole array first, and marker bits are then removed by
                // the analog mask before scaling.
                int[] dta = this.GetRawData(offsetInBlock, count);
                var analogMask = _channel.AnalogMask;
                var factor = _channel.BinToVoltFactor;
                var constant = _channel.BinToVoltConstant;
                for (int i = 0; i < count; ++i)
                {
                    // Linear bin-to-volt mapping. For example, with factor 0.001 and constant -1,
                    // a bin of 1500 gives 0.5.
                    data[offsetInDataParam + i] = (float)((dta[i] & analogMask) * factor + constant);
                }
            }
            else
            {
                lock (SyncRoot)
                {
                    this._data.DataSet.GetRange((ulong)offsetInBlock, data, offsetInDataParam, count);
                    _data.DataSet.Unload();
                }
            }
        }
        /// <summary>
        /// Same result as the float overload, but values that are not raw pass through a staging
        /// buffer in PreferredTransferSize pieces, which keeps each dataset read bounded.
        /// </summary>
        public void GetData(Int64 offsetInBlock, double[] data, int offsetInDataParam, int count)
        {
            if (this.HasRawData)
            {
                int[] dta = this.GetRawData(offsetInBlock, count);
                var analogMask = _channel.AnalogMask;
                var factor = _channel.BinToVoltFactor;
                var constant = _channel.BinToVoltConstant;
                for (int i = 0; i < count; ++i)
                {
                    data[offsetInDataParam + i] = (dta[i] & analogMask) * factor + constant;
                }
            }
            else
            {
                lock (SyncRoot)
                {
                    InitTemporaryArray();
                    if (_data is DataDoubleFull)
                    {
                        // Reading 40000 values with a 16384-entry buffer takes pieces of 16384,
                        // 16384 and 7232, with both offsets advanced after each piece.
                        while (count > 0)
                        {
                            int cnt = count > _doubleTemp.Length ? _doubleTemp.Length : count;
                            this._data.DataSet.GetRange((ulong)offsetInBlock, _doubleTemp, 0, cnt);
                            _data.DataSet.Unload();
                            for (int i = 0; i < cnt; i++)
                                data[offsetInDataParam + i] = _doubleTemp[i];

                            offsetInBlock += cnt;
                            offsetInDataParam += cnt;
                            count -= cnt;
                        }
                    }
                    else
                    {
                        // Float storage is read into the float buffer and widened to double for
                        // each element.
                        while (count > 0)
                        {
                            int cnt = count > _floatTemp.Length ? _floatTemp.Length : count;
                            this._data.DataSet.GetRange((ulong)offsetInBlock, _floatTemp, 0, cnt);
                            _data.DataSet.Unload();
                            for (int i = 0; i < cnt; i++)
                                data[offsetInDataParam + i] = _floatTemp[i];

                            offsetInBlock += cnt;
                            offsetInDataParam += cnt;
                            count -= cnt;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns a new array of count values in volts, or in physical units when requested.
        /// </summary>
        public double[] GetData(long offsetInBlock, int count, DataType_File dataType)
        {
            double[] data = new double[count];
            this.GetData(offsetInBlock, data, 0, count);

            // The physical unit is a second linear mapping applied on top of the volt values.
            if (dataType == DataType_File.PhysicalUnit)
            {
                var factor = this.Channel.VoltToPhysicalFactor;
                var constant = this.Channel.VoltToPhysicalConstant;
                for (int i = 0; i < data.Length; i++)
                {
                    data[i] = data[i] * factor + constant;
                }
            }
            return data;
        }

        /// <summary>
        /// Shared checks and level selection for both min/max reads. On return, offsetInBlock and
        /// divisor are rescaled to the chosen level, actData is that level, offsetInBlockDefinition
        /// is the sub-block start within it, and sourceCount is how many of its entries to read.
        /// </summary>
        private void GetMinMaxDataCommon(ref Int64 offsetInBlock, ref long divisor, Array minMax, int offsetInMinMaxParam, int minMaxCount, int blockNrDefinitions, out long offsetInBlockDefinition, out AnyData actData, out int sourceCount)
        {
            offsetInBlockDefinition = 0;
            ulong currentDataLength = _currentLength;
            // A non-negative index selects a sub-block definition, whose length then replaces the
            // block length when clipping.
            var multiplexedMode = blockNrDefinitions >= 0;

            if (multiplexedMode)
            {
                currentDataLength = _blockDefinitions[blockNrDefinitions].BlockLength;
            }

            if (offsetInBlock < 0)
                throw new ArgumentOutOfRangeException("offsetInBlock", ResTpc5File.OffsetInBlockMustNotBeNegative);
            if (divisor <= 0)
                throw new ArgumentOutOfRangeException("divisor", ResTpc5File.DivisorMustBePositive);
            if (minMaxCount < 0)
                throw new ArgumentOutOfRangeException("minMaxCount", ResTpc5File.MinMaxCountMustNotBeNegative);
            // The output needs minMaxCount rows starting at offsetInMinMaxParam, with at least two
            // columns: 0 for min and 1 for max.
            if (minMax.GetUpperBound(0) < offsetInMinMaxParam + minMaxCount - 1)
                throw new IndexOutOfRangeException(ResTpc5File.OffsetInDataParamMinMaxCountExceedsRangeOfDataParameter);
            if (minMax.GetUpperBound(1) < 1)
                throw new IndexOutOfRangeException(ResTpc5File.SizeOfSecondDimensionOfDataMustAtLeastBe2);
            // The last bucket may be partial, but it must still start before the end. With a
            // length of 1005 and divisor 10, counts of 100 and 101 pass, while 102 fails because
            // 1020 >= 1015. This check always uses the whole block length.
            if ((ulong)(offsetInBlock + divisor * minMaxCount) >= _currentLength + (ulong)divisor)
                throw new IndexOutOfRangeException(ResTpc5File.OffsetInDataParamMinMaxCountExceedsRangeOfStoredData);

            //search fitting AnyData
            actData = _data;
            // Walks down while the next level's absolute divisor divides both the divisor and the
            // offset. With levels 1, 128 and 16384, a request with divisor 256 at offset 1280
            // stops at level 128.
            while (actData.nextReduced != null && divisor % actData.nextReduced.absoluteDivisor == 0 && offsetInBlock % actData.nextReduced.absoluteDivisor == 0)
                actData = actData.nextReduced;

            // Converts to units of the chosen level: the example above becomes divisor 2 at offset
            // 10.
            divisor /= actData.absoluteDivisor;
            offsetInBlock /= actData.absoluteDivisor;
            // Entries present at this level, rounded up to include a last partial bucket. 1000
            // samples at level 128 give (1000 + 127) / 128 = 8.
            var currDataLength = (currentDataLength + (ulong)actData.absoluteDivisor - 1) / (ulong)actData.absoluteDivisor;

            //calc offset in embedded Blocks
            if (multiplexedMode)
            {
                var curr = _blockDefinitions[blockNrDefinitions];
                // Level index from the absolute divisor, assuming steps of 128: divisor 1 gives 0,
                // 128 gives 1 and 16384 gives 2. That index selects the start position the append
                // path recorded for this level.
                int startSamplePos = (int)(Math.Log10(actData.absoluteDivisor) / Math.Log10(128));
                offsetInBlockDefinition = (long)curr.StartSamples[startSamplePos];
            }
            
            var sourceCountULong = (ulong)divisor * (ulong)minMaxCount;
            
            // The read is clipped at the end of the level. Offset 6 with divisor 2 and count 5
            // wants 10 entries, but only 8 exist, so 2 are read.
            if ((ulong)(offsetInBlock + (long)sourceCountULong) > currDataLength)
                sourceCountULong = (currDataLength - (ulong)offsetInBlock);
            // In multiplexed mode the read is also clipped to the definition's BlockLength.
            if (BlockDefinitions.Count > 0 && multiplexedMode && sourceCountULong > _blockDefinitions[blockNrDefinitions].BlockLength)
                sourceCountULong = _blockDefinitions[blockNrDefinitions].BlockLength;
            // The rescaled count is cast to int for the per-level readers, so larger requests are
            // refused.
            if (sourceCountULong > int.MaxValue)
                throw new ArgumentOutOfRangeException("minMaxCount", ResTpc5File.CanNotProcessMoreThan2147483647ItemsAtATime);
            sourceCount = (int)sourceCountULong;
        }
        public void GetMinMaxData(Int64 offsetInBlock, Int64 divisor, double[,] minMax, int offsetInMinMaxParam, int minMaxCount)
        {
            GetMinMaxData(offsetInBlock, divisor, minMax, offsetInMinMaxParam, minMaxCount, -1); 
        }

        /// <summary>
        /// Fills minMaxCount rows of minMax with per-bucket min and max in volts. A
        /// blockNrDefinitions of -1 reads the whole block rather than a sub-block.
        /// </summary>
        public void GetMinMaxData(Int64 offsetInBlock, Int64 divisor, double[,] minMax, int offsetInMinMaxParam, int minMaxCount, int blockNrDefinitions)
        {
            // An empty request returns before any argument check.
            if (minMaxCount == 0)
                return;
            lock (SyncRoot)
            {
                long offsetInBlockDefinition;
                AnyData actData;
                int sourceCount;
                GetMinMaxDataCommon(ref offsetInBlock, ref divisor, minMax, offsetInMinMaxParam, minMaxCount, blockNrDefinitions, out offsetInBlockDefinition, out actData, out sourceCount);

                // The level reads sourceCount entries and folds them in groups of divisor. Only
                // the raw levels apply the bin-to-volt factor and constant.
                actData.GetMinMaxData(offsetInBlockDefinition + offsetInBlock, (Int32)divisor, minMax, offsetInMinMaxParam, sourceCount, this._channel.BinToVoltFactor, this._channel.BinToVoltConstant);
            }
        }
        public double[,] GetMinMaxData(Int64 offsetInBlock, Int64 divisor, int minMaxCount)
        {
            return GetMinMaxData(offsetInBlock, divisor, minMaxCount, -1);
        }

        /// <summary>
        /// Allocating form: row i covers source samples offsetInBlock + i*divisor up to the next
        /// bucket, with column 0 holding min and column 1 holding max.
        /// </summary>
        public double[,] GetMinMaxData(Int64 offsetInBlock, Int64 divisor, int minMaxCount, int blockNrDefinitions)
        {
            double[,] data = new double[minMaxCount, 2];
            GetMinMaxData(offsetInBlock, divisor, data, 0, minMaxCount, blockNrDefinitions);
            return data;
        }

        /// <summary>
        /// min-max store faster
        /// </summary>
        /// <param name="data"></param>
        /// <param name="offset"></param>
        /// <param name="count"></param>
        public void AppendData(float[] data, int offset, int count)
        {
            this.AppendData(data, offset, count, false, -1, new BinaryBlock());
        }
        /// <summary>
        /// Appends float samples to a created block that is not raw. nextBlock starts a new
        /// continuous sub-block, so reduction buckets do not span the join, and binaryBlock
        /// collects the per-level start positions when nrOfDefinitionBlocks &gt; 0.
        /// </summary>
        public void AppendData(float[] data, int offset, int count, bool nextBlock, int nrOfDefinitionBlocks, BinaryBlock binaryBlock)
        {
            if (!_canAppend)
                throw new InvalidOperationException(ResTpc5File.CanNotWriteToExistingBlockCanOnlyWriteToCreatedBlocks);
            if (HasRawData)
                throw new InvalidOperationException(ResTpc5File.CanNotWriteDoubleDataToARawBlock);
            lock (SyncRoot)
            {
                //update range
                float min = float.MaxValue;
                float max = float.MinValue;
                // The channel range only ever widens. With count 0 the sentinels stay at MaxValue
                // and MinValue, and neither comparison changes the range.
                for (int i = 0; i < count; ++i)
                {
                    float value = data[offset + i];
                    if (min > value)
                        min = value;
                    if (max < value)
                        max = value;
                }
                if (_channel.RangeMin > min)
                    _channel.RangeMin = min;
                if (_channel.RangeMax < max)
                    _channel.RangeMax = max;

                // The partial buckets of every level are closed before the new sub-block's samples
                // arrive.
                if (nextBlock)
                {
                    _data.ClearForNextBlock(_currentLength);
                }
                // Float input goes to the storage as it is; the false marks that the last item is
                // complete.
                _data.AppendData(data, offset, count, false, nextBlock, nrOfDefinitionBlocks, binaryBlock);
                if (count > 0)
                    _currentLength += (ulong)count;
            }
        }
        public void AppendData(double[] data, int offset, int count)
        {
            this.AppendData(data, offset, count, false, -1, new BinaryBlock());
        }
        /// <summary>
        /// Double input for a block that is not raw. It is staged through the temporary buffer in
        /// PreferredTransferSize pieces, and each piece is appended and reduced separately.
        /// </summary>
        public void AppendData(double[] data, int offset, int count, bool nextContinuousBlock, int nrOfDefinitionBlocks, BinaryBlock binaryBlock)
        {
            if (!_canAppend)
                throw new InvalidOperationException(ResTpc5File.CanNotWriteToExistingBlockCanOnlyWriteToCreatedBlocks);
            if (HasRawData)
                throw new InvalidOperationException(ResTpc5File.CanNotWriteDoubleDataToARawBlock);
            lock (SyncRoot)
            {
                // Called before the storage type check below, so the matching staging buffer
                // exists.
                InitTemporaryArray();
                if (nextContinuousBlock)
                {
                    _data.ClearForNextBlock(_currentLength);
                }
                // min and max are declared outside the loop, so each piece widens the channel
                // range by the running extremes of all pieces so far.
                if (_data is DataDoubleFull)
                {
                    double min = double.MaxValue;
                    double max = double.MinValue;
                    while (count > 0)
                    {
                        int len = count > _doubleTemp.Length ? _doubleTemp.Length : count;
                        for (int i = 0; i < len; ++i)
                        {
                            _doubleTemp[i] = data[offset + i];
                            if (min > _doubleTemp[i])
                                min = _doubleTemp[i];
                            if (max < _doubleTemp[i])
                                max = _doubleTemp[i];
                        }

                        if (_channel.RangeMin > min)
                            _channel.RangeMin = min;
                        if (_channel.RangeMax < max)
                            _channel.RangeMax = max;

                        _data.AppendData(_doubleTemp, 0, len, false, nextContinuousBlock, nrOfDefinitionBlocks, binaryBlock);
                        _currentLength += (ulong)len;
                        offset += len;
                        count -= len;
                    }
                }
                else
                {
                    float min = float.MaxValue;
                    float max = float.MinValue;
                    while (count > 0)
                    {
                        int len = count > _floatTemp.Length ? _floatTemp.Length : count;
                        for (int i = 0; i < len; ++i)
                        {
                            // With float storage each double is narrowed to float before the range
                            // update, so the range reflects the stored values.
                            _floatTemp[i] = (float)data[offset + i];
                            if (min > _floatTemp[i])
                                min = _floatTemp[i];
                            if (max < _floatTemp[i])
                                max = _floatTemp[i];
                        }
                        if (_channel.RangeMin > min)
                            _channel.RangeMin = min;
                        if (_channel.RangeMax < max)
                            _channel.RangeMax = max;

                        _data.AppendData(_floatTemp, 0, len, false, nextContinuousBlock, nrOfDefinitionBlocks, binaryBlock);
                        _currentLength += (ulong)len;
                        offset += len;
                        count -= len;
                    }
                }
            }
        }

        /// <summary>
        /// reads raw data from block from the beginning of the block and per channel!
        /// </summary>
        public void GetRawData(Int64 offsetInBlock, int[] data, int offsetInDataParam, int count)
        {
            // Raw reads return the stored integers with marker bits still present; only GetData
            // removes them.
            if (HasRawData)
            {
                lock (SyncRoot)
                {
                    _data.DataSet.GetRange((UInt64)offsetInBlock, data, offsetInDataParam, count);
                    _data.DataSet.Unload();
                }
            }
            else
                throw new InvalidOperationException(ResTpc5File.CanNotReadRawDataFromANoneRawBlock);
        }

        /// <summary>
        /// reads raw data from block from the beginning of the block and per channel!
        /// </summary>
        public int[] GetRawData(Int64 offsetInBlock, int count)
        {
            // Allocating wrapper that reads count raw values from offsetInBlock.
            int[] data = new int[count];
            this.GetRawData(offsetInBlock, data, 0, count);
            return data;
        }

        public void GetMinMaxRawData(Int64 offsetInBlock, Int64 divisor, int[,] minMax, int offsetInMinMaxParam, int minMaxCount)
        {
            GetMinMaxRawData(offsetInBlock, divisor, minMax, offsetInMinMaxParam, minMaxCount, -1);
        }
        /// <summary>
        /// Integer form of GetMinMaxData. Each row holds the raw analog min or max combined by OR
        /// with the marker bits, with no volt conversion.
        /// </summary>
        public void GetMinMaxRawData(Int64 offsetInBlock, Int64 divisor, int[,] minMax, int offsetInMinMaxParam, int minMaxCount, int blockNrDefinitions)
        {
            if (minMaxCount == 0)
                return;
            lock (SyncRoot)
            {
                long offsetInBlockDefinition;
                AnyData actData;
                int sourceCount;
                GetMinMaxDataCommon(ref offsetInBlock, ref divisor, minMax, offsetInMinMaxParam, minMaxCount, blockNrDefinitions, out offsetInBlockDefinition, out actData, out sourceCount);

                // Levels that are not raw throw here, so this is valid only for raw blocks.
                actData.GetMinMaxRawData(offsetInBlockDefinition + offsetInBlock, (Int32)divisor, minMax, offsetInMinMaxParam, sourceCount);
            }
        }
        public int[,] GetMinMaxRawData(Int64 offsetInBlock, Int64 divisor, int minMaxCount)
        {
            return GetMinMaxRawData(offsetInBlock, divisor, minMaxCount, -1);
        }

        public int[,] GetMinMaxRawData(Int64 offsetInBlock, Int64 divisor, int minMaxCount, int blockNrDefinitions)
        {
            int[,] data = new int[minMaxCount, 2];
            GetMinMaxRawData(offsetInBlock, divisor, data, 0, minMaxCount, blockNrDefinitions);
            return data;
        }

        /// <summary>
        /// store faster
        /// </summary>
        public void AppendRawData(int[] data, int offset, int count)
        {
            AppendRawData(data, offset, count, false, -1, new BinaryBlock());
        }
        /// <summary>
        /// Appends stored integers to a created raw block. Unlike AppendData, it does not update
        /// the channel's RangeMin or RangeMax.
        /// </summary>
        public void AppendRawData(int[] data, int offset, int count, bool nextContinuousBlock, int nrOfDefinitionBlocks, BinaryBlock binaryBlock)
        {
            if (!_canAppend)
                throw new InvalidOperationException(ResTpc5File.CanNotWriteToExistingBlockCanOnlyWriteToCreatedBlocks);
            if (!HasRawData)
                throw new InvalidOperationException(ResTpc5File.CanNotWriteRawDataToANoneRawBlock);
            lock (SyncRoot)
            {
                if (nextContinuousBlock)
                {
                    _data.ClearForNextBlock(_currentLength);
                }

                // The full raw level splits each value into its analog and marker parts while
                // reducing.
                _data.AppendData(data, offset, count, false, nextContinuousBlock, nrOfDefinitionBlocks, binaryBlock);
                if (count > 0)
                    _currentLength += (ulong)count;
            }
        }


        /// <summary>
        /// Faster AppendData (raw or float), reduction data calculated within data and not per block
        /// </summary>
        /// <param name="sourceBlock"></param>
        /// <param name="offsetInSourceBlock"></param>
        /// <param name="count"></param>
        public void AppendDataFromBlock(IBlock sourceBlock, Int64 offsetInSourceBlock, Int64 count)
        {
            // Reading and appending the same block would read data while it is still being
            // written, so it is refused.
            if (sourceBlock == this)
                throw new ArgumentException(ResTpc5File.CanNotCopyDataWithinABlock);
            // The lock is held for the whole copy, so no other block of the file interleaves
            // writes. Nested locks inside the calls are re-entrant.
            lock (SyncRoot)
            {
                if (_channel.HasRawData)
                {
                    // Raw channels copy stored integers unchanged; other channels copy float
                    // volts.
                    int[] data = new int[PreferredTransferSize];
                    while (count > 0)
                    {
                        // Pieces are at most PreferredTransferSize long. A count of 0 or less
                        // copies nothing.
                        int cnt = count > data.Length ? data.Length : (int)count;
                        sourceBlock.GetRawData(offsetInSourceBlock, data, 0, cnt);
                        AppendRawData(data, 0, cnt);
                        offsetInSourceBlock += cnt;
                        count -= cnt;
                    }
                }
                else
                {
                    // Float is used even for a double source or target, so double values pass
                    // through float precision here.
                    float[] data = new float[PreferredTransferSize];
                    while (count > 0)
                    {
                        int cnt = count > data.Length ? data.Length : (int)count;
                        sourceBlock.GetData(offsetInSourceBlock, data, 0, cnt);
                        AppendData(data, 0, cnt);
                        offsetInSourceBlock += cnt;
                        count -= cnt;
                    }
                }
            }
        }

        /// <summary>
        /// Orders a block against a trigger time given in seconds, by its TriggerTimeSeconds.
        /// </summary>
        public int CompareTo(object obj)
        {
            // The argument must be a boxed double; any other type makes the unboxing throw
            // InvalidCastException.
            double LookForValue = (double)obj;
            if (this.TriggerTimeSeconds < LookForValue)
                return -1;
            else if (this.TriggerTimeSeconds > LookForValue)
                return 1;
            return 0;

        }

        /// <summary>
        /// used instead of Dataset.Append, because the first Dimension shows incorrect length
        /// </summary>
        /// <param name="nrOfBlocks">the reference number of Blocks</param>
        public void ClearData()
        {
            // Only created blocks can be cleared, the same rule as for appends.
            if (!_canAppend)
                throw new InvalidOperationException(ResTpc5File.CanNotWriteToExistingBlockCanOnlyWriteToCreatedBlocks);
            lock (SyncRoot)
            {
                // Resets the write position and partial buckets of every level, so new appends
                // overwrite from entry 0. The dataset extents are not shrunk here.
                _data.ClearData();
                _currentLength = 0;
            }
        }

        /// <summary>
        /// Looks at the coarsest reduced dataset and removes it when it holds a single entry and
        /// nrOfBlocks is not 1.
        /// </summary>
        public void RemoveLastDataset(int nrOfBlocks)
        {
            //get all datasets with name data@
            List<ulong> potentialLast = new List<ulong>();
            // Reduced datasets are named "data@" followed by their absolute divisor, as built by
            // NameForNextReduced.
            foreach (string name in _data.hdfGroup.Datasets.Keys)
            {
                if (name.StartsWith("data@"))
                {
                    string sample = name.Replace("data@", "");
                    // A suffix that is not a number makes ulong.Parse throw.
                    ulong lvl = ulong.Parse(sample);
                    potentialLast.Add(lvl);
                }
            }

            // The names are sorted by their numeric divisor, and the last one is taken as the level to check.
            potentialLast.Sort();

            // With no "data@" dataset the list is empty, and the index -1 throws
            // ArgumentOutOfRangeException.
            string checkName = "data@" + potentialLast[potentialLast.Count - 1];
            ulong length = _data.hdfGroup.Datasets[checkName].Dataspace.Dimension[0];
            // Only the first dimension is compared; for a min/max level that is the number of
            // buckets.
            if (length == 1 && (long)length != nrOfBlocks)
            {
                _data.hdfGroup.Datasets.Remove(checkName);
            }

        }

        #endregion

        /// <summary>
        /// Chooses the HDF5 chunk length, in entries, for a new dataset. A result of 0 means the
        /// dataset is created with a fixed size and no chunking.
        /// </summary>
        static class ChunkSizeHeuristics
        {
            const int alwaysChunkThreshold = 512 * 1024; // 512kB
            const int maxChunkSize = 65536; // 64k Eintraege
            const int minChunkSize = 512; // min 512 Eintraege

            // knownItemCount: pass -1 if unknown
            public static ulong GetChunkDimension(int itemSize, long knownItemCount, long expectedItemCount)
            {
                // A known size up to 512 KiB is stored without chunking. For example, 100000
                // floats (400000 bytes) give 0, while 200000 floats give 65536 / 4 = 16384
                // entries.
                if (knownItemCount >= 0)
                {
                    var totalSize = itemSize * knownItemCount;
                    if (totalSize <= alwaysChunkThreshold)
                        return 0; // not extendable
                    else
                        return maxChunkSize / (ulong)itemSize;
                }
                else
                {
                    // For an unknown size, the expected total decides. The 65536-byte chunk is
                    // halved while it stays above 512 and the total is below eight chunks.
                    var totalSize = itemSize * expectedItemCount;
                    var size = maxChunkSize;
                    // Example: items of 8 bytes with 32768 expected give 262144 bytes. 65536
                    // halves to 32768, and the loop stops because 262144 is not below 8 * 32768.
                    for (; size > minChunkSize && totalSize < 8 * size; size /= 2) { }
                    // The byte size is converted to entries, so 32768 bytes of 8-byte items gives
                    // 4096.
                    return (ulong)size / (ulong)itemSize;
                }
            }
        }

        /// <summary>
        /// One level of the reduction chain. The level owns its dataset and, through nextReduced,
        /// the next coarser level.
        /// </summary>
        abstract class AnyData
        {
            /// <summary>
            /// Group that holds the dataset of every level of one chain.
            /// </summary>
            public HDF5.Group hdfGroup;
            public Type storageType;
            /// <summary>
            /// Number of full-rate samples covered by one entry of this level: 1 for the full
            /// level, then multiplied by divisorToNext at each step.
            /// </summary>
            public Int64 absoluteDivisor;
            /// <summary>
            /// How many entries of this level make up one min/max pair of the next level. Values of
            /// 1 or less disable further levels.
            /// </summary>
            public int divisorToNext;
            public HDF5.Dataset DataSet;
            /// <summary>
            /// Null until the first reduced write creates the level, or set at open time when its
            /// dataset exists.
            /// </summary>
            public AnyData nextReduced;

            public abstract void GetMinMaxData(Int64 offsetInBlock, Int32 divisor, double[,] minMax, int offsetInMinMaxParam, int sourceCount, double factor, double constant);
            public abstract void GetMinMaxRawData(Int64 offsetInBlock, Int32 divisor, int[,] minMax, int offsetInMinMaxParam, int sourceCount);

            /// <summary>
            /// Writes count items from data starting at offset. The items are 1-D for the full
            /// level and [n,2] min/max rows for reduced levels; lastDataItemIsIncomplete marks a
            /// trailing partial bucket that the next call will overwrite.
            /// </summary>
            public abstract void AppendData(Array data, int offset, int count, bool lastDataItemIsIncomplete, bool nextBlock, int nrOfDefinitionsBlocks, BinaryBlock block);

            public abstract void ClearForNextBlock(ulong nextBlkWritePos);

            public abstract void ClearData();
        }
        /// <summary>
        /// Daten mit fester Groesse
        /// </summary>
        /// <typeparam name="StorageType"></typeparam>
        abstract class Data<StorageType> : AnyData
        {
            /// <summary>
            /// Index of the next entry to write in this level's dataset.
            /// </summary>
            protected ulong writePos;
            /// <summary>
            /// Set when the entry written last was a partial bucket. ClearForNextBlock then steps
            /// past it instead of overwriting it.
            /// </summary>
            protected bool hasIncompleteSample;
            /// <summary>
            /// Number of inputs already folded into the bucket that is still open. Row 0 of minMax
            /// holds that bucket's min and max between calls.
            /// </summary>
            protected int minMaxAdded;

            /// <summary>
            /// Output buffer of min/max rows for the next level. It is resized on demand, and row 0
            /// carries the open bucket from one call to the next.
            /// </summary>
            protected StorageType[,] minMax;

            /// <summary>
            /// Name of the dataset of the next coarser level, "data@" followed by its absolute
            /// divisor.
            /// </summary>
            protected abstract string NameForNextReduced { get; }
            /// <summary>
            /// create true makes a new dataset for the next level; false opens the existing one and
            /// its own successors.
            /// </summary>
            protected abstract Data<StorageType> OpenOrCreateReduced(string name, bool create);
            protected abstract void CalcMinMaxStoreData(Array dataToReduce, int offset, int count, bool nextBlock);

            protected Data() { }

            /// <summary>
            /// Sets up the full-rate level. blockLength 0 opens nameOfFullData, a positive length
            /// creates a dataset of that size, and a negative length creates an unlimited, chunked
            /// one.
            /// </summary>
            public void Init(Int64 blockLength, HDF5.Group hdfGroup, int relativeDivisor, string nameOfFullData, System.Type storageType)
            {
                this.hdfGroup = hdfGroup;

                this.storageType = storageType;
                this.absoluteDivisor = 1;
                this.divisorToNext = relativeDivisor;
                this.nextReduced = null;

                // Opening attaches any stored reduced levels at once, so min/max reads on an
                // opened block can use them.
                if (blockLength == 0)
                {
                    DataSet = hdfGroup.Datasets[nameOfFullData];
                    nextReduced = GetNextReduced();
                }
                else
                {
                    // A known length sets the chunking decision, and 4 * 1048576 entries is the
                    // expected size used for negative lengths.
                    var chunksize = Solrilor.HdfFiles.FileStructure.Block.ChunkSizeHeuristics.GetChunkDimension(Marshal.SizeOf(storageType), blockLength, 4 * 1048576);//4194304

                    // Small known blocks get a fixed-size dataset without chunking or compression.
                    if (blockLength > 0 && chunksize == 0)
                        DataSet = hdfGroup.Datasets.CreateNew(nameOfFullData, new HDF5.Dataspace((ulong)blockLength), storageType);
                    else
                    {
                        // Chunked datasets are extendable: a known length keeps its limit, while a
                        // negative length allows any size.
                        HDF5.Dataspace space = blockLength >= 0 ?
                            new HDF5.Dataspace(1, (UInt64)blockLength) :
                            new HDF5.Dataspace(0, UInt64.MaxValue);

                        HDF5.StorageProperties props = new HDF5.StorageProperties();

                        props.ChunkSize = new ulong[] { chunksize }; //extendable
                        // Compression comes from the global settings: a level above 0 enables zlib
                        // at that level, and otherwise compression is turned off.
                        var cmpLevel = TPC5FileSetting.TheSettings.CompressionLevel;
                        if (cmpLevel > 0)
                        {
                            props.EnableZLIBCompression = true;
                            props.ZLIBCompressionLevel = (uint)cmpLevel;
                        }
                        else
                            props.EnableZLIBCompression = false;
                        DataSet = hdfGroup.Datasets.CreateNew(nameOfFullData, space, storageType, props);
                    }
                }
                writePos = 0;
                minMaxAdded = 0;
                minMax = null;
                hasIncompleteSample = false;
            }
            /// <summary>
            /// Sets up a reduced level from the level above it. It either creates the dataset or
            /// opens the one named name and continues down the stored chain.
            /// </summary>
            protected void Init(Data<StorageType> prev, string name, bool create)
            {
                this.hdfGroup = prev.hdfGroup;
                this.storageType = prev.storageType;
                // For example, 1 * 128 gives 128 for the first reduced level and 128 * 128 gives
                // 16384 for the second.
                this.absoluteDivisor = prev.absoluteDivisor * prev.divisorToNext;
                this.divisorToNext = prev.divisorToNext;
                writePos = 0;
                minMaxAdded = 0;
                minMax = null;
                hasIncompleteSample = false;
                if (create)
                {
                    HDF5.Dataspace space;
                    HDF5.StorageProperties props = null;
                    Int64 maxDim;
                    // An unlimited parent gives an unlimited child (-1); otherwise the limit is
                    // the parent's limit divided by the factor and rounded up, so 1000 becomes 8
                    // with factor 128.
                    if (prev.DataSet.Dataspace.IsUnlimited)
                        maxDim = -1;
                    else
                        maxDim = ((long)prev.DataSet.Dataspace.MaxDimension[0] + this.divisorToNext - 1) / this.divisorToNext;

                    // Each entry is a min/max pair, so the item size doubles, and the expected
                    // count shrinks by this level's absolute divisor.
                    var chunksize = Solrilor.HdfFiles.FileStructure.Block.ChunkSizeHeuristics.GetChunkDimension(2 * Marshal.SizeOf(storageType), maxDim, ((4 * 1048576) / this.absoluteDivisor));

                    // Reduced datasets are [n,2]. Chunked ones can grow along the first dimension;
                    // unchunked ones are fixed at maxDim rows.
                    if (chunksize > 0)
                    {
                        if (maxDim >= 0)
                            space = new HDF5.Dataspace(new UInt64[] { 1, 2 }, new UInt64[] { (ulong)maxDim, 2 });

                        else
                            space = new HDF5.Dataspace(new UInt64[] { 0, 2 }, new UInt64[] { UInt64.MaxValue, 2 });
                        props = new HDF5.StorageProperties();
                        props.ChunkSize = new ulong[] { chunksize, 2 };

                        var cmpLevel = TPC5FileSetting.TheSettings.CompressionLevel;
                        if (cmpLevel > 0)
                        {
                            props.EnableZLIBCompression = true;
                            props.ZLIBCompressionLevel = (uint)cmpLevel;
                        }
                        else
                            props.EnableZLIBCompression = false;
                    }
                    else
                        space = new HDF5.Dataspace(new ulong[] { (ulong)maxDim, 2 });
                    // CreateReplace drops a stale dataset of the same name, so a newly created
                    // chain never appends to old reductions.
                    DataSet = hdfGroup.Datasets.CreateReplace(prev.NameForNextReduced, space, storageType, props);
                    nextReduced = null;
                }
                else
                {
                    // Open path: the stored dataset is reused, and its own successor is looked up
                    // in turn.
                    DataSet = hdfGroup.Datasets[name];
                    nextReduced = GetNextReduced();
                }
            }
            /// <summary>
            /// Returns the stored next level if its dataset exists, opening it recursively;
            /// otherwise returns null, so it will be created at the first reduced write.
            /// </summary>
            private Data<StorageType> GetNextReduced()
            {
                // A factor of 1 or less would make every level the same size, so no chain is
                // built.
                if (divisorToNext <= 1)
                    return null;
                string potentialName = this.NameForNextReduced;
                if (hdfGroup.Datasets.ContainsKey(potentialName))
                    return OpenOrCreateReduced(potentialName, false);
                return null;
            }
            public override void ClearData()
            {
                // Writing starts again at entry 0 on this level and on every coarser level.
                writePos = 0;
                hasIncompleteSample = false;
                minMaxAdded = 0;
                minMax = null;
                // Clearing goes down the whole chain, so every level restarts at entry 0.
                if (nextReduced != null)
                {
                    nextReduced.ClearData();
                }
            }

            /// <summary>
            /// Called at the start of each continuous sub-block. Every level closes its open
            /// bucket, so min/max values never span two sub-blocks.
            /// </summary>
            public override void ClearForNextBlock(ulong nextBlkWritePos)
            {
                // reset reduced array for the next continuous block
                //       nextBlkWritePos
                //       /
                //1 1 2 2/3 3 4 4 ...
                //        a b
                // a: set some entries so that min-max starts new min-max calculation at pos b
                if (hasIncompleteSample)
                    writePos++;
                // The bucket counter and buffer are dropped, so the next sample opens a fresh
                // bucket.
                hasIncompleteSample = false;
                this.minMaxAdded = 0;
                this.minMax = null;
                if (nextReduced != null)
                {
                    nextReduced.ClearForNextBlock(nextBlkWritePos);
                }
            }

            /// <summary>
            /// Writes the items at writePos, advances the position, folds the items into buckets of
            /// divisorToNext, and passes the finished and partial buckets to the next level,
            /// creating that level on first need.
            /// </summary>
            public override void AppendData(Array data, int offset, int count, bool lastDataItemIsIncomplete, bool nextBlock, int nrOfDefinitionsBlocks, BinaryBlock binaryBlock)
            {
                if (count == 0)
                    return;
                // A single item as the very first write is handled as a lone partial sample: it is
                // buffered but not passed to the next level.
                bool markAsIncompleteSample = writePos == 0 && count == 1;

                // In multiplexed mode the first write at each level records where this sub-block
                // starts. GetMinMaxDataCommon later reads the position back by the same level
                // index.
                if (nrOfDefinitionsBlocks > 0)
                {
                    // Index 0 for the full level, 1 for absolute divisor 128, 2 for 16384,
                    // assuming steps of 128.
                    int startSamplePos = (int)(Math.Log10(this.absoluteDivisor) / Math.Log10(128));
                    if (startSamplePos >= binaryBlock.StartSamples.Count)
                        binaryBlock.StartSamples.Add(writePos);
                }
                ///write data
                if (data.Rank == 1)
                {
                    // Full-rate samples are written as a single range; reduced levels write count
                    // rows of two columns.
                    DataSet.SetRange(writePos, data, offset, count);
                }
                else
                {
                    DataSet.SetRange(new ulong[] { writePos, 0 }, data, new int[] { offset, 0 }, new int[] { count, 2 });
                }
                writePos += (ulong)count;
                // A trailing partial bucket does not advance the position, so the next call
                // overwrites that entry with its updated min/max.
                if (lastDataItemIsIncomplete)
                    writePos--;

                //check if the following samples of further definition blocks should be set to incomplete
                if (nrOfDefinitionsBlocks > 0)
                {
                    // With definitions present, a single item counts as a lone partial sample
                    // while the dataset has no more entries than there are definition blocks.
                    var currentSamples = DataSet.Dataspace.Dimension[0];
                    markAsIncompleteSample = (ulong)nrOfDefinitionsBlocks >= currentSamples && count == 1;
                }
                ///reduce
                if (this.divisorToNext <= 1)
                    return;

                // A lone sample is folded into a one-row buffer and kept as the open bucket, so
                // the next level gets nothing yet.
                if (markAsIncompleteSample)
                {
                    this.minMax = new StorageType[1, 2];
                    CalcMinMaxStoreData(data, offset, count, nextBlock);
                    // If the lone item was itself partial, the bucket is emptied, because the same
                    // entry will arrive again in complete form.
                    if (lastDataItemIsIncomplete)
                        minMaxAdded = 0;
                }
                else
                {
                    // Rows needed for this call, the open bucket included. For divisor 128, 100
                    // already added and 200 new items: (100 + 200 + 127) / 128 = 3 rows, holding
                    // 28, 128 and 44 items.
                    int minMaxItems = (minMaxAdded + count + divisorToNext - 1) / divisorToNext;
                    // The buffer only grows, and the open bucket in row 0 is kept when it is
                    // replaced.
                    if (minMax == null || minMax.GetLength(0) < minMaxItems)
                    {
                        StorageType[,] newMinMax = new StorageType[minMaxItems, 2];
                        if (minMax != null)
                        {
                            newMinMax[0, 0] = minMax[0, 0];
                            newMinMax[0, 1] = minMax[0, 1];
                        }
                        minMax = newMinMax;
                    }
                    CalcMinMaxStoreData(data, offset, count, nextBlock);

                    // The last input was partial and will be sent again, so it is uncounted. If it
                    // had just closed a bucket, that bucket reopens with divisorToNext - 1 items,
                    // and its min/max stays in the last row, which is copied to row 0 below.
                    if (lastDataItemIsIncomplete)
                        minMaxAdded = minMaxAdded == 0 ? divisorToNext - 1 : minMaxAdded - 1;

                    // The next level is created on the first call that produces min/max rows, and
                    // the relativeDivisor attribute is written at that point.
                    if (nextReduced == null)
                    {
                        nextReduced = OpenOrCreateReduced(this.NameForNextReduced, true);
                    }
                    // A trailing row is marked partial when the input's last item was partial or a
                    // bucket is still open, so the next level will overwrite it.
                    nextReduced.AppendData(minMax, 0, minMaxItems, lastDataItemIsIncomplete || minMaxAdded != 0, nextBlock, nrOfDefinitionsBlocks, binaryBlock);

                    // The last row becomes row 0, so the next call can continue the open bucket
                    // from it.
                    minMax[0, 0] = minMax[minMaxItems - 1, 0];
                    minMax[0, 1] = minMax[minMaxItems - 1, 1];
                }
                // Stored so that ClearForNextBlock knows whether the entry written last was
                // partial.
                this.hasIncompleteSample = lastDataItemIsIncomplete;
            }
        }
        /// <summary>
        /// Datenvollknoten
        /// </summary>
        class DataDoubleFull : Data<double>
        {
            /// <summary>
            /// Full-rate level stored as doubles in the "data" dataset.
            /// </summary>
            public DataDoubleFull(Int64 blockLength, HDF5.Group hdfGroup, int relativeDivisor)
            {
                Init(blockLength, hdfGroup, relativeDivisor, "data", typeof(double));
            }
            /// <summary>
            /// Writing the factor when the first reduced level is created lets a later open read it
            /// back as relativeDivisor.
            /// </summary>
            protected override Data<double> OpenOrCreateReduced(string name, bool create)
            {
                if (create)
                {
                    hdfGroup.Attributes.SetScalar("relativeDivisor", divisorToNext);
                }
                return new Block.DataDoubleReduced(this, name, create);
            }
            /// <summary>
            /// The name uses the next level's absolute divisor, so the first reduced level is
            /// "data@128" for factor 128.
            /// </summary>
            protected override string NameForNextReduced
            {
                get
                {
                    return string.Format(CultureInfo.InvariantCulture, "data@{0}", absoluteDivisor * divisorToNext);
                }
            }
            /// <summary>
            /// Folds double samples into buckets of divisorToNext. Every full bucket writes a row;
            /// a leftover bucket is written to the next row and stays open.
            /// </summary>
            protected override void CalcMinMaxStoreData(Array dataToReduce, int offset, int count, bool nextBlock)
            {
                double[] data = (double[])(object)dataToReduce;
                double min = 0;
                double max = 0;
                int minMaxAdded = this.minMaxAdded;
                // A bucket left open by the previous call is continued from row 0.
                if (minMaxAdded != 0)
                {
                    min = minMax[0, 0];
                    max = minMax[0, 1];
                }
                int outputPos = 0;
                while (count != 0)
                {
                    double v = data[offset];

                    if (minMaxAdded == 0)
                        min = max = v;
                    else
                    {
                        if (v < min) min = v;
                        else if (v > max) max = v;
                    }

                    // For example, with divisor 4 and samples 3, 1, 5, 2, the bucket closes after
                    // the fourth sample with min 1 and max 5.
                    if (++minMaxAdded == divisorToNext)
                    {
                        minMax[outputPos, 0] = min;
                        minMax[outputPos, 1] = max;
                        outputPos++;
                        minMaxAdded = 0;
                    }
                    count--;
                    offset++;
                }
                // The open bucket's current min/max is stored too, so the next level can get a
                // partial row.
                if (minMaxAdded != 0)
                {
                    minMax[outputPos, 0] = min;
                    minMax[outputPos, 1] = max;
                }
                this.minMaxAdded = minMaxAdded;
            }
            /// <summary>
            /// Reads sourceCount samples and folds them in groups of divisor into rows of minMax.
            /// The factor and constant are not applied, because stored doubles are already volts.
            /// </summary>
            public override void GetMinMaxData(Int64 offsetInBlock, Int32 divisor, double[,] minMax, int offsetInMinMaxParam, int sourceCount, double factor, double constant)
            {
                double[] values = new double[sourceCount];
                this.DataSet.GetRange((ulong)offsetInBlock, values, 0, sourceCount);
                int pos = 0;
                int minMaxAdded = 0;
                double min = 0;
                double max = 0;
                while (sourceCount != 0)
                {
                    if (minMaxAdded == 0)
                        min = max = values[pos];
                    else
                    {
                        double value = values[pos];
                        if (value < min) min = value;
                        else if (value > max) max = value;
                    }
                    if (++minMaxAdded == divisor)
                    {
                        minMax[offsetInMinMaxParam, 0] = min;
                        minMax[offsetInMinMaxParam, 1] = max;
                        offsetInMinMaxParam++;
                        minMaxAdded = 0;
                    }
                    sourceCount--;
                    pos++;
                }
                // A trailing partial group still gives a row, matching the rounded-up counts of
                // GetMinMaxDataCommon.
                if (minMaxAdded != 0)
                {
                    minMax[offsetInMinMaxParam, 0] = min;
                    minMax[offsetInMinMaxParam, 1] = max;
                }
                this.DataSet.Unload();
            }
            /// <summary>
            /// Double levels hold no raw integers, so raw min/max reads throw.
            /// </summary>
            public override void GetMinMaxRawData(Int64 offsetInBlock, Int32 divisor, int[,] minMax, int offsetInMinMaxParam, int sourceCount)
            {
                throw new InvalidOperationException(ResTpc5File.CanNotReadRawDataFromANoneRawBlock);
            }
        }
        /// <summary>
        /// Datenteilknoten
        /// </summary>
        class DataDoubleReduced : Data<double>
        {
            /// <summary>
            /// Reduced level of a double chain, storing [n,2] min/max pairs in a "data@N" dataset.
            /// </summary>
            public DataDoubleReduced(Data<double> prev, string name, bool create)
            {
                Init(prev, name, create);
            }
            /// <summary>
            /// Further levels share the same factor and simply chain on.
            /// </summary>
            protected override Data<double> OpenOrCreateReduced(string name, bool create)
            {
                return new Block.DataDoubleReduced(this, name, create);
            }
            protected override string NameForNextReduced
            {
                get
                {
                    return string.Format(CultureInfo.InvariantCulture, "data@{0}", absoluteDivisor * divisorToNext);
                }
            }
            /// <summary>
            /// Combines min/max rows from the level above: the min column only lowers the bucket's
            /// min, and the max column only raises its max.
            /// </summary>
            protected override void CalcMinMaxStoreData(Array dataToReduce, int offset, int count, bool nextBlock)
            {
                double[,] data = (double[,])(object)dataToReduce;
                double min = 0;
                double max = 0;
                int minMaxAdded = this.minMaxAdded;
                if (minMaxAdded != 0)
                {
                    min = minMax[0, 0];
                    max = minMax[0, 1];
                }
                int outputPos = 0;
                while (count != 0)
                {
                    // The first row of a bucket seeds it with both columns.
                    if (minMaxAdded == 0)
                    {
                        min = data[offset, 0];
                        max = data[offset, 1];
                    }
                    else
                    {
                        double valueMin = data[offset, 0];
                        double valueMax = data[offset, 1];
                        if (valueMin < min)
                            min = valueMin;
                        if (valueMax > max)
                            max = valueMax;
                    }

                    if (++minMaxAdded == divisorToNext)
                    {
                        minMax[outputPos, 0] = min;
                        minMax[outputPos, 1] = max;
                        outputPos++;
                        minMaxAdded = 0;
                    }
                    count--;
                    offset++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[outputPos, 0] = min;
                    minMax[outputPos, 1] = max;
                }
                this.minMaxAdded = minMaxAdded;
            }
            /// <summary>
            /// Reads sourceCount min/max rows from this level and merges them in groups of divisor
            /// into the caller's rows.
            /// </summary>
            public override void GetMinMaxData(Int64 offsetInBlock, Int32 divisor, double[,] minMax, int offsetInMinMaxParam, int sourceCount, double factor, double constant)
            {
                // The read covers rows [offsetInBlock, offsetInBlock + sourceCount) and both
                // columns.
                double[,] values = new double[sourceCount, 2];
                this.DataSet.GetRange(
                    new UInt64[] { (ulong)offsetInBlock, 0 },
                    values,
                    new int[2],
                    new int[] { sourceCount, 2 }
                    );
                int pos = 0;
                int minMaxAdded = 0;
                double min = 0;
                double max = 0;
                while (sourceCount != 0)
                {
                    if (minMaxAdded == 0)
                    {
                        min = values[pos, 0];
                        max = values[pos, 1];
                    }
                    else
                    {
                        double valueMin = values[pos, 0];
                        double valueMax = values[pos, 1];
                        if (valueMin < min)
                            min = valueMin;
                        if (valueMax > max)
                            max = valueMax;
                    }
                    if (++minMaxAdded == divisor)
                    {
                        minMax[offsetInMinMaxParam, 0] = min;
                        minMax[offsetInMinMaxParam, 1] = max;
                        offsetInMinMaxParam++;
                        minMaxAdded = 0;
                    }
                    sourceCount--;
                    pos++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[offsetInMinMaxParam, 0] = min;
                    minMax[offsetInMinMaxParam, 1] = max;
                }
                DataSet.Unload();
            }
            public override void GetMinMaxRawData(Int64 offsetInBlock, Int32 divisor, int[,] minMax, int offsetInMinMaxParam, int sourceCount)
            {
                throw new InvalidOperationException(ResTpc5File.CanNotReadRawDataFromANoneRawBlock);
            }
        }
        /// <summary>
        /// Full-rate level stored as floats in "data". It is the default storage for blocks that
        /// are not raw.
        /// </summary>
        class DataFloatFull : Data<float>
        {
            public DataFloatFull(Int64 blockLength, HDF5.Group hdfGroup, int relativeDivisor)
            {
                Init(blockLength, hdfGroup, relativeDivisor, "data", typeof(float));
            }
            /// <summary>
            /// Like the double version, it records relativeDivisor when the first reduced level is
            /// created.
            /// </summary>
            protected override Data<float> OpenOrCreateReduced(string name, bool create)
            {
                if (create)
                {
                    hdfGroup.Attributes.SetScalar("relativeDivisor", divisorToNext);
                }
                return new DataFloatReduced(this, name, create);
            }
            protected override string NameForNextReduced
            {
                get
                {
                    return string.Format(CultureInfo.InvariantCulture, "data@{0}", absoluteDivisor * divisorToNext);
                }
            }
            /// <summary>
            /// Float form of the bucket folding; a leftover bucket is written to the next row and
            /// stays open.
            /// </summary>
            protected override void CalcMinMaxStoreData(Array dataToReduce, int offset, int count, bool nextBlock)
            {
                float[] data = (float[])(object)dataToReduce;
                float min = 0;
                float max = 0;
                int minMaxAdded = this.minMaxAdded;
                if (minMaxAdded != 0)
                {
                    min = minMax[0, 0];
                    max = minMax[0, 1];
                }
                int outputPos = 0;
                while (count != 0)
                {
                    float v = data[offset];

                    if (minMaxAdded == 0)
                        min = max = v;
                    else
                    {
                        if (v < min) min = v;
                        else if (v > max) max = v;
                    }

                    if (++minMaxAdded == divisorToNext)
                    {
                        minMax[outputPos, 0] = min;
                        minMax[outputPos, 1] = max;
                        outputPos++;
                        minMaxAdded = 0;
                    }
                    count--;
                    offset++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[outputPos, 0] = min;
                    minMax[outputPos, 1] = max;
                }
                this.minMaxAdded = minMaxAdded;
            }
            /// <summary>
            /// Reads float samples and produces double min/max rows. Factor and constant are not
            /// applied, because stored floats are already volts.
            /// </summary>
            public override void GetMinMaxData(Int64 offsetInBlock, Int32 divisor, double[,] minMax, int offsetInMinMaxParam, int sourceCount, double factor, double constant)
            {
                // The whole range is read at once, so sourceCount is bounded by the int.MaxValue
                // check in GetMinMaxDataCommon.
                float[] values = new float[sourceCount];
                this.DataSet.GetRange((ulong)offsetInBlock, values, 0, sourceCount);
                int pos = 0;
                int minMaxAdded = 0;
                double min = 0;
                double max = 0;
                while (sourceCount != 0)
                {
                    if (minMaxAdded == 0)
                        min = max = values[pos];
                    else
                    {
                        double value = values[pos];
                        if (value < min) min = value;
                        else if (value > max) max = value;
                    }
                    if (++minMaxAdded == divisor)
                    {
                        minMax[offsetInMinMaxParam, 0] = min;
                        minMax[offsetInMinMaxParam, 1] = max;
                        offsetInMinMaxParam++;
                        minMaxAdded = 0;
                    }
                    sourceCount--;
                    pos++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[offsetInMinMaxParam, 0] = min;
                    minMax[offsetInMinMaxParam, 1] = max;
                }
                this.DataSet.Unload();
            }
            public override void GetMinMaxRawData(Int64 offsetInBlock, Int32 divisor, int[,] minMax, int offsetInMinMaxParam, int sourceCount)
            {
                throw new InvalidOperationException(ResTpc5File.CanNotReadRawDataFromANoneRawBlock);
            }
        }
        /// <summary>
        /// Reduced level of a float chain, storing [n,2] float min/max pairs.
        /// </summary>
        class DataFloatReduced : Data<float>
        {
            public DataFloatReduced(Data<float> prev, string name, bool create)
            {
                Init(prev, name, create);
            }
            protected override Data<float> OpenOrCreateReduced(string name, bool create)
            {
                return new DataFloatReduced(this, name, create);
            }
            protected override string NameForNextReduced
            {
                get
                {
                    return string.Format(CultureInfo.InvariantCulture, "data@{0}", absoluteDivisor * divisorToNext);
                }
            }
            /// <summary>
            /// Merges float min/max rows from the level above, the min column into the min and the
            /// max column into the max.
            /// </summary>
            protected override void CalcMinMaxStoreData(Array dataToReduce, int offset, int count, bool nextBlock)
            {
                float[,] data = (float[,])(object)dataToReduce;
                float min = 0;
                float max = 0;
                int minMaxAdded = this.minMaxAdded;
                if (minMaxAdded != 0)
                {
                    min = minMax[0, 0];
                    max = minMax[0, 1];
                }
                int outputPos = 0;
                while (count != 0)
                {
                    if (minMaxAdded == 0)
                    {
                        min = data[offset, 0];
                        max = data[offset, 1];
                    }
                    else
                    {
                        float valueMin = data[offset, 0];
                        float valueMax = data[offset, 1];
                        if (valueMin < min)
                            min = valueMin;
                        if (valueMax > max)
                            max = valueMax;
                    }

                    if (++minMaxAdded == divisorToNext)
                    {
                        minMax[outputPos, 0] = min;
                        minMax[outputPos, 1] = max;
                        outputPos++;
                        minMaxAdded = 0;
                    }
                    count--;
                    offset++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[outputPos, 0] = min;
                    minMax[outputPos, 1] = max;
                }
                this.minMaxAdded = minMaxAdded;
            }
            /// <summary>
            /// Reads float min/max rows and merges them in groups of divisor into double output
            /// rows.
            /// </summary>
            public override void GetMinMaxData(Int64 offsetInBlock, Int32 divisor, double[,] minMax, int offsetInMinMaxParam, int sourceCount, double factor, double constant)
            {
                float[,] values = new float[sourceCount, 2];
                this.DataSet.GetRange(
                    new UInt64[] { (ulong)offsetInBlock, 0 },
                    values,
                    new int[2],
                    new int[] { sourceCount, 2 }
                    );
                int pos = 0;
                int minMaxAdded = 0;
                double min = 0;
                double max = 0;
                while (sourceCount != 0)
                {
                    if (minMaxAdded == 0)
                    {
                        min = values[pos, 0];
                        max = values[pos, 1];
                    }
                    else
                    {
                        double valueMin = values[pos, 0];
                        double valueMax = values[pos, 1];
                        if (valueMin < min)
                            min = valueMin;
                        if (valueMax > max)
                            max = valueMax;
                    }
                    if (++minMaxAdded == divisor)
                    {
                        minMax[offsetInMinMaxParam, 0] = min;
                        minMax[offsetInMinMaxParam, 1] = max;
                        offsetInMinMaxParam++;
                        minMaxAdded = 0;
                    }
                    sourceCount--;
                    pos++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[offsetInMinMaxParam, 0] = min;
                    minMax[offsetInMinMaxParam, 1] = max;
                }
                DataSet.Unload();
            }
            public override void GetMinMaxRawData(Int64 offsetInBlock, Int32 divisor, int[,] minMax, int offsetInMinMaxParam, int sourceCount)
            {
                throw new InvalidOperationException(ResTpc5File.CanNotReadRawDataFromANoneRawBlock);
            }
        }
        /// <summary>
        /// Full-rate level for raw integers in the "raw" dataset. The analog bits are reduced by
        /// numeric min/max, and the marker bits by bitwise AND and OR.
        /// </summary>
        class DataRawFull : Data<int>
        {
            /// <summary>
            /// Masks that split every stored integer into its analog value and its marker bits.
            /// </summary>
            readonly int analogMask;
            readonly int markerMask;

            /// <summary>
            /// The storage type chosen by the Block constructor (UInt16 or Int32) is used for the
            /// dataset; the values are handled as int here.
            /// </summary>
            public DataRawFull(Int64 blockLength, HDF5.Group hdfGroup, int relativeDivisor, Type storageType, int analogMask, int markerMask)
            {
                this.analogMask = analogMask;
                this.markerMask = markerMask;
                Init(blockLength, hdfGroup, relativeDivisor, "raw", storageType);
            }
            protected override Data<int> OpenOrCreateReduced(string name, bool create)
            {
                if (create)
                {
                    hdfGroup.Attributes.SetScalar("relativeDivisor", divisorToNext);
                }
                return new DataRawReduced(this, name, create, this.analogMask, this.markerMask);
            }
            protected override string NameForNextReduced
            {
                get
                {
                    return string.Format(CultureInfo.InvariantCulture, "data@{0}", absoluteDivisor * divisorToNext);
                }
            }
            /// <summary>
            /// Folds raw samples into buckets. The analog min/max and the marker bits are tracked
            /// separately, then joined by OR into one integer per column.
            /// </summary>
            protected override void CalcMinMaxStoreData(Array dataToReduce, int offset, int count, bool nextBlock)
            {
                int[] data = (int[])(object)dataToReduce;

                int minAnalog = 0;
                int maxAnalog = 0;
                int minMarker = 0;
                int maxMarker = 0;

                int minMaxAdded = this.minMaxAdded;
                // Resuming an open bucket splits row 0 back into its analog and marker parts with
                // the same masks.
                if (minMaxAdded != 0)
                {
                    minAnalog = minMax[0, 0];
                    minMarker = minAnalog & markerMask;
                    minAnalog &= analogMask;

                    maxAnalog = minMax[0, 1];
                    maxMarker = maxAnalog & markerMask;
                    maxAnalog &= analogMask;
                }

                int outputPos = 0;

                while (count != 0)
                {
                    // Each sample is split once, so the analog comparison is not affected by
                    // marker bits.
                    int vAnalog = data[offset] & analogMask;
                    int vMarker = data[offset] & markerMask;
                    if (minMaxAdded == 0)
                    {
                        minAnalog = maxAnalog = vAnalog;
                        minMarker = maxMarker = vMarker;
                    }
                    else
                    {
                        if (vAnalog < minAnalog)
                            minAnalog = vAnalog;
                        if (vAnalog > maxAnalog)
                            maxAnalog = vAnalog;

                        // The min marker keeps bits set in every sample and the max marker keeps
                        // bits set in any sample. With markers 0b01 and 0b11, min is 0b01 and max
                        // is 0b11.
                        minMarker = minMarker & vMarker;
                        maxMarker = maxMarker | vMarker;
                    }

                    if (++minMaxAdded == divisorToNext)
                    {
                        // Analog and marker parts occupy different bits, so OR joins them without
                        // loss.
                        minMax[outputPos, 0] = minAnalog | minMarker;
                        minMax[outputPos, 1] = maxAnalog | maxMarker;
                        outputPos++;
                        minMaxAdded = 0;
                    }
                    count--;
                    offset++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[outputPos, 0] = minAnalog | minMarker;
                    minMax[outputPos, 1] = maxAnalog | maxMarker;
                }
                this.minMaxAdded = minMaxAdded;
            }
            /// <summary>
            /// Raw min/max converted to volts: each combined value, analog and marker bits
            /// together, is scaled by the channel's factor and constant.
            /// </summary>
            public override void GetMinMaxData(Int64 offsetInBlock, Int32 divisor, double[,] minMax, int offsetInMinMaxParam, int sourceCount, double factor, double constant)
            {
                int[] values = new int[sourceCount];
                this.DataSet.GetRange((ulong)offsetInBlock, values, 0, sourceCount);
                int pos = 0;
                int minMaxAdded = 0;
                int minAnalog = 0;
                int maxAnalog = 0;
                int minMarker = 0;
                int maxMarker = 0;

                while (sourceCount != 0)
                {
                    if (minMaxAdded == 0)
                    {
                        minAnalog = maxAnalog = values[pos] & analogMask;
                        minMarker = maxMarker = values[pos] & markerMask;
                    }
                    else
                    {
                        int vMinAnalog = values[pos] & analogMask;
                        int vMinMarker = values[pos] & markerMask;
                        if (vMinAnalog < minAnalog)
                            minAnalog = vMinAnalog;
                        if (vMinAnalog > maxAnalog)
                            maxAnalog = vMinAnalog;

                        minMarker = minMarker & vMinMarker;
                        maxMarker = maxMarker | vMinMarker;
                    }
                    if (++minMaxAdded == divisor)
                    {
                        // Scaling happens only when a row is emitted, after min and max were found
                        // in integer form.
                        minMax[offsetInMinMaxParam, 0] = (minAnalog | minMarker) * factor + constant;
                        minMax[offsetInMinMaxParam, 1] = (maxAnalog | maxMarker) * factor + constant;
                        offsetInMinMaxParam++;
                        minMaxAdded = 0;
                    }
                    sourceCount--;
                    pos++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[offsetInMinMaxParam, 0] = (minAnalog | minMarker) * factor + constant;
                    minMax[offsetInMinMaxParam, 1] = (maxAnalog | maxMarker) * factor + constant;
                }
                this.DataSet.Unload();
            }
            /// <summary>
            /// Same folding as GetMinMaxData, but the combined integers are returned unscaled.
            /// </summary>
            public override void GetMinMaxRawData(Int64 offsetInBlock, Int32 divisor, int[,] minMax, int offsetInMinMaxParam, int sourceCount)
            {
                int[] values = new int[sourceCount];
                this.DataSet.GetRange((ulong)offsetInBlock, values, 0, sourceCount);

                int pos = 0;
                int minMaxAdded = 0;
                int minAnalog = 0;
                int maxAnalog = 0;
                int minMarker = 0;
                int maxMarker = 0;

                while (sourceCount != 0)
                {
                    if (minMaxAdded == 0)
                    {
                        minAnalog = maxAnalog = values[pos] & analogMask;
                        minMarker = maxMarker = values[pos] & markerMask;
                    }
                    else
                    {
                        int vMinAnalog = values[pos] & analogMask;
                        int vMinMarker = values[pos] & markerMask;
                        if (vMinAnalog < minAnalog)
                            minAnalog = vMinAnalog;
                        if (vMinAnalog > maxAnalog)
                            maxAnalog = vMinAnalog;

                        minMarker = minMarker & vMinMarker;
                        maxMarker = maxMarker | vMinMarker;
                    }
                    if (++minMaxAdded == divisor)
                    {
                        minMax[offsetInMinMaxParam, 0] = minAnalog | minMarker;
                        minMax[offsetInMinMaxParam, 1] = maxAnalog | maxMarker;
                        offsetInMinMaxParam++;
                        minMaxAdded = 0;
                    }
                    sourceCount--;
                    pos++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[offsetInMinMaxParam, 0] = minAnalog | minMarker;
                    minMax[offsetInMinMaxParam, 1] = maxAnalog | maxMarker;
                }
                this.DataSet.Unload();

            }
        }
        /// <summary>
        /// Reduced level of a raw chain. It stores [n,2] rows that combine the analog min/max with
        /// the AND/OR marker bits.
        /// </summary>
        class DataRawReduced : Data<int>
        {
            readonly int analogMask;
            readonly int markerMask;

            /// <summary>
            /// The masks come from the level above, so every level splits values the same way.
            /// </summary>
            public DataRawReduced(Data<int> prev, string name, bool create, int analogMask, int markerMask)
            {
                this.analogMask = analogMask;
                this.markerMask = markerMask;
                Init(prev, name, create);
            }
            protected override Data<int> OpenOrCreateReduced(string name, bool create)
            {
                return new DataRawReduced(this, name, create, this.analogMask, this.markerMask);
            }
            protected override string NameForNextReduced
            {
                get
                {
                    return string.Format(CultureInfo.InvariantCulture, "data@{0}", absoluteDivisor * divisorToNext);
                }
            }
            /// <summary>
            /// Merges raw min/max rows from the level above: column 0 supplies the analog min and
            /// AND-marker, and column 1 the analog max and OR-marker.
            /// </summary>
            protected override void CalcMinMaxStoreData(Array dataToReduce, int offset, int count, bool nextBlock)
            {
                int[,] data = (int[,])(object)dataToReduce;

                int minAnalog = 0;
                int maxAnalog = 0;
                int minMarker = 0;
                int maxMarker = 0;

                int minMaxAdded = this.minMaxAdded;
                if (minMaxAdded != 0)
                {
                    minAnalog = minMax[0, 0];
                    minMarker = minAnalog & markerMask;
                    minAnalog &= analogMask;

                    maxAnalog = minMax[0, 1];
                    maxMarker = maxAnalog & markerMask;
                    maxAnalog &= analogMask;
                }

                int outputPos = 0;

                while (count != 0)
                {
                    // Min comes only from column 0 and max only from column 1, because each column
                    // already summarizes its bucket.
                    int vMinAnalog = data[offset, 0] & analogMask;
                    int vMaxAnalog = data[offset, 1] & analogMask;
                    int vMinMarker = data[offset, 0] & markerMask;
                    int vMaxMarker = data[offset, 1] & markerMask;
                    if (minMaxAdded == 0)
                    {
                        minAnalog = vMinAnalog;
                        maxAnalog = vMaxAnalog;
                        minMarker = vMinMarker;
                        maxMarker = vMaxMarker;
                    }
                    else
                    {
                        if (vMinAnalog < minAnalog)
                            minAnalog = vMinAnalog;
                        if (vMaxAnalog > maxAnalog)
                            maxAnalog = vMaxAnalog;

                        // Combining the AND markers of the min column and the OR markers of the
                        // max column keeps the same meaning as at the full level: bits set in all
                        // samples and bits set in any sample.
                        minMarker = minMarker & vMinMarker;
                        maxMarker = maxMarker | vMaxMarker;
                    }

                    if (++minMaxAdded == divisorToNext)
                    {
                        minMax[outputPos, 0] = minAnalog | minMarker;
                        minMax[outputPos, 1] = maxAnalog | maxMarker;
                        outputPos++;
                        minMaxAdded = 0;
                    }
                    count--;
                    offset++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[outputPos, 0] = minAnalog | minMarker;
                    minMax[outputPos, 1] = maxAnalog | maxMarker;
                }
                this.minMaxAdded = minMaxAdded;
            }
            /// <summary>
            /// Reads raw min/max rows, merges them in groups of divisor, and scales each emitted
            /// combined value to volts with the factor and constant.
            /// </summary>
            public override void GetMinMaxData(Int64 offsetInBlock, Int32 divisor, double[,] minMax, int offsetInMinMaxParam, int sourceCount, double factor, double constant)
            {
                int[,] values = new int[sourceCount, 2];
                this.DataSet.GetRange(
                    new UInt64[] { (ulong)offsetInBlock, 0 },
                    values,
                    new int[2],
                    new int[] { sourceCount, 2 }
                    );
                int pos = 0;
                int minMaxAdded = 0;

                int minAnalog = 0;
                int maxAnalog = 0;
                int minMarker = 0;
                int maxMarker = 0;

                while (sourceCount != 0)
                {
                    int vMinAnalog = values[pos, 0] & analogMask;
                    int vMaxAnalog = values[pos, 1] & analogMask;
                    int vMinMarker = values[pos, 0] & markerMask;
                    int vMaxMarker = values[pos, 1] & markerMask;

                    if (minMaxAdded == 0)
                    {
                        minAnalog = vMinAnalog;
                        maxAnalog = vMaxAnalog;
                        minMarker = vMinMarker;
                        maxMarker = vMaxMarker;
                    }
                    else
                    {
                        if (vMinAnalog < minAnalog)
                            minAnalog = vMinAnalog;
                        if (vMaxAnalog > maxAnalog)
                            maxAnalog = vMaxAnalog;

                        minMarker = minMarker & vMinMarker;
                        maxMarker = maxMarker | vMaxMarker;
                    }
                    if (++minMaxAdded == divisor)
                    {
                        // As at the full level, the marker bits are part of the value that gets
                        // scaled.
                        minMax[offsetInMinMaxParam, 0] = (minAnalog | minMarker) * factor + constant;
                        minMax[offsetInMinMaxParam, 1] = (maxAnalog | maxMarker) * factor + constant;
                        offsetInMinMaxParam++;
                        minMaxAdded = 0;
                    }
                    sourceCount--;
                    pos++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[offsetInMinMaxParam, 0] = (minAnalog | minMarker) * factor + constant;
                    minMax[offsetInMinMaxParam, 1] = (maxAnalog | maxMarker) * factor + constant;
                }
                DataSet.Unload();
            }
            /// <summary>
            /// Unscaled form of the same merge; each output cell is the combined analog and marker
            /// integer.
            /// </summary>
            public override void GetMinMaxRawData(Int64 offsetInBlock, Int32 divisor, int[,] minMax, int offsetInMinMaxParam, int sourceCount)
            {
                int[,] values = new int[sourceCount, 2];
                this.DataSet.GetRange(
                    new UInt64[] { (ulong)offsetInBlock, 0 },
                    values,
                    new int[2],
                    new int[] { sourceCount, 2 }
                    );
                int pos = 0;
                int minMaxAdded = 0;
                int minAnalog = 0;
                int maxAnalog = 0;
                int minMarker = 0;
                int maxMarker = 0;

                while (sourceCount != 0)
                {
                    int vMinAnalog = values[pos, 0] & analogMask;
                    int vMaxAnalog = values[pos, 1] & analogMask;
                    int vMinMarker = values[pos, 0] & markerMask;
                    int vMaxMarker = values[pos, 1] & markerMask;
                    if (minMaxAdded == 0)
                    {
                        minAnalog = vMinAnalog;
                        maxAnalog = vMaxAnalog;
                        minMarker = vMinMarker;
                        maxMarker = vMaxMarker;
                    }
                    else
                    {
                        if (vMinAnalog < minAnalog)
                            minAnalog = vMinAnalog;
                        if (vMaxAnalog > maxAnalog)
                            maxAnalog = vMaxAnalog;

                        minMarker = minMarker & vMinMarker;
                        maxMarker = maxMarker | vMaxMarker;
                    }
                    if (++minMaxAdded == divisor)
                    {
                        minMax[offsetInMinMaxParam, 0] = minAnalog | minMarker;
                        minMax[offsetInMinMaxParam, 1] = maxAnalog | maxMarker;
                        offsetInMinMaxParam++;
                        minMaxAdded = 0;
                    }
                    sourceCount--;
                    pos++;
                }
                if (minMaxAdded != 0)
                {
                    minMax[offsetInMinMaxParam, 0] = minAnalog | minMarker;
                    minMax[offsetInMinMaxParam, 1] = maxAnalog | maxMarker;
                }
                DataSet.Unload();
            }
        }
    }
}
