using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Windows.Forms;

namespace Solrilor.UpdateInstaller
{
    /// <summary>
    /// Shows the update, downloads its package (a zip of the application's files) and installs
    /// it into the application's folder, then starts the application again. When the installer
    /// has to update itself first, that update is installed and the new installer is started with
    /// the original request.
    /// </summary>
    internal partial class InstallUpdateForm : Form
    {
        private InstallArguments _installArguments;
        private InstallArguments _synchronizeArguments;
        private WebClient _client;
        private string _packageFile;

        public InstallUpdateForm()
        {
            InitializeComponent();
        }

        public void Initialize(InstallArguments installArguments, InstallArguments synchronizeArguments)
        {
            _installArguments = installArguments;
            _synchronizeArguments = synchronizeArguments;
            InstallArguments current = Current;
            labelVersion.Text = "Version " + current.Version;
            textBoxDescription.Text = current.Description;
            // A mandatory update cannot be declined.
            buttonCancel.Enabled = current.UpdateType != UpdateType.mandatory;
        }

        private InstallArguments Current
        {
            get { return _synchronizeArguments ?? _installArguments; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _packageFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".zip");
            labelStatus.Text = "Downloading " + Current.DownloadUrl;
            _client = new WebClient();
            _client.DownloadProgressChanged += (s, args) => progressBar.Value = args.ProgressPercentage;
            _client.DownloadFileCompleted += Client_DownloadFileCompleted;
            _client.DownloadFileAsync(new Uri(Current.DownloadUrl), _packageFile);
        }

        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            try
            {
                if (e.Cancelled)
                    return;
                if (e.Error != null)
                    throw e.Error;
                labelStatus.Text = "Installing into " + Current.ApplicationPath;
                Install(_packageFile, Current.ApplicationPath);
                if (Current.Synchronize)
                    Process.Start(Path.Combine(Current.ApplicationPath, Path.GetFileName(Assembly.GetEntryAssembly().Location)), _installArguments.ToCommandLine());
                else if (!string.IsNullOrEmpty(Current.ApplicationExecutable))
                    Process.Start(Path.Combine(Current.ApplicationPath, Current.ApplicationExecutable));
                Close();
            }
            catch (Exception ex)
            {
                labelStatus.Text = ex.Message;
                MsgBox.Show(ex);
            }
            finally
            {
                FileHelper.TryToDelete(_packageFile);
            }
        }

        /// <summary>
        /// Unpacks the package into the folder, replacing the files it already holds.
        /// </summary>
        private static void Install(string packageFile, string folder)
        {
            Directory.CreateDirectory(folder);
            using (ZipArchive archive = ZipFile.OpenRead(packageFile))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.Combine(folder, entry.FullName);
                    if (string.IsNullOrEmpty(entry.Name))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _client?.CancelAsync();
            Close();
        }
    }
}
