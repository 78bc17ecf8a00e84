/*
 * Draws one table row for a discovered device, and puts a real WinForms "Website" button on top of
 * one of its cells. Cell 2 shows the device address, with the host replaced by its local DNS name
 * when one is known. Cell 3 hosts the button, and cell 4 shows a green "Connected" badge when the
 * device belongs to the current TransPC system. The node subscribes to TpcSystemHolder's static
 * connect and disconnect events so it can repaint, and it removes those handlers in DisposeEvents.
 * The button is added to the table's controls once a table control is attached, and it is removed
 * and disposed in OnDisposing.
 */
using Solrilor.Controls.Table;
using Solrilor.Controls.Table.Nodes;
using Solrilor.NetworkTpcFinder;
using Solrilor.TransPC.Devices.Api2;
using Solrilor.Utils;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.TransPC.Devices.UserInterface.Nodes
{
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310")]
    public class DeviceInfoNode : Group
    {
        /// <summary>
        /// A real control owned by this node, not drawn by the table; it lives in the table's
        /// control collection, and PaintCell moves it on each paint.
        /// </summary>
        private Button _btWebsite;

        public DeviceInfoNode(float height)
            : base(height)
        {
            // The button starts disabled and is enabled only after the website checks in
            // OnControlChanged or OnBindableCellItemsChanged. The row height is set from the
            // button height at this point.
            this.BtWebsite = new Button();
            this.BtWebsite.Text = "Website";
            this.BtWebsite.AutoSize = true;
            this.BtWebsite.Enabled = false;
            this.Height = this.BtWebsite.Height;

            this.RowEdit = false;
            // These static events hold a reference to this node until DisposeEvents removes the
            // handlers.
            TpcSystemHolder.DeviceConnected += new EventHandler<ConfigurationChangedEventArgs>(this.TpcSystemHolder_DeviceConnected);
            TpcSystemHolder.DevicesDisconnected += new EventHandler<DevicesEventArgs>(this.TpcSystemHolder_DeviceDisconnected);
        }

        public event EventHandler WebsiteClicked;

        private void TpcSystemHolder_DeviceConnected(object sender, ConfigurationChangedEventArgs e)
        {
            this.Refresh();
        }

        private void TpcSystemHolder_DeviceDisconnected(object sender, DevicesEventArgs e)
        {
            this.Refresh();
        }

        public Button BtWebsite
        {
            get => this._btWebsite;
            private set => this._btWebsite = value;
        }

        /// <summary>
        /// Null whenever the bound model value is not a DeviceInformation, including when nothing
        /// is bound.
        /// </summary>
        public DeviceInformation DeviceInformation
        {
            get
            {
                if (this.BindableModelValue is DeviceInformation)
                {
                    return (DeviceInformation)this.BindableModelValue;
                }
                return null;
            }
        }

        /// <summary>
        /// Reverses OnControlChanged: it unhooks Click, takes the button out of the table's
        /// controls, then disposes it and clears the reference.
        /// </summary>
        protected override void OnDisposing()
        {
            base.OnDisposing();
            this.BtWebsite.Click -= this._btWebsite_Click;
            this.Control.Table.Controls.Remove(this.BtWebsite);
            this.BtWebsite.Dispose();
            this.BtWebsite = null;
        }

        protected override void OnControlChanged(TableControl control)
        {
            base.OnControlChanged(control);
            // The Parent check means the button is added and Click is hooked once, even if the
            // table control is set again later. VHM devices never get the button enabled here;
            // other devices are probed with NetworkHelper.HasWebsite, and the LXIDevice it returns
            // is not used.
            if (control != null && this.BtWebsite.Parent == null)
            {
                control.Table.Controls.Add(this.BtWebsite);
                this.BtWebsite.Click += this._btWebsite_Click;
                LXIDevice device;
                this.BtWebsite.Enabled = !this.DeviceInformation.IsVhm && NetworkHelper.HasWebsite(this.DeviceInformation.DeviceIP, out device);
            }
        }

        /// <summary>
        /// Recomputes the button state from WebPageAddress alone whenever the bound cell items
        /// change, replacing whatever OnControlChanged decided; IsVhm is not consulted here.
        /// </summary>
        protected override void OnBindableCellItemsChanged()
        {
            base.OnBindableCellItemsChanged();
            DeviceInformation devInfo = this.DeviceInformation;
            if (devInfo != null)
            {
                this.BtWebsite.Enabled = !String.IsNullOrEmpty(devInfo.WebPageAddress);
            }
        }

        /// <summary>
        /// Re-raises the click with this node as sender, so handlers get the row instead of the
        /// button.
        /// </summary>
        private void _btWebsite_Click(object sender, EventArgs e)
        {
            if (this.WebsiteClicked != null)
            {
                this.WebsiteClicked(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A device counts as connected in two cases. The first is when its address is local and on
        /// the same port as the system's LocalAddress. Otherwise, its exact address string must
        /// appear in system.Urls. With no bound device or no current system, the result is false.
        /// </summary>
        private bool IsConnected
        {
            get
            {
                if (this.BindableModelValue is DeviceInformation)
                {
                    DeviceInformation device = this.DeviceInformation;
                    if (device != null)
                    {
                        TransPCSystem system = TpcSystemHolder.TheTpcSystem;
                        if (system != null)
                        {
                            bool isLocal = NetHelper.IsLocalAddress(device.DeviceAddress);
                            if (isLocal && !String.IsNullOrEmpty(system.LocalAddress) && NetHelper.IsSamePort(device.DeviceAddress, system.LocalAddress))
                            {
                                return true;
                            }
                            else
                            {
                                return system.Urls.Contains(device.DeviceAddress);
                            }
                        }
                    }
                }
                return false;
            }
        }

        protected override void DisposeEvents()
        {
            // Removing a freshly created delegate works because delegates compare equal when their
            // target and method match.
            TpcSystemHolder.DeviceConnected -= new EventHandler<ConfigurationChangedEventArgs>(this.TpcSystemHolder_DeviceConnected);
            TpcSystemHolder.DevicesDisconnected -= new EventHandler<DevicesEventArgs>(this.TpcSystemHolder_DeviceDisconnected);
            base.DisposeEvents();
        }

        /// <summary>
        /// Makes a row at least as tall as the button: with a 18-pixel cell and a 23-pixel button,
        /// the result is 23 pixels high at the given width.
        /// </summary>
        public override SizeF MeasureCellSize(TableGraphicContext ctx, SizeF size, int index, object value)
        {
            if (this.BtWebsite.Height > size.Height)
            {
                return new SizeF(size.Width, this.BtWebsite.Height);
            }
            return base.MeasureCellSize(ctx, size, index, value);
        }

        /// <summary>
        /// Any exception while painting is swallowed, and base.PaintCell is still called for every
        /// index.
        /// </summary>
        public override Boolean PaintCell(TableGraphicContext ctx, RectangleF cellBounds, int index, object value)
        {
            try
            {
                Graphics ctxGraphics = ctx.Graphics;
                if (index == 2)
                {
                    DeviceInformation devInfo = this.DeviceInformation;
                    if (devInfo != null)
                    {
                        string address = devInfo.DeviceAddress;
                        // When a local DNS name is known, the text matched by
                        // RegexPatterns.AddressWithPort is replaced with "dnsname:port" for
                        // display; the stored address is unchanged.
                        if (!String.IsNullOrEmpty(devInfo.LocalDNSAddress))
                        {
                            string hostPort = String.Format("{0}:{1}", devInfo.LocalDNSAddress, devInfo.DevicePort);
                            address = RegexPatterns.AddressWithPort.Replace(devInfo.DeviceAddress, hostPort);
                        }
                        ctxGraphics.RenderText(address, this.BtWebsite.Font, Brushes.Black, cellBounds, ContentAlignment.MiddleLeft);
                    }
                }
                else if (index == 3)
                {
                    RectangleF buttonBounds = cellBounds.AlignBounds(this.BtWebsite.Bounds, ContentAlignment.MiddleCenter);
                    // AutoScrollPosition is negative once the panel is scrolled, so adding it
                    // converts table coordinates into the panel's visible client coordinates.
                    this.BtWebsite.Location = new Point((int)buttonBounds.X + this.TablePanel.AutoScrollPosition.X, (int)buttonBounds.Y + this.TablePanel.AutoScrollPosition.Y);
                }
                else if (index == 4)
                {
                    if (this.IsConnected)
                    {
                        SizeF trueSize = ctxGraphics.MeasureString(ResTransPC.Connected, this.BtWebsite.Font);
                        // The badge is one letter wider than the text, which leaves about half a
                        // letter of padding on each side when centred. Its height is the larger of
                        // the button height and the text height, so it lines up with the button's
                        // row.
                        SizeF letterSize = ctxGraphics.MeasureString("A", this.BtWebsite.Font);
                        Int32 height = (Int32)Math.Max(this.BtWebsite.Height, trueSize.Height);
                        RectangleF boundsRect = new RectangleF(0, 0, trueSize.Width + letterSize.Width, height);
                        RectangleF bounds = cellBounds.AlignBounds(boundsRect, ContentAlignment.MiddleCenter);

                        ctxGraphics.FillRectangle(Brushes.LightGreen, bounds);
                        ctxGraphics.DrawRectangle(Pens.Gray, bounds);
                        ctxGraphics.RenderText(ResTransPC.Connected, this.BtWebsite.Font, Brushes.Black, bounds, ContentAlignment.MiddleCenter);
                    }
                }
            }
            catch (Exception)
            {
            }
            return base.PaintCell(ctx, cellBounds, index, value);
        }

        public override void PaintBackground(TableGraphicContext ctx, RectangleF bounds, int index)
        {
            base.PaintBackground(ctx, bounds, index);
            Graphics ctxGraphics = ctx.Graphics;
            // Shades cells with odd indexes light gray over the base background, which gives
            // alternating columns.
            if (index % 2 != 0)
            {
                ctxGraphics.FillRectangle(Brushes.LightGray, bounds);
            }
        }
    }
}
