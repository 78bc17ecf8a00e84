/*
 * Exposes the settings form's controls as three properties: auto code formatting, indent size and
 * auto completion. Each property reads or writes its control directly, so a value is only as
 * current as the control it comes from. The OK button sets DialogResult to OK, and the designer
 * wires Cancel as the form's cancel button.
 */
using System;
using System.Windows.Forms;
using Solrilor.Utils;

namespace Solrilor.FormulaEditor.Settings
{
    public partial class SettingsDialog : Form
    {
        private int _indentSize;

        public SettingsDialog()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.CenterParent;

            if (ApplicationVersion.Instance.VersionType == ApplicationVersionType.DesignAnalysisLight)
            {
                InitializeLightEdition();
            }

        }

        private void InitializeLightEdition()
        {
        }


        public Boolean EnableAutoCodeFormatting
        {
            get
            {
                return cbEnableAutoCodeFormatting.Checked;
            }
            set
            {
                cbEnableAutoCodeFormatting.Checked = value;
            }
        }

        /// <summary>
        /// The getter keeps the last integer that parsed and falls back to it when the text does
        /// not parse. For example, text "4" returns 4 and stores it, and a later "abc" still
        /// returns 4. If nothing has ever parsed, it returns 0. The setter only writes the text, so
        /// the stored value changes on the next read.
        /// </summary>
        public Int32 IndentSize
        {
            get
            {
                Int32 indentSize = 0;
                bool parsed = Int32.TryParse(tbIdentSize.Text, out indentSize);
                if (parsed == true)
                {
                    _indentSize = indentSize;
                }
                return _indentSize;
            }
            set
            {
                tbIdentSize.Text = value.ToString();
            }
        }

        public Boolean EnableAutoCompletion
        {
            get
            {
                return cbEnableAutoCompletion.Checked;
            }
            set
            {
                cbEnableAutoCompletion.Checked = value;
            }
        }

      

        /// <summary>
        /// Setting DialogResult to OK is what closes a modally shown form, so this is the only
        /// place the dialog ends with OK.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            DialogResult = System.Windows.Forms.DialogResult.OK;
        }
    }
}
