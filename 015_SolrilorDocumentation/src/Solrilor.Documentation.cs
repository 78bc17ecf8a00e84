/*
 * Connects the designer's paper to the host interfaces that plots and scalar tables call.
 * ExternDisplayElements and ExternScalarElements each hold a PaperView and an optional inner host
 * object. Settings and formula work go to the inner host when one is present; otherwise each
 * getter returns a fixed default. Display lookups walk the PaperView's pages, then each page's
 * ContentPanel.ResizableItems, and test each item's ChildControl. PaperItem and PaperObjectItem
 * wrap a page and a placed element for list binding, and re-raise page-number and identifier
 * changes as a PropertyChanged for DisplayText. PaperObjectItem can also delete its element or
 * pull it back inside the paper margins.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Globalization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Resources;
using System.Threading;

using Solrilor.Utils;
using Solrilor.Controls;
using Solrilor.Documentation;
using Solrilor.Documentation.Design;
using Solrilor.Documentation.Elements;
using Solrilor.Documentation.ResizingComponents;
using Solrilor.DataSources;
using Solrilor.Plots;
using Solrilor.ScalarTables;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.TransPC.Devices;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.TransPC.Devices.UserInterface;

namespace Solrilor.Documentation
{
    /// <summary>
    /// Members that depend on _externDisplayElements check it for null on each call, so this
    /// adapter still works with no inner host. Printer and paper-wide members read from the
    /// PaperView instead.
    /// </summary>
    public class ExternDisplayElements : Solrilor.Plots.IExternDisplayElements
    {
        /// <summary>
        /// Source of pages, scalar tables, printer settings and the service locator. The display
        /// lookups dereference it without a null check.
        /// </summary>
        private PaperView _paperView;
        /// <summary>
        /// Optional inner host. When it is null, getters return built-in defaults and setters do
        /// nothing, except the default text item font and color, which fall back to local fields.
        /// </summary>
        private IExternDisplayElements _externDisplayElements;

        /// <summary>
        /// Used only while there is no inner host. The DefaultTextItemFont setter replaces it in
        /// that case, so an assigned font is returned by the next read.
        /// </summary>
        private FontDescription _defaultTextItemFont = new FontDescription("Arial", 12);
        private ColorDescription _defaultTextItemColor = new ColorDescription();

        /// <summary>
        /// Both arguments are stored as given. externDisplayElements may be null, but paperView is
        /// needed by every lookup that walks pages.
        /// </summary>
        public ExternDisplayElements(PaperView paperView, IExternDisplayElements externDisplayElements)
        {
            _paperView = paperView;
            _externDisplayElements = externDisplayElements;
        }

        public Solrilor.Plots.UserInterface.MnemonicData MnemonicData
        {
            get
            {
                // Null when there is no inner host, so callers must handle a missing mnemonic set.
                return _externDisplayElements == null ? null : _externDisplayElements.MnemonicData;
            }
        }

        public PaperView PaperView
        {
            get { return _paperView; }
        }

        public int[] TraceColors
        {
            get { return _externDisplayElements == null ? null : _externDisplayElements.TraceColors; }
            // Without an inner host the assigned colors are discarded and the getter keeps
            // returning null.
            set { if (_externDisplayElements != null) _externDisplayElements.TraceColors = value; }
        }

        public bool UseVectorSnapshot
        {
            get { return _externDisplayElements == null ? true : _externDisplayElements.UseVectorSnapshot; }
        }

        public int ARGBBackColor
        {
            // Colors are returned as packed ARGB integers. The defaults are a black background and
            // a gray grid.
            get { return _externDisplayElements == null ? Color.Black.ToArgb() : _externDisplayElements.ARGBBackColor; }
        }

        public int ARGBGridColor
        {
            get { return _externDisplayElements == null ? Color.Gray.ToArgb() : _externDisplayElements.ARGBGridColor; }
        }

        public bool MinorGrid
        {
            get { return _externDisplayElements == null ? true : _externDisplayElements.MinorGrid; }
        }

        public bool ExactCrosshairPositionForCursors
        {
            get { return _externDisplayElements == null ? true : _externDisplayElements.ExactCrosshairPositionForCursors; }
        }

        public int MaxBlocksInactive
        {
            // Without an inner host, both the active and the inactive block limits default to 50.
            get { return _externDisplayElements == null ? 50 : _externDisplayElements.MaxBlocksInactive; }
        }

        public int MaxBlocksActive
        {
            get { return _externDisplayElements == null ? 50 : _externDisplayElements.MaxBlocksActive; }
        }

        public bool InputColorChooser_EnableFileColors
        {
            get { return (_externDisplayElements == null ? false : _externDisplayElements.InputColorChooser_EnableFileColors); }
        }

        public bool ShowDataRefreshPause
        {
            get { return (_externDisplayElements == null ? false : _externDisplayElements.ShowDataRefreshPause); }
        }

        public int DataRefreshPause
        {
            // A default pause of 50 is returned even though ShowDataRefreshPause defaults to
            // false.
            get { return (_externDisplayElements == null ? 50 : _externDisplayElements.DataRefreshPause); }
        }

        public bool ShowBlocksInPlot
        {
            get { return (_externDisplayElements == null ? false : _externDisplayElements.ShowBlocksInPlot); }
        }

        public bool InvertedZoom
        {
            get { return (_externDisplayElements == null ? false : _externDisplayElements.InvertedZoom); }
        }

        public bool InvertedScroll
        {
            get { return (_externDisplayElements == null ? false : _externDisplayElements.InvertedScroll); }
        }

        /// <summary>
        /// Returns all ScalarTables of the PaperView.
        /// </summary>
        public IEnumerable<Solrilor.Plots.IGenericScalarTable> ScalarTables
        {
            get
            {
                // Always answered by the PaperView, never by the inner host, so the paper's tables
                // are listed even when no host is attached.
                return _paperView.GetAllScalarTables();
            }
        }


        public RectangleF PrintingLogoDimensions
        {
            // This setter and those of the following printer members discard the value. The
            // getters report no logo area, and null for paper source, margins and the
            // time-per-page string.
            get { return RectangleF.Empty;}
            set { }
        }

        public string PrinterName
        {
            // Name and orientation are read from the paper's own print document, not from the
            // inner host.
            get { return PaperView.Printer.PrintDocument.PrinterSettings.PrinterName; }
            set { }
        }

        public bool PrinterLandscape
        {
            get { return PaperView.Printer.PrintDocument.PrinterSettings.DefaultPageSettings.Landscape; }
            set { }
        }

        public System.Drawing.Printing.PaperSource PrinterPaperSource
        {
            get { return null; }
            set { }
        }

        public System.Drawing.Printing.Margins PageMargins
        {
            get { return null; }
            set { }
        }

        public string PrinterTimePerPageString
        {
            get { return null; }
            set { }
        }


        public int FormulaEditor_NumberOfDigits
        {
            // The getter defaults to 5 digits. The setter reaches only the inner host, so without
            // one the getter keeps returning 5.
            get { return (_externDisplayElements == null ? 5 : _externDisplayElements.FormulaEditor_NumberOfDigits); }
            set
            {
                if (_externDisplayElements != null)
                {
                    _externDisplayElements.FormulaEditor_NumberOfDigits = value;
                }
            }
        }

        public Utils.NumberFormattingMode FormulaEditor_ScalarValueFormat
        {
            get { return (_externDisplayElements == null ? NumberFormattingMode.RegularFixedPoint : _externDisplayElements.FormulaEditor_ScalarValueFormat); }
            set
            {
                if (_externDisplayElements != null)
                {
                    _externDisplayElements.FormulaEditor_ScalarValueFormat = value;                    
                }
            }
        }

        public bool FormulaEditor_ShowUnit
        {
            get { return (_externDisplayElements == null ? true : _externDisplayElements.FormulaEditor_ShowUnit); }
            set
            {
                if (_externDisplayElements != null)
                {
                    _externDisplayElements.FormulaEditor_ShowUnit = value;
                }
            }
        }

        public SynchronizationContext MainGuiSyncCtx
        {
            // The fallback is the context of whichever thread reads the property. It is null on a
            // thread that has no context installed.
            get { return (_externDisplayElements == null ? SynchronizationContext.Current : _externDisplayElements.MainGuiSyncCtx); }
        }


        public System.Globalization.CultureInfo GetCurrentCulture
        {
            // Without an inner host, a new English culture object is created on every read.
            get { return (_externDisplayElements == null ? new System.Globalization.CultureInfo("en") : _externDisplayElements.GetCurrentCulture); }
        }


        public bool UseVectorGraphics
        {
            get { return (_externDisplayElements == null ? true : _externDisplayElements.UseVectorGraphics); }
        }


        public bool UseWhiteBackground
        {
            get { return (_externDisplayElements == null ? true : _externDisplayElements.UseWhiteBackground); }
        }

        public bool ShowMarkerPositions
        {
            get { return (_externDisplayElements == null ? true : _externDisplayElements.ShowMarkerPositions); }
        }


        public bool CursorLettersInStatusbar
        {
            get { return (_externDisplayElements == null ? true : _externDisplayElements.CursorLettersInStatusbar); }
        }


        public bool MoreCurveDetails
        {
            get { return (_externDisplayElements == null ? false : _externDisplayElements.MoreCurveDetails); }
            set 
            {
                if (_externDisplayElements != null)
                {
                    _externDisplayElements.MoreCurveDetails = value;
                }
            }
        }

        public double MaxFFTBlocklength
        {
            // Defaults to 10.0. Assigned values are forwarded only when an inner host exists.
            get { return (_externDisplayElements == null ? 10.0 : _externDisplayElements.MaxFFTBlocklength); }
            set 
            {
                if (_externDisplayElements != null)
                {
                    _externDisplayElements.MaxFFTBlocklength = value;
                }
            }
        }

        public FontDescription RecordingLogFont
        {
            // The fallback font (Arial, 8 points) is created anew on each read, unlike the cached
            // default text item font.
            get { return (_externDisplayElements == null ? new FontDescription("Arial", 8) : _externDisplayElements.RecordingLogFont); }
        }

        public bool RecordingLogVertically
        {
            get { return (_externDisplayElements == null ? false : _externDisplayElements.RecordingLogVertically); }
        }

        public bool RecordingLogBottom
        {
            get { return (_externDisplayElements == null ? true : _externDisplayElements.RecordingLogBottom); }
        }

        public bool RecordingLogAdaptToBiggest
        {
            get { return (_externDisplayElements == null ? false : _externDisplayElements.RecordingLogAdaptToBiggest); }
        }

        public bool RecordingLogCenterText
        {
            get { return (_externDisplayElements == null ? false : _externDisplayElements.RecordingLogCenterText); }
        }
        
        public FontDescription DefaultTextItemFont
        {
            // The getter and setter use the same location: the inner host if present, otherwise
            // the local field. A set value is therefore what the next get returns.
            get { return (_externDisplayElements == null ? _defaultTextItemFont : _externDisplayElements.DefaultTextItemFont); }
            set 
            {
                if (_externDisplayElements != null) _externDisplayElements.DefaultTextItemFont = value;
                else _defaultTextItemFont = value;
            }
        }

        public ColorDescription DefaultTextItemColor
        {
            // Routed the same way as DefaultTextItemFont. The local fallback starts as a
            // default-constructed ColorDescription.
            get { return (_externDisplayElements == null ? _defaultTextItemColor : _externDisplayElements.DefaultTextItemColor); }
            set
            {
                if (_externDisplayElements != null) _externDisplayElements.DefaultTextItemColor = value;
                else _defaultTextItemColor = value;
            }
        }

        public bool DeactivateAutoScrollWhenZooming
        {
            get { return (_externDisplayElements == null ? false : _externDisplayElements.DeactivateAutoScrollWhenZooming); }
        }

        /// <summary>
        /// Event fired whenever a Waveform with its supplementary components has been renamed.
        /// </summary>
        public event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayRenamed;

        /// <summary>
        /// Event fired whenever a Waveform with its supplementary components has been deleted.
        /// </summary>
        public event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayDeleted;

        /// <summary>
        /// Event fired whenever the printer settings have been changed.
        /// </summary>
        public event EventHandler PrinterSettingsChanged;

        /// <summary>
        /// Get all waveforms of the paper
        /// </summary>
        /// <param name="withSlaves">specifies if slaves are requested, too. false is default</param>
        /// <returns></returns>
        public IEnumerable<TpcWaveformBase> GetAllWaveforms(bool withSlaves)
        {
            // Lazily flattens the waveforms of each display. withSlaves is passed to
            // GetAllWaveformDisplays, so false skips displays that are not in Normal mode.
            foreach (var display in GetAllWaveformDisplays(withSlaves))
            {
                foreach (var wf in display.GetWaveforms())
                {
                    yield return wf;
                }
            }
        }




        /// <summary>
        /// This method is called whenever the log entries have to update as the sFrame has been exchanged.
        /// </summary>
        public void UpdateLogEntries()
        {
            if (_externDisplayElements != null)
            {
                // Nothing happens when there is no inner host.
                _externDisplayElements.UpdateLogEntries();
            }
        }



        /// <summary>
        /// Returns a WaveformDisplay title.
        /// </summary>
        /// <param name="display"></param>
        /// <returns></returns>
        public string GetPlotTitle(Plots.WaveformDisplay display)
        {
            // Goes from the display to its ResizableSelection to its ResizableInfo through the
            // ElementInfoContainer service, and returns the element's Identifier. This can differ
            // from the display's Title, which GetWaveformDisplayByName compares against.
            ElementInfoContainer infoContainer = (ElementInfoContainer)PaperView.ServiceLocator.GetService(typeof(ElementInfoContainer));
            ResizableSelection sel = infoContainer.GetResizableSelection(display);
            ResizableInfo info = infoContainer.GetResizableInfo(sel);
            return info.Identifier;
        }


        bool IExternDisplayElements.SetPlotTitle(Plots.WaveformDisplay display, string title)
        {
            // Uses the same lookup chain as GetPlotTitle, writes the title into the element's
            // Identifier, and returns true once the assignment is done.
            ElementInfoContainer infoContainer = (ElementInfoContainer)PaperView.ServiceLocator.GetService(typeof(ElementInfoContainer));
            ResizableSelection sel = infoContainer.GetResizableSelection(display);
            ResizableInfo info = infoContainer.GetResizableInfo(sel);
            info.Identifier = title;

            return true;
        }

        /// <summary>
        /// Returns plots open in the paper, which are in the supplied mode. First index is the mode index.
        /// </summary>
        public IEnumerable<Plots.WaveformDisplay> GetWaveformDisplays(Plots.WaveformDisplay.WfmSlaveMode[] modes, System.Windows.Forms.Control control)
        {
            //Generates a list of all WaveformDisplays.
            foreach (Design.PaperControl c in PaperView.PaperControls)
                foreach (ResizableSelection item in c.ContentPanel.ResizableItems)
                {
                    // Type test on the hosted control; items that hold other controls are skipped.
                    if (item.ChildControl is WaveformDisplay)
                    {
                        Plots.WaveformDisplay display = (Plots.WaveformDisplay)item.ChildControl;
                        // Each entry in modes is compared separately, so a display is yielded once
                        // per matching entry, and twice if the same mode is listed twice.
                        foreach (Plots.WaveformDisplay.WfmSlaveMode mode in modes) 
                        {
                            if (display.Mode == mode) yield return display;
                        }
                    }
                }
        }

        /// <summary>
        /// Returns all Waveform displays.
        /// slaves: should the Slaves be handed over?
        /// </summary>
        public IEnumerable<WaveformDisplay> GetAllWaveformDisplays(bool slaves)
        {
            //Generates a list of all WaveformDisplays.
            foreach (PaperControl c in PaperView.PaperControls)
                foreach (ResizableSelection item in c.ContentPanel.ResizableItems)
                {
                    if (item.ChildControl is WaveformDisplay)
                    {
                        WaveformDisplay display = (WaveformDisplay)item.ChildControl;
                        // With slaves set to true, every display is yielded. Otherwise only
                        // displays in Normal mode are yielded.
                        if (slaves)
                        {
                            yield return display;
                        }
                        else
                        {
                            if(display.Mode == WaveformDisplay.WfmSlaveMode.Normal) yield return display;
                        }
                    }
                }
        }

        /// <summary>
        /// Returns a WaveformDisplay via its name. The title is checked. Returns null, if that name doesn't exist.
        /// </summary>
        public WaveformDisplay GetWaveformDisplayByName(string name)
        {
            // Searches pages in order, and items within each page in order. Returns the first
            // display whose Title equals name under ordinal, case-sensitive comparison.
            foreach (PaperControl c in PaperView.PaperControls)
                foreach (ResizableSelection item in c.ContentPanel.ResizableItems)
                {
                    if (item.ChildControl is Plots.WaveformDisplay)
                    {
                        Plots.WaveformDisplay display = (Plots.WaveformDisplay)item.ChildControl;
                        if (display.Title.Equals(name))
                        {
                            return display;
                        }
                    }
                }
            // Reached when no page holds a display with that title.
            return null;
        }


        /// <summary>
        /// Returns a list of strings, all an identifier of an associated tab page (the tagpage).
        /// This only makes sense in the FrontPanelDesigner and here just an empty list will be returned.
        /// </summary>
        /// <param name="display"></param>
        /// <returns></returns>
        public List<string> GetAllAssociatedTabPages(Plots.WaveformDisplay display)
        {
            // A new empty list is returned on each call, so callers may modify it freely.
            return new List<string>();
        }


        /// <summary>
        /// Returns a IGenericScalarTable via its name. Returns null, if that name doesn't exist.
        /// </summary>
        public IGenericScalarTable GetScalarTableByName(string name)
        {
            // Delegated to the PaperView regardless of the inner host.
            return _paperView.GetScalarTableByName(name);
        }

        /// <summary>
        /// Resets averaged curves
        /// </summary>
        public void ResetAveraging()
        {
            if (_externDisplayElements != null)
            {
                _externDisplayElements.ResetAveraging();
            }
        }

        /// <summary>
        /// Takes a snapshot and returns the Btzitmap. 
        /// </summary>
        /// <param name="filepathOrWindow">filepath if not yet existing, EmptyString "" or null for the whole waveform display or a for a floating graph FigureName</param>
        /// <returns>The bitmap, which is largest in display or if its a float, the fitting floating object.</returns>
        public System.Drawing.Image TakeSnapshot(string filepathOrWindow)
        {
            if (_externDisplayElements != null)
            {
                // Without an inner host, no snapshot is taken and null is returned, so callers
                // must handle null.
                return _externDisplayElements.TakeSnapshot(filepathOrWindow);
            }
            return null;
        }

        /// <summary>
        /// Takes a snapshot and returns the Btzitmap. 
        /// </summary>
        /// <param name="filepathOrWindow">filepath if not yet existing, EmptyString "" or null for the whole waveform display or a for a floating graph FigureName</param>
        /// <returns>The bitmap, which is largest in display or if its a float, the fitting floating object.</returns>
        public System.Drawing.Image TakeSnapshot(string filepathOrWindow, int width, int height)
        {
            if (_externDisplayElements != null)
            {
                // Same null fallback as the single-argument overload. Width and height are passed
                // through unchanged.
                return _externDisplayElements.TakeSnapshot(filepathOrWindow, width, height);
            }
            return null;
        }

        public int PointsToPixel(double points)
        {
            // A Graphics for the desktop window (handle zero) supplies the screen's horizontal
            // DPI.
            Graphics g = Graphics.FromHwnd(IntPtr.Zero);
            // One point is 1/72 inch, so pixels = DPI × points / 72, truncated toward zero. At 96
            // DPI, 12 pt gives 16 px, and 10 pt gives 13.33, which becomes 13.
            int res = (int)(g.DpiX * points / 72);
            // Disposed right after the DPI is read, which releases the screen device context.
            g.Dispose();
            return res;
        }

        public double[] ScaleValues(string formula, double[] data)
        {
            if (_externDisplayElements != null)
            {
                // Formula evaluation happens only in the inner host. Without one, each ScaleValues
                // overload returns null, not the unscaled input.
                return _externDisplayElements.ScaleValues(formula, data);
            }
            return null;
        }

        public double[] ScaleValues(object parsedFormula, double[] data)
        {
            if (_externDisplayElements != null)
            {
                return _externDisplayElements.ScaleValues(parsedFormula, data);
            }
            return null;
        }

        public VirtualArray<double> ScaleValues(object parsedFormula, VirtualArray<double> data)
        {
            if (_externDisplayElements != null)
            {
                return _externDisplayElements.ScaleValues(parsedFormula, data);
            }
            return null;
        }

        public object GetParserObjectFromFormula(string formula, out string name, out string unit)
        {
            if (_externDisplayElements != null)
            {
                // Out parameters must be assigned on every path, so the fallback sets both to
                // empty strings and returns no parser object.
                return _externDisplayElements.GetParserObjectFromFormula(formula, out name, out unit);
            }
            name = "";
            unit = "";
            return null;
        }


        public Dictionary<string, VariableWrapper> GetVariableValues(string replaceTxt)
        {
            // Uses "<" and ">" as the default placeholder delimiters.
            return GetVariableValues(replaceTxt, "<", ">");
        }

        public Dictionary<string, VariableWrapper> GetVariableValues(string replaceTxt, string openTag, string closeTag)
        {
            if (_externDisplayElements != null)
            {
                return _externDisplayElements.GetVariableValues(replaceTxt, openTag, closeTag);
            }
            // The fallback is an empty dictionary rather than null, so callers can enumerate the
            // result without a check.
            return new Dictionary<string, VariableWrapper>();
        }

        public string SetVariableValues(Dictionary<string, VariableWrapper> variables, string replaceTxt, bool showUnit)
        {
            return SetVariableValues(variables, replaceTxt, showUnit, "<", ">");
        }

        public string SetVariableValues(Dictionary<string, VariableWrapper> variables, string replaceTxt, bool showUnit, string openTag, string closeTag)
        {
            if (_externDisplayElements != null)
            {
                return _externDisplayElements.SetVariableValues(variables, replaceTxt, showUnit, openTag, closeTag);
            }
            // Without an inner host, the text is returned unchanged with no placeholders replaced.
            return replaceTxt;
        }

        public TimeValueData ScaleValues(object parsedFormula, double T0, double dt, double[] data)
        {
            if (_externDisplayElements != null)
            {
                // Passes the start time T0 and the sample interval dt along with the samples.
                return _externDisplayElements.ScaleValues(parsedFormula, T0, dt, data);
            }
            return null;
        }


        public void  CreateNewWaveformDisplay(WaveformDisplay source, string[] files)
        {
        }
    }

    /// <summary>
    /// Scalar-table counterpart of ExternDisplayElements. It uses the same optional inner host and
    /// null-checked forwarding.
    /// </summary>
    public class ExternScalarElements : Solrilor.ScalarTables.IExternScalarTableElements
    {
        IExternScalarTableElements _externElements;
        PaperView _paperView;
        /// <summary>
        /// Fallback font returned while there is no inner host. A single instance is shared across
        /// all reads.
        /// </summary>
        private Font _font = new Font("Arial", 10);
       
        public ExternScalarElements(PaperView paperView, IExternScalarTableElements externElements)
        {
            // externElements may be null. paperView is needed by both display lookups.
            _paperView = paperView;
            _externElements = externElements;
        }

        public PaperView PaperView
        {
            get { return _paperView; }
        }

        public int NDigits 
        {
            // Three digits by default. The NDigits, EngineeringMode and NumberFormat setters take
            // effect only when an inner host exists.
            get { return (_externElements == null ? 3 : _externElements.NDigits); ; }
            set 
            {
                if (_externElements != null)
                {
                    _externElements.NDigits = value;
                }
            }
        }

        public bool EngineeringMode
        {
            get { return (_externElements == null ? false : _externElements.EngineeringMode); }
            set
            {
                if (_externElements != null)
                {
                    _externElements.EngineeringMode = value;
                }
            }
        }

        public bool UseTraceColorForScalarFunctionBackground
        {
            // Defaults to true without an inner host.
            get { return _externElements != null ? _externElements.UseTraceColorForScalarFunctionBackground : true; }
        }

        public System.Globalization.CultureInfo GetCurrentCulture
        {
            // Always returns the calling thread's current culture and never asks the inner host,
            // unlike ExternDisplayElements.GetCurrentCulture.
            get { return System.Threading.Thread.CurrentThread.CurrentCulture; }
        }

        public Font Font
        {
            get { return (_externElements == null ? _font : _externElements.Font); }
        }

        public Utils.NumberFormattingMode NumberFormat
        {
            // Without an inner host, the default format is Scientific4.
            get { return (_externElements == null ? NumberFormattingMode.Scientific4 : _externElements.NumberFormat); }
            set
            {
                if (_externElements != null)
                {
                    _externElements.NumberFormat = value;
                }
            }
        }

        public Plots.WaveformDisplay GetWaveformDisplayByName(string name)
        {
            // Null or empty names return null before any page is scanned.
            if (string.IsNullOrEmpty(name))
                return null;

            foreach (PaperControl c in PaperView.PaperControls)
                foreach (ResizableSelection item in c.ContentPanel.ResizableItems)
                {
                    if (item.ChildControl is WaveformDisplay)
                    {
                        WaveformDisplay display = (WaveformDisplay)item.ChildControl;
                        // Uses the same first-match, case-sensitive Title comparison as
                        // ExternDisplayElements.GetWaveformDisplayByName.
                        if (display.Title.Equals(name))
                        {
                            return display;
                        }
                    }
                }
            return null;
        }


        public IEnumerable<Plots.WaveformDisplay> GetWaveformDisplays(Control control)
        {
            foreach (PaperControl c in PaperView.PaperControls)
                foreach (ResizableSelection item in c.ContentPanel.ResizableItems)
                {
                    // Yields every waveform display regardless of its slave mode.
                    if (item.ChildControl is Plots.WaveformDisplay)
                        yield return (Plots.WaveformDisplay)item.ChildControl;
                }
        }

        /// <summary>
        /// Gets the value of a global variable defined in the global variable manager to use within a calculation inside a scalar table.
        /// </summary>
        /// <param name="variableName"></param>
        /// <param name="unit">The unit of the variable</param>
        /// <returns></returns>
        public object GetVariableValue(string variableName, out string unit)
        {
            // unit is assigned up front because an out parameter must be set on the path without
            // an inner host, which returns null.
            unit = "";
            if (_externElements != null)
            {
                return _externElements.GetVariableValue(variableName, out unit);
            }
            return null;
        }
    }

    /// <summary>
    /// List entry for one page. DisplayText stays current because page-number changes are re-raised
    /// as a PropertyChanged for DisplayText.
    /// </summary>
    public class PaperItem : INotifyPropertyChanged
    {
        private PaperControl _paperControl;

        public PaperControl PaperControl
        {
            get { return _paperControl; }
            set { _paperControl = value; }
        }

        public PaperItem(PaperControl paperControl)
        {
            // Set through the property before subscribing. A null paperControl throws on the
            // subscription that follows.
            PaperControl = paperControl;
            // The subscription is made only here. Assigning a different PaperControl later does
            // not subscribe to the new control.
            PaperControl.PageNumberChanged += new EventHandler(PaperControl_PageNumberChanged);
        }

        void PaperControl_PageNumberChanged(object sender, EventArgs e)
        {
            // DisplayText is the only property derived from the page number, so it is the only one
            // announced.
            RaisePropertyChangeEvent("DisplayText");
        }

        public string DisplayText
        {
            get 
            {
                // PageNumber is zero-based but shown one-based: PageNumber 0 reads as "Page 1".
                return String.Format("Page {0}", PaperControl.PageNumber + 1);
            }
            // Assignments are ignored because the text is derived only from the page number.
            set { }
        }


        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChangeEvent(string propertyName)
        {
            // Raising does nothing when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
       
        #endregion
    }

    /// <summary>
    /// List entry for one element on a design panel. It shows the element's identifier and offers
    /// delete and bring-into-view actions.
    /// </summary>
    public class PaperObjectItem : INotifyPropertyChanged
    {
        private ResizableSelection _selection;
        private ElementInfoContainer _container;
        private ResizableInfo _info;

        private DesignPanel _designPanel;

        public ResizableSelection Selection
        {
            get { return _selection; }
        }

        public DesignPanel DesignPanel
        {
            get { return _designPanel; }
        }

        public PaperObjectItem(DesignPanel designPanel, ElementInfoContainer infoContainer, ResizableSelection selection)
        {
            _designPanel = designPanel;
            _container = infoContainer;
            _selection = selection;
            // The ResizableInfo is fetched once here and kept, so DisplayText always reads from
            // this instance.
            _info = _container.GetResizableInfo(_selection);
            // Identifier changes are re-raised as a DisplayText property change, so bound lists
            // refresh.
            _info.IdentifierChanged += new EventHandler(_info_IdentifierChanged);
        }

        void _info_IdentifierChanged(object sender, EventArgs e)
        {
            RaisePropertyChangedEvent("DisplayText");
        }

        public string DisplayText
        {
            get { return _info.Identifier; }
        }


        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        public void Delete()
        {
            // Removal is delegated to the design panel that holds the element, with both flags
            // passed as true.
            DesignPanel.DeleteElement(Selection, true, true);
        }

        /// <summary>
        /// If outside, the element will be moved back inside the paper margins of the designpanel
        /// </summary>
        public void MoveObjectIntoView()
        {
            // The paper's margin rectangle provides the right and bottom limits. The left and top
            // limits are fixed at 0, regardless of the rectangle's Left and Top.
            var gridRect = DesignPanel.PaperControl.GetPaperMarginSize();
            // x-value outside
            if (Selection.Position.X < 0f)
            {
                // Left overflow is clamped to 0 without snapping to the grid.
                Selection.Position.X = 0f;
            }
            // If the right edge is past the margin, the margin's right edge is snapped to the grid
            // and the element is placed to end there. For example, with Right 200 on a grid line,
            // X 180 and Width 40, X becomes 160.
            if (Selection.Position.X + Selection.Position.Width > gridRect.Right)
            {
                float x = DesignPanel.Snapping.FitUnitToUnitGrid(gridRect.Right); 
                // If Width exceeds the snapped edge, X ends up negative, because the left clamp
                // has already run.
                Selection.Position.X = x - Selection.Position.Width;
            }

            //y-value outside
            if (Selection.Position.Y < 0f)
            {
                // Top overflow is clamped to 0 without snapping to the grid.
                Selection.Position.Y = 0f;
            }
            if (Selection.Position.Y + Selection.Position.Height > gridRect.Bottom)
            {
                // Works like the horizontal case using Bottom and Height. An element taller than
                // the area ends with a negative Y.
                float y = DesignPanel.Snapping.FitUnitToUnitGrid(gridRect.Bottom);
                Selection.Position.Y = y - Selection.Position.Height;

            }
        }
    }
}
