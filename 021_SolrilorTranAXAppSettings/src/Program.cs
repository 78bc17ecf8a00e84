/*
 * Command-line tool that, given the read-application-paths switch, finds LastSettings.xml under
 * the user's roaming application data folder and prints the three stored paths, one per line. The
 * file sits in a subfolder named from the entry assembly's company attribute, then a TranAX folder
 * named from its file version. If the file exists, the settings are loaded from it; otherwise they
 * are reset to defaults. Every failure inside the command is swallowed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace Solrilor.TranAX.AppSettings
{
    
    /// <summary>
    /// This class is used to read the application Settings file.
    /// </summary>
    public class Program
    {
        /// <summary>
        /// Matched as a case-insensitive prefix, so an argument like "-ReadApplicationPaths=x" also
        /// triggers the command.
        /// </summary>
        const string _consoleReadApplicationPaths = "-readapplicationpaths";

        /// <summary>
        /// Return the main assembly file.
        /// </summary>
        static Assembly GetMainAssembly()
        {
            return System.Reflection.Assembly.GetEntryAssembly();
        }

        /// <summary>
        /// Get the file version
        /// </summary>
        public static Version FileVersion
        {
            get
            {
                Assembly asm = GetMainAssembly();
                System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(asm.Location);
                // The Version constructor throws if the file version string is null or cannot be
                // parsed; inside the command, that exception is swallowed by its catch.
                return new Version(fvi.FileVersion);
            }
        }

        /// <summary>
        /// Get the application/assembly company name
        /// </summary>
        public static string AssemblyCompany
        {
            get
            {
                AssemblyCompanyAttribute attr = GetAttribute<AssemblyCompanyAttribute>();
                if (attr != null)
                {
                    return attr.Company;
                }
                else
                {
                    // An empty company name makes Path.Combine add no folder level.
                    return "";
                }
            }

        }


        static void Main(string[] args)
        {

            // The returned flag is ignored here.
            CheckAndExecuteSimpleCommand(args);

        }

        /// <summary>
        /// The result is true when at least one argument matched, or when there are no arguments at
        /// all. Each matching argument runs the command again, so the paths are printed once per
        /// match.
        /// </summary>
        public static bool CheckAndExecuteSimpleCommand(string[] args)
        {
            // Accumulate the results.
            bool resulth = false;
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i];
                resulth |= CheckAndExecuteSimpleCommand(arg);
            }

            // Special case when there are no arguments.
            if (args.Length == 0)
                return true;
            else
                return resulth;
           
        }

        public static bool CheckAndExecuteSimpleCommand(string args)
        {
            // Default return argument.
            bool result = false;

            if (args.ToLower().StartsWith(_consoleReadApplicationPaths))
            {
                try
                {
                    // -- retrieve the 'correct' settings path.
                    String userAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    userAppDataPath = Path.Combine(userAppDataPath, AssemblyCompany);
                    userAppDataPath = Path.Combine(userAppDataPath, String.Format(@"TranAX_{0}.{1}", FileVersion.Major, FileVersion.Minor));

                    String settingsPath = Path.Combine(userAppDataPath, "LastSettings.xml");
                    // When the file is missing, Reset leaves every path empty, so three blank
                    // lines are printed.
                    if (File.Exists(settingsPath))
                        ApplicationSettings.Load(settingsPath);
                    else
                        ApplicationSettings.Reset();

                    // The output order is experiment path, common settings path, then settings
                    // path, which differs from the field order.
                    Console.WriteLine(ApplicationSettings.AppzSettings.ExperimentPath);
                    Console.WriteLine(ApplicationSettings.AppzSettings.CommonSettingsPath);
                    Console.WriteLine(ApplicationSettings.AppzSettings.SettingsPath);

                }
                catch (Exception)
                {
                    // -- nothing todo ...
                }
                
                
                // A matching argument reports true even if an exception stopped part or all of the
                // output.
                result = true;
            }

            return result;
        }


        /// <summary>
        /// Returns an attribute that is typed T 
        /// </summary>
        private static T GetAttribute<T>() where T : class
        {
            // Inherited attributes are not searched, and only the first match is returned.
            object[] attributes = GetMainAssembly().GetCustomAttributes(typeof(T), false);
            if (attributes.Length == 0)
            {
                return null;
            }
            return attributes[0] as T;
        }

    }
}
