/*
 * Lays out the 400-byte binary file header that follows the 3200-byte textual header, as a struct
 * whose fields hold raw values in the file's own byte order. ReadSegy fills it by marshaling bytes
 * straight into it, and BinaryHeaderEndianness reads and writes a few of its fields with
 * byte-order conversion.
 */
namespace Solrilor.Segy
{
    /// <summary>
    /// Declaration order is the marshaled order: 3 ints (12 bytes), 24 shorts (48), 240 bytes, 3
    /// shorts (6) and 94 bytes sum to 400, and every short lands on an even offset, so no padding
    /// shifts a field.
    /// </summary>
    public struct BinaryHeader
    {
        /// <summary>
        /// The trailing numbers are 1-based byte positions in the whole file, so 3201 is the first
        /// byte after the textual header.
        /// </summary>
        public int JobIdentification;           // B 3201-3204 
        public int LineNumber;                  // B 3205-3208
        public int ReelNumber;                  // B 3209-3212
        public short NrOfTracesPerEnsemble;     // 3213-3214
        public short NrOfAuxiliaryTracesPerEnsemble;// 3215-3216
        public short SampleIntervalUS;          // 3217-3218
        public short SampleIntervalUSOrig;      // 3219-3220
        public short NrOfSamplesPerTrace;       // 3221-3222
        public short NrOfSamplesPerTraceOrig;   // 3223-3224
        public short DataSampleFormat;          // 3225-3226
        public short EnsembleFold;              // 3227-3228
        public short TraceSortingCode;          // 3229-3230
        public short VerticalSumCode;           // 3231-3232
        public short SweepFrequencyStart;       // 3233-3234
        public short SweepFrequencyEnd;         // 3235-3236
        public short SweepLength;               // 3237-3238
        public short SweepTypeCode;             // 3239-3240
        public short TraceNumberSweepChn;       // 3241-3242
        public short SweepStartTaperLength;     // 3243-3244
        public short SweepEndTaperLength;       // 3245-3246
        public short TaperType;                 // 3247-3248
        public short CorrelatedDataTraces;      // 3249-3250
        public short GainRecovered;             // 3251-3252
        public short AmplitudeRecoveryMethod;   // 3253-3254
        public short MeasurementSystem;         // 3255-3256
        public short ImpulsePolarity;           // 3257-3258
        public short VibratoryPolarityCode;     // 3259-3260
        /// <summary>
        /// ByValArray marshals this as exactly 240 inline bytes; a default-constructed BinaryHeader
        /// leaves both byte arrays null.
        /// </summary>
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 240)]
        public byte[] UnassignedField1;         // 3261-3500
        public short SegYFormatRevisionNr;      // 3501-3502
        public short FixedTraceLength;          // 3503-3504
        public short NrOfExtendedTextualHeaders;// 3505-3506
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.ByValArray, SizeConst = 94)]
        public byte[] UnassignedField2;         // 3507-3600
    }
}
