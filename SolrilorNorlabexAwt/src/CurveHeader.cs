using System.IO;

namespace Solrilor.NorlabexAwt
{
   /// <summary>
   /// A point in time of an .awt file: whole seconds since 1 January 1970 (hi) and a nanosecond
   /// offset to them (lo).
   /// </summary>
   public struct TPTime
   {
      public uint Seconds;
      public uint NanoSec;
   }

   /// <summary>
   /// The header of one curve (channel) of an .awt file.
   /// </summary>
   /// <remarks>
   /// File layout (little endian): "AWT1", the number of curves (Int32), the curve headers in the
   /// field order below, then the samples of each curve in turn, one Int32 per sample. A sample
   /// is (raw &amp; AnalogMask) * BinToVoltFactor + BinToVoltConstant volts, and volts times
   /// VoltToPhysicalFactor plus VoltToPhysicalConstant is the physical value.
   /// </remarks>
   public class CurveHeader
   {
      public const int UnitLength = 16;

      /// <summary>
      /// Channel number, counted from 1 over the boards.
      /// </summary>
      public int ChnNum;
      /// <summary>
      /// Physical unit as a Pascal string (length byte, then the characters).
      /// </summary>
      public byte[] xUserUnit = new byte[UnitLength];
      public TPTime StartTime;
      public TPTime TriggerPoint;
      /// <summary>
      /// Sample period in nanoseconds.
      /// </summary>
      public double TbRate;
      /// <summary>
      /// Number of samples before the trigger.
      /// </summary>
      public long PreTrigger;
      public long BlockLength;
      public int AnalogMask;
      public double BinToVoltFactor;
      public double BinToVoltConstant;
      public double VoltToPhysicalFactor;
      public double VoltToPhysicalConstant;

      internal void Write(BinaryWriter w)
      {
         w.Write(ChnNum);
         w.Write(xUserUnit, 0, UnitLength);
         w.Write(StartTime.Seconds);
         w.Write(StartTime.NanoSec);
         w.Write(TriggerPoint.Seconds);
         w.Write(TriggerPoint.NanoSec);
         w.Write(TbRate);
         w.Write(PreTrigger);
         w.Write(BlockLength);
         w.Write(AnalogMask);
         w.Write(BinToVoltFactor);
         w.Write(BinToVoltConstant);
         w.Write(VoltToPhysicalFactor);
         w.Write(VoltToPhysicalConstant);
      }

      internal static CurveHeader Read(BinaryReader r)
      {
         var h = new CurveHeader();
         h.ChnNum = r.ReadInt32();
         h.xUserUnit = r.ReadBytes(UnitLength);
         h.StartTime.Seconds = r.ReadUInt32();
         h.StartTime.NanoSec = r.ReadUInt32();
         h.TriggerPoint.Seconds = r.ReadUInt32();
         h.TriggerPoint.NanoSec = r.ReadUInt32();
         h.TbRate = r.ReadDouble();
         h.PreTrigger = r.ReadInt64();
         h.BlockLength = r.ReadInt64();
         h.AnalogMask = r.ReadInt32();
         h.BinToVoltFactor = r.ReadDouble();
         h.BinToVoltConstant = r.ReadDouble();
         h.VoltToPhysicalFactor = r.ReadDouble();
         h.VoltToPhysicalConstant = r.ReadDouble();
         return h;
      }
   }
}
