/*
 * Declares an update flag, a parent-update flag and a refresh.
 */
namespace Solrilor.Documentation
{
    public interface IUpdateControl
    {
        bool NeedsUpdate { get; set; }
        bool UpdateParent { get; }
        void Refresh();
    }
}
