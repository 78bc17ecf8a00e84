namespace Solrilor.ScalarTables.ScalarTableB {
	partial class TraceSelectionControl {
		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Verwendete Ressourcen bereinigen.
		/// </summary>
		/// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
		protected override void Dispose( bool disposing ) {
			if( disposing && ( components != null ) ) {
				components.Dispose( );
			}
			base.Dispose( disposing );
		}

		#region Vom Komponenten-Designer generierter Code

		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent( ) {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TraceSelectionControl));
            this.lblTrace = new System.Windows.Forms.Label();
            this.lblBaseLine = new System.Windows.Forms.Label();
            this.lblHysteresis = new System.Windows.Forms.Label();
            this.tBoxBaseLine = new System.Windows.Forms.TextBox();
            this.tBoxHysteresis = new System.Windows.Forms.TextBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.chkAutomaticBaseLine = new System.Windows.Forms.CheckBox();
            this.chkAutomaticHysteresis = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.cbDualPart = new System.Windows.Forms.CheckBox();
            this.cmbBoxTrace = new Solrilor.Controls.ExtComboBox();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTrace
            // 
            resources.ApplyResources(this.lblTrace, "lblTrace");
            this.errorProvider1.SetError(this.lblTrace, resources.GetString("lblTrace.Error"));
            this.errorProvider1.SetIconAlignment(this.lblTrace, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblTrace.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.lblTrace, ((int)(resources.GetObject("lblTrace.IconPadding"))));
            this.lblTrace.Name = "lblTrace";
            // 
            // lblBaseLine
            // 
            resources.ApplyResources(this.lblBaseLine, "lblBaseLine");
            this.errorProvider1.SetError(this.lblBaseLine, resources.GetString("lblBaseLine.Error"));
            this.errorProvider1.SetIconAlignment(this.lblBaseLine, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblBaseLine.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.lblBaseLine, ((int)(resources.GetObject("lblBaseLine.IconPadding"))));
            this.lblBaseLine.Name = "lblBaseLine";
            // 
            // lblHysteresis
            // 
            resources.ApplyResources(this.lblHysteresis, "lblHysteresis");
            this.errorProvider1.SetError(this.lblHysteresis, resources.GetString("lblHysteresis.Error"));
            this.errorProvider1.SetIconAlignment(this.lblHysteresis, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("lblHysteresis.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.lblHysteresis, ((int)(resources.GetObject("lblHysteresis.IconPadding"))));
            this.lblHysteresis.Name = "lblHysteresis";
            // 
            // tBoxBaseLine
            // 
            resources.ApplyResources(this.tBoxBaseLine, "tBoxBaseLine");
            this.errorProvider1.SetError(this.tBoxBaseLine, resources.GetString("tBoxBaseLine.Error"));
            this.errorProvider1.SetIconAlignment(this.tBoxBaseLine, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tBoxBaseLine.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.tBoxBaseLine, ((int)(resources.GetObject("tBoxBaseLine.IconPadding"))));
            this.tBoxBaseLine.Name = "tBoxBaseLine";
            this.tBoxBaseLine.TextChanged += new System.EventHandler(this.tBoxBaseLine_TextChanged);
            // 
            // tBoxHysteresis
            // 
            resources.ApplyResources(this.tBoxHysteresis, "tBoxHysteresis");
            this.errorProvider1.SetError(this.tBoxHysteresis, resources.GetString("tBoxHysteresis.Error"));
            this.errorProvider1.SetIconAlignment(this.tBoxHysteresis, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tBoxHysteresis.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.tBoxHysteresis, ((int)(resources.GetObject("tBoxHysteresis.IconPadding"))));
            this.tBoxHysteresis.Name = "tBoxHysteresis";
            this.tBoxHysteresis.TextChanged += new System.EventHandler(this.tBoxHysteresis_TextChanged);
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            resources.ApplyResources(this.errorProvider1, "errorProvider1");
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lblTrace, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tBoxHysteresis, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblBaseLine, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblHysteresis, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.tBoxBaseLine, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.chkAutomaticBaseLine, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.chkAutomaticHysteresis, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 0);
            this.errorProvider1.SetError(this.tableLayoutPanel1, resources.GetString("tableLayoutPanel1.Error"));
            this.errorProvider1.SetIconAlignment(this.tableLayoutPanel1, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel1.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.tableLayoutPanel1, ((int)(resources.GetObject("tableLayoutPanel1.IconPadding"))));
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // chkAutomaticBaseLine
            // 
            resources.ApplyResources(this.chkAutomaticBaseLine, "chkAutomaticBaseLine");
            this.errorProvider1.SetError(this.chkAutomaticBaseLine, resources.GetString("chkAutomaticBaseLine.Error"));
            this.errorProvider1.SetIconAlignment(this.chkAutomaticBaseLine, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("chkAutomaticBaseLine.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.chkAutomaticBaseLine, ((int)(resources.GetObject("chkAutomaticBaseLine.IconPadding"))));
            this.chkAutomaticBaseLine.Name = "chkAutomaticBaseLine";
            this.chkAutomaticBaseLine.UseVisualStyleBackColor = true;
            this.chkAutomaticBaseLine.CheckedChanged += new System.EventHandler(this.chkAutomaticBaseLine_CheckedChanged);
            // 
            // chkAutomaticHysteresis
            // 
            resources.ApplyResources(this.chkAutomaticHysteresis, "chkAutomaticHysteresis");
            this.errorProvider1.SetError(this.chkAutomaticHysteresis, resources.GetString("chkAutomaticHysteresis.Error"));
            this.errorProvider1.SetIconAlignment(this.chkAutomaticHysteresis, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("chkAutomaticHysteresis.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.chkAutomaticHysteresis, ((int)(resources.GetObject("chkAutomaticHysteresis.IconPadding"))));
            this.chkAutomaticHysteresis.Name = "chkAutomaticHysteresis";
            this.chkAutomaticHysteresis.UseVisualStyleBackColor = true;
            this.chkAutomaticHysteresis.CheckedChanged += new System.EventHandler(this.chkAutomaticHysteresis_CheckedChanged);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 2);
            this.tableLayoutPanel2.Controls.Add(this.cbDualPart, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.cmbBoxTrace, 0, 0);
            this.errorProvider1.SetError(this.tableLayoutPanel2, resources.GetString("tableLayoutPanel2.Error"));
            this.errorProvider1.SetIconAlignment(this.tableLayoutPanel2, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("tableLayoutPanel2.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.tableLayoutPanel2, ((int)(resources.GetObject("tableLayoutPanel2.IconPadding"))));
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // cbDualPart
            // 
            resources.ApplyResources(this.cbDualPart, "cbDualPart");
            this.errorProvider1.SetError(this.cbDualPart, resources.GetString("cbDualPart.Error"));
            this.errorProvider1.SetIconAlignment(this.cbDualPart, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cbDualPart.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.cbDualPart, ((int)(resources.GetObject("cbDualPart.IconPadding"))));
            this.cbDualPart.Name = "cbDualPart";
            this.cbDualPart.UseVisualStyleBackColor = true;
            // 
            // cmbBoxTrace
            // 
            resources.ApplyResources(this.cmbBoxTrace, "cmbBoxTrace");
            this.cmbBoxTrace.DropDownWidth = 141;
            this.errorProvider1.SetError(this.cmbBoxTrace, resources.GetString("cmbBoxTrace.Error"));
            this.errorProvider1.SetIconAlignment(this.cmbBoxTrace, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("cmbBoxTrace.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this.cmbBoxTrace, ((int)(resources.GetObject("cmbBoxTrace.IconPadding"))));
            this.cmbBoxTrace.MinText = "A1 (0.A1) Voltage Curve";
            this.cmbBoxTrace.Name = "cmbBoxTrace";
            this.cmbBoxTrace.SelectedValueChanged += new System.EventHandler(this.cmbBoxTrace_SelectedValueChanged);
            // 
            // TraceSelectionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.errorProvider1.SetError(this, resources.GetString("$this.Error"));
            this.errorProvider1.SetIconAlignment(this, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("$this.IconAlignment"))));
            this.errorProvider1.SetIconPadding(this, ((int)(resources.GetObject("$this.IconPadding"))));
            this.Name = "TraceSelectionControl";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label lblTrace;
		private System.Windows.Forms.Label lblBaseLine;
		private System.Windows.Forms.Label lblHysteresis;
		private System.Windows.Forms.TextBox tBoxBaseLine;
		private System.Windows.Forms.TextBox tBoxHysteresis;
		private System.Windows.Forms.ErrorProvider errorProvider1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.CheckBox chkAutomaticBaseLine;
		private System.Windows.Forms.CheckBox chkAutomaticHysteresis;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private System.Windows.Forms.CheckBox cbDualPart;
		private Solrilor.Controls.ExtComboBox cmbBoxTrace;
	}
}
