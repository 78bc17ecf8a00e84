using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Text;
using Crownwood.DotNetMagic.Controls;
using Solrilor.ScalarTables;
using Solrilor.ScalarTables.ScalarTableA;
using Solrilor.ScalarTables.ScalarTableB;
using Solrilor.DataSources;
using Solrilor.Plots;
using Solrilor.Utils;
using Solrilor.Experiment;
using Solrilor.AddIn;
using Solrilor.Utils.Compression;
using Solrilor.Documentation.Layout;
using Solrilor.FormulaInterface;
using Solrilor.MeasurementFlowControl;
using Solrilor.HdfFiles;
using Solrilor.TransPC.Devices;
using Solrilor.FormulaEditor;
using Solrilor.TransPC.Devices.Api2;

namespace Solrilor.Skeletons
{
    /// <summary>
    /// The PackageFinalizer is used to walk over all leafs of an object tree, and performs actions.
    /// Actions are typically, to set the filenames for standalone items, or to include data of the leafs
    /// e.g. in a HDF file into the experiment package. It may also be used to rename folders.
    /// </summary>
    public class PackageFinalizer
    {
        /// <summary>
        /// The tabbed skeleton. 
        /// It is needed to get all drawings and plot descriptions.
        /// </summary>
        private TabbedSkeleton _tabbedSkeleton;
        /// <summary>
        /// The set to be exported. It is needed to access the files.
        /// </summary>
        private ExperimentSet _set;
        /// <summary>
        /// The settings are needed for the export
        /// </summary>
        private ExperimentSettings _settings = new ExperimentSettings();
        /// <summary>
        /// Contains a dictionary of the filepaths and their zipped relative equivalents 
        /// </summary>
        private Dictionary<string, string> _filepaths = new Dictionary<string, string>();
        /// <summary>
        /// A list of jobs that need to be saved.
        /// </summary>
        private List<DataSourceJob> _jobs = new List<DataSourceJob>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tabbedSkeleton">The tabbed skeleton. 
        /// It is needed to get all drawings and plot descriptions.</param>
        /// <param name="set">The set to be exported. It is needed to access the files.</param>
        public PackageFinalizer(TabbedSkeleton tabbedSkeleton, ExperimentSet set)
        {
            _tabbedSkeleton = tabbedSkeleton;
            _set = set;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="tabbedSkeleton">The tabbed skeleton. 
        /// It is needed to get all drawings and plot descriptions.</param>
        /// <param name="set">The set to be exported. It is needed to access the files.</param>
        public PackageFinalizer(TabbedSkeleton tabbedSkeleton, ExperimentSet set, ExperimentSettings settings) : this(tabbedSkeleton, set)
        {
            _settings = settings;
        }

        /// <summary>
        /// Property TabbedSkeleton. The tabbed skeleton.
        /// </summary>
        public TabbedSkeleton TabbedSkeleton
        {
            get => _tabbedSkeleton;
            private set => _tabbedSkeleton = value;
        }

        /// <summary>
        /// The set to be exported. 
        /// </summary>
        public ExperimentSet Set
        {
            get { return _set; }
        }

        /// <summary>
        /// Property Settings. The settings that should be used for the export
        /// </summary>
        public ExperimentSettings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Finalizes the whole object tree
        /// </summary>
        /// <param name="obj">The root object</param>
        public void Finalize(object obj)
        {

            // Types other than the four below are ignored. Paper views call back here for each
            // item they hold, so this recursion covers nested views.
            if (obj is WaveformViewDescription)
            {
                WaveformViewDescription desc = (WaveformViewDescription)obj;
                Finalize(desc);
            }
            else if (obj is ScalarFunctionViewDescription)
            {
                ScalarFunctionViewDescription desc = (ScalarFunctionViewDescription)obj;
                Finalize(desc);
            }
            else if (obj is SFTBPageDescription)
            {
                SFTBPageDescription desc = (SFTBPageDescription)obj;
                Finalize(desc);
            }
            else if (obj is PaperViewDescription)
            {
                PaperViewDescription desc = (PaperViewDescription)obj;
                Finalize(desc);
            }
        }

        /// <summary>
        /// Finalize WaveformViewDescription
        /// </summary>
        /// <param name="desc">The WaveformViewDescription</param>
        private void Finalize(WaveformViewDescription desc)
        {
            for(int i=0; i<desc.WaveformList.Count; i++)
            {
                WaveformDescription name = desc.WaveformList[i];
                Finalize(_set, name);
            }
        }

        /// <summary>
        /// Finalize ScalarFunctionViewDescription
        /// </summary>
        /// <param name="desc">The ScalarFunctionViewDescription</param>
        private void Finalize(ScalarFunctionViewDescription desc)
        {
            for (int i=0; i < desc.Columns.Count; i++)
            {
                ColDescr col = desc.Columns[i];
                Finalize(_set, col.RefWaveform);
            }

            for (int i = 0; i < desc.Rows.Count; i++)
            {
                RowDescr row = desc.Rows[i];
                Finalize(_set, row.TrcSrcDescr);
            }
        }

        private void Finalize(SFTBPageDescription desc)
        {
            for (int i=0; i<desc.CellData.Count; i++)
            {
                CellData cellData = desc.CellData[i];
                ScalarFunctionDesc functionDesc = cellData.FunctionXML;
                // Each cell needs a function with a primary trace; a null FunctionXML or
                // PrimaryTrace throws here.
                Finalize(_set, functionDesc.PrimaryTrace.WaveformDesc);

                for (int j=0; j<functionDesc.Parameters.Count; j++)
                {
                    ScalarFunctionParameterDesc parDesc = functionDesc.Parameters[j];
                    Finalize(_set, parDesc.WaveformDesc);
                }
            }
        }

        /// <summary>
        /// Finalize the harmonics page element
        /// </summary>
        /// <param name="desc">The harmonic page descriptions</param>
        private void Finalize(PaperViewDescription desc)
        {
            foreach (DesignPageDescription page in desc.PaperDescription)
            {
                foreach (ResizableDescription resizableDesc in page.ResizableItems)
                {
                    object obj = resizableDesc.ViewInfo.Description;
                    Finalize(obj);
                }

            }

        }

        /// <summary>
        /// Interal helper method
        /// </summary>
        /// <param name="set">The set</param>
        /// <param name="desc">The description</param>
        private void Finalize(ExperimentSet set, WaveformDescription desc)
        {
            if (desc == null) return;

            if (desc.IsFile)
            {
                // The file goes into the package's data folder (SaveJobs); the layout names it
                // there, where SetZipFilepath finds it when the package is opened.
                _filepaths[desc.FilePath] = desc.RelativeFilePath;
                desc.FilePath = desc.RelativeFilePath;
            }

            Finalize(set, desc.XRefCurve);

            foreach (WaveformDescription wdesc in desc.Children)
            {
                Finalize(set, wdesc);
            }
        }

        /// <summary>
        /// Set Zip Filepath
        /// </summary>
        public void SetZipFilepath(object obj)
        {
            if (obj is WaveformViewDescription)
            {
                // Harmonics pages are skipped on purpose, since their template path in the package
                // is expected to be set already.
                WaveformViewDescription desc = (WaveformViewDescription)obj;
                SetZipFilepath(desc);
            }
            else if (obj is ScalarFunctionViewDescription)
            {
                ScalarFunctionViewDescription desc = (ScalarFunctionViewDescription)obj;
                SetZipFilepath(desc);
            }
            else if(obj is SFTBPageDescription)
            {
                SFTBPageDescription desc = (SFTBPageDescription)obj;
                SetZipFilepath(desc);
            }

            else if(obj is HarmonicsPageDescription)
            {
                //ZipTemplateFilePath should be set already if existent
                return;
            }
            else if (obj is Solrilor.Documentation.Layout.PaperViewDescription)
            {
                Solrilor.Documentation.Layout.PaperViewDescription desc = (Solrilor.Documentation.Layout.PaperViewDescription)obj;
                SetZipFilepath(desc);
            }
        }

        /// <summary>
        /// SetZipFilepath for the plot description
        /// </summary>
        /// <param name="desc">The plot description</param>
        private void SetZipFilepath(WaveformViewDescription desc)
        {
            for (int i=0; i<desc.WaveformList.Count; i++)
            {
                WaveformDescription waveform = desc.WaveformList[i];
                SetZipFilepath(_set, waveform);
            }
        }

        /// <summary>
        /// SetZipFilepath for the timediagram description
        /// </summary>
        /// <param name="desc">The Scalartable description</param>
        private void SetZipFilepath(ScalarFunctionViewDescription desc)
        {
            for (int i=0; i < desc.Columns.Count; i++)
            {
                ColDescr col = desc.Columns[i];
                SetZipFilepath(_set, col.RefWaveform);

            }
            for (int i = 0; i < desc.Rows.Count; i++)
            {
                RowDescr row = desc.Rows[i];
                SetZipFilepath(_set, row.TrcSrcDescr);
            }
        }

        private void SetZipFilepath(SFTBPageDescription desc)
        {
            for (int i=0; i<desc.CellData.Count; i++)
            {
                CellData cellData = desc.CellData[i];
                ScalarFunctionDesc functionDesc = cellData.FunctionXML;
                SetZipFilepath(_set, functionDesc.PrimaryTrace.WaveformDesc);

                for (int j=0; j<functionDesc.Parameters.Count; j++)
                {
                    ScalarFunctionParameterDesc parDesc = functionDesc.Parameters[j];
                    SetZipFilepath(_set, parDesc.WaveformDesc);
                }

            }
        }

        /// <summary>
        /// SetZipfilepath fo the harmonics page description
        /// </summary>
        /// <param name="desc">The harmonics page description</param>
        private void SetZipFilepath(PaperViewDescription desc)
        {
            foreach(DesignPageDescription page in desc.PaperDescription)
            {
                foreach (ResizableDescription resizableDesc in page.ResizableItems)
                {
                    object obj = resizableDesc.ViewInfo.Description;
                    SetZipFilepath(obj);
                }

            }

        }

        /// <summary>
        /// SetZipFilepath for the given description
        /// </summary>
        /// <param name="set">The experimentset</param>
        /// <param name="desc">The description</param>
        private void SetZipFilepath(ExperimentSet set, WaveformDescription desc)
        {
            // Null is allowed, because X reference curves and child waveforms are often missing.
            if (desc == null) return;

            if (desc.IsFile)
            {
                // Only file-based waveforms are pointed at their file of the package, unpacked
                // into a folder named after the package in the temp folder; the X reference
                // curve and children are handled even when this one is not a file.
                string filepath = Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(set.Filepath), desc.RelativeFilePath);
                byte[] data = set.ZipContainer.ReadByteArray(desc.RelativeFilePath);
                if (data != null)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(filepath));
                    File.WriteAllBytes(filepath, data);
                }
                desc.FilePath = filepath;
            }

