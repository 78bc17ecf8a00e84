using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;

namespace Solrilor.DataSources
{
    /// <summary>
    /// Serves the raw ADC values of one block of a file channel (or a slice of it) through the
    /// virtual-array cache.
    /// </summary>
    internal class Tpc5FileRawVirtualArrayBackingStore : SignalProcessing.VirtualArray.CacheDataSource<int>
    {
        private readonly Tpc5FileHandle _file;
        private readonly int _measurement;
        private readonly int _channel;
        private readonly int _block;
        private readonly long _start;
        private readonly long _length;

        public Tpc5FileRawVirtualArrayBackingStore(Tpc5FileHandle file, int measurement, int channel, int block)
            : this(file, measurement, channel, block, 0, -1)
        {
        }

        /// <summary>
        /// A length below 0 takes the block from start to its end.
        /// </summary>
        public Tpc5FileRawVirtualArrayBackingStore(Tpc5FileHandle file, int measurement, int channel, int block, long start, long length)
            : base(32768)
        {
            _file = file;
            _measurement = measurement;
            _channel = channel;
            _block = block;
            _start = start;
            _length = length >= 0 ? length : Block.BlockLength - start;
        }

        private IBlock Block
        {
            get { return _file.Tpc5File.Measurements[_measurement].Channels[_channel].Blocks[_block]; }
        }

        public override long Length
        {
            get { return _length; }
        }

        protected override void Read(long index, int[] buffer, int count)
        {
            lock (Tpc5FileManager.LockObject)
            {
                Block.GetRawData(_start + index, buffer, 0, count);
            }
        }

        public override void Dispose()
        {
            // The file handle belongs to the data source.
        }
    }
}
