/*
 * Draws a ToolStrip separator as a horizontal line broken by a centered caption in a small font.
 * The static Height also sets the separator item's preferred height and top margin. Inside a
 * drop-down menu the line is fitted to the menu's padded width; elsewhere it is inset and doubled
 * by a second line one pixel lower.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Solrilor.Utils;
using Solrilor.Utils.GDI;
using Solrilor.Utils.Fonts;


namespace Solrilor.Controls
{
    /// <summary>
    /// Отрисовывает разделитель с тектовым комментарием в ToolStrip
    /// </summary>
    public class ToolStripSeparatorWithTextRenderer : ToolStripProfessionalRenderer
    {
        /// <summary>
        /// Инициализирует экземпляр ToolStripSeparatorWithTextRenderer
        /// </summary>
        public ToolStripSeparatorWithTextRenderer()
        {

        }

        /// <summary>
        /// Высота разделителя.
        /// </summary>
        public static DIP Height = (DIP)6f; //в DIP
        
        /// <summary>
        /// Отрисовка контрола
        /// </summary>
        /// <param name="e"></param>
        protected override void OnRenderSeparator(ToolStripSeparatorRenderEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle rect = new Rectangle(Point.Empty, e.Item.Size);
            Font font = null;
            // The font is looked up again on every paint; when the family is missing, the fallback
            // is Courier New at 7 points with the caption upper-cased.
            FontFamily family = FontManager.Instance["PF Tempesta Five"];
            bool UpperCase = false;

            if (family != null)
            {
                font = new Font(family, (float)6.0);
            }
            else
            {
                font = new Font("Courier New", 7);
                UpperCase = true;
            }

            string ItemText = e.Item.Text;
            if (UpperCase)
            {
                ItemText = ItemText.ToUpper();
            }

            SizeF size = e.Graphics.MeasureString(ItemText, font);
            StringFormat sFormat = new StringFormat();
            sFormat.LineAlignment = StringAlignment.Near;

            ToolStripDropDownMenu menu;
            bool InStrip;
            menu = e.Item.GetCurrentParent() as ToolStripDropDownMenu;
            // Any parent other than a drop-down menu, including a null one, counts as a plain
            // strip.
            InStrip = menu == null;

            if (menu != null)
            {
                // Starts the line just left of the menu's padding and stops it 10 DIP short of the
                // menu's right edge.
                rect.X += menu.Padding.Left - DIP.ToPixels(2);
                rect.Width = menu.Width - rect.X - DIP.ToPixels(10);
            }
            if (size.Width > rect.Width)
            {
                // A caption wider than the line is cut to 5 DIP under the width, then measured
                // again so the centering below uses the new width.
                ItemText = StringHelper.TruncateString(ItemText, font, rect.Width - DIP.ToPixels(5));
                size = e.Graphics.MeasureString(ItemText, font);
            }
            using (font)
            using (Pen borderPen = new Pen(Color.FromArgb(200, Color.Black)))
            using (SolidBrush textBrush = new SolidBrush(Color.FromArgb(200, Color.Black)))
            {
                // The 4 DIP check keeps the inset from giving a negative width.
                if (InStrip && rect.Width >= DIP.ToPixels(4))
                    rect.Inflate(DIP.ToPixels(-2), 0);

                float xLineStart = rect.Left;
                // Centers the caption with a 3 DIP gap on each side. For example, with a rectangle
                // 100 wide, a caption 40 wide and offsets of 3 and 6 pixels, the left line ends at
                // 27, the text starts at 30 and the right line starts at 73.
                float xLine1End = xLineStart + (rect.Width - size.Width) / 2 - DIP.ToPixels(3);
                float xLine2Start = xLine1End + size.Width + DIP.ToPixels(6);
                float xLineEnd = rect.Right;
                // Integer division, so a height of 7 puts the line at 3.
                float yLine = rect.Height / 2;

                if (!string.IsNullOrEmpty(ItemText))
                {
                    // левая половина: горизонтальная черта и текст
                    g.DrawLine(borderPen, xLineStart, yLine, xLine1End, yLine);
                    // The text is placed half the separator height above the item's top, which
                    // lifts it around the line.
                    g.DrawString(ItemText, font, textBrush, new PointF(xLine1End + DIP.ToPixels(3), -Height.PixelValue / 2), sFormat);

                    // правая половина: горизонтальная черта
                    g.DrawLine(borderPen, xLine2Start, yLine, xLineEnd, yLine);
                }
                else // Если текста нет, просто рисуем черту
                {
                    g.DrawLine(borderPen, xLineStart, yLine, xLineEnd, yLine);
                }

                // Only a plain strip gets the second line, 1 DIP shorter at each end.
                if (InStrip)
                {
                    // сдвигаем линию на 1 пиксель вниз
                    yLine++;
                    // вторая горизонтальная черта
                    g.DrawLine(borderPen, rect.Left + DIP.ToPixels(1), yLine, rect.Right - DIP.ToPixels(1), yLine);
                }
            }
        }

    }
}
