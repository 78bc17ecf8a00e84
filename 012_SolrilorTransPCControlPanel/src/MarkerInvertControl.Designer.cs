namespace Solrilor.TransPC.ControlPanel
{
    partial class MarkerInvertControl
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.chkInvertMarker2 = new System.Windows.Forms.CheckBox();
            this.chkInvertMarker1 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // chkInvertMarker2
            // 
            this.chkInvertMarker2.AutoSize = true;
            this.chkInvertMarker2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkInvertMarker2.Location = new System.Drawing.Point(3, 55);
            this.chkInvertMarker2.Name = "chkInvertMarker2";
            this.chkInvertMarker2.Size = new System.Drawing.Size(53, 17);
            this.chkInvertMarker2.TabIndex = 27;
            this.chkInvertMarker2.Text = "Invert";
            this.chkInvertMarker2.UseVisualStyleBackColor = true;
            this.chkInvertMarker2.Click += new System.EventHandler(this.chkInvertMarker2_Click);
            // 
            // chkInvertMarker1
            // 
            this.chkInvertMarker1.AutoSize = true;
            this.chkInvertMarker1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.chkInvertMarker1.Location = new System.Drawing.Point(3, 13);
            this.chkInvertMarker1.Name = "chkInvertMarker1";
            this.chkInvertMarker1.Size = new System.Drawing.Size(53, 17);
            this.chkInvertMarker1.TabIndex = 26;
            this.chkInvertMarker1.Text = "Invert";
            this.chkInvertMarker1.UseVisualStyleBackColor = true;
            this.chkInvertMarker1.Click += new System.EventHandler(this.chkInvertMarker1_Click);
            // 
            // MarkerInvertControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.chkInvertMarker2);
            this.Controls.Add(this.chkInvertMarker1);
            this.Name = "MarkerInvertControl";
            this.Size = new System.Drawing.Size(54, 84);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.CheckBox chkInvertMarker2;
        private System.Windows.Forms.CheckBox chkInvertMarker1;
    }
}
