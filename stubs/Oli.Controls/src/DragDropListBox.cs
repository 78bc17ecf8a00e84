// Stand-in for Oli.Controls.DragDropListBox: a ListBox whose items the user reorders by dragging
// them with the mouse; it raises Dropped after moving them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Oli.Controls
{
    /// <summary>What a drop did.</summary>
    public enum DropOperation
    {
        /// <summary>Items of this list were moved to another place in it.</summary>
        Reorder
    }

    /// <summary>Tells which items were dropped and where the first of them now stands.</summary>
    public class DroppedEventArgs : EventArgs
    {
        public DroppedEventArgs(DropOperation operation, object[] droppedItems, int insertIndex)
        {
            Operation = operation;
            DroppedItems = droppedItems;
            InsertIndex = insertIndex;
        }

        public DropOperation Operation { get; private set; }

        /// <summary>The dropped items in list order; they stand from InsertIndex on.</summary>
        public object[] DroppedItems { get; private set; }

        public int InsertIndex { get; private set; }
    }

    /// <summary>
    /// A list box whose selected items can be dragged to another position (AllowDrop must be on).
    /// The items are moved in Items, stay selected, and Dropped is raised.
    /// </summary>
    public class DragDropListBox : ListBox
    {
        private Point _mouseDownPoint;
        private bool _mouseDown;
        private Point _dragOverPoint;
        private List<int> _dragIndices = new List<int>();

        public event EventHandler<DroppedEventArgs> Dropped;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _mouseDown = e.Button == MouseButtons.Left && IndexFromPoint(e.Location) >= 0;
            _mouseDownPoint = e.Location;
            // The items selected when the button went down are the ones dragged, even if moving
            // the mouse extends the selection before the drag starts.
            _dragIndices = new List<int>();
            foreach (int i in SelectedIndices)
                _dragIndices.Add(i);
            _dragIndices.Sort();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            _mouseDown = false;
            base.OnMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (!_mouseDown || !AllowDrop || _dragIndices.Count == 0)
                return;
            Size drag = SystemInformation.DragSize;
            var dragRect = new Rectangle(_mouseDownPoint.X - drag.Width / 2, _mouseDownPoint.Y - drag.Height / 2, drag.Width, drag.Height);
            if (dragRect.Contains(e.Location))
                return;
            _mouseDown = false;
            ClearSelected();
            foreach (int i in _dragIndices)
                SetSelected(i, true);
            DoDragDrop(this, DragDropEffects.Move);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            base.OnDragOver(e);
            e.Effect = e.Data.GetData(GetType()) == this ? DragDropEffects.Move : DragDropEffects.None;
            _dragOverPoint = new Point(e.X, e.Y);
        }

        protected override void OnDragDrop(DragEventArgs e)
        {
            base.OnDragDrop(e);
            if (e.Data.GetData(GetType()) != this)
                return;
            // The place of the last drag-over: it is where the user saw the drop going.
            MoveDraggedItems(DropIndexAt(PointToClient(_dragOverPoint)));
        }

        /// <summary>
        /// The gap a point falls into: before the item under it when in its upper half, else after
        /// it; below the last item, the end of the list.
        /// </summary>
        private int DropIndexAt(Point clientPoint)
        {
            int index = IndexFromPoint(clientPoint);
            if (index < 0)
                return Items.Count;
            Rectangle bounds = GetItemRectangle(index);
            return clientPoint.Y > bounds.Top + bounds.Height / 2 ? index + 1 : index;
        }

        /// <summary>Moves the dragged items to the gap dropIndex and raises Dropped.</summary>
        private void MoveDraggedItems(int dropIndex)
        {
            List<int> indices = _dragIndices;

            var items = new object[indices.Count];
            int insertIndex = dropIndex;
            for (int i = 0; i < indices.Count; i++)
            {
                items[i] = Items[indices[i]];
                if (indices[i] < dropIndex)
                    insertIndex--;
            }

            BeginUpdate();
            for (int i = indices.Count - 1; i >= 0; i--)
                Items.RemoveAt(indices[i]);
            for (int i = 0; i < items.Length; i++)
                Items.Insert(insertIndex + i, items[i]);
            ClearSelected();
            for (int i = 0; i < items.Length; i++)
                SetSelected(insertIndex + i, true);
            EndUpdate();

            Dropped?.Invoke(this, new DroppedEventArgs(DropOperation.Reorder, items, insertIndex));
        }
    }
}
