/*
 * Base for table groups whose cell text comes from a subclass collector and whose cells can show a
 * centered image instead of text. Values are gathered through AbstractNode's shared static helper.
 * Measuring and painting ask GetImage first and fall back to the Group behaviour when it returns
 * null, which the default does.
 */
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
namespace Solrilor.Controls.Table.Nodes;
public abstract class AbstractGroup : Group
{
    protected AbstractGroup()
    {
        // Set on construction; the shared value helper returns an empty list while
        // AssociatedColumns is null.
        AssignAssociatedColumns = true;
    }
    public abstract string? CollectCellValue(Column column, int columnIndex);
    public override List<object?> GetCellValues()
    {
        return AbstractNode.GetCellValues(this, CollectCellValue);
    }

    public override SizeF MeasureCellSize(TableGraphicContext ctx, RectangleF cellBound, Column column, int index, object? value)
    {
        // With an image, the cell keeps the full width and takes the image height after ToPixels
        // conversion.
        ImageWrapper? image = GetImage(column, index);
        if (image != null)
        {
            Size imageSize = image.Size.ToPixels();
            return new SizeF(cellBound.Width, imageSize.Height);
        }
        return base.MeasureCellSize(ctx, cellBound, column, index, value);
    }
    public override bool PaintCell(TableGraphicContext ctx, RectangleF cellBounds, Column column, int index, object? value)
    {
        Graphics g = ctx.Graphics;
        ImageWrapper? image = GetImage(column, index);
        if (image != null)
        {
            Size imageSize = image.Size.ToPixels();
            RectangleF bounds = DrawingHelper.AlignBounds(cellBounds, new Rectangle(0, 0, imageSize.Width, imageSize.Height), ContentAlignment.MiddleCenter);
            Rectangle imageBounds = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
            image.DrawImage(g, imageBounds);
            // Returns false without calling base, so base painting is skipped for image cells.
            return false;
        }
        return base.PaintCell(ctx, cellBounds, column, index, value);
    }
    public virtual ImageWrapper? GetImage(Column column, int columnIndex)
    {
        return null;
    }
}
