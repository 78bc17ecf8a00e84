using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Solrilor.SignalProcessing.VirtualArray.Functions;

namespace Solrilor.SignalProcessing.VirtualArray {
    /// <summary>
    /// Represents a view onto an instance of <see cref="IDataSource{T}"/>. It partially implements the interface 
    /// <see cref="ICollection{T}"/>, but it cannot alter the underlying collection and thus cannot implement it 
    /// completely. Remove, Clear and changing the item count Count are not possible.
    /// </summary>
    /// <remarks>This class is thread-safe when used for reading only, if one instance of it is not accessed from 
    /// different threads. All <see cref="VirtualArray{T}"/> instances share a buffer, which is held by the data source.</remarks>
    public class VirtualArray<T>: MarshalByRefObject, IDataSource<T>, IEnumerable<T> {

        #region Fields

        /// <summary>
        /// This object can be used to synchronize the execution of nested parallel for loops.
        /// Locked sections must not run into I/O.
        /// </summary>
        public object ParallelLock = new object();

        /// <summary>Empty (const size) read-only array.</summary>
        public static readonly VirtualArray<T> Empty = new VirtualArray<T>(new T[0]).AsReadOnly();
        private bool _fixedLength = true;

        private object _tag;

        /// <summary>A user definable object that is attached to the data (not copied on copy).</summary>
        public object Tag { get { return _tag; } set { _tag = value; } }

        private Func<bool> _abortFunc;

        private long lowerBound;
        private long length;
        private VirtualArrayBuffer<T> buffer;
        private bool readOnly;

        #endregion

        #region Constructor

        /// <summary>
        /// Wraps an array with a <see cref="VirtualArray{T}"/> class, that is used exactly like an <see cref="IDataSource{T}"/>.
        /// </summary>
        /// <param name="realArray">The array to wrap.</param>
        public VirtualArray(T[] realArray)
            : this(new ArrayWrapper<T>(realArray)) { }

        /// <summary>
        /// Wraps an array with a <see cref="VirtualArray{T}"/> class, that is used exactly like an <see cref="IDataSource{T}"/>,
        /// but with a start at a specifit index.
        /// </summary>
        /// <param name="realArray">The array to wrap.</param>
        /// <param name="lowerBound">The index to start this virtual array</param>
        public VirtualArray(T[] realArray, long lowerBound)
            : this(new ArrayWrapper<T>(realArray), lowerBound) { }

        /// <summary>
        /// Creates a new virtual array based on an existing <see cref="IDataSource{T}"/> instance.
        /// </summary>
        /// <param name="dataSource">The data source to provide data.</param>
        public VirtualArray(IDataSource<T> dataSource)
            : this(dataSource, 0) { }

        /// <summary>
        /// Creates a new virtual array based on an existing <see cref="IDataSource{T}"/> instance and a given start index.
        /// </summary>
        /// <param name="dataSource">The data source to provide data.</param>
        /// <param name="lowerBound">The index, to start this virtual array</param>
        public VirtualArray(IDataSource<T> dataSource, long lowerBound)
            : this(
                dataSource,
                dataSource.IsReadOnly,
                0,
                dataSource.Length,
                lowerBound,
                true) { }

        private VirtualArray(
            IDataSource<T> dataSource,
            bool readOnly,
            long dataLowerBound,
            long length,
            long externalLowerBound,
            bool fixedLength)
        {

            // A read-write view over a read-only source would let writes reach data that cannot be
            // stored, so it is rejected up front.
            if (dataSource.IsReadOnly && !readOnly)
                throw new ArgumentException("Data source is read-only. Cannot make a read-write VritualArray.");

            // Range is checked in data-source coordinates before any unwrapping, using the length
            // of the source as passed in.
            if (dataLowerBound < 0 || dataLowerBound + length > dataSource.Length)
                throw new ArgumentException("Specified index range exceeds data source range.");

            this.readOnly = readOnly;

            // Only the DataSource is taken from a wrapped VirtualArray; its window offset is added
            // to dataLowerBound, so the new view covers the same items as the wrapped one.
            if (dataSource is VirtualArray<T>) {
                // Don't stack this type
                dataLowerBound += ((VirtualArray<T>)dataSource).DataIndexMin;
                dataSource = ((VirtualArray<T>)dataSource).DataSource;
            }

            this.dataSource = dataSource;

            // Clears the cached buffer and resets the indexer fields before the index ranges
            // exist. SetIndexRanges then recomputes them once the ranges are known.
            InvalidateBuffer();

            SetIndexRanges(dataLowerBound, length, externalLowerBound, fixedLength);
        }

        /// <summary>
        /// Drops the cached buffer; the next access reloads it from the data source.
        /// </summary>
        internal void InvalidateBuffer() {
            buffer = null;
            UpdateAuxiliaryVariablesForIndexer();
        }

        #endregion

        #region Element functions

        /// <summary>
        /// Creates a new <see cref="VirtualArray{T}"/> whose blocks are computed from the blocks of another virtual array.
        /// </summary>
        /// <param name="a">The source virtual array.</param>
        /// <param name="function">The function applied to each block.</param>
        public static VirtualArray<T> Unary(VirtualArray<T> a, ElementwiseFunction<T>.BlockUnaryFunction function) {
            // The computed view keeps the source's LowerBound, so equal indices address
            // corresponding items.
            return new VirtualArray<T>(new ElementwiseFunction<T>(a, function), a.LowerBound);
        }

        /// <summary>
        /// Creates a new <see cref="VirtualArray{T}"/> whose blocks are computed from the blocks of a virtual array of another type.
        /// </summary>
        /// <param name="a">The source virtual array.</param>
        /// <param name="function">The function applied to each block.</param>
        public static VirtualArray<T> Unary<TIn>(VirtualArray<TIn> a, ElementwiseFunction<T, TIn>.BlockUnaryFunction function) {
            return new VirtualArray<T>(new ElementwiseFunction<T, TIn>(a, function), a.LowerBound);
        }

        /// <summary>
        /// Creates a new <see cref="VirtualArray{T}"/> whose blocks are computed pairwise from the blocks of two virtual arrays.
        /// </summary>
        /// <param name="a">The first source virtual array.</param>
        /// <param name="b">The second source virtual array.</param>
        /// <param name="function">The function applied to each pair of blocks.</param>
        public static VirtualArray<T> Binary(VirtualArray<T> a, VirtualArray<T> b, PairwiseElementFunction<T>.BlockBinaryFunction function) {
            // The result takes its index range from a only. How b is aligned to a is decided by
            // PairwiseElementFunction.
            return new VirtualArray<T>(new PairwiseElementFunction<T>(a, b, function), a.LowerBound);
        }

