/*
 * Lets the user reorder the columns of a table control's main column group and switch their
 * visibility in a checked list. Setting TableControl takes a layout from that control, finds the
 * group whose name matches the control's MainAssociatedColumns, and lists each column description
 * with its Visible value as the check mark. Checking an item writes Visible straight onto its
 * description, while the move buttons only change list order. GetLayout then rewrites the group's
 * column list in list order and returns the layout, so it is meant to be called after TableControl
 * has been set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls.Table {
	/// <summary>
	/// Dialog for reordering columns and switching their visibility.
	/// </summary>
	public class ReoderColumnDialog : Form {
		// Variables
		private TableControl _tableControl;
		private TableControlLayout _layout;
		private AssociatedColumnsDescription _mainAssociatedColumns;
		private IContainer components;
		private CheckedListBox cklbItems;
		private Button btUp;
		private Button btDown;
		private Button btTop;
		private Button btBottom;
		private Button btOK;
		private Button btCancel;
		private Button btDeselectAll;
		private Button btSelectAll;

		/// <summary>
		/// Constructor of ReoderColumnDialog.
		/// </summary>
		public ReoderColumnDialog() {
			this.InitializeComponent();

			// Nothing is selected yet, so this disables the four move buttons.
			this.UpdateControls();
		}

		public TableControl TableControl {
			get { return this._tableControl; }
			set {
				this._tableControl = value;

				if (this._tableControl != null) {
					// Clearing first keeps a second assignment from listing the columns twice.
					this.cklbItems.Items.Clear();
					this._layout = this._tableControl.GetLayout();
					// Groups are matched by Name using string equality.
					this._mainAssociatedColumns = this._layout.AssociatedColumns.Find(item => item.Name.Equals(this._tableControl.MainAssociatedColumns.Name));
					foreach (TableColumnDescription column in this._mainAssociatedColumns.Columns) {
						int index = this.cklbItems.Items.Add(new ItemWrapper(column));
						// This raises ItemCheck, which writes the same Visible value back onto the
						// description.
						this.cklbItems.SetItemChecked(index, column.Visible);
					}
				}
			}
		}

		private void btTop_Click(object sender, EventArgs e) {
			this.Reorder(0);
		}

		private void btUp_Click(object sender, EventArgs e) {
			this.Reorder(1);
		}

		private void btDown_Click(object sender, EventArgs e) {
			this.Reorder(2);
		}

		private void btBottom_Click(object sender, EventArgs e) {
			this.Reorder(3);
		}

		private void btDeselectAll_Click(object sender, EventArgs e) {
			for (int i = 0; i < this.cklbItems.Items.Count; i++) {
				this.cklbItems.SetItemChecked(i, false);
			}
		}

		private void btSelectAll_Click(object sender, EventArgs e) {
			for (int i = 0; i < this.cklbItems.Items.Count; i++) {
				this.cklbItems.SetItemChecked(i, true);
			}
		}

		private void cklbItems_ItemCheck(object sender, ItemCheckEventArgs e) {
			ItemWrapper item = (ItemWrapper)this.cklbItems.Items[e.Index];
			// Visibility changes on the description immediately, not when OK is pressed.
			item.Column.Visible = (e.NewValue == CheckState.Checked);
		}

		private void cklbItems_SelectedIndexChanged(object sender, EventArgs e) {
			this.UpdateControls();
		}

		private void btOK_Click(object sender, EventArgs e) {
			// OKボタン実装
			this.DialogResult = DialogResult.OK;
		}



		/// <summary>
		/// Mode 0 moves the selected item to the top, 1 up one place, 2 down one place and 3 to the
		/// bottom; with no selection, nothing happens.
		/// </summary>
		private void Reorder(int mode) {
			int index = this.cklbItems.SelectedIndex;
			if (index < 0) {
				return;
			}
			ItemWrapper item = (ItemWrapper)this.cklbItems.Items[index];

			switch (mode) {
				case 0:
					if (index != 0) {
						// The item moves by Remove followed by Insert; for example, moving index 2
						// up removes it, reinserts it at 1 and selects it there.
						this.cklbItems.Items.Remove(item);
						index = 0;
						this.cklbItems.Items.Insert(index, item);
						this.cklbItems.SelectedIndex = index;
					}
					break;
				case 1:
					if (index > 0) {
						this.cklbItems.Items.Remove(item);
						index--;
						this.cklbItems.Items.Insert(index, item);
						this.cklbItems.SelectedIndex = index;
					}
					break;
				case 2:
					if (index < this.cklbItems.Items.Count - 1) {
						this.cklbItems.Items.Remove(item);
						index++;
						this.cklbItems.Items.Insert(index, item);
						this.cklbItems.SelectedIndex = index;
					}
					break;
				case 3:
					if (index != this.cklbItems.Items.Count - 1) {
						this.cklbItems.Items.Remove(item);
						this.cklbItems.Items.Add(item);
						index = this.cklbItems.Items.Count - 1;
						this.cklbItems.SelectedIndex = index;
					}
					break;
			}
			// A reinserted item comes back unchecked, so its check mark is restored from the
			// description's Visible value.
			this.cklbItems.SetItemChecked(index, item.Column.Visible);
		}

		public TableControlLayout GetLayout() {
			// The list order becomes the new column order; the items hold the same description
			// objects that were taken from the layout.
			this._mainAssociatedColumns.Columns.Clear();
			for (int i = 0; i < this.cklbItems.Items.Count; i++) {
				ItemWrapper item = (ItemWrapper)this.cklbItems.Items[i];
				this._mainAssociatedColumns.Columns.Add(item.Column);
			}
			return this._layout;
		}

		private void UpdateControls() {
			// SelectedIndex is -1 when no item is selected.
			Boolean selected = (this.cklbItems.SelectedIndex != -1);
			this.btTop.Enabled = selected;
			this.btUp.Enabled = selected;
			this.btDown.Enabled = selected;
			this.btBottom.Enabled = selected;
		}


		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.cklbItems = new CheckedListBox();
			this.btUp = new Button();
			this.btDown = new Button();
			this.btTop = new Button();
			this.btBottom = new Button();
			this.btOK = new Button();
			this.btCancel = new Button();
			this.btDeselectAll = new Button();
			this.btSelectAll = new Button();
			this.SuspendLayout();
			// 
			// cklbItems
			// 
			this.cklbItems.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			this.cklbItems.FormattingEnabled = true;
			this.cklbItems.Location = new Point(12, 12);
			this.cklbItems.Name = "cklbItems";
			this.cklbItems.Size = new Size(333, 319);
			this.cklbItems.TabIndex = 0;
			this.cklbItems.ItemCheck += new ItemCheckEventHandler(this.cklbItems_ItemCheck);
			this.cklbItems.SelectedIndexChanged += new EventHandler(this.cklbItems_SelectedIndexChanged);
			// 
			// btUp
			// 
			this.btUp.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btUp.Location = new Point(351, 43);
			this.btUp.Name = "btUp";
			this.btUp.Size = new Size(78, 25);
			this.btUp.TabIndex = 1;
			this.btUp.Text = "Up";
			this.btUp.UseVisualStyleBackColor = true;
			this.btUp.Click += new EventHandler(this.btUp_Click);
			// 
			// btDown
			// 
			this.btDown.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btDown.Location = new Point(351, 74);
			this.btDown.Name = "btDown";
			this.btDown.Size = new Size(78, 25);
			this.btDown.TabIndex = 2;
			this.btDown.Text = "Down";
			this.btDown.UseVisualStyleBackColor = true;
			this.btDown.Click += new EventHandler(this.btDown_Click);
			// 
			// btTop
			// 
			this.btTop.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btTop.Location = new Point(351, 12);
			this.btTop.Name = "btTop";
			this.btTop.Size = new Size(78, 25);
			this.btTop.TabIndex = 3;
			this.btTop.Text = "Top";
			this.btTop.UseVisualStyleBackColor = true;
			this.btTop.Click += new EventHandler(this.btTop_Click);
			// 
			// btBottom
			// 
			this.btBottom.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btBottom.Location = new Point(351, 105);
			this.btBottom.Name = "btBottom";
			this.btBottom.Size = new Size(78, 25);
			this.btBottom.TabIndex = 4;
			this.btBottom.Text = "Bottom";
			this.btBottom.UseVisualStyleBackColor = true;
			this.btBottom.Click += new EventHandler(this.btBottom_Click);
			// 
			// btOK
			// 
			this.btOK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btOK.Location = new Point(265, 348);
			this.btOK.Name = "btOK";
			this.btOK.Size = new Size(80, 25);
			this.btOK.TabIndex = 5;
			this.btOK.Text = "OK";
			this.btOK.UseVisualStyleBackColor = true;
			this.btOK.Click += new EventHandler(this.btOK_Click);
			// 
			// btCancel
			// 
			this.btCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.btCancel.DialogResult = DialogResult.Cancel;
			this.btCancel.Location = new Point(351, 348);
			this.btCancel.Name = "btCancel";
			this.btCancel.Size = new Size(80, 25);
			this.btCancel.TabIndex = 6;
			this.btCancel.Text = "Cancel";
			this.btCancel.UseVisualStyleBackColor = true;
			// 
			// btDeselectAll
			// 
			this.btDeselectAll.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btDeselectAll.Location = new Point(351, 163);
			this.btDeselectAll.Name = "btDeselectAll";
			this.btDeselectAll.Size = new Size(80, 25);
			this.btDeselectAll.TabIndex = 7;
			this.btDeselectAll.Text = "All Invisible";
			this.btDeselectAll.UseVisualStyleBackColor = true;
			this.btDeselectAll.Click += new EventHandler(this.btDeselectAll_Click);
			// 
			// btSelectAll
			// 
			this.btSelectAll.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btSelectAll.Location = new Point(351, 194);
			this.btSelectAll.Name = "btSelectAll";
			this.btSelectAll.Size = new Size(78, 25);
			this.btSelectAll.TabIndex = 8;
			this.btSelectAll.Text = "All Visible";
			this.btSelectAll.UseVisualStyleBackColor = true;
			this.btSelectAll.Click += new EventHandler(this.btSelectAll_Click);
			// 
			// ReoderColumnDialog
			// 
			this.AcceptButton = this.btOK;
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.CancelButton = this.btCancel;
			this.ClientSize = new Size(441, 382);
			this.Controls.Add(this.btSelectAll);
			this.Controls.Add(this.btDeselectAll);
			this.Controls.Add(this.btCancel);
			this.Controls.Add(this.btOK);
			this.Controls.Add(this.btBottom);
			this.Controls.Add(this.btTop);
			this.Controls.Add(this.btDown);
			this.Controls.Add(this.btUp);
			this.Controls.Add(this.cklbItems);
			this.Name = "ReoderColumnDialog";
			this.ShowIcon = false;
			this.Text = "Reoder Columns";
			this.ResumeLayout(false);
		}


		public class ItemWrapper {
			private TableColumnDescription _column;

			public ItemWrapper(TableColumnDescription column) {
				this.Column = column;
			}

			public TableColumnDescription Column {
				get { return this._column; }
				private set { this._column = value; }
			}

			/// <summary>
			/// The list box shows each column by its Identifier.
			/// </summary>
			public override string ToString() {
				return this._column.Identifier;
			}
		}
	}
}
