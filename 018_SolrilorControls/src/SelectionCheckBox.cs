/*
 * A checkbox bound to one CheckedItem that turns mouse and keyboard input into selection changes
 * through delegates its panel supplies, so selection across the list is changed by the panel.
 * Selection shows as an azure background, and focus or hover as a blue border.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Solrilor.Controls
{
	internal class SelectionCheckBox : CheckBox
	{
		private CheckedItem _item;

        public new event MouseEventHandler MouseClick;
        public new event MouseEventHandler MouseDown;
        public new event MouseEventHandler MouseHover;
        public new event EventHandler Click;

		private BlockListView _view;
		private SelectAll _selectAll;
		private UnselectAllBut _unselectAll;
		private ShiftSelect _shiftSelect;

		private int _selectedHeight = 40;

		public int SelectedHeight
		{
			get { return _selectedHeight; }
			set { _selectedHeight = value; }
		}

		private Copy _copy;

		private ButtonUp buttonUp;
		private ButtonDown buttonDown;

		public SelectionCheckBox(BlockListView view, CheckedItem item , SelectAll selectAll, UnselectAllBut unselectAll, ShiftSelect shiftSelect, Copy copy, ButtonUp up, ButtonDown down)
			: base()
		{
			_view = view;
			_item = item;
			CheckAlign = ContentAlignment.MiddleLeft;
			TextAlign = ContentAlignment.MiddleLeft;
			this.Text = item.ToString();
			_selectAll = selectAll;
			_unselectAll = unselectAll;
			_shiftSelect = shiftSelect;
			buttonUp = up;
			buttonDown = down;
			_copy = copy;
		}

		/// <summary>
		/// base.OnClick runs first, so the checkbox toggles its own Checked state before selection
		/// is handled. Ctrl copies and stops; Shift selects a range. A plain click makes an
		/// unselected item the only selection, or clears all selection when the item was already
		/// selected.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			if (ModifierKeys == Keys.Control)
			{
				_copy();
				return;
			}
			CheckedItem item = Item;

			if (ModifierKeys != Keys.Shift)
			{
				if (item.IsSelected == false)
				{
					_unselectAll(item);
					item.IsSelected = true;
				}
				else
				{
					_unselectAll(item);
				}
			}
			else
			{
				_shiftSelect(item);
			}
		}

		/// <summary>
		/// Up and Down run the panel's callbacks and return false, leaving the key to the form's
		/// focus navigation. Ctrl+A, and Space on an unfocused box, are claimed as input.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			
			if (keyData == Keys.Down)
			{
				buttonDown(_item);
				return false;
			}
			if (keyData == Keys.Up)
			{
				buttonUp(_item);
				return false;
			}
			if (keyData == (Keys.Control | Keys.A))
			{
				_selectAll();
				return true;
			}
			if ((this.Focused == false) && (keyData == Keys.Space))
			{
				this.Focus();
				this.PerformClick();
				return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
			{
				// Turns an Enter key release into a carriage-return key press, which OnKeyPress
				// converts into a click.
				OnKeyPress(new KeyPressEventArgs((char)13));
			}
			base.OnKeyUp(e);
		}



		/// <summary>
		/// Enter clicks the box.
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			if (e.KeyChar == (char)13)
			{
				this.PerformClick();
			}
			base.OnKeyPress(e);
		}

		protected override void OnEnter(EventArgs e)
		{
			// Focus arriving by any route selects this item alone, unless it is already selected.
			if (!_item.IsSelected)
			{
				_unselectAll(_item);
				_item.IsSelected = true;
			}
			base.OnEnter(e);
		}

		protected override void OnPaint(PaintEventArgs pevent)
		{
			CheckedItem item = Item;
			if (item.IsSelected)
				BackColor = Color.Azure;
			else
				BackColor = Color.White;
			TextAlign = ContentAlignment.MiddleLeft;

			if (this.Focused || this.MouseOverControl() == true)
			{
				Color color = Color.FromArgb(84, 101, 145);
				Pen pen = new Pen(color, 1);
				pevent.Graphics.DrawRectangle(pen, new Rectangle(0, 0, (int)(this.Width - pen.Width), (int)(this.Height - pen.Width)));
			}
			base.OnPaint(pevent);
		}

		protected override void OnMouseDown(MouseEventArgs mevent)
		{
			if (MouseHover != null) { MouseHover(this, mevent); }
			base.OnMouseDown(mevent);
		}

		protected override void OnMouseHover(EventArgs e)
		{
			base.OnMouseHover(e);
		}

		public CheckedItem Item
		{
			get
			{
				return _item;
			}
			set
			{
				_item = value;
			}
		}
	}
}
