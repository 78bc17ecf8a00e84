/*
 * Shows one cluster of a TransPC system as a row in the control-panel table, with an icon column
 * and a "Cluster N" text column. The node keeps the system and the cluster number. `Boards`
 * gathers, on each read, every board in every device of the system whose cluster number matches.
 */
using System;
using System.Collections.Generic;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Controls.Table.Nodes;
using Solrilor.Controls.Table;
using Solrilor.Utils.GDI;
using System.Drawing;
 
namespace Solrilor.TransPC.ControlPanel.Nodes
{
    public class ClusterNode : Group
    {
        #region Column Indexes
        public const int IconId = 0;
        public const int ClusterTxtId = 1;
        #endregion Column Indexes

        private TransPCSystem _system;
        /// <summary>
        /// The -1 start value is always replaced by the constructor argument.
        /// </summary>
        private int _clusterNr = -1;

        public ClusterNode(TransPCSystem system, int clusterNr, float height)
            : base(height)
        {
            _system = system;
            _clusterNr = clusterNr;

            Column colIcon = new Column("Icon", true, true);
            colIcon.Width = (DIP)25;
            // This column gets no width here; `PaintCell` sets it from the measured text on each
            // paint.
            Column colClusterTxt = new Column("Cluster Nr.", true, true);

            AssociatedColumns.Columns.Add(colIcon);
            AssociatedColumns.Columns.Add(colClusterTxt);
            RowEdit = false;
        }

        public int ClusterNr
        {
            get
            {
                return _clusterNr;
            }
        }

        public TransPCSystem System
        {
            get
            {
                return _system;
            }
        }

        /// <summary>
        /// A new list is built on every read by walking the devices and then their boards, so the
        /// order is by device and then by board. The list is empty when no board matches.
        /// </summary>
        public List<Board> Boards
        {
            get
            {
                List<Board> Boards = new List<Board>();
                foreach (Device d in System.Devices)
                {
                    foreach (Board b in d.Boards)
                    {
                        if (b.ClusterNumber == ClusterNr)
                        {
                            Boards.Add(b);
                        }
                    }
                }
                return Boards;
            }
        }

        public override string Text
        {
            get
            {
                return String.Format("Cluster {0}", ClusterNr);
            }
        }

        public override bool PaintCell(TableGraphicContext ctx, RectangleF cellBounds, int index, object value)
        {
            base.PaintCell(ctx, cellBounds, index, value);
            Graphics g = ctx.Graphics;
            if (index == 0)
            {
                // The icon size is converted from device-independent units to pixels and centred
                // in the cell before drawing.
                Icon icon = ResTpcControls.ClusterIcon_16x16;
                Size s = Solrilor.Utils.GDI.DIP.ToPixels(icon.Size);
                RectangleF bounds = Solrilor.Utils.DrawingHelper.AlignBounds(cellBounds, new Rectangle(0, 0, s.Width, s.Height), ContentAlignment.MiddleCenter);
                Rectangle rect = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
                g.DrawIcon(icon, rect);
            }
            else if (index == 1)
            {
                using (Font f = new Font("Microsoft Sans Serif", 8))
                {
                    SizeF txtSize = g.MeasureString(Text, f);
                    // As in the board row, the column width follows the measured "Cluster N" text
                    // plus 10 pixels on each paint.
                    AssociatedColumns.Columns[index].Width = Solrilor.Utils.GDI.DIP.FromPixels(txtSize.Width + 10f);
                    Solrilor.Utils.DrawingHelper.RenderText(g, Text, f, Brushes.Black, cellBounds, ContentAlignment);
                }
            }
            return false;
        }
    }
}
