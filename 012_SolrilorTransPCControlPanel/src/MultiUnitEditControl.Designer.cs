namespace Solrilor.TransPC.ControlPanel
{
	partial class MultiUnitEditControl<UnitType>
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
			this.labelAlternateValue = new System.Windows.Forms.Label();
			this.buttonSwap = new Solrilor.Controls.InertButton();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.upDownEdit = new Solrilor.Controls.UpDownEdit();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelAlternateValue
			// 
			this.labelAlternateValue.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
			this.labelAlternateValue.AutoSize = true;
			this.labelAlternateValue.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.labelAlternateValue.Location = new System.Drawing.Point(19, 29);
			this.labelAlternateValue.Margin = new System.Windows.Forms.Padding(0);
			this.labelAlternateValue.Name = "labelAlternateValue";
			this.labelAlternateValue.Size = new System.Drawing.Size(37, 13);
			this.labelAlternateValue.TabIndex = 4;
			this.labelAlternateValue.Text = "12345";
			this.labelAlternateValue.Click += new System.EventHandler(this.label_Click);
			// 
			// buttonSwap
			// 
			this.buttonSwap.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
			this.buttonSwap.AutoSize = true;
			this.buttonSwap.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.buttonSwap.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			this.buttonSwap.FlatAppearance.BorderSize = 0;
			this.buttonSwap.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonSwap.Image = global::Solrilor.TransPC.ControlPanel.Resource1.SwapUnits;
			this.buttonSwap.Location = new System.Drawing.Point(0, 26);
			this.buttonSwap.Margin = new System.Windows.Forms.Padding(0);
			this.buttonSwap.Name = "buttonSwap";
			this.buttonSwap.Size = new System.Drawing.Size(19, 19);
			this.buttonSwap.TabIndex = 5;
			this.buttonSwap.TabStop = false;
			this.buttonSwap.Click += new System.EventHandler(this.label_Click);
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AutoSize = true;
			this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.ColumnCount = 2;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.buttonSwap, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.labelAlternateValue, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.upDownEdit, 0, 0);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 2;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(90, 45);
			this.tableLayoutPanel1.TabIndex = 6;
			// 
			// upDownEdit
			// 
			this.upDownEdit.AutoSize = true;
			this.upDownEdit.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel1.SetColumnSpan(this.upDownEdit, 2);
			this.upDownEdit.DropDownWidth = 84;
			this.upDownEdit.EnabledDown = true;
			this.upDownEdit.EnabledList = false;
			this.upDownEdit.EnabledUp = true;
			this.upDownEdit.IsSuspended = false;
			this.upDownEdit.Location = new System.Drawing.Point(3, 3);
			this.upDownEdit.MinText = null;
			this.upDownEdit.Name = "upDownEdit";
			this.upDownEdit.SelectedIndex = -1;
			this.upDownEdit.SelectedItem = null;
			this.upDownEdit.Size = new System.Drawing.Size(84, 20);
			this.upDownEdit.SuspendAutoSize = false;
			this.upDownEdit.TabIndex = 6;
			this.upDownEdit.Text = "123.45 ms";
			this.upDownEdit.StepUpDown += new Solrilor.Controls.UpDownEdit.UpDownEventHandler(this.upDownEdit_StepUpDown);
			this.upDownEdit.TextValidation += new Solrilor.Controls.UpDownEdit.TextValidationEventHandler(this.upDownEdit_TextValidation);
			// 
			// MultiUnitEditControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "MultiUnitEditControl";
			this.Size = new System.Drawing.Size(90, 45);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		private System.Windows.Forms.Label labelAlternateValue;
		private Solrilor.Controls.InertButton buttonSwap;
        private Solrilor.Controls.UpDownEdit upDownEdit;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        #endregion
    }
}
