/*
 * Draws an on/off switch and flips its state on each click. The switch is a coloured track with a
 * text label at one end and a gradient knob at the other. The constructor loads the default labels
 * from resources and wires Paint and Click to private handlers. IsOn, OnText and OffText repaint
 * only when their value changes, and IsOn also raises StateChanged. RenderSwitchButton lays out
 * the track, label and knob, and RenderButton draws the knob inset from its slot.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Utils;

namespace Solrilor.Controls
{
    public class ButtonSlider : Control
    {
        public ButtonSlider()
        {
            this._onText = ResControls.OnText;
            this._offText = ResControls.OffText;

            this.Paint += new PaintEventHandler(this.ButtonSlider_Paint);
            this.Click += new EventHandler(this.ButtonSlider_Click);
        }

        /// <summary>
        /// The default of true matches the field's initial value, so a new switch starts on.
        /// </summary>
        [Browsable(true), DefaultValue(true)]
        public bool IsOn
        {
            get
            {
                return this._isOn;
            }
            set
            {
                if (this._isOn == value)
                {
                    return;
                }
                this._isOn = value;
                this.RaiseStateChangedEvent();
                this.Refresh();
            }
        }

        [Browsable(true)]
        public string OffText
        {
            get
            {
                return this._offText;
            }
            set
            {
                // Only identical non-null text is skipped. When the current value is null, any new
                // value is stored and the control repaints.
                if (this._offText != null && this._offText.Equals(value))
                {
                    return;
                }
                this._offText = value;
                this.Refresh();
            }
        }

        [Browsable(true)]
        public string OnText
        {
            get
            {
                return this._onText;
            }
            set
            {
                if (this._onText != null && this._onText.Equals(value))
                {
                    return;
                }
                this._onText = value;
                this.Refresh();
            }
        }

        /// <summary>
        /// The knob width in pixels comes from a field initialised to 30, and there is no public
        /// setter for it.
        /// </summary>
        private float ButtonWidth
        {
            get
            {
                return this._buttonWidth;
            }
        }

        public event EventHandler StateChanged;

        protected void RaiseStateChangedEvent()
        {
            // Copying the delegate first means the null check and the call use the same handler
            // list.
            var handler = this.StateChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        private void ButtonSlider_Paint(object sender, PaintEventArgs e)
        {
            this.RenderSwitchButton(e.Graphics, this.ClientRectangle, this.IsOn);
        }

        private void ButtonSlider_Click(object sender, EventArgs e)
        {
            this.Toggle();
        }

        private void RenderSwitchButton(Graphics g, RectangleF bounds, bool isOn)
        {
            // The outline is one gray-pen width narrower and shorter than the bounds, so its right
            // and bottom edges stay inside the control. With the 1-pixel pen, 100x30 bounds give a
            // 99x29 outline.
            RectangleF on = new RectangleF(
                bounds.X,
                bounds.Y,
                bounds.Width - Pens.Gray.Width,
                bounds.Height - Pens.Gray.Width);
            RectangleF text = RectangleF.Empty;
            RectangleF button = RectangleF.Empty;

            // The width of "A" in this font is used as padding between the outline and the label.
            SizeF A = g.MeasureString("A", this.Font);
            // When on, the knob sits at the right end and the label starts one padding width in
            // from the left. Example: a 99-wide outline at x 0 puts the 30-wide knob at x 69.
            if (isOn)
            {
                g.FillRectangle(Brushes.LightGreen, bounds);
                button = new RectangleF(on.Right - this.ButtonWidth, on.Top, this.ButtonWidth, on.Height);
                SizeF onSize = g.MeasureString(this.OnText, this.Font);
                text = new RectangleF(on.Left+A.Width, on.Top, onSize.Width, on.Height);
                using (SolidBrush b = new SolidBrush(this.ForeColor))
                {
                    DrawingHelper.RenderText(g, this.OnText, this.Font, b, text, ContentAlignment.MiddleCenter);
                }
            }
            else
            {
                // When off, the knob sits at the left end and the label ends one padding width
                // before the outline's right edge.
                g.FillRectangle(Brushes.LightGray, bounds);
                button = new RectangleF(on.Left, on.Top, this.ButtonWidth, on.Height);
                SizeF offSize = g.MeasureString(this.OffText, this.Font);
                text = new RectangleF(on.Right - offSize.Width-A.Width, on.Top, offSize.Width, on.Height);
                using (SolidBrush b = new SolidBrush(this.ForeColor))
                {
                    DrawingHelper.RenderText(g, this.OffText, this.Font, b, text, ContentAlignment.MiddleCenter);
                }
            }
            this.RenderButton(g, button, isOn);
            DrawingHelper.DrawRectangle(g, Pens.Gray, on);
        }

        private void RenderButton(Graphics g, RectangleF button, bool isOn)
        {
            using (Pen borderPen = new Pen(Color.Black, 1f))
            using (SolidBrush b = new SolidBrush(Color.LightGray))
            {
                // Both cases shrink the knob by two pen widths vertically and move it down one pen
                // width. When on, the knob loses a pen width on its right. When off, it moves
                // right by a pen width instead. Either way it clears the outline on the side it
                // touches.
                if (isOn)
                {
                    button = new RectangleF(
                        button.X,
                        button.Y + borderPen.Width,
                        button.Width - borderPen.Width,
                        button.Height - (2 * borderPen.Width));
                }
                else
                {
                    button = new RectangleF(
                        button.X + borderPen.Width,
                        button.Y + borderPen.Width,
                        button.Width -borderPen.Width,
                        button.Height - (2 * borderPen.Width));
                }
                
                using (var gradientBrush = new System.Drawing.Drawing2D.LinearGradientBrush(button, Color.LightGray, Color.Gray, 90.0f))
                {
                    // A bell shape with focus 0.5 puts Gray in the middle of the vertical
                    // gradient, so the knob shades light, dark, light from top to bottom.
                    gradientBrush.SetSigmaBellShape(0.5f);
                    g.FillRectangle(gradientBrush, button);
                }
                DrawingHelper.DrawRectangle(g, borderPen, button);
            }
        }
        /// <summary>
        /// Going through IsOn means StateChanged fires and the control repaints; Click calls this
        /// too.
        /// </summary>
        public void Toggle()
        {
            this.IsOn = !this.IsOn;
        }
        private string _onText;
        private string _offText;
        private bool _isOn = true;
        private float _buttonWidth = 30;
    }
}
