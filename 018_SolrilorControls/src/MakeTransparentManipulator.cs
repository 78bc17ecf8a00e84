/*
 * Returns a copy of a bitmap with one color made transparent: the color given to the constructor,
 * or, when none was given, the most frequent color found by GetBackgroundColor.
 */
using System.Drawing;

namespace Solrilor.Controls
{
    public class MakeTransparentManipulator : IBitmapManipulator
    {
        /// <summary>
        /// Null when built with the parameterless constructor; two such instances compare equal and
        /// hash to 0.
        /// </summary>
        private Color? transparentColor;

        public MakeTransparentManipulator()
        {
            // do nothing
        }

        public MakeTransparentManipulator(Color transparentColor)
        {
            // create a new color instance, just in case color was somehow modified
            this.transparentColor = Color.FromArgb(transparentColor.ToArgb());
        }

        #region IBitmapManipulator Members

        public override bool Equals(object obj)
        {
            if (this == obj) { return true; }

            MakeTransparentManipulator other = obj as MakeTransparentManipulator;

            if (other != null && other.GetType() == this.GetType())
            {
                return this.transparentColor == other.transparentColor;
            }

            return false;
        }

        public override int GetHashCode()
        {
            return this.transparentColor.HasValue ? this.transparentColor.GetHashCode() : 0;
        }

        public Bitmap Transform(Bitmap source)
        {
            // Working on a copy leaves the source unchanged, and the background scan runs over
            // every pixel of that copy on each call.
            Bitmap result = new Bitmap(source);

            if (this.transparentColor.HasValue)
            {
                result.MakeTransparent(this.transparentColor.Value);
            }
            else
            {
                result.MakeTransparent(BitmapManipulatorUtils.GetBackgroundColor(result));
            }

            return result;
        }

        #endregion
    }
}
