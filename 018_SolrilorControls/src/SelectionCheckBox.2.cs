namespace Solrilor.Controls
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;
	using System.ComponentModel;

	/// <summary>
	/// List row checkbox: the left part toggles the check, the rest selects the row. Check and
	/// selection are kept in sync with a CheckedItem, and keyboard shortcuts are sent to view
	/// callbacks.
	/// </summary>
	public class SelectionCheckBox : System.Windows.Forms.CheckBox
	{
		private CheckedItem _item;
		private UnselectAllBut _unselect;
		private SelectAll _selectAll;
		private ShiftSelect _shiftSelect;
		private Copy _copy;
		private ButtonUp _buttonUp;
		private ButtonDown _buttonDown;
		private BlockListView _view;
		private System.ComponentModel.IContainer components;

		public CheckedItem Item
		{
			get { return _item; }
		}

		public SelectionCheckBox()
		{
		}

		public SelectionCheckBox(BlockListView view, CheckedItem item, SelectAll selectAll, UnselectAllBut unselect, ShiftSelect shiftSelect, Copy copy, ButtonUp buttonUp, ButtonDown buttonDown)
		{
			InitializeComponent();

			Initialize(view, item, selectAll, unselect, shiftSelect, copy, buttonUp, buttonDown);
		}

		/// <summary>
		/// Item must not be null; it is dereferenced here and again in Dispose. Calling this twice
		/// subscribes every handler twice.
		/// </summary>
		public void Initialize(BlockListView view, CheckedItem item, SelectAll selectAll, UnselectAllBut unselect, ShiftSelect shiftSelect, Copy copy, ButtonUp buttonUp, ButtonDown buttonDown)
		{
			_view = view; 
			_unselect = unselect;
			_selectAll = selectAll;
			_shiftSelect = shiftSelect;
			_copy = copy;
			_buttonUp = buttonUp;
			_buttonDown = buttonDown;
			_item = item;
			_item.SelectionChanged += new EventHandler(_item_SelectionChanged);
			_item.CheckedChanged += new EventHandler(_item_CheckedChanged);
			this.CheckedChanged += new EventHandler(SelectionCheckBox_CheckedChanged);
			this.KeyDown += new KeyEventHandler(SelectionCheckBox_KeyDown);

			SetSelection();
		}

		/// <summary>
		/// Space is handled on KeyDown; letting the base see the KeyUp would toggle the check a
		/// second time.
		/// </summary>
		protected override void OnKeyUp(KeyEventArgs kevent)
		{
			if(kevent.KeyCode != Keys.Space)
				base.OnKeyUp( kevent);
		}

		private void SelectionCheckBox_KeyDown(object sender, KeyEventArgs e)
		{
			// Exact comparison: Ctrl+Shift+C or Ctrl+Shift+A does not match.
			if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.C)
			{
				_copy();
				return;
			}

			if (Control.ModifierKeys == Keys.Control && e.KeyCode == Keys.A)
			{
				_selectAll();
				return;
			}

			if (e.KeyCode == Keys.Space)
			{
				Checked = !Checked;
				return;
			}

			if (e.KeyCode == Keys.Up)
			{
				_buttonUp(_item);
				return;
			}

			if (e.KeyCode == Keys.Down)
			{
				_buttonDown(_item);
				return;
			}
		}

		private void _item_CheckedChanged(object sender, EventArgs e)
		{
			// The indeterminate state is shown as unchecked. Setting Checked raises
			// CheckedChanged, which writes the state back to the item.
			Checked = _item.CheckedState == CheckState.Checked;
			_view.RaiseVisibleItemCheckedEvent(_item);
		}

		private void SelectionCheckBox_KeyUp(object sender, KeyEventArgs e)
		{


		}

		private void _item_SelectionChanged(object sender, EventArgs e)
		{
			SetSelection();
			_view.RaiseSelectionChangedEvent();
		}

		private void SelectionCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			 // A checkbox change never produces Indeterminate on the item.
			 _item.CheckedState = Checked ? CheckState.Checked :  CheckState.Unchecked;
		}

		protected override void Dispose(bool disposing)
		{
			_item.SelectionChanged -= new EventHandler(_item_SelectionChanged);
			_item.CheckedChanged -= new EventHandler(_item_CheckedChanged);
			this.CheckedChanged -= new EventHandler(SelectionCheckBox_CheckedChanged);
			this.KeyDown -= new KeyEventHandler(SelectionCheckBox_KeyDown);
			_unselect = null;
			_selectAll = null;
			_shiftSelect = null;
			_copy = null;
			_buttonUp = null;
			_buttonDown = null;
			
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		Rectangle GetSelectionRect()
		{
			// The first 20 pixels hold the check glyph; a 100-pixel-wide row gives a selection
			// area from x=20 that is 80 wide.
			return new Rectangle(ClientRectangle.X + 20, ClientRectangle.Y, ClientRectangle.Width - 20, ClientRectangle.Height);
		}

		protected override void OnClick(EventArgs e)
		{
			Point mousePos = System.Windows.Forms.Cursor.Position;
			mousePos = this.PointToClient(mousePos);

            if (GetSelectionRect().Contains(mousePos))
            {
                // Shift needs multi-select; without it the click falls to the single-select
                // branch.
                if (Control.ModifierKeys == Keys.Shift && _view.MultiSelect)
                {
                    this._shiftSelect(_item);
                }
                else if (Control.ModifierKeys != Keys.Control && _view.MultiSelect)
                {
                    // Plain click: clear all other selections, then select this row.
                    _unselect(_item);
                    _item.IsSelected = true;
                }
                else
                {
                    // Single-select: clear everything, check the item, then the toggle below flips
                    // its selection.
                    if (_view.MultiSelect == false)
                    {
                        this._unselect(_item);
                        _view.UnselectAll();
                        _item.CheckedState = CheckState.Checked;
                    }

                    _item.IsSelected = !_item.IsSelected;
                }
            }
            else
            {
                base.OnClick(e);
            }
		}

		private void SetSelection()
		{
			if(_item.IsSelected)
			{
				this.BackColor = Color.LightBlue;
			}
			else
			{
				this.BackColor = Color.White;
			}
		}

		public override string ToString()
		{
			// Throws if Tag is null.
			return "Block: " + this.Tag.ToString() + " -> Top: " + this.Top.ToString();
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
	}
}
