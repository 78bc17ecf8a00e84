using Solrilor.Plots.UserInterface;

namespace Solrilor.Plots
{
   public partial class CurveScaler
   {
      private System.ComponentModel.IContainer components;
      private System.Windows.Forms.Button btOK;
      private System.Windows.Forms.Button btCancel;
      private System.Windows.Forms.Label label2;
      private System.Windows.Forms.RadioButton rbNone;
      private System.Windows.Forms.Panel panel1;
      private System.Windows.Forms.TableLayoutPanel tblFormulas;
      private System.Windows.Forms.Panel panel2;
      private System.Windows.Forms.Button dummyButton;
      private System.Windows.Forms.Button btAddFormula;
      private FormulaLine formulaLine1;

      #region Windows Form Designer generated code

      private void InitializeComponent()
      {
         System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CurveScaler));
         this.btOK = new System.Windows.Forms.Button();
         this.btCancel = new System.Windows.Forms.Button();
         this.label2 = new System.Windows.Forms.Label();
         this.rbNone = new System.Windows.Forms.RadioButton();
         this.panel1 = new System.Windows.Forms.Panel();
         this.tblFormulas = new System.Windows.Forms.TableLayoutPanel();
         this.panel2 = new System.Windows.Forms.Panel();
         this.dummyButton = new System.Windows.Forms.Button();
         this.btAddFormula = new System.Windows.Forms.Button();
         this.formulaLine1 = new FormulaLine();
         this.panel1.SuspendLayout();
         this.tblFormulas.SuspendLayout();
         this.panel2.SuspendLayout();
         this.SuspendLayout();
         // 
         // btOK
         // 
         resources.ApplyResources(this.btOK, "btOK");
         this.btOK.Name = "btOK";
         this.btOK.UseVisualStyleBackColor = true;
         this.btOK.Click += new System.EventHandler(this.btOK_Click);
         // 
         // btCancel
         // 
         resources.ApplyResources(this.btCancel, "btCancel");
         this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.btCancel.Name = "btCancel";
         this.btCancel.UseVisualStyleBackColor = true;
         // 
         // label2
         // 
         resources.ApplyResources(this.label2, "label2");
         this.label2.Name = "label2";
         // 
         // rbNone
         // 
         resources.ApplyResources(this.rbNone, "rbNone");
         this.rbNone.Name = "rbNone";
         this.rbNone.TabStop = true;
         this.rbNone.UseVisualStyleBackColor = true;
         this.rbNone.Click += new System.EventHandler(this.line_RadioButtonClick);
         // 
         // panel1
         // 
         resources.ApplyResources(this.panel1, "panel1");
         this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
         this.panel1.Controls.Add(this.tblFormulas);
         this.panel1.Name = "panel1";
         // 
         // tblFormulas
         // 
         resources.ApplyResources(this.tblFormulas, "tblFormulas");
         this.tblFormulas.Controls.Add(this.panel2, 1, 0);
         this.tblFormulas.Controls.Add(this.dummyButton, 0, 1);
         this.tblFormulas.Controls.Add(this.btAddFormula, 0, 2);
         this.tblFormulas.Controls.Add(this.formulaLine1, 1, 1);
         this.tblFormulas.Name = "tblFormulas";
         // 
         // panel2
         // 
         resources.ApplyResources(this.panel2, "panel2");
         this.panel2.Controls.Add(this.rbNone);
         this.panel2.Name = "panel2";
         // 
         // dummyButton
         // 
         resources.ApplyResources(this.dummyButton, "dummyButton");
         this.dummyButton.Name = "dummyButton";
         this.dummyButton.UseVisualStyleBackColor = true;
         // 
         // btAddFormula
         // 
         resources.ApplyResources(this.btAddFormula, "btAddFormula");
         this.btAddFormula.Name = "btAddFormula";
         this.btAddFormula.UseVisualStyleBackColor = true;
         this.btAddFormula.Click += new System.EventHandler(this.btAddFormula_Click);
         // 
         // formulaLine1
         // 
         resources.ApplyResources(this.formulaLine1, "formulaLine1");
         this.formulaLine1.ExternDisplayElements = null;
         this.formulaLine1.Formula = "";
         this.formulaLine1.IsActiveFormula = false;
         this.formulaLine1.Name = "formulaLine1";
         // 
         // CurveScaler
         // 
         this.AcceptButton = this.btOK;
         resources.ApplyResources(this, "$this");
         this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         this.CancelButton = this.btCancel;
         this.Controls.Add(this.panel1);
         this.Controls.Add(this.label2);
         this.Controls.Add(this.btCancel);
         this.Controls.Add(this.btOK);
         this.Name = "CurveScaler";
         this.panel1.ResumeLayout(false);
         this.panel1.PerformLayout();
         this.tblFormulas.ResumeLayout(false);
         this.panel2.ResumeLayout(false);
         this.panel2.PerformLayout();
         this.ResumeLayout(false);
         this.PerformLayout();
      }

      #endregion
   }
}
