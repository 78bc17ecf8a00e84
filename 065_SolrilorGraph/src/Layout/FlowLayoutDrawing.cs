/*
 * Lays out child drawing elements one after another in one of four directions. Horizontal flows
 * can wrap to a new row when they run past the container's edge. Children are kept in an
 * insertion-ordered list beside the base container's own collection, and that order is the flow
 * order. Each pass in SetDrawingBounds works down the list: it anchors the first element, places
 * each next one from the previous element's offset or placed bounds, and lets RecalculateLayout
 * turn those container-relative offsets into absolute bounds. BeginInit and EndInit bracket the
 * pass, so Init is true while positions are being rewritten.
 */
using System;
using System.Collections.Generic;
using Solrilor.Graph.Drawing;
using System.Drawing;

namespace Solrilor.Graph.Layout
{
    public class FlowLayoutDrawing : DrawingElementContainer, ILayout
    {

        #region Private Variables

        /// <summary>
        /// Insertion-ordered copy of the children. Add and Remove keep it in step with the base
        /// collection, and its order decides which element follows which.
        /// </summary>
        private List<Drawing.DrawingElement> ElementList = new List<DrawingElement>();
        private FlowDirection _FlowDirection;
        private bool _WrapContent;

        #endregion


        #region Constructors
        /// <summary>
        /// Each property is set through its setter, so NeedsRedraw also runs during construction.
        /// </summary>
        public FlowLayoutDrawing()
        {
            this.FlowDirection = FlowDirection.LeftToRight;
            this.BorderThickness = float.NaN;
            this.BorderColor = Color.Yellow;
            this.WrapContent = false;
        }
        #endregion


        #region Properties

        public bool WrapContent
        {
            get { return _WrapContent; }
            // The new mode is used on the next SetDrawingBounds pass.
            set { _WrapContent = value; this.NeedsRedraw(); }
        }

        public FlowDirection FlowDirection
        {
            get
            {
                return _FlowDirection;
            }
            set
            {
                _FlowDirection = value;
                this.NeedsRedraw();
            }
        }



        #endregion

        #region private methods

        /// <summary>
        /// Shifts cellBounds by the origin of VisibleArea, for example X 100 with a visible area
        /// starting at X 30 becomes X 70; width and height stay as they are. Nothing changes when
        /// no visible area is set.
        /// </summary>
        protected void ApplyScrollingArea()
        {
            if (this.VisibleArea.HasValue)
            {
                RectangleF area = this.VisibleArea.Value;

                cellBounds = new RectangleF(this.cellBounds.Value.X - area.X, this.cellBounds.Value.Y - area.Y, this.cellBounds.Value.Width, this.cellBounds.Value.Height);
            }
        }
        #endregion

        #region overrides

