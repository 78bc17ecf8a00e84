/*
 * Reads named command-line arguments into install settings, then either runs a config helper
 * action and exits, or shows the install form. The "readConfig" and "updateConfig" arguments work
 * as a pair through one fixed file in the temp directory. The first writes config XML read from
 * the given path into that file. The second loads a config, applies the file's contents to it and
 * deletes the file. Before showing the form, a loaded configuration triggers a check for a
 * mandatory newer build of the installer itself, which yields a second argument set for the form.
 */
using Solrilor.Utils;
using Solrilor.Utils.Parser;
using Solrilor.Utils.Win32.Dialog;
using System;
using System.IO;
using System.Windows.Forms;

namespace Solrilor.UpdateInstaller
{
    internal class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // SetCompatibleTextRenderingDefault must run before the first window is created, so
            // these setup calls stay ahead of any form.
            ApplicationHelper.SetDPIAware();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            try
            {
                // These defaults reach InstallArguments unchanged when the matching argument is
                // absent, for example an empty downloadUrl or UpdateType.none.
                string version = "";
                UpdateType updateType = UpdateType.none;
                string description = "";
                string downloadUrl = "";
                string applicationPath = "";
                string applicationExecutable = "";
                bool is64Bit = false;
                string developmentType = "";
                bool returnAfterProcessingArguments = false;

                ArgumentParser argParser = new ArgumentParser();
                // Each argument is matched against a local's name via nameof, so renaming one of
                // these locals changes which command-line name it accepts.
                foreach (Argument argument in argParser.ParseArguments(args))
                {
                    if (argument.EqualsPropOIC(nameof(version)))
                    {
                        version = argument.Value;
                    }
                    else if (argument.EqualsPropOIC(nameof(updateType)))
                    {
                        // Enum.Parse throws on a name that is not a member of UpdateType, and that
                        // exception ends in the outer catch's message box.
                        updateType = (UpdateType)Enum.Parse(typeof(UpdateType), argument.Value);
                    }
                    else if (argument.EqualsPropOIC(nameof(description)))
                    {
                        description = argument.Value;
                    }
                    else if (argument.EqualsPropOIC(nameof(downloadUrl)))
                    {
                        downloadUrl = argument.Value;
                    }
                    else if (argument.EqualsPropOIC(nameof(applicationPath)))
                    {
                        applicationPath = argument.Value;
                    }
                    else if (argument.EqualsPropOIC(nameof(applicationExecutable)))
                    {
                        applicationExecutable = argument.Value;
                    }
                    else if (argument.EqualsPropOIC(nameof(is64Bit)))
                    {
                        is64Bit = argument.BoolValue;
                    }
                    else if (argument.EqualsPropOIC(nameof(developmentType)))
                    {
                        developmentType = argument.Value;
                    }
                    else if (argument.EqualsPropOIC("readConfig"))
                    {
                        try
                        {
                            // Read config value within the given updater process and store it inside a temporary file located inside the Temp-Directory
                            string newConfig = ApplicationConfiguration.ReadXmlFromConfig(argument.Value);
                            // The updateConfig branch uses this same fixed path, so readConfig
                            // must have run before updateConfig for there to be anything to apply.
                            string readConfigTempFile = Path.Combine(Path.GetTempPath(), "UpdateInstaller_ReadConfig.xml");
                            File.WriteAllText(readConfigTempFile, newConfig);
                        }
                        catch (Exception)
                        {
                            // Do nothing
                        }
                        // This flag is set even when reading or writing failed, so the form is
                        // never shown for this argument.
                        returnAfterProcessingArguments = true;
                    }
                    else if (argument.EqualsPropOIC("updateConfig"))
                    {
                        // Read temporary file located inside the Temp-Directory and try to update config value within the given updater process.
                        string readConfigTempFile = Path.Combine(Path.GetTempPath(), "UpdateInstaller_ReadConfig.xml");
                        try
                        {
                            string configString = File.ReadAllText(readConfigTempFile);
                            ApplicationConfiguration.LoadConfig(argument.Value);
                            ApplicationConfiguration.Update(configString);
                        }
                        catch (Exception)
                        {
                            // Do nothing
                        }
                        finally
                        {
                            // The temp file is deleted whether or not the update succeeded, so a
                            // later updateConfig cannot apply stale content.
                            FileHelper.TryToDelete(readConfigTempFile);
                        }
                        returnAfterProcessingArguments = true;
                    }
                }
                // Other arguments passed alongside readConfig or updateConfig are parsed but have
                // no effect once this returns.
                if (returnAfterProcessingArguments)
                    return;

                // The values are captured here, before the self-update branch reassigns the
                // locals, so this set always describes the requested install.
                InstallArguments installArguments = new InstallArguments(version, updateType, description, downloadUrl, applicationPath, applicationExecutable, is64Bit, developmentType, false);
                InstallArguments synchronizeArguments = null;

                // Without a loaded configuration there is no update server URL, and
                // synchronizeArguments stays null.
                if (ApplicationConfiguration.Config != null)
                {
                    string updateServerUrl = ApplicationConfiguration.Config.UpdateServerUrl;

                    AssemblyReader currentAssemblyReader = AssemblyReader.FromEntryAssembly();
                    string applicationDevelopmentType = ApplicationConfiguration.Config != null ? ApplicationConfiguration.Config.DevelopmentType : "Released";
                    // The update server is asked about the installer itself as a mandatory update,
                    // using the current process bitness and the entry assembly's file version as
                    // the baseline.
                    if (UpdateHelper.CheckForUpdate(updateServerUrl, "SolrilorUpdateInstaller", ApplicationHelper.Is64BitProcess(), UpdateType.mandatory, 
                        applicationDevelopmentType, currentAssemblyReader.AssemblyFileVersion, out string newVersionDownloadUrl, out string lastChangelogVersion, out var mandatory, out string lastDescription, out Version newVersion))
                    {
                        version = newVersion.ToString();
                        updateType = UpdateType.mandatory;
                        description = "Updater has to update Solrilor.UpdateInstaller first. It will automatically restart the updating process.";
                        downloadUrl = newVersionDownloadUrl;
                        // The self-update installs into a fixed folder under the temp path, with
                        // an empty executable name.
                        string temporaryFolderPath = Path.Combine(Path.GetTempPath(), "SolrilorSoftwareUpdater1");
                        applicationPath = temporaryFolderPath;
                        applicationExecutable = "";
                        synchronizeArguments = new InstallArguments(version, updateType, description, downloadUrl, applicationPath, "", is64Bit: false, applicationDevelopmentType, synchronize: true);
                    }
                }

                InstallUpdateForm form = new InstallUpdateForm();
                // A null second argument tells the form there is no installer self-update to run
                // first.
                form.Initialize(installArguments, synchronizeArguments);
                form.StartPosition = FormStartPosition.CenterScreen;
                // Application.Run blocks until the form closes, so Main ends with it.
                Application.Run(form);
            }
            catch (Exception ex)
            {
                // The full exception text, including the stack trace, is shown with an empty
                // caption.
                MsgBox.Show(ex.ToString(), "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }
    }
}
