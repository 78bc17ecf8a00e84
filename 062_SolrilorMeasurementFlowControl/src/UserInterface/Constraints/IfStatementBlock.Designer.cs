namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    partial class IfStatementBlock
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IfStatementBlock));
            this.closeContainer1 = new Solrilor.Controls.Containers.CloseContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.lbIfText = new System.Windows.Forms.Label();
            this.tbFormula = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.closeContainer1.Content.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // closeContainer1
            // 
            this.closeContainer1.Active = false;
            this.closeContainer1.BackColor = System.Drawing.SystemColors.Control;
            this.closeContainer1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            // 
            // closeContainer1.Content
            // 
            this.closeContainer1.Content.BackColor = System.Drawing.SystemColors.Control;
            this.closeContainer1.Content.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.closeContainer1.Content, "closeContainer1.Content");
            this.closeContainer1.Content.Name = "Content";
            resources.ApplyResources(this.closeContainer1, "closeContainer1");
            this.closeContainer1.Manager = null;
            this.closeContainer1.Name = "closeContainer1";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.lbIfText, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tbFormula, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // lbIfText
            // 
            resources.ApplyResources(this.lbIfText, "lbIfText");
            this.lbIfText.Name = "lbIfText";
            // 
            // tbFormula
            // 
            resources.ApplyResources(this.tbFormula, "tbFormula");
            this.tbFormula.Name = "tbFormula";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.tableLayoutPanel1.SetColumnSpan(this.label1, 2);
            this.label1.Name = "label1";
            // 
            // IfStatementBlock
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.closeContainer1);
            this.Name = "IfStatementBlock";
            this.closeContainer1.Content.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private Solrilor.Controls.Containers.CloseContainer closeContainer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Label lbIfText;
        private System.Windows.Forms.TextBox tbFormula;
        private System.Windows.Forms.Label label1;
    }
}
