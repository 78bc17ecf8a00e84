namespace Solrilor.Controls.Containers
{
    partial class CloseContainer
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Manager = null;
                Content.ControlAdded -= _content_ControlAdded;
                Content.MouseDown -= status_MouseDown;
                this.SizeChanged -= this.CloseContainer_SizeChanged;

                foreach (System.Windows.Forms.Control c in Content.Controls)
                {
                    DeregisterEvents(c);
                }
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Component-Designer generierter Code

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.closePanel = new System.Windows.Forms.Panel();
            this.statusPanel = new ExtendedStatusPanel();
            this.contentPanel1 = new Solrilor.Controls.Containers.ContentPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.closePanel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.statusPanel, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.contentPanel1, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 15F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(262, 127);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // closePanel
            // 
            this.closePanel.AutoSize = true;
            this.closePanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.closePanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.closePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.closePanel.ForeColor = System.Drawing.Color.White;
            this.closePanel.Location = new System.Drawing.Point(0, 0);
            this.closePanel.Margin = new System.Windows.Forms.Padding(0);
            this.closePanel.Name = "closePanel";
            this.closePanel.Size = new System.Drawing.Size(262, 15);
            this.closePanel.TabIndex = 0;
            this.closePanel.Click += new System.EventHandler(this.status_Click);
            this.closePanel.Paint += new System.Windows.Forms.PaintEventHandler(this.status_Paint);
            this.closePanel.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.closePanel_MouseDoubleClick);
            this.closePanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.status_MouseDown);
            this.closePanel.MouseLeave += new System.EventHandler(this.status_MouseLeave);
            this.closePanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.status_MouseMove);
            // 
            // statusPanel
            // 
            this.statusPanel.AutoSize = true;
            this.statusPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.statusPanel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(83)))), ((int)(((byte)(83)))), ((int)(((byte)(83)))));
            this.statusPanel.CloseContainer = null;
            this.statusPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusPanel.Location = new System.Drawing.Point(0, 112);
            this.statusPanel.Margin = new System.Windows.Forms.Padding(0);
            this.statusPanel.Name = "statusPanel";
            this.statusPanel.Size = new System.Drawing.Size(262, 15);
            this.statusPanel.TabIndex = 1;
            this.statusPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.status_MouseDown);
            // 
            // contentPanel1
            // 
            this.contentPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.contentPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentPanel1.Location = new System.Drawing.Point(0, 15);
            this.contentPanel1.Margin = new System.Windows.Forms.Padding(0);
            this.contentPanel1.Name = "contentPanel1";
            this.contentPanel1.Size = new System.Drawing.Size(262, 97);
            this.contentPanel1.TabIndex = 2;
            this.contentPanel1.ControlAdded += new System.Windows.Forms.ControlEventHandler(this._content_ControlAdded);
            this.contentPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.status_MouseDown);
            this.contentPanel1.Resize += new System.EventHandler(this.contentPanel1_Resize);
            // 
            // CloseContainer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CloseContainer";
            this.Size = new System.Drawing.Size(262, 127);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel closePanel;
        private ExtendedStatusPanel statusPanel;
        private ContentPanel contentPanel1;
    }
}
