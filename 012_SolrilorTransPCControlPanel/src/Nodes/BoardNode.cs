/*
 * Shows one board as a row in the control-panel table, with four columns: icon, board and device
 * text, a free-disk gauge and status symbols. The constructor creates the columns and subscribes
 * to the device's disk-space event, so any change repaints the row until `DisposeEvents` removes
 * the handler. `PaintCell` lets the base class draw first and then draws by the device's current
 * state: full content when it is ok, only the error text when it is in error. Any exception raised
 * while reading the device or drawing is caught and also shown as the error text.
 */
using System;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Controls.Table.Nodes;
using Solrilor.Controls.Table;
using Solrilor.Utils.GDI;
using System.Drawing;

namespace Solrilor.TransPC.ControlPanel.Nodes
{
    /// <summary>
    /// A table group node bound to a single `Board` and, through it, to that board's device.
    /// </summary>
    public class BoardNode : Group
    {
        #region Column Indexes
        /// <summary>
        /// These indexes follow the order in which the constructor adds the columns; `PaintCell`
        /// also compares against the literals 0, 1 and 2, so reordering the columns means changing
        /// both.
        /// </summary>
        public const int IconId = 0;
        public const int BoardId = 1;
        public const int FreeDiskId = 2;
        public const int StatusSymbols = 3;
        #endregion Column Indexes

        /// <summary>
        /// Set once in the constructor through the private setter, so the same device is subscribed
        /// to and later unsubscribed from.
        /// </summary>
        private Board _board;

        public BoardNode(Board board, float height)
            : base(height)
        {
            // Must be assigned before the event subscription below, which reaches the device
            // through `Board.Device`.
            Board = board;

            Column colIcon = new Column("Icon", true, true);
            colIcon.Width = (DIP)25;
            Column colBoard = new Column("Board", true, true);
            colBoard.Width = (DIP)250;
            Column colFreeDiskSpace = new Column("Freedisk Space", true, true);
            colFreeDiskSpace.Width = (DIP)100;
            Column colStatus = new Column("Status", true, true);
            colStatus.Width = (DIP)250;

            AssociatedColumns.Columns.Add(colIcon);
            AssociatedColumns.Columns.Add(colBoard);
            AssociatedColumns.Columns.Add(colFreeDiskSpace);
            AssociatedColumns.Columns.Add(colStatus);
            // This handler stays attached until `DisposeEvents` runs; without that removal the
            // device would keep this node alive and keep refreshing it.
            Board.Device.DiskSpaceChanged += Device_DiskSpaceChanged;
            RowEdit = false;
        }

        public Board Board
        {
            get { return _board; }
            private set { _board = value; }
        }

        /// <summary>
        /// Shortcut used by the text, the disk-space values and the status drawing, all of which
        /// read live device data on every access.
        /// </summary>
        public Device Device
        {
            get
            {
                return _board.Device;
            }
        }

        public override string Text
        {
            get
            {
                DeviceInfo di = Device.Info;
                // For example, board address B gives "Board: B   Device: " followed by the device
                // name and, in parentheses, its URL.
                return String.Format("Board: {0}   Device: {1}  ({2})", Board.BoardAddress, di.DeviceName, di.Url);
            }
        }

        public ulong FreeDiskSpace
        {
            get
            {
                return Device.Info.FreeDiskSpace;
            }
        }

        public ulong TotalDiskSpace
        {
            get
            {
                return Device.Info.TotalDiskSpace;
            }
        }

        /// <summary>
        /// Calls the base class first and then detaches the disk-space handler that was attached in
        /// the constructor.
        /// </summary>
        protected override void DisposeEvents()
        {
            base.DisposeEvents();
            Board.Device.DiskSpaceChanged -= Device_DiskSpaceChanged;
        }

        void Device_DiskSpaceChanged(object sender, EventArgs e)
        {
            // Any disk-space change repaints the row, and the repaint then reads the new free and
            // total values.
            Refresh();
        }

