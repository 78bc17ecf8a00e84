using System;
using System.Collections.Generic;
using System.Text;

using Solrilor.FileExport.Ifc;
using Solrilor.FileImport.Classes;

namespace Solrilor.FileImport.Ascii
{
    /// <summary>
    /// Merges file B's channels into file A's channel objects in place, matched by name.
    /// </summary>
    public class MergeAsciiFiles
    {
        /// <summary>
        /// Merge the data of several specified files
        /// </summary>
        /// <param name="ChannelList0">Channels of file A</param>
        /// <param name="ChannelList1">Channels of file B</param>

        public static void Merge(List<IChannel> ChannelList0, List<IChannel> ChannelList1)
        {
            List<IChannel> mergedChannelList =new List<IChannel>();

            foreach (IChannel Channel0 in ChannelList0)
            {

                foreach (IChannel Channel1 in ChannelList1)
                {
                    // Only pairs where both are Channel instances and the B channel has exactly
                    // one block are merged. If several B channels share a name, each adds its
                    // block to the A channel.
                    if (Channel0.Name.Equals(Channel1.Name) && (Channel0 is Channel) && (Channel1 is Channel) && Channel1.Blocks.Count==1 )
                    {
                        //merges two Import Blocks (Solrilor.FileImport.Classes.Block)
                        ((Channel)Channel0).AddBlock(Channel1.Blocks[0]);
                    }
                }
            }
        }
    }
}
