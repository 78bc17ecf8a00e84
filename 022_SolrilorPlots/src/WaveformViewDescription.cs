using System;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Utils;
using static Solrilor.Plots.TransAsAxis;
using Solrilor.Plots.Printing;
using Solrilor.DataSources;
using Solrilor.Graph.Drawing;
using static Solrilor.Graph.Drawing.CartesianAxis;
using Solrilor.Graph.Misc;
using FontDescription = Solrilor.Utils.FontDescription;

namespace Solrilor.Plots {
    /**
     * Enhalt die Basis-Beschreibung einer WaveformView. Langfristig soll ein (XML-)Dekumonent mit dieser Beschreibung gefüllt und
     * gespeichert werden. Vorerst wird dieses Dokument aber in den FileHeader der Daten geschrieben.
     * 
     * Digitizer
     * BTC
     */
    public class WaveformViewDescription {

        // Waveforms ------------------------------------------------
        public List<WaveformDescription> Waveforms;
        /// <summary>
        /// Kept separate from Waveforms; both start as empty lists.
        /// </summary>
        public List<WaveformDescription> WaveformList;

        // Ruler -----------------------------------------------------
        // Pro Ruler einen Wertebereich, sowie die 3 Modi
        public List<Domain> YDomain;
        public List<Domain> MoreYDomains;
        public List<bool> ShowYZeroLines;
        // Y-Scaling Modi (invalid=-1, linear=0, logarithmic=1)
        public List<int> YScaleModi;
        /// <summary>
        /// YAxisDescription has its own YAxisMode field besides this list, so the two are stored
        /// separately.
        /// </summary>
        public List<int> YAxisMode;
        public List<YAxisDescription> YAxisDesc;
        public List<bool> YLog;
        /// <summary>
        /// Toggles the visibility of each YAxis's 'FFT Amplitude Scaling Factor' Item in the Context Menu
        /// </summary>
        public bool FFTAmplitudeScalingVisible = false;

        // Linke Achsen
        public int NumRulersLeft;
        /// <summary>
        /// The constructor sets NumRulersLeft to 1 but leaves this list empty, so the count and the
        /// list length need not agree.
        /// </summary>
        public List<YAxisDescription> RulersLeft;

        // Rechte Achsen
        public int NumRulersRight;
        public List<YAxisDescription> RulersRight;

        // Gesamte Breite des Rulers links/rechts
        public float RulerWidthLeft;
        public float RulerWidthRight;

        // Legend ---------------------------------------------------
        public List<bool> ShowLegendSource;
        public List<bool> ShowWaveformBNCSource;
        public List<bool> ShowWaveformFileName;

        // X-Achse
        public Domain XDomain;
        /// <summary>
        /// Null until assigned; the constructor does not set it.
        /// </summary>
        public DateTime? XAbsTimeOfs;

        // Farben ---------------------------------------------------
        public int[] ARGBGridColor;
        
        // Flags ---------------------------------------------------
        public bool LockAllCursorsOnScreen;
        public bool LockTimeWindow;
        public bool MoveCursorsSimultaneously;
        public bool IsActive = false;
        public bool IsBlockDescription = false;

        // Buttons.xml Flags
        public int XAxisMode;                   //Toggle X-Axis mode}
        public AutoScrollMode ScrollMode;       //Toggle Pan-mode
        public bool IsAutoScrollPressed;        //Toggle AutoScroll button mode
        public bool ShowLegend;                 //Show LegendDraw in Waveform
        public bool ShowCursors;                //Show Cursors in Waveform
        public bool ShowHCursors;               //Show HCursors in Waveform
        public bool ShowTriggerLines;           //Toggle trigger Axis in Waveform
        public bool ShowRecLogEntries = true;   //Toggle Record Log Entries in Waveform
        public bool ShowMarkerDescription;      //Show/Hide the Marker Description in Waveform
        public GridType GridType;               //Grid Major mode of Waveform

        /// <summary>
        /// Both cursor positions start at 0.
        /// </summary>
        public double CrsAPos;
        public double CrsBPos;

        public float[] YBandLayout;

        // Pos of legend in UV coordinates
        public List<double> LegendU;
        public List<double> LegendV;

        /// <summary>
        /// Every new instance starts at 2, and the constructor leaves it unchanged.
        /// </summary>
        public int VersionCompatibility = 2;

        public FontDescription DefaultPlotTextFont;
        public ColorDescription DefaultPlotTextColor;
        public List<PlotTextDescription> PlotTexts;
        public List<LegendDescription> LegendDescriptions;
        public List<PlotLabelDescription> PlotLabels;

        // Visibility of the drawn traces
        public List<bool> TracesVisibility;

        // Strichdicke der Traces bezogen auf die Bildschirmdarstellung
        public List<float> TracesLineWidth;

        // Strichdicke der Traces beim Ausdruck
        public List<AbstractCurve.Thickness> TracesLinePrintingThickness;

        // Id of the reference this view is linked with, if any
        public string ReferenceID = "";

        // FFT, TMD, SPA
        public int DisplayMode;
        public string TimeWindow;
        public double TimeWindow1;
        public double TimeWindow2;
        public int FFtWindow;                // 0 = Hanning; 1 = Rec
        public bool XLog;
        public bool DoTerzAnalysis;
        public bool DoOctaveAnalysis;
        public int NumAddCrs;
        public double[] AddCrs;

