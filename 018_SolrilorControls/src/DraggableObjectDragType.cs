namespace Solrilor.Controls
{
    /// <summary>
    /// Defines possible flags in <see cref="DraggableObject.LocationChanged"/> event.
    /// </summary>
    public enum DraggableObjectDragType  
	{
		//  Промяна на местоположението
		LocationChanged	= 0,
		/// <summary>
		/// Used together with the other members to tell in-progress moves from a finished or
		/// aborted drag.
		/// </summary>
		LocationChangedLazy	  = 1,
		DragCompleted  = 2,
		DragAborted  = 3,
	}

}
