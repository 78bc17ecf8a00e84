/*
 * Describes which edge of a print area a named table occupies, and provides static helpers that
 * cut a strip off one edge of a rectangle for the table and return the rest for the chart. The
 * float overload sizes the strip from a preferred size, capped at 90% of the area, while the
 * integer overload always takes a quarter. In both, the table part and the remaining centre
 * together cover the input rectangle without overlap.
 */
using System;
using System.Drawing;

namespace Solrilor.Plots.Printing
{
    /// <summary>
    /// Сторона для разделения области вывода на печать.
    /// </summary>
    [Serializable]
    public class SplitInfo
    {
        /// <summary>
        /// Set only by the constructor and exposed read-only, so an instance never changes side or
        /// name after creation.
        /// </summary>
        TableSide side;
        string tableName;

        /// <summary>
        /// Создает новый экземпляр.
        /// </summary>
        /// <param name="side">Сторона.</param>
        /// <param name="tableName">Имя таблицы.</param>
        public SplitInfo(TableSide side, string tableName)
        {
            this.side = side;
            this.tableName = tableName;
        }

        /// <summary>
        /// Сторона размещения таблицы.
        /// </summary>
        public TableSide Side
        {
            get
            {
                return this.side;
            }
        }

        /// <summary>
        /// Имя таблицы.
        /// </summary>
        public string TableName
        {
            get
            {
                return this.tableName;
            }
        }

        /// <summary>
        /// Разделяет выделенную область на часть с таблицей и оставшуюся игафику.
        /// </summary>
        /// <param name="space">Вся выделенная область.</param>
        /// <param name="side">В какую сторону откусывать от области.</param>
        /// <param name="center">Возвращает остаток графика.</param>
        /// <param name="part">Возвращает часть для таблицы.</param>
        /// <param name="prefSize">Предпочтительный размер куска.</param>
        public static void Split(RectangleF space, TableSide side, out RectangleF center, out RectangleF part, SizeF prefSize)
        {
            // Both width and height limits are computed, but only one is used: width for
            // Left/Right, height for Top/Bottom.
            float w = space.Width * 0.9f;

            // The 90% cap keeps at least a tenth of the area for the chart even if the preferred
            // size is larger; e.g. width 200 with preferred 250 gives w = 180, while preferred 150
            // gives w = 150.
            if (w > prefSize.Width) w = prefSize.Width;

            float h = space.Height * 0.9f;

            if (h > prefSize.Height) h = prefSize.Height;
            
            // For Left with space X=10, Width=200 and w=150, part spans X 10..160 and center
            // starts at 160 with width 50; the other sides mirror this along their axis.
            switch (side)
            {
                case TableSide.Left:
                    part = new RectangleF(space.X, space.Y, w, space.Height);
                    center = new RectangleF(space.X + w, space.Y, space.Width - w, space.Height);
                    break;
                case TableSide.Right:
                    part = new RectangleF(space.Right - w, space.Y, w, space.Height);
                    center = new RectangleF(space.X, space.Y, space.Width - w, space.Height);
                    break;
                case TableSide.Top:
                    part = new RectangleF(space.X, space.Y, space.Width, h);
                    center = new RectangleF(space.X, space.Y + h, space.Width, space.Height - h);
                    break;
                case TableSide.Bottom:
                    part = new RectangleF(space.X, space.Bottom - h, space.Width, h);
                    center = new RectangleF(space.X, space.Y, space.Width, space.Height - h);
                    break;
                default:
                    // An undefined enum value throws here, before either out rectangle is
                    // assigned.
                    throw new ArgumentOutOfRangeException("side");
            }
        }

        /// <summary>
        /// Unlike the float overload, this one ignores any preferred size and always gives the
        /// table a quarter of the relevant dimension.
        /// </summary>
        public static void Split(Rectangle space, TableSide side, out Rectangle center, out Rectangle part)
        {
            int w;
            switch (side)
            {
                case TableSide.Left:
                    // The cast truncates toward zero, so width 101 yields a 25-pixel table strip
                    // and a 76-pixel centre; widths under 4 give an empty strip.
                    w = (int)(space.Width * 0.25);
                    part = new Rectangle(space.X, space.Y, w, space.Height);
                    center = new Rectangle(space.X + w, space.Y, space.Width - w, space.Height);
                    break;
                case TableSide.Right:
                    w = (int)(space.Width * 0.25);
                    part = new Rectangle(space.Right - w, space.Y, w, space.Height);
                    center = new Rectangle(space.X, space.Y, space.Width - w, space.Height);
                    break;
                case TableSide.Top:
                    w = (int)(space.Height * 0.25);
                    part = new Rectangle(space.X, space.Y, space.Width, w);
                    center = new Rectangle(space.X, space.Y + w, space.Width, space.Height - w);
                    break;
                case TableSide.Bottom:
                    w = (int)(space.Height * 0.25);
                    part = new Rectangle(space.X, space.Bottom - w, space.Width, w);
                    center = new Rectangle(space.X, space.Y, space.Width, space.Height - w);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("side");
            }
        }
    }
}
