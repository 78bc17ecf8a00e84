using System;
using System.Collections.Generic;
using System.IO;

namespace Solrilor.NorlabexAwt
{
   /// <summary>
   /// Writes channels into one .awt file (layout: see CurveHeader), with progress and cancellation
   /// hooks.
   /// </summary>
   public class WriteAwt
   {
      internal static readonly byte[] Signature = { (byte)'A', (byte)'W', (byte)'T', (byte)'1' };

      public event SamplesWritten SamplesWrittenEvent;

      /// <summary>
      /// Asked after each chunk; true stops the write with an ArgumentException "Canceled".
      /// </summary>
      public event CheckCancellation CheckCancellationEvent;

      /// <summary>
      /// Writes the first count channels: the reduced block of each, raw data as given, scaled data
      /// quantised to AdcSpeed bits with the channel's bin-to-volt scaling.
      /// </summary>
      public bool Write(string filepath, int count, List<AwtChannel> channels)
      {
         using (var w = new BinaryWriter(new FileStream(filepath, FileMode.Create, FileAccess.Write)))
         {
            w.Write(Signature);
            w.Write(count);
            for (int i = 0; i < count; i++)
            {
               CreateHeader(channels[i]).Write(w);
            }
            for (int i = 0; i < count; i++)
            {
               WriteData(w, filepath, channels[i]);
            }
         }
         return true;
      }

      private static CurveHeader CreateHeader(AwtChannel channel)
      {
         AwtBlock block = channel.Block;
         return new CurveHeader
         {
            ChnNum = (channel.BoardAddress - 'A') * channel.NrOfInputsPerBoard + channel.InputNumber + 1,
            xUserUnit = Helper.ToPascalString(channel.PhysicalUnit, CurveHeader.UnitLength),
            StartTime = Helper.ToTPTime(block.StartTime),
            TriggerPoint = Helper.ToTPTime(block.StartTime.AddSeconds(block.TriggerTimeSeconds)),
            TbRate = block.ReducedSampleRateHertz > 0 ? 1.0e9 / block.ReducedSampleRateHertz : 0,
            PreTrigger = block.ReducedTriggerSample,
            BlockLength = block.ReducedBlockLength,
            AnalogMask = channel.AnalogMask,
            BinToVoltFactor = channel.BinToVoltFactor,
            BinToVoltConstant = channel.BinToVoltConstant,
            VoltToPhysicalFactor = channel.VoltToPhysicalFactor,
            VoltToPhysicalConstant = channel.VoltToPhysicalConstant,
         };
      }

      private void WriteData(BinaryWriter w, string filepath, AwtChannel channel)
      {
         AwtBlock block = channel.Block;
         long written = 0;
         while (written < block.ReducedBlockLength)
         {
            int n = (int)Math.Min(DataHelper.ChunkSize, block.ReducedBlockLength - written);
            int[] raw;
            if (block.HasRawData)
            {
               raw = block.GetNextDataRaw(n);
            }
            else
            {
               double[] data = block.GetNextData(n);
               raw = new int[data.Length];
               for (int i = 0; i < data.Length; i++)
               {
                  double code = Math.Round((data[i] - channel.BinToVoltConstant) / channel.BinToVoltFactor);
                  raw[i] = (int)Math.Max(0, Math.Min(channel.AnalogMask, code));
               }
            }
            // A block that has no more samples ends the data of the curve; the reader then finds
            // zeros there.
            if (raw.Length == 0)
            {
               break;
            }
            foreach (int value in raw)
            {
               w.Write(value);
            }
            written += raw.Length;

            SamplesWrittenEvent?.Invoke(filepath, raw.Length);
            if (CheckCancellationEvent != null && CheckCancellationEvent())
            {
               throw new ArgumentException("Canceled");
            }
         }
      }
   }
}
