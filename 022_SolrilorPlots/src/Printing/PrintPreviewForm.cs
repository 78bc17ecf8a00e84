using System;
using System.Drawing.Printing;
using System.Windows.Forms;
using Solrilor.Graph.Drawing;

namespace Solrilor.Plots.Printing
{
    /// <summary>
    /// Print preview of a waveform display: the pages of the print helper's document, with
    /// buttons to print, set up the page, place a logo, choose the printed line thickness and
    /// move through the pages.
    /// </summary>
    public class PrintPreviewForm : Form
    {
        private readonly IExternDisplayElements _externDisplayElements;
        private readonly PrintPreviewControl _preview = new PrintPreviewControl();
        private readonly ToolStripComboBox _thickness = new ToolStripComboBox();
        private readonly ToolStripLabel _pageLabel = new ToolStripLabel();

        public PrintPreviewForm(IExternDisplayElements externDisplayElements)
        {
            _externDisplayElements = externDisplayElements;
            Text = ResUIPlot.PrintPreview;
            Width = 900;
            Height = 700;
            StartPosition = FormStartPosition.CenterParent;

            _preview.Dock = DockStyle.Fill;
            _preview.AutoZoom = true;
            _preview.UseAntiAlias = true;

            ToolStrip tools = new ToolStrip();
            tools.Items.Add(ResUIPlot.Print, null, (s, e) => PrintHelper.PrintWithDialog());
            tools.Items.Add(ResUIPlot.PageSetup, null, (s, e) => { PrintHelper.ShowPageSetup(); InvalidatePrintPreview(); });
            tools.Items.Add(ResUIPlot.Logo, null, (s, e) => ShowLogoSetup());
            tools.Items.Add(new ToolStripSeparator());
            tools.Items.Add("<", null, (s, e) => ShowPage(_preview.StartPage - 1));
            tools.Items.Add(_pageLabel);
            tools.Items.Add(">", null, (s, e) => ShowPage(_preview.StartPage + 1));
            tools.Items.Add(new ToolStripSeparator());
            _thickness.DropDownStyle = ComboBoxStyle.DropDownList;
            _thickness.Items.AddRange(new object[] { AbstractCurve.Thickness.thin, AbstractCurve.Thickness.normal, AbstractCurve.Thickness.thick });
            _thickness.SelectedIndexChanged += (s, e) => PrintLineThickness = (AbstractCurve.Thickness)_thickness.SelectedItem;
            tools.Items.Add(_thickness);
            tools.Items.Add(new ToolStripSeparator());
            tools.Items.Add(ResUIPlot.Close, null, (s, e) => Close());

            Controls.Add(_preview);
            Controls.Add(tools);
        }

        public PrintHelper PrintHelper { get; set; }

        public WaveformDisplay WaveformDisplay { get; set; }

        public string CustomXmlData { get; set; }

        public PrintDocument Document
        {
            get { return _preview.Document; }
            set { _preview.Document = value; }
        }

        /// <summary>
        /// Line thickness of the printed waveforms.
        /// </summary>
        public AbstractCurve.Thickness PrintLineThickness
        {
            get { return _thickness.SelectedItem == null ? AbstractCurve.Thickness.normal : (AbstractCurve.Thickness)_thickness.SelectedItem; }
            set
            {
                if (!value.Equals(_thickness.SelectedItem))
                    _thickness.SelectedItem = value;
                if (WaveformDisplay != null)
                    foreach (TpcWaveformBase wfm in WaveformDisplay.GetWaveforms())
                        wfm.LineWidthPrinting = value;
                InvalidatePrintPreview();
            }
        }

        /// <summary>
        /// Renders the pages anew.
        /// </summary>
        public void InvalidatePrintPreview()
        {
            _preview.InvalidatePreview();
            UpdatePageLabel();
        }

        private void ShowPage(int page)
        {
            int pages = PrintHelper == null ? 1 : Math.Max(1, PrintHelper.TotalPages);
            _preview.StartPage = Math.Max(0, Math.Min(pages - 1, page));
            UpdatePageLabel();
        }

        private void UpdatePageLabel()
        {
            int pages = PrintHelper == null ? 1 : Math.Max(1, PrintHelper.TotalPages);
            _pageLabel.Text = string.Format(ResUIPlot.PageNumbers, _preview.StartPage + 1, pages);
        }

        private void ShowLogoSetup()
        {
            using (LogoSetupDialog dialog = new LogoSetupDialog(this))
            {
                dialog.LogoFilepath = PrintHelper.LogoFilepath;
                dialog.LogoDimensions = PrintHelper.LogoDimensions;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    PrintHelper.LogoFilepath = dialog.LogoFilepath;
                    PrintHelper.LogoDimensions = dialog.LogoDimensions;
                    if (_externDisplayElements != null)
                        _externDisplayElements.PrintingLogoDimensions = dialog.LogoDimensions;
                    InvalidatePrintPreview();
                }
            }
        }
    }
}
