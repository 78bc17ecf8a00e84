/*
 * Keeps recorded raw integer samples in memory as fixed-size pages, keyed by input, block number
 * and page number, on top of the cache base class with a byte budget. One shared instance is
 * created at type load. It empties itself when the system holder reports a new measurement, a
 * system change or changed hardware, and when new data arrives while the first board runs in
 * SW_PATTERN time base mode. Callers ask GetRawDataBuffer for the page holding a sample index. A
 * cached page that ends before that index is reread. Each clear raises CacheCleared.
 */
using System;
using System.Linq;

using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.SignalProcessing.VirtualArray;
using System.Runtime.InteropServices;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.Utils.Cache;
namespace Solrilor.DataSources
{
    public class TpcInputDataCache : CacheManager<TpcInputDataCache.PageKey, TpcInputDataCache.BufferHolder>
    {
        /// <summary>
        /// Shared instance with a budget of 10,000,000 bytes, which at 131072 bytes per full page
        /// is room for about 76 pages.
        /// </summary>
        public static TpcInputDataCache TheCache = new TpcInputDataCache(10000000);
 /// <summary>
 /// Reads and writes the shared instance's MaximumSize, so a change affects every user of TheCache.
 /// </summary>
 public static int CacheSizeInBytes
        {
            get
            {
                return TheCache.MaximumSize;
            }
            set
            {
                TheCache.MaximumSize = value;
            }
        }

        /// <summary>
        /// Private, so TheCache is the only instance; the four handlers empty it so pages read
        /// under an earlier measurement or system are not served again.
        /// </summary>
        private TpcInputDataCache(int totalMemoryInBytes)
            : base(totalMemoryInBytes)
        {
            TpcSystemHolder.NewMeasurementStarted += (b, e) => Clear();
            TpcSystemHolder.TpcSystemChanged += (b, e) => Clear();
            TpcSystemHolder.TpcSystemChanging += (b, e) => Clear();
            TpcSystemHolder.InstalledHardwareChanged += (b, e) => Clear();

            TpcSystemHolder.NewDataAvailable += TpcSystemHolder_OnNewDataAvailable;
        }

