/*
 * Describes one draggable point and the mouse buttons and modifier keys that may drag it. An
 * owning MouseTracker sets the internal fields, reads them to choose which object the mouse hits,
 * and fires drag events through UpdateDragLocation. Changing the location, hit area or cursors
 * rebuilds the hit rectangle and asks the tracker to refresh the cursor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls
{
	public class DraggableObject
	{
		Cursor cursorOfferDrag;
		Cursor cursorDragging;

		internal MouseTracker mouseTracker;
		internal MouseButtons dragButtons;
		/// <summary>
		/// The modifiers must equal the held keys exactly; an object matched this way wins unless
		/// one matched on its fallback is nearer.
		/// </summary>
		internal Keys dragKeyModifiersPriority;
		internal Keys dragKeyModifiersFallback;
		internal Padding hitArea;
		internal System.Drawing.Rectangle hitRectangle;
		internal System.Drawing.Point location;

		/// <summary>
		/// The tracker writes this before each drag event, and it keeps its last value after the
		/// drag ends.
		/// </summary>
		internal System.Drawing.Point dragLocation;

		public DraggableObject(MouseButtons dragButtons, Keys dragKeyModifiersPriority, Keys dragKeyModifiersFallback)
		{
			this.dragButtons = dragButtons;
			this.dragKeyModifiersPriority = dragKeyModifiersPriority;
			this.dragKeyModifiersFallback = dragKeyModifiersFallback;

			hitArea = new Padding(6);

			CursorOfferDrag = CursorDragging = Cursors.Hand;

			UpdateHitRectangle();
		}

		/// <summary>
		/// The hit area spans from location minus Left/Top, so a location of (10,10) with
		/// Padding(6) gives a 12x12 rectangle at (4,4).
		/// </summary>
		void UpdateHitRectangle()
		{
			hitRectangle.X = location.X - hitArea.Left;
			hitRectangle.Width = hitArea.Horizontal;

			hitRectangle.Y = location.Y - hitArea.Top;
			hitRectangle.Height = hitArea.Vertical;
		}

		public Cursor CursorOfferDrag
		{
			get
			{
				return cursorOfferDrag;
			}
			set
			{
				cursorOfferDrag = value;

				if (mouseTracker != null)
					mouseTracker.Recalculate();
			}
		}

		public Cursor CursorDragging
		{
			get
			{
				return cursorDragging;
			}
			set
			{
				cursorDragging = value;

				if (mouseTracker != null)
					mouseTracker.Recalculate();
			}
		}

		public Padding HitArea
		{
			get
			{
				return hitArea;
			}
			set
			{
				hitArea = value;

				UpdateHitRectangle();

				if (mouseTracker != null)
					mouseTracker.Recalculate();
			}
		}

		public Point Location {
			get { return location; }
			set {
				location = value;

				UpdateHitRectangle();

				if (mouseTracker != null)
					mouseTracker.Recalculate();
			}
		}

		public bool Dragging { get { return mouseTracker != null && mouseTracker.DragedObject == this; } }

		public Point DragLocation { get { return dragLocation; } }

		public event EventHandler<DraggableObjectDragedEventArgs> DragLocationChanged;


		/// <summary>
		/// With no subscribers the call does nothing.
		/// </summary>
		internal void UpdateDragLocation(DraggableObjectDragType type)
		{
			if (DragLocationChanged != null)
			{
				DragLocationChanged(this, new DraggableObjectDragedEventArgs(type, dragLocation));
			}
		}
	}
}
