using System;
using System.Collections.Generic;
using System.Linq;
using Solrilor.Graph.Drawing;
using System.Windows.Forms;
using System.Drawing;


namespace Solrilor.Graph.Layout
{
    /// <summary>
    /// Direction of tile
    /// </summary>
    public enum Direction
    {
        /// <summary>
        /// Horizontal tiles split the remaining width; vertical tiles split the remaining height.
        /// </summary>
        Horizontal,
        Vertical
    }

    #region Class GroupLeaf
    /// <summary>
    /// Element of a layout
    /// </summary>
    public class GroupLeaf : IGroup
    {
        /// <summary>
        /// Get the relative space consumption of the element (0-1)
        /// </summary>
        public float Space
        {
            // Despite the summary, TileLayout divides this by 100, so the expected range is 0-100
            // (25 means a quarter).
            get
            {
                return _space;
            }
        }

        /// <summary>
        /// Get the direction
        /// </summary>
        public Direction Direction
        {
            get
            {
                return _direction;
            }
        }

        /// <summary>
        /// Construct a GroupLeaf element
        /// </summary>
        /// <param name="direction">Direction of the group</param>
        /// <param name="space">Relative space consumption of the element</param>
        public GroupLeaf(Direction direction, float space)
        {
            // Stored once; GroupLeaf has no setters, so a tile's direction and share cannot change
            // after Add.
            _direction = direction;
            _space = space;
        }

        float _space;
        Direction _direction;
    }
    #endregion

    /// <summary>
    /// A sequence which contains elements
    /// </summary>
    public class GroupSequence : IGroup
    {
        /// <summary>
        /// Get or set the list of elements
        /// </summary>
        public List<IGroup> List
        {
            // The setter replaces the list reference, so callers holding the old list no longer
            // see changes.
            get { return _list; }
            set { _list = value; }
        }
        /// <summary>
        /// Get the direction of the sequence
        /// </summary>
        public Direction Direction
        {
            get { return _direction; }
        }
        /// <summary>
        /// Get the relative space consumption of the inner elements
        /// </summary>
        public float Space
        {
            get { return _space; }
        }

        /// <summary>
        /// Construct a GroupSequence element
        /// </summary>
        /// <param name="direction">Direction of the sequence</param>
        /// <param name="space">Relative proportion of the sequence</param>
        public GroupSequence(Direction direction, float space)
        {
            // Starts with an empty list so List never returns null unless the setter assigns null.
            _list = new List<IGroup>();
            _direction = direction;
            _space = space;
        }

        List<IGroup> _list;
        Direction _direction;
        float _space;
    }

    /// <summary>
    /// The TileLayout subdivides the layout in a vertical
    /// and horizontal fashion.
    /// </summary>
    public class TileLayout : LayoutDrawing
    {
        #region Constructor        
        /// <summary>
        /// Constructs a new TileLayout instance
        /// </summary>
        public TileLayout()
        {
        }
        #endregion

