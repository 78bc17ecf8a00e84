namespace Solrilor.SyroRen
{
    partial class WaveformViewer
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WaveformViewer));
            this.panel1 = new System.Windows.Forms.Panel();
            this.ribbon1 = new System.Windows.Forms.Ribbon();
            this.romiNewView = new System.Windows.Forms.RibbonOrbMenuItem();
            this.romiOpenView = new System.Windows.Forms.RibbonOrbMenuItem();
            this.romiSaveView = new System.Windows.Forms.RibbonOrbMenuItem();
            this.ribbonSeparator3 = new System.Windows.Forms.RibbonSeparator();
            this.romiStartupPage = new System.Windows.Forms.RibbonOrbMenuItem();
            this.ribbonSeparator2 = new System.Windows.Forms.RibbonSeparator();
            this.romiExit = new System.Windows.Forms.RibbonOrbMenuItem();
            this.rtWaveformDisplay = new System.Windows.Forms.RibbonTab();
            this.ribbonPanel1 = new System.Windows.Forms.RibbonPanel();
            this.rbPreviousBlockItem = new System.Windows.Forms.RibbonButton();
            this.rbNextBlockItem = new System.Windows.Forms.RibbonButton();
            this.ribbonSeparator1 = new System.Windows.Forms.RibbonSeparator();
            this.rbLockJumpingCursors = new System.Windows.Forms.RibbonButton();
            this.rbFitScreenToBlockItem = new System.Windows.Forms.RibbonButton();
            this.rbLockCursorsItem = new System.Windows.Forms.RibbonButton();
            this.ribbonPanel2 = new System.Windows.Forms.RibbonPanel();
            this.rcbShowCursors = new System.Windows.Forms.RibbonCheckBox();
            this.rcbShowHCursors = new System.Windows.Forms.RibbonCheckBox();
            this.rcbShowLegend = new System.Windows.Forms.RibbonCheckBox();
            this.rcbShowGrid = new System.Windows.Forms.RibbonCheckBox();
            this.rcbShowBlockNumbers = new System.Windows.Forms.RibbonCheckBox();
            this.rcbShowTriggerLines = new System.Windows.Forms.RibbonCheckBox();
            this.ribbonPanel3 = new System.Windows.Forms.RibbonPanel();
            this.rudAreas = new System.Windows.Forms.RibbonUpDownNumber();
            this.rudRulersLeft = new System.Windows.Forms.RibbonUpDownNumber();
            this.rudRulersRight = new System.Windows.Forms.RibbonUpDownNumber();
            this.rudNrOfCursors = new System.Windows.Forms.RibbonUpDownNumber();
            this.ribbonLabel1 = new System.Windows.Forms.RibbonLabel();
            this.ribbonLabel2 = new System.Windows.Forms.RibbonLabel();
            this.rtStoreData = new System.Windows.Forms.RibbonTab();
            this.ribbonPanel4 = new System.Windows.Forms.RibbonPanel();
            this.rbtLoadFile = new System.Windows.Forms.RibbonButton();
            this.rbSaveTpc5Item = new System.Windows.Forms.RibbonButton();
            this.ribbonPanel8 = new System.Windows.Forms.RibbonPanel();
            this.rbtImportTraces = new System.Windows.Forms.RibbonButton();
            this.ribbonPanel5 = new System.Windows.Forms.RibbonPanel();
            this.rbExportItem = new System.Windows.Forms.RibbonButton();
            this.ribbonPanel6 = new System.Windows.Forms.RibbonPanel();
            this.rbPrintPreviewItem = new System.Windows.Forms.RibbonButton();
            this.rbPrintItem = new System.Windows.Forms.RibbonButton();
            this.rbSnapshotItem = new System.Windows.Forms.RibbonButton();
            this.rbtEnableVectorImage = new System.Windows.Forms.RibbonButton();
            this.rbtEnableBitmapImage = new System.Windows.Forms.RibbonButton();
            this.rtHelp = new System.Windows.Forms.RibbonTab();
            this.ribbonPanel7 = new System.Windows.Forms.RibbonPanel();
            this.rtbAbout = new System.Windows.Forms.RibbonButton();
            this.statusBarControl1 = new Crownwood.DotNetMagic.Controls.StatusBarControl();
            this.statusPanelCrsA = new Crownwood.DotNetMagic.Controls.StatusPanel();
            this.statusPanelCrsB = new Crownwood.DotNetMagic.Controls.StatusPanel();
            this.statusPanelCrsDiff = new Crownwood.DotNetMagic.Controls.StatusPanel();
            this.statusPanelCrsDiffReciprocal = new Crownwood.DotNetMagic.Controls.StatusPanel();
            this.SuspendLayout();
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            this.panel1.Resize += new System.EventHandler(this.panel1_Resize);
            // 
            // ribbon1
            // 
            resources.ApplyResources(this.ribbon1, "ribbon1");
            this.ribbon1.CaptionBarHeight = 0;
            this.ribbon1.CaptionBarVisible = false;
            this.ribbon1.Minimized = false;
            this.ribbon1.Name = "ribbon1";
            // 
            // 
            // 
            this.ribbon1.OrbDropDown.AccessibleDescription = resources.GetString("ribbon1.OrbDropDown.AccessibleDescription");
            this.ribbon1.OrbDropDown.AccessibleName = resources.GetString("ribbon1.OrbDropDown.AccessibleName");
            this.ribbon1.OrbDropDown.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("ribbon1.OrbDropDown.Anchor")));
            this.ribbon1.OrbDropDown.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("ribbon1.OrbDropDown.BackgroundImage")));
            this.ribbon1.OrbDropDown.BackgroundImageLayout = ((System.Windows.Forms.ImageLayout)(resources.GetObject("ribbon1.OrbDropDown.BackgroundImageLayout")));
            this.ribbon1.OrbDropDown.BorderRoundness = 8;
            this.ribbon1.OrbDropDown.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("ribbon1.OrbDropDown.Dock")));
            this.ribbon1.OrbDropDown.Font = ((System.Drawing.Font)(resources.GetObject("ribbon1.OrbDropDown.Font")));
            this.ribbon1.OrbDropDown.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("ribbon1.OrbDropDown.ImeMode")));
            this.ribbon1.OrbDropDown.Location = ((System.Drawing.Point)(resources.GetObject("ribbon1.OrbDropDown.Location")));
            this.ribbon1.OrbDropDown.MaximumSize = ((System.Drawing.Size)(resources.GetObject("ribbon1.OrbDropDown.MaximumSize")));
            this.ribbon1.OrbDropDown.MenuItems.Add(this.romiNewView);
            this.ribbon1.OrbDropDown.MenuItems.Add(this.romiOpenView);
            this.ribbon1.OrbDropDown.MenuItems.Add(this.romiSaveView);
            this.ribbon1.OrbDropDown.MenuItems.Add(this.ribbonSeparator3);
            this.ribbon1.OrbDropDown.MenuItems.Add(this.romiStartupPage);
            this.ribbon1.OrbDropDown.MenuItems.Add(this.ribbonSeparator2);
            this.ribbon1.OrbDropDown.MenuItems.Add(this.romiExit);
            this.ribbon1.OrbDropDown.Name = "";
            this.ribbon1.OrbDropDown.RecentItemsCaption = resources.GetString("ribbon1.OrbDropDown.RecentItemsCaption");
            this.ribbon1.OrbDropDown.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("ribbon1.OrbDropDown.RightToLeft")));
            this.ribbon1.OrbDropDown.Size = ((System.Drawing.Size)(resources.GetObject("ribbon1.OrbDropDown.Size")));
            this.ribbon1.OrbDropDown.TabIndex = ((int)(resources.GetObject("ribbon1.OrbDropDown.TabIndex")));
            this.ribbon1.OrbDropDown.Opening += new System.ComponentModel.CancelEventHandler(this.ribbon1_OrbDropDown_Opening);
            this.ribbon1.OrbImage = null;
            this.ribbon1.OrbStyle = System.Windows.Forms.RibbonOrbStyle.Office_2013;
            // 
            // 
            // 
            this.ribbon1.QuickAcessToolbar.CancelEnable = null;
            this.ribbon1.QuickAcessToolbar.Text = resources.GetString("ribbon1.QuickAcessToolbar.Text");
            this.ribbon1.QuickAcessToolbar.ToolTip = resources.GetString("ribbon1.QuickAcessToolbar.ToolTip");
            this.ribbon1.QuickAcessToolbar.ToolTipImage = ((System.Drawing.Image)(resources.GetObject("ribbon1.QuickAcessToolbar.ToolTipImage")));
            this.ribbon1.RibbonTabFont = new System.Drawing.Font("Trebuchet MS", 9F);
            this.ribbon1.SuspendAutoSizeEvent = false;
            this.ribbon1.Tabs.Add(this.rtWaveformDisplay);
            this.ribbon1.Tabs.Add(this.rtStoreData);
            this.ribbon1.Tabs.Add(this.rtHelp);
            this.ribbon1.TabsMargin = new System.Windows.Forms.Padding(12, 2, 20, 0);
            this.ribbon1.ThemeColor = System.Windows.Forms.RibbonTheme.Blue_2010;
            // 
            // romiNewView
            // 
            this.romiNewView.CancelEnable = null;
            this.romiNewView.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.romiNewView.Image = ((System.Drawing.Image)(resources.GetObject("romiNewView.Image")));
            this.romiNewView.SmallImage = ((System.Drawing.Image)(resources.GetObject("romiNewView.SmallImage")));
            this.romiNewView.SmallImageDpi = 96F;
            resources.ApplyResources(this.romiNewView, "romiNewView");
            this.romiNewView.Click += new System.EventHandler(this.romiNewView_Click);
            // 
            // romiOpenView
            // 
            this.romiOpenView.CancelEnable = null;
            this.romiOpenView.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.romiOpenView.Image = ((System.Drawing.Image)(resources.GetObject("romiOpenView.Image")));
            this.romiOpenView.SmallImage = ((System.Drawing.Image)(resources.GetObject("romiOpenView.SmallImage")));
            this.romiOpenView.SmallImageDpi = 96F;
            resources.ApplyResources(this.romiOpenView, "romiOpenView");
            this.romiOpenView.Click += new System.EventHandler(this.romiOpenView_Click);
            // 
            // romiSaveView
            // 
            this.romiSaveView.CancelEnable = null;
            this.romiSaveView.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.romiSaveView.Image = ((System.Drawing.Image)(resources.GetObject("romiSaveView.Image")));
            this.romiSaveView.SmallImage = ((System.Drawing.Image)(resources.GetObject("romiSaveView.SmallImage")));
            this.romiSaveView.SmallImageDpi = 96F;
            resources.ApplyResources(this.romiSaveView, "romiSaveView");
            this.romiSaveView.Click += new System.EventHandler(this.romiSaveView_Click);
            // 
            // ribbonSeparator3
            // 
            this.ribbonSeparator3.CancelEnable = null;
            resources.ApplyResources(this.ribbonSeparator3, "ribbonSeparator3");
            // 
            // romiStartupPage
            // 
            this.romiStartupPage.CancelEnable = null;
            this.romiStartupPage.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.romiStartupPage.Image = ((System.Drawing.Image)(resources.GetObject("romiStartupPage.Image")));
            this.romiStartupPage.SmallImage = ((System.Drawing.Image)(resources.GetObject("romiStartupPage.SmallImage")));
            this.romiStartupPage.SmallImageDpi = 96F;
            resources.ApplyResources(this.romiStartupPage, "romiStartupPage");
            this.romiStartupPage.Click += new System.EventHandler(this.romiStartupPage_Click);
            // 
            // ribbonSeparator2
            // 
            this.ribbonSeparator2.CancelEnable = null;
            resources.ApplyResources(this.ribbonSeparator2, "ribbonSeparator2");
            // 
            // romiExit
            // 
            this.romiExit.CancelEnable = null;
            this.romiExit.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.romiExit.Image = ((System.Drawing.Image)(resources.GetObject("romiExit.Image")));
            this.romiExit.SmallImage = ((System.Drawing.Image)(resources.GetObject("romiExit.SmallImage")));
            this.romiExit.SmallImageDpi = 96F;
            resources.ApplyResources(this.romiExit, "romiExit");
            this.romiExit.Click += new System.EventHandler(this.closeToolStripMenuItem_Click);
            // 
            // rtWaveformDisplay
            // 
            this.rtWaveformDisplay.CancelEnable = null;
            this.rtWaveformDisplay.Enabled = true;
            this.rtWaveformDisplay.Panels.Add(this.ribbonPanel1);
            this.rtWaveformDisplay.Panels.Add(this.ribbonPanel2);
            this.rtWaveformDisplay.Panels.Add(this.ribbonPanel3);
            resources.ApplyResources(this.rtWaveformDisplay, "rtWaveformDisplay");
            // 
            // ribbonPanel1
            // 
            this.ribbonPanel1.ButtonMoreEnabled = false;
            this.ribbonPanel1.ButtonMoreVisible = false;
            this.ribbonPanel1.Items.Add(this.rbPreviousBlockItem);
            this.ribbonPanel1.Items.Add(this.rbNextBlockItem);
            this.ribbonPanel1.Items.Add(this.ribbonSeparator1);
            this.ribbonPanel1.Items.Add(this.rbLockJumpingCursors);
            this.ribbonPanel1.Items.Add(this.rbFitScreenToBlockItem);
            this.ribbonPanel1.Items.Add(this.rbLockCursorsItem);
            resources.ApplyResources(this.ribbonPanel1, "ribbonPanel1");
            // 
            // rbPreviousBlockItem
            // 
            this.rbPreviousBlockItem.CancelEnable = null;
            this.rbPreviousBlockItem.Image = ((System.Drawing.Image)(resources.GetObject("rbPreviousBlockItem.Image")));
            this.rbPreviousBlockItem.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbPreviousBlockItem.SmallImage")));
            this.rbPreviousBlockItem.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbPreviousBlockItem, "rbPreviousBlockItem");
            this.rbPreviousBlockItem.Click += new System.EventHandler(this.rbPreviousBlockItem_Click);
            // 
            // rbNextBlockItem
            // 
            this.rbNextBlockItem.CancelEnable = null;
            this.rbNextBlockItem.Image = ((System.Drawing.Image)(resources.GetObject("rbNextBlockItem.Image")));
            this.rbNextBlockItem.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbNextBlockItem.SmallImage")));
            this.rbNextBlockItem.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbNextBlockItem, "rbNextBlockItem");
            this.rbNextBlockItem.Click += new System.EventHandler(this.rbNextBlockItem_Click);
            // 
            // ribbonSeparator1
            // 
            this.ribbonSeparator1.CancelEnable = null;
            resources.ApplyResources(this.ribbonSeparator1, "ribbonSeparator1");
            // 
            // rbLockJumpingCursors
            // 
            this.rbLockJumpingCursors.CancelEnable = null;
            this.rbLockJumpingCursors.CheckOnClick = true;
            this.rbLockJumpingCursors.Image = ((System.Drawing.Image)(resources.GetObject("rbLockJumpingCursors.Image")));
            this.rbLockJumpingCursors.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbLockJumpingCursors.SmallImage")));
            this.rbLockJumpingCursors.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbLockJumpingCursors, "rbLockJumpingCursors");
            // 
            // rbFitScreenToBlockItem
            // 
            this.rbFitScreenToBlockItem.CancelEnable = null;
            this.rbFitScreenToBlockItem.Image = ((System.Drawing.Image)(resources.GetObject("rbFitScreenToBlockItem.Image")));
            this.rbFitScreenToBlockItem.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbFitScreenToBlockItem.SmallImage")));
            this.rbFitScreenToBlockItem.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbFitScreenToBlockItem, "rbFitScreenToBlockItem");
            this.rbFitScreenToBlockItem.Click += new System.EventHandler(this.rbFitScreenToBlockItem_Click);
            // 
            // rbLockCursorsItem
            // 
            this.rbLockCursorsItem.CancelEnable = null;
            this.rbLockCursorsItem.CheckOnClick = true;
            this.rbLockCursorsItem.Image = ((System.Drawing.Image)(resources.GetObject("rbLockCursorsItem.Image")));
            this.rbLockCursorsItem.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbLockCursorsItem.SmallImage")));
            this.rbLockCursorsItem.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbLockCursorsItem, "rbLockCursorsItem");
            // 
            // ribbonPanel2
            // 
            this.ribbonPanel2.ButtonMoreEnabled = false;
            this.ribbonPanel2.ButtonMoreVisible = false;
            this.ribbonPanel2.Items.Add(this.rcbShowCursors);
            this.ribbonPanel2.Items.Add(this.rcbShowHCursors);
            this.ribbonPanel2.Items.Add(this.rcbShowLegend);
            this.ribbonPanel2.Items.Add(this.rcbShowGrid);
            this.ribbonPanel2.Items.Add(this.rcbShowBlockNumbers);
            this.ribbonPanel2.Items.Add(this.rcbShowTriggerLines);
            resources.ApplyResources(this.ribbonPanel2, "ribbonPanel2");
            // 
            // rcbShowCursors
            // 
            this.rcbShowCursors.CancelEnable = null;
            resources.ApplyResources(this.rcbShowCursors, "rcbShowCursors");
            // 
            // rcbShowHCursors
            // 
            this.rcbShowHCursors.CancelEnable = null;
            resources.ApplyResources(this.rcbShowHCursors, "rcbShowHCursors");
            // 
            // rcbShowLegend
            // 
            this.rcbShowLegend.CancelEnable = null;
            resources.ApplyResources(this.rcbShowLegend, "rcbShowLegend");
            // 
            // rcbShowGrid
            // 
            this.rcbShowGrid.CancelEnable = null;
            resources.ApplyResources(this.rcbShowGrid, "rcbShowGrid");
            // 
            // rcbShowBlockNumbers
            // 
            this.rcbShowBlockNumbers.CancelEnable = null;
            resources.ApplyResources(this.rcbShowBlockNumbers, "rcbShowBlockNumbers");
            // 
            // rcbShowTriggerLines
            // 
            this.rcbShowTriggerLines.CancelEnable = null;
            resources.ApplyResources(this.rcbShowTriggerLines, "rcbShowTriggerLines");
            // 
            // ribbonPanel3
            // 
            this.ribbonPanel3.ButtonMoreEnabled = false;
            this.ribbonPanel3.ButtonMoreVisible = false;
            this.ribbonPanel3.Items.Add(this.rudAreas);
            this.ribbonPanel3.Items.Add(this.rudRulersLeft);
            this.ribbonPanel3.Items.Add(this.rudRulersRight);
            this.ribbonPanel3.Items.Add(this.rudNrOfCursors);
            this.ribbonPanel3.Items.Add(this.ribbonLabel1);
            this.ribbonPanel3.Items.Add(this.ribbonLabel2);
            resources.ApplyResources(this.ribbonPanel3, "ribbonPanel3");
            // 
            // rudAreas
            // 
            this.rudAreas.CancelEnable = null;
            this.rudAreas.IsFloatingNumber = false;
            this.rudAreas.LabelWidth = 90;
            this.rudAreas.MaxValue = 16D;
            this.rudAreas.MinValue = 1D;
            this.rudAreas.NumberValue = 1D;
            this.rudAreas.Step = 1D;
            resources.ApplyResources(this.rudAreas, "rudAreas");
            this.rudAreas.TextBoxText = "1";
            this.rudAreas.TextBoxWidth = 50;
            // 
            // rudRulersLeft
            // 
            this.rudRulersLeft.CancelEnable = null;
            this.rudRulersLeft.IsFloatingNumber = false;
            this.rudRulersLeft.LabelWidth = 90;
            this.rudRulersLeft.MaxValue = 12D;
            this.rudRulersLeft.MinValue = 1D;
            this.rudRulersLeft.NumberValue = 1D;
            this.rudRulersLeft.Step = 1D;
            resources.ApplyResources(this.rudRulersLeft, "rudRulersLeft");
            this.rudRulersLeft.TextBoxText = "1";
            this.rudRulersLeft.TextBoxWidth = 50;
            // 
            // rudRulersRight
            // 
            this.rudRulersRight.CancelEnable = null;
            this.rudRulersRight.IsFloatingNumber = false;
            this.rudRulersRight.LabelWidth = 90;
            this.rudRulersRight.MaxValue = 12D;
            this.rudRulersRight.MinValue = 0D;
            this.rudRulersRight.NumberValue = 0D;
            this.rudRulersRight.Step = 1D;
            resources.ApplyResources(this.rudRulersRight, "rudRulersRight");
            this.rudRulersRight.TextBoxText = "0";
            this.rudRulersRight.TextBoxWidth = 50;
            // 
            // rudNrOfCursors
            // 
            this.rudNrOfCursors.CancelEnable = null;
            this.rudNrOfCursors.IsFloatingNumber = false;
            this.rudNrOfCursors.LabelWidth = 90;
            this.rudNrOfCursors.MaxValue = 24D;
            this.rudNrOfCursors.MinValue = 0D;
            this.rudNrOfCursors.NumberValue = 0D;
            this.rudNrOfCursors.Step = 1D;
            resources.ApplyResources(this.rudNrOfCursors, "rudNrOfCursors");
            this.rudNrOfCursors.TextBoxText = "0";
            this.rudNrOfCursors.TextBoxWidth = 50;
            // 
            // ribbonLabel1
            // 
            this.ribbonLabel1.CancelEnable = null;
            resources.ApplyResources(this.ribbonLabel1, "ribbonLabel1");
            // 
            // ribbonLabel2
            // 
            this.ribbonLabel2.CancelEnable = null;
            resources.ApplyResources(this.ribbonLabel2, "ribbonLabel2");
            // 
            // rtStoreData
            // 
            this.rtStoreData.CancelEnable = null;
            this.rtStoreData.Enabled = true;
            this.rtStoreData.Panels.Add(this.ribbonPanel4);
            this.rtStoreData.Panels.Add(this.ribbonPanel8);
            this.rtStoreData.Panels.Add(this.ribbonPanel5);
            this.rtStoreData.Panels.Add(this.ribbonPanel6);
            resources.ApplyResources(this.rtStoreData, "rtStoreData");
            // 
            // ribbonPanel4
            // 
            this.ribbonPanel4.ButtonMoreEnabled = false;
            this.ribbonPanel4.ButtonMoreVisible = false;
            this.ribbonPanel4.Items.Add(this.rbtLoadFile);
            this.ribbonPanel4.Items.Add(this.rbSaveTpc5Item);
            resources.ApplyResources(this.ribbonPanel4, "ribbonPanel4");
            // 
            // rbtLoadFile
            // 
            this.rbtLoadFile.CancelEnable = null;
            this.rbtLoadFile.Image = ((System.Drawing.Image)(resources.GetObject("rbtLoadFile.Image")));
            this.rbtLoadFile.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbtLoadFile.SmallImage")));
            this.rbtLoadFile.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbtLoadFile, "rbtLoadFile");
            this.rbtLoadFile.Click += new System.EventHandler(this.rbtLoadFile_Click);
            // 
            // rbSaveTpc5Item
            // 
            this.rbSaveTpc5Item.CancelEnable = null;
            this.rbSaveTpc5Item.Image = ((System.Drawing.Image)(resources.GetObject("rbSaveTpc5Item.Image")));
            this.rbSaveTpc5Item.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbSaveTpc5Item.SmallImage")));
            this.rbSaveTpc5Item.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbSaveTpc5Item, "rbSaveTpc5Item");
            this.rbSaveTpc5Item.Click += new System.EventHandler(this.rbSaveTpc5Item_Click);
            // 
            // ribbonPanel8
            // 
            this.ribbonPanel8.ButtonMoreEnabled = false;
            this.ribbonPanel8.ButtonMoreVisible = false;
            this.ribbonPanel8.Items.Add(this.rbtImportTraces);
            resources.ApplyResources(this.ribbonPanel8, "ribbonPanel8");
            // 
            // rbtImportTraces
            // 
            this.rbtImportTraces.CancelEnable = null;
            this.rbtImportTraces.Image = ((System.Drawing.Image)(resources.GetObject("rbtImportTraces.Image")));
            this.rbtImportTraces.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbtImportTraces.SmallImage")));
            this.rbtImportTraces.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbtImportTraces, "rbtImportTraces");
            this.rbtImportTraces.Click += new System.EventHandler(this.rbtImportTraces_Click);
            // 
            // ribbonPanel5
            // 
            this.ribbonPanel5.ButtonMoreEnabled = false;
            this.ribbonPanel5.ButtonMoreVisible = false;
            this.ribbonPanel5.Items.Add(this.rbExportItem);
            resources.ApplyResources(this.ribbonPanel5, "ribbonPanel5");
            // 
            // rbExportItem
            // 
            this.rbExportItem.CancelEnable = null;
            this.rbExportItem.Image = ((System.Drawing.Image)(resources.GetObject("rbExportItem.Image")));
            this.rbExportItem.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbExportItem.SmallImage")));
            this.rbExportItem.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbExportItem, "rbExportItem");
            this.rbExportItem.Click += new System.EventHandler(this.rbExportItem_Click);
            // 
            // ribbonPanel6
            // 
            this.ribbonPanel6.ButtonMoreEnabled = false;
            this.ribbonPanel6.ButtonMoreVisible = false;
            this.ribbonPanel6.Items.Add(this.rbPrintPreviewItem);
            this.ribbonPanel6.Items.Add(this.rbPrintItem);
            this.ribbonPanel6.Items.Add(this.rbSnapshotItem);
            resources.ApplyResources(this.ribbonPanel6, "ribbonPanel6");
            // 
            // rbPrintPreviewItem
            // 
            this.rbPrintPreviewItem.CancelEnable = null;
            this.rbPrintPreviewItem.Image = ((System.Drawing.Image)(resources.GetObject("rbPrintPreviewItem.Image")));
            this.rbPrintPreviewItem.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbPrintPreviewItem.SmallImage")));
            this.rbPrintPreviewItem.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbPrintPreviewItem, "rbPrintPreviewItem");
            this.rbPrintPreviewItem.Click += new System.EventHandler(this.rbPrintPreviewItem_Click);
            // 
            // rbPrintItem
            // 
            this.rbPrintItem.CancelEnable = null;
            this.rbPrintItem.Image = ((System.Drawing.Image)(resources.GetObject("rbPrintItem.Image")));
            this.rbPrintItem.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbPrintItem.SmallImage")));
            this.rbPrintItem.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbPrintItem, "rbPrintItem");
            this.rbPrintItem.Click += new System.EventHandler(this.rbPrintItem_Click);
            // 
            // rbSnapshotItem
            // 
            this.rbSnapshotItem.CancelEnable = null;
            this.rbSnapshotItem.DropDownItems.Add(this.rbtEnableVectorImage);
            this.rbSnapshotItem.DropDownItems.Add(this.rbtEnableBitmapImage);
            this.rbSnapshotItem.Image = ((System.Drawing.Image)(resources.GetObject("rbSnapshotItem.Image")));
            this.rbSnapshotItem.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbSnapshotItem.SmallImage")));
            this.rbSnapshotItem.SmallImageDpi = 96F;
            this.rbSnapshotItem.Style = System.Windows.Forms.RibbonButtonStyle.SplitDropDown;
            resources.ApplyResources(this.rbSnapshotItem, "rbSnapshotItem");
            this.rbSnapshotItem.DropDownShowing += new System.EventHandler(this.rbSnapshotItem_DropDownShowing);
            this.rbSnapshotItem.Click += new System.EventHandler(this.rbSnapshotItem_Click);
            // 
            // rbtEnableVectorImage
            // 
            this.rbtEnableVectorImage.CancelEnable = null;
            this.rbtEnableVectorImage.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.rbtEnableVectorImage.Image = ((System.Drawing.Image)(resources.GetObject("rbtEnableVectorImage.Image")));
            this.rbtEnableVectorImage.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbtEnableVectorImage.SmallImage")));
            this.rbtEnableVectorImage.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbtEnableVectorImage, "rbtEnableVectorImage");
            this.rbtEnableVectorImage.Click += new System.EventHandler(this.rbtEnableVectorImage_Click);
            // 
            // rbtEnableBitmapImage
            // 
            this.rbtEnableBitmapImage.CancelEnable = null;
            this.rbtEnableBitmapImage.DropDownArrowDirection = System.Windows.Forms.RibbonArrowDirection.Left;
            this.rbtEnableBitmapImage.Image = ((System.Drawing.Image)(resources.GetObject("rbtEnableBitmapImage.Image")));
            this.rbtEnableBitmapImage.SmallImage = ((System.Drawing.Image)(resources.GetObject("rbtEnableBitmapImage.SmallImage")));
            this.rbtEnableBitmapImage.SmallImageDpi = 96F;
            resources.ApplyResources(this.rbtEnableBitmapImage, "rbtEnableBitmapImage");
            this.rbtEnableBitmapImage.Click += new System.EventHandler(this.rbtEnableBitmapImage_Click);
            // 
            // rtHelp
            // 
            this.rtHelp.CancelEnable = null;
            this.rtHelp.Enabled = true;
            this.rtHelp.Panels.Add(this.ribbonPanel7);
            resources.ApplyResources(this.rtHelp, "rtHelp");
            // 
            // ribbonPanel7
            // 
            this.ribbonPanel7.ButtonMoreEnabled = false;
            this.ribbonPanel7.ButtonMoreVisible = false;
            this.ribbonPanel7.Items.Add(this.rtbAbout);
            resources.ApplyResources(this.ribbonPanel7, "ribbonPanel7");
            // 
            // rtbAbout
            // 
            this.rtbAbout.CancelEnable = null;
            this.rtbAbout.Image = ((System.Drawing.Image)(resources.GetObject("rtbAbout.Image")));
            this.rtbAbout.SmallImage = ((System.Drawing.Image)(resources.GetObject("rtbAbout.SmallImage")));
            this.rtbAbout.SmallImageDpi = 96F;
            resources.ApplyResources(this.rtbAbout, "rtbAbout");
            this.rtbAbout.Click += new System.EventHandler(this.rtbAbout_Click);
            // 
            // statusBarControl1
            // 
            resources.ApplyResources(this.statusBarControl1, "statusBarControl1");
            this.statusBarControl1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.statusBarControl1.Name = "statusBarControl1";
            this.statusBarControl1.SizingGrip = false;
            this.statusBarControl1.StatusPanels.AddRange(new Crownwood.DotNetMagic.Controls.StatusPanel[] {
            this.statusPanelCrsA,
            this.statusPanelCrsB,
            this.statusPanelCrsDiff,
            this.statusPanelCrsDiffReciprocal});
            // 
            // statusPanelCrsA
            // 
            resources.ApplyResources(this.statusPanelCrsA, "statusPanelCrsA");
            this.statusPanelCrsA.BackColor = System.Drawing.Color.WhiteSmoke;
            this.statusPanelCrsA.Name = "statusPanelCrsA";
            this.statusPanelCrsA.RequestedWidth = 180;
            // 
            // statusPanelCrsB
            // 
            resources.ApplyResources(this.statusPanelCrsB, "statusPanelCrsB");
            this.statusPanelCrsB.BackColor = System.Drawing.Color.WhiteSmoke;
            this.statusPanelCrsB.Name = "statusPanelCrsB";
            this.statusPanelCrsB.RequestedWidth = 180;
            // 
            // statusPanelCrsDiff
            // 
            resources.ApplyResources(this.statusPanelCrsDiff, "statusPanelCrsDiff");
            this.statusPanelCrsDiff.BackColor = System.Drawing.Color.WhiteSmoke;
            this.statusPanelCrsDiff.Name = "statusPanelCrsDiff";
            this.statusPanelCrsDiff.RequestedWidth = 130;
            // 
            // statusPanelCrsDiffReciprocal
            // 
            resources.ApplyResources(this.statusPanelCrsDiffReciprocal, "statusPanelCrsDiffReciprocal");
            this.statusPanelCrsDiffReciprocal.BackColor = System.Drawing.Color.WhiteSmoke;
            this.statusPanelCrsDiffReciprocal.Name = "statusPanelCrsDiffReciprocal";
            this.statusPanelCrsDiffReciprocal.RequestedWidth = 140;
            // 
            // WaveformViewer
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.ribbon1);
            this.Controls.Add(this.statusBarControl1);
            this.KeyPreview = true;
            this.Name = "WaveformViewer";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WaveformViewer_FormClosing);
            this.Shown += new System.EventHandler(this.WaveformViewer_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.WaveformViewer_KeyDown);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Ribbon ribbon1;
        private System.Windows.Forms.RibbonTab rtWaveformDisplay;
        private System.Windows.Forms.RibbonOrbMenuItem romiExit;
        private System.Windows.Forms.RibbonPanel ribbonPanel1;
        private System.Windows.Forms.RibbonButton rbPreviousBlockItem;
        private System.Windows.Forms.RibbonButton rbNextBlockItem;
        private System.Windows.Forms.RibbonSeparator ribbonSeparator1;
        private System.Windows.Forms.RibbonButton rbLockJumpingCursors;
        private System.Windows.Forms.RibbonButton rbFitScreenToBlockItem;
        private System.Windows.Forms.RibbonButton rbLockCursorsItem;
        private System.Windows.Forms.RibbonPanel ribbonPanel2;
        private System.Windows.Forms.RibbonPanel ribbonPanel3;
        private System.Windows.Forms.RibbonCheckBox rcbShowCursors;
        private System.Windows.Forms.RibbonCheckBox rcbShowHCursors;
        private System.Windows.Forms.RibbonCheckBox rcbShowLegend;
        private System.Windows.Forms.RibbonCheckBox rcbShowGrid;
        private System.Windows.Forms.RibbonCheckBox rcbShowBlockNumbers;
        private System.Windows.Forms.RibbonCheckBox rcbShowTriggerLines;
        private System.Windows.Forms.RibbonUpDownNumber rudAreas;
        private System.Windows.Forms.RibbonUpDownNumber rudRulersLeft;
        private System.Windows.Forms.RibbonUpDownNumber rudRulersRight;
        private System.Windows.Forms.RibbonUpDownNumber rudNrOfCursors;
        private System.Windows.Forms.RibbonLabel ribbonLabel1;
        private System.Windows.Forms.RibbonLabel ribbonLabel2;
        private System.Windows.Forms.RibbonTab rtStoreData;
        private System.Windows.Forms.RibbonPanel ribbonPanel4;
        private System.Windows.Forms.RibbonButton rbtLoadFile;
        private System.Windows.Forms.RibbonButton rbSaveTpc5Item;
        private System.Windows.Forms.RibbonPanel ribbonPanel5;
        private System.Windows.Forms.RibbonButton rbExportItem;
        private System.Windows.Forms.RibbonPanel ribbonPanel6;
        private System.Windows.Forms.RibbonButton rbPrintPreviewItem;
        private System.Windows.Forms.RibbonButton rbPrintItem;
        private System.Windows.Forms.RibbonButton rbSnapshotItem;
        private System.Windows.Forms.RibbonButton rbtEnableVectorImage;
        private System.Windows.Forms.RibbonButton rbtEnableBitmapImage;
        private System.Windows.Forms.RibbonOrbMenuItem romiStartupPage;
        private System.Windows.Forms.RibbonSeparator ribbonSeparator2;
        private System.Windows.Forms.RibbonOrbMenuItem romiNewView;
        private System.Windows.Forms.RibbonOrbMenuItem romiOpenView;
        private System.Windows.Forms.RibbonOrbMenuItem romiSaveView;
        private System.Windows.Forms.RibbonSeparator ribbonSeparator3;
        private System.Windows.Forms.RibbonTab rtHelp;
        private System.Windows.Forms.RibbonPanel ribbonPanel7;
        private System.Windows.Forms.RibbonButton rtbAbout;
        private Crownwood.DotNetMagic.Controls.StatusBarControl statusBarControl1;
        private Crownwood.DotNetMagic.Controls.StatusPanel statusPanelCrsA;
        private Crownwood.DotNetMagic.Controls.StatusPanel statusPanelCrsB;
        private Crownwood.DotNetMagic.Controls.StatusPanel statusPanelCrsDiff;
        private Crownwood.DotNetMagic.Controls.StatusPanel statusPanelCrsDiffReciprocal;
        private System.Windows.Forms.RibbonPanel ribbonPanel8;
        private System.Windows.Forms.RibbonButton rbtImportTraces;
    }
}
