namespace Solrilor.Experiment
{
    partial class CustomExperimentDialog
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomExperimentDialog));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.lvFiles = new System.Windows.Forms.ListView();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOk = new System.Windows.Forms.Button();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.btBack = new System.Windows.Forms.Button();
            this.tbFullpath = new System.Windows.Forms.TextBox();
            this.btHomeExperiment = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.cbCopyFormulaTpc5 = new System.Windows.Forms.CheckBox();
            this.cbCopyTpc5 = new System.Windows.Forms.CheckBox();
            this.tfExperimentName = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.tfExperimentDescription = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.customTreeView1 = new CustomTreeView();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.splitContainer1, 2);
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.customTreeView1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.lvFiles);
            // 
            // lvFiles
            // 
            resources.ApplyResources(this.lvFiles, "lvFiles");
            this.lvFiles.Name = "lvFiles";
            this.lvFiles.UseCompatibleStateImageBehavior = false;
            this.lvFiles.SelectedIndexChanged += new System.EventHandler(this.lvFiles_SelectedIndexChanged);
            this.lvFiles.DoubleClick += new System.EventHandler(this.lvFiles_DoubleClick);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.panel1, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.splitContainer1, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel2, 0, 2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // panel1
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel1, 2);
            this.panel1.Controls.Add(this.btCancel);
            this.panel1.Controls.Add(this.btOk);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // btCancel
            // 
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // btOk
            // 
            resources.ApplyResources(this.btOk, "btOk");
            this.btOk.Name = "btOk";
            this.btOk.UseVisualStyleBackColor = true;
            this.btOk.Click += new System.EventHandler(this.btOk_Click);
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel2, 2);
            this.tableLayoutPanel2.Controls.Add(this.btBack, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.tbFullpath, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.btHomeExperiment, 2, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // btBack
            // 
            resources.ApplyResources(this.btBack, "btBack");
            this.btBack.Name = "btBack";
            this.btBack.UseVisualStyleBackColor = true;
            this.btBack.Click += new System.EventHandler(this.btBack_Click);
            // 
            // tbFullpath
            // 
            resources.ApplyResources(this.tbFullpath, "tbFullpath");
            this.tbFullpath.Name = "tbFullpath";
            this.tbFullpath.Enter += new System.EventHandler(this.tbFullpath_Enter);
            this.tbFullpath.KeyUp += new System.Windows.Forms.KeyEventHandler(this.tbFullpath_KeyUp);
            this.tbFullpath.Leave += new System.EventHandler(this.tbFullpath_Leave);
            // 
            // btHomeExperiment
            // 
            resources.ApplyResources(this.btHomeExperiment, "btHomeExperiment");
            this.btHomeExperiment.Name = "btHomeExperiment";
            this.btHomeExperiment.UseVisualStyleBackColor = true;
            this.btHomeExperiment.Click += new System.EventHandler(this.btHomeExperiment_Click);
            // 
            // panel2
            // 
            this.tableLayoutPanel1.SetColumnSpan(this.panel2, 2);
            this.panel2.Controls.Add(this.cbCopyFormulaTpc5);
            this.panel2.Controls.Add(this.cbCopyTpc5);
            this.panel2.Controls.Add(this.tfExperimentName);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.tfExperimentDescription);
            this.panel2.Controls.Add(this.label2);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            // 
            // cbCopyFormulaTpc5
            // 
            resources.ApplyResources(this.cbCopyFormulaTpc5, "cbCopyFormulaTpc5");
            this.cbCopyFormulaTpc5.Name = "cbCopyFormulaTpc5";
            this.cbCopyFormulaTpc5.UseVisualStyleBackColor = true;
            // 
            // cbCopyTpc5
            // 
            resources.ApplyResources(this.cbCopyTpc5, "cbCopyTpc5");
            this.cbCopyTpc5.Checked = true;
            this.cbCopyTpc5.CheckState = System.Windows.Forms.CheckState.Checked;
            this.cbCopyTpc5.Name = "cbCopyTpc5";
            this.cbCopyTpc5.UseVisualStyleBackColor = true;
            // 
            // tfExperimentName
            // 
            resources.ApplyResources(this.tfExperimentName, "tfExperimentName");
            this.tfExperimentName.Name = "tfExperimentName";
            this.tfExperimentName.TextChanged += new System.EventHandler(this.textBoxName_TextChanged);
            this.tfExperimentName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxName_KeyPress);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // tfExperimentDescription
            // 
            resources.ApplyResources(this.tfExperimentDescription, "tfExperimentDescription");
            this.tfExperimentDescription.Name = "tfExperimentDescription";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // customTreeView1
            // 
            resources.ApplyResources(this.customTreeView1, "customTreeView1");
            this.customTreeView1.Name = "customTreeView1";
            this.customTreeView1.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes1"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes2"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes3"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes4"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes5"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes6"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes7"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes8"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes9"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes10"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes11"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes12"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes13"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes14"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes15"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes16"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes17"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes18"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes19"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes20"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes21"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes22"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes23"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes24"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes25"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes26"))),
            ((System.Windows.Forms.TreeNode)(resources.GetObject("customTreeView1.Nodes27")))});
            this.customTreeView1.ShowFiles = false;
            this.customTreeView1.BeforeSelect += new System.Windows.Forms.TreeViewCancelEventHandler(this.tvDirectory_BeforeSelect);
            this.customTreeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            this.customTreeView1.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.customTreeView1_NodeMouseClick);
            // 
            // CustomExperimentDialog
            // 
            this.AcceptButton = this.btOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CustomExperimentDialog";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.ListView lvFiles;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOk;
        private CustomTreeView customTreeView1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button btBack;
        private System.Windows.Forms.TextBox tbFullpath;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.CheckBox cbCopyFormulaTpc5;
        private System.Windows.Forms.CheckBox cbCopyTpc5;
        private System.Windows.Forms.TextBox tfExperimentName;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox tfExperimentDescription;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btHomeExperiment;
    }
}
