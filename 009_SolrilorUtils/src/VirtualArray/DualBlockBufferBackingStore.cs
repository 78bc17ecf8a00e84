using System;

namespace Solrilor.Utils.VirtualArray
{
    /// <summary>
    /// Backing store that keeps two blocks of the data in memory. A block that is not held is
    /// read through Read; the block it replaces is written back through Write first if a virtual
    /// array has modified it.
    /// </summary>
    /// <typeparam name="T">Type of the elements.</typeparam>
    public abstract class DualBlockBufferBackingStore<T> : IVirtualArrayBackingStore<T>, IDisposable
    {
        /// <summary>
        /// Number of elements per block.
        /// </summary>
        private const int BlockLength = 16384;

        private readonly bool _readOnly;
        private readonly VirtualArrayBuffer<T>[] _buffers = new VirtualArrayBuffer<T>[2];
        /// <summary>
        /// Slot that is replaced next: the one not used by the last GetBuffer call.
        /// </summary>
        private int _nextSlot;

        /// <summary>
        /// Number of elements; derived classes set it.
        /// </summary>
        protected long length;

        protected DualBlockBufferBackingStore(bool readOnly)
        {
            _readOnly = readOnly;
        }

        public long Length
        {
            get { return length; }
        }

        public bool IsReadOnly
        {
            get { return _readOnly; }
        }

        /// <summary>
        /// Reads count elements starting at logicalIndex into buffer[0..count-1].
        /// </summary>
        protected abstract void Read(long logicalIndex, T[] buffer, int count);

        /// <summary>
        /// Writes buffer[0..count-1] to the elements starting at logicalIndex.
        /// </summary>
        protected abstract void Write(long logicalIndex, T[] buffer, int count);

        public VirtualArrayBuffer<T> GetBuffer(long index)
        {
            if (index < 0 || index >= length)
                throw new ArgumentOutOfRangeException("index", "The index is outside of the backing store.");

            for (int slot = 0; slot < _buffers.Length; slot++)
            {
                if (_buffers[slot] != null && _buffers[slot].ContainsDataIndex(index))
                {
                    _nextSlot = 1 - slot;
                    return _buffers[slot];
                }
            }

            int replaced = _nextSlot;
            ReleaseBuffer(replaced, true);

            long blockStart = index / BlockLength * BlockLength;
            int count = (int)Math.Min(BlockLength, length - blockStart);
            T[] array = new T[count];
            Read(blockStart, array, count);
            _buffers[replaced] = new VirtualArrayBuffer<T>(array, blockStart, count);
            _nextSlot = 1 - replaced;
            return _buffers[replaced];
        }

        /// <summary>
        /// Drops both blocks without writing modified data back.
        /// </summary>
        protected void DiscardAllBuffers()
        {
            for (int slot = 0; slot < _buffers.Length; slot++)
                ReleaseBuffer(slot, false);
        }

        /// <summary>
        /// Writes modified data back if asked to, then revokes the block from its virtual arrays.
        /// </summary>
        private void ReleaseBuffer(int slot, bool writeBack)
        {
            VirtualArrayBuffer<T> buffer = _buffers[slot];
            if (buffer == null)
                return;
            if (writeBack && buffer.Modified && !_readOnly)
                Write(buffer.DataIndex, buffer.BufferArray, buffer.Length);
            buffer.Revoke();
            _buffers[slot] = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Writes modified blocks back and drops them.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                for (int slot = 0; slot < _buffers.Length; slot++)
                    ReleaseBuffer(slot, true);
            }
        }
    }
}
