using System;
using System.Xml.Serialization;
using System.Diagnostics;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using Solrilor.Utils;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Utils.Win32.Dialog;
using Solrilor.Utils.Compression;

namespace Solrilor.Experiment
{
    ///<summary>
    ///Classe para manipular arquivos do experimento
    ///Esta classe tem a finalidade de jogar salvos novos arquivos de configuração caso necessário.
    ///Caso um arquivo de configuração seja alterado, deve ser feito um evento referente a ele e 
    ///realizadas as devidas operações dentro do metodo desse evento.
    ///</summary>
    public class ExperimentHandle
    {

        /// <summary>Sets the experiment set.</summary>
        private static ExperimentSet _experimentSet;

        /// <summary>Sets the path used by the experiment.</summary>
        private static string _experimentPath = null;

        /// <summary>The current experiment file</summary>
        private static string _currentExperimentFile = null;

        /// <summary>
        /// The experiment folder itself carries this extension. LookForExperiment and
        /// CreateNewExperiment depend on it.
        /// </summary>
        public const string DirectoryExperimentExtension_Dot = ".exp";
        public const string DirectoryDefaultExperiment = "default.exp";

        public const string ExperimentTemplates = "ExperimentTemplates";
        /// <summary>
        /// A file with this base name inside a copied directory is renamed by CopyDirectory.
        /// </summary>
        public const string TemplateFilename = "template";

        private const string SettingsFileSection = "SettingsFile";
        private const string LayoutElement = "Layout";
        private const string HardwareSettingsElement = "HardwareSettings";
        private const string FormulaElement = "Formula";
        private const string AutosequenceElement = "Autosequence";
        private const string ColorSchemeElement = "ColorScheme";

        /// <summary>
        /// Set only by Reset, which uses it to mute all events while the state is cleared.
        /// </summary>
        static private bool _suspendEvents = false;
        static private CustomDialog _openCustomExperimentDialog = null;

        #region Extensions

        /// <summary>
        /// The file extension filter exp
        /// </summary>
        public const string FileExtensionFilterExp =            "Experiment (*.exp)|*.exp";
        public const string FileExtensionFilterTpc =            "TransAS2 TPC (*.tpc)|*.tpc";
        public const string FileExtensionFilterTpc5 =            "Trace File (*.tpc5)|*.tpc5";
        public const string FileExtensionFilterTps5 =           "Spectrum File (*.tps5)|*.tps5";
        public const string FileExtensionFilterTdp =            "Page File (*.tdp)|*.tdp";
        public const string FileExtensionFilterBdf =            "BDF File (*.bdf)|*.bdf";
        public const string FileExtensionFilterTxt =            "Text File (*.txt)|*.txt";
        public const string FileExtensionFilterBat =                "Batch File (*.bat)|*.bat";
        public const string FileExtensionFilterFor =                "Formula File (*.for)|*.for";
        public const string FileExtensionFilterFnc =                "Function File (*.fnc)|*.fnc";
        public const string FileExtensionFilterTsf =            "TransAS Settings File (*.tsf)|*.tsf";
        public const string FileExtensionFilterRecordingLogs =  "Recording Logs (*.xml)|*.xml";
        public const string FileExtensionFilterDocu =           "TranAX Docu (*.tdoc)|*.tdoc";
        public const string FileExtensionFilterAsd =            "Ascii File (*.asd)|*.asd";
        public const string FileExtensionFilterWave =           "Audio File (*.wav)|*.wav";
        public const string FileExtensionFilterMp3 =            "Audio File (*.mp3)|*.mp3";
        public const string FileExtensionFilterJpg =                "Picture (*.jpg)|*.jpg";
        public const string FileExtensionFilterGif =                "Picture (*.gif)|*.gif";
        public const string FileExtensionFilterPng =                "Picture (*.png)|*.png";
        public const string FileExtensionFilterIco =                "Picture (*.ico)|*.ico";
        public const string FileExtensionFilterBmp =                "Picture (*.bmp)|*.bmp";
        public const string FileExtensionFilterMfc =            "Measurement Flow Control (*.mfc)|*.mfc";
        public const string FileExtensionFilterAutOld =         "Autosequence (*.aut)|*.aut";
        public const string FileExtensionFilterLay =                "Layout File (*.lay)|*.lay";
        public const string FileExtensionFilterAllSettings =        "All Settings (*.all)|*.all";
        public const string FileExtensionFilterDll =                "Dynamic Library (*.dll)|*.dll";
        public const string FileExtensionFilterXlsx =           "Open XML (*.xlsx)|*.xlsx";
        public const string FileExtensionFilterPdf =            "PDF File (*.pdf)|*.pdf";
        public const string FileExtensionFilterAll =            "All Files (*.*)|*.*";

        /// <summary>
        /// The file extension filter zip
        /// </summary>
        public const string FileExtensionFilterZip =            "Experiment Set (*.zip)|*.zip";

        /// <summary>
        /// The file extension filter color template folder
        /// </summary>
        public const string FileExtensionFilterCtf =            "Color Template File (*.ctf) | *.ctf";

        /// <summary>
        /// The file extension filter color template archive
        /// </summary>
        public const string FileExtensionFilterCtfZip =         "Color Template File (*.zip) | *.zip";

        /// <summary>
        /// The file extension filter tps.xml
        /// </summary>
        public const string FileExtensionFilterTpsXml =         "Hardware Settings (*.tps.xml) | *.tps.xml";

        /// <summary>
        /// The directory expression
        /// </summary>
        public const string DirectoryExpression =       "expr";

        /// <summary>
        /// The directory data
        /// </summary>
        public const string DirectoryData =             "data";

        /// <summary>
        /// The directory videos
        /// </summary>
        public const string DirectoryVideos =           "videos";

        /// <summary>
        /// The directory excel
        /// </summary>
        public const string DirectoryExcel =            "excel";

        /// <summary>
        /// The directory images
        /// </summary>
        public const string DirectoryImages =           "images";

        /// <summary>
        /// The file extension exp
        /// </summary>
        public const string FileExtensionExp_Dot =      ".exp";

        /// <summary>
        /// The file extension all
        /// </summary>
        public const string FileExtensionAll_Dot =      ".all";

        /// <summary>
        /// The file extension lay
        /// </summary>
        public const string FileExtensionLay_Dot =      ".lay";

        /// <summary>
        /// The file extension tps XML
        /// </summary>
        public const string FileExtensionTpsXml_Dot =   ".tps.xml";

        /// <summary>
        /// The file extension mfc
        /// </summary>
        public const string FileExtensionMfc_Dot =      ".mfc";

        /// <summary>
        /// The file extension aut
        /// </summary>
        public const string FileExtensionAutOld_Dot =   ".aut";

        /// <summary>
        /// The file extension for
        /// </summary>
        public const string FileExtensionFor_Dot =      ".for";

        /// <summary>
        /// The file extension FNC
        /// </summary>
        public const string FileExtensionFnc_Dot =      ".fnc";

        /// <summary>
        /// The file extension TPC
        /// </summary>
        public const string FileExtensionTpc_Dot =      ".tpc";

        /// <summary>
        /// The file extension TPC
        /// </summary>
        public const string FileExtensionTpc5_Dot =     ".tpc5";


        /// <summary>
        /// The file extension TPC
        /// </summary>
        public const string FileExtensionTps5_Dot =     ".tps5";

        /// <summary>
        /// The file extension TDP
        /// </summary>
        public const string FileExtensionTdp_Dot =      ".tdp";

        /// <summary>
        /// The file extension BDF
        /// </summary>
        public const string FileExtensionBdf_Dot =      ".bdf";

        /// <summary>
        /// The file extension CTF
        /// </summary>
        public const string FileExtensionCtf_Dot =      ".ctf";

        /// <summary>
        /// The file extension TSF
        /// </summary>
        public const string FileExtensionTsf_Dot =      ".tsf";

        /// <summary>
        /// The file extension TMP
        /// </summary>
        public const string FileExtensionTmp_Dot =      ".tmp";

        /// <summary>
        /// The file extension JPG
        /// </summary>
        public const string FileExtensionJpg_Dot =      ".jpg";

        /// <summary>
        /// The file extension JPEG
        /// </summary>
        public const string FileExtensionJpeg_Dot =     ".jpeg";

        /// <summary>
        /// The file extension BMP
        /// </summary>
        public const string FileExtensionBmp_Dot =      ".bmp";

        /// <summary>
        /// The file extension PNG
        /// </summary>
        public const string FileExtensionPng_Dot =      ".png";

        /// <summary>
        /// The file extension EMF
        /// </summary>
        public const string FileExtensionEmf_Dot =      ".emf";

        /// <summary>
        /// The file extension XML
        /// </summary>
        public const string FileExtensionXml_Dot =      ".xml";

        /// <summary>
        /// The file extension PDF
        /// </summary>
        public const string FileExtensionPdf_Dot =      ".pdf";

        /// <summary>
        /// The file extension dll
        /// </summary>
        public const string FileExtensionDll_Dot =      ".dll";

        /// <summary>
        /// The file extension exe
        /// </summary>
        public const string FileExtensionExe_Dot =      ".exe";

        /// <summary>
        /// The file extension TXT
        /// </summary>
        public const string FileExtensionTxt_Dot =      ".txt";

        /// <summary>
        /// The file extension XLSX
        /// </summary>
        public const string FileExtensionXlsx_Dot =     ".xlsx";

        /// <summary>
        /// The file extension ASD
        /// </summary>
        public const string FileExtensionAsd_Dot =      ".asd";

        /// <summary>
        /// The file extension TDM
        /// </summary>
        public const string FileExtensionTdm_Dot =      ".tdm";

        /// <summary>
        /// The file extension WAV
        /// </summary>
        public const string FileExtensionWav_Dot =      ".wav";

        /// <summary>
        /// The file extension ZIP
        /// </summary>
        public const string FileExtensionZip_Dot =      ".zip";

        /// <summary>
        /// Compound extensions listed here are matched whole by PathHelper.GetExtension. Add any
        /// new multi-dot extension here, or it is seen only by its last part.
        /// </summary>
        public static List<string> KnownExtensions = new List<string> { 
            FileExtensionTpsXml_Dot
        }; 

		/// <summary>
        /// The file extension EXP
        /// </summary>
        public const string FileExtensionExp =        "exp";

        /// <summary>
        /// The file extension ALL
        /// </summary>
        public const string FileExtensionAll =        "all";

        /// <summary>
        /// The file extension lay
        /// </summary>
        public const string FileExtensionLay =        "lay";

        /// <summary>
        /// The file extension TPS XML
        /// </summary>
        public const string FileExtensionTpsXml =     "tps.xml";

        /// <summary>
        /// The file extension MFC
        /// </summary>
        public const string FileExtensionMfc =        "mfc";

        /// <summary>
        /// The file extension FOR
        /// </summary>
        public const string FileExtensionFor =        "for";

        /// <summary>
        /// The file extension FNC
        /// </summary>
        public const string FileExtensionFnc =        "fnc";

        /// <summary>
        /// The file extension TPC
        /// </summary>
        public const string FileExtensionTpc =      "tpc";

        /// <summary>
        /// The file extension TPC
        /// </summary>
        public const string FileExtensionTpc5 =      "tpc5";

        /// <summary>
        /// The file extension TPC
        /// </summary>
        public const string FileExtensionTps5 =      "tps5";

        /// <summary>
        /// The file extension TDP
        /// </summary>
        public const string FileExtensionTdp =        "tdp";

        /// <summary>
        /// The file extension BDF
        /// </summary>
        public const string FileExtensionBdf =        "bdf";

        /// <summary>
        /// The file extension CTF
        /// </summary>
        public const string FileExtensionCtf =        "ctf";

        /// <summary>
        /// The file extension TSF
        /// </summary>
        public const string FileExtensionTsf =        "tsf";

        /// <summary>
        /// The file extension TMP
        /// </summary>
        public const string FileExtensionTmp =        "tmp";

        /// <summary>
        /// The file extension BMP
        /// </summary>
        public const string FileExtensionBmp =        "bmp";

        /// <summary>
        /// The file extension JPG
        /// </summary>
        public const string FileExtensionJpg =        "jpg";

