/*
 * Contract for objects with a named view mode, a ViewModeCollection and an update call.
 */
using Solrilor.Utils.Collections;

namespace Solrilor.Controls.Containers
{
    public interface IViewerMode
    {
        string ViewMode { get; set; }
        ViewModeCollection ViewModes { get; set; }
        void UpdateViewMode();
    }
}
