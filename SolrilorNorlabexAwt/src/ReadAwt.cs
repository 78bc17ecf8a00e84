using System;
using System.IO;
using System.Linq;

namespace Solrilor.NorlabexAwt
{
   /// <summary>
   /// Reads the curve headers of an .awt file at once and the samples on request; the file is
   /// opened for each read only.
   /// </summary>
   public class ReadAwt
   {
      private readonly string _filepath;
      private readonly long[] _dataOffsets;

      /// <summary>
      /// A file that is missing, too short or not an .awt file leaves IsValid false.
      /// </summary>
      public ReadAwt(string filepath)
      {
         _filepath = filepath;
         try
         {
            using (var r = new BinaryReader(File.OpenRead(filepath)))
            {
               byte[] signature = r.ReadBytes(WriteAwt.Signature.Length);
               if (!signature.SequenceEqual(WriteAwt.Signature))
               {
                  return;
               }
               var headers = new CurveHeader[r.ReadInt32()];
               _dataOffsets = new long[headers.Length];
               for (int i = 0; i < headers.Length; i++)
               {
                  headers[i] = CurveHeader.Read(r);
               }
               long offset = r.BaseStream.Position;
               for (int i = 0; i < headers.Length; i++)
               {
                  _dataOffsets[i] = offset;
                  offset += headers[i].BlockLength * sizeof(int);
               }
               if (offset > r.BaseStream.Length)
               {
                  return;
               }
               CurveHeaders = headers;
               IsValid = true;
            }
         }
         catch (Exception)
         {
            IsValid = false;
         }
      }

      public bool IsValid { get; private set; }

      public CurveHeader[] CurveHeaders { get; private set; }

      /// <summary>
      /// Reads count physical values of curve from sample start on; min and max are set to the
      /// smallest and largest of them.
      /// </summary>
      public double[] ReadData(int curve, long start, int count, ref double min, ref double max)
      {
         CurveHeader h = CurveHeaders[curve];
         min = double.PositiveInfinity;
         max = double.NegativeInfinity;
         var data = new double[count];
         using (var r = new BinaryReader(File.OpenRead(_filepath)))
         {
            r.BaseStream.Position = _dataOffsets[curve] + start * sizeof(int);
            for (int i = 0; i < count; i++)
            {
               double volt = (r.ReadInt32() & h.AnalogMask) * h.BinToVoltFactor + h.BinToVoltConstant;
               data[i] = volt * h.VoltToPhysicalFactor + h.VoltToPhysicalConstant;
               min = Math.Min(min, data[i]);
               max = Math.Max(max, data[i]);
            }
         }
         return data;
      }
   }
}
