namespace Solrilor.TransPC.ControlPanel
{
    partial class TriggerModeControl
    {
        /// <summary> 
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary> 
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur de composants

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TriggerModeControl));
            this.labelTriggerMode = new System.Windows.Forms.Label();
            this.upDownEditTime = new Solrilor.TransPC.ControlPanel.DurationControl();
            this.checkBoxMultiplier = new System.Windows.Forms.CheckBox();
            this.labelChnMult = new System.Windows.Forms.Label();
            this.labelTimeSamples = new System.Windows.Forms.Label();
            this.checkBoxEnable = new System.Windows.Forms.CheckBox();
            this.comperatorControlStart = new Solrilor.TransPC.ControlPanel.ComperatorControl();
            this.radioButtonVolt = new System.Windows.Forms.RadioButton();
            this.radioButtonPhysicalUnit = new System.Windows.Forms.RadioButton();
            this.checkBoxMultiplierShowProduct = new System.Windows.Forms.CheckBox();
            this.MultiplierWarning = new System.Windows.Forms.Label();
            this.chkBoxANDTrigger = new System.Windows.Forms.CheckBox();
            this.upDownEditT1 = new Solrilor.TransPC.ControlPanel.DurationControl();
            this.labelPostTimeSample = new System.Windows.Forms.Label();
            this.lbLinkChannel = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.comboBoxTriggerMode = new Solrilor.Controls.ExtComboBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelDeltaSamples = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.lanTrigger1 = new Solrilor.TransPC.ControlPanel.LanTrigger();
            this.label1 = new System.Windows.Forms.Label();
            this.comboBoxExtTrigger = new Solrilor.Controls.ExtComboBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelTriggerMode
            // 
            resources.ApplyResources(this.labelTriggerMode, "labelTriggerMode");
            this.labelTriggerMode.Name = "labelTriggerMode";
            // 
            // upDownEditTime
            // 
            this.upDownEditTime.AlternateUnit = Solrilor.TransPC.ControlPanel.DurationEditUnit.Time;
            resources.ApplyResources(this.upDownEditTime, "upDownEditTime");
            this.upDownEditTime.ButtonSwapEnabled = true;
            this.upDownEditTime.EditUnit = Solrilor.TransPC.ControlPanel.DurationEditUnit.Samples;
            this.upDownEditTime.MaxSamples = double.PositiveInfinity;
            this.upDownEditTime.MaxSamplesChoose = null;
            this.upDownEditTime.MaxTime = double.PositiveInfinity;
            this.upDownEditTime.MinSamples = 0D;
            this.upDownEditTime.MinSamplesChoose = null;
            this.upDownEditTime.MinText = null;
            this.upDownEditTime.MinTime = 0D;
            this.upDownEditTime.Name = "upDownEditTime";
            this.upDownEditTime.PrioritySwapping = Solrilor.TransPC.ControlPanel.PrioritySwappingUnit.None;
            this.upDownEditTime.EditValueChanged += new System.EventHandler(this.upDownEditTime_EditValueChanged);
            // 
            // checkBoxMultiplier
            // 
            resources.ApplyResources(this.checkBoxMultiplier, "checkBoxMultiplier");
            this.checkBoxMultiplier.Name = "checkBoxMultiplier";
            this.checkBoxMultiplier.Click += new System.EventHandler(this.checkBoxMultiplier_Click);
            // 
            // labelChnMult
            // 
            resources.ApplyResources(this.labelChnMult, "labelChnMult");
            this.labelChnMult.Name = "labelChnMult";
            // 
            // labelTimeSamples
            // 
            resources.ApplyResources(this.labelTimeSamples, "labelTimeSamples");
            this.labelTimeSamples.Name = "labelTimeSamples";
            // 
            // checkBoxEnable
            // 
            resources.ApplyResources(this.checkBoxEnable, "checkBoxEnable");
            this.checkBoxEnable.Name = "checkBoxEnable";
            this.checkBoxEnable.Click += new System.EventHandler(this.checkBoxEnable_Click);
            // 
            // comperatorControlStart
            // 
            resources.ApplyResources(this.comperatorControlStart, "comperatorControlStart");
            this.comperatorControlStart.ComparatorMode = null;
            this.comperatorControlStart.ComperatorModeSelectionCategory = Solrilor.TransPC.ControlPanel.ComperatorModeSelectionCategory.None;
            this.comperatorControlStart.ModeSelectionTitle = "Comparator";
            this.comperatorControlStart.Name = "comperatorControlStart";
            this.comperatorControlStart.ComparatorModeChangedByUser += new System.EventHandler(this.comperatorControlStart_ComparatorModeChangedByUser);
            this.comperatorControlStart.LevelsChangedByUser += new System.EventHandler(this.comperatorControlStart_LevelsChangedByUser);
            // 
            // radioButtonVolt
            // 
            resources.ApplyResources(this.radioButtonVolt, "radioButtonVolt");
            this.radioButtonVolt.Name = "radioButtonVolt";
            this.radioButtonVolt.UseVisualStyleBackColor = true;
            // 
            // radioButtonPhysicalUnit
            // 
            resources.ApplyResources(this.radioButtonPhysicalUnit, "radioButtonPhysicalUnit");
            this.radioButtonPhysicalUnit.Checked = true;
            this.radioButtonPhysicalUnit.Name = "radioButtonPhysicalUnit";
            this.radioButtonPhysicalUnit.TabStop = true;
            this.radioButtonPhysicalUnit.UseVisualStyleBackColor = true;
            this.radioButtonPhysicalUnit.CheckedChanged += new System.EventHandler(this.radioButtonPhysicalUnit_CheckedChanged);
            // 
            // checkBoxMultiplierShowProduct
            // 
            resources.ApplyResources(this.checkBoxMultiplierShowProduct, "checkBoxMultiplierShowProduct");
            this.checkBoxMultiplierShowProduct.Name = "checkBoxMultiplierShowProduct";
            this.checkBoxMultiplierShowProduct.UseVisualStyleBackColor = true;
            this.checkBoxMultiplierShowProduct.Click += new System.EventHandler(this.checkBoxMultiplierShowProduct_Click);
            // 
            // MultiplierWarning
            // 
            resources.ApplyResources(this.MultiplierWarning, "MultiplierWarning");
            this.MultiplierWarning.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))));
            this.MultiplierWarning.ForeColor = System.Drawing.Color.Red;
            this.MultiplierWarning.Name = "MultiplierWarning";
            // 
            // chkBoxANDTrigger
            // 
            resources.ApplyResources(this.chkBoxANDTrigger, "chkBoxANDTrigger");
            this.chkBoxANDTrigger.Name = "chkBoxANDTrigger";
            this.chkBoxANDTrigger.UseVisualStyleBackColor = true;
            this.chkBoxANDTrigger.Click += new System.EventHandler(this.chkBoxANDTrigger_Click);
            // 
            // upDownEditT1
            // 
            this.upDownEditT1.AlternateUnit = Solrilor.TransPC.ControlPanel.DurationEditUnit.Time;
            resources.ApplyResources(this.upDownEditT1, "upDownEditT1");
            this.upDownEditT1.ButtonSwapEnabled = true;
            this.upDownEditT1.EditUnit = Solrilor.TransPC.ControlPanel.DurationEditUnit.Samples;
            this.upDownEditT1.MaxSamples = double.PositiveInfinity;
            this.upDownEditT1.MaxSamplesChoose = null;
            this.upDownEditT1.MaxTime = double.PositiveInfinity;
            this.upDownEditT1.MinSamples = 0D;
            this.upDownEditT1.MinSamplesChoose = null;
            this.upDownEditT1.MinText = null;
            this.upDownEditT1.MinTime = 0D;
            this.upDownEditT1.Name = "upDownEditT1";
            this.upDownEditT1.PrioritySwapping = Solrilor.TransPC.ControlPanel.PrioritySwappingUnit.None;
            this.upDownEditT1.EditValueChanged += new System.EventHandler(this.upDownEditPostTime_EditValueChanged);
            // 
            // labelPostTimeSample
            // 
            resources.ApplyResources(this.labelPostTimeSample, "labelPostTimeSample");
            this.labelPostTimeSample.Name = "labelPostTimeSample";
            // 
            // lbLinkChannel
            // 
            resources.ApplyResources(this.lbLinkChannel, "lbLinkChannel");
            this.lbLinkChannel.Name = "lbLinkChannel";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.checkBoxEnable, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.lbLinkChannel, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.chkBoxANDTrigger, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelTriggerMode, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxTriggerMode, 0, 3);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // comboBoxTriggerMode
            // 
            resources.ApplyResources(this.comboBoxTriggerMode, "comboBoxTriggerMode");
            this.comboBoxTriggerMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTriggerMode.DropDownWidth = 150;
            this.comboBoxTriggerMode.MinText = null;
            this.comboBoxTriggerMode.Name = "comboBoxTriggerMode";
            this.comboBoxTriggerMode.SelectedIndexChanged += new System.EventHandler(this.comboBoxTriggerMode_SelectedIndexChanged);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.comperatorControlStart, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.groupBox1, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel5, 4, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.checkBoxMultiplier, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.upDownEditT1, 0, 3);
            this.tableLayoutPanel3.Controls.Add(this.labelPostTimeSample, 0, 2);
            this.tableLayoutPanel3.Controls.Add(this.checkBoxMultiplierShowProduct, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.labelChnMult, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.MultiplierWarning, 1, 1);
            this.tableLayoutPanel3.Controls.Add(this.panel1, 1, 2);
            this.tableLayoutPanel3.Controls.Add(this.upDownEditTime, 1, 3);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.labelTimeSamples);
            this.panel1.Controls.Add(this.labelDeltaSamples);
            this.panel1.Name = "panel1";
            // 
            // labelDeltaSamples
            // 
            resources.ApplyResources(this.labelDeltaSamples, "labelDeltaSamples");
            this.labelDeltaSamples.Name = "labelDeltaSamples";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.tableLayoutPanel4);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.radioButtonVolt, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.radioButtonPhysicalUnit, 0, 1);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this.lanTrigger1, 0, 2);
            this.tableLayoutPanel5.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.comboBoxExtTrigger, 0, 1);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // lanTrigger1
            // 
            resources.ApplyResources(this.lanTrigger1, "lanTrigger1");
            this.lanTrigger1.Inputs = null;
            this.lanTrigger1.MarkerInputs = null;
            this.lanTrigger1.Name = "lanTrigger1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // comboBoxExtTrigger
            // 
            resources.ApplyResources(this.comboBoxExtTrigger, "comboBoxExtTrigger");
            this.comboBoxExtTrigger.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxExtTrigger.DropDownWidth = 50;
            this.comboBoxExtTrigger.Items.AddRange(new object[] {
            resources.GetString("comboBoxExtTrigger.Items"),
            resources.GetString("comboBoxExtTrigger.Items1"),
            resources.GetString("comboBoxExtTrigger.Items2")});
            this.comboBoxExtTrigger.MinText = null;
            this.comboBoxExtTrigger.Name = "comboBoxExtTrigger";
            this.comboBoxExtTrigger.SelectedIndexChanged += new System.EventHandler(this.comboBoxExtTrigger_SelectedIndexChanged);
            // 
            // TriggerModeControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel2);
            this.Name = "TriggerModeControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label labelTriggerMode;
        private System.Windows.Forms.CheckBox checkBoxEnable;
        private Solrilor.Controls.ExtComboBox comboBoxTriggerMode;
        private System.Windows.Forms.Label MultiplierWarning;
        private Solrilor.Controls.ExtComboBox comboBoxExtTrigger;
        private System.Windows.Forms.CheckBox chkBoxANDTrigger;
        private System.Windows.Forms.CheckBox checkBoxMultiplier;
        private System.Windows.Forms.Label labelChnMult;
        private System.Windows.Forms.Label labelTimeSamples;
        private System.Windows.Forms.Label labelPostTimeSample;
        private System.Windows.Forms.CheckBox checkBoxMultiplierShowProduct;
        private ComperatorControl comperatorControlStart;
        private System.Windows.Forms.Label lbLinkChannel;
        private System.Windows.Forms.RadioButton radioButtonVolt;
        private System.Windows.Forms.RadioButton radioButtonPhysicalUnit;
        private DurationControl upDownEditTime;
        private DurationControl upDownEditT1;
        private LanTrigger lanTrigger1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label labelDeltaSamples;

    }
}
