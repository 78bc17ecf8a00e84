/*
 * Builds a titled box out of a two-row grid. Row 0 has a fixed height and holds a centered black
 * label as the title; row 1 holds the content element. The title, color, font and alignment
 * properties forward to the label, and the grid visibility and color properties forward to the
 * grid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using Solrilor.Graph.Layout;


namespace Solrilor.Graph.Drawing
{
    /// <summary>
    /// This class implements a drawing box that has a title.
    /// </summary>
    public class TitleBoxDrawing : DrawingElementContainer
    {
        private GridLayoutDrawing _gridLay; //aktuelle Collection
        private LabelDrawing _label = new LabelDrawing(); // zusätzliche Collection als Überschrift

        public TitleBoxDrawing()
        {
            _gridLay = new GridLayoutDrawing(2, 1);

            _gridLay.DockStyle = DockStyle.Fill;

            _gridLay.Rows[0].Type = SizeType.Absolute;
            // The title row has a fixed height of 6, so it does not grow with a larger title font.
            _gridLay.Rows[0].Height = 6f;

            _label.DockStyle = DockStyle.Fill;
            _label.ContentAlignment = Solrilor.Graph.Layout.ContentAlignment.MiddleCenter;
            _label.Color = Color.Black;

            _gridLay.Add(_label, 0, 0);

            _gridLay.BorderColor = Color.Black;
            _gridLay.ShowGrid = true;
            _gridLay.BorderThickness = 0.25f;
            this.Add(_gridLay);
        }

        /// <summary>
        /// Chains to the default constructor, so the grid and label exist before the setters below
        /// forward to them.
        /// </summary>
        public TitleBoxDrawing(string title, Font font, DrawingElement content)
            :this()
        {            
            Title = title;
            Font = font;
            Content = content;
        }

        #region Prop

        public string Title
        {
            get { return _label.Text; }
            set { _label.Text = value; }
        }

        public Color FontColor
        {
            get { return _label.Color; }
            set { _label.Color = value; }
        }


        public override Font Font
        {
            get { return _label.Font; }
            // The label stores a clone of the given font, so the caller still owns and disposes
            // the font it passed in.
            set { _label.Font = value; }
        }

        public Solrilor.Graph.Layout.ContentAlignment Alignment
        {
            get { return _label.ContentAlignment; }
            set { _label.ContentAlignment = value; }
        }


        public DrawingElement Content
        {
            get
            {
                // Reports only the first element in cell (1, 0), or null if the cell is empty.
                List<DrawingElement> list = _gridLay.GetElements(1, 0);
                if (list.Count == 0)
                    return null;
                return list[0];
            }
            set
            {
                // Adds the value to cell (1, 0); the getter still returns only the first element
                // in that cell.
                _gridLay.Add(value, 1, 0);
            }
        }

        public bool ShowGrid
        {
            get { return _gridLay.ShowGrid; }
            set { _gridLay.ShowGrid = value; }
        }


        public Color GridColor
        {
            // The grid color is the grid's BorderColor, which the constructor sets to black.
            get { return _gridLay.BorderColor; }
            set { _gridLay.BorderColor = value ;}
        }
        #endregion

    }
}
