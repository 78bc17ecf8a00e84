/*
 * A list control that paints a gray-bordered header strip showing ColumnText and places a
 * BlockScrollPanel beneath it to show Items as rows of checkboxes. The panel subscribes to the
 * Items list and reads RowHeight and MultiSelect from this control, so item and layout changes
 * reach the rows without calls from here. SetMessage swaps the panel for a MessageOverlay in the
 * same rectangle until ClearMessage puts the panel back. Each item carries two separate states:
 * IsSelected, which SelectedItem and SelectedItems read, and CheckedState, which SelectAll and
 * UnselectAll set.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Utils.Collections;
using System.Drawing;

namespace Solrilor.Controls
{
    public class BlockListView : Control
    {
		[System.ComponentModel.Browsable(true)]
		public event EventHandler<CheckedItemEventArgs> VisibleItemChecked;

		/// <summary>
		/// Wraps the item in CheckedItemEventArgs; with no subscribers the null-conditional call
		/// does nothing.
		/// </summary>
		internal void RaiseVisibleItemCheckedEvent(CheckedItem item)
		{
			VisibleItemChecked?.Invoke(this, new CheckedItemEventArgs(item));
		}

		[System.ComponentModel.Browsable(true)]
		public event EventHandler SelectionChanged;

		internal void RaiseSelectionChangedEvent()
		{
			SelectionChanged?.Invoke(this, EventArgs.Empty);
		}

        private BlockScrollPanel _scrollPanel;
        private MessageOverlay overlay;
        /// <summary>
        /// Height of the header strip in pixels, and also the top of the panel and overlay placed
        /// below it.
        /// </summary>
        private int _columnHeight = 25;
        private int _rowHeight = 20;

        private string _columnText;

        /// <summary>
        /// Created once and never reassigned, so the handler the panel attaches in its constructor
        /// stays on the list that callers fill.
        /// </summary>
        private ListWithEvents<CheckedItem> _items = new ListWithEvents<CheckedItem>();

        public BlockListView()
        {
            InitializeComponent();
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
            // The panel must exist before FitControlToPlace runs, or that method returns without
            // sizing anything.
            _scrollPanel = new BlockScrollPanel(this);
            Controls.Add(_scrollPanel);
            FitControlToPlace();
            this.Resize += BlockListView_Resize;
        }

        protected override void Dispose(bool disposing)
        {
            this.Resize -= BlockListView_Resize;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The first call builds the overlay, sizes it and replaces the panel with it. Later calls
        /// only change the text and repaint, so the overlay stays until ClearMessage.
        /// </summary>
        public void SetMessage(string text)
        {
            if (overlay == null)
            {
                overlay = new MessageOverlay();
                overlay.Dock = DockStyle.None;
                RecalculateOverlayPosition();
                overlay.Text = text;
                Controls.Remove(_scrollPanel);
                Controls.Add(overlay);
            }
            else
            {
                overlay.Text = text;
                overlay.Refresh();
            }
        }

        private void RecalculateOverlayPosition()
        {
            // Uses the same rectangle as the panel, inside the one-pixel gray border and below the
            // header. For example, a 200x100 control with ColumnHeight 25 gives Left 1, Top 25,
            // Width 198, Height 74.
            overlay.Left = (int)Pens.Gray.Width;
            overlay.Top = ColumnHeight;
            overlay.Width = Width - 2 * (int)Pens.Gray.Width;
            overlay.Height = Height - ColumnHeight - (int)Pens.Gray.Width;
        }

        public void ClearMessage()
        {
            if (overlay == null)
                return;

            Controls.Remove(overlay);
            _scrollPanel.Enabled = true;
            overlay = null;
            _scrollPanel.Refresh();
            Controls.Add(_scrollPanel);
        }

        private void BlockListView_Resize(object sender, EventArgs e)
        {
            FitControlToPlace();
            if (overlay != null)
                RecalculateOverlayPosition();
        }

        /// <summary>
        /// Keeps the panel inside the border and below the header on every resize or ColumnHeight
        /// change, then repaints the header.
        /// </summary>
        private void FitControlToPlace()
        {
            if (_scrollPanel == null)
                return;
            _scrollPanel.Left = (int)Pens.Gray.Width;
            _scrollPanel.Top = ColumnHeight;
            _scrollPanel.Width = Width - 2 * (int)Pens.Gray.Width;
            _scrollPanel.Height = Height - ColumnHeight - (int)Pens.Gray.Width;
            this.Refresh();
        }

        public string ColumnText
        {
            get { return _columnText; }
            set { _columnText = value; Refresh(); }
        }

        public int ColumnHeight
        {
            get { return _columnHeight; }
            set { _columnHeight = value; FitControlToPlace(); }
        }

        public int RowHeight
        {
            get { return _rowHeight; }
            // Nothing is laid out again here; the panel reads RowHeight the next time it rebuilds
            // its rows or sizes its scroll area.
            set { _rowHeight = value; }
        }

        public ListWithEvents<CheckedItem> Items
        {
            get { return _items; }
        }

        private bool _multiSelect = true;
        public bool MultiSelect
        {
            get { return _multiSelect; }
            // Switching to single selection clears every item's CheckedState.
            set { _multiSelect = value; if (!_multiSelect) UnselectAll(); }
        }

        public CheckedItem SelectedItem
        {
            get { return Items.Find(item => item.IsSelected); }
        }

        public List<CheckedItem> SelectedItems
        {
            get { return Items.FindAll(item => item.IsSelected); }
        }

        /// <summary>
        /// Changes CheckedState, not the IsSelected highlight that SelectedItem and SelectedItems
        /// read.
        /// </summary>
        public void UnselectAll()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].CheckedState = CheckState.Unchecked;
            }
        }

        public void SelectAll()
        {
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].CheckedState = CheckState.Checked;
            }
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(Color.White);
            RectangleF colRect = new RectangleF(0, 0, Width, ColumnHeight);
            using (Brush brush = new SolidBrush(SystemColors.ControlDark))
            {
                g.FillRectangle(brush, colRect);
            }

            SizeF strSize = g.MeasureString(ColumnText, this.Font);
            // Centres the text vertically in the header: ColumnHeight 25 and a 13-pixel string
            // give y = 12.5 - 6.5 = 6.
            g.DrawString(ColumnText, this.Font, Brushes.Black, 5, ColumnHeight / 2f - strSize.Height / 2);

            Pen p = Pens.Gray;
            // Subtracting the pen width keeps the right and bottom border lines inside the client
            // area.
            g.DrawRectangle(p, 0, 0, Width - p.Width, Height - p.Width);
            using (Pen blackPen = new Pen(Color.Black, 1))
            {
                g.DrawRectangle(blackPen, colRect.X + blackPen.Width / 2, colRect.Y + blackPen.Width / 2, colRect.Width - blackPen.Width, colRect.Height - blackPen.Width);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion Component Designer generated code
    }

    /// <summary>
    /// Carries the item that a VisibleItemChecked event refers to.
    /// </summary>
    public class CheckedItemEventArgs : EventArgs
    {
        private CheckedItem _item;

        public CheckedItem Item
        {
            get { return _item; }
        }

        public CheckedItemEventArgs(CheckedItem item)
        {
            _item = item;
        }
    }
}
