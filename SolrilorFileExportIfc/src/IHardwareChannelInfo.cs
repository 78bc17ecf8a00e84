namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// Where a hardware channel was recorded: board, input and ADC.
   /// </summary>
   public interface IHardwareChannelInfo
   {
      char BoardAddress { get; }
      int NrOfChannelsPerBoard { get; }
      int InputNumber { get; }
      /// <summary>
      /// ADC resolution in bits.
      /// </summary>
      int AdcSpeed { get; }
      bool HasIndividualBlocksPerInput { get; }
      bool IsDualMode { get; }
   }
}
