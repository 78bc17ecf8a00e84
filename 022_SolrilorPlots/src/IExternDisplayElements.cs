/*
 * Declares the contract through which a host application supplies plot elements and settings from
 * outside the plot library: waveforms and waveform displays, colors, grid and zoom options, scalar
 * tables, printer settings, formula evaluation, snapshots and text defaults. Plot code asks this
 * interface for each value instead of keeping the setting itself, so one implementation serves as
 * the shared source for every display. Three events report renamed or deleted displays and changed
 * printer settings, so listeners can update what they have stored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using Solrilor.DataSources;
using Solrilor.Plots.UserInterface;
using Solrilor.SignalProcessing.VirtualArray;
using Solrilor.Utils;

namespace Solrilor.Plots
{
    //Schnittstelle zur externen Definition von Plot Elementen.
    //z.B. für Formelinterpreter oder eigene Attribute für Plots
    public interface IExternDisplayElements
    {
        /// <summary>
        /// The flag chooses whether waveforms of slave displays are part of the result.
        /// </summary>
        IEnumerable<TpcWaveformBase> GetAllWaveforms(bool withSlaves);

        int[] TraceColors
        {
            get;
            set;
        }

        //Mnemonic Channel Daten haben sich geändert
        void UpdateLogEntries();

        //Soll auch beim Druck etc. der Snapshot als Vektorgrafik erstellt werden?
        bool UseVectorSnapshot
        { get; }

        string GetPlotTitle(WaveformDisplay display);
        bool SetPlotTitle(WaveformDisplay display, string title);
        event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayRenamed;
        event EventHandler<WfmDisplayChangedEventArgs> WfmDisplayDeleted;

        /// <summary>
        /// Returns only displays whose slave mode is one of the given modes, looked up in relation
        /// to the given control.
        /// </summary>
        IEnumerable<WaveformDisplay> GetWaveformDisplays(WaveformDisplay.WfmSlaveMode[] modes, Control control);
        IEnumerable<WaveformDisplay> GetAllWaveformDisplays(bool slaves);
        WaveformDisplay GetWaveformDisplayByName(string name);
        List<string> GetAllAssociatedTabPages(WaveformDisplay display);


        /// <summary>
        /// Colors come as packed ARGB integers, the form Color.ToArgb returns and Color.FromArgb
        /// reads.
        /// </summary>
        int ARGBBackColor { get;}
        int ARGBGridColor { get;}
        bool MinorGrid { get; }
        bool ExactCrosshairPositionForCursors { get; }

        int MaxBlocksInactive { get; }
        int MaxBlocksActive { get; }

        bool InputColorChooser_EnableFileColors { get; }
        
        /// <summary>
        /// The pause value is read together with the flag that decides whether it is shown.
        /// </summary>
        bool ShowDataRefreshPause { get; }
        int DataRefreshPause { get; }

        bool ShowBlocksInPlot { get; }
        bool InvertedZoom { get; }

        bool InvertedScroll { get; }

        MnemonicData MnemonicData { get; }

        IEnumerable<IGenericScalarTable> ScalarTables { get; }
        IGenericScalarTable GetScalarTableByName(string name);

        /// <summary>
        /// Printer settings can be read and written here; PrinterSettingsChanged lets open views
        /// pick up changes made elsewhere.
        /// </summary>
        RectangleF PrintingLogoDimensions { get; set; }
        string PrinterName { get; set; }
        bool PrinterLandscape { get; set; }
        PaperSource PrinterPaperSource { get; set; }
        Margins PageMargins { get; set; }
        string PrinterTimePerPageString { get; set; }
        event EventHandler PrinterSettingsChanged;

        int FormulaEditor_NumberOfDigits { get; set; }
        NumberFormattingMode FormulaEditor_ScalarValueFormat { get; set; }
        bool FormulaEditor_ShowUnit { get; set; }
        /// <summary>
        /// The Get and Set pairs work together: one collects the variables named in a text, the
        /// other writes their values back into it; the overloads with tags set the delimiters that
        /// mark a variable.
        /// </summary>
        Dictionary<string, VariableWrapper> GetVariableValues(string replaceTxt);
        Dictionary<string, VariableWrapper> GetVariableValues(string replaceTxt, string openTag, string closeTag);
        string SetVariableValues(Dictionary<string, VariableWrapper> variables, string replaceTxt, bool showUnit);
        string SetVariableValues(Dictionary<string, VariableWrapper> variables, string replaceTxt, bool showUnit,
                                        string openTag, string closeTag);

        /// <summary>
        /// parsedFormula is the object returned by GetParserObjectFromFormula, so a formula is
        /// parsed once and then applied to any number of data sets; this overload also takes the
        /// start time T0 and the sample spacing dt.
        /// </summary>
        TimeValueData ScaleValues(object parsedFormula, double T0, double dt, double[] data);
        double[] ScaleValues(object parsedFormula, double[] data);
        VirtualArray<double> ScaleValues(object parsedFormula, VirtualArray<double> data);

        object GetParserObjectFromFormula(string formula, out string name, out string unit);
        
        /// <summary>
        /// Work that touches controls can be posted to this context so it runs on the GUI thread.
        /// </summary>
        SynchronizationContext MainGuiSyncCtx { get; }
        void ResetAveraging();

        Image TakeSnapshot(string filepathOrWindow);
        Image TakeSnapshot(string filepathOrWindow, int width, int height);
        
        /// <summary>
        /// One point is 1/72 inch, so the pixel count depends on the display resolution.
        /// </summary>
        int PointsToPixel(double points);
        CultureInfo GetCurrentCulture { get; }

        bool UseVectorGraphics { get; }
        bool UseWhiteBackground { get; }
        bool ShowMarkerPositions { get; }
        bool CursorLettersInStatusbar { get; }
        bool DeactivateAutoScrollWhenZooming { get; }

        void CreateNewWaveformDisplay(WaveformDisplay source, string[] files);
        bool MoreCurveDetails { get; set; }

        double MaxFFTBlocklength { get; set; }

        FontDescription RecordingLogFont { get; }
        bool RecordingLogVertically { get; }
        bool RecordingLogBottom { get; }
        bool RecordingLogAdaptToBiggest { get; }
        bool RecordingLogCenterText { get; }

        FontDescription DefaultTextItemFont { get; set; }
        ColorDescription DefaultTextItemColor { get; set; }
    }
}
