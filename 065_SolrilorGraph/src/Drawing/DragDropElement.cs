#region Using Directives


using Solrilor.Utils;

#endregion
namespace Solrilor.Graph.Drawing
{
    public class DragDropElement : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Wird vom <see cref="DragDropManager"/> aufgerufen, um zu prüfen, ob das
        /// gezogene Element an der Position abgelegt werden kann.
        /// </summary>
        /// <param name="x">X-Position in mm</param>
        /// <param name="y">Y-Position in mm</param>
        /// <param name="element">Das gezogene Element</param> 
        public virtual bool CheckDragDrop( float x, float y, DrawingElement element ) 
        { 
            // The default refuses every position. Subclasses override this to accept a drop.
            return false;
        }

        /// <summary>
        /// Wird vom <see cref="DragDropManager"/> aufgerufen, um das gezogene
        /// Element an der Position abzulegen.
        /// </summary>
        /// <param name="x">X-Position in mm</param>
        /// <param name="y">Y-Position in mm</param>
        /// <param name="element">Das gezogene Element</param>
        public virtual void DoDragDrop( float x, float y, DrawingElement element ) { }

        /// <summary>
        /// Wird am Ende von <see cref="DragDropManager"/> aufgerufen, wenn das
        /// Element abgelegt wurde.
        /// </summary>
        /// <param name="ContainerData"></param>
        public virtual void AfterDragDrop( object ContainerData ) { }
    }
}
