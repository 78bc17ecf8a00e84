using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using Solrilor.Scope;
using Solrilor.Plots;
using Solrilor.ScalarTables;
using Solrilor.VideoPlayer;
using Solrilor.AddIn.Layout;
using Solrilor.AddIn;
using Solrilor.Documentation.Layout;
using Solrilor.Documentation;
using Solrilor.FormulaEditor;

namespace Solrilor.Skeletons.Layout {

    /// <summary>
    /// One top-level tab page. The XML element name tells which type Description holds: a display
    /// page or the formula editor.
    /// </summary>
    public class DisplayPageInfo
    {
        // unique name of content
        public string UniqueName;

        // the content of the page
        [XmlElement("DisplayPage", typeof(PageDescription)),
        XmlElement("FormulaEditor", typeof(FormulaEditorInfo))]
        public object Description;
    }
    /// <summary>
    /// Control panel view state saved in layout files.
    /// </summary>
    public class ControlPanelInfo
    {
        private bool _isDeviceExpanded;
        private bool _isClusterView;



        public bool IsDeviceExpanded
        {
            get { return _isDeviceExpanded; }
            set { _isDeviceExpanded = value; }
        }
        /// <summary>
        /// if this is true, the device control table is displayed in cluster view
        /// </summary>
        public bool IsClusterView
        {
            get { return _isClusterView; }
            set { _isClusterView = value; }
        }

        public Solrilor.Controls.Table.TableColumnWidths ColumnSizes = new Solrilor.Controls.Table.TableColumnWidths();
    }

    /// <summary>
    /// One view inside a display page. Each XML element name maps to one Description type, so
    /// renaming an element breaks loading of existing layout files.
    /// </summary>
    public class ViewInfo
    {

        // unique name of content
        public string UniqueName;

        // the content of the page
        [XmlElement("WaveformDisplay", typeof(WaveformViewDescription)),
        XmlElement("ScalarFunctionTable", typeof(Solrilor.ScalarTables.ScalarTableA.ScalarFunctionViewDescription)),
        XmlElement("ScalarFunctionTable_B", typeof(Solrilor.ScalarTables.ScalarTableB.SFTBPageDescription)),
        XmlElement("HarmonicsTable", typeof(HarmonicsPageDescription)),
        XmlElement("MovieDisplay", typeof(VideoPageDescription)),
        XmlElement("ScopeDisplay", typeof(ScopeDescription)),
        XmlElement("Text", typeof(string)),
        XmlElement("CustomControl", typeof(CustomControlDescription)),
        XmlElement("FormulaPageInfo", typeof(TabDescription)),
        XmlElement("DocumentationPage", typeof(PaperViewDescription))]

        public object Description;
    }

    /// <summary>
    /// A display page's nested tabs and their docking layout bytes.
    /// </summary>
    public class PageDescription
    {
     
        // All open TabPages. 
        public List<ViewInfo> TabPages;

        // The layout for all open TabPages in it's temporary state. 
        public byte[] TabPagesLayout;
    }
}
