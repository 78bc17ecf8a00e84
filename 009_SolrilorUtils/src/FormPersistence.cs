/*
 * Saves and restores a form's window position and state. GetFormPlacement reads a WINDOWPLACEMENT
 * through user32 on Windows, or builds one from the form's bounds and state elsewhere.
 * SetFormPlacement pulls the stored normal rectangle back onto a screen's working area before
 * applying it. The WindowPlacement class wraps the struct so that a missing placement can be
 * passed as null and skipped.
 */
using Solrilor.Utils.Miscellaneous;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Solrilor.Utils
{
    public class WindowPlacement
    {
        public WINDOWPLACEMENT windowPlacement;
    }

    public class FormPersistence
    {
        [DllImport("User32.dll", SetLastError = true)]
        static extern int SetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        [DllImport("User32.dll", SetLastError = true)]
        static extern int GetWindowPlacement(IntPtr hWnd, ref WINDOWPLACEMENT lpwndpl);

        /// <summary>
        /// user32 exists only on Windows; elsewhere (Mono) the placement is taken from and given to
        /// the form itself.
        /// </summary>
        static readonly bool HasUser32 = Environment.OSVersion.Platform == PlatformID.Win32NT;

        public static WindowPlacement GetFormPlacement(Form form)
        {
            WindowPlacement placement = new WindowPlacement();
            placement.windowPlacement = new WINDOWPLACEMENT();
            // The length field must hold the struct size before GetWindowPlacement is called.
            placement.windowPlacement.length = (uint)Marshal.SizeOf(placement.windowPlacement);
            if (!HasUser32)
            {
                Rectangle normal = form.WindowState == FormWindowState.Normal ? form.Bounds : form.RestoreBounds;
                // These values follow the Win32 show commands: 3 for maximized, 2 for minimized
                // and 1 for normal.
                placement.windowPlacement.showCmd = form.WindowState == FormWindowState.Maximized ? 3u : form.WindowState == FormWindowState.Minimized ? 2u : 1u;
                placement.windowPlacement.rcNormalPosition = new RECT { left = normal.Left, top = normal.Top, right = normal.Right, bottom = normal.Bottom };
                return placement;
            }

            // A zero return signals failure, and SetLastError on the import keeps the error code
            // for GetLastWin32Error.
            if (GetWindowPlacement(form.Handle, ref placement.windowPlacement) == 0)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }

            return placement;
        }

        public static void SetFormPlacement(Form form, WindowPlacement windowPlacement)
        {
            if (windowPlacement == null)
            {
                return;
            }

            WINDOWPLACEMENT wp = windowPlacement.windowPlacement;
            Rectangle rect = new Rectangle(
                wp.rcNormalPosition.left,
                wp.rcNormalPosition.top,
                wp.rcNormalPosition.right - wp.rcNormalPosition.left,
                wp.rcNormalPosition.bottom - wp.rcNormalPosition.top);
            // The working area comes from the screen that holds the largest part of the saved
            // rectangle.
            Rectangle workingArea = Screen.GetWorkingArea(rect);

            int top = rect.Top;
            int left = rect.Left;
            // The clamps keep the window reachable: top stays between the area's top and 40 pixels
            // above its bottom, at least 80 pixels of the window stay right of the left edge, and
            // the left edge stays 60 pixels inside the right edge. For a 0..1920 by 0..1040 area
            // and a window at (2000, 1100), top becomes 1000 and left becomes 1860.
            if (top < workingArea.Top)
            {
                top = workingArea.Top;
            }
            if (top + 40 > workingArea.Bottom)
            {
                top = workingArea.Bottom - 40;
            }
            if (rect.Right - 80 < workingArea.Left)
            {
                left = workingArea.Left - rect.Width + 80;
            }
            if (left + 60 > workingArea.Right)
            {
                left = workingArea.Right - 60;
            }

            // Only the location is moved; the saved width and height are kept.
            rect.Location = new Point(left, top);
            wp.rcNormalPosition.left = rect.Left;
            wp.rcNormalPosition.top = rect.Top;
            wp.rcNormalPosition.right = rect.Right;
            wp.rcNormalPosition.bottom = rect.Bottom;
            form.WindowState = FormWindowState.Normal;
            wp.length = (uint)Marshal.SizeOf(wp);
            if (!HasUser32)
            {
                form.Bounds = rect;
                // Outside Windows only the maximized state is restored, so a minimized placement
                // comes back as a normal window.
                form.WindowState = wp.showCmd == 3 ? FormWindowState.Maximized : FormWindowState.Normal;
                return;
            }

            if (SetWindowPlacement(form.Handle, ref wp) == 0)
            {
                throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }
    }
}
