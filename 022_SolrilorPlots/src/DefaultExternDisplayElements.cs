/*
 * Supplies fixed defaults for every IExternDisplayElements member, so plot controls can run
 * without a host that provides these services. Enumeration methods yield empty sequences, and most
 * lookups and scaling methods return null or an empty string. Settable options ignore writes and
 * keep returning their constants. State is held or passed on only for the default text item font
 * and color, the mnemonic data and plot titles written onto a display. The three events are
 * declared but never raised by this class.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Solrilor.DataSources;
using Solrilor.Plots.UserInterface;
using System.Drawing;
using System.Drawing.Printing;
using Solrilor.Utils;
using Solrilor.SignalProcessing.VirtualArray;
using VirtualArray = Solrilor.SignalProcessing.VirtualArray.VirtualArray<double>;


namespace Solrilor.Plots
{
    /// <summary>
    /// Implementation of IExternDisplayElements where almost nothing is implemented --> null-implementation
    /// </summary>
   public class DefaultExternDisplayElements : IExternDisplayElements
   {
      /// <summary>
      /// These three fields are the only state the class holds; the mnemonic data is created once
      /// and returned by the read-only MnemonicData property.
      /// </summary>
      private MnemonicData _mnemonicData = new MnemonicData();
      /// <summary>
      /// Text items default to Arial at 12 points until a caller sets DefaultTextItemFont.
      /// </summary>
      private FontDescription _defaultTextItemFont = new FontDescription("Arial", 12f);
      private ColorDescription _defaultTextItemColor = new ColorDescription();

      /// <summary>
      /// yield break produces an empty sequence rather than null, so callers can enumerate the
      /// result without a null check.
      /// </summary>
      public IEnumerable<TpcWaveformBase> GetAllWaveforms(bool withSlaves)
      {
         yield break;
      }

      /// <summary>
      /// The setter discards the value, so reading back after a write still gives false; the other
      /// settable flags below behave the same way.
      /// </summary>
      public bool EnableLockAllCursors
      {
         get { return false; }
         set { }
      }

      public bool EnableLockTimeWindow
      {
         get { return false; }
         set { }
      }

      public bool EnableFitTimeWindowToBlock
      {
         get { return false; }
         set { }
      }

      public bool EnableFitScreenToBlock
      {
         get { return false; }
         set { }
      }

      /// <summary>
      /// No trace color table is supplied; callers get null, not an empty array.
      /// </summary>
      public int[] TraceColors
      {
         get { return null; }
         set { }
      }

      public void UpdateLogEntries()
      {
      }

      public bool UseVectorSnapshot
      {
         get { return true; }
      }

      /// <summary>
      /// Returns the same text for every display, so a title written by SetPlotTitle is not read
      /// back through this method.
      /// </summary>
      public string GetPlotTitle(WaveformDisplay display)
      {
         return "Waveform";
      }

      public void SetPlotTitle(WaveformDisplay display, string title)
      {
         display.Title = title;
      }

      /// <summary>
      /// None of the three events is raised by this class, so subscribers to it never receive a
      /// notification.
      /// </summary>
      public event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayRenamed;
      public event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayDeleted;
      public event EventHandler PrinterSettingsChanged;

      /// <summary>
      /// Empty for any modes or control, so no display is ever found through this method or the
      /// next.
      /// </summary>
      public IEnumerable<WaveformDisplay> GetWaveformDisplays(WaveformDisplay.WfmSlaveMode[] modes, Control control)
      {
         yield break;
      }

      public IEnumerable<WaveformDisplay> GetAllWaveformDisplays(bool slaves)
      {
         yield break;
      }

      public WaveformDisplay GetWaveformDisplayByName(string name)
      {
         return null;
      }

      /// <summary>
      /// A new list on each call, so a caller may change it without affecting later results.
      /// </summary>
      public List<string> GetAllAssociatedTabPages(WaveformDisplay display)
      {
         return new List<string>();
      }

      /// <summary>
      /// The colors are passed as packed ARGB integers taken from the named system colors.
      /// </summary>
      public int ARGBBackColor
      {
         get { return Color.Black.ToArgb(); }
      }

      public int ARGBGridColor
      {
         get { return Color.Gray.ToArgb(); }
      }

      public bool MinorGrid
      {
         get { return true; }
      }

      public bool ExactCrosshairPositionForCursors
      {
         get { return true; }
      }

      /// <summary>
      /// The same limit of 50 blocks applies whether the display is active or inactive.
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
         get { return false; }
      }

      public bool ShowDataRefreshPause
      {
         get { return false; }
      }

      /// <summary>
      /// A 50 value is still reported even though ShowDataRefreshPause is false.
      /// </summary>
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

      /// <summary>
      /// Returns null rather than an empty sequence, unlike the waveform queries above.
      /// </summary>
      public IEnumerable<IGenericScalarTable> ScalarTables
      {
         get { return null; }
      }

      public IGenericScalarTable GetScalarTableByName(string name)
      {
         return null;
      }

      public RectangleF PrintingLogoDimensions
      {
         get { return RectangleF.Empty; }
         set { }
      }

      public string PrinterName
      {
         get { return null; }
         set { }
      }

      public bool PrinterLandscape
      {
         get { return false; }
         set { }
      }

      public PaperSource PrinterPaperSource
      {
         get { return null; }
         set { }
      }

      public Margins PageMargins
      {
         get { return null; }
         set { }
      }

      public string PrinterTimePerPageString
      {
         get { return null; }
         set { }
      }

      /// <summary>
      /// Formula results default to 5 digits, and writes are ignored.
      /// </summary>
      public int FormulaEditor_NumberOfDigits
      {
         get { return 5; }
         set { }
      }

      public NumberFormattingMode FormulaEditor_ScalarValueFormat
      {
         // default(NumberFormattingMode) is the enum's zero value.
         get { return default(NumberFormattingMode); }
         set { }
      }

      public bool FormulaEditor_ShowUnit
      {
         get { return true; }
         set { }
      }

      /// <summary>
      /// With no variables known, every placeholder text resolves to an empty string.
      /// </summary>
      public string GetVariableValue(string replaceTxt)
      {
         return "";
      }

      public SynchronizationContext MainGuiSyncCtx
      {
         get { return null; }
      }

      public void ResetAveraging()
      {
      }

      public Image TakeSnapshot(string FilepathOrWindow)
      {
         return null;
      }

      public Image TakeSnapshot(string FilepathOrWindow, int width, int height)
      {
         return null;
      }

      /// <summary>
      /// Converts typographic points (1/72 inch) to pixels using the horizontal DPI of a Graphics
      /// created for the desktop window. The result is truncated by the int cast; at 96 DPI, 12
      /// points gives 96 * 12 / 72 = 16 pixels and 10 points gives 13.33, so 13.
      /// </summary>
      public int PointsToPixel(double points)
      {
         Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
         int pixel = (int)(graphics.DpiX * points / 72.0);
         graphics.Dispose();
         return pixel;
      }

      /// <summary>
      /// No formula support: every ScaleValues overload returns null instead of scaled data.
      /// </summary>
      public double[] ScaleValues(string formula, double[] data)
      {
         return null;
      }

      public double[] ScaleValues(object parsedFormula, double[] data)
      {
         return null;
      }

      public VirtualArray ScaleValues(object parsedFormula, VirtualArray data)
      {
         return null;
      }

      /// <summary>
      /// C# requires both out values to be assigned, so they are set to empty strings before null
      /// is returned.
      /// </summary>
      public object GetParserObjectFromFormula(string formula, out string name, out string unit)
      {
         name = "";
         unit = "";
         return null;
      }

      /// <summary>
      /// Builds a new neutral English culture on each read.
      /// </summary>
      public CultureInfo GetCurrentCulture
      {
         get { return new CultureInfo("en"); }
      }

      public bool UseVectorGraphics
      {
         get { return true; }
      }

      public bool UseWhiteBackground
      {
         get { return true; }
      }

      public bool ShowMarkerPositions
      {
         get { return true; }
      }

      public Dictionary<string, VariableWrapper> GetVariableValues(string replaceTxt)
      {
         return new Dictionary<string, VariableWrapper>();
      }

      public Dictionary<string, VariableWrapper> GetVariableValues(string replaceTxt, string openTag, string closeTag)
      {
         return new Dictionary<string, VariableWrapper>();
      }

      /// <summary>
      /// With no variable support, the text comes back unchanged.
      /// </summary>
      public string SetVariableValues(Dictionary<string, VariableWrapper> variables, string replaceTxt, bool showUnit)
      {
         return replaceTxt;
      }

      public string SetVariableValues(Dictionary<string, VariableWrapper> variables, string replaceTxt, bool showUnit, string openTag, string closeTag)
      {
         return replaceTxt;
      }

      public TimeValueData ScaleValues(object parsedFormula, double T0, double dt, double[] data)
      {
         return null;
      }

      public void CreateNewWaveformDisplay(WaveformDisplay source, string[] files)
      {
      }

      public bool CursorLettersInStatusbar
      {
         get { return true; }
      }

      public bool MoreCurveDetails
      {
         get { return false; }
         set { }
      }

      public bool CheckLockTimeWindow
      {
         get { return false; }
         set { }
      }

      /// <summary>
      /// A fixed 10.0 limit is reported, and writes are ignored.
      /// </summary>
      public double MaxFFTBlocklength
      {
         get { return 10.0; }
         set { }
      }

      public bool EnableJumpForward
      {
         get { return false; }
         set { }
      }

      public bool EnableJumpPrevious
      {
         get { return false; }
         set { }
      }

      /// <summary>
      /// A new Arial 8 description is created on each read, so changes made to the returned object
      /// are not kept.
      /// </summary>
      public FontDescription RecordingLogFont
      {
         get { return new FontDescription("Arial", 8f); }
      }

      public bool RecordingLogVertically
      {
         get { return false; }
      }

      public bool RecordingLogBottom
      {
         get { return true; }
      }

      /// <summary>
      /// Explicit interface implementation: calls through IExternDisplayElements reach this
      /// bool-returning version. It forwards to the public void SetPlotTitle and always reports
      /// success.
      /// </summary>
      bool IExternDisplayElements.SetPlotTitle(WaveformDisplay display, string title)
      {
         SetPlotTitle(display, title);
         return true;
      }

      public bool RecordingLogAdaptToBiggest
      {
         get { return false; }
      }

      public bool RecordingLogCenterText
      {
         get { return false; }
      }

      /// <summary>
      /// Unlike most options here, the font and the color below are kept in fields, so a value that
      /// is set is returned by later reads.
      /// </summary>
      public FontDescription DefaultTextItemFont
      {
         get { return _defaultTextItemFont; }
         set { _defaultTextItemFont = value; }
      }

      public ColorDescription DefaultTextItemColor
      {
         get { return _defaultTextItemColor; }
         set { _defaultTextItemColor = value; }
      }

      /// <summary>
      /// Read-only, returning the instance created with the object, so every caller shares the same
      /// MnemonicData.
      /// </summary>
      public MnemonicData MnemonicData
      {
         get { return _mnemonicData; }
      }

      public bool DeactivateAutoScrollWhenZooming
      {
         get { return true; }
      }
   }

}
