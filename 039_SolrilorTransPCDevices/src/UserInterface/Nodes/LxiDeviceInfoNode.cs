/*
 * Paints one read-only table row describing an LXI instrument found on the network, with a light
 * blue background behind every cell. The cells take their text from the bound LXIDevice and from
 * its first interface, read as NetworkInformation. Columns 0–5 show network settings and columns
 * 6–11 show identity, firmware and LXI details. If the bound value is not an LXIDevice, the row is
 * left blank.
 */
using Solrilor.Controls.Table;
using Solrilor.Controls.Table.Nodes;
using Solrilor.NetworkTpcFinder;
using Solrilor.Utils;
using System;
using System.Drawing;

namespace Solrilor.TransPC.Devices.UserInterface.Nodes
{
    public class LxiDeviceInfoNode : Node
    {
        public LxiDeviceInfoNode(float height) :
            base(height)
        {
            // Every piece of text in PaintCell is drawn with this alignment, so all columns are
            // centred.
            this.ContentAlignment = ContentAlignment.MiddleCenter;
            this.RowEdit = false;
        }

        public override void PaintBackground(TableGraphicContext ctx, RectangleF bounds, int index)
        {
            base.PaintBackground(ctx, bounds, index);
            Graphics ctxGraphics = ctx.Graphics;
            // Fills the whole cell after the base paint, so the base background is covered
            // completely.
            ctxGraphics.FillRectangle(Brushes.LightBlue, bounds);
        }

        public override Boolean PaintCell(TableGraphicContext ctx, RectangleF cellBounds, int index, object value)
        {
            Graphics ctxGraphics = ctx.Graphics;
            // A row bound to anything other than an LXIDevice paints no text at all.
            LXIDevice device = this.BindableModelValue as LXIDevice;
            if (device != null)
            {
                // Only the first interface is shown. The explicit cast throws InvalidCastException
                // if that entry is not a NetworkInformation.
                NetworkInformation netInfo = (NetworkInformation)device.Interface[0];
                // A new 8-point font is created and disposed on every cell paint.
                using (Font font = new Font("Microsoft Sans Serif", 8))
                {
                    switch (index)
                    {
                        case 0:
                            ctxGraphics.RenderText(netInfo.Hostname, font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        case 1:
                            ctxGraphics.RenderText(netInfo.IPAddress, font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        case 2:
                            ctxGraphics.RenderText(netInfo.SubnetMask, font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        case 3:
                            ctxGraphics.RenderText(netInfo.MACAddress, font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        case 4:
                            // The booleans are rendered with ToString, so they appear as "True" or
                            // "False".
                            ctxGraphics.RenderText(netInfo.DHCPEnabled.ToString(), font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        case 5:
                            ctxGraphics.RenderText(netInfo.AutoIPEnabled.ToString(), font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        case 6:
                            ctxGraphics.RenderText(device.Manufacturer, font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        case 7:
                            ctxGraphics.RenderText(device.Model, font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        case 8:
                            ctxGraphics.RenderText(device.SerialNumber, font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        case 9:
                            ctxGraphics.RenderText(device.FirmwareRevision, font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        case 10:
                            ctxGraphics.RenderText(device.LXIClass.ToString(), font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        case 11:
                            ctxGraphics.RenderText(device.LXIVersion, font, Brushes.Black, cellBounds, this.ContentAlignment);
                            break;
                        // Indexes above 11 draw nothing.
                        default:
                            break;
                    }
                }
            }
            // Always returns false without calling base.PaintCell, unlike DeviceInfoNode, which
            // defers to the base result.
            return false;
        }
    }
}
