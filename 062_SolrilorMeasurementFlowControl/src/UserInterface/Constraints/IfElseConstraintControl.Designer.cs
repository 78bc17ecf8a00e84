namespace Solrilor.MeasurementFlowControl.UserInterface.Constraints
{
    partial class IfElseConstraintControl
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IfElseConstraintControl));
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btAddIfStatement = new System.Windows.Forms.Button();
            this.rflpStatements = new Solrilor.Controls.Containers.ReorderingFlowLayoutPanel();
            this.ckbElseStatement = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.btAddIfStatement, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.rflpStatements, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.ckbElseStatement, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // btAddIfStatement
            // 
            resources.ApplyResources(this.btAddIfStatement, "btAddIfStatement");
            this.btAddIfStatement.Name = "btAddIfStatement";
            this.btAddIfStatement.UseVisualStyleBackColor = true;
            this.btAddIfStatement.Click += new System.EventHandler(this.btAddIfStatement_Click);
            // 
            // rflpStatements
            // 
            this.rflpStatements.AllowDrop = true;
            resources.ApplyResources(this.rflpStatements, "rflpStatements");
            this.rflpStatements.EnableAutomaticStretching = true;
            this.rflpStatements.EnableReordering = false;
            this.rflpStatements.Name = "rflpStatements";
            this.rflpStatements.SelectionColor = System.Drawing.Color.Orange;
            // 
            // ckbElseStatement
            // 
            resources.ApplyResources(this.ckbElseStatement, "ckbElseStatement");
            this.ckbElseStatement.Name = "ckbElseStatement";
            this.ckbElseStatement.UseVisualStyleBackColor = true;
            // 
            // IfElseConstraintControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "IfElseConstraintControl";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button btAddIfStatement;
        private Solrilor.Controls.Containers.ReorderingFlowLayoutPanel rflpStatements;
        private System.Windows.Forms.CheckBox ckbElseStatement;
    }
}
