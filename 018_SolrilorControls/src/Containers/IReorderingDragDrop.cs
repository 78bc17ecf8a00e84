using System.Collections.Generic;
using System.Windows.Forms;

namespace Solrilor.Controls.Containers
{
    /// <summary>
    /// Implemented by containers that reorder children by drag and drop, while letting some
    /// controls opt out.
    /// </summary>
    public interface IReorderingDragDrop
    {
        /// <summary>
        /// All the controls that are excluded from drag 
        /// and drop should be in here.
        /// </summary>
        HashSet<Control> ExcludedDragDropControls { get; }

    }
}
