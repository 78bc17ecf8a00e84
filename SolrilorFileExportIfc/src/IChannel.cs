using System.Collections.Generic;

namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// A channel handed to a file export: its name, scaling and blocks.
   /// </summary>
   public interface IChannel
   {
      string Name { get; }
      int AnalogMask { get; }
      int MarkerMask { get; }
      double BinToVoltFactor { get; }
      double BinToVoltConstant { get; }
      double VoltToPhysicalFactor { get; }
      double VoltToPhysicalConstant { get; }
      string PhysicalUnit { get; }
      bool HasRawData { get; }
      IList<IBlock> Blocks { get; }
      /// <summary>
      /// True when both channels have blocks of the same timing, so they can share one file.
      /// </summary>
      bool HasSameBlocks(IChannel otherChannel);
      bool IsHardwareChannel { get; }
      /// <summary>
      /// The recorder input of a hardware channel.
      /// </summary>
      IHardwareChannelInfo HardwareChannelInfo { get; }
      IFileChannelInfo FileChannelInfo { get; }
      IList<string> MarkerNames { get; }
   }
}
