/*
 * Saves and restores the contents of a tabbed page area. GetPageDescription walks every tab page
 * and builds a PageDescription. That description holds the base class's layout array and one
 * ViewInfo per page, whose Description is supplied by the page's control, a Guid-based custom
 * description or a caller delegate. SetPageDescription reverses this: it loads the layout array,
 * then matches each saved ViewInfo to a tab by UniqueName and builds a fresh control for it. When
 * the application version type is Basis, some kinds of page are swapped for centered text labels,
 * and the static counters limit how many raw waveform, zoom and scope displays get built; within
 * this code those counters are only ever incremented, never reset.
 */
using System;
using System.Collections.Generic;
using Solrilor.Documentation;
using Solrilor.Documentation.Layout;
using Solrilor.Interfaces.Layout;
using Solrilor.Plots;
using Solrilor.ScalarTables;
using Solrilor.ScalarTables.ScalarTableA;
using Solrilor.ScalarTables.ScalarTableB;
using Solrilor.Skeletons.Layout;
using System.Drawing;
using System.Runtime.InteropServices;
using Crownwood.DotNetMagic.Common;
using Crownwood.DotNetMagic.Controls;
using System.Windows.Forms;
using Solrilor.AddIn.Layout;
using Solrilor.Scope;
using Solrilor.Utils;
using Solrilor.VideoPlayer;
using Solrilor.Graph.MainDrawings;
using System.IO;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;
using TabControl = Crownwood.DotNetMagic.Controls.TabControl;

namespace Solrilor.Skeletons
{
    /// <summary>
    /// Relies on the base class for the layout array (GetTabPagesLayout, LoadConfigFromArray), for
    /// enumerating pages (GetTabPages) and for CloseAllPages.
    /// </summary>
    public class DisplayPageTabbedGroups : ExtTabbedGroups
    {
        //**************************************************************
        private IExternDisplayElements _externDisplayElements = null;
        private IExternScalarTableElements _externScalarTableElements = null;

        //**************************************************************
        public static int CountWaveformDisplays = 0;
        public static int CountZoomDisplays = 0;
        public static int CountScopeDisplays = 0;

        //**************************************************************
        public DisplayPageTabbedGroups(IExternDisplayElements externDisplayElements, IExternScalarTableElements externScalarTableElements)
        {
            this.AllowDrop = true;
            DisplayTabMode = DisplayTabModes.ShowAll;

            _externDisplayElements = externDisplayElements;
            _externScalarTableElements = externScalarTableElements;


            
            OfficeStyleNormal = OfficeStyle.OfficeMix;
            OfficeStyleSelected = OfficeStyle.OfficeMix;
            // Every tab control that the base class creates from now on gets tooltips. Dispose
            // detaches the same handler.
            TabControlCreated += new TabControlCreatedHandler(DisplayPageTabbedGroups_TabControlCreated);
        }

        /// <summary>
        /// Used by SetPageDescription to let the caller rebuild a page from a
        /// CustomControlDescription. The file path is passed through unchanged.
        /// </summary>
        public delegate void CreateCustomPage(string filepath,TabPage page, CustomControlDescription desc);

        /// <summary>
        /// Used by SetPageDescription to let the caller rebuild a page saved as a TabDescription.
        /// </summary>
        public delegate void CreateTabPage(TabPage page, TabDescription desc);

        /// <summary>
        /// Used by GetPageDescription for controls that are not one of the known types and do not
        /// implement ICustomerLayout.
        /// </summary>
        public delegate TabDescription GetTabDescriptionDelegate(TabPage page, Control control, PackageFinalizer finalizer);

        //**************************************************************
        public IExternDisplayElements ExternDisplayElements
        {
            get { return _externDisplayElements; }
        }

        //**************************************************************
        public IExternScalarTableElements ExternScalarTableElements
        {
            get { return _externScalarTableElements; }
        }

        //**************************************************************
        void DisplayPageTabbedGroups_TabControlCreated(TabbedGroups tg, TabControl tc)
        {
            tc.ToolTips = true;
        }

        //**************************************************************
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate instance still unsubscribes the handler, because delegate
                // equality compares target and method.
                TabControlCreated -= new TabControlCreatedHandler(DisplayPageTabbedGroups_TabControlCreated);
            }

