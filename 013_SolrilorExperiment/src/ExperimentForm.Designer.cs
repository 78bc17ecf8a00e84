namespace Solrilor.Experiment
{
  partial class ExperimentForm
  {
    private System.ComponentModel.IContainer components = null;

    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExperimentForm));
      this.label1 = new System.Windows.Forms.Label();
      this.label2 = new System.Windows.Forms.Label();
      this.tfExperimentDescription = new System.Windows.Forms.TextBox();
      this.btOK = new System.Windows.Forms.Button();
      this.btCancel = new System.Windows.Forms.Button();
      this.label3 = new System.Windows.Forms.Label();
      this.tfExperimentName = new System.Windows.Forms.TextBox();
      this.tvDirectory = new C2C.FileSystem.FileSystemTreeView();
      this.cbCopyTpc5 = new System.Windows.Forms.CheckBox();
      this.cbCopyFormulaTpc5 = new System.Windows.Forms.CheckBox();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      this.label1.Name = "label1";
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // tfExperimentDescription
      // 
      resources.ApplyResources(this.tfExperimentDescription, "tfExperimentDescription");
      this.tfExperimentDescription.Name = "tfExperimentDescription";
      this.tfExperimentDescription.TextChanged += new System.EventHandler(this.textBoxDescr_TextChanged);
      // 
      // btOK
      // 
      resources.ApplyResources(this.btOK, "btOK");
      this.btOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.btOK.Name = "btOK";
      this.btOK.UseVisualStyleBackColor = true;
      // 
      // btCancel
      // 
      resources.ApplyResources(this.btCancel, "btCancel");
      this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btCancel.Name = "btCancel";
      this.btCancel.UseVisualStyleBackColor = true;
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // tfExperimentName
      // 
      resources.ApplyResources(this.tfExperimentName, "tfExperimentName");
      this.tfExperimentName.Name = "tfExperimentName";
      this.tfExperimentName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
      this.tfExperimentName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxName_KeyPress);
      // 
      // tvDirectory
      // 
      resources.ApplyResources(this.tvDirectory, "tvDirectory");
      this.tvDirectory.FullRowSelect = true;
      this.tvDirectory.HideSelection = false;
      this.tvDirectory.Name = "tvDirectory";
      this.tvDirectory.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("tvDirectory.Nodes"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("tvDirectory.Nodes1"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("tvDirectory.Nodes2"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("tvDirectory.Nodes3"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("tvDirectory.Nodes4"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("tvDirectory.Nodes5"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("tvDirectory.Nodes6"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("tvDirectory.Nodes7"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("tvDirectory.Nodes8"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("tvDirectory.Nodes9")))});
      this.tvDirectory.ShowFiles = false;
      this.tvDirectory.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvDirectory_BeforeSelect);
      this.tvDirectory.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
      // 
      // cbCopyTpc5
      // 
      resources.ApplyResources(this.cbCopyTpc5, "cbCopyTpc5");
      this.cbCopyTpc5.Checked = true;
      this.cbCopyTpc5.CheckState = System.Windows.Forms.CheckState.Checked;
      this.cbCopyTpc5.Name = "cbCopyTpc5";
      this.cbCopyTpc5.UseVisualStyleBackColor = true;
      // 
      // cbCopyFormulaTpc5
      // 
      resources.ApplyResources(this.cbCopyFormulaTpc5, "cbCopyFormulaTpc5");
      this.cbCopyFormulaTpc5.Name = "cbCopyFormulaTpc5";
      this.cbCopyFormulaTpc5.UseVisualStyleBackColor = true;
      // 
      // ExperimentForm
      // 
      this.AcceptButton = this.btOK;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btCancel;
      this.Controls.Add(this.cbCopyFormulaTpc5);
      this.Controls.Add(this.cbCopyTpc5);
      this.Controls.Add(this.tfExperimentName);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.btCancel);
      this.Controls.Add(this.btOK);
      this.Controls.Add(this.tfExperimentDescription);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.tvDirectory);
      this.Name = "ExperimentForm";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ExperimentForm_FormClosing);
      this.Load += new System.EventHandler(this.ExperimentForm_Load);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private C2C.FileSystem.FileSystemTreeView tvDirectory;
    private System.Windows.Forms.Label label1;
    private System.Windows.Forms.Label label2;
    private System.Windows.Forms.TextBox tfExperimentDescription;
    private System.Windows.Forms.Button btOK;
    private System.Windows.Forms.Button btCancel;
    private System.Windows.Forms.Label label3;
    private System.Windows.Forms.TextBox tfExperimentName;
    private System.Windows.Forms.CheckBox cbCopyTpc5;
    private System.Windows.Forms.CheckBox cbCopyFormulaTpc5;
  }
}
