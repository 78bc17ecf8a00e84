using System;

using System.Collections.Generic;

using System.ComponentModel;

using System.Drawing;

using System.Windows.Forms;



using Api2 = Solrilor.TransPC.Devices.Api2;



namespace Solrilor.TransPC.ControlPanel

{

    partial class PhysUnitControl

    {

        #region Component Designer generated code



        /// <summary>

        /// Required method for Designer support - do not modify

        /// the contents of this method with the code editor.

        /// </summary>

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PhysUnitControl));
            this.comboBoxUnit = new System.Windows.Forms.ComboBox();
            this.textBoxPhysFact = new System.Windows.Forms.TextBox();
            this.label17 = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.textBoxPhysConst = new System.Windows.Forms.TextBox();
            this.label20 = new System.Windows.Forms.Label();
            this.labelRange = new System.Windows.Forms.Label();
            this.buttonScale10to1 = new System.Windows.Forms.Button();
            this.buttonScale1to1 = new System.Windows.Forms.Button();
            this.buttonScalDesigner = new System.Windows.Forms.Button();
            this.ConstantZeroWarning = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // comboBoxUnit
            // 
            this.comboBoxUnit.Items.AddRange(new object[] {
            resources.GetString("comboBoxUnit.Items")});
            resources.ApplyResources(this.comboBoxUnit, "comboBoxUnit");
            this.comboBoxUnit.Name = "comboBoxUnit";
            this.comboBoxUnit.SelectedIndexChanged += new System.EventHandler(this.comboBoxUnit_SelectedIndexChanged);
            this.comboBoxUnit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.comboBoxUnit_KeyDown);
            this.comboBoxUnit.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.comboBoxUnit_KeyPress);
            this.comboBoxUnit.Leave += new System.EventHandler(this.comboBoxUnit_Leave);
            // 
            // textBoxPhysFact
            // 
            resources.ApplyResources(this.textBoxPhysFact, "textBoxPhysFact");
            this.textBoxPhysFact.Name = "textBoxPhysFact";
            this.textBoxPhysFact.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxPhysFact_KeyPress);
            this.textBoxPhysFact.Leave += new System.EventHandler(this.textBoxPhysFact_Leave);
            // 
            // label17
            // 
            resources.ApplyResources(this.label17, "label17");
            this.label17.Name = "label17";
            // 
            // label18
            // 
            resources.ApplyResources(this.label18, "label18");
            this.label18.Name = "label18";
            // 
            // label19
            // 
            resources.ApplyResources(this.label19, "label19");
            this.label19.Name = "label19";
            // 
            // textBoxPhysConst
            // 
            resources.ApplyResources(this.textBoxPhysConst, "textBoxPhysConst");
            this.textBoxPhysConst.Name = "textBoxPhysConst";
            this.textBoxPhysConst.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxPhysConst_KeyPress);
            this.textBoxPhysConst.Leave += new System.EventHandler(this.textBoxPhysConst_Leave);
            // 
            // label20
            // 
            resources.ApplyResources(this.label20, "label20");
            this.tableLayoutPanel1.SetColumnSpan(this.label20, 3);
            this.label20.Name = "label20";
            // 
            // labelRange
            // 
            resources.ApplyResources(this.labelRange, "labelRange");
            this.tableLayoutPanel1.SetColumnSpan(this.labelRange, 3);
            this.labelRange.Name = "labelRange";
            // 
            // buttonScale10to1
            // 
            resources.ApplyResources(this.buttonScale10to1, "buttonScale10to1");
            this.buttonScale10to1.Name = "buttonScale10to1";
            this.buttonScale10to1.UseVisualStyleBackColor = true;
            this.buttonScale10to1.Click += new System.EventHandler(this.buttonScale10to1_Click);
            // 
            // buttonScale1to1
            // 
            resources.ApplyResources(this.buttonScale1to1, "buttonScale1to1");
            this.buttonScale1to1.Name = "buttonScale1to1";
            this.buttonScale1to1.UseVisualStyleBackColor = true;
            this.buttonScale1to1.Click += new System.EventHandler(this.buttonScale1to1_Click);
            // 
            // buttonScalDesigner
            // 
            resources.ApplyResources(this.buttonScalDesigner, "buttonScalDesigner");
            this.buttonScalDesigner.Name = "buttonScalDesigner";
            this.buttonScalDesigner.Click += new System.EventHandler(this.buttonScalDesigner_Click);
            // 
            // ConstantZeroWarning
            // 
            resources.ApplyResources(this.ConstantZeroWarning, "ConstantZeroWarning");
            this.ConstantZeroWarning.ForeColor = System.Drawing.Color.Red;
            this.ConstantZeroWarning.Name = "ConstantZeroWarning";
            this.tableLayoutPanel1.SetRowSpan(this.ConstantZeroWarning, 3);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label17, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.ConstantZeroWarning, 4, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxPhysFact, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.buttonScalDesigner, 3, 3);
            this.tableLayoutPanel1.Controls.Add(this.buttonScale10to1, 3, 2);
            this.tableLayoutPanel1.Controls.Add(this.label20, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.buttonScale1to1, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelRange, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.label18, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.comboBoxUnit, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.textBoxPhysConst, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.label19, 2, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // PhysUnitControl
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "PhysUnitControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }



        #endregion



        private System.ComponentModel.Container components = null;

        private System.Windows.Forms.Label ConstantZeroWarning;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

        public System.Windows.Forms.ComboBox comboBoxUnit;

        private System.Windows.Forms.TextBox textBoxPhysFact;

        private System.Windows.Forms.Label label17;

        private System.Windows.Forms.Label label18;

        private System.Windows.Forms.Label label19;

        private System.Windows.Forms.TextBox textBoxPhysConst;

        private System.Windows.Forms.Label label20;

        private System.Windows.Forms.Label labelRange;

        private System.Windows.Forms.Button buttonScale10to1;

        private System.Windows.Forms.Button buttonScale1to1;

        private System.Windows.Forms.Button buttonScalDesigner;



        /// <summary> 

        /// Clean up any resources being used.

        /// </summary>

        protected override void Dispose(bool disposing)
        {

            if (disposing && (components != null))
            {

                components.Dispose();

            }

            base.Dispose(disposing);

        }

    }

}
