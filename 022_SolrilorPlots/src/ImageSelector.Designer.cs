namespace Solrilor.Plots
{
	partial class ImageSelector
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

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageSelector));
            this.btLink = new System.Windows.Forms.Button();
            this.btAddImage = new System.Windows.Forms.Button();
            this.tbHeight = new System.Windows.Forms.TextBox();
            this.tbWidth = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.tbFilepath = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cbCopyPictureToExpr = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btLink
            // 
            resources.ApplyResources(this.btLink, "btLink");
            this.btLink.Name = "btLink";
            this.tableLayoutPanel1.SetRowSpan(this.btLink, 2);
            this.btLink.UseVisualStyleBackColor = true;
            this.btLink.Click += new System.EventHandler(this.button2_Click);
            // 
            // btAddImage
            // 
            resources.ApplyResources(this.btAddImage, "btAddImage");
            this.btAddImage.Name = "btAddImage";
            this.btAddImage.UseVisualStyleBackColor = true;
            this.btAddImage.Click += new System.EventHandler(this.btAddImage_Click);
            // 
            // tbHeight
            // 
            resources.ApplyResources(this.tbHeight, "tbHeight");
            this.tbHeight.Name = "tbHeight";
            this.tbHeight.Leave += new System.EventHandler(this.tbHeight_Leave);
            // 
            // tbWidth
            // 
            resources.ApplyResources(this.tbWidth, "tbWidth");
            this.tbWidth.Name = "tbWidth";
            this.tbWidth.Leave += new System.EventHandler(this.tbWidth_Leave);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // tbFilepath
            // 
            resources.ApplyResources(this.tbFilepath, "tbFilepath");
            this.tbFilepath.Name = "tbFilepath";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cbCopyPictureToExpr
            // 
            resources.ApplyResources(this.cbCopyPictureToExpr, "cbCopyPictureToExpr");
            this.tableLayoutPanel1.SetColumnSpan(this.cbCopyPictureToExpr, 2);
            this.cbCopyPictureToExpr.Name = "cbCopyPictureToExpr";
            this.cbCopyPictureToExpr.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.cbCopyPictureToExpr, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btAddImage, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.btLink, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.tbFilepath, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.button1, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.label3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.label2, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tbHeight, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.tbWidth, 1, 1);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // ImageSelector
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ImageSelector";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

		#endregion

        private System.Windows.Forms.Button btAddImage;
        private System.Windows.Forms.TextBox tbHeight;
        private System.Windows.Forms.TextBox tbWidth;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox tbFilepath;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btLink;
        private System.Windows.Forms.CheckBox cbCopyPictureToExpr;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
    }
}
