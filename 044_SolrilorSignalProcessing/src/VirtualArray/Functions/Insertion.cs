/*
 * Presents a lazy view of one virtual array with a second one inserted at a given index, and
 * copies neither. Length is the sum of both lengths. The base cache calls Read to fill its buffer,
 * and Read maps each requested position to the source or the inserted array. Example: inserting 3
 * elements at index 2 into 5 gives 8, where positions 0 and 1 come from the source, 2 to 4 from
 * the insertion, and 5 to 7 from source 2 to 4.
 */
namespace Solrilor.SignalProcessing.VirtualArray.Functions
{
    using System;

    public class Insertion<T> : CacheDataSource<T>
    {
        private readonly VirtualArray<T> _dataSource;
        private readonly long _insertIndex;
        private readonly VirtualArray<T> _insertionDataSource;
        private readonly Func<bool> _abortFunc;

        public Insertion(VirtualArray<T> dataSource, long insertIndex, VirtualArray<T> insertionDataSource) : base(32768)
        {
            this._dataSource = dataSource;
            this._insertIndex = insertIndex;
            this._insertionDataSource = insertionDataSource;
        }

        public override long Length => this._dataSource.Length + this._insertionDataSource.Length;

        public override void Dispose()
        {
        }

        protected override void Read(long index, T[] buffer, int count)
        {
            // Last position covered by the insertion; with an empty insertion it is insertIndex -
            // 1, so the range is empty and every read goes to the source.
            var insertEnd = this._insertIndex + this._insertionDataSource.Length - 1;
            for (var i = 0; i < count; i++)
            {
                var sampleIndex = index + i;
                if (this._insertIndex <= sampleIndex && sampleIndex <= insertEnd)
                {
                    // is within pasted data
                    buffer[i] = this._insertionDataSource[sampleIndex - this._insertIndex];
                }
                else if (sampleIndex <= this._insertIndex)
                {
                    // is src data before insert range
                    buffer[i] = this._dataSource[sampleIndex];
                }
                else
                {
                    // is src data after the insert
                    buffer[i] = this._dataSource[sampleIndex - this._insertionDataSource.Length];
                }
            }
        }
    }
}
