using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using System.Windows.Forms;
using Solrilor.Documentation.Design;
using Solrilor.Interfaces.Gdi;
using Solrilor.Utils.GDI;
using Solrilor.GlobalRecordingLogs;
using Solrilor.HdfFiles;
using System;

namespace Solrilor.Documentation.Elements
{
    /// <summary>
    /// Represents an element for Attributes.
    /// </summary>
    public class AttributesElement : Control, IControlDrawing
    {
        #region Private fields

        /// <summary>
        /// Snapping.
        /// </summary>
        private Snapping _snapping;
        
        /// <summary>
        /// Attributes.
        /// </summary>
        private List<String[]> _attributes = new List<String[]>();

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of <see cref="AttributesElement"/> class.
        /// </summary>
        /// <param name="snapping">Snapping.</param>
        public AttributesElement(Snapping snapping)
        {
            _snapping = snapping;

            // The control starts with zero size; it is sized elsewhere and is also drawn through
            // DrawOn.
            Width = 0;
            Height = 0;

            UpdateAttributes();
            // This subscribes to a static event, which would keep the control alive. Dispose
            // removes the handler.
            GlobalRecordingLogHolder.LogChanged += new EventHandler(GlobalRecordingLogHolder_LogChanged);
            Paint += new PaintEventHandler(AttributesElement_Paint);
        }
        #endregion

        #region Destructor

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                GlobalRecordingLogHolder.LogChanged -= new EventHandler(GlobalRecordingLogHolder_LogChanged);
                Paint -= new PaintEventHandler(AttributesElement_Paint);
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Paints the specified <paramref name="e"/>.
        /// </summary>
        /// <param name="sender">The <paramref name="sender"/>.</param>
        /// <param name="e">The <see cref="PaintEventArgs"/> instance containing the event data.</param>
        private void AttributesElement_Paint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            GdiDrawingContext context = new GdiDrawingContext(g, _snapping.ZoomFactor, false);

            DrawOn(context, ClientRectangle);
        }

        /// <summary>
        /// Logs the changed.
        /// </summary>
        /// <param name="sender">The <paramref name="sender"/>.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void GlobalRecordingLogHolder_LogChanged(object sender, EventArgs e)
        {
            UpdateAttributes();
        }

        /// <summary>
        /// Updates the attributes.
        /// </summary>
        private void UpdateAttributes()
        {
            // TheLog is read without a null check, so a missing log throws here, including during
            // construction.
            RecordingLog log = GlobalRecordingLogHolder.TheLog;

            _attributes.Clear();
            // The first row is a heading. DrawOn draws it in the bold title font and adds extra
            // spacing after it.
            _attributes.Add(new String[] { "Attributes", " "});            
            
            foreach (RecordingLogAttribute attribute in log.RecordingLogAttributes)
            {
                _attributes.Add(new String[] { attribute.Name, attribute.Text });
            }
            
            // Refresh is called after the list is rebuilt so the control repaints with the new
            // attributes.
            Refresh();
        }

        #endregion

        #region IControlDrawing

        /// <summary>
        /// Gets current size on screen.
        /// </summary>
        public SizeF CurrentSizeOnScreen
        {
            get { return Size; }
        }

        /// <summary>
        /// Draws onto the specified <paramref name="context"/>.
        /// </summary>
        /// <param name="context">The <paramref name="context"/>.</param>
        /// <param name="rect">The <paramref name="rect"/>.</param>
        public void DrawOn(GdiDrawingContext context, RectangleF rect)
        {
            Graphics g = context.Graphics;
            GraphicsState state = g.Save();
            // Zoom is applied as a scale transform, so rect and the text positions are in unzoomed
            // units.
            g.ScaleTransform(context.ZoomFactor, context.ZoomFactor);
            
            g.SetClip(rect);

            Unit pageUnit = g.PageUnit == GraphicsUnit.Pixel ? Unit.Pixel : Unit.Mmilimeter;
            
            Font font = new Font("Arial", 10);

            float dpi = 96f;
            // The dpi is taken from this control's own window rather than from the target
            // graphics, which matters when printing.
            using (Graphics graphics = CreateGraphics())
                dpi = graphics.DpiX;

            float y = rect.Y;
            float x = rect.X;

            bool tittle = true;
            for (int i = 0; i < _attributes.Count; i++)
            {
                string attribute = _attributes[i][0];
                string text = _attributes[i][1];
                string textToDraw = String.Format("{0}\t\t{1}", attribute, text);
                SizeF textSize = SizeF.Empty;

                if (tittle)
                {
                    using (Font tittleFont = new Font("Arial", 12, FontStyle.Bold))
                    {
                        g.DrawString(textToDraw, tittleFont, Brushes.Black, new PointF(x, y));
                        textSize = g.MeasureString(textToDraw, tittleFont);
                    }

                    tittle = false;
                    // A 5-pixel gap below the title, converted to the page unit, separates it from
                    // the first attribute row.
                    UnitScalar step = new UnitScalar(5f, Unit.Pixel);
                    y += step.Convert(dpi, pageUnit);
                }
                else
                {
                    g.DrawString(textToDraw, font, Brushes.Black, new PointF(x, y));
                    textSize = g.MeasureString(textToDraw, font);
                }

                // Each row moves down by its measured text height, so the rows never overlap
                // whatever the font size.
                y += textSize.Height;
            }

            font.Dispose();
            g.Restore(state);
        }

        #endregion
    }
}
