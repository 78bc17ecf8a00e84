/*
 * Computes one rectangle enclosing the working areas of all connected screens. Seeding the bounds
 * with the primary screen's working area means the loop can only widen them.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Utils.Win32
{
    /// <summary>Provides static helper members for the desktop screens.</summary>
    public sealed class API
    {
        /// <summary>Private constructor to prevent instantiation.</summary>
        private API() { }

        public static Rectangle TrueScreenRect
        {
            get
            {
                Rectangle boundaries = Screen.PrimaryScreen.WorkingArea;

                int left = boundaries.Left;
                int top = boundaries.Top;
                int right = boundaries.Right;
                int bottom = boundaries.Bottom;

                foreach (Screen screen in Screen.AllScreens)
                {
                    left = Math.Min(left, screen.WorkingArea.Left);
                    right = Math.Max(right, screen.WorkingArea.Right);
                    top = Math.Min(top, screen.WorkingArea.Top);
                    bottom = Math.Max(bottom, screen.WorkingArea.Bottom);
                }
                // Size comes from the outer edges, so gaps between monitors are included. For
                // example, screens spanning x from -1920 to 1920 give left -1920 and width 3840.
                return new Rectangle(left, top, right - left, bottom - top);
            }
        }
    }
}
