using System;

namespace Solrilor.NorlabexAwt
{
   /// <summary>
   /// Returns the next count samples of a block in volts (or physical units for channels without
   /// raw data).
   /// </summary>
   public delegate double[] NextData(int count);

   /// <summary>
   /// Returns the next count raw samples of a block.
   /// </summary>
   public delegate int[] NextRawData(int count);

   public delegate void SamplesWritten(string filepath, int count);

   public delegate bool CheckCancellation();

   /// <summary>
   /// A channel to write into an .awt file: its input, scaling and block.
   /// </summary>
   public class AwtChannel
   {
      public string PhysicalUnit { get; set; }
      public char BoardAddress { get; set; }
      public int NrOfInputsPerBoard { get; set; }
      /// <summary>
      /// Input on the board, counted from 0.
      /// </summary>
      public int InputNumber { get; set; }
      /// <summary>
      /// ADC resolution in bits; scaled data is quantised to it.
      /// </summary>
      public int AdcSpeed { get; set; }
      public double VoltToPhysicalConstant { get; set; }
      public double VoltToPhysicalFactor { get; set; }
      public double BinToVoltConstant { get; set; }
      public double BinToVoltFactor { get; set; }
      public int AnalogMask { get; set; }
      public AwtBlock Block { get; set; }
   }

   /// <summary>
   /// The block of an AwtChannel; its samples come through GetNextDataRaw, or through GetNextData
   /// when it has no raw data.
   /// </summary>
   public class AwtBlock
   {
      public long BlockLength { get; set; }
      public long ReducedBlockLength { get; set; }
      public bool HasRawData { get; set; }
      public double ReducedSampleRateHertz { get; set; }
      public long ReducedTriggerSample { get; set; }
      public double TriggerTimeSeconds { get; set; }
      public DateTime StartTime { get; set; }
      public NextRawData GetNextDataRaw { get; set; }
      public NextData GetNextData { get; set; }
   }
}
