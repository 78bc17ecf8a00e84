/*
 * Draws a toggle control that looks like either a checkbox or a push button, then centres an image
 * on top. The mouse handlers keep hot and pressed flags, a click changes Checked, and each change
 * calls Refresh. OnPaint reads those flags together with Enabled, Appearance and FlatStyle to pick
 * a ControlPaint or ButtonRenderer style. The image comes from ImageCollection's nearest-DPI
 * match, or else from Image at ImageDpi, and DIP scales it to pixels before drawing. A
 * FlatButtonAppearanceDpi made in the constructor supplies the border colour and width, and its
 * setters repaint this control.
 */
using Solrilor.Utils;
using Solrilor.Utils.Collections;
using Solrilor.Utils.GDI;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace Solrilor.Controls
{
    public class ButtonCheckboxDpi : Control
    {
        private ImageDpiCollection _imageCollection;

        public ButtonCheckboxDpi()
        {
            // Assigning through the ImageCollection setter rather than the field subscribes
            // ListChanged, so edits to the collection repaint the control.
            this.ImageCollection = new ImageDpiCollection();
            // The appearance object keeps a reference to this control so its setters can call
            // Refresh. OnPaint draws the border only while this field is set, and this constructor
            // sets it.
            this._flatAppearance = new FlatButtonAppearanceDpi(this);
        }

        /// <summary>
        /// When false, a click can only turn Checked on; turning it off is then left to code.
        /// </summary>
        [DefaultValue(true), Browsable(true)]
        public bool ToggleOnClick { get; set; } = true;

        [DefaultValue(typeof(FlatStyle), "Standard"), Browsable(true), RefreshProperties(RefreshProperties.Repaint)]
        public FlatStyle FlatStyle { get; set; } = FlatStyle.Standard;

        /// <summary>
        /// This DPI applies only to the single Image property; images from ImageCollection carry
        /// their own DPI.
        /// </summary>
        [Browsable(true), DefaultValue(96.0F), RefreshProperties(RefreshProperties.Repaint)]
        public float ImageDpi { get; set; } = 96.0f;

        private bool _checked = false;

        [DefaultValue(false), Browsable(true), RefreshProperties(RefreshProperties.Repaint)]
        public bool Checked
        {
            get { return this._checked; }
            set
            {
                // Returning early on an unchanged value means CheckedChanged fires and the control
                // repaints only on a real change.
                if (this._checked == value)
                {
                    return;
                }

                this._checked = value;
                this.RaiseCheckedChangedEvent();
                this.Refresh();
            }
        }

        [DefaultValue(typeof(Appearance), "Normal"), Browsable(true), RefreshProperties(RefreshProperties.Repaint)]
        public Appearance Appearance { get; set; }

        private FlatButtonAppearanceDpi _flatAppearance;

        [Browsable(false)]
        public FlatButtonAppearanceDpi FlatAppearance
        {
            get { return this._flatAppearance; }
        }

        [Browsable(true), DefaultValue(null), RefreshProperties(RefreshProperties.Repaint)]
        public Image Image { get; set; }

        /// <summary>
        /// Content serialization makes the designer write the collection's items rather than assign
        /// a new collection object.
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public ImageDpiCollection ImageCollection
        {
            get
            {
                return this._imageCollection;
            }
            set
            {
                // Unhooking the old collection first stops it from repainting this control after
                // it has been replaced. Null is accepted and only detaches, which Dispose relies
                // on.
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

        public event EventHandler CheckedChanged;

        protected void RaiseCheckedChangedEvent()
        {
            if (this.CheckedChanged != null)
            {
                this.CheckedChanged(this, EventArgs.Empty);
            }
        }

        private void _imageCollection_ListChanged(object sender, ListChangedEventArgs<ImageDpiDescription> e)
        {
            this.Refresh();
        }

        private bool _mouseHot;

        private bool _mousePressed;

        /// <summary>
        /// Example: with ToggleOnClick on, false becomes true and true becomes false. With it off,
        /// false becomes true and a checked control stays checked.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            if (this.ToggleOnClick)
            {
                this.Checked = !this.Checked;
                this.Refresh();
            }
            else
            {
                if (!this.Checked)
                {
                    this.Checked = !this.Checked;
                    this.Refresh();
                }
            }
            base.OnMouseClick(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Pressed stays true until OnMouseUp and selects the pushed look in OnPaint.
            this._mousePressed = true;
            this.Refresh();

            base.OnMouseDown(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Comparing with the previous value repaints only when the hot state actually changes.
            var prevMouseHot = this._mouseHot;
            this._mouseHot = true;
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
                // Setting the property to null after disposing goes through the setter, which
                // removes the ListChanged subscription.
                this.ImageCollection.Dispose();
                this.ImageCollection = null;
            }
            base.Dispose(disposing);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            g.Clear(this.BackColor);

            // ButtonState is a flags enum. Checked and Flat are combined first, then Inactive or
            // Pushed is added according to state. A checked, flat, pressed control gives Checked |
            // Flat | Pushed.
            var buttonState = ButtonState.Normal;
            if (this.Checked)
            {
                buttonState = ButtonState.Checked;
            }
            if (this.FlatStyle == FlatStyle.Flat)
            {
                buttonState |= ButtonState.Flat;
            }

            if (this.Appearance == System.Windows.Forms.Appearance.Normal)
            {
                if (!Enabled)
                {
                    buttonState |= ButtonState.Inactive;
                    ControlPaint.DrawCheckBox(g, this.ClientRectangle, buttonState);
                }
                else
                {
                    if (this._mousePressed)
                    {
                        buttonState |= ButtonState.Pushed;
                        ControlPaint.DrawCheckBox(g, this.ClientRectangle, buttonState);
                    }
                    else
                    {
                        if (this._mouseHot)
                        {
                            // ButtonState.Normal is zero, so this OR leaves the flags as they
                            // were.
                            buttonState |= ButtonState.Normal;
                            ControlPaint.DrawCheckBox(g, this.ClientRectangle, buttonState);
                        }
                        else
                        {
                            buttonState |= ButtonState.Normal;
                            ControlPaint.DrawCheckBox(g, this.ClientRectangle, buttonState);
                        }
                    }
                }
            }
            else
            {
                if (!Enabled)
                {
                    buttonState |= ButtonState.Inactive;
                    ControlPaint.DrawButton(g, this.ClientRectangle, buttonState);
                }
                else
                {
                    if (this._mousePressed)
                    {
                        buttonState |= ButtonState.Pushed;
                        ControlPaint.DrawButton(g, this.ClientRectangle, buttonState);
                    }
                    else
                    {
                        // In button mode a hot control, or a checked one that is not hot, is drawn
                        // with the visual-style renderer's Hot state. A checked button therefore
                        // stays highlighted while the mouse is away.
                        if (this._mouseHot)
                        {
                            buttonState |= ButtonState.Normal;
                            ButtonRenderer.DrawButton(g, this.ClientRectangle, System.Windows.Forms.VisualStyles.PushButtonState.Hot);
                        }
                        else
                        {
                            buttonState |= ButtonState.Normal;
                            if (this.Checked)
                            {
                                ButtonRenderer.DrawButton(g, this.ClientRectangle, System.Windows.Forms.VisualStyles.PushButtonState.Hot);
                            }
                            else
                            {
                                ControlPaint.DrawButton(g, this.ClientRectangle, buttonState);
                            }
                        }
                    }
                }
            }

            //Border
            if (this.FlatAppearance != null)
            {
                // The rectangle shrinks by the border size on every side before the pen strokes
                // it. Example: a 100x40 client area with BorderSize 2 gives a 96x36 rectangle at
                // (2,2).
                var r = this.ClientRectangle;
                r.Inflate(-this.FlatAppearance.BorderSize, -this.FlatAppearance.BorderSize);
                using (Pen p = new Pen(this.FlatAppearance.BorderColor, this.FlatAppearance.BorderSize))
                {
                    g.DrawRectangle(p, r);
                }
            }

            //Image
            float dpi = this.ImageDpi;
            // FindNearestDpiImage returns an image together with the DPI it was made for. If the
            // collection yields none, the single Image is used at ImageDpi. With neither, nothing
            // more is drawn.
            var image = this.ImageCollection.FindNearestDpiImage(out dpi);
            if (image == null && this.Image != null)
            {
                image = this.Image;
                dpi = this.ImageDpi;
            }
            if (image == null)
            {
                return;
            }
            // DIP.ToPixels turns the image's size at that DPI into the pixel size to draw, and the
            // same size is used for the resize and for the centred bounds.
            var s = DIP.ToPixels(image.Width, image.Height, dpi);
            var resized = image.ResizeImage(s.Width, s.Height);
            image = resized;

            if (!this.Enabled)
            {
                // A disabled control draws a greyed copy made from the resized image, not the
                // image itself.
                image = image.CreateDisabledImage();
            }
            // The pixel-sized rectangle is centred in the client area, and DrawImageUnscaled
            // places the already-resized image there without scaling it again.
            var bounds = this.ClientRectangle.ToFloat().AlignBounds(new RectangleF(0, 0, s.Width, s.Height), ContentAlignment.MiddleCenter);
            g.DrawImageUnscaled(image, bounds);
            // The disabled copy and the resized image are disposed here.
            if (!this.Enabled)
            {
                image.Dispose();
            }
            resized.Dispose();
        }
    }
}
