/*
 * Names the four sides where a printed table can be placed.
 */
using System;

namespace Solrilor.Plots.Printing
{
    [Serializable]
    public enum TableSide
    {
        /// <summary>
        /// Explicit numbers keep serialized values stable if members are reordered.
        /// </summary>
        Left = 0,
        Right = 1,
        Top = 2,
        Bottom = 3
    }
}
