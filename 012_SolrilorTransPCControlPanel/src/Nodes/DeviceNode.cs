/*
 * Shows one device as a group row in a table, with four columns: an icon, a header with the
 * device's name, a free-disk bar and a strip of status symbols. The constructor creates the
 * columns in a fixed order, and the index constants select what is measured and painted in each
 * one. Measuring and painting both read the device's current state and info on every call. A
 * disk-space event from the device triggers a repaint, and DisposeEvents removes that handler
 * again. Simulated hardware gets an amber background, and errors or offline devices show red text
 * in the header cell.
 */
namespace Solrilor.TransPC.ControlPanel.Nodes
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Solrilor.Controls.Table;
    using Solrilor.Controls.Table.Elements;
    using Solrilor.Controls.Table.Nodes;
    using Solrilor.TpcAccess.Enumerations;
    using Solrilor.TransPC.Devices.Api2;
    using Solrilor.Utils;
    using GDI = Solrilor.Utils.GDI;

    /// <summary>
    /// Group row that measures and paints its cells from the Device passed to the constructor; the
    /// Device cannot be replaced after construction because its setter is private.
    /// </summary>
    internal class DeviceNode : Group
    {
        /// <summary>
        /// Cell indices used by MeasureCellSize, PaintCell and RenderError; they must match the
        /// order in which the constructor adds the columns: icon 0, device 1, free disk 2, status
        /// 3.
        /// </summary>
        public const int IconId = 0;

        public const int BoardId = 1;

        public const int FreeDiskId = 2;

        public const int StatusSymbols = 3;

        private Device _device;

        public DeviceNode(Device device, float height)
            : 
       base(height)
        {
            // Device must be assigned before the event subscription below, which reads it through
            // the property.
            Device = device;

            // Icon Column
            var iconColumn = new Column("Icon", true, true);
            iconColumn.Width = 25;

            // Name Column
            var deviceColumn = new Column("Device", true, true);
            // Widths are starting values only; the BoardId column is resized to its text each time
            // that cell is painted.
            deviceColumn.Width = 250;

            var freeSpaceColumn = new Column("Freedisk Space", true, true);
            freeSpaceColumn.Width = 100;

            var infoColumn = new Column("Status", true, true);
            infoColumn.Width = 250;

            // Define the columns.
            AssociatedColumns.Columns.Add(iconColumn);
            // The icon column was added just before this one at index 0; keep these adds in this
            // order, because cell content is chosen by index and not by column name.
            AssociatedColumns.Columns.Add(deviceColumn);
            AssociatedColumns.Columns.Add(freeSpaceColumn);
            AssociatedColumns.Columns.Add(infoColumn);

            // The same handler is removed in DisposeEvents; removal with a new delegate works
            // because delegates compare equal by target and method.
            Device.DiskSpaceChanged += new EventHandler(Device_DiskSpaceChanged);

            RowEdit = false;
        }

        public Device Device
        {
            get
            {
                return _device;
            }

            private set
            {
                _device = value;
            }
        }

        /// <summary>
        /// Header text built from the device info on every read, so a renamed device shows up on
        /// the next paint; simulated hardware gets a trailing "DEMO" marker after the URL.
        /// </summary>
        public override string Text
        {
            get
            {
                var deviceInfo = Device.Info;
                if (!Device.Info.IsSimulatedHardware)
                {
                    return $"Device: {deviceInfo.DeviceName}  ({deviceInfo.Url})";
                }
                else
                {
                    return $"Device: {deviceInfo.DeviceName}  ({deviceInfo.Url})   DEMO";
                }
            }
        }

        /// <summary>
        /// Read-through values from the device info, passed to the free-disk bar as value and
        /// maximum.
        /// </summary>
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
        /// Detaches from the device so that it stops calling Refresh on a disposed node.
        /// </summary>
        protected override void DisposeEvents()
        {
            base.DisposeEvents();

            Device.DiskSpaceChanged -= new EventHandler(Device_DiskSpaceChanged);
        }

        /// <summary>
        /// Fired by the device when its disk space changes; repainting makes the free-disk bar read
        /// the new values.
        /// </summary>
        private void Device_DiskSpaceChanged(object sender, EventArgs e)
        {
            Refresh();
        }

        /// <summary>
        /// Gives custom sizes only for the header and free-disk cells; other indices use the base
        /// measurement.
        /// </summary>
        public override SizeF MeasureCellSize(TableGraphicContext ctx, SizeF cellSize, int index, object value)
        {
            var g = ctx.Graphics;
            if (index == BoardId)
            {
                // In the Error state the header is measured together with the could-not-connect
                // message, so the cell is wide enough for the longer red text. The width of "AA"
                // is added as padding.
                var state = Device.Status.DeviceCurrentState;

                if (state == DeviceCurrentState.Error)
                {
                    using (var font = new Font("Microsoft Sans Serif", 8.0f))
                    {
                        var size = g.MeasureString(string.Format("{0} : " + ResTpcControls.CouldNotConnectDevice, Text), font);
                        var size2 = g.MeasureString("AA", font);
                        return new SizeF(size.Width + size2.Width, size.Height);
                    }
                }
                else
                {
                    using (var font = new Font("Microsoft Sans Serif", 8.0f))
                    {
                        var size = g.MeasureString(Text, font);
                        var size2 = g.MeasureString("AA", font);
                        return new SizeF(size.Width + size2.Width, size.Height);
                    }
                }
            }

            // Sized for "1000.00 GB" as a wide label; for example, a measured 80 x 20 gives 80 *
            // 1.5 + 2 = 122 wide and 22 high.
            if (index == FreeDiskId)
            {
                using (var font = new Font("Arial", 10.0f))
                {
                    var maxSizeString = "1000.00 GB";
                    var maxFreeSize = g.MeasureString(maxSizeString, font);
                    return new SizeF(maxFreeSize.Width * 1.5f + 2.0f, maxFreeSize.Height + 2.0f);
                }
            }

            return base.MeasureCellSize(ctx, cellSize, index, value);
        }

        /// <summary>
        /// After the base background, simulated hardware is filled with opaque amber across every
        /// cell, because the index is not checked.
        /// </summary>
        public override void PaintBackground(TableGraphicContext ctx, RectangleF bounds, int index)
        {
            base.PaintBackground(ctx, bounds, index);
            var g = ctx.Graphics;
            var info = Device.Info;
            if (info.IsSimulatedHardware)
            {
                using (var brush = new SolidBrush(Color.FromArgb(255, 255, 204, 0)))
                {
                    g.FillRectangle(brush, bounds);
                }
            }
        }

        /// <summary>
        /// Paints the base cell first, then adds content by device state and column index. Any
        /// state other than Ok, Error or Offline adds nothing. The method always returns false.
        /// </summary>
        public override bool PaintCell(Solrilor.Controls.Table.TableGraphicContext ctx, RectangleF cellBounds, int index, object value)
        {
            base.PaintCell(ctx, cellBounds, index, value);
            var g = ctx.Graphics;

            // Any exception while reading state, boards, parameters or temperatures is caught, and
            // RenderError is drawn in place of the content.
            try
            {
                switch (Device.Status.DeviceCurrentState)
                {
                    case DeviceCurrentState.Ok:
                        if (index == IconId)
                        {
                            var icon = ResTpcControls.Computer_16x16;
                            // The icon size is converted from DIPs at the default DPI, centred in
                            // the cell, then truncated to whole pixels for DrawIcon.
                            var sizeInPixels = GDI.DIP.ToPixels(icon.Size, DrawingHelper.DefaultDPI);

                            var destBoundsF = DrawingHelper.AlignBounds(
                                cellBounds,
                                new RectangleF(0, 0, sizeInPixels.Width, sizeInPixels.Height),
                                ContentAlignment.MiddleCenter);

                            var destBounds = new Rectangle((int)destBoundsF.X, (int)destBoundsF.Y, (int)destBoundsF.Width, (int)destBoundsF.Height);
                            g.DrawIcon(icon, destBounds);
                        }
                        else if (index == BoardId)
                        {
                            using (var font = new Font("Microsoft Sans Serif", 8.0f))
                            {
                                // The column width is set to the measured text plus 10 px,
                                // converted back to DIPs, so the column grows to fit the header
                                // while painting. The row height stays the same.
                                var size = g.MeasureString(Text, font);
                                // Changing the rowHeight would change the size of the children we do not want to.
                                AssociatedColumns.Columns[index].Width = GDI.DIP.FromPixels(size.Width + 10);
                                DrawingHelper.RenderText(g, Text, font, Brushes.Black, cellBounds, ContentAlignment);
                            }
                        }
                        else if (index == FreeDiskId)
                        {
                            using (var font = new Font("Arial", 10.0f))
                            {
                                var progressBounds = cellBounds;
                                // Inflating by -1 shrinks the bar by one pixel on every side,
                                // leaving a 1 px margin inside the cell.
                                progressBounds.Inflate(-1.0f, -1.0f);

                                // The bar is drawn with a range of 0 to TotalDiskSpace and the
                                // current value FreeDiskSpace.
                                FreeHarddiskSpace.Render(g, DrawingHelper.AlignBounds(cellBounds, progressBounds, ContentAlignment.MiddleCenter), font, 0, TotalDiskSpace, FreeDiskSpace);
                            }
                        }
                        else if (index == StatusSymbols)
                        {
                            // Symbols are drawn only when the device has at least one board, and
                            // the PPS and LXI flags come from the first input of the first board.
                            // With no boards the cell stays empty.
                            if (Device.Boards.Count > 0)
                            {
                                var isSyncLinkOn = Device.Info.SyncLinkMode == SyncLinkMode.Detected;
                                var isPPSOn = Device.Boards[0].Inputs[0].GetParameter(Parameter.HwUseEdgeInPps) == 1;
                                // An LXI mode of 3 draws one combined icon, and modes 1 and 2 each
                                // draw a single icon. Any other value draws no LXI icon.
                                var lxiMode = Device.Boards[0].Inputs[0].GetParameter(Parameter.HwLxiModeEnable);
                                var isLxi = lxiMode == 1;
                                var isLxiSend = lxiMode == 2;
                                var isLxiBoth = lxiMode == 3;

                                // right is a running x cursor that starts 10 DIP inside the cell.
                                // Each symbol drawn moves it past itself in this order: CPU
                                // temperature, board temperature, SyncLink, PPS, LXI.
                                var right = cellBounds.X + GDI.DIP.ToPixels(10);
                                var top = cellBounds.Y;

                                var temperature = Device.Status.TemperatureStatus;
                                if (temperature != null)
                                {
                                    // The raw value is divided by 1000 and formatted to one
                                    // decimal, so 45300 becomes 45.3 followed by a degree sign.
                                    // Zero or negative readings are skipped.
                                    if (temperature.CPUTemp > 0)
                                    {
                                        var cpuIcon = ResTpcControls.CPU_16x16;
                                        var cpuString = (temperature.CPUTemp / 1000.0).NumberToString(NumberFormattingMode.DefaultUnits, 1, "NoUnit");
                                        var cpuTextWithDegreeSymbol = cpuString + "°";
                                        var measuredString = g.MeasureString(cpuTextWithDegreeSymbol, Control.Font);
                                        // The icon box uses the icon's own width and the full cell
                                        // height, and the text box starts 2 DIP to its right,
                                        // sized to the measured text.
                                        var cpuIconBounds = new RectangleF(right, top, cpuIcon.Width, cellBounds.Height);
                                        var cpuTextBounds = new RectangleF(cpuIconBounds.Right + GDI.DIP.ToPixels(2), top, measuredString.Width, cellBounds.Height);

                                        g.DrawIcon(cpuIcon, new Rectangle((int)cpuIconBounds.X, (int)cpuIconBounds.Y, (int)cpuIconBounds.Width, (int)cpuIconBounds.Height));
                                        DrawingHelper.RenderText(g, cpuTextWithDegreeSymbol, Control.Font, Brushes.Black, cpuTextBounds, ContentAlignment.MiddleCenter);

                                        right += cpuIconBounds.Width + cpuTextBounds.Width + GDI.DIP.ToPixels(10);
                                    }

                                    if (temperature.BoardTemp != null)
                                    {
                                        // Finds the hottest board, starting from 0, so an empty
                                        // array or one with only non-positive readings leaves 0
                                        // and hides the symbol. For example, {41000, 52500, 0}
                                        // gives 52500, shown as 52.5°.
                                        int maxBoardTemp = 0;
                                        for (int i = 0; i < temperature.BoardTemp.Length; ++i)
                                        {
                                            if (temperature.BoardTemp[i] > maxBoardTemp)
                                            {
                                                maxBoardTemp = temperature.BoardTemp[i];
                                            }
                                        }

                                        if (maxBoardTemp > 0)
                                        {
                                            var boardIcon = ResTpcControls.Board_22x16;
                                            var boardString = (maxBoardTemp / 1000.0).NumberToString(NumberFormattingMode.DefaultUnits, 1, "NoUnit");
                                            var boardTextWithDegreeSymbol = boardString + "°";
                                            var measuredString = g.MeasureString(boardTextWithDegreeSymbol, Control.Font);
                                            var boardIconBounds = new RectangleF(right, top, boardIcon.Width, cellBounds.Height);
                                            var boardTextBounds = new RectangleF(boardIconBounds.Right + GDI.DIP.ToPixels(2), top, measuredString.Width, cellBounds.Height);

                                            g.DrawIcon(boardIcon, new Rectangle((int)boardIconBounds.X, (int)boardIconBounds.Y, (int)boardIconBounds.Width, (int)boardIconBounds.Height));
                                            DrawingHelper.RenderText(g, boardTextWithDegreeSymbol, Control.Font, Brushes.Black, boardTextBounds, ContentAlignment.MiddleCenter);

                                            // A 6 DIP gap follows the board reading, compared with
                                            // 10 DIP after the CPU reading.
                                            right += boardIconBounds.Width + boardTextBounds.Width + GDI.DIP.ToPixels(6);
                                        }
                                    }
                                }
                                
                                if (isSyncLinkOn)
                                {
                                    var syncSizeInPixels = GDI.DIP.ToPixels(ResTpcControls.SyncLink_16x16.Size, DrawingHelper.DefaultDPI);
                                    // These icons are placed at the top of the cell, not centred
                                    // vertically like the icon column.
                                    var syncDestBounds = new Rectangle((int)right, (int)top, syncSizeInPixels.Width, syncSizeInPixels.Height);
                                    g.DrawIcon(ResTpcControls.SyncLink_16x16, syncDestBounds);
                                    right += syncDestBounds.Width + GDI.DIP.ToPixels(2);
                                }

                                if (isPPSOn)
                                {
                                    var ppsSizeInPixels = GDI.DIP.ToPixels(ResTpcControls.PPS_32x16.Size, DrawingHelper.DefaultDPI);
                                    var ppsDestBounds = new Rectangle((int)right, (int)top, ppsSizeInPixels.Width, ppsSizeInPixels.Height);
                                    g.DrawIcon(ResTpcControls.PPS_32x16, ppsDestBounds);
                                    right += ppsDestBounds.Width + GDI.DIP.ToPixels(2);
                                }

                                if (isLxiBoth)
                                {
                                    var lxiSizeInPixels = GDI.DIP.ToPixels(ResTpcControls.Lxi_Receiving_Sending_32x16.Size, DrawingHelper.DefaultDPI);
                                    var lxiDestBounds = new Rectangle((int)right, (int)top, lxiSizeInPixels.Width, lxiSizeInPixels.Height);
                                    g.DrawIcon(ResTpcControls.Lxi_Receiving_Sending_32x16, lxiDestBounds);
                                    // The LXI icons are the last symbols drawn, so no trailing gap
                                    // is added.
                                    right += lxiDestBounds.Width;

                                }
                                else
                                {
                                    if (isLxiSend)
                                    {
                                        var lxiSizeInPixels = GDI.DIP.ToPixels(ResTpcControls.Lxi_Receiving_32x16.Size, DrawingHelper.DefaultDPI);
                                        var lxiDestBounds = new Rectangle((int)right, (int)top, lxiSizeInPixels.Width, lxiSizeInPixels.Height);
                                        g.DrawIcon(ResTpcControls.Lxi_Receiving_32x16, lxiDestBounds);
                                        right += lxiDestBounds.Width;
                                    }

                                    if (isLxi)
                                    {
                                        var lxiSizeInPixels = GDI.DIP.ToPixels(ResTpcControls.Lxi_Sending_32x16.Size, DrawingHelper.DefaultDPI);
                                        var lxiDestBounds = new Rectangle((int)right, (int)top, lxiSizeInPixels.Width, lxiSizeInPixels.Height);
                                        g.DrawIcon(ResTpcControls.Lxi_Sending_32x16, lxiDestBounds);
                                        right += lxiDestBounds.Width;
                                    }
                                }
                            }
                        }

                        break;

                    // An errored or offline device keeps its computer icon. For the other cells
                    // RenderError draws text only in the header, so the free-disk and status cells
                    // stay blank apart from their background.
                    case DeviceCurrentState.Error:
                    case DeviceCurrentState.Offline:
                        if (index == IconId)
                        {
                            var icon = ResTpcControls.Computer_16x16;
                            var sizeInPixels = GDI.DIP.ToPixels(icon.Size, DrawingHelper.DefaultDPI);

                            var destBoundsF = DrawingHelper.AlignBounds(
                                cellBounds,
                                new RectangleF(0, 0, sizeInPixels.Width, sizeInPixels.Height),
                                ContentAlignment.MiddleCenter);

                            var destBounds = new Rectangle((int)destBoundsF.X, (int)destBoundsF.Y, (int)destBoundsF.Width, (int)destBoundsF.Height);
                            g.DrawIcon(icon, destBounds);
                        }
                        else
                        {
                            RenderError(g, cellBounds, index);
                        }

                        break;
                }
            }
            catch (Exception)
            {
                // Reached from either state branch, so a failure in the Ok branch also shows the
                // red header.
                RenderError(g, cellBounds, index);
            }

            return false;
        }

        /// <summary>
        /// Draws the header followed by the could-not-connect message in red, and only for the
        /// BoardId cell. Like the Ok path, it widens that column to the text plus 10 px. Other
        /// indices draw nothing.
        /// </summary>
        private void RenderError(Graphics g, RectangleF cellBounds, int index)
        {
            if (index == BoardId)
            {
                using (var font = new Font("Microsoft Sans Serif", 8.0f))
                {
                    string errorText = string.Format("{0} :" + ResTpcControls.CouldNotConnectDevice, Text);
                    var size = g.MeasureString(errorText, font);
                    // Changing the rowHeight would change the size of the children we do not want to.
                    AssociatedColumns.Columns[index].Width = GDI.DIP.FromPixels(size.Width + 10);
                    DrawingHelper.RenderText(g, errorText, font, Brushes.Red, cellBounds, ContentAlignment);
                }
            }
        }
    }
}
