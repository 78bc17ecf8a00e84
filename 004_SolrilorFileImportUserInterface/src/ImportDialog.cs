using Solrilor.FileImport.Ifc;
using Solrilor.FileImport.UserInterface;
using Solrilor.Utils.Win32.Dialog;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Solrilor.FileImport
{
    /// <summary>
    /// Lets the user pick an import format, the files to import and the plug-in's own settings
    /// (output directory, filename prefix ...). After OK, FileImport and FilePaths describe the
    /// import to run.
    /// </summary>
    public partial class ImportDialog : Form
    {
        /// <summary>
        /// The settings of each plug-in (by Info.Key) from the last time its control was shown.
        /// </summary>
        private static readonly Dictionary<string, Dictionary<string, string>> _settings = new Dictionary<string, Dictionary<string, string>>();
        private static string _lastKey;

        private readonly IList<IFileImport> _imports = ImportFunctions.FileImports;
        private IFileImport _fileImport;

        public ImportDialog()
        {
            InitializeComponent();
            foreach (IFileImport import in _imports)
            {
                comboBoxFormat.Items.Add(import.Info.Name);
            }
            int last = 0;
            for (int i = 0; i < _imports.Count; i++)
            {
                if (_imports[i].Info.Key == _lastKey)
                {
                    last = i;
                }
            }
            if (_imports.Count > 0)
            {
                comboBoxFormat.SelectedIndex = last;
            }
        }

        /// <summary>
        /// The chosen import plug-in; its control is deleted when the dialog closes, keeping its
        /// directory and prefix.
        /// </summary>
        public IFileImport FileImport
        {
            get { return _fileImport; }
        }

        public string[] FilePaths
        {
            get
            {
                var paths = new string[listBoxFiles.Items.Count];
                listBoxFiles.Items.CopyTo(paths, 0);
                return paths;
            }
        }

        public bool OpenInNewWaveformDisplay
        {
            get { return checkBoxOpenInNewWaveformDisplay.Checked; }
            set { checkBoxOpenInNewWaveformDisplay.Checked = value; }
        }

        private void comboBoxFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            IFileImport import = _imports[comboBoxFormat.SelectedIndex];
            if (import == _fileImport)
            {
                return;
            }
            DeleteImportControl();
            // Files of another format do not fit the new plug-in.
            listBoxFiles.Items.Clear();

            _fileImport = import;
            _lastKey = import.Info.Key;
            Control control = import.CreateSpecialControl();
            control.Dock = DockStyle.Fill;
            panelImportControl.Controls.Add(control);
            import.InitControl();
            Dictionary<string, string> settings;
            import.SetSettings(_settings.TryGetValue(import.Info.Key, out settings) ? settings : new Dictionary<string, string>());
        }

        /// <summary>
        /// Keeps the settings of the current plug-in and deletes its control.
        /// </summary>
        private void DeleteImportControl()
        {
            if (_fileImport != null)
            {
                var settings = new Dictionary<string, string>();
                _fileImport.GetSettings(settings);
                _settings[_fileImport.Info.Key] = settings;
                panelImportControl.Controls.Clear();
                _fileImport.DeleteSpecialControl();
            }
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Multiselect = true;
                dialog.Filter = _fileImport.Info.Name + "|*." + _fileImport.Info.Key;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    foreach (string file in dialog.FileNames)
                    {
                        if (!listBoxFiles.Items.Contains(file))
                        {
                            listBoxFiles.Items.Add(file);
                        }
                    }
                }
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            for (int i = listBoxFiles.SelectedIndices.Count - 1; i >= 0; i--)
            {
                listBoxFiles.Items.RemoveAt(listBoxFiles.SelectedIndices[i]);
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (_fileImport == null || listBoxFiles.Items.Count == 0)
            {
                MsgBox.Show(this, "Select the files to import.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else if (!_fileImport.CheckOK())
            {
                MsgBox.Show(this, "Select an existing directory and enter a filename prefix.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void ImportDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            DeleteImportControl();
        }
    }
}
