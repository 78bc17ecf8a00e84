using System.Windows.Forms;

namespace Solrilor.Utils.Win32.Dialog
{
    /// <summary>
    /// The application's common dialogs (print, file ...), as MsgBox is its message box: shows the
    /// dialog given.
    /// </summary>
    public static class DlgBox
    {
        public static DialogResult ShowDialog(CommonDialog dialog)
        {
            return dialog.ShowDialog();
        }
    }
}
