using System;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls.Overlays
{
    /// <summary>
    /// Short notice ("Saving layout" with an icon) shown in the middle of a control's window; it
    /// stays a moment, fades out and closes itself. While DisableOverlay is set, CreateOverlay
    /// shows nothing (e.g. while a sequence saves many times in a row).
    /// </summary>
    public class TextOverlay : Form
    {
        private const int ShowMilliseconds = 1500;
        private const int Margin_ = 12;

        private readonly OverlaySettings _settings;
        private readonly Timer _timer = new Timer();
        private DateTime _shownAt;

        public static bool DisableOverlay { get; set; }

        /// <summary>
        /// Shows the overlay for the settings and returns at once; null while overlays are
        /// disabled.
        /// </summary>
        public static TextOverlay CreateOverlay(OverlaySettings settings)
        {
            if (DisableOverlay)
                return null;
            TextOverlay overlay = new TextOverlay(settings);
            Form ownerForm = settings.Owner == null ? null : settings.Owner.FindForm();
            if (ownerForm != null && ownerForm.Visible)
                overlay.Show(ownerForm);
            else
                overlay.Show();
            return overlay;
        }

        private TextOverlay(OverlaySettings settings)
        {
            _settings = settings;
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.Manual;
            BackColor = Color.WhiteSmoke;
            Font = new Font(SystemFonts.MessageBoxFont.FontFamily, 12f);
            DoubleBuffered = true;
            Text = settings.Text;
            Size textSize = TextRenderer.MeasureText(settings.Text ?? "", Font);
            int imageWidth = settings.Image == null ? 0 : settings.Image.Width + Margin_;
            int imageHeight = settings.Image == null ? 0 : settings.Image.Height;
            ClientSize = new Size(textSize.Width + imageWidth + 2 * Margin_, Math.Max(textSize.Height, imageHeight) + 2 * Margin_);
            Rectangle area = settings.Owner != null && settings.Owner.IsHandleCreated
                ? settings.Owner.RectangleToScreen(settings.Owner.ClientRectangle)
                : Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);
            Opacity = 0.9;
            _timer.Interval = 50;
            _timer.Tick += Timer_Tick;
        }

        protected override bool ShowWithoutActivation
        {
            get { return true; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            _shownAt = DateTime.Now;
            _timer.Start();
        }

        /// <summary>
        /// Full for ShowMilliseconds, then fading over half that time.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            double elapsed = (DateTime.Now - _shownAt).TotalMilliseconds;
            if (elapsed < ShowMilliseconds)
                return;
            double fade = 1 - (elapsed - ShowMilliseconds) / (ShowMilliseconds / 2.0);
            if (fade <= 0)
            {
                _timer.Stop();
                Close();
                return;
            }
            Opacity = 0.9 * fade;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.DrawRectangle(Pens.Gray, 0, 0, ClientSize.Width - 1, ClientSize.Height - 1);
            int x = Margin_;
            if (_settings.Image != null)
            {
                g.DrawImage(_settings.Image, x, (ClientSize.Height - _settings.Image.Height) / 2, _settings.Image.Width, _settings.Image.Height);
                x += _settings.Image.Width + Margin_;
            }
            TextRenderer.DrawText(g, _settings.Text, Font, new Rectangle(x, 0, ClientSize.Width - x - Margin_, ClientSize.Height), Color.Black, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Tick -= Timer_Tick;
                _timer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
