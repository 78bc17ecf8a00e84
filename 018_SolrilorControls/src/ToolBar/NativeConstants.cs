namespace Solrilor.Controls.ToolBar
{
	/// <summary>
	/// Contains wrapper for some Win32 API constants, necessary for the advance ToolStrip features.
	/// </summary>
    internal sealed class NativeConstants
    {
		private NativeConstants()
		{
		}

		// ToolStripEx related

		/// <summary>
		/// Application should return MA_NOACTIVATE or MA_NOACTIVATEANDEAT 
		/// to prevent the window from being activated when u click or hover mouse over a toolbar button
		/// </summary>
		internal const uint WM_MOUSEACTIVATE = 0x0021;

		/// <summary>
		/// Activates the window, and does not discard the mouse message. 
		/// </summary>
		internal const uint MA_ACTIVATE  = 1;

		/// <summary>
		/// Activates the window, and discards the mouse message. 
		/// </summary>
		internal const uint MA_ACTIVATEANDEAT = 2;

		/// <summary>
		/// Does not activate the window, and does not discard the mouse message.
		/// </summary>
		internal const uint MA_NOACTIVATE = 3;

		/// <summary>
		/// Does not activate the window, but discards the mouse message.
		/// </summary>
		internal const uint MA_NOACTIVATEANDEAT = 4;
    }
}
