/*
 * Describes one block save request: a block number, a range from a start sample to an end sample,
 * and the data reduction to apply. Every value is set by a constructor and can only be read
 * afterwards. The parameterless constructor leaves the numbers at zero and ReductionInfo null.
 */
using Solrilor.Utils;

namespace Solrilor.HdfFiles.FileStructure
{
    public class BlockSaveJob
    {
        private int _BlockNr;
        private long _StartSample;
        private long _EndSample;
        private DataReductionInfo _RedInfo;

        public BlockSaveJob()
        { }

        public BlockSaveJob(int BlockNr, long StartSample, long EndSample)
        {
            _BlockNr = BlockNr;
            _StartSample = StartSample;
            _EndSample = EndSample;
            // A job made without reduction info still gets a non-null ReductionInfo built with the
            // off type. The four-argument constructor runs this line first and then replaces the
            // value with its own argument.
            _RedInfo = new DataReductionInfo(DataReductionType.off, 1);
        }

        public BlockSaveJob(int BlockNr, long StartSample, long EndSample, DataReductionInfo reductionInfo)
            : this(BlockNr, StartSample, EndSample)
        {
            _RedInfo = reductionInfo;
        }

        public int BlockNr
        {
            get { return _BlockNr; }
        }

        public long StartSample
        {
            get { return _StartSample; }
        }

        public long EndSample
        {
            get { return _EndSample; }
        }

        public DataReductionInfo ReductionInfo
        {
            get { return _RedInfo; }
        }
    }
}
