using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Solrilor.Controls
{
    /// <summary>
    /// Entry for an IPv4 address with port, "a.b.c.d:port": four octet boxes (0-255) and a port
    /// box (0-65535). Typing '.' or ':' moves on to the next box.
    /// </summary>
    public class IpAddress : UserControl
    {
        private readonly TextBox[] _boxes = new TextBox[5];

        public IpAddress()
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.Dock = DockStyle.Fill;
            panel.WrapContents = false;
            panel.Margin = Padding.Empty;
            for (int i = 0; i < _boxes.Length; i++)
            {
                if (i > 0)
                    panel.Controls.Add(new Label { Text = i < 4 ? "." : ":", AutoSize = true, Margin = new Padding(0, 3, 0, 0) });
                TextBox box = new TextBox();
                box.Width = i < 4 ? 32 : 44;
                box.MaxLength = i < 4 ? 3 : 5;
                box.TextAlign = HorizontalAlignment.Center;
                box.Margin = Padding.Empty;
                box.KeyPress += Box_KeyPress;
                box.Leave += Box_Leave;
                _boxes[i] = box;
                panel.Controls.Add(box);
            }
            Controls.Add(panel);
            Height = _boxes[0].PreferredHeight;
            Address = "0.0.0.0:0";
        }

        /// <summary>
        /// The address as "a.b.c.d:port". Setting parses that form; missing or unreadable parts
        /// become 0, a value above its maximum is clipped (300 gives 255).
        /// </summary>
        [DefaultValue("0.0.0.0:0")]
        public string Address
        {
            get { return string.Format("{0}.{1}.{2}.{3}:{4}", Part(0), Part(1), Part(2), Part(3), Part(4)); }
            set
            {
                string[] hostAndPort = (value ?? "").Split(':');
                string[] octets = hostAndPort[0].Split('.');
                for (int i = 0; i < 4; i++)
                    _boxes[i].Text = Clip(i < octets.Length ? octets[i] : "", 255).ToString();
                _boxes[4].Text = Clip(hostAndPort.Length > 1 ? hostAndPort[1] : "", 65535).ToString();
            }
        }

        private int Part(int index)
        {
            return Clip(_boxes[index].Text, index < 4 ? 255 : 65535);
        }

        private static int Clip(string text, int max)
        {
            int value;
            if (!int.TryParse(text.Trim(), out value) || value < 0)
                return 0;
            return Math.Min(value, max);
        }

        private void Box_KeyPress(object sender, KeyPressEventArgs e)
        {
            int index = Array.IndexOf(_boxes, sender);
            if (e.KeyChar == '.' || e.KeyChar == ':')
            {
                e.Handled = true;
                if (index < _boxes.Length - 1)
                {
                    _boxes[index + 1].Focus();
                    _boxes[index + 1].SelectAll();
                }
            }
            else if (!char.IsDigit(e.KeyChar) && !char.IsControl(e.KeyChar))
                e.Handled = true;
        }

        private void Box_Leave(object sender, EventArgs e)
        {
            int index = Array.IndexOf(_boxes, sender);
            _boxes[index].Text = Part(index).ToString();
        }
    }
}
