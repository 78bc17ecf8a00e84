/*
 * Keeps a one-column readout grid sized to its contents. When automatic appending is on, adding a
 * readout to the last row appends a fresh empty row. Removing a readout from a row at or past the
 * MaxReadouts threshold drops a row. After each change the grid and this element are both set to
 * Rows.Count times CellHeight, so their heights stay equal. The constructor subscribes to the
 * grid's removal event and Dispose unsubscribes, so the handler runs only while the layout is
 * alive.
 */
using System;
using System.Drawing;
using System.Linq;

using Solrilor.Graph.Drawing;
using Solrilor.Graph.Layout;

using Solrilor.MeasurementMetaData;

using Solrilor.DigitalAnalogReadouts;
using Solrilor.DigitalAnalogReadouts.Layout;
using Solrilor.Plots;

namespace Solrilor.Scope
{
    public class ExtendendReadoutGridLayout : ReadoutGridLayout
    {
        private bool _automaticallyAppendingRows;
        private int _MaxReadouts = 4;
        private float _cellHeight = 30.0f;
        
        /// <summary>
        /// Passes one column to the base grid and keeps the starting row count as the MaxReadouts
        /// threshold. Enabling automatic appending here derives CellHeight from Height when that is
        /// already set; otherwise the 30 default stays.
        /// </summary>
        public ExtendendReadoutGridLayout(int row,
                                          IExternDisplayElements externElement) : base(row, 1, externElement)
        {
            MaxReadouts = row;
            AutomaticallyAppendingRows = true;
            GridLayout.BeforeElementRemovedEvent += GridLayout_BeforeElementRemovedEvent;
        }

        public override Color BackgroundColor
        {
            get
            {
                return base.BackgroundColor;
            }
            // Writes the base's backing field directly, then requests a redraw and raises the
            // change notification.
            set
            {
                _backgroundColor = value;
                NeedsRedraw();
                OnBackgroundColorChanged();
            }
        }

        protected override void Dispose(bool disposing)
        {
            GridLayout.BeforeElementRemovedEvent -= GridLayout_BeforeElementRemovedEvent;
            base.Dispose(disposing);
        }

        public int MaxReadouts
        {
            get { return _MaxReadouts; }
            set
            {
                _MaxReadouts = value;
            }
        }

        /// <summary>
        /// Gets or sets a value in mm, which specifies the desired hight of a cell
        /// </summary>
        public float CellHeight
        {
            get { return _cellHeight; }
            set { _cellHeight = value; }
        }

        /// <summary>
        /// Adds Row if element is added in last row and deletes row if element is removed from last row
        /// </summary>
        public bool AutomaticallyAppendingRows
        {
            get { return _automaticallyAppendingRows; }
            set
            {
                _automaticallyAppendingRows = value;
                // Derives the per-row height from the existing layout, for example a Height of 120
                // over 4 rows gives 30. The guard avoids dividing by zero rows and skips a layout
                // that has no height yet.
                if(value && Height > 0 && GridLayout.Rows.Count > 0)
                {
                    _cellHeight = Height / GridLayout.Rows.Count;
                }
            }
        }

        public override object GetDescription()
        {
            // Get the description of the base class
            var baseDesc = base.GetDescription();
            Solrilor.DigitalAnalogReadouts.Layout.ReadoutGridDescription desc = (Solrilor.DigitalAnalogReadouts.Layout.ReadoutGridDescription)baseDesc;
            // The returned description carries no window name for any readout, and the cast
            // requires the base to return a ReadoutGridDescription.
            foreach (var pair in desc.GridValuePairs)
            {
                pair.readout.WindowName = null;
            }
            return desc;
        }

        /// <summary>
        /// Appends a new row at the bottom of the grid if needed to add element and adds spezified element
        /// </summary>
        /// <param name="readout">The element</param>
        public override void AddToContainer(AbstractReadout readout)
        {
            // Ensures the target row exists before the base adds the readout there.
            if (row >= GridLayout.Rows.Count)
            {
                GridLayout.AppendRow();
            }
            base.AddToContainer(readout);

            if (AutomaticallyAppendingRows)
            {
                int[] ArrayPosition = GridLayout.GetRowColumnIndex(readout);
                // Appending only when the readout landed in the last row keeps one empty row at
                // the bottom; with CellHeight 30, growing from 4 to 5 rows sets both heights to
                // 150.
                if (ArrayPosition != null && (ArrayPosition[0] == GridLayout.Rows.Count - 1))
                {
                    RowType GridRow = GridLayout.AppendRow();
                    GridLayout.Height = GridLayout.Rows.Count * CellHeight;
                    Height = GridLayout.Height;
                }
            }            
        }

        private void GridLayout_BeforeElementRemovedEvent(object sender, EventArgs e)
        {
            DrawingElement element = (DrawingElement)sender;
            if (element is AbstractReadout && AutomaticallyAppendingRows)
            {
                GridLayoutElement GridObject = element.ContainerData as GridLayoutElement;
                // With MaxReadouts 4, a readout removed from row index 3 or later removes the last
                // row and shrinks both heights by one CellHeight, so 5 rows of 30 become 4 rows
                // and 120.
                if (GridObject != null && GridObject.Row >= (MaxReadouts - 1))
                {
                    GridLayout.RemoveRow();
                    GridLayout.Height = GridLayout.Rows.Count * CellHeight;
                    Height = GridLayout.Height;
                }
            }
        }
    }
}
