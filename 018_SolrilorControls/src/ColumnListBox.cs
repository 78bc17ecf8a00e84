/*
 * Owner-draws list box rows as columns whose horizontal limits come from an attached
 * ListColumnHeader. For each row, OnDrawItem paints a selection or striped background, then for
 * each column asks GetItemText and GetItemColor for that cell and draws the text inside the
 * column, with a light grey divider at its right edge. Items can supply per-column text and colour
 * through ITableLine, or be string arrays, or be any object shown by ToString in the first column.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace Solrilor.Controls
{
    /// <summary>
    /// Класс, наследованный от ListBox с возможностью добавлять колонки
    /// </summary>
    public class ColumnListBox : ListBox
    {
        private ListColumnHeader columnHeader;

        // The column header for the list box
        [Category("Misc")]
        [Description("The column header for the list box.")]
        public ListColumnHeader ColumnHeader
        {
            get { return this.columnHeader; }
            set
            {
                // Invalidate makes the rows redraw against the new column limits. Setting null
                // reduces drawing to the background only.
                this.columnHeader = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Протоколирует рисование линий в ListBox-е.
        /// </summary>
        public interface ITableLine
        {
            /// <summary>
            /// Возвращает цвет содержимого колонки column.
            /// </summary>
            /// <param name="column">Номер колонки.</param>
            Color GetColor(int column);

            /// <summary>
            /// Возвращает текст содержимого колонки column.
            /// </summary>
            /// <param name="column">Номер колонки.</param>
            string GetText(int column);
        }

        /// <summary>
        /// Возвращает цвет содержимого ListBox-а.
        /// </summary>
        /// <param name="row">Номер строки.</param>
        /// <param name="col">Номер колонки.</param>
        protected virtual Color GetItemColor(int row, int col)
        {
            // Out-of-range rows, such as -1 for an empty list, get black, and so does every item
            // that is not an ITableLine.
            if (row < 0 || row >= this.Items.Count)
                return Color.Black;

            object o = this.Items[row];

            if (o is ITableLine)
                return (o as ITableLine).GetColor(col);

            return Color.Black;
        }

        /// <summary>
        /// Возвращает текст содержимого ListBox-а.
        /// </summary>
        /// <param name="row">Номер строки.</param>
        /// <param name="col">Номер колонки.</param>
        protected virtual string GetItemText(int row, int col)
        {
            // Returns an empty string for missing rows and for cells an item has no text for. For
            // example, a string[] of length 2 leaves column 2 empty, and a plain object fills only
            // column 0.
            if (row < 0 || row >= this.Items.Count)
                return "";

            object o = this.Items[row];

            if (o is ITableLine)
            {
                ITableLine line = o as ITableLine;
                return line.GetText(col);
            }
            else if (o is string[])
            {
                string[] a = o as string[];
                if (col < a.Length)
                    return a[col];
                else
                    return "";
            }
            else
            {
                if (col == 0)
                    return o.ToString();
                else
                    return "";
            }
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            Brush brush;
            // Selection takes priority over striping. Unselected odd indices get AliceBlue, so
            // rows 0, 2 and 4 are white and rows 1, 3 and 5 are tinted.
            if ((e.State & DrawItemState.Selected) != 0)
                brush = Brushes.DarkTurquoise;
            else
                brush = ((e.Index & 1) != 0) ? Brushes.AliceBlue : Brushes.White;

            e.Graphics.FillRectangle(brush, e.Bounds);

            // Without a header there are no column limits, so only the background is drawn.
            if (this.columnHeader == null)
                return;

            // NoWrap keeps each cell on one line; text wider than the column is cut off at the
            // cell rectangle.
            StringFormat sf = new StringFormat(StringFormatFlags.NoWrap);
            for (int i = 0; i < this.columnHeader.ColumnCount; i++)
            {
                int x1, x2;
                // The header's x limits are used directly as x coordinates inside this list box.
                this.columnHeader.GetColumnLimits(i, out x1, out x2);
                Rectangle r = new Rectangle(x1, e.Bounds.Top, x2 - x1, e.Bounds.Height);
                string sItem = this.GetItemText(e.Index, i);
                Color color = this.GetItemColor(e.Index, i);
                using (Brush br = new SolidBrush(color))
                {
                    e.Graphics.DrawString(sItem, this.Font, br, r, sf);
                }

                // Draws the divider at each column's right edge, spanning the row's full height.
                e.Graphics.DrawLine(Pens.LightGray, r.Right, e.Bounds.Top, r.Right, e.Bounds.Bottom);
            }
        }
    }
}
