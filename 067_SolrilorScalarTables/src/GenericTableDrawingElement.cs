/*
 * Wraps a scalar table so the graph's drawing pipeline can render it. OnDraw treats the element's
 * inner bounds as points, converts them with the graphics DPI into the current page unit, and
 * hands the table a GDI drawing context for that area.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using Solrilor.Graph;
using Solrilor.Graph.Drawing;

namespace Solrilor.ScalarTables
{
    public class GenericTableDrawingElement : DrawingElement
    {
        #region Constructor

        /// <param name="table">Takes the table that has to be drawn.</param>
        public GenericTableDrawingElement(Plots.IGenericScalarTable table)
        {
            _table = table;
        }

        #endregion

        #region Fields

        private Plots.IGenericScalarTable _table;

        #endregion

        #region Properties

        public Plots.IGenericScalarTable Table
        {
            get { return _table; }
        }


        #endregion

        #region Overrides

        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            base.SetDrawingBounds(bounds, c);
        }


        protected override void OnDraw(DrawingContext c)
        {
            RectangleF r = RectangleF.Empty;
            // Any page unit other than Pixel is handled as Point, so the rectangle conversion uses
            // only these two units.
            Utils.GDI.Unit pageUnit = c.graphics.PageUnit == GraphicsUnit.Pixel ? Utils.GDI.Unit.Pixel : Utils.GDI.Unit.Point;
            var rect = new Utils.GDI.UnitRectangle(InnerBounds, Utils.GDI.Unit.Point);

            // The flag is true only when drawing to a printer and not taking a snapshot.
            var c2 = new Interfaces.Gdi.GdiDrawingContext(c.graphics, c.IsPrinter && !c.IsSnapshot);

            Table.DrawOn(c2, rect.ConvertF(c.graphics.DpiX, pageUnit));
        }

        #endregion
    }
}
