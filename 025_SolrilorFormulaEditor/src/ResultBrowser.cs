/*
 * Shows formula calculation results in tabs. The first tab comes from the designer and holds the
 * main grid, and each further tab holds a grid created for one result id. Finished calculations
 * arrive through a static event, are moved onto the UI thread and are routed through
 * UpdateResults. UpdateResults uses the main grid for an empty id and otherwise finds or creates
 * the tab for that id. A change of experiment set drops the extra tabs and empties the grids left.
 * Grids are found by scanning each tab's first child control, and the id is kept both in the tab's
 * Tag and in the grid's Id.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Crownwood.DotNetMagic.Controls;
using System.Windows.Forms;
using Solrilor.Utils;
using Solrilor.Experiment;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;

/// <summary>
/// Use this class to show all results
/// </summary>
namespace Solrilor.FormulaEditor
{
    public partial class ResultBrowser : UserControl
    {
        private FormulaEditorManager _manager;

        public ResultBrowser(FormulaEditorManager manager)
        {
            InitializeComponent();
            _manager = manager;
            mainResult.FormulaEditorManager = manager;
            // The main tab shows no close button, so tabPage_ClosePressed is not reached from it
            // and the main grid stays on the first tab.
            tpMain.CloseButton.Visible = false;

            // The event sources are static or a singleton, so they keep a reference to this
            // control until Dispose unsubscribes.
            ExperimentHandle.ExperimentSetChanged += ExperimentHandle_ExperimentSetChanged;
            FormulaCalculationManager.Instance.CalculationFinished += Instance_CalculationFinished;
        }

        public DataGridView DataView
        {
            get
            {
                // Index 0 is the main grid, because it sits on the first tab and
                // RemoveAllResultViews never removes that tab. ColumnWidths therefore reads and
                // writes the main grid's columns.
                var gv = this.GetResultViews()[0];
                return gv.GridView;
            }
        }

        public bool SortAlphabetically
        {
            // The getter reads the main grid only, while the setter pushes the value to every grid
            // so all tabs agree.
            get
            {
                return this.GetResultViews()[0].SortAlphabetically;
            }
            set
            {
                foreach (var gv in this.GetResultViews())
                {
                    gv.SortAlphabetically = value;
                }
            }
        }

        public List<int> ColumnWidths
        {
            get
            {
                List<int> widths = new List<int>();

                DataGridView gv = this.DataView;
                foreach (System.Windows.Forms.DataGridViewColumn col in gv.Columns)
                {
                    widths.Add(col.Width);
                }

                return widths;
            }
            // Widths are applied by position. The list must not have more entries than the main
            // grid has columns, or the column indexer throws. A shorter list leaves the remaining
            // columns unchanged.
            set
            {
                DataGridView gv = this.DataView;

                for (int ii = 0; ii < value.Count; ii++)
                {
                    gv.Columns[ii].Width = value[ii];
                }
            }
        }

        private void
        tabPage_ClosePressed(
            object sender,
            TabPage.TabPageEvent e
        )
        {
            // The Tag holds the id stored by AddResultView, so removing by it finds the grid on
            // this tab.
            string id = e.TabPage.Tag.ToString();
            // Unhooking before removal stops the removed page from keeping a reference to this
            // control through its event.
            e.TabPage.ClosePressed -= this.tabPage_ClosePressed;
            this.RemoveResultView(id);
        }

        private void
        ExperimentHandle_ExperimentSetChanged(
            object sender,
            ExperimentSetEventArgs e
        )
        {
            // The extra tabs are dropped first, so the clearing pass then visits only the grid
            // left on the first tab.
            this.RemoveAllResultViews();
            this.ClearAllResults();
        }

        private void
        Instance_CalculationFinished(
            object sender,
            EventArgs e
        )
        {
            // Calculations may finish on another thread. The handler re-enters itself through
            // Invoke and returns, so the work below runs on the UI thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new Action<object, EventArgs>(Instance_CalculationFinished), sender, e);
                return;
            }

            // The sender must be a FormulaCalculation, or the cast throws. Calculations with
            // ShowResults false are ignored.
            FormulaCalculation formulaCalc = (FormulaCalculation)sender;
            if (formulaCalc.ShowResults)
            {
                this.UpdateResults(formulaCalc.FormulaId, formulaCalc.TabText, formulaCalc.Context);
            }

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Without this, the static and singleton sources would keep calling into a
                // disposed control and keep it alive.
                ExperimentHandle.ExperimentSetChanged -= this.ExperimentHandle_ExperimentSetChanged;
                FormulaCalculationManager.Instance.CalculationFinished -= this.Instance_CalculationFinished;
            }

            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Grids come back in tab order, so element 0 is the main grid. Tabs whose first control is
        /// not a grid are skipped.
        /// </summary>
        private List<ResultDataGridView> GetResultViews()
        {
            var views = new List<ResultDataGridView>();

            foreach (TabPage tp in this.tabControl1.TabPages)
            {
                if (tp.Controls.Count > 0)
                {
                    ResultDataGridView gv = tp.Controls[0] as ResultDataGridView;
                    if (gv != null)
                    {
                        views.Add(gv);
                    }
                }
            }

            return views;
        }

        private ResultDataGridView GetResultControl(
            string id
        )
        {
            foreach (TabPage tp in this.tabControl1.TabPages)
            {
                if (tp.Controls.Count > 0)
                {
                    ResultDataGridView gv = tp.Controls[0] as ResultDataGridView;
                    // A null Id never matches, so the main grid, whose Id is null, is never
                    // returned here. Callers use mainResult directly for an empty id.
                    if ( (gv != null) && (gv.Id != null) && gv.Id.Equals(id) )
                    {
                        return gv;
                    }
                }
            }
            return null;
        }

        public void ClearAllResults()
        {
            foreach (var gv in this.GetAllResultControls())
            {
                DataGridView view = gv.GridView;
                // Setting RowCount to 0 drops all rows of each grid, and Refresh repaints it
                // straight away.
                view.RowCount = 0;
                view.Refresh();
            }
        }

        public void ClearResults()
        {
            this.ClearResults(null);
        }

        public void ClearResults(string id)
        {
            ResultDataGridView resultDataGridView = null;

            // A null or empty id means the main grid. An unknown id finds no grid, so nothing is
            // cleared.
            if (String.IsNullOrEmpty(id))
            {
                resultDataGridView = this.mainResult;
            }
            else
            {
                resultDataGridView = GetResultControl(id);
            }
            if (resultDataGridView != null)
            {
                resultDataGridView.ClearResults();
            }
        }

        public ResultDataGridView AddResultView(
            string    id,
            string    tabText,
            IpContext context
        )
        {
            TabPage tabPage = new TabPage(tabText);
            // The id in the Tag lets tabPage_ClosePressed recover it. The same id on the grid lets
            // GetResultControl find this tab later.
            tabPage.Tag = id;
            tabPage.ClosePressed += this.tabPage_ClosePressed;

            this.tabControl1.TabPages.Add(tabPage);

            ResultDataGridView resultDataGridView = new ResultDataGridView();
            resultDataGridView.Dock = DockStyle.Fill;
            resultDataGridView.Id = id;
            resultDataGridView.FormulaEditorManager = _manager;
            resultDataGridView.CalculationContext = context;

            tabPage.Controls.Add(resultDataGridView);

            return resultDataGridView;
        }

        public void RemoveResultView(
            string id
        )
        {
            for (int ii = 0; ii < this.tabControl1.TabPages.Count; ii++)
            {
                TabPage tabPage = this.tabControl1.TabPages[ii];
                if (tabPage.Controls.Count > 0)
                {
                    ResultDataGridView resultDataGridView = tabPage.Controls[0] as ResultDataGridView;
                    if (resultDataGridView != null)
                    {
                        // Only the first matching tab is removed. The loop stops right after the
                        // removal, so the index is not reused on the changed collection.
                        if (StringHelper.CompareString(id, resultDataGridView.Id))
                        {
                            this.tabControl1.TabPages.Remove(tabPage);
                            break;
                        }
                    }
                }
            }
        }

        public void RemoveAllResultViews()
        {
            // Pages are taken off from the end until one is left, so the first tab with the main
            // grid remains. For example, with four tabs, indexes 3, 2 and 1 are removed in turn.
            while (this.tabControl1.TabPages.Count > 1)
            {
                int ndx = this.tabControl1.TabPages.Count - 1;
                TabPage tabPage = this.tabControl1.TabPages[ndx];
                this.tabControl1.TabPages.Remove(tabPage);
            }
        }

        public void UpdateResults(
            string    id,
            string    tabText,
            IpContext context
        )
        {
            ResultDataGridView resultDataGridView = null;

            // The same id rule as ClearResults applies: empty means the main grid. For any other
            // id, a missing tab is created with tabText and context, so the first result for an id
            // opens its tab and later results reuse it.
            if (String.IsNullOrEmpty(id))
            {
                resultDataGridView = this.mainResult;
            }
            else
            {
                resultDataGridView = this.GetResultControl(id);
                if (resultDataGridView == null)
                {
                    resultDataGridView = this.AddResultView(id, tabText, context);
                }
            }

            if (resultDataGridView != null)
            {
                resultDataGridView.UpdateResults(context);
            }
        }

        /// <summary>
        /// Yields the same grids as GetResultViews, but lazily, walking the live tab collection
        /// while the caller iterates.
        /// </summary>
        private IEnumerable<ResultDataGridView> GetAllResultControls()
        {
            foreach (TabPage tp in this.tabControl1.TabPages)
            {
                if (tp.Controls.Count > 0)
                {
                    ResultDataGridView gv = tp.Controls[0] as ResultDataGridView;
                    if (gv != null)
                    {
                        yield return gv;
                    }
                }
            }
        }
    }
}
