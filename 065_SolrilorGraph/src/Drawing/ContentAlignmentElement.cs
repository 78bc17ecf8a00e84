using System.Drawing;
using Solrilor.Utils;

namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// Помагаща библиотека за подравняване.
    /// </summary>
    public class ContentAlignmentHelper
    {
        /// <summary>
        /// Подравнява дадена клетка (лейбъл, графика - каквото и да е) в родителски елемент.
        /// </summary>
        /// <param name="ParentBounds">Родителските граници, в които се подравнява childBounds.</param>
        /// <param name="ChildBounds">Дъщерните граници - трябва да са първоначално разположени в 0,0.</param>
        /// <param name="alignment">Подравняване в родителския елемент</param>
        /// <param name="ReturnRelativeBounds">Дали резултатът да е относителен спрямо родителя (0;0) вместо в абсолютни координати.</param>
        /// <returns>Границите на дъщерния елемент</returns>
        public static RectangleF ApplyAlignment(RectangleF ParentBounds, RectangleF ChildBounds, Layout.ContentAlignment alignment, bool ReturnRelativeBounds)
        {
            // The caX to caHeight values describe the parent area; ccX and ccY are read but not
            // used, so only the child's size affects the result.
            float caX, caY, caWidth, caHeight;
            float ccX, ccY, ccWidth, ccHeight;

            caX = 0;
            caY = 0;
            // In relative mode the result is measured from the parent's top left corner instead of
            // its absolute position.
            if (!ReturnRelativeBounds)
            {
                caX = ParentBounds.X;
                caY = ParentBounds.Y;
            }
            caWidth = ParentBounds.Width;
            caHeight = ParentBounds.Height;
            ccX = ChildBounds.X;
            ccY = ChildBounds.Y;
            ccWidth = ChildBounds.Width;
            ccHeight = ChildBounds.Height;

            switch (alignment)
            {
                case Layout.ContentAlignment.BottomCenter:
                    // Centering subtracts half sizes, e.g. parent 100 wide and child 40 gives x =
                    // 50 - 20 = 30; a child larger than the parent gets negative offsets.
                    return new RectangleF(caX + (caWidth / 2 - ccWidth / 2), caY + (caHeight - ccHeight), ccWidth, ccHeight);
                case Layout.ContentAlignment.BottomLeft:
                    return new RectangleF(caX, caY + (caHeight - ccHeight), ccWidth, ccHeight);
                case Layout.ContentAlignment.BottomRight:
                    return new RectangleF(caX + (caWidth - ccWidth), caY + (caHeight - ccHeight), ccWidth, ccHeight);
                case Layout.ContentAlignment.MiddleCenter:
                    return new RectangleF(caX + (caWidth / 2 - ccWidth / 2), caY + (caHeight / 2 - ccHeight / 2), ccWidth, ccHeight);
                case Layout.ContentAlignment.MiddleLeft:
                    return new RectangleF(caX, caY + (caHeight / 2 - ccHeight / 2), ccWidth, ccHeight);
                case Layout.ContentAlignment.MiddleRight:
                    return new RectangleF(caX + (caWidth - ccWidth), caY + (caHeight / 2 - ccHeight / 2), ccWidth, ccHeight);
                case Layout.ContentAlignment.TopCenter:
                    return new RectangleF(caX + (caWidth / 2 - ccWidth / 2), caY, ccWidth, ccHeight);
                case Layout.ContentAlignment.TopLeft:
                    return new RectangleF(caX, caY, ccWidth, ccHeight);
                case Layout.ContentAlignment.TopRight:
                    return new RectangleF(caX + (caWidth - ccWidth), caY, ccWidth, ccHeight);
                default:
                    // An unknown alignment value gives an empty rectangle rather than an
                    // exception.
                    return RectangleF.Empty;
            }
        }
    }

    /// <summary>
    /// Base for cells whose content, text or a nested element, is placed inside the inner bounds by
    /// ContentAlignment.
    /// </summary>
    public abstract class ContentAlignmentElement : BorderDrawingElement, IContentAlignment
    {
        private Layout.ContentAlignment _contentAlignment;
        /// <summary>
        /// Подравняване на съдържанието.
        /// </summary>
        public Layout.ContentAlignment ContentAlignment
        {
            get
            {
                return _contentAlignment;
            }
            set {
                _contentAlignment = value;
                NeedsRedraw();
            }
        }

        private RectangleF _contentBounds;
        /// <summary>
        /// Граници на съдържанието.
        /// </summary>
        public RectangleF ContentBounds
        {
            get{
                return _contentBounds;
            }
        }

        /// <summary>
        /// Задава границите за чертане и изчислява границите на съдържанието.
        /// </summary>
        /// <param name="bounds"></param>
        /// <param name="ctx"></param>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext ctx)
        {
            base.SetDrawingBounds(bounds, ctx);

            RectangleF DrawableRectangle = InnerBounds; // Правоъгълник, в който ще се подравнява съдържанието.

            // Ако бордюрът е разрешен, правоъгълникът се свива с бордюра.
            if (EnableBorder)
                DrawableRectangle.Inflate(-BorderThickness * 4, -BorderThickness * 4);

            // Ако съдържанието е низ, размерът му се измерва и правоъгълникът на низа, разположен в 0,0, се подравнява.
            if(Content is StringContent)
            {
                StringContent sc = Content as StringContent;

                // The text is measured with the current graphics context, so bounds must be
                // recomputed whenever the context or font changes.
                SizeF StringSize = GraphicsHelper.MeasureDisplayString(ctx.graphics, sc.Text, sc.Font);

                RectangleF StringRect = new RectangleF(new PointF(0, 0), StringSize);
                _contentBounds = ContentAlignmentHelper.ApplyAlignment(DrawableRectangle, StringRect, this.ContentAlignment, false);
            }
            else if(Content is DrawingElementContent)
            {
                DrawingElementContent dec = Content as DrawingElementContent;
                // Only the size of the nested element's inner bounds is used; where it sits now
                // does not matter.
                _contentBounds = ContentAlignmentHelper.ApplyAlignment(DrawableRectangle, dec.Element.InnerBounds, this.ContentAlignment, false);
            }
            else
            {
                // Content of any other type, or null, fills the whole drawable area.
                _contentBounds = DrawableRectangle;
            }

            // A final 0.2 inset on each side applies to all three kinds of content.
            _contentBounds.Inflate(-0.2f, -0.2f);
        }

        private object _content;
        /// <summary>
        /// Съдържание. Може да е от тип StringContent, DrawingElementContent.
        /// </summary>
        public virtual object Content {
            get
            {
                return _content;
            }
            set
            {
                _content = value;
                NeedsRedraw();
            }
        }
    }

    /// <summary>
    /// Клас, в който има зададен текст и шрифт. Използва се при подравняване.
    /// </summary>
    public class StringContent
    {
        public StringContent(string text, Font font)
        {
            Text = text;
            Font = font;
        }

        string _text;
        /// <summary>
        /// Съдържание.
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set {
                _text = value; 
            }
        }

        Font _font;
        /// <summary>
        /// Шрифт.
        /// </summary>
        public Font Font
        {
            get
            {
                return _font;
            }
            // Setting a new font disposes the old one, so the old font must not be shared
            // elsewhere, and assigning the same object again leaves a disposed font.
            set {
                if (_font != null)
                    _font.Dispose();
                _font = value;
            }
        }
    }

    /// <summary>
    /// Класс, показващ че в клетка е поставен DrawingElemnt. Полезен при подравняване.
    /// </summary>
    public class DrawingElementContent
    {
        public DrawingElementContent(DrawingElement element)
        {
            Element = element;
        }

        DrawingElement _element;

        /// <summary>
        /// Елемнтът.
        /// </summary>
        public DrawingElement Element
        {
            get
            {
                return
                    _element;
            }
            set {
                _element = value;
            }
        }
    }
}
