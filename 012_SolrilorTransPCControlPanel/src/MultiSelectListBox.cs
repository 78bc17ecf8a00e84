using System;
using System.Windows.Forms;
using System.Drawing;

namespace Solrilor.TransPC.ControlPanel
{
  /// <summary>
  /// Abgeleitete ListBox, die Mehrfachselektion mit Verschieben des bereits
  /// selektierten Bereiches via Drag&Drop zulässt.
  /// </summary>
  public class MultiSelectListBox : System.Windows.Forms.ListBox
  {
    #region Eigenschaften

    private int dragSection = 0;
    protected int DragSection
    {
      get { return dragSection; }
      set { dragSection = value; }
    }

    #endregion

    #region Dynamik

    private int MouseDownOnIndex;
    private bool bMouseDownOutsideSelection;

    // MouseDown _im_ Selektionsbereich
    private bool bMouseDownOnSelection;
    public bool IsMouseDownOnSelection
    {
      get { return bMouseDownOnSelection; }
    }
    
    public bool IsMouseDown
    {
      get { return bMouseDownOnSelection || bMouseDownOutsideSelection; }
    }

    protected override void OnMouseLeave(EventArgs e)
    {
      bMouseDownOnSelection = false;
      bMouseDownOutsideSelection = false;
      base.OnMouseLeave(e);
    }

    // Fensternachrichten und WPARAM-Flags
    private const int WM_LBUTTONDOWN = 0x0201;
    private const int WM_LBUTTONUP = 0x0202;
    private const int WM_MOUSEMOVE = 0x0200;
    private const int MK_LBUTTON = 0x0001;

    protected override void WndProc(ref Message m)
    {
      int nMouse = 0, nWParam = 0;
      Point p;

      switch (m.Msg)
      {
        case WM_LBUTTONDOWN:
          // MouseDown auf einer selektierten Zeile der MultiSelectListBox
          // gefolgt von DragDrop erlauben sowie keine deselection zulassen.
          nMouse = (int)m.LParam.ToInt64();
          // LPARAM packs the client coordinates as two 16-bit words (x low, y high); the
          // Point(int) constructor unpacks them the same way.
          p = new Point(nMouse);
          MouseDownOnIndex = IndexFromPoint(p);
          nWParam = (int)m.WParam.ToInt64();

          // Only a plain left press, with no modifier key flags in WPARAM, inside the drag strip
          // on an already selected row is withheld from the list box, so the selection stays
          // intact for a drag.
          if (nWParam == MK_LBUTTON && p.X < dragSection &&
            SelectedItems.Count >= 1 && SelectedIndices.Contains(MouseDownOnIndex))
          {
            // innerhalb des Drag-Bereiches auf der Selektion: Selektion beibehalten
            bMouseDownOnSelection = true;
            // Not passing the message to the base keeps the native list box from deselecting the
            // other rows.
            break;
          }
          // innerhalb des Bereiches, aber außerhalb des selektierten Bereiches
          bMouseDownOutsideSelection = true;
          base.WndProc(ref m);
          break;
        case WM_MOUSEMOVE:
          nMouse = (int)m.LParam.ToInt64();
          p = new Point(nMouse);

          // Inside the drag strip the native handler never sees the move, so it cannot extend the
          // selection; only OnMouseMove is raised, reporting Left while a press is tracked.
          if (p.X < dragSection)
          {
            OnMouseMove(
              new MouseEventArgs(
                (IsMouseDown) ? MouseButtons.Left : MouseButtons.None,
                1, p.X, p.Y, 0));
          }
          else
            base.WndProc(ref m);

          // Any move ends the withheld press, so a later button-up no longer replays it.
          bMouseDownOnSelection = false;
          break;
        case WM_LBUTTONUP:
          {
            nMouse = (int)m.LParam.ToInt64();
            p = new Point(nMouse);
            nWParam = (int)m.WParam.ToInt64();

            // A withheld press that ends on the same row without a drag is replayed here as a real
            // button-down, so a simple click still selects that single row.
            if (nWParam == 0 &&
              MouseDownOnIndex == IndexFromPoint(p) &&
              bMouseDownOnSelection)
            {
              // MouseDown auf einer selektierten Zeile der
              // MultiSelectListBox gefolgt von DragDrop erlauben sowie keine
              // deselection zulassen.
              Message test = new Message {
                HWnd = m.HWnd, Msg = WM_LBUTTONDOWN,
                WParam = m.WParam, LParam = m.LParam,
                Result = IntPtr.Zero
              };
              base.WndProc(ref test);
            }

            // Cleared before the base sees the button-up so the next press starts with no tracked
            // state.
            bMouseDownOutsideSelection = false;
            base.WndProc(ref m);
          }
          break;
        default:
          base.WndProc(ref m);
          break;
      }
    }
    #endregion
  }
}
