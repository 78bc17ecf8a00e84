/*
 * Measures and draws text with GDI+ through one shared StringFormat and, when no Graphics is
 * passed, a screen-based Graphics created once. Each call saves the Graphics state, sets tab stops
 * from the given font, applies the anti-alias hint, measures or draws, then restores the state.
 * The StringFormat is shared mutable state: SetWordWrap and every tab-stop update carry over to
 * all later calls.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using Solrilor.Utils;

namespace Solrilor.TextEditor
{
    public class TextUtils
    {
        private static StringFormat _format = null;
        private static Graphics _graphics = null;
        private static TextRenderingHint _hint = TextRenderingHint.AntiAlias;

        static TextUtils()
        {
            _format = StringFormat.GenericTypographic;

            // Trailing spaces count toward the measured width, wrapping at the given width is
            // allowed, and drawing is not clipped to the layout box.
            _format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            _format.FormatFlags &= ~StringFormatFlags.NoWrap;
            _format.FormatFlags |= StringFormatFlags.NoClip;

            _format.Alignment = StringAlignment.Near;
            _format.Trimming = StringTrimming.None;

            // A Graphics for the whole screen, which lets text be measured without a control.
            _graphics = Graphics.FromHwnd(System.IntPtr.Zero);
            _graphics.TextRenderingHint = _hint;
        }

        public static void SetWordWrap(bool wrap)
        {
            if(wrap)
            {
                _format.FormatFlags &= ~StringFormatFlags.NoWrap;
            }
            else
            {
                _format.FormatFlags |= StringFormatFlags.NoWrap;
            }
        }

        public static SizeF MeasureText(string text, Font font)
        {
            // A width of int.MaxValue leaves no practical wrap limit, so only explicit line breaks
            // start new lines.
            return MeasureText(_graphics, text, font, int.MaxValue);
        }
        public static SizeF MeasureText(string text, Font font, int width)
        {
            return MeasureText(_graphics, text, font, width);
        }


        public static SizeF MeasureText(Graphics g, string text, Font font)
        {
            return MeasureText(g, text, font, int.MaxValue);
        }


        public static SizeF MeasureText(Graphics g, string text, Font font, int width)
        {
            var state = g.Save();
            SetTabWidth(g, font);
            g.TextRenderingHint = _hint;

            var size = g.MeasureString(text, font, width, _format);

            // Restore undoes the hint change on g, but the tab stops set on _format remain.
            g.Restore(state);
            return size;
        }

        public static void RenderText(Graphics g, string text, Font font, Brush foreColor, float x, float y)
        {
            var state = g.Save();
            SetTabWidth(g, font);
            g.TextRenderingHint = _hint;

            // DrawText places the text in the page unit of g also under libgdiplus (Mono).
            g.DrawText(text, font, foreColor, x, y, _format);

            g.Restore(state);
        }

        public static void RenderText(Graphics g, string text, Font font, Brush foreColor, RectangleF rect)
        {
            var state = g.Save();
            SetTabWidth(g, font);
            g.TextRenderingHint = _hint;

            g.DrawString(text, font, foreColor, rect, _format);

            g.Restore(state);
        }

        private static void SetTabWidth(Graphics g, Font font)
        {
            // A tab is as wide as four spaces in the given font, and each tab advances to the next
            // multiple of that width. Example: if four spaces measure 22 units, tabs fall at 22,
            // 44, 66.
            string tab = "    ";
            var size = g.MeasureString(tab, font, int.MaxValue, _format);
            _format.SetTabStops(0, new float[] { size.Width });
        }
    }
}
