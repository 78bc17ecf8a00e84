using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls
{
	/// <summary>
	/// Routes one control's mouse events to its draggable handles and drags at most one handle at a
	/// time. Each handle belongs to at most one tracker.
	/// </summary>
	public class MouseTracker
	{
		Control control;

		Timer keyModifiersPolling;

		Keys keyModifiers;
		Point location;
		bool mouseInControl;
		List<DraggableObject> draggableObjects;

		DraggableObject dragedObject;
		Point dragStartLocation;
		Point offset;
		MouseButtons dragButton;

		Timer lazyTimer;

		public MouseTracker(Control control)
		{
			this.control = control;

			keyModifiersPolling = null;

			keyModifiers = Keys.None;
			location = Point.Empty;
			draggableObjects = new List<DraggableObject>();

			dragedObject = null;
			dragButton = MouseButtons.None;
			lazyTimer = null;

			control.MouseEnter += control_MouseEnter;
			control.MouseLeave += control_MouseLeave;
			control.MouseMove += control_MouseMove;
			control.MouseDown += control_MouseDown;
			control.MouseUp += control_MouseUp;
			control.MouseCaptureChanged += control_MouseCaptureChanged;
			control.EnabledChanged += control_EnabledChanged;
			control.Disposed += control_Disposed;
		}

		public void AddDraggableObject(DraggableObject draggableObject)
		{
			// Moving a handle to this tracker first removes it from its previous tracker.
			if (draggableObject.mouseTracker != null)
			{
				if (draggableObject.mouseTracker == this)
					return; // already added

				draggableObject.mouseTracker.RemoveDraggableObject(draggableObject);
			}

			// we own it now
			draggableObject.mouseTracker = this;

			// and will track it now
			draggableObjects.Add(draggableObject);
		}

		public bool RemoveDraggableObject(DraggableObject draggableObject)
		{
			bool removed = draggableObjects.Remove(draggableObject);
			if (removed)
				draggableObject.mouseTracker = null;
			return removed;
		}

		public DraggableObject DragedObject { get { return dragedObject; } }

		internal void Recalculate()
		{
			// The cursor is left alone during a drag so the dragging cursor stays on.
			if (dragedObject == null && mouseInControl)
			{
				keyModifiers = Control.ModifierKeys;

				DraggableObject objectToHit = FindDraggableObject(location, keyModifiers, MouseButtons.None);
				if (objectToHit != null)
				{
					control.Cursor = objectToHit.CursorOfferDrag;
				}
				else
				{
					control.Cursor = null; // back to whatever is default
				}
			}
		}

		DraggableObject FindDraggableObject(Point location, Keys modifiers, MouseButtons button)
		{
			// find the object nearest to the mouse
			long minSquaredDistancePriority = Int32.MaxValue;
			// Both distances start at Int32.MaxValue, so a squared distance of that size or more
			// can never be chosen. Example: dx = dy = 40000 gives 3.2e9, which is too large.
			long minSquaredDistanceFallback = Int32.MaxValue;

			DraggableObject objectToHitWithPriority = null;
			DraggableObject objectToHitFallback = null;

			foreach (DraggableObject draggableObject in draggableObjects)
			{
				// With a button given, the handle's dragButtons must contain it. MouseButtons.None
				// means a hover test, which skips the check.
				if (button != MouseButtons.None && (draggableObject.dragButtons & button) == 0) // if no button, then we're just finding the draggableObject for mouse-over and the button isn't relevant
					continue;

				if (draggableObject.hitRectangle.Contains(location))
				{
					long dx = location.X - draggableObject.location.X;
					long dy = location.Y - draggableObject.location.Y;
					long squaredDistance = dx * dx + dy * dy;

					// A handle can match both the priority and the fallback modifiers. Modifiers
					// must match exactly, so Ctrl+Shift does not match Ctrl.
					if ((modifiers == draggableObject.dragKeyModifiersPriority) && (squaredDistance < minSquaredDistancePriority))
					{
						// with correct modifier, always takes priority over an incorrect modifier
						minSquaredDistancePriority = squaredDistance;
						objectToHitWithPriority = draggableObject;
					}

					if ((modifiers == draggableObject.dragKeyModifiersFallback) && (squaredDistance < minSquaredDistanceFallback))
					{
						minSquaredDistanceFallback = squaredDistance;
						objectToHitFallback = draggableObject;
					}
				}
			}

			if (objectToHitWithPriority != null)
			{
				// use fallback ONLY if it's nearer than the object with the matching key modifier
				if (objectToHitFallback != null)
				{
					// On an equal distance the priority match wins. The fallback wins only when it
					// is strictly nearer.
					if (minSquaredDistancePriority > minSquaredDistanceFallback)
						return objectToHitFallback;
					else
						return objectToHitWithPriority;
				}
				else
				{
					return objectToHitWithPriority;
				}
			}
			else
			{
				return objectToHitFallback;
			}
		}

		void RaiseDragLocationChanged(DraggableObjectDragType type, Point dragLocation)
		{
			if (dragedObject == null)
				return;

			dragedObject.dragLocation = dragLocation;


			if (type == DraggableObjectDragType.LocationChanged)
			{
				// start the lazy timer with every change of location.
				// if 200ms has elapsed between now and when we get around to doing a lazy update
				// then we'll raise the event - otherwise we'll skip it.
				// this improves responsiveness of expensive Lazy-movement updates.
				if (lazyTimer == null)
				{
					lazyTimer = new Timer();
					lazyTimer.Interval = 200;
					lazyTimer.Tick += lazyTimer_Tick;
				}
				else
				{
					lazyTimer.Stop();
				}

				lazyTimer.Start();
			}
			else
			{
				// Completing or aborting a drag cancels any pending lazy event.
				if (lazyTimer != null)
				{
					lazyTimer.Dispose();
					lazyTimer = null;
				}
			}

			dragedObject.dragLocation = dragLocation;
			dragedObject.UpdateDragLocation(type);
		}

		void lazyTimer_Tick(object sender, EventArgs e)
		{
			// The timer fires once per pause rather than repeating.
			lazyTimer.Stop();
			if (dragedObject != null)
				dragedObject.UpdateDragLocation(DraggableObjectDragType.LocationChangedLazy);
		}

		void keyModifiersPolling_Tick(object sender, EventArgs e)
		{
			Keys newKeyModifiers = Control.ModifierKeys;

			if (newKeyModifiers != keyModifiers)
			{
				keyModifiers = newKeyModifiers;
				Recalculate();
			}
		}

		void control_MouseEnter(object sender, EventArgs e)
		{
			mouseInControl = true;

			// start a timer to track modifier keys.
			// we can't capture/release mouse-events based on keyboard changes
			// and so we need this extra info
			if (keyModifiersPolling == null)
			{
				keyModifiersPolling = new Timer();
				keyModifiersPolling.Interval = 100;
				keyModifiersPolling.Tick += keyModifiersPolling_Tick;
				keyModifiersPolling.Start();
			}
		}

		void control_MouseLeave(object sender, EventArgs e)
		{
			mouseInControl = false;

			// A point that no hit rectangle contains, so later recalculations find no handle while
			// the pointer is outside.
			location = new Point(Int32.MaxValue, Int32.MaxValue); // don't associate curors with objects

			// timer not needed - since no mouse event will be sent until we're back inside the control.
			if (keyModifiersPolling != null)
			{
				keyModifiersPolling.Dispose();
				keyModifiersPolling = null;
			}
		}

		void control_MouseMove(object sender, MouseEventArgs e)
		{
			mouseInControl = true;
			keyModifiers = Control.ModifierKeys;
			location = e.Location;

			if (dragedObject != null)
			{
				// Reports where the handle's centre would be, not where the pointer is.
				RaiseDragLocationChanged(DraggableObjectDragType.LocationChanged, new Point(location.X - offset.X, location.Y - offset.Y));
			}
			else
			{
				if (control.Enabled)
				{
					Recalculate();
				}
			}
		}

		void control_MouseDown(object sender, MouseEventArgs e)
		{
			mouseInControl = true;
			keyModifiers = Control.ModifierKeys;
			location = e.Location;

			// A second button pressed during a drag is ignored. Only dragButton's release ends the
			// drag.
			if (dragedObject != null)
				return; // cannot become draggable while in the middle of a draggable operation

			if (!control.Enabled)
				return;

			dragedObject = FindDraggableObject(location, keyModifiers, e.Button);
			if (dragedObject != null)
			{
				dragButton = e.Button;
				dragStartLocation = dragedObject.location;
				// Keeps the grab point relative to the handle, so the handle does not jump to the
				// pointer. Example: a handle at (50,50) grabbed at (53,48) gives an offset of
				// (3,-2).
				offset = new Point(location.X - dragStartLocation.X, location.Y - dragStartLocation.Y);
				// Capture keeps mouse events coming when the pointer leaves the control. Losing
				// capture aborts the drag.
				control.Capture = true;
				control.Cursor = dragedObject.CursorDragging;
			}
		}

		void control_MouseUp(object sender, MouseEventArgs e)
		{
			mouseInControl = true;
			keyModifiers = Control.ModifierKeys;
			location = e.Location;

			if (!(dragedObject != null && e.Button == dragButton))
			{
				return;
			}

			RaiseDragLocationChanged(DraggableObjectDragType.DragCompleted, new Point(location.X - offset.X, location.Y - offset.Y));
			// Clearing capture raises MouseCaptureChanged. dragedObject is already null by then,
			// so AbortDrag does nothing.
			dragedObject = null;
			dragButton = MouseButtons.None;
			control.Capture = false;
			Recalculate();
		}

		void AbortDrag()
		{
			if (dragedObject != null)
			{
				// An aborted drag reports the handle's starting location so the handler can put it
				// back.
				RaiseDragLocationChanged(DraggableObjectDragType.DragAborted, dragStartLocation);
				dragedObject = null;
				dragButton = MouseButtons.None;
				control.Cursor = null;
				Recalculate();
			}
		}

		void control_MouseCaptureChanged(object sender, EventArgs e)
		{
			AbortDrag();
		}

		void control_EnabledChanged(object sender, EventArgs e)
		{
			if (control.Enabled)
			{
				Recalculate();
			}
			else
			{
				AbortDrag();
			}
		}

		void control_Disposed(object sender, EventArgs e)
		{
			if (keyModifiersPolling != null)
			{
				keyModifiersPolling.Dispose();
				keyModifiersPolling = null;
			}
			if (lazyTimer != null)
			{
				lazyTimer.Dispose();
				lazyTimer = null;
			}
		}
	}
}
