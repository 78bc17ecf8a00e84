namespace Solrilor.TransPC.ControlPanel
{
    partial class ControlPanel
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ControlPanel));
            Solrilor.Controls.Table.AssociatedColumns associatedColumns1 = new Solrilor.Controls.Table.AssociatedColumns();
            Solrilor.Controls.Table.Column column1 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP1 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP2 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column2 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP3 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP4 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column3 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP5 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP6 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column4 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP7 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP8 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column5 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP9 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP10 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column6 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP11 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP12 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column7 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP13 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP14 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column8 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP15 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP16 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column9 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP17 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP18 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column10 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP19 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP20 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column11 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP21 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP22 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column12 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP23 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP24 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column13 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP25 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP26 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column14 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP27 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP28 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column15 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP29 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP30 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column16 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP31 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP32 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column17 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP33 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP34 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column18 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP35 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP36 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column19 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP37 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP38 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column20 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP39 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP40 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column21 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP41 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP42 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.AssociatedColumns associatedColumns2 = new Solrilor.Controls.Table.AssociatedColumns();
            Solrilor.Controls.Table.Column column22 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP43 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP44 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column23 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP45 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP46 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column24 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP diP47 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP48 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP diP49 = new Solrilor.Utils.GDI.DIP();
            this.expanderDevices = new Solrilor.Controls.Containers.Expander();
            this.finder = new Solrilor.TransPC.Devices.UserInterface.FinderUserControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tabControl = new Solrilor.Controls.ExtTabControl();
            this.tabPageOperationMode = new System.Windows.Forms.TabPage();
            this.mainTab1 = new Solrilor.TransPC.ControlPanel.MainTab();
            this.tabPageInputAmplifier = new System.Windows.Forms.TabPage();
            this.inputAmplifierControl1 = new Solrilor.TransPC.ControlPanel.InputAmplifierControl();
            this.tabPageMarker = new System.Windows.Forms.TabPage();
            this.markerControl1 = new Solrilor.TransPC.ControlPanel.MarkerControl();
            this.tabPageTrigger = new System.Windows.Forms.TabPage();
            this.triggerModeControl = new Solrilor.TransPC.ControlPanel.TriggerModeControl();
            this.tabPagePhysicalUnit = new System.Windows.Forms.TabPage();
            this.physUnitControl1 = new Solrilor.TransPC.ControlPanel.PhysUnitControl();
            this.tabPageDescription = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel8 = new System.Windows.Forms.TableLayoutPanel();
            this.textBoxChannelDescription = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel6 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.cbView = new Solrilor.Controls.ExtComboBox();
            this.btStartMeasurement = new Solrilor.Controls.ButtonDpi();
            this.btDeviceInfo = new Solrilor.Controls.ButtonDpi();
            this.btSoftwareTrigger = new Solrilor.Controls.ButtonDpi();
            this.btStopMeasurement = new Solrilor.Controls.ButtonDpi();
            this.btUnlockVHM = new Solrilor.Controls.ButtonDpi();
            this.btLockVHM = new Solrilor.Controls.ButtonDpi();
            this.tcClusterTable = new Solrilor.TransPC.ControlPanel.ChannelListAdv();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.tableLayoutPanel7 = new System.Windows.Forms.TableLayoutPanel();
            this.expanderDevices.Content.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.tabPageOperationMode.SuspendLayout();
            this.tabPageInputAmplifier.SuspendLayout();
            this.tabPageMarker.SuspendLayout();
            this.tabPageTrigger.SuspendLayout();
            this.tabPagePhysicalUnit.SuspendLayout();
            this.tabPageDescription.SuspendLayout();
            this.tableLayoutPanel8.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel6.SuspendLayout();
            this.tableLayoutPanel7.SuspendLayout();
            this.SuspendLayout();
            // 
            // expanderDevices
            // 
            resources.ApplyResources(this.expanderDevices, "expanderDevices");
            this.expanderDevices.BackColor = System.Drawing.SystemColors.Control;
            // 
            // expanderDevices.Content
            // 
            resources.ApplyResources(this.expanderDevices.Content, "expanderDevices.Content");
            this.expanderDevices.Content.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.expanderDevices.Content.Controls.Add(this.finder);
            this.expanderDevices.Content.Name = "Content";
            this.expanderDevices.ContentWindowSize = new System.Drawing.Size(348, 237);
            this.expanderDevices.Direction = Solrilor.Controls.Containers.ExpanderDirection.LeftToRight;
            this.expanderDevices.EnableContentWindow = true;
            this.expanderDevices.HeaderBackColor = System.Drawing.SystemColors.HotTrack;
            this.expanderDevices.HeaderFont = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.expanderDevices.HeaderForeColor = System.Drawing.Color.White;
            this.expanderDevices.Name = "expanderDevices";
            this.expanderDevices.StateChanging += new System.ComponentModel.CancelEventHandler(this.expander1_StateChanging);
            // 
            // finder
            // 
            resources.ApplyResources(this.finder, "finder");
            this.finder.IsConnectingToDevices = true;
            this.finder.Name = "finder";
            this.finder.Connect += new System.EventHandler<Solrilor.TransPC.Devices.UserInterface.DeviceEventArgs>(this.finder_Connect);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tabControl, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tcClusterTable, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.AddExtraSpaceForScrollbars = true;
            this.tabControl.AutoSizeOnlyVertically = true;
            this.tabControl.Controls.Add(this.tabPageOperationMode);
            this.tabControl.Controls.Add(this.tabPageInputAmplifier);
            this.tabControl.Controls.Add(this.tabPageMarker);
            this.tabControl.Controls.Add(this.tabPageTrigger);
            this.tabControl.Controls.Add(this.tabPagePhysicalUnit);
            this.tabControl.Controls.Add(this.tabPageDescription);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            // 
            // tabPageOperationMode
            // 
            resources.ApplyResources(this.tabPageOperationMode, "tabPageOperationMode");
            this.tabPageOperationMode.Controls.Add(this.mainTab1);
            this.tabPageOperationMode.Name = "tabPageOperationMode";
            this.tabPageOperationMode.UseVisualStyleBackColor = true;
            // 
            // mainTab1
            // 
            resources.ApplyResources(this.mainTab1, "mainTab1");
            this.mainTab1.ControlPanel = null;
            this.mainTab1.EnablePPSSync = false;
            this.mainTab1.Name = "mainTab1";
            this.mainTab1.SyncClockActive = false;
            // 
            // tabPageInputAmplifier
            // 
            resources.ApplyResources(this.tabPageInputAmplifier, "tabPageInputAmplifier");
            this.tabPageInputAmplifier.Controls.Add(this.inputAmplifierControl1);
            this.tabPageInputAmplifier.Name = "tabPageInputAmplifier";
            this.tabPageInputAmplifier.UseVisualStyleBackColor = true;
            // 
            // inputAmplifierControl1
            // 
            resources.ApplyResources(this.inputAmplifierControl1, "inputAmplifierControl1");
            this.inputAmplifierControl1.Inputs = null;
            this.inputAmplifierControl1.IsVirtual = false;
            this.inputAmplifierControl1.MarkerInputs = null;
            this.inputAmplifierControl1.Name = "inputAmplifierControl1";
            this.inputAmplifierControl1.TriggerLevelsPhysicalUnit = true;
            // 
            // tabPageMarker
            // 
            resources.ApplyResources(this.tabPageMarker, "tabPageMarker");
            this.tabPageMarker.Controls.Add(this.markerControl1);
            this.tabPageMarker.Name = "tabPageMarker";
            this.tabPageMarker.UseVisualStyleBackColor = true;
            // 
            // markerControl1
            // 
            resources.ApplyResources(this.markerControl1, "markerControl1");
            this.markerControl1.Inputs = null;
            this.markerControl1.MarkerInputs = null;
            this.markerControl1.Name = "markerControl1";
            // 
            // tabPageTrigger
            // 
            resources.ApplyResources(this.tabPageTrigger, "tabPageTrigger");
            this.tabPageTrigger.Controls.Add(this.triggerModeControl);
            this.tabPageTrigger.Name = "tabPageTrigger";
            this.tabPageTrigger.UseVisualStyleBackColor = true;
            // 
            // triggerModeControl
            // 
            resources.ApplyResources(this.triggerModeControl, "triggerModeControl");
            this.triggerModeControl.Inputs = null;
            this.triggerModeControl.IsVirtual = false;
            this.triggerModeControl.MarkerInputs = null;
            this.triggerModeControl.Name = "triggerModeControl";
            this.triggerModeControl.TriggerLevelsPhysicalUnit = true;
            this.triggerModeControl.TriggerLevelsPhysicalUnitChanged += new System.EventHandler(this.triggerModeControl_TriggerLevelsPhysicalUnitChanged);
            // 
            // tabPagePhysicalUnit
            // 
            resources.ApplyResources(this.tabPagePhysicalUnit, "tabPagePhysicalUnit");
            this.tabPagePhysicalUnit.Controls.Add(this.physUnitControl1);
            this.tabPagePhysicalUnit.Name = "tabPagePhysicalUnit";
            this.tabPagePhysicalUnit.UseVisualStyleBackColor = true;
            // 
            // physUnitControl1
            // 
            resources.ApplyResources(this.physUnitControl1, "physUnitControl1");
            this.physUnitControl1.Inputs = null;
            this.physUnitControl1.MarkerInputs = null;
            this.physUnitControl1.Name = "physUnitControl1";
            // 
            // tabPageDescription
            // 
            resources.ApplyResources(this.tabPageDescription, "tabPageDescription");
            this.tabPageDescription.Controls.Add(this.tableLayoutPanel8);
            this.tabPageDescription.Name = "tabPageDescription";
            this.tabPageDescription.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel8
            // 
            resources.ApplyResources(this.tableLayoutPanel8, "tableLayoutPanel8");
            this.tableLayoutPanel8.Controls.Add(this.textBoxChannelDescription, 0, 1);
            this.tableLayoutPanel8.Controls.Add(this.label2, 0, 0);
            this.tableLayoutPanel8.Name = "tableLayoutPanel8";
            // 
            // textBoxChannelDescription
            // 
            this.textBoxChannelDescription.AcceptsReturn = true;
            this.textBoxChannelDescription.AcceptsTab = true;
            resources.ApplyResources(this.textBoxChannelDescription, "textBoxChannelDescription");
            this.textBoxChannelDescription.Name = "textBoxChannelDescription";
            this.textBoxChannelDescription.Leave += new System.EventHandler(this.textBoxChannelDescription_Leave);
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.tableLayoutPanel6);
            this.panel1.Name = "panel1";
            // 
            // tableLayoutPanel6
            // 
            resources.ApplyResources(this.tableLayoutPanel6, "tableLayoutPanel6");
            this.tableLayoutPanel6.Controls.Add(this.label1, 0, 3);
            this.tableLayoutPanel6.Controls.Add(this.cbView, 0, 4);
            this.tableLayoutPanel6.Controls.Add(this.btStartMeasurement, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.btDeviceInfo, 1, 0);
            this.tableLayoutPanel6.Controls.Add(this.btSoftwareTrigger, 0, 1);
            this.tableLayoutPanel6.Controls.Add(this.btStopMeasurement, 0, 2);
            this.tableLayoutPanel6.Controls.Add(this.btUnlockVHM, 1, 1);
            this.tableLayoutPanel6.Controls.Add(this.btLockVHM, 1, 2);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.tableLayoutPanel6.SetColumnSpan(this.label1, 2);
            this.label1.Name = "label1";
            // 
            // cbView
            // 
            resources.ApplyResources(this.cbView, "cbView");
            this.tableLayoutPanel6.SetColumnSpan(this.cbView, 2);
            this.cbView.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbView.DropDownWidth = 48;
            this.cbView.Items.AddRange(new object[] {
            resources.GetString("cbView.Items"),
            resources.GetString("cbView.Items1")});
            this.cbView.MinText = null;
            this.cbView.Name = "cbView";
            this.cbView.SelectedIndexChanged += new System.EventHandler(this.cbView_SelectedIndexChanged);
            // 
            // btStartMeasurement
            // 
            resources.ApplyResources(this.btStartMeasurement, "btStartMeasurement");
            this.btStartMeasurement.Image = ((System.Drawing.Image)(resources.GetObject("btStartMeasurement.Image")));
            this.btStartMeasurement.Name = "btStartMeasurement";
            this.btStartMeasurement.Click += new System.EventHandler(this.buttonStart_Click);
            // 
            // btDeviceInfo
            // 
            resources.ApplyResources(this.btDeviceInfo, "btDeviceInfo");
            this.btDeviceInfo.Image = ((System.Drawing.Image)(resources.GetObject("btDeviceInfo.Image")));
            this.btDeviceInfo.Name = "btDeviceInfo";
            this.btDeviceInfo.Click += new System.EventHandler(this.buttonInfo_Click);
            // 
            // btSoftwareTrigger
            // 
            resources.ApplyResources(this.btSoftwareTrigger, "btSoftwareTrigger");
            this.btSoftwareTrigger.Image = ((System.Drawing.Image)(resources.GetObject("btSoftwareTrigger.Image")));
            this.btSoftwareTrigger.Name = "btSoftwareTrigger";
            this.btSoftwareTrigger.Click += new System.EventHandler(this.buttonTrigger_Click);
            // 
            // btStopMeasurement
            // 
            resources.ApplyResources(this.btStopMeasurement, "btStopMeasurement");
            this.btStopMeasurement.Image = ((System.Drawing.Image)(resources.GetObject("btStopMeasurement.Image")));
            this.btStopMeasurement.Name = "btStopMeasurement";
            this.btStopMeasurement.Click += new System.EventHandler(this.buttonStop_Click);
            // 
            // btUnlockVHM
            // 
            resources.ApplyResources(this.btUnlockVHM, "btUnlockVHM");
            this.btUnlockVHM.Image = ((System.Drawing.Image)(resources.GetObject("btUnlockVHM.Image")));
            this.btUnlockVHM.Name = "btUnlockVHM";
            this.btUnlockVHM.Click += new System.EventHandler(this.btUnlockVHM_Click);
            // 
            // btLockVHM
            // 
            resources.ApplyResources(this.btLockVHM, "btLockVHM");
            this.btLockVHM.Image = ((System.Drawing.Image)(resources.GetObject("btLockVHM.Image")));
            this.btLockVHM.Name = "btLockVHM";
            this.btLockVHM.Click += new System.EventHandler(this.btLockVHM_Click);
            // 
            // tcClusterTable
            // 
            resources.ApplyResources(this.tcClusterTable, "tcClusterTable");
            this.tcClusterTable.AllowDrop = true;
            this.tcClusterTable.AlwaysSelectOneNode = true;
            column1.DataPropertyName = null;
            column1.DrawHeader = false;
            column1.FixedSize = true;
            diP1.DIPValue = 25F;
            column1.MinColumnWidth = diP1;
            resources.ApplyResources(column1, "column1");
            column1.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP2.DIPValue = 25F;
            column1.Width = diP2;
            column2.DataPropertyName = null;
            column2.DrawHeader = false;
            column2.FixedSize = true;
            diP3.DIPValue = 25F;
            column2.MinColumnWidth = diP3;
            resources.ApplyResources(column2, "column2");
            column2.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP4.DIPValue = 25F;
            column2.Width = diP4;
            column3.DataPropertyName = null;
            diP5.DIPValue = 10F;
            column3.MinColumnWidth = diP5;
            resources.ApplyResources(column3, "column3");
            column3.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP6.DIPValue = 40F;
            column3.Width = diP6;
            column4.DataPropertyName = null;
            diP7.DIPValue = 10F;
            column4.MinColumnWidth = diP7;
            resources.ApplyResources(column4, "column4");
            column4.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP8.DIPValue = 37F;
            column4.Width = diP8;
            column5.DataPropertyName = null;
            diP9.DIPValue = 10F;
            column5.MinColumnWidth = diP9;
            resources.ApplyResources(column5, "column5");
            column5.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP10.DIPValue = 60F;
            column5.Width = diP10;
            column6.DataPropertyName = null;
            diP11.DIPValue = 10F;
            column6.MinColumnWidth = diP11;
            resources.ApplyResources(column6, "column6");
            column6.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP12.DIPValue = 40F;
            column6.Width = diP12;
            column7.DataPropertyName = null;
            diP13.DIPValue = 10F;
            column7.MinColumnWidth = diP13;
            resources.ApplyResources(column7, "column7");
            column7.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP14.DIPValue = 50F;
            column7.Width = diP14;
            column8.DataPropertyName = null;
            diP15.DIPValue = 10F;
            column8.MinColumnWidth = diP15;
            resources.ApplyResources(column8, "column8");
            column8.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP16.DIPValue = 40F;
            column8.Width = diP16;
            column9.DataPropertyName = null;
            diP17.DIPValue = 10F;
            column9.MinColumnWidth = diP17;
            resources.ApplyResources(column9, "column9");
            column9.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP18.DIPValue = 100F;
            column9.Width = diP18;
            column10.DataPropertyName = null;
            diP19.DIPValue = 10F;
            column10.MinColumnWidth = diP19;
            resources.ApplyResources(column10, "column10");
            column10.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP20.DIPValue = 45F;
            column10.Width = diP20;
            column11.DataPropertyName = null;
            diP21.DIPValue = 10F;
            column11.MinColumnWidth = diP21;
            resources.ApplyResources(column11, "column11");
            column11.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP22.DIPValue = 50F;
            column11.Width = diP22;
            column12.DataPropertyName = null;
            diP23.DIPValue = 10F;
            column12.MinColumnWidth = diP23;
            resources.ApplyResources(column12, "column12");
            column12.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP24.DIPValue = 80F;
            column12.Width = diP24;
            column13.DataPropertyName = null;
            diP25.DIPValue = 10F;
            column13.MinColumnWidth = diP25;
            resources.ApplyResources(column13, "column13");
            column13.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP26.DIPValue = 55F;
            column13.Width = diP26;
            column14.DataPropertyName = null;
            diP27.DIPValue = 10F;
            column14.MinColumnWidth = diP27;
            resources.ApplyResources(column14, "column14");
            column14.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP28.DIPValue = 60F;
            column14.Width = diP28;
            column15.DataPropertyName = null;
            diP29.DIPValue = 10F;
            column15.MinColumnWidth = diP29;
            resources.ApplyResources(column15, "column15");
            column15.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP30.DIPValue = 50F;
            column15.Width = diP30;
            column16.DataPropertyName = null;
            diP31.DIPValue = 10F;
            column16.MinColumnWidth = diP31;
            resources.ApplyResources(column16, "column16");
            column16.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP32.DIPValue = 50F;
            column16.Width = diP32;
            column17.DataPropertyName = null;
            diP33.DIPValue = 10F;
            column17.MinColumnWidth = diP33;
            resources.ApplyResources(column17, "column17");
            column17.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP34.DIPValue = 55F;
            column17.Width = diP34;
            column18.DataPropertyName = null;
            diP35.DIPValue = 10F;
            column18.MinColumnWidth = diP35;
            resources.ApplyResources(column18, "column18");
            column18.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP36.DIPValue = 80F;
            column18.Width = diP36;
            column19.DataPropertyName = null;
            diP37.DIPValue = 10F;
            column19.MinColumnWidth = diP37;
            resources.ApplyResources(column19, "column19");
            column19.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP38.DIPValue = 45F;
            column19.Width = diP38;
            column20.DataPropertyName = null;
            diP39.DIPValue = 10F;
            column20.MinColumnWidth = diP39;
            resources.ApplyResources(column20, "column20");
            column20.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP40.DIPValue = 45F;
            column20.Width = diP40;
            column21.DataPropertyName = null;
            diP41.DIPValue = 10F;
            column21.MinColumnWidth = diP41;
            resources.ApplyResources(column21, "column21");
            column21.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP42.DIPValue = 70F;
            column21.Width = diP42;
            associatedColumns1.Columns.AddRange(new Solrilor.Controls.Table.Column[] {
            column1,
            column2,
            column3,
            column4,
            column5,
            column6,
            column7,
            column8,
            column9,
            column10,
            column11,
            column12,
            column13,
            column14,
            column15,
            column16,
            column17,
            column18,
            column19,
            column20,
            column21});
            associatedColumns1.IsMainColumn = true;
            associatedColumns1.MouseSelectionStartsFrom = 4;
            associatedColumns1.Name = "Input";
            associatedColumns1.NodeBindingAssembly = "Solrilor.TransPC.ControlPanel";
            associatedColumns1.NodeBindingType = "Solrilor.TransPC.ControlPanel.Nodes.InputNode";
            column22.DataPropertyName = null;
            column22.DrawHeader = false;
            column22.FixedSize = true;
            diP43.DIPValue = 25F;
            column22.MinColumnWidth = diP43;
            resources.ApplyResources(column22, "column22");
            column22.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP44.DIPValue = 25F;
            column22.Width = diP44;
            column23.DataPropertyName = null;
            diP45.DIPValue = 10F;
            column23.MinColumnWidth = diP45;
            resources.ApplyResources(column23, "column23");
            column23.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP46.DIPValue = 100F;
            column23.Width = diP46;
            column24.DataPropertyName = null;
            diP47.DIPValue = 10F;
            column24.MinColumnWidth = diP47;
            resources.ApplyResources(column24, "column24");
            column24.TextAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            diP48.DIPValue = 80F;
            column24.Width = diP48;
            associatedColumns2.Columns.AddRange(new Solrilor.Controls.Table.Column[] {
            column22,
            column23,
            column24});
            associatedColumns2.IsMainColumn = false;
            associatedColumns2.MouseSelectionStartsFrom = 2;
            associatedColumns2.Name = "Marker";
            associatedColumns2.NodeBindingAssembly = "Solrilor.TransPC.ControlPanel";
            associatedColumns2.NodeBindingType = "Solrilor.TransPC.ControlPanel.Nodes.MarkerNode";
            this.tcClusterTable.AssociatedColumns.AddRange(new Solrilor.Controls.Table.AssociatedColumns[] {
            associatedColumns1,
            associatedColumns2});
            this.tcClusterTable.AutoSizeHorizontally = false;
            this.tableLayoutPanel1.SetColumnSpan(this.tcClusterTable, 2);
            this.tcClusterTable.DataMember = null;
            this.tcClusterTable.EnableDragDrop = true;
            this.tcClusterTable.EnableMainColumnHeader = true;
            this.tcClusterTable.EnableMouseSelection = true;
            this.tcClusterTable.EnableRefreshTimer = true;
            this.tcClusterTable.FilterNodes = null;
            this.tcClusterTable.Name = "tcClusterTable";
            this.tcClusterTable.RefreshTime = 5D;
            this.tcClusterTable.SelectedNode = null;
            this.tcClusterTable.SelectOnlyThisType = ((System.Collections.Generic.List<System.Type>)(resources.GetObject("tcClusterTable.SelectOnlyThisType")));
            diP49.DIPValue = 0F;
            this.tcClusterTable.TopOffset = diP49;
            this.tcClusterTable.DragOver += new System.Windows.Forms.DragEventHandler(this.tableControl1_DragOver);
            this.tcClusterTable.SelectionChanged += new System.EventHandler(this.tcClusterTable_SelectionChanged);
            this.tcClusterTable.CollectDragDropData += new System.EventHandler<Solrilor.Controls.Table.DragDropDataEventArgs>(this.tcClusterTable_CollectDragDropData);
            this.tcClusterTable.CellDoubleClick += new System.EventHandler<Solrilor.Controls.Table.CellEventArgs>(this.tcClusterTable_CellDoubleClick);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "tps.xml";
            resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
            this.openFileDialog1.RestoreDirectory = true;
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "tps.xml";
            resources.ApplyResources(this.saveFileDialog1, "saveFileDialog1");
            this.saveFileDialog1.RestoreDirectory = true;
            // 
            // tableLayoutPanel7
            // 
            resources.ApplyResources(this.tableLayoutPanel7, "tableLayoutPanel7");
            this.tableLayoutPanel7.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel7.Controls.Add(this.expanderDevices, 0, 1);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            // 
            // ControlPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.tableLayoutPanel7);
            this.Name = "ControlPanel";
            this.expanderDevices.Content.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.tabPageOperationMode.ResumeLayout(false);
            this.tabPageOperationMode.PerformLayout();
            this.tabPageInputAmplifier.ResumeLayout(false);
            this.tabPageInputAmplifier.PerformLayout();
            this.tabPageMarker.ResumeLayout(false);
            this.tabPageTrigger.ResumeLayout(false);
            this.tabPageTrigger.PerformLayout();
            this.tabPagePhysicalUnit.ResumeLayout(false);
            this.tabPagePhysicalUnit.PerformLayout();
            this.tabPageDescription.ResumeLayout(false);
            this.tableLayoutPanel8.ResumeLayout(false);
            this.tableLayoutPanel8.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            this.tableLayoutPanel7.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private Solrilor.Controls.ExtTabControl tabControl;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TabPage tabPageOperationMode;
        private System.Windows.Forms.TabPage tabPagePhysicalUnit;
        private System.Windows.Forms.TabPage tabPageInputAmplifier;
        private System.Windows.Forms.TabPage tabPageTrigger;
        private InputAmplifierControl inputAmplifierControl1;
        private PhysUnitControl physUnitControl1;
        private Controls.Containers.Expander expanderDevices;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private ChannelListAdv tcClusterTable;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel6;
        private System.Windows.Forms.Label label1;
        private Solrilor.Controls.ExtComboBox cbView;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel7;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel8;
        private System.Windows.Forms.Label label2;
        private MainTab mainTab1;
        private Solrilor.Controls.ButtonDpi btStartMeasurement;
        private Solrilor.Controls.ButtonDpi btDeviceInfo;
        private Controls.ButtonDpi btSoftwareTrigger;
        private Controls.ButtonDpi btStopMeasurement;
        private System.Windows.Forms.TabPage tabPageMarker;
        private MarkerControl markerControl1;
        private Devices.UserInterface.FinderUserControl finder;
        private Controls.ButtonDpi btUnlockVHM;
        private Controls.ButtonDpi btLockVHM;
        private TriggerModeControl triggerModeControl;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.TabPage tabPageDescription;
        private System.Windows.Forms.TextBox textBoxChannelDescription;
    }
}
