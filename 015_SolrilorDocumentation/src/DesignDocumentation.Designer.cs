namespace Solrilor.Documentation
{
  partial class DesignDocumentation
  {
    /// <summary> 
    /// Erforderliche Designervariable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Vom Komponenten-Designer generierter Code

    /// <summary> 
    /// Erforderliche Methode für die Designerunterstützung.
    /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignDocumentation));
      this.propertiesExpander = new Solrilor.Controls.Containers.Expander();
      this.designElementSelection1 = new Solrilor.Documentation.DesignElementSelection();
      this.splitContainerExpander1 = new Solrilor.Controls.Containers.SplitContainerExpander();
      this.panel1 = new System.Windows.Forms.Panel();
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.paperView1 = new Solrilor.Documentation.Design.PaperView();
      this.panel5 = new System.Windows.Forms.Panel();
      this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.tbCurrentPage = new System.Windows.Forms.TextBox();
      this.lbNrOfPages = new System.Windows.Forms.Label();
      this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
      this.lbZoomLevel = new System.Windows.Forms.Label();
      this.btIncreaseZoom = new System.Windows.Forms.Button();
      this.btDecreaseZoom = new System.Windows.Forms.Button();
      this.tbZoom = new System.Windows.Forms.TrackBar();
      this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
      this.cbTopToBottom = new Solrilor.Controls.ButtonCheckboxDpi();
      this.cbDesignMode = new System.Windows.Forms.CheckBox();
      this.cbLeftToRight = new Solrilor.Controls.ButtonCheckboxDpi();
      this.cbPreviewMode = new System.Windows.Forms.CheckBox();
      this.toolStrip1 = new System.Windows.Forms.ToolStrip();
      this.tsbPageSettings = new System.Windows.Forms.ToolStripButton();
      this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
      this.tsbPrint = new System.Windows.Forms.ToolStripButton();
      this.tsbPrintPDF = new System.Windows.Forms.ToolStripButton();
      this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbAddPage = new System.Windows.Forms.ToolStripButton();
      this.tsbRemovePage = new System.Windows.Forms.ToolStripButton();
      this.tslNrOfPages = new System.Windows.Forms.ToolStripLabel();
      this.tstbNrOfPages = new System.Windows.Forms.ToolStripTextBox();
      this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbFontBold = new System.Windows.Forms.ToolStripButton();
      this.tsbFontItalic = new System.Windows.Forms.ToolStripButton();
      this.tsbFontUnderlined = new System.Windows.Forms.ToolStripButton();
      this.tsbAlignTextLeft = new System.Windows.Forms.ToolStripButton();
      this.tsbAlignTextCenter = new System.Windows.Forms.ToolStripButton();
      this.tsbAlignTextRight = new System.Windows.Forms.ToolStripButton();
      this.tscbFont = new System.Windows.Forms.ToolStripComboBox();
      this.tscbFontSize = new System.Windows.Forms.ToolStripComboBox();
      this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
      this.tsbUndo = new System.Windows.Forms.ToolStripButton();
      this.tsbRedo = new System.Windows.Forms.ToolStripButton();
      this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.saveTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.loadTemplateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
      this.propertiesExpander.Content.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerExpander1)).BeginInit();
      this.splitContainerExpander1.Panel1.SuspendLayout();
      this.splitContainerExpander1.Panel2.SuspendLayout();
      this.splitContainerExpander1.SuspendLayout();
      this.panel1.SuspendLayout();
      this.tableLayoutPanel1.SuspendLayout();
      this.panel5.SuspendLayout();
      this.tableLayoutPanel3.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      this.tableLayoutPanel4.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tbZoom)).BeginInit();
      this.tableLayoutPanel5.SuspendLayout();
      this.toolStrip1.SuspendLayout();
      this.contextMenuStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // propertiesExpander.Content
      //
      this.propertiesExpander.Content.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.propertiesExpander.Content.Controls.Add(this.designElementSelection1);
      resources.ApplyResources(this.propertiesExpander.Content, "propertiesExpander.Content");
      this.propertiesExpander.Content.Name = "Content";
      this.propertiesExpander.ContentWindowSize = new System.Drawing.Size(348, 237);
      this.propertiesExpander.Direction = Solrilor.Controls.Containers.ExpanderDirection.Right;
      resources.ApplyResources(this.propertiesExpander, "propertiesExpander");
      this.propertiesExpander.HeaderBackColor = System.Drawing.SystemColors.ScrollBar;
      this.propertiesExpander.HeaderFont = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
      this.propertiesExpander.HeaderForeColor = System.Drawing.SystemColors.ControlText;
      this.propertiesExpander.Name = "propertiesExpander";
      // 
      // designElementSelection1
      // 
      resources.ApplyResources(this.designElementSelection1, "designElementSelection1");
      this.designElementSelection1.Name = "designElementSelection1";
      this.designElementSelection1.PaperView = null;
      // 
      // splitContainerExpander1
      //
      this.splitContainerExpander1.BackColor = System.Drawing.SystemColors.ControlDark;
      resources.ApplyResources(this.splitContainerExpander1, "splitContainerExpander1");
      this.splitContainerExpander1.ExpanderPanel1 = null;
      this.splitContainerExpander1.ExpanderPanel2 = null;
      this.splitContainerExpander1.Name = "splitContainerExpander1";
      // 
      // splitContainerExpander1.Panel1
      // 
      this.splitContainerExpander1.Panel1.BackColor = System.Drawing.SystemColors.Control;
      this.splitContainerExpander1.Panel1.Controls.Add(this.propertiesExpander);
      // 
      // splitContainerExpander1.Panel2
      // 
      this.splitContainerExpander1.Panel2.BackColor = System.Drawing.SystemColors.Control;
      this.splitContainerExpander1.Panel2.Controls.Add(this.panel1);
      this.splitContainerExpander1.SplitterDistanceRelative = 0.8;
      //
      // panel1
      //
      this.panel1.Controls.Add(this.tableLayoutPanel1);
      resources.ApplyResources(this.panel1, "panel1");
      this.panel1.Name = "panel1";
      // 
      // tableLayoutPanel1
      // 
      resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
      this.tableLayoutPanel1.Controls.Add(this.paperView1, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.panel5, 0, 1);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      // 
      // paperView1
      // 
      this.paperView1.BackColor = System.Drawing.Color.White;
      this.paperView1.CurrentPageNr = 1;
      resources.ApplyResources(this.paperView1, "paperView1");
      this.paperView1.DrawFullGrid = true;
      this.paperView1.DrawPaperMargin = false;
      this.paperView1.HScrollValue = 0;
      this.paperView1.IsDesign = true;
      this.paperView1.Landscape = true;
      this.paperView1.MoreCurveDetails = false;
      this.paperView1.MultiplePagesStacked = true;
      this.paperView1.Name = "paperView1";
      this.paperView1.NeedsUpdate = false;
      this.paperView1.NrOfPages = 1;
      this.paperView1.ScrollPosition = new System.Drawing.Point(0, 0);
      this.paperView1.ShowGrid = true;
      this.paperView1.SpaceBetweenPages = 3;
      this.paperView1.View = Solrilor.Documentation.Design.PaperView.ViewType.TopBottom;
      this.paperView1.VScrollValue = 0;
      this.paperView1.ZoomStep = 10;
      // 
      // panel5
      // 
      resources.ApplyResources(this.panel5, "panel5");
      this.panel5.BackColor = System.Drawing.SystemColors.Control;
      this.panel5.Controls.Add(this.tableLayoutPanel3);
      this.panel5.Name = "panel5";
      // 
      // tableLayoutPanel3
      // 
      resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
      this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel2, 1, 0);
      this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 2, 0);
      this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel5, 0, 0);
      this.tableLayoutPanel3.Name = "tableLayoutPanel3";
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
      this.tableLayoutPanel2.Controls.Add(this.tbCurrentPage, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this.lbNrOfPages, 1, 0);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // tbCurrentPage
      // 
      resources.ApplyResources(this.tbCurrentPage, "tbCurrentPage");
      this.tbCurrentPage.Name = "tbCurrentPage";
      this.tbCurrentPage.TabStop = false;
      this.tbCurrentPage.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbCurrentPage_KeyUp);
      this.tbCurrentPage.Leave += new System.EventHandler(this.tbCurrentPage_Leave);
      // 
      // lbNrOfPages
      // 
      resources.ApplyResources(this.lbNrOfPages, "lbNrOfPages");
      this.lbNrOfPages.Name = "lbNrOfPages";
      // 
      // tableLayoutPanel4
      // 
      resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
      this.tableLayoutPanel4.Controls.Add(this.lbZoomLevel, 0, 0);
      this.tableLayoutPanel4.Controls.Add(this.btIncreaseZoom, 3, 0);
      this.tableLayoutPanel4.Controls.Add(this.btDecreaseZoom, 1, 0);
      this.tableLayoutPanel4.Controls.Add(this.tbZoom, 2, 0);
      this.tableLayoutPanel4.Name = "tableLayoutPanel4";
      // 
      // lbZoomLevel
      // 
      resources.ApplyResources(this.lbZoomLevel, "lbZoomLevel");
      this.lbZoomLevel.Name = "lbZoomLevel";
      // 
      // btIncreaseZoom
      // 
      resources.ApplyResources(this.btIncreaseZoom, "btIncreaseZoom");
      this.btIncreaseZoom.Name = "btIncreaseZoom";
      this.btIncreaseZoom.UseVisualStyleBackColor = true;
      this.btIncreaseZoom.Click += new System.EventHandler(this.btIncreaseZoom_Click);
      // 
      // btDecreaseZoom
      // 
      resources.ApplyResources(this.btDecreaseZoom, "btDecreaseZoom");
      this.btDecreaseZoom.Name = "btDecreaseZoom";
      this.btDecreaseZoom.UseVisualStyleBackColor = true;
      this.btDecreaseZoom.Click += new System.EventHandler(this.btDecreaseZoom_Click);
      // 
      // tbZoom
      // 
      resources.ApplyResources(this.tbZoom, "tbZoom");
      this.tbZoom.LargeChange = 10;
      this.tbZoom.Maximum = 100;
      this.tbZoom.Minimum = 10;
      this.tbZoom.Name = "tbZoom";
      this.tbZoom.SmallChange = 10;
      this.tbZoom.TickFrequency = 10;
      this.tbZoom.Value = 10;
      this.tbZoom.ValueChanged += new System.EventHandler(this.tbZoom_ValueChanged);
      this.tbZoom.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tbZoom_MouseDown);
      this.tbZoom.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tbZoom_MouseUp);
      // 
      // tableLayoutPanel5
      // 
      resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
      this.tableLayoutPanel5.Controls.Add(this.cbTopToBottom, 3, 0);
      this.tableLayoutPanel5.Controls.Add(this.cbDesignMode, 0, 0);
      this.tableLayoutPanel5.Controls.Add(this.cbLeftToRight, 2, 0);
      this.tableLayoutPanel5.Controls.Add(this.cbPreviewMode, 1, 0);
      this.tableLayoutPanel5.Name = "tableLayoutPanel5";
      // 
      // cbTopToBottom
      // 
      resources.ApplyResources(this.cbTopToBottom, "cbTopToBottom");
      this.cbTopToBottom.Appearance = System.Windows.Forms.Appearance.Button;
      this.cbTopToBottom.Image = ((System.Drawing.Image)(resources.GetObject("cbTopToBottom.Image")));
      this.cbTopToBottom.Name = "cbTopToBottom";
      this.cbTopToBottom.ToggleOnClick = false;
      this.cbTopToBottom.Click += new System.EventHandler(this.cbTopToBottom_Click);
      // 
      // cbDesignMode
      // 
      resources.ApplyResources(this.cbDesignMode, "cbDesignMode");
      this.cbDesignMode.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(255, 255, 192);
      this.cbDesignMode.Name = "cbDesignMode";
      this.cbDesignMode.UseVisualStyleBackColor = true;
      this.cbDesignMode.Click += new System.EventHandler(this.cbDesignMode_Click);
      // 
      // cbLeftToRight
      // 
      resources.ApplyResources(this.cbLeftToRight, "cbLeftToRight");
      this.cbLeftToRight.Appearance = System.Windows.Forms.Appearance.Button;
      this.cbLeftToRight.Image = ((System.Drawing.Image)(resources.GetObject("cbLeftToRight.Image")));
      this.cbLeftToRight.Name = "cbLeftToRight";
      this.cbLeftToRight.ToggleOnClick = false;
      this.cbLeftToRight.Click += new System.EventHandler(this.cbLeftToRight_Click);
      // 
      // cbPreviewMode
      // 
      resources.ApplyResources(this.cbPreviewMode, "cbPreviewMode");
      this.cbPreviewMode.FlatAppearance.CheckedBackColor = System.Drawing.Color.FromArgb(255, 255, 192);
      this.cbPreviewMode.Name = "cbPreviewMode";
      this.cbPreviewMode.UseVisualStyleBackColor = true;
      this.cbPreviewMode.Click += new System.EventHandler(this.cbPreviewMode_Click);
      // 
      // toolStrip1
      // 
      this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsbPageSettings,
            this.toolStripButton1,
            this.tsbPrint,
            this.tsbPrintPDF,
            this.toolStripSeparator3,
            this.tsbAddPage,
            this.tsbRemovePage,
            this.tslNrOfPages,
            this.tstbNrOfPages,
            this.toolStripSeparator2,
            this.tsbFontBold,
            this.tsbFontItalic,
            this.tsbFontUnderlined,
            this.tsbAlignTextLeft,
            this.tsbAlignTextCenter,
            this.tsbAlignTextRight,
            this.tscbFont,
            this.tscbFontSize,
            this.toolStripSeparator1,
            this.tsbUndo,
            this.tsbRedo});
      resources.ApplyResources(this.toolStrip1, "toolStrip1");
      this.toolStrip1.Name = "toolStrip1";
      // 
      // tsbPageSettings
      // 
      this.tsbPageSettings.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      resources.ApplyResources(this.tsbPageSettings, "tsbPageSettings");
      this.tsbPageSettings.Name = "tsbPageSettings";
      this.tsbPageSettings.Click += new System.EventHandler(this.tsbPageSettings_Click);
      // 
      // toolStripButton1
      // 
      this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
      this.toolStripButton1.Name = "toolStripButton1";
      this.toolStripButton1.Click += new System.EventHandler(this.printPreviewToolStripMenuItem_Click);
      // 
      // tsbPrint
      // 
      this.tsbPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      resources.ApplyResources(this.tsbPrint, "tsbPrint");
      this.tsbPrint.Name = "tsbPrint";
      this.tsbPrint.Click += new System.EventHandler(this.tsbPrint_Click);
      // 
      // tsbPrintPDF
      // 
      this.tsbPrintPDF.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
      resources.ApplyResources(this.tsbPrintPDF, "tsbPrintPDF");
      this.tsbPrintPDF.Name = "tsbPrintPDF";
      this.tsbPrintPDF.Click += new System.EventHandler(this.tsbPrintPDF_Click);
      // 
      // toolStripSeparator3
      // 
      this.toolStripSeparator3.Name = "toolStripSeparator3";
      resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
      // 
      // tsbAddPage
      // 
      this.tsbAddPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbAddPage, "tsbAddPage");
      this.tsbAddPage.Name = "tsbAddPage";
      this.tsbAddPage.Click += new System.EventHandler(this.tsbAddPage_Click);
      // 
      // tsbRemovePage
      // 
      this.tsbRemovePage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbRemovePage, "tsbRemovePage");
      this.tsbRemovePage.Name = "tsbRemovePage";
      this.tsbRemovePage.Click += new System.EventHandler(this.tsbRemovePage_Click);
      // 
      // tslNrOfPages
      // 
      this.tslNrOfPages.Name = "tslNrOfPages";
      resources.ApplyResources(this.tslNrOfPages, "tslNrOfPages");
      // 
      // tstbNrOfPages
      // 
      resources.ApplyResources(this.tstbNrOfPages, "tstbNrOfPages");
      this.tstbNrOfPages.Name = "tstbNrOfPages";
      this.tstbNrOfPages.Leave += new System.EventHandler(this.tstbNrOfPages_Leave);
      this.tstbNrOfPages.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tstbNrOfPages_KeyUp);
      // 
      // toolStripSeparator2
      // 
      this.toolStripSeparator2.Name = "toolStripSeparator2";
      resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
      // 
      // tsbFontBold
      // 
      this.tsbFontBold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbFontBold, "tsbFontBold");
      this.tsbFontBold.Name = "tsbFontBold";
      this.tsbFontBold.Click += new System.EventHandler(this.tsbFontBold_Click);
      // 
      // tsbFontItalic
      // 
      this.tsbFontItalic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbFontItalic, "tsbFontItalic");
      this.tsbFontItalic.Name = "tsbFontItalic";
      this.tsbFontItalic.Click += new System.EventHandler(this.tsbFontItalic_Click);
      // 
      // tsbFontUnderlined
      // 
      this.tsbFontUnderlined.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbFontUnderlined, "tsbFontUnderlined");
      this.tsbFontUnderlined.Name = "tsbFontUnderlined";
      this.tsbFontUnderlined.Click += new System.EventHandler(this.tsbFontUnderlined_Click);
      // 
      // tsbAlignTextLeft
      // 
      this.tsbAlignTextLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbAlignTextLeft, "tsbAlignTextLeft");
      this.tsbAlignTextLeft.Name = "tsbAlignTextLeft";
      this.tsbAlignTextLeft.Click += new System.EventHandler(this.tsbAlignTextLeft_Click);
      // 
      // tsbAlignTextCenter
      // 
      this.tsbAlignTextCenter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbAlignTextCenter, "tsbAlignTextCenter");
      this.tsbAlignTextCenter.Name = "tsbAlignTextCenter";
      this.tsbAlignTextCenter.Click += new System.EventHandler(this.tsbAlignTextCenter_Click);
      // 
      // tsbAlignTextRight
      // 
      this.tsbAlignTextRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbAlignTextRight, "tsbAlignTextRight");
      this.tsbAlignTextRight.Name = "tsbAlignTextRight";
      this.tsbAlignTextRight.Click += new System.EventHandler(this.tsbAlignTextRight_Click);
      // 
      // tscbFont
      // 
      this.tscbFont.Name = "tscbFont";
      resources.ApplyResources(this.tscbFont, "tscbFont");
      this.tscbFont.DropDownClosed += new System.EventHandler(this.tscbFont_DropDownClosed);
      // 
      // tscbFontSize
      // 
      this.tscbFontSize.Name = "tscbFontSize";
      resources.ApplyResources(this.tscbFontSize, "tscbFontSize");
      this.tscbFontSize.DropDownClosed += new System.EventHandler(this.tscbFontSize_DropDownClosed);
      // 
      // toolStripSeparator1
      // 
      this.toolStripSeparator1.Name = "toolStripSeparator1";
      resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
      // 
      // tsbUndo
      // 
      this.tsbUndo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbUndo, "tsbUndo");
      this.tsbUndo.Name = "tsbUndo";
      this.tsbUndo.Click += new System.EventHandler(this.tsbUndo_Click);
      // 
      // tsbRedo
      // 
      this.tsbRedo.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
      resources.ApplyResources(this.tsbRedo, "tsbRedo");
      this.tsbRedo.Name = "tsbRedo";
      this.tsbRedo.Click += new System.EventHandler(this.tsbRedo_Click);
      // 
      // contextMenuStrip1
      // 
      this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveTemplateToolStripMenuItem,
            this.loadTemplateToolStripMenuItem});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
      // 
      // saveTemplateToolStripMenuItem
      // 
      this.saveTemplateToolStripMenuItem.Name = "saveTemplateToolStripMenuItem";
      resources.ApplyResources(this.saveTemplateToolStripMenuItem, "saveTemplateToolStripMenuItem");
      // 
      // loadTemplateToolStripMenuItem
      // 
      this.loadTemplateToolStripMenuItem.Name = "loadTemplateToolStripMenuItem";
      resources.ApplyResources(this.loadTemplateToolStripMenuItem, "loadTemplateToolStripMenuItem");
      // 
      // DesignDocumentation
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.splitContainerExpander1);
      this.Controls.Add(this.toolStrip1);
      this.Name = "DesignDocumentation";
      this.Load += new System.EventHandler(this.DesignDocumentation_Load);
      this.propertiesExpander.Content.ResumeLayout(false);
      this.splitContainerExpander1.Panel1.ResumeLayout(false);
      this.splitContainerExpander1.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainerExpander1)).EndInit();
      this.splitContainerExpander1.ResumeLayout(false);
      this.panel1.ResumeLayout(false);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.panel5.ResumeLayout(false);
      this.panel5.PerformLayout();
      this.tableLayoutPanel3.ResumeLayout(false);
      this.tableLayoutPanel3.PerformLayout();
      this.tableLayoutPanel2.ResumeLayout(false);
      this.tableLayoutPanel2.PerformLayout();
      this.tableLayoutPanel4.ResumeLayout(false);
      this.tableLayoutPanel4.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.tbZoom)).EndInit();
      this.tableLayoutPanel5.ResumeLayout(false);
      this.toolStrip1.ResumeLayout(false);
      this.toolStrip1.PerformLayout();
      this.contextMenuStrip1.ResumeLayout(false);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.ToolStrip toolStrip1;
    private System.Windows.Forms.ToolStripButton tsbPageSettings;
    private System.Windows.Forms.ToolStripButton toolStripButton1;
    private System.Windows.Forms.ToolStripButton tsbPrint;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
    private System.Windows.Forms.ToolStripButton tsbAddPage;
    private System.Windows.Forms.ToolStripButton tsbRemovePage;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
    private System.Windows.Forms.ToolStripButton tsbFontBold;
    private System.Windows.Forms.ToolStripButton tsbFontItalic;
    private System.Windows.Forms.ToolStripButton tsbFontUnderlined;
    private System.Windows.Forms.ToolStripComboBox tscbFont;
    private System.Windows.Forms.ToolStripComboBox tscbFontSize;
    private System.Windows.Forms.Panel panel1;
    private Design.PaperView paperView1;
    private System.Windows.Forms.ToolStripButton tsbPrintPDF;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem saveTemplateToolStripMenuItem;
    private System.Windows.Forms.ToolStripMenuItem loadTemplateToolStripMenuItem;
    private System.Windows.Forms.ToolStripButton tsbAlignTextCenter;
    private System.Windows.Forms.ToolStripButton tsbAlignTextLeft;
    private System.Windows.Forms.ToolStripButton tsbAlignTextRight;
    private System.Windows.Forms.ToolStripLabel tslNrOfPages;
    private System.Windows.Forms.ToolStripTextBox tstbNrOfPages;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    private System.Windows.Forms.Panel panel5;
    private System.Windows.Forms.CheckBox cbPreviewMode;
    private System.Windows.Forms.CheckBox cbDesignMode;
    private System.Windows.Forms.Button btIncreaseZoom;
    private System.Windows.Forms.Button btDecreaseZoom;
    private System.Windows.Forms.TrackBar tbZoom;
    private System.Windows.Forms.Label lbZoomLevel;
    private Controls.ButtonCheckboxDpi cbTopToBottom;
    private Controls.ButtonCheckboxDpi cbLeftToRight;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
    private DesignElementSelection designElementSelection1;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.TextBox tbCurrentPage;
    private System.Windows.Forms.Label lbNrOfPages;
    private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    private System.Windows.Forms.ToolStripButton tsbUndo;
    private System.Windows.Forms.ToolStripButton tsbRedo;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
    private Solrilor.Controls.Containers.Expander propertiesExpander;
    private Solrilor.Controls.Containers.SplitContainerExpander splitContainerExpander1;


  }
}
