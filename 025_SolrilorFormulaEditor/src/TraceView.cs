/*
 * Shows the trace values of one calculation context as a multi-select list and lets the user drag
 * selected traces out, either as experiment-relative file descriptions or as FFT sources. Setting
 * CalculationContext or SortAlphabetically, or clicking the context-menu item, rebuilds the list.
 * The context's string traces and FFT-memory traces are merged, optionally ordered by key, and
 * each pair becomes a TraceItem. Mouse down and mouse up record the items to drag in
 * _draggingObjects, and mouse move re-selects them and starts the drag. While a listed trace still
 * refers to an FFT source, the control vetoes the data source manager's removal of that source.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;

using System.Resources;
using Solrilor.Utils;
using Solrilor.Mathematic;
using Solrilor.DataSources;
using Solrilor.Experiment;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// List box of TraceItems built from an IpContext, with drag support and a sort option kept in
    /// the context-menu item's Checked state.
    /// </summary>
    public class TraceView : UserControl
    {
        /// <summary>
        /// ID of the TraceView
        /// </summary>
        private string _id;

        /// <summary>
        /// Calculation context with variables
        /// </summary>
        private IpContext _calculationContext;

        private System.ComponentModel.IContainer components;
        private ListBox lbTraceList;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem sortAlphabeticallyToolStripMenuItem;

        /// <summary>
        /// Items captured by mouse down and mouse up for the next drag; it can hold null because
        /// SelectedItem is added without a check, and MouseMove skips null entries.
        /// </summary>
        private List<object> _draggingObjects = new List<object>();

        public TraceView()
        {
            InitializeComponent();
            // Subscribes to the shared manager instance, which then holds a reference to this
            // control until Dispose removes the handler.
            TpcDataSourceManager.Instance.BeforeRemovingDataSource += this.BeforeRemovingEvent;
        }

        /// <summary>
        /// ID of the TraceView
        /// </summary>
        public string Id
        {
            get
            {
                return this._id;
            }
            set
            {
                this._id = value;
            }
        }

        /// <summary>
        /// Calculation context with variables
        /// </summary>
        public IpContext CalculationContext
        {
            get
            {
                return this._calculationContext;
            }
            set
            {
                this._calculationContext = value;

                // Rebuilds the list at once; a null context leaves the current items in place
                // because UpdateTraces() does nothing without a context.
                UpdateTraces();
            }
        }

        /// <summary>
        /// Sort traces alphabetically
        /// </summary>
        public bool SortAlphabetically
        {
            get
            {
                // The sort flag lives only in the menu item's Checked state, so the property and
                // the menu always agree.
                return this.sortAlphabeticallyToolStripMenuItem.Checked;
            }
            set
            {
                this.sortAlphabeticallyToolStripMenuItem.Checked = value;

                UpdateTraces();
            }
        }

        /// <summary>
        /// Enumerates the list of all trace items
        /// </summary>
        public IEnumerable<TraceItem> TracesItems
        {
            get
            {
                // Enumerates lazily over the live list items; every item is a TraceItem because
                // AddTraces is the only place that adds to the list.
                foreach (TraceItem item in this.lbTraceList.Items)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// MouseDown event  which registers dragging objects
        /// </summary>
        /// <param name="sender">TraceView</param>
        /// <param name="e"></param>
        private void lbTraceList_MouseDown(object sender, MouseEventArgs e)
        {
            // If the clicked selection is already one of the captured items, the captured
            // multi-selection is kept so that a click inside it can still drag all of it;
            // otherwise the capture is replaced by the single selected item.
            bool isAlreadyCatched = false;
            foreach (object item in this._draggingObjects)
            {
                if (lbTraceList.SelectedItem != null && lbTraceList.SelectedItem.Equals(item))
                {
                    isAlreadyCatched = true;
                }
            }

            if (!isAlreadyCatched)
            {
                _draggingObjects.Clear();
                _draggingObjects.Add(lbTraceList.SelectedItem);
            }
        }

        /// <summary>
        /// MouseMove event which selects the dragging objects and starts dragging them.
        /// </summary>
        /// <param name="sender">TraceView</param>
        /// <param name="e"></param>
        private void listBox1_MouseMove(object sender, MouseEventArgs e)
        {
            List<Tpc5FileDescription> files = new List<Tpc5FileDescription>();
            List<Tpc5FileDescription> filesForCopying = new List<Tpc5FileDescription>();
            List<TpcFFTDataSource> fftMem = new List<TpcFFTDataSource>();

            if (e.Button == MouseButtons.Left)
            {
                foreach (object item in this._draggingObjects)
                {
                    if (item != null)
                    {
                        // Re-selects each captured item, because the mouse-down click may have
                        // collapsed a multi-selection to one item.
                        int temp = lbTraceList.Items.IndexOf(item);
                        if (temp != -1)
                        {
                            this.lbTraceList.SetSelected(temp, true);
                        }
                    }
                }
                foreach (object item in this._draggingObjects)
                {
                    TraceItem traceItem = item as TraceItem;
                    if (traceItem != null && traceItem.FilePath != null)
                    {
                        // Makes the path relative to the experiment folder, for example
                        // "C:\Exp\a.tpc5" with ExperimentPath "C:\Exp" becomes "a.tpc5"; a path
                        // outside that folder stays unchanged.
                        string path = traceItem.FilePath.Replace(ExperimentHandle.ExperimentPath + "\\", "");
                        files.Add(new Tpc5FileDescription(path, 0, 0));
                    }
                    else if (traceItem != null && traceItem.FFTSource != null)
                    {
                        fftMem.Add(traceItem.FFTSource);
                    }
                }
                // File descriptions take precedence: if any captured item has a file path, only
                // the files are dragged and FFT sources are ignored; FFT sources alone are dragged
                // with the Move effect.
                if (files.Count > 0)
                {
                    DoDragDrop(files, DragDropEffects.Copy);
                }
                else if (filesForCopying.Count > 0)
                {
                    DoDragDrop(filesForCopying, DragDropEffects.Copy);
                }
                else if (fftMem.Count > 0)
                {
                    DoDragDrop(fftMem, DragDropEffects.Move);
                }
            }
        }


        //MouseUp event
        private void lbTraceList_MouseUp(object sender, MouseEventArgs e)
        {
            // Exactly Ctrl or exactly Shift (Ctrl+Shift together fails the equality) captures the
            // whole selection without duplicates; any other release captures just SelectedItem.
            if (e.Button == MouseButtons.Left && (Control.ModifierKeys == Keys.Control || Control.ModifierKeys == Keys.Shift))
            {
                this._draggingObjects.Clear();
                lock (lbTraceList.SelectedItems)
                {
                    foreach (object item in lbTraceList.SelectedItems)
                    {
                        if (!this._draggingObjects.Contains(item))
                        {
                            this._draggingObjects.Add(item);
                        }
                    }
                }
            }
            else
            {
                this._draggingObjects.Clear();
                this._draggingObjects.Add(lbTraceList.SelectedItem);
            }
            // A right click has already reset the capture through the else branch before the menu
            // appears at the cursor.
            if (e.Button == MouseButtons.Right)
            {
                contextMenuStrip1.Show(Cursor.Position);
            }
        }

        /// <summary>
        /// Sort traces checkbox to event.
        /// </summary>
        private void sortAlphabeticallyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // CheckOnClick toggles Checked before Click is raised, so UpdateTraces reads the new
            // sort state.
            UpdateTraces();
        }

        #region Control methods

        /// <summary>
        /// Control dispose
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaches from the shared manager so the disposed control no longer receives
                // removal requests.
                TpcDataSourceManager.Instance.BeforeRemovingDataSource -= this.BeforeRemovingEvent;
            }
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clears traces from list.
        /// </summary>
        public void ClearTraces()
        {
            this.lbTraceList.Items.Clear();
        }

        /// <summary>
        /// Updates the list of traces with given calculation context.
        /// </summary>
        /// <param name="context">Calculation context for updating</param>
        public void UpdateTraces(IpContext context)
        {
            // The CalculationContext setter already rebuilds the list, and the next call rebuilds
            // it again from the same context.
            CalculationContext = context;
            UpdateTraces();
        }

        /// <summary>
        /// Updates list of traces.
        /// </summary>
        public void UpdateTraces()
        {
            IpContext context = CalculationContext;
            if (context != null)
            {
                // String traces and FFT-memory traces come from the context as two separate
                // key/value sequences.
                UpdateTraces(context.TraceValues(), context.TraceFFTMemoryValues());
            }
        }

        /// <summary>
        /// Updates the list of traces with given variables.
        /// </summary>
        /// <param name="list">A list with variables</param>
        public void UpdateTraces(IEnumerable<KeyValuePair<string, string>> list,  IEnumerable<KeyValuePair<string, TpcFFTDataSource>> listFFTMemory)
        {
            // The list is cleared first, so the result reflects only the given pairs.
            ClearTraces();

            var traceList = new List<KeyValuePair<string, object>>();
            foreach (KeyValuePair<string, string> item in list)
            {
                traceList.Add(new KeyValuePair<string, object>(item.Key, item.Value));
            }
            foreach (KeyValuePair<string, TpcFFTDataSource> item in listFFTMemory)
            {
                traceList.Add(new KeyValuePair<string, object>(item.Key, item.Value));
            }

            if (SortAlphabetically)
            {
                // OrderBy is stable and uses the default string comparer, so equal keys keep their
                // order: string traces before FFT traces.
                var sorted = traceList.OrderBy(s => (s.Key));

                traceList = new List<KeyValuePair<string, object>>(sorted);
            }

            AddTraces(traceList);
        }

        #endregion


        /// <summary>
        /// Add given traces to list.
        /// </summary>
        /// <param name="list"></param>
        private void AddTraces(IEnumerable<KeyValuePair<string, object>> list)
        {
            foreach (var item in list)
            {
                // Each value is dispatched on its runtime type; a null or any other type matches
                // neither branch and is skipped.
                if (item.Value is string)
                {
                    lbTraceList.Items.Add(new TraceItem(item.Key, item.Value.ToString()));

                }
                else if (item.Value is TpcFFTDataSource)
                {
                    lbTraceList.Items.Add(new TraceItem(item.Key, (TpcFFTDataSource)item.Value));
                }
            }
        }

        /// <summary>
        /// Before removing event for TPC file item - if FFT or external file is deleted this event is triggered.
        /// </summary>
        /// <param name="item"></param>
        private void BeforeRemovingEvent(object sender, TpcDataSourceManager.DataSourceItem item)
        {
            // Cancels removal by clearing ShouldRemoveItem when any listed trace uses the source
            // being removed; it stops at the first match and otherwise leaves the flag untouched.
            foreach (TraceItem temp in this.lbTraceList.Items)
            {
                if (temp.FFTSource != null && temp.FFTSource.Equals(item.DataSource))
                {
                    item.ShouldRemoveItem = false;
                    return;
                }
            }
        }

        /// <summary>
        /// Builds a docked list with MultiExtended selection and the three mouse handlers. It also
        /// builds a menu whose single item toggles itself on click; the menu is shown manually by
        /// MouseUp, not attached to the list.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lbTraceList = new ListBox();
            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.sortAlphabeticallyToolStripMenuItem = new ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbTraceList
            // 
            this.lbTraceList.Dock = DockStyle.Fill;
            this.lbTraceList.FormattingEnabled = true;
            this.lbTraceList.Location = new System.Drawing.Point(0, 0);
            this.lbTraceList.Name = "lbTraceList";
            this.lbTraceList.SelectionMode = SelectionMode.MultiExtended;
            this.lbTraceList.Size = new System.Drawing.Size(150, 150);
            this.lbTraceList.TabIndex = 4;
            this.lbTraceList.MouseDown += new MouseEventHandler(this.lbTraceList_MouseDown);
            this.lbTraceList.MouseMove += new MouseEventHandler(this.listBox1_MouseMove);
            this.lbTraceList.MouseUp += new MouseEventHandler(this.lbTraceList_MouseUp);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.sortAlphabeticallyToolStripMenuItem });
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(172, 48);
            // 
            // sortAlphabeticallyToolStripMenuItem
            // 
            this.sortAlphabeticallyToolStripMenuItem.CheckOnClick = true;
            this.sortAlphabeticallyToolStripMenuItem.Name = "sortAlphabeticallyToolStripMenuItem";
            this.sortAlphabeticallyToolStripMenuItem.Size = new System.Drawing.Size(171, 22);
            this.sortAlphabeticallyToolStripMenuItem.Text = "Sort alphabetically";
            this.sortAlphabeticallyToolStripMenuItem.Click += new EventHandler(this.sortAlphabeticallyToolStripMenuItem_Click);
            // 
            // TraceView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.lbTraceList);
            this.Name = "TraceView";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
