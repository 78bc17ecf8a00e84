// Stand-in for Ookii.Dialogs.WinForms.VistaFolderBrowserDialog: the folder browser shown by the
// file import/export controls and the new-experiment dialog, here handed on to WinForms'
// FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace Ookii.Dialogs.WinForms
{
    /// <summary>
    /// Lets the user pick a folder. A common dialog, so callers may pass it wherever a
    /// <see cref="CommonDialog"/> is expected.
    /// </summary>
    public class VistaFolderBrowserDialog : CommonDialog
    {
        /// <summary>The chosen folder; on show, the folder the browser opens in.</summary>
        public string SelectedPath { get; set; } = string.Empty;

        public override void Reset()
        {
            SelectedPath = string.Empty;
        }

        protected override bool RunDialog(IntPtr hwndOwner)
        {
            using (var dialog = new FolderBrowserDialog())
            {
                // A trailing separator asks to open inside the folder; the plain dialog wants the
                // folder itself.
                string start = SelectedPath ?? string.Empty;
                if (start.Length > 1 && (start.EndsWith("\\") || start.EndsWith("/")))
                    start = start.Substring(0, start.Length - 1);
                dialog.SelectedPath = start;
                dialog.ShowNewFolderButton = true;

                Control owner = Control.FromHandle(hwndOwner);
                DialogResult result = owner != null ? dialog.ShowDialog(owner) : dialog.ShowDialog();
                if (result != DialogResult.OK)
                    return false;
                SelectedPath = dialog.SelectedPath;
                return true;
            }
        }
    }
}
