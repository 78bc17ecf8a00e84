using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls.Table;
public class ReorderColumnDialog : Form
{
    public class ItemWrapper
    {
        private TableColumnDescription _column;
        public TableColumnDescription Column
        {
            get => _column; private set => _column = value;
        }
        
        public ItemWrapper(TableColumnDescription column)
        {
            Column = column;
        }
        public override string ToString()
        {
            return _column.Identifier;
        }
    }
    private TableControl _tableControl;
    private TableControlLayout _layout;
    private AssociatedColumnsDescription _mainAssociatedColumns;
    public TableControl TableControl
    {
        get => _tableControl;
        set
        {
            _tableControl = value;
            if (_tableControl != null)
            {
                cklbItems.Items.Clear();
                _layout = (TableControlLayout)_tableControl.GetLayout(false);
                _mainAssociatedColumns = _layout.AssociatedColumns.Find(item => item.Name.Equals(_tableControl.MainAssociatedColumns.Name));
                foreach (TableColumnDescription description in _mainAssociatedColumns.Columns)
                {
                    int index = cklbItems.Items.Add(new ItemWrapper(description));
                    cklbItems.SetItemChecked(index, description.Visible);
                }
            }
        }
    }
    public ReorderColumnDialog()
    {
        InitializeComponent();
        UpdateControls();
    }
    private void btTop_Click(object sender, System.EventArgs e)
    {
        Reorder(0);
    }
    private void btUp_Click(object sender, System.EventArgs e)
    {
        Reorder(1);
    }
    private void btDown_Click(object sender, System.EventArgs e)
    {
        Reorder(2);
    }
    private void btBottom_Click(object sender, System.EventArgs e)
    {
        Reorder(3);
    }
    private void btDeselectAll_Click(object sender, System.EventArgs e)
    {
        for (int i = 0; i < cklbItems.Items.Count; i++)
        {
            cklbItems.SetItemChecked(i, false);
        }
    }
    private void btSelectAll_Click(object sender, System.EventArgs e)
    {
        for (int i = 0; i < cklbItems.Items.Count; i++)
        {
            cklbItems.SetItemChecked(i, true);
        }
    }
    private void cklbItems_ItemCheck(object sender, ItemCheckEventArgs e)
    {
        ((ItemWrapper)cklbItems.Items[e.Index]).Column.Visible = e.NewValue == CheckState.Checked;
    }
    private void cklbItems_SelectedIndexChanged(object sender, System.EventArgs e)
    {
        UpdateControls();
    }
    private void btOK_Click(object sender, System.EventArgs e)
    {
        DialogResult = DialogResult.OK;
    }
    private void Reorder(int mode)
    {
        int selectedIndex = cklbItems.SelectedIndex;
        if (selectedIndex < 0)
            return;
        ItemWrapper item = (ItemWrapper)cklbItems.Items[selectedIndex];
        switch (mode)
        {
            case 0: //Top
                if (selectedIndex != 0)
                {
                    cklbItems.Items.Remove(item);
                    selectedIndex = 0;
                    cklbItems.Items.Insert(selectedIndex, item);
                    cklbItems.SelectedIndex = selectedIndex;
                }
                break;
            case 1: //Up
                if (selectedIndex > 0)
                {
                    cklbItems.Items.Remove(item);
                    selectedIndex--;
                    cklbItems.Items.Insert(selectedIndex, item);
                    cklbItems.SelectedIndex = selectedIndex;
                }
                break;
            case 2: //Down
                if (selectedIndex < cklbItems.Items.Count - 1)
                {
                    cklbItems.Items.Remove(item);
                    selectedIndex++;
                    cklbItems.Items.Insert(selectedIndex, item);
                    cklbItems.SelectedIndex = selectedIndex;
                }
                break;
            case 3: //Bottom
                if (selectedIndex != cklbItems.Items.Count - 1)
                {
                    cklbItems.Items.Remove(item);
                    cklbItems.Items.Add(item);
                    selectedIndex = cklbItems.Items.Count - 1;
                    cklbItems.SelectedIndex = selectedIndex;
                }
                break;
        }
        cklbItems.SetItemChecked(selectedIndex, item.Column.Visible);
    }
    public TableControlLayout GetLayout()
    {
        _mainAssociatedColumns.Columns.Clear();
        for (int i = 0; i < cklbItems.Items.Count; i++)
        {
            ItemWrapper item = (ItemWrapper)cklbItems.Items[i];
            _mainAssociatedColumns.Columns.Add(item.Column);
        }
        return _layout;
    }
    private void UpdateControls()
    {
        bool hasSelection = cklbItems.SelectedIndex != -1;
        btTop.Enabled = hasSelection;
        btUp.Enabled = hasSelection;
        btDown.Enabled = hasSelection;
        btBottom.Enabled = hasSelection;
    }
    #region Windows Form Designer generated code
    private IContainer components = null;
    private System.Windows.Forms.CheckedListBox cklbItems;
    private System.Windows.Forms.Button btUp;
    private System.Windows.Forms.Button btDown;
    private System.Windows.Forms.Button btTop;
    private System.Windows.Forms.Button btBottom;
    private System.Windows.Forms.Button btOK;
    private System.Windows.Forms.Button btCancel;
    private System.Windows.Forms.Button btDeselectAll;
    private System.Windows.Forms.Button btSelectAll;

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
    private void InitializeComponent()
    {
        this.cklbItems = new System.Windows.Forms.CheckedListBox();
        this.btUp = new System.Windows.Forms.Button();
        this.btDown = new System.Windows.Forms.Button();
        this.btTop = new System.Windows.Forms.Button();
        this.btBottom = new System.Windows.Forms.Button();
        this.btOK = new System.Windows.Forms.Button();
        this.btCancel = new System.Windows.Forms.Button();
        this.btDeselectAll = new System.Windows.Forms.Button();
        this.btSelectAll = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // cklbItems
        // 
        this.cklbItems.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                    | System.Windows.Forms.AnchorStyles.Left)
                    | System.Windows.Forms.AnchorStyles.Right)));
        this.cklbItems.FormattingEnabled = true;
        this.cklbItems.Location = new System.Drawing.Point(12, 12);
        this.cklbItems.Name = "cklbItems";
        this.cklbItems.Size = new System.Drawing.Size(333, 319);
        this.cklbItems.TabIndex = 0;
        this.cklbItems.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.cklbItems_ItemCheck);
        this.cklbItems.SelectedIndexChanged += new System.EventHandler(this.cklbItems_SelectedIndexChanged);
        // 
        // btUp
        // 
        this.btUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.btUp.Location = new System.Drawing.Point(351, 43);
        this.btUp.Name = "btUp";
        this.btUp.Size = new System.Drawing.Size(78, 25);
        this.btUp.TabIndex = 1;
        this.btUp.Text = "Up";
        this.btUp.UseVisualStyleBackColor = true;
        this.btUp.Click += new System.EventHandler(this.btUp_Click);
        // 
        // btDown
        // 
        this.btDown.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.btDown.Location = new System.Drawing.Point(351, 74);
        this.btDown.Name = "btDown";
        this.btDown.Size = new System.Drawing.Size(78, 25);
        this.btDown.TabIndex = 2;
        this.btDown.Text = "Down";
        this.btDown.UseVisualStyleBackColor = true;
        this.btDown.Click += new System.EventHandler(this.btDown_Click);
        // 
        // btTop
        // 
        this.btTop.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.btTop.Location = new System.Drawing.Point(351, 12);
        this.btTop.Name = "btTop";
        this.btTop.Size = new System.Drawing.Size(78, 25);
        this.btTop.TabIndex = 3;
        this.btTop.Text = "Top";
        this.btTop.UseVisualStyleBackColor = true;
        this.btTop.Click += new System.EventHandler(this.btTop_Click);
        // 
        // btBottom
        // 
        this.btBottom.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.btBottom.Location = new System.Drawing.Point(351, 105);
        this.btBottom.Name = "btBottom";
        this.btBottom.Size = new System.Drawing.Size(78, 25);
        this.btBottom.TabIndex = 4;
        this.btBottom.Text = "Bottom";
        this.btBottom.UseVisualStyleBackColor = true;
        this.btBottom.Click += new System.EventHandler(this.btBottom_Click);
        // 
        // btOK
        // 
        this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btOK.Location = new System.Drawing.Point(265, 348);
        this.btOK.Name = "btOK";
        this.btOK.Size = new System.Drawing.Size(80, 25);
        this.btOK.TabIndex = 5;
        this.btOK.Text = "OK";
        this.btOK.UseVisualStyleBackColor = true;
        this.btOK.Click += new System.EventHandler(this.btOK_Click);
        // 
        // btCancel
        // 
        this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
        this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.btCancel.Location = new System.Drawing.Point(351, 348);
        this.btCancel.Name = "btCancel";
        this.btCancel.Size = new System.Drawing.Size(80, 25);
        this.btCancel.TabIndex = 6;
        this.btCancel.Text = "Cancel";
        this.btCancel.UseVisualStyleBackColor = true;
        // 
        // btDeselectAll
        // 
        this.btDeselectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.btDeselectAll.Location = new System.Drawing.Point(351, 163);
        this.btDeselectAll.Name = "btDeselectAll";
        this.btDeselectAll.Size = new System.Drawing.Size(80, 25);
        this.btDeselectAll.TabIndex = 7;
        this.btDeselectAll.Text = "All Invisible";
        this.btDeselectAll.UseVisualStyleBackColor = true;
        this.btDeselectAll.Click += new System.EventHandler(this.btDeselectAll_Click);
        // 
        // btSelectAll
        // 
        this.btSelectAll.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
        this.btSelectAll.Location = new System.Drawing.Point(351, 194);
        this.btSelectAll.Name = "btSelectAll";
        this.btSelectAll.Size = new System.Drawing.Size(78, 25);
        this.btSelectAll.TabIndex = 8;
        this.btSelectAll.Text = "All Visible";
        this.btSelectAll.UseVisualStyleBackColor = true;
        this.btSelectAll.Click += new System.EventHandler(this.btSelectAll_Click);
        // 
        // ReoderColumnDialog
        // 
        this.AcceptButton = this.btOK;
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.btCancel;
        this.ClientSize = new System.Drawing.Size(441, 382);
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
    #endregion
}
