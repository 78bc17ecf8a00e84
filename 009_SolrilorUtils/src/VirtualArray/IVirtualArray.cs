namespace Solrilor.Utils.VirtualArray
{
    /// <summary>
    /// A one-dimensional array indexed by long, whose data may be paged in from secondary storage.
    /// </summary>
    /// <typeparam name="T">Type of the elements.</typeparam>
    public interface IVirtualArray<T>
    {
        T this[long index] { get; set; }

        long LowerBound { get; }

        long UpperBound { get; }

        long Length { get; }

        bool IsReadOnly { get; }

        IVirtualArray<T> Slice(long startIndex, long length);

        IVirtualArray<T> ZeroBasedSlice(long startIndex, long length);

        IVirtualArray<T> AsReadOnly();
    }

    /// <summary>
    /// Source of the buffers a VirtualArrayWithBackingStore pages in.
    /// </summary>
    /// <typeparam name="T">Type of the elements.</typeparam>
    public interface IVirtualArrayBackingStore<T>
    {
        long Length { get; }

        bool IsReadOnly { get; }

        /// <summary>
        /// Returns a buffer that contains the element at index.
        /// </summary>
        VirtualArrayBuffer<T> GetBuffer(long index);
    }

    /// <summary>
    /// Sequential source of blocks of elements.
    /// </summary>
    public interface IArrayBlockReader<T>
    {
        /// <summary>
        /// Copies up to count elements into buffer starting at start and returns how many were
        /// copied; 0 means the end of the data.
        /// </summary>
        int Read(T[] buffer, int start, int count);
    }

    /// <summary>
    /// Sequential block source that knows how many elements it holds in total.
    /// </summary>
    public interface IArrayBlockReaderLength<T> : IArrayBlockReader<T>
    {
        long GetLength();
    }

    /// <summary>
    /// Sequential sink for blocks of elements.
    /// </summary>
    public interface IArrayBlockWriter<T>
    {
        void Write(T[] buffer, int offset, int count);
    }

    /// <summary>
    /// What a BufferedForEach callback does with the buffer data.
    /// </summary>
    public enum BufferAccess
    {
        /// <summary>The callback only reads; the buffer stays unmodified.</summary>
        ReadOnly,
        /// <summary>The callback reads and writes; the buffer is marked as modified.</summary>
        ReadWrite,
    }

    /// <summary>
    /// Order in which BufferedForEach hands the segments of a range to its callback.
    /// </summary>
    public enum BufferedForEachDirection
    {
        DontCare,
        Ascending,
        Descending,
    }

    /// <summary>
    /// Called by BufferedForEach once for each contiguous segment of the range.
    /// </summary>
    public delegate void BufferedForEachCallback<T>(BufferedForEachArgs<T> args);

    /// <summary>
    /// One contiguous segment of a virtual array: the elements Buffer[First] to Buffer[Last].
    /// </summary>
    /// <typeparam name="T">Type of the elements.</typeparam>
    public sealed class BufferedForEachArgs<T>
    {
        private readonly T[] _buffer;
        private readonly int _first;
        private readonly int _last;
        private long _virtualIndexOffset;

        internal BufferedForEachArgs(T[] buffer, int first, int last, long virtualIndexOffset)
        {
            _buffer = buffer;
            _first = first;
            _last = last;
            _virtualIndexOffset = virtualIndexOffset;
        }

        /// <summary>
        /// The buffer's array. It must not be kept beyond the callback.
        /// </summary>
        public T[] Buffer
        {
            get { return _buffer; }
        }

        public int First
        {
            get { return _first; }
        }

        public int Last
        {
            get { return _last; }
        }

        public int Count
        {
            get { return _last - _first + 1; }
        }

        /// <summary>
        /// Virtual array index of the element at bufferIndex of Buffer.
        /// </summary>
        public long BufferToVirtualIndex(int bufferIndex)
        {
            return bufferIndex + _virtualIndexOffset;
        }

        internal void AdjustVirtualIndexOffset(long adjustment)
        {
            _virtualIndexOffset += adjustment;
        }
    }
}
