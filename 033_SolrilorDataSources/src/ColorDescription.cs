using System;
using System.Drawing;
using System.Globalization;
using System.Xml.Serialization;

namespace Solrilor.DataSources
{
    /// <summary>
    /// A colour as it is stored in display descriptions: XML-serialisable (a known colour by its
    /// name, any other as AARRGGBB) and converting implicitly to and from System.Drawing.Color.
    /// </summary>
    [Serializable]
    public class ColorDescription
    {
        private Color _color;

        public ColorDescription()
        {
        }

        public ColorDescription(Color color)
        {
            _color = color;
        }

        [XmlAttribute("Color")]
        public string Value
        {
            get { return _color.IsKnownColor ? _color.Name : _color.ToArgb().ToString("X8"); }
            set
            {
                int argb;
                _color = int.TryParse(value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb) ? Color.FromArgb(argb) : Color.FromName(value);
            }
        }

        public static implicit operator Color(ColorDescription description)
        {
            return description == null ? Color.Empty : description._color;
        }

        public static implicit operator ColorDescription(Color color)
        {
            return new ColorDescription(color);
        }
    }
}
