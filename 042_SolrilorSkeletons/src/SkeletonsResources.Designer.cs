namespace Solrilor.Skeletons {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class SkeletonsResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SkeletonsResources() {
        }
        
        /// <summary>
        ///   Gibt die zwischengespeicherte ResourceManager-Instanz zurück, die von dieser Klasse verwendet wird.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Solrilor.Skeletons.SkeletonsResources", typeof(SkeletonsResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Überschreibt die CurrentUICulture-Eigenschaft des aktuellen Threads für alle
        ///   Ressourcenzuordnungen, die diese stark typisierte Ressourcenklasse verwenden.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ActualMeasurementIcon {
            get {
                object obj = ResourceManager.GetObject("ActualMeasurementIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Actual Record ähnelt.
        /// </summary>
        public static string ActualRecord {
            get {
                return ResourceManager.GetString("ActualRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ArrowDown {
            get {
                object obj = ResourceManager.GetObject("ArrowDown", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ArrowUp {
            get {
                object obj = ResourceManager.GetObject("ArrowUp", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Autosequence_22x16 {
            get {
                object obj = ResourceManager.GetObject("Autosequence_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon BinaryFileIcon {
            get {
                object obj = ResourceManager.GetObject("BinaryFileIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Blocks ähnelt.
        /// </summary>
        public static string Blocks {
            get {
                return ResourceManager.GetString("Blocks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon BNCIcon {
            get {
                object obj = ResourceManager.GetObject("BNCIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon BNCIconDeactivated {
            get {
                object obj = ResourceManager.GetObject("BNCIconDeactivated", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Calculate Current Formula ähnelt.
        /// </summary>
        public static string CalculateCurrentFormula {
            get {
                return ResourceManager.GetString("CalculateCurrentFormula", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cancelled faulty save process ähnelt.
        /// </summary>
        public static string CancelledFaultySaveProcess {
            get {
                return ResourceManager.GetString("CancelledFaultySaveProcess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die File can not be opened. It currently has not the required protection. You might need to run elementL as an Administrator ähnelt.
        /// </summary>
        public static string CannotOpenFile {
            get {
                return ResourceManager.GetString("CannotOpenFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Cannot change a saved file, which has been finalized ähnelt.
        /// </summary>
        public static string CanNotOverrideAFinalizedExperimentSet {
            get {
                return ResourceManager.GetString("CanNotOverrideAFinalizedExperimentSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The file is currently protected against editing. You might need to run elementL as an Administrator ähnelt.
        /// </summary>
        public static string ChangeToReadWrite {
            get {
                return ResourceManager.GetString("ChangeToReadWrite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon CloseFileIcon {
            get {
                object obj = ResourceManager.GetObject("CloseFileIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Close this panel ähnelt.
        /// </summary>
        public static string CloseThisPanel {
            get {
                return ResourceManager.GetString("CloseThisPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ClusterIcon {
            get {
                object obj = ResourceManager.GetObject("ClusterIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ColorFile_22x16 {
            get {
                object obj = ResourceManager.GetObject("ColorFile_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Confirm ähnelt.
        /// </summary>
        public static string Confirm {
            get {
                return ResourceManager.GetString("Confirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Confirmation ähnelt.
        /// </summary>
        public static string Confirmation {
            get {
                return ResourceManager.GetString("Confirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Could not load Hardware Settings ähnelt.
        /// </summary>
        public static string CouldNotLoadHardwareSettings {
            get {
                return ResourceManager.GetString("CouldNotLoadHardwareSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Create Documentation ähnelt.
        /// </summary>
        public static string CreateDocumentation {
            get {
                return ResourceManager.GetString("CreateDocumentation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Customized Toolbar ähnelt.
        /// </summary>
        public static string CustomizedToolbar {
            get {
                return ResourceManager.GetString("CustomizedToolbar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Debug Current Formula ähnelt.
        /// </summary>
        public static string DebugCurrentFormula {
            get {
                return ResourceManager.GetString("DebugCurrentFormula", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Delete zip Entry &apos;{0}&apos;? ähnelt.
        /// </summary>
        public static string DeleteZipEntry {
            get {
                return ResourceManager.GetString("DeleteZipEntry", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap DocumentationPage_16x16 {
            get {
                object obj = ResourceManager.GetObject("DocumentationPage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Documentation ähnelt.
        /// </summary>
        public static string DocumentationPaper {
            get {
                return ResourceManager.GetString("DocumentationPaper", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Duplicate Waveform Display ähnelt.
        /// </summary>
        public static string DuplicateWaveformDisplay {
            get {
                return ResourceManager.GetString("DuplicateWaveformDisplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error ähnelt.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error Window ähnelt.
        /// </summary>
        public static string ErrorWindow {
            get {
                return ResourceManager.GetString("ErrorWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Experiment set created ähnelt.
        /// </summary>
        public static string EventExperimentSetCreated {
            get {
                return ResourceManager.GetString("EventExperimentSetCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Experiment set loaded ähnelt.
        /// </summary>
        public static string EventExperimentSetLoaded {
            get {
                return ResourceManager.GetString("EventExperimentSetLoaded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Excel_22x16 {
            get {
                object obj = ResourceManager.GetObject("Excel_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Experiment_16x16 {
            get {
                object obj = ResourceManager.GetObject("Experiment_16x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Experiment_22x16 {
            get {
                object obj = ResourceManager.GetObject("Experiment_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon ExperimentSet_22x16 {
            get {
                object obj = ResourceManager.GetObject("ExperimentSet_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Experiment set file is read only ähnelt.
        /// </summary>
        public static string ExperimentSetFileIsReadOnly {
            get {
                return ResourceManager.GetString("ExperimentSetFileIsReadOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Experiment set name ähnelt.
        /// </summary>
        public static string ExperimentSetName {
            get {
                return ResourceManager.GetString("ExperimentSetName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die External Formula ähnelt.
        /// </summary>
        public static string ExternalFormula {
            get {
                return ResourceManager.GetString("ExternalFormula", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Externals included ähnelt.
        /// </summary>
        public static string ExternalsIncluded {
            get {
                return ResourceManager.GetString("ExternalsIncluded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap FFTDisplayPage_16x16 {
            get {
                object obj = ResourceManager.GetObject("FFTDisplayPage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon File_22x16 {
            get {
                object obj = ResourceManager.GetObject("File_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die File does not exist. ähnelt.
        /// </summary>
        public static string FileDoesNotExist {
            get {
                return ResourceManager.GetString("FileDoesNotExist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Files ähnelt.
        /// </summary>
        public static string Files {
            get {
                return ResourceManager.GetString("Files", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die elementLN files (*.bdf) ähnelt.
        /// </summary>
        public static string FilesBdf {
            get {
                return ResourceManager.GetString("FilesBdf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon FilesIcon {
            get {
                object obj = ResourceManager.GetObject("FilesIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die elementLN files (*.tdp) ähnelt.
        /// </summary>
        public static string FilesTdp {
            get {
                return ResourceManager.GetString("FilesTdp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die elementLN V5 files (*.tpc) ähnelt.
        /// </summary>
        public static string FilesTpc5 {
            get {
                return ResourceManager.GetString("FilesTpc5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die elementLN V5 files (*.tps) ähnelt.
        /// </summary>
        public static string FilesTps5 {
            get {
                return ResourceManager.GetString("FilesTps5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This saved experiment set has been finalized and can not be changed ähnelt.
        /// </summary>
        public static string FinalizedExperimentSet {
            get {
                return ResourceManager.GetString("FinalizedExperimentSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The finalized packages can not be changed ähnelt.
        /// </summary>
        public static string FinalizedPackagesAreReadonly {
            get {
                return ResourceManager.GetString("FinalizedPackagesAreReadonly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Folder_22x16 {
            get {
                object obj = ResourceManager.GetObject("Folder_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Formel_22x16 {
            get {
                object obj = ResourceManager.GetObject("Formel_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Formula ähnelt.
        /// </summary>
        public static string FormulaPage {
            get {
                return ResourceManager.GetString("FormulaPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap FormulaPage_16x16 {
            get {
                object obj = ResourceManager.GetObject("FormulaPage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Function Browser ähnelt.
        /// </summary>
        public static string FunctionBrowserWindow {
            get {
                return ResourceManager.GetString("FunctionBrowserWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon HardwareDevice_22x16 {
            get {
                object obj = ResourceManager.GetObject("HardwareDevice_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Harmonics ähnelt.
        /// </summary>
        public static string Harmonics {
            get {
                return ResourceManager.GetString("Harmonics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap HarmonicsTablePage_16x16 {
            get {
                object obj = ResourceManager.GetObject("HarmonicsTablePage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die elementLN help window ähnelt.
        /// </summary>
        public static string HelpWindow {
            get {
                return ResourceManager.GetString("HelpWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Include formula ähnelt.
        /// </summary>
        public static string IncludeFormula {
            get {
                return ResourceManager.GetString("IncludeFormula", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Is opening file ähnelt.
        /// </summary>
        public static string IsOpeningFile {
            get {
                return ResourceManager.GetString("IsOpeningFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Layout_22x16 {
            get {
                object obj = ResourceManager.GetObject("Layout_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Layout_32x32 {
            get {
                object obj = ResourceManager.GetObject("Layout_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This module cannot open this file. It only works with a limited version of elementL, that does not support Display waveform pages ähnelt.
        /// </summary>
        public static string LE_DisplayLimitation {
            get {
                return ResourceManager.GetString("LE_DisplayLimitation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This module cannot open this file. It only works with a limited version of elementL, that does not support documentation pages. ähnelt.
        /// </summary>
        public static string LE_DocumentationNotSupported {
            get {
                return ResourceManager.GetString("LE_DocumentationNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This module cannot open this file. It only works with a limited version of elementL, that does not support FFT pages ähnelt.
        /// </summary>
        public static string LE_FFTNotSupported {
            get {
                return ResourceManager.GetString("LE_FFTNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This module cannot open this file. It only works with a limited version of elementL, that does not support Harmonics pages ähnelt.
        /// </summary>
        public static string LE_HarmonicsNotSupported {
            get {
                return ResourceManager.GetString("LE_HarmonicsNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This module cannot open this file. It only works with a limited version of elementL, that does not support Marker- and MarkerPlus pages ähnelt.
        /// </summary>
        public static string LE_MarkerNotSupported {
            get {
                return ResourceManager.GetString("LE_MarkerNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This module cannot open this file. It only works with a limited version of elementL, that only displays one waveform / scope at a time. ähnelt.
        /// </summary>
        public static string LE_OnlyOneScope {
            get {
                return ResourceManager.GetString("LE_OnlyOneScope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This module cannot open this file. It only works with a limited version of elementL, that does not support ScalarBs ähnelt.
        /// </summary>
        public static string LE_ScalarBNotSupported {
            get {
                return ResourceManager.GetString("LE_ScalarBNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This module cannot open this file. It only works with a limited version of elementL, that does not support Video pages ähnelt.
        /// </summary>
        public static string LE_VideoNotSupported {
            get {
                return ResourceManager.GetString("LE_VideoNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This module cannot open this file. It only works with a limited version of elementL, that does not support XY pages. ähnelt.
        /// </summary>
        public static string LE_XYNotSupported {
            get {
                return ResourceManager.GetString("LE_XYNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This module cannot open this file. It only works with a limited version of elementL, that does not support Zoom waveform pages ähnelt.
        /// </summary>
        public static string LE_ZoomDisplayLimitation {
            get {
                return ResourceManager.GetString("LE_ZoomDisplayLimitation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Load all settings ähnelt.
        /// </summary>
        public static string LoadAllSettings {
            get {
                return ResourceManager.GetString("LoadAllSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Load Autosequence ähnelt.
        /// </summary>
        public static string LoadAutosequence {
            get {
                return ResourceManager.GetString("LoadAutosequence", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Load Color File ähnelt.
        /// </summary>
        public static string LoadColorInputFile {
            get {
                return ResourceManager.GetString("LoadColorInputFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Load formula ähnelt.
        /// </summary>
        public static string LoadFormula {
            get {
                return ResourceManager.GetString("LoadFormula", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Load Hardware Configuration ähnelt.
        /// </summary>
        public static string LoadHardwareSettings {
            get {
                return ResourceManager.GetString("LoadHardwareSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Load Measurement Settings ähnelt.
        /// </summary>
        public static string LoadingMeasurementSettings {
            get {
                return ResourceManager.GetString("LoadingMeasurementSettings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Load layout ähnelt.
        /// </summary>
        public static string LoadLayout {
            get {
                return ResourceManager.GetString("LoadLayout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Load layout ähnelt.
        /// </summary>
        public static string LoadLayout1 {
            get {
                return ResourceManager.GetString("LoadLayout1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Load System Configuration ähnelt.
        /// </summary>
        public static string LoadSystemConfiguration {
            get {
                return ResourceManager.GetString("LoadSystemConfiguration", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Load an unknown file type ähnelt.
        /// </summary>
        public static string LoadUnknownFile {
            get {
                return ResourceManager.GetString("LoadUnknownFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Marker ähnelt.
        /// </summary>
        public static string Marker {
            get {
                return ResourceManager.GetString("Marker", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MarkerDisplayPage_16x16 {
            get {
                object obj = ResourceManager.GetObject("MarkerDisplayPage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Marker+ ähnelt.
        /// </summary>
        public static string MarkerPlus {
            get {
                return ResourceManager.GetString("MarkerPlus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MarkerPlusPage_16x16 {
            get {
                object obj = ResourceManager.GetObject("MarkerPlusPage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Miscellaneous ähnelt.
        /// </summary>
        public static string MiscellaneousFunctions {
            get {
                return ResourceManager.GetString("MiscellaneousFunctions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap MovieDisplayPage_16x16 {
            get {
                object obj = ResourceManager.GetObject("MovieDisplayPage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Movie ähnelt.
        /// </summary>
        public static string MovieTabTitle {
            get {
                return ResourceManager.GetString("MovieTabTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die New experiment set ähnelt.
        /// </summary>
        public static string NewExperimentSet {
            get {
                return ResourceManager.GetString("NewExperimentSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This is a Video page. However, VLC is not installed on this system. ähnelt.
        /// </summary>
        public static string NoVLCAvailable {
            get {
                return ResourceManager.GetString("NoVLCAvailable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon OpenFileIcon {
            get {
                object obj = ResourceManager.GetObject("OpenFileIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon OpenPage1 {
            get {
                object obj = ResourceManager.GetObject("OpenPage1", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Protected Experiment Set ähnelt.
        /// </summary>
        public static string OverrideProtectedExperimenSet {
            get {
                return ResourceManager.GetString("OverrideProtectedExperimenSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Overwrite experiment ähnelt.
        /// </summary>
        public static string OverwriteExperiment {
            get {
                return ResourceManager.GetString("OverwriteExperiment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Overwrite experiment set ähnelt.
        /// </summary>
        public static string OverwriteExperimentSet {
            get {
                return ResourceManager.GetString("OverwriteExperimentSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Page_16x16 {
            get {
                object obj = ResourceManager.GetObject("Page_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon PageIcon {
            get {
                object obj = ResourceManager.GetObject("PageIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Page ähnelt.
        /// </summary>
        public static string PageTabTitle {
            get {
                return ResourceManager.GetString("PageTabTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please enter a new title for the display page: ähnelt.
        /// </summary>
        public static string PleaseEnterANewTitleForTheDisplayPage {
            get {
                return ResourceManager.GetString("PleaseEnterANewTitleForTheDisplayPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Plugin control &apos;{0}&apos; could not be created. ähnelt.
        /// </summary>
        public static string PluginControlCouldNotBeCreated {
            get {
                return ResourceManager.GetString("PluginControlCouldNotBeCreated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Plugin &apos;{0}&apos; not found. ähnelt.
        /// </summary>
        public static string PluginNotFound {
            get {
                return ResourceManager.GetString("PluginNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die plugin {0} ({1}) not found or deactivated ähnelt.
        /// </summary>
        public static string PluginNotFoundOrDeactivated {
            get {
                return ResourceManager.GetString("PluginNotFoundOrDeactivated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die No plugins found. ähnelt.
        /// </summary>
        public static string PluginsNotFound {
            get {
                return ResourceManager.GetString("PluginsNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Plugin Toolbar ähnelt.
        /// </summary>
        public static string PluginToolbar {
            get {
                return ResourceManager.GetString("PluginToolbar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Your experiment set contains a project of exeperiments, that were already executed. Do you want to save the whole experiment set including those results? ähnelt.
        /// </summary>
        public static string ProceedingIncludingFormula {
            get {
                return ResourceManager.GetString("ProceedingIncludingFormula", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Protection {
            get {
                object obj = ResourceManager.GetObject("Protection", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Reference_22x16 {
            get {
                object obj = ResourceManager.GetObject("Reference_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap remove {
            get {
                object obj = ResourceManager.GetObject("remove", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Rename ähnelt.
        /// </summary>
        public static string Rename {
            get {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die A file or entry with this name already exists ähnelt.
        /// </summary>
        public static string RenameFileAlreadyExists {
            get {
                return ResourceManager.GetString("RenameFileAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Rename Formula ähnelt.
        /// </summary>
        public static string RenameFormula {
            get {
                return ResourceManager.GetString("RenameFormula", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Results ähnelt.
        /// </summary>
        public static string ResultsWindow {
            get {
                return ResourceManager.GetString("ResultsWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Samples ähnelt.
        /// </summary>
        public static string Samples {
            get {
                return ResourceManager.GetString("Samples", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save experiment set ähnelt.
        /// </summary>
        public static string SaveExperimentSet {
            get {
                return ResourceManager.GetString("SaveExperimentSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SaveExperimentSet_32x32 {
            get {
                object obj = ResourceManager.GetObject("SaveExperimentSet_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save Expriment Set As ähnelt.
        /// </summary>
        public static string SaveExperimentSetAs {
            get {
                return ResourceManager.GetString("SaveExperimentSetAs", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save experiment set as experiment set template ähnelt.
        /// </summary>
        public static string SaveExperimentSetAsTemplate {
            get {
                return ResourceManager.GetString("SaveExperimentSetAsTemplate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save experiment set error ähnelt.
        /// </summary>
        public static string SaveExperimentSetError {
            get {
                return ResourceManager.GetString("SaveExperimentSetError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SaveExperimentSetTemplate_32x32 {
            get {
                object obj = ResourceManager.GetObject("SaveExperimentSetTemplate_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SaveFormula_32x32 {
            get {
                object obj = ResourceManager.GetObject("SaveFormula_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die It is not possible to save hardware settings, while an external measurement software is controlling measurements. ähnelt.
        /// </summary>
        public static string SaveHardwareSettingsFromRunningMeasurement {
            get {
                return ResourceManager.GetString("SaveHardwareSettingsFromRunningMeasurement", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SaveLayout_32x32 {
            get {
                object obj = ResourceManager.GetObject("SaveLayout_32x32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon SavePageLightBlue {
            get {
                object obj = ResourceManager.GetObject("SavePageLightBlue", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save Formula ähnelt.
        /// </summary>
        public static string SavingFormula {
            get {
                return ResourceManager.GetString("SavingFormula", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Save layout ähnelt.
        /// </summary>
        public static string SavingLayout {
            get {
                return ResourceManager.GetString("SavingLayout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ScalarTableAPage_16x16 {
            get {
                object obj = ResourceManager.GetObject("ScalarTableAPage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ScalarTableBPage_16x16 {
            get {
                object obj = ResourceManager.GetObject("ScalarTableBPage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Scope ähnelt.
        /// </summary>
        public static string Scope {
            get {
                return ResourceManager.GetString("Scope", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Scope_16x16 {
            get {
                object obj = ResourceManager.GetObject("Scope_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Set main formula ähnelt.
        /// </summary>
        public static string SetMainFormula {
            get {
                return ResourceManager.GetString("SetMainFormula", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Set title ähnelt.
        /// </summary>
        public static string SetTitle {
            get {
                return ResourceManager.GetString("SetTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Should this experiment set be saved before closing Solrilor.Essentials? ähnelt.
        /// </summary>
        public static string ShouldSaveExperimentSet {
            get {
                return ResourceManager.GetString("ShouldSaveExperimentSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Spectrum ähnelt.
        /// </summary>
        public static string Spectrum {
            get {
                return ResourceManager.GetString("Spectrum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Table ähnelt.
        /// </summary>
        public static string TableTabTitle {
            get {
                return ResourceManager.GetString("TableTabTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon TextFile_22x16 {
            get {
                object obj = ResourceManager.GetObject("TextFile_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This name is not unique for some application. It is better to give different names to each waveform panel. Do you want to continue and use this duplicate name? ähnelt.
        /// </summary>
        public static string ThisNameIsNotUniqueForSomeApplicationsItIsBetterToGiveDifferentNamesToEachWaveformPanelDoYouWantToContinueAndUseThisDuplicateName {
            get {
                return ResourceManager.GetString("ThisNameIsNotUniqueForSomeApplicationsItIsBetterToGiveDifferentNamesToEachWaveformPanelDoYouWantToContinueAndUseThisDuplicateName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Tpc5FileIcon {
            get {
                object obj = ResourceManager.GetObject("Tpc5FileIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Tps5FileIcon {
            get {
                object obj = ResourceManager.GetObject("Tps5FileIcon", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Traces ähnelt.
        /// </summary>
        public static string TracesWindow {
            get {
                return ResourceManager.GetString("TracesWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Icon.
        /// </summary>
        public static System.Drawing.Icon Videos_22x16 {
            get {
                object obj = ResourceManager.GetObject("Videos_22x16", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Warning ähnelt.
        /// </summary>
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Waveform ähnelt.
        /// </summary>
        public static string WaveformTabTitle {
            get {
                return ResourceManager.GetString("WaveformTabTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Wrong password ähnelt.
        /// </summary>
        public static string WrongPassword {
            get {
                return ResourceManager.GetString("WrongPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die XY ähnelt.
        /// </summary>
        public static string XY {
            get {
                return ResourceManager.GetString("XY", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap XYDisplayPage_16x16 {
            get {
                object obj = ResourceManager.GetObject("XYDisplayPage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap YTDisplayPage_16x16 {
            get {
                object obj = ResourceManager.GetObject("YTDisplayPage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Zoom ähnelt.
        /// </summary>
        public static string Zoom {
            get {
                return ResourceManager.GetString("Zoom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Ressource vom Typ System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap ZoomDisplayPage_16x16 {
            get {
                object obj = ResourceManager.GetObject("ZoomDisplayPage_16x16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
