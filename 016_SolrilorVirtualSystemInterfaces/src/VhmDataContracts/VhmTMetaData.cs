/*
 * Data contract for a block's time metadata: start time, growth flag, timebase and sample rate,
 * external clock divisor, trigger and stop-trigger positions, block length, ECR selection and
 * internal block number.
 */
using System.Runtime.Serialization;

namespace Solrilor.VirtualSystem.Interfaces.VhmDataContracts
{
    [DataContract]
    public class VhmTMetaData
    {
        /// <summary>
        /// Starts as a new VhmDateTime so objects created with new never return a null start time.
        /// A deserialized object takes the value from the message, because field initializers are
        /// skipped.
        /// </summary>
        private VhmDateTime _startTime = new VhmDateTime();
        [DataMember]
        public VhmDateTime StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        [DataMember]
        public bool IsGrowing { get; set; }
        [DataMember]
        public int TimeBaseSource { get; set; }
        [DataMember]
        public double SampleRateHertz { get; set; }
        [DataMember]
        public int ExternalClockDivisor { get; set; }
        [DataMember]
        public double TriggerTimeSeconds { get; set; }
        [DataMember]
        public long TriggerSample { get; set; }
        [DataMember]
        public long BlockLength { get; set; }
        [DataMember]
        public long StopTriggerSample { get; set; }
        [DataMember]
        public bool IsEcrSingleChannel { get; set; }

        /// <summary>
        /// -1 is the default for objects created with new, set apart from the valid address 0. The
        /// same applies to EcrInputNumber.
        /// </summary>
        private int _ecrBoardAddress = -1;
        [DataMember]
        public int EcrBoardAddress
        {
            get { return _ecrBoardAddress; }
            set { _ecrBoardAddress = value; }
        }

        private int _ecrInputNumber = -1;
        [DataMember]
        public int EcrInputNumber
        {
            get { return _ecrInputNumber; }
            set { _ecrInputNumber = value; }
        }

        [DataMember]
        public int InternalBlockNr { get; set; }
    }
}
