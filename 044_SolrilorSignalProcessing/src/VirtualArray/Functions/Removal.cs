/*
 * Presents a lazy view of a virtual array with _length elements removed from _index on, without
 * copying. Read keeps positions before _index and shifts later ones past the gap. Example: index 2
 * and length 3 on 10 elements give 7, where 0 and 1 stay and 2 to 6 read 5 to 9.
 */
namespace Solrilor.SignalProcessing.VirtualArray.Functions
{
    public class Removal<T> : CacheDataSource<T>
    {
        private readonly VirtualArray<T> _dataSource;
        private readonly long _index;
        private readonly long _length;

        /// <summary>
        /// insertIndex is the first removed position; length defaults to a single element.
        /// </summary>
        public Removal(VirtualArray<T> dataSource, long insertIndex, long length = 1) : base(32768)
        {
            this._dataSource = dataSource;
            this._index = insertIndex;
            this._length = length;
        }

        public override long Length => this._dataSource.Length - this._length;

        public override void Dispose()
        {
        }

        protected override void Read(long index, T[] buffer, int count)
        {
            for (var i = 0; i < count; i++)
            {
                var sampleIndex = index + i;
                if (sampleIndex < this._index)
                {
                    buffer[i] = this._dataSource[sampleIndex];
                }
                else
                {
                    buffer[i] = this._dataSource[sampleIndex + this._length];
                }
            }
        }
    }
}
