using Solrilor.Utils;

namespace Solrilor.HdfFiles
{
    /// <summary>
    /// Progress of writing sources into a file (<see cref="IHdf.SaveToHdf"/>): the worker that
    /// reports and cancels (may be null), the samples written so far of all, and the block layout
    /// to write.
    /// </summary>
    public class BackgroundWorkerContext
    {
        public BackgroundWorkerContext(IWorker worker, long samplesTotal, int nrOfBlocks, HdfFormatVersion hdfBlockFormat)
        {
            Worker = worker;
            SamplesTotal = samplesTotal;
            NrOfBlocks = nrOfBlocks;
            HdfBlockFormat = hdfBlockFormat;
        }

        public IWorker Worker { get; private set; }

        public long SamplesTotal { get; private set; }

        /// <summary>
        /// Raised by each source as it writes; SamplesSaved / SamplesTotal is the progress.
        /// </summary>
        public long SamplesSaved { get; set; }

        /// <summary>
        /// Blocks of all sources together; with <see cref="HdfFormatVersion.AutoDetect"/> many
        /// blocks are written in the multi-block layout.
        /// </summary>
        public int NrOfBlocks { get; private set; }

        public HdfFormatVersion HdfBlockFormat { get; private set; }
    }
}
