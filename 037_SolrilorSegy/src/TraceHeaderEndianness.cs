/*
 * Pairs a copy of one TraceHeader with a byte order and, for writing, a NextData callback that
 * produces the trace's sample bytes. Every typed property follows one rule. A getter passes the
 * stored field through DataTypeHelper.ConvertFromSource only when convertFromSrc was set, and
 * otherwise returns it as stored. A setter always stores the value after
 * DataTypeHelper.ConvertToOrdering. ReadSegy builds a temporary one with the flag set to learn a
 * trace's sample count, and uses a caller's one in ReadNextTraceData for the float byte order.
 * WriteSegy writes TraceHeader raw and pulls sample bytes from GetNextData.
 */
using Solrilor.Utils;

namespace Solrilor.Segy
{
    public class TraceHeaderEndianness
    {
        #region Fields

        /// <summary>
        /// Drives the typed properties and, through the Endianness property, is the second argument
        /// WriteSegy passes to GetNextData.
        /// </summary>
        private Endianness _endianness;
        /// <summary>
        /// Held by value; constructors that take no header leave every field zero and the byte
        /// arrays null.
        /// </summary>
        private TraceHeader _header;
        /// <summary>
        /// When null, WriteSegy writes this trace's header but no samples.
        /// </summary>
        private NextData _getNextData;
        /// <summary>
        /// False unless a constructor that takes the flag sets it.
        /// </summary>
        private bool _convertFromSrc;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// The constructors chain from fewest to most arguments, each adding one piece of state to
        /// the previous one.
        /// </summary>
        public TraceHeaderEndianness(Endianness endianness)
        {
            _endianness = endianness;
        }

        public TraceHeaderEndianness(Endianness endianness, bool convertFromSrc)
            : this(endianness)
        {
            _convertFromSrc = convertFromSrc;
        }

        public TraceHeaderEndianness(TraceHeader header, Endianness endianness, bool convertFromSrc)
            : this(endianness, convertFromSrc)
        {
            _header = header;
        }

        public TraceHeaderEndianness(TraceHeader header, 
            Endianness endianness, bool convertFromSrc, NextData getNextData)
            : this(header, endianness, convertFromSrc)
        {
            GetNextData = getNextData;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns a copy, so assigning a field through it does not compile; replace the whole
        /// struct or use the typed setters.
        /// </summary>
        public TraceHeader TraceHeader
        {
            get { return _header; }
            set { _header = value; }
        }

        /// <summary>
        /// Maps to TraceSequenceNrLine, bytes 1-4 of the trace header; int fields go through the
        /// int overloads of the conversion helpers.
        /// </summary>
        public int TraceNo
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.TraceSequenceNrLine, Endianness);
                else
                    return _header.TraceSequenceNrLine;
            }
            set
            {
                // Converted on write whatever _convertFromSrc is; with the flag false, the getter
                // then returns the stored, converted value.
                _header.TraceSequenceNrLine = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public int TraceNrWithinEnsemble
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.TraceNrWithinEnsemble, Endianness);
                else
                    return _header.TraceNrWithinEnsemble;
            }
            set
            {
                _header.TraceNrWithinEnsemble = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short TraceIdentificationCode
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.TraceIdentificationCode, Endianness);
                else
                    return _header.TraceIdentificationCode;
            }
            set
            {
                _header.TraceIdentificationCode = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        /// <summary>
        /// ReadSegy reads this through a wrapper built with convertFromSrc set and uses the
        /// converted number as the trace's sample count.
        /// </summary>
        public short NrOfSamplesInTrace
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.NrOfSamplesInTrace, Endianness);
                else
                    return _header.NrOfSamplesInTrace;
            }
            set
            {
                _header.NrOfSamplesInTrace = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short SampleIntervalUs
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.SampleIntervalUs, Endianness);
                else
                    return _header.SampleIntervalUs;
            }
            set
            {
                _header.SampleIntervalUs = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short YearDataRecorded
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.YearDataRecorded, Endianness);
                else
                    return _header.YearDataRecorded;
            }
            set
            {
                _header.YearDataRecorded = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short DayOfYear
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.DayOfYear, Endianness);
                else
                    return _header.DayOfYear;
            }
            set
            {
                _header.DayOfYear = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short HourOfDay
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.HourOfDay, Endianness);
                else
                    return _header.HourOfDay;
            }
            set
            {
                _header.HourOfDay = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short MinuteOfHour
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.MinuteOfHour, Endianness);
                else
                    return _header.MinuteOfHour;
            }
            set
            {
                _header.MinuteOfHour = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short SecondsOfMinute
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.SecondsOfMinute, Endianness);
                else
                    return _header.SecondsOfMinute;
            }
            set
            {
                _header.SecondsOfMinute = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short DelayRecordingTime
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.DelayRecordingTime, Endianness);
                else
                    return _header.DelayRecordingTime;
            }
            set
            {
                _header.DelayRecordingTime = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short MuteTimeStartMs
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.MuteTimeStartMs, Endianness);
                else
                    return _header.MuteTimeStartMs;
            }
            set
            {
                _header.MuteTimeStartMs = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short MuteTimeEndMs
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_header.MuteTimeEndMs, Endianness);
                else
                    return _header.MuteTimeEndMs;
            }
            set
            {
                _header.MuteTimeEndMs = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        /// <summary>
        /// WriteSegy calls this with at most 262,144 samples and this wrapper's Endianness, and
        /// writes whatever bytes it returns.
        /// </summary>
        public NextData GetNextData
        {
            get { return _getNextData; }
            set { _getNextData = value; }
        }
        /// <summary>
        /// Changing it later does not rewrite stored fields; it only changes later conversions and
        /// what WriteSegy passes to GetNextData.
        /// </summary>
        public Endianness Endianness
        {
            get { return _endianness; }
            set { _endianness = value; }
        }

        #endregion Properties
    }
}
