namespace Solrilor.Plots
{
    partial class SliceWaveformDialog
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
                SliceWindow = null;
                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SliceWaveformDialog));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.lbWaveformsToSlice = new System.Windows.Forms.ListBox();
            this.lbWaveformList = new System.Windows.Forms.ListBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btCancel = new System.Windows.Forms.Button();
            this.btSlice = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lbWaveformsToSlice, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lbWaveformList, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // lbWaveformsToSlice
            // 
            resources.ApplyResources(this.lbWaveformsToSlice, "lbWaveformsToSlice");
            this.lbWaveformsToSlice.FormattingEnabled = true;
            this.lbWaveformsToSlice.Name = "lbWaveformsToSlice";
            this.lbWaveformsToSlice.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbWaveformsToSlice_MouseDoubleClick);
            // 
            // lbWaveformList
            // 
            resources.ApplyResources(this.lbWaveformList, "lbWaveformList");
            this.lbWaveformList.FormattingEnabled = true;
            this.lbWaveformList.Name = "lbWaveformList";
            this.lbWaveformList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lbWaveformList_MouseDoubleClick);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.btCancel);
            this.panel1.Controls.Add(this.btSlice);
            this.panel1.Name = "panel1";
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // btSlice
            // 
            resources.ApplyResources(this.btSlice, "btSlice");
            this.btSlice.Name = "btSlice";
            this.btSlice.UseVisualStyleBackColor = true;
            this.btSlice.Click += new System.EventHandler(this.btSlice_Click);
            // 
            // SliceWaveformDialog
            // 
            this.AcceptButton = this.btSlice;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "SliceWaveformDialog";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SliceWaveformDialog_FormClosing);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ListBox lbWaveformsToSlice;
        private System.Windows.Forms.ListBox lbWaveformList;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btSlice;
    }
}
