namespace Solrilor.SignalProcessing.Waveform
{
    public partial class Waveform
    {
        private BlockCollection _blocks;

        /// <summary>
        /// Makes a waveform of the samples and axis of one block.
        /// </summary>
        public Waveform(Block block, string yUnit) : this(block.Samples, block.XAxis, yUnit)
        {
        }

        /// <summary>
        /// The blocks of the waveform: one block holding its samples and axis.
        /// </summary>
        public BlockCollection Blocks
        {
            get
            {
                if (_blocks == null)
                {
                    _blocks = new BlockCollection(this);
                    _blocks.Add(new Block(_samples, _xAxis));
                }
                return _blocks;
            }
        }
    }
}
