/*
 * Arranges tools around a central panel in a 3 x 3 grid. The centre cell holds Panel, and the
 * outer rows and columns start at a fixed size of 2. Docked tools take the whole top or bottom
 * row, or the left or right cell of the middle row. DockElement adds or moves an element to one of
 * these places when its exact type is in AllowedToolType, and switches that row or column to
 * AutoSize. For drag and drop, CheckDragDrop accepts only empty cells outside the centre, and
 * DoDragDrop docks through DockElement.
 */
using Solrilor.Graph.Drawing;

namespace Solrilor.Graph.Layout
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Drawing2D;

    public class ToolContainerDrawing : GridLayoutDrawing
    {
        public enum ToolLocation
        {
            None,
            Top,
            Bottom,
            Left,
            Right
        }

        /// <summary>
        /// Matched by exact runtime type through List.Contains, so a subclass of a listed type is
        /// not accepted.
        /// </summary>
        private List<Type> _AllowedToolType;

        public List<Type> AllowedToolType
        {
            get { return _AllowedToolType; }
            set { _AllowedToolType = value; }
        }

        private PanelDrawing _panel;

        public PanelDrawing Panel { get { return _panel; } }

        public ToolContainerDrawing(List<Type> AllowedToolType)
            : base(3, 3)
        {
            this.AllowedToolType = AllowedToolType;


            this.Name = "Toolcontainer";
            this._panel = new PanelDrawing();
            _panel.DockStyle = DockStyle.Fill;

            SetDefaultRowColumnValues();



            // Places the panel in the centre cell, row 1 and column 1, each with span 1.
            this.Add(_panel, 1, 1, 1, 1);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }


        void SetDefaultRowColumnValues()
        {
            Columns[0].Type    = SizeType.Absolute;
            Columns[0].Width   = 2;
            Columns[2].Type    = SizeType.Absolute;
            Columns[2].Width   = 2;

            Rows[0].Type   = SizeType.Absolute;
            Rows[0].Height = 2;
            Rows[2].Type   = SizeType.Absolute;
            Rows[2].Height = 2;
        }

        /// <summary>
        /// Does nothing for a type not in AllowedToolType, and for None it returns before
        /// NeedsRedraw. An element already in the container is moved by rewriting its
        /// GridLayoutElement. Otherwise it is added with the same row, row span, column and column
        /// span.
        /// </summary>
        public void DockElement(DrawingElement element, ToolLocation location)
        {

            if ( AllowedToolType.Contains(element.GetType()))
            {
                switch (location)
                {
                    case ToolLocation.None:
                        return;
                    case ToolLocation.Top:
                    {

                        if (!this.Contains(element))
                        {
                            // Top spans all three columns of row 0, corners included.
                            this.Add(element, 0, 1, 0, 3);
                        }
                        else
                        {
                            GridLayoutElement obj = element.ContainerData as GridLayoutElement;
                            obj.Row = 0;
                            obj.RowSpan = 1;
                            obj.Column = 0;
                            obj.ColumnSpan = 3;
                        }


                        this.Rows[0].Type = SizeType.AutoSize;


                        break;
                    }
                       
                    case ToolLocation.Bottom:

                    {
                        if (!this.Contains(element))
                        {
                            this.Add(element, 2, 1, 0, 3);
                        }
                        else
                        {
                            GridLayoutElement obj = element.ContainerData as GridLayoutElement;
                            obj.Row = 2;
                            obj.RowSpan = 1;
                            obj.Column = 0;
                            obj.ColumnSpan = 3;
                        }


                        this.Rows[2].Type = SizeType.AutoSize;
                        break;
                    }


                    case ToolLocation.Left:
                          {

                              if (!this.Contains(element))
                        {
                            // Left and Right each take one cell of the middle row, beside the
                            // panel.
                            this.Add(element, 1, 1, 0, 1);
                        }
                        else
                        {
                            GridLayoutElement obj = element.ContainerData as GridLayoutElement;
                            obj.Row = 1;
                            obj.RowSpan = 1;
                            obj.Column = 0;
                            obj.ColumnSpan = 1;
                        }

                        this.Columns[0].Type = SizeType.AutoSize;
                        break;
                    }


                    case ToolLocation.Right:
                    {

                        if (!this.Contains(element))
                        {
                            this.Add(element, 1, 1, 2, 1);
                        }
                        else
                        {
                            GridLayoutElement obj = element.ContainerData as GridLayoutElement;
                            obj.Row = 1;
                            obj.RowSpan = 1;
                            obj.Column = 2;
                            obj.ColumnSpan = 1;
                        }
                        

                        this.Columns[2].Type = SizeType.AutoSize;
                        break;
                    }
                   
                }

                this.NeedsRedraw();
            }
        }

        /// <summary>
        /// Rejects types that are not allowed and rejects the centre cell. A null cell index is
        /// accepted; otherwise only a cell with no elements accepts the drop.
        /// </summary>
        public override bool CheckDragDrop(float x, float y, DrawingElement element)
        {
            if (!this.AllowedToolType.Contains(element.GetType()))
                return false;


            // The row is at index 0 and the column at index 1.
            var tmp = this.GetRowColumnIndex(x, y);

            if (tmp == null)
                return true;

            if (tmp[0] == 1 &&  tmp[1]== 1)
                return false;

            var lst = GetElements(tmp[0], tmp[1]);

            if (lst.Count == 0)
                return true;

            return false;


        }

        /// <summary>
        /// Reverses the placements that DockElement writes. Any other span, including the panel's
        /// centre cell, gives None.
        /// </summary>
        public static ToolLocation GetToolLocation(int row, int rowSpan, int column, int columnSpan)
        {
            if (row == 0 && rowSpan == 1 && column == 0 && columnSpan == 3)
                return ToolLocation.Top;

            if (row == 2 && rowSpan == 1 && column == 0 && columnSpan == 3)
                return ToolLocation.Bottom;

            if (row == 1 && rowSpan == 1 && column == 0 && columnSpan == 1)
                return ToolLocation.Left;

            if (row == 1 && rowSpan == 1 && column == 2 && columnSpan == 1)
                return ToolLocation.Right;

            return ToolLocation.None;
        }


        /// <summary>
        /// Maps a single hit cell to a side. Corner cells belong to Top or Bottom, so (2, 0) docks
        /// at Bottom, and the centre gives None.
        /// </summary>
        ToolLocation GetToolLocation(int row, int column)
        {
            if (row == 0 && column == 0) return ToolLocation.Top;
            if (row == 0 && column == 1) return ToolLocation.Top;
            if (row == 0 && column == 2) return ToolLocation.Top;

            if (row == 1 && column == 0) return ToolLocation.Left;
            if (row == 1 && column == 2) return ToolLocation.Right;

            if (row == 2 && column == 0) return ToolLocation.Bottom;
            if (row == 2 && column == 1) return ToolLocation.Bottom;
            if (row == 2 && column == 2) return ToolLocation.Bottom;

            return ToolLocation.None;
        }

        
        /// <summary>
        /// Returns without change if no cell is hit or ContainerData is not a GridLayoutElement.
        /// Row and column are first set to the hit cell, then DockElement rewrites them to the full
        /// span for that side. When the location is None or the type is not allowed, the hit values
        /// remain.
        /// </summary>
        public override void DoDragDrop(float x, float y, DrawingElement element)
        {
            var tmp = this.GetRowColumnIndex(x, y);

            if (tmp == null) 
                return;

            var layoutItem = element.ContainerData as GridLayoutElement;

            if (layoutItem == null)
                 return;

            layoutItem.Row = tmp[0];
            layoutItem.Column = tmp[1];
            DockElement(element, this.GetToolLocation(tmp[0], tmp[1]));



        }
    }
}
