/*
 * Windows Forms window that shows a PrintPreviewControl under a toolbar for page setup, printing,
 * closing and page navigation. The page navigator is bound to a BindingSource whose item count is
 * kept equal to the page count of the last print run, and whose position selects the first
 * previewed page. The PrintHelper does the actual page setup and printing, and the preview is
 * rendered again after the settings change.
 */
using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Solrilor.Graph.Printing
{
	public class PrintPreviewForm : Form
	{
		private PrintHelper printHelper;
		private Solrilor.Graph.Drawing.DrawingElement _DrawingElement;
		private IContainer components;
        private FlowLayoutPanel flowLayoutPanel1;
        private BindingNavigator pageNavigator;
        private ToolStripLabel lblMaxPages;
        private ToolStripButton btnSettings;
        private ToolStripButton btnPrint;
        private ToolStripButton btnClose;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripLabel lblPage;
        private ToolStripButton btnFirstPage;
        private ToolStripButton btnPreviousPage;
        private ToolStripTextBox txtCurrentPage;
        private ToolStripButton btnNextPage;
        private ToolStripButton btnLastPage;
        private ToolStripSeparator toolStripSeparator2;
        private PrintPreviewControl printPreviewControl;
        private PageSetupDialog pageSetupDialog1;

		public PrintPreviewForm(PrintHelper helper, Solrilor.Graph.Drawing.DrawingElement element)
		{
			InitializeComponent();
			// InitializeComponent must run first because it creates pageNavigator and components;
			// adding the BindingSource to components ties its disposal to the form's.
			pageNavigator.BindingSource = new BindingSource(components);
			pageNavigator.BindingSource.PositionChanged += new EventHandler(OnPageChanged);
			PrintHelper = helper;
            DrawingElement = element;
            printPreviewControl.MouseWheel += new MouseEventHandler(printPreviewControl_MouseWheel);
		}

		private void MyDispose(bool disposing)
		{
			if (disposing)
			{
                printPreviewControl.MouseWheel -= new MouseEventHandler(printPreviewControl_MouseWheel);
                printPreviewControl.Document.EndPrint -= new PrintEventHandler(OnEndPrint);
			}
		}

        public PrintPreviewControl PrintPreviewControl => printPreviewControl;

        public PrintDocument Document
        {
            get => printPreviewControl.Document;
            // Each assignment subscribes OnEndPrint to the new document, so the page count is
            // refreshed whenever that document finishes a preview or print run.
            set
            {
                printPreviewControl.Document = value;

                // dieser event wird NACH dem Drucken aufgerufen
                printPreviewControl.Document.EndPrint += new PrintEventHandler(OnEndPrint);
            }
        }

        public PrintHelper PrintHelper { get => printHelper; set => printHelper = value; }

		public Solrilor.Graph.Drawing.DrawingElement DrawingElement 
        {
            get { return _DrawingElement; }
            set { _DrawingElement = value; }
        }

        #region Events
		private void btnSettings_Click(object sender, EventArgs e)
		{
			// Invalidates the preview afterwards so the pages are rendered again with the new
			// settings.
			printHelper.ShowPageSetup();
			printPreviewControl.InvalidatePreview();
		}

		private void btnPrint_Click(object sender, EventArgs e)
		{			
            printHelper.PrintWithDialog();
		}

		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

        private void chkPrintCover_CheckedChanged(object sender, EventArgs e)
        {
            printPreviewControl.InvalidatePreview();
        }
        #endregion

        #region methods
        public void InvalidatePrintPreview()
        {
            printPreviewControl.InvalidatePreview();
        }

        private void OnPageChanged(object sender, EventArgs e)
        {
            // BindingSource positions start at 0, matching the zero-based StartPage of the
            // preview.
            printPreviewControl.StartPage = pageNavigator.BindingSource.Position;
        }

        private void OnEndPrint(object sender, PrintEventArgs e)
        {

            // Any exception here, for example when no PrintHelper is set, is swallowed so that
            // updating the page count cannot break the print run.
            try
            {
                pageNavigator.BindingSource.DataSource = new byte[printHelper.TotalPages];   // unschöne aber einfache Methode um die Anzahl der Seiten zu aktualisieren
            }
            catch { }
        }

        private void printPreviewControl_MouseWheel(object sender, MouseEventArgs e)
        {
            // A wheel notch has a delta of 120, so each notch changes the zoom by 0.1; a result of
            // zero or below is ignored, so zoom 0.05 scrolled down one notch stays at 0.05.
            double d = printPreviewControl.Zoom + e.Delta / 1200d;
            if (d > 0)
            {
                printPreviewControl.Zoom = d;
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the BindingNavigator's move buttons and position box are bound to the
        /// page buttons, lblMaxPages shows the count through its format text, and those items start
        /// disabled until the navigator has positions.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PrintPreviewForm));
            flowLayoutPanel1 = new FlowLayoutPanel();
            pageNavigator = new BindingNavigator(components);
            lblMaxPages = new ToolStripLabel();
            btnSettings = new ToolStripButton();
            btnPrint = new ToolStripButton();
            btnClose = new ToolStripButton();
            toolStripSeparator1 = new ToolStripSeparator();
            lblPage = new ToolStripLabel();
            btnFirstPage = new ToolStripButton();
            btnPreviousPage = new ToolStripButton();
            txtCurrentPage = new ToolStripTextBox();
            btnNextPage = new ToolStripButton();
            btnLastPage = new ToolStripButton();
            toolStripSeparator2 = new ToolStripSeparator();
            printPreviewControl = new PrintPreviewControl();
            pageSetupDialog1 = new PageSetupDialog();
            flowLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)pageNavigator).BeginInit();
            pageNavigator.SuspendLayout();
            SuspendLayout();
            // 
            // flowLayoutPanel1
            // 
            flowLayoutPanel1.Controls.Add(pageNavigator);
            flowLayoutPanel1.Dock = DockStyle.Top;
            flowLayoutPanel1.Location = new Point(0, 0);
            flowLayoutPanel1.Name = "flowLayoutPanel1";
            flowLayoutPanel1.Size = new Size(1158, 25);
            flowLayoutPanel1.TabIndex = 1;
            // 
            // pageNavigator
            // 
            pageNavigator.AddNewItem = null;
            pageNavigator.CountItem = lblMaxPages;
            pageNavigator.DeleteItem = null;
            pageNavigator.Dock = DockStyle.Fill;
            pageNavigator.GripStyle = ToolStripGripStyle.Hidden;
            pageNavigator.Items.AddRange(new ToolStripItem[] {
                btnSettings,
                btnPrint,
                btnClose,
                toolStripSeparator1,
                lblPage,
                btnFirstPage,
                btnPreviousPage,
                txtCurrentPage,
                lblMaxPages,
                btnNextPage,
                btnLastPage,
                toolStripSeparator2});
            pageNavigator.Location = new Point(0, 0);
            pageNavigator.MoveFirstItem = btnFirstPage;
            pageNavigator.MoveLastItem = btnLastPage;
            pageNavigator.MoveNextItem = btnNextPage;
            pageNavigator.MovePreviousItem = btnPreviousPage;
            pageNavigator.Name = "pageNavigator";
            pageNavigator.PositionItem = txtCurrentPage;
            pageNavigator.RenderMode = ToolStripRenderMode.System;
            pageNavigator.Size = new Size(435, 25);
            pageNavigator.Stretch = true;
            pageNavigator.TabIndex = 6;
            pageNavigator.Text = "bindingNavigator1";
            // 
            // lblMaxPages
            // 
            lblMaxPages.Name = "lblMaxPages";
            lblMaxPages.Size = new Size(35, 22);
            lblMaxPages.Text = "of {0}";
            lblMaxPages.ToolTipText = "Total number of items";
            // 
            // btnSettings
            // 
            btnSettings.Image = (Image)resources.GetObject("btnSettings.Image");
            btnSettings.ImageTransparentColor = Color.Magenta;
            btnSettings.Name = "btnSettings";
            btnSettings.Size = new Size(69, 22);
            btnSettings.Text = "Settings";
            btnSettings.Click += new EventHandler(btnSettings_Click);
            // 
            // btnPrint
            // 
            btnPrint.Image = (Image)resources.GetObject("btnPrint.Image");
            btnPrint.ImageTransparentColor = Color.Magenta;
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new Size(52, 22);
            btnPrint.Text = "Print";
            btnPrint.Click += new EventHandler(btnPrint_Click);
            // 
            // btnClose
            // 
            btnClose.Image = (Image)resources.GetObject("btnClose.Image");
            btnClose.ImageTransparentColor = Color.Magenta;
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(56, 22);
            btnClose.Text = "Close";
            btnClose.Click += new EventHandler(btnClose_Click);
            // 
            // toolStripSeparator1
            // 
            toolStripSeparator1.Name = "toolStripSeparator1";
            toolStripSeparator1.Size = new Size(6, 25);
            // 
            // lblPage
            // 
            lblPage.Name = "lblPage";
            lblPage.Size = new Size(33, 22);
            lblPage.Text = "Page";
            // 
            // btnFirstPage
            // 
            btnFirstPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnFirstPage.Enabled = false;
            btnFirstPage.Image = (Image)resources.GetObject("btnFirstPage.Image");
            btnFirstPage.Name = "btnFirstPage";
            btnFirstPage.RightToLeftAutoMirrorImage = true;
            btnFirstPage.Size = new Size(23, 22);
            btnFirstPage.Text = "Move first";
            // 
            // btnPreviousPage
            // 
            btnPreviousPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnPreviousPage.Enabled = false;
            btnPreviousPage.Image = (Image)resources.GetObject("btnPreviousPage.Image");
            btnPreviousPage.Name = "btnPreviousPage";
            btnPreviousPage.RightToLeftAutoMirrorImage = true;
            btnPreviousPage.Size = new Size(23, 22);
            btnPreviousPage.Text = "Move previous";
            // 
            // txtCurrentPage
            // 
            txtCurrentPage.AccessibleName = "Position";
            txtCurrentPage.AutoSize = false;
            txtCurrentPage.Enabled = false;
            txtCurrentPage.Name = "txtCurrentPage";
            txtCurrentPage.Size = new Size(50, 21);
            txtCurrentPage.Text = "0";
            txtCurrentPage.TextBoxTextAlign = HorizontalAlignment.Right;
            txtCurrentPage.ToolTipText = "Current position";
            // 
            // btnNextPage
            // 
            btnNextPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnNextPage.Enabled = false;
            btnNextPage.Image = (Image)resources.GetObject("btnNextPage.Image");
            btnNextPage.Name = "btnNextPage";
            btnNextPage.RightToLeftAutoMirrorImage = true;
            btnNextPage.Size = new Size(23, 22);
            btnNextPage.Text = "Move next";
            // 
            // btnLastPage
            // 
            btnLastPage.DisplayStyle = ToolStripItemDisplayStyle.Image;
            btnLastPage.Enabled = false;
            btnLastPage.Image = (Image)resources.GetObject("btnLastPage.Image");
            btnLastPage.Name = "btnLastPage";
            btnLastPage.RightToLeftAutoMirrorImage = true;
            btnLastPage.Size = new Size(23, 22);
            btnLastPage.Text = "Move last";
            // 
            // toolStripSeparator2
            // 
            toolStripSeparator2.Name = "toolStripSeparator2";
            toolStripSeparator2.Size = new Size(6, 25);
            // 
            // printPreviewControl
            // 
            printPreviewControl.Dock = DockStyle.Fill;
            printPreviewControl.Location = new Point(0, 25);
            printPreviewControl.Name = "printPreviewControl";
            printPreviewControl.Size = new Size(1158, 375);
            printPreviewControl.TabIndex = 2;
            // 
            // pageSetupDialog1
            // 
            pageSetupDialog1.EnableMetric = true;
            // 
            // PrintPreviewForm
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1158, 400);
            Controls.Add(printPreviewControl);
            Controls.Add(flowLayoutPanel1);
            Name = "PrintPreviewForm";
            Text = "PrintPreviewForm";
            flowLayoutPanel1.ResumeLayout(false);
            flowLayoutPanel1.PerformLayout();
            ((ISupportInitialize)pageNavigator).EndInit();
            pageNavigator.ResumeLayout(false);
            pageNavigator.PerformLayout();
            ResumeLayout(false);
        }
    }
}
