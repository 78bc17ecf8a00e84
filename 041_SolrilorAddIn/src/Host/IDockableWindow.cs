using System.Drawing;

namespace Solrilor.AddIn.Host
{
    /// <summary>
    /// Implementiert ein DockableWindow, welches von plugins erzeugt und eingeschalte 
    /// werden kann.
    /// </summary>
    public interface IDockableWindow
    {
        string Title { get; set; }
        string UniqueName { get; }
        /// <summary>
        /// Write-only: the dock edge can be set but not read back through this interface.
        /// </summary>
        DockLocation DockLocation { set; }
        /// <summary>
        /// Display, floating and auto-hide sizes are kept as three separate values, each readable
        /// and writable.
        /// </summary>
        Size DisplaySize { get; set; }
        Size FloatingSize { get; set; }
        Size AutoHideSize { get; set; }
    }
}
