/*
 * Turns a ListView into a headerless checked list in which each row's text stands for a caller
 * object stored in that item's Tag. Rows are removed by comparing that object with Equals on each
 * Tag. Check states are set by row index. Both constructors run InitializeComponent and then
 * Initialize, so the list is set up the same way either way.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Solrilor.Controls
{
    public class CheckedListBoxExtended : ListView
    {
        public CheckedListBoxExtended()
        {
            this.InitializeComponent();
            this.Initialize();
        }
       
        public CheckedListBoxExtended(System.ComponentModel.IContainer container)
        {
            // Adding itself to the container lets the container dispose it together with its other
            // components.
            container.Add(this);
            this.InitializeComponent();
            this.Initialize();
        }

        private void Initialize()
        {
            // Details view with no header shows the rows as a plain list, each with a check box.
            base.CheckBoxes = true;
            base.HeaderStyle = ColumnHeaderStyle.None;
            base.View = View.Details;
        }

        public int AddItem(string text, object item)
        {
            var itm = new ListViewItem(text);
            itm.Tag = item;
            base.Items.Add(itm);
            // IndexOf looks up the item just added and returns its row index.
            return base.Items.IndexOf(itm);
        }

        public void RemoveItem(object item)
        {
            // Matches are collected first and removed after the loop, so Items is not changed
            // while foreach walks it. Every row whose Tag equals the object is removed, including
            // duplicates.
            var removeList = new List<ListViewItem>();
            foreach (ListViewItem itm in base.Items)
            {
                // Equals is called on each row's Tag, so every row needs a non-null Tag.
                if (itm.Tag.Equals(item))
                {
                    removeList.Add(itm);
                }
            }
            foreach (ListViewItem itm in removeList)
            {
                base.Items.Remove(itm);
            }
        }

        public void RemoveItemRange(List<object> items)
        {
            var removeList = new List<ListViewItem>();
            foreach (ListViewItem itm in base.Items)
            {
                // Each row is compared against every object in the list.
                foreach (var i in items)
                {
                    if (itm.Tag.Equals(i))
                    {
                        removeList.Add(itm);
                    }
                }
            }
            foreach (ListViewItem itm in removeList)
            {
                base.Items.Remove(itm);
            }
        }

        public void SetItemCheckState(int index, CheckState state)
        {
            // An index at or past Count does nothing.
            if (index < base.Items.Count)
            {
                switch (state)
                {
                    case CheckState.Unchecked:
                        if (base.Items[index].Checked)
                        {
                            base.Items[index].Checked = false;
                        }
                        break;
                    case CheckState.Checked:
                        if (!base.Items[index].Checked)
                        {
                            base.Items[index].Checked = true;
                        }
                        break;
                    // ListView check boxes have two states only, so Indeterminate, and any other
                    // value, is shown as unchecked.
                    default:
                        if (base.Items[index].Checked)
                        {
                            base.Items[index].Checked = false;
                        }
                        break;
                }
            }
        }

        public ListViewItem SelectedItem
        {
            get
            {
                // Returns the first selected row, or null when nothing is selected.
                if (base.SelectedItems.Count > 0)
                {
                    return base.SelectedItems[0];
                }
                return null;
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;


        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

    }
}
