namespace Solrilor.TransPC.ControlPanel
{
    partial class MaxBlockLengthControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelMaxBlockLength = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.durationMaxBlockLength = new Solrilor.TransPC.ControlPanel.DurationControl();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelMaxBlockLength
            // 
            this.labelMaxBlockLength.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.labelMaxBlockLength.AutoSize = true;
            this.labelMaxBlockLength.Location = new System.Drawing.Point(3, 3);
            this.labelMaxBlockLength.Margin = new System.Windows.Forms.Padding(3);
            this.labelMaxBlockLength.Name = "labelMaxBlockLength";
            this.labelMaxBlockLength.Size = new System.Drawing.Size(90, 13);
            this.labelMaxBlockLength.TabIndex = 3;
            this.labelMaxBlockLength.Text = "Max. Post Trigger";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.labelMaxBlockLength, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.durationMaxBlockLength, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(96, 70);
            this.tableLayoutPanel1.TabIndex = 10;
            // 
            // durationMaxBlockLength
            // 
            this.durationMaxBlockLength.AlternateUnit = Solrilor.TransPC.ControlPanel.DurationEditUnit.Time;
            this.durationMaxBlockLength.AutoSize = true;
            this.durationMaxBlockLength.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.durationMaxBlockLength.ButtonSwapEnabled = true;
            this.durationMaxBlockLength.EditUnit = Solrilor.TransPC.ControlPanel.DurationEditUnit.Samples;
            this.durationMaxBlockLength.Location = new System.Drawing.Point(3, 22);
            this.durationMaxBlockLength.MaxSamples = double.PositiveInfinity;
            this.durationMaxBlockLength.MaxSamplesChoose = new double?(4E+09);
            this.durationMaxBlockLength.MaxTime = double.PositiveInfinity;
            this.durationMaxBlockLength.MinSamples = 0D;
            this.durationMaxBlockLength.MinSamplesChoose = new double?(100D);
            this.durationMaxBlockLength.MinText = null;
            this.durationMaxBlockLength.MinTime = 0D;
            this.durationMaxBlockLength.Name = "durationMaxBlockLength";
            this.durationMaxBlockLength.PrioritySwapping = Solrilor.TransPC.ControlPanel.PrioritySwappingUnit.None;
            this.durationMaxBlockLength.Size = new System.Drawing.Size(90, 45);
            this.durationMaxBlockLength.TabIndex = 4;
            this.durationMaxBlockLength.EditValueChanged += new System.EventHandler(this.durationMaxBlockLength_ValueChanged);
            // 
            // MaxBlockLengthControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "MaxBlockLengthControl";
            this.Size = new System.Drawing.Size(96, 70);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelMaxBlockLength;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DurationControl durationMaxBlockLength;

    }
}
