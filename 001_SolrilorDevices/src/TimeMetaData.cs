/*
 * Timing of one block, with its start and end in seconds derived from the trigger position.
 * StopTriggerSample starts at -1.
 */
using System;

namespace Solrilor.Devices
{
    public class TimeMetaData
    {
        public TimeMetaData()
        {
            StopTriggerSample = -1;
        }

        public double SampleRate { get; set; }


        public long BlockLength { get; set; }

        public double TriggerTime { get; set; }
        public long TriggerSample { get; set; }
        public long StopTriggerSample { get; set; }
        public DateTime StartTime { get; set; }
        public bool IsGrowing { get; set; }
        public int BoardIndex { get; set; }
        public int InputIndex { get; set; }
        public int BlockNr { get; set; }

        /// <summary>
        /// Trigger time minus the trigger offset; for example, TriggerTime 2.0 with TriggerSample
        /// 1000 at 1000 Hz gives 1.0.
        /// </summary>
        public double BlockStartSeconds
        {
            get
            {
                return this.TriggerTime - this.TriggerSample / SampleRate;
            }
        }

        /// <summary>
        /// Time of the last sample, BlockLength - 1 intervals after the start; 1000 samples at 1000
        /// Hz starting at 1.0 end at 1.999.
        /// </summary>
        public double BlockEndSeconds
        {
            get
            {
                return this.BlockStartSeconds + (BlockLength - 1) / SampleRate;
            }
        }

        public override string ToString()
        {
            return string.Format("BoardIndex: {0}, InputIndex: {1}, BlockNr: {2}, BlockLength: {3}",
                this.BoardIndex, this.InputIndex, this.BlockNr, this.BlockLength);
        }
    }
}
