namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Comparator of a trigger (parameters TriggerComparatorMode0 0 to 7, TriggerComparatorMode1
    /// 0 to 5, SlewrateTriggerComparatorMode 0 to 3): slopes crossing level A, the window between
    /// levels A and B, or the signal staying above/below level A.
    /// 012 and 017 name the same values in their own words; each alias block says whose.
    /// </summary>
    public enum ComparatorMode
    {
        COMPARATOR_MODE_DISABLED = 0,
        COMPARATOR_MODE_POS_SLOPE = 1,
        COMPARATOR_MODE_NEG_SLOPE = 2,
        COMPARATOR_MODE_BOTH_SLOPES = 3,
        COMPARATOR_MODE_WINDOW_IN = 4,
        COMPARATOR_MODE_WINDOW_OUT = 5,
        COMPARATOR_MODE_ABOVE_LEVEL = 6,
        COMPARATOR_MODE_BELOW_LEVEL = 7,

        // 012 TriggerModeControl
        Above_A = COMPARATOR_MODE_POS_SLOPE,
        Below_A = COMPARATOR_MODE_NEG_SLOPE,
        Above_A_AND_Above_B = COMPARATOR_MODE_BOTH_SLOPES,
        Window_AB_Inside = COMPARATOR_MODE_WINDOW_IN,
        Window_AB_Outside = COMPARATOR_MODE_WINDOW_OUT,
        Above_A_OR_LEQB = COMPARATOR_MODE_ABOVE_LEVEL,
        Below_A_AND_Below_B = COMPARATOR_MODE_BELOW_LEVEL,

        // 012 MarkerControl, ComperatorControl, TriggerLevelControl
        Off = COMPARATOR_MODE_DISABLED,
        NoTrigger = COMPARATOR_MODE_DISABLED,
        Positive = COMPARATOR_MODE_POS_SLOPE,
        Negative = COMPARATOR_MODE_NEG_SLOPE,
        Both = COMPARATOR_MODE_BOTH_SLOPES,
        LevelUp = COMPARATOR_MODE_POS_SLOPE,
        LevelDown = COMPARATOR_MODE_NEG_SLOPE,
        LevelBoth = COMPARATOR_MODE_BOTH_SLOPES,
        Open_amp__window_Up = COMPARATOR_MODE_WINDOW_IN,
        Open_amp__window_Down = COMPARATOR_MODE_WINDOW_OUT,

        // 012 ComperatorControl
        PosSlope = COMPARATOR_MODE_POS_SLOPE,
        NegSlope = COMPARATOR_MODE_NEG_SLOPE,
        PosNegSlope = COMPARATOR_MODE_BOTH_SLOPES,
        PosPulse = COMPARATOR_MODE_POS_SLOPE,
        NegPulse = COMPARATOR_MODE_NEG_SLOPE,
        StateAbove = COMPARATOR_MODE_ABOVE_LEVEL,
        StateBelow = COMPARATOR_MODE_BELOW_LEVEL,

        // 017 RangeOffsetControl, TriggerLevel
        LevelHigh = COMPARATOR_MODE_POS_SLOPE,
        LevelLow = COMPARATOR_MODE_NEG_SLOPE,
        ThresholdRising = COMPARATOR_MODE_POS_SLOPE,
        ThresholdFalling = COMPARATOR_MODE_NEG_SLOPE,
        WindowIn = COMPARATOR_MODE_WINDOW_IN,
        WindowOut = COMPARATOR_MODE_WINDOW_OUT,
    }
}