        /// <summary>
        /// The free-disk column is sized for the widest expected text, "1000.00 GB" in Arial 10: it
        /// takes 1.5 times the measured width plus 2, and the measured height plus 2. All other
        /// columns use the base size.
        /// </summary>
        public override SizeF MeasureCellSize(TableGraphicContext ctx, SizeF cellSize, int index, object value)
        {
            Graphics g = ctx.Graphics;
            if (index == FreeDiskId)
            {
                using (Font f = new Font("Arial", 10.0f))
                {
                    string boundString = "1000.00 GB";
                    SizeF textSize = g.MeasureString(boundString, f);
                    return new SizeF((textSize.Width * 1.5f) + 2, textSize.Height + 2);
                }
            }
            return base.MeasureCellSize(ctx, cellSize, index, value);
        }

        public override bool PaintCell(TableGraphicContext ctx, RectangleF cellBounds, int index, object value)
        {
            // The base paints the cell first, so the drawing below is layered on top; the method
            // returns false on every path.
            base.PaintCell(ctx, cellBounds, index, value);
            Graphics g = ctx.Graphics;
            try
            {
                // Cells are drawn while the device is ok; on error only the error text shows, and
                // other states leave the cells as base drew them.
                switch (Device.Status.DeviceCurrentState)
                {
                    case DeviceCurrentState.Ok:
                        if (index == 0)
                        {
                            using (Icon icon = ResTpcControls.Board_22x16)
                            {
                                // The icon size is taken as device-independent units, converted to
                                // pixels and centred in the cell before being truncated to an
                                // integer rectangle.
                                Size s = Solrilor.Utils.GDI.DIP.ToPixels(icon.Size);
                                RectangleF bounds = Solrilor.Utils.DrawingHelper.AlignBounds(cellBounds, new Rectangle(0, 0, s.Width, s.Height), ContentAlignment.MiddleCenter);
                                Rectangle rect = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
                                g.DrawIcon(icon, rect);
                            }
                        }
                        else if (index == 1)
                        {
                            using (Font f = new Font("Microsoft Sans Serif", 8))
                            {
                                SizeF txtSize = g.MeasureString(Text, f);
                                // The column width is reset on every paint to the measured text
                                // width plus 10 pixels, converted back to device-independent
                                // units, so the column follows the current text length.
                                AssociatedColumns.Columns[index].Width = Solrilor.Utils.GDI.DIP.FromPixels(txtSize.Width + 10f);
                                Solrilor.Utils.DrawingHelper.RenderText(g, Text, f, Brushes.Black, cellBounds, ContentAlignment);
                            }
                        }
                        else if (index == 2)
                        {
                            using (Font f = new Font("Arial", 10.0f))
                            {
                                string boundString = "1000.00 GB";
                                SizeF textSize = g.MeasureString(boundString, f);
                                // The gauge rectangle spans the full cell width and is one pixel
                                // shorter than the reference text height; it is then centred in
                                // the cell and given 0, the total and the free space to draw.
                                RectangleF percentBounds = new RectangleF(cellBounds.X, cellBounds.Y,
                                    cellBounds.Width, textSize.Height - 1);
                                Solrilor.Controls.Table.Elements.FreeHarddiskSpace.Render(g,
                                    Solrilor.Utils.DrawingHelper.AlignBounds(cellBounds, percentBounds, ContentAlignment.MiddleCenter),
                                    f, 0, TotalDiskSpace, FreeDiskSpace);
                            }
                        }
                        else if (index == StatusSymbols && Device.Boards.Count > 0)
                        {
                            bool isSynclink = Device.Info.SyncLinkMode == SyncLinkMode.Detected;
                            // PPS and the LXI sync mode are taken from the device's first board
                            // and its first input, whichever board this row shows.
                            bool isPPS = Device.Boards[0].Inputs[0].GetParameter(TpcAccess.Enumerations.Parameter.xPPS) == 1;
                            double lxiSyncMode =
                            Device.Boards[0].Inputs[0].GetParameter(TpcAccess.Enumerations.Parameter.xLxiSyncMode_RW);
                            // The parameter is a double and is compared with the integer value of
                            // each `LxiSyncMode` member.
                            bool isLxiSending = lxiSyncMode == Convert.ToInt32(LxiSyncMode.Sending);
                            bool isLxiReceiving = lxiSyncMode == Convert.ToInt32(LxiSyncMode.Receiving);
                            bool isLxiReceivingSending = lxiSyncMode == Convert.ToInt32(LxiSyncMode.ReceiveSend);
                            // `bounds` begins 10 DIP into the cell at 24×16 DIP; `bounds.X` then
                            // serves as a cursor that moves right after each symbol, so the
                            // symbols line up left to right.
                            RectangleF bounds =
                            new RectangleF(cellBounds.X + DIP.ToPixels(10),
                                cellBounds.Y,
                                DIP.ToPixels(24),
                                DIP.ToPixels(16));
                            #region Temperatur
                            TemperatureStatus TempStatus = Device.Status.TemperatureStatus;
                            if (TempStatus != null)
                            {
                                // The CPU temperature is divided by 1000 before formatting, so a
                                // reading of 45300 is formatted as 45.3 and then followed by a
                                // degree sign; zero or negative readings are skipped.
                                if (TempStatus.CPUTemp > 0)
                                {
                                    Icon icon = ResTpcControls.CPU_16x16;
                                    string tempString = Solrilor.Utils.StringUtils.NumberToString(TempStatus.CPUTemp / 1000.0,
                                        Solrilor.Utils.NumberFormattingMode.Standard, 1, "NoUnit");
                                    string textString = String.Format("{0}°", tempString);
                                    SizeF txtSize = g.MeasureString(textString, Control.Font);
                                    RectangleF imageBounds =
                                    new RectangleF(bounds.X, bounds.Y, icon.Width, cellBounds.Height);
                                    RectangleF textBounds =
                                    new RectangleF(imageBounds.Right + DIP.ToPixels(2), bounds.Y,
                                        txtSize.Width, cellBounds.Height);

                                    g.DrawIcon(icon, new Rectangle(
                                        (int)imageBounds.X,
                                        (int)imageBounds.Y,
                                        (int)imageBounds.Width,
                                        (int)imageBounds.Height));
                                    Solrilor.Utils.DrawingHelper.RenderText(g, textString, Control.Font, Brushes.Black, textBounds, ContentAlignment.MiddleCenter);
                                    // Moves past the icon and its text plus a 10 DIP gap; the
                                    // board temperature below uses a 6 DIP gap.
                                    bounds.X += imageBounds.Width + textBounds.Width + DIP.ToPixels(10);
                                }
                                if (TempStatus.BoardTemp != null)
                                {
                                    // The board address is a character, so 'A' gives index 0 and
                                    // 'C' gives 2; `WithinRange` keeps that index inside the
                                    // temperature array.
                                    int id = Board.BoardAddress - 'A';
                                    if (Solrilor.Utils.Collections.CollectionHelper.WithinRange(TempStatus.BoardTemp, id))
                                    {
                                        int temp = TempStatus.BoardTemp[id];
                                        if (temp > 0)
                                        {
                                            Icon icon = Solrilor.TransPC.ControlPanel.ResTpcControls.Board_22x16;
                                            string tempString = Solrilor.Utils.StringUtils.NumberToString(temp / 1000.0,
                                                Solrilor.Utils.NumberFormattingMode.Standard, 1, "NoUnit");
                                            string textString = String.Format("{0}°", tempString);
                                            SizeF txtSize = g.MeasureString(textString, Control.Font);
                                            RectangleF imageBounds =
                                            new RectangleF(bounds.X, bounds.Y, icon.Width, cellBounds.Height);
                                            RectangleF textBounds =
                                            new RectangleF(imageBounds.Right + DIP.ToPixels(2), bounds.Y,
                                                txtSize.Width, cellBounds.Height);

                                            g.DrawIcon(icon, new Rectangle(
                                                (int)imageBounds.X,
                                                (int)imageBounds.Y,
                                                (int)imageBounds.Width,
                                                (int)imageBounds.Height));
                                            Solrilor.Utils.DrawingHelper.RenderText(g, textString, Control.Font, Brushes.Black, textBounds, ContentAlignment.MiddleCenter);
                                            bounds.X += imageBounds.Width + textBounds.Width + DIP.ToPixels(6);
                                        }
                                    }
                                }
                            }
                            #endregion
                            // SyncLink and PPS icons are drawn in that order, each moving the
                            // cursor by its own width plus 2 DIP.
                            if (isSynclink)
                            {
                                Size size = Solrilor.Utils.GDI.DIP.ToPixels(ResTpcControls.SyncLink_16x16.Size);
                                Rectangle rect = new Rectangle((int)bounds.X, (int)bounds.Y, size.Width, size.Height);
                                g.DrawIcon(ResTpcControls.SyncLink_16x16, rect);
                                bounds.X += rect.Width + DIP.ToPixels(2);
                            }
                            if (isPPS)
                            {
                                Size size = Solrilor.Utils.GDI.DIP.ToPixels(ResTpcControls.PPS_32x16.Size);
                                Rectangle rect = new Rectangle((int)bounds.X, (int)bounds.Y, size.Width, size.Height);
                                g.DrawIcon(ResTpcControls.PPS_32x16, rect);
                                bounds.X += rect.Width + DIP.ToPixels(2);
                            }
                            // The combined receive-and-send mode draws a single icon; otherwise
                            // the receiving and sending icons are each drawn when their own mode
                            // matches. The LXI icons advance with no gap.
                            if (isLxiReceivingSending)
                            {
                                Size size = Solrilor.Utils.GDI.DIP.ToPixels(ResTpcControls.Lxi_Receiving_Sending_32x16.Size);
                                Rectangle rect = new Rectangle((int)bounds.X, (int)bounds.Y, size.Width, size.Height);
                                g.DrawIcon(ResTpcControls.Lxi_Receiving_Sending_32x16, rect);
                                bounds.X += rect.Width;
                            }
                            else
                            {
                                if (isLxiReceiving)
                                {
                                    Size size = Solrilor.Utils.GDI.DIP.ToPixels(ResTpcControls.Lxi_Receiving_32x16.Size);
                                    Rectangle rect = new Rectangle((int)bounds.X, (int)bounds.Y, size.Width, size.Height);
                                    g.DrawIcon(ResTpcControls.Lxi_Receiving_32x16, rect);
                                    bounds.X += rect.Width;
                                }
                                if (isLxiSending)
                                {
                                    Size size = Solrilor.Utils.GDI.DIP.ToPixels(ResTpcControls.Lxi_Sending_32x16.Size);
                                    Rectangle rect = new Rectangle((int)bounds.X, (int)bounds.Y, size.Width, size.Height);
                                    g.DrawIcon(ResTpcControls.Lxi_Sending_32x16, rect);
                                    bounds.X += rect.Width;
                                }
                            }
                        }
                        break;
                    case DeviceCurrentState.Error:
                        // In the error state, only column 1 gets content, the red error text; the
                        // other cells keep what the base drew.
                        RenderError(g, cellBounds, index);
                        break;
                }
            }
            catch (Exception)
            {
                // A failing device read or drawing call ends up here, so the row shows the error
                // text and the exception does not leave the paint routine.
                RenderError(g, cellBounds, index);
            }
            return false;
        }

        /// <summary>
        /// Draws only in column 1. It appends ": Could not connect to device" to the row text,
        /// writes it in red and resizes the column the same way the normal path does.
        /// </summary>
        void RenderError(Graphics g, RectangleF cellBounds, int index)
        {
            if (index == 1)
            {
                using (Font f = new Font("Microsoft Sans Serif", 8))
                {
                    string errorText = String.Format("{0} : Could not connect to device", Text);
                    SizeF txtSize = g.MeasureString(errorText, f);
                    AssociatedColumns.Columns[index].Width = Solrilor.Utils.GDI.DIP.FromPixels(txtSize.Width + 10f);
                    Solrilor.Utils.DrawingHelper.RenderText(g, errorText, f, Brushes.Red, cellBounds, ContentAlignment);
                }
            }
        }
    }
}
