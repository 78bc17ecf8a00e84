using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms.Design;
using Solrilor.Utils.GDI;
using Solrilor.Utils;


namespace Solrilor.Controls
{
    /// <summary>
    /// Реализует элемент ToolStrip, представляющий разделитель с текстовым комментарием
    /// </summary>
    [ToolStripItemDesignerAvailability(ToolStripItemDesignerAvailability.ContextMenuStrip)]
    public class ToolStripSeparatorWithText : ToolStripSeparator
    {
        /// <summary>
        /// Инициализирует экземпляр ToolStripSeparatorWithText
        /// </summary>
        public ToolStripSeparatorWithText()
        {
            // The top gap is set to the separator height in pixels, at the scale in effect when
            // the item is created.
            Margin = DefaultMargin;
        }

        /// <summary>
        /// Текст, отображаемый в разделителе
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public override string Text
        {
            get { return base.Text; }
            set { base.Text = value; }
        }

        /// <summary>
        /// Шрифт для отображения текста
        /// </summary>
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; }
        }

        /// <summary>
        /// Отступы до и после разделителя по умолчанию
        /// </summary>
        protected override Padding DefaultMargin
        {
            // This is worked out on every read, so it follows the current DIP scale and any change
            // to the renderer's Height.
            get { return new Padding(0, ToolStripSeparatorWithTextRenderer.Height.PixelValueInt, 0, 0); }
        }

        /// <summary>
        /// Рассчитывает высоту разделителя
        /// </summary>
        /// <param name="constrainingSize"></param>
        /// <returns></returns>
        public override Size GetPreferredSize(Size constrainingSize)
        {
            // Height always equals the renderer's Height, whatever the text or font. Width is left
            // to the base.
            return new Size(base.GetPreferredSize(constrainingSize).Width,
                ToolStripSeparatorWithTextRenderer.Height.PixelValueInt);
        }

    }
}
