using Solrilor.HdfFiles;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.DataSources
{
    /// <summary>
    /// Serves the samples of one block of a file channel (or a slice of it) through the
    /// virtual-array cache, in volts for DataType.Scaled and in the physical unit otherwise.
    /// </summary>
    internal class Tpc5FileVirtualArrayBackingStore : SignalProcessing.VirtualArray.CacheDataSource<double>
    {
        private readonly Tpc5FileHandle _file;
        private readonly int _measurement;
        private readonly int _channel;
        private readonly int _block;
        private readonly long _start;
        private readonly long _length;
        private readonly DataType_File _dataType;

        public Tpc5FileVirtualArrayBackingStore(Tpc5FileHandle file, int measurement, int channel, int block, DataType dataType)
            : this(file, measurement, channel, block, 0, -1, dataType)
        {
        }

        /// <summary>
        /// A length below 0 takes the block from start to its end.
        /// </summary>
        public Tpc5FileVirtualArrayBackingStore(Tpc5FileHandle file, int measurement, int channel, int block, long start, long length, DataType dataType)
            : base(32768)
        {
            _file = file;
            _measurement = measurement;
            _channel = channel;
            _block = block;
            _start = start;
            _dataType = dataType == DataType.Scaled ? DataType_File.Volt : DataType_File.PhysicalUnit;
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

        protected override void Read(long index, double[] buffer, int count)
        {
            lock (Tpc5FileManager.LockObject)
            {
                double[] data = Block.GetData(_start + index, count, _dataType);
                data.CopyTo(buffer, 0);
            }
        }

        public override void Dispose()
        {
            // The file handle belongs to the data source.
        }
    }
}