        private void TpcSystemHolder_OnNewDataAvailable(object sender, NewDataAvailableEventArgs e)
        {
            var tpcSystem = TpcSystemHolder.TheTpcSystem;
            // The chain of checks stops before indexing Devices[0] or Boards[0] when the system, a
            // device or a board is missing.
            if (tpcSystem != null && tpcSystem.Devices.Count > 0 && tpcSystem.Devices[0].Boards.Count > 0 && tpcSystem.Devices[0].Boards[0].TimeBaseSettings.TimeBaseMode == TimeBaseMode.SW_PATTERN)
            {
                Clear();
            }
        }
        public void Clear()
        {
            try
            {
                // Same mutex as page lookups, so a clear cannot interleave with a page reload; the
                // event is raised after the lock is released.
                lock (mutex)
                {
                    base.Clear();
                }
                RaiseCacheClearedEvent();
            }
            catch
            {
            }
        }
        public event EventHandler CacheCleared;
        private void RaiseCacheClearedEvent()
        {
            // Copying the delegate first means a handler removed after the null check cannot make
            // the call hit null.
            var cacheClearedL = CacheCleared;
            if (cacheClearedL != null)
            {
                cacheClearedL(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// A data index maps to page dataIndex / 32768, so index 70000 lands in page 2, covering
        /// 65536 to 98303.
        /// </summary>
        private const int pageSizeInSamples = 32768;

        
        public VirtualArrayBuffer<int> GetRawDataBuffer(Input input, int blockNr, long dataIndex)
        {
            lock (mutex)
            {
                long pageNr = dataIndex / pageSizeInSamples;
                PageKey key = new PageKey(input, blockNr, pageNr);
                BufferHolder p = GetItem(key);
                // If the page was read when the block held only 66000 samples, its last index is
                // 65999, and a request for 70000 rereads it.
                long lastIndex = GetBufferLastIndex(p);
                if (dataIndex > lastIndex)
                {
                    // Size is lowered by the old byte count and raised by the new one, so the base
                    // class total matches the replaced buffer.
                    Size -= GetItemSize(key, p);
                    p.Buffer = ReadData(key);
                   
                    Size += GetItemSize(key, p);
                }
                // The buffer can still end before dataIndex if the block has not grown far enough.
                return p.Buffer;
            }
        }
        private readonly object mutex = new object();
        
        protected override BufferHolder SwapIn(PageKey key)
        {
            VirtualArrayBuffer<int> b = ReadData(key);
            return new BufferHolder(b);
        }
        protected override void SwapOut(PageKey key, BufferHolder item)
        {
            // Nothing is written back when a page leaves the cache.
            return;
        }
        private long GetBufferLastIndex(BufferHolder b)
        {
            VirtualArrayBuffer<int> buffer = b.Buffer;
            if (buffer != null)
            {
                // An empty page at offset 65536 gives 65535, so any index in that page triggers a
                // reread.
                return buffer.StartIndex + buffer.Length - 1;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }
        protected override int GetItemSize(PageKey key, BufferHolder item)
        {
            VirtualArrayBuffer<int> b = item.Buffer;
            if (b != null)
            {
                // Bytes counted against the budget: length times 4 for int, so a full page counts
                // 131072.
                return b.BufferArray.Length * Marshal.SizeOf(typeof(int));
            }
            else
            {
                throw new InvalidOperationException();
            }
        }

        private VirtualArrayBuffer<int> ReadData(PageKey key)
        {
            RecordedDataBlock recordedBlock = key.Input.RecordedBlocks[key.BlockNr];
            long requstedOffsetInSamples = key.PageNr * pageSizeInSamples;
            // The length is capped at what remains of BlockLength. With 70000 samples, page 2
            // starts at 65536 and gets 4464; page 3 would get a negative length.
            int requestedLengthInSamples = (int)Math.Min(recordedBlock.TMetaData.BlockLength - requstedOffsetInSamples, pageSizeInSamples);
            if (requestedLengthInSamples <= 0)
            {
                int[] emptySamples = new int[0];
                // No read is made; an empty buffer placed at the page offset stands in until the
                // block grows.
                return new VirtualArrayBuffer<int>(emptySamples, requstedOffsetInSamples, 0);
            }
            int[] data = recordedBlock.GetRawData(requstedOffsetInSamples, requestedLengthInSamples);
            return new VirtualArrayBuffer<int>(data, requstedOffsetInSamples, requestedLengthInSamples);
        }
        public class PageKey : IEquatable<PageKey>
        {
            private readonly int blockNr;
            private readonly long pageNr;
            private readonly Input input;
            public PageKey(Input input, int blockNr,  long pageNr)
            {
                this.input = input;
                this.blockNr = blockNr;
                this.pageNr = pageNr;
            }
            public Input Input
            {
                get
                {
                    return input;
                }
            }
            public int BlockNr
            {
                get
                {
                    return blockNr;
                }
            }
            public long PageNr
            {
                get
                {
                    return pageNr;
                }
            }
            /// <summary>
            /// Keys match only when input, block number and page number all match.
            /// </summary>
            public bool Equals(PageKey other)
            {
                if (ReferenceEquals(this, other))
                {
                    return true;
                }
                if ((object)other == null)
                {
                    return false;
                }
                if (input != other.input)
                {
                    return false;
                }
                if (blockNr != other.blockNr)
                {
                    return false;
                }
                if (pageNr != other.pageNr)
                {
                    return false;
                }
                return true;
            }
            public override int GetHashCode()
            {
                // The parts are combined by XOR, with pageNr cut to int; equal keys still hash
                // alike because Equals checks the same fields.
                return input.GetHashCode() ^ blockNr ^ (int)pageNr;
            }
            public override bool Equals(object obj)
            {
                if (obj == null)
                {
                    return false;
                }
                if (obj.GetType() != GetType())
                {
                    return false;
                }
                return Equals((PageKey)obj);
            }
            public static bool operator ==(PageKey lhs, PageKey rhs)
            {
                // A null left side is checked first, so comparing with null does not call a method
                // on null.
                if ((object)lhs == null)
                {
                    return (object)rhs == null;
                }
                return lhs.Equals(rhs);
            }
            public static bool operator !=(PageKey lhs, PageKey rhs)
            {
                return !(lhs == rhs);
            }
        }
        /// <summary>
        /// Mutable holder, so GetRawDataBuffer can swap in a reread buffer without replacing the
        /// cache entry.
        /// </summary>
        public class BufferHolder
        {
            public VirtualArrayBuffer<int> Buffer;
            public BufferHolder(VirtualArrayBuffer<int> buffer)
            {
                Buffer = buffer;
            }
        }
    }
}
