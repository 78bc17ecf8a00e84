/*
 * Base for drawing parts that rasterize digital curve data: subclasses supply PrepareDrawing for a
 * Graphics context, and each part carries a Tag object and an overridable, empty Dispose.
 */
using System.Drawing;

using Solrilor.Graph.Drawing;
using Solrilor.Utils;

namespace Solrilor.Plots
{
    public abstract class AbstractDigitalCurveDrawingPart : System.IDisposable
    {
        private object _tag;

        public abstract void PrepareDrawing(System.Drawing.Graphics g);

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public virtual void Dispose()
        {
        }
    }
}
