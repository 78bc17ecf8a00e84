using System;
using System.Linq;
using Solrilor.TpcAccess.Enumerations;
using Solrilor.TransPC.Devices.Api2.Internal;

namespace Solrilor.TransPC.Devices.Api2
{
    /// <summary>
    /// Holds the meta data on a block from its recording
    /// If this is an ECR measurement, the TMetaData structure holds time information about the pre/post block(s)
    /// contained within.
    /// </summary>
    public class TMetaData : IComparable
    {
        private bool _IsGrowing;
        private int _TimeBaseSource;
        private double _SampleRateHertz;
        private int _ExternalClockDivisor;
        private bool _IsEcrSingleChannel;
        private double _TriggerTimeSeconds;
        private int _EcrBoardAddress;
        private int _EcrInputNumber;
        private int _InternalBlockNr;
        private long _TriggerSample;
        private long _BlockLength;
        private long _StopTriggerSample;
        private DateTime _StartTime;

        /// <summary>
        /// Initializes a new instance of the TMetaData structure.
        /// </summary>
        public TMetaData()
        {
        }

        /// <summary>
        /// Indicates if the measurement was a growing measurement.
        /// </summary>
        public bool IsGrowing
        {
            get { return _IsGrowing; }
            set { _IsGrowing = value; }
        }

        /// <summary>
        /// 0 = internal, 1 = external time base.
        /// </summary>
        public int TimeBaseSource
        {
            get { return _TimeBaseSource; }
            set { _TimeBaseSource = value; }
        }

        /// <summary>
        /// Actual sample rate
        /// </summary>
        public double SampleRateHertz
        {
            get { return _SampleRateHertz; }
            set { _SampleRateHertz = value; }
        }

        /// <summary>
        /// Divisor if using external clock resampling
        /// </summary>
        public int ExternalClockDivisor
        {
            get { return _ExternalClockDivisor; }
            set { _ExternalClockDivisor = value; }
        }

        /// <summary>
        /// The date and time of recording start.
        /// </summary>
        public DateTime StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        /// <summary>
        /// Time when trigger occurred (see documentation)
        /// </summary>
        public double TriggerTimeSeconds
        {
            get { return _TriggerTimeSeconds; }
            set { _TriggerTimeSeconds = value; }
        }

        /// <summary>
        /// Number of samples recorded before the trigger occurred. The block contains a total of BlockLen samples, of which TrgOccurred on sample trgSample. Note that the number of samples recorded before and after a trigger depends on the time base.
        /// </summary>
        public long TriggerSample
        {
            get { return _TriggerSample; }
            set { _TriggerSample = value; }
        }

        /// <summary>
        /// Block length in number of samples
        /// </summary>
        public long BlockLength
        {
            get { return _BlockLength; }
            set { _BlockLength = value; }
        }

        /// <summary>
        /// triggerSample when the stop trigger occurred (growing measurement && internal stop trigger), 0 otherwise
        /// </summary>
        public long StopTriggerSample
        {
            get { return _StopTriggerSample; }
            set { _StopTriggerSample = value; }
        }


        /// <summary>
        /// Same start as TMin, written the other way round.
        /// </summary>
        public double BlockStartSeconds
        {
            get
            {
                return TriggerTimeSeconds - TriggerSample / SampleRateHertz;
            }
        }

        public double BlockEndSeconds
        {
            get
            {
                // End is the time of the last sample; TMax below instead gives the time one sample
                // later. Example: a start of 1.0 s with 500 samples at 1000 Hz gives 1.499 s here
                // and 1.5 s from TMax.
                return BlockStartSeconds + (BlockLength - 1) / SampleRateHertz;
            }
        }


        /// <summary>
        /// Indicates if the measurement is acquired on one or two semi-cycles on the same channel
        /// </summary>
        public bool IsEcrSingleChannel
        {
            get { return _IsEcrSingleChannel; }
            set { _IsEcrSingleChannel = value; }
        }

        /// <summary>
        /// If it is an Ecr measurement, this is the number of the module on which the Ecr channel is
        /// </summary>
        public int EcrBoardAddress
        {
            get { return _EcrBoardAddress; }
            set { _EcrBoardAddress = value; }
        }

        /// <summary>
        /// The input on which the Ecr channel is
        /// </summary>
        public int EcrInputNumber
        {
            get { return _EcrInputNumber; }
            set { _EcrInputNumber = value; }
        }

        public double TMin
        {
            // Division is by double, so a SampleRateHertz of 0 gives infinity or NaN rather than
            // an exception.
            get { return -(TriggerSample / SampleRateHertz) + TriggerTimeSeconds; }
        }

        public double TMax
        {
            get { return TMin + BlockLength / SampleRateHertz; }
        }

        internal int InternalBlockNr
        {
            get { return _InternalBlockNr; }
            set { _InternalBlockNr = value; }
        }

        #region IComparable Members

        /// <summary>
        /// Orders only by TriggerTimeSeconds; blocks with equal trigger times compare as equal
        /// regardless of start.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is TMetaData)
            {
                TMetaData metaData = (TMetaData)obj;
                if (TriggerTimeSeconds < metaData.TriggerTimeSeconds)
                    return -1;
                else if (TriggerTimeSeconds > metaData.TriggerTimeSeconds)
                    return 1;
                else
                    return 0;
            }
            else
                throw new ArgumentException("This is not a TBlock object!");
        }

        /// <summary>
        /// Compares against a bare time in seconds with the same ordering as CompareTo(object).
        /// </summary>
        public int CompareTo(double time)
        {
            if (TriggerTimeSeconds < time)
                return -1;
            else if (TriggerTimeSeconds > time)
                return 1;
            else
                return 0;
        }

        #endregion
    }
}