        /// <summary>
        /// Creates a new <see cref="VirtualArray{T}"/> whose items are computed from the items of another virtual array.
        /// </summary>
        /// <param name="a">The source virtual array.</param>
        /// <param name="iterator">The function applied to each item.</param>
        public static VirtualArray<T> Unary(VirtualArray<T> a, Func<T, T> iterator) {
            return new VirtualArray<T>(new ElementwiseFunction<T>(a,
                delegate(T[] data, int count) {
                    // The loop runs over the whole block array rather than count, so the function
                    // is applied to every slot the block holds.
                    for (var i = 0; i < data.Length; i++)
                        data[i] = iterator(data[i]);
                }), a.LowerBound);
        }

        /// <summary>
        /// Creates a new <see cref="VirtualArray{T}"/> whose items are computed pairwise from the items of two virtual arrays.
        /// </summary>
        /// <param name="a">The first source virtual array.</param>
        /// <param name="b">The second source virtual array.</param>
        /// <param name="iterator">The function applied to each pair of items.</param>
        public static VirtualArray<T> Binary(VirtualArray<T> a, VirtualArray<T> b, Func<T, T, T> iterator) {
            return new VirtualArray<T>(new PairwiseElementFunction<T>(a, b,
                delegate(T[] dataFirst, T[] dataSecond, T[] result, int count) {
                    // Iterates over dataFirst.Length instead of count, so the second and result
                    // arrays must be at least as long as the first.
                    for (var i = 0; i < dataFirst.Length; i++)
                        result[i] = iterator(dataFirst[i], dataSecond[i]);
                }), a.LowerBound);
        }

        #endregion

        #region Operators

