using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using Solrilor.DataSources;
using Solrilor.Plots;
using Solrilor.Utils;

namespace Solrilor.SyroRen
{
    /// <summary>
    /// Dialog of the TPC5 save: the traces to save, the range, the data reduction (another one
    /// for ECR events where the settings enable it), target directory and file name, compression
    /// level and the program settings saved along. The title counts the samples to be saved.
    /// </summary>
    public partial class FormSave : Form
    {
        private readonly string _title;
        private WaveformDisplay _waveformDisplay;
        private bool[] _settingsSaveOptions = new bool[0];

        public FormSave()
        {
            InitializeComponent();
            _title = Text;
            comboBoxReduction.SelectedIndex = 0;
            comboBoxReductionECR.SelectedIndex = 0;
            textBoxDirectory.Text = ApplicationSettings.AppzSettings.TpcFileSaveDirectory;
            groupBoxECR.Visible = ApplicationSettings.AppzSettings.EnableDifferentDataReductionForECREvents;
            ClientSize = new System.Drawing.Size(ApplicationSettings.AppzSettings.FileSaveDialog_Width, ApplicationSettings.AppzSettings.FileSaveDialog_Height);
        }

        public WaveformDisplay WaveformDisplay
        {
            get { return _waveformDisplay; }
            set { _waveformDisplay = value; }
        }

        /// <summary>
        /// Whether the range between the cursors can be chosen.
        /// </summary>
        public bool EnableCursors
        {
            get { return radioButtonDisplayedArea.Enabled; }
            set { radioButtonDisplayedArea.Enabled = value; }
        }

        /// <summary>
        /// The range: everything, between the cursors (only while they can be chosen), or the
        /// zoomed out x range.
        /// </summary>
        public FileSaveType SaveType
        {
            get
            {
                if (radioButtonDisplayedArea.Checked)
                    return FileSaveType.DisplayedArea;
                if (radioButtonZoomedOut.Checked)
                    return FileSaveType.ZoomedOut;
                return FileSaveType.All;
            }
            set
            {
                if (!EnableCursors && value == FileSaveType.DisplayedArea)
                    value = FileSaveType.All;
                radioButtonAll.Checked = value == FileSaveType.All;
                radioButtonDisplayedArea.Checked = value == FileSaveType.DisplayedArea;
                radioButtonZoomedOut.Checked = value == FileSaveType.ZoomedOut;
            }
        }

        public DataReductionType DataReductionType
        {
            get { return (DataReductionType)comboBoxReduction.SelectedIndex; }
            set { comboBoxReduction.SelectedIndex = (int)value; }
        }

        public long ReductionFactor
        {
            get { return (long)nudFactor.Value; }
            set { nudFactor.Value = value; }
        }

        public bool ECREventsReductionActive
        {
            get { return checkBoxECR.Checked; }
            set { checkBoxECR.Checked = value; }
        }

        public DataReductionType DataReductionTypeECREvents
        {
            get { return (DataReductionType)comboBoxReductionECR.SelectedIndex; }
            set { comboBoxReductionECR.SelectedIndex = (int)value; }
        }

        public long ReductionFactorECREvents
        {
            get { return (long)nudFactorECR.Value; }
            set { nudFactorECR.Value = value; }
        }

        public string Directory
        {
            get { return textBoxDirectory.Text; }
            set { textBoxDirectory.Text = value; }
        }

        public string FilenamePrefix
        {
            get { return textBoxFilename.Text; }
            set { textBoxFilename.Text = value; }
        }

        /// <summary>
        /// The file to write: Directory/FilenamePrefix.tpc5.
        /// </summary>
        public string Tpc5FileName
        {
            get { return Path.Combine(Directory, FilenamePrefix + ".tpc5"); }
        }

        /// <summary>
        /// Gzip level of the file, 0 (none) to 9.
        /// </summary>
        public int CompressionLevel
        {
            get { return (int)nudCompression.Value; }
            set { nudCompression.Value = value; }
        }

