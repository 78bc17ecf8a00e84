using System.Drawing.Text;

namespace Solrilor.Controls
{
	/// <summary>
	/// Per group arrangement description.
	/// </summary>
    public enum Orientation
    {
        /// <summary>
        /// Items circling around the center of radial menu. This is more like traditional radial menu.
        /// </summary>
        Circle,
        /// <summary>
        /// Items as arcs, this can be used for radial menus to support circular submenus. Or can be used 
        /// for display of several radial menus and stacking them up as arcs.
        /// </summary>
        Arc,
        /// <summary>
        /// Content is being rotated, this is best suitable for displaying longer texts.
        /// </summary>
        Rotate 
    }
}
