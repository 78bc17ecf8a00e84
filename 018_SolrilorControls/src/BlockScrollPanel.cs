/*
 * A scrollable area that keeps checkbox controls only for the rows in view, rebuilding them after
 * each scroll, wheel turn, resize or change to the view's Items list. The scroll extent comes from
 * the item count, RowHeight and a one-pixel row gap, and GetItemRange maps the scroll position
 * back to item indices. Each SelectionCheckBox gets this panel's selection methods as delegates,
 * which change IsSelected and CheckedState on the view's shared items. When keyboard focus reaches
 * the first or last box, ScrollToControl adds the neighbouring row.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Utils.Collections;
using System.Drawing;

namespace Solrilor.Controls
{
	internal class BlockScrollPanel: ScrollableControl
	{
		BlockListView _view;
		int offsetBetweenRows = 1;

		private List<CheckBox> list = new List<CheckBox>();

		public BlockScrollPanel(BlockListView view)
		{
			_view = view;
			this.AutoScroll = true;
			this.Scroll += new ScrollEventHandler(BlockScrollPanel_Scroll);
            this.Resize += new EventHandler(BlockScrollPanel_Resize);
            this.MouseWheel += BlockScrollPanel_MouseWheel;
            // Additions to and removals from the list recompute the scroll extent and rebuild the
            // visible rows.
            _view.Items.SuspendableListChanged += new EventHandler<ListChangedEventArgs<CheckedItem>>(Items_ListChanged);
        }

        protected override void Dispose(bool disposing)
        {
            this.Scroll-=new ScrollEventHandler(BlockScrollPanel_Scroll);
            // Detaching is needed because otherwise the view's list keeps a reference to this
            // panel, and list changes would still call UpdateLayout on it after disposal.
            _view.Items.SuspendableListChanged -= new EventHandler<ListChangedEventArgs<CheckedItem>>(Items_ListChanged);
            base.Dispose(disposing);
        }

        private void Items_ListChanged(object sender, ListChangedEventArgs<CheckedItem> e)
        {
            UpdateLayout();
        }

        private void BlockScrollPanel_Resize(object sender, EventArgs e)
        {
            CreateControls();
            Refresh();
        }

        private void BlockScrollPanel_Scroll(object sender, ScrollEventArgs e)
        {
            CreateControls();
            Refresh();
        }

        private void BlockScrollPanel_MouseWheel(object sender, MouseEventArgs e)
        {
            CreateControls();
            Refresh();
        }

		/// <summary>
		/// Removes every row box and creates one per item in GetItemRange, each placed in client
		/// coordinates. With RowHeight 20 and the view scrolled down 105 pixels, item 5 gets top =
		/// -105 + 5*20 + 5*1 = 0.
		/// </summary>
		private void CreateControls()
		{
			SuspendLayout();
			for (int i = Controls.Count - 1; i >= 0; i--) 
			{
				SelectionCheckBox b = (SelectionCheckBox)Controls[i];

				// Dispose box
				b.Dispose();

				// Remove box
				Controls.Remove(b);
			}

			int start, end;
			GetItemRange(out start, out end);
			int scrollStart = this.AutoScrollPosition.Y;

			for (int i = start; i <= end; i++)
			{
				CheckedItem item = _view.Items[i];
				string text = item.ToString();
				int height = _view.RowHeight;
				float top = scrollStart + i * height + i * offsetBetweenRows;

				SelectionCheckBox box = new SelectionCheckBox(_view, item, new SelectAll(SelectAll), new UnselectAllBut(UnselectAll), new ShiftSelect(ShiftSelect), new Copy(Copy), new ButtonUp(ButtonUp), new ButtonDown(ButtonDown));
				// Then user can tab outside what he sees.
				if (i == 0 || i == _view.Items.Count - 1)
					box.TabStop = true;
				box.Tag = i;
				box.Text = text;
				box.Height = height;
				box.Width = Width - 30;
				box.Left = 5;
				box.Top = (int)top;
				Controls.Add(box);
				box.Checked = item.CheckedState== CheckState.Checked;
			}
			ResumeLayout();
		}

		/// <summary>
		/// Adds the box for blockNr and drops one box from the opposite end, so the number of boxes
		/// stays the same. With append, the new box goes last and the first is dropped; otherwise
		/// it goes to child index 0 and the last is dropped. Returns false without changes when
		/// blockNr is outside the list.
		/// </summary>
		private bool AddControl(int blockNr, bool append)
		{
			if (blockNr < 0 || blockNr >= _view.Items.Count)
				return false;

			SuspendLayout();

			CheckedItem item = _view.Items[blockNr];
			string text = item.ToString();
			int height = _view.RowHeight;
			int scrollStart = this.AutoScrollPosition.Y;
			float top = scrollStart + blockNr * height + (blockNr - 1) * offsetBetweenRows;

			SelectionCheckBox box = new SelectionCheckBox(_view, item, new SelectAll(SelectAll), new UnselectAllBut(UnselectAll), new ShiftSelect(ShiftSelect), new Copy(Copy), new ButtonUp(ButtonUp), new ButtonDown(ButtonDown));
			// Then user can tab outside what he sees.
			if (blockNr == 0 || blockNr == _view.Items.Count - 1)
				box.TabStop = true;
			box.Tag = blockNr;
			box.Text = text;
			box.Height = height;
			box.Width = Width - 30;
			box.Left = 5;
			box.Top = (int)top;
			
			box.Checked = item.CheckedState == CheckState.Checked;

			Controls.Add(box);
			if (!append)
			{
				box.TabIndex = 0;
				// Child order must follow item order, because ScrollToControl treats child 0 and
				// the last child as the ends of the loaded range.
				Controls.SetChildIndex(box, 0);
				SelectionCheckBox clearBox = (SelectionCheckBox)Controls[Controls.Count - 1];
				// Dispose box
				clearBox.Dispose();

				// Remove box
				Controls.Remove(clearBox);
			}
			else
			{
				// Clear up
				SelectionCheckBox clearBox = (SelectionCheckBox)Controls[0];
				// Dispose box
				clearBox.Dispose();

				// Remove box
				Controls.Remove(clearBox);
			}
			ResumeLayout();
			return true;
		}

		/// <summary>
		/// Runs when a box receives focus. Without Ctrl or Shift, the focused item becomes the only
		/// selected one. If the box is the first or last child, the adjacent item's box is loaded
		/// before the base class scrolls.
		/// </summary>
		protected override Point ScrollToControl(Control activeControl)
		{
			SelectionCheckBox box = activeControl as SelectionCheckBox;
			int blockNr = (int)box.Tag;
			if (Control.ModifierKeys != Keys.Control && Control.ModifierKeys != Keys.Shift)
			{
				UnselectAll(null);
				box.Item.IsSelected = true;
			}

			int pos = Controls.IndexOf(box);
			bool loaded = false;
			if (pos >= Controls.Count - 1)
			{
				loaded = AddControl(blockNr + 1, true);
			}
			else if (pos <= 0)
			{
				loaded = AddControl(blockNr - 1, false);
			}
			return base.ScrollToControl(activeControl);
		}


		/// <summary>
		/// Selects nextItem and deselects the item just after it, wrapping to item 0 when nextItem
		/// is last. With 5 items and nextItem at index 2, item 2 is selected and item 3 deselected.
		/// In single-select mode the check mark moves with the selection.
		/// </summary>
		private void ButtonUp(CheckedItem nextItem)
		{
			int index = _view.Items.IndexOf(nextItem);
			if (index + 1 < 0)
				return;
			nextItem.IsSelected = true;
			if (_view.MultiSelect == false)
				nextItem.CheckedState = CheckState.Checked;
			if (index + 1 == _view.Items.Count)
			{
				_view.Items[0].IsSelected = false;
				if (_view.MultiSelect == false)
					_view.Items[0].CheckedState = CheckState.Unchecked;
			}
			else
			{
				_view.Items[index + 1].IsSelected = false;
				if (_view.MultiSelect == false)
					_view.Items[index + 1].CheckedState = CheckState.Unchecked;
			}
		}

		/// <summary>
		/// Mirror of ButtonUp: deselects the item before nextItem, wrapping to the last item when
		/// nextItem is item 0.
		/// </summary>
		private void ButtonDown(CheckedItem nextItem)
		{
			int index = _view.Items.IndexOf(nextItem);
			if (index - 1 >= _view.Items.Count)
				return;
			nextItem.IsSelected = true;
			if (_view.MultiSelect == false)
				nextItem.CheckedState = CheckState.Checked;
			if (index - 1 < 0)
			{
				_view.Items[_view.Items.Count - 1].IsSelected = false;
				if (_view.MultiSelect == false)
					_view.Items[_view.Items.Count - 1].CheckedState = CheckState.Unchecked;
			}
			else
			{
				_view.Items[index - 1].IsSelected = false;
				if (_view.MultiSelect == false)
					_view.Items[index - 1].CheckedState = CheckState.Unchecked;
			}
		}

		/// <summary>
		/// Copies the selected items in list order, one ToTabSeparatedString per line; the
		/// clipboard is left unchanged when nothing is selected.
		/// </summary>
		private void Copy()
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < _view.Items.Count; i++)
			{
				CheckedItem item = _view.Items[i];
				if (item.IsSelected)
                    sb.AppendLine(item.ToTabSeparatedString());
			}
			if (sb.Length > 0)
				Clipboard.SetText(sb.ToString());
		}

		/// <summary>
		/// The anchor is the first selected item in list order. With items 2 and 7 selected,
		/// Shift+clicking item 4 selects items 2 through 4; with nothing selected, the click leaves
		/// nothing selected.
		/// </summary>
		private void ShiftSelect(CheckedItem item)
		{
			if (_view.MultiSelect == false)
			{
				UnselectAll(null);
				item.IsSelected = true;
				return;
			}

			CheckedItem selItem = _view.Items.Find(ckItem => ckItem.IsSelected);
			UnselectAll(null);
			if (selItem != null)
			{
				int start = _view.Items.IndexOf(selItem);
				int end = _view.Items.IndexOf(item);
				int b = start;
				start = Math.Min(start, end);
				end = Math.Max(b, end);
				for (int j = start; j <= end; j++)
					_view.Items[j].IsSelected = true;
			}
		}

		private void SelectAll()
		{
			if (_view.MultiSelect == false)
				return;
			foreach (CheckedItem item in _view.Items)
				item.IsSelected = true;
		}

		/// <summary>
		/// Clears IsSelected on every item, the given one included; callers set it again afterwards
		/// when it should stay selected.
		/// </summary>
		private void UnselectAll(CheckedItem item)
		{
			foreach (CheckedItem _item in _view.Items)
				_item.IsSelected = false;
		}



		private void box_CheckedChanged(object sender, EventArgs e)
		{
			SelectionCheckBox box = (SelectionCheckBox)sender;
			int blockNr = (int)box.Tag;
			_view.Items[blockNr].CheckedState = (box.Checked ? CheckState.Checked : CheckState.Unchecked);
		}

		private void UpdateLayout()
		{
			CalculateScrollSize();
			CreateControls();
		}

		private void CalculateScrollSize()
		{
			ListWithEvents<CheckedItem> items = _view.Items;
			int itemCount = items.Count;
			int height = (itemCount - 1) * offsetBetweenRows;
			using (Graphics g = CreateGraphics())
			{
				SizeF size = g.MeasureString("test", Font);
				height += _view.RowHeight * itemCount;
			}
			this.AutoScrollMinSize = new Size(AutoScrollMinSize.Width, height);

		}

		/// <summary>
		/// Maps the scroll offset to an inclusive index range. With offset 105, RowHeight 20 and a
		/// 100-pixel panel, start = 106 / 21 = 5. The row count is first Round(100/20) - 1 = 4,
		/// then Round(96/20) = 5, so end = 10, clamped to the last item. An empty list gives end =
		/// -1, so CreateControls creates nothing.
		/// </summary>
		public void GetItemRange(out int start, out int end)
		{
			int scrollStart = -AutoScrollPosition.Y;
			int rowHeight = _view.RowHeight;
			int i0 = (scrollStart + offsetBetweenRows) / (offsetBetweenRows + rowHeight);
            int height = (int)Math.Abs(Math.Round((double)this.Height / rowHeight)) - 1;
			height = (int)Math.Abs(Math.Round((double)(this.Height - height * offsetBetweenRows) / rowHeight));
			start = i0;
			end = i0 + height;
			if (end >= _view.Items.Count)
				end = _view.Items.Count - 1;

			if (double.IsNaN(start))
				start = 0;
			if (double.IsNaN(end))
				end = 0;
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			g.Clear(Color.White);
		}
	}
}
