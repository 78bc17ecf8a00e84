/*
 * Wraps a PrintDocument and a PageSetupDialog around a LayoutDrawing that stores printer name,
 * orientation, paper source and margins. LoadSettings copies those values into the document's
 * default page settings, and ShowPageSetup and PrintWithDialog write user choices back to the
 * element. The PrintPage handler converts the page's margin bounds from hundredths of an inch to
 * millimetres and switches the Graphics to millimetre units. It then asks the element to draw
 * itself in page space and records the page bounds and resolution afterwards. ShowPageSetup and
 * PrintWithDialog dereference DrawingElement without a null check, so it must be set before they
 * are called.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.Drawing.Drawing2D;

using Solrilor.Graph.Layout;
using Solrilor.Graph.Drawing;

namespace Solrilor.Graph.Printing
{
    public class PrintHelper
    {
        private System.Drawing.Printing.PrintDocument _printDocument;
        private System.Windows.Forms.PageSetupDialog _pageSetupDialog;

        /// <summary>
        /// Count of content pages. TotalPages adds _nCoverPages to it.
        /// </summary>
        private int _nPages = 1;
        private LayoutDrawing _drawingElement = null;
        private int _nCoverPages = 0;
        private double _timePerPage;
        private double _totalTime;
        private bool _doPrintCover;
        /// <summary>
        /// Filled in after each printed page from PageSettings.Bounds, which is in hundredths of an
        /// inch.
        /// </summary>
        private RectangleF _lastPageDimension;
        private int _lastResolution;

        private SizeF _originalView;

        public LayoutDrawing DrawingElement
        {
            get { return _drawingElement; }
            set { _drawingElement = value; }
        }

        public System.Drawing.Printing.PrintDocument PrintDocument
        {
            get { return _printDocument; }
        }

        //Original size of the viewport in DisplayRectangle in mm
        public SizeF OriginalSize
        {
            get { return _originalView; }
            set { _originalView = value; }
        }

        public int NumPages
        {
            get { return _nPages; }
            set { _nPages = value; }
        }
        public int TotalPages
        {
            get
            {
                return _nPages + _nCoverPages;
            }
        }
        public double TimePerPage
        {
            get { return _timePerPage; }
            set { _timePerPage = value; }
        }

        public double TotalTime
        {
            get { return _totalTime; }
            set { _totalTime = value; }
        }

        public bool DoPrintCover
        {
            get { return _doPrintCover; }
            set { _doPrintCover = value; }
        }

        public RectangleF LastPageDimensions
        {
            get { return _lastPageDimension; }
            set { _lastPageDimension = value; }
        }

        public int LastResolution
        {
            get { return _lastResolution; }
            set { _lastResolution = value; }
        }

        /// <summary>
        /// Event handlers are attached once here. Every Print call on this document, including
        /// those made by the preview form, routes through PrintPage.
        /// </summary>
        public PrintHelper()
        {
            _printDocument = new PrintDocument();
            _pageSetupDialog = new PageSetupDialog();
            _pageSetupDialog.EnableMetric = true;

            _printDocument.PrintPage += new PrintPageEventHandler(PrintPage);
            _printDocument.QueryPageSettings += new QueryPageSettingsEventHandler(QueryPageSettings);
            _printDocument.BeginPrint += new PrintEventHandler(BeginPrint);


        }

        private void BeginPrint(object sender, PrintEventArgs e)
        {
        }

        private void QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
        }


        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            //1. Finn maks print-area
            //2. Print med rimelig mappingSpacing
            //3. Print mer presis
            RectangleF printArea = e.MarginBounds;
            System.Drawing.Graphics g = e.Graphics;


            float mm2mm = 0.254f; // 1/100 tomme til mm

            // Example: MarginBounds X = 100 becomes 25.4 mm, and a width of 650 becomes 165.1 mm.
            printArea = new RectangleF(printArea.X * mm2mm, printArea.Y * mm2mm, printArea.Width * mm2mm, printArea.Height * mm2mm);


            // On a real printer the Graphics origin sits at the printable-area corner, offset by
            // the hard margins, while in preview it is the page corner. The area is shifted back
            // by the hard margins in that case. Example: 25.4 mm minus a hard margin of 25 (6.35
            // mm) gives 19.05 mm.
            if (!PrintDocument.PrintController.IsPreview)
            {
                printArea.Offset(-e.PageSettings.HardMarginX * mm2mm, -e.PageSettings.HardMarginY * mm2mm);
            }

            // Everything after this line, including the drawing element's output, is in
            // millimetres, matching the converted printArea.
            g.PageUnit = GraphicsUnit.Millimeter;
            if (DrawingElement != null)
            {


                DrawingContext c = new DrawingContext(e); // Poor-mans Drawing context

                c.OriginalSize = OriginalSize;
                Rectangle marginBounds = e.MarginBounds;
                // PrintSize is the margin area's size only, so it stays the same whether or not
                // printArea was shifted for hard margins.
                c.PrintSize = new SizeF(marginBounds.Width * mm2mm, marginBounds.Height * mm2mm);

                DrawingElement.DrawOn(c,printArea, CoordinateSpace.Page);

            }
            // Recorded even when no element is set, so these values always reflect the last page
            // handled.
            _lastPageDimension = e.PageSettings.Bounds;
            _lastResolution = e.PageSettings.PrinterResolution.X;
        }

        private void SetPrinterSettings(PageSettings settings)
        {
            // Reads every value from the element, so the element must already hold the user's
            // printer choice.
            settings.PrinterSettings.PrinterName = _drawingElement.Printername;
            settings.Landscape = _drawingElement.IsLandscape;
            settings.PaperSource = _drawingElement.PrinterPaperSource;
            settings.Margins = _drawingElement.PageMargins;
        }

        public void PrintWithDialog()
        {
            // Allow user to select printer.

            try
            {
                using (PrintDialog printDialog = new PrintDialog())
                {
                    // The dialog edits the document's own PrinterSettings object, so the selected
                    // printer is already applied to the document when it closes.
                    printDialog.PrinterSettings = _printDocument.PrinterSettings;
                    printDialog.UseEXDialog = true;    // Support PrintRange.Selection

                    System.Windows.Forms.DialogResult result = printDialog.ShowDialog();
                    if (result == System.Windows.Forms.DialogResult.OK)
                    {
                        // The name goes to the element first because SetPrinterSettings reads it
                        // back from the element. Reversing these steps would print with the
                        // element's previous printer name.
                        _drawingElement.Printername = printDialog.PrinterSettings.PrinterName;
                        SetPrinterSettings(_printDocument.DefaultPageSettings);
                        _printDocument.Print();
                    }

                }
            }
            catch (InvalidPrinterException)
            {
            }
            catch (Win32Exception)
            {
            }
        }

        /// <summary>
        /// Uses whatever DefaultPageSettings currently hold, which LoadSettings or an earlier
        /// dialog will have set.
        /// </summary>
        public void PrintWithoutDialog()
        {
            try
            {
                _printDocument.Print();
            }
            catch (InvalidPrinterException)
            {
            }
            catch (Win32Exception)
            {
            }
        }

        public void PrintPreview(IWin32Window owner)
        {
            // The preview is modal and the form is disposed when it closes. The document is
            // invalidated first so the preview renders afresh through PrintPage.
            using (PrintPreviewForm f = new PrintPreviewForm(this, _drawingElement))
            {
                f.Document = _printDocument;
                f.InvalidatePrintPreview();


                f.StartPosition = FormStartPosition.CenterParent;
                f.ShowDialog(owner);
            }
        }

        public void LoadSettings()
        {
            PageSettings defaultSettings = _printDocument.DefaultPageSettings;
            try
            {
                // A stored name that no longer matches a valid printer is replaced with null,
                // which makes PrinterSettings fall back to the default printer.
                if (!String.IsNullOrEmpty(_drawingElement.Printername))  // sett printer
                {
                    defaultSettings.PrinterSettings.PrinterName = _drawingElement.Printername;
                    if (!defaultSettings.PrinterSettings.IsValid)
                        defaultSettings.PrinterSettings.PrinterName = null;
                }
                defaultSettings.Landscape = _drawingElement.IsLandscape;

                // Null values from the element leave the document's existing paper source and
                // margins in place.
                if (_drawingElement.PrinterPaperSource != null)
                    defaultSettings.PaperSource = _drawingElement.PrinterPaperSource;

                if (_drawingElement.PageMargins != null)
                    defaultSettings.Margins = _drawingElement.PageMargins;
            }
            catch(Exception)
            {
            }
        }

        public void ShowPageSetup()
        {
            // Allow user to change page setup

            PageSettings defaultSettings = _printDocument.DefaultPageSettings;

            // An invalid printer name is cleared to the default printer before the dialog opens on
            // this document.
            if (!defaultSettings.PrinterSettings.IsValid)
                defaultSettings.PrinterSettings.PrinterName = null;

            _pageSetupDialog.Document = _printDocument;
            if (System.Windows.Forms.DialogResult.OK == _pageSetupDialog.ShowDialog())
            {
                // Values are copied back only on OK. Cancelling leaves the element's stored
                // settings untouched.
                _drawingElement.Printername = defaultSettings.PrinterSettings.PrinterName;
                _drawingElement.IsLandscape = defaultSettings.Landscape;
                _drawingElement.PrinterPaperSource = defaultSettings.PaperSource;
                _drawingElement.PageMargins = defaultSettings.Margins;
            }
        }

    }
}
