namespace Solrilor.Controls
{
	partial class EngineeringFormat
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
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EngineeringFormat));
			this.cbShowUnit = new System.Windows.Forms.CheckBox();
			this.cbFormat = new System.Windows.Forms.ComboBox();
			this.nudDigits = new System.Windows.Forms.NumericUpDown();
			this.label1 = new System.Windows.Forms.Label();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.lbLockSIUnit = new System.Windows.Forms.Label();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.label2 = new System.Windows.Forms.Label();
			this.cbSIMinRange = new System.Windows.Forms.ComboBox();
			this.cbSIMaxRange = new System.Windows.Forms.ComboBox();
			((System.ComponentModel.ISupportInitialize)(this.nudDigits)).BeginInit();
			this.tableLayoutPanel1.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// cbShowUnit
			// 
			resources.ApplyResources(this.cbShowUnit, "cbShowUnit");
			this.cbShowUnit.Name = "cbShowUnit";
			this.cbShowUnit.UseVisualStyleBackColor = true;
			// 
			// cbFormat
			// 
			this.cbFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbFormat.FormattingEnabled = true;
			this.cbFormat.Items.AddRange(new object[] {
				resources.GetString("cbFormat.Items"),
				resources.GetString("cbFormat.Items1"),
				resources.GetString("cbFormat.Items2"),
				resources.GetString("cbFormat.Items3"),
				resources.GetString("cbFormat.Items4")});
			resources.ApplyResources(this.cbFormat, "cbFormat");
			this.cbFormat.Name = "cbFormat";
			this.cbFormat.SelectedIndexChanged += new System.EventHandler(this.cbFormat_SelectedIndexChanged);
			// 
			// nudDigits
			// 
			resources.ApplyResources(this.nudDigits, "nudDigits");
			this.nudDigits.Name = "nudDigits";
			this.nudDigits.ValueChanged += new System.EventHandler(this.nudDigits_ValueChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.cbShowUnit, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.nudDigits, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.cbFormat, 2, 0);
			this.tableLayoutPanel1.Controls.Add(this.lbLockSIUnit, 1, 1);
			this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 2, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// lbLockSIUnit
			// 
			resources.ApplyResources(this.lbLockSIUnit, "lbLockSIUnit");
			this.lbLockSIUnit.Name = "lbLockSIUnit";
			// 
			// tableLayoutPanel2
			// 
			resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
			this.tableLayoutPanel2.Controls.Add(this.label2, 1, 0);
			this.tableLayoutPanel2.Controls.Add(this.cbSIMinRange, 0, 0);
			this.tableLayoutPanel2.Controls.Add(this.cbSIMaxRange, 2, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cbSIMinRange
			// 
			this.cbSIMinRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSIMinRange.FormattingEnabled = true;
			resources.ApplyResources(this.cbSIMinRange, "cbSIMinRange");
			this.cbSIMinRange.Name = "cbSIMinRange";
			// 
			// cbSIMaxRange
			// 
			this.cbSIMaxRange.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbSIMaxRange.FormattingEnabled = true;
			resources.ApplyResources(this.cbSIMaxRange, "cbSIMaxRange");
			this.cbSIMaxRange.Name = "cbSIMaxRange";
			// 
			// EngineeringFormat
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "EngineeringFormat";
			((System.ComponentModel.ISupportInitialize)(this.nudDigits)).EndInit();
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.CheckBox cbShowUnit;
		private System.Windows.Forms.ComboBox cbFormat;
		private System.Windows.Forms.NumericUpDown nudDigits;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Label lbLockSIUnit;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cbSIMinRange;
		private System.Windows.Forms.ComboBox cbSIMaxRange;
	}
}
