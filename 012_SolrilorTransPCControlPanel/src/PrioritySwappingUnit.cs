/*
 * Marks whether a unit acts as primary or secondary when priority is swapped, or takes no part.
 */
namespace Solrilor.TransPC.ControlPanel
{
    public enum PrioritySwappingUnit
    {
        None = 0,
        Primary = 1,
        Secondary = 2
    }
}
