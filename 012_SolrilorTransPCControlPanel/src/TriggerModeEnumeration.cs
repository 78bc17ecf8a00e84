/*
 * Lists trigger modes with fixed numbers: slope, window, pulse, delay and period comparisons, then
 * state and slew rate.
 */
namespace Solrilor.TransPC.ControlPanel
{
    public enum TriggerModeEnumeration
    {
        Slope = 0,
        Window = 1,
        Pulse_Longer_T = 2,
        Pulse_Shorter_T = 3,
        Pulse_NotEqual = 4,
        Pulse_Equal = 5,
        Delay_Longer_T = 6,
        Delay_Shorter_T = 7,
        Delay_Equal = 8,
        Delay_NotEqual = 9,
        Period_Longer_T = 10,
        Period_Shorter_T = 11,
        Period_Equal = 12,
        Period_NotEqual = 13,
        State = 14,
        SlewRate = 15
    }
}
