using Solrilor.FileImport.Ifc;
using Solrilor.HdfFiles.FileStructure;
using System.Collections.Generic;

namespace Solrilor.FileImport.UserInterface
{
    /// <summary>
    /// Writes the data of one import payload into the open tpc5 measurement.
    /// </summary>
    public static class FileToTpc5
    {
        /// <summary>
        /// Appends the payload's raw or scaled data to its channel: to the block of its block
        /// index, or, with RLE block definitions, to the channel's one block as definition block
        /// BlockIndex (nextContinuousBlock then starts that definition block). A payload without
        /// data (a trace with no samples) writes nothing. The channel and block must exist.
        /// </summary>
        /// <param name="filePath">The tpc5 file the measurement belongs to.</param>
        public static void SaveAsTpc5(string filePath, IMeasurement measurement, ImportPayload payload, bool nextContinuousBlock, List<BinaryBlock> blockDefinitions)
        {
            if (payload.RawData == null && payload.ScaledData == null)
            {
                return;
            }

            IChannel channel = measurement.Channels[payload.ChannelIndex];
            IBlock block;
            int nrOfDefinitionBlocks = -1;
            BinaryBlock binaryBlock;
            if (blockDefinitions != null)
            {
                block = channel.Blocks[0];
                nrOfDefinitionBlocks = payload.ChannelDescriptionPayload.TotalNrOfBlocks;
                binaryBlock = blockDefinitions[payload.BlockIndex];
            }
            else
            {
                // Each block is a block of its own in the file, so no block continues another.
                block = channel.Blocks[payload.BlockIndex];
                nextContinuousBlock = false;
                binaryBlock = new BinaryBlock();
            }

            if (payload.RawData != null)
            {
                block.AppendRawData(payload.RawData, 0, payload.RawData.Length, nextContinuousBlock, nrOfDefinitionBlocks, binaryBlock);
            }
            else
            {
                block.AppendData(payload.ScaledData, 0, payload.ScaledData.Length, nextContinuousBlock, nrOfDefinitionBlocks, binaryBlock);
            }
        }
    }
}
