namespace Solrilor.FormulaEditor
{
    partial class ResultBrowser
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultBrowser));
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tabControl1 = new Crownwood.DotNetMagic.Controls.TabControl();
            this.tpMain = new Crownwood.DotNetMagic.Controls.TabPage();
            this.mainResult = new Solrilor.FormulaEditor.ResultDataGridView();
            this.tabControl1.SuspendLayout();
            this.tpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabPage1
            // 
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            this.tabControl1.Appearance = Crownwood.DotNetMagic.Controls.VisualAppearance.MultiDocument;
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.OfficeDockSides = false;
            this.tabControl1.OfficeStyle = Crownwood.DotNetMagic.Controls.OfficeStyle.SoftWhite;
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.ShowClose = false;
            this.tabControl1.ShowDropSelect = false;
            this.tabControl1.Style = Crownwood.DotNetMagic.Common.VisualStyle.Plain;
            this.tabControl1.TabPages.AddRange(new Crownwood.DotNetMagic.Controls.TabPage[] {
            this.tpMain});
            this.tabControl1.TextInactiveColor = System.Drawing.Color.FromArgb(0, 0, 0);
            this.tabControl1.TextTips = true;
            // 
            // tpMain
            // 
            this.tpMain.BoldSelectedPage = false;
            this.tpMain.Controls.Add(this.mainResult);
            this.tpMain.InactiveBackColor = System.Drawing.Color.Empty;
            this.tpMain.InactiveTextBackColor = System.Drawing.Color.Empty;
            this.tpMain.InactiveTextColor = System.Drawing.Color.Empty;
            resources.ApplyResources(this.tpMain, "tpMain");
            this.tpMain.Name = "tpMain";
            this.tpMain.SelectBackColor = System.Drawing.Color.Empty;
            this.tpMain.SelectTextBackColor = System.Drawing.Color.Empty;
            this.tpMain.SelectTextColor = System.Drawing.Color.Empty;
            // 
            // mainResult
            // 
            this.mainResult.CalculationContext = null;
            resources.ApplyResources(this.mainResult, "mainResult");
            this.mainResult.FormulaEditorManager = null;
            this.mainResult.Id = null;
            this.mainResult.Name = "mainResult";
            this.mainResult.SortAlphabetically = false;
            // 
            // ResultBrowser
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "ResultBrowser";
            this.tabControl1.ResumeLayout(false);
            this.tpMain.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabPage tabPage1;
        private Crownwood.DotNetMagic.Controls.TabControl tabControl1;
        private Crownwood.DotNetMagic.Controls.TabPage tpMain;
        private ResultDataGridView mainResult;
    }
}
