using Solrilor.Utils;

namespace Solrilor.FileExport.Ifc
{
   /// <summary>
   /// One block asked for by an export: its number, the sample range (end included) and the
   /// data reduction.
   /// </summary>
   public class BlockDescriptionJob
   {
      public BlockDescriptionJob(int blockNr, long startSample, long endSample, DataReductionInfo reductionInfo)
      {
         BlockNr = blockNr;
         StartSample = startSample;
         EndSample = endSample;
         ReductionInfo = reductionInfo;
      }

      public int BlockNr { get; private set; }
      public long StartSample { get; private set; }
      public long EndSample { get; private set; }
      public DataReductionInfo ReductionInfo { get; private set; }
   }
}
