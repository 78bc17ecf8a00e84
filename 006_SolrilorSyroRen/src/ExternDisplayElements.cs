/*
 * Adapts the plotting library's display hooks to an application with a single waveform viewer.
 * Members fall into three groups: ones that read or write the shared
 * ApplicationSettings.AppzSettings object, ones that forward to the viewer's display and helpers
 * on Program.FileViewer, and ones that return fixed values or do nothing. Every display lookup
 * yields Program.FileViewer.Display, so the names, modes and slave flags passed in are not
 * consulted. Printer setters store the new value first and then raise PrinterSettingsChanged, so
 * handlers read the updated settings.
 */
using System;
using System.Collections.Generic;
using Solrilor.Plots;
using Solrilor.FileExport.UserInterface;
using Solrilor.SignalProcessing.VirtualArray;

namespace Solrilor.SyroRen
{
    public class ExternDisplayElements : IExternDisplayElements
    {
        /// <summary>
        /// Returns the waveforms of the single viewer display; withSlaves is not consulted, so true
        /// and false give the same sequence.
        /// </summary>
        public IEnumerable<TpcWaveformBase> GetAllWaveforms(bool withSlaves)
        {
            return Program.FileViewer.Display.GetWaveforms();
        }

        /// <summary>
        /// Backed directly by the shared settings object; setting it raises no change event here.
        /// </summary>
        public int[] TraceColors
        {
            get { return ApplicationSettings.AppzSettings.TraceColors; }
            set { ApplicationSettings.AppzSettings.TraceColors = value; }
        }

        /// <summary>
        /// Left empty, so calls have no effect.
        /// </summary>
        public void UpdateLogEntries()
        {
        }

        public bool UseVectorSnapshot
        {
            get { return ApplicationSettings.AppzSettings.UseVectorSnapshot; }
        }

        /// <summary>
        /// Always "Waveform", whatever display is passed.
        /// </summary>
        public string GetPlotTitle(WaveformDisplay display)
        {
            return "Waveform";
        }

        /// <summary>
        /// Stores nothing. Calls made through the IExternDisplayElements interface go to the
        /// explicit bool implementation further down, so this public overload is reached only
        /// through a reference typed as ExternDisplayElements.
        /// </summary>
        public void SetPlotTitle(WaveformDisplay display, string title)
        {
        }

        public event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayRenamed;

        public event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayDeleted;

        /// <summary>
        /// Iterator method: Program.FileViewer.Display is read when the sequence is enumerated, not
        /// when this method is called, and exactly one item is yielded whatever modes and control
        /// hold.
        /// </summary>
        public IEnumerable<WaveformDisplay> GetWaveformDisplays(WaveformDisplay.WfmSlaveMode[] modes, System.Windows.Forms.Control control)
        {
            yield return Program.FileViewer.Display;
        }

        public IEnumerable<WaveformDisplay> GetAllWaveformDisplays(bool slaves)
        {
            yield return Program.FileViewer.Display;
        }

        /// <summary>
        /// The name is ignored; any lookup, including an unknown name, yields the single viewer
        /// display rather than null.
        /// </summary>
        public WaveformDisplay GetWaveformDisplayByName(string name)
        {
            return Program.FileViewer.Display;
        }

        /// <summary>
        /// A fresh empty list on each call, so callers may add to it without affecting anything
        /// else.
        /// </summary>
        public List<string> GetAllAssociatedTabPages(WaveformDisplay display)
        {
            return new List<string>();
        }

        public int ARGBBackColor
        {
            get { return ApplicationSettings.AppzSettings.ARGBBackColor; }
        }

        public int ARGBGridColor
        {
            get { return ApplicationSettings.AppzSettings.ARGBGridColor; }
        }

        public bool MinorGrid
        {
            get { return ApplicationSettings.AppzSettings.MinorGrid; }
        }

        public bool ExactCrosshairPositionForCursors
        {
            get { return true; }
        }

        /// <summary>
        /// Both block limits are the fixed value 50 rather than coming from the settings.
        /// </summary>
        public int MaxBlocksInactive
        {
            get { return 50; }
        }

        public int MaxBlocksActive
        {
            get { return 50; }
        }
 
        public bool InputColorChooser_EnableFileColors
        {
            get { return true; }
        }

        public bool ShowDataRefreshPause
        {
            get { return false; }
        }

        public int DataRefreshPause
        {
            get { return 50; }
        }

        public bool ShowBlocksInPlot
        {
            get { return false; }
        }

        public bool InvertedZoom
        {
            get { return false; }
        }
        
        public bool InvertedScroll
        {
            get { return false; }
        }

        #region IExternDisplayElements Members


        /// <summary>
        /// Returns null, not an empty sequence, so code enumerating it needs a null check first;
        /// GetScalarTableByName likewise returns null for every name.
        /// </summary>
        public System.Collections.Generic.IEnumerable<IGenericScalarTable> ScalarTables
        {
            get { return null; }
        }

        public IGenericScalarTable GetScalarTableByName(string name)
        {
            return null;
        }

