/*
 * Loads and exposes the application's "applicationSettings" section through static state that
 * every member shares: _config is the Configuration object that Save writes, and _appConfig is the
 * section that Config returns. The static constructor runs once. It opens the running executable's
 * configuration and carries out each CopyPaths entry, copying files or directories. LoadConfig and
 * ReadXmlFromConfig point both fields at another executable's configuration. Update merges
 * settings from new XML into the current section, then saves and refreshes it.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Configuration;
using System.Reflection;

namespace Solrilor.Utils
{
    public class ApplicationConfiguration
    {
        private static ApplicationSettingsSection _appConfig;
        private static System.Configuration.Configuration _config;

        static ApplicationConfiguration()
        {
            try
            {
                _config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                _appConfig = (ApplicationSettingsSection)ConfigurationManager.GetSection("applicationSettings");
                // _appConfig is set before the copy loop, so CopyPaths entries can already use
                // settings tags such as <experiment>, which ConfigurationHelper resolves through
                // Config.
                if (_appConfig != null)
                {
                    foreach (PathElement path in _appConfig.CopyElements)
                    {
                        // A failure in one entry is swallowed so the remaining entries still run;
                        // for example, File.Copy throws when the target exists and overwrite is
                        // false.
                        try
                        {
                            ConfigurationHelper.TryTranslatePath(path.Source, out string source);
                            ConfigurationHelper.TryTranslatePath(path.Destination, out string destination);
                            bool overwrite = path.Overwrite;
                            string permissions = path.Permissions;

                            if (File.Exists(source))
                            {
                                File.Copy(source, destination, overwrite);
                            }
                            else if (Directory.Exists(source) && (!Directory.Exists(destination) | overwrite))
                            {
                                // Reached only when the source is a directory and the destination
                                // is absent or overwrite is set; the permissions attribute is
                                // applied only on this branch, never to copied files.
                                DirectoryHelper.CopyDirectory(source, destination);

                                if (permissions.Equals("full", StringComparison.OrdinalIgnoreCase))
                                    GrantFullAccess(destination);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

            }
            catch (Exception) { }
        }

        private ApplicationConfiguration()
        {

        }

        public static ApplicationSettingsSection Config
        {
            get
            {
                return _appConfig;
            }
        }

        /// <summary>
        /// Adds an Allow rule giving the world SID full control, inherited by files and subfolders;
        /// NoPropagateInherit limits that inheritance to the directory's direct children.
        /// Exceptions propagate to the caller.
        /// </summary>
        private static void GrantFullAccess(string fullPath)
        {
            DirectoryInfo dInfo = new DirectoryInfo(fullPath);
            DirectorySecurity dSecurity = dInfo.GetAccessControl();
            dSecurity.AddAccessRule(new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow));
            dInfo.SetAccessControl(dSecurity);
        }

        /// <summary>
        /// Replaces the shared fields with the given executable's configuration as a side effect.
        /// Returns "" when loading throws or the section is absent.
        /// </summary>
        public static string ReadXmlFromConfig(string executableFilepath)
        {
            try
            {
                LoadConfig(executableFilepath);
                if (Config != null)
                    return GetXml();
            }
            catch (Exception) { }

            return "";
        }

        /// <summary>
        /// filepath names the executable, not its .config file. Exceptions are swallowed, so a
        /// failed call leaves each field as it was before the step that threw.
        /// </summary>
        public static void LoadConfig(string filepath)
        {
            try
            {
                _config = ConfigurationManager.OpenExeConfiguration(filepath);
                _appConfig = (ApplicationSettingsSection)_config.GetSection("applicationSettings");

            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reports a failed write as false instead of throwing. The whole section is written, as
        /// Mono's default mode writes back only the properties changed in this run.
        /// </summary>
        public static bool Save()
        {
            try
            {
                _config.Save(ConfigurationSaveMode.Full);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static string GetXml()
        {
            // Throws when no section is loaded; ReadXmlFromConfig checks Config before calling
            // this.
            return _appConfig.SectionInformation.GetRawXml();
        }

        public static void SetXml(string xml)
        {
            _appConfig.SectionInformation.SetRawXml(xml);
        }

        /// <summary>
        /// Derives the executable path by stripping ".config", so "App.exe.config" becomes
        /// "App.exe". It opens a separate section object, so applying the new XML leaves the
        /// current section untouched until properties are copied.
        /// </summary>
        public static void Update(string xml)
        {
            ApplicationSettingsSection appConfig = (ApplicationSettingsSection)ConfigurationManager.OpenExeConfiguration(_config.FilePath.Replace(".config", "")).GetSection("applicationSettings");
            appConfig.SectionInformation.SetRawXml(xml);
            appConfig.ReadXml(xml);
            // Only public properties are listed, so the private element properties are skipped. Of
            // the rest, only those marked Override(true) with both accessors are copied, so
            // Website or CopyElements keep their current values.
            foreach (PropertyInfo info in appConfig.GetType().GetProperties())
            {
                OverrideAttribute customAttribute = info.GetCustomAttribute<OverrideAttribute>();
                if ((customAttribute != null) && customAttribute.Override)
                {
                    if (info.CanRead && info.CanWrite)
                    {
                        var value = info.GetValue(appConfig);
                        info.SetValue(_appConfig, value);
                    }
                }
            }
            // Save's result is ignored; RefreshSection makes the next
            // ConfigurationManager.GetSection read the file again.
            Save();
            ConfigurationManager.RefreshSection("applicationSettings");
        }
    }
}
