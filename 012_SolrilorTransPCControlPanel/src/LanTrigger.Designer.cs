namespace Solrilor.TransPC.ControlPanel
{
    partial class LanTrigger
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

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.cbGenerateTrigger = new System.Windows.Forms.CheckBox();
            this.cbReceiveTrigger = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.AutoSize = true;
            this.groupBox1.Controls.Add(this.tableLayoutPanel1);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(0, 0);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(118, 65);
            this.groupBox1.TabIndex = 4;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "LAN-Trigger";
            // 
            // cbGenerateTrigger
            // 
            this.cbGenerateTrigger.AutoSize = true;
            this.cbGenerateTrigger.Location = new System.Drawing.Point(3, 3);
            this.cbGenerateTrigger.Name = "cbGenerateTrigger";
            this.cbGenerateTrigger.Size = new System.Drawing.Size(106, 17);
            this.cbGenerateTrigger.TabIndex = 1;
            this.cbGenerateTrigger.Text = "Generate Trigger";
            this.cbGenerateTrigger.UseVisualStyleBackColor = true;
            this.cbGenerateTrigger.CheckedChanged += new System.EventHandler(this.cbGenerateTrigger_CheckedChanged);
            // 
            // cbReceiveTrigger
            // 
            this.cbReceiveTrigger.AutoSize = true;
            this.cbReceiveTrigger.Location = new System.Drawing.Point(3, 26);
            this.cbReceiveTrigger.Name = "cbReceiveTrigger";
            this.cbReceiveTrigger.Size = new System.Drawing.Size(102, 17);
            this.cbReceiveTrigger.TabIndex = 2;
            this.cbReceiveTrigger.Text = "Receive Trigger";
            this.cbReceiveTrigger.UseVisualStyleBackColor = true;
            this.cbReceiveTrigger.CheckedChanged += new System.EventHandler(this.cbReceiveTrigger_CheckedChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.cbGenerateTrigger, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.cbReceiveTrigger, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(112, 46);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // LanTrigger
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.groupBox1);
            this.Name = "LanTrigger";
            this.Size = new System.Drawing.Size(118, 65);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox cbGenerateTrigger;
        private System.Windows.Forms.CheckBox cbReceiveTrigger;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
