namespace Solrilor.Controls
{
    partial class DirectoryCopierDialog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.pbProgress = new System.Windows.Forms.ProgressBar();
            this.lbCopyingFrom = new System.Windows.Forms.Label();
            this.lbFilename = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lbItemsRemaining = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btCancel = new System.Windows.Forms.Button();
            this.lbCompleted = new System.Windows.Forms.Label();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.delayTimer = new System.Windows.Forms.Timer(this.components);
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // pbProgress
            // 
            this.pbProgress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbProgress.Location = new System.Drawing.Point(3, 48);
            this.pbProgress.Name = "pbProgress";
            this.pbProgress.Size = new System.Drawing.Size(388, 36);
            this.pbProgress.TabIndex = 0;
            // 
            // lbCopyingFrom
            // 
            this.lbCopyingFrom.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbCopyingFrom.AutoSize = true;
            this.lbCopyingFrom.Location = new System.Drawing.Point(3, 3);
            this.lbCopyingFrom.Margin = new System.Windows.Forms.Padding(3);
            this.lbCopyingFrom.Name = "lbCopyingFrom";
            this.lbCopyingFrom.Size = new System.Drawing.Size(57, 13);
            this.lbCopyingFrom.TabIndex = 1;
            this.lbCopyingFrom.Text = "Copying ...";
            // 
            // lbFilename
            // 
            this.lbFilename.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbFilename.AutoSize = true;
            this.lbFilename.Location = new System.Drawing.Point(3, 90);
            this.lbFilename.Margin = new System.Windows.Forms.Padding(3);
            this.lbFilename.Name = "lbFilename";
            this.lbFilename.Size = new System.Drawing.Size(57, 13);
            this.lbFilename.TabIndex = 2;
            this.lbFilename.Text = "lbFilename";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lbCopyingFrom, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lbFilename, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.pbProgress, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.lbItemsRemaining, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.lbCompleted, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 6;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(394, 162);
            this.tableLayoutPanel1.TabIndex = 3;
            // 
            // lbItemsRemaining
            // 
            this.lbItemsRemaining.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbItemsRemaining.AutoSize = true;
            this.lbItemsRemaining.Location = new System.Drawing.Point(3, 109);
            this.lbItemsRemaining.Margin = new System.Windows.Forms.Padding(3);
            this.lbItemsRemaining.Name = "lbItemsRemaining";
            this.lbItemsRemaining.Size = new System.Drawing.Size(90, 13);
            this.lbItemsRemaining.TabIndex = 3;
            this.lbItemsRemaining.Text = "lbItemsRemaining";
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this.btCancel);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 128);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(388, 31);
            this.panel1.TabIndex = 4;
            // 
            // btCancel
            // 
            this.btCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btCancel.Location = new System.Drawing.Point(305, 3);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(80, 25);
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "Cancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // lbCompleted
            // 
            this.lbCompleted.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lbCompleted.AutoSize = true;
            this.lbCompleted.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbCompleted.Location = new System.Drawing.Point(3, 22);
            this.lbCompleted.Margin = new System.Windows.Forms.Padding(3);
            this.lbCompleted.Name = "lbCompleted";
            this.lbCompleted.Size = new System.Drawing.Size(92, 20);
            this.lbCompleted.TabIndex = 5;
            this.lbCompleted.Text = "0% comlete";
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.WorkerReportsProgress = true;
            this.backgroundWorker1.WorkerSupportsCancellation = true;
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker1_DoWork);
            this.backgroundWorker1.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker1_RunWorkerCompleted);
            // 
            // delayTimer
            // 
            this.delayTimer.Interval = 1000;
            this.delayTimer.Tick += new System.EventHandler(this.delayTimer_Tick);
            // 
            // DirectoryCopierDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(394, 162);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "DirectoryCopierDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "0% complete";
            this.Shown += new System.EventHandler(this.DirectoryCopierDialog_Shown);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private System.Windows.Forms.ProgressBar pbProgress;
        private System.Windows.Forms.Label lbCopyingFrom;
        private System.Windows.Forms.Label lbFilename;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lbItemsRemaining;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Label lbCompleted;
        private System.Windows.Forms.Timer delayTimer;
    }
}
