using System;
using System.Collections.Generic;
using Solrilor.HdfFiles.FileStructure;

namespace Solrilor.HdfFiles
{
    /// <summary>
    /// One source to be written into a file: the object that writes itself (<see cref="IHdf"/>,
    /// handed this job as description) and the blocks and sample ranges to take from it.
    /// </summary>
    public class DataSourceJob : IDisposable
    {
        private readonly IHdf _hdfObj;
        private readonly List<BlockSaveJob> _blocks = new List<BlockSaveJob>();

        public DataSourceJob(IHdf hdfObj)
        {
            _hdfObj = hdfObj;
        }

        public IHdf HdfObj
        {
            get { return _hdfObj; }
        }

        public List<BlockSaveJob> Blocks
        {
            get { return _blocks; }
        }

        /// <summary>
        /// Colour (ARGB) given to the channel written from this source.
        /// </summary>
        public int ARGBColor { get; set; }

        public void AddBlockSaveJob(BlockSaveJob blockSaveJob)
        {
            _blocks.Add(blockSaveJob);
        }

        /// <summary>
        /// Disposes the source.
        /// </summary>
        public void Dispose()
        {
            if (_hdfObj != null)
                _hdfObj.Dispose();
        }
    }
}
