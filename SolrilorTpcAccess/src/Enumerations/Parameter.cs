namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Parameter ids of TPC_SetParameter/TPC_GetParameter. The tb* parameters belong to the time
    /// base of a board (cluster) and are addressed through any of its inputs; the others belong to
    /// one input. Names after a parameter with "= name" are other spellings callers use for it.
    /// </summary>
    public enum Parameter
    {
        /// <summary>Operation mode, a <see cref="TimeBaseMode"/> value.</summary>
        tbTimeBaseMode = 1,
        OperationMode = tbTimeBaseMode,
        /// <summary>Clock source, a <see cref="TimeBaseSource"/> value.</summary>
        tbTimeBaseSource = 2,
        tbExternalClockDiv = 3,
        /// <summary>Internal sample rate in Hz.</summary>
        tbSamplingFrequency = 4,
        Frequency = tbSamplingFrequency,
        tbExternalClockFrequency = 5,
        tbExternalTimebaseOutFrequency = 6,
        /// <summary>An <see cref="ExternalTriggerMode"/> value.</summary>
        tbExternalTriggerMode = 7,
        /// <summary>Block length in samples (block modes).</summary>
        tbBlockLength = 8,
        BlkSize = tbBlockLength,
        /// <summary>Trigger position in percent of the block length, -100 to 200; negative is pre-trigger.</summary>
        tbTriggerDelay = 9,
        tbNrOfBlocks = 10,
        BlockOutPeriod = tbNrOfBlocks,
        tbMuxMode = 11,
        tbScopeBlockLength = 12,
        tbScopeTriggerDelay = 13,
        tbScopeAutotrigger = 14,
        tbScopeSingleShot = 15,
        ScopeSingleShot = tbScopeSingleShot,
        tbCntEnableRecLengthLimit = 16,
        tbCntRecLengthLimit = 17,
        tbCntEnableStopTrigger = 18,
        tbCntStopTrailer = 19,
        tbEcrDualMode = 20,
        tbEcrPreTriggerSamples = 21,
        tbEcrPostTriggerSamples = 22,
        tbEcrNumberOfBlocksLimit = 23,
        BlockTrigPeriod = tbEcrNumberOfBlocksLimit,
        tbEcrEnableHoldoff = 24,
        tbEcrHoldoffTime = 25,
        tbEcrEnableRetrigger = 26,
        tbEcrMaxRetriggertime = 27,
        tbEcrMaximumBlockLength = 28,
        tbEcrDualSemicyclesNumDivider = 29,
        tbEcrDualEnableRecLengthLimit = 30,
        tbEcrDualMaxRecLength = 31,
        tbEcrDualEnableStopTrigger = 32,
        tbEcrDualStopTrailerSamples = 33,

        TrgGpsEnable = 50,
        GPSAlwaysActive = 51,
        HwUseEdgeInPps = 52,
        xPPS = HwUseEdgeInPps,
        HwLxiModeEnable = 53,
        xLxiSyncMode_RW = HwLxiModeEnable,
        P_LanTriggerConfig = 54,
        /// <summary>Read only: blocks recorded by the input in the current measurement.</summary>
        PhysicalRecordingLength = 55,
        /// <summary>Read only: trigger events (blocks) of the board in the current measurement.</summary>
        PositiveTriggerEventsInRun = 56,
        /// <summary>Read only: samples per block of the current operation mode.</summary>
        MaxSampleLenInput = 57,

        /// <summary>An <see cref="Enumerations.InputMode"/> value.</summary>
        InputMode = 100,
        /// <summary>An <see cref="Enumerations.InputCoupling"/> value.</summary>
        InputCoupling = 101,
        /// <summary>Input range in volts (half the span).</summary>
        RangeVolt = 102,
        PARAM_GAIN = RangeVolt,
        /// <summary>Offset of the input window in percent of the range.</summary>
        OffsetPercent = 103,
        PARAM_OFFSET = OffsetPercent,
        IcpCurrent = 104,
        FilterMode = 105,
        FilterFreq = 106,
        AveragingMode = 107,
        /// <summary>An <see cref="Enumerations.InvertMask"/> value.</summary>
        InvertMask = 108,
        PhysFactor = 109,
        PhysConstant = 110,
        TriggerOnly = 111,
        InputLock = 112,
        PARAMETER_INPUT_DELAY = 113,
        PARAMETER_OFFSETCORR = 114,

        /// <summary>A <see cref="Enumerations.TriggerMode"/> value; bit 0x8000 is master disable, bit 0x0001 input multiplier.</summary>
        InputTriggerMode = 120,
        /// <summary>Start trigger comparator, a <see cref="ComparatorMode"/> value 0 to 7.</summary>
        TriggerComparatorMode0 = 121,
        /// <summary>Stop trigger comparator, 0 to 5.</summary>
        TriggerComparatorMode1 = 122,
        /// <summary>Slew rate comparator, 0 to 3.</summary>
        SlewrateTriggerComparatorMode = 123,
        /// <summary>Trigger level A in percent of the range, -100 to 100.</summary>
        TriggerLevelA = 124,
        TriggerLevelB = 125,
        StopTriggerLevelA = 126,
        StopTriggerLevelB = 127,
        SlewratetriggerHysteresis = 128,
        SlewrateTriggerShowProduct = 129,
        SlewratetriggerDeltaTSamples = 130,
        TimerTriggerTSamples = 131,
        TimerTriggerT1Samples = 132,
        CompressionStopConditionChangable = 133,
        /// <summary>Writing 1 clears the measured overload state of the input.</summary>
        ResetOverload = 134,

        /// <summary>Marker inputs: bit mask of markers triggering on the positive slope.</summary>
        TriggersSlope = 140,
        TriggerMode = TriggersSlope,
        /// <summary>Marker inputs: bit mask of markers triggering on the negative slope.</summary>
        TriggersReverse = 141,
        ComparatorModeL = TriggersReverse,
        /// <summary>Marker inputs: bit mask of markers with a pulse width trigger.</summary>
        TriggerTSamples = 142,
        PulseWidthControlL = TriggerTSamples,
    }
}
