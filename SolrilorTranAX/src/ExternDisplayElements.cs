using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Solrilor.Plots;
using Solrilor.Skeletons;

namespace Solrilor.TranAX
{
    /// <summary>
    /// The displays and tables of the workspace for its pages and the formula functions: linked
    /// displays and tables and the display functions find them by the skeleton's lookups, and the data
    /// sources hand their results on to the main window's thread; the other settings are the defaults.
    /// </summary>
    public class ExternDisplayElements : DefaultExternDisplayElements, IExternDisplayElements
    {
        private readonly TabbedSkeleton _skeleton;
        private readonly SynchronizationContext _mainGuiSyncCtx = SynchronizationContext.Current;

        public ExternDisplayElements(TabbedSkeleton skeleton)
        {
            _skeleton = skeleton;
            // A display is known by its page's title: linked displays list it and find it by that name.
            _skeleton.WfmDisplayCreated += (s, e) => TitleFromPage(e.WfmDisplay);
            _skeleton.WfmDisplayRenamed += (s, e) => TitleFromPage(e.WfmDisplay);
        }

        private void TitleFromPage(WaveformDisplay display)
        {
            var page = _skeleton.GetTabPage(display);
            if (page != null)
                display.Title = page.Title;
        }

        SynchronizationContext IExternDisplayElements.MainGuiSyncCtx
        {
            get { return _mainGuiSyncCtx; }
        }

        event EventHandler<WfmDisplayChangedEventArgs> IExternDisplayElements.WfmDisplayRenamed
        {
            add { _skeleton.WfmDisplayRenamed += value; }
            remove { _skeleton.WfmDisplayRenamed -= value; }
        }

        event EventHandler<WfmDisplayChangedEventArgs> IExternDisplayElements.WfmDisplayDeleted
        {
            add { _skeleton.WfmDisplayDeleted += value; }
            remove { _skeleton.WfmDisplayDeleted -= value; }
        }

        /// <summary>
        /// The displays of these modes on the page of control.
        /// </summary>
        IEnumerable<WaveformDisplay> IExternDisplayElements.GetWaveformDisplays(WaveformDisplay.WfmSlaveMode[] modes, Control control)
        {
            return _skeleton.GetWaveformDisplaysFromTab(modes, control);
        }

        WaveformDisplay IExternDisplayElements.GetWaveformDisplayByName(string name)
        {
            return _skeleton.GetWaveformDisplayByName(name);
        }

        IEnumerable<IGenericScalarTable> IExternDisplayElements.ScalarTables
        {
            get { return _skeleton.GetScalarTables(); }
        }

        IGenericScalarTable IExternDisplayElements.GetScalarTableByName(string name)
        {
            return _skeleton.GetScalarTablesOrHarmonicTableByName(name);
        }
    }
}
