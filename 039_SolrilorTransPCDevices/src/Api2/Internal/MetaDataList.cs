/*
 * Holds block metadata as a list with two parts: everything added so far, and a published,
 * time-sorted prefix whose length is Count. Add and AddRange append entries and keep a running
 * total of block lengths, while SetBlockZero stores a pending replacement for the first block.
 * MakeChangesPublic sorts the new tail by trigger time, installs the pending block zero and raises
 * NewData. Only after that do Count, CopyTo and enumeration see the new entries. A lock object
 * guards the list, and Clear bumps a version that enumerators check.
 */
using Solrilor.TpcAccess.Enumerations;
using Solrilor.Utils.Collections;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solrilor.TransPC.Devices.Api2.Internal
{
    internal class MetaDataList : IList<TMetaData>
    {
        /// <summary>
        /// Length of the published prefix; entries at and beyond it are stored but neither sorted
        /// nor visible through Count.
        /// </summary>
        private int _sortedCount;

        /// <summary>
        /// Changed only by Clear; enumerators created before a Clear throw on their next use.
        /// </summary>
        private int _version;

        /// <summary>
        /// Pending block zero set by SetBlockZero; the next MakeChangesPublic moves it into
        /// position 0 and sets this back to null.
        /// </summary>
        private TMetaData _blockZero;

        private long _totalBlockLength;

        /// <summary>
        /// Length of the most recent block zero, added to TotalBlockLength outside Scope mode.
        /// </summary>
        private long _lastBlockZeroLength;

        private TransPCSystem _system;

        private int _clusterNr;

        private bool _HasNewData;

        internal readonly object _lockObject = new object();

        private ListWithEvents<TMetaData> _metaDataList = new ListWithEvents<TMetaData>();

        public MetaDataList(TransPCSystem system, int clusterNr)
        {
            this._system = system;
            this._clusterNr = clusterNr;
        }

        TMetaData IList<TMetaData>.this[int index]
        {
            get
            {
                lock (this._lockObject)
                {
                    if (index < 0 || index >= this._metaDataList.Count)
                    {
                        return null;
                    }
                    else
                    {
                        return this._metaDataList[index];
                    }
                }
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns null instead of throwing for an index outside the stored entries. The range
        /// checked is the internal count, so unpublished entries can be read too.
        /// </summary>
        public TMetaData this[int index]
        {
            get
            {
                lock (this._lockObject)
                {
                    if (index < 0 || index >= this._metaDataList.Count)
                    {
                        return null;
                    }
                    else
                    {
                        return this._metaDataList[index];
                    }
                }
            }
        }

        /// <summary>
        /// Running total plus the latest block-zero length, unless the first board of the cluster
        /// is in Scope mode, where only the running total counts. Example: a total of 1000 and
        /// block zero of 200 give 1200, or 1000 in Scope.
        /// </summary>
        public long TotalBlockLength
        {
            get
            {
                long tbl = this._totalBlockLength + this._lastBlockZeroLength;
                if (this._system != null)
                {
                    IList<Board> boards = this._system.GetBoardsWithClusterNr(this._clusterNr);
                    if (boards != null && boards.Count > 0 && boards[0].TimeBaseSettings.TimeBaseMode == TimeBaseMode.Scope)
                    {
                        tbl = this._totalBlockLength;
                    }
                }
                return tbl;
            }
        }

        public ListWithEvents<TMetaData> MetaData
        {
            get
            {
                return this._metaDataList;
            }
        }

        public event EventHandler NewData;

        private void OnNewData()
        {
            if (NewData != null)
            {
                NewData(this, EventArgs.Empty);
            }
        }

        public bool HasNewData
        {
            get
            {
                return this._HasNewData;
            }
            set
            {
                this._HasNewData = value;
            }
        }

        /// <summary>
        /// Number of all stored entries, published or not; Count gives only the published ones.
        /// </summary>
        public int InternalCount
        {
            get
            {
                lock (this._lockObject)
                {
                    return this._metaDataList.Count;
                }
            }
        }

        public int Count
        {
            get
            {
                lock (this._lockObject)
                {
                    return this._sortedCount;
                }
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        internal int Version
        {
            get
            {
                return this._version;
            }
        }

        /// <summary>
        /// The entry's length is counted according to the system's previous time base mode, and the
        /// entry stays unpublished until MakeChangesPublic.
        /// </summary>
        public void Add(TMetaData m)
        {
            lock (this._lockObject)
            {
                TimeBaseMode previousMode = this._system.GetPreviousTimeBaseMode();
                this.IncrementTotalBlockLength(previousMode, m);

                this._metaDataList.Add(m);
            }
        }

        public void AddRange(IEnumerable<TMetaData> m)
        {
            lock (this._lockObject)
            {
                TimeBaseMode previousMode = this._system.GetPreviousTimeBaseMode();
                foreach (TMetaData meta in m)
                {
                    this.IncrementTotalBlockLength(previousMode, meta);
                }

                // m is enumerated twice, once for lengths and once for adding, so it must yield
                // the same items both times.
                this._metaDataList.AddRange(m);
            }
        }

        /// <summary>
        /// Decides whether a block's length joins the running total. Event recorder and plain
        /// segmentation modes always add it. GPS segmentation modes skip block 0 while recording is
        /// active, and every other mode adds only when recording is not active.
        /// </summary>
        private void IncrementTotalBlockLength(TimeBaseMode mode, TMetaData meta)
        {
            switch (mode)
            {
                case TimeBaseMode.EventRecorder:
                case TimeBaseMode.ZBSegmentationScope:
                case TimeBaseMode.ZBSegmentationEventRecorder:
                    this._totalBlockLength += meta.BlockLength;
                    break;
                case TimeBaseMode.ZBSegmentationGPSEventRecorder:
                case TimeBaseMode.ZBSegmentationGPSScope:
                    if (meta.InternalBlockNr != 0 || !this._system.Status.IsRecordingActive)
                    {
                        this._totalBlockLength += meta.BlockLength;
                    }
                    break;
                default:
                    if (!this._system.Status.IsRecordingActive)
                    {
                        this._totalBlockLength += meta.BlockLength;
                    }
                    break;
            }
        }

        /// <summary>
        /// Bumps the version so open enumerators fail; the pending block zero and its recorded
        /// length are not reset.
        /// </summary>
        public void Clear()
        {
            lock (this._lockObject)
            {
                this._metaDataList.Clear();
                this._totalBlockLength = 0;
                this._sortedCount = 0;
                this._version++;
            }
        }

        /// <summary>
        /// Returns true when the new block zero differs in length or growing flag from the pending
        /// one or, with nothing pending, from the current first entry. An empty list always gives
        /// true. The value is only stored here and is applied by the next MakeChangesPublic.
        /// </summary>
        public bool SetBlockZero(TMetaData MetaData)
        {
            lock (this._lockObject)
            {
                if (this._blockZero != null)
                {
                    bool val = this._blockZero.BlockLength != MetaData.BlockLength || this._blockZero.IsGrowing != MetaData.IsGrowing;
                    this._blockZero = MetaData;
                    this._lastBlockZeroLength = this._blockZero.BlockLength;
                    return val;
                }
                if (this._metaDataList.Count == 0)
                {
                    this._blockZero = MetaData;
                    this._lastBlockZeroLength = this._blockZero.BlockLength;
                    return true;
                }
                this._blockZero = MetaData;
                this._lastBlockZeroLength = this._blockZero.BlockLength;
                return this._metaDataList[0].BlockLength != MetaData.BlockLength || this._metaDataList[0].IsGrowing != MetaData.IsGrowing;
            }
        }

        public bool MakeChangesPublic()
        {
            bool dataChanged;
            lock (this._lockObject)
            {
                // A pending block zero counts as a change even when no entries were added.
                dataChanged = (this._metaDataList.Count > this._sortedCount) || (this._blockZero != null);
                if (dataChanged)
                {
                    this.SortNewBlocks();
                    this.UpdateBlockZero();
                }
            }
            // The event is raised after the lock has been released.
            if (dataChanged)
            {
                this.OnNewData();
                this.HasNewData = dataChanged;
            }
            return dataChanged;
        }

        public int IndexOf(TMetaData item)
        {
            lock (this._lockObject)
            {
                return this._metaDataList.IndexOf(item);
            }
        }

        void IList<TMetaData>.Insert(int index, TMetaData item)
        {
            throw new NotSupportedException();
        }

        void IList<TMetaData>.RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public bool Contains(TMetaData item)
        {
            lock (this._lockObject)
            {
                return this._metaDataList.Contains(item);
            }
        }

        /// <summary>
        /// Copies only the published prefix; the array needs room for Count entries starting at
        /// arrayIndex.
        /// </summary>
        public void CopyTo(TMetaData[] array, int arrayIndex)
        {
            lock (this._lockObject)
            {
                for (int i = 0; i < this._sortedCount; i++)
                {
                    array[arrayIndex + i] = this._metaDataList[i];
                }
            }
        }

        bool ICollection<TMetaData>.Remove(TMetaData item)
        {
            throw new NotSupportedException();
        }

        public IEnumerator<TMetaData> GetEnumerator()
        {
            return new MetaDataListEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new MetaDataListEnumerator(this);
        }

        /// <summary>
        /// Sorts only as much as needed. It finds the smallest trigger time among the new entries,
        /// walks back through the sorted prefix to the first entry later than it, and sorts from
        /// there to the end. Example: sorted times 1,3,5 and new times 4,2 give a minimum of 2, the
        /// start moves to index 1, and sorting indices 1 to 4 yields 1,2,3,4,5.
        /// </summary>
        private void SortNewBlocks()
        {
            if (this._metaDataList.Count > this._sortedCount)
            {
                double minTime = double.PositiveInfinity;
                for (int i = this._sortedCount; i < this._metaDataList.Count; i++)
                {
                    minTime = Math.Min(minTime, this._metaDataList[i].TriggerTimeSeconds);
                }

                int from;
                for (from = this._sortedCount - 1; from >= 0; from--)
                {
                    if (this._metaDataList[from].TriggerTimeSeconds <= minTime)
                    {
                        break;
                    }
                }
                from++;
                this.QuickSort(from, this._metaDataList.Count - 1);
                this._sortedCount = this._metaDataList.Count;
            }
        }

        /// <summary>
        /// In-place quicksort by TriggerTimeSeconds with the middle element as pivot. It recurses
        /// into the smaller part and loops on the larger one, which keeps the stack depth
        /// logarithmic. Entries with equal times may change order.
        /// </summary>
        private void QuickSort(int l, int r)
        {
            do
            {
                int icount = l;
                int jcount = r;
                int i = (l + r) / 2; // middle position
                double pivot = this._metaDataList[i].TriggerTimeSeconds;
                do
                {
                    while (this._metaDataList[icount].TriggerTimeSeconds < pivot)
                    {
                        icount++;
                    }
                    while (this._metaDataList[jcount].TriggerTimeSeconds > pivot)
                    {
                        jcount--;
                    }
                    if (icount <= jcount)
                    {
                        TMetaData tmp = this._metaDataList[icount];
                        this._metaDataList[icount] = this._metaDataList[jcount];
                        this._metaDataList[jcount] = tmp;
                        icount++;
                        jcount--;
                    }
                } while (icount <= jcount);

                if (jcount - l < r - icount)
                {
                    if (l < jcount)
                    {
                        this.QuickSort(l, jcount);
                    }
                    l = icount;
                }
                else
                {
                    if (icount < r)
                    {
                        this.QuickSort(icount, r);
                    }
                    r = jcount;
                }
            }
            while (l < r);
        }

        /// <summary>
        /// Runs after sorting, so the pending block zero overwrites whichever entry ended up at
        /// position 0, or becomes the only entry when the list is empty.
        /// </summary>
        private void UpdateBlockZero()
        {
            if (this._blockZero != null)
            {
                if (this._metaDataList.Count == 0)
                {
                    this._metaDataList.Add(this._blockZero);
                }
                else
                {
                    this._metaDataList[0] = this._blockZero;
                }
                this._blockZero = null;
            }
        }

        /// <summary>
        /// Walks the entries published when the enumerator was created; entries published later are
        /// not visited, and a Clear in between makes MoveNext and Current throw.
        /// </summary>
        private class MetaDataListEnumerator : IEnumerator<TMetaData>
        {
            private int index;


            private MetaDataList pq;


            private int size;


            private int version;

            public MetaDataListEnumerator(MetaDataList pq)
            {
                this.pq = pq;
                this.size = pq.Count;
                Reset();
            }

            object System.Collections.IEnumerator.Current
            {
                get
                {
                    return this.Current;
                }
            }

            public TMetaData Current
            {
                get
                {
                    this.CheckVersion();
                    return this.pq[this.index];
                }
            }

            public void Dispose()
            {
            }

            public void Reset()
            {
                this.index = -1;
                this.version = this.pq._version;
            }

            public bool MoveNext()
            {
                this.CheckVersion();
                // Stops at the size captured at creation; a size of 3 yields indices 0, 1 and 2.
                if (this.index + 1 == this.size)
                {
                    return false;
                }
                this.index++;
                return true;
            }

            private void CheckVersion()
            {
                if (this.version != this.pq._version)
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }
}
