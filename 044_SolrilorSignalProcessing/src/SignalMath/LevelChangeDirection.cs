/*
 * Gives a level change direction as a sign: LowToHigh is plus one, HighToLow minus one.
 */
namespace Solrilor.SignalProcessing.SignalMath
{
    public enum LevelChangeDirection
    {
        LowToHigh = 1,
        HighToLow = -1,
    }
}