            base.Dispose(disposing);
        }

        //**************************************************************
        public PageDescription GetPageDescription(string filepath, bool saveAs, GetTabDescriptionDelegate getTabDescriptionDelegate,PackageFinalizer finalizer)
        {
            var desc = new PageDescription();
            // The layout array records how the tabs are arranged. The per-page contents follow in
            // TabPages and are matched back by UniqueName, not by position.
            desc.TabPagesLayout = base.GetTabPagesLayout();

            desc.TabPages = new List<ViewInfo>();
            // Every page gets a ViewInfo, even when its control is null or no description can be
            // found, so the list has one entry per page.
            foreach (TabPage page in GetTabPages())
            {
                var viewInfo = new ViewInfo();
                viewInfo.UniqueName = page.UniqueName;

                // Checked in order, and the first matching type wins. A control that matches none
                // of the known types falls through to the generic branch below.
                if (page.Control is WaveformDisplay)
                {
                    viewInfo.Description = ((WaveformDisplay)page.Control).GetPageDescription();
                }
                else if (page.Control is ScalarFunctionTable_A)
                {
                    viewInfo.Description = ((ScalarFunctionTable_A)page.Control).GetPageDescription();
                }
                else if (page.Control is ScalarFunctionTable_B)
                {
                    viewInfo.Description = ((ScalarFunctionTable_B)page.Control).GetPageDescription();
                }
                else if (page.Control is HarmonicsTable)
                {
                    viewInfo.Description = ((HarmonicsTable)page.Control).GetPageDescription();
                }
                else if (page.Control is EmguPlayerControl)
                {
                    viewInfo.Description = ((EmguPlayerControl)page.Control).GetPageDescription();
                }
                else if (page.Control is Scope.Scope)
                {
                    viewInfo.Description = ((Scope.Scope)page.Control).GetPageDescription();
                }
                else if (page.Control is DesignDocumentation)
                {
                    var designDocuPage = (DesignDocumentation)page.Control;
                    viewInfo.Description = designDocuPage.GetPaperViewDescription();
                }
                else if (page.Control is Label && ApplicationVersion.Instance.VersionType==ApplicationVersionType.Basis)
                {
                    viewInfo.Description = ((Label)page.Control).Text;
                }
                else if (page.Control != null)
                {
                    // Tag must hold a CustomControlDescription or null, because the direct cast
                    // throws on any other type.
                    var customDesc=(CustomControlDescription)page.Tag;
                    if (customDesc == null)
                    {
                        Type textype = page.Control.GetType();
                        // A control type with no GuidAttribute (inherited ones count) leaves
                        // customDesc null.
                        object[] idattrs = textype.GetCustomAttributes(typeof(GuidAttribute), true);
                        if (idattrs.Length > 0)
                        {
                            GuidAttribute attr = (GuidAttribute)idattrs[0];
                            customDesc = new CustomControlDescription(attr.Value);
                        }
                    }

                    // An ICustomerLayout control gets a description only when customDesc is not
                    // null. Otherwise Description stays unset and the delegate is not tried.
                    if (page.Control is ICustomerLayout)
                    {
                        var customLayout=(ICustomerLayout)page.Control;
                        if (customDesc != null)
                        {
                            customDesc.XmlLayout = customLayout.GetXmlLayout(filepath,saveAs);
                            viewInfo.Description = customDesc;
                        }
                    }
                    else if(getTabDescriptionDelegate != null)
                    {
                        viewInfo.Description= getTabDescriptionDelegate(page, page.Control, finalizer);
                    }
                }

                desc.TabPages.Add(viewInfo);
            }
            return desc;
        }

        //**************************************************************
        private  Label GetLabel(string text)
        {
            // Builds the placeholder used for unsupported or limited pages: fills the page, text
            // centered, same font family at size 12.
            var label = new Label();
            label.Dock = DockStyle.Fill;
            label.AutoSize = false;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Text = text;
            label.Font = new Font(label.Font.Name, 12);
            return label;
        }

        //**************************************************************
        public void SetPageDescription(string filepath,PageDescription layoutInfo, bool copyDisplayReferenceID, CreateCustomPage customPageDelegate, CreateTabPage tabDelegate)
        {
            // With no saved layout array there is nothing to restore, so the else branch closes
            // every page.
            if (layoutInfo.TabPagesLayout != null)
            {

                // Must run before the loop, so that GetTabPages returns the pages the layout
                // recreates, with their saved unique names.
                LoadConfigFromArray(layoutInfo.TabPagesLayout);

                if (layoutInfo.TabPages != null)
                {
                    
                    // Scans every page for each saved view. Every page whose UniqueName matches
                    // receives its own newly built control, and pages that match no view keep
                    // whatever control they have.
                    foreach (var viewInfo in layoutInfo.TabPages)
                    {
                        foreach (TabPage page in GetTabPages())
                        {
                            if (page.UniqueName==viewInfo.UniqueName)
                            {
                                ///WaveformDisplay
                                if (viewInfo.Description is WaveformViewDescription)
                                {
                                    var wfmDesc = (WaveformViewDescription)viewInfo.Description;
                                    // The stored display mode is cast straight to the WfmSlaveMode
                                    // enum.
                                    var wfmMode = (WaveformDisplay.WfmSlaveMode)wfmDesc.DisplayMode;
                                    if (ApplicationVersion.Instance.VersionType ==
                                        ApplicationVersionType.Basis)
                                    {
                                    
                                        // In the Basis checks, continue leaves the inner page
                                        // loop's current iteration. The page keeps its label, no
                                        // WaveformDisplay is built, the counters are untouched,
                                        // and scanning moves on to the next page.
                                        if (wfmMode == WaveformDisplay.WfmSlaveMode.FFT)
                                        {
                                            page.Control=GetLabel(SkeletonsResources.LE_FFTNotSupported);
                                            continue;
                                        }
                                        
                                        if (wfmMode == WaveformDisplay.WfmSlaveMode.BodePlot)
                                        {
                                            page.Control = GetLabel(SkeletonsResources.LE_XYNotSupported);
                                            continue;
                                        }

                                        if (wfmMode == WaveformDisplay.WfmSlaveMode.CheckPoints)
                                        {
                                            page.Control = GetLabel(SkeletonsResources.LE_MarkerNotSupported);
                                            continue;
                                        }

                                        // Example: the first RawWaveform view in Basis sees a
                                        // count of 0, so it is built and the count becomes 1. A
                                        // second one sees 1 and gets the limitation label. Because
                                        // the counter is static, this also holds across instances.
                                        if (wfmMode == WaveformDisplay.WfmSlaveMode.RawWaveform && CountWaveformDisplays >= 1)
                                        {
                                            page.Control = GetLabel(SkeletonsResources.LE_DisplayLimitation);
                                            continue;
                                        }
                                        
                                        // The zoom limit works the same way as the raw waveform
                                        // limit, using CountZoomDisplays.
                                        if (wfmMode == WaveformDisplay.WfmSlaveMode.Zoom && CountZoomDisplays >= 1)
                                        {
                                            page.Control = GetLabel(SkeletonsResources.LE_ZoomDisplayLimitation);
                                            continue;
                                        }
                                        
                                    }
                                    var wfmDisplay =
                                        new WaveformDisplay(wfmMode, ExternDisplayElements);
                                    // copyDisplayReferenceID from the caller is passed through
                                    // unchanged.
                                    wfmDisplay.SetPageDescription(wfmDesc, copyDisplayReferenceID, true);
                                    page.Control = wfmDisplay;
                                    if (ApplicationVersion.Instance.VersionType ==
                                        ApplicationVersionType.Basis)
                                    {
                                        // Counting happens only after a display has really been
                                        // created, so a page that gets a label does not use up the
                                        // allowance.
                                        if (wfmMode == WaveformDisplay.WfmSlaveMode.RawWaveform)
                                        {
                                            CountWaveformDisplays++;
                                        }
                                        else if (wfmMode == WaveformDisplay.WfmSlaveMode.Zoom)
                                        {
                                            CountZoomDisplays++;
                                        }
                                    }
                                    
                                }
                                ///now scalar Table A
                                else if (viewInfo.Description is ScalarFunctionViewDescription)
                                {
                                    var desc = (ScalarFunctionViewDescription)viewInfo.Description;

                                    var scalarTa = new ScalarFunctionTable_A(ExternDisplayElements,
                                        ExternScalarTableElements);
                                    // Table A has no Basis restriction and is always built from
                                    // the saved description.
                                    scalarTa.SetPageDescription(desc);
                                    page.Control = scalarTa;

                                }
                                ///now scalar Table B
                                else if (viewInfo.Description is SFTBPageDescription)
                                {
                                    // In Basis, Table B becomes a label. GetPageDescription then
                                    // saves that label's text as a string, so a later restore
                                    // gives the same label.
                                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Basis)
                                    {
                                        page.Control = GetLabel(SkeletonsResources.LE_ScalarBNotSupported);
                                    }
                                    else
                                    {
                                        var desc = (SFTBPageDescription)viewInfo.Description;

                                        var scalarTb = new ScalarFunctionTable_B(false, ExternDisplayElements,
                                            ExternScalarTableElements);

                                        scalarTb.SetPageDescription(desc);
                                        page.Control = scalarTb;
                                    }
                                }
                                ///Harmonics Table
                                else if (viewInfo.Description is HarmonicsPageDescription)
                                {
                                    // Harmonics tables follow the same Basis rule as Table B.
                                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Basis)
                                    {
                                        page.Control = GetLabel(SkeletonsResources.LE_HarmonicsNotSupported);
                                    }
                                    else
                                    {
                                        var desc = (HarmonicsPageDescription)viewInfo.Description;

                                        var harmonicsTable = new HarmonicsTable(ExternDisplayElements);

                                        harmonicsTable.SetPageDescription(desc);
                                        page.Control = harmonicsTable;
                                    }
                                }
                                ///Video Player
                                else if (viewInfo.Description is VideoPageDescription)
                                {
                                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Basis)
                                    {
                                        page.Control = GetLabel(SkeletonsResources.LE_VideoNotSupported);
                                    }
                                    else if (!File.Exists(EmguPlayerControl.EmguFilepath))
                                    {
                                        page.Control = GetLabel(SkeletonsResources.NoVLCAvailable);
                                    }
                                    else
                                    {
                                        var desc = (VideoPageDescription)viewInfo.Description;
                                        var videoSlave = new EmguPlayerControl();
                                        // The player receives the external elements before it is
                                        // placed on the page and given its description.
                                        videoSlave.SetExternElements(ExternDisplayElements);
                                        page.Control = videoSlave;
                                        videoSlave.SetPageDescription(desc);
                                    }
                                } 
                                else if (viewInfo.Description is ScopeDescription)
                                {
                                    // In Basis, only the first scope is built, and any later one
                                    // becomes a label. Outside Basis the counter is neither
                                    // checked nor incremented.
                                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Basis
                                        && CountScopeDisplays >= 1)
                                    {
                                        page.Control = GetLabel(SkeletonsResources.LE_OnlyOneScope);
                                    }
                                    else
                                    {
                                        var desc = (ScopeDescription)viewInfo.Description;
                                        // Each scope gets its own new Drawing.
                                        var drawing=new Drawing();
                                        var scopeSlave = new Scope.Scope(drawing, ExternDisplayElements);
                                        scopeSlave.SetPageDescription(desc);
                                        page.Control = scopeSlave;
                                        if (ApplicationVersion.Instance.VersionType ==
                                            ApplicationVersionType.Basis)
                                        {
                                            CountScopeDisplays++;
                                        }
                                    }
                                }
                                else if (viewInfo.Description is PaperViewDescription)
                                {
                                    // Documentation pages are replaced by a label in Basis.
                                    if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.Basis)
                                    {
                                        page.Control = GetLabel(SkeletonsResources.LE_DocumentationNotSupported);
                                    }
                                    else
                                    {
                                        var desc = (PaperViewDescription)viewInfo.Description;
                                        var designDocuPage = new DesignDocumentation();
                                        // The paper view receives both external element sets
                                        // before the description is applied.
                                        designDocuPage.PaperView.SetExternElements(ExternDisplayElements,
                                            ExternScalarTableElements);
                                        page.Control = designDocuPage;
                                        designDocuPage.SetPaperViewDescription(desc);
                                    }
                                }
                                else if (viewInfo.Description is TabDescription)
                                {
                                    // tabDelegate is called without a null check, so callers must
                                    // supply it whenever saved pages carry a TabDescription.
                                    var tabDesc = (TabDescription)viewInfo.Description;
                                    tabDelegate(page, tabDesc);
                                }
                                else if (viewInfo.Description is CustomControlDescription)
                                {
                                    // customPageDelegate is optional. When it is null, the page
                                    // keeps the control that the layout load left it with.
                                    var desc = (CustomControlDescription)viewInfo.Description;
                                    if (customPageDelegate != null)
                                    {
                                        customPageDelegate(filepath,page, desc);
                                    }
                                }
                                else if (viewInfo.Description is string && ApplicationVersion.Instance.VersionType==ApplicationVersionType.Basis)
                                {
                                    page.Control = GetLabel(viewInfo.Description.ToString());
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // CloseAllPages is provided by the base class.
                CloseAllPages();
            }
        }

        //**************************************************************
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();

            this.Name = "DisplayPageTabbedGroups";
            base.Style = VisualStyle.StarOffice;

            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
