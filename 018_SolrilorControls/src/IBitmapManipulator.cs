/*
 * Contract for turning a source Bitmap into a resulting Bitmap through Transform.
 */
using System.Drawing;

namespace Solrilor.Controls
{
    public interface IBitmapManipulator
    {
        Bitmap Transform(Bitmap source);
    }
}
