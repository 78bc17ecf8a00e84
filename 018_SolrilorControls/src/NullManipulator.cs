/*
 * An identity manipulator: Transform returns a new copy of the source, and every instance of
 * exactly this type is equal and shares one constant hash.
 */
using System.Drawing;

namespace Solrilor.Controls
{
    public class NullManipulator : IBitmapManipulator
    {
        public override bool Equals(object obj)
        {
            NullManipulator other = obj as NullManipulator;

            return other != null && other.GetType() == this.GetType();
        }

        public override int GetHashCode()
        {
            return 4711;
        }

        public Bitmap Transform(Bitmap source)
        {
            return new Bitmap(source);
        }
    }
}
