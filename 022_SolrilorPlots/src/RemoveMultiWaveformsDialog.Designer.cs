namespace Solrilor.Plots
{
    partial class RemoveMultiWaveformsDialog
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
            if (disposing && (components != null))
            {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RemoveMultiWaveformsDialog));
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.checkListChannels = new System.Windows.Forms.CheckedListBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnMarkAll = new System.Windows.Forms.Button();
            this.btnMarkNone = new System.Windows.Forms.Button();
            this.btnInvertMarks = new System.Windows.Forms.Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // checkListChannels
            // 
            resources.ApplyResources(this.checkListChannels, "checkListChannels");
            this.checkListChannels.CheckOnClick = true;
            this.checkListChannels.FormattingEnabled = true;
            this.checkListChannels.Items.AddRange(new object[] {
            resources.GetString("checkListChannels.Items"),
            resources.GetString("checkListChannels.Items1")});
            this.checkListChannels.Name = "checkListChannels";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.btnMarkAll, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnMarkNone, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnInvertMarks, 2, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // btnMarkAll
            // 
            resources.ApplyResources(this.btnMarkAll, "btnMarkAll");
            this.btnMarkAll.Name = "btnMarkAll";
            this.btnMarkAll.UseVisualStyleBackColor = true;
            this.btnMarkAll.Click += new System.EventHandler(this.btnMarkAll_Click);
            // 
            // btnMarkNone
            // 
            resources.ApplyResources(this.btnMarkNone, "btnMarkNone");
            this.btnMarkNone.Name = "btnMarkNone";
            this.btnMarkNone.UseVisualStyleBackColor = true;
            this.btnMarkNone.Click += new System.EventHandler(this.btnMarkNone_Click);
            // 
            // btnInvertMarks
            // 
            resources.ApplyResources(this.btnInvertMarks, "btnInvertMarks");
            this.btnInvertMarks.Name = "btnInvertMarks";
            this.btnInvertMarks.UseVisualStyleBackColor = true;
            this.btnInvertMarks.Click += new System.EventHandler(this.btnInvertMarks_Click);
            // 
            // RemoveMultiWaveformsDialog
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.checkListChannels);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Name = "RemoveMultiWaveformsDialog";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.CheckedListBox checkListChannels;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button btnMarkAll;
        private System.Windows.Forms.Button btnMarkNone;
        private System.Windows.Forms.Button btnInvertMarks;
    }
}
