// Stand-in for Owf.Controls.Office2007ColorPicker: a combo box that shows the chosen colour and,
// when opened, offers a palette of colours plus "More colors..." (the colour dialog).
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Owf.Controls
{
    public class Office2007ColorPicker : ComboBox
    {
        // Office 2007 theme colours (first row) and standard colours (second row).
        private static readonly Color[] Palette =
        {
            Color.White, Color.Black, Color.FromArgb(238, 236, 225), Color.FromArgb(31, 73, 125),
            Color.FromArgb(79, 129, 189), Color.FromArgb(192, 80, 77), Color.FromArgb(155, 187, 89),
            Color.FromArgb(128, 100, 162), Color.FromArgb(75, 172, 198), Color.FromArgb(247, 150, 70),
            Color.FromArgb(192, 0, 0), Color.Red, Color.FromArgb(255, 192, 0), Color.Yellow,
            Color.FromArgb(146, 208, 80), Color.FromArgb(0, 176, 80), Color.FromArgb(0, 176, 240),
            Color.FromArgb(0, 112, 192), Color.FromArgb(0, 32, 96), Color.FromArgb(112, 48, 160),
        };
        private const int Columns = 10;
        private const int Swatch = 16;

        private Color _color = Color.Black;

        public Office2007ColorPicker()
        {
            DrawMode = DrawMode.OwnerDrawFixed;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public Office2007ColorPicker(IContainer container) : this()
        {
            container.Add(this);
        }

        /// <summary>The chosen colour.</summary>
        public Color Color
        {
            get { return _color; }
            set
            {
                if (_color == value)
                    return;
                _color = value;
                Invalidate();
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            Rectangle r = e.Bounds;
            r.Inflate(-2, -2);
            using (var brush = new SolidBrush(_color))
                e.Graphics.FillRectangle(brush, r);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, r);
        }

        protected override void OnDropDown(EventArgs e)
        {
            base.OnDropDown(e);
            // The list of the combo box is closed again; the palette opens in its place.
            BeginInvoke((MethodInvoker)delegate
            {
                DroppedDown = false;
                ShowPalette();
            });
        }

        private void ShowPalette()
        {
            var popup = new ToolStripDropDown { Padding = new Padding(2) };
            var panel = new FlowLayoutPanel
            {
                Width = Columns * (Swatch + 4) + 4,
                Height = (Palette.Length / Columns) * (Swatch + 4) + 28,
                Padding = new Padding(0),
            };
            foreach (Color c in Palette)
            {
                var swatch = new Button
                {
                    BackColor = c,
                    FlatStyle = FlatStyle.Flat,
                    Size = new Size(Swatch, Swatch),
                    Margin = new Padding(2),
                    Tag = c,
                };
                swatch.Click += (s, a) => { popup.Close(); Color = (Color)((Control)s).Tag; };
                panel.Controls.Add(swatch);
            }
            var more = new Button { Text = "More colors...", Width = panel.Width - 8, Height = 22 };
            more.Click += (s, a) =>
            {
                popup.Close();
                using (var dialog = new ColorDialog { Color = _color, FullOpen = true })
                {
                    if (dialog.ShowDialog(FindForm()) == DialogResult.OK)
                        Color = dialog.Color;
                }
            };
            panel.Controls.Add(more);
            var host = new ToolStripControlHost(panel) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = panel.Size };
            popup.Items.Add(host);
            popup.Closed += (s, a) => BeginInvoke((MethodInvoker)delegate
            {
                host.Dispose();
                popup.Dispose();
            });
            popup.Show(this, new Point(0, Height));
        }
    }
}
