using System;
using System.Drawing;
using System.Drawing.Printing;
using Solrilor.Interfaces.Gdi;
using System.Windows.Forms;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.Documentation.Design
{
    /// <summary>
    /// Prints the pages of a PaperView one per PrintPage event, keeping its own page cursor that
    /// Print resets to zero before each job.
    /// </summary>
    public class PrinterWrapper
    {
        private PaperView _paperView;
        private PrintDocument _document;
        private PageSetupDialog _pageSetupDialog;
        private int _currentPage;

        public PrinterWrapper(PaperView paperView)
        {
            // The handlers are wired once here, so every print job shares the same _currentPage
            // cursor.
            PrintDocument = new PrintDocument();
            PrintDocument.PrintPage += new PrintPageEventHandler(PrintPage);
            PrintDocument.QueryPageSettings += new QueryPageSettingsEventHandler(QueryPageSettings);
            PrintDocument.BeginPrint +=new PrintEventHandler(BeginPrint);

            _pageSetupDialog = new PageSetupDialog();
            _pageSetupDialog.EnableMetric = true;
            _paperView = paperView;
        }

        public PrintDocument PrintDocument
        {
            get { return _document; }
            private set { _document = value; }
        }

        public PageSetupDialog PageSetupDialog
        {
            get { return _pageSetupDialog; }
        }

        public event EventHandler PrinterSettingsChanged;

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            // we don't have anything to print
            if (_paperView.PaperControls.Count == 0)
                return;

            // set the pageUnit 
            // Margin bounds and PaperSize is given in display units (100th of inch)
            // set PageUnit to Millimeter to convert the measures
            e.Graphics.PageUnit = GraphicsUnit.Millimeter;

            // Millimeter
            float posUnit = 0.254f;

            // outer bounds on paper
            float x = e.MarginBounds.X * posUnit;
            // MarginBounds is in hundredths of an inch and 0.254 converts to millimetres, e.g. a
            // 100 unit margin becomes 25.4 mm.
            float y = e.MarginBounds.Y * posUnit;
            float width = e.MarginBounds.Width * posUnit;
            float height = e.MarginBounds.Height * posUnit;
            RectangleF bounds = new RectangleF(x, y, width, height);
            // The graphics origin already sits at the printable area, so the hard margins are
            // subtracted to keep the content at the requested margins.
            bounds.Offset(-e.PageSettings.HardMarginX * posUnit, -e.PageSettings.HardMarginY * posUnit);

            // get next paperPage
            PaperControl active = _paperView.PaperControls[_currentPage];

            // draw template and controls
            GdiDrawingContext dc = new GdiDrawingContext(e.Graphics, 1f, true, false, active.GridDpiWithoutZoom);
            // The drawing context is built per page because each page can have its own grid dpi.
            active.ContentPanel.DrawOn(dc, bounds);

            // if there are more pages 
            if (_currentPage < (_paperView.PaperControls.Count - 1))
            {
                // The cursor advances only while pages remain, so after the last page it stays on
                // the last index until ResetPrinter runs.
                _currentPage++;
                e.HasMorePages = true;
            }
        }

        /// <summary>
        /// Runs before each PrintPage and reads the same _currentPage, which lets the orientation
        /// change page by page.
        /// </summary>
        private void QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            // we don't have anything to print
            if (_paperView.PaperControls.Count == 0)
                return;

            // get the next page setting
            PaperControl control = _paperView.PaperControls[_currentPage];
            // Only orientation is taken from the page; paper size and margins keep the document
            // defaults.
            e.PageSettings.Landscape = control.Landscape;
        }

        private void BeginPrint(object sender, PrintEventArgs e)
        {
        }

        protected void RaisePrinterSettingsChanged()
        {
            if (PrinterSettingsChanged != null)
            {
                PrinterSettingsChanged(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// shows a pageSetupDialog
        /// </summary>
        public void ShowPageSetup()
        {
            // These are the live default settings of the document, so changes made in the dialog
            // apply to later print jobs.
            PageSettings pageSettings = PrintDocument.DefaultPageSettings;

            if (!pageSettings.PrinterSettings.IsValid)
            {
                // An invalid stored printer name is cleared, which falls back to the default
                // printer before the dialog opens.
                pageSettings.PrinterSettings.PrinterName = null;
            }

            // set the pagesettings and printerSettings
            _pageSetupDialog.PageSettings = pageSettings;
            _pageSetupDialog.PrinterSettings = PrintDocument.PrinterSettings;

            // Listeners hear about changes only when the dialog is confirmed with OK.
            if (DialogResult.OK == _pageSetupDialog.ShowDialog())
            {
                RaisePrinterSettingsChanged();
            }
        }

        /// <summary>
        /// shows the printDialog and prints the template if OK is pressed in the dialog
        /// </summary>
        public void PrintWithDialog()
        {
            // Any failure, including one from Print, is swallowed, so the caller gets no sign that
            // printing failed.
            try
            {
                using (PrintDialog dlg = new PrintDialog())
                {
                    dlg.PrinterSettings = PrintDocument.PrinterSettings;
                    dlg.UseEXDialog = true;

                    DialogResult result = DlgBox.ShowDialog(dlg);
                    if (result == DialogResult.OK)
                    {
                        Print();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// sets the printer to the first page
        /// </summary>
        public void ResetPrinter()
        {
            _currentPage = 0;
        }

        /// <summary>
        /// prints the template
        /// </summary>
        public void Print()
        {
            // The cursor must be reset before Print, otherwise a second job would start on the
            // page where the last one stopped.
            try
            {
                ResetPrinter();
                PrintDocument.Print();
            }
            catch (Exception)
            {
            }
        }
    }
}
