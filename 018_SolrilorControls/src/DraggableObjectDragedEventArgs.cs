using System;
using System.Drawing;

namespace Solrilor.Controls
{
	/// <summary>
	/// Describes the stage of a drag being reported to DraggableObject.DragLocationChanged.
	/// </summary>
	public enum DraggableObjectDragType
	{
		LocationChanged,	// NOTE: this is raised as soon as the location has been changed.
		LocationChangedLazy,// NOTE: [Lazy] this is not raised as soon as the location has been changed; it has a delay.
		DragCompleted,
		DragAborted,

		// Names the callers in 012 and 017 use for the same stages.
		Drag = LocationChanged,
		Dropped = DragCompleted,
		OnEnd = DragCompleted,
		Exit = DragAborted,
	}

	/// <summary>
	/// Location is the proposed handle location, which is pointer minus grab offset, or the start
	/// location on abort.
	/// </summary>
	public class DraggableObjectDragedEventArgs : EventArgs
	{
		DraggableObjectDragType dragType;
		Point location;

		public DraggableObjectDragedEventArgs(DraggableObjectDragType dragType, Point location)
		{
			this.dragType = dragType;
			this.location = location;
		}

		public DraggableObjectDragType DragType { get { return dragType; } }
		public Point Location { get { return location; } }
	}
}
