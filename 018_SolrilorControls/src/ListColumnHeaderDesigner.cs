/*
 * Lets the header's splitters receive mouse input on a design surface, so columns can be resized
 * while designing.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Solrilor.Controls
{
	public class ListColumnHeaderDesigner : System.Windows.Forms.Design.ControlDesigner
	{

    protected override bool GetHitTest (Point point)
    {
      Point p = Control.PointToClient (point);
      return ((ListColumnHeader)Control).IsMouseOverSplitter (p);
    }

  }
}
