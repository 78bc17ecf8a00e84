/*
 * Adds shape data to drawing and selection: a color, a read-only line thickness, an editable point
 * list, a pixel hit test, a cursor and a change event.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Utils.GDI;
using System.Windows.Forms;

namespace Solrilor.Documentation.GdiGraphics
{
    public interface IShape : IDrawable, ISelectable
    {
        Color Color { get; set; }
        UnitScalar LineThickness { get; }
        List<UnitPoint> Points { get; set; }
        bool ShapeHitTest(Point pixelPoint);
        Cursor CurrentCursor { get; }
        event EventHandler PropertyChanged;
    }
}
