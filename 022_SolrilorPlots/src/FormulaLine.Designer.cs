using System.ComponentModel;
namespace Solrilor.Plots
{
    partial class FormulaLine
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormulaLine));
            this.rbFormula = new System.Windows.Forms.RadioButton();
            this.tbFormula = new System.Windows.Forms.TextBox();
            this.errorProvider1 = new System.Windows.Forms.ErrorProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
            this.SuspendLayout();
            // 
            // rbFormula
            // 
            resources.ApplyResources(this.rbFormula, "rbFormula");
            this.rbFormula.Name = "rbFormula";
            this.rbFormula.TabStop = true;
            this.rbFormula.UseVisualStyleBackColor = true;
            this.rbFormula.Click += new System.EventHandler(this.rbFormula_Click);
            // 
            // tbFormula
            // 
            resources.ApplyResources(this.tbFormula, "tbFormula");
            this.tbFormula.Name = "tbFormula";
            // 
            // errorProvider1
            // 
            this.errorProvider1.ContainerControl = this;
            // 
            // FormulaLine
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tbFormula);
            this.Controls.Add(this.rbFormula);
            this.Name = "FormulaLine";
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton rbFormula;
        private System.Windows.Forms.TextBox tbFormula;
        private System.Windows.Forms.ErrorProvider errorProvider1;
    }
}
