/*
 * Exposes tracer settings as static properties read from a name/value section that the static
 * constructor loads once. Path settings are expanded by StringUtils.ExpandVariables using a
 * resolver that looks up environment variables first, then special folders under :SF:, then the
 * entry assembly under :EXE:PATH, :EXE:DIR and :EXE:NAME. The per-file settings look up a key with
 * a suffix, then the key without the suffix, and finally fall back to a built-in default.
 */
using System;
using System.Configuration;
using System.Collections.Specialized;
using System.IO;
using System.Reflection;

namespace Solrilor.Utils.Tracer
{
    /// <summary>
    /// Reads tracer settings from the "Solrilor.Utils.tracer" config section; an unreadable or
    /// missing section behaves as empty, giving defaults.
    /// </summary>
    class TracerConfiguration
    {
        private static NameValueCollection cfg;

        private static string ExpandEnvAndSF(string s)
        {
            return StringUtils.ExpandVariables(s,
                name =>
                {
                    // Environment variables are checked before any prefixed name, so a variable
                    // with a matching name overrides the built-in lookups.
                    string value = Environment.GetEnvironmentVariable(name);
                    if (value != null)
                        return value;

                    if (name.StartsWith(":SF:"))
                    {
                        // The remainder must name an Environment.SpecialFolder member, or
                        // Enum.Parse throws ArgumentException. For example,
                        // :SF:LocalApplicationData yields that folder's path with a trailing
                        // directory separator appended.
                        string specialFolderName = name.Substring(":SF:".Length);
                        return StringUtils.WithDirectorySeparator(
                            Environment.GetFolderPath(
                                (Environment.SpecialFolder)
                                    Enum.Parse(typeof(Environment.SpecialFolder), specialFolderName)));
                    }
                    else
                        if (name.StartsWith(":EXE:"))
                        {
                            Assembly entryAssembly = Assembly.GetEntryAssembly();
                            // GetEntryAssembly can be null, for example when the code runs under
                            // an unmanaged host, and in that case the :EXE: names resolve to an
                            // empty string.
                            string exeName = entryAssembly != null ? entryAssembly.Location : null;
                            if (exeName != null)
                            {
                                switch (name)
                                {
                                    case ":EXE:PATH" :
                                        return exeName;
                                    case ":EXE:DIR" :
                                        return Path.GetDirectoryName(exeName);
                                    case ":EXE:NAME" :
                                        return Path.GetFileNameWithoutExtension(exeName);
                                    default:
                                        break;
                                }
                            }
                        }

                    // Unknown names resolve to an empty string.
                    return string.Empty;
                }
            );
        }

        static TracerConfiguration()
        {
            try
            {
                cfg = ConfigurationManager.GetSection("Solrilor.Utils.tracer") as NameValueCollection;
            }
            catch (Exception) // XmlException, ConfigurationException, InvalidOperationException
            {}
            // A missing section, or one that failed to load, leaves every setting at its default.
            if (cfg == null)
                cfg = new NameValueCollection();
        }

        #region Read configuration parameters

        public static bool AutoRereadAppConfigFile
        {
            get
            {
                string autoReread = cfg["autoRereadAppConfigFile"];
                // bool.Parse accepts only true or false, ignoring case, and throws FormatException
                // for any other text.
                return autoReread != null && bool.Parse(autoReread);
            }
        }

        public static string LogFileDirectory
        {
            get
            {
                string result = cfg["logFileDirectory"];
                if (result == null)
                    result = "%:SF:LocalApplicationData%%:EXE:NAME%" + Path.DirectorySeparatorChar;
                return ExpandEnvAndSF(result);
            }
        }

        public static string LogFileNameBase
        {
            get
            {
                string result = cfg["logFileNameBase"];
                if (result == null)
                    return Path.Combine(LogFileDirectory, ExpandEnvAndSF("%:EXE:NAME%-")); 
                else
                    return ExpandEnvAndSF(result);
            }
        }

        public static long GetNewFileSizeThreshold(string forSuffix)
        {
            // For suffix .log, the key newFileSizeThreshold.log is tried first, then
            // newFileSizeThreshold, and 0 is returned when neither key is set.
            string result = cfg["newFileSizeThreshold" + forSuffix];
            if (result == null)
                result = cfg["newFileSizeThreshold"];
            if (result != null)
                return long.Parse(result);
            else
                return 0L;
        }

        public static TimeSpan GetMaxFileAge(string forSuffix)
        {
            string result = cfg["maxFileAge" + forSuffix];
            if (result == null)
                result = cfg["maxFileAge"];
            if (result != null)
                return TimeSpan.Parse(result);
            else
                return TimeSpan.MaxValue;
        }

        #endregion
    }
}