        /// <summary>
        /// The file extension JPEG
        /// </summary>
        public const string FileExtensionJpeg =       "jpeg";

        /// <summary>
        /// The file extension PNG
        /// </summary>
        public const string FileExtensionPng =        "png";

        /// <summary>
        /// The file extension EMF
        /// </summary>
        public const string FileExtensionEmf =        "emf";

        /// <summary>
        /// The file extension XML
        /// </summary>
        public const string FileExtensionXml =        "xml";

        /// <summary>
        /// The file extension PDF
        /// </summary>
        public const string FileExtensionPdf =        "pdf";

        /// <summary>
        /// The file extension dll
        /// </summary>
        public const string FileExtensionDll =        "dll";

        /// <summary>
        /// The file extension TXT
        /// </summary>
        public const string FileExtensionTxt =        "txt";

        /// <summary>
        /// The file extension XLSX
        /// </summary>
        public const string FileExtensionXlsx =       "xlsx";

        /// <summary>
        /// The file extension ASD
        /// </summary>
        public const string FileExtensionAsd =        "asd";

        /// <summary>
        /// The file extension TDM
        /// </summary>
        public const string FileExtensionTdm =        "tdm";

        /// <summary>
        /// The file extension WAV
        /// </summary>
        public const string FileExtensionWav =        "wav";

        /// <summary>
        /// The file extension exe
        /// </summary>
        public const string FileExtensionExe =        "exe";
        
        /// <summary>
        /// The file extension BAT
        /// </summary>
        public const string FileExtensionBat =        "bat";

        /// <summary>
        /// The file extension ZIP
        /// </summary>
        public const string FileExtensionZip =        "zip";

        #endregion

        #region File names

        /// <summary>
        /// The file name temporary layout
        /// </summary>
        public const string FileExtensionTempLay =          "tmp.lay";
        /// <summary>
        /// The file name temporary layout (2)
        /// </summary>
        public const string FileExtensionTempLay2 =          "temporary.lay";

        /// <summary>
        /// The file name temporary hardware settings
        /// </summary>
        public const string FileExtensionTempTps =         "tmp.tps.xml";

        /// <summary>
        /// The file name temporary autosequence
        /// </summary>
        public const string FileExtensionTempMfc =         "tmp.mfc";

        /// <summary>
        /// The file name temporary formula
        /// </summary>
        public const string FileExtensionTempFor =         "tmp.for";

        /// <summary>
        /// The file name temporary function
        /// </summary>
        public const string FileExtensionTempFnc =         "tmp.fnc";

        /// <summary>
        /// The file name temporary page
        /// </summary>
        public const string FileExtensionTempTdp =           "tmp.tdp";

        /// <summary>
        /// The file name temporary experiment set
        /// </summary>
        public const string FileExtensionTempMSet =           "tmp.measconf";

        /// <summary>
        /// The file name last layout
        /// </summary>
        public const string FileLastLayout =       "lastlay.lay";

        /// <summary>
        /// The file name last hardware settings
        /// </summary>
        public const string FileLastTransPCSettings =    "lastsett.tps.xml";

        /// <summary>
        /// The file name last autosequence
        /// </summary>
        public const string FileLastAutoSequence =    "lastauto.aut";

        /// <summary>
        /// The file name last formula
        /// </summary>
        public const string FileLastFormula =    "lastfor.for";

        /// <summary>
        /// The file name last colors
        /// </summary>
        public const string FileLastInputColors =    "lastcolors.ctf";

        /// <summary>
        /// The file name last settings
        /// </summary>
        public const string FileLastSettings =    "LastSettings.xml";

        /// <summary>
        /// The file name last settings failure
        /// </summary>
        public const string FileLastSettingsFailure =    "LastSettings_failure.xml";

        /// <summary>
        /// The file name last all settings
        /// </summary>
        public const string FileLastAllSettings =    "lastallsettings.all";

        /// <summary>
        /// The file name last snapshot
        /// </summary>
        public const string FileLastSnapshot =      "lastsnapshot";

        /// <summary>
        /// The file name last snapshot (EMF)
        /// </summary>
        public const string FileLastSnapshotEmf =   "lastsnapshot.emf";

        /// <summary>
        /// The file name last snapshot (BMP)
        /// </summary>
        public const string FileLastSnapshotBmp =   "lastsnapshot.bmp";

        #endregion 

        /// <summary>
        /// Handler which starts when the experiment changed
        /// </summary>
        public static event EventHandler<ExpChgdEventArgs> ExperimentChanged;

        /// <summary>
        /// Handler which starts when save
        /// </summary>
        public static event EventHandler<SaveEventArgs> Save;

        /// <summary>
        /// Handler which starts when load
        /// </summary>
        public static event EventHandler<LoadEventArgs> Load;

        /// <summary>
        /// Handler which starts when entries in experiment set have changed
        /// </summary>
        public static event EventHandler<EntryEventArgs> EntriesChanged;

        /// <summary>
        /// Handler which starts before the experiment set is saved to disk.
        /// </summary>
        public static event EventHandler<SavingEventArgs> BeforeExperimentSetSaved;

        /// <summary>
        /// Handler which starts when the experiment set is changed.
        /// </summary>
        public static event EventHandler<ExperimentSetEventArgs> ExperimentSetChanged;

        /// <summary>
        /// Occurs when [experiment set loaded].
        /// </summary>
        public static event EventHandler<ExperimentSetEventArgs> ExperimentSetLoaded;

        /// <summary>
        /// Occurs when [experiment set loading].
        /// </summary>
        public static event EventHandler ExperimentSetLoading;

        /// <summary>
        /// Handler which starts while saving.
        /// </summary>
        public static event EventHandler<CheckSavingEventArgs> CheckSaving;

        /// <summary>
        /// Handler which starts when experiment set is renamed.
        /// </summary>
        public static event EventHandler ExperimentSetRenamed;

        /// <summary>
        /// Occurs when [settings changed].
        /// </summary>
        public static event EventHandler<ExperimentSetEventArgs> SettingsChanged;

        /// <summary>
        /// Raised by CreateNewExperimentSet. Handlers report success through SuccessfullyCreated.
        /// </summary>
        public static event EventHandler<CreateEventArgs> Create;

        /// <summary>
        /// Occurs when [new experiment set created].
        /// </summary>
        public static event EventHandler NewExperimentSetCreated;

        #region Event raisers

        /// <summary>
        /// Launches the experiment changed event.
        /// </summary>
        private static void RaiseExperimentChanged()
        {
            // SuspendEvents silences every raiser. Events that are skipped while it is set are not
            // queued or replayed.
            if (SuspendEvents)
            {
                return;
            }

            if (ExperimentChanged != null)
            {
                ExperimentChanged(null, new ExpChgdEventArgs(ExperimentPath, CurrentExperimentFile));
            }
        }

