/*
 * Keeps the program's settings in one shared instance. It starts with defaults, is replaced by
 * Load from an XML file or by Reset, and is written back by Store. XmlSerializer writes only
 * public members, so the private per-format dictionaries exist only while the program runs, while
 * the two setting lists are written through their get-only properties.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Xml.Serialization;

using Solrilor.DataSources;
using Solrilor.FileExport.UserInterface;
using Solrilor.TransPC.ColorSystem;
using Solrilor.Utils;
using Solrilor.HdfFiles;

namespace Solrilor.SyroRen
{
    public class ApplicationSettings
    {
        private ApplicationSettings()
        {
            // Skips the first two colours of the picker list and keeps at most 16. For example, a
            // list of 10 yields 8 colours taken from indices 2 to 9. The list must hold at least
            // two entries, or the array size goes negative and creating the array fails.
            int maxCount = Math.Min(ColorPickerEngine.Instance.TraceColorList.Count - 2, 16);

            TraceColors = new Int32[maxCount];

            for (int i = 0; i < maxCount; i++)
            {
                // The mask drops the alpha byte and keeps only RGB, so opaque red 0xFFFF0000 is
                // stored as 0xFF0000.
                TraceColors[i] = ColorPickerEngine.Instance.TraceColorList[i+2].ToArgb() & 0xffffff;
            }

            Language = "en";
            UseVectorSnapshot = true;
            FormulaEditor_ScalarValueFormat = NumberFormattingMode.Exponential;
            FormulaEditor_NumberOfDigits = 5;
            FormulaEditor_ShowUnit = true;
            TpcFileSaveDirectory = ApplicationInfo.DataPath;
            EnableDifferentDataReductionForECREvents = false;
            FileSaveDialog_Width = 450;
            FileSaveDialog_Height = 600;
            ARGBGridColor = Color.DimGray.ToArgb();
            ARGBBackColor = Color.Black.ToArgb();
            MinorGrid = false;
            HdfFormatVersion = HdfFormatVersion.V1;
            DefaultTextItemFont = new FontDescription("Arial", 12);
            DefaultTextItemColor = Color.White;
            LoadLastViewFile = true;
            LastViewFile = Path.Combine(Program.FileViewerPath, "SolrilorTemplate", "SolrilorTemplate.efv"); ;
        }

        /// <summary>
        /// Writes the current shared instance, after giving it a chance to prepare itself through
        /// BeforeStore.
        /// </summary>
        public static void Store(string filename)
        {
            AppzSettings.BeforeStore();

            var xmlSerializer = new XmlSerializer(typeof(ApplicationSettings));

            // FileMode.Create overwrites any existing file at this path.
            using (var fs = new FileStream(filename, FileMode.Create))
            {
                xmlSerializer.Serialize(fs, AppzSettings);
            }
        }

        /// <summary>
        /// FileMode.Open throws if the file is missing. The shared instance is replaced only after
        /// deserialization succeeds, so a failed load leaves the previous settings in place.
        /// </summary>
        public static void Load(string filename)
        {
            using (var fs = new FileStream(filename, FileMode.Open))
            {
                var xmlSerializer = new XmlSerializer(typeof(ApplicationSettings));
                _AppzSettings = (ApplicationSettings)xmlSerializer.Deserialize(fs);
            }

            // Runs on the newly loaded instance after the file stream has been closed.
            _AppzSettings.AfterLoad();
        }

        /// <summary>
        /// Callers that still hold the old instance keep seeing the old values, so read
        /// AppzSettings again after a reset.
        /// </summary>
        public static void Reset()
        {
            _AppzSettings = new ApplicationSettings();
        }

        private void BeforeStore()
        {

        }

        private void AfterLoad()
        {

        }

        public String Language;
        public bool LoadLastViewFile;
        public string LastViewFile;
        public Int32[] TraceColors;
        public Boolean UseVectorSnapshot;

        public bool FormulaEditor_ShowUnit;
        public NumberFormattingMode FormulaEditor_ScalarValueFormat;
        public int FormulaEditor_NumberOfDigits;
        public string TpcFileSaveDirectory;

        public Margins PageMargins = new Margins(50, 50, 50, 50);
        public Boolean PrinterLandscape = true;
        public String PrinterTimePerPageString = "";
        public PaperSource PrinterPaperSource = new PaperSource();
        /// <summary>
        /// Takes the default printer's name at the moment the instance is constructed.
        /// </summary>
        public String PrinterName = new PrinterSettings().PrinterName;
        public RectangleF PrintingLogoDimensions = new RectangleF(0.01f, 0.01f,0.10f, 0.10f);
        public Int32 BitmapDPI = 300;

        /// <summary>
        /// Starts empty rather than null, so callers can enumerate it without a null check.
        /// </summary>
        public string[] RecentFiles = new string[0] { };

        public string LastFileImportType = "Ascii File (*.asd)";
        public string FileImportPath = "";

        // File export settings by format name
        private readonly List<FileExportSetting> _FileExportSettings = new List<FileExportSetting>();

        /// <summary>
        /// Cache of name/value maps keyed by file format name, filled on demand by
        /// GetFileExportSettings.
        /// </summary>
        private readonly System.Collections.Generic.Dictionary<string, Dictionary<string, string>>
            _FileExportSettingDicts = new Dictionary<string, Dictionary<string, string>>();

        public int FileSaveDialog_Width;
        public int FileSaveDialog_Height;

        public bool EnableDifferentDataReductionForECREvents;
        public int TPC5CompressionLevel;
        
        public FontDescription DefaultTextItemFont;
        public ColorDescription DefaultTextItemColor;

        public int ARGBGridColor;
        public int ARGBBackColor;
        public bool MinorGrid;
        public bool MoreCurveDetails;
        public HdfFormatVersion HdfFormatVersion; 

        // File import settings by format name
        private readonly List<FileImportSetting> _FileImportSettings = new List<FileImportSetting>();

        private readonly System.Collections.Generic.Dictionary<string, Dictionary<string, string>>
            _FileImportSettingDicts = new Dictionary<string, Dictionary<string, string>>();
        public string LastFileExportType;

        public bool OpenImportedFilesInANewWaveform;

        /// <summary>
        /// Created with defaults when the type is first used, so AppzSettings is never null before
        /// Load is called.
        /// </summary>
        private static ApplicationSettings _AppzSettings = new ApplicationSettings();

        public static ApplicationSettings AppzSettings { get { return _AppzSettings; } }

        [XmlArray("FileExportSettings"), XmlArrayItem("FileExportSetting")]
        public List<FileExportSetting> FileExportSettings
        {
            get { return _FileExportSettings; }
        }

        /// <summary>
        /// Returns the map for this format, creating and caching an empty one on first request.
        /// Later calls with the same name return the same object, so changes made by the caller
        /// stay in memory. Keys are case-sensitive, and a null name makes the dictionary lookup
        /// throw.
        /// </summary>
        public Dictionary<string, string> GetFileExportSettings(string fileFormatName)
        {
            Dictionary<string, string> result;
            if (!_FileExportSettingDicts.TryGetValue(fileFormatName, out result))
            {
                result = new Dictionary<string, string>();
                _FileExportSettingDicts[fileFormatName] = result;
            }
            return result;
        }

        [XmlArray("FileImportSettings"), XmlArrayItem("FileImportSetting")]
        public List<FileImportSetting> FileImportSettings
        {
            get { return _FileImportSettings; }
        }

        /// <summary>
        /// Works the same as GetFileExportSettings, but uses the separate import cache, so import
        /// and export maps never share entries.
        /// </summary>
        public Dictionary<string, string> GetFileImportSettings(string fileFormatName)
        {
            Dictionary<string, string> result;
            if (!_FileImportSettingDicts.TryGetValue(fileFormatName, out result))
            {
                result = new Dictionary<string, string>();
                _FileImportSettingDicts[fileFormatName] = result;
            }
            return result;
        }

    }

    /// <summary>
    /// Name and Value are written as XML attributes of one element rather than as child elements.
    /// </summary>
    public class FileExportSettingValue
    {
        [XmlAttribute("Name")]
        public string Name;

        [XmlAttribute("Value")]
        public string Value;
    }

    public class FileImportSettingValue
    {
        [XmlAttribute("Name")]
        public string Name;

        [XmlAttribute("Value")]
        public string Value;
    }

}
