using System;
using System.Windows.Forms;

namespace Solrilor.Utils.Win32.Dialog
{
    /// <summary>
    /// The application's message box: shows MessageBox with the same arguments.
    /// </summary>
    public static class MsgBox
    {
        public static DialogResult Show(string text)
        {
            return MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons)
        {
            return MessageBox.Show(text, caption, buttons);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        /// <summary>
        /// Shows the exception's message as an error.
        /// </summary>
        public static DialogResult Show(Exception exception)
        {
            return MessageBox.Show(exception.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
