namespace Solrilor.MeasurementFlowControl.UserInterface
{
    partial class MFCControl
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MFCControl));
            Solrilor.Controls.Table.AssociatedColumns associatedColumns1 = new Solrilor.Controls.Table.AssociatedColumns();
            Solrilor.Controls.Table.Column column1 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dip1 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dip2 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Controls.Table.AssociatedColumns associatedColumns2 = new Solrilor.Controls.Table.AssociatedColumns();
            Solrilor.Controls.Table.Column column2 = new Solrilor.Controls.Table.Column();
            Solrilor.Utils.GDI.DIP dip3 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dip4 = new Solrilor.Utils.GDI.DIP();
            Solrilor.Utils.GDI.DIP dip5 = new Solrilor.Utils.GDI.DIP();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.expander1 = new Solrilor.Controls.Containers.Expander();
            this.tcCommands = new Solrilor.Controls.Table.TableControl();
            this.extendedPanel1 = new Solrilor.Controls.Containers.ExtendedPanel();
            this.gridRowContainer1 = new Solrilor.Controls.Containers.GridRowContainer();
            this.tableLayoutPanel1.SuspendLayout();
            this.expander1.Content.SuspendLayout();
            this.extendedPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.expander1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.extendedPanel1, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // expander1
            // 
            this.expander1.AutoSizeOnlyHorizontally = true;
            this.expander1.Content.AutoSizeOnlyHorizontally = true;
            this.expander1.Content.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.expander1.Content.Controls.Add(this.tcCommands);
            resources.ApplyResources(this.expander1.Content, "expander1.Content");
            this.expander1.Content.Name = "Content";
            this.expander1.ContentWindowSize = new System.Drawing.Size(380, 237);
            this.expander1.Direction = Solrilor.Controls.Containers.ExpanderDirection.Down;
            resources.ApplyResources(this.expander1, "expander1");
            this.expander1.HeaderBackColor = System.Drawing.SystemColors.ScrollBar;
            this.expander1.HeaderFont = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
            this.expander1.HeaderForeColor = System.Drawing.SystemColors.ControlText;
            this.expander1.Name = "expander1";
            // 
            // tcCommands
            // 
            column1.AutoSize = true;
            column1.DataPropertyName = null;
            dip1.DIPValue = 10F;
            column1.MinColumnWidth = dip1;
            resources.ApplyResources(column1, "column1");
            dip2.DIPValue = 200F;
            column1.Width = dip2;
            associatedColumns1.Columns.AddRange(new Solrilor.Controls.Table.Column[] {
            column1});
            associatedColumns1.IsMainColumn = false;
            associatedColumns1.MouseSelectionStartsFrom = 2147483647;
            associatedColumns1.Name = "CommandGroup";
            associatedColumns1.NodeBindingAssembly = "Solrilor.MeasurementFlowControl";
            associatedColumns1.NodeBindingType = "Solrilor.MeasurementFlowControl.UserInterface.Nodes.SequenceCommandGroup";
            column2.AutoSize = true;
            column2.DataPropertyName = null;
            dip3.DIPValue = 10F;
            column2.MinColumnWidth = dip3;
            resources.ApplyResources(column2, "column2");
            dip4.DIPValue = 250F;
            column2.Width = dip4;
            associatedColumns2.Columns.AddRange(new Solrilor.Controls.Table.Column[] {
            column2});
            associatedColumns2.IsMainColumn = false;
            associatedColumns2.MouseSelectionStartsFrom = 2147483647;
            associatedColumns2.Name = "Command";
            associatedColumns2.NodeBindingAssembly = "Solrilor.MeasurementFlowControl";
            associatedColumns2.NodeBindingType = "Solrilor.MeasurementFlowControl.UserInterface.Nodes.SequenceCommandNode";
            this.tcCommands.AssociatedColumns.AddRange(new Solrilor.Controls.Table.AssociatedColumns[] {
            associatedColumns1,
            associatedColumns2});
            this.tcCommands.AutoSizeHorizontally = true;
            this.tcCommands.DataMember = null;
            resources.ApplyResources(this.tcCommands, "tcCommands");
            this.tcCommands.EnableContextMenu = false;
            this.tcCommands.FilterNodes = null;
            this.tcCommands.Name = "tcCommands";
            this.tcCommands.SelectedNode = null;
            this.tcCommands.SelectOnlyThisType = ((System.Collections.Generic.List<System.Type>)(resources.GetObject("tcCommands.SelectOnlyThisType")));
            dip5.DIPValue = 4F;
            this.tcCommands.TopOffset = dip5;
            this.tcCommands.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tcCommands_MouseMove);
            this.tcCommands.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tcCommands_MouseDown);
            this.tcCommands.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.tcCommands_MouseDoubleClick);
            this.tcCommands.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tcCommands_MouseUp);
            // 
            // extendedPanel1
            // 
            resources.ApplyResources(this.extendedPanel1, "extendedPanel1");
            this.extendedPanel1.Controls.Add(this.gridRowContainer1);
            this.extendedPanel1.Name = "extendedPanel1";
            this.extendedPanel1.Stretching = Solrilor.Controls.Containers.StretchingMode.Horizontal;
            // 
            // gridRowContainer1
            // 
            resources.ApplyResources(this.gridRowContainer1, "gridRowContainer1");
            this.gridRowContainer1.AutoSizeOnlyHorizontally = true;
            this.gridRowContainer1.Name = "gridRowContainer1";
            // 
            // MFCControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "MFCControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.expander1.Content.ResumeLayout(false);
            this.extendedPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private Solrilor.Controls.Containers.Expander expander1;
        private Solrilor.Controls.Containers.ExtendedPanel extendedPanel1;
        private Solrilor.Controls.Containers.GridRowContainer gridRowContainer1;
        private Solrilor.Controls.Table.TableControl tcCommands;
    }
}
