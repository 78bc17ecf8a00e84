/*
 * Lists three clipping outcomes: fully outside, partly clipped, or fully inside.
 */
using System.Drawing.Design;

namespace Solrilor.Graph
{
    public enum ClipResult
    {
        ClipOutside,
        ClipClipped,
        ClipInside
    }
}
