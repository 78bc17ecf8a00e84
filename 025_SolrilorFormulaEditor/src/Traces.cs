/*
 * Hosts trace lists in tabs: a permanent main tab, plus one closable result tab per formula id,
 * created when a calculation that shows results finishes. A calculation-finished event is
 * marshalled onto the UI thread and routed to the view whose Id matches the formula id, and a null
 * or empty id means the main view. An experiment change removes every result tab and clears the
 * main view. Tabs are matched through the id stored in both the page Tag and the view's Id. Both
 * static event subscriptions made in the constructor are removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Solrilor.Utils;
using Solrilor.Experiment;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// User control for displaying traces of calculations in tab pages.
    /// </summary>
    public class Traces : System.Windows.Forms.UserControl
    {

        /// <summary>
        /// Instance of formula editor manager to communicate with editor
        /// </summary>
        private FormulaEditorManager _manager;

        private System.ComponentModel.IContainer components;
        private Crownwood.DotNetMagic.Controls.TabControl tabControl1;
        private Crownwood.DotNetMagic.Controls.TabPage tpMain;
        private TraceView mainTraceView;

        public Traces(FormulaEditorManager manager)
        {
            InitializeComponent();
            this._manager = manager;
            // The main tab cannot be closed; RemoveAllTraceViews keeps only the first page, which
            // is this tab as long as no page is inserted before it.
            tpMain.CloseButton.Visible = false;

            // Both events are raised by static or singleton owners, so the handlers must be
            // detached in Dispose.
            ExperimentHandle.ExperimentChanged += ExperimentHandle_ExperimentChanged;
            FormulaCalculationManager.Instance.CalculationFinished += Instance_CalculationFinished;
        }

        /// <summary>
        /// A list of all traces
        /// </summary>
        public IEnumerable<TraceItem> TracesItems
        {
            get
            {
                return this.mainTraceView.TracesItems;
            }
        }

        /// <summary>
        /// Sort traces alphabetically in all TraceViews
        /// </summary>
        public bool SortAlphabetically
        {
            get
            {
                // Reads the first view, which is the main tab's view. The setter pushes the value
                // to every existing view, but views created later by AddTraceView start with
                // sorting off.
                return GetTraceViews()[0].SortAlphabetically;
            }
            set
            {
                foreach (TraceView view in GetTraceViews())
                {
                    view.SortAlphabetically = value;
                }
            }
        }

        private void tabPage_ClosePressed(object sender, Crownwood.DotNetMagic.Controls.TabPage.TabPageEvent e)
        {
            // The Tag holds the id set by AddTraceView; the handler is detached before the page is
            // removed.
            string id = e.TabPage.Tag.ToString();

            e.TabPage.ClosePressed -= tabPage_ClosePressed;
            RemoveTraceView(id);
        }


        /// <summary>
        /// Experiment changed event. When experiment changes, remove all result tabs and clear traces
        /// </summary>
        private void ExperimentHandle_ExperimentChanged(object sender, ExperimentHandle.ExpChgdEventArgs e)
        {
            //Remove all tabs of result pages
            RemoveAllTraceViews();

            //Remove all traces
            ClearAllTraces();

        }

        private void Instance_CalculationFinished(object sender, EventArgs e)
        {
            // The event can arrive on a non-UI thread; the handler re-runs itself synchronously on
            // the UI thread with the same arguments.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<object, EventArgs>(this.Instance_CalculationFinished), new object[] { sender, e });
                return;
            }

            // The sender must be a FormulaCalculation, otherwise this cast throws
            // InvalidCastException.
            FormulaCalculation calc = (FormulaCalculation)sender;
            if (calc.ShowResults)
            {
                // Calculations with ShowResults off leave every view untouched.
                UpdateTraces(calc.FormulaId, calc.TabText, calc.Context);
            }
        }

        /// <summary>
        /// Control dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dropping the manager reference and static subscriptions keeps the event owners
                // from holding this disposed control.
                _manager = null;

                ExperimentHandle.ExperimentChanged -= ExperimentHandle_ExperimentChanged;
                FormulaCalculationManager.Instance.CalculationFinished -= Instance_CalculationFinished;
            }

            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Gets all TraceViews from traces window
        /// </summary>
        /// <returns>List of al traceviews in traces window</returns>
        private List<TraceView> GetTraceViews()
        {
            // Takes the first child of each page when it is a TraceView; pages without one are
            // skipped.
            List<TraceView> views = new List<TraceView>();
            foreach (Crownwood.DotNetMagic.Controls.TabPage page in tabControl1.TabPages)
            {
                if (page.Controls.Count > 0)
                {
                    TraceView result = page.Controls[0] as TraceView;
                    if (result != null)
                    {
                        views.Add(result);
                    }
                }
            }
            return views;
        }

        /// <summary>
        /// Returns result tab traceview.
        /// </summary>
        /// <param name="id">Id of traceview</param>
        /// <returns>Traceview with given id</returns>
        private TraceView GetResultControl(string id)
        {
            foreach (Crownwood.DotNetMagic.Controls.TabPage page in tabControl1.TabPages)
            {
                if (page.Controls.Count > 0)
                {
                    TraceView result = page.Controls[0] as TraceView;
                    // Uses ordinal string equality; views with a null Id, such as the main view,
                    // never match.
                    if (result != null && result.Id != null && result.Id.Equals(id))
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Clear all traces on all TraceViews (used when experiment is changed)
        /// </summary>
        public void ClearAllTraces()
        {
            foreach (TraceView view in GetTraceViews())
            {

                //Clear traces
                view.ClearTraces();
            }
        }

        /// <summary>
        /// Clear traces in main TraceView
        /// </summary>
        public void ClearTraces()
        {
            ClearTraces(null);
        }


        /// <summary>
        /// Clear traces in traceview with given id.
        /// </summary>
        /// <param name="id"></param>
        public void ClearTraces(string id)
        {
            TraceView traceView = null;

            // A null or empty id selects the main view; a non-empty id that matches no tab is
            // ignored.
            if (String.IsNullOrEmpty(id))
            {
                traceView = this.mainTraceView;
            }
            else
            {
                traceView = GetResultControl(id);
            }

            if (traceView != null)
            {
                traceView.ClearTraces();
            }
        }



        /// <summary>
        /// Updates main traceview in the Traces window with given context.
        /// </summary>
        /// <param name="calcContext"></param>
        public void UpdateTraces(string id, string tabText, IpContext context)
        {
            TraceView traceView = null;

            // A non-empty id without a tab gets a new closable tab, so the first result of each
            // formula creates its tab.
            if (String.IsNullOrEmpty(id))
            {
                traceView = this.mainTraceView;
            }
            else
            {
                traceView = GetResultControl(id);

                if (traceView == null)
                {
                    traceView = AddTraceView(id, tabText, context);
                }
            }

            if (traceView != null)
            {
                // For a newly added view the context was already set by AddTraceView, so the list
                // is built again from the same context.
                traceView.UpdateTraces(context);
            }
        }

        /// <summary>
        /// Adds new TraceView control to Traces window, closable tab page
        /// </summary>
        /// <param name="id">ID of for the new TraceView</param>
        /// <param name="tabText">Name of  the tabpage</param>
        /// <returns>Instance of created TraceView</returns>
        public TraceView AddTraceView(string id, string tabText, IpContext context)
        {
            // The new page is appended after existing pages, and its Tag carries the id that the
            // close handler reads.
            Crownwood.DotNetMagic.Controls.TabPage tab = new Crownwood.DotNetMagic.Controls.TabPage(tabText);
            tab.Tag = id;
            tab.ClosePressed += this.tabPage_ClosePressed;
            tabControl1.TabPages.Add(tab);

            TraceView view = new TraceView();
            view.Dock = System.Windows.Forms.DockStyle.Fill;
            view.Id = id;
            view.CalculationContext = context;
            tab.Controls.Add(view);

            return view;
        }

        /// <summary>
        /// Remove TraceView with given id from TraceWiew
        /// </summary>
        /// <param name="id">Id of TraceView</param>
        public void RemoveTraceView(string id)
        {
            for (int i = 0; i < tabControl1.TabPages.Count; i++)
            {
                Crownwood.DotNetMagic.Controls.TabPage tab = tabControl1.TabPages[i];
                if (tab.Controls.Count > 0)
                {
                    TraceView view = tab.Controls[0] as TraceView;
                    // Only the first matching page is removed; the method returns at once, so the
                    // loop index never skips a page.
                    if (view != null && StringHelper.CompareString(id, view.Id))
                    {
                        tabControl1.TabPages.Remove(tab);
                        return;
                    }
                }
            }

            return;
        }

        /// <summary>
        /// Removes all result tab TraceViews from Traces window
        /// </summary>
        public void RemoveAllTraceViews()
        {
            // Removes pages from the end until one remains. For example, four pages become one
            // after removing indices 3, 2 and 1.
            while (tabControl1.TabPages.Count > 1)
            {
                int index = tabControl1.TabPages.Count - 1;
                Crownwood.DotNetMagic.Controls.TabPage tab = tabControl1.TabPages[index];
                tabControl1.TabPages.Remove(tab);
            }
        }

        /// <summary>
        /// Places the main view in the single initial tab page; the layout values come from the
        /// resource file.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Traces));
            this.tabControl1 = new Crownwood.DotNetMagic.Controls.TabControl();
            this.tpMain = new Crownwood.DotNetMagic.Controls.TabPage();
            this.mainTraceView = new TraceView();
            this.tabControl1.SuspendLayout();
            this.tpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Appearance = 0;
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.OfficeDockSides = false;
            this.tabControl1.OfficeStyle = (Crownwood.DotNetMagic.Controls.OfficeStyle)8;
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.ShowClose = false;
            this.tabControl1.ShowDropSelect = false;
            this.tabControl1.Style = (Crownwood.DotNetMagic.Common.VisualStyle)2;
            this.tabControl1.TabPages.AddRange(new Crownwood.DotNetMagic.Controls.TabPage[] { this.tpMain });
            this.tabControl1.TextInactiveColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tabControl1.TextTips = true;
            // 
            // tpMain
            // 
            this.tpMain.BoldSelectedPage = false;
            this.tpMain.Controls.Add(this.mainTraceView);
            this.tpMain.InactiveBackColor = System.Drawing.Color.Empty;
            this.tpMain.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tpMain.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tpMain, "tpMain");
            this.tpMain.Name = "tpMain";
            this.tpMain.SelectBackColor = System.Drawing.Color.Empty;
            this.tpMain.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tpMain.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // mainTraceView
            // 
            this.mainTraceView.CalculationContext = null;
            resources.ApplyResources(this.mainTraceView, "mainTraceView");
            this.mainTraceView.Id = null;
            this.mainTraceView.Name = "mainTraceView";
            this.mainTraceView.SortAlphabetically = false;
            // 
            // Traces
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "Traces";
            this.tabControl1.ResumeLayout(false);
            this.tpMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
