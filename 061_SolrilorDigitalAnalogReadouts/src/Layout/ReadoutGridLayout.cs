/*
 * Places readouts into the cells of a row-by-column grid and lets the user add digital, level or
 * analog readouts through a right-click menu. Each menu handler maps the cursor to a cell and
 * creates the readout. AddReadout(readout, row, column) then clears that cell, stores the target
 * cell in the row and column fields, and calls the base AddReadout, whose AddToContainer override
 * reads those fields to place the readout. PointTest highlights an empty cell under the pointer,
 * and OnDraw fills it and centers the AddReadout resource text in it. GetDescription and
 * SetDescription save and rebuild the grid size and each cell's readout through GridValuePair and
 * ReadoutGridDescription.
 */
namespace Solrilor.DigitalAnalogReadouts.Layout
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using Solrilor.Graph.Drawing;
    using Solrilor.Graph.Layout;
    using Solrilor.Plots;
    using Solrilor.TransPC.Devices;
    using Solrilor.Utils;
    using Solrilor.Utils.Collections;

    public class ReadoutGridLayout : AbstractReadoutLayout
    {
        /// <summary>
        /// Target cell passed from AddReadout(readout, row, column) to AddToContainer, which has no
        /// cell parameters; the constructor's row and column arguments are the grid size and are
        /// not stored here, so both fields start at 0.
        /// </summary>
        protected int row;
        protected int column;
   

        /// <summary>
        /// Null means no highlight; otherwise it holds the bounds of the empty cell under the
        /// pointer, already offset by the visible area and shrunk by 2 on each side.
        /// </summary>
        private RectangleF? _SelectedPanel;

      

        

        /// <summary>
        /// Gray at alpha 150; OnDraw uses only its Brush, to fill the highlighted cell.
        /// </summary>
        private Pen _WhitePen;
        private Font _font;

      

        public ReadoutGridLayout(int row, int column, IExternDisplayElements externElements)
            : base(new GridLayoutDrawing(row, column), externElements)
        {

            // Copied onto each readout when AddReadout(readout, row, column) runs.
            ShowDependentWindow = true;

            readoutMenuStrip = new ContextMenuStrip();
            //The order of the items must be aligned with the Enable functions
            readoutMenuStrip.Items.Add("Add digital readout", null, AddDigitalReadout);
            readoutMenuStrip.Items.Add("Add level readout", null, AddLevelReadout);
            readoutMenuStrip.Items.Add("Add analog readout", null, AddAnalogReadout);
        }


        /// <summary>
        /// Show or hide the ability to add a digital ReadoutType. True will show the possibility
        /// to add a digital ReadoutType, and false will hide it.
        /// </summary>
        public bool EnableDigitalReadout
        {

            set
            {
                // Set-only; index 0 is the digital entry because of the order used in the
                // constructor.
                readoutMenuStrip.Items[0].Visible = value;
            }
        }


        /// <summary>
        /// Show or hide the ability to add a Level ReadoutType. True will show the possibility
        /// to add a level ReadoutType, and false will hide it.
        /// </summary>
        public bool EnableLevelReadout
        {
            set
            {
                readoutMenuStrip.Items[1].Visible = value;
            }
        }


        /// <summary>
        /// Show or hide the ability to add an Analog ReadoutType. True will show the possibility
        /// to add an analog ReadoutType, and false will hide it.
        /// </summary>
         public bool EnableAnalogReadout
        {
            set
            {
                readoutMenuStrip.Items[2].Visible = value;
            }
        }

         /// <summary>
         /// Read only at add time, so changing it leaves existing readouts as they are.
         /// </summary>
         public bool ShowDependentWindow { get; set; }

        public GridLayoutDrawing GridLayout
        {
            get
            {
                return (GridLayoutDrawing)LayoutContainer;
            }
        }

        private void AddDigitalReadout(object sender, EventArgs e)
        {
            // Reads the screen cursor position when the menu item is chosen and converts it to
            // drawing coordinates for the cell lookup.
            PointF clientPoint = ConvertToClient(Cursor.Position);

            GridLayoutDrawing gridLayout = LayoutContainer as GridLayoutDrawing;
            int[] rowColumnIndex = gridLayout.GetRowColumnIndex(clientPoint.X, clientPoint.Y);
            // When no cell lies under the point, nothing is added.
            if (rowColumnIndex == null || rowColumnIndex.Length == 0) return;

             DigitalReadout digital = AddDigitalReadout(rowColumnIndex[0], rowColumnIndex[1]); 
 
        }

        /// <summary>
        /// Follows the same path as the digital handler, but with a level readout.
        /// </summary>
        private void AddLevelReadout(object sender, EventArgs e)
        {
            PointF clientPoint = ConvertToClient(Cursor.Position);

            GridLayoutDrawing gridLayout = LayoutContainer as GridLayoutDrawing;
            int[] rowColumnIndex = gridLayout.GetRowColumnIndex(clientPoint.X, clientPoint.Y);
            if (rowColumnIndex == null || rowColumnIndex.Length == 0) return;

            LevelReadout level = AddLevelReadout(rowColumnIndex[0], rowColumnIndex[1]);

        }

        /// <summary>
        /// Follows the same path as the digital handler, but with an analog readout.
        /// </summary>
        private void AddAnalogReadout(object sender, EventArgs e)
        {

            PointF clientPoint = ConvertToClient(Cursor.Position);

            GridLayoutDrawing gridLayout = LayoutContainer as GridLayoutDrawing;
            int[] rowColumnIndex = gridLayout.GetRowColumnIndex(clientPoint.X, clientPoint.Y);
            if (rowColumnIndex == null || rowColumnIndex.Length == 0) return;

            AnalogReadout level = AddAnalogReadout(rowColumnIndex[0], rowColumnIndex[1]);
        }



        /// <summary>
        /// Whatever the cell held before is replaced; see AddReadout(readout, row, column).
        /// </summary>
        public DigitalReadout AddDigitalReadout(int row, int column)
        {
            DigitalReadout digital = new DigitalReadout(ExternElements);
            AddReadout(digital, row, column);
            return digital;
        }

        public LevelReadout AddLevelReadout(int row, int column)
        {
            LevelReadout level = new LevelReadout(ExternElements);
            AddReadout(level, row, column);
            return level;
        }

        public AnalogReadout AddAnalogReadout(int row, int column)
        {
            AnalogReadout analog = new AnalogReadout(ExternElements);
            AddReadout(analog, row, column);
            return analog;
        }


        /// <summary>
        /// Each element already in the cell is cast to AbstractReadout, so cells must hold readouts
        /// only. For example, adding an analog readout to cell (1, 0) that holds a digital readout
        /// first drops the digital one from the readout list and from the grid.
        /// </summary>
        public AbstractReadout AddReadout(AbstractReadout readout, int row, int column)
        {
            readout.ShowDependentWindow = ShowDependentWindow;
            GridLayoutDrawing _grid = LayoutContainer as GridLayoutDrawing;
            List<DrawingElement> _list = _grid.GetElements(row, column);
            foreach (DrawingElement item in _list)
            {
                AbstractReadout.Remove((AbstractReadout)item);
                item.RemoveItself();
            }
            // Must be stored before the base AddReadout runs, because the base method reaches
            // AddToContainer, which reads these fields.
            this.row = row;
            this.column = column;
            readout.LbDependentWindow.Visible = ShowDependentWindow;
            return AddReadout(readout);
        }

        public override void AddToContainer(AbstractReadout readout)
        {
            GridLayoutDrawing _grid = LayoutContainer as GridLayoutDrawing;
            _grid.Add(readout, row, column);
            
        }



        /// <summary>
        /// A lazy iterator, so _SelectedPanel changes only while a caller enumerates the results.
        /// Base hits come first, then one result for this layout for each panel that contains the
        /// point.
        /// </summary>
        public override IEnumerable<PointTestResult> PointTest(PointTestContext ctx)
        {
            float x = ctx.X;
            float y = ctx.Y;

            foreach (var item in base.PointTest(ctx))
            {
                yield return item;
            }

            GridLayoutDrawing grid = LayoutContainer as GridLayoutDrawing;
            var panels = grid.GetPanels();

            foreach (var panel in panels)
            {
                RectangleF bounds = panel.PanelSize;
                if (GridLayout.VisibleArea.HasValue)
                {
                    // Moves the panel bounds by the VisibleArea origin before testing; for
                    // example, a panel at X 50 with a visible area at X 20 is tested at X 30.
                    bounds = new RectangleF(bounds.X - GridLayout.VisibleArea.Value.X, bounds.Y - GridLayout.VisibleArea.Value.Y, bounds.Width, bounds.Height);
                }
                // Shrinks the panel by 2 on every side, so a 40 by 30 panel is tested as 36 by 26
                // and points near a border do not select it.
                bounds.Inflate(-2, -2);
                if (bounds.Contains(x, y))
                {

                    int[] rowIndex = grid.GetRowColumnIndex(x, y);
                    List<DrawingElement> elements = grid.GetElements(rowIndex[0], rowIndex[1]);
                    // Only an empty cell is highlighted; a filled cell clears any highlight.
                    if (elements.Count == 0)
                    {
                        _SelectedPanel = bounds;
                        NeedsRedraw();
                    }
                    else
                    {
                        _SelectedPanel = null;
                        NeedsRedraw();
                    }

                    yield return new PointTestResult(this, 0, 1);
                }
            }
        }

        /// <summary>
        /// Clears the highlight, because PointTest no longer runs once the pointer leaves.
        /// </summary>
        public override void MouseLeave()
        {
            _SelectedPanel = null;
            NeedsRedraw();

            base.MouseLeave();
        }



        protected override void AllocateDrawingResources()
        {
            _WhitePen = new Pen(Color.FromArgb(150, Color.Gray), 0.25f);
            _font = new Font("Arial", 10, FontStyle.Bold);
            base.AllocateDrawingResources();
            
        }

        protected override void FreeDrawingResources()
        {
            _WhitePen.Dispose();
            if (_font != null)
            {
                _font.Dispose();
            }
            base.FreeDrawingResources();
        }


       

        /// <summary>
        /// The highlight is drawn before the base draws the children, so readouts paint over it.
        /// The text is centered by subtracting half its size from the cell center; a center of (60,
        /// 40) and text of 50 by 12 give (35, 34).
        /// </summary>
        protected override void OnDraw(DrawingContext c)
        {
            if(_SelectedPanel!=null)
            {

               
                    c.graphics.FillRectangle(_WhitePen.Brush, _SelectedPanel.Value);
                
                PointF cPoint = DrawingHelper.GetCenterPoint(_SelectedPanel.Value);
                SizeF size = GraphicsHelper.MeasureDisplayString(c.graphics,Readout.AddReadout, _font);
                c.graphics.DrawString(Readout.AddReadout, _font, Brushes.White, new PointF(cPoint.X-size.Width/2, cPoint.Y-size.Height/2));
            }

            base.OnDraw(c);
            
        }
      

        /// <summary>
        /// Makes one pair per element in the grid, reading its row and column from the element's
        /// GridLayoutElement container data. Every element must be an AbstractReadout, and the grid
        /// size is stored with the pairs.
        /// </summary>
        public override object GetDescription()
        {
            ReadoutGridDescription description = new ReadoutGridDescription();
            GridLayoutDrawing grid = LayoutContainer as GridLayoutDrawing;
            foreach (var readout in grid.Elements)
            {
                GridLayoutElement gridProp = readout.ContainerData as GridLayoutElement;
                GridValuePair value = new GridValuePair();
                value.readout = ((AbstractReadout)readout).GetDescription();
                value.row = gridProp.Row;
                value.column = gridProp.Column;
                description.GridValuePairs.Add(value);
            }

            description.Rows = grid.NrRows;
            description.Columns = grid.NrColumns;

            return description;
        }


        /// <summary>
        /// Anything other than a ReadoutGridDescription is ignored. The grid size is set first so
        /// the stored cells exist. Each pair goes through the public Add methods, which clear the
        /// cell first, so a later pair for the same cell wins. Unknown readout types are skipped,
        /// and cells the description does not name keep their readouts.
        /// </summary>
        public override void SetDescription(object desc)
        {
            ReadoutGridDescription description = desc as ReadoutGridDescription;
            if(description==null) return;

            GridLayoutDrawing grid=LayoutContainer as GridLayoutDrawing;
            grid.NrRows = description.Rows;
            grid.NrColumns = description.Columns;

            foreach (var item in description.GridValuePairs)
            {
                switch(item.readout.type)
                {
                    case AbstractReadoutType.DigitalReadout:
                        DigitalReadout digitalReadout = AddDigitalReadout(item.row, item.column);
                        digitalReadout.SetDescription(item.readout);
                        break;
                    case AbstractReadoutType.AnalogReadout:
                        AnalogReadout analogReadout = AddAnalogReadout(item.row, item.column);
                        analogReadout.SetDescription(item.readout);
                        break;
                    case AbstractReadoutType.LevelReadout:
                        LevelReadout levelReadout = AddLevelReadout(item.row, item.column);
                        levelReadout.SetDescription(item.readout);
                        break;
                }
            }
        }


        /// <summary>
        /// Forwards the call to every readout in the list.
        /// </summary>
        public void FinishSetDisplayName()
        {
            foreach (AbstractReadout readout in AbstractReadout)
            {
                readout.FinishSetDisplayName();
            }
        }


        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
       
          
            base.SetDrawingBounds(bounds, c);
        }


        public override float Width
        {
            get
            {
                return base.Width;
            }
            set
            {
                base.Width = value;
            }
        }

    }

    /// <summary>
    /// One cell's saved readout and its position; public fields keep it usable for serialization.
    /// </summary>
    [Serializable]
    public class GridValuePair
    {
        public ReadoutDescription readout;
        public int row;
        public int column;
    }

    /// <summary>
    /// Grid size plus the saved contents of each filled cell, as produced by GetDescription.
    /// </summary>
    [Serializable]
    public class ReadoutGridDescription
    {
        public int Rows;
        public int Columns;
        public List<GridValuePair> GridValuePairs = new List<GridValuePair>();
    }
}