            SetZipFilepath(set, desc.XRefCurve);

            foreach (WaveformDescription wdesc in desc.Children)
            {
                SetZipFilepath(set, wdesc);
            }
        }

        /// <summary>
        /// Includes all external formulas and imports nested inside of these formulas into the ExperimentSet.
        /// </summary>
        /// <param name="includeFormulas">Incude formulas. If includeFormula is false, then the ZipFullname will be used.</param>
        public void IncludeFormulas(bool includeFormulas)
        {
            if (includeFormulas)
            {
                // Formulas are brought up to date before their keys are copied, as Include adds
                // entries to the dictionary while it runs.
                _set.UpdateFormulas();

                List<string> formulaFileKeys = new List<string>(_set.Formulas.Keys);
                foreach (var formulaFileKey in formulaFileKeys)
                {
                    Include(formulaFileKey, true);
                }

                // Include external fomula sources that are not registered in CpsExperimentDescription.Formulas
                // This happens if a cps exierment descriptions FormulaDescription.IsExternalFormula was removed
                // and then the configuration will be stored.
                foreach (SingleFormelEditor editor in TabbedSkeleton.GetAllFormulaEditors())
                {
                    if (editor.IsExternalFormula)
                    {
                        Include(editor.FullFilepath, true);
                    }
                }
            }
        }

        /// <summary>
        /// Alters a formula description so that it is relative to the experiment file. 
        /// Can only be applied, if the formula did not yet exist in the cps (formula is not replaceable)
        /// </summary>
        /// <param name="formula">The experiment description</param>
        public void AlterFormulaDescription(FormulaDescription formula)
        {
            if (formula == null)
            {
                return;
            }

            // Only the file name is kept, taken from ZipFullname when set, so the formula is found
            // next to the experiment, e.g. "C:\x\a.for" becomes ZipFullname "a.for" with an empty
            // FilePath.
            string fileName = Path.GetFileName(formula.FilePath);
            if (!string.IsNullOrEmpty(formula.ZipFullname))
            {
                fileName = Path.GetFileName(formula.ZipFullname);
            }

            formula.FilePath = "";
            formula.ZipFullname = fileName;
        }

        /// <summary>
        /// Includes the formula specified by the file key. 
        /// </summary>
        private void Include(string formulaFileKey, bool forceInclude)
        {
            // Without forceInclude a formula already in the set is skipped, so a file used by
            // several formulas is read and walked once.
            if (forceInclude || !_set.Formulas.ContainsKey(GetFormulaKey(formulaFileKey)))
            {
                string fileText = "";
                FormulaAttachement attachement;
                if (_set.Formulas.ContainsKey(formulaFileKey))
                {
                    fileText = _set.Formulas[formulaFileKey];
                }
                else
                {
                    string zipFullname;
                    string zipFileName;

                    // A key of the form "zip|entry" is read from inside the archive; any other key
                    // is a file on disk. Both are stored under the bare file name.
                    if (ZipHelper.ExtractZipPathFromString(formulaFileKey, out zipFullname, out zipFileName))
                    {
                        using (ZipContainer container = ZipContainerManager.OpenZipForRead(zipFullname))
                        {
                            fileText = container.ReadTextFile(zipFileName);
                        }
                        _set.Formulas.Add(Path.GetFileName(zipFileName), fileText);
                    }
                    else
                    {
                        fileText = File.ReadAllText(formulaFileKey);
                        _set.Formulas.Add(Path.GetFileName(formulaFileKey), fileText);
                    }
                }

                // Paths in the formula's using statements are rewritten to point into the package,
                // and each used .for or .fnc file is included too.
                attachement = ObjectHelper.DeserializeObject<FormulaAttachement>(fileText);

                attachement.Attachement = ReplaceUsingPaths(Path.GetFileName(_set.Filepath), attachement.Attachement, usingPath =>
                {
                    // Only .for and .fnc files are followed; other using paths are rewritten but
                    // not included.
                    if (string.IsNullOrEmpty(usingPath) ||
                        (!usingPath.EndsWith(".for", StringComparison.OrdinalIgnoreCase) && !usingPath.EndsWith(".fnc", StringComparison.OrdinalIgnoreCase)))
                    {
                        return;
                    }

                    string zipFullname2;
                    string zipFileName2;

                    if (ZipHelper.ExtractZipPathFromString(usingPath, out zipFullname2, out zipFileName2))
                    {
                        // Relative zip paths are taken from the experiment folder.
                        string parentPath = PathHelper.RootPath(zipFullname2, ExperimentHandle.ExperimentPath);
                        string key = Path.GetFileName(zipFileName2);

                        // The nested file is walked with forceInclude false; if its name is
                        // already a key, the entry stored there is kept.
                        Include(parentPath + "|" + zipFileName2, false);

                        // Falls back to the full entry name when it has no file name part.
                        if (string.IsNullOrEmpty(key))
                            key = zipFileName2;

                        if (!_set.Formulas.ContainsKey(key))
                            _set.Formulas.Add(key, ObjectHelper.SerializeObject(FormulaUtils.LoadFile(parentPath, zipFileName2, null), Encoding.UTF8));
                    }
                    else
                    {
                        string parentPath = PathHelper.RootPath(usingPath, ExperimentHandle.ExperimentPath);
                        string key = Path.GetFileName(parentPath);

                        Include(parentPath, false);

                        if (string.IsNullOrEmpty(key))
                            key = parentPath;

                        if (!_set.Formulas.ContainsKey(key))
                            _set.Formulas.Add(key, ObjectHelper.SerializeObject(FormulaUtils.LoadFile(parentPath, null, null), Encoding.UTF8));
                    }
                });

                _set.Formulas[_set.Formulas.ContainsKey(formulaFileKey) ? formulaFileKey : GetFormulaKey(formulaFileKey)] = ObjectHelper.SerializeObject(attachement, Encoding.UTF8);
            }
        }

        /// <summary>
        /// Returns the bare file name under which a formula file key is stored.
        /// </summary>
        private static string GetFormulaKey(string formulaFileKey)
        {
            string zipFullname;
            string zipFileName;
            if (ZipHelper.ExtractZipPathFromString(formulaFileKey, out zipFullname, out zipFileName))
            {
                return Path.GetFileName(zipFileName);
            }
            return Path.GetFileName(formulaFileKey);
        }

        /// <summary>
        /// Add some system informations to the SystemInfos folder
        /// </summary>
        public void IncludeSystemInfos()
        {
            // Gathering system information is best effort; any failure stops the rest quietly so
            // the export goes on.
            try
            {
                Set.CreateFolder("SystemInfos");

                // Get all hardware info
                var tpcSystem = TpcSystemHolder.TheTpcSystem;
                StringBuilder builder = new StringBuilder();
                foreach (Device device in tpcSystem.Devices)
                {
                    // Each device is followed by its boards, with two blank lines between devices.
                    StringHelper.RenderProperties(builder, device.Info);

                    foreach (Board board in device.Boards)
                    {
                        builder.AppendLine();
                        builder.AppendLine(string.Format("Board {0}", board.BoardAddress));
                        StringHelper.RenderProperties(builder, board.Info);
                    }
                    builder.AppendLine();
                    builder.AppendLine();
                }
                Set.AddStringContent(@"SystemInfos\Hardware.txt", builder.ToString());
                builder.Clear();

                // These Environment properties are left out because they change with each call or
                // only hold formatting.
                Dictionary<string, bool> excludes = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
                excludes.Add("StackTrace", true);
                excludes.Add("NewLine", true);
                StringHelper.RenderStaticProperties(builder, typeof(Environment), excludes);
                Set.AddStringContent(@"SystemInfos\OS.txt", builder.ToString());


                string dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                // The server's config and log files are copied only when its folder exists under
                // the common application data folder.
                string tpcxServerDir = Path.Combine(dir, "Solrilor", "TpcServer");

                if (Directory.Exists(tpcxServerDir))
                {
                    string iniFile = Path.Combine(tpcxServerDir, "TpcServer.ini");
                    Set.CopyFileTo(iniFile, "SystemInfos");

                    iniFile = Path.Combine(tpcxServerDir, "tpcxhw.ini");
                    Set.CopyFileTo(iniFile, "SystemInfos");

                    iniFile = Path.Combine(tpcxServerDir, "tpcxlog.txt");
                    Set.CopyFileTo(iniFile, "SystemInfos");
                }

                // Get Excel Version
                using (Microsoft.Win32.RegistryKey masterKey = Microsoft.Win32.RegistryKey.OpenBaseKey(
                    Microsoft.Win32.RegistryHive.ClassesRoot, Microsoft.Win32.RegistryView.Default))
                {
                    // The default value of CurVer holds the installed Excel version; without Excel
                    // the file is not written.
                    Microsoft.Win32.RegistryKey subKey = masterKey.OpenSubKey(@"Excel.Application\CurVer");
                    if (subKey != null)
                    {
                        object obj = subKey.GetValue("");
                        Set.AddStringContent(@"SystemInfos\OfficeVersion.txt", obj.ToString());
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Parses the use-statements in a formula and returns the modified text
        /// </summary>
        /// <param name="formula"></param>
        public string ParseFormulaStatements(string formula)
        {
            return ReplaceUsingPaths(_set.Filepath, formula, null);
        }

        private string ReplaceUsingPaths(string filepath, string formula, Action<string> copyFormula)
        {
            // The formula is parsed only to find where its using statements are.
            Parser parser = new Parser("", ExperimentHandle.ExperimentPath, null, null, true);
            Parser.TExprParseResult result = parser.Parse0(null, formula);

            List<Parser.Stmt> usingStmts = result.Statements.FindAll(item => item.Expr is TIpUsingNode);
            // pos tracks how much earlier replacements have moved the text, since token positions
            // refer to the original formula.
            int pos = 0;
            StringBuilder builder = new StringBuilder(formula);

            for (int i = 0; i < usingStmts.Count; i++)
            {
                Parser.Stmt stmt = usingStmts[i];
                TIpUsingNode usingNode = (TIpUsingNode)stmt.Expr;
                // Drops the enclosing quote characters of the string token.
                string usingPath = usingNode.StringToken.Text.Substring(1, usingNode.StringToken.Text.Length - 2);

                string zipFullname;
                string filename;

                bool isZip = ZipHelper.ExtractZipPathFromString(usingPath, out zipFullname, out filename);

                int start = usingNode.StringToken.Start + pos;
                int end = usingNode.StringToken.End + pos;

                builder.Remove(start, end - start);
                if (copyFormula != null)
                {
                    // The old path goes to the callback before the new one is put in, so the file
                    // is still found at its first location.
                    copyFormula(usingPath);
                }

                // New paths have the form "\"package|file\"": a zip entry keeps only its entry
                // name, any other path is kept whole; e.g. "lib.for" in a.exp becomes
                // "\"a.exp|lib.for\"".
                string newUsingPath = "\"" + filepath + "|" + (isZip ? filename : usingPath) + "\"";
                builder.Insert(start, newUsingPath);
                // With a 10 character token swapped for 18 characters, later tokens move 8 to the
                // right.
                pos += newUsingPath.Length - (end - start);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Include the data and expr folders
        /// </summary>
        public void IncludeFolders(string experimentPath, bool includeDataFolder, bool includeExpressionFolder)
        {
            if (includeDataFolder)
            {
                // Copies the experiment's data and expr subfolders into folders of the same name
                // in the package.
                _set.CopyFilesTo(Path.Combine(experimentPath, "data"), "data");
            }

            if (includeExpressionFolder)
            {
                _set.CopyFilesTo(Path.Combine(experimentPath, "expr"), "expr");
            }
        }

        /// <summary>
        /// Save all jobs
        /// </summary>
        public void SaveJobs()
        {
            foreach (string filepath in _filepaths.Keys)
            {
                _set.CopyFileToDataFolder(filepath);
            }
        }

    }
}
