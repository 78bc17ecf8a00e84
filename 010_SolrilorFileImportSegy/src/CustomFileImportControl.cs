/*
 * Wraps the shared file import control and adds an endianness drop-down to its content panel. The
 * prefix and directory properties pass straight through to the shared control, while the
 * drop-down's two entries map to the endianness enum.
 */
using System;
using System.Windows.Forms;
using Solrilor.FileImport.Ifc;

namespace Solrilor.FileImport.Segy
{
    public partial class CustomFileImportControl : UserControl, IImportControl<Control>
    {
        public CustomFileImportControl()
        {
            InitializeComponent();
            // Starts on index 0, Little Endian, so the Endianness getter always has a selected
            // item to read.
            comboBox1.SelectedIndex = 0;
        }

        #region Properties
        public string FilenamePrefix
        {
            get { return fileImportDefaultControl1.FilenamePrefix; }
            set { fileImportDefaultControl1.FilenamePrefix = value; }
        }

        public string Directory
        {
            get { return fileImportDefaultControl1.Directory; }
            set { fileImportDefaultControl1.Directory = value; }
        }

        public Utils.Endianness Endianness 
        {
            get
            {
                // Compares the selected text, so only "Big Endian", matched ignoring case, reads
                // as Big, and anything else reads as Little.
                return (comboBox1.SelectedItem.ToString().Equals("Big Endian", StringComparison.OrdinalIgnoreCase)) ? Utils.Endianness.Big : Utils.Endianness.Little;
            }
            set
            {
                comboBox1.SelectedIndex = value == Utils.Endianness.Little ? 0 : 1;
            }
        }

        #endregion
    }
}
