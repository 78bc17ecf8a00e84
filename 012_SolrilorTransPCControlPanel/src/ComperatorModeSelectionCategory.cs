/*
 * Selects which comparator condition a trigger uses, from slope, window, pulse, period and delay
 * tests to slew rate and state.
 */
namespace Solrilor.TransPC.ControlPanel
{
    public enum ComperatorModeSelectionCategory
    {
        None,
        Slope,
        Window,
        SlopeAndWindow,
        PulseShorterT,
        PulseLongerT,
        PeriodShorterT,
        PeriodLongerT,
        SlewRate,
        State,
        EqualPulse,
        NotEqualPulse,
        ShortDelay,
        LongDelay,
        EqualDelay,
        NotEqualDelay,
        EqualPeriod,
        NotEqualPeriod
    }
}
