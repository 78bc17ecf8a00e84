using ProtoBuf;
using System;
using System.Collections.Generic;

namespace Solrilor.HdfFiles.FileStructure
{
    /// <summary>
    /// Represents a Block of data
    /// </summary>
    [ProtoContract()]
    public class BinaryBlock
    {
        /// <summary>
        /// Starts with an empty list so that StartSamples is never null after construction.
        /// </summary>
        public BinaryBlock()
        {
            StartSamples = new List<ulong>();
        }

        /// <summary>
        /// The  StartSamples
        /// </summary>
        [ProtoMember(1)]
        public List<ulong> StartSamples { get; set; }

        /// <summary>
        /// The length of a block
        /// </summary>
        [ProtoMember(2)]
        public ulong BlockLength { get; set; }

        /// <summary>
        /// Time of the trigger in seconds seen from the start time of the block
        /// </summary>
        [ProtoMember(3)]
        public double TriggerTimeSeconds { get; set; }

        /// <summary>
        /// only for Transient measurements, but only changable in Scope.
        /// </summary>
        [ProtoMember(4)]
        public long TriggerSample { get; set; }

        /// <summary>
        /// Sample rate in Hertz
        /// </summary>
        [ProtoMember(5)]
        public double SampleRateHertz { get; set; }

        /// <summary>
        /// The time the data block has been acquired
        /// </summary>
        [ProtoMember(6)]
        public DateTime StartTime { get; set; }
    }
}
