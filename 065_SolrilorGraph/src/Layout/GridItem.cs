/*
 * Event data pairing a drawing element with its GridLayoutElement. The layout element is fixed at
 * construction and only readable, while Element can be read and replaced.
 */
using Solrilor.Graph.Drawing;
using System;

namespace Solrilor.Graph.Layout
{
    public class GridItem : EventArgs
    {
        #region Private-Members

        private GridLayoutElement _LayoutElement;

        private DrawingElement _element;
        #endregion

        #region Properties
        public GridLayoutElement LayoutElement
        {
            get
            {
                return this._LayoutElement;
            }
        }

        public DrawingElement Element
        {
            get
            {
                return this._element;
            }
            set
            {
                // Replacing the element leaves LayoutElement unchanged.
                this._element = value;
            }
        }
        #endregion

        #region Konstruktor

        public GridItem(DrawingElement element, GridLayoutElement LayoutElement)
        {

            this._element = element;
            this._LayoutElement = LayoutElement;

        }
        #endregion
    }
}
