/*
 * Declares selection state, the owning design panel, and the mouse down, move and up handlers that
 * an element receives.
 */
using Solrilor.Documentation.Design;
using System.Windows.Forms;

namespace Solrilor.Documentation.GdiGraphics
{
    public interface ISelectable
    {
        bool IsSelectable { get; set; }
        DesignPanel DesignPanel { get; }
        bool MouseDown(MouseEventArgs e);
        void MouseMove(MouseEventArgs e);
        void MouseUp(MouseEventArgs e);
    }
}
