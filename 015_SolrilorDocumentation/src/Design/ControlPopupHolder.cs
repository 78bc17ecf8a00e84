using System;
using System.Windows.Forms;
using Solrilor.Documentation.Layout;

namespace Solrilor.Documentation.Design
{
    /// <summary>
    /// Window that shows one element of a page at a workable size (double click on a table in
    /// design mode); when it closes, the page takes the element back at the position kept in
    /// SelectionDescription.
    /// </summary>
    public class ControlPopupHolder : Form
    {
        public ControlPopupHolder()
        {
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
        }

        public ResizableDescription SelectionDescription { get; set; }

        public event EventHandler PopupHolderClosing;

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (!e.Cancel && PopupHolderClosing != null)
                PopupHolderClosing(this, EventArgs.Empty);
        }
    }
}
