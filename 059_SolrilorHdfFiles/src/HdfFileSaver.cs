using System.Collections.Generic;
using Solrilor.HdfFiles.FileStructure;
using Solrilor.Utils;

namespace Solrilor.HdfFiles
{
    /// <summary>
    /// Writes a collection of sources into a new file (.tpc5 or .tps5): one measurement, each
    /// source adding its channel and blocks. A caller with no worker of its own hands the saver to
    /// a progress dialog, which runs <see cref="Save"/> with its worker.
    /// </summary>
    public class HdfFileSaver
    {
        /// <summary>
        /// The sources of one file and how much they hold.
        /// </summary>
        public class DataSourceCollection
        {
            private readonly List<DataSourceJob> _jobs = new List<DataSourceJob>();

            public List<DataSourceJob> Jobs
            {
                get { return _jobs; }
            }

            public void AddDataSourceJob(DataSourceJob job)
            {
                _jobs.Add(job);
            }

            /// <summary>
            /// Samples of all blocks of all sources; a block job's sample range includes its end
            /// sample.
            /// </summary>
            public long TotalAmountOfSamples
            {
                get
                {
                    long total = 0;
                    foreach (var job in _jobs)
                        foreach (var block in job.Blocks)
                            total += block.EndSample - block.StartSample + 1;
                    return total;
                }
            }

            public int NrOfBlocks
            {
                get
                {
                    int count = 0;
                    foreach (var job in _jobs)
                        count += job.Blocks.Count;
                    return count;
                }
            }
        }

        private readonly DataSourceCollection _sources;
        private readonly HdfFormatVersion _blockFormat;

        public HdfFileSaver(string filePath, DataSourceCollection sources, HdfFormatVersion blockFormat)
        {
            FilePath = filePath;
            _sources = sources;
            _blockFormat = blockFormat;
        }

        public string FilePath { get; private set; }

        public DataSourceCollection Sources
        {
            get { return _sources; }
        }

        /// <summary>
        /// Creates the file and writes every source into its measurement. The worker (may be null)
        /// gets the progress and can cancel; the file is released (and FileWritten raised) also
        /// when a source fails.
        /// </summary>
        public void Save(IWorker worker)
        {
            var context = new BackgroundWorkerContext(worker, _sources.TotalAmountOfSamples, _sources.NrOfBlocks, _blockFormat);
            using (Tpc5FileWriteHandle handle = Tpc5FileManager.OpenFileForWrite(FilePath, false))
            {
                var file = handle.Tpc5File;
                file.AppendMeasurement();
                IMeasurement measurement = file.Measurements[0];
                foreach (DataSourceJob job in _sources.Jobs)
                {
                    job.HdfObj.SaveToHdf(measurement, job, context);
                }
            }
        }
    }
}
