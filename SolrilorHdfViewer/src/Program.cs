using System;
using System.Windows.Forms;

namespace Solrilor.HdfFiles.Viewer
{
    /// <summary>
    /// Example start of 059's HDF viewer: <c>HdfViewer file.tpc5</c> shows the file given as a tree
    /// with the properties of the selected item.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            HdfViewer viewer = new HdfViewer();
            viewer.SetFile(args[0]);
            Application.Run(viewer);
        }
    }
}
