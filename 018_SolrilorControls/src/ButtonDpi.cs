/*
 * Draws a push button with the visual-style ButtonRenderer and centres an image on it. Mouse
 * enter, leave, down and up set hot and pressed flags and repaint. OnPaint picks Disabled,
 * Pressed, Hot or Normal in that order of priority. The image is chosen, scaled by DPI and greyed
 * when disabled, and the copies made for drawing are disposed afterwards. A ListChanged event from
 * the image collection also triggers a repaint.
 */
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace Solrilor.Controls
{
    public class ButtonDpi : Control
    {
        public ButtonDpi()
        {
            // Assigning through the property hooks ListChanged, so changes to the collection
            // redraw the button.
            this.ImageCollection = new ImageDpiCollection();
        }

        [Browsable(true), DefaultValue(96.0F), RefreshProperties(RefreshProperties.Repaint)]
        public float ImageDpi { get; set; } = 96.0f;

        [Browsable(true), DefaultValue(null), RefreshProperties(RefreshProperties.Repaint)]
        public Image Image { get; set; }

        private ImageDpiCollection _imageCollection;

        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ImageDpiCollection ImageCollection
        {
            get
            {
                return this._imageCollection;
            }
            set
            {
                // Detaching from the old collection before the swap means only the current
                // collection repaints this control. Null detaches without attaching anything.
                if (this._imageCollection != null)
                {
                    this._imageCollection.ListChanged -= new EventHandler<ListChangedEventArgs<ImageDpiDescription>>(this._imageCollection_ListChanged);
                }
                this._imageCollection = value;
                if (this._imageCollection != null)
                {
                    this._imageCollection.ListChanged += new EventHandler<ListChangedEventArgs<ImageDpiDescription>>(this._imageCollection_ListChanged);
                }
            }
        }

        private void _imageCollection_ListChanged(object sender, ListChangedEventArgs<ImageDpiDescription> e)
        {
            this.Refresh();
        }

        private bool _mouseHot;

        private bool _mousePressed;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Pressed stays set until OnMouseUp, and the paint order lets it take priority over
            // hot.
            this._mousePressed = true;
            this.Refresh();

            base.OnMouseDown(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            var prevMouseHot = this._mouseHot;
            this._mouseHot = true;
            // The control repaints only when the hot flag actually flips.
            if (this._mouseHot != prevMouseHot)
            {
                this.Refresh();
            }
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            var prevMouseHot = this._mouseHot;
            this._mouseHot = false;
            if (this._mouseHot != prevMouseHot)
            {
                this.Refresh();
            }
            base.OnMouseLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            this._mousePressed = false;
            this.Refresh();

            base.OnMouseUp(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Passing null through the setter removes the ListChanged subscription after the
                // collection is disposed.
                this.ImageCollection.Dispose();
                this.ImageCollection = null;
            }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            var g = pevent.Graphics;
            g.Clear(this.BackColor);

            // Enabled is checked first, so a disabled button is never drawn pressed or hot even if
            // those flags are still set.
            if (!this.Enabled)
            {
                ButtonRenderer.DrawButton(g, this.ClientRectangle, PushButtonState.Disabled);
            }
            else
            {
                if (this._mousePressed)
                {
                    ButtonRenderer.DrawButton(g, this.ClientRectangle, PushButtonState.Pressed);
                }
                else
                {
                    if (this._mouseHot)
                    {
                        ButtonRenderer.DrawButton(g, this.ClientRectangle, PushButtonState.Hot);
                    }
                    else
                    {
                        ButtonRenderer.DrawButton(g, this.ClientRectangle, PushButtonState.Normal);

                    }
                }
            }

            //Image
            float dpi = this.ImageDpi;
            // Images from the collection bring their own DPI through the out parameter; only the
            // fallback Image uses ImageDpi.
            var image = this.ImageCollection.FindNearestDpiImage(out dpi);
            if(image == null && this.Image != null)
            {
                image = this.Image;
                dpi = this.ImageDpi;
            }
            if (image != null)
            {
                // The pixel size from DIP.ToPixels drives both the resize and the centred bounds,
                // so the image is drawn at exactly its resized size.
                var s = DIP.ToPixels(image.Width, image.Height, dpi);
                var resized = image.ResizeImage(s.Width, s.Height);
                image = resized;
                if (!this.Enabled)
                {
                    image = image.CreateDisabledImage();
                }
                var bounds = this.ClientRectangle.ToFloat().AlignBounds(new RectangleF(0, 0, s.Width, s.Height), System.Drawing.ContentAlignment.MiddleCenter);
                g.DrawImageUnscaled(image, bounds);
                // The resized and disabled copies made above are disposed.
                if (!this.Enabled)
                {
                    image.Dispose();
                }
                resized.Dispose();
            }
        }
    }
}
