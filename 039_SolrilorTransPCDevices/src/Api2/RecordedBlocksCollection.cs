using System;
using System.Collections;
using System.Collections.Generic;
using Solrilor.Utils.Collections;
using Solrilor.TransPC.Devices.Api2.Internal;

namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// RecordedBlocks
    /// </summary>
    public class RecordedBlocksCollection : IList<RecordedDataBlock>
    {
        #region internal IComparer implementations for blocks and doubles.

        /// <summary>
        /// Compares a block (x) against a search key (y) holding only one time. It returns 0 when
        /// the key falls within the block's span, 1 when the key lies before the block, and -1 when
        /// it lies after. So it is a range match, not a total order.
        /// </summary>
        public class BlockIndexComparer : IComparer<TMetaData>
        {
            public bool UseAbsoluteTime
            {
                get;
                set;
            }

            #region IComparer<TMetaData> Members

            public int Compare(TMetaData x, TMetaData y)
            {
                // Block start time is the trigger time minus the pre-trigger samples. Example:
                // trigger at 2.0 s, TriggerSample 1000 at 1000 Hz gives a start of 1.0 s.
                double diff1 = x.TriggerTimeSeconds - x.TriggerSample / x.SampleRateHertz;
                // The span covers first to last sample. Example: 500 samples at 1000 Hz last 0.499
                // s, so the 1.0 s start above ends at 1.499 s.
                double blockLenSeconds = (x.BlockLength-1) / x.SampleRateHertz; // note: one is subtracted, the last sample should not count (exclusive not inclusive) + fails when trigger on last sample, copy entire block fails!
                double diff2 = diff1 + blockLenSeconds;

                if (UseAbsoluteTime)
                {
                    // Absolute mode offsets the block's own StartTime; the key carries its
                    // DateTime in StartTime.
                    DateTime t1 = x.StartTime.AddSeconds(diff1);
                    DateTime t2 = x.StartTime.AddSeconds(diff2);

                    DateTime time = y.StartTime;
                    if (t1 <= time && t2 >= time)
                        return 0;
                    if (time < t1)
                        return 1;
                    return -1;
                }
                else
                {
                    double time = y.TriggerTimeSeconds;
                    if (diff1 <= time && diff2 >= time)
                        return 0;
                    if (time < diff1)
                        return 1;
                    return -1;
                }

            }
            #endregion
        }

        #endregion


        #region IEnumerable Members
        /// <summary>
        /// Fail-fast enumerator: any change of the metadata list version after creation makes Reset
        /// and MoveNext throw.
        /// </summary>
        private class Enumerator : IEnumerator<RecordedDataBlock>
        {

            #region ctors
            public Enumerator(RecordedBlocksCollection RecordedBlocksList)
            {
                this._RecordedBlocksList = RecordedBlocksList;
                this._version = RecordedBlocksList._MetaDataList.Version;
                Reset();
            }
            #endregion

            #region IEnumerator Members
            public void Dispose()
            {
            }

            public void Reset()
            {
                checkVersion();
                _index = -1;
                _CurrentValid = false;
            }

            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public RecordedDataBlock Current
            {
                get
                {
                    if (_CurrentValid == false)
                        throw new InvalidOperationException();
                    return _current;
                }
            }

            public bool MoveNext()
            {
                checkVersion();
                // Stops when the next index would equal Count; Count is re-read each step, so
                // blocks added without a version change are still visited.
                _CurrentValid = ((_index + 1) != _RecordedBlocksList.Count);
                if (_CurrentValid)
                {
                    ++_index;
                    _current = _RecordedBlocksList[_index];
                }
                return _CurrentValid;
            }
            #endregion

            #region private stuff
            private int _index;
            private RecordedBlocksCollection _RecordedBlocksList;
            private int _version;
            private RecordedDataBlock _current;
            private bool _CurrentValid;

            private void checkVersion()
            {
                if (_version != _RecordedBlocksList._MetaDataList.Version)
                        throw new InvalidOperationException();
            }
            #endregion
        }
        #endregion

        #region class parts
        Input _input;
        List<RecordedDataBlock> _recordedBlocks = new List<RecordedDataBlock>();
        Internal.MetaDataList _MetaDataList;


        /// <summary>
        /// Constructs a new SecordedBlockColection object
        /// </summary>
        internal RecordedBlocksCollection(Input input, MetaDataList metaDataList)
        {
            _input = input;
            _MetaDataList = metaDataList;
            // The block list only grows: inserts are mirrored and any other change type is
            // ignored, so removals or clears on the metadata leave stale blocks here. Copying
            // and subscribing hold the list's lock, so no block added meanwhile is missed.
            lock (_MetaDataList._lockObject)
            {
                _MetaDataList.MetaData.SuspendableListChanged += MetaData_ListChanged;
                if (_MetaDataList.MetaData.Count > 0)
                {
                    for (int i = 0; i < _MetaDataList.MetaData.Count; i++)
                        _recordedBlocks.Add(new RecordedDataBlock(_input, i, _MetaDataList));
                }
            }
        }

        private void MetaData_ListChanged(object sender, Utils.Collections.ListChangedEventArgs<TMetaData> e)
        {
            switch (e.ChangeType)
            {
                case ChangeType.Inserted:
                case ChangeType.AddItem:
                    _recordedBlocks.Add(new RecordedDataBlock(_input, e.Index, _MetaDataList));
                    break;

                case ChangeType.InsertItemRange:
                case ChangeType.AddItemRange:
                    ItemEventArgs<TMetaData> itemArgs = e;
                    for (int i = 0; i < itemArgs.Items.Length; i++)
                    {
                        // Indices are taken from the event, so blocks are appended in the order
                        // the events arrive, which is assumed to match metadata order.
                        _recordedBlocks.Add(new RecordedDataBlock(_input, itemArgs.Index + i, _MetaDataList));
                    }
                    break;
            }
        }

        /// <summary>
        /// The total block length of the recorded blocks.
        /// </summary>
        public long TotalBlockLength
        {
            get
            {
                if (_MetaDataList == null)
                    return 0;
                return _MetaDataList.TotalBlockLength;
            }
        }

        /// <summary>
        /// Get a list of block indexes ranging from start to end (time in seconds).
        /// if start or end are outside [mintime,maxtime], limits the output blocks list to existing ones
        /// </summary>
        /// <param name="start">Start time (seconds)</param>
        /// <param name="end">End time (seconds)</param>
        /// <param name="blockStart">Index of first block (out)</param>
        /// <param name="blockEnd">Index of last block (out)</param>
        public void FindBlockIndexesInRange(double start, double end, out int blockStart, out int blockEnd)
        {
            // with a single block there is nothing to search.
            if (_MetaDataList.Count == 1)
            {
                // With one block the time range is not checked; the single block is returned even
                // for times outside it. An empty list falls through to the search.
                blockStart = 0;
                blockEnd = 0;
                return;
            }

            // search the out of range values for the supplied time.
            TMetaData s = new TMetaData();
            s.TriggerTimeSeconds = start;
            TMetaData endKey = new TMetaData();
            endKey.TriggerTimeSeconds = end;
            BlockIndexComparer comparer = new BlockIndexComparer();
            comparer.UseAbsoluteTime = false;
            BinarySearchResult startResult;
            blockStart = _MetaDataList.BinarySearch(s, comparer, out startResult);
            BinarySearchResult endResult;
            blockEnd = _MetaDataList.BinarySearch(endKey, comparer, out endResult);

            // These are no simple data points and need to include the rest of the data
            // so if the block start is in the middle of a block
            if (startResult == BinarySearchResult.Between)
                blockStart = blockStart + 1;

            // if the block is below range just start from zero
            if (startResult == BinarySearchResult.Before)
                blockStart = 0;

            // if the block is after range the index needs to be moved to lastbloc
            if (endResult == BinarySearchResult.After)
                blockEnd = _MetaDataList.Count - 1;
        }

        /// <summary>
        /// Get a list of block indexes ranging from start to end
        /// if start or end are outside [mindate,maxdate], limits the output blocks list to existing ones
        /// </summary>
        /// <param name="start">Start time (DateTime)</param>
        /// <param name="end">End time (DateTime)</param>
        /// <param name="blockStart">Index of first block (out)</param>
        /// <param name="blockEnd">Index of last block (out)</param>
        public void FindBlockIndexesInRange(DateTime start, DateTime end, out int blockStart, out int blockEnd)
        {
            // with a single block there is nothing to search.
            if (_MetaDataList.Count == 1)
            {
                blockStart = 0;
                blockEnd = 0;
                return;
            }

            // search the out of range values for the supplied time.
            TMetaData s = new TMetaData();
            s.StartTime = start;
            TMetaData endKey = new TMetaData();
            endKey.StartTime = end;
            BlockIndexComparer comparer = new BlockIndexComparer();
            comparer.UseAbsoluteTime = true;
            BinarySearchResult startResult;
            blockStart = _MetaDataList.BinarySearch(s, comparer, out startResult);
            BinarySearchResult endResult;
            blockEnd = _MetaDataList.BinarySearch(endKey, comparer, out endResult);

            // if the block start is out of range just start from zero
            if (startResult == BinarySearchResult.Before)
                blockStart = 0;

            // if the block is after range the index needs to be moved to lastbloc
            if (endResult == BinarySearchResult.After)
                blockEnd = _MetaDataList.Count - 1;
        }

        /// <summary>
        /// Gets the shortest time and the longest time of the blocks.
        /// </summary>
        /// <param name="min">output from the lower value of the block</param>
        /// <param name="max">output from the higher value of the block</param>
        public void GetTimeRange(out double min, out double max)
        {
            min = double.NaN;
            max = double.NaN;
            try
            {
                int count = Count;
                if (count == 0)
                {
                    return;
                }

                TMetaData tmetadata;
                double globalStart = this[0].TMetaData.TriggerTimeSeconds;
                // The offset is forced to zero, so the times returned are the raw block times; the
                // read on the line before only has to succeed.
                globalStart = 0.0;
                tmetadata = this[0].TMetaData;
                min =
                    +(-(tmetadata.TriggerSample / tmetadata.SampleRateHertz)
                    + tmetadata.TriggerTimeSeconds)
                    - globalStart;
                // Uses the full BlockLength here, unlike the comparer which subtracts one sample.
                // Example: a start of 1.0 s with 500 samples at 1000 Hz ends at 1.5 s.
                max = min + tmetadata.BlockLength / tmetadata.SampleRateHertz;

                // Only the first, second and last blocks are inspected, which assumes the extremes
                // lie among them.
                if (count > 1)
                {
                    tmetadata = this[1].TMetaData;
                    double min2 =
                        (-(tmetadata.TriggerSample / tmetadata.SampleRateHertz)
                        + tmetadata.TriggerTimeSeconds)
                        - globalStart;
                    double max2 = min2 + tmetadata.BlockLength / tmetadata.SampleRateHertz;
                    min = Math.Min(min, min2);
                    max = Math.Max(max, max2);
                }

                if (count > 2)
                {
                    tmetadata = this[count - 1].TMetaData;
                    double min2 = (-(tmetadata.TriggerSample / tmetadata.SampleRateHertz)
                                        + tmetadata.TriggerTimeSeconds)
                                        - globalStart;
                    double max2 = min2 + tmetadata.BlockLength / tmetadata.SampleRateHertz;
                    min = Math.Min(min, min2);
                    max = Math.Max(max, max2);
                }
            }
            catch (TransPCException)
            {
            }
        }
        #endregion

        #region IList<RecordedDataBlock> Members


        int IList<RecordedDataBlock>.IndexOf(RecordedDataBlock item)
        {
            throw new NotSupportedException();
        }

        void IList<RecordedDataBlock>.Insert(int index, RecordedDataBlock item)
        {
            throw new NotSupportedException();
        }

        void IList<RecordedDataBlock>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        RecordedDataBlock IList<RecordedDataBlock>.this[int index]
        {
            get
            {
                return _recordedBlocks[index];
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        public RecordedDataBlock this[int index]
        {
            get
            {
                return _recordedBlocks[index];
            }
        }
        #endregion

        #region ICollection<RecordedDataBlock> Members

        void ICollection<RecordedDataBlock>.Add(RecordedDataBlock item)
        {
            throw new NotSupportedException();
        }

        void ICollection<RecordedDataBlock>.Clear()
        {
            throw new NotSupportedException();
        }

        bool ICollection<RecordedDataBlock>.Contains(RecordedDataBlock item)
        {
            throw new NotSupportedException();
        }

        public void CopyTo(RecordedDataBlock[] array, int arrayIndex)
        {
            // No bounds check: the array must hold Count items from arrayIndex, or an
            // IndexOutOfRangeException is thrown partway after some items are copied.
            for (int i = 0; i < Count; ++i)
                array[arrayIndex + i] = this[i];
        }

        bool ICollection<RecordedDataBlock>.Remove(RecordedDataBlock item)
        {
            throw new NotSupportedException();
        }

        public int Count
        {
            get { return _recordedBlocks.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        #endregion

        #region IEnumerable<RecordedDataBlock> Members

        public IEnumerator<RecordedDataBlock> GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new Enumerator(this);
        }

        #endregion
    }
}
