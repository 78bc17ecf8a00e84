using System.Collections.Generic;
using System.Xml.Serialization;
using Solrilor.AddIn.Layout;
using Solrilor.Controls;
using Solrilor.Plots;
using Solrilor.Plots.UserInterface;
using Solrilor.ScalarTables;
using System.Windows.Forms;
using Solrilor.AddIn;
using Solrilor.Utils;
using Solrilor.Documentation.Layout;
using Solrilor.Documentation;
using Solrilor.VideoPlayer;
using Solrilor.DataSources;
using Solrilor.FormulaEditor;
using Solrilor.Scope;
namespace Solrilor.Skeletons.Layout {
    /// <summary>
    /// Everything saved in a layout file; all public fields are written by the XmlSerializer, so
    /// renaming one changes the file format.
    /// </summary>
    public class LayoutInfo : IFileVersion
    {
        // Additional size and position of the form.
        public WindowPlacement PositionAndSize;

        // The layout of the side- and statusbar.
        public Controls.ToolBar.ToolBarDockLayout ToolBarLayout;
        // The layout of the panel area. Note that the panel area consists of five seperate docking regions: Left, Right, Top, Bottom and AutoHide.
        public byte[] PanelLayout;
        // Enable or disables the locking of all cursors. 
        public bool LockAllCursors;
        
        // All open TabPages. 
        public List<DisplayPageInfo> TabPages;

        // The layout for all open TabPages in it's temporary state. 
        public byte[] TabPagesLayout;

        // The description of the open Content.
        public List<ContentLayout> ContentLayout;
        // The layout of all open forms.
        public List<FormsLayout> FormsLayout;

        // The layout of all open custom controls. 
        public List<CustomControlDescription> CustomLayouts;

        // the layout of the formula editor
        public FormulaEditorInfo FormulaEditorLayout;

        // the layout of the averaging wizard;
        public AveragingControlInfo AveragingControlLayout;

        // the width of the first column of the attribute editor
        public int AttrCol0Width;

        // the scaling history of the syncronized CartesianCharts
        public List<double[]> xScalingHistory;
        public List<double[]> yScalingHistory;

        // information about the control panel that are saved in the layout files
        public ControlPanelInfo controlPanelInfo;



        // the layout of all cursors [waveform][cursor]
        public List<VerticalCursorLayout[]> cursorLayouts;


        /// <summary>
        /// Is the signal source control panel external and active?
        /// </summary>
        public bool ExternalAutosequenceEnabled;

        // information about the external signal source browser
        public SignalSourceBrowserDescription SignalSourceBrowserDesc;


        /// <summary>
        /// The version is fixed at 1.0.0.0. The setters ignore their value, so a version read from
        /// a file never replaces these numbers.
        /// </summary>
        public int MajorNumber
        {
            get
            {
                return 1;
            }
            set
            {
                // empty set-accessor to avoid serialization problems
            }
        }

        public int MinorNumber
        {
            get
            {
                return 0;
            }
            set
            {
                // empty set-accessor to avoid serialization problems
            }
        }

        public int BuildNumber
        {
            get
            {
                return 0;
            }
            set
            {
                // empty set-accessor to avoid serialization problems
            }
        }

        public int RevisionNumber
        {
            get
            {
                return 0;
            }
            set
            {
                // empty set-accessor to avoid serialization problems
            }
        }
        /// <summary>
        /// Created by default, so it is non-null unless a loaded file sets it otherwise.
        /// </summary>
        public MnemonicData MnemonicData = new MnemonicData();
    }
}
