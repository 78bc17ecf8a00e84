/*
 * Base for table nodes whose cell text comes from a subclass collector and whose cells may show a
 * centered image instead. GetCellValues builds one string per associated column and is also reused
 * by AbstractGroup. Measuring and painting consult GetImage and fall back to Node's behaviour when
 * it returns null, which the default does.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
namespace Solrilor.Controls.Table.Nodes;
public abstract class AbstractNode : Node
{
    public AbstractNode()
    {
        AssignAssociatedColumns = true;
    }
    public abstract string? CollectCellValue(Column column, int columnIndex);
    public override List<object?> GetCellValues()
    {
        return GetCellValues(this, CollectCellValue);
    }
    /// <summary>
    /// Calls the collector once per associated column, in order, with the column and its index;
    /// null or empty results become "", so the list length equals the column count. Example: three
    /// columns returning "a", null and "" give ["a", "", ""]. With no AssociatedColumns the list is
    /// empty.
    /// </summary>
    public static List<object?> GetCellValues(Node node, Func<Column, int, string?> collectCellValue)
    {
        List<object?> retorno = new List<object?>();
        if (node.AssociatedColumns != null)
        {
            for (int i = 0; i < node.AssociatedColumns.Columns.Count; i++)
            {
                Column column = node.AssociatedColumns.Columns[i];
                string? value = collectCellValue(column, i);
                if (!string.IsNullOrEmpty(value))
                {
                    retorno.Add(value);
                }
                else
                {
                    retorno.Add("");
                }
            }
        }
        return retorno;
    }

    public override SizeF MeasureCellSize(TableGraphicContext ctx, RectangleF cellBound, Column column, int index, object? value)
    {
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
            // Centers the image's pixel size in the cell, then truncates the float bounds to ints
            // for drawing.
            RectangleF bounds = DrawingHelper.AlignBounds(cellBounds, new Rectangle(0, 0, imageSize.Width, imageSize.Height), ContentAlignment.MiddleCenter);
            Rectangle imageBounds = new Rectangle((int)bounds.X, (int)bounds.Y, (int)bounds.Width, (int)bounds.Height);
            image.DrawImage(g, imageBounds);
            return false;
        }
        return base.PaintCell(ctx, cellBounds, column, index, value);
    }
    public virtual ImageWrapper? GetImage(Column column, int columnIndex)
    {
        return null;
    }
}
