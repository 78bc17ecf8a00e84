/*
 * Mutable value describing a pen by color, width and an optional dash pattern. CreatePen builds a
 * System.Drawing.Pen from it, and Equals and GetHashCode compare the dash pattern by its contents
 * rather than by array reference.
 */
using System;

namespace Solrilor.Graph.Misc
{
    public struct PenDescription
    {
        private System.Drawing.Color color;
        private float width_mm;
        /// <summary>
        /// Null means a solid line; the array passed in is stored by reference, so later changes to
        /// it show through this value.
        /// </summary>
        private float[] dashPattern_mm;

        public PenDescription(System.Drawing.Color color, float width_mm)
        {
            this.color = color;
            this.width_mm = width_mm;
            this.dashPattern_mm = null;
        }

        public PenDescription(System.Drawing.Color color, float width_mm, params float[] dashPattern_mm)
        {
            this.color = color;
            this.width_mm = width_mm;
            this.dashPattern_mm = dashPattern_mm;
        }

        public System.Drawing.Color Color
        {
            get
            {
                return color;
            }
            set
            {
                color = value;
            }
        }

        public float Width_mm
        {
            get
            {
                return width_mm;
            }
            set
            {
                width_mm = value;
            }
        }

        public float[] DashPattern_mm
        {
            get
            {
                return dashPattern_mm;
            }
            set
            {
                dashPattern_mm = value;
            }
        }

        /// <summary>
        /// Pen.DashPattern is measured in multiples of the pen width, so each entry is divided by
        /// the width: for width 2 and pattern 4, 2 the pen gets 2, 1. The caller owns the returned
        /// pen and must dispose it.
        /// </summary>
        public System.Drawing.Pen CreatePen(System.Drawing.Graphics g)
        {
            float width_px = width_mm;
            System.Drawing.Pen pen = new System.Drawing.Pen(color, width_px);
            if (dashPattern_mm != null)
            {
                float[] pattern_px = new float[dashPattern_mm.Length];
                float px = 1f / width_px;
                for (int i = 0; i < dashPattern_mm.Length; ++i)
                    pattern_px[i] = dashPattern_mm[i] * px;
                pen.DashPattern = pattern_px;
            }
            return pen;
        }

        public override int GetHashCode()
        {
            int hash = color.GetHashCode();
            hash = hash * 29 + width_mm.GetHashCode();
            if (dashPattern_mm != null)
            {
                // The pattern hash starts from its length and folds in each entry with factor 3,
                // so equal contents give equal hashes as Equals requires.
                int patternHash = dashPattern_mm.Length;
                for (int i = 0; i < dashPattern_mm.Length; ++i)
                    patternHash = patternHash * 3 + dashPattern_mm[i].GetHashCode();
                hash = hash * 29 + patternHash;
            }
            return hash;
        }

        public override bool Equals(object obj)
        {
            if ((object)this == obj)
                return true;
            if (!(obj is PenDescription))
                return false;
            PenDescription other = (PenDescription)obj;
            if (!object.Equals(this.color, other.color))
                return false;
            if (this.width_mm != other.width_mm)
                return false;
            // The same array, or both null, counts as equal; after that, exactly one null means
            // different, otherwise lengths and then entries are compared in order.
            if (this.dashPattern_mm == other.dashPattern_mm)
                return true;
            if (this.dashPattern_mm == null || other.dashPattern_mm == null)
                return false;
            if (this.dashPattern_mm.Length != other.dashPattern_mm.Length)
                return false;
            for (int i = 0; i < this.dashPattern_mm.Length; ++i)
                if (this.dashPattern_mm[i] != other.dashPattern_mm[i])
                    return false;
            return true;
        }
    }
}
