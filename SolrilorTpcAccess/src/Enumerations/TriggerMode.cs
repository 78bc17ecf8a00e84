namespace Solrilor.TpcAccess.Enumerations
{
    /// <summary>
    /// Trigger type of an input (mode bits of parameter InputTriggerMode, which keeps 0x8000 for
    /// master disable and 0x0001 for the input multiplier). A type (none = level comparator, relative
    /// delta level, slew rate, timer) is combined with the absolute level flags A and B.
    /// 012 and 017 name the same values in their own words; each alias block says whose.
    /// </summary>
    public enum TriggerMode
    {
        None = 0x00,
        AbsolutLevelA = 0x02,
        AbsolutLevelB = 0x04,
        AbsolutLevelBAbsolutLevelA = 0x06,
        RelativeDeltaLevel = 0x10,
        RelativeDeltaLevelAbsolutLevelA = 0x12,
        RelativeDeltaLevelAbsolutLevelB = 0x14,
        RelativeDeltaLevelAbsolutLevelBAbsolutLevelA = 0x16,
        SlewrateTrigger = 0x20,
        SlewrateTriggerAbsolutLevelA = 0x22,
        SlewrateTriggerAbsolutLevelB = 0x24,
        SlewrateTriggerAbsolutLevelBAbsolutLevelA = 0x26,
        TimerTrigger = 0x30,
        TimerTriggerAbsolutLevelA = 0x32,
        TimerTriggerAbsolutLevelB = 0x34,
        TimerTriggerAbsolutLevelBAbsolutLevelA = 0x36,
        HardwareTrigger = 0x40,
        DisableTrigger = 0x80,

        // 012 TriggerModeControl
        Analog = None,
        SlewRate = SlewrateTrigger,
        PulseLongerT = TimerTrigger,
        PulseShorterT = TimerTriggerAbsolutLevelA,
        Pulse_Equal = TimerTriggerAbsolutLevelB,
        Pulse_NotEqual = TimerTriggerAbsolutLevelBAbsolutLevelA,
        PeriodLongerT = RelativeDeltaLevel,
        PeriodShorterT = RelativeDeltaLevelAbsolutLevelA,
        Period_Equal = RelativeDeltaLevelAbsolutLevelB,
        Period_NotEqual = RelativeDeltaLevelAbsolutLevelBAbsolutLevelA,
        Delay_Longer_T = AbsolutLevelA,
        Delay_Shorter_T = AbsolutLevelB,
        Delay_Equal = AbsolutLevelBAbsolutLevelA,
        Delay_NotEqual = SlewrateTriggerAbsolutLevelA,

        // 012 InputNode
        TRIGGER_MODE_COMPARATOR = None,
        TRIGGER_MODE_SLEW_RATE = SlewrateTrigger,
        TRIGGER_MODE_TIMER_RISING_EDGE = TimerTrigger,
        TRIGGER_MODE_TIMER_FALLING_EDGE = TimerTriggerAbsolutLevelA,
        TRIGGER_MODE_TIMER_RISING_EDGE_GREATER_THAN = TimerTriggerAbsolutLevelB,
        TRIGGER_MODE_TIMER_FALLING_EDGE_GREATER_THAN = TimerTriggerAbsolutLevelBAbsolutLevelA,
        TRIGGER_MODE_TIMER_TIME_GREATER_THAN = RelativeDeltaLevel,
        TRIGGER_MODE_TIMER_TIME_LESS_THAN = RelativeDeltaLevelAbsolutLevelA,
        TRIGGER_MODE_TIMED_LOW_LESS_THAN = RelativeDeltaLevelAbsolutLevelB,
        TRIGGER_MODE_TIMED_LOW_GREATER_THAN = RelativeDeltaLevelAbsolutLevelBAbsolutLevelA,
        TRIGGER_MODE_COMPAR_LONG_DELAY = AbsolutLevelA,
        TRIGGER_MODE_COMPAR_SHORT_DELAY = AbsolutLevelB,
        TRIGGER_MODE_TIMER_LONG_DELAY = AbsolutLevelBAbsolutLevelA,
        TRIGGER_MODE_TIMER_SHORT_DELAY = SlewrateTriggerAbsolutLevelA,

        // 012 MarkerControl, 017 RangeOffsetControl
        Slope = None,
        PulseWidth = TimerTrigger,
        Off = DisableTrigger,
        Edge = None,
    }
}
