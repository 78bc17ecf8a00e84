/*
 * Bundles a file path with its channel descriptions and a block count, all held in get-only
 * properties set by the constructors.
 */
using System.Collections.Generic;

namespace Solrilor.FileImport.Ifc
{
    public class ImportChannelDescriptionPayload
    {
        /// <summary>
        /// Stays 1 with the two-argument constructor; the three-argument one chains to it, then
        /// overwrites this value.
        /// </summary>
        public int TotalNrOfBlocks { get; } = 1;

        public ImportChannelDescriptionPayload(string filepath, List<ImportChannelDescription> channelDescriptions)
        {
            Filepath = filepath;
            ChannelDescriptions = channelDescriptions;
        }

        public ImportChannelDescriptionPayload(string filepath, List<ImportChannelDescription> channelDescriptions, int totalNrOfBlocks)
            : this(filepath, channelDescriptions)
        {
            TotalNrOfBlocks = totalNrOfBlocks;
        }

        public string Filepath { get; }

        public List<ImportChannelDescription> ChannelDescriptions { get; }
    }
}
