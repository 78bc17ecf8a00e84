/*
 * Chooses whether a duration range is stepped geometrically or linearly.
 */
namespace Solrilor.TransPC.ControlPanel
{
    public enum DurationEditRangeMode
    {
        Geometric,
        Linear
    }
}
