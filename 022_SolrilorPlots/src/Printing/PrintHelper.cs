/*
 * Prints a waveform display through one PrintDocument, whose BeginPrint, QueryPageSettings and
 * PrintPage events are hooked in the constructor. BeginPrint resets the page counters. When the
 * global recording log has data and a cover is wanted, it also flattens the log's attributes and
 * entries into key/value rows. Each PrintPage call then prints either a portrait cover page, which
 * resumes across pages until every row is drawn, or a plot page. A plot page comes from a custom
 * drawing callback, from scalar tables beside the plot, or from a time slice of the current x-axis
 * domain, and gets a logo on top. Printer name, orientation, paper source and margins are read
 * from and written back to the display's ExternDisplayElements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;
using Solrilor.Graph.DataDependency;
using Solrilor.Graph.Drawing;
using Solrilor.Graph.Misc;
using Solrilor.HdfFiles;
using Solrilor.Utils;

namespace Solrilor.Plots.Printing
{
    public class PrintHelper
    {
        private readonly PrintDocument _printDocument;
        private PrintPreviewForm _cachedPrintPreviewForm;
        private readonly PageSetupDialog _pageSetupDialog;
        private WaveformDisplay _waveformDisplay;

        

        /// <summary>
        /// Number of plot pages the x-axis span is split into; the NumPages setter stores 0 as 1.
        /// </summary>
        private int _nPages = 1;
        /// <summary>
        /// Cover pages emitted in the current run; BeginPrint resets it and PrintPage adds one per
        /// cover page.
        /// </summary>
        private int _nCoverPages;
        /// <summary>
        /// X-axis span per plot page; NaN or a value at or below zero makes PrintWithMultiplePages
        /// divide the visible domain evenly by _nPages instead.
        /// </summary>
        private double _timePerPage;
        private double _totalTime;
        /// <summary>
        /// Zero-based index of the next plot page; reset by BeginPrint and again after the last
        /// time-sliced page.
        /// </summary>
        private int _pageNr;
        private bool _doPrintCover;
        /// <summary>
        /// Set once PrintCover reports that all rows are drawn; from then on QueryPageSettings and
        /// PrintPage handle plot pages.
        /// </summary>
        private bool _coverPrintingDone;
        /// <summary>
        /// Rows of key and value; group header rows carry a single space as value.
        /// </summary>
        private List<string[]> _coverEntries;
        /// <summary>
        /// Index of the first cover row not yet drawn, so a cover spanning several pages resumes
        /// where the previous page stopped.
        /// </summary>
        private int _coverEntriesPosition;
        /// <summary>
        /// Number of rows in the attributes group, including its header row; rows at or after this
        /// index belong to the recording log group. Example: 3 attributes give rows 0 to 3 and a
        /// value of 4, so the log header is row 4. With no attributes it stays 0.
        /// </summary>
        private int _logEntriesStart;
        private List<SplitInfo> _splitInfo;
        private string _logoFilepath = null;
        private RectangleF _logoDimension;
        private RectangleF _lastPageDimension;
        private int _lastResolution;

        private SizeF _originalView;//original size of intended drawing
        private bool _printCurrent = false;//determines if current view is printed

        /// <summary>
        /// Owns its own document and page setup dialog and subscribes to the three document events,
        /// so the handlers below run for every print or preview of _printDocument.
        /// </summary>
        public PrintHelper(WaveformDisplay wfd)
        {
            _printDocument = new PrintDocument(); ;
            _pageSetupDialog = new PageSetupDialog();
            _pageSetupDialog.EnableMetric = true;
            _waveformDisplay = wfd;
            _printDocument.PrintPage += PrintPage;
            _printDocument.QueryPageSettings += QueryPageSettings;
            _printDocument.BeginPrint += BeginPrint;
        }

        public WaveformDisplay WaveformDisplay
        {
            get { return _waveformDisplay;}
            set { _waveformDisplay = value; }
        }

        public PrintDocument PrintDocument
        {
            get { return _printDocument; }
        }

        public SizeF OriginalSize
        {
            get { return _originalView; }
            set { _originalView = value; }
        }

        public int NumPages
        {
            get { return _nPages; }
            set
            {
                // An equal value returns before the change event is raised.
                if (value == _nPages) return;
                if (value == 0) value = 1;
                _nPages = value;
                RaisePrinterSettingsChanged();
            }
        }
        public int TotalPages
        {
            // _nCoverPages is only counted while pages print, so before any run this equals
            // NumPages and afterwards it includes the cover pages of the last run.
            get { return NumPages + NumCoverPages; }
        }

        public int NumCoverPages
        {
            get { return _nCoverPages; }
        }

        public double TimePerPage
        {
            get { return _timePerPage; }
            set
            {
                // Raises the change event only for a different value.
                if (value == _timePerPage) return;
                _timePerPage = value;
                RaisePrinterSettingsChanged();
            }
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

        public bool HasCoverData
        {
            get
            {
                // Reads the global log on every call, so the result follows later changes to that
                // log.
                RecordingLog log = GlobalRecordingLogs.GlobalRecordingLogHolder.TheLog;
                return log.RecordingLogAttributes.Count > 0 ||
                       log.RecordingLogEntries.Count > 0;
            }
        }

        public bool HasScalarTables
        {
            get
            {
                // False when no split info was assigned, which PrintPage uses to skip the table
                // layout.
                return (ScalarSplitInfo != null && ScalarSplitInfo.Count > 0);
            }
        }

        public bool IsPreview { get; internal set; }

        public List<SplitInfo> ScalarSplitInfo
        {
            get { return _splitInfo; }
            set { _splitInfo = value; }
        }

        /// <summary>
        /// The filepath for the logo to be printed. Set to null or empty
        /// </summary>
        public string LogoFilepath
        {
            get { return _logoFilepath; }
            set { _logoFilepath = value; }
        }

        public Padding LogoMargin { get; set; }


        public RectangleF LogoDimensions 
        { 
            get
            {
                return _logoDimension;
            }
            set 
            {
                // Also pushes the rectangle into ExternDisplayElements, where LoadSettings reads
                // it back into _logoDimension.
                _logoDimension = value;
                _waveformDisplay.ExternDisplayElements.PrintingLogoDimensions = value;
            }
        }
        /// <summary>
        /// Gets the dimensions of the last printed page
        /// </summary>
        public RectangleF LastPageDimensions
        {
            get { return _lastPageDimension; }
            set { _lastPageDimension = value; }
        }

        /// <summary>
        /// Gets the resolution (DPI) of the last printed page
        /// </summary>
        public int LastResolution
        {
            get { return _lastResolution; }
            set { _lastResolution = value; }
        }

        /// <summary>
        /// Invoked at the end of BeginPrint, after the counters and cover rows are prepared.
        /// </summary>
        public Action BeginPrintCustom { get; set; }

        /// <summary>
        /// When set, replaces the built-in plot drawing in PrintPage; it receives the cached
        /// preview form (null outside PrintPreview), a GDI context and the page bounds in
        /// millimeters.
        /// </summary>
        public Action<PrintPreviewForm, Solrilor.Interfaces.Gdi.GdiDrawingContext, RectangleF> DoCustomDrawing { get; set; }

        /// <summary>
        /// Called by PrintPreview after the form is filled and rendered once, just before it is
        /// shown.
        /// </summary>
        public Action<PrintPreviewForm> ConfigureDialog { get; set; }

        /// <summary>
        /// Handed to the preview form before it opens and read back from it after it closes.
        /// </summary>
        public string CustomXmlData { get; set; }

        #region Events

        public event EventHandler PrinterSettingsChanged;

        protected void RaisePrinterSettingsChanged()
        {
            // Copying the delegate to a local before the null check keeps an unsubscribe between
            // check and call from invoking null.
            var ev = PrinterSettingsChanged;
            if (ev != null)
            {
                ev(this, EventArgs.Empty);
            }
        }
        

        #endregion

        private void BeginPrint(object sender, PrintEventArgs e)
        {
            // Every run, preview or print, starts from page zero with no cover pages counted.
            _pageNr = 0;
            _nCoverPages = 0;
            _coverPrintingDone = false;
            if (HasCoverData && _doPrintCover)
            {
                var log = GlobalRecordingLogs.GlobalRecordingLogHolder.TheLog;
                // Rows are rebuilt per run so a preview followed by a print shows the log as it is
                // at that moment.
                _coverEntries = new List<string[]>();
                _coverEntriesPosition = 0;
                _logEntriesStart = 0;
                if (log.RecordingLogAttributes.Count > 0)
                {
                    // Counts the header row too, so _logEntriesStart ends up pointing at the first
                    // row after the attributes group.
                    _logEntriesStart++;
                    _coverEntries.Add(new[] {"Attributes", " "});
                    foreach (var attrib in log.RecordingLogAttributes)
                    {
                        _logEntriesStart++;
                        _coverEntries.Add(new[] {attrib.Name, attrib.Text});
                    }
                }
                if (log.RecordingLogEntries.Count > 0)
                {
                    _coverEntries.Add(new[] {"RecordingLog", " "});
                    foreach (var logentry in log.RecordingLogEntries)
                    {
                        _coverEntries.Add(new[] {logentry.Time.ToString(), logentry.Text});
                    }
                }
            }
            // Runs even when no cover is printed.
            if (BeginPrintCustom != null)
                BeginPrintCustom();
        }

        private void QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
        {
            // QueryPageSettings is raised before each PrintPage, so the flag still reflects the
            // previous page: cover pages are forced to portrait until PrintCover reports
            // completion.
            if (HasCoverData && _doPrintCover && !_coverPrintingDone)
            {
                e.PageSettings.Landscape = false;
                return;
            }
            // Plot pages go back to the orientation chosen in the default page settings.
            e.PageSettings.Landscape = _printDocument.DefaultPageSettings.Landscape;
        }

        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            var g = e.Graphics;
            // All drawing below works in millimeters, which is why bounds are converted from
            // hundredths of an inch.
            g.PageUnit = GraphicsUnit.Millimeter;

            if (HasCoverData && _doPrintCover && !_coverPrintingDone)
            {
                // HasMorePages is always set here because at least one plot page follows the last
                // cover page.
                _nCoverPages++;
                _coverPrintingDone = PrintCover(e);
                e.HasMorePages = true;
                return;
            }

            // Preview and real printing use different origins, so the preview flag decides whether
            // hard margins are subtracted.
            RectangleF printerbounds = CalculatePrinterBounds(e.MarginBounds, e.PageSettings,
                _printDocument.PrintController.IsPreview);

            if (DoCustomDrawing != null)
            {
                // The callback counts pages itself: with NumPages 3 the run ends after the third
                // call, when _pageNr reaches 3.
                var gdc = new Solrilor.Interfaces.Gdi.GdiDrawingContext(e.Graphics, 1f, true, IsPreview);
                DoCustomDrawing(_cachedPrintPreviewForm, gdc, printerbounds);
                _pageNr++;
                e.HasMorePages = (NumPages != _pageNr);
                
            }
            else
            if (HasScalarTables && !_printCurrent)
                PrintWithScalarTables(e, printerbounds);
            else
                PrintWithMultiplePages(e, printerbounds);
            // The logo goes on every plot page; cover pages return early and get none.
            PrintLogo(e);
            // Records the page size and horizontal DPI of the page just drawn for callers reading
            // LastPageDimensions and LastResolution.
            _lastPageDimension = e.PageSettings.Bounds;
            _lastResolution = e.PageSettings.PrinterResolution.X;
        }

        public RectangleF CalculatePrinterBounds(Rectangle marginBounds, PageSettings pageSettings, bool isPreview)
        {
            //hundredths of an inch to millimeters: 0.01 in is 0.254 mm
            const float inscale = 0.254F;
            // Margin bounds are in hundredths of an inch; a margin of 100 becomes 25.4 mm.
            float x = marginBounds.X * inscale;
            float y = marginBounds.Y * inscale;
            float width = marginBounds.Width * inscale;
            float height = marginBounds.Height * inscale;
            RectangleF printerbounds = new RectangleF(x, y, width, height);
            // On a real printer the Graphics origin is the corner of the printable area, not of
            // the paper, so the hard margins are subtracted to land the margins in the same place
            // as in the preview.
            if (!isPreview)
                printerbounds.Offset(-pageSettings.HardMarginX * inscale, -pageSettings.HardMarginY * inscale);
            return printerbounds;
        }

        public void PrintWithDialog()
        {
            PrintWithDialog(false);
        }

        public void PrintWithDialog(bool printCurrent)
        {
			try
			{
				using (var printDialog = new PrintDialog())
				{
					// The dialog shares the document's PrinterSettings object, so the printer
					// picked in the dialog applies directly to _printDocument.
					printDialog.PrinterSettings = _printDocument.PrinterSettings;
					printDialog.UseEXDialog = true;
					DialogResult dr = printDialog.ShowDialog();
					if (dr == DialogResult.OK)
					{
						// Storing the chosen name first makes SetPrinterSettings below write back
						// that same printer along with the saved orientation, paper source and
						// margins.
						_waveformDisplay.ExternDisplayElements.PrinterName = printDialog.PrinterSettings.PrinterName;
						SetPrinterSettings(_printDocument.PrinterSettings.DefaultPageSettings);
						// The current-view path reads the visible x domain and sets _printCurrent
						// before printing.
						if (printCurrent)
							PrintCurrentWithoutDialog();
						else
							_printDocument.Print();
					}
				}
			}
			catch (InvalidPrinterException ex)
			{
				// Errors are only shown in a message box; nothing is rethrown.
				Solrilor.Utils.Win32.Dialog.MsgBox.Show(_waveformDisplay, ex.Message, ResUIPlot.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			catch (Win32Exception winex)
			{
				Solrilor.Utils.Win32.Dialog.MsgBox.Show(_waveformDisplay, winex.Message, ResUIPlot.Error, MessageBoxButtons.OK,
					MessageBoxIcon.Stop);
			}
			catch (Exception ex)
			{
				Solrilor.Utils.Win32.Dialog.MsgBox.Show(_waveformDisplay, ex.Message, ResUIPlot.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}

        private void SetPrinterSettings(PageSettings settings)
        {
            //Set settings saved in ExternDisplayElements
            settings.PrinterSettings.PrinterName = _waveformDisplay.ExternDisplayElements.PrinterName;
            // Copies the saved display settings onto the given page settings.
            settings.Landscape = _waveformDisplay.ExternDisplayElements.PrinterLandscape;
            settings.PaperSource = _waveformDisplay.ExternDisplayElements.PrinterPaperSource;
            settings.Margins = _waveformDisplay.ExternDisplayElements.PageMargins;
        }

        public void PrintWithoutDialog()
        {
            try
            {
                _printDocument.Print();
			}
			catch (InvalidPrinterException ex)
			{
				Solrilor.Utils.Win32.Dialog.MsgBox.Show(_waveformDisplay, ex.Message, ResUIPlot.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			catch (Win32Exception winex)
			{
				Solrilor.Utils.Win32.Dialog.MsgBox.Show(_waveformDisplay, winex.Message, ResUIPlot.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			catch (Exception ex)
			{
				Solrilor.Utils.Win32.Dialog.MsgBox.Show(_waveformDisplay, ex.Message, ResUIPlot.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
        }

		public void PrintCurrentWithoutDialog()
		{
			// Takes the visible x-axis range of the main drawing as the span to print.
			Interval<double> xDomain = _waveformDisplay.MainDrawingBase.XAxisDomainValueHolder.Value;
			PrintCurrentWithoutDialog(xDomain.First, xDomain.Last);
		}

        public void PrintCurrentWithoutDialog(double min, double max)
        {
            try
            {
                // The flag makes the next plot page a single page of the current view;
                // PrintWithMultiplePages clears it again.
                _printCurrent = true;
                _printDocument.Print();
			}
			catch (InvalidPrinterException ex)
			{
				Solrilor.Utils.Win32.Dialog.MsgBox.Show(_waveformDisplay, ex.Message, ResUIPlot.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			catch (Win32Exception winex)
			{
				Solrilor.Utils.Win32.Dialog.MsgBox.Show(_waveformDisplay, winex.Message, ResUIPlot.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			catch (Exception ex)
			{
				Solrilor.Utils.Win32.Dialog.MsgBox.Show(_waveformDisplay, ex.Message, ResUIPlot.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
        }

        public void PrintPreview()
        {
            try
            {
                using (PrintPreviewForm printPreviewForm = new PrintPreviewForm(_waveformDisplay.ExternDisplayElements))
                {
                    // Cached so PrintPage can pass the open form to DoCustomDrawing; cleared after
                    // the dialog closes.
                    _cachedPrintPreviewForm = printPreviewForm;
                    printPreviewForm.CustomXmlData = CustomXmlData;
                    printPreviewForm.Document = _printDocument;
                    printPreviewForm.PrintHelper = this;
                    // Set through the form's reference, which is this instance.
                    printPreviewForm.PrintHelper.IsPreview = true;
                    // Table layout is recomputed from the display's split settings on each
                    // preview.
                    printPreviewForm.PrintHelper.ScalarSplitInfo = TablePrintDialog.GetSplitInfo(_waveformDisplay.SplitSaveInfo);
                    printPreviewForm.WaveformDisplay = _waveformDisplay;

                    List<TpcWaveformBase> waveforms = _waveformDisplay.GetWaveforms();
                    if (waveforms.Count > 0)
                    {
                        // The preview's line thickness comes from the first waveform, or normal
                        // when there are none.
                        printPreviewForm.PrintLineThickness = waveforms[0].LineWidthPrinting;
                    }
                    else
                    {
                        printPreviewForm.PrintLineThickness = AbstractCurve.Thickness.normal;
                    }

                    // Renders the preview once before ConfigureDialog runs and the form is shown.
                    printPreviewForm.InvalidatePrintPreview();

                    if (ConfigureDialog != null)
                        ConfigureDialog(printPreviewForm);

                    printPreviewForm.ShowDialog();
                    // Reads the form's custom data back so later prints and previews reuse it.
                    CustomXmlData = printPreviewForm.CustomXmlData;
                    _cachedPrintPreviewForm = null;
                }
			}
			catch (Exception ex)
			{
				Solrilor.Utils.Win32.Dialog.MsgBox.Show(_waveformDisplay, ex.Message, ResUIPlot.Error, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
        }

        public void LoadSettings()
        {
            PageSettings settings = _printDocument.DefaultPageSettings;
            try
            {
                // An empty saved name leaves the current printer untouched.
                if (!string.IsNullOrEmpty(_waveformDisplay.ExternDisplayElements.PrinterName))
                {
                    settings.PrinterSettings.PrinterName = _waveformDisplay.ExternDisplayElements.PrinterName;
                    // An unknown printer name is replaced by null, which selects the system
                    // default printer.
                    if (!settings.PrinterSettings.IsValid)
                    {
                        settings.PrinterSettings.PrinterName = null;
                    }
                }
                // Orientation is applied unconditionally; paper source and margins only when
                // saved.
                settings.Landscape = _waveformDisplay.ExternDisplayElements.PrinterLandscape;
                if (_waveformDisplay.ExternDisplayElements.PrinterPaperSource != null)
                {
                    settings.PaperSource = _waveformDisplay.ExternDisplayElements.PrinterPaperSource;
                }
                if (_waveformDisplay.ExternDisplayElements.PageMargins != null)
                {
                    settings.Margins = _waveformDisplay.ExternDisplayElements.PageMargins;
                }

                RectangleF dimensions = _waveformDisplay.ExternDisplayElements.PrintingLogoDimensions;
                // Restores the logo rectangle without going through LogoDimensions, so nothing is
                // pushed back to ExternDisplayElements.
                _logoDimension = _waveformDisplay.ExternDisplayElements.PrintingLogoDimensions;
            }
            //In case Margins or PaperSource is null
            catch (Exception) { }
            }

        public void ShowPageSetup()
        {
            PageSettings settings  = _printDocument.DefaultPageSettings;
            // An invalid printer is reset to the default before the dialog opens.
            if (!settings.PrinterSettings.IsValid)
            {
                settings.PrinterSettings.PrinterName = null; 
            }
            // The dialog edits this PageSettings object in place, so after OK the values read from
            // settings are the ones the user chose.
            _pageSetupDialog.PageSettings = settings; 
            _pageSetupDialog.PrinterSettings = _printDocument.PrinterSettings;
            if (DialogResult.OK == _pageSetupDialog.ShowDialog(_waveformDisplay))
            {
                _waveformDisplay.ExternDisplayElements.PrinterName = settings.PrinterSettings.PrinterName;
                _waveformDisplay.ExternDisplayElements.PrinterLandscape = settings.Landscape;
                _waveformDisplay.ExternDisplayElements.PrinterPaperSource = settings.PaperSource;
                _waveformDisplay.ExternDisplayElements.PageMargins = settings.Margins;

                // Only a confirmed dialog saves the values and raises the change event.
                RaisePrinterSettingsChanged();
            }
        }
        #region Printing methods

        /// <summary>
        /// Handles the printing of the cover-sheet
        /// </summary>
        /// <returns>true if done. false if PrintHelper has more printing to do</returns>
		private bool PrintCover(PrintPageEventArgs e)
        {
            var rect = e.MarginBounds;
            var g = e.Graphics;
            // Same hundredths-of-inch to millimeter conversion as CalculatePrinterBounds, without
            // the hard-margin offset.
            var printBounds = new RectangleF(rect.X * 0.254f, rect.Y * 0.254f, rect.Width * 0.254f, rect.Height * 0.254f);
            // The graphics state is saved and restored in finally so the unit change here does not
            // leak into later drawing on the page.
            var gs = g.Save();
            g.PageUnit = GraphicsUnit.Millimeter;

            try
            {
                using (Font titleFont = new Font("Arial", 12, FontStyle.Bold),
                            elementFont = new Font("Arial", 10, FontStyle.Regular),
                            attributeFont = new Font("Arial", 10, FontStyle.Bold))
                using (Brush plainText = new SolidBrush(Color.Black))
                {
                    string header = _waveformDisplay.Title;
                    if (!string.IsNullOrEmpty(header))
                    {
                        // The display title takes a 10 mm band at the top of every cover page, and
                        // the row area shrinks by that amount.
                        RectangleF headerBounds = new RectangleF(printBounds.X, printBounds.Y, printBounds.Width, 10);
                        printBounds.Y = headerBounds.Bottom;
                        printBounds.Height -= 10;//Cutting away space reserved for headers

                        var text = new StringFormat();
                        text.Alignment = StringAlignment.Center;
                        text.LineAlignment = StringAlignment.Center;

                        g.DrawText(header, titleFont, plainText, headerBounds, text);
                    }

                    float x = printBounds.X;
                    // Rows start 10 mm above the remaining area; a group header adds 15 mm first.
                    // Example: with the title band the area starts at 35 mm, so y is 25 and the
                    // first header is drawn at 40.
                    float y = printBounds.Top - 10;
                    float attribMaxWidth = 0;
                    // Measures every attribute row, header included, and adds 5 mm to get the x
                    // position of the attribute value column.
                    for (int i = 0; i < _logEntriesStart; i++)
                    {
                        float width = g.MeasureText(_coverEntries[i][0], elementFont).Width + 5;
                        if (width > attribMaxWidth)
                            attribMaxWidth = width;
                    }
                    for (int i = _coverEntriesPosition; i < _coverEntries.Count; i++)
                    {
                        string key = _coverEntries[i][0];
                        string value = _coverEntries[i][1];

                        SizeF keysize = g.MeasureText(key, elementFont);
                        SizeF valuesize = g.MeasureText(value, elementFont);

                        // A row that no longer fits ends the page with false, leaving
                        // _coverEntriesPosition on this row for the next page.
                        if (y + Math.Max(keysize.Height, valuesize.Height) > printBounds.Bottom)
                            return false;

                        // Group headers are rows 0 and _logEntriesStart; both are 0 when there are
                        // no attributes.
                        if (i == 0 || i == _logEntriesStart)
                        {
                            y += 15; //Marginspace between groups
                            // Needs room for the header's 1.5-line advance plus one row, so a
                            // header is not left alone at the bottom of a page.
                            if (y + keysize.Height * 2.5f > printBounds.Bottom)
                                return false;
                            g.DrawText(key, attributeFont, plainText, 0, y);
                            y += keysize.Height * 1.5f;
                        }
                        else
                        {
                            RectangleF indentedArea = new RectangleF(new PointF(0, y), valuesize);
                            // Attribute values line up in one column, while log values sit 7.5 mm
                            // after their own time key.
                            indentedArea.X = i < _logEntriesStart ? attribMaxWidth : keysize.Width + 7.5f;

                            g.DrawText(key, elementFont, plainText, 0, y);
                            g.DrawText(value, elementFont, plainText, indentedArea);

                            y += valuesize.Height + 0.5f;
                        }
                        // Advances only after a row is drawn, so a row rejected above is retried
                        // on the next page.
                        _coverEntriesPosition = i + 1;
                    }
                }
            }
            finally
            {
                g.Restore(gs);
            }
            // True means every row is drawn and PrintPage moves on to plot pages.
            return true;
        }


		private void PrintWithMultiplePages(PrintPageEventArgs e, RectangleF bounds)
		{
            //Single page printout of what is currently on screen
            if (_printCurrent)
            {
                // Clearing the flag first limits the current-view mode to this one page.
                _printCurrent = false;
                
                string title = _waveformDisplay.Title;
                Interval<double> xDomain = _waveformDisplay.MainDrawingBase.XAxisDomainValueHolder.Value;
                bool wasWhite = _waveformDisplay.MainDrawingBase.WhiteBackground;
                // The background is forced white only while printing and then set back to the
                // on-screen value.
                _waveformDisplay.MainDrawingBase.WhiteBackground = true;
                _waveformDisplay.MainDrawingBase.PrintSection(e, bounds, OriginalSize, xDomain.First, xDomain.Last, title,
                _printDocument.PrintController.IsPreview, 0, 1);
                _waveformDisplay.MainDrawingBase.WhiteBackground = wasWhite;
                e.HasMorePages = false;
                // A single page ends the run and resets the page index.
                _pageNr = 0;

                return;
            }

			Interval<double> domain = _waveformDisplay.MainDrawingBase.XAxisDomainValueHolder.Value;

			double timePerPage;
			if (Double.IsNaN(_timePerPage) || _timePerPage <= 0)
			{
				// Example: domain 0 to 60 over 3 pages gives 20 per page, and page index 1 prints
				// 20 to 40.
				timePerPage = (domain.Last - domain.First)/_nPages;
			}
			else
			{
				// An explicit span is used as is: 10 per page over 3 pages prints 0 to 30 whatever
				// the visible domain is.
				timePerPage = _timePerPage;
			}

			string header = _waveformDisplay.Title;
			bool white = _waveformDisplay.MainDrawingBase.WhiteBackground;
			_waveformDisplay.MainDrawingBase.WhiteBackground = true;
			_waveformDisplay.MainDrawingBase.PrintSection(e, bounds, OriginalSize,
				domain.First + _pageNr*timePerPage, domain.First + (_pageNr + 1)*timePerPage, header,
				_printDocument.PrintController.IsPreview, _pageNr, _nPages);
			_waveformDisplay.MainDrawingBase.WhiteBackground = white;

			_pageNr++;
			// The last slice stops the run and resets _pageNr so the next run starts at the first
			// slice.
			if (_pageNr >= _nPages)
			{
				e.HasMorePages = false;
				_pageNr = 0;
			}
			else
				e.HasMorePages = true;
		}

        private void PrintWithScalarTables(PrintPageEventArgs e, RectangleF bounds)
        {
            Graphics g = e.Graphics;
            g.PageUnit = GraphicsUnit.Millimeter;
            // A 2-pixel line width converted to millimeters for the frames.
            var pensize = new Utils.GDI.UnitScalar(2, Utils.GDI.Unit.PIXEL).Convert(Utils.GDI.Unit.MILLIMETER);
            using(Pen blackLinePen = new Pen(Color.Black, pensize))
            using(Brush plainText = new SolidBrush(Color.Black))
            using(Font titleFont = new Font("Arial", 12, FontStyle.Bold))
            {
                // draw title
                string header = _waveformDisplay.Title;
                if (!string.IsNullOrEmpty(header))
                {
                    // Reserve space at top equal to one line. Then cut away that space
                    var headerBounds = new RectangleF(bounds.X, bounds.Y, bounds.Width, g.MeasureText("Ag", titleFont).Height*1.25f);

                    // The title band is 1.25 times a line of the title font, and the remaining
                    // area shrinks by that height.
                    bounds.Y = headerBounds.Bottom;
                    bounds.Height -= headerBounds.Height;

                    var text = new StringFormat();
                    text.Alignment = StringAlignment.Center;
                    text.LineAlignment = StringAlignment.Center;

                    g.DrawText(header, titleFont, plainText, headerBounds, text);
                }

                var tableAlignment = new StringFormat();
                tableAlignment.Alignment = StringAlignment.Center;
                tableAlignment.LineAlignment = StringAlignment.Center;

                // draw scalar tables
                foreach (var info in ScalarSplitInfo)
                {
                    var tableBounds = new RectangleF();
                    // Tables are looked up by name; a name with no matching table is skipped.
                    var table = _waveformDisplay.ExternDisplayElements.GetScalarTableByName(info.TableName);
                    if (table != null)
                    {
                        var size = new Utils.GDI.UnitSize(table.CurrentSizeOnScreen.Width, table.CurrentSizeOnScreen.Height, Utils.GDI.Unit.PIXEL);
                        // Split carves the table's area off the given side of the bounds and
                        // returns the rest, so each table and finally the plot get what is left.
                        // The on-screen pixel size is converted to millimeters at screen DPI.
                        SplitInfo.Split(bounds, info.Side, out bounds, out tableBounds, size.Convert(Utils.GDI.DIP.ScreenDpi, Utils.GDI.Unit.MILLIMETER));
                        Solrilor.Interfaces.Gdi.GdiDrawingContext gdc = new Solrilor.Interfaces.Gdi.GdiDrawingContext(e.Graphics, 1f, _printCurrent, false);
                        table.DrawOn(gdc, tableBounds);
                        g.DrawRectangle(blackLinePen, tableBounds.X, tableBounds.Y, tableBounds.Width, tableBounds.Height);
                    }
                }

                // The plot fills whatever area remains after all tables are placed, and is framed
                // like the tables.
                DrawingContext context = new DrawingContext(e);
                context.OriginalSize = OriginalSize;
                context.PrintSize = new SizeF(bounds.Width, bounds.Height);
                bool white = _waveformDisplay.MainDrawingBase.WhiteBackground;
                _waveformDisplay.MainDrawingBase.WhiteBackground = true;
                _waveformDisplay.MainDrawingBase.PrintOn(context, bounds, CoordinateSpace.Page);
                _waveformDisplay.MainDrawingBase.WhiteBackground = white;
                g.DrawRectangle(blackLinePen, bounds.X, bounds.Y, bounds.Width, bounds.Height);
            }
        }

        private void PrintLogo(PrintPageEventArgs e)
        {
            // No path or a missing file prints no logo and raises no error.
            if (string.IsNullOrEmpty(LogoFilepath) || !System.IO.File.Exists(LogoFilepath))
                return;

            float width = e.PageSettings.Bounds.Width;
            float height = e.PageSettings.Bounds.Height;

            float scale = 1.0F;
            // The image is loaded and disposed on every page.
            using (Image logo = Image.FromFile(LogoFilepath))
            {
                // Drawn at the stored logo rectangle in the Graphics' current page units.
                e.Graphics.DrawImage(logo, _logoDimension.X*scale, _logoDimension.Y*scale, _logoDimension.Width*scale, _logoDimension.Height*scale);
            }
        }
        #endregion
    }
}
