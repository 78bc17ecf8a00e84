namespace Solrilor.FormulaEditor
{
  partial class FunctionBrowser
  {
    private System.ComponentModel.IContainer components = null;

    private Solrilor.Controls.ListBoxWithGroups listBoxWithGroups1;

    private void InitializeComponent()
    {
      this.listBoxWithGroups1 = new Solrilor.Controls.ListBoxWithGroups();
      this.SuspendLayout();
      // 
      // listBoxWithGroups1
      // 
      this.listBoxWithGroups1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.listBoxWithGroups1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
      this.listBoxWithGroups1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.listBoxWithGroups1.ItemHeight = 20;
      this.listBoxWithGroups1.Location = new System.Drawing.Point(0, 0);
      this.listBoxWithGroups1.Name = "listBoxWithGroups1";
      this.listBoxWithGroups1.Size = new System.Drawing.Size(180, 441);
      this.listBoxWithGroups1.TabIndex = 21;
      this.listBoxWithGroups1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listBoxWithGroups1_MouseClick);
      this.listBoxWithGroups1.SelectedIndexChanged += new System.EventHandler(this.listBoxWithGroups1_SelectedIndexChanged);
      this.listBoxWithGroups1.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBoxWithGroups1_MouseDoubleClick);
      // 
      // FunctionBrowser
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.listBoxWithGroups1);
      this.Name = "FunctionBrowser";
      this.Size = new System.Drawing.Size(180, 441);
      this.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listBoxWithGroups1_MouseClick);
      this.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.listBoxWithGroups1_MouseDoubleClick);
      this.ResumeLayout(false);
    }
  }
}