        /// <summary>
        /// Allows to use an array in operations were <see cref="VirtualArray{T}"/> is expected.
        /// </summary>
        /// <param name="array">The array to convert to a virtual array.</param>
        public static implicit operator VirtualArray<T>(T[] array) {
            return new VirtualArray<T>(array);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Accesses the underlying <see cref="IDataSource{T}"/>.
        /// </summary>
        public IDataSource<T> DataSource {
            get { return dataSource; }
        }

        /// <summary>
        /// Returns <c>true</c> if the <see cref="VirtualArray{T}"/> is read-only. 
        /// </summary>
        public bool IsReadOnly {
            get { return readOnly; }
        }

        /// <summary>
        /// Returns the index of the first element.
        /// </summary>
        public long LowerBound {
            get {
                // lowerBound is in data-source coordinates, and subtracting externToIntern
                // converts it back to the caller's index space.
                return lowerBound - externToIntern;
            }
        }

        /// <summary>
        /// Returns the index of the last element.
        /// </summary>
        public long UpperBound {
            get {
                return LowerBound + Length - 1;
            }
        }

        /// <summary>
        /// Returns the length of the collection.
        /// </summary>
        public long Length {
            get {
                // When the length is not fixed the view follows the data source length. Note that
                // lowerBound, DataIndexMax and CheckIndex still mix in the stored window.
                if (_fixedLength)
                    return length;
                else
                    return DataSource.Length;
            }
        }

        /// <summary>
        /// If true, extending beyond UpperBound or LowerDound while writing causes an exception. Otherwise extending is allowed.
        /// </summary>
        public bool FixedLength {
            get {
                return _fixedLength;
            }
            set {
                _fixedLength = value;
                // The flag is passed on to the shared data source, so it affects every view over
                // that source, not just this one.
                dataSource.FixedLength = value;
            }
        }

        /// <summary>
        /// Accesses the item at the given index. If the index is out of range, an <see cref="ArgumentOutOfRangeException"/>
        /// is thrown.
        /// </summary>
        /// <param name="index">The index of the item.</param>
        public T this[long index] {
            get {
                // Fast path: externToBuffer folds the window offset and the buffer start into one
                // addition, so a hit on the cached buffer costs a single range check. Example:
                // externToIntern 100, buffer.StartIndex 1024 gives externToBuffer -924, and
                // external index 930 maps to bufferArray[6].
                var i = index + externToBuffer;
                // bufferEndRead is -1 when no valid buffer is cached, so this test fails and
                // GetItem loads one. Reading past the cached block falls through the same way.
                if (bufferStart <= i && i <= bufferEndRead)
                    return bufferArray[i];
                else
                    return GetItem(index);
            }
            set {
                var i = index + externToBuffer;
                // bufferEndWrite stays below bufferStart until the buffer is known to be Modified,
                // so the first write always goes through SetItem. SetItem marks the buffer
                // Modified and widens the write window; later writes then take this fast path.
                if (bufferStart <= i && i <= bufferEndWrite)
                    bufferArray[i] = value;
                else
                    SetItem(index, value);
            }
        }

        /// <summary>
        /// Only use this method if you are really sure it is no read-only shared buffer!
        /// To grant safety for other <see cref="VirtualArray{T}"/> instances, read-only is set whenever a new <see cref="VirtualArray{T}"/> 
        /// is created. This method removes the read-only property and is useful for instance inside a filter chain to optimize the 
        /// buffer usage.
        /// </summary>
        public void RemoveReadOnly() {
            // Only the flag changes; no buffer user registration is added, because SetBuffer
            // registers users only for views that were read-write when the buffer was set.
            readOnly = false;
        }

        /// <summary>
        /// Gets access to the underlying <see cref="VirtualArrayBuffer{T}"/>.
        /// </summary>
        /// <param name="index"></param>
        /// <returns>the <see cref="VirtualArrayBuffer{T}"/> containing the specified index</returns>
        public VirtualArrayBuffer<T> GetBuffer(long index) {
            // The caller's index is shifted by the data lower bound here, while the rest of the
            // class shifts by externToIntern. The two agree only when the external lower bound is
            // 0.
            index += lowerBound;
            CheckIndex(index);
            ShouldAbort();
            var buffer = DataSource.GetBuffer(index);
            // The returned buffer's StartIndex is rebased by lowerBound so that it lines up with
            // this view. The underlying array is shared, not copied.
            if (lowerBound == 0)
                return buffer;
            else
                return new VirtualArrayBuffer<T>(buffer.BufferArray, buffer.StartIndex - lowerBound, buffer.Length);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Function that returns if the operation should be canceled. 
        /// </summary>
        public Func<bool> AbortFunction {
            get {
                // Without its own abort function, a view inherits the one from its data source, so
                // cancelling at the source cancels every view over it.
                if (_abortFunc == null && DataSource != null)
                    return DataSource.AbortFunction;
                else
                    return _abortFunc;
            }
            set {
                _abortFunc = value;
            }
        }

        private void ShouldAbort() {
            // Cancellation is reported as OperationCanceledException. Any block loop in progress
            // stops at the next buffer fetch.
            if (AbortFunction != null && AbortFunction()) {
                throw new OperationCanceledException();
            }
        }

        /// <summary>
        /// Returns a new <see cref="VirtualArray{T}"/> covering a range of this instance. If the parameters specify the whole instance, 
        /// it is returned.
        /// </summary>
        /// <param name="startIndex">the absolute start index of the sliced virtual array.</param>
        /// <param name="length">Length of the new window</param>
        public VirtualArray<T> Slice(long startIndex, long length) {
            if (length < 0)
                throw new ArgumentOutOfRangeException("length", "length must not be negative");
            // startIndex is in the caller's index space; the bound check compares against this
            // view's external range.
            if (startIndex < LowerBound || startIndex + length > LowerBound + Length)
                throw new ArgumentOutOfRangeException("length", "The requested range of the slice exceeds the range of the source");

            // The slice would cover the same window with the same indices, so the instance itself
            // is returned rather than a copy.
            if (startIndex == LowerBound && length == Length)
                return this;

            // the startIndex is absolute, but the length offset needs to be moved
            return CreateSliceCore(startIndex + externToIntern, length, startIndex, IsReadOnly);
        }

        #region Other virtual array generator methods
        /// <summary>
        /// Concatenates (joins) two or more <see cref="VirtualArray{T}"/>-s.
        /// </summary>
        /// <param name="list">The list of <see cref="VirtualArray{T}"/>-s to concatenate/join.</param>
        /// <returns></returns>
        public static VirtualArray<T> MergeVirtualArrays(List<IDataSource<T>> list) {

            var concatenation = new Concatenation<T>(list);

            return new VirtualArray<T>(concatenation);
        }
        #endregion

        /// <summary>
        /// Returns a new <see cref="VirtualArray{T}"/> covering a range of this instance. The range can start anywhere within the instance.
        /// </summary>
        /// <param name="startIndex">the start index of the sliced virtual array. 0 is the start of the current instance.</param>
        /// <param name="length">Length of the new window</param>
        public VirtualArray<T> ZeroBasedSlice(long startIndex, long length) {
            if (length < 0)
                throw new ArgumentOutOfRangeException("length", "length must not be negative");
            // The bound check uses external coordinates, the same as Slice, even though the result
            // is renumbered from 0.
            if (startIndex < LowerBound || startIndex + length > LowerBound + Length)
                throw new ArgumentOutOfRangeException("length", "The requested range of the slice exceeds the range of the source");

            // Only a view that already starts at 0 and is fully covered can be returned unchanged.
            // Otherwise the indices would not begin at 0.
            if (startIndex == 0 && LowerBound == 0 && length == Length)
                return this;

            // Same data window as Slice, but the external lower bound is 0, so the first sliced
            // item becomes index 0.
            return CreateSliceCore(startIndex + externToIntern, length, 0, IsReadOnly);
        }

        /// <summary>
        /// Checks if an index is a valid index for this virtual array.
        /// </summary>
        /// <param name="index"></param>
        public bool IsValidIndex(long index) {
            index += externToIntern;
            // Both sides are compared in data-source coordinates after shifting by externToIntern.
            // The window length is the stored one, not the live Length.
            return index >= lowerBound && !(index > lowerBound + length - 1);
        }

        /// <summary>
        /// Returns a new <see cref="VirtualArray{T}"/> with index beginning from 0, but still covering all items.
        /// </summary>
        public VirtualArray<T> AsZeroBased() {
            if (LowerBound == 0)
                return this;

            // lowerBound and length are already data-source coordinates, so they are passed
            // through unchanged, with only the external start set to 0.
            return CreateSliceCore(lowerBound, length, 0, IsReadOnly);
        }

        /// <summary>
        /// Returns the virtual array with forced <see cref="IsReadOnly"/>. If it is already read-only, the same instance is returned.
        /// </summary>
        public VirtualArray<T> AsReadOnly() {
            if (IsReadOnly)
                return this;
            else
                return CreateSliceCore(lowerBound, length, LowerBound, true);
        }

        /// <summary>
        /// Creates a new regular array and copies all data into it. Use with care, you don't want to do this for huge arrays.
        /// </summary>
        /// <returns></returns>
        public T[] ToArray() {
            // .NET arrays are indexed by int, so anything longer than Int32.MaxValue cannot be
            // copied into one.
            if (Length > Int32.MaxValue)
                throw new InvalidOperationException("The virtual array is too big to copy into a regular array.");

            var array = new T[Length];
            CopyTo(LowerBound, array, 0, Length);
            return array;
        }

        /// <summary>
        /// Copies data from one to another VirtualArray optimized for sequential access of the data.
        /// </summary>
        public static void Copy(VirtualArray<T> source, long sourceIndex,
            VirtualArray<T> destination, long destinationIndex, long count) {
            // A zero or negative count is a no-op and skips the range checks below.
            if (count <= 0) return;
            if (sourceIndex < source.LowerBound) throw new ArgumentOutOfRangeException("sourceIndex");
            if ((sourceIndex + count - 1) > source.UpperBound) throw new ArgumentOutOfRangeException("count");
            if (destinationIndex < destination.LowerBound) throw new ArgumentOutOfRangeException("destinationIndex");
            if ((destinationIndex + count - 1) > destination.UpperBound) throw new ArgumentOutOfRangeException("count");
            if (destination.IsReadOnly) throw new InvalidOperationException("Can not write to a read-only virtual array");

            // Data goes through a bounded temporary block so memory stays fixed however large
            // count is. Example: count 10000 copies three blocks of 3072 and a final one of 784.
            long blocksize = Math.Min(count, 3072);
            var block = new T[blocksize];

            while (count > 0) {
                // Shrinks the last pass to the items left, so the final partial block does not
                // read or write beyond the range.
                if (count < blocksize)
                    blocksize = count;

                source.CopyTo(sourceIndex, block, 0, blocksize);
                destination.CopyFrom(block, 0, destinationIndex, blocksize);

                sourceIndex += blocksize;
                destinationIndex += blocksize;
                count -= blocksize;
            }
        }

        /// <summary>
        /// Copies data from this to another array optimized for sequential access of the data.
        /// </summary>
        /// <param name="sourceIndex">the first source index (absolute)</param>
        /// <param name="destination">destination array</param>
        /// <param name="destinationIndex">the first destination index (not absolute, zero based)</param>
        /// <param name="count">number of values to copy</param>
        public void CopyTo(long sourceIndex, T[] destination, long destinationIndex, long count) {
            BufferedForEach(BufferAccess.ReadOnly, sourceIndex, count,
                (BufferedForEachArgs<T> args) =>
                Array.Copy(args.Buffer, args.First,
                    destination, args.BufferToVirtualIndex(args.First) - sourceIndex + destinationIndex,
                    args.Count));
        }

        /// <summary>
        /// Copies data from an array to this array optimized for sequential access of the data.
        /// </summary>
        /// <param name="source">source array</param>
        /// <param name="sourceIndex">the first source index (not absolute, zero based)</param>
        /// <param name="destinationIndex">the first destination index (absolute)</param>
        /// <param name="count">number of values to copy</param>
        public void CopyFrom(T[] source, long sourceIndex, long destinationIndex, long count) {

            // Requests ReadWrite access, so every touched buffer is flagged Modified and written
            // back, and a read-only view throws.
            BufferedForEach(BufferAccess.ReadWrite, destinationIndex, count,
                (BufferedForEachArgs<T> args) =>
                Array.Copy(source, args.BufferToVirtualIndex(args.First) - destinationIndex + sourceIndex,
                    args.Buffer, args.First, args.Count));
        }

        /// <summary>
        /// Copies the instance completely into physical memory as a regular array and wraps it into a new 
        /// <see cref="VirtualArray{T}"/> instance.
        /// </summary>
        public VirtualArray<T> Clone() {
            // Unlike ToArray there is no Int32 length check here. The copy keeps LowerBound so
            // indices stay the same, and Tag is copied by reference.
            var array = new T[Length];
            CopyTo(LowerBound, array, 0, Length);
            var clone = new VirtualArray<T>(array, LowerBound);
            clone.Tag = Tag;
            return clone;
        }

        /// <summary>
        /// Returns a new reversed (mirrored) <see cref="VirtualArray{T}"/>.
        /// </summary>
        public VirtualArray<T> Reverse() {
            var val = new ReverseDataSourceWrapper<T>(this);
            // The reversed view is read-only because the wrapper reports IsReadOnly true.
            return new VirtualArray<T>(val);
        }

        /// <summary>
        /// Fills the specified range with a constant value.
        /// </summary>
        public void FillRange(long startIndex, long count, T value) {
            BufferedForEach(BufferAccess.ReadWrite, startIndex, count,
                delegate(BufferedForEachArgs<T> args) {
                    // Last is inclusive, hence <=.
                    for (var i = args.First; i <= args.Last; i++)
                        args.Buffer[i] = value;
                });
        }

        /// <summary>
        /// Iterates over the complete <see cref="VirtualArray{T}"/> by calling a callback for each buffer-sized block of data.
        /// The callback can be called multiple times.
        /// </summary>
        /// <param name="process">The callback function to process a block. The order of calls is not guaranteed.</param>
        public void BufferedForEach(BufferedForEachCallback<T> process) {
            BufferedForEach(BufferAccess.ReadOnly, LowerBound, Length, process);
        }

        /// <summary>
        /// Iterates over the complete <see cref="VirtualArray{T}"/> by calling a callback for each buffer-sized block of data.
        /// The callback can be called multiple times.
        /// </summary>
        /// <param name="bufferAccess">Specify the access that is used for modifying the underlying <see cref="VirtualArrayBuffer{T}"/> buffers.</param>
        /// <param name="process">The callback function to process a block. The order of calls is not guaranteed.</param>
        public void BufferedForEach(BufferAccess bufferAccess, BufferedForEachCallback<T> process) {
            BufferedForEach(bufferAccess, LowerBound, Length, process);
        }

        /// <summary>
        /// Specifies a range of the array, it is processed in buffer-sized blocks.
        /// Can be used for a range inside the current virtual array (Load only).
        /// </summary>
        /// <param name="bufferAccess">Specify the access that is used for modifying the underlying <see cref="VirtualArrayBuffer{T}"/> buffers.</param>
        /// <param name="startIndex">absolute start index</param>
        /// <param name="count"> number of items to specify</param>
        /// <param name="process">The callback function to process a block. The order of calls is not guaranteed.</param>
        public void BufferedForEach(BufferAccess bufferAccess, long startIndex, long count, BufferedForEachCallback<T> process) {
            if (startIndex < LowerBound) throw new ArgumentOutOfRangeException("startIndex");
            // The count < 0 check comes after the bound test in the same condition; either one
            // throws for count. A zero count passes both checks and returns just below.
            if ((startIndex + count - 1) > UpperBound || count < 0) throw new ArgumentOutOfRangeException("count");
            // Write access on a read-only view is refused before any buffer is loaded.
            if (bufferAccess != BufferAccess.ReadOnly && IsReadOnly) throw new InvalidOperationException("Can not write to a read-only virtual array");
            if (count == 0) return;

            // With no offset the callback gets data-source indices directly and the wrapper
            // delegate is skipped.
            if (externToIntern == 0) {
                BufferedForEachCore(bufferAccess, startIndex + externToIntern, count, process);
            } else {
                IndexAdjustingBufferedForEachCoreWrapper(bufferAccess, startIndex + externToIntern, count, process);
            }
        }

        private void IndexAdjustingBufferedForEachCoreWrapper(BufferAccess bufferAccess, long startIndex, long count, BufferedForEachCallback<T> process) {
            BufferedForEachCore(bufferAccess, startIndex, count,
                delegate(BufferedForEachArgs<T> args) {
                    // The block's virtual index offset is shifted so that BufferToVirtualIndex
                    // returns the caller's external index, not the data-source index.
                    args.AdjustVirtualIndexOffset(-externToIntern);
                    process(args);
                });
        }

        /// <summary>
        /// Iterates over the complete <see cref="VirtualArray{T}"/> by calling a callback for each buffer-sized block of data. 
        /// The order and threading is handled by the .NET framework using the parallel <c>for</c> loop. The callback can be 
        /// called multiple times.
        /// </summary>
        /// <param name="process">The callback function to process a block. The order of calls is not guaranteed.</param>
        /// <param name="resultCallback">The callback is used for each result serialized by the main thread.</param>
        public void ParallelBufferedForEach(BufferedForEachCallbackResult<T> process, ResultCallback resultCallback) {
            ParallelBufferedForEach(BufferAccess.ReadOnly, LowerBound, Length, process, resultCallback);
        }

        /// <summary>
        /// Specifies a range of the array, it is processed in buffer-sized blocks.
        /// Can be used for a range inside the current virtual array (Load only).
        /// Iterates over a <see cref="VirtualArray{T}"/> by calling a callback for each buffer-sized block of data. 
        /// The order and threading is handled by the .NET framework using the parallel <c>for</c> loop. The callback can be 
        /// called multiple times. Use <see cref="ParallelLock"/> to synchronize access in nested loops.
        /// </summary>
        /// <param name="bufferAccess">Specify the access that is used for modifying the underlying <see cref="VirtualArrayBuffer{T}"/> buffers.</param>
        /// <param name="startIndex">absolute start index</param>
        /// <param name="count"> number of items to specify</param>
        /// <param name="process">The callback function to process a block. The order of calls is not guaranteed.</param>
        /// <param name="resultCallback">The callback is used for each result serialized by the main thread.</param>
        public void ParallelBufferedForEach(BufferAccess bufferAccess, long startIndex, long count, BufferedForEachCallbackResult<T> process,
                                            ResultCallback resultCallback) {
            if (startIndex < LowerBound) throw new ArgumentOutOfRangeException("startIndex");
            // The validation is the same as in BufferedForEach, so both entry points accept the
            // same ranges.
            if ((startIndex + count - 1) > UpperBound || count < 0) throw new ArgumentOutOfRangeException("count");
            if (bufferAccess != BufferAccess.ReadOnly && IsReadOnly) throw new InvalidOperationException("Can not write to a read-only virtual array");
            if (count == 0) return;

            if (externToIntern == 0) {
                ParallelBufferedForEachCore(bufferAccess, startIndex + externToIntern, count, process, resultCallback);
            } else {
                ParallelIndexAdjustingBufferedForEachCoreWrapper(bufferAccess, startIndex + externToIntern, count, process, resultCallback);
            }
        }

        private void ParallelIndexAdjustingBufferedForEachCoreWrapper(BufferAccess bufferAccess, long startIndex, long count, BufferedForEachCallbackResult<T> process, ResultCallback resultCallback) {
            ParallelBufferedForEachCore(bufferAccess, startIndex, count,
                delegate(BufferedForEachArgs<T> args) {
                    // Same index translation as the sequential wrapper. It runs on a worker thread
                    // and reads externToIntern, which is not changed during the loop.
                    args.AdjustVirtualIndexOffset(-externToIntern);
                    return process(args);
                }, resultCallback);
        }

        /// <summary>
        /// Iterates the whole range of the virtual array, returning one buffer-sized <see cref="DataBlock{T}"/> at each iteration.
        /// </summary>
        public IEnumerable<DataBlock<T>> GetBlocks() {
            return GetBlocks(LowerBound, Length, false);
        }

        /// <summary>
        /// Iterates the whole range of the virtual array, returning one buffer-sized <see cref="DataBlock{T}"/> at each iteration.
        /// </summary>
        /// <param name="reverseValues">Specify whether to iterate from the last to the first value of the virtual array.</param>
        public IEnumerable<DataBlock<T>> GetBlocks(bool reverseValues) {
            // For a reverse walk the start index is UpperBound, and the range counts down from
            // there.
            if (reverseValues)
                return GetBlocks(UpperBound, Length, reverseValues);
            else
                return GetBlocks();
        }

        /// <summary>
        /// Iterates a range of the virtual array, returning one buffer-sized <see cref="DataBlock{T}"/> at each iteration.
        /// </summary>
        /// <param name="startIndex">absolute start index</param>
        /// <param name="count">number of items to specify</param>
        /// <param name="reverseValues">Specify whether to iterate from the last to the first value of the virtual array.</param>
        public IEnumerable<DataBlock<T>> GetBlocks(long startIndex, long count, bool reverseValues) {
            if (startIndex < LowerBound) throw new ArgumentOutOfRangeException("startIndex");
            // The && binds before ||, so count < 0 throws no matter which direction is asked for.
            if (!reverseValues && (startIndex + count - 1) > UpperBound || count < 0) throw new ArgumentOutOfRangeException("count");
            if (reverseValues && (startIndex - count + 1) < LowerBound || count < 0) throw new ArgumentOutOfRangeException("count");
            if (count == 0)
                yield break;

            // From here on startIndex is in data-source coordinates; blocks get the offset taken
            // back off through buffer.StartIndex - externToIntern.
            startIndex += externToIntern;
            if (reverseValues) {
                for (long i = 0; i < count;) {
                    // Reverse mode asks for the buffer that ends at the current item. Example:
                    // CacheSize 1024 and current index 3000 give a start of 1977, clamped at 0.
                    var tmpstart = Math.Max(0, startIndex - i + 1 - dataSource.CacheSize);
                    if (buffer == null || !buffer.ContainsDataIndex(tmpstart))
                        GetBufferForIndex(tmpstart);
                    var blockFirst = 0;
                    // A full buffer is used while at least CacheSize items remain before the
                    // current index; otherwise only the items up to index 0 are used.
                    var blockLast = (startIndex - i) >= dataSource.CacheSize ? buffer.Length - 1 : (int)(startIndex - i);
                    var items = blockLast - blockFirst + 1;
                    // The shared buffer is locked while the caller holds the block, and the
                    // finally releases it even if the enumeration is abandoned.
                    buffer.Locked = true;
                    try {
                        var tmpbuffer = new T[items];
                        Array.Copy(buffer.BufferArray, tmpbuffer, tmpbuffer.Length);
                        for (var j = tmpbuffer.Length - 1; j >= 0; j--) {
                            tmpbuffer[tmpbuffer.Length - j - 1] = buffer.BufferArray[j];
                        }
                        var block = new DataBlock<T>(tmpbuffer, blockFirst, blockLast, buffer.StartIndex - externToIntern, IsReadOnly);
                        yield return block;
                        // Modified can be changed by the recipient
                        if (block.Modified)
                            buffer.Modified = true;
                    } finally {
                        buffer.Locked = false;
                    }
                    // Progress is counted in items delivered, so the next pass moves down by the
                    // size of this block.
                    i = i + blockLast - blockFirst + 1;
                }
            } else {
                // Inclusive data-source index of the last item to deliver.
                var finalEndIndex = startIndex + count - 1;
                for (long i = 0; i < count;) {
                    var index = startIndex + i;

                    if (buffer == null || !buffer.ContainsDataIndex(index))
                        GetBufferForIndex(index);

                    // The block is clipped to the requested range on both ends: the first buffer
                    // may start before startIndex, and the last may go past finalEndIndex.
                    var blockStart = Math.Max(buffer.StartIndex, startIndex);
                    var blockEnd = Math.Min(buffer.StartIndex + buffer.Length - 1, finalEndIndex);

                    var blockFirst = (int)(blockStart - buffer.StartIndex);
                    var blockLast = (int)(blockEnd - buffer.StartIndex);

                    buffer.Locked = true;
                    try {
                        // Forward blocks share the buffer array directly, so a recipient's writes
                        // land in the cached data. It must set Modified for them to be written
                        // back.
                        var block = new DataBlock<T>(buffer.BufferArray, blockFirst, blockLast, buffer.StartIndex - externToIntern, IsReadOnly);

                        yield return block;

                        // Modified can be changed by the recipient
                        if (block.Modified) buffer.Modified = true;
                    } finally {
                        buffer.Locked = false;
                    }

                    // Advances by the items in this block, so the next index falls into the
                    // following buffer.
                    i += blockLast - blockFirst + 1;
                }
            }
        }

        /// <summary>
        /// Gets a textual representation of the virtual array.
        /// </summary>
        public override string ToString() {
            if (dataSource == null)
                return String.Format("{0}[{1}..{2}]", GetType().Name, LowerBound, UpperBound);
            else
                return String.Format("{0}[{1}..{2}] on {3}[{4}..{5}]",
                    GetType().Name, LowerBound, UpperBound, dataSource, DataIndexMin, DataIndexMax);
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Sets the index ranges of this <see cref="VirtualArray{T}"/>.
        /// </summary>
        /// <param name="dataLowerBound"></param>
        /// <param name="length"></param>
        /// <param name="externalLowerBound"></param>
        /// <param name="fixedLength"></param>
        private void SetIndexRanges(long dataLowerBound, long length, long externalLowerBound, bool fixedLength) {
            this.length = length;
            this.lowerBound = dataLowerBound;
            // Offset from external (caller) indices to data-source indices. Example:
            // dataLowerBound 500 and externalLowerBound 0 give 500, so external index 3 is data
            // index 503.
            this.externToIntern = dataLowerBound - externalLowerBound;
            _fixedLength = fixedLength;
            UpdateAuxiliaryVariablesForIndexer();
        }

        /// <summary>
        /// Read-only views don't register as users of a buffer; only writable views do, presumably
        /// so that buffer holders can track writers before reuse.
        /// </summary>
        private void SetBuffer(VirtualArrayBuffer<T> buffer) {
            if (readOnly)
                this.buffer = buffer;
            else {
                // The old buffer is deregistered before the new one is registered, so this view is
                // never counted as a user of two buffers.
                if (this.buffer != null) this.buffer.RemoveUser(this);
                this.buffer = buffer;
                if (this.buffer != null) this.buffer.AddUser(this);
            }
            UpdateAuxiliaryVariablesForIndexer();
        }

        /// <summary>
        /// Return the index of the first item within the <see cref="IDataSource{T}"/>.
        /// </summary>
        public long DataIndexMin {
            get { return lowerBound; }
        }

        /// <summary>
        /// Return the index of the last item within the <see cref="IDataSource{T}"/>.
        /// </summary>
        public long DataIndexMax {
            get { return lowerBound + Length - 1; }
        }

        private VirtualArray<T> CreateSliceCore(long startIndex, long length, long newStartIndex, bool makeReadOnly) {
            // The new view starts out with this view's cached buffer, so a slice can read from it
            // right away without a new fetch.
            var va = new VirtualArray<T>(dataSource, makeReadOnly, startIndex, length, newStartIndex, true);
            va.SetBuffer(this.buffer);
            return va;
        }

        /// <summary>
        /// Specifies a range of the array, it is processed in buffer-sized blocks.
        /// Can be used for a range inside the current virtual array (Load only).
        /// </summary>
        /// <param name="bufferAccess">Specify the access that is used for modifying the underlying <see cref="VirtualArrayBuffer{T}"/> buffers.</param>
        /// <param name="startIndex">absolute start index</param>
        /// <param name="count"> number of items to specify</param>
        /// <param name="process">The callback function to process a block.</param>
        private void BufferedForEachCore(BufferAccess bufferAccess, long startIndex, long count, BufferedForEachCallback<T> process) {

            var finalEndIndex = startIndex + count - 1;

            for (long i = 0; i < count;) {
                var index = startIndex + i;

                // A new buffer is fetched only when the next index lies outside the cached one, so
                // each buffer-sized run costs one fetch.
                if (buffer == null || !buffer.ContainsDataIndex(index))
                    GetBufferForIndex(index);

                var blockStart = Math.Max(buffer.StartIndex, startIndex);
                var blockEnd = Math.Min(buffer.StartIndex + buffer.Length - 1, finalEndIndex);

                var blockFirst = (int)(blockStart - buffer.StartIndex);
                var blockLast = (int)(blockEnd - buffer.StartIndex);

                // Locked stays set while the callback runs. The finally clears it even if the
                // callback throws.
                buffer.Locked = true;
                try {
                    var args = new BufferedForEachArgs<T>(buffer.BufferArray, blockFirst, blockLast, buffer.StartIndex);
                    process(args);
                    // Any write access flags the block as Modified, whether or not the callback
                    // changed anything.
                    if (bufferAccess != BufferAccess.ReadOnly)
                        buffer.Modified = true;
                } finally {
                    buffer.Locked = false;
                }

                i += blockLast - blockFirst + 1;
            }
        }
        /// <summary>
        /// Specifies a range of the array, it is processed in buffer-sized blocks.
        /// Can be used for a range inside the current virtual array (Load only).
        /// </summary>
        /// <param name="bufferAccess">Specify the access that is used for modifying the underlying <see cref="VirtualArrayBuffer{T}"/> buffers.</param>
        /// <param name="startIndex">absolute start index</param>
        /// <param name="count"> number of items to specify</param>
        /// <param name="process">The callback function to process a block.</param>
        /// <param name="resultCallback">The callback is used for each result serialized by the main thread.</param>
        private void ParallelBufferedForEachCore(BufferAccess bufferAccess, long startIndex, long count, BufferedForEachCallbackResult<T> process, ResultCallback resultCallback) {
            var lastIndex = startIndex + count - 1;
            var resultLock = new object();

            // GetBuffers yields buffers sequentially from the source; Parallel.ForEach then runs
            // the callbacks on them concurrently. Callbacks must not rely on order or share state
            // without ParallelLock.
            Parallel.ForEach(GetBuffers(startIndex, count), delegate(VirtualArrayBuffer<T> buffer) {
                buffer.Locked = true;
                try {
                    var first = Math.Max(buffer.StartIndex, startIndex);
                    var last = Math.Min(buffer.StartIndex + buffer.Length - 1, lastIndex);

                    var first2 = (int)(first - buffer.StartIndex);
                    var last2 = (int)(last - buffer.StartIndex);

                    var args = new BufferedForEachArgs<T>(buffer.BufferArray, first2, last2, buffer.StartIndex);
                    var result =  process(args);
                    // resultCallback runs on the worker thread of each block, but calls are
                    // serialized by this method, so they never overlap.
                    lock (resultLock)
                        resultCallback(result);
                    if (bufferAccess != BufferAccess.ReadOnly)
                        buffer.Modified = true;
                } finally {
                    buffer.Locked = false;
                }
            });
        }

        /// <summary>
        /// Specifies a range of the array, it is iterated in buffer-sized blocks.
        /// </summary>
        /// <param name="startIndex">absolute start index</param>
        /// <param name="count">number of items to specify</param>
        public IEnumerable<VirtualArrayBuffer<T>> GetBuffers(long startIndex, long count) {
            var lastIndex = startIndex + count - 1;
            for (long i = 0; i < count;) {
                var index = startIndex + i;
                // This fetches straight from dataSource and does not touch this view's cached
                // buffer or indexer fields, so parallel workers don't race on them.
                var buffer = dataSource.GetBuffer(index);

                var first = Math.Max(buffer.StartIndex, startIndex);
                var last = Math.Min(buffer.StartIndex + buffer.Length - 1, lastIndex);

                var first2 = (int)(first - buffer.StartIndex);
                var last2 = (int)(last - buffer.StartIndex);

                // The position advances before the yield, so one clipped block counts toward count
                // exactly once.
                i += last2 - first2 + 1;
                yield return buffer;
            }
        }

        public IEnumerable<VirtualArrayBuffer<T>> GetBuffers(bool reverseValues) {
            foreach (var block in GetBlocks(reverseValues)) {
                // The data index offset is not carried into the new buffer. Its StartIndex is the
                // block's First position within its own array.
                yield return new VirtualArrayBuffer<T>(block.Block, block.First, block.Count);
            }
        }

        private void GetBufferForIndex(long index) {
            SetBuffer(dataSource.GetBuffer(index));
            // Guards against a data source that returns a buffer not covering the requested index,
            // which would make the indexer read the wrong items.
            if (buffer == null || !buffer.ContainsDataIndex(index))
                throw new InvalidOperationException("bufferCache did not return the requested buffer.");
        }

        /// <summary>
        /// Gets a value from the virtual array. index is zeibased not absolute.
        /// </summary>
        public T GetValueZeroBased(long index) {
            // The zero-based index is turned into an external index, then into a data-source
            // index, in that order.
            index += LowerBound;
            index += externToIntern;
            CheckIndex(index);
            GetBufferForIndex(index);
            return buffer.GetItem(index);
        }

        private T GetItem(long index) {
            index += externToIntern;
            CheckIndex(index);
            GetBufferForIndex(index);
            return buffer.GetItem(index);
        }

        private void SetItem(long index, T value) {
            if (IsReadOnly)
                throw new System.InvalidOperationException("Can not write to a read-only virtual array");
            // Validation uses the data-source index, while the fast-path test below uses buffer
            // coordinates through externToBuffer.
            CheckIndex(index + externToIntern);
            var i = index + externToBuffer;
            // The index is inside the cached buffer, so only the Modified flag is missing. Setting
            // it here before the fast write range is widened keeps the indexer from writing into a
            // buffer that is not flagged for write-back.
            if (bufferStart <= i && i <= bufferEndRead) {
                buffer.Modified = true;
                // From now on every index readable in this buffer is also writable through the
                // indexer fast path.
                bufferEndWrite = bufferEndRead;
                bufferArray[i] = value;
            } else {
                index += externToIntern;
                GetBufferForIndex(index);
                buffer.SetItem(index, value);
            }
        }




        private void CheckIndex(long index) {
            // index is in data-source coordinates. The upper bound uses Length, which follows the
            // source when the length is not fixed.
            if (index < lowerBound || index > lowerBound + Length - 1)
                throw new System.ArgumentOutOfRangeException("index", "The index is outside of the range of the VirtualArray.");
        }

        /// <summary>
        /// Recomputes the indexer shortcut fields from the current buffer and window. This must run
        /// after any change to buffer, lowerBound, length or externToIntern, or the indexer will
        /// read through stale offsets.
        /// </summary>
        private void UpdateAuxiliaryVariablesForIndexer() {
            bool valid = false;
            if (buffer != null) {
                // interect buffer and virtualarray
                var min = buffer.StartIndex;
                var max = buffer.StartIndex + buffer.Length - 1;
                // Clips the buffer range to this view's data range, so the fast path never reaches
                // items that belong to the buffer but lie outside the window.
                if (DataIndexMin > min) min = DataIndexMin;
                if (DataIndexMax < max) max = DataIndexMax;
                // An empty intersection happens when a shared buffer from another view does not
                // overlap this window. The fields are then reset so that every access takes the
                // slow path.
                if (min <= max) { // is not empty (normal case)
                    this.bufferArray = buffer.BufferArray;
                    externToBuffer = externToIntern - buffer.StartIndex;
                    bufferStart = (int)(min - buffer.StartIndex);
                    bufferEndRead = (int)(max - buffer.StartIndex);
                    // An unmodified buffer gets an empty write range (end = start - 1). This
                    // forces the first write through SetItem, which flags the buffer for
                    // write-back.
                    if (buffer.Modified)
                        bufferEndWrite = bufferEndRead;
                    else
                        bufferEndWrite = bufferStart - 1;
                    valid = true;
                }
            }
            // The reset values make bufferStart <= i <= -1 impossible for any i >= 0, so the
            // indexer always falls back to GetItem or SetItem.
            if (!valid) {
                this.bufferArray = null;
                externToBuffer = 0;
                bufferStart = 0;
                bufferEndRead = -1;
                bufferEndWrite = -1;
            }
        }

        #endregion

        #region Inner Types

        private class ArrayWrapper<D>: IDataSource<D> {

            private readonly VirtualArrayBuffer<D> buffer;

            public ArrayWrapper(D[] array) {
                // The whole array is a single buffer starting at 0, so every GetBuffer call
                // returns the same buffer and CacheSize equals the array length.
                this.buffer = new VirtualArrayBuffer<D>(array, 0);
            }

            #region IDataSource<T>

            public bool IsReadOnly {
                get { return false; }
            }

            public long Length {
                get { return buffer.Length; }
            }

            public bool FixedLength {
                get;
                set;
            }

            public VirtualArrayBuffer<D> GetBuffer(long index) {
                ShouldAbort();
                return this.buffer;
            }

            private Func<bool> _abortFunc;

            public Func<bool> AbortFunction {
                get {
                    return _abortFunc;
                }
                set {
                    _abortFunc = value;
                }
            }

            private void ShouldAbort() {
                if (AbortFunction != null && AbortFunction()) {
                    throw new OperationCanceledException();
                }
            }

            public long CacheSize {
                get { return buffer.Length; }
            }

            public void Dispose() {
            }

            #endregion

        }

        private class ReverseDataSourceWrapper<W>: IDataSource<W> {

            private VirtualArray<W> _source;

            public ReverseDataSourceWrapper(VirtualArray<W> source) {
                _source = source;
            }

            public bool IsReadOnly {
                get {
                    return true;
                }
            }

            public long Length {
                get {
                    return _source.Length;
                }
            }

            public bool FixedLength {
                get {
                    return _source.FixedLength;
                }
                set {
                    _source.FixedLength = value;
                }
            }

            public long CacheSize {
                get {
                    return _source.CacheSize;
                }
            }

            public VirtualArrayBuffer<W> GetBuffer(long index) {
                // Maps a reversed index to the start of the source block that holds its mirror
                // image. Example: Length 5000, CacheSize 1024, index 0 gives source start 3976.
                var start = Math.Max(0, Length - index - CacheSize);
                var buffer = _source.GetBuffer(start);
                var blockFirst = 0;
                // A full source buffer is used when it fits; otherwise only the items up to the
                // mirrored end are used.
                var blockLast = (Length - index - CacheSize) > 0 ? buffer.Length - 1 : (int)(Length - index - 1);
                var items = blockLast - blockFirst + 1;


                var tmpbuffer = new W[items];
                Array.Copy(buffer.BufferArray, tmpbuffer, tmpbuffer.Length);
                for (var j = tmpbuffer.Length - 1; j >= 0; j--) {
                    tmpbuffer[tmpbuffer.Length - j - 1] = buffer.BufferArray[j];
                }
                // The reversed copy is returned as a new buffer starting at the requested index;
                // it does not share storage with the source.
                return new VirtualArrayBuffer<W>(tmpbuffer, index);
            }

            private Func<bool> _abortFunc;

            public Func<bool> AbortFunction {
                get {
                    return _abortFunc;
                }
                set {
                    _abortFunc = value;
                }
            }

            private void ShouldAbort() {
                if (AbortFunction != null && AbortFunction()) {
                    throw new OperationCanceledException();
                }
            }
            public void Dispose() {
                _source.Dispose();
            }
        }

        /// <summary>Implements a simple enumerator for this collection.</summary>
        [Serializable]
        private sealed class ArrayEnumerator: IEnumerator<T>, ICloneable {

            private readonly VirtualArray<T> va;
            private readonly long endIndex;
            private long index;

            internal ArrayEnumerator(VirtualArray<T> va) {
                this.va = va;
                // Starts one before LowerBound, so the first MoveNext lands on the first item.
                this.index = va.LowerBound - 1L;
                this.endIndex = va.LowerBound + va.Length;
            }

            public object Clone() {
                return MemberwiseClone();
            }

            public bool MoveNext() {
                // Once past the end, index stops advancing, so repeated MoveNext calls keep
                // returning false without overflow.
                if (index < endIndex) {
                    ++index;
                    return index < endIndex;
                }
                return false;
            }

            public void Reset() {
                index = va.LowerBound - 1;
            }

            public T Current {
                // Each item is read through the indexer, so sequential enumeration mostly hits the
                // cached buffer fast path.
                get { return va[index]; }
            }

            object IEnumerator.Current {
                get { return va[index]; }
            }

            void IDisposable.Dispose() { }

        }

        #endregion

        /// <summary>
        /// Entry index of this virutal array related to the buffer manager.
        /// </summary>
        private long externToIntern;

        /// <summary>
        /// The physical data source.
        /// </summary>
        readonly IDataSource<T> dataSource;


        T[] bufferArray;
        long externToBuffer;
        int bufferStart;
        int bufferEndRead;
        int bufferEndWrite;

        IEnumerator<T> IEnumerable<T>.GetEnumerator() {
            return new ArrayEnumerator(this);
        }

        System.Collections.IEnumerator IEnumerable.GetEnumerator() {
            return ((IEnumerable<T>)this).GetEnumerator();
        }

        /// <summary>
        /// How many items a buffer can hold.
        /// </summary>
        public long CacheSize {
            get {
                return dataSource.CacheSize;
            }
        }

        public void Dispose() {
            // This disposes the shared data source, which affects every view and slice built over
            // it.
            if (DataSource != null)
                DataSource.Dispose();
        }

    }

    /// <summary>
    /// Contains a buffer-sized block of a <see cref="VirtualArray{T}"/> as well as some meta data.
    /// Data stored from <see cref="First"/> to <see cref="Last"/> inclusive.
    /// </summary>
    /// <typeparam name="T">The type of the given buffer's content</typeparam>
    public sealed class BufferedForEachArgs<T> {
        private readonly T[] buffer;
        private readonly int first;
        private readonly int last;
        private long virtualIndexOffset;

        /// <summary>
        /// The internal buffer of the <see cref="IDataSource{T}"/>. Do not save a reference beyond the scope of the callback function.
        /// </summary>
        public T[] Buffer { get { return buffer; } }

        /// <summary>
        /// The first index within the array.
        /// </summary>
        public int First { get { return first; } }

        /// <summary>
        /// Last index within the array.
        /// </summary>
        public int Last { get { return last; } }

        /// <summary>
        /// The number of items within the block.
        /// </summary>
        public int Count { get { return last + 1 - first; } }

        /// <summary>
        /// Transforms an index provided by this block to an index in the data source
        /// </summary>
        /// <param name="bufferIndex">An index between 0 and <see cref="Count"/>-1</param>
        /// <returns></returns>
        public long BufferToVirtualIndex(int bufferIndex) {
            // Adds the block's start offset, so bufferIndex is a position in Buffer (between First
            // and Last) and not a position counted from First.
            return bufferIndex + virtualIndexOffset;
        }

        internal BufferedForEachArgs(T[] buffer, int first, int last, long indexOffset) {
            this.buffer = buffer;
            this.first = first;
            this.last = last;
            this.virtualIndexOffset = indexOffset;
        }

        /// <summary>
        /// Used by the wrapper methods so that callbacks see external indices instead of
        /// data-source indices.
        /// </summary>
        internal void AdjustVirtualIndexOffset(long adjustment) {
            this.virtualIndexOffset += adjustment;
        }
    }

    /// <summary>
    /// Represents a block of data, returned by <see cref="VirtualArray{T}.GetBlocks()"/>
    /// </summary>
    /// <typeparam name="T">The type of the given buffer's content</typeparam>
    public sealed class DataBlock<T> {

        private readonly T[] block;
        private readonly int first;
        private readonly int last;
        private readonly bool isReadOnly;
        private long virtualIndexOffset;
        private bool modified;

        /// <summary>
        /// The internal buffer of the <see cref="IDataSource{T}"/>.
        /// </summary>
        public T[] Block { get { return block; } }

        /// <summary>
        /// The first index of the block.
        /// </summary>
        public int First { get { return first; } }

        /// <summary>
        /// The index of the last item in the block.
        /// </summary>
        public int Last { get { return last; } }

        /// <summary>
        /// The number of items within the block.
        /// </summary>
        public int Count { get { return last + 1 - first; } }

        /// <summary>
        /// Transforms an index of the block to an index of the <see cref="IDataSource{T}"/>.
        /// </summary>
        /// <param name="bufferIndex">An index between 0 and <see cref="Count"/>-1</param>
        /// <returns></returns>
        public long BufferToVirtualIndex(int bufferIndex) {
            return bufferIndex + virtualIndexOffset;
        }

        /// <summary>
        /// <c>true</c> if the block is read-only, <c>false</c> if modification is allowed.
        /// </summary>
        public bool IsReadOnly { get { return isReadOnly; } }

        /// <summary>
        /// Specify whether the content of the block has changed and must therefore be written back to the data source.
        /// </summary>
        /// <exception cref="InvalidOperationException">Attempted to change a read-only block.</exception>
        public bool Modified {
            get {
                return modified;
            }
            set {
                // Setting false is always allowed; only marking a read-only block as modified
                // throws.
                if (value && isReadOnly) throw new InvalidOperationException("May not modify a read-only block.");
                modified = value;
            }
        }

        internal DataBlock(T[] buffer, int first, int last, long indexOffset, bool isReadOnly) {
            this.block = buffer;
            this.isReadOnly = isReadOnly;
            this.first = first;
            this.last = last;
            this.virtualIndexOffset = indexOffset;
            this.modified = false;
        }
    }
}
