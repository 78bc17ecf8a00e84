namespace Solrilor.FormulaEditor
{
    partial class ErrorControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private Crownwood.DotNetMagic.Controls.TabControl tabControl1;
        private Crownwood.DotNetMagic.Controls.TabPage tpMain;
        private ErrorDataGridView errorMain;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tabControl1 = new Crownwood.DotNetMagic.Controls.TabControl();
            this.tpMain = new Crownwood.DotNetMagic.Controls.TabPage();
            this.errorMain = new ErrorDataGridView();
            this.tabControl1.SuspendLayout();
            this.tpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Appearance = Crownwood.DotNetMagic.Controls.VisualAppearance.MultiDocument;
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.OfficeDockSides = false;
            this.tabControl1.OfficeStyle = Crownwood.DotNetMagic.Controls.OfficeStyle.SoftWhite;
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.ShowClose = false;
            this.tabControl1.ShowDropSelect = false;
            this.tabControl1.Size = new System.Drawing.Size(628, 166);
            this.tabControl1.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.tabControl1.TabIndex = 0;
            this.tabControl1.TabPages.AddRange(new Crownwood.DotNetMagic.Controls.TabPage[] {
            this.tpMain});
            this.tabControl1.TextInactiveColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tabControl1.TextTips = true;
            // 
            // tpMain
            // 
            this.tpMain.BoldSelectedPage = false;
            this.tpMain.Controls.Add(this.errorMain);
            this.tpMain.InactiveBackColor = System.Drawing.Color.Empty;
            this.tpMain.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tpMain.InactiveTextColor = System.Drawing.Color.Empty;
            this.tpMain.Location = new System.Drawing.Point(1, 24);
            this.tpMain.Name = "tpMain";
            this.tpMain.SelectBackColor = System.Drawing.Color.Empty;
            this.tpMain.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tpMain.SelectTextColor = System.Drawing.Color.Empty;
            this.tpMain.Size = new System.Drawing.Size(626, 141);
            this.tpMain.TabIndex = 4;
            this.tpMain.Title = "Main";
            this.tpMain.ToolTip = null;
            // 
            // errorMain
            // 
            this.errorMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.errorMain.Id = null;
            this.errorMain.Location = new System.Drawing.Point(0, 0);
            this.errorMain.Name = "errorMain";
            this.errorMain.Size = new System.Drawing.Size(626, 141);
            this.errorMain.TabIndex = 0;
            // 
            // ErrorControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "ErrorControl";
            this.Size = new System.Drawing.Size(628, 166);
            this.tabControl1.ResumeLayout(false);
            this.tpMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
