using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Solrilor.Utils.Win32
{
    /// <summary>
    /// user32.dll functions (Windows only).
    /// </summary>
    internal static class USER32
    {
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);
    }
}
