/*
 * Expands tags written as <name> inside configured paths and roots relative results at the entry
 * assembly's folder. The static constructor builds two lookups once: every
 * ApplicationSettingsSection property carrying ConfigurationProperty, public or not, and named
 * keywords whose values are computed each time they are used. TryTranslatePath replaces keywords
 * first, then settings elements, then Environment.SpecialFolder names. Element values come from
 * ApplicationConfiguration.Config and are translated recursively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Configuration;
using System.Reflection;
using System.IO;
using System.Runtime;

namespace Solrilor.Utils
{
    class ConfigurationHelper
    {
        private static Dictionary<PropertyInfo, ConfigurationPropertyAttribute> _dictionary;
        private static Dictionary<string, Func<string>> _keywords;

        public const char TagOpen = '<';
        public const char TagClose = '>';

        static ConfigurationHelper()
        {
            _dictionary = new Dictionary<PropertyInfo, ConfigurationPropertyAttribute>();
            _keywords = new Dictionary<string, Func<string>>(StringComparer.OrdinalIgnoreCase);

            foreach (PropertyInfo prop in typeof(ApplicationSettingsSection).GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                ConfigurationPropertyAttribute attribute = prop.GetCustomAttribute<ConfigurationPropertyAttribute>();

                if (attribute != null)
                    _dictionary.Add(prop, attribute);
            }

            // AppPath, Major and Minor are registered here and AddKeyword can add more; Major and
            // Minor come from AssemblyReader's file version of the entry assembly.
            _keywords.Add("AppPath", () => Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            _keywords.Add("Major", () => AssemblyReader.FromEntryAssembly().AssemblyFileVersion.Major.ToString());
            _keywords.Add("Minor", () => AssemblyReader.FromEntryAssembly().AssemblyFileVersion.Minor.ToString());
        }

        public static void AddKeyword(string key, Func<string> value)
        {
            // The first registration of a key wins, with keys compared ignoring case; later
            // registrations are dropped.
            if(!_keywords.ContainsKey(key))
                _keywords.Add(key, value);
        }

        private static string AttachTag(string element)
        {
            return TagOpen + element + TagClose;
        }

        private static string TranslateElementPath(string filepath, string elementName, PropertyInfo property)
        {
            string elementPathName = AttachTag(elementName);
            if (filepath.Contains(elementPathName))
            {
                // Uses the element object's ToString(); a null Config or element throws, which
                // TryTranslatePath turns into false. A failed inner translation sets path to "",
                // so the tag is simply removed.
                string path = property.GetValue(ApplicationConfiguration.Config).ToString();
                if (!string.IsNullOrEmpty(path))
                    TryTranslatePath(path, out path);
                filepath = filepath.Replace(elementPathName, path);
            }

            return filepath;
        }

        public static bool TryTranslatePath(string path, out string translatedPath)
        {
            translatedPath = "";

            try
            {
                // Null or empty input succeeds with "", not with the entry folder.
                if (string.IsNullOrEmpty(path))
                    return true;

                // Key lookup ignores case, but Contains and Replace do not: only "<AppPath>" as
                // registered matches, while "<apppath>" stays unchanged.
                foreach (string name in _keywords.Keys)
                {
                    string keyword = AttachTag(name);
                    if (path.Contains(keyword))
                    {
                        path = path.Replace(keyword, _keywords[name]());
                    }
                }

                foreach (PropertyInfo property in _dictionary.Keys)
                {
                    ConfigurationPropertyAttribute attribute = _dictionary[property];
                    string elementPathName = AttachTag(attribute.Name.ToLower());
                    // Detection ignores case, yet TranslateElementPath replaces only the attribute
                    // name's exact case, e.g. "<bugReport>" is replaced while "<BUGREPORT>" is
                    // left as is.
                    if (path.ToLower().Contains(elementPathName))
                    {
                        path = TranslateElementPath(path, attribute.Name, property);
                    }
                }

                foreach (string name in Enum.GetNames(typeof(Environment.SpecialFolder)))
                {
                    string keyword = AttachTag(name);
                    // The same rule applies here: the match ignores case, but Replace needs the
                    // enum name's exact case, such as "<ApplicationData>".
                    if (path.ToLower().Contains(keyword.ToLower()))
                    {
                        string value = Environment.GetFolderPath((Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), name));
                        path = path.Replace(keyword, value);
                    }
                }

                // For example, "logs" becomes the entry assembly's folder joined with "logs",
                // while "C:\data" stays as it is.
                if (!Path.IsPathRooted(path))
                {
                    path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), path);
                }

                translatedPath = path;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
