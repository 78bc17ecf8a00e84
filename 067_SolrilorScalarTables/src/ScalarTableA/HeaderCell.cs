/*
 * Serializable holder for a header cell's font; the parameterless constructor leaves Font null.
 */
using System;
using Solrilor.Utils;

namespace Solrilor.ScalarTables.ScalarTableA
{
    [Serializable()]
    public class HeaderCell
    {
        FontDescription _font;
        public FontDescription Font
        {
            get { return this._font; }
            set { this._font = value; }
        }

        public HeaderCell()
        {
        }

        public HeaderCell(FontDescription font)
        {
            this._font = font;
        }
    }
}
