/*
 * Startup panel for a WaveformViewer that shows up to five recent files as links, new and open
 * tiles, a language picker, a load-last-file checkbox, a website link and close controls.
 * Assigning MainForm runs Initialize, which fills the labels and controls from the assembly
 * version, settings and configuration. While it does so, a counter stops the change handlers from
 * writing those values back. User actions are forwarded to MainForm, and UpdateRecentItems and
 * UpdateInfoText can be called again later to refresh the links and the update notice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using MetroFramework.Controls;

using Solrilor.Utils;

namespace Solrilor.SyroRen.StartupPage
{
    public partial class MetroStartupPage : MetroUserControl
    {
        /// <summary>
        /// Suspend counter: while it is above zero, the language and checkbox handlers return at
        /// once. Initialize raises it around its own updates, so loading saved settings neither
        /// calls ChangeLanguage nor writes LoadLastViewFile back.
        /// </summary>
        private int _suspendEvent;
        private WaveformViewer _mainForm;

        public MetroStartupPage()
        {
            InitializeComponent();

            // MainForm is still null here, so selecting the first culture does not reach
            // ChangeLanguage.
            foreach (var culture in LanguageManager.Instance.Cultures)
            {
                var li = new LanguageItem(culture);
                mcbLanguage.Items.Add(li);
            }

            if (mcbLanguage.Items.Count > 0)
            {
                mcbLanguage.SelectedIndex = 0;
            }
        }

        public WaveformViewer MainForm
        {
            get { return _mainForm; }
            // Every assignment reruns Initialize, refreshing version labels, recent links and
            // settings-driven controls.
            set
            {
                _mainForm = value;

                Initialize();
            }
        }

        /// <summary>
        /// The getter reports only the link, while the setter shows or hides both the link and the
        /// button together.
        /// </summary>
        public bool CloseButtonVisible
        {
            get { return mlClose.Visible; }
            set
            {
                mlClose.Visible = value;
                mbtClose.Visible = value;
            }
        }

        public string Language
        {
            get
            {
                // Falls back to "en" when nothing is selected, for example when LanguageManager
                // supplied no cultures.
                if (mcbLanguage.SelectedItem is LanguageItem l)
                {
                    return l.CultureInfo.Name;
                }
                return "en";
            }
            set
            {
                // Selects the first item whose culture Name equals the value exactly; with no
                // match the current selection stays. The cast holds because the constructor adds
                // only LanguageItem entries.
                for (var i = 0; i < mcbLanguage.Items.Count; ++i)
                {
                    var cb = (LanguageItem)mcbLanguage.Items[i];
                    if (cb.CultureInfo.Name.Equals(value))
                    {
                        mcbLanguage.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Each link's Tag holds the full path set by UpdateRecentItems, so the sender is matched
        /// to its link and that path is loaded.
        /// </summary>
        private void mlExp_Click(object sender, EventArgs e)
        {
            if (mlExp1.Equals(sender))
            {
                MainForm.LoadView(mlExp1.Tag.ToString());
            }
            else if (mlExp2.Equals(sender))
            {
                MainForm.LoadView(mlExp2.Tag.ToString());

            }
            else if (mlExp3.Equals(sender))
            {
                MainForm.LoadView(mlExp3.Tag.ToString());
            }
            else if (mlExp4.Equals(sender))
            {
                MainForm.LoadView(mlExp4.Tag.ToString());
            }
            else if (mlExp5.Equals(sender))
            {
                MainForm.LoadView(mlExp5.Tag.ToString());
            }
        }

        private void mtNewExperiment_Click(object sender, EventArgs e)
        {
            MainForm.CreateNewView();
        }

        private void mtOpenExperiment_Click(object sender, EventArgs e)
        {
            MainForm.LoadView();
        }

        void MetroComboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Nothing happens before MainForm is assigned, or while Initialize applies the saved
            // language.
            if (MainForm == null)
                return;

            if (_suspendEvent > 0)
                return;

            MainForm.ChangeLanguage(Language);
        }

        private void metroLink1_Click(object sender, EventArgs e)
        {
            var url = ApplicationConfiguration.Config.Website;
            // Uses the same fallback address as Initialize, so the opened address matches the link
            // text.
            if (string.IsNullOrEmpty(url))
            {
                url = @"http://www.vendor.example";
            }
            ApplicationHelper.Open(url);
        }

        private void mcbLoadLastExperiment_CheckedChanged(object sender, EventArgs e)
        {
            if (_suspendEvent > 0)
                return;

            ApplicationSettings.AppzSettings.LoadLastViewFile = mcbLoadLastExperiment.Checked;
        }

        private void metroLink2_Click(object sender, EventArgs e)
        {
            CloseStartupPage();
        }

        private void mbtClose_Click(object sender, EventArgs e)
        {
            CloseStartupPage();
        }

        /// <summary>
        /// Shared by all five recent links; it shows the full path from Tag as the tooltip, and
        /// links without a Tag get none.
        /// </summary>
        private void mlExp1_MouseHover(object sender, EventArgs e)
        {
            if (sender is Control c)
            {
                if (c.Tag != null)
                {
                    var tmp = c.Tag.ToString();
                    metroToolTip1.SetToolTip(c, tmp);
                }
            }

        }

        private void Initialize()
        {
            // The counter is raised before try and lowered in finally, so an exception cannot
            // leave the handlers suspended.
            _suspendEvent++;

            try
            {
                var ar = AssemblyReader.FromEntryAssembly();
                // Top label shows major.minor plus Resource1.Fullversion; the second shows the
                // full file version.
                mlbTranAXVersion.Text = string.Format("File Viewer {0}.{1} - {2}", ar.AssemblyFileVersion.Major, ar.AssemblyFileVersion.Minor, Resource1.Fullversion);
                mlbVersion.Text = string.Format("ver. {0}", ar.AssemblyFileVersion.ToString());

                UpdateRecentItems();
                Language = ApplicationSettings.AppzSettings.Language;
                mcbLoadLastExperiment.Checked = ApplicationSettings.AppzSettings.LoadLastViewFile;

                var url = ApplicationConfiguration.Config.Website;
                if (string.IsNullOrEmpty(url))
                {
                    url = @"http://www.vendor.example";
                }
                mlWebsite.Text = url;

                string companyLogo = ApplicationConfiguration.Config.CompanyLogo;
                // The logo is loaded only when the configured file exists; otherwise the
                // background stays as it is.
                if (File.Exists(companyLogo))
                {
                    mucCompanyLogo.BackgroundImage = System.Drawing.Image.FromFile(companyLogo);
                }
            }
            finally
            {
                _suspendEvent--;
            }
        }

        public void UpdateRecentItems()
        {
            if (MainForm == null)
                return;

            var metroLinks = new List<MetroLink>();
            metroLinks.Add(mlExp1);
            metroLinks.Add(mlExp2);
            metroLinks.Add(mlExp3);
            metroLinks.Add(mlExp4);
            metroLinks.Add(mlExp5);

            // The list is read from its end, so its last entry goes to the first link. With three
            // files [a, b, c]: mlExp1 shows c, mlExp2 b, mlExp3 a, and mlExp4 and mlExp5 are
            // hidden. With more than five files, only the last five appear.
            var valueArray = MainForm.RecentExperimentFiles.ToArray();
            var index = valueArray.Length - 1;

            for (var i = 0; i < metroLinks.Count; ++i)
            {
                if (i < valueArray.Length)
                {
                    metroLinks[i].Visible = true;
                    metroLinks[i].Text = Path.GetFileName(valueArray[index]);
                    metroLinks[i].Tag = valueArray[index];
                }
                else
                {
                    metroLinks[i].Visible = false;
                }
                --index;
            }
        }

        public void UpdateInfoText(string message)
        {
            // The notice is shown and enabled only when online update is configured and the
            // message is non-empty; otherwise it is cleared and disabled.
            if (ApplicationConfiguration.Config.OnlineUpdate && !string.IsNullOrEmpty(message))
            {
                mlUpdateAvailable.Enabled = true;
                mlUpdateAvailable.Text = message;
            }
            else
            {
                mlUpdateAvailable.Enabled = false;
                mlUpdateAvailable.Text = "";
            }
        }

        private void CloseStartupPage()
        {
            if (MainForm == null)
                return;

            // The page is closed by turning off MainForm.ShowStartupPage; without a MainForm
            // nothing happens.
            MainForm.ShowStartupPage = false;
        }

        private bool IsFileLocked(string filepath)
        {
            // Only the Locked status counts: it shows a warning naming the path and returns true.
            if (FileHelper.CheckFileStatus(filepath) == FileHelper.FileStatus.Locked)
            {
                Utils.Win32.Dialog.MsgBox.Show(string.Format(Resource1.FileIsLocked, filepath), "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return true;
            }
            return false;
        }

    }
}
