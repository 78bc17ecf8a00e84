using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;

using Solrilor.AddIn.Layout;
using Solrilor.Interfaces.Services;

namespace Solrilor.AddIn.Host
{
    /// <summary>
    /// Interface to host.
    /// </summary>
    [InheritedExport(typeof(IHost))]
    public interface IHost : IServiceLocator
    {
        /// <summary>
        /// Gets the <see cref="System.Windows.Forms.Ribbon"/>.
        /// </summary>
        Ribbon Ribbon { get; }

        /// <summary>
        /// Gets the tab where all plugins put their user interface.
        /// </summary>
        RibbonTab PluginTab { get; }

        /// <summary>
        /// Gets the panel where all plugins put their user interface.
        /// </summary>
        RibbonPanel PluginPanel { get; }

        /// <summary>
        /// Liefert die definierten CustomDescriptions
        /// </summary>
        CustomControlDescription GetCustomDescription(System.Type addIn, System.Type control);

        /// <summary>
        /// Erzeugt ein neues Tab-Window auf dem übergebenen Control
        /// </summary>
        void CreateTabPage(string title, Control control, CustomControlDescription desc);

        /// <summary>
        /// Erzeugt ein neues Fenster auf dem übergebenen Control
        /// </summary>
        System.Windows.Forms.Form CreateWindow(string title, Control control, bool modal, CustomControlDescription desc);

        /// <summary>
        /// Erzeugt ein Dockablefenster, welches ohne Layout Description immer hinzukommt.
        /// </summary>
        void CreateDockableWindow(string title, System.Windows.Forms.Control control, CustomControlDescription desc);

        /// <summary>
        /// Erzeugt ein Dockablefenster, welches ohne Layout Description immer hinzukommt.
        /// </summary>
        /// <param name="title">Titel des DockableWindows</param>
        /// <param name="control">Control welches dargestellt wird</param>
        /// <param name="desc">CustomControlDescription um eine directe Zuordnung zum Host und Layoutdateien zu haben.</param>
        /// <param name="dockLocation">Leiste an der das DockableWindow platziert wird. DockLocations:Left, Right, Top, Bottom, Floating</param>
        /// <returns>Erzeugtes DockableWindow</returns>
        IDockableWindow CreateDockableWindow(string title, Control control, CustomControlDescription desc, DockLocation dockLocation);

        /// <summary>
        /// Erzeugt ein Dockablefenster, welches Layout Description einmalig hinzukommt.
        /// </summary>
        void CreateSingleDockableWindow(string title, Control control, CustomControlDescription desc);

        /// <summary>
        /// Erzeugt ein Dockablefenster, welches Layout Description einmalig hinzukommt.
        /// </summary>
        /// <param name="title">Titel des DockableWindows</param>
        /// <param name="control">Control welches dargestellt wird</param>
        /// <param name="desc">CustomControlDescription um eine directe Zuordnung zum Host und Layoutdateien zu haben.</param>
        /// <param name="dockLocation">Leiste an der das DockableWindow platziert wird. DockLocations:Left, Right, Top, Bottom, Floating</param>
        /// <returns>Erzeugtes DockableWindow</returns>
        IDockableWindow CreateSingleDockableWindow(string title, Control control, CustomControlDescription desc, DockLocation dockLocation);

        /// <summary>
        /// Receives a single argument string; the contract sets no format for it.
        /// </summary>
        void SetArgument(string argument);

        /// <summary>
        /// Read-only, so plugins can query the language but not change it through this interface.
        /// </summary>
        string Language { get; }
    }
}
