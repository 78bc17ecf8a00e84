/*
 * Flags that set which units a duration may be displayed in and which it may be entered in, each
 * flag matching a DurationEditUnit value.
 */
using System;


namespace Solrilor.TransPC.ControlPanel
{
    [Flags]
    public enum DurationEditUnitModes
    {
        //each enum value maps to DurationEditUnit value
        DisplaySamples = 0x01,
        DisplayTime = DisplaySamples << 1,
        DisplayPercent = DisplayTime << 1,
        /// <summary>
        /// Enter flags start at 0x100, so they sit in the second byte and never overlap the display
        /// flags in the low bits.
        /// </summary>
        EnterSamples = 0x100,
        EnterTime = EnterSamples << 1,
        EnterPercent = EnterTime << 1,
        SamplesOnly = DisplaySamples | EnterSamples,
        TimeOnly = DisplayTime | EnterTime,
        PercentOnly = DisplayPercent | EnterPercent,
        SamplesAndTime = SamplesOnly | TimeOnly | EnterPercent
    }
}
