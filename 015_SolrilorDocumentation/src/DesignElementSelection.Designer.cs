namespace Solrilor.Documentation
{
    partial class DesignElementSelection
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.PropertyGrid pgElement;
        private System.Windows.Forms.TabPage tabPage1;
        private Oli.Controls.DragDropListBox ddlbPages;
        private Solrilor.Controls.ButtonDpi btGoToPage;
        private Solrilor.Controls.ButtonDpi btInsertPageBefore;
        private Solrilor.Controls.ButtonDpi btInsertPageAfter;
        private Solrilor.Controls.ButtonDpi btCopyPage;
        private Solrilor.Controls.ButtonDpi btRemovePage;
        private System.Windows.Forms.Panel panel5;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.ListBox lbPageObjects;
        private System.Windows.Forms.Label labelPageObjects;
        private Solrilor.Controls.ButtonDpi btBringObjectIntoView;
        private Solrilor.Controls.ButtonDpi btRemoveObject;
        private System.Windows.Forms.Panel panel6;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TabPage tabPage3;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripPageList;
        private System.Windows.Forms.ToolStripMenuItem copyPageToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertBeforeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertAfterToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem goToPageToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem deleteToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip contextMenuStripObjectList;
        private System.Windows.Forms.ToolStripMenuItem moveObjectIntoViewToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem tsmiDeleteObject;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem insertEmptyPageBeforeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem insertEmptyPageAfterToolStripMenuItem;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignElementSelection));
            this.pgElement = new System.Windows.Forms.PropertyGrid();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.ddlbPages = new Oli.Controls.DragDropListBox();
            this.btGoToPage = new Solrilor.Controls.ButtonDpi();
            this.btInsertPageBefore = new Solrilor.Controls.ButtonDpi();
            this.btInsertPageAfter = new Solrilor.Controls.ButtonDpi();
            this.btCopyPage = new Solrilor.Controls.ButtonDpi();
            this.btRemovePage = new Solrilor.Controls.ButtonDpi();
            this.panel5 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.lbPageObjects = new System.Windows.Forms.ListBox();
            this.labelPageObjects = new System.Windows.Forms.Label();
            this.btBringObjectIntoView = new Solrilor.Controls.ButtonDpi();
            this.btRemoveObject = new Solrilor.Controls.ButtonDpi();
            this.panel6 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tabPage3 = new System.Windows.Forms.TabPage();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.contextMenuStripPageList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertBeforeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertAfterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.insertEmptyPageBeforeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.insertEmptyPageAfterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.goToPageToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStripObjectList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.moveObjectIntoViewToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.tsmiDeleteObject = new System.Windows.Forms.ToolStripMenuItem();
            this.tabPage1.SuspendLayout();
            this.panel5.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel6.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tabPage3.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.contextMenuStripPageList.SuspendLayout();
            this.contextMenuStripObjectList.SuspendLayout();
            this.SuspendLayout();
            // 
            // pgElement
            // 
            this.pgElement.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.pgElement, "pgElement");
            this.pgElement.Name = "pgElement";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.pgElement);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // ddlbPages
            // 
            this.ddlbPages.AllowDrop = true;
            resources.ApplyResources(this.ddlbPages, "ddlbPages");
            this.ddlbPages.FormattingEnabled = true;
            this.ddlbPages.Name = "ddlbPages";
            this.ddlbPages.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.ddlbPages.Dropped += new System.EventHandler<Oli.Controls.DroppedEventArgs>(this.ddlbPages_Dropped);
            this.ddlbPages.SelectedIndexChanged += new System.EventHandler(this.ddlbPages_SelectedIndexChanged);
            this.ddlbPages.DoubleClick += new System.EventHandler(this.ddlbPages_DoubleClick);
            this.ddlbPages.KeyUp += new System.Windows.Forms.KeyEventHandler(this.ddlbPages_KeyUp);
            // 
            // btGoToPage
            // 
            resources.ApplyResources(this.btGoToPage, "btGoToPage");
            this.btGoToPage.Image = ((System.Drawing.Image)(resources.GetObject("btGoToPage.Image")));
            this.btGoToPage.Name = "btGoToPage";
            this.btGoToPage.Click += new System.EventHandler(this.btGoToPage_Click);
            // 
            // btInsertPageBefore
            // 
            resources.ApplyResources(this.btInsertPageBefore, "btInsertPageBefore");
            this.btInsertPageBefore.Image = ((System.Drawing.Image)(resources.GetObject("btInsertPageBefore.Image")));
            this.btInsertPageBefore.Name = "btInsertPageBefore";
            this.btInsertPageBefore.Click += new System.EventHandler(this.btInsertPageBefore_Click);
            // 
            // btInsertPageAfter
            // 
            resources.ApplyResources(this.btInsertPageAfter, "btInsertPageAfter");
            this.btInsertPageAfter.Image = ((System.Drawing.Image)(resources.GetObject("btInsertPageAfter.Image")));
            this.btInsertPageAfter.Name = "btInsertPageAfter";
            this.btInsertPageAfter.Click += new System.EventHandler(this.btInsertPageAfter_Click);
            // 
            // btCopyPage
            // 
            resources.ApplyResources(this.btCopyPage, "btCopyPage");
            this.btCopyPage.Image = ((System.Drawing.Image)(resources.GetObject("btCopyPage.Image")));
            this.btCopyPage.Name = "btCopyPage";
            this.btCopyPage.Click += new System.EventHandler(this.btCopyPage_Click);
            // 
            // btRemovePage
            // 
            resources.ApplyResources(this.btRemovePage, "btRemovePage");
            this.btRemovePage.Image = ((System.Drawing.Image)(resources.GetObject("btRemovePage.Image")));
            this.btRemovePage.Name = "btRemovePage";
            this.btRemovePage.Click += new System.EventHandler(this.btRemovePage_Click);
            // 
            // panel5
            // 
            this.panel5.Controls.Add(this.btGoToPage);
            this.panel5.Controls.Add(this.btInsertPageBefore);
            this.panel5.Controls.Add(this.btInsertPageAfter);
            this.panel5.Controls.Add(this.btCopyPage);
            this.panel5.Controls.Add(this.btRemovePage);
            resources.ApplyResources(this.panel5, "panel5");
            this.panel5.Name = "panel5";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.ddlbPages, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.panel5, 0, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // lbPageObjects
            // 
            resources.ApplyResources(this.lbPageObjects, "lbPageObjects");
            this.lbPageObjects.FormattingEnabled = true;
            this.lbPageObjects.Name = "lbPageObjects";
            // 
            // labelPageObjects
            // 
            resources.ApplyResources(this.labelPageObjects, "labelPageObjects");
            this.labelPageObjects.Name = "labelPageObjects";
            // 
            // btBringObjectIntoView
            // 
            resources.ApplyResources(this.btBringObjectIntoView, "btBringObjectIntoView");
            this.btBringObjectIntoView.Image = ((System.Drawing.Image)(resources.GetObject("btBringObjectIntoView.Image")));
            this.btBringObjectIntoView.Name = "btBringObjectIntoView";
            this.btBringObjectIntoView.Click += new System.EventHandler(this.btBringIntoView_Click);
            // 
            // btRemoveObject
            // 
            resources.ApplyResources(this.btRemoveObject, "btRemoveObject");
            this.btRemoveObject.Image = ((System.Drawing.Image)(resources.GetObject("btRemoveObject.Image")));
            this.btRemoveObject.Name = "btRemoveObject";
            this.btRemoveObject.Click += new System.EventHandler(this.btRemove_Click);
            // 
            // panel6
            // 
            this.panel6.Controls.Add(this.labelPageObjects);
            this.panel6.Controls.Add(this.btBringObjectIntoView);
            this.panel6.Controls.Add(this.btRemoveObject);
            resources.ApplyResources(this.panel6, "panel6");
            this.panel6.Name = "panel6";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.lbPageObjects, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.panel6, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // tabPage3
            // 
            this.tabPage3.Controls.Add(this.tableLayoutPanel3);
            resources.ApplyResources(this.tabPage3, "tabPage3");
            this.tabPage3.Name = "tabPage3";
            this.tabPage3.UseVisualStyleBackColor = true;
            // 
            // tabControl1
            // 
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // contextMenuStripPageList
            // 
            this.contextMenuStripPageList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyPageToolStripMenuItem,
            this.insertBeforeToolStripMenuItem,
            this.insertAfterToolStripMenuItem,
            this.toolStripSeparator4,
            this.insertEmptyPageBeforeToolStripMenuItem,
            this.insertEmptyPageAfterToolStripMenuItem,
            this.toolStripSeparator1,
            this.goToPageToolStripMenuItem,
            this.toolStripSeparator2,
            this.deleteToolStripMenuItem});
            this.contextMenuStripPageList.Name = "contextMenuStrip1";
            resources.ApplyResources(this.contextMenuStripPageList, "contextMenuStripPageList");
            // 
            // copyPageToolStripMenuItem
            // 
            this.copyPageToolStripMenuItem.Name = "copyPageToolStripMenuItem";
            resources.ApplyResources(this.copyPageToolStripMenuItem, "copyPageToolStripMenuItem");
            this.copyPageToolStripMenuItem.Click += new System.EventHandler(this.copyPageToolStripMenuItem_Click);
            // 
            // insertBeforeToolStripMenuItem
            // 
            this.insertBeforeToolStripMenuItem.Name = "insertBeforeToolStripMenuItem";
            resources.ApplyResources(this.insertBeforeToolStripMenuItem, "insertBeforeToolStripMenuItem");
            this.insertBeforeToolStripMenuItem.Click += new System.EventHandler(this.insertBeforeToolStripMenuItem_Click);
            // 
            // insertAfterToolStripMenuItem
            // 
            this.insertAfterToolStripMenuItem.Name = "insertAfterToolStripMenuItem";
            resources.ApplyResources(this.insertAfterToolStripMenuItem, "insertAfterToolStripMenuItem");
            this.insertAfterToolStripMenuItem.Click += new System.EventHandler(this.insertAfterToolStripMenuItem_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // insertEmptyPageBeforeToolStripMenuItem
            // 
            this.insertEmptyPageBeforeToolStripMenuItem.Name = "insertEmptyPageBeforeToolStripMenuItem";
            resources.ApplyResources(this.insertEmptyPageBeforeToolStripMenuItem, "insertEmptyPageBeforeToolStripMenuItem");
            this.insertEmptyPageBeforeToolStripMenuItem.Click += new System.EventHandler(this.insertEmptyPageBeforeToolStripMenuItem_Click);
            // 
            // insertEmptyPageAfterToolStripMenuItem
            // 
            this.insertEmptyPageAfterToolStripMenuItem.Name = "insertEmptyPageAfterToolStripMenuItem";
            resources.ApplyResources(this.insertEmptyPageAfterToolStripMenuItem, "insertEmptyPageAfterToolStripMenuItem");
            this.insertEmptyPageAfterToolStripMenuItem.Click += new System.EventHandler(this.insertEmptyPageAfterToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // goToPageToolStripMenuItem
            // 
            this.goToPageToolStripMenuItem.Name = "goToPageToolStripMenuItem";
            resources.ApplyResources(this.goToPageToolStripMenuItem, "goToPageToolStripMenuItem");
            this.goToPageToolStripMenuItem.Click += new System.EventHandler(this.goToPageToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // deleteToolStripMenuItem
            // 
            this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
            resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
            this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
            // 
            // contextMenuStripObjectList
            // 
            this.contextMenuStripObjectList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.moveObjectIntoViewToolStripMenuItem,
            this.toolStripSeparator3,
            this.tsmiDeleteObject});
            this.contextMenuStripObjectList.Name = "contextMenuStrip2";
            resources.ApplyResources(this.contextMenuStripObjectList, "contextMenuStripObjectList");
            // 
            // moveObjectIntoViewToolStripMenuItem
            // 
            this.moveObjectIntoViewToolStripMenuItem.Name = "moveObjectIntoViewToolStripMenuItem";
            resources.ApplyResources(this.moveObjectIntoViewToolStripMenuItem, "moveObjectIntoViewToolStripMenuItem");
            this.moveObjectIntoViewToolStripMenuItem.Click += new System.EventHandler(this.moveObjectIntoViewToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // tsmiDeleteObject
            // 
            this.tsmiDeleteObject.Name = "tsmiDeleteObject";
            resources.ApplyResources(this.tsmiDeleteObject, "tsmiDeleteObject");
            this.tsmiDeleteObject.Click += new System.EventHandler(this.tsmiDeleteObject_Click);
            // 
            // DesignElementSelection
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);
            this.Name = "DesignElementSelection";
            this.tabPage1.ResumeLayout(false);
            this.panel5.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.panel6.ResumeLayout(false);
            this.panel6.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tabPage3.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.contextMenuStripPageList.ResumeLayout(false);
            this.contextMenuStripObjectList.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
