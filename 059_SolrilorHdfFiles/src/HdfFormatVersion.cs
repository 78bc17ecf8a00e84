namespace Solrilor.HdfFiles
{
    /// <summary>
    /// Chooses which HDF library revision the file is written for.
    /// </summary>
    public enum HdfFormatVersion
    {
        /// <summary>
        /// Automatic detection based on machine word size.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// HDF1.8.4 or earlier.
        /// </summary>
        HdfRev1 = 1,

        /// <summary>
        /// HDF1.8.6 and above or equivalent
        /// </summary>
        HdfRev2 = 2,

        // The names the savers use (033 WaveformDataSource, 006, 025): the revision decides
        // whether many blocks go into one data set (BlockLayout.FormatTypes).

        /// <summary>Many blocks (above 10000) are written as one multi-block data set.</summary>
        AutoDetect = Auto,

        /// <summary>Newest behaviour, same as AutoDetect.</summary>
        Latest = Auto,

        /// <summary>Every block in its own data set (BlockLayout.FormatTypes.Normal).</summary>
        SingleDataset = HdfRev1,

        /// <summary>First layout, same as SingleDataset.</summary>
        V1 = HdfRev1,

        /// <summary>All blocks in one data set (BlockLayout.FormatTypes.RLEBlocks).</summary>
        MultiBlock = HdfRev2
    }
}
