/*
 * Modal dialog that shows a checkable list of channel names and reports which ones the user
 * ticked. The caller fills the list through Channels, shows the dialog, and on OK reads
 * CheckedChannels. CheckedChannels returns positions in the list rather than names, so the caller
 * maps them back to the list it supplied. The mark all, none and invert buttons only change check
 * states. OK and Cancel just set DialogResult, which closes the modal form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Solrilor.Plots
{
    public partial class RemoveMultiWaveformsDialog : Form
    {
        public RemoveMultiWaveformsDialog()
        {
            InitializeComponent();
        }

        public List<string> Channels
        {
            set
            {
                // Clearing first replaces the designer's sample items and any earlier channels, so
                // indices restart at 0 for the new list.
                checkListChannels.Items.Clear();
                checkListChannels.Items.AddRange(value.ToArray());
            }
        }

        public List<int> CheckedChannels
        {
            get
            {
                // Indices come out in ascending order; with nothing checked the result is an empty
                // list.
                List<int> ret = new List<int>();
                for (int i = 0; i < checkListChannels.Items.Count; i++)
                {
                    if (checkListChannels.GetItemChecked(i))
                    {
                        ret.Add(i);
                    }
                }

                return ret;
            }
        }

        private void btnMarkAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkListChannels.Items.Count; i++)
            {
                checkListChannels.SetItemChecked(i, true);
            }
        }

        private void btnMarkNone_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkListChannels.Items.Count; i++)
            {
                checkListChannels.SetItemChecked(i, false);
            }
        }

        private void btnInvertMarks_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < checkListChannels.Items.Count; i++)
            {
                if (checkListChannels.GetItemChecked(i))
                {
                    checkListChannels.SetItemChecked(i, false);
                }
                else
                {
                    checkListChannels.SetItemChecked(i, true);
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
