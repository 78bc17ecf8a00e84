namespace Solrilor.Controls
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;

	/// <summary>
	/// Borderless form that closes or hides itself on Escape or when it loses activation, unless
	/// the mouse is over one of its own or ignored controls or a new visible form has opened.
	/// </summary>
	public class PopupHolder : Form
	{
		bool _windowClosedOrInvisible;
		/// <summary>
		/// Number of visible forms when the holder was last shown or activated; -1 until then.
		/// </summary>
		int _countForms = -1;
		private System.ComponentModel.IContainer components;
		private List<Control> _ignoreControls = new List<Control>();

		public PopupHolder()
		{
			this.InitializeComponent();

			this.FormBorderStyle = FormBorderStyle.None;
			KeyPreview = true;
			this.LostFocus += new EventHandler(ControlPopup_LostFocus);
			this.KeyUp += new KeyEventHandler(ControlPopupHolder_KeyUp);
			this.ControlAdded += new ControlEventHandler(PopupHolder_ControlAdded);
			Shown += new EventHandler(PopupHolder_Shown);
			VisibleChanged += new EventHandler(PopupHolder_VisibleChanged);
			Activated += new EventHandler(PopupHolder_Activated);
			Deactivate += new EventHandler(PopupHolder_Deactivate);
		}

		public int TitleBarHeight
		{
			get
			{
				// Distance from the window's top edge to its client area; zero with the borderless
				// style set in the constructor.
				return RectangleToScreen(ClientRectangle).Top - Top;
			}
		}

		bool _hideWindowOnFocusLost;
		public bool HideWindowOnFocusLost
		{
			get { return _hideWindowOnFocusLost; }
			set { _hideWindowOnFocusLost = value; }
		}

		bool _manuallyHideWindow;
		public bool ManuallyHideWindow
		{
			get { return _manuallyHideWindow; }
			set { _manuallyHideWindow = value; }
		}

		public List<Control> IgnoreControls
		{
			get { return _ignoreControls; }
		}

		public event EventHandler PopupHolderClosing;

		protected void RaisePopupHolderClosingEvent()
		{
			EventHandler eh = PopupHolderClosing;

			if (eh != null)
				eh(this, EventArgs.Empty);
		}

		bool _keyPressed;

		void PopupHolder_Shown(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Hiding does nothing here; only becoming visible resets the close state.
		/// </summary>
		void PopupHolder_VisibleChanged(object sender, EventArgs e)
		{
			if (Visible)
				WindowShown();
		}

		void WindowShown()
		{
			_windowClosedOrInvisible = false;
			// A later Deactivate compares against this count, so a dialog opened from the popup
			// (count rises) does not close it.
			_countForms = CountForms;
		}

		void PopupHolder_ControlAdded(object sender, ControlEventArgs e)
		{
			RegisterControl(e.Control);
		}

		void control_KeyDown(object sender, KeyEventArgs e)
		{
			_keyPressed = true;
		}

		/// <summary>
		/// Bound to the form and every registered child, so Escape closes from whichever control
		/// has focus.
		/// </summary>
		void ControlPopupHolder_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
				ClosePopup(true);
		}

		void MouseHook_MouseUp(object sender, EventArgs e)
		{
			ClosePopup(false);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
		}

		void ControlPopup_LostFocus(object sender, EventArgs e)
		{
		}
		
		void PopupHolder_Activated(object sender, EventArgs e)
		{
			WindowShown();
		}

		void PopupHolder_Deactivate(object sender, EventArgs e)
		{
			// A key pressed since the last close attempt makes this a forced close, skipping the
			// mouse-position checks.
			ClosePopup(_keyPressed);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnregisterControl(this);
				LostFocus -= new EventHandler(ControlPopup_LostFocus);
				KeyUp -= new KeyEventHandler(ControlPopupHolder_KeyUp);
				ControlAdded -= new ControlEventHandler(PopupHolder_ControlAdded);
				Shown -= new EventHandler(PopupHolder_Shown);
				VisibleChanged -= new EventHandler(PopupHolder_VisibleChanged);
				Activated -= new EventHandler(PopupHolder_Activated);
				Deactivate -= new EventHandler(PopupHolder_Deactivate);
			}
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Recursive: hooks the control and all existing descendants, and ControlAdded hooks any
		/// added later, so the whole tree raises key events.
		/// </summary>
		void RegisterControl(Control control)
		{
			control.KeyDown += new KeyEventHandler(control_KeyDown);
			control.KeyUp += new KeyEventHandler(ControlPopupHolder_KeyUp);
			control.GotFocus += new EventHandler(control_GotFocus);
			control.LostFocus += new EventHandler(ControlPopup_LostFocus);
			control.ControlAdded += new ControlEventHandler(PopupHolder_ControlAdded);

			foreach (Control c in control.Controls)
			{
				RegisterControl(c);
			}
		}

		void control_GotFocus(object sender, EventArgs e)
		{
		}

		void UnregisterControl(Control control)
		{
			control.KeyDown -= new KeyEventHandler(control_KeyDown);
			control.KeyUp -= new KeyEventHandler(ControlPopupHolder_KeyUp);
			control.GotFocus -= new EventHandler(control_GotFocus);
			control.LostFocus -= new EventHandler(ControlPopup_LostFocus);
			control.ControlAdded -= new ControlEventHandler(PopupHolder_ControlAdded);

			foreach (Control c in control.Controls)
			{
				UnregisterControl(c);
			}
		}

		bool ContainsControl(Control.ControlCollection collection, Control control)
		{
			foreach (Control c in collection)
			{
				if (c.Equals(control))
					return true;

				bool b = ContainsControl(c.Controls, control);

				if (b)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Matches the list entries and all their descendants, not only the entries themselves.
		/// </summary>
		bool ContainsControl(List<Control> list, Control control)
		{
			foreach (Control c in list)
			{
				if (c.Equals(control))
					return true;

				bool b = ContainsControl(c.Controls, control);

				if (b)
					return true;
			}

			return false;
		}

		bool ContainsForm(Control control)
		{
			if (control == this)
				return true;

			Form form = control as Form;
			if (form != null)
				return form.ParentForm == this;

			return false;
		}

		bool MouseClickOnForm()
		{
			Point mousePos = System.Windows.Forms.Cursor.Position;
			mousePos = PointToClient(mousePos);
			Control control = GetChildAtPoint(mousePos);
			return control != null;
		}

		/// <summary>
		/// Only direct children at the cursor are found; if none, the ignore list is tried, and the
		/// first hit wins.
		/// </summary>
		Control GetMouseControl()
		{
			Point mousePos = System.Windows.Forms.Cursor.Position;
			Point mousePosClient = PointToClient(mousePos);

			Control control = GetChildAtPoint(mousePosClient);

			if (control == null)
			{
				foreach (Control c in IgnoreControls)
				{
					mousePosClient = c.PointToClient(mousePos);
					control = c.GetChildAtPoint(mousePosClient);

					if (control != null)
						break;
				}
			}
			return control;
		}

		protected void ClosePopup(bool forceExit)
		{
			// Reset first, so a stale key press cannot force the next close even when this call
			// returns early.
			_keyPressed = false;

			if (ManuallyHideWindow)
				return;

			if (_windowClosedOrInvisible)
				return;

			if (IsDisposed)
				return;

			if (HideWindowOnFocusLost && !Visible)
				return;

			Control control = GetMouseControl();

			if (!forceExit)
			{
				if (ContainsControl(Controls, control))
					return;

				if (ContainsControl(IgnoreControls, control))
					return;

				if (MouseClickOnForm()) //click on form, dont close the window
					return;

				// More visible forms than at activation means focus moved to a newly opened
				// window, so the popup stays.
				if (_countForms < CountForms)
				{
					return;
				}
			}

			// Hidden rather than closed, so the instance can be shown again; listeners are told
			// before it disappears.
			if (HideWindowOnFocusLost)
			{
				RaisePopupHolderClosingEvent();
				Visible = false;
				return;
			}

			// Handlers are detached before Close so events raised while closing do not re-enter
			// ClosePopup.
			LostFocus -= new EventHandler(this.ControlPopup_LostFocus);
			UnregisterControl(this);
			RaisePopupHolderClosingEvent();
			Close();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Text = "ControlPopupHolder";
		}

		/// <summary>
		/// Counts only visible open forms; hidden ones are ignored.
		/// </summary>
		public int CountForms
		{
			get
			{
				int count = 0;

				for (int i = 0; i < Application.OpenForms.Count; i++)
				{
					if (Application.OpenForms[i].Visible)
						count++;
				}
				return count;
			}
		}
	}
}
