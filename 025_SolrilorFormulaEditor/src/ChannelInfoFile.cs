/*
 * Holds the file path, channel index, block number, block count and channel name of a channel read
 * from a file. The private constructor sets path and index, and the only public one chains to it
 * and fills the rest, so every field is set at construction.
 */
using System;
using Solrilor.DataSources;
using Solrilor.Mathematic;

namespace Solrilor.FormulaEditor
{
    public class ChannelInfoFile : MarshalByRefObject, IChannelInfo
    {
        readonly string _filepath;
        // Not for file information (getDevice) 
        readonly int _channelIndex;

        readonly int _blockNr;
        // only for file information (getBlocks)
        readonly long _nrOfBlocks;
        
        // only for file information (getChannels)
        readonly string _channelName;

        private ChannelInfoFile(string filepath, int channelindex)
        {
            _filepath = filepath;
            _channelIndex = channelindex;
        }

        // only for file
        public ChannelInfoFile(string filepath, int channelindex, int blockNr, long nrOfBlks, string channelName):this(filepath, channelindex)
        {
            _nrOfBlocks = nrOfBlks;
            _channelName = channelName;
            _blockNr = blockNr;
        }

        public string FilePath { get { return _filepath; } }
        public int ChannelIndex { get { return _channelIndex; } }
        public long NrOfBlocks { get { return _nrOfBlocks; } }
        public int BlockNr { get { return _blockNr; } }
        public string ChannelName { get { return _channelName; } }
    }
}
