namespace Solrilor.TransPC.Devices.UserInterface
{
    partial class FinderUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                tcDevices.Nodes.SuspendableListChanged -= Nodes_ListChanged;
                // The device rows follow the system's connect events until they are disposed.
                tcDevices.Nodes.Clear(true);
                Solrilor.NetworkTpcFinder.NetworkHelper.ResolvedServices.SuspendableListChanged -= ResolvedServices_ListChanged;
                _worker.DoWork -= _worker_DoWork;
                _worker.RunWorkerCompleted -= _worker_RunWorkerCompleted;
                _worker.Dispose();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FinderUserControl));
            Solrilor.Controls.Table.AssociatedColumns associatedColumns2 = new Solrilor.Controls.Table.AssociatedColumns();
            Solrilor.Controls.Table.Column column1 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP4 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP5 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column2 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP6 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP7 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column3 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP8 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP9 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column4 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP10 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP11 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column5 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP12 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP13 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.AssociatedColumns associatedColumns3 = new Solrilor.Controls.Table.AssociatedColumns();
            Solrilor.Controls.Table.Column column6 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP14 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP15 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column7 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP16 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP17 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column8 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP18 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP19 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column9 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP20 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP21 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column10 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP22 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP23 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column11 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP24 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP25 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column12 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP26 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP27 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column13 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP28 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP29 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column14 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP30 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP31 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column15 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP32 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP33 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column16 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP34 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP35 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.Column column17 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dIP36 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dIP37 = new Solrilor.Utils.GDI.DIP();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.btConnectManually = new System.Windows.Forms.Button();
            this.label3 = new System.Windows.Forms.Label();
            this.ipAddress1 = new Solrilor.Controls.IpAddress();
            this.btConnect = new System.Windows.Forms.Button();
            this.btSearchDevices = new System.Windows.Forms.Button();
            this.tcDevices = new Solrilor.Controls.Table.TableControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.btConnectManually, 2, 0);
            this.tableLayoutPanel4.Controls.Add(this.label3, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.ipAddress1, 1, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // btConnectManually
            // 
            resources.ApplyResources(this.btConnectManually, "btConnectManually");
            this.btConnectManually.Name = "btConnectManually";
            this.btConnectManually.UseVisualStyleBackColor = true;
            this.btConnectManually.Click += new System.EventHandler(this.btConnectManually_Click);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // ipAddress1
            // 
            this.ipAddress1.Address = "0.0.0.0:0";
            resources.ApplyResources(this.ipAddress1, "ipAddress1");
            this.ipAddress1.Name = "ipAddress1";
            // 
            // btConnect
            // 
            resources.ApplyResources(this.btConnect, "btConnect");
            this.btConnect.Name = "btConnect";
            this.btConnect.UseVisualStyleBackColor = true;
            this.btConnect.Click += new System.EventHandler(this.btConnect_Click);
            // 
            // btSearchDevices
            // 
            resources.ApplyResources(this.btSearchDevices, "btSearchDevices");
            this.btSearchDevices.Name = "btSearchDevices";
            this.btSearchDevices.UseVisualStyleBackColor = true;
            this.btSearchDevices.Click += new System.EventHandler(this.btSearchDevices_Click);
            // 
            // associatedColumns2
            // 
            associatedColumns2.AssociatedType = "Solrilor.NetworkTpcFinder.DeviceInformation";
            // 
            // column1
            // 
            column1.DataPropertyName = "DeviceName";
            dIP4.DIPValue = 10F;
            column1.MinColumnWidth = dIP4;
            resources.ApplyResources(column1, "column1");
            column1.RowEdit = false;
            dIP5.DIPValue = 150F;
            column1.Width = dIP5;
            // 
            // column2
            // 
            column2.DataPropertyName = "DeviceDescription";
            dIP6.DIPValue = 10F;
            column2.MinColumnWidth = dIP6;
            resources.ApplyResources(column2, "column2");
            column2.RowEdit = false;
            dIP7.DIPValue = 250F;
            column2.Width = dIP7;
            // 
            // column3
            // 
            column3.DataPropertyName = null;
            dIP8.DIPValue = 10F;
            column3.MinColumnWidth = dIP8;
            resources.ApplyResources(column3, "column3");
            column3.RowEdit = false;
            dIP9.DIPValue = 150F;
            column3.Width = dIP9;
            // 
            // column4
            // 
            column4.DataPropertyName = null;
            dIP10.DIPValue = 10F;
            column4.MinColumnWidth = dIP10;
            resources.ApplyResources(column4, "column4");
            column4.RowEdit = false;
            dIP11.DIPValue = 100F;
            column4.Width = dIP11;
            // 
            // column5
            // 
            column5.DataPropertyName = null;
            dIP12.DIPValue = 10F;
            column5.MinColumnWidth = dIP12;
            resources.ApplyResources(column5, "column5");
            column5.RowEdit = false;
            dIP13.DIPValue = 100F;
            column5.Width = dIP13;
            associatedColumns2.Columns.AddRange(new Solrilor.Controls.Table.Column[] {
            column1,
            column2,
            column3,
            column4,
            column5});
            associatedColumns2.IsMainColumn = true;
            associatedColumns2.MouseSelectionStartsFrom = 2147483647;
            associatedColumns2.Name = "DeviceInformation";
            associatedColumns2.NodeBindingAssembly = "Solrilor.TransPC.Devices";
            associatedColumns2.NodeBindingType = "Solrilor.TransPC.Devices.UserInterface.Nodes.DeviceInfoNode";
            // 
            // associatedColumns3
            // 
            associatedColumns3.AssociatedType = "Solrilor.NetworkTpcFinder.LXIDevice";
            // 
            // column6
            // 
            column6.DataPropertyName = "Hostname";
            dIP14.DIPValue = 10F;
            column6.MinColumnWidth = dIP14;
            resources.ApplyResources(column6, "column6");
            column6.RowEdit = false;
            dIP15.DIPValue = 100F;
            column6.Width = dIP15;
            // 
            // column7
            // 
            column7.DataPropertyName = "IPAddress";
            dIP16.DIPValue = 10F;
            column7.MinColumnWidth = dIP16;
            resources.ApplyResources(column7, "column7");
            column7.RowEdit = false;
            dIP17.DIPValue = 100F;
            column7.Width = dIP17;
            // 
            // column8
            // 
            column8.DataPropertyName = "SubnetMask";
            dIP18.DIPValue = 10F;
            column8.MinColumnWidth = dIP18;
            resources.ApplyResources(column8, "column8");
            column8.RowEdit = false;
            dIP19.DIPValue = 100F;
            column8.Width = dIP19;
            // 
            // column9
            // 
            column9.DataPropertyName = "MACAddress";
            dIP20.DIPValue = 10F;
            column9.MinColumnWidth = dIP20;
            resources.ApplyResources(column9, "column9");
            column9.RowEdit = false;
            dIP21.DIPValue = 100F;
            column9.Width = dIP21;
            // 
            // column10
            // 
            column10.DataPropertyName = "DHCPEnabled";
            dIP22.DIPValue = 10F;
            column10.MinColumnWidth = dIP22;
            resources.ApplyResources(column10, "column10");
            column10.RowEdit = false;
            dIP23.DIPValue = 100F;
            column10.Width = dIP23;
            // 
            // column11
            // 
            column11.DataPropertyName = "AutoIPEnabled";
            dIP24.DIPValue = 10F;
            column11.MinColumnWidth = dIP24;
            resources.ApplyResources(column11, "column11");
            column11.RowEdit = false;
            dIP25.DIPValue = 100F;
            column11.Width = dIP25;
            // 
            // column12
            // 
            column12.DataPropertyName = "Manufacturer";
            dIP26.DIPValue = 10F;
            column12.MinColumnWidth = dIP26;
            resources.ApplyResources(column12, "column12");
            column12.RowEdit = false;
            dIP27.DIPValue = 100F;
            column12.Width = dIP27;
            // 
            // column13
            // 
            column13.DataPropertyName = "Model";
            dIP28.DIPValue = 10F;
            column13.MinColumnWidth = dIP28;
            resources.ApplyResources(column13, "column13");
            column13.RowEdit = false;
            dIP29.DIPValue = 100F;
            column13.Width = dIP29;
            // 
            // column14
            // 
            column14.DataPropertyName = "SerialNumber";
            dIP30.DIPValue = 10F;
            column14.MinColumnWidth = dIP30;
            resources.ApplyResources(column14, "column14");
            column14.RowEdit = false;
            dIP31.DIPValue = 100F;
            column14.Width = dIP31;
            // 
            // column15
            // 
            column15.DataPropertyName = "FirmwareRevision";
            dIP32.DIPValue = 10F;
            column15.MinColumnWidth = dIP32;
            resources.ApplyResources(column15, "column15");
            column15.RowEdit = false;
            dIP33.DIPValue = 100F;
            column15.Width = dIP33;
            // 
            // column16
            // 
            column16.DataPropertyName = "LXIClass";
            dIP34.DIPValue = 10F;
            column16.MinColumnWidth = dIP34;
            resources.ApplyResources(column16, "column16");
            column16.RowEdit = false;
            dIP35.DIPValue = 100F;
            column16.Width = dIP35;
            // 
            // column17
            // 
            column17.DataPropertyName = "LXIVersion";
            dIP36.DIPValue = 10F;
            column17.MinColumnWidth = dIP36;
            resources.ApplyResources(column17, "column17");
            column17.RowEdit = false;
            dIP37.DIPValue = 100F;
            column17.Width = dIP37;
            associatedColumns3.Columns.AddRange(new Solrilor.Controls.Table.Column[] {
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
            column17});
            associatedColumns3.IsMainColumn = false;
            associatedColumns3.MouseSelectionStartsFrom = 2147483647;
            associatedColumns3.Name = "LXIDevice";
            associatedColumns3.NodeBindingAssembly = "Solrilor.TransPC.Devices";
            associatedColumns3.NodeBindingType = "Solrilor.TransPC.Devices.UserInterface.Nodes.LxiDeviceInfoNode";
            // 
            // tcDevices
            // 
            this.tcDevices.AssociatedColumns.AddRange(new Solrilor.Controls.Table.AssociatedColumns[] {
            associatedColumns2,
            associatedColumns3});
            this.tcDevices.DataMember = null;
            resources.ApplyResources(this.tcDevices, "tcDevices");
            this.tcDevices.EnableMainColumnHeader = true;
            this.tcDevices.FilterNodes = null;
            this.tcDevices.Name = "tcDevices";
            this.tcDevices.SelectedNode = null;
            this.tcDevices.SelectOnlyThisType = ((System.Collections.Generic.List<System.Type>)(resources.GetObject("tcDevices.SelectOnlyThisType")));
            this.tcDevices.SelectionChanged += new System.EventHandler(this.tcDevices_SelectionChanged);
            this.tcDevices.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tcDevices_MouseDoubleClick);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.tcDevices, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.btConnect);
            this.panel1.Controls.Add(this.tableLayoutPanel4);
            this.panel1.Controls.Add(this.btSearchDevices);
            this.panel1.Name = "panel1";
            // 
            // FinderUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "FinderUserControl";
            this.Load += new System.EventHandler(this.FinderUserControl_Load);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Button btConnectManually;
        private System.Windows.Forms.Label label3;
        private Solrilor.Controls.IpAddress ipAddress1;
        #endregion
        private Controls.Table.TableControl tcDevices;

        private System.ComponentModel.BindingList<NetworkTpcFinder.DeviceInformation> _devices = new System.ComponentModel.BindingList<NetworkTpcFinder.DeviceInformation>();
        private System.Windows.Forms.Button btConnect;
        private System.Windows.Forms.Button btSearchDevices;

        private Utils.IWorker _worker = new Utils.BackWorker();
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
    }
}
