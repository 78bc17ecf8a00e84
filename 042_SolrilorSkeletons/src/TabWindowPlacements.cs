namespace Solrilor.Skeletons
{
    /// <summary>
    /// Where a new display or table is placed beside the active one.
    /// </summary>
    public class TabWindowPlacements
    {
        public enum Placement
        {
            Top,
            Bottom,
            Left,
            Right
        }
    }
}
