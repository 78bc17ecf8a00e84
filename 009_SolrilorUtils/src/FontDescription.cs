/*
 * Holds a font's family, size and style as a comparable value so a font can be stored and rebuilt
 * later. FromFont captures an existing Font with its size in points, and CreateFont builds a new
 * Font from the stored fields. Equals and GetHashCode both work from all three fields. A null
 * family name is kept as stored but is read back through FamilyName as an empty string.
 */
using System.Drawing;

namespace Solrilor.Utils
{
    public struct FontDescription
    {
        private string _familyName;
        private float _emSize;
        private FontStyle _style;

        /// <summary>
        /// Left at its default, this value has a null family name, so IsEmpty reports true for it.
        /// </summary>
        public static readonly FontDescription Empty;

        public FontDescription(string familyName, float emSize, FontStyle style)
        {
            _familyName = familyName ?? "";
            _emSize = emSize;
            _style = style;
        }

        public FontDescription(string familyName, float emSize)
        {
            _familyName = familyName ?? "";
            _emSize = emSize;
            _style = FontStyle.Regular;
        }


        public static FontDescription FromFont(Font f)
        {
            // SizeInPoints is stored because the unitless CreateFont uses the Font constructor's
            // default point unit, so a round trip keeps the same size.
            return new FontDescription(f.FontFamily.Name, f.SizeInPoints, f.Style);
        }

        public string FamilyName
        {
            get { return _familyName ?? "";}
            set { _familyName = value;}
        } 

        public float Size
        {
            get { return _emSize; }
            set { _emSize = value; }
        }

        public FontStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }

        public bool IsEmpty
        {
            get { return string.IsNullOrEmpty(_familyName); }
        }

        public FontDescription Copy()
        {
            return new FontDescription(_familyName, _emSize, _style);
        }

        public Font CreateFont()
        {
            // An empty family name or a zero size yields null rather than a Font.
            if (_familyName == "" || _emSize == 0)
            {
                return null;
            }

            return new Font(_familyName, _emSize, _style);
        }

        public Font CreateFont(GraphicsUnit unit)
        {
            return BuildFont(unit);
        }

        private Font BuildFont(GraphicsUnit unit)
        {
            if (_familyName == "" || _emSize == 0)
            {
                return null;
            }

            return new Font(_familyName, _emSize, _style, unit);
        }

        // basic equal functions
        public override int GetHashCode()
        {
            int hash = FamilyName.GetHashCode();
            // Multiplying by 29 before each addition lets the order of the fields affect the hash,
            // and unchecked lets the product wrap instead of throwing.
            hash = unchecked(29 * hash + _emSize.GetHashCode());
            hash = unchecked(29 * hash + _style.GetHashCode());
            return hash;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (!(obj is FontDescription))
            {
                return false;
            }

            FontDescription other = (FontDescription)obj;
            // Comparing through FamilyName treats a null and an empty family as equal, which
            // matches GetHashCode, since it also hashes FamilyName.
            if (!Equals(FamilyName, other.FamilyName))
            {
                return false;
            }

            // Size is compared exactly, so 12f and 12.0001f count as different descriptions.
            if (_emSize != other._emSize)
            {
                return false;
            }

            if (!Equals(_style, other._style))
            {
                return false;
            }

            return true;
        }
    }
}
