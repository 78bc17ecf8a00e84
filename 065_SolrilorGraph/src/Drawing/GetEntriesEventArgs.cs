using System;
using System.Collections.Generic;

namespace Solrilor.Graph.Drawing
{
	/// <summary>
	///    This class contains all informations about a GetEntries event that is raised by a DrawingCollection.
	/// </summary>
	/// <remarks>
	///    <para>The DrawingCollection uses this event to get its child elements at a later point of time. This will be done via the 
	///    <see cref="Entries"/> Property.</para> 
	/// </remarks>
	public class GetEntriesEventArgs : EventArgs
	{
        /// <summary>
        /// Stays null for the shared Empty instance, so handlers must not assume a raising element.
        /// </summary>
        private DrawingElement drawingElement;
        private List<DrawingElement> entries;


        /// <summary> Constructor. </summary>
        public GetEntriesEventArgs(DrawingElement drawingElement)
        {
            this.drawingElement = drawingElement;
            // Each instance gets its own list, so entries added by one subscriber stay visible to
            // the next one.
            this.entries = new List<DrawingElement>();
        }

        /// <summary>
        ///    Constant that holds an empty <see cref="GetEntriesEventArgs"/> instance.
        /// </summary>
        public static readonly GetEntriesEventArgs Empty = new GetEntriesEventArgs(null);


        /// <summary>
        /// Gets the the drawing collection that raises the event.
        /// </summary>
        public DrawingElement DrawingElement
        {
            get { return this.drawingElement; }
        }

        /// <summary>
        ///    Gets the list of entries that is maintained as long the event subscribers are called.
        /// </summary>
        /// <remarks>
        ///    <para>
        ///       All subscribers to a GetEntries must add their entries to this list. No overwrite will
        ///       be done by the recipient.
        ///    </para>
        /// </remarks> 
        public List<DrawingElement> Entries
        {
            // The same list is handed to every subscriber; the raiser reads it only after all of
            // them have run.
            get { return this.entries; }
        }
    }
}
