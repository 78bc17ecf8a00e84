/*
 * Extends a TabbedGroups control that lays out tab pages in leaves, adding pages into the active
 * leaf and finding or removing them by walking every leaf from FirstLeaf through NextLeaf. The
 * constructor sets the look and hooks two events: one fixes up each tab control as it is created,
 * and one clears the active page of any nested TabbedGroups being switched to. GetTabPages
 * rebuilds a flat list of the pages on each call, and the name and removal helpers work from that
 * list.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Crownwood.DotNetMagic.Controls;
using Crownwood.DotNetMagic.Common;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;
using TabControl = Crownwood.DotNetMagic.Controls.TabControl;
using Solrilor.Experiment;
using Solrilor.Documentation.Layout;
using Solrilor.DataSources;

namespace Solrilor.Skeletons
{
    /// <summary>
    /// Extended tabbed Groups class
    /// </summary>
    public class ExtTabbedGroups : TabbedGroups
    {
        public ExtTabbedGroups()
        {
            BeginInit();
            this.Name = "tabbedGroups";
            this.ProminentLeaf = null;
            this.ResizeBarColor = SystemColors.Control;
            this.SaveControls = false;
            // The handler runs for each tab control the groups create later, so every leaf gets
            // the same arrow and drop-select settings.
            this.TabControlCreated += new Crownwood.DotNetMagic.Controls.TabbedGroups.TabControlCreatedHandler(tabbedGroups_TabControlCreated);
            this.PageChanging += new TabbedGroups.PageChangeHandler(ExtTabbedGroups_PageChanging);
            this.OfficeStyleNormal = OfficeStyle.Office2007Cyan;
            this.OfficeStyleSelected = OfficeStyle.Office2007Cyan;
            this.AtLeastOneLeaf = false;
            EndInit();
        }

        private void ExtTabbedGroups_PageChanging(TabbedGroups tg, TabPage tp)
        {
            // tp can be null. Only pages whose control is itself a TabbedGroups are touched, and
            // that nested control is left with no active page.
            if (tp != null && tp.Control is TabbedGroups)
            {
                TabbedGroups tabbedGroups = (TabbedGroups)tp.Control;
                tabbedGroups.ActiveTabPage = null; 
            }
        }

        public void CloseAllPages()
        {
            List<TabPage> tabPages = GetTabPages();
            foreach (var page in tabPages)
            {
                // Pages hosting DisplayPageTabbedGroups have their own root sequence emptied
                // first, so their nested leaves are cleared too. Other controls are dropped only
                // with the outer RootSequence.Clear.
                DisplayPageTabbedGroups tabGroups = page.Control as DisplayPageTabbedGroups;
                if (tabGroups != null)
                {
                    tabGroups.RootSequence.Clear();
                }
            }
            this.RootSequence.Clear();
        }

        public TabPage AddTabPage(Control control, String tabText)
        {
            // A new leaf is created when there is no active leaf or it has no tab control, so
            // callers can add pages to an empty layout.
            if (this.ActiveLeaf == null || this.ActiveLeaf.TabControl == null)
            {
                this.ActiveLeaf = RootSequence.AddNewLeaf();
            }
            TabPage tabPage = new TabPage(tabText, control);
            // The unique name is computed before the page is added, so the new page is not counted
            // against itself.
            tabPage.UniqueName = GetNewUniqueName();
            tabPage.Selected = true;
            this.ActiveLeaf.TabPages.Add(tabPage);
            return tabPage;
        }

        public void CloseTabPage(TabPage tabPage)
        {
            // Leaves are scanned in order, and the page is removed only from the first leaf that
            // holds it. A page found in no leaf leaves everything unchanged.
            for (TabGroupLeaf leaf = this.FirstLeaf(); leaf != null; leaf = this.NextLeaf(leaf))
            {
                bool containsTabPage = leaf.TabPages.Contains(tabPage);
                if (containsTabPage)
                {
                    leaf.TabPages.Remove(tabPage);
                    return;
                }
            }
        }

        public List<TabPage> GetTabPages()
        {
            List<TabPage> tabPages = new List<TabPage>();
            // The list follows leaf order, then page order within each leaf.
            for (TabGroupLeaf leaf = this.FirstLeaf(); leaf != null; leaf = this.NextLeaf(leaf))
            {
                foreach (TabPage tabPage in leaf.TabPages)
                {
                    tabPages.Add(tabPage);
                }
            }

            return tabPages;
        }

        public virtual string GetNewTabPageName(string prefix)
        {
            // Counts up from 1 until a title is unused; the == comparison is case-sensitive. For
            // example, with titles "Tab1" and "Tab3", the prefix "Tab" gives "Tab2". The page list
            // is rebuilt for every candidate.
            int i = 1;
            do
            {
                string tabTitle = prefix + i.ToString();
                bool found = false;
                foreach (var tp in GetTabPages())
                {
                    if (tp.Title == tabTitle)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    return tabTitle;
                }

                ++i;
            }
            while (true);
        }

        public bool IsTabPageNameUnique(String name, TabPage exclude)
        {
            foreach (var tp in GetTabPages())
            {
                // Passing the page being renamed as exclude lets it keep its own title. A null
                // exclude checks against every page.
                if (tp != exclude)
                {
                    if (tp.Title == name)
                    {
                        return false;
                    }
                }
            }

            return true;
        }


        public string GetNewUniqueName()
        {
            int i = 1;
            do
            {
                // Probes the same way as GetNewTabPageName, against UniqueName instead of Title.
                // With "page_1" and "page_2" taken, "page_3" is returned.
                string tabTitle = "page_" + i.ToString();
                bool found = false;
                foreach (var tp in GetTabPages())
                {
                    if (tp.UniqueName == tabTitle)
                    {
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    return tabTitle;
                }

                ++i;
            }
            while (true);
        }

        /// <summary>
        /// Initialize new TabControl.
        /// </summary>
        /// <param name="tg">Reference to control firing event.</param>
        /// <param name="tc">Reference to TabControl.</param>
        protected void tabbedGroups_TabControlCreated(TabbedGroups tg, TabControl tc)
        {
            tc.ShowArrows = false;
            tc.ShowDropSelect = true;
        }

        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // ExtTabbedGroups
            // 
            this.Name = "ExtTabbedGroups";
            this.Style = VisualStyle.IDE;
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
