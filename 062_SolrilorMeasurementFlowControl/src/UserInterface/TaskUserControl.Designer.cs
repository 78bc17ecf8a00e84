using Solrilor.Controls;
using Solrilor.Controls.Containers;
namespace Solrilor.MeasurementFlowControl.UserInterface
{
    partial class TaskUserControl
    {
        /// <summary> 
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TaskUserControl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.taskControl = new TaskSequenceControl();
            this.panel1 = new System.Windows.Forms.Panel();
            this.ckbRestartTaskOnError = new System.Windows.Forms.CheckBox();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.rbtSingle = new System.Windows.Forms.RadioButton();
            this.rbtInterval = new System.Windows.Forms.RadioButton();
            this.rbtRepeat = new System.Windows.Forms.RadioButton();
            this.rbtRemoteMfc = new System.Windows.Forms.RadioButton();
            this.vpMode = new Solrilor.Controls.Containers.ViewerPanel();
            this.gbRemoteMFC = new System.Windows.Forms.GroupBox();
            this.btUploadExternalSequence = new System.Windows.Forms.Button();
            this.btDownloadExternalMfc = new System.Windows.Forms.Button();
            this.gbInterval = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.ntbIntervalValue = new Solrilor.Controls.NumericTextbox();
            this.cbIntervalType = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbEnableTask = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.vpMode.SuspendLayout();
            this.gbRemoteMFC.SuspendLayout();
            this.gbInterval.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.taskControl, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // taskControl
            // 
            resources.ApplyResources(this.taskControl, "taskControl");
            this.taskControl.EnableTask = true;
            this.taskControl.Manager = null;
            this.taskControl.Name = "taskControl";
            this.taskControl.ReadOnly = false;
            this.taskControl.Rule = Solrilor.MeasurementFlowControl.TaskRule.Single;
            this.taskControl.TaskName = "";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.ckbRestartTaskOnError);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.cbEnableTask);
            this.panel1.Name = "panel1";
            // 
            // ckbRestartTaskOnError
            // 
            resources.ApplyResources(this.ckbRestartTaskOnError, "ckbRestartTaskOnError");
            this.ckbRestartTaskOnError.Name = "ckbRestartTaskOnError";
            this.ckbRestartTaskOnError.UseVisualStyleBackColor = true;
            this.ckbRestartTaskOnError.CheckedChanged += new System.EventHandler(this.ckbRestartTaskOnError_CheckedChanged);
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.tableLayoutPanel2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.vpMode, 0, 1);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.rbtSingle, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.rbtInterval, 2, 0);
            this.tableLayoutPanel3.Controls.Add(this.rbtRepeat, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.rbtRemoteMfc, 3, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // rbtSingle
            // 
            resources.ApplyResources(this.rbtSingle, "rbtSingle");
            this.rbtSingle.Name = "rbtSingle";
            this.rbtSingle.TabStop = true;
            this.rbtSingle.UseVisualStyleBackColor = true;
            this.rbtSingle.CheckedChanged += new System.EventHandler(this.rbtSingle_CheckedChanged);
            // 
            // rbtInterval
            // 
            resources.ApplyResources(this.rbtInterval, "rbtInterval");
            this.rbtInterval.Name = "rbtInterval";
            this.rbtInterval.TabStop = true;
            this.rbtInterval.UseVisualStyleBackColor = true;
            this.rbtInterval.CheckedChanged += new System.EventHandler(this.rbtSingle_CheckedChanged);
            // 
            // rbtRepeat
            // 
            resources.ApplyResources(this.rbtRepeat, "rbtRepeat");
            this.rbtRepeat.Name = "rbtRepeat";
            this.rbtRepeat.TabStop = true;
            this.rbtRepeat.UseVisualStyleBackColor = true;
            this.rbtRepeat.CheckedChanged += new System.EventHandler(this.rbtSingle_CheckedChanged);
            // 
            // rbtRemoteMfc
            // 
            resources.ApplyResources(this.rbtRemoteMfc, "rbtRemoteMfc");
            this.rbtRemoteMfc.Name = "rbtRemoteMfc";
            this.rbtRemoteMfc.TabStop = true;
            this.rbtRemoteMfc.UseVisualStyleBackColor = true;
            this.rbtRemoteMfc.CheckedChanged += new System.EventHandler(this.rbtSingle_CheckedChanged);
            // 
            // vpMode
            // 
            resources.ApplyResources(this.vpMode, "vpMode");
            this.vpMode.Controls.Add(this.gbRemoteMFC);
            this.vpMode.Controls.Add(this.gbInterval);
            this.vpMode.Name = "vpMode";
            this.vpMode.ViewMode = "RepeatAndEvent";
            this.vpMode.ViewModes.AddRange(new string[] {
            "None",
            "RepeatAndEvent",
            "External"});
            // 
            // gbRemoteMFC
            // 
            resources.ApplyResources(this.gbRemoteMFC, "gbRemoteMFC");
            this.gbRemoteMFC.Controls.Add(this.btUploadExternalSequence);
            this.gbRemoteMFC.Controls.Add(this.btDownloadExternalMfc);
            this.gbRemoteMFC.Name = "gbRemoteMFC";
            this.gbRemoteMFC.TabStop = false;
            this.vpMode.SetVisibleViewModes(this.gbRemoteMFC, new string[] {
            "External"});
            // 
            // btUploadExternalSequence
            // 
            resources.ApplyResources(this.btUploadExternalSequence, "btUploadExternalSequence");
            this.btUploadExternalSequence.Name = "btUploadExternalSequence";
            this.btUploadExternalSequence.UseVisualStyleBackColor = true;
            this.btUploadExternalSequence.Click += new System.EventHandler(this.btUploadRemoteMFC_Click);
            // 
            // btDownloadExternalMfc
            // 
            resources.ApplyResources(this.btDownloadExternalMfc, "btDownloadExternalMfc");
            this.btDownloadExternalMfc.Name = "btDownloadExternalMfc";
            this.btDownloadExternalMfc.UseVisualStyleBackColor = true;
            this.btDownloadExternalMfc.Click += new System.EventHandler(this.btDownloadRemoteMFC_Click);
            // 
            // gbInterval
            // 
            resources.ApplyResources(this.gbInterval, "gbInterval");
            this.gbInterval.Controls.Add(this.label2);
            this.gbInterval.Controls.Add(this.ntbIntervalValue);
            this.gbInterval.Controls.Add(this.cbIntervalType);
            this.gbInterval.Controls.Add(this.label1);
            this.gbInterval.Name = "gbInterval";
            this.gbInterval.TabStop = false;
            this.vpMode.SetVisibleViewModes(this.gbInterval, new string[] {
            "RepeatAndEvent"});
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // ntbIntervalValue
            // 
            resources.ApplyResources(this.ntbIntervalValue, "ntbIntervalValue");
            this.ntbIntervalValue.IsFloatingPoint = true;
            this.ntbIntervalValue.IsSigned = false;
            this.ntbIntervalValue.MinText = null;
            this.ntbIntervalValue.Name = "ntbIntervalValue";
            this.ntbIntervalValue.Value = 0;
            this.ntbIntervalValue.NumberChanged += new System.EventHandler(this.ntbIntervalValue_NumberChanged);
            // 
            // cbIntervalType
            // 
            resources.ApplyResources(this.cbIntervalType, "cbIntervalType");
            this.cbIntervalType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbIntervalType.FormattingEnabled = true;
            this.cbIntervalType.Name = "cbIntervalType";
            this.cbIntervalType.SelectedIndexChanged += new System.EventHandler(this.cbIntervalType_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbEnableTask
            // 
            resources.ApplyResources(this.cbEnableTask, "cbEnableTask");
            this.cbEnableTask.Name = "cbEnableTask";
            this.cbEnableTask.UseVisualStyleBackColor = true;
            this.cbEnableTask.CheckedChanged += new System.EventHandler(this.cbEnableTask_CheckedChanged);
            // 
            // TaskUserControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "TaskUserControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.vpMode.ResumeLayout(false);
            this.vpMode.PerformLayout();
            this.gbRemoteMFC.ResumeLayout(false);
            this.gbInterval.ResumeLayout(false);
            this.gbInterval.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private TaskSequenceControl taskControl;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.RadioButton rbtRepeat;
        private System.Windows.Forms.RadioButton rbtSingle;
        private System.Windows.Forms.CheckBox cbEnableTask;
        private System.Windows.Forms.GroupBox gbInterval;
        private System.Windows.Forms.Label label2;
        private NumericTextbox ntbIntervalValue;
        private System.Windows.Forms.ComboBox cbIntervalType;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.RadioButton rbtInterval;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.RadioButton rbtRemoteMfc;
        private ViewerPanel vpMode;
        private System.Windows.Forms.GroupBox gbRemoteMFC;
        private System.Windows.Forms.Button btUploadExternalSequence;
        private System.Windows.Forms.Button btDownloadExternalMfc;
        private System.Windows.Forms.CheckBox ckbRestartTaskOnError;
    }
}
