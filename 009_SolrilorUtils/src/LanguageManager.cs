using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace Solrilor.Utils
{
    /// <summary>
    /// The languages the program ships: the default language and each language that has a
    /// folder of satellite resources (Name.resources.dll) beside the program.
    /// </summary>
    public class LanguageManager
    {
        private static readonly LanguageManager _instance = new LanguageManager();
        private List<CultureInfo> _cultures;

        private LanguageManager()
        {
        }

        public static LanguageManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Two letter code of the language the texts are written in.
        /// </summary>
        public string DefaultLanguage
        {
            get { return "en"; }
        }

        /// <summary>
        /// The shipped languages, the default language first.
        /// </summary>
        public IEnumerable<CultureInfo> Cultures
        {
            get
            {
                if (_cultures == null)
                    _cultures = FindCultures();
                return _cultures;
            }
        }

        /// <summary>
        /// Two letter codes of the shipped languages, e.g. "en", "de".
        /// </summary>
        public IEnumerable<string> CountryCodes
        {
            get { return Cultures.Select(c => c.TwoLetterISOLanguageName).Distinct(); }
        }

        /// <summary>
        /// Two letter code of the user interface language when it is shipped, else DefaultLanguage.
        /// </summary>
        public string CurrentLanguageName
        {
            get
            {
                string current = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
                return CountryCodes.Contains(current) ? current : DefaultLanguage;
            }
        }

        private List<CultureInfo> FindCultures()
        {
            var cultures = new List<CultureInfo> { new CultureInfo(DefaultLanguage) };
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            foreach (string directory in Directory.GetDirectories(folder))
            {
                if (Directory.GetFiles(directory, "*.resources.dll").Length == 0)
                    continue;
                try
                {
                    var culture = new CultureInfo(Path.GetFileName(directory));
                    if (!cultures.Any(c => c.Name == culture.Name))
                        cultures.Add(culture);
                }
                catch (CultureNotFoundException)
                {
                }
            }
            return cultures;
        }
    }
}
