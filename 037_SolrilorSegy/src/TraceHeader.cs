/*
 * Lays out one 240-byte trace header as a struct whose fields hold raw values in the file's byte
 * order. ReadSegy marshals each trace header straight into it, TraceHeaderEndianness converts
 * selected fields, and WriteSegy writes it back through ArrayHelper.StructToByteArray. The
 * byte-array fields are never converted and pass through as raw bytes.
 */
using System.Runtime.InteropServices;

namespace Solrilor.Segy
{
    /// <summary>
    /// Declaration order is the marshaled order. The field sizes add up to exactly 240 bytes, and
    /// every int falls on a multiple of 4 and every short on an even offset, so no padding shifts a
    /// field from its listed position.
    /// </summary>
    public struct TraceHeader
    {
        /// <summary>
        /// The trailing numbers are 1-based byte positions within this trace header, not within the
        /// file; in the file each trace header follows the previous trace's samples.
        /// </summary>
        public int TraceSequenceNrLine;         // 1-4
        public int TraceSequenceNrSegy;         // 5-8
        public int OriginalFieldRecordNr;       // 9-12
        public int TraceNrOriginalFieldRecord;  // 13-16
        public int EnergySourcePtNr;            // 17-20
        public int EnsembleNr;                  // 21-24
        public int TraceNrWithinEnsemble;       // 25-28
        public short TraceIdentificationCode;   // 29-30
        public short NrVerticallySummedTraces;  // 31-32
        public short NrHorizontallyStackedTraces;// 33-34
        public short DataUse;                   // 35-36
        public int DistanceFromCenterOfSource;  // 37-40
        public int ReceiverGroupElevation;      // 41-44
        public int SirfaceElevationAtSource;    // 45-48
        public int SourceDepthBelowSurface;     // 49-52
        public int DateElevationAtReceiver;     // 53-56
        public int DateElevationAtSource;       // 57-60
        public int WaterDepthAtSource;          // 61-64
        public int WaterDepthAtGroup;           // 65-68
        public short ScalarElevations;          // 69-70
        public short ScalarCoordinates;         // 71-72
        public int SourceCoordinateX;           // 73-76
        public int SourceCoordinateY;           // 77-80
        public int GroupCoordinateX;            // 81-84
        public int GroupCoordinateY;            // 85-88
        public short CoordinateUnits;           // 89-90
        public short WeatheringVelocity;        // 91-92
        public short SubweatheringVelocity;     // 93-94
        public short UpholeTimeAtSourceMs;      // 95-96
        public short UpholeTimeAtGroupMs;       // 97-98
        public short SourceStaticCorrectionMs;  // 99-100
        public short GroupStaticCorrectionMs;   // 101-102
        public short TotalStaticMs;             // 103-104
        public short LagTimeA;                  // 105-106
        public short LagTimeB;                  // 107-108
        public short DelayRecordingTime;        // 109-110
        public short MuteTimeStartMs;           // 111-112
        public short MuteTimeEndMs;             // 113-114
        /// <summary>
        /// ReadSegy takes the trace's sample count from this field, while WriteSegy sizes trace
        /// data from the binary header's NrOfSamplesPerTrace instead.
        /// </summary>
        public short NrOfSamplesInTrace;        // 115-116
        public short SampleIntervalUs;          // 117-118
        public short GainTypeOfFIeldInstruments;// 119-120
        public short InstrumentGainConstantdB;  // 121-122
        public short InstrumentEarlyOrInitialGaindB;//123-124
        public short Correlated;                // 125-126
        public short SweepFrequencyAtStartHz;   // 127-128
        public short SweepFrequencyAtEndHz;     // 129-130
        public short SweepLengthMs;             // 131-132
        public short SweepType;                 // 133-134
        public short SweepTraceTaperLengthStartMs;// 135-136
        public short SweepTraceTaperLengthEndMs;// 137-138
        public short TaperType;                 // 139-140
        public short AlsiasFilterFrequencyHz;   // 141-142
        public short AliasFilterSlopedB;        // 143-144
        public short NotchFilterFrequencyHz;    // 145-146
        public short NotchFilterSlopedB;        // 147-148
        public short LowCutFrequencyHz;         // 149-150
        public short HighCurFrequencyHz;        // 151-152
        public short LowCutSlopedB;             // 153-154
        public short HighCutSlopedB;            // 155-156
        public short YearDataRecorded;          // 157-158
        public short DayOfYear;                 // 159-160
        public short HourOfDay;                 // 161-162
        public short MinuteOfHour;              // 163-164
        public short SecondsOfMinute;           // 165-166
        public short TimeBasisCode;             // 167-168
        public short TraceWeithingFactor;       // 169-170
        public short GephoneGroupNrOfRollSwitchPosOne;// 171-172
        public short GephoneGroupNrOfTraceNumberOneWithinOriginalFieldRecord;// 173-174
        public short GephoneGroupNrOfLastTraceWithinOriginalFieldRecord;// 175-176
        public short GapSize;                   // 177-178
        public short OverTravelAssociatedWithTaperBeginningOrEndOfLine;//179-180
        /// <summary>
        /// First int after the run of 46 shorts that starts at byte 89 and ends at 180, so it
        /// begins at offset 180, a multiple of 4.
        /// </summary>
        public int XCoordinateOfEnsemble;       // 181-184
        public int YCoordinateOfEnsemble;       // 185-188
        public int PoststackInline3D;           // 189-192
        public int PoststackDataCrossLine3D;    // 193-196
        public int ShotpointNr;                 // 197-200
        public short ScalarShotpointNrInTraceHEader;// 201-202
        public short TraceValueMeasurementUnit; // 203-204
        /// <summary>
        /// ByValArray marshals this as exactly 6 inline bytes; in a default TraceHeader, such as
        /// the one ReadSegy returns after the last trace, all four byte arrays are null.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] TransductionConstant;     // 205-210
        /// <summary>
        /// Starts at offset 210, an even offset right after the 6-byte array, so no padding is
        /// inserted.
        /// </summary>
        public short TransductionUnits;         // 211-212
        public short DeviceTraceIndentifier;    // 213-214
        public short ScalarTimesSpecifiedTraceHeader;// 215-216
        public short SourceTypeOrientedEnergy;  // 217-218
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] SourceEnergyDirection;    // 219-224
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] SourceMeasurement;        // 225-230
        public short SourceMEasurementUnit;     // 231-232
        /// <summary>
        /// These last 8 bytes take the struct from 232 to 240 bytes.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 8)]
        public byte[] Unassigned1;              // 233-240
    }
}
