using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace Solrilor.Utils
{
	/// <summary>
	/// Helpers for controls: design-time test, double buffering, placing popups on the screen.
	/// </summary>
	public static class ControlHelper
	{
		/// <summary>
		/// True while the code runs inside the Visual Studio designer.
		/// </summary>
		public static bool DesignTime
		{
			get
			{
				return LicenseManager.UsageMode == LicenseUsageMode.Designtime ||
					Process.GetCurrentProcess().ProcessName.Equals("devenv", System.StringComparison.OrdinalIgnoreCase);
			}
		}

		/// <summary>
		/// Turns on the protected DoubleBuffered property of any control.
		/// </summary>
		public static void SetDoubleBuffered(Control control)
		{
			typeof(Control).GetProperty("DoubleBuffered", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(control, true, null);
		}

		/// <summary>
		/// Keeps a popup that is shown at position (screen coordinates, below the item spanning
		/// screenTop..screenBottom) on the screen: it goes above the item when there is no room
		/// below, and left when there is no room on the right.
		/// </summary>
		public static Point AdaptPosition(int screenTop, int screenBottom, Control window, Point position)
		{
			Rectangle area = Screen.FromPoint(position).WorkingArea;
			if (position.Y + window.Height > area.Bottom && screenTop - window.Height >= area.Top)
				position.Y = screenTop - window.Height;
			if (position.X + window.Width > area.Right)
				position.X = System.Math.Max(area.Left, area.Right - window.Width);
			return position;
		}
	}
}
