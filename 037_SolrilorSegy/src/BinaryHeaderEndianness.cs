/*
 * Wraps a copy of a BinaryHeader with a byte order so that a handful of fields can be read and
 * written as numbers instead of raw file bytes. Getters pass the stored value through
 * DataTypeHelper.ConvertFromSource only when the wrapper was built with convertFromSrc set, and
 * return it untouched otherwise. Every setter stores the value after
 * DataTypeHelper.ConvertToOrdering, whatever the flag. The three Local getters convert regardless
 * of the flag. ReadSegy builds one with the flag set to learn how many extended headers to skip,
 * and WriteSegy writes BinaryHeader out byte for byte and takes the per-trace sample count from
 * NrOfSamplesPerTraceLocal.
 */
using Solrilor.Utils;

namespace Solrilor.Segy
{
    public class BinaryHeaderEndianness
    {
        #region Fields

        /// <summary>
        /// Held by value: the constructor copies the caller's struct, so later changes to the
        /// caller's copy do not show here.
        /// </summary>
        private BinaryHeader _binaryHeader;
        private Endianness _endianness;
        /// <summary>
        /// False unless the three-argument constructor sets it; it only affects the getters without
        /// the Local suffix.
        /// </summary>
        private bool _convertFromSrc;

        #endregion

        #region Constructor

        public BinaryHeaderEndianness(BinaryHeader binaryHeader, Endianness endianness)
        {
            _binaryHeader = binaryHeader;
            _endianness = endianness;
        }

        public BinaryHeaderEndianness(BinaryHeader binaryHeader, Endianness endianness, bool convertFromSrc)
            : this(binaryHeader, endianness)
        {
            _convertFromSrc = convertFromSrc;
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Returns a copy of the struct, so assigning a field through this property does not
        /// compile; assign a whole struct here or use the typed setters.
        /// </summary>
        public BinaryHeader BinaryHeader
        {
            get { return _binaryHeader; }
            set { _binaryHeader = value; }
        }

        /// <summary>
        /// Changing this later does not rewrite values already stored; it only changes how later
        /// gets and sets convert.
        /// </summary>
        public Endianness Endianness
        {
            get { return _endianness; }
            set { _endianness = value; }
        }

        public short DataSampleFormat
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_binaryHeader.DataSampleFormat, Endianness);
                else
                    return _binaryHeader.DataSampleFormat;
            }
            set
            {
                // Converted on write even when _convertFromSrc is false, in which case the getter
                // hands back the stored, converted value rather than the number that was set.
                _binaryHeader.DataSampleFormat = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short TraceSortingCode
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_binaryHeader.TraceSortingCode, Endianness);
                else
                    return _binaryHeader.TraceSortingCode;
            }
            set
            {
                _binaryHeader.TraceSortingCode = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short FixedTraceLength
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_binaryHeader.FixedTraceLength, Endianness);
                else
                    return _binaryHeader.FixedTraceLength;
            }
            set
            {
                _binaryHeader.FixedTraceLength = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short NrOfSamplesPerTrace
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_binaryHeader.NrOfSamplesPerTrace, Endianness);
                else
                    return _binaryHeader.NrOfSamplesPerTrace;
            }
            set
            {
                _binaryHeader.NrOfSamplesPerTrace = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short SampleIntervalUS
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_binaryHeader.SampleIntervalUS, Endianness);
                else
                    return _binaryHeader.SampleIntervalUS;
            }
            set
            {
                _binaryHeader.SampleIntervalUS = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short NrOfTracesPerEnsemble
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_binaryHeader.NrOfTracesPerEnsemble, Endianness);
                else
                    return _binaryHeader.NrOfTracesPerEnsemble;
            }
            set
            {
                _binaryHeader.NrOfTracesPerEnsemble = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        public short NrOfExtendedTextualHeaders
        {
            get
            {
                if (_convertFromSrc)
                    return DataTypeHelper.ConvertFromSource(_binaryHeader.NrOfExtendedTextualHeaders, Endianness);
                else
                    return _binaryHeader.NrOfExtendedTextualHeaders;
            }
            set
            {
                _binaryHeader.NrOfExtendedTextualHeaders = DataTypeHelper.ConvertToOrdering(value, _endianness);
            }
        }

        /// <summary>
        /// Reads the same field as NrOfSamplesPerTrace, but always converts from source order, so
        /// the result does not depend on which constructor built the wrapper.
        /// </summary>
        public short NrOfSamplesPerTraceLocal
        {
            get
            {
                return DataTypeHelper.ConvertFromSource(_binaryHeader.NrOfSamplesPerTrace, Endianness);
            }
        }

        public short NrOfExtendedTextualHeadersLocal
        {
            get
            {
                return DataTypeHelper.ConvertFromSource(_binaryHeader.NrOfExtendedTextualHeaders, Endianness);
            }
        }

        public short NrOfTracesPerEnsembleLocal
        {
            get
            {
                return DataTypeHelper.ConvertFromSource(_binaryHeader.NrOfTracesPerEnsemble, Endianness);
            }
        }

        #endregion Properties
    }
}
