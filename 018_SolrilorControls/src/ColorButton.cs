/*
 * Shows a colour swatch painted in the control's BackColor and lets the user pick a new colour
 * from a shared popup colour plate. One ColorPlateForm exists for the whole type. Pressing inside
 * a swatch stores that button in the form's Tag and shows the form beside it. When the plate's
 * selected colour changes, the static handler reads Tag to find the button, sets its BackColor and
 * raises ColorChanged. Mouse move and leave track whether the pointer is over the swatch, so
 * painting can use the hot look.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Solrilor.Utils;
using Solrilor.Controls.Renderers;

namespace Solrilor.Controls
{
    public class ColorButton : Control
    {
        static ColorButton()
        {
            // All instances share the form and this one static handler, so one colour change
            // runs the handler only once.
            _colorForm.ColorPlate.SelectedColorChanged += new EventHandler(ColorPlate_SelectedColorChanged);
        }

        public ColorButton()
        {
            this.MouseDown += new MouseEventHandler(ColorButton_MouseDown);
            this.MouseMove += new MouseEventHandler(this.ColorButton_MouseMove);
            this.MouseLeave += new EventHandler(this.ColorButton_MouseLeave);

            this.Paint += new PaintEventHandler(ColorButton_Paint);
        }

        public RectangleF ColorBox
        {
            get
            {
                // The swatch is a square at the top-left, one pixel less than the control's
                // height. For a 24-pixel-high button it is 23x23 at (0,0).
                return new RectangleF(0f, 0f, this.Height - 1f, this.Height - 1f);
            }
        }

        private bool _isOverColorBox;

        private bool IsOverColorBox
        {
            get
            {
                return this._isOverColorBox;
            }
            set
            {
                // Repainting only on a change stops MouseMove from redrawing on every movement of
                // the pointer.
                if (this._isOverColorBox == value)
                {
                    return;
                }

                this._isOverColorBox = value;
                this.Refresh();
            }
        }

        public event EventHandler ColorChanged;

        protected void RaiseColorChangedEvent()
        {
            if (this.ColorChanged != null)
            {
                this.ColorChanged(this, EventArgs.Empty);
            }
        }

        private static ColorPlateForm _colorForm = new ColorPlateForm();

        private static void ColorPlate_SelectedColorChanged(object sender, System.EventArgs e)
        {
            // Tag holds the button that last opened the form, so only that button receives the new
            // colour.
            var colorBtn = (ColorButton)_colorForm.Tag;
            colorBtn.BackColor = _colorForm.ColorPlate.SelectedColor;
            colorBtn.RaiseColorChangedEvent();
        }

        private void ColorButton_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Solrilor.Controls.Renderers.ControlRenderer.RenderColorBox(g, this.BackColor, Color.Black, this.ColorBox, this.IsOverColorBox ? System.Windows.Forms.VisualStyles.PushButtonState.Hot : System.Windows.Forms.VisualStyles.PushButtonState.Normal);
        }

        private void ColorButton_MouseDown(object sender, MouseEventArgs e)
        {
            var colorBox = this.ColorBox;
            // Only a press inside the swatch opens the plate, passing a point two pixels right of
            // the swatch's right edge.
            if (colorBox.Contains(e.Location))
            {
                _colorForm.Tag = this;
                _colorForm.Show(this, new Point((int)colorBox.Right + 2, (int)colorBox.Top));
            }
        }

        private void ColorButton_MouseMove(object sender, MouseEventArgs e)
        {
            var colorBox = this.ColorBox;
            this.IsOverColorBox = colorBox.Contains(e.Location);
        }

        private void ColorButton_MouseLeave(object sender, System.EventArgs e)
        {
            this.IsOverColorBox = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Each removal builds a new delegate for the same method on this instance, which
                // compares equal to and removes the handler added in the constructor.
                this.Paint -= new PaintEventHandler(this.ColorButton_Paint);
                this.MouseDown -= new MouseEventHandler(this.ColorButton_MouseDown);
                this.MouseMove -= new MouseEventHandler(this.ColorButton_MouseMove);
                this.MouseLeave -= new EventHandler(this.ColorButton_MouseLeave);

            }
            base.Dispose(disposing);
        }
    }
}
