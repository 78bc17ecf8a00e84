/*
 * Hosts a ColorPlate in a borderless window with no taskbar entry, shown at a point relative to a
 * parent control. The window hides itself when it is deactivated, loses focus, or a colour is
 * picked. The _freeze flag suspends that auto-hide while the system colour dialog is open, because
 * the modal dialog takes activation away from this window. Hiding brings the parent's form to the
 * front again, and later plate layouts resize the window to the plate's preferred size.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Solrilor.Controls
{
    public class ColorPlateForm : Form
    {
        private Control _parentControl;
        /// <summary>
        /// While true, deactivation, leaving and selection changes leave the window visible.
        /// </summary>
        private bool _freeze = false;
        private System.ComponentModel.IContainer components;
        private ColorPlate colorPlate1;

        public ColorPlateForm()
        {
            InitializeComponent();
            // Attached after InitializeComponent, whose ColorPlate has already built its first 6 ×
            // 8 layout. Only later layout changes resize the window.
            this.ColorPlate.ColorBoxesInitialized += ColorPlate_ColorBoxesInitialized;
            // The 48 colours fill the default 6 × 8 grid exactly. Some colours appear twice; the
            // plate frames the clicked box rather than the first match.
            this.ColorPlate.Colors.Add(Color.AliceBlue);
            this.ColorPlate.Colors.Add(Color.AntiqueWhite);
            this.ColorPlate.Colors.Add(Color.Aqua);
            this.ColorPlate.Colors.Add(Color.Aquamarine);
            this.ColorPlate.Colors.Add(Color.Azure);
            this.ColorPlate.Colors.Add(Color.Beige);
            this.ColorPlate.Colors.Add(Color.Bisque);
            this.ColorPlate.Colors.Add(Color.Black);
            this.ColorPlate.Colors.Add(Color.BlanchedAlmond);
            this.ColorPlate.Colors.Add(Color.Blue);
            this.ColorPlate.Colors.Add(Color.BlueViolet);
            this.ColorPlate.Colors.Add(Color.Brown);
            this.ColorPlate.Colors.Add(Color.BurlyWood);
            this.ColorPlate.Colors.Add(Color.CadetBlue);
            this.ColorPlate.Colors.Add(Color.Chartreuse);
            this.ColorPlate.Colors.Add(Color.Chocolate);
            this.ColorPlate.Colors.Add(Color.Coral);
            this.ColorPlate.Colors.Add(Color.CornflowerBlue);
            this.ColorPlate.Colors.Add(Color.Cornsilk);
            this.ColorPlate.Colors.Add(Color.Crimson);
            this.ColorPlate.Colors.Add(Color.Cyan);
            this.ColorPlate.Colors.Add(Color.DarkBlue);
            this.ColorPlate.Colors.Add(Color.DarkCyan);
            this.ColorPlate.Colors.Add(Color.DarkGoldenrod);
            this.ColorPlate.Colors.Add(Color.DarkGray);
            this.ColorPlate.Colors.Add(Color.DarkGreen);
            this.ColorPlate.Colors.Add(Color.DarkKhaki);
            this.ColorPlate.Colors.Add(Color.DarkMagenta);
            this.ColorPlate.Colors.Add(Color.DarkOliveGreen);
            this.ColorPlate.Colors.Add(Color.DarkOrange);
            this.ColorPlate.Colors.Add(Color.DarkOrchid);
            this.ColorPlate.Colors.Add(Color.DarkRed);
            this.ColorPlate.Colors.Add(Color.DimGray);
            this.ColorPlate.Colors.Add(Color.DodgerBlue);
            this.ColorPlate.Colors.Add(Color.Firebrick);
            this.ColorPlate.Colors.Add(Color.AntiqueWhite);
            this.ColorPlate.Colors.Add(Color.Aqua);
            this.ColorPlate.Colors.Add(Color.Aquamarine);
            this.ColorPlate.Colors.Add(Color.Azure);
            this.ColorPlate.Colors.Add(Color.Beige);
            this.ColorPlate.Colors.Add(Color.Bisque);
            this.ColorPlate.Colors.Add(Color.GreenYellow);
            this.ColorPlate.Colors.Add(Color.BlanchedAlmond);
            this.ColorPlate.Colors.Add(Color.Blue);
            this.ColorPlate.Colors.Add(Color.Brown);
            this.ColorPlate.Colors.Add(Color.Red);
            this.ColorPlate.Colors.Add(Color.Yellow);
            this.ColorPlate.Colors.Add(Color.Green);
        }

        private void ColorPlate_ColorBoxesInitialized(object sender, EventArgs e)
        {
            // Size.Empty is passed because ColorPlate ignores the proposed size once it has a
            // grid.
            var size = this.ColorPlate.GetPreferredSize(Size.Empty);
            this.Width = size.Width;
            this.Height = size.Height;
        }

        public bool Freeze
        {
            get { return _freeze; }
            set { _freeze = value; }
        }

        public ColorPlate ColorPlate
        {
            get { return colorPlate1; }
        }

        private void ColorPaletForm_Deactivate(object sender, EventArgs e)
        {
            if (!_freeze)
                Hide();
        }

        private void ColorPaletForm_Leave(object sender, EventArgs e)
        {
            if (!_freeze)
                Hide();
        }

        /// <summary>
        /// Hides after a pick. Clicking the colour that is already selected raises no event, so the
        /// window stays open.
        /// </summary>
        private void colorPlate1_SelectedColorChanged(object sender, EventArgs e)
        {
            if (!_freeze)
                Hide();
        }

        /// <summary>
        /// Freezes first so the deactivation caused by the modal ColorDialog does not hide this
        /// window. The finally block resets the flag even if the dialog throws, and the window
        /// hides whatever the result.
        /// </summary>
        private void colorPlate1_MoreColorsClicked(object sender, EventArgs e)
        {
            _freeze = true;
            try
            {
                var dlg = new ColorDialog();
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    // Setting the colour raises SelectedColorChanged while the window is still
                    // frozen, so that handler does not hide it; the Hide below does.
                    colorPlate1.SelectedColor = dlg.Color;
                    _freeze = false;
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    DialogResult = DialogResult.Cancel;
                }
            }
            finally
            {
                _freeze = false;
            }
            Hide();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ColorPlate.ColorBoxesInitialized -= ColorPlate_ColorBoxesInitialized;
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void Show(Control parent, Point location)
        {
            _parentControl = parent;
            base.Show();
            // AutoScrollPosition is zero or negative once the parent is scrolled, so adding it
            // shifts the point back by the scroll offset.
            var loc = parent.PointToScreen(location);
            if (parent is ScrollableControl)
            {
                var sp = (ScrollableControl)parent;
                loc = new Point(loc.X + sp.AutoScrollPosition.X, loc.Y + sp.AutoScrollPosition.Y);
            }
            Location = loc;
        }

        /// <summary>
        /// Returns the parent's form to the front after hiding. _parentControl is null until
        /// Show(parent, location) is called, so in that case the step is skipped. Because this is a
        /// new method, it runs only when called through a ColorPlateForm reference.
        /// </summary>
        public new void Hide()
        {
            base.Hide();
            if (_parentControl != null)
            {
                var parentForm = _parentControl.FindForm();
                if (parentForm != null)
                {
                    parentForm.BringToFront();
                }
            }
        }

        private void InitializeComponent()
        {
            this.colorPlate1 = new ColorPlate();
            this.SuspendLayout();
            // 
            // colorPlate1
            // 
            this.colorPlate1.Dock = DockStyle.Fill;
            this.colorPlate1.IsOverButton = false;
            this.colorPlate1.Location = new Point(0, 0);
            this.colorPlate1.Name = "colorPlate1";
            this.colorPlate1.SelectedColor = Color.Empty;
            this.colorPlate1.Size = new Size(140, 145);
            this.colorPlate1.TabIndex = 0;
            this.colorPlate1.Text = "colorPlate1";
            this.colorPlate1.SelectedColorChanged += new EventHandler(this.colorPlate1_SelectedColorChanged);
            this.colorPlate1.MoreColorsClicked += new EventHandler(this.colorPlate1_MoreColorsClicked);
            // 
            // ColorPlateForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.ControlLightLight;
            this.ClientSize = new Size(140, 145);
            this.Controls.Add(this.colorPlate1);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "ColorPlateForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "ColorPaletForm";
            this.Deactivate += new EventHandler(this.ColorPaletForm_Deactivate);
            this.Leave += new EventHandler(this.ColorPaletForm_Leave);
            this.ResumeLayout(false);
        }
    }
}
