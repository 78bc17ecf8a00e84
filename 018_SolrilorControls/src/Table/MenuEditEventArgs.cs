/*
 * Event data that passes a ContextMenuStrip to handlers through a get-only property set once.
 */
using System;
using System.Windows.Forms;

namespace Solrilor.Controls.Table
{
    public class MenuEditEventArgs : EventArgs
    {
        public ContextMenuStrip ContextMenu { get; }

        public MenuEditEventArgs(ContextMenuStrip contextMenu)
        {
            this.ContextMenu = contextMenu;
        }
    }
}