        #endregion

        #region IExternDisplayElements Members

        public System.Drawing.RectangleF PrintingLogoDimensions
        {
            get { return ApplicationSettings.AppzSettings.PrintingLogoDimensions; }
            set { ApplicationSettings.AppzSettings.PrintingLogoDimensions = value; }
        }

        /// <summary>
        /// The setter stores the name in the shared settings before raising PrinterSettingsChanged,
        /// so handlers see the new printer; PrinterLandscape, PrinterPaperSource and PageMargins
        /// follow the same order.
        /// </summary>
        public string PrinterName
        {
            get { return ApplicationSettings.AppzSettings.PrinterName; }
            set
            {
                ApplicationSettings.AppzSettings.PrinterName = value;
                RaisePrinterSettingsChangedEvent();
            }
        }

        public bool PrinterLandscape
        {
            get { return ApplicationSettings.AppzSettings.PrinterLandscape; }
            set
            {
                ApplicationSettings.AppzSettings.PrinterLandscape = value;
                RaisePrinterSettingsChangedEvent();
            }
        }

        public System.Drawing.Printing.PaperSource PrinterPaperSource
        {
            get { return ApplicationSettings.AppzSettings.PrinterPaperSource; }
            set
            {
                ApplicationSettings.AppzSettings.PrinterPaperSource = value;
                RaisePrinterSettingsChangedEvent();
            }
        }

        public System.Drawing.Printing.Margins PageMargins
        {
            get { return ApplicationSettings.AppzSettings.PageMargins; }
            set
            {
                ApplicationSettings.AppzSettings.PageMargins = value;
                RaisePrinterSettingsChangedEvent();
            }
        }

        /// <summary>
        /// Unlike the neighbouring printer members, this setter raises no PrinterSettingsChanged
        /// event.
        /// </summary>
        public string PrinterTimePerPageString
        {
            get { return ApplicationSettings.AppzSettings.PrinterTimePerPageString; }
            set { ApplicationSettings.AppzSettings.PrinterTimePerPageString = value; }
        }

        public int FormulaEditor_NumberOfDigits
        {
            get { return ApplicationSettings.AppzSettings.FormulaEditor_NumberOfDigits; }
            set { ApplicationSettings.AppzSettings.FormulaEditor_NumberOfDigits = value; }
        }

        public Solrilor.Utils.NumberFormattingMode FormulaEditor_ScalarValueFormat
        {
            get { return ApplicationSettings.AppzSettings.FormulaEditor_ScalarValueFormat; }
            set { ApplicationSettings.AppzSettings.FormulaEditor_ScalarValueFormat = value; }
        }

        public bool FormulaEditor_ShowUnit
        {
            get { return ApplicationSettings.AppzSettings.FormulaEditor_ShowUnit; }
            set { ApplicationSettings.AppzSettings.FormulaEditor_ShowUnit = value; }
        }

        #endregion

        #region IExternDisplayElements Members

        /// <summary>
        /// The getter is fixed at 10 and the setter discards the value, so a write followed by a
        /// read still gives 10.
        /// </summary>
        public double MaxFFTBlocklength
        {
            get { return 10; }
            set
            {
            }
        }

        /// <summary>
        /// Builds a new FontDescription on every read: Arial at 8 points.
        /// </summary>
        public Solrilor.Utils.FontDescription RecordingLogFont
        {
            get { return new Solrilor.Utils.FontDescription("Arial", 8.0f); }
        }

        public bool RecordingLogVertically
        {
            get { return false; }
        }

        public bool RecordingLogBottom
        {
            get { return true; }
        }

        public bool RecordingLogAdaptToBiggest
        {
            get { return false; }
        }

        public bool RecordingLogCenterText
        {
            get { return false; }
        }

        #endregion


        #region IExternDisplayElements Members

        public Solrilor.Utils.FontDescription DefaultTextItemFont { get => ApplicationSettings.AppzSettings.DefaultTextItemFont; set => ApplicationSettings.AppzSettings.DefaultTextItemFont = value; }
        public Solrilor.DataSources.ColorDescription DefaultTextItemColor { get => ApplicationSettings.AppzSettings.DefaultTextItemColor; set => ApplicationSettings.AppzSettings.DefaultTextItemColor = value; }

        #endregion

        #region IExternDisplayElements Members

        /// <summary>
        /// Returns the text unchanged; no variable substitution takes place.
        /// </summary>
        public string GetVariableValue(string replaceTxt)
        {
            return replaceTxt;
        }

        /// <summary>
        /// Always an empty dictionary, so callers find no variables in any text; SetVariableValues
        /// then hands back replaceTxt untouched, whatever the tags are.
        /// </summary>
        public Dictionary<string, VariableWrapper> GetVariableValues(string replaceTxt, string openTag, string closeTag)
        {
            return new Dictionary<string, VariableWrapper>();
        }

        public string SetVariableValues(
            Dictionary<string, VariableWrapper> variables, 
            string replaceTxt, bool showUnit, string openTag, string closeTag)
        {
            return replaceTxt;
        }
        #endregion

