/*
 * Holds a flow layout and an index; FlowLayoutDrawing.Add creates one for each element it adds.
 */
namespace Solrilor.Graph.Layout
{
    public class FlowLayoutElement
    {
        #region Private-Member

        private int _index;
        private FlowLayoutDrawing _FlowLayout;

        #endregion

        #region Konstruktor

        public FlowLayoutElement(FlowLayoutDrawing FlowLayout, int index)
        {
            _index = index;
            _FlowLayout = FlowLayout;
        }
      #endregion
    }

}
