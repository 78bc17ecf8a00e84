using System.Collections.Generic;
using System.Collections.ObjectModel;
using BdFileAPI;

namespace Solrilor.Bdf
{
    /// <summary>
    /// Represents a channel/input that will be storing the data for it's block into one data file with many other channels and blocks in synchronicity
    /// </summary>
    public class BdChannel
    {
        /// <summary>
        /// The same low-level writer is shared by the cluster, this channel and all of its blocks.
        /// </summary>
        private FileWriter _writer;
        private List<BdBlock> _blocks = new List<BdBlock>();
        private ReadOnlyCollection<BdBlock> _readOnlyBlocks;
        /// <summary>
        /// This is filled lazily by the first read of either bin-to-volt property and then cached.
        /// </summary>
        private InputInfo _inputInfo;

        /// <summary>
        /// Creates a new data channel that will log it's data into the given filepath
        /// </summary>
        /// <param name="writer">The writer instance to use for sending data into the file</param>
        /// <param name="bdCluster">The parent cluster</param>
        /// <param name="boardIndex">The acquisition boards index internally, starting at 0</param>
        /// <param name="inputIndex">The acquisition boards channel index internally, starting at 0</param>
        /// <param name="analogMask">The resolution mask used to remove noise information, based on the resolution of the acquisition board</param>
        /// <param name="markerMask">The mask used to mask out digital-marker-information that is stored in bits next to the resolution bits</param>
        /// <param name="range">The analog-input range that has been used when acquiring the data</param>
        /// <param name="offset">The analog input offset in percent that has been used when acquiring the data</param>
        /// <param name="voltToPhysicalFactor">The factor used to convert 'bins to volts' of this channel</param>
        /// <param name="voltToPhysicalConstant">The constant used to convert 'bins to volts' of this channel</param>
        public BdChannel(FileWriter writer, BdCluster bdCluster, int boardIndex, int inputIndex, int analogMask, int markerMask, double range, double offset, double voltToPhysicalFactor, double voltToPhysicalConstant)
        {
            _writer = writer;

            Cluster = bdCluster;
            BoardIndex = boardIndex;
            InputIndex = inputIndex;
            AnalogMask = analogMask;
            Range = range;
            Offset = offset;

            // The read-only wrapper is a view over _blocks, so blocks added later appear in Blocks
            // as well.
            _readOnlyBlocks = new ReadOnlyCollection<BdBlock>(_blocks);

            // The input header is written immediately, so channels are written in the order they
            // are created.
            _writer.WriteInputHeader(boardIndex, inputIndex, analogMask, markerMask, range, offset, voltToPhysicalFactor, voltToPhysicalConstant, bdCluster.ClusterNumber);
        }

        /// <summary>
        /// The parent cluster
        /// </summary>
        public BdCluster Cluster { get; }

        /// <summary>
        /// The acquisition boards internal index used to identify the board used to acquire the data of this channel
        /// </summary>
        public int BoardIndex { get; }

        /// <summary>
        /// The inputs internal index identifying the analog-input that has been used to acquire the data of this channel
        /// </summary>
        public int InputIndex { get; }

        /// <summary>
        /// Mask used to mask out noise information of the acquired data
        /// </summary>
        public int AnalogMask { get; }

        /// <summary>
        /// Constant used to offset the result of the bins to volts conversion algorithm
        /// </summary>
        public double BinToVoltConstant
        {
            get
            {
                // The cached info is read from the reader, not taken from the voltToPhysical
                // values given to the constructor, so it can only return what the file already
                // holds.
                if (_inputInfo == null) _writer.Reader.GetInputInfo(Cluster.ClusterNumber, InputIndex, ref _inputInfo);
                // ReSharper disable once PossibleNullReferenceException
                return _inputInfo.BinToVoltConstant;
            }
        }

        /// <summary>
        /// Factor used in the bins to volts conversion algorithm
        /// </summary>
        public double BinToVoltFactor
        {
            get
            {
                if (_inputInfo == null) _writer.Reader.GetInputInfo(Cluster.ClusterNumber, InputIndex, ref _inputInfo);
                // ReSharper disable once PossibleNullReferenceException
                return _inputInfo.BinToVoltFactor;
            }
        }

        /// <summary>
        /// Gets a list of blocks that belong to this channel
        /// </summary>
        public ReadOnlyCollection<BdBlock> Blocks { get { return _readOnlyBlocks; } }

        /// <summary>
        /// Gets or sets the name of the channel/input to improve future identification
        /// </summary>
        public string Name
        {
            get
            {
                // Attributes are read and written with the cluster number; the name is stored
                // under the "ChName" key.
                _writer.Reader.GetAttribute(Cluster.ClusterNumber, InputIndex, "ChName", out string result);
                return result;
            }
            set
            {
                // Setting the name writes it straight to the file each time; nothing is cached
                // here.
                _writer.SetAttribute(InputIndex, "ChName", value, Cluster.ClusterNumber);
            }
        }

        /// <summary>
        /// Gets or sets the physical unit of the data described by this channel
        /// if and only if 'BinToVoltConstant' and 'BinToVoltFactor' have been set correctly and the acquired data has voltage information
        /// </summary>
        public string PhysicalUnit
        {
            get
            {
                _writer.Reader.GetAttribute(Cluster.ClusterNumber, InputIndex, "ChPhysUnit", out string result);
                return result;
            }
            set
            {
                _writer.SetAttribute(InputIndex, "ChPhysUnit", value, Cluster.ClusterNumber);
            }
        }

        /// <summary>
        /// Gets the analog-ranges/ rangeIndex, defined in the data acquisition SDK,  of this channel
        /// </summary>
        public double Range { get; }

        /// <summary>
        /// Gets the analog-input offset in percent
        /// </summary>
        public double Offset { get; }

        /// <summary>
        /// Appends a new data block to this channel
        /// </summary>
        public BdBlock AppendBlock()
        {
            // The new block number equals the current block count, so numbers run from 0 without
            // gaps and match positions in Blocks.
            var newblock = new BdBlock(_writer, this, Blocks.Count);
            _blocks.Add(newblock);
            return newblock;
        }
    }
}
