/*
 * Sets up a panel drawing as a titled box with a simple white border and the given text.
 */
using Solrilor.Graph.Drawing;

namespace Solrilor.Graph.Layout
{
    public class GroupBoxDrawing : PanelDrawing
    {
        public GroupBoxDrawing(string BorderText)
        {
            this.EnableBorder = true;
            this.BorderColor = global::System.Drawing.Color.White;
            this.BorderType = BorderType.Simple;
            this.Text = BorderText;
        }
    }
}
