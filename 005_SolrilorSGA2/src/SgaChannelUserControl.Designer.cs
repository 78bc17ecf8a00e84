namespace Solrilor.SGA2
{
    partial class SgaChannelUserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

	    #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.rbtExcitationVoltage10 = new System.Windows.Forms.RadioButton();
            this.rbtExcitationVoltage5V = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.rbtHalfBridge = new System.Windows.Forms.RadioButton();
            this.rbtFullBridge = new System.Windows.Forms.RadioButton();
            this.cbUseVoltageSense = new System.Windows.Forms.CheckBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.rbtGain100 = new System.Windows.Forms.RadioButton();
            this.rbtGain10 = new System.Windows.Forms.RadioButton();
            this.rbtGain1 = new System.Windows.Forms.RadioButton();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tbLiveValue = new System.Windows.Forms.TextBox();
            this.ckbEnableLiveValue = new System.Windows.Forms.CheckBox();
            this.btAutoOffset = new System.Windows.Forms.Button();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.gbChannelName = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.panel1.SuspendLayout();
            this.gbChannelName.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.groupBox1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBox3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.groupBox5, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 3);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 16);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 4;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(156, 406);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // groupBox1
            // 
            this.groupBox1.AutoSize = true;
            this.groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox1.Controls.Add(this.rbtExcitationVoltage10);
            this.groupBox1.Controls.Add(this.rbtExcitationVoltage5V);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(3, 3);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(150, 55);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Excitation Voltage";
            // 
            // rbtExcitationVoltage10
            // 
            this.rbtExcitationVoltage10.AutoSize = true;
            this.rbtExcitationVoltage10.Location = new System.Drawing.Point(97, 19);
            this.rbtExcitationVoltage10.Name = "rbtExcitationVoltage10";
            this.rbtExcitationVoltage10.Size = new System.Drawing.Size(47, 17);
            this.rbtExcitationVoltage10.TabIndex = 1;
            this.rbtExcitationVoltage10.TabStop = true;
            this.rbtExcitationVoltage10.Text = "10 V";
            this.rbtExcitationVoltage10.UseVisualStyleBackColor = true;
            this.rbtExcitationVoltage10.CheckedChanged += new System.EventHandler(this.rbtExcitationVoltage5V_CheckedChanged);
            // 
            // rbtExcitationVoltage5V
            // 
            this.rbtExcitationVoltage5V.AutoSize = true;
            this.rbtExcitationVoltage5V.Location = new System.Drawing.Point(6, 19);
            this.rbtExcitationVoltage5V.Name = "rbtExcitationVoltage5V";
            this.rbtExcitationVoltage5V.Size = new System.Drawing.Size(41, 17);
            this.rbtExcitationVoltage5V.TabIndex = 0;
            this.rbtExcitationVoltage5V.TabStop = true;
            this.rbtExcitationVoltage5V.Text = "5 V";
            this.rbtExcitationVoltage5V.UseVisualStyleBackColor = true;
            this.rbtExcitationVoltage5V.CheckedChanged += new System.EventHandler(this.rbtExcitationVoltage5V_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.AutoSize = true;
            this.groupBox3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox3.Controls.Add(this.label1);
            this.groupBox3.Controls.Add(this.rbtHalfBridge);
            this.groupBox3.Controls.Add(this.rbtFullBridge);
            this.groupBox3.Controls.Add(this.cbUseVoltageSense);
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox3.Location = new System.Drawing.Point(3, 64);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(150, 137);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Bridge Configuration";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.SystemColors.Info;
            this.label1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.label1.Location = new System.Drawing.Point(6, 89);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 32);
            this.label1.TabIndex = 4;
            this.label1.Text = "1/4 Bridge needs R4 equipped internally";
            // 
            // rbtHalfBridge
            // 
            this.rbtHalfBridge.AutoSize = true;
            this.rbtHalfBridge.Location = new System.Drawing.Point(6, 65);
            this.rbtHalfBridge.Name = "rbtHalfBridge";
            this.rbtHalfBridge.Size = new System.Drawing.Size(127, 17);
            this.rbtHalfBridge.TabIndex = 2;
            this.rbtHalfBridge.TabStop = true;
            this.rbtHalfBridge.Text = "Half or Quarter Bridge";
            this.rbtHalfBridge.UseVisualStyleBackColor = true;
            this.rbtHalfBridge.CheckedChanged += new System.EventHandler(this.rbtFullBridge_CheckedChanged);
            // 
            // rbtFullBridge
            // 
            this.rbtFullBridge.AutoSize = true;
            this.rbtFullBridge.Location = new System.Drawing.Point(6, 42);
            this.rbtFullBridge.Name = "rbtFullBridge";
            this.rbtFullBridge.Size = new System.Drawing.Size(74, 17);
            this.rbtFullBridge.TabIndex = 1;
            this.rbtFullBridge.TabStop = true;
            this.rbtFullBridge.Text = "Full Bridge";
            this.rbtFullBridge.UseVisualStyleBackColor = true;
            this.rbtFullBridge.CheckedChanged += new System.EventHandler(this.rbtFullBridge_CheckedChanged);
            // 
            // cbUseVoltageSense
            // 
            this.cbUseVoltageSense.AutoSize = true;
            this.cbUseVoltageSense.Location = new System.Drawing.Point(6, 19);
            this.cbUseVoltageSense.Name = "cbUseVoltageSense";
            this.cbUseVoltageSense.Size = new System.Drawing.Size(117, 17);
            this.cbUseVoltageSense.TabIndex = 0;
            this.cbUseVoltageSense.Text = "Use Voltage Sense";
            this.cbUseVoltageSense.UseVisualStyleBackColor = true;
            this.cbUseVoltageSense.CheckedChanged += new System.EventHandler(this.cbUseVoltageSense_CheckedChanged);
            // 
            // groupBox5
            // 
            this.groupBox5.AutoSize = true;
            this.groupBox5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox5.Controls.Add(this.rbtGain100);
            this.groupBox5.Controls.Add(this.rbtGain10);
            this.groupBox5.Controls.Add(this.rbtGain1);
            this.groupBox5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox5.Location = new System.Drawing.Point(3, 207);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(150, 101);
            this.groupBox5.TabIndex = 4;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Amplifier Gain";
            // 
            // rbtGain100
            // 
            this.rbtGain100.AutoSize = true;
            this.rbtGain100.Location = new System.Drawing.Point(6, 65);
            this.rbtGain100.Name = "rbtGain100";
            this.rbtGain100.Size = new System.Drawing.Size(43, 17);
            this.rbtGain100.TabIndex = 2;
            this.rbtGain100.TabStop = true;
            this.rbtGain100.Text = "100";
            this.rbtGain100.UseVisualStyleBackColor = true;
            this.rbtGain100.CheckedChanged += new System.EventHandler(this.rbtGain1_CheckedChanged);
            // 
            // rbtGain10
            // 
            this.rbtGain10.AutoSize = true;
            this.rbtGain10.Location = new System.Drawing.Point(6, 42);
            this.rbtGain10.Name = "rbtGain10";
            this.rbtGain10.Size = new System.Drawing.Size(37, 17);
            this.rbtGain10.TabIndex = 1;
            this.rbtGain10.TabStop = true;
            this.rbtGain10.Text = "10";
            this.rbtGain10.UseVisualStyleBackColor = true;
            this.rbtGain10.CheckedChanged += new System.EventHandler(this.rbtGain1_CheckedChanged);
            // 
            // rbtGain1
            // 
            this.rbtGain1.AutoSize = true;
            this.rbtGain1.Location = new System.Drawing.Point(6, 19);
            this.rbtGain1.Name = "rbtGain1";
            this.rbtGain1.Size = new System.Drawing.Size(31, 17);
            this.rbtGain1.TabIndex = 0;
            this.rbtGain1.TabStop = true;
            this.rbtGain1.Text = "1";
            this.rbtGain1.UseVisualStyleBackColor = true;
            this.rbtGain1.CheckedChanged += new System.EventHandler(this.rbtGain1_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.AutoSize = true;
            this.panel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panel1.Controls.Add(this.tbLiveValue);
            this.panel1.Controls.Add(this.ckbEnableLiveValue);
            this.panel1.Controls.Add(this.btAutoOffset);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(3, 314);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(150, 89);
            this.panel1.TabIndex = 6;
            // 
            // tbLiveValue
            // 
            this.tbLiveValue.Location = new System.Drawing.Point(6, 66);
            this.tbLiveValue.Name = "tbLiveValue";
            this.tbLiveValue.ReadOnly = true;
            this.tbLiveValue.Size = new System.Drawing.Size(120, 20);
            this.tbLiveValue.TabIndex = 2;
            // 
            // ckbEnableLiveValue
            // 
            this.ckbEnableLiveValue.AutoSize = true;
            this.ckbEnableLiveValue.Location = new System.Drawing.Point(6, 43);
            this.ckbEnableLiveValue.Name = "ckbEnableLiveValue";
            this.ckbEnableLiveValue.Size = new System.Drawing.Size(107, 17);
            this.ckbEnableLiveValue.TabIndex = 1;
            this.ckbEnableLiveValue.Text = "Enable live value";
            this.ckbEnableLiveValue.UseVisualStyleBackColor = true;
            this.ckbEnableLiveValue.CheckedChanged += new System.EventHandler(this.ckbEnableLiveValue_CheckedChanged);
            // 
            // btAutoOffset
            // 
            this.btAutoOffset.Location = new System.Drawing.Point(6, 12);
            this.btAutoOffset.Name = "btAutoOffset";
            this.btAutoOffset.Size = new System.Drawing.Size(80, 25);
            this.btAutoOffset.TabIndex = 0;
            this.btAutoOffset.Text = "Auto Offset";
            this.btAutoOffset.UseVisualStyleBackColor = true;
            this.btAutoOffset.Click += new System.EventHandler(this.btAutoOffset_Click);
            // 
            // timer1
            // 
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // gbChannelName
            // 
            this.gbChannelName.AutoSize = true;
            this.gbChannelName.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.gbChannelName.Controls.Add(this.tableLayoutPanel1);
            this.gbChannelName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gbChannelName.Location = new System.Drawing.Point(0, 0);
            this.gbChannelName.Name = "gbChannelName";
            this.gbChannelName.Size = new System.Drawing.Size(162, 425);
            this.gbChannelName.TabIndex = 1;
            this.gbChannelName.TabStop = false;
            this.gbChannelName.Text = "Channel";
            // 
            // SgaChannelUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.gbChannelName);
            this.Name = "SgaChannelUserControl";
            this.Size = new System.Drawing.Size(162, 425);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.gbChannelName.ResumeLayout(false);
            this.gbChannelName.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

	    #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbtExcitationVoltage10;
        private System.Windows.Forms.RadioButton rbtExcitationVoltage5V;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton rbtHalfBridge;
        private System.Windows.Forms.RadioButton rbtFullBridge;
        private System.Windows.Forms.CheckBox cbUseVoltageSense;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton rbtGain100;
        private System.Windows.Forms.RadioButton rbtGain10;
        private System.Windows.Forms.RadioButton rbtGain1;
        private System.Windows.Forms.CheckBox ckbEnableLiveValue;
        private System.Windows.Forms.Button btAutoOffset;
        private System.Windows.Forms.TextBox tbLiveValue;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox gbChannelName;
    }
}
