using System;
using System.Windows.Forms;

namespace Solrilor.Controls.ToolBar
{
	/// <summary>
	/// Subclass of ToolStrip; its behavior is mostly identical.
	/// This specific subclass allows to specify the "click-through" behavior of the
	/// the ToolStrip: you can make it pass-through the first mouse click when its window
	/// is activated. This means that if you activate the window with a single mouse click in
	/// the ToolStrip, this click will cause the ToolStrip to execute its command.
	/// 
	/// This behavior is not enabled by default by ToolStrip; instead, the first click will have
	/// the ToolStrip host window activate but the click will not be registered as a click in
	/// the client area.
	/// 
	/// Beware that this "click-through" behavior will cause problems if this ToolStrip is hosted
	/// by a window supporting drag'n'drop: if the window is not activated and a click+drag is performed
	/// in the ToolStrip, the resulting drag'n'drop behavior may be unexpected since the first click
	/// will not be registered by the ToolStrip: only the window will be activated, and the drag'n'drop
	/// will operate on the window content as if not activated. Only the drag end will be registered by
	/// the ToolStrip.
	/// </summary>
    public class ToolStripEx : ToolStrip
    {
		/// <summary>
		/// When true, the click that activates the window also reaches the toolbar items.
		/// </summary>
		public bool ClickThrough { get => _ClickThrough; set => _ClickThrough = value; }

        private bool _ClickThrough;

        protected override void WndProc(ref Message m)
        {
            // Runs after the default handling, so this can only overwrite the result ToolStrip has
            // already chosen.
            base.WndProc(ref m);

            // Handle the WM_MOUSEACTIVATE Message to control the click-through behavior
            if (_ClickThrough && m.Msg == NativeConstants.WM_MOUSEACTIVATE && m.Result.ToInt32() == NativeConstants.MA_ACTIVATEANDEAT)
            {
                // activate the window, but don't swallow message
                m.Result = (IntPtr)NativeConstants.MA_ACTIVATE;
            }
        }
    }      
}
