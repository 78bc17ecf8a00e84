// Stand-in for BrightIdeasSoftware.ObjectListView: a details list view whose rows are model
// objects; each column shows one property of its row's model.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
    public class ObjectListView : ListView, ISupportInitialize
    {
        /// <summary>What a right click on the column header offers.</summary>
        public enum ColumnSelectBehaviour
        {
            Submenu
        }

        public ObjectListView()
        {
            View = View.Details;
            FullRowSelect = true;
            AllColumns = new List<OLVColumn>();
        }

        /// <summary>Every column, shown or not.</summary>
        public List<OLVColumn> AllColumns { get; private set; }

        public bool CellEditUseWholeCell { get; set; }

        public ColumnSelectBehaviour SelectColumnsOnRightClickBehaviour { get; set; }

        public bool UseHotItem { get; set; }

        /// <summary>Raised when the selected rows change.</summary>
        public event EventHandler SelectionChanged;

        private IEnumerable _objects;

        /// <summary>The model objects shown, one per row.</summary>
        public virtual IEnumerable Objects
        {
            get { return _objects; }
            set
            {
                _objects = value;
                BeginUpdate();
                Items.Clear();
                if (value != null)
                {
                    foreach (object model in value)
                    {
                        var item = new ListViewItem(ColumnText(0, model)) { Tag = model };
                        for (int i = 1; i < Columns.Count; i++)
                            item.SubItems.Add(ColumnText(i, model));
                        Items.Add(item);
                    }
                }
                EndUpdate();
            }
        }

        /// <summary>The model of the first selected row, or null.</summary>
        public virtual object SelectedObject
        {
            get { return SelectedIndices.Count == 0 ? null : GetModelObject(SelectedIndices[0]); }
        }

        /// <summary>The index of the first selected row, -1 when none; setting selects only it.</summary>
        public int SelectedIndex
        {
            get { return SelectedIndices.Count == 0 ? -1 : SelectedIndices[0]; }
            set
            {
                SelectedIndices.Clear();
                if (value >= 0 && value < (VirtualMode ? VirtualListSize : Items.Count))
                    SelectedIndices.Add(value);
            }
        }

        public virtual void ClearObjects()
        {
            Objects = null;
        }

        /// <summary>The model shown in row index.</summary>
        protected virtual object GetModelObject(int index)
        {
            return Items[index].Tag;
        }

        /// <summary>The text that column shows for model.</summary>
        protected string ColumnText(int column, object model)
        {
            var olvColumn = column < Columns.Count ? Columns[column] as OLVColumn : null;
            return olvColumn != null ? olvColumn.GetText(model) : (column == 0 ? Convert.ToString(model) : string.Empty);
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }
    }
}
