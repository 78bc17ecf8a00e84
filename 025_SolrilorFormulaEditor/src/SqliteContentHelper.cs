using Solrilor.FormulaInterface;
using Solrilor.Help;
using Solrilor.Help.Formula;
using Solrilor.Utils;
using System;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.IO;
using System.Net.Http;

// Description: Eine Instanz liest den Hilfetext (das html Fragment) eines Formelelementes aus 
// der SQLite Helpdatenbank aus und bereitet den Text in einem WebBrowser auf.

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Reads the help entry of a formula element from the SQLite help database and shows it as HTML
    /// in the given WebBrowser. The browser is owned by the caller; only the help content is
    /// disposed here.
    /// </summary>
    public class SqliteContentHelper : IContentHelper, IDisposable
    {
        public const string HelpDirectoryName = "Help";
        public const string FormulaHelpDb = "FormulaHelp";
        public const string StyleFile = "Styles.css";
        public const string HelpFilename = "help.sqlite3";

        WebBrowser _webBrowser;
        SqliteHelpContent _sqliteContent;

        public SqliteContentHelper(WebBrowser webBrowser)
        {
            _webBrowser = webBrowser;
            _sqliteContent = new SqliteHelpContent();
        }

        /// <summary>
        /// HelpVerzeichnis
        /// </summary>
        public string HelpDirectory
        {
            get
            {
                // The result is the executable's folder plus "Help", for example "<exe
                // folder>\Help".
                string appPath = Path.GetDirectoryName(Application.ExecutablePath);
                return Path.Combine(appPath, HelpDirectoryName);
            }
        }

        public void Dispose()
        {
            // Releases the help database only; the WebBrowser stays with the caller.
            _sqliteContent.Dispose();
        }

        public string GetCultureExtension()
        {
            return _sqliteContent.GetCultureExtension();
        }

        /// <summary>
        /// Ermittelt den "innerHtml" Inhalt eines Formelelements aus der Datenbank.
        /// </summary>
        /// <returns>HTML-Text oder ein leerer String, wenn kein Eintrag existiert</returns>
        public string GetHtmlContent(string funcName)
        {
            var key = new SourceContentKey(funcName);
            if (!_sqliteContent.FormulaFunctions.ContainsKey(key))
            {
                return "";
            }

            FunctionDescription function = _sqliteContent.FormulaFunctions[key];
            return HtmlHelper.CreateFormulaHtml(function);
        }

        /// <summary>
        /// Ermittelt den HTML-Text eines Formelelements und zeigt ihn im WebBrowser an.
        /// </summary>
        /// <returns>Wert ist true, wenn der Text im WebBrowser gesetzt werden konnte.</returns>
        public bool SetHelpContent(string funcName)
        {
            if (String.IsNullOrEmpty(funcName))
            {
                _webBrowser.DocumentText = "<html><body></body></html>";
                return false;
            }

            try
            {
                // A name with no database entry still shows the NoFunctionDescription text and
                // returns true. Only an empty name or an exception returns false.
                string htmlContent = FormulaEditor.NoFunctionDescription;
                string content = GetHtmlContent(funcName);
                if (!String.IsNullOrEmpty(content))
                {
                    htmlContent = content;
                }

                _webBrowser.DocumentText = htmlContent;
                return true;
            }
            catch (Exception)
            {
                // On any failure the pane is reset to a blank page instead of keeping the previous
                // help text.
                _webBrowser.Navigate("about:blank");
                _webBrowser.Document.Encoding = "utf-8";
                return false;
            }
        }

        public void SetKeyValue(FunctionDescription function)
        {
            // Adds the description or overwrites the existing one, so later calls to
            // GetHtmlContent and GetHelpExample use it.
            var key = SourceContentKey.From(function);
            if (!_sqliteContent.FormulaFunctions.ContainsKey(key))
            {
                _sqliteContent.FormulaFunctions.Add(key, function);
            }
            else
            {
                _sqliteContent.FormulaFunctions[key] = function;
            }
        }

        /// <summary>
        /// Ermittelt die Codebeispieldaten zu einem Hilfetext für AvalonEdit.
        /// </summary>
        public string GetHelpExample(string funcName)
        {
            // The results differ: null for an empty name or on an exception, "" when there is no
            // entry, otherwise the stored code example.
            if (String.IsNullOrEmpty(funcName))
            {
                return null;
            }

            try
            {
                var key = new SourceContentKey(funcName);
                if (!_sqliteContent.FormulaFunctions.ContainsKey(key))
                {
                    return "";
                }

                FunctionDescription function = _sqliteContent.FormulaFunctions[key];
                return function.CodeExample;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
