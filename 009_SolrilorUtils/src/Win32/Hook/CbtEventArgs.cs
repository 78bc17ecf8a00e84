/*
 * Wraps the two raw parameters of a CBT hook callback, reading the window class name of the wParam
 * handle on construction to set IsDialog.
 */
using System;
using System.Text;

namespace Solrilor.Utils.Win32.Hook
{
    public class CbtEventArgs : EventArgs
    {
        internal CbtEventArgs(IntPtr wParam, IntPtr lParam)
        {
            this.wParam = wParam;
            this.lParam = lParam;

            StringBuilder sb = new StringBuilder();
            sb.Capacity = 256;

            // Names longer than the 256-character buffer come back truncated.
            USER32.GetClassName(wParam, sb, 256);
            className = sb.ToString();

            IsDialog = className == "#32770";
        }

        public bool IsDialog;
        public string className;
        public IntPtr wParam;
        public IntPtr lParam;
    }
}
