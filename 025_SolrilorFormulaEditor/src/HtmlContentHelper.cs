/*
 * Finds language-specific help HTML files in a Help folder beside the executable and shows them in
 * a WebBrowser supplied by the caller. The constructor scans that folder once. It indexes each
 * file whose name ends in an underscore plus the current language name, keyed by the part before
 * that suffix, so later language changes do not alter the index. GetHelpFile maps a lowercased key
 * to a path. GetHtmlContent returns the stylesheet text followed by the file text, and
 * SetHelpContent writes the same combination into the browser document.
 */
using System;
using System.Windows.Forms;
using Solrilor.Help.Formula;
using Solrilor.Utils;
using Solrilor.Help;
using System.IO;
using System.Collections.Generic;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Diese klasse erzeugt den HTML Code zu einem Schlüsselwort und öffnet ihn dann im WebBrowser.
    /// </summary>
    public class HtmlContentHelper : IContentHelper
    {
        public const string HelpDirectoryFilename = "Help";
        /// <summary>
        /// The stylesheet's raw text is placed in front of every help page's text.
        /// </summary>
        public const string StyleFile = "Styles.css";

        private string _filePath;
        private WebBrowser _webbrowser;
        private string[] _extensions = new string[] { "_en", "_de" };

        /// <summary>
        /// Maps a help key (the file name without extension and language suffix) to the file's full
        /// path; only InitializeFileList fills it.
        /// </summary>
        private Dictionary<string, string> FileList = new Dictionary<string, string>();

        /// <summary>
        /// ctor.
        /// </summary>
        public HtmlContentHelper(WebBrowser webbrowser, string path)
        {
            _webbrowser = webbrowser;
            _filePath = path;

            InitializeFileList();
        }

        public string HelpDirectory
        {
            get { return GetHelpDirectory(); }
        }

        /// <summary>
        /// Liefert den Namen der aktuellen Sprache, der als Endung der Hilfedateien dient.
        /// </summary>
        public string GetCultureExtension()
        {
            return LanguageManager.Instance.CurrentLanguageName;
        }
        
        private string GetHelpDirectory()
        {
            string curDir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            string helpdir = Path.Combine(curDir, HelpDirectoryFilename);

            return helpdir;
        }

        private void InitializeFileList()
        {
            FileList.Clear();
            try
            {
                // Only top-level files are read; a missing folder throws, and the catch leaves the
                // list empty.
                string[] files = Directory.GetFiles(GetHelpDirectory());
                string culture = GetCultureExtension();

                foreach (string filepath in files)
                {
                    string filenamewitoutext = Path.GetFileNameWithoutExtension(filepath);

                    // For example, "sum_of_en.html" gives the parts sum, of and en; names without
                    // an underscore are skipped below.
                    string[] splitted = filenamewitoutext.Split('_');

                    if (splitted.Length > 1)
                    {
                        if (splitted[splitted.Length - 1].Equals(culture))
                        {
                            string fullName = Combine(splitted);
                            // Keys keep the file name's case. Add throws on a duplicate key, such
                            // as the same name with two extensions, and the catch then ends the
                            // scan with only the files indexed so far.
                            FileList.Add(fullName, filepath);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Joins all parts but the last with underscores: [sum, of, en] yields "sum_of", because an
        /// underscore follows part i only while i + 2 is below the length (0+2&lt;3 yes, 1+2&lt;3
        /// no).
        /// </summary>
        private string Combine(string[] splitted)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < splitted.Length - 1; i++)
            {
                sb.Append(splitted[i]);
                if (i + 2 < splitted.Length)
                {
                    sb.Append("_");
                }
            }

            return sb.ToString();
        }

        public string GetHelpFile(string key)
        {
            if (key == null)
            {
                return null;
            }

            // The requested key is lowercased before lookup, while stored keys keep the file
            // name's case.
            key = key.ToLower();

            if (!FileList.ContainsKey(key))
            {
                return null;
            }

            return FileList[key];
        }

        public string GetHtmlContent(string key)
        {
            if (key == null)
                return null;

            // The path is null for an unknown key; opening a reader on it then throws, and the
            // catch returns null, as it also does when the stylesheet is missing.
            string filepath = GetHelpFile(key);
            string html = null;

            try
            {
                string pathstylefile = Path.Combine(GetHelpDirectory(), StyleFile);
                TextReader reader = new StreamReader(pathstylefile);
                string style = reader.ReadToEnd();
                reader.Close();

                reader = new StreamReader(filepath);
                html = style + reader.ReadToEnd();
                reader.Close();
            }
            catch (Exception)
            {
            }

            return html;
        }


        #region IContentHelper Member

        public void SetKeyValue(FunctionDescription function)
        {
            // This helper works by key only, so every call with a function description throws.
            throw new NotSupportedException();
        }

        #endregion

        #region IContentHelper Member

        public bool SetHelpContent(string key)
        {
            if (string.IsNullOrEmpty (key))
            {
                _webbrowser.Navigate("about:blank");
                return false;
            }
            key = key.ToLower();

            string filepath = GetHelpFile(key);
            
            try
            {
                string pathstylefile = Path.Combine(GetHelpDirectory(), StyleFile);
                TextReader reader = new StreamReader(pathstylefile);
                string style = reader.ReadToEnd();
                reader.Close();

                // Placeholder text is shown when no help file exists for the key, and the method
                // still returns true in that case.
                string noFunc = FormulaEditor.NoFunctionDescription;
                if (filepath != null)
                {
                    reader = new StreamReader(filepath);
                    noFunc = reader.ReadToEnd();
                    reader.Close();
                }
                // Creates a document to write into when none exists; if it is still null, the next
                // line throws and the catch returns false.
                if (_webbrowser.Document == null)
                {
                    _webbrowser.Navigate("about:blank");
                }
                _webbrowser.Document.Encoding = "utf-8";
                _webbrowser.Document.Write(style + noFunc);
                _webbrowser.Refresh();
                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a missing stylesheet or an unreadable file, blanks the view
                // and returns false.
                _webbrowser.Navigate("about:blank");
                return false;
            }
            
        }

        #endregion
    }
}
