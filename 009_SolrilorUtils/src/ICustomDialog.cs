using System.Windows.Forms;

namespace Solrilor.Utils
{
    /// <summary>
    /// A dialog of the program's own that picks a file or folder in a start folder, shown by
    /// FileHelper.ShowDialog like the system file dialogs.
    /// </summary>
    public interface ICustomDialog
    {
        /// <summary>The folder the dialog starts in; after OK the folder chosen.</summary>
        string InitialDirectory { get; set; }

        DialogResult ShowDialog(IWin32Window window);

        DialogResult ShowDialog();
    }
}
