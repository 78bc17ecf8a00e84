using System;
using System.Windows.Forms;

namespace Solrilor.Remoting.VBExample
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
