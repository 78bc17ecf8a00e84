using System;

namespace Solrilor.NorlabexAwt
{
   public static class DataHelper
   {
      internal const int ChunkSize = 1024 * 1024;

      /// <summary>
      /// Reads blockLength samples through getNext and gives the bin-to-volt scaling that maps the
      /// codes 0 to 2^bits - 1 onto their range (factor 1 when all samples are equal).
      /// </summary>
      public static void GetRawDataInfos(int bits, long blockLength, NextData getNext, out double factor, out double constant)
      {
         double min = double.PositiveInfinity;
         double max = double.NegativeInfinity;
         for (long read = 0; read < blockLength; )
         {
            double[] data = getNext((int)Math.Min(ChunkSize, blockLength - read));
            if (data == null || data.Length == 0)
            {
               break;
            }
            foreach (double value in data)
            {
               min = Math.Min(min, value);
               max = Math.Max(max, value);
            }
            read += data.Length;
         }
         constant = double.IsInfinity(min) ? 0 : min;
         factor = max > min ? (max - min) / (Math.Pow(2, bits) - 1) : 1;
      }
   }
}
