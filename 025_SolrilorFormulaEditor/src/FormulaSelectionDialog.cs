using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;

namespace Solrilor.FormulaEditor
{
    /// <summary>
    /// Lists the formula and function files (.for, .fnc) inside an archive (an experiment set) and
    /// lets the user check the ones to use.
    /// </summary>
    public class FormulaSelectionDialog : Form
    {
        private readonly CheckedListBox _list = new CheckedListBox();
        private string _archiveFilepath;

        public FormulaSelectionDialog()
        {
            var btOK = new Button { Text = "OK", DialogResult = DialogResult.OK };
            var btCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.AddRange(new Control[] { btCancel, btOK });

            _list.Dock = DockStyle.Fill;
            _list.CheckOnClick = true;
            _list.ItemCheck += List_ItemCheck;
            Controls.Add(_list);
            Controls.Add(buttons);

            Text = FormulaEditor.LoadFormula;
            AcceptButton = btOK;
            CancelButton = btCancel;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(360, 300);
        }

        /// <summary>
        /// Only one formula can be checked.
        /// </summary>
        public bool SingleCheck { get; set; }

        /// <summary>
        /// The archive whose formulas are listed.
        /// </summary>
        public string ArchiveFilepath
        {
            get { return _archiveFilepath; }
            set
            {
                _archiveFilepath = value;
                _list.Items.Clear();
                using (ZipArchive archive = ZipFile.OpenRead(value))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        string extension = Path.GetExtension(entry.FullName).ToLowerInvariant();
                        if (extension == ".for" || extension == ".fnc")
                            _list.Items.Add(entry.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// The archive paths of the checked formulas.
        /// </summary>
        public List<string> CheckedFormulas
        {
            get
            {
                var result = new List<string>();
                foreach (object item in _list.CheckedItems)
                    result.Add((string)item);
                return result;
            }
        }

        private void List_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            if (SingleCheck && e.NewValue == CheckState.Checked)
            {
                var checkedIndices = new int[_list.CheckedIndices.Count];
                _list.CheckedIndices.CopyTo(checkedIndices, 0);
                foreach (int index in checkedIndices)
                {
                    if (index != e.Index)
                        _list.SetItemChecked(index, false);
                }
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // OK needs at least one checked formula.
            if (DialogResult == DialogResult.OK && _list.CheckedItems.Count == 0)
                e.Cancel = true;
            base.OnFormClosing(e);
        }
    }
}
