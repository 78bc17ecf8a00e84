/*
 * Describes one row of a grid layout: how its height is requested as a SizeType, the requested
 * height, a minimum height, and the computed height and vertical position. Changing the type or
 * height asks the owning layout to recompute unless the layout is null or its Init flag is set.
 * The computed values are plain storage and trigger nothing.
 */
using System;
using System.Windows.Forms;

namespace Solrilor.Graph.Layout
{
    public class RowType
    {
        private SizeType _type;

        private float _height;

        private float _ActualHeight;

        private float _ActualYPos;

        private GridLayoutDrawing _layout;

        private float _MinimumHeight;

        private int _index;

        public SizeType Type
        {
            get
            {
                return this._type;
            }
            set
            {
                this._type = value;
                if (this._layout != null && !this._layout.Init)
                    this._layout.InvalidateLayout(null);
            }
        }

        public float MinimumHeight
        {
            get
            {
                return this._MinimumHeight;
            }
            set
            {
                this._MinimumHeight = value;
                this._layout.InvalidateLayout(null);
            }
        }

        public float Height
        {
            get
            {
                // Percent heights are stored as whole percents and read back as a fraction, so a
                // stored 50 returns 0.5. Other size types return the stored value unchanged.
                if (this.Type == SizeType.Percent)
                    return this._height / 100f;
                return this._height;
            }
            set
            {
                this._height = value;
                if (this._layout != null && !this._layout.Init)
                    this._layout.InvalidateLayout(null);
            }
        }

        public float ActualHeight
        {
            get
            {
                return this._ActualHeight;
            }
            set
            {
                this._ActualHeight = value;
            }
        }

        public float ActualYPos
        {
            get
            {
                return this._ActualYPos;
            }
            set
            {
                this._ActualYPos = value;
            }
        }

        public int Index
        {
            get
            {
                return this._index;
            }
            // The index can only be assigned from inside this class, which happens at
            // construction.
            private set
            {
                this._index = value;
            }
        }

        public RowType(GridLayoutDrawing layout, int index)
        {
            this._layout = layout;
            // A row built with only a layout and an index asks for 50 percent with a minimum of 5.
            this._MinimumHeight = 5f;
            this._type = SizeType.Percent;
            this._height = 50f;
            // Starts as NaN, so any arithmetic on it yields NaN until a value is assigned.
            this._ActualHeight = float.NaN;
            this.Index = index;
        }

        public RowType(
          GridLayoutDrawing layout,
          SizeType type,
          float height,
          int index)
          : this(layout, index)
        {
            // These assignments go through the properties, so the layout is invalidated here too
            // unless it is null or initialising. Height is stored as given, so a Percent row
            // passes whole percents such as 25.
            this.Type = type;
            this.Height = height;
        }
    }
}
