namespace Solrilor.TransPC.ControlPanel
{
    partial class ScaleDesignerForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScaleDesignerForm));
            this.comboBoxUnit = new System.Windows.Forms.ComboBox();
            this.textBoxFactor = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.textBoxConstant = new System.Windows.Forms.TextBox();
            this.labelPhysInputTitle = new System.Windows.Forms.Label();
            this.labelRange = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.textBoxVoltA = new System.Windows.Forms.TextBox();
            this.textBoxVoltB = new System.Windows.Forms.TextBox();
            this.textBoxPhysA = new System.Windows.Forms.TextBox();
            this.textBoxPhysB = new System.Windows.Forms.TextBox();
            this.labelVa = new System.Windows.Forms.Label();
            this.labelVb = new System.Windows.Forms.Label();
            this.labelPa = new System.Windows.Forms.Label();
            this.labelPb = new System.Windows.Forms.Label();
            this.labelScaleImage = new System.Windows.Forms.Label();
            this.labelVolt = new System.Windows.Forms.Label();
            this.labelPhys = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel5 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxUnit
            // 
            resources.ApplyResources(this.comboBoxUnit, "comboBoxUnit");
            this.comboBoxUnit.Items.AddRange(new object[] {
            resources.GetString("comboBoxUnit.Items")});
            this.comboBoxUnit.Name = "comboBoxUnit";
            this.comboBoxUnit.TextChanged += new System.EventHandler(this.comboBoxUnit_TextChanged);
            this.comboBoxUnit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBoxUnit_KeyDown);
            this.comboBoxUnit.Leave += new System.EventHandler(this.comboBoxUnit_Leave);
            // 
            // textBoxFactor
            // 
            resources.ApplyResources(this.textBoxFactor, "textBoxFactor");
            this.textBoxFactor.Name = "textBoxFactor";
            this.textBoxFactor.TextChanged += new System.EventHandler(this.textBoxFactorConstant_TextChanged);
            this.textBoxFactor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxFactorConstant_KeyPress);
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // textBoxConstant
            // 
            resources.ApplyResources(this.textBoxConstant, "textBoxConstant");
            this.textBoxConstant.Name = "textBoxConstant";
            this.textBoxConstant.TextChanged += new System.EventHandler(this.textBoxFactorConstant_TextChanged);
            this.textBoxConstant.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxFactorConstant_KeyPress);
            // 
            // labelPhysInputTitle
            // 
            resources.ApplyResources(this.labelPhysInputTitle, "labelPhysInputTitle");
            this.labelPhysInputTitle.Name = "labelPhysInputTitle";
            // 
            // labelRange
            // 
            resources.ApplyResources(this.labelRange, "labelRange");
            this.tableLayoutPanel1.SetColumnSpan(this.labelRange, 2);
            this.labelRange.Name = "labelRange";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // buttonOk
            // 
            resources.ApplyResources(this.buttonOk, "buttonOk");
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // textBoxVoltA
            // 
            resources.ApplyResources(this.textBoxVoltA, "textBoxVoltA");
            this.textBoxVoltA.Name = "textBoxVoltA";
            this.textBoxVoltA.TextChanged += new System.EventHandler(this.textBoxAB_TextChanged);
            this.textBoxVoltA.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxAB_KeyPress);
            // 
            // textBoxVoltB
            // 
            resources.ApplyResources(this.textBoxVoltB, "textBoxVoltB");
            this.textBoxVoltB.Name = "textBoxVoltB";
            this.textBoxVoltB.TextChanged += new System.EventHandler(this.textBoxAB_TextChanged);
            this.textBoxVoltB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxAB_KeyPress);
            // 
            // textBoxPhysA
            // 
            resources.ApplyResources(this.textBoxPhysA, "textBoxPhysA");
            this.textBoxPhysA.Name = "textBoxPhysA";
            this.textBoxPhysA.TextChanged += new System.EventHandler(this.textBoxAB_TextChanged);
            this.textBoxPhysA.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxAB_KeyPress);
            // 
            // textBoxPhysB
            // 
            resources.ApplyResources(this.textBoxPhysB, "textBoxPhysB");
            this.textBoxPhysB.Name = "textBoxPhysB";
            this.textBoxPhysB.TextChanged += new System.EventHandler(this.textBoxAB_TextChanged);
            this.textBoxPhysB.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxAB_KeyPress);
            // 
            // labelVa
            // 
            resources.ApplyResources(this.labelVa, "labelVa");
            this.labelVa.Name = "labelVa";
            // 
            // labelVb
            // 
            resources.ApplyResources(this.labelVb, "labelVb");
            this.labelVb.Name = "labelVb";
            // 
            // labelPa
            // 
            resources.ApplyResources(this.labelPa, "labelPa");
            this.labelPa.Name = "labelPa";
            // 
            // labelPb
            // 
            resources.ApplyResources(this.labelPb, "labelPb");
            this.labelPb.Name = "labelPb";
            // 
            // labelScaleImage
            // 
            resources.ApplyResources(this.labelScaleImage, "labelScaleImage");
            this.labelScaleImage.Name = "labelScaleImage";
            this.tableLayoutPanel1.SetRowSpan(this.labelScaleImage, 2);
            // 
            // labelVolt
            // 
            resources.ApplyResources(this.labelVolt, "labelVolt");
            this.labelVolt.Name = "labelVolt";
            // 
            // labelPhys
            // 
            resources.ApplyResources(this.labelPhys, "labelPhys");
            this.labelPhys.Name = "labelPhys";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label17, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelScaleImage, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.labelPhys, 2, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonCancel, 2, 6);
            this.tableLayoutPanel1.Controls.Add(this.label18, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.buttonOk, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.labelVolt, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.labelRange, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.labelPhysInputTitle, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.label19, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.textBoxFactor, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxConstant, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxUnit, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel4, 2, 3);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel5, 2, 4);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.textBoxVoltB, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.labelVa, 1, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.textBoxVoltA, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this.labelVb, 1, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.textBoxPhysB, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.labelPa, 1, 0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // tableLayoutPanel5
            // 
            resources.ApplyResources(this.tableLayoutPanel5, "tableLayoutPanel5");
            this.tableLayoutPanel5.Controls.Add(this.textBoxPhysA, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.labelPb, 1, 0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            // 
            // ScaleDesignerForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ScaleDesignerForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ComboBox comboBoxUnit;
        private System.Windows.Forms.TextBox textBoxFactor;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.TextBox textBoxConstant;
        private System.Windows.Forms.Label labelPhysInputTitle;
        private System.Windows.Forms.Label labelRange;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.TextBox textBoxVoltA;
        private System.Windows.Forms.TextBox textBoxVoltB;
        private System.Windows.Forms.TextBox textBoxPhysA;
        private System.Windows.Forms.TextBox textBoxPhysB;
        private System.Windows.Forms.Label labelVa;
        private System.Windows.Forms.Label labelVb;
        private System.Windows.Forms.Label labelPa;
        private System.Windows.Forms.Label labelPb;
        private System.Windows.Forms.Label labelScaleImage;
        private System.Windows.Forms.Label labelVolt;
        private System.Windows.Forms.Label labelPhys;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel5;
    }
}
