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
        HdfRev2 = 2
    }
}