        #region Implementation of ILayout
        /// <summary>
        /// Sets the drawing bounds using the tile layout method
        /// </summary>
        /// <param name="bounds">RectangleF which defines the the position and size of the panel. This should be the same as UpperLeft, Width and Height</param>
        /// <param name="c">Drawing context</param>
        public override void SetDrawingBounds(RectangleF bounds, DrawingContext c)
        {
            /// Try/catch for an exception in this critical code segments
            try
            {
                /// Check if the size of the panel has changed 
                if (cellBounds != bounds)
                {
                    /// Clear layout data
                    ResetDrawing();

                    /// Set attribtues
                    ApplyDrawingBounds(bounds);

                    /// Set bounds to associated controls
                    ApplyDrawingBoundsToControls(c);
                }
                /// Check if there are any elements in the collection
                if (this.Elements.Count == 0)
                    return;

                /// Define loop variables
                float width = CellBounds.Width;
                // width and height shrink as tiles are consumed in one direction and the direction
                // then changes.
                float height = CellBounds.Height;
                // Right minus Left is just the width, so positions start at the far edge in
                // cell-relative coordinates. RecalculateLayout adds CellBounds.X/Y later.
                float offsetLeft = CellBounds.Right - CellBounds.Left;
                float offsetBottum = CellBounds.Bottom - CellBounds.Top;
                // Null until the first tile is read, so the first tile never triggers the offset
                // adjustment below.
                Direction? LastDirection = null;
                // These sum the space used by consecutive tiles of the current direction. They are
                // subtracted from width or height once the direction switches.
                float offset_x = 0, offset_y = 0;

                /// Start calculation from first to last element
                for (int i = Elements.Count - 1; i >= 0; --i)
                {
                    // Elements are walked from last to first, so the most recently added tile
                    // takes the right or bottom edge and earlier ones sit inward.
                    DrawingElement element = Elements[i];
                    // Elements added without a GroupLeaf give null here; the dereference below
                    // throws, and the catch ends placement for the remaining elements.
                    GroupLeaf group = element.ContainerData as GroupLeaf;
                    // Converts 0-100 to a fraction: Space 25 with width 200 gives a 50-wide tile.
                    float slack = group.Space / 100;

                    if (LastDirection == null)
                        LastDirection = group.Direction;

                    /// Changed direction? -> Calculate offset
                    if (LastDirection != null && LastDirection.Value != group.Direction)
                    {
                        /// Adjust the offsets
                        switch (LastDirection.Value)
                        {
                            // After a run of horizontal tiles, later tiles only get the width left
                            // over. Example: 200 wide, tiles of 50 and 30, leaves 120.
                            case Direction.Horizontal: width -= offset_x; break;
                            case Direction.Vertical: height -= offset_y; break;
                        }
                        
                        /// Reset
                        offset_x = 0;
                        // Both offsets are cleared so the new run starts counting its own
                        // consumption from zero.
                        offset_y = 0;

                        LastDirection = group.Direction;
                    }

                    switch (group.Direction)
                    {
                        case Direction.Horizontal:
                            // The share is taken of the remaining width, not the full width, once
                            // earlier runs have consumed space.
                            float new_width = width * slack;
                            // Moves leftward: with offsetLeft 200 and a 50-wide tile, this tile's
                            // X is 150 and the next starts right of 150 going left.
                            offsetLeft -= new_width;
                            element.XPos = offsetLeft;
                            // Aligns the tile with the top of the remaining area, which ends at
                            // offsetBottum.
                            element.YPos = offsetBottum - (height);
                            element.Width = new_width;
                            element.Height = height;
                            RecalculateLayout(c, element);

                            offset_x += new_width;
                            break;
                        case Direction.Vertical:
                            // Share of the remaining height: Space 40 of height 150 gives 60.
                            float new_height = height * slack;
                            // Moves upward from the current bottom edge, so the next vertical tile
                            // sits above this one.
                            offsetBottum -= new_height;
                            // Vertical tiles span the remaining width, which ends at offsetLeft.
                            element.XPos = offsetLeft - width;
                            element.YPos = offsetBottum;
                            element.Width = width;
                            element.Height = new_height;
                            RecalculateLayout(c, element);
                            
                            offset_y += new_height;
                            break;

                        default:
                            // Only reached for a Direction value outside the enum; the catch below
                            // swallows it.
                            throw new ArgumentException("Wrong direction type");
                    }
                }
            }
            /// Silently ignore exceptions while setting the bounds rather than disturbing 
            /// the end user. Any critical exceptions will appear in clipping bounds or 
            /// rather in case when elements are absent from the control at all. 
            catch (Exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// Add another element to the grid
        /// </summary>
        /// <param name="element">The new element</param>
        /// <param name="direction">Direction in which the element should be tiled</param>
        /// <param name="space">Relative space consumption of the element (0-100)</param>
        public void Add(DrawingElement element, Direction direction, float space)
        {
            // Docking would override the explicit positions this layout assigns, so it is switched
            // off for every tile.
            element.DockStyle = DockStyle.None;
            Add(element, new GroupLeaf(direction, space));
        }

        #region Implementation of ILayout

        /// <summary>
        /// Get value indicating whether this layout has been initialized
        /// </summary>
        public override bool Init
        {
            get
            {
                return _init;
            }
        }

        /// <summary>
        /// Marks the start of layout initialization
        /// The Grid will lock the size of the tiles until initialization is finished
        /// </summary>
        public override void BeginInit()
        {
            _init = true;
        }

        /// <summary>
        /// Marks the end of layout initialization
        /// </summary>
        public override void EndInit()
        {
            _init = false;
        }

        bool _init = false;

        #endregion

        /// <summary>
        /// Notify about changed layout 
        /// </summary>
        /// <param name="SourceElement">Element which causes layout 
        /// invalidation</param>
        public override void InvalidateLayout(DrawingElement SourceElement)
        {
           
        }

        /// <summary>
        /// Recalculate the layout
        /// </summary>
        /// <param name="ctx">Drawing context</param>
        /// <param name="element">Element, whose layout is to be recalculated</param>
        public override void RecalculateLayout(DrawingContext ctx, DrawingElement element)
        {
            // XPos/YPos are relative to this layout's cell, so the cell origin is added to get
            // absolute bounds.
            element.SetDrawingBounds(
                new RectangleF(CellBounds.X + element.XPos, CellBounds.Y + element.YPos, element.Width, element.Height),
                ctx);
        }

        /// <summary>
        /// Calculates the height of the panel
        /// </summary>
        /// <param name="element">Layout client</param>
        /// <returns>The height of the panel</returns>
        public override float GetHeightOfPanel(DrawingElement element)
        {
            // Falls back to the configured Height until the layout has been given bounds.
            if (cellBounds.HasValue)
                return cellBounds.Value.Height;
            else
                return Height;
        }

        /// <summary>
        /// Calculates the width of the panel
        /// </summary>
        /// <param name="element">Layout client</param>
        /// <returns>The width of the panel</returns>
        public override float GetWidthOfPanel(DrawingElement element)
        {
            // Falls back to the configured Width until bounds are assigned.
            if (cellBounds.HasValue)
                return cellBounds.Value.Width;
            else
                return Width;
        }

        /// <summary>
        /// TileLayout does not use docking
        /// </summary>
        public override bool UseDockStyle
        {
            // Tiles are positioned explicitly in SetDrawingBounds, so docking is off.
            get { return false; }
        }

        /// <summary>
        /// The layout is its own container for ILayout callers.
        /// </summary>
        public override DrawingElementContainer DrawingElement
        {
            get 
            { 
                return this; 
            }
        }
    }
}