        // Index of the waveform displayed in the status line
        public int StatusLineWaveformIndex = -1;
        public bool ShowStatusLine = true;

        public WaveformDescription XRefCurve;

        // Hintergrundfarbe: weiß statt schwarz
        public bool WhiteBackground;

        public CalculationType MathType;

        /// <summary>
        /// Null until assigned; horizontalCursorLayouts is jagged, so each inner array may differ
        /// in length.
        /// </summary>
        public VerticalCursorLayout[] cursorLayouts;
        public HorizontalCursorLayout[][] horizontalCursorLayouts;
        
        public VerticalCursorLayout PlayMarker;
        public VerticalCursorLayout OriginMarker;

        public int[] NumAddHCrs;

        // Services layout ------------------------------------------
        public SplitSaveInfo PrintingSplitSaveInfo;

        /// <summary>
        /// Both start at -1 rather than 0.
        /// </summary>
        public double PrintingTimePerPage = -1;
        public double PrintingTotalTime = -1;
        public string PrintingLogoFilepath;
        /// <summary>
        /// This is a struct, so it starts as an empty rectangle.
        /// </summary>
        public RectangleF PrintingLogoDimensions;
        public string PrintingCustomXmlData;

        /// <summary>
        /// Collections start empty; arrays, cursor layouts, markers, XRefCurve, XAbsTimeOfs and the
        /// printing fields stay null, so readers must allow for null there.
        /// </summary>
        public WaveformViewDescription() {
            Waveforms = new List<WaveformDescription>();
            WaveformList = new List<WaveformDescription>();

            XDomain = new Domain();
            YDomain = new List<Domain>();

            ShowLegend = true;
            GridType = GridType.Major;
            ShowTriggerLines = false;
            XAxisMode = 3;
            ShowCursors = false;
            CrsAPos = 0.0;
            CrsBPos = 0.0;

            // This repeats the field initialisers for ShowRecLogEntries, StatusLineWaveformIndex,
            // ShowStatusLine, FFTAmplitudeScalingVisible and IsBlockDescription, so a changed
            // default must be changed in both places.
            ShowRecLogEntries = true;
            NumRulersLeft = 1;
            NumRulersRight = 0;
            MoreYDomains = new List<Domain>();
            ShowYZeroLines = new List<bool>();

            ShowLegendSource = new List<bool>();
            ShowWaveformBNCSource = new List<bool>();
            ShowWaveformFileName = new List<bool>();

            // wide enough to show axis name vertically
            RulerWidthLeft = 23f; // 2*10 + 3 + 2*0.5
            // A zero width matches NumRulersRight being 0.
            RulerWidthRight = 0f;

            LegendU = new List<double>();
            LegendV = new List<double>();

            DefaultPlotTextFont = new FontDescription("Arial", 18);
            // Color converts to ColorDescription, and the text defaults to white while
            // WhiteBackground stays false.
            DefaultPlotTextColor = Color.White;
            PlotTexts = new List<PlotTextDescription>();
            PlotLabels = new List<PlotLabelDescription>();

            DisplayMode = 0;
            TimeWindow = "";
            TimeWindow1 = 0.0;
            // The time window starts as 0 to 1, with an empty TimeWindow string.
            TimeWindow2 = 1.0;
            // The default is 1, per the mapping above.
            FFtWindow = 1;

            YScaleModi = new List<int>();
            YAxisMode = new List<int>();
            YLog = new List<bool>();
            XLog = false;

            StatusLineWaveformIndex = -1;
            ShowStatusLine = true;

            TracesVisibility = new List<bool>();
            TracesLineWidth = new List<float>();
            TracesLinePrintingThickness = new List<AbstractCurve.Thickness>();

            YAxisDesc = new List<YAxisDescription>();
            FFTAmplitudeScalingVisible = false;

            IsBlockDescription = false;

            LegendDescriptions = new List<LegendDescription>();

            RulersLeft = new List<YAxisDescription>();
            RulersRight = new List<YAxisDescription>();
        }

    }

    /// <summary>
    /// AxisStates starts empty, while Formulas and Domain stay null until assigned.
    /// </summary>
    public class YAxisDescription {
        public int XPos, YPos;
        public bool IsAxisLocked;
        public int LabelFontStyle;
        public string LabelFontFamilyName;
        public float LabelFontEmSize;
        public bool IsCustomLabelActive;
        public string CustomLabel;
        public CustomLabelPosition LabelPosition;
        public List<AxisState> AxisStates = new List<AxisState>();
        
        public int ActiveFormulaIdx;
        public List<string> Formulas;
        public bool ShowMoreTicks;
        public bool ShowZeroLine;

        public Domain Domain;
        public int YAxisMode;
        public int FFTAmplitudeScaling;
        public int FFTAxisMode;
    }

    public class PlotTextDescription {
        public string Text;
        public FontDescription FontDescription;
        public ColorDescription Color;

        /// <summary>
        /// New texts have transparent background and border colours and no border.
        /// </summary>
        public ColorDescription BackColor = System.Drawing.Color.Transparent;
        public BorderType BorderType = BorderType.None;
        public ColorDescription BorderColor = System.Drawing.Color.Transparent;
        public float BorderThickness = 0.5f;

        public int Band;
        public double UPos;
        public double VPos;

        public int NumberOfDigits;
        public NumberFormattingMode NumberFormat;
        public bool ShowUnit;
    }
}
