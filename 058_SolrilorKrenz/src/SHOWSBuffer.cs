/*
 * Delegates and plain data holders shared by the reader and the writer. A KrenzChannel owns a list
 * of KrenzBlock objects and the scaling constants for its samples. The writer pulls raw samples
 * through GetNextDataRaw and reports progress through SamplesWritten, first with count 0 and then
 * once per chunk written.
 */
using System;
using System.Collections.Generic;

namespace Solrilor.Krenz
{
    public delegate void SamplesWritten(String filepath, int count);
    public delegate int[] NextRawData(int count);
    public delegate byte[] NextData(int count);

    public class KrenzBlock
    {
        public System.DateTime StartTime { get; set; }
        public double SampleRateHertz { get; set; }
        public double TriggerTimeSeconds { get; set; }
        /// <summary>
        /// The reader sets this to the negated trigger time times the sample rate, e.g. a trigger
        /// time of -0.5 s at 1000 Hz gives 500.
        /// </summary>
        public long ReducedTriggerSample { get; set; }
        public long BlockLength { get; set; }
        public long ReducedBlockLength { get; set; }
        public double ReducedSampleRateHertz { get; set; }

        public NextRawData GetNextDataRaw { get; set; }
    }

    public class KrenzChannel
    {
        public System.Collections.Generic.List<KrenzBlock> Blocks { get; } = new System.Collections.Generic.List<KrenzBlock>();
        public string Name { get; set; }
        public double BinToVoltFactor { get; set; }
        public double VoltToPhysicalFactor { get; set; }
        public double BinToVoltConstant { get; set; }
        public double VoltToPhysicalConstant { get; set; }
        public double BinToPhysicalFactor { get; set; }
        public double BinToPhysicalConstant { get; set; }
        public string PhysicalUnit { get; set; }
        public string TimeUnit { get; set; }
    }
}
