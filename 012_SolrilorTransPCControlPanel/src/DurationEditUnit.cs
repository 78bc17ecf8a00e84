/*
 * Names the unit a duration is shown or entered in.
 */
namespace Solrilor.TransPC.ControlPanel
{
    public enum DurationEditUnit
    {
        Samples,
        Time,
        Percent
    }
}
