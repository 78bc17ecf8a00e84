/*
 * Builds help pages as HTML strings and loads the help texts they show from a SQLite file under
 * the application's Help folder. SqliteHelpContent reads formula functions, scalar functions and
 * quick tips once, in its constructor, and keeps each in a dictionary keyed by a case-insensitive
 * name/source pair. HtmlHelper turns one description into a complete HTML document: Markdown goes
 * through CommonMark, code goes through an AvalonEdit highlighter, and links and stylesheets
 * become file URIs below ApplicationHelper.WorkPath. The three description namespaces hold the
 * data types, and each language container picks a default-language entry when it needs one.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using CommonMark;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Highlighting;
using ICSharpCode.AvalonEdit.Highlighting.Xshd;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using Solrilor.Help.Database;
using Solrilor.Help.Formula;
using Solrilor.Help.QuickTip;
using Solrilor.Help.ScalarFunction;
using Solrilor.Sqlite;
using Solrilor.Utils;
using Solrilor.Utils.Collections;


namespace Solrilor.Help
{
    /// <summary>
    /// Lazily created single instance that works out the help folder locations from the entry
    /// assembly.
    /// </summary>
    public class ApplicationHelper
    {
        private static ApplicationHelper _instance;

        private ApplicationHelper()
        {
        }

        /// <summary>
        /// Creates the instance on first access and returns that same object afterwards.
        /// </summary>
        public static ApplicationHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new ApplicationHelper();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Recomputed on every read: the entry assembly's path combined with "Help". Both the
        /// SQLite file and the stylesheet paths are built from it.
        /// </summary>
        public string WorkPath
        {
            get
            {
                var asmReader = AssemblyReader.FromEntryAssembly();
                String installationDirectory = asmReader.AssemblyPath;
                return Path.Combine(installationDirectory, "Help");
            }
        }

        /// <summary>
        /// Linked help content lives here. The URI resolvers append link paths directly to this
        /// value.
        /// </summary>
        public string ContentPath
        {
            get { return Path.Combine(WorkPath, "Content"); }
        }
    }

    /// <summary>
    /// Static helpers that build self-contained HTML documents for the three kinds of help entries.
    /// Each builder returns an empty string if any step throws.
    /// </summary>
    public class HtmlHelper
    {
        /// <summary>
        /// Loads the highlighting definition once, from the executable's own directory rather than
        /// from WorkPath. If the file is missing or invalid, the exception is swallowed and
        /// _highlightingDefinition stays null.
        /// </summary>
        static HtmlHelper()
        {
            try
            {
                string applicationDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                var axshd = Path.Combine(applicationDirectory, "TranAX#.xshd");

                using (XmlReader reader = XmlReader.Create(axshd))
                {
                    IHighlightingDefinition highlightingDefinitions =
                        HighlightingLoader.Load(reader, HighlightingManager.Instance);
                    _highlightingDefinition = highlightingDefinitions;
                }
            }
            catch (Exception)
            { }
        }

        public const string StyleFile = "Styles.css";
        /// <summary>
        /// Shared by every CodeToHtml call. Set only by the static constructor.
        /// </summary>
        private static IHighlightingDefinition _highlightingDefinition;



        /// <summary>
        /// Assembles the formula page from the title (upper-cased name), the heading (NameMapping,
        /// falling back to Name), the highlighted syntax, the Markdown parameter descriptions and
        /// an optional highlighted example. On any exception the page is replaced by an empty
        /// string.
        /// </summary>
        public static string CreateFormulaHtml(FunctionDescription function)
        {
            try
            {
                var name = function.Name.ToUpper();
                // DoNameMapping fills NameMapping for operators and a few statements. For example
                // "+" becomes "a + b", while other functions keep their plain Name as the heading.
                var nameMapping = !String.IsNullOrEmpty(function.NameMapping) ? function.NameMapping : function.Name;
                var parameterDescription = new StringBuilder();

                CommonMarkSettings.Default.UriResolver = uri =>
                {
                    if (uri.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                    {
                        return uri;
                    }

                    uri = Uri.UnescapeDataString(uri);
                    uri = "file://" + ApplicationHelper.Instance.ContentPath + uri;
                    uri = uri.Replace("\\", "/");
                    return uri;
                };

                // Each parameter becomes a titled block whose body is its Description converted
                // from Markdown. A null ParameterDescriptions leaves the Description section
                // empty.
                if (function.ParameterDescriptions != null)
                {
                    foreach (var desc in function.ParameterDescriptions.Descriptions)
                    {
                        parameterDescription.Append(
                            "\r\n<div class=\"paramDesc\">\r\n<h3 class=\"paramDescTitle\">" + desc.FunctionDefinition +
                            "</h3> \r\n<div class=\"paramDescContent\">" +
                            CommonMarkConverter.Convert(desc.Description) + "</div>\r\n</div>");
                    }
                }

                var syntax = function.Syntax;
                syntax = CodeToHtml(syntax);

                var codeExample = function.CodeExample;
                // An empty or null example yields "", which in turn suppresses the whole Example
                // section below.
                codeExample = string.IsNullOrEmpty(codeExample) ? "" : CodeToHtml(codeExample);
                // The example goes into a pre element, which keeps the text's own line breaks, so
                // the <br> tags from the fragment are removed. The syntax goes into a p element
                // and keeps them.
                codeExample = codeExample.Replace("<br>", "");

                var example = "";
                if (!string.IsNullOrEmpty(codeExample))
                {
                    example = @"
<h2 class=""margin-top-bottom-rule"">Example:</h2>
<div class=""horizontal-rule""></div>
<pre class=""hFormula"">
" + codeExample + @"
</pre>";
                }

                string workPath = ApplicationHelper.Instance.WorkPath.Replace("\\", "/");
                String file = "file://" + workPath + "/css/Styles.css";
                var html = @"
<!DOCTYPE html>
<html>
	<head>
		<title>" + name + @"</title>
        <meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8"" />
		<meta http-equiv=""X-UA-Compatible"" content=""IE=edge"" />
		<meta name=""viewport"" content=""width=device-width, initial-scale=1"">
		<link rel=""stylesheet"" type=""text/css"" href=""" + file + @""" />
    </head>
        <body>
            <h1>" + nameMapping + @"</h1>
            <h2 class=""margin-top-bottom-rule"">Syntax:</h2>
            <div class=""horizontal-rule""></div>
            <p class=""hFormula"">
				" + syntax + @"
			</p>
            <h2 class=""margin-top-bottom-rule"">Description:</h2>
                <div class=""horizontal-rule"">
            " + parameterDescription + @"
                </div>
           
" + example + @"
        </body>
</html>
";
                return html;
            }
            catch (Exception)
            {
                // Any failure, for example a null Name, yields an empty page instead of an
                // exception.
                return "";
            }
        }

        /// <summary>
        /// Wraps the text in an AvalonEdit document and renders it as an HTML fragment, colored by
        /// the definition loaded in the static constructor.
        /// </summary>
        public static string CodeToHtml(string text)
        {
            var document = new TextDocument(text);
            return HtmlClipboard.CreateHtmlFragment(document, new DocumentHighlighter(document, _highlightingDefinition),
                null,
                new HtmlOptions());

        }

        /// <summary>
        /// Builds the scalar function page: its Markdown description under the name heading, plus
        /// MathJax loaded from the local Help folder so that TeX in the description is typeset.
        /// </summary>
        public static string CreateScalarHtml(ScalarfunctionDescription function)
        {
            try
            {
                var name = function.Name.ToUpper();
                var functionName = function.Name;
                var descriptionString = new StringBuilder();
                CommonMarkSettings.Default.UriResolver = uri =>
                {
                    uri = Uri.UnescapeDataString(uri);
                    uri = "file://" + ApplicationHelper.Instance.ContentPath + uri;
                    uri = uri.Replace("\\", "/");
                    return uri;
                };
                descriptionString.Append(CommonMarkConverter.Convert(function.Description));

                var workPath = ApplicationHelper.Instance.WorkPath.Replace("\\", "/");
                // The query string selects the TeX input and HTML-CSS output configuration that
                // the inline config block also names.
                var mathjax = "file://" + workPath + "/MathJax/MathJax.js?config=TeX-AMS_HTML";
                var file = "file://" + workPath + "/css/Styles.css";
                // The verbatim string keeps "\\(" as written, so the emitted JavaScript string
                // literal reads \( and MathJax takes \( … \) as well as $ … $ for inline math.
                var html = @"
<!DOCTYPE html>
<html>
	<head>
		<title>" + name + @"</title>
        <meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8"" />
		<meta http-equiv=""X-UA-Compatible"" content=""IE=edge"" />
		<meta name=""viewport"" content=""width=device-width, initial-scale=1"">
		<link rel=""stylesheet"" type=""text/css"" href=""" + file + @""" />
    </head>
        <body>
<script type=""text/x-mathjax-config"">
        MathJax.Hub.Config({
            tex2jax: {inlineMath: [[""$"",""$""],[""\\("",""\\)""]]},
            messageStyle: ""none"",
            jax: [""input/TeX"", ""output/HTML-CSS""],
            displayAlign: ""left"",
            ""HTML-CSS"": {
availableFonts:[], preferredFont: null, webFont: null
}
                    });
</script>
            <script src=""" + mathjax + @"""></script>
            <h1>" + functionName + @"</h1>
                <div class=""horizontal-rule"">
            " + descriptionString + @"
                </div>
        </body>
</html>
";
                // Runs over the whole finished page. Every <code> tag that CommonMark produced
                // from a backtick span turns back into a literal backtick, so `x` appears as `x`
                // in the text.
                html = html.Replace(@"<code>", "`");
                html = html.Replace(@"</code>", "`");
                return html;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Builds the quick tip page, which is just the Markdown description inside the body, with
        /// no heading of its own. The title still uses the upper-cased name.
        /// </summary>
        public static string CreateQuickTipHtml(QuickTipDescription quickTip)
        {
            try
            {
                var name = quickTip.Name.ToUpper();
                var functionName = quickTip.Name;
                var descriptionString = new StringBuilder();
                CommonMarkSettings.Default.UriResolver = uri =>
                {
                    uri = Uri.UnescapeDataString(uri);
                    uri = "file://" + ApplicationHelper.Instance.ContentPath + uri;
                    uri = uri.Replace("\\", "/");
                    return uri;
                };
                descriptionString.Append(CommonMarkConverter.Convert(quickTip.Description));


                var workPath = ApplicationHelper.Instance.WorkPath.Replace("\\", "/");
                var file = "file://" + workPath + "/css/Styles.css";
                var html = @"
<!DOCTYPE html>
<html>
	<head>
		<title>" + name + @"</title>
        <meta http-equiv=""Content-Type"" content=""text/html; charset=UTF-8"" />
		<meta http-equiv=""X-UA-Compatible"" content=""IE=edge"" />
		<meta name=""viewport"" content=""width=device-width, initial-scale=1"">
		<link rel=""stylesheet"" type=""text/css"" href=""" + file + @""" />
    </head>
        <body>
            " + descriptionString + @"
        </body>
</html>
";
                return html;


            }
            catch (Exception)
            {
                return "";
            }
        }
    }

    /// <summary>
    /// Dictionary key made of a name and a source, compared case-insensitively. Both parts default
    /// to "", so the parameterless and name-only constructors produce keys with an empty Source.
    /// </summary>
    public class SourceContentKey : IEqualityComparer<SourceContentKey>
    {
        public string Name { get; set; } = "";

        public string Source { get; set; } = "";

        public SourceContentKey()
        {
        }

        public SourceContentKey(string name)
        {
            Name = name;
        }

        public SourceContentKey(string name, string source) : this(name)
        {
            this.Source = source;
        }

        /// <summary>
        /// Dictionaries created without a comparer use this override and the one below, not the
        /// IEqualityComparer members directly.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is SourceContentKey)
            {
                var key = (SourceContentKey) obj;
                return Equals(this, key);
            }

            return false;
        }

        public override int GetHashCode()
        {
            return GetHashCode(this);
        }

        /// <summary>
        /// A null Name or Source on x makes the keys unequal. Otherwise, ("ABS","Lib") equals
        /// ("abs","LIB").
        /// </summary>
        public bool Equals(SourceContentKey x, SourceContentKey y)
        {
            return x.Name != null && x.Name.Equals(y.Name, StringComparison.OrdinalIgnoreCase) &&
                   x.Source != null && x.Source.Equals(y.Source, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Lower-casing keeps the hash consistent with the case-insensitive equality. For example
        /// ("ABS","Lib") and ("abs","lib") hash to h("abs")*7 + h("lib").
        /// </summary>
        public int GetHashCode(SourceContentKey obj)
        {
            int hashCode = (obj.Name.ToLower().GetHashCode());
            hashCode = hashCode*7 + obj.Source.ToLower().GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// A null description maps to the empty key ("", ""); otherwise the key is the
        /// description's Name and Source.
        /// </summary>
        public static SourceContentKey From(FunctionDescription description)
        {
            if (description == null)
            {
                return new SourceContentKey();
            }

            return new SourceContentKey {Name = description.Name, Source = description.Source};
        }

        /// <summary>
        /// Scalar functions are keyed by ScalarId, not by their display Name.
        /// </summary>
        public static SourceContentKey From(ScalarfunctionDescription description)
        {
            if (description == null)
            {
                return new SourceContentKey();
            }
            return new SourceContentKey { Name = description.ScalarId, Source = description.Source };
        }

        public static SourceContentKey From(QuickTipDescription description)
        {
            if (description == null)
            {
                return new SourceContentKey();
            }

            return new SourceContentKey { Name = description.Name, Source = description.Source };
        }

        public override string ToString()
        {
            return "Name: " + Name + ", Source: " + Source;
        }
    }

    /// <summary>
    /// Loads all help content from help.sqlite3 once, in the constructor, for the language current
    /// at that moment. Later language changes are not reflected until a new instance is created.
    /// </summary>
    public class SqliteHelpContent : IDisposable
    {
        public const string HelpFilename = "help.sqlite3";
        public const string FormulaHelpDb = "FormulaHelp";
        public const string ScalarHelpDb = "ScalarHelp";
        public const string QuickTipHelpDb = "QuickTipHelp";

        private ApplicationDatabase _database;
        private SqliteStorage _storage;

        /// <summary>
        /// Replaced by GetCultureExtension during loading. It is also the language passed to
        /// DoNameMapping.
        /// </summary>
        private string _currentLanguage = "en";

        public SqliteHelpContent()
        {
            ReadDatabase();
        }

        /// <summary>
        /// Created without a comparer, so lookups rely on SourceContentKey's Equals and GetHashCode
        /// overrides, which ignore case.
        /// </summary>
        private Dictionary<SourceContentKey, FunctionDescription> _functions =
            new Dictionary<SourceContentKey, FunctionDescription>();

        public Dictionary<SourceContentKey, FunctionDescription> FormulaFunctions
        {
            get { return _functions; }
        }

        private Dictionary<SourceContentKey, ScalarfunctionDescription> _scalarFunctions =
            new Dictionary<SourceContentKey, ScalarfunctionDescription>();

        public Dictionary<SourceContentKey, ScalarfunctionDescription> ScalarFunctions
        {
            get { return _scalarFunctions; }
        }

        private Dictionary<SourceContentKey, QuickTipDescription> _quickTips =
            new Dictionary<SourceContentKey, QuickTipDescription>();

        public Dictionary<SourceContentKey, QuickTipDescription> QuickTips
        {
            get { return _quickTips; }
        }

        /// <summary>
        /// Closes the storage opened in ReadDatabase when it was created.
        /// </summary>
        public void Dispose()
        {
            if (_storage != null)
            {
                _storage.Close();
            }
        }

        /// <summary>
        /// Sets display names for operator and statement entries. The keys are built with an empty
        /// Source, so they match only entries whose Source is empty. Keys that are absent are
        /// skipped.
        /// </summary>
        public static void DoNameMapping(Dictionary<SourceContentKey, FunctionDescription> functions, string language)
        {
            SourceContentKey key;

            key = new SourceContentKey("-");
            if (functions.ContainsKey(key))
            {
                functions[key].NameMapping = "a - b";
            }

            key = new SourceContentKey("+");
            if (functions.ContainsKey(key))
            {
                functions[key].NameMapping = "a + b";
            }

            key = new SourceContentKey("*");
            if (functions.ContainsKey(key))
            {
                functions[key].NameMapping = "a * b";
            }

            key = new SourceContentKey("/");
            if (functions.ContainsKey(key))
            {
                functions[key].NameMapping = "a / b";
            }

            key = new SourceContentKey("^");
            if (functions.ContainsKey(key))
            {
                functions[key].NameMapping = "a ^ b";
            }

            key = new SourceContentKey("%");
            if (functions.ContainsKey(key))
            {
                functions[key].NameMapping = "a % b";
            }

            key = new SourceContentKey("()");
            if (functions.ContainsKey(key))
            {
                functions[key].NameMapping = "a(t)";
            }

            // Only "en" and "de" receive the statement labels. For any other language those two
            // entries keep a null NameMapping, and the formula page falls back to their Name.
            if (language.Equals("en"))
            {
                key = new SourceContentKey("assignmentStatement");
                if (functions.ContainsKey(key))
                {
                    functions[key].NameMapping = "Name [Unit] = Expression";
                }

                key = new SourceContentKey("hardwareChannel");
                if (functions.ContainsKey(key))
                {
                    functions[key].NameMapping = "Hardware Channel";
                }
            }
            else if (language.Equals("de"))
            {
                key = new SourceContentKey("assignmentStatement");
                if (functions.ContainsKey(key))
                {
                    functions[key].NameMapping = "Name [Einheit] = Ausdruck";
                }

                key = new SourceContentKey("hardwareChannel");
                if (functions.ContainsKey(key))
                {
                    functions[key].NameMapping = "Hardware Kanal";
                }
            }
        }

        /// <summary>
        /// Loads formulas, scalars and quick tips in that order. The first entry seen for a key
        /// wins, and later duplicates are ignored. Any exception ends loading silently, keeping
        /// whatever was already added.
        /// </summary>
        private void ReadDatabase()
        {
            try
            {
                string helpFile = Path.Combine(ApplicationHelper.Instance.WorkPath, HelpFilename);
                _storage = new SqliteStorage(helpFile);
                _currentLanguage = GetCultureExtension();

                _database = new ApplicationDatabase();

                // If the database does not open, all three dictionaries stay empty.
                if (_database.OpenSqlite(helpFile, false))
                {
                    var formulaFunctionDescriptions = _database.ReadAllFunctionGroups(_currentLanguage);
                    foreach (var functionGroup in formulaFunctionDescriptions)
                    {
                        var functions = functionGroup.Functions;
                        foreach (var function in functions)
                        {
                            // Formula keys come from the current-language description, found by
                            // exact, case-sensitive match on Language.
                            var functionDescription =
                                function.Functions.Find(item => item.Language.Equals(_currentLanguage));
                            var sourceContentKey = SourceContentKey.From(functionDescription);
                            if (!_functions.ContainsKey(sourceContentKey))
                            {
                                _functions.Add(sourceContentKey, functionDescription);
                            }
                        }
                    }

                    // Runs after all formulas are in, so the operator keys can be found.
                    DoNameMapping(_functions, _currentLanguage);

                    var scalarFunctionDescriptions = _database.ReadAllScalarGroups();
                    foreach (var scalarGroup in scalarFunctionDescriptions)
                    {
                        foreach (var scalarFunction in scalarGroup.ScalarFunctions)
                        {
                            // Scalar and quick tip keys come from the default-language entry, so a
                            // key stays the same whichever language is current. The stored value
                            // is still the current-language entry.
                            var sourceContentKey = SourceContentKey.From(scalarFunction.DefaultScalarFunction);
                            if (!_scalarFunctions.ContainsKey(sourceContentKey))
                            {
                                var scalarFunctionDescription =
                                    scalarFunction.ScalarFunctions.Find(
                                        item => item.Language.Equals(_currentLanguage));
                                // Entries with no text in the current language are left out rather
                                // than stored as null.
                                if (scalarFunctionDescription != null)
                                {
                                    _scalarFunctions.Add(sourceContentKey, scalarFunctionDescription);
                                }
                            }
                        }
                    }

                    var quickTipDescriptions = _database.ReadAllQuickTips();
                    foreach (var quickTipLanguageContainer in quickTipDescriptions)
                    {
                        // Same scheme as the scalars: key from the default quick tip, value in the
                        // current language, skipped if that language is missing.
                        var sourceContentKey = SourceContentKey.From(quickTipLanguageContainer.DefaultQuickTip);
                        if (!_quickTips.ContainsKey(sourceContentKey))
                        {
                            var quickTipDescription =
                                quickTipLanguageContainer.QuickTips.Find(
                                    item => item.Language.Equals(_currentLanguage));
                            if (quickTipDescription != null)
                            {
                                _quickTips.Add(sourceContentKey, quickTipDescription);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The returned name is compared directly with each description's Language, for example
        /// "en" or "de".
        /// </summary>
        public string GetCultureExtension()
        {
            return LanguageManager.Instance.CurrentLanguageName;
        }

        /// <summary>
        /// Returns the quick tips whose Group equals groupName, ignoring case. Tips with a null
        /// Group never match.
        /// </summary>
        public List<QuickTipDescription> GetQuickTipGroup(string groupName, params string[] sources)
        {
            var quickTipList = new List<QuickTipDescription>();
            foreach (var key in QuickTips.Keys)
            {
                var quickTip = QuickTips[key];
                if (quickTip.Group != null && quickTip.Group.Equals(groupName, StringComparison.OrdinalIgnoreCase))
                {
                    // A null or empty sources array means no source filter.
                    if (sources == null ||
                        sources.Length == 0)
                    {
                        quickTipList.Add(quickTip);
                    }
                    else // Only quicktips whose source equals one of the given sources are added
                    {
                        // A tip is added once per matching source, so sources ("A", "a") add the
                        // same tip twice.
                        foreach (var source in sources)
                        {
                            if (source.Equals(quickTip.Source, StringComparison.OrdinalIgnoreCase))
                            {
                                quickTipList.Add(quickTip);
                            }
                        }
                    }
                }
            }
            return quickTipList;
        }
    }
}

namespace Solrilor.Help.ScalarFunction
{
    /// <summary>
    /// One scalar function's help text in one language, raising change notifications through
    /// SetProperty. ScalarId, not Name, identifies it in SqliteHelpContent.
    /// </summary>
    public class ScalarfunctionDescription : NotifyPropertyChangedBase
    {
        private string _applicationName;
        private string _name;
        private string _description;
        private string _scalarId;
        private string _group;
        private string _keywords;
        private string _language;
        public ScalarfunctionDescription()
        {}

        public ScalarGroup ScalarGroup { get; set; }

        public string Source { get; set; }

        public string ApplicationName
        {
            get { return _applicationName; }
            set { SetProperty(ref _applicationName, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string ScalarId
        {
            get { return _scalarId; }
            set { SetProperty(ref _scalarId, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        public string Group
        {
            get { return _group; }
            set { SetProperty(ref _group, value); }
        }

        public string Keywords
        {
            get { return _keywords; }
            set { SetProperty(ref _keywords, value); }
        }

        public string Language
        {
            get { return _language; }
            set { SetProperty(ref _language, value); }
        }

        public override string ToString()
        {
            return "Name: " + Name;
        }

        /// <summary>
        /// Orders by Name with culture-sensitive string comparison. A null Name throws.
        /// </summary>
        public int CompareTo(ScalarfunctionDescription other)
        {
            return Name.CompareTo(other.Name);
        }
    }

    /// <summary>
    /// Holds the language variants of one scalar function. Name and ScalarId come from the
    /// default-language variant.
    /// </summary>
    public class ScalarfunctionLanguageContainer
    {
        public ListWithEvents<ScalarfunctionDescription> ScalarFunctions { get; set; } =
            new ListWithEvents<ScalarfunctionDescription>();

        /// <summary>
        /// Returns "Error" when the container is empty.
        /// </summary>
        public string Name
        {
            get
            {
                var defaultFunction = DefaultScalarFunction;
                return defaultFunction == null ? "Error" : defaultFunction.Name;
            }
        }

        public string ScalarId
        {
            get
            {
                var defaultFunction = DefaultScalarFunction;
                return defaultFunction == null ? "Error" : defaultFunction.ScalarId;
            }
        }

        /// <summary>
        /// Chooses the variant whose Language matches LanguageManager's default language, ignoring
        /// case. If none matches it falls back to the first variant, and it returns null only when
        /// the list is empty.
        /// </summary>
        public ScalarfunctionDescription DefaultScalarFunction
        {
            get
            {
                string defaultLanguage = LanguageManager.Instance.DefaultLanguage;
                var defaultFunction = ScalarFunctions.Find(
                    item => item.Language.Equals(defaultLanguage, StringComparison.OrdinalIgnoreCase));

                if (defaultFunction == null && ScalarFunctions.Count > 0)
                {
                    defaultFunction = ScalarFunctions[0];
                }

                return defaultFunction;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// A named group of scalar function containers. Each group hands the shared sorter to its list
    /// in the constructor.
    /// </summary>
    public class ScalarGroup : NotifyPropertyChangedBase
    {
        /// <summary>
        /// One static instance shared by every group.
        /// </summary>
        private static ScalarfunctionSorter _sorter = new ScalarfunctionSorter();

        public ScalarGroup()
        {
            ScalarFunctions.Sorter = _sorter;
        }

        public ListWithEvents<ScalarfunctionLanguageContainer> ScalarFunctions { get; set; } =
            new ListWithEvents<ScalarfunctionLanguageContainer>();

        private string _groupName;

        public string GroupName
        {
            get { return _groupName; }
            set { SetProperty(ref _groupName, value); }
        }

        public override string ToString()
        {
            return GroupName;
        }
    }

    /// <summary>
    /// Compares containers by their default-language Name, so an empty container sorts as "Error".
    /// </summary>
    public class ScalarfunctionSorter : IComparer<ScalarfunctionLanguageContainer>
    {
        public int Compare(ScalarfunctionLanguageContainer x, ScalarfunctionLanguageContainer y)
        {
            return x.Name.CompareTo(y.Name);
        }
    }
}

namespace Solrilor.Help.QuickTip
{
    /// <summary>
    /// One quick tip in one language. Language and Source are plain properties without change
    /// notification.
    /// </summary>
    public class QuickTipDescription : NotifyPropertyChangedBase
    {
        public string Language { get; set; }

        public string Source { get; set; }

        private string _name;
        private string _group;
        private string _applicationName;
        private string _description;
        private string _keywords;

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Group
        {
            get { return _group; }
            set { SetProperty(ref _group, value); }
        }

        public string ApplicationName
        {
            get { return _applicationName; }
            set { SetProperty(ref _applicationName, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }

        public string Keywords
        {
            get { return _keywords; }
            set { SetProperty(ref _keywords, value); }
        }
    }

    /// <summary>
    /// Holds the language variants of one quick tip. The default variant supplies its key in
    /// SqliteHelpContent.
    /// </summary>
    public class QuickTipLanguageContainer
    {
        public ListWithEvents<QuickTipDescription> QuickTips { get; set; } = new ListWithEvents<QuickTipDescription>();

        public string Name
        {
            get
            {
                var defaultQuickTip = DefaultQuickTip;
                return defaultQuickTip == null ? "Error" : defaultQuickTip.Name;
            }
        }

        /// <summary>
        /// Picks the default-language variant, ignoring case, then the first variant, and null only
        /// when the list is empty.
        /// </summary>
        public QuickTipDescription DefaultQuickTip
        {
            get
            {
                string defaultLanguage = LanguageManager.Instance.DefaultLanguage;
                var defaultFunction = QuickTips.Find(
                    item => item.Language.Equals(defaultLanguage, StringComparison.OrdinalIgnoreCase));

                if (defaultFunction == null && QuickTips.Count > 0)
                {
                    defaultFunction = QuickTips[0];
                }

                return defaultFunction;
            }
        }
    }
}

namespace Solrilor.Help.Formula
{
    /// <summary>
    /// One formula function's help in one language. CreateFormulaHtml renders its Syntax,
    /// CodeExample and ParameterDescriptions.
    /// </summary>
    public class FunctionDescription : IComparable<FunctionDescription>
    {
        /// <summary>
        /// Starts as an empty list holder, so an unfilled description produces an empty Description
        /// section rather than a null.
        /// </summary>
        public ParameterDescriptions ParameterDescriptions { get; set; } = new ParameterDescriptions();

        public FunctionDescription()
        {
        }

        public string Source { get; set; }

        public string ApplicationName { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Display heading set by DoNameMapping. When it is null or empty, pages show Name.
        /// </summary>
        public string NameMapping { get; set; }

        public string Language { get; set; }

        public string Group { get; set; }

        public string Syntax { get; set; }

        public string CodeExample { get; set; }

        public string Keywords { get; set; }

        public string Version { get; set; }

        public override string ToString()
        {
            return "Name: " + Name + ", Language: " + Language + ", Group: " + Group;
        }

        /// <summary>
        /// Orders by Name with culture-sensitive string comparison. A null Name throws.
        /// </summary>
        public int CompareTo(FunctionDescription other)
        {
            return Name.CompareTo(other.Name);
        }
    }

    /// <summary>
    /// A named group of formula function containers. Its list gets the shared FunctionSorter in the
    /// constructor.
    /// </summary>
    public class FunctionGroup : NotifyPropertyChangedBase
    {
        public FunctionGroup()
        {
            this.Functions.Sorter = _sorter;
        }

        private static FunctionSorter _sorter = new FunctionSorter();

        public ListWithEvents<FunctionLanguageContainer> Functions { get; set; } =
            new ListWithEvents<FunctionLanguageContainer>();

        private string _groupName;

        public string GroupName
        {
            get { return _groupName; }
            set { SetProperty(ref _groupName, value); }
        }

        public override string ToString()
        {
            return GroupName;
        }
    }

    /// <summary>
    /// Compares containers by their default-language Name.
    /// </summary>
    public class FunctionSorter : IComparer<FunctionLanguageContainer>
    {
        public int Compare(FunctionLanguageContainer x, FunctionLanguageContainer y)
        {
            return x.Name.CompareTo(y.Name);
        }
    }

    /// <summary>
    /// Holds the language variants of one formula function. ReadDatabase picks the current-language
    /// variant from Functions.
    /// </summary>
    public class FunctionLanguageContainer
    {
        public ListWithEvents<FunctionDescription> Functions { get; set; } = new ListWithEvents<FunctionDescription>();

        public string Name
        {
            get
            {
                var defaultFunction = DefaultFunctions;
                return defaultFunction == null ? "Error" : defaultFunction.Name;
            }
        }

        /// <summary>
        /// Picks the default-language variant, ignoring case, then the first variant, and null only
        /// when the list is empty.
        /// </summary>
        public FunctionDescription DefaultFunctions
        {
            get
            {
                string defaultLanguage = LanguageManager.Instance.DefaultLanguage;
                var defaultFunction = Functions.Find(
                    item => item.Language.Equals(defaultLanguage, StringComparison.OrdinalIgnoreCase));

                if (defaultFunction == null && Functions.Count > 0)
                {
                    defaultFunction = Functions[0];
                }

                return defaultFunction;
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// One parameter entry: FunctionDefinition becomes its heading and the Markdown Description its
    /// body.
    /// </summary>
    public class ParameterDescription
    {
        public ParameterDescription()
        {
        }

        public string FunctionDefinition { get; set; }

        public string Description { get; set; }
    }

    /// <summary>
    /// Ordered list of parameter entries, rendered in list order.
    /// </summary>
    public class ParameterDescriptions
    {
        public List<ParameterDescription> Descriptions { get; set; } = new List<ParameterDescription>();

        public ParameterDescriptions()
        {
        }
    }
}