        /// <summary>
        /// Whether the compression level is to be kept as the default of later saves.
        /// </summary>
        public bool SaveCompressionLevel
        {
            get { return checkBoxSaveCompression.Checked; }
        }

        /// <summary>
        /// Flags of the program settings saved in the file, in the order of the list (layout,
        /// hardware settings, autosequence, formulas, display pages, measurement configurations);
        /// flags beyond the list are handed back as they came.
        /// </summary>
        public bool[] SettingsSaveOptions
        {
            get
            {
                bool[] options = (bool[])_settingsSaveOptions.Clone();
                for (int i = 0; i < Math.Min(options.Length, checkedListBoxSettings.Items.Count); i++)
                    options[i] = checkedListBoxSettings.GetItemChecked(i);
                return options;
            }
            set
            {
                _settingsSaveOptions = value;
                for (int i = 0; i < checkedListBoxSettings.Items.Count; i++)
                    checkedListBoxSettings.SetItemChecked(i, i < value.Length && value[i]);
            }
        }

        public void AddFileItem(Tpc5FileDef def)
        {
            checkedListBoxTraces.Items.Add(def);
        }

        /// <summary>
        /// Checks the listed traces that equal one of the list (same file, measurement and
        /// channel).
        /// </summary>
        public void Preselect(IList<object> list)
        {
            for (int i = 0; i < checkedListBoxTraces.Items.Count; i++)
            {
                if (list.Any(item => checkedListBoxTraces.Items[i].Equals(item)))
                    checkedListBoxTraces.SetItemChecked(i, true);
            }
        }

        public IList<object> GetSelectedItems()
        {
            return checkedListBoxTraces.CheckedItems.Cast<object>().ToList();
        }

        private void UpdateTitle(object sender, EventArgs e)
        {
            nudFactor.Enabled = DataReductionType != DataReductionType.None;
            nudFactorECR.Enabled = DataReductionTypeECREvents != DataReductionType.None;
            comboBoxReductionECR.Enabled = checkBoxECR.Checked;
            if (_waveformDisplay == null || !IsHandleCreated)
                return;

            double min, max;
            Program.FileViewer.CalculateSampleRangeToSave(SaveType, out min, out max, _waveformDisplay);
            // The traces checked by this click are not yet in CheckedItems, so the count follows
            // once the click is done.
            BeginInvoke(() =>
            {
                long samples = 0;
                foreach (Tpc5FileDef def in checkedListBoxTraces.CheckedItems)
                {
                    if (def.DataSource != null)
                        samples += _waveformDisplay.GetNrOfVisibleSamples(def.DataSource, min, max);
                }
                if (ReductionFactor > 1 && DataReductionType != DataReductionType.None)
                    samples = samples / ReductionFactor * (DataReductionType == DataReductionType.MinMax ? 2 : 1);
                Text = _title + string.Format(" ({0:N0} Samples)", samples);
            });
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new FolderBrowserDialog())
            {
                dlg.SelectedPath = Directory;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    Directory = dlg.SelectedPath;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (checkedListBoxTraces.CheckedItems.Count == 0)
            {
                Solrilor.Utils.Win32.Dialog.MsgBox.Show(this, "No traces are selected for saving.", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            if (FilenamePrefix.Trim().Length == 0)
            {
                Solrilor.Utils.Win32.Dialog.MsgBox.Show(this, "Enter a file name.", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            System.IO.Directory.CreateDirectory(Directory);
            DialogResult = DialogResult.OK;
        }

        private void FormSave_FormClosed(object sender, FormClosedEventArgs e)
        {
            ApplicationSettings.AppzSettings.FileSaveDialog_Width = ClientSize.Width;
            ApplicationSettings.AppzSettings.FileSaveDialog_Height = ClientSize.Height;
        }
    }
}
