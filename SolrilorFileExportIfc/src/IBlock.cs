using System;

namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// One block of a channel to export. The Reduced values describe the data after data reduction;
   /// GetNextData and GetNextDataRaw hand the samples out in order, count at a time.
   /// </summary>
   public interface IBlock
   {
      long BlockLength { get; }
      long ReducedBlockLength { get; }
      double ReducedSampleRateHertz { get; }
      long ReducedTriggerSample { get; }
      DateTime StartTime { get; }
      double TriggerTimeSeconds { get; }
      bool HasRawData { get; }
      double[] GetNextData(int count);
      int[] GetNextDataRaw(int count);
   }
}
