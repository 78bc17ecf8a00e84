using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BdFileAPI;

namespace Solrilor.Bdf
{
    /// <summary>
    /// A cluster is a collection of channel data that have all the same cluster settings assigned to it.
    /// </summary>
    public class BdCluster
    {
        private FileWriter _fileWriter;
        private List<BdChannel> _channels;
        private ReadOnlyCollection<BdChannel> _readOnlyChannels;
        /// <summary>
        /// Once true, this never goes back to false, so the attributes are written at most once.
        /// </summary>
        private bool _attributesWritten;
        /// <summary>
        /// Creates a new cluster
        /// </summary>
        /// <param name="writer">the file writer instance used to handle appending data into blocks</param>
        /// <param name="fileWriter">Low level file writer. A reference to the file in which the cluster is written and all further data</param>
        /// <param name="clusterNumber">The cluster index internally starting at 0</param>
        /// <param name="startTime">The exact absolute time when the acquisition started</param>
        /// <param name="mode">the operation mode in which the acquisition for this cluster has been used</param>
        /// <param name="sampleRateHertz">The sample rate of the acquisition board in the given mode</param>
        /// <param name="timebaseDivisor">The timebase divisor to derive the final sample rate this cluster is based on</param>
        /// <param name="triggerSample">The trigger sample in this cluster</param>
        public BdCluster(BdWriter writer, FileWriter fileWriter, int clusterNumber, DateTime startTime, BdOperationMode mode, double sampleRateHertz, int timebaseDivisor, int triggerSample)
        {
            _channels = new List<BdChannel>();
            Writer = writer;
            _fileWriter = fileWriter;
            ClusterNumber = clusterNumber;
            // The wrapper is a live view over _channels, so channels appended later are visible
            // through Channels.
            _readOnlyChannels = new ReadOnlyCollection<BdChannel>(_channels);

            Mode = mode;

            // The file writer is set up for this cluster number first, before any channel header
            // is written.
            Handle = _fileWriter.InitFileWriter(clusterNumber, startTime, mode, sampleRateHertz, timebaseDivisor, triggerSample);
        }

        /// <summary>
        /// The writer instance used to handle appending data into blocks
        /// </summary>
        public BdWriter Writer { get; }

        /// <summary>
        /// The cluster index identifying the cluster
        /// </summary>
        public int ClusterNumber { get; }

        internal int Handle { get; }

        /// <summary>
        /// A list of channels that are part of this cluster
        /// </summary>
        public ReadOnlyCollection<BdChannel> Channels { get { return _readOnlyChannels; } }


        /// <summary>
        /// The mode used by the device acquiring the data that is being stored in this cluster
        /// </summary>
        internal BdOperationMode Mode { get; }

        /// <summary>
        /// Tells if the attributes have been written
        /// </summary>
        public bool AttributesWritten { get { return _attributesWritten; } }

        /// <summary>
        /// Writes the attributes of this cluster to the file.
        /// Only call as soon as or after all channels have been added.
        /// Must not be called if no channels have been added yet
        /// </summary>
        public void WriteAttributes()
        {
            if (!_attributesWritten)
            {
                // The flag is set before the writes, so a repeated call is ignored even if the
                // writes below throw.
                _attributesWritten = true;
                // This raises the writer-wide counter that AppendData checks, and it must happen
                // exactly once per cluster for that check to pass.
                Writer.SetAttributeWrittenFlag(ClusterNumber);
                _fileWriter.WriteAttributes(ClusterNumber);
            }
        }

        /// <summary>
        /// Appends a new channel to this cluster and accepts information required to know about the properties the acquired data has.
        /// </summary>
        /// <param name="boardIndex">The acquisition boards index internally, starting at 0</param>
        /// <param name="inputIndex">The acquisition boards channel index internally, starting at 0</param>
        /// <param name="analogMask">The resolution mask used to remove noise information, based on the resolution of the acquisition board</param>
        /// <param name="markerMask">The mask used to mask out digital-marker-information that is stored in bits next to the resolution bits</param>
        /// <param name="range">The analog-input range that has been used when acquiring the data that needs to be written afterwards</param>
        /// <param name="offset">The analog input offset in percent that has been used when acquiring the data that needs to be written afterwards</param>
        /// <param name="voltToPhysicalFactor">The factor used to convert 'bins to volts' of this channel</param>
        /// <param name="voltToPhysicalConstant">The constant used to convert 'bins to volts' of this channel</param>
        /// <returns>Appends a new channel to this cluster</returns>
        public BdChannel AppendChannel(int boardIndex, int inputIndex, int analogMask, int markerMask, double range, double offset, double voltToPhysicalFactor, double voltToPhysicalConstant)
        {
            var newchannel = new BdChannel(_fileWriter, this, boardIndex, inputIndex, analogMask, markerMask, range, offset, voltToPhysicalFactor, voltToPhysicalConstant);
            _channels.Add(newchannel);
            return newchannel;
        }

        /// <summary>
        /// Indirectly finishes one cluster by forcing all channels blocks with the given index to stop receiving data
        /// and finalizes the cluster information: the global parameter end
        /// </summary>
        /// <param name="block">The block that has just been finished</param>
        public void FinishBlocks(BdBlock block)
        {
            // Every channel must already hold a block with this number; otherwise the indexer
            // throws.
            foreach (var channel in Channels)
            {
                var currentBlock = channel.Blocks[block.BlockNumber];
                // No end-of-record info is written here; later calls to FinishBlock, including
                // those from Dispose, then do nothing for these blocks.
                currentBlock.FinishBlock(false);
            }
        }
    }
}
