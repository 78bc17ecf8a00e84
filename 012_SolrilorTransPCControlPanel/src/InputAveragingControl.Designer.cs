namespace Solrilor.TransPC.ControlPanel
{
    partial class InputAveragingControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>

        private System.ComponentModel.Container components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputAveragingControl));
            this.groupBox = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.radioButtonNoAvg = new System.Windows.Forms.RadioButton();
            this.radioButtonAvg16 = new System.Windows.Forms.RadioButton();
            this.radioButtonAvg14 = new System.Windows.Forms.RadioButton();
            this.groupBox.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox
            // 
            resources.ApplyResources(this.groupBox, "groupBox");
            this.groupBox.Controls.Add(this.tableLayoutPanel1);
            this.groupBox.Name = "groupBox";
            this.groupBox.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.radioButtonNoAvg, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.radioButtonAvg16, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.radioButtonAvg14, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // radioButtonNoAvg
            // 
            resources.ApplyResources(this.radioButtonNoAvg, "radioButtonNoAvg");
            this.radioButtonNoAvg.Name = "radioButtonNoAvg";
            this.radioButtonNoAvg.Click += new System.EventHandler(this.radioButtonAvg_Click);
            // 
            // radioButtonAvg16
            // 
            resources.ApplyResources(this.radioButtonAvg16, "radioButtonAvg16");
            this.radioButtonAvg16.Name = "radioButtonAvg16";
            this.radioButtonAvg16.Click += new System.EventHandler(this.radioButtonAvg_Click);
            // 
            // radioButtonAvg14
            // 
            resources.ApplyResources(this.radioButtonAvg14, "radioButtonAvg14");
            this.radioButtonAvg14.Name = "radioButtonAvg14";
            this.radioButtonAvg14.Click += new System.EventHandler(this.radioButtonAvg_Click);
            // 
            // InputAveragingControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox);
            this.Name = "InputAveragingControl";
            this.groupBox.ResumeLayout(false);
            this.groupBox.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBox;
        private System.Windows.Forms.RadioButton radioButtonNoAvg;
        private System.Windows.Forms.RadioButton radioButtonAvg14;
        private System.Windows.Forms.RadioButton radioButtonAvg16;

    }
}
