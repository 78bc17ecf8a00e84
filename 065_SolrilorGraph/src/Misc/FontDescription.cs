/*
 * Immutable value describing a font by family name, em size and style, from which a
 * System.Drawing.Font can be created on demand; equality and hashing compare all three values.
 */
using System;

namespace Solrilor.Graph.Misc
{
    public struct FontDescription
    {
        private string familyName;
        private float emSize;
        private System.Drawing.FontStyle style;

        public FontDescription(string familyName, float emSize, System.Drawing.FontStyle style)
        {
            this.familyName = (familyName == null) ? "" : familyName;
            this.emSize = emSize;
            this.style = style;
        }

        public FontDescription(string familyName, float emSize)
        {
            this.familyName = (familyName == null) ? "" : familyName;
            this.emSize = emSize;
            this.style = System.Drawing.FontStyle.Regular;
        }

        public string FamilyName
        {
            get
            {
                // A default-constructed struct leaves familyName null, so the getter reports it as
                // an empty string.
                return (familyName != null) ? familyName : "";
            }
        }

        public float Size
        {
            get
            {
                return emSize;
            }
        }

        public System.Drawing.FontStyle Style
        {
            get
            {
                return style;
            }
        }

        /// <summary>
        /// Returns null instead of a Font when the family name is empty or the size is zero;
        /// otherwise the caller owns the new Font and must dispose it.
        /// </summary>
        public System.Drawing.Font CreateFont()
        {
            if (string.IsNullOrEmpty(familyName) || emSize == 0f)
                return null;
            else
                return new System.Drawing.Font(familyName, emSize, style);
        }

        public override int GetHashCode()
        {
            // Combines the three values with factor 29 and uses FamilyName, which is never null,
            // so a default instance hashes like one with an empty name.
            int hash = FamilyName.GetHashCode();
            hash = hash * 29 + emSize.GetHashCode();
            hash = hash * 29 + style.GetHashCode();
            return hash;
        }

        public override bool Equals(object obj)
        {
            if ((object)this == obj)
                return true;
            if (!(obj is FontDescription))
                return false;
            FontDescription other = (FontDescription)obj;
            if (!object.Equals(this.FamilyName, other.FamilyName))
                return false;
            if (this.emSize != other.emSize)
                return false;
            if (!object.Equals(this.style, other.style))
                return false;
            return true;
        }
    }
}