        /// <summary>
        /// Launches the experiment set loading event.
        /// </summary>
        private static void RaiseExperimentSetLoadingEvent()
        {
            if (SuspendEvents)
            {
                return;
            }

            if (ExperimentSetLoading != null)
            {
                ExperimentSetLoading(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Launches the save event.
        /// </summary>
        /// <param name="args"> The <see cref="SaveEventArgs" type="SaveEventArgs"/></param>
        private static void RaiseSaveEvent(SaveEventArgs args)
        {
            if (SuspendEvents)
            {
                return;
            }

            if (Save != null)
            {
                Save(null, args);
            }
        }

        /// <summary>
        /// Launches the load event.
        /// </summary>
        /// <param name="args"> The <see cref="LoadEventArgs" type="LoadEventArgs"/></param>
        private static void RaiseLoadEvent(LoadEventArgs args)
        {
            if (SuspendEvents)
            {
                return;
            }

            if (Load != null)
            {
                Load(null, args);
            }
        }

        /// <summary>
        /// Raises the entries changed event.
        /// </summary>
        /// <param name="args">The <see cref="EntryEventArgs"/> instance containing the event data.</param>
        private static void RaiseEntriesChangedEvent(EntryEventArgs args)
        {
            if (SuspendEvents)
            {
                return;
            }

            if (EntriesChanged != null)
            {
                EntriesChanged(null, args);
            }
        }

        /// <summary>
        /// Raises the before experiment set saved event.
        /// </summary>
        /// <param name="args">The <see cref="SavingEventArgs"/> instance containing the event data.</param>
        private static void RaiseBeforeExperimentSetSavedEvent(SavingEventArgs args)
        {
            if (SuspendEvents)
            {
                return;
            }

            if (BeforeExperimentSetSaved != null)
            {
                BeforeExperimentSetSaved(null, args);
            }
        }

        /// <summary>
        /// Raises the experiment set changed event.
        /// </summary>
        private static void RaiseExperimentSetChangedEvent()
        {
            if (SuspendEvents)
            {
                return;
            }

            if (ExperimentSetChanged != null)
            {
                ExperimentSetChanged(null, new ExperimentSetEventArgs(ExperimentSet));
            }
        }

        /// <summary>
        /// Raises the experiment set loaded event.
        /// </summary>
        private static void RaiseExperimentSetLoadedEvent()
        {
            if (SuspendEvents)
            {
                return;
            }

            if (ExperimentSetLoaded != null)
            {
                ExperimentSetLoaded(null, new ExperimentSetEventArgs(ExperimentSet));
            }
        }

        /// <summary>
        /// Raises the check saving event.
        /// </summary>
        /// <param name="args">The <see cref="CheckSavingEventArgs"/> instance containing the event data.</param>
        private static void RaiseCheckSavingEvent(CheckSavingEventArgs args)
        {
            if (SuspendEvents)
            {
                return;
            }

            if (CheckSaving != null)
            {
                CheckSaving(null, args);
            }
        }

        /// <summary>
        /// Raises the experiment set renamed event.
        /// </summary>
        private static void RaiseExperimentSetRenamedEvent()
        {
            if (SuspendEvents)
            {
                return;
            }

            if (ExperimentSetRenamed != null)
            {
                ExperimentSetRenamed(null, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the settings changed event.
        /// </summary>
        /// <param name="args">The <see cref="ExperimentSetEventArgs"/> instance containing the event data.</param>
        private static void RaiseSettingsChangedEvent(ExperimentSetEventArgs args)
        {
            if (SuspendEvents)
            {
                return;
            }

            if (SettingsChanged != null)
            {
                SettingsChanged(null, args);
            }
        }

        /// <summary>
        /// Raises the create event.
        /// </summary>
        /// <param name="args">The <see cref="CreateEventArgs"/> instance containing the event data.</param>
        private static void RaiseCreateEvent(CreateEventArgs args)
        {
            if (SuspendEvents)
            {
                return;
            }

            if (Create != null)
            {
                Create(null, args);
            }
        }

        /// <summary>
        /// Raises the new experiment set created event.
        /// </summary>
        private static void RaiseNewExperimentSetCreatedEvent()
        {
            if (SuspendEvents)
            {
                return;
            }

            if (NewExperimentSetCreated != null)
            {
                NewExperimentSetCreated(null, EventArgs.Empty);
            }
        }
        #endregion

        #region Event handlers

        /// <summary>
        /// Handles the EntriesChanged event of the _experimentSet control.
        /// </summary>
        /// <param name="sender">The <see cref="object"/> instance containing the event data.</param>
        /// <param name="e">The <see cref="EntryEventArgs"/> instance containing the event data.</param>
        private static void _experimentSet_EntriesChanged(object sender, EntryEventArgs e)
        {
            RaiseEntriesChangedEvent(e);
        }
        #endregion

        #region Tests
        /// <summary>Determines whether [is known archive] [the specified filepath].</summary>
        /// <param name="filepath">The filepath.</param>
        /// <returns> 
        ///   <c>true</c> if [is known archive] [the specified filepath]; otherwise, <c>false</c>.</returns>
        public static bool IsKnownArchive(string filepath)
        {
            bool alreadyLoaded;
            return IsKnownArchive(filepath, out alreadyLoaded);
        }
        /// <summary>Determines whether [is known archive] [the specified filepath].</summary>
        /// <param name="filepath">The filepath.</param>
        /// <param name="alreadyLoaded">if set to <c>true</c> [already loaded].</param>
        /// <returns> 
        ///   <c>true</c> if [is known archive] [the specified filepath]; otherwise, <c>false</c>.</returns>
        public static bool IsKnownArchive(string filepath, out bool alreadyLoaded)
        {
            // Path.GetExtension is called before the null check. A path with invalid characters
            // can throw before the guard is reached.
            string FileExtension = Path.GetExtension(filepath);
            alreadyLoaded = false;
            
            if (string.IsNullOrEmpty(filepath) || !File.Exists(filepath))
	        {
		        return false;
	        }

            try
            {
                // Any existing .zip file is treated as a known archive; its content is not
                // inspected. alreadyLoaded is always false here.
                if (FileExtension.Equals(FileExtensionZip_Dot, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            catch (Exception)
            { }

            return false;
        }

        public static bool IsKnownHdfExtension(string filePath) {
            // Null or empty paths are rejected first, because the IsXxx checks call ToLower on
            // Path.GetExtension's result.
            if (string.IsNullOrEmpty(filePath)) return false;
            if (IsTpc5(filePath)) return true;
            if (IsTps5(filePath)) return true;
            if (IsTdp(filePath)) return true;
            if (IsBdf(filePath)) return true;
            return false;
        }
        public static bool IsTpc5(string filePath) { return Path.GetExtension(filePath).ToLower() == FileExtensionTpc5_Dot; }
        public static bool IsTps5(string filePath) { return Path.GetExtension(filePath).ToLower()==FileExtensionTps5_Dot; }
        public static bool IsTdp(string filePath) { return Path.GetExtension(filePath).ToLower()==FileExtensionTdp_Dot; }
        public static bool IsBdf(string filePath) { return Path.GetExtension(filePath).ToLower() == FileExtensionBdf_Dot; }
        public static bool IsAllSettings(string filePath) { return Path.GetExtension(filePath).ToLower()==FileExtensionAll_Dot; }
        public static bool IsLay(string filePath) { return Path.GetExtension(filePath).ToLower()==FileExtensionLay_Dot; }
        public static bool IsFor(string filePath) { return Path.GetExtension(filePath).ToLower()==FileExtensionFor_Dot; }
        public static bool IsFnc(string filePath) { return Path.GetExtension(filePath).ToLower()==FileExtensionFnc_Dot; }
        public static bool IsAut(string filePath) { return Path.GetExtension(filePath).ToLower()==FileExtensionMfc_Dot; }
        public static bool IsCtf(string filePath) { return Path.GetExtension(filePath).ToLower()==FileExtensionCtf_Dot; }
        public static bool IsTxt(string filePath) { return Path.GetExtension(filePath).ToLower()==FileExtensionTxt_Dot; }
        public static bool IsVideo(string filePath) {
            bool check = false;
            // A video is recognised by extension only; the match ignores case.
            check |= Path.GetExtension(filePath).ToLower()==".avi";
            check |= Path.GetExtension(filePath).ToLower()==".divx";
            check |= Path.GetExtension(filePath).ToLower()==".mp4";
            check |= Path.GetExtension(filePath).ToLower()==".mpeg";
            check |= Path.GetExtension(filePath).ToLower()==".mpg";
            return check;
        }
        public static bool IsTpsXml(string filePath)
        {
            try
            {
                // The extension is read with KnownExtensions so ".tps.xml" is seen as one
                // extension. Errors count as "not a tps.xml file".
                return PathHelper.GetExtension(filePath, KnownExtensions).ToLower().Equals(FileExtensionTpsXml_Dot);
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static bool IsXlsx(string filePath) { return Path.GetExtension(filePath).ToLower()==FileExtensionXlsx_Dot; }
        public static bool IsZip(string filePath) { return Path.GetExtension(filePath).ToLower()==FileExtensionZip_Dot; }
        #endregion

        #region Experiment configuration

        /// <summary>Gets the last directory path.</summary>
        /// <value>The experiment path.</value>
        public static string ExperimentPath
        {
            get
            {
                // The getter never returns null, so Path.Combine calls do not throw when no
                // experiment is open.
                return _experimentPath ?? "";
            }
        }

        /// <summary>
        /// Sets the working directory.
        /// </summary>
        /// <param name="path">The path.</param>
        public static void SetWorkingDirectory(string path)
        {
            _experimentPath = path;
        }

        /// <summary>
        /// Gets the current experiment file.
        /// </summary>
        /// <value>The current experiment file.</value>
        public static string CurrentExperimentFile
        {
            get
            {
                return _currentExperimentFile;
            }
        }

        /// <summary>Loads the current experiment.</summary>
        /// <returns> </returns>
        private static bool LoadCurrentExperiment(bool loadExperimentSet)
        {

            if (!loadExperimentSet)
            {
                return true;
            }

            try
            {
                bool result = true;
                ExperimentFile experimentFile = null;

                experimentFile = ReadExperimentFile(CurrentExperimentFile);
                // A missing, unreadable or non-XML .exp file yields null, and the load is reported
                // as failed without a message.
                if (experimentFile == null) // No files or failed to read file
                {
                    return false;
                }

                string fileWithoutExtension = Path.GetFileNameWithoutExtension(CurrentExperimentFile);

                // Older .exp files may have no set path. The default is then "<exp file
                // name>.zip", kept as a relative path so that LoadActualExperimentSet resolves it
                // against the working directory.
                string file = string.IsNullOrEmpty(experimentFile.ExperimentSetFile) ? fileWithoutExtension + FileExtensionZip_Dot : experimentFile.ExperimentSetFile;

                if (loadExperimentSet)
                {
                    result = LoadActualExperimentSet(file, false);
                }                

                return result;
            }
            catch (IOException e)
            {
                // Only I/O errors reach the user. Any other failure, including serialization
                // errors, is silently reported as false.
                MsgBox.Show(e.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the path of the currently loaded experiment set.
        /// </summary>
        /// <returns>The path of the currently loaded experiment set.</returns>
        public static string ExperimentSetFilepath
        {
            get
            {
                // An empty string, not null, means no set is open.
                if (ExperimentSet == null)
                {
                    return "";
                }

                return ExperimentSet.Filepath;
            }
        }
        #endregion
        #region Experiment set methods

        /// <summary>Gets a <see cref="ExperimentSet"/> object.</summary>
        /// <value>The experiment set object.</value>
        public static ExperimentSet ExperimentSet
        {
            get
            {
                return _experimentSet;
            }
        }
        #endregion

        /// <summary>
        /// Combines the file filters.
        /// </summary>
        /// <param name="filters">The filters.</param>
        /// <returns></returns>
        public static string CombineFileFilters(params string[] filters)
        {

            return CombineFileFilters(false, filters);
        }
        /// <summary>
        /// Combines the file filters.
        /// </summary>
        /// <param name="generateAllFilter">if set to <c>true</c> [generate all filter].</param>
        /// <param name="filters">The filters.</param>
        /// <returns></returns>
        public static string CombineFileFilters(bool generateAllFilter, params string[] filters)
        {
            int dummy;
            return CombineFileFilters(generateAllFilter, out dummy, filters);
        }

        /// <summary>
        /// Combines the file filters.
        /// </summary>
        /// <param name="generateAllFilter">if set to <c>true</c> [generate all filter].</param>
        /// <param name="countFilters">If finished the value is the number of filters supplied in the control</param>
        /// <param name="filters">The filters.</param>
        /// <returns></returns>
        public static string CombineFileFilters(bool generateAllFilter, out int countFilters, params string[] filters)
        {
            string file_filter = "";
            List<string> extensions = new List<string>();
            // Every filter must be a "Name|pattern" pair. With generateAllFilter, the pattern is
            // taken from index 1, and a string without "|" throws.
            countFilters = filters.Length;

            for (int i = 0; i < filters.Length; i++)
            {
                if (generateAllFilter)
                {
                    string[] tmp = filters[i].Split(new string[] { "|" }, StringSplitOptions.None);
                    extensions.Add(tmp[1]);
                }
                if ((i + 1) != filters.Length)
                {
                    file_filter = file_filter + filters[i] + "|";
                }
                else
                {
                    file_filter += filters[i];
                }
            }

            if (generateAllFilter)
            {
                // Example: filters for .exp and .lay give "All Formats (*.exp,*.lay)|*.exp;*.lay",
                // appended as the last entry. countFilters then counts it too, so FilterIndex can
                // select it.
                file_filter = file_filter + "|" + GenerateFileFilter("All Formats", extensions.ToArray());
                countFilters = countFilters + 1;
            }
            return file_filter;
        }

        /// <summary>
        /// Generates the file filter.
        /// </summary>
        /// <param name="FilterName">Name of the filter.</param>
        /// <param name="extensions">The extensions.</param>
        /// <returns></returns>
        public static string GenerateFileFilter(string FilterName, params string[] extensions)
        {
            string format = FilterName;
            string filters = "";
            for (int i = 0; i < extensions.Length; i++)
            {
                if ((i + 1) != extensions.Length)
                {
                    filters = filters + extensions[i] + ",";

                }
                else
                {
                    filters += extensions[i];
                }
            }
            // The commas in the label become semicolons in the pattern, because file dialogs
            // separate several patterns with ';'. An empty extensions list gives "Name ()|".
            format = format + " (" + filters + ")|" + filters.Replace(',', ';');
            return format;
        }
        /// <summary>
        /// Gets or sets the open custom experiment dialog.
        /// </summary>
        /// <value>The open custom experiment dialog.</value>
        public static CustomDialog OpenCustomExperimentDialog
        {
            get
            {
                return _openCustomExperimentDialog;
            }
            set
            {
                _openCustomExperimentDialog = value;
            }
        }
        /// <summary>
        /// Gets the experiment image path.
        /// </summary>
        /// <value>The experiment image path.</value>
        public static string ExperimentImagePath
        {
            get
            {
                return Path.Combine(ExperimentPath, ExperimentHandle.DirectoryImages);
            }
        }
        /// <summary>
        /// Represents an experiment changed event args.
        /// </summary>
        public class ExpChgdEventArgs : EventArgs
        {
            private readonly string _experimentPath = null;
            private readonly string _experimentFilepath = null;
            /// <summary>
            /// Initializes a new instance of the <see cref="ExpChgdEventArgs"/> class.
            /// </summary>
            /// <param name="experimentPath">The experiment path.</param>
            /// <param name="experimentFilepath">The experiment filepath.</param>
            public ExpChgdEventArgs(string experimentPath, string experimentFilepath)
            {
                _experimentPath = experimentPath;
                _experimentFilepath = experimentFilepath;
            }

            /// <summary>
            /// Gets the path.
            /// </summary>
            /// <value>The path.</value>
            public string ExperimentPath { get { return _experimentPath; } }

            /// <summary>
            /// Gets the file.
            /// </summary>
            /// <value>The file.</value>
            public string ExperimentFilepath { get { return _experimentFilepath; } }
        }

        /// <summary>
        /// Represents an file changed event args.
        /// </summary>
        public class FileChangedEventArgs : EventArgs
        {
            #region Private Fields
            private readonly string _file = null;
            #endregion

            /// <summary>
            /// Initializes a new instance of the <see cref="FileChangedEventArgs"/> class.
            /// </summary>
            /// <param name="file">The file.</param>
            public FileChangedEventArgs(string file)
            {
                _file = file;
            }

            /// <summary>
            /// Gets the file.
            /// </summary>
            /// <value>The file.</value>
            public string File { get { return _file; } }

            /// <summary>
            /// Gets the absolute filepath.
            /// </summary>
            /// <value>The absolute filepath.</value>
            public string AbsoluteFilepath
            {
                get
                {
                    string path = File;
                    if (string.IsNullOrEmpty(path))
                    {
                        return null;
                    }

                    if (!Path.IsPathRooted(path))
                    {
                        // A relative file name is resolved against the current working directory
                        // when it is read, not when the arguments were created.
                        path = Path.Combine(ExperimentPath, path);
                    }

                    return path;
                }
            }
        }

        /// <summary>
        /// Delegate to open custom experiment dialog
        /// </summary>
        /// <param name="initialPath"></param>
        /// <param name="filename"></param>
        /// <param name="templateExperimentPath"></param>
        /// <param name="descriptions"></param>
        /// <returns></returns>
        public delegate DialogResult CustomDialog(string initialPath, out string filename, out string templateExperimentPath, out List<LocalizableDescription> descriptions);

        /// <summary>Is experiment suspend operations.</summary>
        public static bool SuspendEvents
        {
            get { return _suspendEvents; }
            private set { _suspendEvents = value; }
        }

        /// <summary>Reset the settings and experiment set of the active experiment.</summary>
        public static void Reset()
        {
            // Events are suppressed during the reset, so subscribers see no close or change
            // notifications. They are switched back on afterwards only if nothing throws.
            SuspendEvents = true;

            // Forget all configurations
            _currentExperimentFile = null;
            SetWorkingDirectory(null);

            // CloseExperimentSet detaches the handlers before disposing, so the disposed set
            // cannot raise events into this class.
            CloseExperimentSet();

            SuspendEvents = false;
        }

        #region Extended methods 

        /// <summary>Extends the file path.</summary>
        /// <param name="filename">The filename.</param>
        /// <returns> </returns>
        public static string ExtendFilePath(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return "";
            }
            if (!Path.IsPathRooted(filename))
            {
                // Bare file names are placed under the data folder. Paths with a folder part are
                // only rooted at the experiment. For example, "a.tpc5" becomes
                // "<ExperimentPath>\data\a.tpc5".
                if (!FileHelper.IsRelativePath(filename))
                {
                    filename = Path.Combine(DirectoryData, filename);
                }
                filename = Path.Combine(ExperimentPath, filename);
            }
            return filename;
        }

        /// <summary>Extends the filepath.</summary>
        /// <param name="filename">The filename.</param>
        /// <returns> </returns>
        public static string ExtendFilepath(string filename)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return "";
            }
            if (!Path.IsPathRooted(filename))
            {
                filename = Path.Combine(ExperimentPath, filename);
            }
            return filename;
        }

        #endregion Extended methods

        /// <summary>Creates a new experiment.</summary>
        /// <returns> </returns>
        public static bool CreateNewExperiment(Control owner)
        {
            bool result = false;
            try
            {
                // The application's data path is the default start folder. It falls back to the
                // parent of the current experiment folder.
                string initialPath = ApplicationInfo.DataPath;
                if (string.IsNullOrEmpty(initialPath))
                {
                    initialPath = Path.GetDirectoryName(ExperimentPath);
                }

                DialogResult userResult = DialogResult.None;
                string filepath = "";
                string templatePath = "";
                List<LocalizableDescription> descriptions = new List<LocalizableDescription>();

                if (OpenCustomExperimentDialog != null)
                {
                    // Use a custom dialog (defined in application project)
                    userResult = OpenCustomExperimentDialog(initialPath, out filepath, out templatePath, out descriptions);
                }
                else
                {
                    using (SaveFileDialog fileDlg = new SaveFileDialog())
                    {
                        fileDlg.Filter = FileExtensionFilterExp;
                        userResult = FileHelper.ShowDialog(fileDlg, owner, "NewExperiment", initialPath);
                        filepath = fileDlg.FileName;
                    }
                }

                if (userResult == DialogResult.OK)
                {
                    bool doesSomethingIfCancelled;
                    // The current experiment is saved without a prompt before switching. The
                    // cancel result is ignored, because no prompt was possible.
                    SaveExperiment(false, out doesSomethingIfCancelled);

                    string experimentFilename = Path.GetFileNameWithoutExtension(filepath);
                    // The chosen path is used as the experiment folder. For example, picking
                    // "C:\m\run.exp" gives the archive "C:\m\run.exp\run.zip" and the file
                    // "C:\m\run.exp\run.exp".
                    string experimentPath = filepath;
                    string fileName = string.Format("{0}.{1}", experimentFilename, FileExtensionZip);
                    string fileWithPath = Path.Combine(experimentPath, fileName);

                    string expFilename = Path.Combine(experimentPath, Path.GetFileName(filepath));

                    CreateNewExperiment(expFilename, fileWithPath, templatePath);

                    LoadExperimentFile(expFilename, true);

                    // The descriptions from the custom dialog are added only after loading, to the
                    // set that is then active. With the plain save dialog, the list stays empty.
                    if (ExperimentSet != null)
                    {
                        ExperimentSet.Settings.LocalizableDescriptions.AddRange(descriptions);
                    }

                    result = expFilename.Equals(CurrentExperimentFile, StringComparison.OrdinalIgnoreCase);
                }
            }
            catch (Exception)
            {
                result = false;
            }

            // NewExperimentSetCreated is raised only after a fully successful run. A cancelled
            // dialog or any exception both give false.
            if (result)
            {
                RaiseNewExperimentSetCreatedEvent();
            }

            return result;
        }

        /// <summary>
        /// Creates a new experiment set.
        /// </summary>
        public static void CreateNewExperimentSet()
        {
            CreateEventArgs args = new CreateEventArgs();
            args.Options = ExperimentEventOptions.SaveExperimentSetFile;
            RaiseCreateEvent(args);
            if (args.SuccessfullyCreated)
            {
                RaiseNewExperimentSetCreatedEvent();
            }
        }

        /// <summary>
        /// Creates a new experiment set.
        /// </summary>
        /// <param name="experimentFilepath">The experiment filepath.</param>
        /// <param name="experimentSetFilepath">The experiment set filepath.</param>
        /// <param name="templateExperimentSetFilepath">The template experiment set filepath.</param>
        public static void CreateNewExperiment(string experimentFilepath, string experimentSetFilepath, string templateExperimentSetFilepath)
        {
            CreateNewExperiment(experimentFilepath, experimentSetFilepath, templateExperimentSetFilepath, null, null);
        }
        /// <summary>
        /// Creates new experiment configured by the specified parameters.
        /// </summary>
        /// <param name="experimentFilepath">The experiment filepath.</param>
        /// <param name="experimentSetFilepath">The experiment set filepath.</param>
        /// <param name="templateExperimentSetFilepath">The template experiment filepath (template zip file).</param>
        /// <param name="settings">The experiment settings.</param>
        public static void CreateNewExperiment(string experimentFilepath, string experimentSetFilepath, string templateExperimentSetFilepath, ExperimentSettings settings, IWin32Window parentWindow)
        {
            try
            {
                string expPath = Path.GetDirectoryName(experimentFilepath);

                // The folder holding the experiment file is forced to end in exactly ".exp", and
                // the comparison is case-sensitive. For example, "C:\m\run\run.exp" creates
                // "C:\m\run.exp", while the .exp file itself is still written into "C:\m\run".
                if (!Path.HasExtension(expPath) || !Path.GetExtension(expPath).Equals(DirectoryExperimentExtension_Dot))
                {
                    expPath += DirectoryExperimentExtension_Dot;
                }

                Directory.CreateDirectory(expPath);

                CreateDefaultFolders(expPath);

                // The .exp file is written before the template archive is copied, so it points to
                // the archive even if the copy then fails.
                SaveExperimentFile(experimentFilepath, experimentSetFilepath);

                // Copy template
                if (!string.IsNullOrEmpty(templateExperimentSetFilepath) && File.Exists(templateExperimentSetFilepath))
                {
                    try
                    {
                        string templateFileName = Path.GetFileName(experimentSetFilepath);
                        string templateCopy = Path.Combine(expPath, templateFileName);

                        // File.Copy without overwrite throws if an archive with that name already
                        // exists. The error is shown to the user and creation goes on without the
                        // template.
                        File.Copy(templateExperimentSetFilepath, templateCopy);                        
                    }
                    catch (Exception err)
                    {
                        Solrilor.Utils.Win32.Dialog.MsgBox.Show(err.Message, "Error copying default experiment");
                    }
                }
                else if (!string.IsNullOrEmpty(experimentSetFilepath))
                {
                    List<string> srcPaths = new List<string>();
                    if (settings != null && settings.IncludeDataFolder)
                    {
                        string folder = Path.Combine(ExperimentPath, ExperimentHandle.DirectoryData);
                        srcPaths.Add(folder);
                    }
                    if (settings != null && settings.IncludeExpressionFolder)
                    {
                        string folder = Path.Combine(ExperimentPath, ExperimentHandle.DirectoryExpression);
                        srcPaths.Add(folder);
                    }
                    if (srcPaths.Count > 0)
                    {
                        using (Solrilor.Controls.DirectoryCopierDialog copier = new Solrilor.Controls.DirectoryCopierDialog())
                        {
                            copier.StartPosition = FormStartPosition.CenterParent;
                            CopyPathItem item = new CopyPathItem();
                            item.DestPath = Path.GetDirectoryName(experimentSetFilepath);
                            item.SrcPaths.AddRange(srcPaths);
                            copier.CopyItems.Add(item);
                            copier.ShowDialog(parentWindow);
                        }
                    }

                    using (ExperimentSet set = ExperimentSet.OpenExperimentSet(experimentSetFilepath))
                    {
                        SaveEventArgs args = new SaveEventArgs();
                        args.SaveAs = true;
                        // ExperimentSet is the currently active set and may be null. The new
                        // archive goes in ExperimentSetAs, and its handle is disposed when the
                        // handlers return.
                        args.ExperimentSet = ExperimentSet;
                        args.ExperimentSetAs = set;

                        RaiseSaveEvent(args);
                    }
                }
            }
            catch (Exception err)
            {
                Solrilor.Utils.Win32.Dialog.MsgBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// Creates the default folders for an experiment.
        /// </summary>
        /// <param name="experimentPath">Path of the experiment.</param>
        private static void CreateDefaultFolders(string experimentPath)
        {
            if (string.IsNullOrEmpty(experimentPath))
            {
                return;
            }
            try
            {
                if (Directory.Exists(experimentPath))
                {
                    string folder = Path.Combine(experimentPath, ExperimentHandle.DirectoryData);
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                    folder = Path.Combine(experimentPath, ExperimentHandle.DirectoryExpression);
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>Loads an experiment.</summary>
        /// <returns> </returns>
        public static void LoadExperiment(IWin32Window parent, Action showInfoDialog)
        {
            using (OpenFileDialog fileDlg = new OpenFileDialog())
            {
                string initialPath = ApplicationInfo.DataPath;
                if (string.IsNullOrEmpty(initialPath))
                {
                    initialPath = Path.GetDirectoryName(ExperimentPath);
                }
                int countFilters;
                fileDlg.Filter = CombineFileFilters(true, out countFilters, new string[] { FileExtensionFilterExp, FileExtensionFilterLay });
                // FilterIndex is 1-based, so countFilters selects the final "All Formats" entry by
                // default.
                fileDlg.FilterIndex = countFilters;

                DialogResult result = FileHelper.ShowDialog(fileDlg, parent, "OpenExperiment", initialPath, (string filename) =>
                {
                    return Path.GetDirectoryName(filename);
                },showInfoDialog);

                if (result == DialogResult.OK)
                {
                    LoadExperiment(fileDlg.FileName, true);
                }
            }
        }
        private static void ConfigureFiles(string filepath, out string fnl, out string fna, out string fnf, out string fns, out string fnc)
        {
            fnl = "";
            fna = "";
            fnf = "";
            fns =  "";
            fnc = "";
            string fileExtension = Path.GetExtension(filepath);
            bool foundSettings = false;
            if (File.Exists(filepath))
            {
                // The .all check ignores case. When the settings file cannot be parsed,
                // foundSettings is false and the last* default names are used.
                if (fileExtension.Equals(FileExtensionAll_Dot, StringComparison.OrdinalIgnoreCase))
                {
                    foundSettings = ReadAllSettings(filepath, out fnl, out fns, out fnf, out fna, out fnc);
                }
                else if (fileExtension.Equals(FileExtensionLay_Dot, StringComparison.OrdinalIgnoreCase))
                {
                    GetAllSettingsOld(filepath, out fnl, out fna, out fnf, out fns, out fnc);
                    foundSettings = true;
                }
            }

            // The defaults are bare file names, not paths. They are resolved later by whatever
            // consumes the template configuration.
            if (!foundSettings)
            {
                fnl = FileLastLayout;
                fns = FileLastTransPCSettings;
                fnf = FileLastFormula;
                fna = FileLastAutoSequence;
                fnc = FileLastInputColors;
            }
        }

        /// <summary>
        /// Loads an experiment identified by the <paramref name="filepath" />.
        /// </summary>
        /// <param name="filepath">The filepath of the experiment to load.</param>
        public static void LoadExperiment(string filepath, bool userInteractionPermitted)
        {
            LoadExperiment(filepath, false, userInteractionPermitted);
        }


        public static string LookForExperiment(string filepath)
        {
            string tmpFilepath = filepath;

            // Walks up the parent directories until it reaches an existing directory whose name
            // ends in ".exp", ignoring case. It returns null or empty when the root is passed
            // without a match. A file named "x.exp" does not stop the walk, because it is not a
            // directory.
            while (!string.IsNullOrEmpty(tmpFilepath) && (!tmpFilepath.ToLower().EndsWith(".exp") || !DirectoryHelper.IsDirectory(tmpFilepath)))
            {
                tmpFilepath = Path.GetDirectoryName(tmpFilepath);
            }

            filepath = tmpFilepath;

            return filepath;
        }

        public static string LookForExperimentFile(string filepath)
        {
            string desiredExperimentSetFilename = filepath;
            string[] desiredExperimentSetCandidates = null;
            string experimentDirectory = LookForExperiment(filepath);
            if (string.IsNullOrEmpty(experimentDirectory))
            {
                return null;
            }

            // If several .exp files sit in the folder, the first one the file system returns is
            // used. That order is not defined.
            desiredExperimentSetCandidates = Directory.GetFiles(experimentDirectory, "*.exp");

            if (desiredExperimentSetCandidates.Length == 0)
            {
                return null;
            }

            return desiredExperimentSetCandidates[0];
        }

        /// <summary>
        /// Loads an experiment identified by the <paramref name="filepath" />.
        /// </summary>
        /// <param name="filepath">The filepath of the experiment to load.</param>
        public static void LoadExperiment(string filepath, bool loadWithoutSaving, bool userInteractionPermitted)
        {
            LoadExperiment(filepath, loadWithoutSaving, true, userInteractionPermitted);
        }

        private static void CheckBeforeSavingExperimentSet(bool loadWithoutSaving, bool userInteractionPermitted, out bool cancel)
        {
            cancel = false;

            if (!loadWithoutSaving)
            {
                SaveExperimentSet(userInteractionPermitted, out cancel);
            }
        }

        /// <summary>Loads the experiment.</summary>
        /// <param name="filepath"> The filepath.</param>
        public static void LoadExperiment(string filepath, bool loadWithoutSaving, bool loadExperimentSet, bool userInteractionPermitted)
        {
            try
            {

                bool cancel;
                // Look for a *.exp file
                string desiredExperimentSetFilename = LookForExperimentFile(filepath);
                if (!string.IsNullOrEmpty(desiredExperimentSetFilename))
                {
                    filepath = desiredExperimentSetFilename;
                }

                // The originally requested path is kept because it names the .lay or .all file
                // whose settings are imported. filepath itself is replaced by the enclosing .exp
                // folder.
                string originalFilepath = filepath;

                bool isSimpleFile = Path.GetExtension(filepath).ToLower().Equals(FileExtensionLay_Dot) || Path.GetExtension(filepath).ToLower().Equals(FileExtensionAll_Dot);

                // A non-short-circuit OR is used, so both operands are always evaluated.
                // IsDirectory is called even for .lay or .all paths.
                if (DirectoryHelper.IsDirectory(filepath) | isSimpleFile)
                {
                    if (isSimpleFile)
                    {
                        filepath = LookForExperiment(filepath);
                    }

                    // A directory or simple file outside any .exp folder falls through with
                    // nothing loaded and no message. LookForExperiment then returns null or empty,
                    // and the ToLower call throws into the catch below.
                    if (filepath.ToLower().EndsWith(".exp"))
                    {
                        string fnl, fna, fnf, fns, fnc = null;

                        ConfigureFiles(originalFilepath, out fnl, out fna, out fnf, out fns, out fnc);
                        if (CheckIfFormulaEmpty(fnf))
                            fnf = null;

                        string[] temp = filepath.Split(new string[] { Path.DirectorySeparatorChar.ToString() }, StringSplitOptions.None);
                        string directory = temp[temp.Length - 1];
                        string currentExperimentFile = Path.Combine(filepath, directory);

                        string originalFileName = Path.GetFileName(originalFilepath);

                        string fileWithoutExtension = originalFileName;

                        // The archive takes the name of the requested file with a .zip extension.
                        // For example, "C:\m\a.exp\cfg.lay" becomes "C:\m\a.exp\cfg.zip", not
                        // "a.zip".
                        string file = Path.Combine(filepath, Path.ChangeExtension(fileWithoutExtension, FileExtensionZip_Dot));
                        
                        // Check if the file has not been loaded yet.
                        if (ExperimentSet != null && ExperimentSet.Filepath.Equals(file, StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }

                        // The save prompt comes after the already-loaded check, so the user is not
                        // asked to save when nothing would change. A cancel leaves the current
                        // experiment fully intact, because no state has been assigned yet.
                        CheckBeforeSavingExperimentSet(loadWithoutSaving, userInteractionPermitted, out cancel);
                        if (cancel)
                        {
                            return;
                        }

                        _currentExperimentFile = currentExperimentFile;

                        SetWorkingDirectory(filepath);

                        // The old settings files are written into the archive and the handle is
                        // disposed at once. This ensures the archive is closed before
                        // LoadActualExperimentSet opens it read-write.
                        using (var expSet = ExperimentSet.OpenExperimentSet(file))
                        {
                            expSet.SetTemplateConfiguration(fnl, fna, fnf, fns, fnc);
                        }

                        // Callback
                        if (loadExperimentSet)
                        {
                            LoadActualExperimentSet(file, true);
                        }

                        // The .exp file is rewritten with a null set path, so it records whichever
                        // set is active after loading, stored relative to the working directory.
                        SaveExperimentFile(_currentExperimentFile, null);

                        RaiseExperimentChanged();

                        #region Set protection flags.
                        // The layout and the protected settings are saved right after conversion,
                        // so the imported data is held in the archive at once. Without this, a
                        // later close could save nothing.
                        if (ExperimentSet != null)
                        {
                            // Set some protection flags. These are different from before (in old versions these files were MRU).
                            ExperimentSet.SaveLayout();
                            ExperimentSet.Settings.IsProtected = true;
                            ExperimentSet.SaveSettings();
                        }
                        #endregion
                    }
                }
                else
                {
                    ExperimentFile expFile = ReadExperimentFile(filepath);
                    if (expFile != null)
                    {
                        string expSetFile = string.IsNullOrEmpty(expFile.ExperimentSetFile) ? Path.GetFileNameWithoutExtension(filepath) + FileExtensionZip_Dot : expFile.ExperimentSetFile;

                        // A relative set path in the .exp file is resolved against the .exp file's
                        // own folder, not against the current working directory.
                        if (!Path.IsPathRooted(expSetFile))
                        {
                            expSetFile = Path.Combine(Path.GetDirectoryName(filepath), expSetFile);
                        }

                        if (ExperimentSet != null && ExperimentSet.Filepath.Equals(expSetFile, StringComparison.OrdinalIgnoreCase))
                        {
                            return;
                        }
                    }

                    CheckBeforeSavingExperimentSet(loadWithoutSaving, userInteractionPermitted, out cancel);
                    if (cancel)
                    {
                        return;
                    }

                    LoadExperimentFile(filepath, loadExperimentSet);
                }
                // The data and expr folders are recreated on every load, including for older
                // experiments that lack them. CreateDefaultFolders does nothing if the directory
                // does not exist.
                CreateDefaultFolders(ExperimentPath);
                
            }
            catch (Exception err)
            {
                // Error showing
                Solrilor.Utils.Win32.Dialog.MsgBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        /// <summary>
        /// Loads the experiment file.
        /// </summary>
        /// <param name="filepath">The filepath.</param>
        private static void LoadExperimentFile(string fielpath, bool loadExperimentSet)
        {
            if (string.IsNullOrEmpty(fielpath) || !File.Exists(fielpath))
            {
                return;
            }

            string directory = Path.GetDirectoryName(fielpath);
            // Loading from the folder that is already the working directory does nothing. This
            // also stops the recursion when LoadActualExperimentSet calls back into LoadExperiment
            // for the same folder.
            if (!string.IsNullOrEmpty(_experimentPath) && _experimentPath.Equals(directory, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            _currentExperimentFile = fielpath;

            // Set current experiment
            SetWorkingDirectory(directory);

            // Callback to load experiment set
            if (LoadCurrentExperiment(loadExperimentSet))
            {
                RaiseExperimentChanged();
            }
            else
            {
                // When the set fails to load, the file and working directory are cleared so no
                // half-loaded experiment remains. ExperimentChanged is not raised in that case.
                _currentExperimentFile = null;
                SetWorkingDirectory(null);
            }
        }

        /// <summary>Renames the experiment set files.</summary>
        /// <param name="experimentPath"> The experiment path.</param>
        public static void RenameExperimentSetFiles(string archiveFilepath, string filename)
        {
            using (var expSet = ExperimentSet.OpenExperimentSet(archiveFilepath))
            {
                string filenameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
                expSet.LayoutFilepath = filenameWithoutExtension + FileExtensionLay_Dot;
                expSet.AutoSequenceFilepath = filenameWithoutExtension + FileExtensionMfc_Dot;
                expSet.HardwareSettingsFilepath = filenameWithoutExtension + FileExtensionTpsXml_Dot;
                expSet.ColorSettingsFilepath = filenameWithoutExtension + FileExtensionCtf_Dot;
            }
        }

        /// <summary>Closes the script set.</summary>
        private static void CloseExperimentSet()
        {
            // The handlers are removed before Dispose, so events raised while disposing are not
            // forwarded. A removal that does not match an attached handler has no effect.
            if (_experimentSet != null)
            {
                _experimentSet.EntriesChanged -= new EventHandler<EntryEventArgs>(_experimentSet_EntriesChanged);
                _experimentSet.CheckSavingProcess -= _experimentSet_CheckSavingProcess;
                _experimentSet.ExperimentSetRenamed -= new EventHandler(_experimentSet_ExperimentSetRenamed);
                _experimentSet.SettingsChanged -= _experimentSet_SettingsChanged;
                _experimentSet.Dispose();
                _experimentSet = null;
            }
        }

        #region Experiment Set: Load

        /// <summary>
        /// Loads an experiment set from a file path given by the user on a dialog.
        /// </summary>
        /// <param name="window">The parent window to hold the loading dialog.</param>
        public static void LoadExperimentSet(IWin32Window window)
        {
            using (OpenFileDialog fileDlg = new OpenFileDialog())
            {
                string startupPath = !string.IsNullOrEmpty(ExperimentPath) ? ExperimentPath : ApplicationInfo.DataPath;

                // ValidateNames is off, so the dialog accepts names it would otherwise reject,
                // such as paths inside archives.
                fileDlg.ValidateNames = false;
                fileDlg.Filter = FileExtensionFilterZip;
                DialogResult result = FileHelper.ShowDialog(fileDlg, window, "ExperimentSetDialog", startupPath);
                if (result == DialogResult.OK)
                {
                    bool isLocked;
                    LoadExperimentSet(fileDlg.FileName, true, out isLocked);
                    if (isLocked)
                    {
                        MsgBox.Show(string.Format(Experiment.FileIsLocked, fileDlg.FileName), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                }
            }
        }


        /// <summary>Loads an experiment set.</summary>
        /// <param name="filepath"> The filepath.</param>
        /// <returns> </returns>
        public static bool LoadExperimentSet(string filepath, bool userInteractionPermitted)
        {
            bool isLocked;
            return LoadExperimentSet(filepath, userInteractionPermitted, out isLocked);
        }
        /// <summary>Loads an experiment set.</summary>
        /// <param name="filepath"> The filepath.</param>
        /// <returns> </returns>
        public static bool LoadExperimentSet(string filepath, bool userInteractionPermitted, out bool isLocked)
        {
            isLocked = false;

            // Requesting the path of the active set returns false without prompting. Callers
            // cannot tell this case apart from a failure.
            if (ExperimentSet != null && ExperimentSet.Filepath.Equals(filepath, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // Test if filepath is still locked
            if (FileHelper.CheckFileStatus(filepath) == FileHelper.FileStatus.Locked)
            {
                isLocked = true;
                return false;
            }

            bool cancel;
            SaveExperimentSet(userInteractionPermitted, out cancel);

            if (cancel)
            {
                return false;
            }

            return LoadActualExperimentSet(filepath, false);
        }

        public static bool LoadExperimentSetWithoutSaving(string filepath)
        {
            return LoadActualExperimentSet(filepath, false);
        }

        /// <summary>
        /// Loads an experiment set that is discarding the current experiment set.
        /// </summary>
        /// <param name="filepath">The filepath.</param>
        /// <returns><c>True</c> if a correct experiment set was found or <c>false</c> otherwise.</returns>
        private static bool LoadActualExperimentSet(string filepath, bool isConverted)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return false;
            }

            // Extend path if it is relative
            if (!string.IsNullOrEmpty(ExperimentPath) && !Path.IsPathRooted(filepath))
            {
                filepath = Path.Combine(ExperimentPath, filepath);
            }

            // The archive is validated before any event is raised or any state changes, so a
            // rejected file leaves the current set and path untouched.
            if (!ExperimentSet.CheckExperimentSet(filepath))
            {
                return false;
            }

            // ExperimentSetLoading is raised before the experiment lookup. Subscribers see it even
            // if later steps throw; this method has no catch of its own.
            RaiseExperimentSetLoadingEvent();

            // Look for a *.exp file
            string desiredExperimentSetFilename = LookForExperimentFile(filepath);

            // If no .exp file exists in any enclosing .exp folder, there are two cases. When no
            // .exp folder is found at all, a new experiment folder is built next to the archive
            // and the archive is copied into it as a template. When an .exp folder exists but has
            // no .exp file, one is written there that points to the archive.
            if (string.IsNullOrEmpty(desiredExperimentSetFilename))
            {
                string desiredExperimentSetPath = LookForExperiment(filepath);

                // If not path or experiment file was founded, create one.
                if (string.IsNullOrEmpty(desiredExperimentSetPath))
                {
                    // Example: filepath "C:\m\run.zip" gives the folder "C:\m\run.exp", the
                    // experiment file "C:\m\run.exp\run.exp" and the archive copy
                    // "C:\m\run.exp\run.zip". From here on, filepath refers to that copy.
                    string rightDesiredExperimentSetFilename = Path.GetFileName(filepath);
                    rightDesiredExperimentSetFilename = Path.ChangeExtension(rightDesiredExperimentSetFilename, ".exp");
                    desiredExperimentSetPath = Path.Combine(Path.GetDirectoryName(filepath), rightDesiredExperimentSetFilename);
                    string fileExperiment = Path.Combine(desiredExperimentSetPath, rightDesiredExperimentSetFilename);

                    CreateNewExperiment(fileExperiment, Path.Combine(desiredExperimentSetPath, Path.GetFileName(filepath)), filepath);

                    filepath = Path.Combine(desiredExperimentSetPath, Path.GetFileName(filepath));
                    desiredExperimentSetPath = fileExperiment;
                }
                // Otherwise load the old one found on folder.
                else
                {
                    // The experiment file takes the folder's own name. For example, "C:\m\a.exp"
                    // gives "C:\m\a.exp\a.exp". The split is on the directory separator only.
                    string[] temp = desiredExperimentSetPath.Split(new string[] { Path.DirectorySeparatorChar.ToString() }, StringSplitOptions.None);
                    string directory = temp[temp.Length - 1];
                    desiredExperimentSetFilename = Path.Combine(desiredExperimentSetPath, directory);
                    SaveExperimentFile(desiredExperimentSetFilename, filepath);
                    desiredExperimentSetPath = desiredExperimentSetFilename;
                }

                // The experiment is loaded with loadWithoutSaving true and loadExperimentSet
                // false. Any save prompt has already happened in the caller, and the archive is
                // opened further down, so it is not opened twice.
                LoadExperiment(desiredExperimentSetPath, true, false, false);
            }
            else
            {
                LoadExperiment(desiredExperimentSetFilename, true, false, false);
            }


            
            // The previous set is closed only here, after the experiment folder has been resolved
            // and loaded. LoadExperiment above is called with loadExperimentSet false, so it does
            // not open the set itself; this method does that below.
            CloseExperimentSet();
            
            // The working directory is set from the archive's location only when nothing set it
            // during LoadExperiment. If the archive does not sit under an .exp folder, it stays
            // null.
            if (string.IsNullOrEmpty(ExperimentPath))
            {
                string experimentPath = LookForExperiment(filepath);
                SetWorkingDirectory(experimentPath);
            }

            if (!Path.IsPathRooted(filepath))
            {
                filepath = Path.Combine(ExperimentPath, filepath);
            }

            // The set is opened read-write with the entries-changed handler passed in, so entry
            // changes are forwarded as EntriesChanged from the moment the archive is open. The
            // other three handlers are attached right after, and CloseExperimentSet detaches all
            // four before disposing.
            _experimentSet = ExperimentSet.OpenExperimentSet(filepath, FileAccess.ReadWrite, _experimentSet_EntriesChanged);

            _experimentSet.CheckSavingProcess += new EventHandler<CheckSavingEventArgs>(_experimentSet_CheckSavingProcess);
            _experimentSet.ExperimentSetRenamed += new EventHandler(_experimentSet_ExperimentSetRenamed);
            _experimentSet.SettingsChanged += new EventHandler<ExperimentSetEventArgs>(_experimentSet_SettingsChanged);
            // The order of events is: set changed, then Load (the handlers read the files from the
            // set), then loaded. Subscribers to ExperimentSetLoaded can rely on the Load handlers
            // having already run.
            RaiseExperimentSetChangedEvent();

            LoadEventArgs args = new LoadEventArgs(ExperimentSet);
            // isConverted is true only when the set was just built from .lay or .all files through
            // SetTemplateConfiguration. Load handlers use this flag to tell a converted file from
            // a native archive.
            args.IsConvertedFile = isConverted;
            RaiseLoadEvent(args);

            RaiseExperimentSetLoadedEvent();

            return true;
        }

        private static void _experimentSet_SettingsChanged(object sender, ExperimentSetEventArgs e)
        {
            RaiseSettingsChangedEvent(e);
        }

        private static void _experimentSet_ExperimentSetRenamed(object sender, EventArgs e)
        {
            RaiseExperimentSetRenamedEvent();
        }

        private static void _experimentSet_CheckSavingProcess(object sender, CheckSavingEventArgs e)
        {
            RaiseCheckSavingEvent(e);
        }

        #endregion

        private static bool ConfigureLoadEventArgs(LoadEventArgs args, string filepath)
        {                
            // PathHelper with KnownExtensions is used so that compound extensions such as
            // ".tps.xml" are seen whole. Path.GetExtension would give only ".xml".
            string extension = Solrilor.Utils.PathHelper.GetExtension(filepath, KnownExtensions).ToLower();

            // Try the short extension first ("lay", "for", etc.)
            bool found = CheckLoadingExtension(args, filepath, extension);

            // If it has not found, try the concatenated extension (".lay", ".for", etc.)
            if (!found)
            {
                extension = Path.GetExtension(filepath);
                found = CheckLoadingExtension(args, filepath, extension);
            }

            return found;
        }

        /// <summary>
        /// Maps an extension to the LoadEventArgs slot it fills, and returns false for anything not
        /// listed. The match is case-sensitive, because switch compares strings ordinally.
        /// </summary>
        private static bool CheckLoadingExtension(LoadEventArgs args, string filepath, string extension)
        {
            switch (extension)
            {
                case FileExtensionLay_Dot:
                    args.Layout = filepath;
                    break;
                case FileExtensionMfc_Dot:
                case FileExtensionAutOld_Dot:
                    args.Autosequence = filepath;
                    break;
                case FileExtensionFor_Dot:
                case FileExtensionFnc_Dot:
                    args.AddFormula(filepath);
                    break;
                case FileExtensionTpsXml_Dot:
                    args.HardwareSettings = filepath;
                    break;
                case FileExtensionCtf_Dot:
                    args.ColorSettings = filepath;
                    break;
                // A documentation file loads the layout with the same name next to it (".tdocx"
                // becomes ".lay") and marks documentation for loading.
                case ".tdocx":
                    args.Layout = Path.ChangeExtension(filepath, FileExtensionLay_Dot);
                    args.LoadDocumentation = true;
                    break;
                default:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Gets all (*.all) settings filenames.
        /// </summary>
        /// <param name="filepath">The filepath of the (*.all) file, or "lastlay.lay".</param>
        /// <param name="fnl">The filepath of the (*.lay) file.</param>
        /// <param name="fna">The filepath of the (*.mfc) file.</param>
        /// <param name="fnf">The filepath of the (*.for) file.</param>
        /// <param name="fns">The filepath of the (*.tps.xml) file.</param>
        /// <param name="fnc">The filepath of the (*.ctf) file.</param>
        private static void GetAllSettingsOld(string filepath, out string fnl, out string fna, out string fnf, out string fns, out string fnc)
        {
            string filenameWithoutExtension = Path.GetFileNameWithoutExtension(filepath);
            string path = Path.GetDirectoryName(filepath);

            // The "lastlay" base name selects the fixed last* companion files. Any other base name
            // uses siblings with the same name and .aut, .for, .tps.xml and .ctf extensions.
            if (filenameWithoutExtension.Equals("lastlay", StringComparison.OrdinalIgnoreCase))
            {
                fnl = filepath;
                fna = Path.Combine(path, FileLastAutoSequence);
                fnf = Path.Combine(path, FileLastFormula);
                fns = Path.Combine(path, FileLastTransPCSettings);
                fnc = Path.Combine(path, FileLastInputColors);
            }
            else
            {
                //O arquivo nao é lastlay.all, portanto busca as configurações à partir do próprio arquivo.
                fnl = filepath;
                fna = Path.Combine(path, filenameWithoutExtension + FileExtensionAutOld_Dot);
                fnf = Path.Combine(path, filenameWithoutExtension + FileExtensionFor_Dot);
                fns = Path.Combine(path, filenameWithoutExtension + FileExtensionTpsXml_Dot);
                fnc = Path.Combine(path, filenameWithoutExtension + FileExtensionCtf_Dot);
            }

            // Companion files that do not exist become null, so consumers can skip them. The
            // layout path itself can become null too.
            if (!File.Exists(fnl))
            {
                fnl = null;
            }
            if (!File.Exists(fns))
            {
                fns = null;
            }
            if (!File.Exists(fnf))
            {
                fnf = null;
            }
            if (!File.Exists(fna))
            {
                fna = null;
            }
            if (!File.Exists(fnc))
            {
                fnc = null;
            }
        }

        /// <summary>
        /// Loads a file. This file tries to catch a reference to an experiment set in the case the <paramref name="filepath"/>
        /// also in the case that <paramref name="filepath"/> is a zip file and contains the entries specified by <paramref name="extensionToLookFor"/>.
        /// </summary>
        /// <param name="filepath">The file path to a experiment set or any type a file contained in an experiment set. It can also be a file inside a zip file (<paramref name="filepath"/>;<paramref name="extensionToLookFor"/>).</param>
        /// <param name="extensionToLookFor">The extension used to look for a file.</param>
        /// <param name="userInteractionPermitted">if set to <c>true</c> the user will be asked if the current experiment set must be saved if a new experiment set is been opened.</param>
        /// <returns>
        ///   <c>true</c> if the file has been properly loaded; otherwise <c>false</c>.
        /// </returns>
        public static bool LoadFile(string filepath, string extensionToLookFor, bool userInteractionPermitted)
        {
            string extension = Path.GetExtension(filepath);
            string absoluteComponent = "";
            // The extension comparison is case-sensitive here, so ".ZIP" archives are not
            // searched. Only the first entry found with the extension is used; if none is found,
            // an empty entry name is passed on.
            if (extension.Equals(FileExtensionZip_Dot) && File.Exists(filepath))
            {
                 using (var expSet = ExperimentSet.OpenExperimentSet(filepath))
                {
                    List<string> files = expSet.FindAllWithExtensions(new string[] { extensionToLookFor });
                    if (files.Count > 0)
                    {
                        absoluteComponent = files[0];
                    }
                }
                
            }

            // The entry array always has one element, so the single-archive path in the overload
            // below always loads an entry rather than the whole set.
            return LoadFile(filepath, null, userInteractionPermitted, new string[] { absoluteComponent });
        }

        /// <summary>
        /// Loads a file. The file path can be a physical location, but it can also contain information to extract a path inside a zip file from the <paramref name="filepath"/> string.
        /// Example:
        /// <code>
        /// CompleteFilepath = actual_filepath + ";" + path_to_archived_entry;
        /// LoadFile(CompleteFilepath, ...);
        /// </code>
        /// </summary>
        /// <param name="filepath">The file path.</param>
        /// <param name="userInteractionPermitted">if set to <c>true</c> the user will be asked if the current experiment set must be saved if a new experiment set is been opened.</param>
        /// <returns></returns>
        public static bool LoadFile(string filepath, bool userInteractionPermitted)
        {
            return LoadFile(filepath, null, userInteractionPermitted, null);
        }

        /// <summary>Loads the file.</summary>
        /// <param name="fielpath"> The filepath.</param>
        /// <returns> </returns>
        public static bool LoadFile(string filepath, LoadSettings data, bool userInteractionPermitted)
        {
            return LoadFile(filepath, data, userInteractionPermitted, null);
        }
        /// <summary>
        /// Checks whether the formula file holds an empty formula.
        /// </summary>
        /// <param name="fnf"></param>
        /// <returns></returns>
        private static bool CheckIfFormulaEmpty(string fnf)
        {
            try
            {
                string s = File.ReadAllText(fnf);
                bool check = s.Contains("<Formula />");
                if (!check)
                {
                    // Takes the text between the first <Formula> and </Formula> tags; 9 is the
                    // length of "<Formula>". Missing tags, a null path or an unreadable file
                    // throw, and the method then reports "not empty".
                    int start = s.IndexOf("<Formula>")+9;
                    int end = s.IndexOf("</Formula>");
                    string f = s.Substring(start, end - start);
                    f = f.Replace("\r", "");
                    f = f.Replace("\n", "");
                    f = f.Replace(" ", "");
                    check = string.IsNullOrEmpty(f);
                }
                return check;
            }
            catch (Exception) 
            {
                return false;
            }
        }
        /// <summary>
        /// Loads the file.
        /// </summary>
        /// <param name="fielpath">The filepath.</param>
        /// <param name="fileOptions">The file options.</param>
        /// <returns></returns>
        public static bool LoadFile(string filepath, LoadSettings data, bool userInteractionPermitted, params string[] zipPath)
        {
            try
            {
                string path, inPath;
                // Convert path into physical path
                if (ZipHelper.ExtractZipPathFromString(filepath, out path, out inPath))
                {
                    filepath = path;
                    zipPath = new string[] { inPath };
                }

                bool result = true;

                string extension = Path.GetExtension(filepath);

                // For files ZIP, try just to load, ignore file options, otherwise
                if (extension.Equals(FileExtensionZip_Dot, StringComparison.OrdinalIgnoreCase) && File.Exists(filepath))
                {
                    // With entries named, only those entries are loaded from the archive, and the
                    // active set is not switched. Without entries, the whole archive becomes the
                    // active experiment set.
                    if (zipPath != null)
                    {
                        LoadEventArgs args = new LoadEventArgs();
                        // The active set is reused when the same archive is already open.
                        // Otherwise a temporary handle is opened and disposed below, but never
                        // when it is the active set.
                        ExperimentSet set = ExperimentSet != null && ExperimentSet.Filepath.Equals(filepath, StringComparison.OrdinalIgnoreCase)?ExperimentSet : ExperimentSet.OpenExperimentSet(filepath);

                        args.ExperimentSet = set;
                        args.Data = data;

                        foreach (string item in zipPath)
                        {
                            // Test the load of the file
                            result = ConfigureLoadEventArgs(args, item);

                            // One unknown entry type rejects the whole request before any Load
                            // event is raised, so partially applied loads do not happen.
                            if (!result)
                            {
                                if (!set.Equals(ExperimentSet))
                                {
                                    set.Dispose();
                                }
                                return false;
                            }
                        }

                        RaiseLoadEvent(args);

                        if (!set.Equals(ExperimentSet))
                        {
                            set.Dispose();
                        }

                        // Success is decided by the Load handlers through LoadSuccessfull. When no
                        // handler is attached, the result depends only on LoadEventArgs' default.
                        if (!args.LoadSuccessfull)
                        {
                            return false;
                        }
                    }
                    else
                    {
                        LoadExperimentSet(filepath, userInteractionPermitted);
                    }
                }
                else if (extension.Equals(FileExtensionAll_Dot, StringComparison.OrdinalIgnoreCase) || (data != null && data.OldAllSettings))
                {
                    string fnl, fna, fnf, fns, fnc;

                    fnl = fna = fnf = fns = fnc = "";

                    // This comparison is case-sensitive, unlike the one above. ".ALL" therefore
                    // takes the older sibling-file lookup.
                    if (extension.Equals(FileExtensionAll_Dot))
                    {
                        ReadAllSettings(filepath, out fnl, out fns, out fnf, out fna, out fnc);
                    }
                    else
                    {
                        GetAllSettingsOld(filepath, out fnl, out fna, out fnf, out fns, out fnc);
                    }

                    // A formula file whose Formula element holds only whitespace is dropped, so an
                    // empty formula does not override the set's formula.
                    if (CheckIfFormulaEmpty(fnf))
                        fnf = null;

                    // The new archive is placed in the current working directory and named after
                    // the imported file. For example, "D:\x\cfg.all" becomes
                    // "<ExperimentPath>\cfg.zip".
                    string fileWithoutExtension = Path.ChangeExtension(Path.GetFileName(filepath), FileExtensionZip_Dot);
                    string file = Path.Combine(ExperimentPath, fileWithoutExtension);
                    using (var expSet = ExperimentSet.OpenExperimentSet(file))
                    {
                        expSet.SetTemplateConfiguration(fnl, fna, fnf, fns, fnc);
                    }

                    LoadActualExperimentSet(file, true);

                    // If an experiment set was loading, set some protection flags. These are different from before (in old versions these files were MRU).
                    if (ExperimentSet != null)
                    {
                        ExperimentSet.SaveLayout();
                        ExperimentSet.Settings.IsProtected = true;
                        ExperimentSet.SaveSettings();
                    }
                }
                else
                {
                    LoadEventArgs args = new LoadEventArgs();
                    args.Data = data;

                    // Test the load of the file
                    result = ConfigureLoadEventArgs(args, filepath);
                    if (!result)
                    {
                        return false;
                    }

                    // Try load the files
                    RaiseLoadEvent(args);

                    result = args.LoadSuccessfull;
                }
                return result;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public static void LoadAllSettings(string filepath)
        {
            string extension = Path.GetExtension(filepath);
            string fnl = "";
            string fns = "";
            string fnf = "";
            string fna = "";
            string fnc = "";

            // Any other extension leaves all five paths empty. The Load event is still raised,
            // with empty names.
            if (extension.Equals(FileExtensionAll_Dot))
            {
                ReadAllSettings(filepath, out fnl, out fns, out fnf, out fna, out fnc);
            }
            else if (extension.Equals(FileExtensionLay_Dot))
            {
                // The ".lay" suffix is stripped so that all five companions share the base name.
                // For example, "C:\m\a.lay" gives "C:\m\a.tps.xml", "C:\m\a.for", "C:\m\a.mfc" and
                // "C:\m\a.ctf".
                filepath = filepath.Remove(filepath.Length - FileExtensionLay_Dot.Length);
                fnl = filepath + FileExtensionLay_Dot;
                fns = filepath + FileExtensionTpsXml_Dot;
                fnf = filepath + FileExtensionFor_Dot;
                fna = filepath + FileExtensionMfc_Dot;
                fnc = filepath + FileExtensionCtf_Dot;

                string directory = Path.GetDirectoryName(filepath);

                if (!Path.IsPathRooted(fnl))
                {
                    fnl = Path.Combine(directory, fnl);
                }
                if (!Path.IsPathRooted(fns))
                {
                    fns = Path.Combine(directory, fns);
                }
                if (!Path.IsPathRooted(fnf))
                {
                    fnf = Path.Combine(directory, fnf);
                }
                if (!Path.IsPathRooted(fna))
                {
                    fna = Path.Combine(directory, fna);
                }
                if (!Path.IsPathRooted(fnc))
                {
                    fnc = Path.Combine(directory, fnc);
                }
            }


            LoadEventArgs args = new LoadEventArgs();

            // Configure the arguments for the load event: "a.lay;a.fnc;a.tps.xml, ...".
            args.Layout = fnl;
            args.Autosequence = fna;
            args.AddFormula(fnf);
            args.HardwareSettings = fns;
            args.ColorSettings = fnc;

            RaiseLoadEvent(args);

        }
        #region Experiment file management

        #region IO

        /// <summary>Reads the experiment.</summary>
        /// <param name="expFile"> The exp file.</param>
        /// <returns> </returns>
        private static ExperimentFile ReadExperimentFile(string filepath)
        {
            try
            {
                // Any open or deserialize failure yields null, which callers treat as "no
                // experiment file".
                using (Stream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer formatter = new XmlSerializer(typeof(ExperimentFile));
                    return (ExperimentFile)formatter.Deserialize(stream);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>Makes the relative path.</summary>
        /// <param name="filepath"> The filepath.</param>
        /// <param name="parentPath"> The parent path.</param>
        /// <returns> </returns>
        private static string MakeRelativePath(string filepath, string parentPath)
        {
            if (string.IsNullOrEmpty(parentPath))
            {
                return filepath;
            }
            // A plain text replace of the parent and a directory separator is used, with
            // case-sensitive matching. A path under a differently cased parent stays absolute.
            return filepath.Replace(parentPath + Path.DirectorySeparatorChar, "");
        }

        /// <summary>Makes the relative path.</summary>
        /// <param name="filepath"> The filepath.</param>
        /// <returns> </returns>
        private static string MakeRelativePath(string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return filepath;
            }
            if (Path.IsPathRooted(filepath))
            {
                // Only rooted paths under the working directory are shortened, for example
                // "C:\m\a.exp\a.zip" becomes "a.zip". Relative paths pass through unchanged.
                return filepath.Replace(ExperimentPath + Path.DirectorySeparatorChar, "");
            }
            return filepath;
        }

        /// <summary>Gets the experiment file.</summary>
        /// <returns> </returns>
        private static ExperimentFile GetExperimentFile()
        {
            string experimentSetFilepath = ExperimentSetFilepath;
            // Make the experiment set relative

            experimentSetFilepath = MakeRelativePath(experimentSetFilepath);

            return new ExperimentFile(experimentSetFilepath);
        }

        /// <summary>Saves the experiment file.</summary>
        /// <param name="filepath"> The filepath.</param>
        private static void SaveExperimentFile(string filePath)
        {
            SaveExperimentFile(filePath, null);
        }

        /// <summary>
        /// Saves the experiment file.
        /// </summary>
        /// <param name="filePath">The experiment file path.</param>
        /// <param name="experimentSetFilepath">The actual experiment set file path. Leave it with null to
        /// use the current experiment set filepath.</param>
        public static void SaveExperimentFile(string filePath, string experimentSetFilepath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }
            
            try
            {
                ExperimentFile expFile = null;

                if (!string.IsNullOrEmpty(experimentSetFilepath))
                {
                    // A given set path is stored relative to the .exp file's own folder. Otherwise
                    // the active set's path is stored relative to the working directory.
                    expFile = new ExperimentFile(MakeRelativePath(experimentSetFilepath, Path.GetDirectoryName(filePath)));
                }
                else
                {
                    expFile = GetExperimentFile();
                }

                XmlWriterSettings settings = new XmlWriterSettings();
                // Entitized newlines keep line breaks inside values intact through an XML round
                // trip.
                settings.NewLineHandling = NewLineHandling.Entitize;
                settings.Indent = true;

                // Save the xml file using XmlSerializer.
                XmlSerializer formatter = new XmlSerializer(typeof(ExperimentFile));
                using (XmlWriter stream = XmlWriter.Create(filePath, settings))
                {
                    formatter.Serialize(stream, expFile);
                }
            }
            catch (UnauthorizedAccessException err)
            {
                Solrilor.Utils.Win32.Dialog.MsgBox.Show(err.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            catch (Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// Includes the external files into the current experiment set.
        /// </summary>
        public static void IncludeExternalsIntoExperimentSet(ExperimentSettings settings)
        {
            if (ExperimentSet == null)
            {
                return;
            }

            SaveEventArgs args = new SaveEventArgs();
            args.ExperimentSet = ExperimentSet;
            args.IncludeExternals = true;
            args.ExperimentSettings = settings;
            RaiseSaveEvent(args);
        }

        /// <summary>
        /// Finalizes the current experiment set.
        /// </summary>
        public static void FinalizeExperimentSet(ExperimentSettings settings)
        {
            if (ExperimentSet == null)
            {
                return;
            }

            SaveEventArgs args = new SaveEventArgs();
            args.ExperimentSet = ExperimentSet;
            args.IncludeExternals = true;
            args.IsFinalized = true;
            args.ExperimentSettings = settings;
            RaiseSaveEvent(args);
        }

        public static void SaveExperimentAs()
        {
            SaveEventArgs args = new SaveEventArgs();
            args.Options = ExperimentEventOptions.SaveExperiment;
            args.SaveAs = true;
            RaiseSaveEvent(args);
        }

        #region Experiment: Save

        /// <summary>
        /// Saves the layout.
        /// </summary>
        public static void SaveLayout()
        {
            SaveEventArgs args = new SaveEventArgs();
            args.ExperimentSet = ExperimentSet;
            args.Options = ExperimentEventOptions.SaveLayout;
            SaveExperimentSet(args);
        }

        /// <summary>Saves the experiment object.</summary>
        /// <returns> </returns>
        public static void SaveExperiment(bool userInteractionPermitted, out bool cancel)
        {
            SaveExperimentSet(userInteractionPermitted, out cancel);

            // The .exp file is rewritten only when the set save was not cancelled, so it always
            // points to the set that was just saved.
            if (!cancel)
            {
                SaveExperimentFile(CurrentExperimentFile);
            }
        }

        /// <summary>
        /// Saves the current experiment set.
        /// </summary>
        public static void SaveExperimentSet()
        {
            bool IsCancelableIfAsk;
            SaveExperimentSet(false, out IsCancelableIfAsk);
        }

        /// <summary>Saves the experiment set object.</summary>
        /// <returns> </returns>
        public static void SaveExperimentSet(bool userInteractionPermitted, out bool cancel)
        {
            SaveExperimentSet(ExperimentSet, userInteractionPermitted, out cancel);
        }

        /// <summary>
        /// Saves the experiment set.
        /// </summary>
        /// <param name="set">The experiment set to save.</param>
        /// <param name="userInteractionPermitted">if set to <c>true</c> the user will be asked if he wants to save the experiment set or not.</param>
        /// <param name="cancel">Output if the user has canceled the operation.</param>
        public static void SaveExperimentSet(ExperimentSet set, bool userInteractionPermitted, out bool cancel)
        {
            cancel = false;

            if (set == null)
            {
                return;
            }

            SaveEventArgs args = new SaveEventArgs();

            // If the user chosen to confirm the saving
            if (userInteractionPermitted)
            {
                SavingEventArgs args2 = new SavingEventArgs();
                args2.ExperimentSet = set;
                RaiseBeforeExperimentSetSavedEvent(args2);

                if (args2.Cancel)
                {
                    cancel = true;
                    return;
                }

                // NoSaving means the user declined to save. That still counts as not cancelled, so
                // a pending load goes ahead.
                if (args2.NoSaving)
                {
                    cancel = false;
                    return;
                }

                foreach (string item in args2.FilesNotToSave)
                {
                    args.FilesNotToSave.Add(item);
                }
            }

            args.ExperimentSet = set;
            SaveExperimentSet(args);

        }

        /// <summary>Saves the experiment set.</summary>
        public static void SaveExperimentSet(SaveEventArgs args)
        {
            RaiseSaveEvent(args);
        }

        #endregion

        /// <summary>Saves as experiment set.</summary>
        public static void SaveExperimentSetAs(string filepath = null)
        {
            if (ExperimentSet == null)
            {
                return;
            }
            SaveEventArgs args = new SaveEventArgs();
            args.ExperimentSet = ExperimentSet;

            if (!string.IsNullOrEmpty(filepath))
            {
                // This handle is passed to the save handlers and is not disposed here.
                ExperimentSet expSet = ExperimentSet.OpenExperimentSet(filepath);
                args.ExperimentSetAs = expSet;
            }
            args.SaveAs = true;
            RaiseSaveEvent(args);
        }

        /// <summary>Saves as experiment set.</summary>
        public static void SaveExperimentSetAsTemplate()
        {
            if (ExperimentSet == null)
            {
                return;
            }
            SaveEventArgs args = new SaveEventArgs();
            args.ExperimentSet = ExperimentSet;
            args.SaveAs = true;

            args.SaveAsTemplate = true;

            RaiseSaveEvent(args);
        }

        #endregion



        /// <summary>Reads all settings.</summary>
        /// <param name="filepath"> The filepath.</param>
        /// <param name="fnl"> The FNL.</param>
        /// <param name="fns"> The FNS.</param>
        /// <param name="fnf"> The FNF.</param>
        /// <param name="fna"> The FNA.</param>
        /// <returns> </returns>
        private static bool ReadAllSettings(string filepath, out string fnl, out string fns, out string fnf, out string fna, out string fnc)
        {
            fnl = "";
            fns = "";
            fnf = "";
            fna = "";
            fnc = "";
            try
            {
                IniParser parser = new IniParser(filepath, IniParser.IniType.File);
                bool result = parser.Parse();

                // A parse failure is shown to the user and reported as false, so callers fall back
                // or skip the import.
                if (!result)
                {
                    MsgBox.Show("Can not read settings");
                    return result;
                }

                // Element values are resolved relative to the .all file's folder, and any that do
                // not point to an existing file become null. If the section is absent, all five
                // stay empty strings and the method still returns true.
                IniParser.Section section = parser[SettingsFileSection];
                if (section != null)
                {
                    fnl = section.GetElement(LayoutElement);
                    fns = section.GetElement(HardwareSettingsElement);
                    fnf = section.GetElement(FormulaElement);
                    fna = section.GetElement(AutosequenceElement);
                    fnc = section.GetElement(ColorSchemeElement);

                    string path = Path.GetDirectoryName(filepath);
                    if (!Path.IsPathRooted(fnl))
                    {
                        fnl = Path.Combine(path, fnl);
                    }
                    if (!Path.IsPathRooted(fns))
                    {
                        fns = Path.Combine(path, fns);
                    }
                    if (!Path.IsPathRooted(fnf))
                    {
                        fnf = Path.Combine(path, fnf);
                    }
                    if (!Path.IsPathRooted(fna))
                    {
                        fna = Path.Combine(path, fna);
                    }
                    if (!Path.IsPathRooted(fnc))
                    {
                        fnc = Path.Combine(path, fnc);
                    }

                    if (!File.Exists(fnl))
                    {
                        fnl = null;
                    }
                    if (!File.Exists(fns))
                    {
                        fns = null;
                    }
                    if (!File.Exists(fnf))
                    {
                        fnf = null;
                    }
                    if (!File.Exists(fna))
                    {
                        fna = null;
                    }
                    if (!File.Exists(fnc))
                    {
                        fnc = null;
                    }
                }
            }
            catch (Exception err)
            {
                Solrilor.Utils.Win32.Dialog.MsgBox.Show(err.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the directory.
        /// </summary>
        /// <param name="src">The source.</param>
        /// <param name="dst">The DST.</param>
        private static void CopyDirectory(string src, string dst)
        {
            CopyDirectory(src, dst, null);
        }
        /// <summary>
        /// Copies the directory.
        /// </summary>
        /// <param name="src">The source.</param>
        /// <param name="dst">The DST.</param>
        private static void CopyDirectory(string src, string dst, string templateFilename)
        {
            try
            {
                // A trailing separator is forced because destination names are built by string
                // concatenation below. Without it, "C:\d" plus "f" would become "C:\df".
                if (dst[dst.Length - 1] != Path.DirectorySeparatorChar)
                {
                    dst += Path.DirectorySeparatorChar;
                }

                if (!Directory.Exists(dst))
                {
                    Directory.CreateDirectory(dst);
                }

                foreach (string fileSystemInfo in Directory.GetFileSystemEntries(src))
                {
                    if (Directory.Exists(fileSystemInfo))
                    {
                        CopyDirectory(fileSystemInfo, dst + Path.GetFileName(fileSystemInfo), templateFilename);
                    }
                    else
                    {
                        string destName = dst + Path.GetFileName(fileSystemInfo);
                        
                        string filenameWithoutExtension = Path.GetFileNameWithoutExtension(fileSystemInfo);
                        // A file whose base name is "template" (ignoring case) is renamed to
                        // templateFilename and keeps its extension. All other files keep their
                        // names, and existing targets are overwritten.
                        if (!string.IsNullOrEmpty(templateFilename) && filenameWithoutExtension.ToLower().Equals(ExperimentHandle.TemplateFilename.ToLower()))
                        {
                            destName = dst + templateFilename + Path.GetExtension(fileSystemInfo);
                        }
                        File.Copy(fileSystemInfo, destName, true);
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>Copies the image to experiment.</summary>
        /// <param name="filepath"> The filepath.</param>
        /// <returns> </returns>
        public static bool CopyImageToExperiment(string filepath)
        {
            try
            {
                string desDir = Path.Combine(ExperimentPath, DirectoryImages);

                //Se o diretorio Images nao tiver existido na criacao - criar o diretorio na experiencia.
                if (!Directory.Exists(desDir))
                {
                    Directory.CreateDirectory(desDir);
                }

                desDir = Path.Combine(desDir, Path.GetFileName(filepath));
                // File.Copy without overwrite fails if an image with the same name is already
                // there. The method then returns false.
                File.Copy(filepath, desDir);
                return true;
            }
            catch (Exception)
            { }
            return false;
        }

        /// <summary>Copies the file if exists.</summary>
        /// <param name="source"> The source.</param>
        /// <param name="dest"> The dest.</param>
        private static void CopyFileIfExists(string source, string dest)
        {
            if (File.Exists(source))
            {
                File.Copy(source, dest);
            }
        }
        /// <summary>Makes the copy.</summary>
        /// <param name="SourcePath"> The source path.</param>
        /// <param name="DestinyPath"> The destiny path.</param>
        public static void MakeCopy(string SourcePath, string DestinyPath)
        {
            // Only the fixed last* files that exist are copied. Copying into a folder that already
            // has them throws, because overwrite is off.
            Directory.CreateDirectory(DestinyPath);
            CopyFileIfExists(Path.Combine(SourcePath, FileLastLayout), Path.Combine(DestinyPath, FileLastLayout));
            CopyFileIfExists(Path.Combine(SourcePath, FileLastTransPCSettings), Path.Combine(DestinyPath, FileLastTransPCSettings));
            CopyFileIfExists(Path.Combine(SourcePath, FileLastAutoSequence), Path.Combine(DestinyPath, FileLastAutoSequence));
            CopyFileIfExists(Path.Combine(SourcePath, FileLastFormula), Path.Combine(DestinyPath, FileLastFormula));
            CopyFileIfExists(Path.Combine(SourcePath, FileLastInputColors), Path.Combine(DestinyPath, FileLastInputColors));
        }
        /// <summary>Makes the TPC copy.</summary>
        /// <param name="SourcePath"> The source path.</param>
        /// <param name="DestinationPath"> The destination path.</param>
        public static void MakeTpc5Copy(string SourcePath, string DestinationPath)
        {
            CopyDirectory(Path.Combine(SourcePath, DirectoryData), Path.Combine(DestinationPath, DirectoryData));
        }
        /// <summary>
        /// Makes the formula TPC copy.
        /// </summary>
        /// <param name="SourcePath">The source path.</param>
        /// <param name="DestinationPath">The destination path.</param>
        public static void MakeFormulaTpc5Copy(string SourcePath, string DestinationPath)
        {
            CopyDirectory(Path.Combine(SourcePath, DirectoryExpression), Path.Combine(DestinationPath, DirectoryExpression));
        }
    }

}
