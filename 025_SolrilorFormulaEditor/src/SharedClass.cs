/*
 * Loads, unlocks and compiles user formulas. LoadFile reads a FormulaAttachement from a plain XML
 * file or from an entry inside a zip archive. If the file cannot be read that way, LoadFile treats
 * it as raw formula text. It then hands the attachment to ProcessFormulaAttachement, which gives
 * stored control layouts to matching math functions and decrypts protected formula text with a
 * remembered or prompted password. The event-argument classes pair an editor with the path, flag,
 * password or load settings that concern it. The other helpers resolve experiment-relative paths,
 * replace <name> tags with scalar values, build function records, render a template into C# source
 * and compile it, and choose a runtime version.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using Solrilor.SignalProcessing;
using System.Linq;
using Solrilor.FormulaInterface;
using Solrilor.Utils;
using Solrilor.AddIn;
using Solrilor.AddIn.Layout;
using Solrilor.Controls;
using Solrilor.Experiment;
using Solrilor.ScalarTables;
using Solrilor.HdfFiles;
using Solrilor.Utils.Compression;
using Solrilor.FormulaEditor.Encryption;
using Solrilor.Utils.Win32.Dialog;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using Antlr4.StringTemplate;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Pairs an editor with a file path; both values are set only by the constructor and have no
    /// setters, so an instance cannot change after it is raised.
    /// </summary>
    public class FilepathChangedEventArgs : EventArgs
    {
        private SingleFormelEditor _editor;
        private string _filepath;

        public SingleFormelEditor Editor
        {
            get { return _editor; }
        }

        public string Filepath
        {
            get { return _filepath; }
        }

        public FilepathChangedEventArgs(SingleFormelEditor editor, string filepath)
        {
            _editor = editor;
            _filepath = filepath;
        }
    }

    /// <summary>
    /// Same read-only pattern: the editor plus whether it now holds the main formula.
    /// </summary>
    public class MainFormulaChangedEventArgs : EventArgs
    {
        private SingleFormelEditor _editor;
        private bool _isMainFormula;

        public SingleFormelEditor Editor
        {
            get { return _editor; }
        }

        public bool IsMainFormula
        {
            get { return _isMainFormula; }
        }

        public MainFormulaChangedEventArgs(SingleFormelEditor editor, bool isMainFormula)
        {
            _editor = editor;
            _isMainFormula = isMainFormula;
        }
    }

    /// <summary>
    /// Same read-only pattern, carrying the editor and the password string in its encrypted form.
    /// </summary>
    public class EncryptedPasswordChangedEventArgs : EventArgs
    {
        private SingleFormelEditor _editor;
        private string _encryptedPassword;

        public SingleFormelEditor Editor
        {
            get { return _editor; }
        }

        public string EncryptedPassword
        {
            get { return _encryptedPassword; }
        }

        public EncryptedPasswordChangedEventArgs(SingleFormelEditor editor, string encryptedPassword)
        {
            _editor = editor;
            _encryptedPassword = encryptedPassword;
        }
    }

    public class ActiveFormulaEditorEvent : EventArgs
    {
        private SingleFormelEditor _editor;
        private string _filepath;
        private string _fullname;

        /// <summary>
        /// The constructor always overwrites this default with its settings argument, so passing
        /// null leaves Settings null.
        /// </summary>
        private FormulaLoadSettings _settings = new FormulaLoadSettings();

        public ActiveFormulaEditorEvent(SingleFormelEditor editor, string filepath, string fullname, FormulaLoadSettings settings)
        {
            _editor = editor;
            _filepath = filepath;
            _fullname = fullname;

            this.Settings = settings;
        }

        public SingleFormelEditor Editor
        {
            get { return _editor; }
        }

        public string Filepath
        {
            get { return _filepath; }
        }

        public bool IsArchive
        {
            get
            {
                // Path.GetExtension returns null for a null path, which would make Equals throw,
                // so Filepath must not be null here; the match ignores case, so "x.ZIP" also
                // counts as an archive.
                string ext = Path.GetExtension(this.Filepath);
                return ext.Equals(".zip", StringComparison.OrdinalIgnoreCase);
            }
        }

        public string FullName
        {
            get { return _fullname; }
        }

        public FormulaLoadSettings Settings
        {
            get { return _settings; }
            set { _settings = value; }
        }
    }

    /// <summary>
    /// Editor preferences held as public fields; the constructor and initializers give the defaults
    /// (indent 4, 5 digits, units shown, no alphabetical sorting).
    /// </summary>
    public class FormulaEditorInfo
    {
        public bool autoCalculate;
        public bool autoCompletion;
        public bool autoFormatting;
        public int IndentSize;
        public List<int> ResultsColumnWidth = new List<int>();
        public byte[] PanelLayout;
        public byte[] TabPagesLayout;
        public Solrilor.Controls.ToolBar.ToolBarDockLayout ToolBarLayout;
        public List<NodeState> StateList;
        public double FontSize;
        public int NumberOfDigits = 5;
        public NumberFormattingMode ScalarValueFormat = NumberFormattingMode.TrailingzeroTruncation;
        public bool ShowUnit = true;
        /// <summary>
        /// Two entries, 350 and 250, used together as one window size; TooltipWindowSize below
        /// follows the same two-value shape.
        /// </summary>
        public double[] CompletionWindowSize = new double[] { 350, 250 };
        public double[] TooltipWindowSize = new double[] { 350, 300 };
        public bool SortTracesAlphabetically = false;
        public bool SortResultsAlphabetically = false;

        public FormulaEditorInfo()
        {
            this.IndentSize = 4;
        }
    }

    public class FormulaUtils
    {
        public static string OpenTag = "<";
        public static string EndTag = ">";
        public static string VariableDefinition = "(?<name>[@]?[@a-zA-Z][a-zA-Z_0-9]*[$]?)";
        /// <summary>
        /// ExplicitCapture keeps only the named group, so Groups["name"] is the one capture that
        /// ReplaceTagWithValue reads; wrapped in the tags, "&lt;Speed&gt;" matches with name
        /// "Speed".
        /// </summary>
        public static Regex VariableReplacement = new Regex(OpenTag + VariableDefinition + EndTag, RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        public static string NotDefined = "NotDefined";

        /// <summary>
        /// The extension test is case-sensitive: "a.fnc" is a function file but "a.FNC" is not, and
        /// a null or empty path returns false.
        /// </summary>
        public static bool IsFunction(string filepath)
        {
            if (string.IsNullOrEmpty(filepath))
            {
                return false;
            }

            string extension = Path.GetExtension(filepath);
            return (extension.Equals(".fnc"));
        }

        /// <summary>
        /// Splits a combined path into the archive or file path and an entry name, then loads
        /// through the full overload.
        /// </summary>
        public static FormulaAttachement LoadFile(string filepath, TraceMath traceMath)
        {
            string zipFullname;
            ZipHelper.ExtractZipPathFromString(filepath, out filepath, out zipFullname);
            return FormulaUtils.LoadFile(filepath, zipFullname, traceMath);
        }

        public static FormulaAttachement LoadFile(string filepath, string zipFullname, TraceMath traceMath)
        {
            return LoadFile(filepath, zipFullname, false, traceMath);
        }

        /// <summary>
        /// Runs the full overload and discards its cancel flag, so callers cannot tell a cancelled
        /// password prompt from another null result.
        /// </summary>
        public static FormulaAttachement LoadFile(string filepath, string zipFullname, bool useDeveloperPassword, TraceMath traceMath)
        {
            bool cancelEncryption = false;
            return LoadFile(filepath, zipFullname, useDeveloperPassword, out cancelEncryption, traceMath);
        }

        /// <summary>
        /// Returns null when the file does not exist, and may also return null when the password
        /// step fails or is cancelled; cancelEncryption is true only if the user closed the
        /// password dialog without confirming.
        /// </summary>
        public static FormulaAttachement LoadFile(string filepath, string zipFullname, bool useDeveloperPassword, out bool cancelEncryption, TraceMath traceMath)
        {
            FormulaAttachement attachement = null;
            cancelEncryption = false;
            try
            {
                string xmlLayoutPath = filepath;
                // A non-empty entry name means the formula is an XML entry inside a zip container
                // rather than a file of its own.
                if (!string.IsNullOrEmpty(zipFullname))
                {
                    using (var container = ZipContainerManager.OpenZipForWrite(filepath))
                    {
                        attachement = container.DeserializeXmlContent<FormulaAttachement>(zipFullname);
                    }
                    // Layouts are keyed by archive path plus entry name, so two formulas in one
                    // archive get distinct keys.
                    xmlLayoutPath = Path.Combine(xmlLayoutPath, zipFullname);
                }
                else
                {
                    using (Stream stream = new FileStream(filepath, FileMode.Open, FileAccess.Read))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(FormulaAttachement));
                        attachement = (FormulaAttachement)serializer.Deserialize(stream);
                    }
                }

                // Runs in every successful read, so layouts and decryption are applied whichever
                // way the XML was read.
                attachement = ProcessFormulaAttachement(xmlLayoutPath, attachement, useDeveloperPassword, out cancelEncryption, traceMath);
            }
            catch (FileNotFoundException)
            {
            }
            catch (Exception)  // old format
            {
                // Any failure other than a missing file is treated as the older plain-text format:
                // the whole file becomes the formula text, with no password handling. If this read
                // fails too, the exception is swallowed.
                try
                {
                    string attachementXml = "";
                    using (TextReader tr = new StreamReader(filepath))
                    {
                        attachementXml = tr.ReadToEnd();
                    }
                    attachement = new FormulaAttachement();
                    attachement.Attachement = attachementXml;
                    attachement.Attachement = StringHelper.RestoreCR(attachement.Attachement);
                }
                catch (Exception)
                {
                }
            }
            // Ends up null when the file is missing or both readers fail.
            return attachement;
        }

        public static FormulaAttachement ProcessFormulaAttachement(string filepath, FormulaAttachement attachement, TraceMath traceMath)
        {
            bool cancelEncryption = false;
            return ProcessFormulaAttachement(filepath, attachement, false, out cancelEncryption, traceMath);
        }

        /// <summary>
        /// First hands stored control layouts to functions, then, only if EncryptedPassword is set,
        /// unlocks the formula text. A remembered password skips the dialog. Otherwise a wrong
        /// password shows an error and a cancelled dialog sets cancelEncryption; both return null.
        /// </summary>
        public static FormulaAttachement ProcessFormulaAttachement(string filepath, FormulaAttachement attachement, bool useDeveloperPassword, out bool cancelEncryption, TraceMath traceMath)
        {
            cancelEncryption = false;
            try
            {
                // DataFlow Controls
                foreach (CustomControlDescription dataFlowControlDescription in attachement.CustomDescriptions)
                {
                    // Every math function whose type GUID string equals a description's Identifier
                    // gets that description's layout; descriptions with no matching function are
                    // ignored.
                    foreach (IMathFunction function in traceMath.MathFunctions)
                    {
                        string functionName = function.GetType().GUID.ToString();
                        if (functionName.Equals(dataFlowControlDescription.Identifier))
                        {
                            function.SetXmlLayout(filepath, dataFlowControlDescription.XmlLayout);
                        }
                    }
                }

                // Encryption
                if (!string.IsNullOrEmpty(attachement.EncryptedPassword))
                {
                    // The developer password is only a different key to access; the formula text
                    // itself is always decrypted with the key taken from EncryptedPassword.
                    string encryptedPasswordString = useDeveloperPassword ? attachement.EncryptedDeveloperPassword : attachement.EncryptedPassword;

                    // A developer-mode load of a file that has no developer password is refused
                    // with a warning rather than falling back to the normal password.
                    if (useDeveloperPassword && string.IsNullOrEmpty(attachement.EncryptedDeveloperPassword))
                    {
                        MsgBox.Show(FormulaEditor.FormulaHasNoDeveloperPassword, FormulaEditor.Warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return null;
                    }

                    // The plain-text password that the dialog input must equal.
                    string encryptedPassword = EncryptionHelper.DecryptRijndael(encryptedPasswordString);

                    // A password remembered for this path skips the dialog entirely.
                    if (FormulaPasswords.EncryptedPasswordExists(filepath, encryptedPasswordString, useDeveloperPassword))
                    {
                        attachement.Attachement = EncryptionHelper.DecryptRijndael(attachement.Attachement, EncryptionHelper.DecryptRijndael(attachement.EncryptedPassword));
                    }
                    else
                    {
                        using (PasswordDialog dialog = new PasswordDialog())
                        {
                            dialog.Filepath = filepath;
                            dialog.IsDeveloperPassword = useDeveloperPassword;
                            dialog.StartPosition = FormStartPosition.CenterParent;
                            DialogResult dr = dialog.ShowDialog();
                            if (dr == DialogResult.OK)
                            {

                                // The comparison is exact and case-sensitive.
                                if (encryptedPassword.Equals(dialog.Password))
                                {
                                    // Remembering happens only after a correct entry, so a wrong
                                    // password is never stored.
                                    if (dialog.RemeberPassword)
                                    {
                                        FormulaPasswords.SetFormulaCode(filepath, dialog.Password, useDeveloperPassword);
                                    }
                                    attachement.Attachement = EncryptionHelper.DecryptRijndael(attachement.Attachement, EncryptionHelper.DecryptRijndael(attachement.EncryptedPassword));
                                }
                                else
                                {
                                    MsgBox.Show(FormulaEditor.WrongPassword, FormulaEditor.Error, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    return null;
                                }
                            }
                            else
                            {
                                // A cancelled dialog is reported to the caller through the out
                                // flag.
                                cancelEncryption = true;
                                return null;
                            }
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                // Encryption property was not available in old formula file. Do nothing.
            }

            // Any exception above is swallowed, so the attachment comes back as far as it was
            // processed; a null input makes the loop throw and the method return null.
            if (attachement != null)
            {
                attachement.Attachement = StringHelper.RestoreCR(attachement.Attachement);
            }
            return attachement;
        }


        /// <summary>
        /// Regex.Replace removes every case-insensitive occurrence of the experiment folder plus a
        /// backslash, not just a leading one. For example, with an experiment folder of D:\Exp,
        /// "D:\Exp\data\a.tpc5" becomes "data\a.tpc5".
        /// </summary>
        public static string ReplaceFilename(string filename)
        {
            string filepath = ExperimentHandle.ExperimentPath + "\\";
            // Escaping makes the path's backslashes and dots match literally instead of acting as
            // regex syntax.
            filepath = Regex.Escape(filepath);
            filename = Regex.Replace(filename, filepath, "", RegexOptions.IgnoreCase);
            return filename;
        }

        /// <summary>
        /// A path with no extension gets ".tpc5". A relative path is placed under "data" in the
        /// experiment folder, so "run1" becomes the experiment folder plus "\data\run1.tpc5".
        /// Rooted paths only gain the extension.
        /// </summary>
        public static string RootFilePath(string filepath)
        {
            if (string.IsNullOrEmpty(Path.GetExtension(filepath)))
            {
                filepath += ".tpc5";
            }

            if (!Path.IsPathRooted(filepath))
            {
                // The prefix check is case-sensitive and only looks at the leading text, so a
                // relative path already starting with "data" is not nested twice.
                if (!filepath.StartsWith("data"))
                {
                    filepath = Path.Combine("data", filepath);
                }
                filepath = Path.Combine(ExperimentHandle.ExperimentPath, filepath);
            }
            return filepath;
        }

        /// <summary>
        /// Like VariableReplacement but with caller-chosen delimiters; they are joined into the
        /// pattern without escaping, so they must already be valid regex text.
        /// </summary>
        public static Regex GetVariableReplacement(string openTag, string endTag)
        {
            return new Regex(openTag + VariableDefinition + endTag, RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
        }

        /// <summary>
        /// Replaces each &lt;name&gt; tag with the value whose Name matches regardless of case, or
        /// with "NotDefined" when values is null or has no match. On any exception the original
        /// text is returned unchanged.
        /// </summary>
        public static string ReplaceTagWithValue( IEnumerable<ScalarValueWrapper> values, string text)
        {
            string textBefore = text;
            try
            {
                // Matches are found once on the original text, so their Index values refer to
                // positions before any replacement.
                MatchCollection matches = VariableReplacement.Matches(text);

                // step accumulates how much the text has shrunk so far, minus growth. For example,
                // in "a <x> b <y>", replacing "<x>" (3 chars) with "NotDefined" (10 chars) makes
                // step -7, so "<y>" found at 8 is replaced at 8 - (-7) = 15.
                int step = 0;
                foreach (Match match in matches)
                {
                    Group group = match.Groups["name"];
                    if (values == null)
                    {
                        text = StringHelper.Replace(text, NotDefined, match.Index - step, match.Length);

                        // Because group.Length equals group.Value.Length, this adds match length
                        // minus replacement length.
                        step += match.Length - group.Value.Length + (group.Length - NotDefined.Length);
                    }
                    else
                    {
                        bool foundValue = false;
                        foreach (ScalarValueWrapper value in values)
                        {

                            // Names are compared after lowercasing both sides, so "<SPEED>" picks
                            // the value named "speed".
                            if (value.Name.ToLower().Equals(group.Value.ToLower()))
                            {
                                text = StringHelper.Replace(text, value.Value.ToString(), match.Index - step, match.Length);

                                step += match.Length - group.Value.Length + (group.Length - value.Value.ToString().Length);
                                foundValue = true;
                            }
                        }
                        if (!foundValue)
                        {
                            text = StringHelper.Replace(text, NotDefined, match.Index - step, match.Length);
                            step += match.Length - group.Value.Length + (group.Length - NotDefined.Length);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Restoring the input avoids returning a half-replaced string.
                text = textBefore;
            }
            return text;
        }

        /// <summary>
        /// Stamps the attachment with fixed version numbers and fixed author, date and description
        /// text, the same for every formula.
        /// </summary>
        public static void InitializeFileDescription(FormulaAttachement attachement)
        {
            attachement.InitializeFileDescription(1, 0, 0, 2, "Solrilor AG", "27.03.2013", "This file contains a formula.");
        }

        /// <summary>
        /// DLL methods take their record fields from the method as they are. For other methods it
        /// builds "Name(a, b)" as the signature, "Name(|,)" as the readable form and one "M" per
        /// parameter, and the return type is always dtVariant.
        /// </summary>
        public static TFuncRec CreateFuncRec(TIpCallMethodNode method)
        {
            TFuncRec rec;
            if (method.IsDLL)
            {
                rec = new TFuncRec(method.FuncSyntaxName, method.FuncParameters, method.FuncReturnType, null, method.FuncListEntry, method.FuncClickText,
                    method.FuncRegTags.ToArray(), method.FuncComment, "", method.FuncInsightWindowEntry, method.FuncGroupType);
            }
            else
            {
                StringBuilder signature = new StringBuilder(method.Name);
                StringBuilder signatureReadable = new StringBuilder(method.Name);
                StringBuilder parameterDataTypes = new StringBuilder();
                signature.Append("(");
                signatureReadable.Append("(");
                for (int i = 0; i < method.Parameters.Count; i++)
                {
                    signature.Append(method.Parameters[i]);
                    if (i < method.Parameters.Count - 1)
                    {
                        signature.Append(", ");
                        // The "|" is written only once, before the first comma; with one parameter
                        // no separator is added, giving "Name()".
                        if (i == 0)
                        {
                            signatureReadable.Append("|");
                        }
                        signatureReadable.Append(",");
                    }
                    parameterDataTypes.Append("M");
                }
                signature.Append(")");
                signatureReadable.Append(")");

                // The record is registered under the upper-cased name; the signature text is
                // passed twice, in two different argument positions.
                rec = new TFuncRec(method.Name.ToUpper(), parameterDataTypes.ToString(), TDataType.dtVariant, null, signature.ToString(),
                    signatureReadable.ToString(), FormulaEditor.MiscellaneousFunctions, FormulaEditor.TimeOfFirstSample, "*", signature.ToString());
            }
            return rec;
        }

        /// <summary>
        /// Uses the default template path and forwards everything else unchanged.
        /// </summary>
        public static bool CompileClassLibrary(string filepath, Version runtimeVersion, string sourceCode, string userFunctions, string functionName, 
            string parameters, string parameterDataTypes, string returnVariableName, bool alreadyHasReturnValue, out string errors)
        {
            return CompileClassLibrary(filepath, "Templates\\TranslatedFunctionTemplate.tpl", runtimeVersion, sourceCode, userFunctions, functionName, parameters, parameterDataTypes, returnVariableName, alreadyHasReturnValue, out errors);
        }

        /// <summary>
        /// Reads the template, fills its placeholders, renders C# source and compiles it to
        /// filepath against a fixed list of assemblies; errors receives the compiler messages, and
        /// the result is what CompilerHelper.Compile reports.
        /// </summary>
        public static bool CompileClassLibrary(string filepath, string templateFilepath, Version runtimeVersion, string sourceCode, string userFunctions, string functionName,
         string parameters, string parameterDataTypes, string returnVariableName, bool alreadyHasReturnValue, out string errors)
        {
            // A null or empty template path falls back to the default; either path is relative, so
            // it resolves against the process working directory.
            string templatePath = string.IsNullOrEmpty(templateFilepath) ? "Templates\\TranslatedFunctionTemplate.tpl" : templateFilepath;
            using(TextReader template = new StreamReader(templatePath))
            {
                string templateString = template.ReadToEnd();
                // Placeholders in the template are delimited by '$' on both sides.
                Template t = new Template(templateString, '$','$');
                t.Add("runtimeMajor", runtimeVersion.Major);
                t.Add("runtimeMinor", runtimeVersion.Minor);
                t.Add("translatedCode", sourceCode);
                t.Add("userFunctions", userFunctions);
                t.Add("name", functionName);
                t.Add("parameterDataTypes", parameterDataTypes);
                t.Add("parameters", parameters);

                String parameterCommas = "";
                string[] arrParameter = parameters.Split(',');
                // Split always returns at least one element, so this branch always runs: "a,b,c"
                // gives "|,," and an empty parameter string gives "|".
                if (arrParameter.Length > 0)
                {
                    parameterCommas += "|";
                    for (int i = 0; i < arrParameter.Length; i++)
                    {
                        if (i < arrParameter.Length - 1)
                        {
                            parameterCommas += ",";
                        }
                    }
                }
                t.Add("parameterCommas", parameterCommas);
                t.Add("nameUppercase", functionName.ToUpper());

                // When the translated code already returns a value, the returnValue placeholder is
                // left unset, so no extra return statement is added.
                if (!alreadyHasReturnValue)
                {
                    t.Add("returnValue", "return " + returnVariableName + ";");
                }

                sourceCode = t.Render();

                string[] referencedAssemblies = { "Solrilor.FormulaInterface.dll", "Solrilor.FormulaEditor.dll", "Solrilor.SignalProcessing.dll", "Solrilor.TransPC.Devices.dll", 
                                                    "Solrilor.Interfaces.dll", "Solrilor.Plots.dll", "Solrilor.ScalarTables.dll", "Solrilor.Utils.dll" };

                return CompilerHelper.Compile(filepath, false, true, sourceCode, referencedAssemblies, out errors);
            }
        }

        /// <summary>
        /// Empty or unparsable input yields the last entry of IpContext.RuntimeVersions cut down to
        /// major.minor; parsable input such as "1.2" is returned as parsed, including any build or
        /// revision parts.
        /// </summary>
        public static Version ParseRuntimeVersion(string runtimeVersion)
        {
            if (string.IsNullOrEmpty(runtimeVersion))
            {
                Version rv = IpContext.RuntimeVersions[IpContext.RuntimeVersions.Length - 1];
                return new Version(rv.Major, rv.Minor);
            }
            else
            {
                Version version;
                if (!Version.TryParse(runtimeVersion, out version))
                {
                    Version rv = IpContext.RuntimeVersions[IpContext.RuntimeVersions.Length - 1];
                    version = new Version(rv.Major, rv.Minor);
                }

                return version;
            }
        }
    }

    /// <summary>
    /// Serialized shape of a formula file. FontSize defaults to 14, RuntimeVersion to "1.0", and
    /// foldings and custom descriptions to empty lists, which lets ProcessFormulaAttachement loop
    /// over them. AttachedDataInfos, AttachedFileData and Breakpoints start out null.
    /// </summary>
    [Serializable]
    public class FormulaAttachement : FileAttachement<string>
    {
        #region Private Fields
        private List<AttachedDataInfo> _AttachedDataInfos;
        private List<byte[]> _AttachedFileData;
        private List<int> _Breakpoints;
        private string _encryptedPassword;
        private string _encryptedDeveloperPassword;
        private List<FoldingInfo> _foldings = new List<FoldingInfo>();
        private double _FontSize = 14D;
        private List<CustomControlDescription> _customDescriptions = new List<CustomControlDescription>();
        private string _runtimeVersion = "1.0";
        #endregion

        #region Constructor

        public FormulaAttachement()
        {
        }

        #endregion

        #region Public Proproties

        /// <summary>
        /// The formula text is stored in the inherited _attachement field and written as an XML
        /// element named "Formula"; when encrypted, it holds ciphertext until
        /// ProcessFormulaAttachement decrypts it.
        /// </summary>
        [XmlElement("Formula", typeof(string))]
        public string Attachement
        {
            get { return _attachement; }
            set { _attachement = value; }
        }

        public List<FoldingInfo> Foldings
        {
            get { return _foldings; }
            set { _foldings = value; }
        }

        public double FontSize
        {
            get { return _FontSize; }
            set { _FontSize = value; }
        }

        public List<AttachedDataInfo> AttachedDataInfos
        {
            get { return _AttachedDataInfos; }
            set { _AttachedDataInfos = value; }
        }

        public List<byte[]> AttachedFileData
        {
            get { return _AttachedFileData; }
            set { _AttachedFileData = value; }
        }


        public List<int> Breakpoints
        {
            get { return _Breakpoints; }
            set { _Breakpoints = value; }
        }

        public string EncryptedPassword
        {
            get { return _encryptedPassword; }
            set { _encryptedPassword = value; }
        }

        public string EncryptedDeveloperPassword
        {
            get { return _encryptedDeveloperPassword; }
            set { _encryptedDeveloperPassword = value; }
        }

        public List<CustomControlDescription> CustomDescriptions
        {
            get { return _customDescriptions; }
            set { _customDescriptions = value; }
        }

        public string RuntimeVersion
        {
            get { return _runtimeVersion; }
            set { _runtimeVersion = value; }
        }
        #endregion
    }

    /// <summary>
    /// Plain record of public fields with no validation of its offsets or index.
    /// </summary>
    public class AttachedDataInfo
    {
        public string FilePath;
        public int FileIndex;
        public int StartOffset;
        public int EndOffset;
    }

}