        /// <summary>
        /// The container's own bounds are reapplied only when they differ from the current ones,
        /// but the children are repositioned on every call. Any exception thrown during the pass is
        /// caught and discarded.
        /// </summary>
        public override void SetDrawingBounds(System.Drawing.RectangleF bounds, DrawingContext c)
        {
            try
            {
                //if a new bounds is set (old one or new one)

                if (this.cellBounds != bounds)
                {
                    //because old bounds includes the current size (e.g. width) there is a bug while scrolling
                    //the width (size) is bigger than newbounds (old + current size), so ApplyDrawingBounds minimize
                    //the size
                    //so a existing cellBounds is resetted
                    this.ResetDrawing();

                    this.ApplyDrawingBounds(bounds);

                    //set bounds (and control_bounds) to all controls
                    this.ApplyDrawingBoundsToControls(c);
                }

                int lnk;
                DrawingElement edel;


                // With no children the pass ends before the Init flag is raised.
                if (ElementList.Count == 0)
                {
                    return;
                }

                lnk = 0;
                edel = ElementList[0];

                // edel is the first entry, so lnk is 0 and each loop below starts at the second
                // element.
                lnk = ElementList.IndexOf(edel);



                this.BeginInit();

                switch (this.FlowDirection)
                {
                    // The first element keeps its current XPos and YPos; every later one starts
                    // where its predecessor ends.
                    case FlowDirection.LeftToRight:
                        this.RecalculateLayout(c, edel);

                        for (int i = lnk + 1; i < ElementList.Count; i++)
                        {
                            DrawingElement tel = ElementList[i];

                            if (WrapContent)
                            {

                                // Right edge the element would reach if it stayed on the current
                                // row.
                                float fXWrappos = edel.CellBounds.Right + tel.Width;

                                // Offsets are stored relative to the container, hence subtracting
                                // its Left and Top. Example: container Left 0, Right 200, previous
                                // right 150 and width 80 give 230, which is past 200, so the
                                // element wraps to X 0 at the previous bottom; width 40 gives 190
                                // and it stays at X 150.
                                tel.XPos = (fXWrappos > this.CellBounds.Right ? this.CellBounds.Left : edel.CellBounds.Right) - this.CellBounds.Left;
                                tel.YPos = (fXWrappos > this.CellBounds.Right ? edel.CellBounds.Bottom : edel.CellBounds.Top) - this.CellBounds.Top;

                            }
                            else
                            { 

                            tel.XPos = edel.XPos + edel.Width;
                            tel.YPos = edel.YPos;
                            }

                            edel = tel;
                            // Placing the element here gives it the CellBounds that the next
                            // iteration's wrap test reads.
                            this.RecalculateLayout(c, edel);
                        }
                        break;
                    case FlowDirection.RightToLeft:
                        // The first element is anchored at the top right, e.g. container width 300
                        // and element width 50 give XPos 250.
                        edel.XPos = this.CellBounds.Width - edel.Width;
                        edel.YPos = 0;
                        this.RecalculateLayout(c, edel);
                        for (int i = lnk + 1; i < ElementList.Count; i++)
                        {
                            DrawingElement tel = ElementList[i];
                            

                            if (WrapContent)
                            {
                                // Left edge the element would reach on the current row; below the
                                // container's Left it wraps to the right edge one row down.
                                float fXWrappos = edel.CellBounds.Left - tel.Width;


                                tel.XPos = (fXWrappos < this.CellBounds.Left ? this.CellBounds.Right - tel.Width : edel.CellBounds.Left - tel.Width) - this.CellBounds.Left;
                                tel.YPos = (fXWrappos < this.CellBounds.Left ? edel.CellBounds.Bottom : edel.CellBounds.Top) - this.CellBounds.Top;

                            }
                            else
                            { 
                            tel.XPos = edel.CellBounds.Left - tel.Width - this.CellBounds.Left;
                            tel.YPos = edel.CellBounds.Top - this.CellBounds.Top;
                            }
                            edel = tel;
                            this.RecalculateLayout(c, edel);
                        }
                        break;
                    case FlowDirection.TopDown:
                        edel.XPos = 0;
                        edel.YPos = 0;
                        this.RecalculateLayout(c, edel);
                        for (int i = lnk + 1; i < ElementList.Count; i++)
                        {
                            DrawingElement tel = ElementList[i];

                            tel.XPos = edel.XPos;
                            tel.YPos = edel.YPos + edel.Height;
                            edel = tel;
                            this.RecalculateLayout(c, edel);
                        }
                        break;
                    case FlowDirection.BottomUp:
                        edel.XPos = 0;
                        // Container height 200 with element heights 30 then 20 gives YPos 170 then
                        // 150.
                        edel.YPos = this.CellBounds.Height - edel.Height;
                        this.RecalculateLayout(c, edel);
                        for (int i = lnk + 1; i < ElementList.Count; i++)
                        {
                            DrawingElement tel = ElementList[i];
                            tel.XPos = edel.XPos;
                            tel.YPos = edel.YPos - tel.Height;
                            edel = tel;
                            this.RecalculateLayout(c, edel);
                        }
                        break;
                }
                this.EndInit();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The index is read from Elements.Count before base.Add runs: 0 when empty, otherwise
        /// count minus one, e.g. 2 when three elements are present.
        /// </summary>
        public override void Add(DrawingElement element)
        {
            ElementList.Add(element);
            element.Layout = this;
            base.Add(element, new FlowLayoutElement(this,
                             this.Elements.Count == 0 ? 0 : (this.Elements.Count - 1)));
        }

        public override void Remove(DrawingElement element)
        {
            ElementList.Remove(element);
            base.Remove(element);
        }

        #endregion

        #region ILayout Member

        public bool Init
        {
            get { return _init; }
        }

        private bool _init;
        public void BeginInit()
        {
            _init = true;
        }

        public void EndInit()
        {
            _init = false;
        }

        public void InvalidateLayout(DrawingElement SourceElement)
        {
        }

        /// <summary>
        /// Adds this container's CellBounds origin to the element's offsets and keeps its size,
        /// e.g. origin (10, 20) and XPos 30 give X 40.
        /// </summary>
        public void RecalculateLayout(DrawingContext ctx, DrawingElement element)
        {
            element.SetDrawingBounds(new RectangleF(this.CellBounds.X + element.XPos, this.CellBounds.Y + element.YPos, element.Width, element.Height), ctx);

        }

        /// <summary>
        /// Taken from the last element in flow order: YPos 40 plus Height 20 gives 60. With no
        /// children the container's own Height is returned.
        /// </summary>
        public float GetHeightOfPanel(DrawingElement element)
        {
            if (this.ElementList.Count > 0)
                return this.ElementList[ElementList.Count - 1].YPos + this.ElementList[ElementList.Count - 1].Height;
            else
                return this.Height;
        }

        public float GetWidthOfPanel(DrawingElement element)
        {
            if (this.ElementList.Count > 0)
                return this.ElementList[ElementList.Count - 1].XPos + this.ElementList[ElementList.Count - 1].Width;
            else
                return this.Width;
        }

        public bool UseDockStyle
        {
            get { return false; }
        }
        #endregion

        /// <summary>
        /// Drops are always refused, and DoDragDrop does nothing.
        /// </summary>
        public override bool CheckDragDrop(float x, float y, DrawingElement element)
        {
            return false;
        }

        public override void DoDragDrop(float x, float y, DrawingElement element)
        {
        }


        public DrawingElementContainer DrawingElement
        {
            get
            {
                return this;
            }
        }
    }
}
