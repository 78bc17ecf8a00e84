/*
 * A channel is one input inside a measurement, holding its bit masks and its conversion factors
 * from bins to volts and from volts to physical units. Its blocks are read through a read-only
 * collection. They are added through the AppendBlock overloads and removed by group name.
 * Measurement creates channels and uses AppendBlock(IBlock, bool) to copy blocks from a template
 * channel.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Solrilor.HdfFiles.FileStructure
{
    public interface IChannel
    {
        /// <summary>
        /// Measurement.AppendRawChannel() passes 0xFFFF as the analog mask and 0 as the marker
        /// mask.
        /// </summary>
        int AnalogMask { get; }

        int MarkerMask { get; }

        int NumberOfMarkerBits { get; }

        int ResolutionInBits { get; }

        double BinToVoltFactor { get; set; }

        double BinToVoltConstant { get; set; }

        /// <summary>
        /// Bin-to-physical factor and constant are get-only, while the bin-to-volt and
        /// volt-to-physical pairs can be set.
        /// </summary>
        double BinToPhysicalFactor { get; }

        double BinToPhysicalConstant { get; }

        double VoltToPhysicalFactor { get; set; }

        double VoltToPhysicalConstant { get; set; }

        string PhysicalUnit { get; set; }

        bool HasRawData { get; }

        IMeasurement Measurement { get; }

        double RangeMin { get; set; }

        double RangeMax { get; set; }

        string Comparator { get; set; }

        double ComparatorLevel { get; set; }

        double ComparatorHysteresis { get; set; }

        string UniqueInputID { get; set; }

        string OperationMode { get; set; }

        string ChannelName { get; set; }

        string ChannelDescription { get; set; }

        string TriggerMode { get; set; }

        /// <summary>
        /// This list can't be changed directly; the AppendBlock and RemoveBlock methods change it.
        /// </summary>
        ReadOnlyCollection<IBlock> Blocks { get; }

        string Name { get; set; }

        string DeviceName { get; set; }

        string ChannelType { get; set; }

        long TotalBlockLength { get; }

        void SetMetaData(IChannel sourceChannel, bool copyName);

        IBlock AppendBlock();

        IBlock AppendBlock(BlockCreationInformation information);

        IBlock AppendBlock(long blockLength);

        /// <summary>
        /// Measurement.AppendChannel with copyBlocks calls this with copyData true for each block
        /// of the template, in order.
        /// </summary>
        IBlock AppendBlock(IBlock templateBlock, bool copyData);

        void RemoveCurrentBlockFromDictionary();

        void RemoveBlocks(List<string> groupNames);

        void RemoveBlock(string groupName);
    }

    public enum TimeBaseSource
    {
        /// <summary>
        /// Local clock
        /// </summary>
        Internal,

        /// <summary>
        /// External clock
        /// </summary>
        External,
    }
}
