/*
 * Paints tooltips itself so they use the Font property. Popup sizes each tooltip from the measured
 * text, and Draw paints the background, the border and then the text in black.
 */
using System.Windows.Forms;
using System.Drawing;


namespace Solrilor.Controls
{
    /// <summary>
    /// Отображает всплывающие подсказки
    /// </summary>
    public class TooltipExt : ToolTip
    {
        /// <summary>
        /// Инициализирует экземпляр класса TooltipExt
        /// </summary>
        public TooltipExt()
        {
            this.OwnerDraw = true;
            this.Draw +=new DrawToolTipEventHandler(TooltipExt_Draw);
            this.Popup +=new PopupEventHandler(TooltipExt_Popup);
        }

        void TooltipExt_Popup(object sender, PopupEventArgs e)
        {
            // The size is the measured text alone, with no padding added.
            e.ToolTipSize = TextRenderer.MeasureText(GetToolTip(e.AssociatedControl), this.Font);
        }

        /// <summary>
        /// Задает оттображенной подсказки указанный шрифт
        /// </summary>
        public System.Drawing.Font Font { get; set; }

        void TooltipExt_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();
            // The text starts at the top-left corner, with no inset from the border.
            e.Graphics.DrawString(e.ToolTipText, this.Font, Brushes.Black, new PointF(0, 0));
        }
    }
}
