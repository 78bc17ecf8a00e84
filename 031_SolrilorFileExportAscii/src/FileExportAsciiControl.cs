using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Ookii.Dialogs.WinForms;
using Solrilor.Utils;
using Solrilor.Utils.Win32.Dialog;

namespace Solrilor.FileExport.Ascii
{
    /// <summary>
    /// Options of the ASCII export: directory, file name prefix, separator, decimal point, what to
    /// write (signal, marker or both) and whether to scale to the physical unit.
    /// </summary>
    public partial class FileExportAsciiControl : UserControl
    {
        public FileExportAsciiControl()
        {
            InitializeComponent();
            comboBoxDecimalPoint.Items.AddRange(new object[] { ResFileExportAscii.Point, ResFileExportAscii.Comma });
            comboBoxConversion.Items.AddRange(new object[] { ResFileExportAscii.Signal, ResFileExportAscii.Marker, ResFileExportAscii.Both });
        }

        public string FilenamePrefix
        {
            get { return textBoxFilePrefix.Text; }
            set { textBoxFilePrefix.Text = value; }
        }

        public string Directory
        {
            get { return textBoxDirectory.Text; }
            set
            {
                textBoxDirectory.Text = value;
                pictureBoxDirectory.Image = !string.IsNullOrEmpty(value) && System.IO.Directory.Exists(value) ? Properties.Resources.check : Properties.Resources.fatal_error;
            }
        }

        public string Separator
        {
            get { return comboBoxSeparator.Text; }
            set { comboBoxSeparator.Text = value; }
        }

        public string DecimalPoint
        {
            get { return comboBoxDecimalPoint.Text; }
            set { comboBoxDecimalPoint.Text = value; }
        }

        public string Conversion
        {
            get { return comboBoxConversion.Text; }
            set { comboBoxConversion.Text = value; }
        }

        public bool ScalePhysicalUnit
        {
            get { return checkBoxScalePhysicalUnit.Checked; }
            set { checkBoxScalePhysicalUnit.Checked = value; }
        }

        public void Initialize()
        {
            textBoxFilePrefix.Select();
        }

        /// <summary>
        /// An empty or missing directory opens the folder browser (cancel rejects); existing files
        /// of this prefix are only overwritten when the user agrees.
        /// </summary>
        public bool CheckOK()
        {
            if (string.IsNullOrEmpty(Directory) || !System.IO.Directory.Exists(Directory))
            {
                if (ChooseDirectory() != DialogResult.OK)
                {
                    return false;
                }
            }
            if (GetExistingFiles(Directory, FilenamePrefix).Count == 0)
            {
                return true;
            }
            var text = string.Format(ResFileExportAscii.OneOrMoreFiles0AlreadyExistMayTheyBeOverwritten, FilenamePrefix + "_##_###.asd");
            return MsgBox.Show(this, text, "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK;
        }

        /// <summary>
        /// Names the export writes: prefix, "_", the channel name, "_", three or more digits, ".asd".
        /// </summary>
        static readonly string PATTERN_ASD_FILENAME = @"^(?<prefix>.*)_.*_[0-9][0-9][0-9]+\.asd$";

        public static List<string> GetExistingFiles(string directory, string prefix)
        {
            var re = new Regex(PATTERN_ASD_FILENAME, RegexOptions.IgnoreCase);
            var result = new List<string>();
            foreach (var file in System.IO.Directory.GetFiles(directory, prefix + "_*.asd"))
            {
                if (re.Match(Path.GetFileName(file)).Success)
                {
                    result.Add(file);
                }
            }
            return result;
        }

        private DialogResult ChooseDirectory()
        {
            using (var dialog = new VistaFolderBrowserDialog())
            {
                var baseDir = EnvironmentPathManager.Instance.GetEnvironmentVariable("DataPath") + Path.DirectorySeparatorChar;
                var result = FileHelper.ShowDialog(dialog, this, "ExportDialog", baseDir);
                if (result == DialogResult.OK)
                {
                    Directory = dialog.SelectedPath;
                }
                return result;
            }
        }

        private void textBoxFilePrefix_TextChanged(object sender, EventArgs e)
        {
            labelFilenamePreview.Text = string.Format("{0}_0_A1_001.asd, {0}_0_A1_002.asd, ...", textBoxFilePrefix.Text);
        }

        private void buttonChangeDirectory_Click(object sender, EventArgs e)
        {
            ChooseDirectory();
        }
    }
}