        #region IExternDisplayElements Members

        /// <summary>
        /// Taken from the viewer on each read; code that must touch controls from another thread
        /// can post work to this context.
        /// </summary>
        public System.Threading.SynchronizationContext MainGuiSyncCtx
        {
            get { return Program.FileViewer.MainGuiCtx; }
        }

        #endregion

        #region IExternDisplayElements Members


        public void ResetAveraging()
        {
        }

        #endregion

        #region IExternDisplayElements Members

        /// <summary>
        /// Both overloads pass the target string, and in the second overload the size, unchanged to
        /// the viewer.
        /// </summary>
        public System.Drawing.Image TakeSnapshot(string FilepathOrWindow)
        {
            return Program.FileViewer.TakeSnapshot(FilepathOrWindow);
        }

        public System.Drawing.Image TakeSnapshot(string FilepathOrWindow, int width, int height)
        {
            return Program.FileViewer.TakeSnapshot(FilepathOrWindow, width, height);
        }

        #endregion

        #region IExternDisplayElements Members

        public int PointsToPixel(double points)
        {
            return Program.FileViewer.PointsToPixel(points);
        }

        #endregion

        #region IExternDisplayElements Members



        /// <summary>
        /// All three formula-scaling overloads return null instead of scaled data, so callers
        /// receive no values from them.
        /// </summary>
        public double[] ScaleValues(string formula, double[] data)
        {
            return null;
        }

        public double[] ScaleValues(object parsedFormula, double[] data)
        {
            return null;
        }

        public VirtualArray<double> ScaleValues(object parsedFormula, VirtualArray<double> data)
        {
            return null;
        }

        /// <summary>
        /// The out parameters are set to empty strings, as C# requires before returning, and the
        /// parser object is null.
        /// </summary>
        public object GetParserObjectFromFormula(string formula, out string name, out string unit)
        {
            name = "";
            unit = "";
            return null;
        }

        /// <summary>
        /// Read anew from the viewer on each access rather than cached.
        /// </summary>
        public System.Globalization.CultureInfo GetCurrentCulture
        {
            get { return Program.FileViewer.GetCurrentCulture(); }
        }

        #endregion

        #region IExternDisplayElements Members

        public bool UseVectorGraphics
        {
            get { return true; }
        }

        public bool UseWhiteBackground
        {
            get { return false; }
        }

        public bool ShowMarkerPositions
        {
            get { return true; ; }
        }

        #endregion

        #region IExternDisplayElements Members


        /// <summary>
        /// The tag-less overloads behave like the tagged ones: no variables are found and the text
        /// comes back unchanged.
        /// </summary>
        public Dictionary<string, VariableWrapper> GetVariableValues(string replaceTxt)
        {
            return new Dictionary<string, VariableWrapper>();
        }

        public string SetVariableValues(Dictionary<string, VariableWrapper> variables, string ReplaceTxt, bool showUnit)
        {
            return ReplaceTxt;
        }

        #endregion

        #region IExternDisplayElements Members

        /// <summary>
        /// Wraps T0, dt and data as given; parsedFormula is not applied, so the values pass through
        /// unscaled.
        /// </summary>
        public TimeValueData ScaleValues(object parsedFormula, double T0, double dt, double[] data)
        {
            return new TimeValueData(T0, dt, data);
        }

        public void CreateNewWaveformDisplay(WaveformDisplay source, string[] files)
        {
        }

        public event EventHandler PrinterSettingsChanged;

        /// <summary>
        /// Raises PrinterSettingsChanged with this as sender and EventArgs.Empty; with no
        /// subscriber the delegate is null and the call is skipped.
        /// </summary>
        private void RaisePrinterSettingsChangedEvent()
        {
            if (PrinterSettingsChanged != null)
            {
                PrinterSettingsChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region IExternDisplayElements Members


        public bool CursorLettersInStatusbar
        {
            get { return true; }
        }

        #endregion

        #region IExternDisplayElements Members


        /// <summary>
        /// Read and written straight through the shared settings, with no change event.
        /// </summary>
        public bool MoreCurveDetails
        {
            get { return ApplicationSettings.AppzSettings.MoreCurveDetails; }
            set { ApplicationSettings.AppzSettings.MoreCurveDetails = value; }
        }


        #endregion

        #region IExternDisplayElements Members


        /// <summary>
        /// Explicit interface implementation: returns false for every display and title, reporting
        /// the title as not set.
        /// </summary>
        bool IExternDisplayElements.SetPlotTitle(WaveformDisplay display, string title)
        {
            return false;
        }

        #endregion

        #region IExternDisplayElements Members

        /// <summary>
        /// Null, so no mnemonic data is offered.
        /// </summary>
        public Solrilor.Plots.UserInterface.MnemonicData MnemonicData => null;
        #endregion

        #region IExternDisplayElements Members

        public bool DeactivateAutoScrollWhenZooming
        {
            get { return false; }
        }

        #endregion
    }
}
