/*
 * Holds the display style of one table cell: text color, back color, font and a conditional back
 * color. Color and BackColor never return null, because a null stored value reads back as black or
 * white, so setting either to null restores its default.
 */
using Solrilor.DataSources;
using Solrilor.ScalarTables.Common;
using Solrilor.Utils;

namespace Solrilor.ScalarTables.ScalarTableA
{
    public class CellDescr
    {
        ColorDescription color;
        ColorDescription backColor;
        FontDescription fontDescription;
        ConditionalBackColor conditionalBackColor;

        /// <summary>
        /// Starts as black on white with an empty conditional back color; the font stays null until
        /// set, and FontDescription returns it unchanged.
        /// </summary>
        public CellDescr()
        {
            this.color = System.Drawing.Color.Black;
            this.backColor = System.Drawing.Color.White;
            this.conditionalBackColor = new ConditionalBackColor();
        }

        public ColorDescription Color
        {
            get
            {
                return this.color == null ? System.Drawing.Color.Black : this.color;
            }
            set
            {
                this.color = value;
            }
        }

        public ColorDescription BackColor
        {
            get
            {
                return this.backColor == null ? System.Drawing.Color.White : this.backColor;
            }
            set
            {
                this.backColor = value;
            }
        }

        public ConditionalBackColor ConditionalBackColor
        {
            get
            {
                return this.conditionalBackColor;
            }
            set
            {
                this.conditionalBackColor= value;
            }
        }

        public FontDescription FontDescription
        {
            get
            {
                return this.fontDescription;
            }
            set
            {
                this.fontDescription = value;
            }
        }
    }
}
