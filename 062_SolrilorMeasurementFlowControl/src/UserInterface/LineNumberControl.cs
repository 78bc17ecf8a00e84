/*
 * Paints line numbers beside a SequenceControl and keeps them aligned with that control's
 * sequences and scroll position. Each sequence gets a number for its own line, and each non-root
 * block gets another for its closing line, counted depth-first through children and then root
 * sequences. SequenceControl must be assigned before the first paint. While the task is enabled,
 * remote and calculating, only the background is drawn.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Solrilor.MeasurementFlowControl.UserInterface
{
    /// <summary>
    /// Eine Linienbeschriftung für den Sequenzeditor als Zeilennummern.
    /// </summary>
    public class LineNumberControl : Control
    {
        private SequenceControl _sequenceControl;

        /// <summary>
        /// Width and margin are kept in device-independent units and converted to pixels when used,
        /// so the strip scales with DPI.
        /// </summary>
        private Utils.GDI.DIP _lineNumbersWidth = (Utils.GDI.DIP)50;
        private Utils.GDI.DIP _lineNumbersMarginRight = (Utils.GDI.DIP)5;

        public LineNumberControl()
        {
            DoubleBuffered = true;
            // User painting with optimized double buffering and full repaint on resize keeps the
            // numbers from flickering or leaving stale pixels.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            this.Paint += new PaintEventHandler(LineNumberControl_Paint);
            // The control is exactly as wide as the number column plus its right margin.
            this.Width = _lineNumbersWidth.PixelValueInt + _lineNumbersMarginRight.PixelValueInt;
        }

        /// <summary>
        /// Ruft das SequenceControl zu diesem Linienbeschrifter ab oder legt dieses fest.
        /// 
        /// Muss zuerst von aussen gesetzt werden.
        /// </summary>
        public SequenceControl SequenceControl
        {
            get
            {
                return this._sequenceControl;
            }
            set
            {
                _sequenceControl = value;
            }
        }

        private void LineNumberControl_Paint(object sender, PaintEventArgs e)
        {
            //gaphics object von aussen
            Graphics g = e.Graphics;
            RenderBackground(g);

            // AutoScrollPosition.Y is zero or negative, so the translation moves the numbers up as
            // the editor scrolls.
            g.TranslateTransform(0, this.SequenceControl.AutoScrollPosition.Y);
            // The clip covers the visible part in scrolled coordinates. With a scroll offset of
            // -120 it starts at y = 120, and it is shortened by the scrollbar height when the
            // editor shows a horizontal scrollbar.
            RectangleF clipRect = new RectangleF(0,
                                                -this.SequenceControl.AutoScrollPosition.Y,
                                                this.Width,
                                                (this.SequenceControl.HorizontalScroll.Visible
                                                ? this.Height - SystemInformation.HorizontalScrollBarHeight
                                                : this.Height));

            g.SetClip(clipRect);

            SequenceTask task = _sequenceControl.SequenceTask;
            // Numbers, splitter and shadow are skipped only when all three hold: enabled, remote
            // rule and calculating.
            if (!task.Enabled || task.Rule != TaskRule.Remote || !task.IsCalculating)
            {
                // A single counter is passed by reference through the recursion, so numbering runs
                // on across nested sequences.
                int lineNumber = 0;
                foreach (AbstractSequence sequence in this.SequenceControl.Sequences)
                {
                    RenderSequence(g, sequence, ref lineNumber);
                }
                RenderSplitterLine(g);
                RenderEnableShadow(g);
            }
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unhooks the paint handler attached in the constructor.
                this.Paint -= new PaintEventHandler(LineNumberControl_Paint);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// For a block B with one child C, B's line gets 1, C gets 2 and B's closing line gets 3.
        /// </summary>
        private void RenderSequence(Graphics g, AbstractSequence sequence, ref int lineNumber)
        {
            RenderLineNumber(g, sequence, false, ref lineNumber);

            foreach (AbstractSequence subSequence in sequence.Children)
            {
                RenderSequence(g, subSequence, ref lineNumber);
            }

            foreach (AbstractSequence rootSequence in sequence.RootSequences)
            {
                RenderSequence(g, rootSequence, ref lineNumber);
            }

            if (sequence.IsBlock && !sequence.IsRootSequence)
            {
                RenderLineNumber(g, sequence, true, ref lineNumber);
            }

        }

        private void RenderLineNumber(Graphics g, AbstractSequence sequence, bool closeElement, ref int lineNumber)
        {
            // Incremented before drawing, so the first line is numbered 1.
            lineNumber++;

            RectangleF bounds = RectangleF.Empty;

            if (closeElement)
            {
                // Text is right-aligned inside a column ending one margin left of the control's
                // right edge. A closing line takes its top and height from the close element,
                // while other lines use the text height of the sequence.
                bounds = new RectangleF(this.Bounds.Right - _lineNumbersWidth.PixelValue - _lineNumbersMarginRight.PixelValue, 
                    sequence.BoundsOfCloseElement.Top,
                _lineNumbersWidth.PixelValue, sequence.BoundsOfCloseElement.Height);
            }
            else
            {

                bounds = new RectangleF(this.Bounds.Right - _lineNumbersWidth.PixelValue - _lineNumbersMarginRight.PixelValue,
                                                sequence.Bounds.Top,
                                                _lineNumbersWidth.PixelValue, sequence.BoundsOfText.Height);
            }

            Utils.DrawingHelper.RenderText(g, lineNumber.ToString(), this.Font, Brushes.Black, bounds, ContentAlignment.MiddleRight);
        }


        private void RenderBackground(Graphics g)
        {
            g.Clear(Color.FromArgb(255, 230, 230, 230));
        }

        /// <summary>
        /// Zeichnet die Seiten-Trennlinie.
        /// </summary>
        private void RenderSplitterLine(Graphics g)
        {
            GraphicsState gfxState = g.Save();

            try
            {
                // Clip and scroll translation are dropped so the line spans the full control
                // height in its own coordinates; restoring the saved state afterwards gives
                // RenderEnableShadow the scrolled transform again.
                g.ResetClip();
                g.ResetTransform();

                g.DrawLine(Pens.Gray,
                    this.Bounds.Right - Pens.Gray.Width, 0,
                    this.Bounds.Right - Pens.Gray.Width, this.Height);
            }
            finally
            {
                g.Restore(gfxState);
            }
        }

        /// <summary>
        /// Zeichnet Schatten für disable-Effekt.
        /// </summary>
        private void RenderEnableShadow(Graphics g)
        {
            if (!_sequenceControl.SequenceTask.Enabled)
            {
                using (Brush b = new SolidBrush(Color.FromArgb(100, Color.Gray)))
                {
                    // The top is offset by the scroll position to cancel the translation, so the
                    // semi-transparent gray covers the visible area.
                    g.FillRectangle(b, 0, -this.SequenceControl.AutoScrollPosition.Y, this.Width, this.Height);
                }
            }
        }
    }
}
