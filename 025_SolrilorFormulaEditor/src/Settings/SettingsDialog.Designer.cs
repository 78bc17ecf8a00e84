namespace Solrilor.FormulaEditor.Settings
{
    partial class SettingsDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsDialog));
            this.ppPane1 = new WRM.Windows.Forms.PropertyPane();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.propertyTree1 = new WRM.Windows.Forms.PropertyTree();
            this.ppPane2 = new WRM.Windows.Forms.PropertyPane();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.cbEnableAutoCompletion = new System.Windows.Forms.CheckBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.tbIdentSize = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbEnableAutoCodeFormatting = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.ppPane1)).BeginInit();
            ((System.Windows.Forms.Control)(this.ppPane1)).SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.propertyTree1)).BeginInit();
            ((System.Windows.Forms.Control)(this.propertyTree1)).SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ppPane2)).BeginInit();
            ((System.Windows.Forms.Control)(this.ppPane2)).SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ppPane1
            // 
            ((System.Windows.Forms.Control)(this.ppPane1)).Controls.Add(this.groupBox2);
            ((System.Windows.Forms.Control)(this.ppPane1)).Controls.Add(this.groupBox1);
            this.ppPane1.ImageIndex = -1;
            ((System.Windows.Forms.Control)(this.ppPane1)).Name = "ppPane1";
            this.ppPane1.SelectedImageIndex = -1;
            resources.ApplyResources(this.ppPane1, "ppPane1");
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // propertyTree1
            // 
            resources.ApplyResources(this.propertyTree1, "propertyTree1");
            this.propertyTree1.ImageList = null;
            this.propertyTree1.Indent = 19;
            ((System.Windows.Forms.Control)(this.propertyTree1)).Name = "propertyTree1";
            this.propertyTree1.PaneHeaderLeftColor = System.Drawing.SystemColors.ControlDark;
            this.propertyTree1.SelectedImageIndex = -1;
            this.propertyTree1.ShowLines = true;
            this.propertyTree1.ShowPlusMinus = true;
            this.propertyTree1.ShowRootLines = true;
            this.propertyTree1.SplitterColor = System.Drawing.SystemColors.ControlDark;
            this.propertyTree1.SplitterLeft = 186;
            this.propertyTree1.PaneNodes.Add(this.ppPane2, 0, -1, -1);
            // 
            // ppPane2
            // 
            ((System.Windows.Forms.Control)(this.ppPane2)).Controls.Add(this.groupBox4);
            ((System.Windows.Forms.Control)(this.ppPane2)).Controls.Add(this.groupBox3);
            this.ppPane2.ImageIndex = -1;
            ((System.Windows.Forms.Control)(this.ppPane2)).Name = "ppPane2";
            this.ppPane2.SelectedImageIndex = -1;
            resources.ApplyResources(this.ppPane2, "ppPane2");
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.cbEnableAutoCompletion);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // cbEnableAutoCompletion
            // 
            resources.ApplyResources(this.cbEnableAutoCompletion, "cbEnableAutoCompletion");
            this.cbEnableAutoCompletion.Name = "cbEnableAutoCompletion";
            this.cbEnableAutoCompletion.UseVisualStyleBackColor = true;
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.tbIdentSize);
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.cbEnableAutoCodeFormatting);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // tbIdentSize
            // 
            resources.ApplyResources(this.tbIdentSize, "tbIdentSize");
            this.tbIdentSize.Name = "tbIdentSize";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbEnableAutoCodeFormatting
            // 
            resources.ApplyResources(this.cbEnableAutoCodeFormatting, "cbEnableAutoCodeFormatting");
            this.cbEnableAutoCodeFormatting.Name = "cbEnableAutoCodeFormatting";
            this.cbEnableAutoCodeFormatting.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.propertyTree1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btCancel);
            this.panel1.Controls.Add(this.btOK);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // btOK
            // 
            resources.ApplyResources(this.btOK, "btOK");
            this.btOK.Name = "btOK";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new System.EventHandler(this.btOK_Click);
            // 
            // SettingsDialog
            // 
            this.AcceptButton = this.btOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SettingsDialog";
            ((System.ComponentModel.ISupportInitialize)(this.ppPane1)).EndInit();
            ((System.Windows.Forms.Control)(this.ppPane1)).ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.propertyTree1)).EndInit();
            ((System.Windows.Forms.Control)(this.propertyTree1)).ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ppPane2)).EndInit();
            ((System.Windows.Forms.Control)(this.ppPane2)).ResumeLayout(false);
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private WRM.Windows.Forms.PropertyPane ppPane1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox1;
        private WRM.Windows.Forms.PropertyTree propertyTree1;
        private WRM.Windows.Forms.PropertyPane ppPane2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.TextBox tbIdentSize;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.CheckBox cbEnableAutoCodeFormatting;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox cbEnableAutoCompletion;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOK;
    }
}
