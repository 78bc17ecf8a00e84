using System;
using System.Windows.Forms;

namespace Solrilor.SGA2
{
    /// <summary>
    /// Standalone start of the SGA2 configuration (the same form the add-in docks into its host).
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
