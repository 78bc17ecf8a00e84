namespace Solrilor.Controls
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Borderless top-level popup that stays unactivated and closes on an outside click, on losing
	/// application activation, or on ClosePopup. While shown it is registered as an
	/// application-wide message filter.
	/// </summary>
	public class PopupControl : System.Windows.Forms.Control, System.Windows.Forms.IMessageFilter
	{
		const int WS_POPUP = unchecked((int)0x80000000); //In Visual Basic.NET, the value of this constant is determined by evaluating the following expression: -2147483648
		const int WS_EX_TOPMOST = 0x00000008;
		const int WS_EX_TOOLWINDOW = 0x00000080;

		const int MA_NOACTIVATE = 0x0003;

		const int WM_MOUSEACTIVATE = 0x0021;
		const int WM_ACTIVATEAPP = 0x001C;
		const int WM_NCACTIVATE = 0x0086;
		const int WM_LBUTTONDOWN = 0x0201;
		const int WM_RBUTTONDOWN = 0x0204;
		const int WM_MBUTTONDOWN = 0x0207;
		const int WM_NCLBUTTONDOWN = 0x00A1;
		const int WM_NCRBUTTONDOWN = 0x00A4;
		const int WM_NCMBUTTONDOWN = 0x00A7;

		const int MOUSEEVENTF_MOVE = 0x0001; 
		const int MOUSEEVENTF_LEFTDOWN = 0x0002;
		const int MOUSEEVENTF_LEFTUP = 0x0004;
		const int MOUSEEVENTF_ABSOLUTE = 0x8000; 
		Form activeForm;
  
		//We need to handle the Windows messages so we must use SendMessage, a WinAPI function.
		[DllImport("user32", CharSet=CharSet.Auto)]
		static extern int SendMessage(IntPtr handle, int msg, int wParam, IntPtr lParam);

		[DllImport("user32")]
		static extern void mouse_event(uint dwFlags, uint dx, uint dy, uint dwData, IntPtr dwExtraInfo);

		public void ShowPopup()
		{
			// Captured before Show so the caller's form can be kept looking active and reactivated
			// on cancel; null when no form of this application is active.
			activeForm = System.Windows.Forms.Form.ActiveForm;
			// The filter must be added before showing, or the first outside click could reach
			// another control instead of cancelling.
			Application.AddMessageFilter(this);
			Show();
		}

		public void CancelPopup()
		{
			// Removing the filter first keeps clicks during hiding from calling CancelPopup again.
			Application.RemoveMessageFilter(this);
			Hide();
			if(activeForm != null)
			{
				activeForm.Activate();
				// Cleared so a second cancel does not reactivate a form the user has since left.
				activeForm = null;
			}
		}

		/// <summary>
		/// Unlike CancelPopup, this also raises PopupClosed, so only explicit closing notifies
		/// listeners.
		/// </summary>
		public void ClosePopup()
		{
			CancelPopup();
			if(PopupClosed != null)
			{
				PopupClosed(this, new PopupClosedEventArgs(this));
			}
		}

		public event PopupClosedEventHandler PopupClosed;


		protected override CreateParams CreateParams
		{
			get
			{
				// Built from scratch rather than from base.CreateParams, so no child or caption
				// styles carry over; without a parent the window floats over any form.
				CreateParams cParams = new CreateParams();
				cParams.X = this.Location.X;
				cParams.Y = this.Location.Y;
				cParams.Height = this.Size.Height;
				cParams.Width = this.Size.Width;
				cParams.Parent = System.IntPtr.Zero;
				cParams.Style = WS_POPUP;
				cParams.ExStyle = WS_EX_TOOLWINDOW | WS_EX_TOPMOST;
				return cParams;
			}
		}
  
		protected override void WndProc(ref Message m)
		{
			//Clicking the popup must not activate it.
			if(m.Msg == WM_MOUSEACTIVATE)
			{
				// Without this the popup takes activation on every click and the owner form's
				// title bar greys out.
				m.Result = (System.IntPtr) MA_NOACTIVATE;
				return;
			}

			base.WndProc(ref m);

			//Another treatment so the active window won't display its title bar infront of the handling time.
			if(m.Msg == WM_NCACTIVATE && (int)m.WParam == 1 && activeForm != null)
			{
				// Repaints the remembered form's caption as active, keeping the popup visually
				// part of it.
				SendMessage(activeForm.Handle, WM_NCACTIVATE, 1, IntPtr.Zero);
			}

			// A wParam of zero means this application is losing activation to another one.
			if(m.Msg == WM_ACTIVATEAPP && (int)m.WParam == 0)
			{
				CancelPopup();
			}
		}

		public bool PreFilterMessage(ref Message m)
		{
			switch(m.Msg)
			{
				//A click outside the popup cancels it and is filtered out.
				case WM_NCLBUTTONDOWN:
				case WM_NCRBUTTONDOWN:
				case WM_NCMBUTTONDOWN:
				case WM_LBUTTONDOWN:
				case WM_RBUTTONDOWN:
				case WM_MBUTTONDOWN:
					Point mousePos = System.Windows.Forms.Cursor.Position;
					// Cursor position and Bounds are compared directly; this holds only while the
					// popup has no parent, so Bounds are screen coordinates.
					if(!this.Bounds.Contains(mousePos))
					{
						CancelPopup();
						// Returning true swallows the click, so the outside click that closes the
						// popup never reaches the control beneath.
						return true;
					}
					break;
			}
			return false;
		}

		/// <summary>
		/// With MOUSEEVENTF_ABSOLUTE, x and y are normalized 0..65535 across the primary screen,
		/// not pixels; 32768,32768 is about the screen centre.
		/// </summary>
		public void SimulateMouseUp(int x, int y)
		{
			mouse_event(MOUSEEVENTF_LEFTUP | MOUSEEVENTF_ABSOLUTE, 
				(uint)x,
				(uint)y,
				0,
				(IntPtr)0);
		}

		public void SimulateMouseDown(int x, int y)
		{
			mouse_event(MOUSEEVENTF_LEFTDOWN | MOUSEEVENTF_ABSOLUTE, 
				(uint)x,
				(uint)y,
				0,
				(IntPtr)0);
		}

		public void SimulateMouseMove(int x, int y)
		{
			mouse_event(MOUSEEVENTF_MOVE | MOUSEEVENTF_ABSOLUTE, 
				(uint)x,
				(uint)y,
				0,
				(IntPtr)0);
		}
	}

	public class PopupClosedEventArgs : System.EventArgs
	{
		PopupControl popup;

		public PopupControl Popup
		{
			get
			{
				return popup;
			}
		}

		public PopupClosedEventArgs(PopupControl popup)
		{
			this.popup = popup;
		}
	}
}
