/*
 * Edits one scalar value as text beside a label that shows the variable name and, when present,
 * its unit in brackets. A button lets the user pick a file, and the full path of that file becomes
 * the value. The entered text is returned unchanged as the value, and the control always reports
 * it as valid.
 */
using Solrilor.Experiment;
using Solrilor.Utils;
using System;
using System.IO;
using System.Windows.Forms;

// Description: Usercontrol zur Darstellung von skalaren Variablen der Typen String, 
// int, bool und INT64 sowie mit "UnitParameter" - Attribut versehenen Variablen.

namespace Solrilor.FormulaEditor
{
    public partial class TextboxControl : UserControl, IFormulaControl
    {
        string _variable;
        string _unit;

        /// <summary>
        /// Static, so every instance shares it: it is first filled from the experiment path, then
        /// kept at the folder of the last file picked in any instance.
        /// </summary>
        private static string _initialDirectory;

        public TextboxControl()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Reading always yields the text box's string, whatever type was assigned; assigning null
        /// leaves the current text as it is.
        /// </summary>
        public object Value
        {
            get
            {
                return tbValue.Text;
            }

            set
            {
                if (value == null)
                {
                    return;
                }
                
                tbValue.Text = value.ToString();
            }
        }

        public string Variable
        {
            get
            {
                return _variable;
            }

            set
            {
                _variable = value;
                SetLabel();
            }
        }

        public string Unit
        {
            get
            {
                return _unit;
            }

            set
            {
                _unit = value;
                SetLabel();
            }
        }

        public bool IsValueValid
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Only an OK result changes the value and the remembered folder; cancelling leaves both
        /// untouched.
        /// </summary>
        private void btSetFile_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog sfd = new OpenFileDialog())
            {
                if (_initialDirectory == null)
                    _initialDirectory = ExperimentHandle.ExperimentPath;

                sfd.Filter = "All Files (*.*)|*.*";
                sfd.InitialDirectory = _initialDirectory;

                DialogResult result = sfd.ShowDialog();
                if (result == DialogResult.OK)
                {
                    Value = sfd.FileName;
                    _initialDirectory = Path.GetDirectoryName(sfd.FileName);
                }
            }
        }

        private void tbValue_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs whenever Variable or Unit changes, so the label follows both: Variable speed with
        /// Unit m/s shows "speed [m/s]", while an empty or null Unit shows just "speed".
        /// </summary>
        private void SetLabel()
        {
            if (String.IsNullOrEmpty(Unit))
            {
                lbLabel.Text = Variable;
            }
            else
            {
                lbLabel.Text = String.Format("{0} [{1}]", Variable, Unit);
            }
        }

        private void CheckExtension()
        {
            string text = tbValue.Text;
            bool valid;
            try
            {
                string extension = Path.GetExtension(text);
                valid = !String.IsNullOrEmpty(extension);
            }
            catch (Exception)
            {
                valid = false;
            }

            btSetFile.Enabled = valid;
        }

        public void SelectControl()
        {
            tbValue.SelectAll();
            tbValue.Focus();
        }
    }
}
