namespace Solrilor.HdfFiles
{
    /// <summary>
    /// Values of <see cref="FileTypes.ITpc5File.BlockFormat"/> (the "block-format" file attribute).
    /// </summary>
    public static class BlockLayout
    {
        public static class FormatTypes
        {
            /// <summary>Every block of a channel is a group with its own data set.</summary>
            public const int Normal = 1;

            /// <summary>
            /// One group holds the data of many blocks; its "blockDefinitions" data set describes
            /// each of them (<see cref="FileStructure.BinaryBlock"/>).
            /// </summary>
            public const int RLEBlocks = 2;
        }
    }
}
