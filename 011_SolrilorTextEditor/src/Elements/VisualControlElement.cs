using System.Drawing;
using System.Windows.Forms;

using ICSharpCode.AvalonEdit.Document;

using Solrilor.Interfaces.Gdi;
using Solrilor.Utils.GDI;


namespace Solrilor.TextEditor.Elements
{
    /// <summary>
    /// Hosts a Windows Forms control on a line as a single visual column; its size is the control's
    /// size.
    /// </summary>
    public class VisualControlElement : VisualDocumentElement
    {
        #region Constructors

#pragma warning disable 419,1587

        /// <summary>
        /// Creates an element that hosts a control.
        /// </summary>
        /// <param name="visualLine"></param>
        /// <param name="documentLength">Length of the control element in the document.(Which is needed to calculate the next text offset)</param>
        /// <param name="visualColumn"></param>
        /// <param name="control"></param>
#pragma warning restore 419,1587
        public VisualControlElement(VisualDocumentLine visualLine, int documentLength, int visualColumn, Control control)
            : base(visualLine, documentLength, visualColumn, 1)
        {
            _control = control;
        }

        #endregion Constructors


        #region Fields

        private Control _control;

        #endregion Fields


        #region Properties

        public override float Height
        {
            get
            {
                return _control.Height;
            }
        }

        public override float Width
        {
            get
            {                
                return _control.Width;
            }
        }

        #endregion Properties


        #region Methods

        public override void Dispose()
        {
            // Disposing the element also disposes the hosted control, so the control must not be
            // reused after the element is discarded.
            _control.Dispose();
        }

        /// <summary>
        /// Draws nothing; the control paints itself.
        /// </summary>
        public override void Render(GdiDrawingContext ctx, Unit unit)
        { }

        /// <summary>
        /// Gets the height from visual column. This assumes that the visual line is split in only two.
        /// </summary>
        /// <param name="visualColumn">The visual column.</param>
        /// <returns></returns>
        public override PointF GetVisualPositionFromVisualColumn(int visualColumn)
        {
            PointF position;
            if (visualColumn == this.VisualColumn)
            {
                position = new PointF(this.Left, this.VisualLine.Top);
            }
            else
            {
                position = new PointF(this.Right, this.VisualLine.Top);
            }
            return position;
        }

        public override float GetVisualHeightFromVisualColumn(int visualColumn)
        {
            return Height;
        }

        #endregion
    }
}
